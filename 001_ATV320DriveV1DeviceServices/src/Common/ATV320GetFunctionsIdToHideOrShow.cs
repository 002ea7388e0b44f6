/*
 * Synchronous service that tells its caller which function ids to hide or show for a given FDT/DTM
 * context phase. During INITIALISATION it returns a fixed set of group ids and command ids; in any
 * other phase both lists are empty.
 */
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;

namespace ATV320DriveV1DeviceServices.Common
{
    class ATV320GetFunctionsIdToHideOrShow : SynchronousService
    {
        IDeviceBrick device;

        /// <summary>
        /// The base call casts the owner to IServiceOwner, which throws if the owner does not
        /// implement it.
        /// </summary>
        public ATV320GetFunctionsIdToHideOrShow(ArchitectureLayer.Architecture.IArchitectureElement serviceOwner)
            : base("GetFunctionsIdToHideOrShow", (IServiceOwner)serviceOwner)
        {
            // device stays null when the owner is not also an IDeviceBrick.
            IDeviceBrick currentDevice = serviceOwner as IDeviceBrick;
            if (currentDevice != null)
            {
                device = currentDevice;
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // arguments[0] must be a FdtDtmContextPhase value, or this cast throws.
            FdtDtmContextPhase fdtDtmContextPhase = (FdtDtmContextPhase)arguments[0];

            string[] functionIdsForGroups = new string[] { };
            string[] functionIdsForCommands = new string[] { };

            if (fdtDtmContextPhase == FdtDtmContextPhase.INITIALISATION)
            {
                functionIdsForGroups = new string[] { "Factory Settings", "Configuration", "ExecuteATV320FactorySettingsService", "CustomizeATV320FactorySettingsService", "RestoreATV320ConfigurationService", "SaveATV320ConfigurationService" };
                functionIdsForCommands = new string[] { "SetFactorySettings", "SetMacroConfigurations" };
            }

            // Element 0 holds the group ids and element 1 the command ids.
            return new object[] { functionIdsForGroups, functionIdsForCommands };
        }
    }
}
