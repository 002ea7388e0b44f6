namespace ATV320SystemServices.Properties
{
    using System.Drawing;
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
                    resourceMan = new ResourceManager("ATV320SystemServices.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string TITLE_DRIVE_IN_FAULT_ASK_TO_CONTINUE => ResourceManager.GetString("TITLE_DRIVE_IN_FAULT_ASK_TO_CONTINUE", Culture);
        internal static string CONTINUE => ResourceManager.GetString("CONTINUE", Culture);
        internal static Bitmap info => (Bitmap)ResourceManager.GetObject("info", Culture);
        internal static Bitmap ATV320_Book => (Bitmap)ResourceManager.GetObject("ATV320_Book", Culture);
        internal static Bitmap ATV320_Compact => (Bitmap)ResourceManager.GetObject("ATV320_Compact", Culture);
        internal static Bitmap ATV320Vario => (Bitmap)ResourceManager.GetObject("ATV320Vario", Culture);
    }
}
