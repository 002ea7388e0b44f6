/*
 * Implements a Yes/No dialog for choosing the ATV320 family among Book, Compact, W and Solar.
 * SetUserData takes a device brick, sets its temporary Drive_PWT attribute to "2", and narrows the
 * choices according to the temporary Drive_Reference value. The radio buttons' CheckedChanged
 * handler keeps two fields in step with the choice. ValidateDialog copies them into Result as a
 * success flag, a code of 3 for Book or 2 otherwise, and a value of 253 for W or 255 otherwise.
 */
using System;
using System.ComponentModel;
using ATV320SystemServices.Properties;
using GUILibraryInterfaces.DialogBox;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;

namespace ATV320SystemServices.src.Loader
{
    public class SetTopoBookOrCompact : PSDialogBoxStandard
    {
        private const String _Model = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp";

        #region Local attributs - Members(s)

        private IContainer components;
        private PictureBox pBAtv320Book;
        private PictureBox pBAtv320Compact;
        private RadioButton rdAtv320Book;
        private RadioButton rdAtv320Compact;
        private PictureBox pBAtv320W;
        private RadioButton rdAtv320W;
        private PictureBox pBAtv320Solar;
        private RadioButton rdAtv320Solar;

        /// <summary>
        /// Defaults match the Book button, which the constructor checks.
        /// </summary>
        private bool isBookSelected = true;
        /// <summary>
        /// 255 for Book, Compact and Solar; 253 for W.
        /// </summary>
        private short prtValue = 255;
        #endregion

        #region Constructor(s)

        public SetTopoBookOrCompact()
        {
            InitializeComponent();
            panelId = "SetTopoBookOrCompact";
            base.DialogBoxStyle = DialogBoxStyle.YesNo;
            // Setting Checked raises CheckedChanged, which sets the same Book defaults the fields
            // already hold.
            this.rdAtv320Book.Checked = true;

        }
        #endregion

