// Stand-in for the GUI framework's dialog boxes (GUILibraryInterfaces.DialogBox): plain WinForms.
// A dialog box is a user control; the frame builds it (BuildLayout), gives it its data
// (SetUserData), shows it in a window of its own and hands back its Result array.
using System;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;

namespace GUILibraryInterfaces.DialogBox
{
    public enum DialogBoxStyle
    {
        OkCancel,
        YesNo,
        InformationStandard
    }

    public enum DialogBoxResult
    {
        OK,
        Cancel,
        Yes,
        No
    }

    /// <summary>Base of every dialog box: a user control with a title and a result array.</summary>
    public class PSDialogBoxGeneric : UserControl
    {
        /// <summary>Slots of the result array the frame gives each dialog box.</summary>
        public const int ResultSlots = 3;

        protected string panelId;
        private DialogBoxStyle dialogBoxStyle = DialogBoxStyle.OkCancel;

        public PSDialogBoxGeneric()
        {
            Result = new object[ResultSlots];
            PSBackColor = new PSPropertyModel();
            PSVisible = new PSPropertyModel();
            PSWidgetIdentifer = new PSPropertyModel();
        }

        public string PanelId { get { return panelId; } }

        public string Title { get; set; }

        /// <summary>The array handed back to the caller of the frame's display.</summary>
        public object Result { get; set; }

        public PSPropertyModel PSBackColor { get; private set; }
        public PSPropertyModel PSVisible { get; private set; }
        public PSPropertyModel PSWidgetIdentifer { get; private set; }

        public DialogBoxStyle DialogBoxStyle
        {
            get { return dialogBoxStyle; }
            set { dialogBoxStyle = value; OnDialogBoxStyleChanged(); }
        }

        protected virtual void OnDialogBoxStyleChanged() { }

        public virtual void BuildLayout(string context) { }

        public virtual void SetUserData(params object[] userData)
        {
        }

        /// <summary>True when the dialog box may close on its OK button.</summary>
        protected virtual bool ValidateDialog()
        {
            return true;
        }

        /// <summary>Closes the window that holds the dialog box.</summary>
        public void CloseDialogBox()
        {
            Form form = FindForm();
            if (form != null)
                form.Close();
        }

        /// <summary>Raised once a dialog box shown by <see cref="Show"/> is on screen.</summary>
        public static event Action<PSDialogBoxGeneric> DialogBoxShown;

        /// <summary>
        /// The frame's display: builds the box for the context, gives it the data, shows it modal in
        /// a window (with or without border) and returns its result array.
        /// </summary>
        public static object[] Show(PSDialogBoxGeneric box, string context, object[] userData, bool border)
        {
            box.BuildLayout(context);
            box.SetUserData(userData);
            using (Form form = new Form())
            {
                form.Text = box.Title ?? context;
                form.FormBorderStyle = border ? FormBorderStyle.FixedDialog : FormBorderStyle.None;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ClientSize = box.Size;
                box.Dock = DockStyle.Fill;
                form.Controls.Add(box);
                form.Shown += (s, e) => DialogBoxShown?.Invoke(box);
                form.ShowDialog();
                form.Controls.Remove(box);
            }
            return box.Result as object[];
        }
    }

    /// <summary>The OK/Cancel command bar at the bottom of a standard dialog box.</summary>
    public class PSCommandBar : FlowLayoutPanel
    {
        public Button buttonOK;
        public Button buttonCancel;

        public PSCommandBar()
        {
            FlowDirection = FlowDirection.RightToLeft;
            Dock = DockStyle.Bottom;
            Height = 40;
            Padding = new Padding(6);
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Size = new Size(80, 26) };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Size = new Size(80, 26) };
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
        }
    }

    /// <summary>Dialog box with the command bar: OK validates then closes, Cancel closes.</summary>
    public class PSDialogBoxStandard : PSDialogBoxGeneric
    {
        public PSDialogBoxStandard()
        {
            CommandBar = new PSCommandBar();
            Controls.Add(CommandBar);
            CommandBar.buttonOK.Click += (s, e) =>
            {
                if (ValidateDialog())
                {
                    DialogBoxResult = DialogBoxStyle == DialogBoxStyle.YesNo ? DialogBoxResult.Yes : DialogBoxResult.OK;
                    CloseDialogBox();
                }
            };
            CommandBar.buttonCancel.Click += (s, e) =>
            {
                DialogBoxResult = DialogBoxStyle == DialogBoxStyle.YesNo ? DialogBoxResult.No : DialogBoxResult.Cancel;
                CloseDialogBox();
            };
            OnDialogBoxStyleChanged();
        }

        public PSCommandBar CommandBar { get; private set; }

        /// <summary>The command-bar button that closed the box; Cancel when the window was closed.</summary>
        public DialogBoxResult DialogBoxResult { get; private set; } = DialogBoxResult.Cancel;

        protected override void OnDialogBoxStyleChanged()
        {
            if (CommandBar == null)
                return;
            bool yesNo = DialogBoxStyle == DialogBoxStyle.YesNo;
            CommandBar.buttonOK.Text = yesNo ? "Yes" : "OK";
            CommandBar.buttonCancel.Text = yesNo ? "No" : "Cancel";
            CommandBar.buttonCancel.Visible = DialogBoxStyle != DialogBoxStyle.InformationStandard;
        }
    }
}
