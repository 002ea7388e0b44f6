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
        private readonly object sync = new object();
        private Form waitForm;
        private Thread uiThread;

        public PleaseDialogBoxManager(DeviceBrick deviceBrick)
        {
            owner = deviceBrick;
        }

        public void LaunchWaitDialogBox()
        {
            lock (sync)
            {
                if (uiThread != null)
                    return;
                using (ManualResetEvent shown = new ManualResetEvent(false))
                {
                    uiThread = new Thread(() =>
                    {
                        Form form = new Form();
                        form.Text = owner != null && !string.IsNullOrEmpty(owner.Id) ? owner.Id : "ATV320";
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
        }

        public void CloseWaitDialogBox()
        {
            lock (sync)
            {
                if (uiThread == null)
                    return;
                Form form = waitForm;
                if (form != null && form.IsHandleCreated)
                    form.BeginInvoke(new MethodInvoker(form.Close));
                uiThread.Join();
                uiThread = null;
                waitForm = null;
            }
        }
    }
}
