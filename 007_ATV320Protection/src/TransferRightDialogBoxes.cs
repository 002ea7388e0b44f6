/*
 * Edits a drive's transfer rights with two drop-down lists whose selected index is the parameter
 * value itself. BuildLayout presets the Cancel result, SetUserData selects the indices from the
 * given TransferRights, and ValidateDialog builds the edited TransferRights from the indices. The
 * two subclasses only supply the panel id and the message shown above the lists.
 */
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;
using ATV320Protection.Properties;

namespace ATV320Protection
{
    /// <summary>
    /// Edits the transfer rights given as userData[0]. Result is {DialogBoxResult.OK, edited
    /// TransferRights} after OK and {DialogBoxResult.Cancel, null} otherwise.
    /// </summary>
    public abstract class TransferRightDialogBox : PSDialogBoxStandard
    {
        /// <summary>
        /// The order of the labels is the mapping: label index equals the upload-rights value, so 0
        /// shows "Upload allowed" and 1 "Upload not allowed".
        /// </summary>
        private static readonly string[] UploadRightsLabels = { "Upload allowed", "Upload not allowed" };
        /// <summary>
        /// Same mapping for download rights: a DownloadRights of 3 selects "Locked or unlocked
        /// drive", and 0 selects "Locked drive only".
        /// </summary>
        private static readonly string[] DownloadRightsLabels = { "Locked drive only", "Unlocked drive only", "Not allowed", "Locked or unlocked drive" };

        private readonly Label lblMessage;
        private readonly Label lblUpload;
        private readonly Label lblDownload;
        protected readonly ComboBox cbUpload;
        protected readonly ComboBox cbDownload;

        protected TransferRightDialogBox(string panelId, string message)
        {
            this.panelId = panelId;
            this.lblMessage = new Label { Name = "lblMessage", Text = message, Location = new Point(12, 12), Size = new Size(380, 34) };
            this.lblUpload = new Label { Name = "lblUpload", Text = Resources.UPLOAD_RIGHTS, Location = new Point(12, 58), Size = new Size(130, 21) };
            this.lblDownload = new Label { Name = "lblDownload", Text = Resources.DOWNLOAD_RIGHTS, Location = new Point(12, 90), Size = new Size(130, 21) };
            this.cbUpload = new ComboBox { Name = "cbUpload", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 55), Size = new Size(230, 21) };
            this.cbDownload = new ComboBox { Name = "cbDownload", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 87), Size = new Size(230, 21) };
            this.cbUpload.Items.AddRange(UploadRightsLabels);
            this.cbDownload.Items.AddRange(DownloadRightsLabels);
            this.Controls.AddRange(new Control[] { this.lblMessage, this.lblUpload, this.cbUpload, this.lblDownload, this.cbDownload });
            this.DialogBoxStyle = DialogBoxStyle.OkCancel;
            this.Size = new Size(400, 170);
        }

        public override void BuildLayout(string context)
        {
            // Title and the Cancel default are set after the base layout, so Cancel with a null
            // TransferRights stands unless ValidateDialog runs.
            base.BuildLayout(context);
            Title = Resources.TITLE_TRANSFER_RIGHT;
            ((object[])Result)[0] = DialogBoxResult.Cancel;
            ((object[])Result)[1] = null;
        }

        /// <summary>
        /// Each value is used directly as a list index, so upload must be within 0..1 and download
        /// within 0..3; an index past the list's end makes the SelectedIndex setter throw.
        /// </summary>
        public override void SetUserData(params object[] userData)
        {
            TransferRights rights = (TransferRights)userData[0];
            this.cbUpload.SelectedIndex = rights.UploadRights;
            this.cbDownload.SelectedIndex = rights.DownloadRights;
            base.SetUserData(userData);
        }

        /// <summary>
        /// The indices are cast back to short, e.g. upload index 1 and download index 2 give
        /// TransferRights(1, 2); a list with no selection yields -1.
        /// </summary>
        protected override bool ValidateDialog()
        {
            ((object[])Result)[0] = DialogBoxResult.OK;
            ((object[])Result)[1] = new TransferRights((short)this.cbUpload.SelectedIndex, (short)this.cbDownload.SelectedIndex);
            return base.ValidateDialog();
        }
    }

    /// <summary>Shown by TransferRightService when the drive has a password (COD or COD2 set).</summary>
    public class TransferRightWhenPasswordDefinedDialogBox : TransferRightDialogBox
    {
        public TransferRightWhenPasswordDefinedDialogBox()
            : base("TransferRightWhenPasswordDefinedDialogBox", Resources.PASSWORD_DEFINED)
        {
        }
    }

    /// <summary>Shown by TransferRightService when the drive has no password.</summary>
    public class TransferRightWhenPasswordNotDefinedDialogBox : TransferRightDialogBox
    {
        public TransferRightWhenPasswordNotDefinedDialogBox()
            : base("TransferRightWhenPasswordNotDefinedDialogBox", Resources.PASSWORD_NOT_DEFINED)
        {
        }
    }
}
