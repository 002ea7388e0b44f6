/*
 * Defines an information dialog that displays a version passed in by the caller. SetUserData
 * writes userData[0] into lblOldVersion and uses label4's resource text as a format string, with
 * userData[0] as its first argument. BuildLayout relabels the OK button with the CONTINUE resource
 * and lets it grow to fit. All other texts and the layout come from the form's resources.
 */
using GUILibraryInterfaces.DialogBox;
using System.ComponentModel;
using ATV320SystemServices.Properties;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;

namespace ATV320SystemServices.src.Loader
{
    public class ForwardCompatLoaderFile : PSDialogBoxStandard
    {
        #region local attributes
        private Label label4;
        private PictureBox pictureBox1;
        private Label lblVersion;
        private Label label3;
        private Label lblOldVersion;
        private IContainer components;
        #endregion

        #region constructor
        public ForwardCompatLoaderFile()
        {
            InitializeComponent();
        }
        #endregion

        #region public methods
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            this.CommandBar.buttonOK.Text = Resources.CONTINUE;
            this.CommandBar.buttonOK.AutoSize = true;
        }

        /// <summary>
        /// Null or empty user data leaves both labels as loaded from resources; base.SetUserData
        /// runs in either case.
        /// </summary>
        public override void SetUserData(params object[] userData)
        {
            if (userData != null && userData.Length > 0)
            {
                this.lblOldVersion.Text = userData[0].ToString();
                // Formatting replaces label4.Text in place, so a later call formats the already
                // substituted text.
                this.label4.Text = string.Format(this.label4.Text, userData[0]);
            }
            base.SetUserData(userData);
        }


        #endregion

        #region private methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForwardCompatLoaderFile));
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblOldVersion = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ATV320SystemServices.Properties.Resources.info;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // lblOldVersion
            // 
            resources.ApplyResources(this.lblOldVersion, "lblOldVersion");
            this.lblOldVersion.Name = "lblOldVersion";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // ForwardCompatLoaderFile
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblOldVersion);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblVersion);
            this.DialogBoxStyle = GUILibraryInterfaces.DialogBox.DialogBoxStyle.InformationStandard;
            this.Name = "ForwardCompatLoaderFile";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Equal;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = OperationValue.Equal;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = OperationValue.Equal;
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.lblVersion, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.lblOldVersion, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
