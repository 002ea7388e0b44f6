using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GUILibraryInterfaces.BaseClassContainer;
using PritaRia;

namespace ATV320SolarAntiJamHMI.AntiJam
{
    /// <summary>
    /// The anti-jam screen: one SketchviewUserControl per parameter named by its configuration
    /// (&lt;Parameter code="ACC" control="Numeric"/&gt;, control being a ValueControlType name), and an
    /// autotune button. It talks to the business presenter only through its AntiJamHmiPresenter.
    /// </summary>
    public class AntiJamHMIPanel : BasePanel
    {
        /// <summary>Panel id the host opens the screen under.</summary>
        public const string PanelId = "AntiJam";

        private readonly FlowLayoutPanel layout;
        private readonly Button autotuneButton;
        private readonly Dictionary<string, SketchviewUserControl> controls = new Dictionary<string, SketchviewUserControl>();
        private readonly Dictionary<string, SketchViewSetControlInfo> controlsInfo = new Dictionary<string, SketchViewSetControlInfo>();
        private readonly HashSet<string> safetyConfirmed = new HashSet<string>();
        private bool escapePressed;

        public AntiJamHMIPanel()
        {
            this.Presenter = new AntiJamHmiPresenter(PanelId, this);
            this.layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            this.autotuneButton = new Button { Text = "Autotune", AutoSize = true };
            this.autotuneButton.Click += (sender, e) => this.ExecuteAutotune();
            this.layout.Controls.Add(this.autotuneButton);
            this.Controls.Add(this.layout);
            this.Size = new Size(460, 320);
        }

        public AntiJamHmiPresenter Presenter { get; private set; }

        /// <summary>The screen's controls by control id.</summary>
        public IDictionary<string, SketchviewUserControl> SketchControls
        {
            get { return this.controls; }
        }

        /// <summary>Creates one control per &lt;Parameter code control/&gt; of the configuration.</summary>
        public void SetConfiguration(XmlElement configuration)
        {
            foreach (XmlElement parameter in configuration.GetElementsByTagName("Parameter"))
            {
                string code = parameter.GetAttribute("code");
                ValueControlType type = (ValueControlType)Enum.Parse(typeof(ValueControlType), parameter.GetAttribute("control"));
                string id = Utilities.BuildSketchviewControlName(code, string.Empty);
                SketchviewUserControl control = new SketchviewUserControl { Name = id, LinkedParameterName = code, LabelText = code, Size = new Size(440, 28) };
                control.ValueControlType = type;
                control.Validated += this.OnControlValidated;
                control.NumericIncremented += (sender, e) => this.Step(sender, e.Value, "GetIncrementedEditModeValue");
                control.NumericDecremented += (sender, e) => this.Step(sender, e.Value, "GetDecrementedEditModeValue");
                control.Enter += this.OnControlEnter;
                this.controls[id] = control;
                this.controlsInfo[id] = new SketchViewSetControlInfo { Id = id, ParameterCode = code, ValueControlType = type, Value = string.Empty, ValueControlEnabled = true };
                this.layout.Controls.Add(control);
            }
        }

        /// <summary>Sends the control map to the presenter ("Initialize"), then shows labels, items, states and current values.</summary>
        public bool Initialize()
        {
            object success = this.Presenter.SendSetInfoRequest("Initialize", this.controlsInfo);
            if (!(success is bool) || !(bool)success)
            {
                return false;
            }
            foreach (SketchViewSetControlInfo info in this.controlsInfo.Values.ToList())
            {
                object value = this.Presenter.SendPerformActionRequest("GetCurrentValue", info);
                if (value != null)
                {
                    info.Value = value;
                }
                this.SetControlValue(info);
            }
            return true;
        }

