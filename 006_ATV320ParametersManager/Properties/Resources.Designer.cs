// Strongly typed access to Properties/Resources.resx (the part's own texts).
namespace ATV320ParametersManager.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("ATV320ParametersManager.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ConfChangeInProgress
        {
            get { return ResourceManager.GetString("ConfChangeInProgress", resourceCulture); }
        }

        internal static string INITIALIZING_PARAMETERS
        {
            get { return ResourceManager.GetString("INITIALIZING_PARAMETERS", resourceCulture); }
        }

        internal static string UPDATE_GATTINGOFF
        {
            get { return ResourceManager.GetString("UPDATE_GATTINGOFF", resourceCulture); }
        }

        internal static string PARAMETER_PERSONALIZATION_TITLE
        {
            get { return ResourceManager.GetString("PARAMETER_PERSONALIZATION_TITLE", resourceCulture); }
        }

        internal static string PARAMETER_PERSONALIZATION_STATUS_MESSAGE
        {
            get { return ResourceManager.GetString("PARAMETER_PERSONALIZATION_STATUS_MESSAGE", resourceCulture); }
        }

        internal static string ACTIVE_CONF_TITLE
        {
            get { return ResourceManager.GetString("ACTIVE_CONF_TITLE", resourceCulture); }
        }

        internal static string ActiveConfiguration
        {
            get { return ResourceManager.GetString("ActiveConfiguration", resourceCulture); }
        }

        internal static string MotorReferenceMappingConfigMissing
        {
            get { return ResourceManager.GetString("MotorReferenceMappingConfigMissing", resourceCulture); }
        }

        internal static string MotorReferenceMappingSchemaMissing
        {
            get { return ResourceManager.GetString("MotorReferenceMappingSchemaMissing", resourceCulture); }
        }
    }
}