        #region Public methods
        public override void SetUserData(params object[] userData)
        {
            if (userData != null && userData.Length > 0)
            {
                // Both lookups go through the first user-data element. If it is not an
                // IDeviceBrick or an attribute is missing, the null-conditional chain yields null
                // and that step is skipped.
                ParametersManager.Valorizations.Attributes.IAttribute attrLSFT
                      = ((userData[0] as DD.SysDev.Architecture.IDeviceBrick)
                                     ?.ParametersManager
                                     ?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_PWT"));
                attrLSFT?.ChangeFromString(this, "2");

                ParametersManager.Valorizations.Attributes.IAttribute attrReference
                                     = ((userData[0] as DD.SysDev.Architecture.IDeviceBrick)
                                     ?.ParametersManager
                                     ?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference"));
                // A null or empty reference leaves every choice enabled with Book checked.
                if (attrReference != null && !String.IsNullOrEmpty(attrReference.AsDisplayedValue()))
                {
                    // The suffix test runs first, so a reference ending in M3C or S6C takes this
                    // branch even if it contains 412; only Compact and W stay enabled, and Compact
                    // is checked.
                    if (attrReference.AsDisplayedValue().EndsWith("M3C") || attrReference.AsDisplayedValue().EndsWith("S6C"))
                    {
                        rdAtv320Book.Enabled = false;
                        pBAtv320Book.Enabled = false;
                        rdAtv320Compact.Checked = true;
                        rdAtv320Solar.Enabled = false;
                        pBAtv320Solar.Enabled = false;
                    }
                    else if (attrReference.AsDisplayedValue().Contains("412"))
                    {
                        rdAtv320Book.Enabled = false;
                        pBAtv320Book.Enabled = false;
                        rdAtv320Compact.Enabled = false;
                        pBAtv320Compact.Enabled = false;
                        rdAtv320W.Enabled = false;
                        pBAtv320W.Enabled = false;
                        rdAtv320Solar.Checked = true;
                    }
                    else
                    {
                        // Every remaining reference disables only Solar.
                        rdAtv320Solar.Enabled = false;
                        pBAtv320Solar.Enabled = false;
                    }

                }
                // Reached only when user data is present.
                base.SetUserData(userData);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Protected - Member(s)
        /// <summary>
        /// Result must hold at least three slots: [0] gets true, [1] the Int16 family code, [2]
        /// prtValue; the base validation's outcome is returned.
        /// </summary>
        protected override bool ValidateDialog()
        {
            // Book maps to 3; any other family maps to 2.
            Int16 lsft = 3; //Book By default
            if (isBookSelected)
            {
                lsft = 3;
            }
            else
            {
                lsft = 2;
            }
            ((Object[])Result)[0] = true;
            ((Object[])Result)[1] = lsft;
            ((Object[])Result)[2] = prtValue;
            return base.ValidateDialog();
        }

        #endregion

        #region Local events
        /// <summary>
        /// Wired to CheckedChanged, so it runs for the button being cleared as well as the one
        /// being set. It ignores rb.Checked, so the fields follow whichever button raised the event
        /// last.
        /// </summary>
        private void OnATV320FamilyClick(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (rb.Name == "rdAtv320Book")
                {
                    isBookSelected = true;
                    prtValue = 255;
                }
                else if (rb.Name == "rdAtv320Compact" || rb.Name == "rdAtv320Solar")
                {
                    isBookSelected = false;
                    prtValue = 255;
                }
                else if (rb.Name == "rdAtv320W")
                {
                    isBookSelected = false;
                    prtValue = 253;
                }
                else
                {
                    // An unknown name resets only isBookSelected and keeps the previous prtValue.
                    isBookSelected = true;
                }
            }
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetTopoBookOrCompact));
            this.pBAtv320Book = new System.Windows.Forms.PictureBox();
            this.pBAtv320Compact = new System.Windows.Forms.PictureBox();
            this.rdAtv320Book = new System.Windows.Forms.RadioButton();
            this.rdAtv320Compact = new System.Windows.Forms.RadioButton();
            this.pBAtv320W = new System.Windows.Forms.PictureBox();
            this.rdAtv320W = new System.Windows.Forms.RadioButton();
            this.pBAtv320Solar = new System.Windows.Forms.PictureBox();
            this.rdAtv320Solar = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320Book)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320Compact)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320W)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320Solar)).BeginInit();
            this.SuspendLayout();
            // 
            // pBAtv320Book
            // 
            this.pBAtv320Book.Image = global::ATV320SystemServices.Properties.Resources.ATV320_Book;
            this.pBAtv320Book.Location = new System.Drawing.Point(16, 19);
            this.pBAtv320Book.Name = "pBAtv320Book";
            this.pBAtv320Book.Size = new System.Drawing.Size(75, 67);
            this.pBAtv320Book.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pBAtv320Book.TabIndex = 15;
            this.pBAtv320Book.TabStop = false;
            // 
            // pBAtv320Compact
            // 
            this.pBAtv320Compact.Image = global::ATV320SystemServices.Properties.Resources.ATV320_Compact;
            this.pBAtv320Compact.Location = new System.Drawing.Point(124, 19);
            this.pBAtv320Compact.Name = "pBAtv320Compact";
            this.pBAtv320Compact.Size = new System.Drawing.Size(75, 67);
            this.pBAtv320Compact.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pBAtv320Compact.TabIndex = 16;
            this.pBAtv320Compact.TabStop = false;
            // 
            // rdAtv320Book
            // 
            this.rdAtv320Book.AutoSize = true;
            this.rdAtv320Book.Location = new System.Drawing.Point(3, 103);
            this.rdAtv320Book.Name = "rdAtv320Book";
            this.rdAtv320Book.Size = new System.Drawing.Size(112, 21);
            this.rdAtv320Book.TabIndex = 18;
            this.rdAtv320Book.TabStop = true;
            this.rdAtv320Book.Tag = "ATV320B";
            this.rdAtv320Book.Text = "ATV320Book";
            this.rdAtv320Book.UseVisualStyleBackColor = true;
            this.rdAtv320Book.CheckedChanged += new System.EventHandler(this.OnATV320FamilyClick);
            // 
            // rdAtv320Compact
            // 
            this.rdAtv320Compact.AutoSize = true;
            this.rdAtv320Compact.Location = new System.Drawing.Point(115, 103);
            this.rdAtv320Compact.Name = "rdAtv320Compact";
            this.rdAtv320Compact.Size = new System.Drawing.Size(135, 21);
            this.rdAtv320Compact.TabIndex = 19;
            this.rdAtv320Compact.TabStop = true;
            this.rdAtv320Compact.Tag = "ATV320C";
            this.rdAtv320Compact.Text = "ATV320Compact";
            this.rdAtv320Compact.UseVisualStyleBackColor = true;
            this.rdAtv320Compact.CheckedChanged += new System.EventHandler(this.OnATV320FamilyClick);
            // 
            // pBAtv320W
            // 
            this.pBAtv320W.Image = global::ATV320SystemServices.Properties.Resources.ATV320Vario;
            this.pBAtv320W.Location = new System.Drawing.Point(238, 19);
            this.pBAtv320W.Name = "pBAtv320W";
            this.pBAtv320W.Size = new System.Drawing.Size(75, 67);
            this.pBAtv320W.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pBAtv320W.TabIndex = 17;
            this.pBAtv320W.TabStop = false;
            // 
            // rdAtv320W
            // 
            this.rdAtv320W.AutoSize = true;
            this.rdAtv320W.Location = new System.Drawing.Point(241, 103);
            this.rdAtv320W.Name = "rdAtv320W";
            this.rdAtv320W.Size = new System.Drawing.Size(98, 21);
            this.rdAtv320W.TabIndex = 20;
            this.rdAtv320W.TabStop = true;
            this.rdAtv320W.Tag = "ATV320W";
            this.rdAtv320W.Text = "ATV320W*";
            this.rdAtv320W.UseVisualStyleBackColor = true;
            this.rdAtv320W.CheckedChanged += new System.EventHandler(this.OnATV320FamilyClick);
            // 
            // pBAtv320Solar
            // 
            this.pBAtv320Solar.Image = ((System.Drawing.Image)(resources.GetObject("pBAtv320Solar.Image")));
            this.pBAtv320Solar.Location = new System.Drawing.Point(340, 19);
            this.pBAtv320Solar.Name = "pBAtv320Solar";
            this.pBAtv320Solar.Size = new System.Drawing.Size(75, 67);
            this.pBAtv320Solar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pBAtv320Solar.TabIndex = 21;
            this.pBAtv320Solar.TabStop = false;
            // 
            // rdAtv320Solar
            // 
            this.rdAtv320Solar.AutoSize = true;
            this.rdAtv320Solar.Location = new System.Drawing.Point(330, 103);
            this.rdAtv320Solar.Name = "rdAtv320Solar";
            this.rdAtv320Solar.Size = new System.Drawing.Size(113, 21);
            this.rdAtv320Solar.TabIndex = 22;
            this.rdAtv320Solar.TabStop = true;
            this.rdAtv320Solar.Tag = "ATV320S";
            this.rdAtv320Solar.Text = "ATV320Solar";
            this.rdAtv320Solar.UseVisualStyleBackColor = true;
            this.rdAtv320Solar.CheckedChanged += new System.EventHandler(this.OnATV320FamilyClick);
            // 
            // SetTopoBookOrCompact
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.rdAtv320Solar);
            this.Controls.Add(this.pBAtv320Solar);
            this.Controls.Add(this.rdAtv320W);
            this.Controls.Add(this.pBAtv320W);
            this.Controls.Add(this.rdAtv320Book);
            this.Controls.Add(this.rdAtv320Compact);
            this.Controls.Add(this.pBAtv320Compact);
            this.Controls.Add(this.pBAtv320Book);
            this.Name = "SetTopoBookOrCompact";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.Size = new System.Drawing.Size(437, 187);
            this.Controls.SetChildIndex(this.pBAtv320Book, 0);
            this.Controls.SetChildIndex(this.pBAtv320Compact, 0);
            this.Controls.SetChildIndex(this.rdAtv320Compact, 0);
            this.Controls.SetChildIndex(this.rdAtv320Book, 0);
            this.Controls.SetChildIndex(this.pBAtv320W, 0);
            this.Controls.SetChildIndex(this.rdAtv320W, 0);
            this.Controls.SetChildIndex(this.pBAtv320Solar, 0);
            this.Controls.SetChildIndex(this.rdAtv320Solar, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320Book)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320Compact)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320W)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pBAtv320Solar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
