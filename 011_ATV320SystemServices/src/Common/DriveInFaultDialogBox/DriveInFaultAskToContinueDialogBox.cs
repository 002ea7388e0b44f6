/*
 * Shows a fixed-text dialog saying the drive is in fault and offering either a factory-settings
 * reset or cancellation. BuildLayout stores Cancel in the first slot of Result. Clicking either
 * button overwrites that slot with the matching choice and closes the dialog, so callers read the
 * choice from Result[0].
 */
using GUILibraryInterfaces.DialogBox;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ATV320SystemServices.Common.DriveInFaultDialogBox
{
    public class DriveInFaultAskToContinueDialogBox : PSDialogBoxGeneric
    {
        #region Inner Enums

        /// <summary>
        /// Choices written to Result[0]; the handlers here assign only Cancel and
        /// ResetToFactorySettings.
        /// </summary>
        public enum ResultDialogBox
        {
            Cancel,
            Continue,
            ResetToFactorySettings
        }

        #endregion

        #region Private Members(s)

        private IContainer components;
        private Button btReset;
        private Button btCancel;
        private Label label1;
        private Label label2;

        #endregion

        #region Constructor(s)

        public DriveInFaultAskToContinueDialogBox()
        {
            this.InitializeComponent();
            this.Dock = DockStyle.Fill;
            Title = ATV320SystemServices.Properties.Resources.TITLE_DRIVE_IN_FAULT_ASK_TO_CONTINUE;
        }

        #endregion

        #region Overriden Method(s)

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws an etched line along the top edge of a rectangle starting 50 pixels above the
            // bottom, at y = 225 for the designed height of 275.
            ControlPaint.DrawBorder3D(e.Graphics, 0, Height - 50, Width, Height - 50, Border3DStyle.Etched, Border3DSide.Top);
        }

        #endregion

        #region Private Method(s)

        /// <summary>
        /// Result must be an object[] with at least one slot. A sender other than the two buttons
        /// leaves Result unchanged, but the dialog still closes.
        /// </summary>
        private void OnButtonClicked(object sender, System.EventArgs e)
        {
            if (sender == btReset)
            {
                ((object[])Result)[0] = ResultDialogBox.ResetToFactorySettings;
            }
            else if (sender == btCancel)
            {
                ((object[])Result)[0] = ResultDialogBox.Cancel;
            }
            this.CloseDialogBox();
        }

        #endregion

        #region Public Method(s)

        /// <summary>
        /// Sets the default before any click, so Result[0] holds Cancel unless a button handler
        /// replaces it.
        /// </summary>
        public override void BuildLayout(string context)
        {
            ((object[])Result)[0] = ResultDialogBox.Cancel;
        }

        /// <summary>
        /// Disposes designer components only on explicit disposal, then lets the base release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion 

        #region Private Method(s)

        private void InitializeComponent()
        {
            this.btReset = new Button();
            this.btCancel = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            SuspendLayout();
            // 
            // btReset
            // 
            this.btReset.Location = new Point(58, 138);
            this.btReset.Name = "btReset";
            this.btReset.Size = new Size(159, 26);
            this.btReset.TabIndex = 1;
            this.btReset.Text = "Reset to  Factory Settings";
            this.btReset.UseVisualStyleBackColor = true;
            this.btReset.Click += new System.EventHandler(this.OnButtonClicked);
            // 
            // btCancel
            // 
            this.btCancel.Location = new Point(264, 138);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(159, 26);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.OnButtonClicked);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(35, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(404, 34);
            this.label1.TabIndex = 3;
            this.label1.Text = "Drive is in fault,  the configuration is not consistent.";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;

            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(35, 69);
            this.label2.Name = "label2";
            this.label2.Size = new Size(404, 34);
            this.label2.TabIndex = 3;
            this.label2.Text = "Please choose an action:";
            this.label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // DriveInFaultAskToContinueDialogBox
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btReset);
            this.Name = "DriveInFaultAskToContinueDialogBox";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.Size = new Size(482, 275);
            ResumeLayout(false);
        }
        #endregion
    }
}
