using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// Fits the section box of the active 3D view around elements and gives the view its own box back after.
    /// </summary>
    public class BidBrowserDynamicSectionBoxCreator
    {
        /// <summary>The space left around the elements, in feet.</summary>
        private const double Margin = 3;

        private readonly View3D _view;
        public bool cantCreate;
        public BoundingBoxXYZ OriginalBox;
        public bool OriginalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE;

        public BidBrowserDynamicSectionBoxCreator(UIDocument uidoc)
        {
            _view = uidoc.ActiveView as View3D;
            cantCreate = _view == null || _view.IsTemplate;
            if (!cantCreate)
            {
                OriginalBox = _view.GetSectionBox();
                OriginalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE = _view.IsSectionBoxActive;
            }
        }

        /// <summary>Sets the section box around the boxes (those that are null left out).</summary>
        public void SetSectionBox(IEnumerable<BoundingBoxXYZ> boxes)
        {
            List<BoundingBoxXYZ> list = boxes.Where(b => b != null).ToList();
            if (list.Count == 0)
            {
                return;
            }
            XYZ margin = new XYZ(Margin, Margin, Margin);
            _view.SetSectionBox(new BoundingBoxXYZ
            {
                Min = new XYZ(list.Min(b => b.Min.X), list.Min(b => b.Min.Y), list.Min(b => b.Min.Z)) - margin,
                Max = new XYZ(list.Max(b => b.Max.X), list.Max(b => b.Max.Y), list.Max(b => b.Max.Z)) + margin
            });
        }

        public void ResetSectionBox()
        {
            if (!cantCreate)
            {
                _view.SetSectionBox(OriginalBox);
                _view.IsSectionBoxActive = OriginalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE;
            }
        }
    }
}
