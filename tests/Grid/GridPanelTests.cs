/*
 * Drives a device grid panel hosted in a real WinForms form against a HostSetup model, checking
 * that the panel's column header, button labels, visibility and data set follow attribute changes.
 * Each test builds a fresh HostSetup and opens the panel through Open. It then changes attributes
 * with ChangeFrom or ChangeFromString and reads back the grid, the function states or the panel
 * properties. Grid finds the inner DataGridView by its control name, so renaming that control
 * breaks every grid lookup. The using blocks dispose every form the tests create.
 */
using System.Linq;
using System.Windows.Forms;
using DeviceView.TabsPanel.DeviceGridPanel;
using GUIDeviceLibrary.SafetyPopup;
using Host;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace Tests.Grid
{
    /// <summary>The device grid panel (003), opened as the start's `show ATV320DriveV1GridPanel` opens it.</summary>
    public class GridPanelTests
    {
        /// <summary>
        /// Attribute path prefix for the per-configuration names; tests append a zero-based index,
        /// so ConfNames + "2" addresses the third name.
        /// </summary>
        private const string ConfNames = "MDL#DeviceParameters|CFG#CfgConfigNameZoneVar|PRM#ConfigurationName|ATB#ConfName";
        /// <summary>
        /// The active-configuration selector; writing "CNF1" or "CNF2" as a string switches which
        /// name heads the ActiveConfValue column.
        /// </summary>
        private const string Cnfs = "MDL#DeviceParameters|CFG#RAM|PRM#CNFS|ATB#Value";

        private static Form Open(HostSetup host, string dataSet = "RAM")
        {
            Form form = GridPanelSetup.CreateWindow(host, dataSet);
            form.Show();
            // DoEvents processes the messages queued by Show, so the panel has handled its load
            // before the caller inspects it.
            Application.DoEvents();
            return form;
        }

        private static ATV320DriveV1GridPanel Panel(Form form) => form.Controls.OfType<ATV320DriveV1GridPanel>().Single();
        /// <summary>
        /// Find searches recursively, and Single throws if the name is missing or appears twice, so
        /// a test fails loudly rather than reading the wrong grid.
        /// </summary>
        private static DataGridView Grid(Form form) => (DataGridView)Panel(form).Controls.Find("psGrid1", true).Single();
        private static IAttribute Attribute(HostSetup host, string path) => (IAttribute)host.GetElement(path);

        [Fact]
        public void ConfigurationColumnHeaderFollowsCnfsAndTheNamesWithDefaults()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                // Before any change, configuration 0 is active and no name is set, so the header
                // falls back to the default Conf0, and unset names read back as ConfN.
                DataGridViewColumn column = Grid(form).Columns["ActiveConfValue"];
                Assert.Equal("Conf0", column.HeaderText);
                Assert.Equal("Conf2", Attribute(host, ConfNames + "2").AsString());

                // Naming configuration 1 and then selecting it shows the custom name; clearing it
                // to an empty string restores Conf1, so an empty name counts as unset.
                Attribute(host, ConfNames + "1").ChangeFrom(null, "Pump");
                Attribute(host, Cnfs).ChangeFromString(null, "CNF1");
                Assert.Equal("Pump", column.HeaderText);
                Attribute(host, ConfNames + "1").ChangeFrom(null, "");
                Assert.Equal("Conf1", column.HeaderText);
                Attribute(host, Cnfs).ChangeFromString(null, "CNF2");
                Assert.Equal("Conf2", column.HeaderText);
            }
        }

        [Fact]
        public void ConfigurationButtonsAreLabelledWithTheConfigurationNames()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                Attribute(host, ConfNames + "2").ChangeFrom(null, "Conveyor");
                // Configuration1Service to Configuration3Service map to name indexes 0 to 2, so
                // renaming index 2 changes only the third label.
                string[] labels = new[] { "Configuration1Service", "Configuration2Service", "Configuration3Service" }
                    .Select(f => host.Functions.GetFunctionState("DEV#DriveFunctions", f, "labelId")).ToArray();
                Assert.Equal(new[] { "Conf0", "Conf1", "Conveyor" }, labels);
            }
        }

        [Fact]
        public void WithoutAColumnModelTheButtonsStillFollowTheNames()
        {
            HostSetup host = HostSetup.Create();
            // Built by hand with a bare configuration that defines no columns, to show that label
            // updates do not depend on the grid column.
            var panel = new ATV320DriveV1GridPanel();
            panel.SetKernel(host.Kernel);
            panel.SetConfiguration("<GridPanel/>");
            using (var form = new Form())
            {
                form.Controls.Add(panel);
                form.Show();
                Application.DoEvents();
                Attribute(host, ConfNames + "1").ChangeFrom(null, "Pump");
                Attribute(host, Cnfs).ChangeFromString(null, "CNF1");
                Assert.Equal("Pump", host.Functions.GetFunctionState("DEV#DriveFunctions", "Configuration2Service", "labelId"));
            }
        }

        [Fact]
        public void EditingASafetyParameterAsksThePopupAndCancelCancels()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                DataGridView grid = Grid(form);
                int popups = 0;
                // The popup is modal and blocks this thread, so a timer is armed before BeginEdit;
                // its tick runs inside the popup's message loop, counts the popup and clicks OK or
                // Cancel. The helper returns whether the cell really entered edit mode.
                bool Edit(string code, DialogResult answer)
                {
                    var timer = new Timer { Interval = 50 };
                    timer.Tick += (s, e) =>
                    {
                        SafetyPopupWindow popup = Application.OpenForms.OfType<SafetyPopupWindow>().FirstOrDefault();
                        // Ticks that fire before a popup opens, or for cells that raise none, do
                        // nothing.
                        if (popup == null) return;
                        popups++;
                        (answer == DialogResult.OK ? popup.OkButton : popup.CancelButtonControl).PerformClick();
                    };
                    timer.Start();
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Code"].Value == code).Cells["ActiveConfValue"];
                    bool editing = grid.BeginEdit(false) && grid.IsCurrentCellInEditMode;
                    // Stopping the timer and cancelling the edit leave the grid idle, so the next
                    // call starts from a clean state.
                    timer.Stop();
                    grid.CancelEdit();
                    grid.EndEdit();
                    return editing;
                }

                // SFTY raises the popup and Cancel refuses the edit, while OK allows it; ACC
                // raises no popup, so the count stays at 2 and editing proceeds.
                Assert.False(Edit("SFTY", DialogResult.Cancel));
                Assert.Equal(1, popups);
                Assert.True(Edit("SFTY", DialogResult.OK));
                Assert.Equal(2, popups);
                Assert.True(Edit("ACC", DialogResult.Cancel));
                Assert.Equal(2, popups);
            }
        }

        [Fact]
        public void LockUIHidesTheGridAndShowsItAgain_OnlyWhenItHidIt()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                IAttribute lockUI = Attribute(host, "MDL#DeviceParameters|CFG#UIManagement|PRM#LockUI|ATB#Value");
                lockUI.ChangeFrom(null, true);
                Assert.False(Grid(form).Visible);
                lockUI.ChangeFrom(null, false);
                Assert.True(Grid(form).Visible);

                // The panel must restore visibility only if the lock hid the grid; a grid hidden
                // before the lock stays hidden after unlock.
                Grid(form).Visible = false;                                         // hidden for another reason
                lockUI.ChangeFrom(null, true);
                lockUI.ChangeFrom(null, false);
                Assert.False(Grid(form).Visible);
            }
        }

        [Fact]
        public void MyMenuDataSetListsItsParametersWithoutExpand()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host, "V0_MenuFonctionsApplicatives"))
            {
                ATV320DriveV1GridPanel panel = Panel(form);
                Assert.Equal(true, panel.GetPropertyValue("EXPAND_SUPPORTED"));

                // Switching the data set to MyMenu turns expand support off and narrows the rows
                // to ACC alone.
                Assert.True(panel.UpdatePropertyValue("DATA_SOURCE_DATASET", "ParametersListDataSources.TVMenu.MyMenu"));
                Assert.Equal(false, panel.GetPropertyValue("EXPAND_SUPPORTED"));
                Assert.Equal(new[] { "ACC" }, Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Code"].Value));
            }
        }
    }
}
