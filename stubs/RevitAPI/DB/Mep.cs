// Stand-in for Autodesk Revit's API: MEP curves (pipes, ducts, cable trays) and spaces.
namespace Autodesk.Revit.DB
{
    public abstract class MEPCurve : Element
    {
        protected MEPCurve(Document document, BuiltInCategory category, Line line) : base(document)
        {
            Category = document.Settings.Categories.get_Item(category);
            Location = new LocationCurve(line);
        }
    }

    namespace Electrical
    {
        public class CableTray : MEPCurve
        {
            public CableTray(Document document, Line line) : base(document, BuiltInCategory.OST_CableTray, line) { }
        }
    }

    namespace Mechanical
    {
        public class Duct : MEPCurve
        {
            public Duct(Document document, Line line) : base(document, BuiltInCategory.OST_DuctCurves, line) { }
        }

        public class Space : Element
        {
            public Space(Document document) : base(document) { }
        }
    }

    namespace Plumbing
    {
        public class Pipe : MEPCurve
        {
            public Pipe(Document document, Line line) : base(document, BuiltInCategory.OST_PipeCurves, line) { }
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}
