using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DD.SysDev.Architecture;

namespace ATV320FunctionsTools
{
    /// <summary>
    /// Modeless "please wait" box shown while the brick runs a long job (factory reset, optimized
    /// motor parameters). The box runs its own message loop on a UI thread, so the worker that
    /// launched it keeps working; CloseWaitDialogBox closes it and waits for that thread to end.
    /// </summary>
    public class PleaseDialogBoxManager
    {
        private readonly DeviceBrick owner;
        private Form waitForm;
        private Thread uiThread;

        /// <summary>Creates the wait box manager of a device; the box is titled with the device's id.</summary>
        public PleaseDialogBoxManager(DeviceBrick deviceBrick)
        {
            owner = deviceBrick;
        }

        /// <summary>Shows the wait box on its own UI thread and returns once the box is created.</summary>
        public void LaunchWaitDialogBox()
        {
            using (ManualResetEvent shown = new ManualResetEvent(false))
            {
                uiThread = new Thread(() =>
                {
                    Form form = new Form();
                    form.Text = owner.Id;
                    form.FormBorderStyle = FormBorderStyle.FixedDialog;
                    form.ControlBox = false;
                    form.ShowInTaskbar = false;
                    form.TopMost = true;
                    form.StartPosition = FormStartPosition.CenterScreen;
                    form.ClientSize = new Size(260, 60);
                    form.Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                    form.HandleCreated += (s, e) => shown.Set();
                    waitForm = form;
                    Application.Run(form);
                });
                uiThread.IsBackground = true;
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start();
                shown.WaitOne();
            }
        }

        /// <summary>Closes the wait box and waits for its UI thread to end.</summary>
        public void CloseWaitDialogBox()
        {
            waitForm.BeginInvoke(new MethodInvoker(waitForm.Close));
            uiThread.Join();
        }
    }
}
