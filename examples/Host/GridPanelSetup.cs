using System.Collections.Generic;
using System.Windows.Forms;
using DeviceView.TabsPanel.DeviceGridPanel;
using ParametersManager.Architecture;

namespace Host
{
    /// <summary>
    /// The frame's part for the device grid panel (003): it keeps the grid's column model in a parameters
    /// manager of its own, and opens the panel as the frame does: SetKernel, SetConfiguration with the panel's
    /// XML (ParameterManagerPortId, Model), the data-source properties, then load (shown in a window).
    /// </summary>
    public static class GridPanelSetup
    {
        public const string PanelId = "ATV320DriveV1GridPanel";
        public const string GridPanelPMId = "ATV320#DEV#Drive#DeviceModule.CD.GridPanel.ParameterModel";
        public const string ColumnsModelId = "DeviceGridPanel";
        public const string DeviceModelId = "DeviceParameters";

        public static readonly string Configuration =
            "<GridPanel><ParameterManagerPortId value=\"" + GridPanelPMId + "\"/><Model id=\"" + ColumnsModelId + "\"/></GridPanel>";

        /// <summary>Registers the column model's parameters manager (once, when the first panel is made).</summary>
        private static void Register(HostSetup host)
        {
            var columns = new ParametersManagerBrick();
            host.Kernel.ElementsProvider.AddElement(GridPanelPMId, columns);
            columns.LoadModelsFromFiles(new[] { "data/DeviceGridPanel.xml" }, null);
        }

        /// <summary>The panel listing the data set (a configuration or group of DeviceParameters); it loads when shown.</summary>
        public static ATV320DriveV1GridPanel Create(HostSetup host, string dataSetId)
        {
            if (host.Kernel.ElementsProvider.GetElement(GridPanelPMId) == null) Register(host);
            var panel = new ATV320DriveV1GridPanel { Dock = DockStyle.Fill };
            panel.SetKernel(host.Kernel);
            panel.SetConfiguration(Configuration);
            panel.SetPropertyValue("DATA_SOURCE_PMPORT_MODELID",
                new KeyValuePair<IParametersManagerPort, string>(host.Drive.ParametersManager, DeviceModelId));
            panel.SetPropertyValue("DATA_SOURCE_DATASET", dataSetId);
            return panel;
        }

        /// <summary>The window the start's `show ATV320DriveV1GridPanel [dataSet]` runs.</summary>
        public static Form CreateWindow(HostSetup host, string dataSetId = "RAM")
        {
            var form = new Form { Text = PanelId + " - " + dataSetId, Width = 900, Height = 600 };
            form.Controls.Add(Create(host, dataSetId));
            return form;
        }
    }
}
