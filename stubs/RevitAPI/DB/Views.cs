// Stand-in for Autodesk Revit's API: views with temporary hide/isolate, 3D views with a section box, bounding boxes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TemporaryViewMode { RevealHiddenElements = 1, TemporaryHideIsolate = 2, WorksharingDisplay = 3, RevealConstraints = 4 }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class View : Element
    {
        private HashSet<ElementId> _isolated;

        /// <summary>Stand-in only: a view of the document (Revit makes views through its ViewXxx.Create methods).</summary>
        public View(Document document) : base(document) { }

        public bool IsTemplate { get; set; }

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) { _isolated = new HashSet<ElementId>(elementIds); }

        /// <summary>
        /// Only TemporaryHideIsolate is tracked in this stub: other modes are ignored here and are
        /// never reported active by IsInTemporaryViewMode, whereas Revit also disables and reports
        /// them.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            if (mode == TemporaryViewMode.TemporaryHideIsolate)
            {
                _isolated = null;
            }
        }

        public bool IsInTemporaryViewMode(TemporaryViewMode mode) { return mode == TemporaryViewMode.TemporaryHideIsolate && _isolated != null; }

        public bool IsElementVisibleInTemporaryViewMode(TemporaryViewMode mode, ElementId id)
        {
            return !IsInTemporaryViewMode(mode) || _isolated.Contains(id);
        }
    }

    public class View3D : View
    {
        private BoundingBoxXYZ _sectionBox = new BoundingBoxXYZ { Min = new XYZ(-100, -100, -100), Max = new XYZ(100, 100, 100) };

        /// <summary>Stand-in only: a 3D view of the document.</summary>
        public View3D(Document document) : base(document) { }

        public bool IsSectionBoxActive { get; set; }

        public BoundingBoxXYZ GetSectionBox() { return new BoundingBoxXYZ { Min = _sectionBox.Min, Max = _sectionBox.Max }; }

        public void SetSectionBox(BoundingBoxXYZ boundingBox)
        {
            _sectionBox = new BoundingBoxXYZ { Min = boundingBox.Min, Max = boundingBox.Max };
            IsSectionBoxActive = true;
        }
    }
}
