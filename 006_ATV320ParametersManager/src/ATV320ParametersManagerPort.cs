using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;

namespace ATV320ParametersManager
{
    /// <summary>
    /// The port the ATV320 parameters manager puts in place of the default one once its
    /// configuration is loaded: other elements reach the drive models (DeviceParameters, …) of the
    /// brick through it, by model id or by "MDL#…|CFG#…|PRM#…|ATB#…" path.
    /// </summary>
    public class ATV320ParametersManagerPort : ParametersManagerPort
    {
        public ATV320ParametersManagerPort(ParametersManagerBrick provider, IArchitectureElement owner)
            : base(provider, owner)
        {
        }
    }
}
