namespace ATV320Protection.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>Strongly-typed access to Properties/Resources.resx.</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("ATV320Protection.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string TITLE_TRANSFER_RIGHT => ResourceManager.GetString("TITLE_TRANSFER_RIGHT", Culture);
        internal static string TRANSFER_RIGHTS_SUCCESS => ResourceManager.GetString("TRANSFER_RIGHTS_SUCCESS", Culture);
        internal static string PASSWORD_DEFINED => ResourceManager.GetString("PASSWORD_DEFINED", Culture);
        internal static string PASSWORD_NOT_DEFINED => ResourceManager.GetString("PASSWORD_NOT_DEFINED", Culture);
        internal static string UPLOAD_RIGHTS => ResourceManager.GetString("UPLOAD_RIGHTS", Culture);
        internal static string DOWNLOAD_RIGHTS => ResourceManager.GetString("DOWNLOAD_RIGHTS", Culture);
    }
}
