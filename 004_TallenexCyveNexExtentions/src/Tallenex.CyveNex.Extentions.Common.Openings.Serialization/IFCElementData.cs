using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// What an element of an IFC model carries instead of Revit MEP data: its axis, shape and size (taken from its box)
    /// and the values of the parameters read for elements.
    /// </summary>
    public class IFCElementData
    {
        public CORvtCutLine LocationPoints;
        public CORvtCutElementForm Shape;
        public double Dim1;
        public double Dim2;
        public List<CORvtSelectedGroupParameters> Values = new List<CORvtSelectedGroupParameters>();

        public IFCElementData()
        {
        }

        /// <summary>
        /// The data of the element: its axis runs along the longest side of its box through the box's middle, the other two sides
        /// are its height (Dim1) and width (Dim2); it is round when its solid has a cylindrical face.
        /// </summary>
        public IFCElementData(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box != null)
            {
                XYZ size = box.Max - box.Min, middle = (box.Max + box.Min) / 2;
                double[] sides = { size.X, size.Y, size.Z };
                int axis = System.Array.IndexOf(sides, sides.Max());
                XYZ half = new XYZ(axis == 0 ? size.X / 2 : 0, axis == 1 ? size.Y / 2 : 0, axis == 2 ? size.Z / 2 : 0);
                LocationPoints = new CORvtCutLine(middle - half, middle + half);
                Dim1 = axis == 2 ? System.Math.Max(size.X, size.Y) : size.Z;
                Dim2 = axis == 0 ? size.Y : axis == 1 ? size.X : System.Math.Min(size.X, size.Y);
            }
            GeometryElement geometry = element.get_Geometry(new Options());
            bool round = geometry != null && geometry.OfType<Solid>().Any(s => s.Faces.OfType<CylindricalFace>().Any());
            Shape = round ? CORvtCutElementForm.Round : CORvtCutElementForm.Rectangular;
            foreach (BuiltInParameter parameter in GlobalParametersOpenings.builtinForReadElements)
            {
                Values.Add(new CORvtSelectedGroupParameters { oBuiltInParameter = parameter, ParameterValue = ParameterUtils.GetParameterValueString(element, parameter) });
            }
        }

        /// <summary>The value the element had for the parameter when read; null when it had none.</summary>
        public string GetValue(BuiltInParameter parameter, Document doc)
        {
            return Values.FirstOrDefault(v => v.oBuiltInParameter == parameter)?.ParameterValue;
        }
    }
}
