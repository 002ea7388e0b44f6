/*
 * Base for synchronous ATV320 command services, which keeps one shared tool instance and two
 * error-message templates. At construction it resolves the owning device and that device's parent
 * system device, and derived services read them through protected accessors.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;

namespace ATV320DriveV1DeviceServices.Commands
{
    /// <summary>
    /// Base class for all the synchronous ATV320 services.
    /// Provides a the main features for implementing ATV320 services.
    /// Avoids copy'n'past code and ensures homogeneous codes.
    /// </summary>
    public abstract class CommandBaseATV320Service : SynchronousService
    {
        #region Attributes

        private readonly CommandATV320ServiceTool serviceTool = new CommandATV320ServiceTool();

        protected const string _FunctionNameDoExecute = "DoExecute";
        /// <summary>
        /// Each template has two format placeholders, {0} and {1}, which callers must fill.
        /// </summary>
        protected const string _ErrorMsgCommunicationServiceReturnBadLength =
            "{0}-{1} : the communication service has returned an unexpected count of data.";
        protected const string _ErrorMsgCanNotGetCommunicationResultData =
            "{0}-{1} : can not get the communication result data.";

        #endregion

        #region Accessor

        protected CommandATV320ServiceTool ServiceTool
        {
            get { return serviceTool; }
        }

        #endregion

        #region Attributes

        private DeviceBrick device;
        /// <summary>
        /// Unlike device, this field is protected, so derived classes can also reassign it
        /// directly.
        /// </summary>
        protected SystemDeviceBrick systemDevice;

        #endregion

        #region Accessors

        protected DeviceBrick DeviceBrick
        {
            get { return device; }
        }

        protected SystemDeviceBrick SystemDevice
        {
            get { return systemDevice; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The explicit cast to IServiceOwner in the base call throws if a non-null owner does not
        /// implement it.
        /// </summary>
        protected CommandBaseATV320Service(string serviceId, IArchitectureElement serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
        {
            // An owner that is not a DeviceBrick leaves both device and systemDevice null.
            if (serviceOwner as DeviceBrick != null)
            {
                device = serviceOwner as DeviceBrick;
            }
            if (device != null)
            {
                // systemDevice becomes null when the parent is not a SystemDeviceBrick.
                systemDevice = device.ParentDevice as SystemDeviceBrick;
            }
        }

        #endregion
    }
}
