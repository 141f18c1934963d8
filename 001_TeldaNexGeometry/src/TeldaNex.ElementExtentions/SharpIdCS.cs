using Autodesk.Revit.DB;

namespace TeldaNex.ElementExtentions
{
    /// <summary>
    /// An element id as the integer ElementInfoCS keeps (its id).
    /// </summary>
    public class SharpIdCS
    {
        public int Value;

        public SharpIdCS(ElementId id)
        {
            Value = id.IntegerValue;
        }

        public static implicit operator int(SharpIdCS id)
        {
            return id.Value;
        }
    }
}
