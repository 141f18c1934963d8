using Autodesk.Revit.DB;

namespace TeldaNex.Geometry
{
    public class LineUtils
    {
        #region Create

        public static Line NewLineBound(XYZ startPoint, XYZ endPoint)
        {
            return Line.CreateBound(startPoint, endPoint);
        }

        public static Line NewLineUnbound(XYZ origin, XYZ direction)
        {
            return Line.CreateUnbound(origin, direction);
        }

        #endregion
    }
}
