// Stand-in for the host GUI library's parameter grid (ExtGUILibrary), a wrapper of a commercial grid:
// here a plain WinForms UserControl whose psGrid1 is a standard DataGridView.
// The panel configuration XML names a parameters-manager brick (ParameterManagerPortId value=…) and a
// model (Model id=…) whose configuration "Columns" describes the columns: one parameter a column,
// its Label attribute is the header (followed live), its AttributeId attribute names the attribute of
// the listed parameter shown in the column (empty: the parameter id, read only).
// The data source is a model of a parameters-manager port (DATA_SOURCE_PMPORT_MODELID) and a data
// set in it (DATA_SOURCE_DATASET: a configuration or group id); one row a parameter of the data set.
// Beginning or ending a cell edit raises OnBeforeStateTransition (CellStates.Editing, true/false);
// a cancelled transition cancels the edit; an ended edit writes the cell text to the attribute.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Architecture;
using GUILibraryInterfaces.Common.PropertyModel;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping;

namespace ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping
{
    /// <summary>
    /// Lists parameters in a DataGridView: the panel XML given to SetConfiguration names a
    /// parameters-manager port and model whose "Columns" configuration gives one column per
    /// parameter, and the data-source and data-set properties choose the configuration or group
    /// whose parameters become rows. LoadGrid runs on OnLoad, and on those calls once the handle
    /// exists; it first drops the old rows, columns and attribute subscriptions, and it needs
    /// SetKernel to have been called. Each cell keeps its attribute in Tag and follows that
    /// attribute's changes on the UI thread through Post. OnBeforeStateTransition runs before an
    /// edit, and cancelling it stops the edit; it runs again after the edit, once any changed text
    /// has been written to the attribute and read back.
    /// </summary>
    public enum CellStates { Editing }

    public class StateTransitionEventArgs : CancelEventArgs
    {
        public StateTransitionEventArgs(CellStates cellState, bool stateValue, IAttribute attribute)
        {
            CellState = cellState;
            StateValue = stateValue;
            Attribute = attribute;
        }

        public CellStates CellState { get; }
        public bool StateValue { get; }
        public IAttribute Attribute { get; }
    }

    /// <summary>Column descriptors of the commercial grid; the panel only declares fields of this type.</summary>
    public class ColumnDescriptorCollection { }
}

namespace ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping.GridSetting
{
    /// <summary>Saved grid settings of the commercial grid; the panel only declares a field of this type.</summary>
    public class PSGridSetting { }
}

namespace ExtGUILibrary.Panels
{
    public class GridPanel : UserControl
    {
        public const string DATA_SOURCE_DATASET = "DATA_SOURCE_DATASET";
        public const string DATA_SOURCE_PMPORT_MODELID = "DATA_SOURCE_PMPORT_MODELID";
        public const string SEARCH_TEXT = "SEARCH_TEXT";

        protected IKernel kernel;
        protected DataGridView psGrid1;
        protected bool m_bLastSearchSuccessfull;

        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private string columnsPortId;
        private string columnsModelId;
        private IConfiguration dataSet;
        private IGroup dataGroup;
        private readonly List<KeyValuePair<IAttribute, IAttributeValueChangedHandler>> subscriptions = new List<KeyValuePair<IAttribute, IAttributeValueChangedHandler>>();

        public PSPropertyModel PSBackColor { get; set; } = new PSPropertyModel();
        public PSPropertyModel PSVisible { get; set; } = new PSPropertyModel();
        public PSPropertyModel PSWidgetIdentifer { get; set; } = new PSPropertyModel();

        public GridPanel()
        {
            psGrid1 = new DataGridView
            {
                Name = "psGrid1",
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            };
            psGrid1.CellBeginEdit += (s, e) => e.Cancel = Transition(e.RowIndex, e.ColumnIndex, true);
            psGrid1.CellEndEdit += psGrid1_CellEndEdit;
            Controls.Add(psGrid1);
        }

        public virtual void SetKernel(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public virtual void SetConfiguration(string buffer)
        {
            if (string.IsNullOrEmpty(buffer)) return;
            var doc = new XmlDocument();
            doc.LoadXml(buffer);
            var port = doc.GetElementsByTagName("ParameterManagerPortId");
            if (port.Count > 0) columnsPortId = ((XmlElement)port[0]).GetAttribute("value");
            var model = doc.GetElementsByTagName("Model");
            if (model.Count > 0) columnsModelId = ((XmlElement)model[0]).GetAttribute("id");
            if (IsHandleCreated) LoadGrid();
        }

        public virtual void SetPropertyValue(string propertyName, object propertyValue)
        {
            ApplyProperty(propertyName, propertyValue);
        }

        /// <summary>True when the grid knows the property.</summary>
        public virtual bool UpdatePropertyValue(string propertyName, object propertyValue)
        {
            return ApplyProperty(propertyName, propertyValue);
        }

        public virtual object GetPropertyValue(string propertyName)
        {
            object value;
            return propertyName != null && properties.TryGetValue(propertyName, out value) ? value : null;
        }

        protected virtual void OnBeforeStateTransition(object sender, StateTransitionEventArgs e)
        {
        }

        /// <summary>Rows can be grouped (expanded/collapsed) when the data set has sub-configurations or sub-groups.</summary>
        public bool ExpandCollapseSupported()
        {
            return (dataSet != null && dataSet.GetSubConfigurations().Any()) || (dataGroup != null && dataGroup.GetSubgroups().Any());
        }

        public bool SearchSupported()
        {
            return psGrid1.Rows.Count > 0;
        }

        /// <summary>Names of the visible columns in display order.</summary>
        public string[] VisibleColumnsOrder()
        {
            return psGrid1.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible)
                .OrderBy(c => c.DisplayIndex).Select(c => c.Name).ToArray();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadGrid();
        }

