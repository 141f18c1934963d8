using Autodesk.Revit.DB;

namespace TeldaNex.ElementExtentions
{
    /// <summary>
    /// What identifies a parameter: its built-in id, INVALID for a shared or project parameter.
    /// </summary>
    public class ParameterInfoBase
    {
        public BuiltInParameter BuiltinParam = BuiltInParameter.INVALID;
    }
}
