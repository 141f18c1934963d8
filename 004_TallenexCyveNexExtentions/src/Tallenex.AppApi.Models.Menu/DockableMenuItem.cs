using System.Drawing;

namespace Tallenex.AppApi.Models.Menu
{
    /// <summary>
    /// A command of the docked menu: the class that Revit runs from the assembly.
    /// </summary>
    public class DockableMenuItem
    {
        public DockableMenuItem(string name, string text, string assemblyPath, string className, Image image = null)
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
