using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Openings.PROMainForm;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// One side of a saved cut-out: the element that cuts (a pipe, duct, tray; or the opening itself) or the host it cuts,
    /// with what the opening was made from (location line, shape, size, cut offset, insertion point) and the values written to it.
    /// </summary>
    public class PelreLiaCutElement
    {
        #region Identity

        public int Id = -1;
        public string uId;
        public PelreLiaOpeningCategory Category;
        public string CutCategoryName;
        public string LinkedFileName;
        public int originalHostId = -1;
        public string LevelName;
        public double LevelElementElevetion;

        #endregion

        #region Geometry

        public PelreLiaCutPoint CutPoint;
        public CORvtCutLine LocationLine;
        public PelreLiaHermiteSpline HermiteSpline;
        public List<CORvtCutLine> Eages;
        public PelreLiaCutPoint WidthVector;
        public PelreLiaCutPoint HeightVector;
        public PelreLiaCutPoint InsertPoint;
        public PelreLiaCutPoint CalculatedInsertPoint;

        /// <summary>Openings are face-based: every opening family the add-in places is a face opening.</summary>
        public bool FaceObject = true;

        #endregion

        #region Opening

        public CORvtCutElementForm ElementForm;
        public CORvtCutElementForm CurrentElementForm;
        public PelreLiaOpeningDimentions Dimentions;
        public PelreLiaOpeningDimentions InsertedDimentions;
        public double Offset;
        public double InsulationThickness;
        public string InsulationType;
        public bool ShapeLock;
        public bool LockOpeningShape;
        public bool LockCutOffset;
        public int ProfileShape = -1;
        public List<ParameterInfo> ExportParameters;
        public List<CORvtSelectedGroupParameters> Parameters;

        #endregion

        /// <summary>
        /// Sets the size the cut element has: height or diameter, width and thickness (null counts as 0).
        /// </summary>
        public void InitDimentions(double? dim1, double? dim2, double? thickness)
        {
            Dimentions = new PelreLiaOpeningDimentions { Dim1 = dim1 ?? 0, Dim2 = dim2 ?? 0, Thickness = thickness ?? 0 };
        }

        /// <summary>
        /// Sets the size an element of an IFC model has: height and width of its box.
        /// </summary>
        public void InitDimentions(IFCElementData data)
        {
            InitDimentions(data.Dim1, data.Dim2, 0);
        }

        public void InitCategory(int id, string name)
        {
            Category = new PelreLiaOpeningCategory { Id = id, Name = name };
        }

        /// <summary>
        /// The category of this element as the document holds it now.
        /// </summary>
        public Category GetCategory(Document doc)
        {
            return doc.GetElement(new ElementId(Id))?.Category;
        }
    }
}
