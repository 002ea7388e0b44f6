// Stand-in for the host's drive "AutotuneManager" synchronous service (DD.SysDev.Services): run on the drive
// device, it asks the drive for an autotune by writing TUN = YES through the device's protocol manager and
// answers { true } when the drive took the request, { false } when the drive did not answer.
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;

namespace DD.SysDev.Services
{
    public class AutotuneManager : SynchronousService
    {
        /// <summary>Address of the drive's TUN (autotuning) parameter; 1 (YES) starts an autotune.</summary>
        public const uint TunAddress = 9608;

        public AutotuneManager(IDeviceBrick owner) : base("AutotuneManager", (IServiceOwner)owner) { }

        /// <summary>{ } -> { true } when the drive took the request, else { false }.</summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = ((IDeviceBrick)owner).ProtocolsManager.ExecuteCommunicationService("IocWriteObject",
                new object[] { TunAddress, 1, new byte[] { 0x00, 0x01 }, (byte)0x01, (byte)0x00, "Autotune" });
            return new object[] { (bool)result[0] };
        }
    }
}