        private bool ApplyProperty(string propertyName, object propertyValue)
        {
            switch (propertyName)
            {
                case DATA_SOURCE_DATASET:
                case DATA_SOURCE_PMPORT_MODELID:
                    properties[propertyName] = propertyValue;
                    if (IsHandleCreated) LoadGrid();
                    return true;
                case SEARCH_TEXT:
                    properties[propertyName] = propertyValue;
                    Search((string)propertyValue);
                    return true;
            }
            return false;
        }

        /// <summary>Selects the first row with a cell containing the text; records whether one was found.</summary>
        private void Search(string text)
        {
            m_bLastSearchSuccessfull = false;
            foreach (DataGridViewRow row in psGrid1.Rows)
            {
                var cell = row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c =>
                    !string.IsNullOrEmpty(text) && Convert.ToString(c.Value).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                if (cell == null) continue;
                psGrid1.CurrentCell = cell;
                m_bLastSearchSuccessfull = true;
                return;
            }
        }

        private void LoadGrid()
        {
            psGrid1.Rows.Clear();
            psGrid1.Columns.Clear();
            foreach (var h in subscriptions) h.Key.ValueChanged -= h.Value;
            subscriptions.Clear();
            dataSet = null;
            dataGroup = null;
            IConfiguration columns = null;
            if (kernel != null && columnsPortId != null && columnsModelId != null)
            {
                var brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(columnsPortId);
                var model = brick == null ? null : brick.GetModel(columnsModelId);
                columns = model == null ? null : model.GetConfiguration("Columns");
            }
            if (columns == null) return;

            foreach (IParameter col in columns.GetParameters())
            {
                IAttribute label = col.GetAttribute("Label");
                IAttribute attributeId = col.GetAttribute("AttributeId");
                var column = new DataGridViewTextBoxColumn
                {
                    Name = col.Id,
                    HeaderText = label == null ? col.Id : label.AsString(),
                    Tag = attributeId == null ? "" : attributeId.AsString(),
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                };
                column.ReadOnly = (string)column.Tag == "";
                psGrid1.Columns.Add(column);
                if (label != null)
                {
                    IAttributeValueChangedHandler handler = (sender, attribute) => Post(() => column.HeaderText = attribute.AsString());
                    label.ValueChanged += handler;
                    subscriptions.Add(new KeyValuePair<IAttribute, IAttributeValueChangedHandler>(label, handler));
                }
            }

            object source;
            properties.TryGetValue(DATA_SOURCE_PMPORT_MODELID, out source);
            string dataSetId = GetPropertyValue(DATA_SOURCE_DATASET) as string;
            if (!(source is KeyValuePair<IParametersManagerPort, string>) || string.IsNullOrEmpty(dataSetId)) return;
            var pair = (KeyValuePair<IParametersManagerPort, string>)source;
            var dataModel = pair.Key == null ? null : pair.Key.GetModel(pair.Value);
            IEnumerable<IParameter> parameters = null;
            if (dataModel != null)
            {
                dataSet = dataModel.GetConfiguration(dataSetId);
                dataGroup = dataSet == null ? dataModel.GetGroup(dataSetId) : null;
                if (dataSet != null)
                    parameters = dataSet.GetParameters();
                else if (dataGroup != null)
                    parameters = dataGroup.GetParameters();
            }
            if (parameters == null) return;

            foreach (IParameter p in parameters)
            {
                var row = new DataGridViewRow();
                row.CreateCells(psGrid1);
                foreach (DataGridViewColumn column in psGrid1.Columns)
                {
                    string attributeId = (string)column.Tag;
                    IAttribute attribute = attributeId == "" ? null : p.GetAttribute(attributeId);
                    row.Cells[column.Index].Tag = attribute;
                    row.Cells[column.Index].Value = attributeId == "" ? p.Id : attribute == null ? "" : attribute.AsString();
                    row.Cells[column.Index].ReadOnly = attribute == null;
                    if (attribute != null)
                    {
                        DataGridViewCell cell = row.Cells[column.Index];
                        IAttributeValueChangedHandler handler = (sender, a) => Post(() => cell.Value = a.AsString());
                        attribute.ValueChanged += handler;
                        subscriptions.Add(new KeyValuePair<IAttribute, IAttributeValueChangedHandler>(attribute, handler));
                    }
                }
                psGrid1.Rows.Add(row);
            }
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var h in subscriptions) h.Key.ValueChanged -= h.Value;
            subscriptions.Clear();
            base.Dispose(disposing);
        }

        /// <summary>Runs a grid update on the UI thread (attributes may change on another thread).</summary>
        private void Post(Action update)
        {
            if (InvokeRequired)
                BeginInvoke(update);
            else
                update();
        }

        /// <summary>Raises OnBeforeStateTransition for a cell entering/leaving edit mode; true when cancelled.</summary>
        private bool Transition(int rowIndex, int columnIndex, bool editing)
        {
            var e = new StateTransitionEventArgs(CellStates.Editing, editing, psGrid1.Rows[rowIndex].Cells[columnIndex].Tag as IAttribute);
            OnBeforeStateTransition(psGrid1, e);
            return e.Cancel;
        }

        private void psGrid1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var cell = psGrid1.Rows[e.RowIndex].Cells[e.ColumnIndex];
            var attribute = cell.Tag as IAttribute;
            if (attribute != null && Convert.ToString(cell.Value) != attribute.AsString())
                attribute.ChangeFromString(this, Convert.ToString(cell.Value));
            if (attribute != null)
                cell.Value = attribute.AsString();
            Transition(e.RowIndex, e.ColumnIndex, false);
        }
    }
}
