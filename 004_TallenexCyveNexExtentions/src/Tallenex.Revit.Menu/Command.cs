using System.Drawing;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A command button: the external command class that Revit runs from the assembly.
    /// </summary>
    public class Command : MenuEntry
    {
        public Command(string name, string text, string assemblyPath, string className, Image image = null)
        {
            Name = name;
            Text = text;
            AssemblyPath = assemblyPath;
            ClassName = className;
            Image = image;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyPath { get; }
        public string ClassName { get; }
        public Image Image { get; }
    }
}
