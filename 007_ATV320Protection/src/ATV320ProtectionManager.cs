using System;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;

namespace ATV320Protection
{
    /// <summary>
    /// Reads the drive's protection code and reads or writes its transfer rights over the device
    /// link of the root device, at the Modbus addresses the DeviceParameters model gives.
    /// </summary>
    public class ATV320ProtectionManager
    {
        private const string _ULRPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#ULR|ATB#mbAddress";
        private const string _DLRPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#DLR|ATB#mbAddress";

        private const string _ReadObjectCommunicationServiceId = "IocReadObject";
        private const string _WriteObjectCommunicationServiceId = "IocWriteObject";
        private const string ACTION_ID = "TransferRights";
        private const byte _NbObject = 0x01;
        private const byte _DestinationAddress = 0x01;
        private const byte _PortId = 0x00;

        private readonly DeviceBrick rootDevice;
        private readonly uint codAddress;
        private readonly uint cod2Address;
        private readonly uint ulrAddress;
        private readonly uint dlrAddress;

        public ATV320ProtectionManager(DeviceBrick deviceBrick)
        {
            IDeviceBrick device = deviceBrick;
            while ((device.ParentDevice != null) && (device.ParentDevice != device))
                device = device.ParentDevice;
            this.rootDevice = (DeviceBrick)device;

            IParametersManagerPort parameterManager = deviceBrick.ParametersManager;
            this.codAddress = ushort.Parse(parameterManager.GetAttribute(ATV320ProtectionTransferRights._CODPathAdress).AsString());
            this.cod2Address = ushort.Parse(parameterManager.GetAttribute(ATV320ProtectionTransferRights._COD2PathAdress).AsString());
            this.ulrAddress = ushort.Parse(parameterManager.GetAttribute(_ULRPathAdress).AsString());
            this.dlrAddress = ushort.Parse(parameterManager.GetAttribute(_DLRPathAdress).AsString());
        }

        /// <summary>
        /// Returns the drive's code: COD when set, else COD2, else 0 (no password). key is set to the
        /// name of the parameter that holds the code and is left as it is when none does.
        /// </summary>
        public ushort ReadPassword(ref string key)
        {
            ushort cod = ReadRegister(this.codAddress);
            if (cod > 0)
            {
                key = "COD";
                return cod;
            }
            ushort cod2 = ReadRegister(this.cod2Address);
            if (cod2 > 0)
            {
                key = "COD2";
            }
            return cod2;
        }

        public TransferRights ReadTransferRights()
        {
            return new TransferRights((short)ReadRegister(this.ulrAddress), (short)ReadRegister(this.dlrAddress));
        }

        /// <summary>
        /// Writes the upload rights then the download rights; true when the drive confirms both.
        /// </summary>
        public bool WriteTransferRights(TransferRights rights)
        {
            bool success = WriteRegister(this.ulrAddress, (ushort)rights.UploadRights);
            return WriteRegister(this.dlrAddress, (ushort)rights.DownloadRights) && success;
        }

        /// <summary>Reads one register; throws when the link is locked or the drive does not answer.</summary>
        private ushort ReadRegister(uint address)
        {
            object[] result = null;
            if (this.rootDevice.ProtocolsManager.LockProtocol())
            {
                try
                {
                    result = this.rootDevice.ProtocolsManager.ExecuteCommunicationService(
                        _ReadObjectCommunicationServiceId, new object[] { address, _NbObject, _DestinationAddress, _PortId, ACTION_ID });
                }
                finally
                {
                    this.rootDevice.ProtocolsManager.ReleaseProtocolLock();
                }
            }
            byte[] data = (result != null && result.Length == 2 && (bool)result[0]) ? result[1] as byte[] : null;
            if (data == null || data.Length < 2)
                throw new InvalidOperationException(string.Format("{0} : can not read to the device", address));
            return (ushort)((data[0] << 8) | data[1]);
        }

        private bool WriteRegister(uint address, ushort value)
        {
            bool success = false;
            if (this.rootDevice.ProtocolsManager.LockProtocol())
            {
                try
                {
                    object[] result = this.rootDevice.ProtocolsManager.ExecuteCommunicationService(
                        _WriteObjectCommunicationServiceId, new object[] {
                            address, _NbObject, new byte[] { (byte)(value >> 8), (byte)(value & 0xFF) }, _DestinationAddress, _PortId, ACTION_ID });
                    if (result != null && result.Length == 2)
                    {
                        success = (bool)result[0];
                    }
                }
                finally
                {
                    this.rootDevice.ProtocolsManager.ReleaseProtocolLock();
                }
            }
            return success;
        }
    }
}
