using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// Shows in Revit the elements of the rows selected in a browser: selects them, isolates them in the active view and,
    /// with the dynamic section box on, fits the 3D view's section box to them.
    /// </summary>
    public class BidBrowserElementManager
    {
        private static bool? _sessionDynamicSectionBox;

        protected BidBrowser _formBidBrowser;
        protected string _elementObjectColumnName;
        protected UIDocument _uidoc;
        protected Document _document;
        protected Panel _panel;
        protected TableLayoutPanel _tableLayoutPanelDynamicBox;
        protected System.Windows.Forms.CheckBox _checkBoxDynamicSectionBox;
        protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;
        protected bool _dynamicSectionBoxStatus;
        protected bool _changing;
        protected string _transactionName = "Element browser";
        protected Transaction trIsolate;
        public bool _deleteCompleted = true;
        public bool _isLoaded;
        protected bool _linkedFile;

        public System.Windows.Forms.CheckBox CheckBoxDynamicSectionBox
        {
            get { return _checkBoxDynamicSectionBox; }
        }

        /// <summary>Takes the browser and makes the dynamic section box check box in the panel (or table) given.</summary>
        public void Init(BidBrowser browser, string elementObjectColumnName, UIApplication uiApp)
        {
            _formBidBrowser = browser;
            _elementObjectColumnName = elementObjectColumnName;
            _uidoc = uiApp.ActiveUIDocument;
            _document = _uidoc.Document;
            _checkBoxDynamicSectionBox = new System.Windows.Forms.CheckBox { Text = Tallenex.Mui.Localization.GetString("checkBoxDynamicSectionBox", "Dynamic section box"), AutoSize = true };
            Control container = (Control)_tableLayoutPanelDynamicBox ?? _panel;
            if (container != null)
            {
                container.Controls.Add(_checkBoxDynamicSectionBox);
            }
        }

        /// <summary>As Init, the check box placed at x, y on the browser itself.</summary>
        public void Init(BidBrowser browser, string elementObjectColumnName, UIApplication uiApp, int x, int y)
        {
            Init(browser, elementObjectColumnName, uiApp);
            _checkBoxDynamicSectionBox.Location = new Point(x, y);
            browser.Controls.Add(_checkBoxDynamicSectionBox);
            _checkBoxDynamicSectionBox.BringToFront();
        }

        /// <summary>Selects in Revit the elements of the rows selected in the grid, and switches the section box with the check box.</summary>
        public virtual void GenerateElementSelectionFunction()
        {
            _formBidBrowser.dataGridView.SelectionChanged += (s, e) => SelectElementsInProject(false);
            _checkBoxDynamicSectionBox.CheckedChanged += (s, e) =>
            {
                _sessionDynamicSectionBox = _checkBoxDynamicSectionBox.Checked;
                CreateDynamicSectionBox();
            };
        }

        #region elements

        /// <summary>The elements of the selected rows (a cell holds an Element or an ElementInfoCS).</summary>
        protected List<Autodesk.Revit.DB.Element> GetSelectedElements()
        {
            return _formBidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct()
                .Select(r => ((DataRowView)r.DataBoundItem).Row[_elementObjectColumnName])
                .Select(o => o as Autodesk.Revit.DB.Element ?? (o is ElementInfoCS ? ((ElementInfoCS)o).Element : null))
                .Where(e => e != null).Distinct().ToList();
        }

        /// <summary>Selects the elements of the selected rows in Revit and shows them.</summary>
        public void ShowElement()
        {
            List<ElementId> ids = GetSelectedElements().Select(e => e.Id).ToList();
            _uidoc.Selection.SetElementIds(ids);
            if (ids.Count > 0)
            {
                _uidoc.ShowElements(ids);
            }
        }

        /// <summary>Selects the elements of the selected rows in Revit, fits the dynamic section box to them, and refreshes the view if asked.</summary>
        public void SelectElementsInProject(bool refreshView)
        {
            List<Autodesk.Revit.DB.Element> elements = GetSelectedElements();
            if (!_linkedFile)
            {
                _uidoc.Selection.SetElementIds(elements.Select(e => e.Id).ToList());
            }
            if (_deleteCompleted && elements.Count > 0 && _checkBoxDynamicSectionBox.Checked)
            {
                _bidBrowser_ElementAfterSelect(elements);
            }
            if (refreshView)
            {
                _uidoc.RefreshActiveView();
            }
        }

        /// <summary>Tells whether the rows' elements lie in a linked model: those are not selected in the active document.</summary>
        public void LinkedFile(bool linkedFile)
        {
            _linkedFile = linkedFile;
        }

        /// <summary>Enables the items of the browser's grid menu.</summary>
        public void EnableMenuItems()
        {
            foreach (ToolStripItem item in _formBidBrowser.cmGrid.Items)
            {
                item.Enabled = true;
            }
        }

        /// <summary>Selects the elements in Revit; shows them when none of the rows' elements was in a linked model.</summary>
        public void ManageSelectedElements(List<Autodesk.Revit.DB.Element> elements, bool containsLinkedElements)
        {
            List<ElementId> ids = elements.Select(e => e.Id).ToList();
            _uidoc.Selection.SetElementIds(ids);
            if (!containsLinkedElements && ids.Count > 0)
            {
                _uidoc.ShowElements(ids);
            }
        }

        public void IsoleteSelectedElementsInDataGrid()
        {
            List<ElementId> ids = GetSelectedElements().Select(e => e.Id).ToList();
            RunInTransaction(() => _document.ActiveView.IsolateElementsTemporary(ids));
        }

        public void UnhideHiddenElemens()
        {
            RunInTransaction(() => _document.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate));
        }

        /// <summary>Runs the change of the view in a transaction of its own.</summary>
        protected virtual void RunInTransaction(Action action)
        {
            using (Transaction transaction = new Transaction(_document, _transactionName))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }

        #endregion

        #region dynamic section box

        /// <summary>With the check box on, takes the active 3D view's section box over (unchecking it where there is none); off, gives the view its own box back.</summary>
        public virtual void CreateDynamicSectionBox()
        {
            if (_changing)
            {
                return;
            }
            if (_checkBoxDynamicSectionBox.Checked)
            {
                _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                _dynamicSectionBoxStatus = !_dynamicSectionBox.cantCreate;
                if (_dynamicSectionBox.cantCreate)
                {
                    _changing = true;
                    _checkBoxDynamicSectionBox.Checked = false;
                    _changing = false;
                }
            }
            else
            {
                ResetDynamicSectionBox();
            }
        }

        /// <summary>Fits the section box to the elements.</summary>
        public void _bidBrowser_ElementAfterSelect(List<Autodesk.Revit.DB.Element> elements)
        {
            if (_dynamicSectionBox != null && !_dynamicSectionBox.cantCreate)
            {
                RunInTransaction(() => _dynamicSectionBox.SetSectionBox(elements.Select(e => e.get_BoundingBox(null))));
            }
        }

        /// <summary>Fits the section box to an element of a linked model: its host and the point where it is cut.</summary>
        public void _bidBrowser_ElementAfterSelectCutOpeningLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Element host, XYZ point)
        {
            if (_dynamicSectionBox != null && !_dynamicSectionBox.cantCreate)
            {
                BoundingBoxXYZ pointBox = new BoundingBoxXYZ { Min = point, Max = point };
                RunInTransaction(() => _dynamicSectionBox.SetSectionBox(new[] { pointBox, host != null ? host.get_BoundingBox(null) : null }));
            }
        }

        public void ResetDynamicSectionBox()
        {
            if (_dynamicSectionBox != null)
            {
                RunInTransaction(() => _dynamicSectionBox.ResetSectionBox());
                _dynamicSectionBox = null;
            }
            _dynamicSectionBoxStatus = false;
        }

        /// <summary>Whether the check box was set before in this session.</summary>
        public bool IsDynamicSectionBoxSessionValueAvailable()
        {
            return _sessionDynamicSectionBox.HasValue;
        }

        /// <summary>Sets the check box as it was last set in this session.</summary>
        public void GetDynamicSectionBoxSessionValue()
        {
            _checkBoxDynamicSectionBox.Checked = _sessionDynamicSectionBox == true;
        }

        #endregion
    }
}
