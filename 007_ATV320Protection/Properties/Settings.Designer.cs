namespace ATV320Protection.Properties
{
    using System.Configuration;

    /// <summary>Application settings: the last known protection codes (0 when none).</summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public ushort COD
        {
            get { return (ushort)this["COD"]; }
            set { this["COD"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public ushort COD2
        {
            get { return (ushort)this["COD2"]; }
            set { this["COD2"] = value; }
        }
    }
}
