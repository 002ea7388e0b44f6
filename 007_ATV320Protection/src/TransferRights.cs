namespace ATV320Protection
{
    /// <summary>
    /// The drive's transfer rights: the values of its upload-rights (ULR) and download-rights (DLR)
    /// parameters.
    /// </summary>
    public class TransferRights
    {
        public TransferRights(short uploadRights, short downloadRights)
        {
            this.UploadRights = uploadRights;
            this.DownloadRights = downloadRights;
        }

        public short UploadRights { get; set; }

        public short DownloadRights { get; set; }
    }
}
