/*
 * Holds two untyped port references, each read and set independently.
 */
using ProtocolsManager;

namespace RalviTra
{
    public class FunctionalPropertyData
    {
        public object ConfigurationPMPort { get; set; }
        public object DataSourcePMPort { get; set; }
    }
}
