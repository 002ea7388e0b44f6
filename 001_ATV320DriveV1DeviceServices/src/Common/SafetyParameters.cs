/*
 * Collects, once at construction, the parameters of SafetyParameterGroup from the ATV320 device
 * parameter model and exposes them as a list.
 */
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;

namespace ATV320DriveV1DeviceServices.Common
{
    public class SafetyParameters
    {
        private const string DEVICE_PM_BRICK_PATH = "ATV320#DEV#Drive#DeviceModule.CD.ParameterModel";

        public IList<IParameter> Parameters
        {
            get
            {
                return parameters;
            }
        }

        private IList<IParameter> parameters = new List<IParameter>();

        public SafetyParameters(IKernel kernel)
        {
            // The list is a snapshot taken here. The element at the group path must be an IGroup,
            // or the cast throws.
            foreach (var param in ((IGroup)kernel.ElementsProvider.GetElement<ParametersManagerBrick>(DEVICE_PM_BRICK_PATH).parameterManagerPort.GetElement("MDL#DeviceParameters|GRP#SafetyParameterGroup")).GetParameters())
            {
                this.parameters.Add(param);
            }
        }
    }
}
