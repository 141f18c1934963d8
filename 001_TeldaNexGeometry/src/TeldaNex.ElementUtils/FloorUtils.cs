using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class FloorUtils
    {
        /// <summary>
        /// The thickness of the floor: the width of its type's layers.
        /// </summary>
        public static double GetFloorThickness(Floor floor)
        {
            return floor.FloorType.GetCompoundStructure().GetWidth();
        }

        /// <summary>
        /// The thickness of the ceiling: the width of its type's layers.
        /// </summary>
        public static double GetCeilingThickness(Element ceiling)
        {
            return ((HostObjAttributes)ElementInfoUtils.GetObjectTypeAsElement(ceiling)).GetCompoundStructure().GetWidth();
        }
    }
}
