using System;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace Tests.SystemServices
{
    /// <summary>Plays the user at a dialog box shown by the frame: acts once the box is on screen.</summary>
    public static class DialogDriver
    {
        /// <summary>Runs <paramref name="run"/>; each box it shows gets <paramref name="user"/> (the box is kept in Shown).</summary>
        public static T Run<T>(Action<PSDialogBoxGeneric> user, Func<T> run, out PSDialogBoxGeneric shown)
        {
            PSDialogBoxGeneric box = null;
            Exception error = null;
            Action<PSDialogBoxGeneric> handler = b =>
            {
                box = b;
                try { user(b); }
                catch (Exception e) { error = e; b.CloseDialogBox(); }
            };
            PSDialogBoxGeneric.DialogBoxShown += handler;
            try
            {
                T result = run();
                if (error != null) throw new Exception("dialog user failed", error);
                shown = box;
                return result;
            }
            finally
            {
                PSDialogBoxGeneric.DialogBoxShown -= handler;
            }
        }

        public static T Find<T>(PSDialogBoxGeneric box, string name) where T : Control
        {
            return (T)box.Controls.Find(name, true)[0];
        }

        /// <summary>Clicks the named button, or checks the named radio button.</summary>
        public static Action<PSDialogBoxGeneric> Press(params string[] names)
        {
            return box =>
            {
                foreach (string name in names)
                {
                    Control control = box.Controls.Find(name, true)[0];
                    if (control is RadioButton) ((RadioButton)control).Checked = true;
                    else ((Button)control).PerformClick();
                }
            };
        }
    }
}
