namespace PritaRia
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;

    /// <summary>
    /// Sketchview User Control class
    /// </summary>
    public class SketchviewUserControl : UserControl
    {
        private delegate void SetControlEnabledDelegate(bool enabled);

        private delegate void SetControlValueDelegate(object value);

        private delegate void SetControlEnumItemsDelegate(System.Collections.ObjectModel.Collection<string> enumItems);

        private delegate void SetControlVisibleDelegate(bool visible);
        
        private delegate void SetPenVisibilityDelegate(bool Visible);

        private SetControlEnabledDelegate setControlEnabledDelegate;

        private SetControlValueDelegate setControlValueDelegate;

        private SetControlEnumItemsDelegate setControlEnumItemsDelegate;
        
        private SetPenVisibilityDelegate setPenVisibleDelegate;

        private SetControlVisibleDelegate setControlVisibleDelegate;

        private Padding margin = new Padding(2);

        private string linkedParameterName = string.Empty;
        private ValueControlType valueControlType;
        private object value;

        private ComboBox combobox;
        private SpinEditControl numericUpDown;
        private TextBox textBox;

        private object minValue;
        private object maxValue;

        private bool _controlVisible = true;
        private readonly object mutex;

        private Control _Panel; 
        private Control _Label;

        private float? LabelWidthStored;

        private IContainer components;
        private Label lblName;
        private PictureBox picPencil;
        private TableLayoutPanel tableLayoutPanel;
        private Panel panel;
        private ToolTip toolTipUsrCtrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="SketchviewUserControl"/> class.
        /// </summary>
        public SketchviewUserControl()
        {
            this.IsAcceptDiscard = false;
            this.InitializeComponent();
            this.valueControlType = (ValueControlType)(-1);
            this.ValueControlType = ValueControlType.Combobox;
            this.mutex = new object();
            this.setControlEnabledDelegate = new SetControlEnabledDelegate(this.SetControlEnabled);
            this.setControlValueDelegate = new SetControlValueDelegate(this.SetControlValue);
            this.setControlVisibleDelegate = new SetControlVisibleDelegate(this.SetControlVisible);
            this.setControlEnumItemsDelegate = new SetControlEnumItemsDelegate(this.SetControlEnumItems);
            this.setPenVisibleDelegate = new SetPenVisibilityDelegate(this.SetPicPencilVisibility);
            this.picPencil.Visible = false;
            this._Label = this.lblName;
            this._Panel = this.panel;
        }

        /// <summary>
        /// Event fired when the user exits the spin button or TAB
        /// </summary>
        public event EventHandler<EventArgs> Validated;

        /// <summary>
        /// Occurs when [got focus].
        /// </summary>
        public event EventHandler<EventArgs> GotFocus;

        /// <summary>
        /// The on load event
        /// </summary>
        public event EventHandler<EventArgs> OnLoad;

        /// <summary>
        /// The numeric incremented event
        /// </summary>
        public event EventHandler<EventArgs<string>> NumericIncremented;

        /// <summary>
        /// The numeric decremented event
        /// </summary>
        public event EventHandler<EventArgs<string>> NumericDecremented;

        /// <summary>
        /// The enter event
        /// </summary>
        public event EventHandler<CancelEventArgs> Enter;

        /// <summary>
        /// The value has changed, and not validated (pencil indicating unsaved modification)
        /// </summary>
        public event EventHandler<EventArgs> ControlNotValidatedChanged;

        /// <summary>
        /// Gets or sets the name of the group linked to the parameter.
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in Apply/Discard mode.
        /// </summary>
        /// <value><c>true</c> if this instance is in Apply/Discard mode; otherwise, <c>false</c>.</value>
        public bool IsDirectMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Apply/Discard buttons are to be displayed or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if to be displayed; otherwise, <c>false</c>.
        /// </value>
        public bool IsAcceptDiscard { get; set; }

        /// <summary>
        /// Gets or sets the Sketchview controlType.
        /// This allows the Position of the label to the Value control.
        /// If the Sketchview Usercontrol is not set as 'Unassigned', the width of the value control 
        /// is immutable
        /// </summary>
        [Browsable(true)]
        [Description("Position the Label.")]
        public SketchviewUserControlType SketchviewUserControlType { get; set; }

        /// <summary>
        /// Gets or sets the text of the label
        /// </summary>
        [Description("The text of the label"), Browsable(true)]
        public string LabelText
        {
            get
            {
                return lblName.Text;
            }

            set
            {
                SetText(value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the value control
        /// </summary>
        [Description("The type of the value control"), Browsable(true)]
        public ValueControlType ValueControlType
        {
            get
            {
                return valueControlType;
            }

            set
            {
                if (this.valueControlType != value)
                {
                    this.valueControlType = value;
                    while (this.panel.Controls.Count > 0)
                    {
                        this.panel.Controls[0].Dispose();
                    }

                    this.panel.Controls.Clear();
                    this.combobox = null;
                    this.numericUpDown = null;
                    this.textBox = null;

                    switch (valueControlType)
                    {
                        case ValueControlType.Combobox:
                            this.combobox = new ComboBox
                                                {      
                                                    Margin = this.margin, 
                                                    Dock = DockStyle.Fill, 
                                                    DropDownStyle = ComboBoxStyle.DropDownList
                                                };

                            this.combobox.GotFocus += new EventHandler(this.OnControlGotFocus);
                            this.combobox.KeyDown += new KeyEventHandler(this.OnControlKeyDown);
                            this.combobox.Enter += new EventHandler(this.OnControlEnter);
                            this.combobox.SelectionChangeCommitted += new EventHandler(this.OnComboBoxSelectionChangeCommitted);
                            panel.Location = new Point(panel.Location.X, 0);
                            panel.Size = new Size(panel.Size.Width, 25);
                            this.panel.Controls.Add(combobox);
                            break;

                        case ValueControlType.NumericUpDown:
                            this.numericUpDown = new SpinEditControl 
                                                     { 
                                                         Margin = this.margin,
                                                         Dock = DockStyle.Fill                                                        
                                                     };
                            this.numericUpDown.Enter += new EventHandler(this.OnControlEnter);
                            this.numericUpDown.Validated += new EventHandler(this.OnControlValidated);   
                            this.numericUpDown.GotFocus += new EventHandler<EventArgs>(this.OnControlGotFocus);
                            this.numericUpDown.Decremented += new EventHandler<EventArgs<string>>(this.OnNumericDecremented);
                            this.numericUpDown.Incremented += new EventHandler<EventArgs<string>>(this.OnNumericIncremented);
                            this.numericUpDown.KeyDown += new KeyEventHandler(this.OnControlKeyDown);
                            this.numericUpDown.TextChanged += new EventHandler<EventArgs>(this.OnNumericTextChanged);
                            this.numericUpDown.Anchor = AnchorStyles.Left;
                            this.panel.Controls.Add(this.numericUpDown);
                            this.numericUpDown.Dock = DockStyle.Fill;
                            break;

                        case ValueControlType.TextBox:
                            this.textBox = new TextBox  
                                               { 
                                                   Margin = this.margin,
                                                   Dock = DockStyle.Fill
                                               };
                            this.textBox.Anchor = AnchorStyles.Left;
                            this.textBox.BorderStyle = BorderStyle.FixedSingle;
                            this.textBox.Validated += new EventHandler(this.OnControlValidated);
                            this.panel.Controls.Add(this.textBox);
                            this.textBox.Dock = DockStyle.Fill;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the control to table layout.
        /// </summary>
        private void SetControlToTableLayout()
        {
            if (this.panel.Controls.Count > 0)
            {
                Control c = this.panel.Controls[0];
                this.tableLayoutPanel.Controls.Remove(this.panel);

                switch (this.SketchviewUserControlType)
                {
                    case SketchviewUserControlType.LabelUp:
                        this.tableLayoutPanel.Controls.Add(c, this.tableLayoutPanel.GetColumn(this.panel), 1);
                        break;
                    case SketchviewUserControlType.LabelDown:
                        this.tableLayoutPanel.Controls.Add(c, this.tableLayoutPanel.GetColumn(this.panel), 0);
                        break;
                    case SketchviewUserControlType.Unassigned:
                        this.tableLayoutPanel.Controls.Add(c, this.tableLayoutPanel.GetColumn(this.panel), 0);
                        break;
                }

                c.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Gets or sets the value of the control
        /// </summary>
        [Description("The value of the control"), Browsable(false)]
        public object Value
        {
            get
            {
                switch (this.valueControlType)
                {
                    case ValueControlType.Combobox:
                        this.value = this.combobox.SelectedItem;
                        break;
                    case ValueControlType.NumericUpDown:
                        this.value = numericUpDown.Value;
                        break;
                    case ValueControlType.TextBox:
                        this.value = textBox.Text;
                        break;
                }

                if (this.value == null)
                {
                    return string.Empty;
                }

                return this.value;
            }

            set
            {
                SetControlValue(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control can be visible or not
        /// </summary>
        [Description("Gets or sets a value indicating whether the control can be visible or not"), Browsable(true)]
        public bool ControlVisible
        {
            get
            {
                return _controlVisible;
            }

            set
            {
                SetControlVisible(value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the label column
        /// </summary>
        [Description("Gets or sets the width of the label column"), Browsable(true)]
        public float LabelWidth
        {
            get
            {
                return this.tableLayoutPanel.ColumnStyles[0].Width;
            }

            set
            {
                this.tableLayoutPanel.ColumnStyles[0].Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the visibility of long label.
        /// </summary>
        /// <value>true if label is shown; otherwise false.</value>
        [Browsable(true)]
        [Description("Gets or sets the visibility of long label.")]
        public bool HideLongLabel
        {
            get
            {
                return this.lblName.Visible;
            }

            set
            {
                //This statement has been added as a fix for #124992:
                //When a label text is made hidden, by setting visible to false, there is still an empty column in tableLayoutPanel.
                this.lblName.Visible = value;                             
                if (value && this.LabelWidthStored.HasValue)
                {
                    this.LabelWidth = this.LabelWidthStored.Value;
                    this.LabelWidthStored = null;
                }
                else if (!value && !this.LabelWidthStored.HasValue)
                {
                    this.LabelWidthStored = this.LabelWidth;
                    this.LabelWidth = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the value control column
        /// </summary>
        [Description("Gets or sets the width of the value control column"), Browsable(true)]
        public float ValueControlWidth
        {
            get
            {
                return this.tableLayoutPanel.ColumnStyles[2].Width;
            }

            set
            {
                this.tableLayoutPanel.ColumnStyles[2].Width = value;
                if ((value - (margin.All * 2)) > 0)
                {
                    this.panel.Width = Convert.ToInt32(value - (this.panel.Padding.Left + this.panel.Padding.Right));
                }
            }
        }

        /// <summary>
        /// Gets or sets the items in the combo box 
        /// </summary>
        [Description("Gets or sets the items in the combo box "), Browsable(false)]
        public System.Collections.ObjectModel.Collection<string> EnumItems
        {
            get
            {
                if (this.ValueControlType == ValueControlType.Combobox)
                {
                    List<string> itemList = new List<string>(this.combobox.Items.Count);

                    foreach (object item in this.combobox.Items)
                    {
                        if (item is string)
                        {
                            itemList.Add(Convert.ToString(item, System.Globalization.CultureInfo.CurrentCulture));
                        }
                    }

                    return new System.Collections.ObjectModel.Collection<string>(itemList);
                }

                return new System.Collections.ObjectModel.Collection<string>();
            }

            set
            {
                SetControlEnumItems(value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the linked parameter.
        /// </summary>
        /// <value>The name of the linked parameter.</value>
        [Description("Linked Parameter Name"), Browsable(true)]
        public string LinkedParameterName
        {
            get
            {
                return this.linkedParameterName;
            }
            set
            {
                this.linkedParameterName = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        /// <value>The min value.</value>
        [Description("Min Parameter Value"), Browsable(false)]
        public object MinValue
        {
            get
            {
                if (this.ValueControlType == ValueControlType.NumericUpDown)
                {
                    return this.minValue;
                }

                return string.Empty;
            }

            set
            {
                if (this.ValueControlType == ValueControlType.NumericUpDown)
                {
                    this.minValue = value ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        /// <value>The max value.</value>
        [Description("Max Parameter Value"), Browsable(false)]
        public object MaxValue
        {
            get
            {
                if (this.ValueControlType == ValueControlType.NumericUpDown)
                {
                    return this.maxValue;
                }

                return string.Empty;
            }

            set
            {
                if (this.ValueControlType == ValueControlType.NumericUpDown)
                {
                    this.maxValue = value ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value control can respond to user interaction
        /// </summary>
        [Description("Gets or sets a value indicating whether the value control can respond to user interaction"), Browsable(true)]
        public bool ValueControlEnabled
        {
            get
            {
                bool enable = false;
                switch (valueControlType)
                {
                    case ValueControlType.Combobox:
                        enable = this.combobox.Enabled;
                        break;
                    case ValueControlType.NumericUpDown:
                        enable = this.numericUpDown.Enabled;
                        break;
                    case ValueControlType.TextBox:
                        enable = this.textBox.Enabled;
                        break;
                }

                return enable;
            }

            set
            {
                SetControlEnabled(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the value has changed from the initial value
        /// </summary>      
        public bool ControlNotValidated
        {
            get
            {
                return this.valueControlType == ValueControlType.NumericUpDown && numericUpDown.ControlNotValidated;
            }
        }

        /// <summary>
        /// Gets or sets the TooltipText of the control
        /// </summary>
        [Description("The TooltipText of the control"), Browsable(true)]
        public string WTooltipText
        {
            get
            {
                return this.toolTipUsrCtrl.GetToolTip(this.tableLayoutPanel);
            }

            set
            {
                SetTooltip(value);
            }
        }

        /// <summary>
        /// Occurs when [special control not validated changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnNumericTextChanged(object sender, EventArgs eventArgs)
        {
            SpinEditControl spinEditControl = sender as SpinEditControl;
            if (spinEditControl != null && this.ActiveControl == spinEditControl)
            {
                if (this.picPencil.Visible != spinEditControl.ControlNotValidated
                    && this.ControlNotValidatedChanged != null)
                {
                    this.ControlNotValidatedChanged(this, eventArgs);
                }

                this.picPencil.Visible = spinEditControl.ControlNotValidated;
            }
        }

        /// <summary>
        /// Clicks the up button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs&lt;string&gt;"/> instance containing the event data.</param>
        private void OnNumericIncremented(object sender, EventArgs<string> e)
        {
            if (sender is SpinEditControl)
            {
                if (this.NumericIncremented != null)
                {
                    this.NumericIncremented(this, e);
                }
            }
        }

        /// <summary>
        /// Clicks the down button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs&lt;string&gt;"/> instance containing the event data.</param>
        private void OnNumericDecremented(object sender, EventArgs<string> e)
        {
            if (sender is SpinEditControl)
            {
                if (this.NumericDecremented != null)
                {
                    this.NumericDecremented(this, e);
                }
            }
        }

        /// <summary>
        /// Called when [control got focus].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnControlGotFocus(object sender, EventArgs e)
        {
            if (this.GotFocus != null)
            {
                this.GotFocus(this, e);
            }
        }

        /// <summary>
        /// Called when [control validated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnControlValidated(object sender, EventArgs e)
        {
            if (this.Validated != null)
            {
                if (numericUpDown !=null && numericUpDown.ActiveControl !=null )
                {
                    if (sender is SpinEditExt || numericUpDown.ActiveControl is SpinEditExt)
                    {
                        //when up_down is pressed sender or ctrlactive is SpinExt, so return 
                        return;
                    }
                }

                this.Validated(this, e);
                this.picPencil.Visible = false;
            }
        }

        /// <summary>
        /// Called when [control load].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnControlLoad(object sender, EventArgs e)
        {
            if (this.OnLoad != null)
            {
                if (numericUpDown != null && numericUpDown.ActiveControl != null)
                {
                    if (sender is SpinEditExt || numericUpDown.ActiveControl is SpinEditExt)
                    {
                        //when up_down is pressed sender or ctrlactive is SpinExt, so return 
                        return;
                    }
                }
                
                this.OnLoad(this, e);
            }
        }

        /// <summary>
        /// Called when [control key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void OnControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e != null)
            {
                if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab || e.KeyCode == Keys.Escape)
                {
                    if (e.KeyCode == Keys.Escape && this.ValueControlType == ValueControlType.NumericUpDown )
                    {
                        this.numericUpDown.RestorePreviouslyValidatedValue();
                    }

                    this.OnControlValidated(sender, e);

                    this.lblName.Select();
                }
            }
        }

        /// <summary>
        /// Called when [control enter].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnControlEnter(object sender, EventArgs e)
        {
            if (this.Enter != null)
            {
                CancelEventArgs args = new CancelEventArgs { Cancel = false };
                this.Enter(this, args);
                if (args.Cancel)
                {
                    this.lblName.Select();
                }
            }
        }

        /// <summary>
        /// Called when [combo box selection change committed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (this.Validated != null)
            {
                this.Validated(this, e);
            }
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="text">The text.</param>
        private void SetText(string text)
        {
            if (this.InvokeRequired && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(() => this.SetText(text)));
            }
            else
            {
                this.lblName.Text = text ?? string.Empty;
            }
        }

        /// <summary>
        /// Sets the control enabled.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        private void SetControlEnabled(bool enabled)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(this.setControlEnabledDelegate, enabled);
            }
            else
            {
                switch (valueControlType)
                {
                    case ValueControlType.Combobox: 
                        this.combobox.Enabled = enabled;
                        break;
                    case ValueControlType.NumericUpDown: 
                        this.numericUpDown.Enabled = enabled;
                        break;
                    case ValueControlType.TextBox: 
                        this.textBox.Enabled = enabled;
                        break;
                }
            }
        }


        /// <summary>
        /// Sets the tooltip.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetTooltip(string value)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.SetTooltip(value)));

            }
            else
            {
                foreach (Control control in this.Controls)
                {
                    this.toolTipUsrCtrl.SetToolTip(control, value);
                    foreach (Control child in control.Controls)
                    {
                        this.toolTipUsrCtrl.SetToolTip(child, value);
                        foreach (Control grandchild in child.Controls)
                        {
                            this.toolTipUsrCtrl.SetToolTip(grandchild, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the control value.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        private void SetControlValue(object newValue)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(this.setControlValueDelegate, newValue);
            }
            else
            {
                lock (this.mutex)
                {
                    switch (valueControlType)
                    {
                        case ValueControlType.Combobox: 
                            this.combobox.SelectedItem = newValue;
                            break;
                        case ValueControlType.NumericUpDown:
                            this.numericUpDown.Value = newValue == null ? "0" : Convert.ToString(newValue, System.Globalization.CultureInfo.CurrentCulture);
                            break;
                        case ValueControlType.TextBox: 
                            this.textBox.Text = newValue == null ? string.Empty : newValue.ToString();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the control visible.
        /// </summary>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        private void SetControlVisible(bool visible)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(this.setControlVisibleDelegate, visible);
            }
            else
            {
                _controlVisible = visible;
                this.Visible = visible;
            }
        }

        /// <summary>
        /// Sets the Pen symbol visibility
        /// </summary>
        /// <param name="visibleVal">if set to <c>true</c> [Pen symbol visible].</param>
        private void SetPicPencilVisibility(bool visibleVal)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(this.setPenVisibleDelegate, visibleVal);
            }
            else
            {
                this.picPencil.Visible = visibleVal;
            }
        }

        /// <summary>
        /// Sets the control enum items.
        /// </summary>
        /// <param name="enumItems">The enum items.</param>
        private void SetControlEnumItems(System.Collections.ObjectModel.Collection<string> enumItems)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(this.setControlEnumItemsDelegate, enumItems);
            }
            else
            {
                if (enumItems != null && this.ValueControlType == ValueControlType.Combobox)
                {
                    this.combobox.BeginUpdate();
                    this.combobox.Items.Clear();
                    int maxWidth = 0;
                    foreach (string item in enumItems)
                    {
                        if (item != null)
                        {
                            string labelValue = Convert.ToString(item, System.Globalization.CultureInfo.CurrentCulture);
                            this.combobox.Items.Add(labelValue);

                            int itemWidth = TextRenderer.MeasureText(labelValue, this.Font).Width;
                            if (itemWidth > maxWidth)
                            {
                                maxWidth = itemWidth;
                            }
                        }
                    }

                    if (maxWidth != 0)
                    {
                        this.combobox.DropDownWidth = maxWidth;
                    }

                    this.combobox.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of Modify Symbol.
        /// </summary>
        /// <value>true if label is shown; otherwise false.</value>
        [Browsable(true)]
        [Description("Gets or sets the visibility of Modify Symbol.")]       
        public bool HideModifySymbol
        {
          get
            {
                return this.picPencil.Visible;
            }
          set
            {
                this.picPencil.Visible = value;

                if (value)
                {
                    if (this.tableLayoutPanel.GetColumn(this.picPencil) >= 0)
                    {
                        this.tableLayoutPanel.ColumnStyles[this.tableLayoutPanel.GetColumn(this.picPencil)].Width = 25;
                    }
                }
                else
                {
                    if (this.tableLayoutPanel.GetColumn(this.picPencil) >= 0)
                    {
                        this.tableLayoutPanel.ColumnStyles[this.tableLayoutPanel.GetColumn(this.picPencil)].Width = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets controlModifiedCv
        /// </summary>
        /// <value>if set to <c>true</c> [Pen symbol visible].</value>
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Modified from current value")]
        public bool ModifiedCv
        {
            get
            {
                return this.picPencil.Visible;
            }

            set
            {
                SetPicPencilVisibility(value);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SketchviewUserControl));
            this.lblName = new Label();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.panel = new Panel();
            this.picPencil = new PictureBox();
            this.components = new Container();
            this.toolTipUsrCtrl = new ToolTip(this.components);
            this.tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)this.picPencil).BeginInit();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoEllipsis = true;
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.BackColor = SystemColors.Control;
            this.lblName.Name = "lblName";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.BackColor = Color.White;
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.panel, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.picPencil, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.lblName, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // panel
            // 
            this.panel.BackColor = SystemColors.Control;
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // picPencil
            // 
            this.picPencil.BackColor = Color.White;
            resources.ApplyResources(this.picPencil, "picPencil");
            this.picPencil.Name = "picPencil";
            this.picPencil.TabStop = false;
            // 
            // SketchviewUserControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.tableLayoutPanel);
            resources.ApplyResources(this, "$this");
            this.Name = "SketchviewUserControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)this.picPencil).EndInit();
            this.ResumeLayout(false);
        }
    }
}