        /// <summary>Shows what the presenter sent for one control: label, enum items, enabled state, value.</summary>
        public void SetControlValue(SketchViewSetControlInfo info)
        {
            SketchviewUserControl control;
            if (info == null || info.Id == null || !this.controls.TryGetValue(info.Id, out control))
            {
                return;
            }
            this.controlsInfo[info.Id] = info;
            if (!string.IsNullOrEmpty(info.LongLabel))
            {
                control.LabelText = info.LongLabel;
            }
            if (info.ValueControlType == ValueControlType.Combo && info.EnumItems != null && !Utilities.AreEnumItemsEqual(info.EnumItems, control.EnumItems))
            {
                control.EnumItems = info.EnumItems;
            }
            control.ValueControlEnabled = info.ValueControlEnabled;
            if (info.Value != null)
            {
                control.Value = info.Value;
            }
        }

        /// <summary>Enables or disables a control as the gating-off (read-only) state says.</summary>
        public void UpdateGatingOffStatus(SketchViewSetControlInfo info)
        {
            SketchviewUserControl control;
            if (info != null && info.Id != null && this.controls.TryGetValue(info.Id, out control))
            {
                control.ValueControlEnabled = info.ValueControlEnabled;
            }
        }

        /// <summary>Enables or disables the Autotune button as the drive's state allows.</summary>
        public void SetAutotuneEnabled(bool enabled)
        {
            this.autotuneButton.Enabled = enabled;
        }

        /// <summary>Runs the drive's autotune through the presenter; true when it succeeded.</summary>
        public bool ExecuteAutotune()
        {
            object result = this.Presenter.SendPerformActionRequest("ExecuteAutotune", null);
            return result is bool && (bool)result;
        }

        /// <summary>Escape in a numeric control: the presenter ends the edit session and the control takes its validated value back.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                SketchViewSetControlInfo info = this.InfoOf(this.controls.Values.FirstOrDefault(c => c.ContainsFocus));
                if (info != null && info.ValueControlType == ValueControlType.Numeric)
                {
                    this.escapePressed = true;
                    this.Presenter.SendSetInfoRequest("RestorePreviouslyValidatedNumericValue", info);
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private SketchViewSetControlInfo InfoOf(object sender)
        {
            SketchviewUserControl control = sender as SketchviewUserControl;
            SketchViewSetControlInfo info;
            return control != null && this.controlsInfo.TryGetValue(control.Name, out info) ? info : null;
        }

        /// <summary>Entering a control asks the presenter for the safety confirmation; a refusal cancels the entry and no edit is written.</summary>
        private void OnControlEnter(object sender, CancelEventArgs e)
        {
            SketchViewSetControlInfo info = this.InfoOf(sender);
            if (info == null)
            {
                return;
            }
            object confirmed = this.Presenter.SendPerformActionRequest("Safety_Dialog", info);
            if (confirmed is bool && (bool)confirmed)
            {
                this.safetyConfirmed.Add(info.Id);
            }
            else
            {
                this.safetyConfirmed.Remove(info.Id);
                e.Cancel = true;
            }
        }

        /// <summary>A validated edit is written to the model; the control shows the value the model holds afterwards.</summary>
        private void OnControlValidated(object sender, EventArgs e)
        {
            SketchViewSetControlInfo info = this.InfoOf(sender);
            if (info == null)
            {
                return;
            }
            SketchviewUserControl control = (SketchviewUserControl)sender;
            if (this.escapePressed || !this.safetyConfirmed.Contains(info.Id))
            {
                this.escapePressed = false;
                return;
            }
            info.Value = control.Value;
            object written = this.Presenter.SendPerformActionRequest("WriteEditModeValue", new object[] { info, false });
            if (written != null)
            {
                info.Value = written;
                control.Value = written;
            }
        }

        /// <summary>The up/down buttons show the value one step up/down; it is written when validated.</summary>
        private void Step(object sender, string currentValue, string actionId)
        {
            SketchViewSetControlInfo info = this.InfoOf(sender);
            if (info == null)
            {
                return;
            }
            info.Value = currentValue;
            object stepped = this.Presenter.SendPerformActionRequest(actionId, info);
            if (stepped != null)
            {
                info.Value = stepped;
                ((SketchviewUserControl)sender).Value = stepped;
            }
        }
    }
}
