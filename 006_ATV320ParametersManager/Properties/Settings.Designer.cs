// Application settings of the part: where the motor-reference mapping and its schema are found
// (relative to the host's data folder) and the schema's namespace.
namespace ATV320ParametersManager.Properties
{
    using System.Configuration;

    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("data\\ATV320\\ATV320ParametersManager\\MotorReferenceMapping.xml")]
        public string MotorReferenceConfigurationFilePath
        {
            get { return (string)this["MotorReferenceConfigurationFilePath"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("data\\Schemas\\ATV320\\ATV320ParametersManager\\MotorReferenceMapping.xsd")]
        public string MotorReferenceSchemaFilePath
        {
            get { return (string)this["MotorReferenceSchemaFilePath"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("urn:ATV320:MotorReferenceMapping")]
        public string DefaultSchemaNamespace
        {
            get { return (string)this["DefaultSchemaNamespace"]; }
        }
    }
}
