/*
 * Re-applies device protection by writing the security code 1 to the drive over the communication
 * protocol. DoExecute calls WritePassword(1), which checks the code's range and then, while
 * holding the root device's protocol lock, writes the code's two bytes to the COD or COD2 register
 * and afterwards writes a fixed value to the CMI register. The constructor reads the register
 * addresses once from the mbAddress attributes. The protection level that chooses between COD and
 * COD2 is read again before each write. Any exception raised on the write path becomes a false
 * result.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.CommunicationInterfaces;
using KernelInterfaces.ExchangeProtocols.Parameter;
using ArchitectureLayer.Services;
using System;
using DD.SysDev.Architecture;
using DD.SysDev.Device;
using DD.FM.Architecture;
using DD.FM;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes.Enum;
using GUILibraryInterfaces.DialogBox;
using ATV320Protection.Properties;
using ProtocolsManager.CommunicationServices;
using ParametersManager.Valorizations.Attributes.Mixed;

namespace ATV320Protection
{
    /// <summary>
    /// Synchronous service registered under SERVICE_ID; the constructor casts its owner to
    /// DeviceBrick, so an owner of another type fails at construction.
    /// </summary>
    class ATV320ProtectionRelock : SynchronousService
    {
        private const string SERVICE_ID = "ATV320ProtectionRelock";

        public const string _CODPath = "MDL#DeviceParameters|CFG#RAM|PRM#COD|ATB#Value";
        public const string _COD2Path = "MDL#DeviceParameters|CFG#RAM|PRM#COD2|ATB#Value";
        public const string _KEYPath = "MDL#DeviceParameters|CFG#RAM|PRM#KEY|ATB#Value";
        /// <summary>
        /// The mbAddress attributes hold each register's protocol address as text; the constructor
        /// parses them into the uint address fields used in every write.
        /// </summary>
        public const string _CODPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#COD|ATB#mbAddress";
        public const string _COD2PathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#COD2|ATB#mbAddress";
        public const string _KEYPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#KEY|ATB#mbAddress";
        public const string _CMIPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#CMI|ATB#mbAddress";
        public const string _ProtectionLevelPath = "MDL#DeviceParameters|CFG#DeviceProtection|PRM#DeviceProtectionPrm|ATB#Value";
        public const string _ContinueInLockedModeAttrPath = "MDL#DeviceParameters|CFG#DeviceProtection|PRM#DeviceProtectionPrm|ATB#ContinueInLockedMode";
        public const string _ErrorMsgCanNotReadToDevice = "{0}-{1} : can not read to the device";

        /// <summary>
        /// deviceBrick is the owning device, while systemDevice is the top of its parent chain,
        /// whose ProtocolsManager carries all writes and whose extra data holds the stored oldCOD.
        /// </summary>
        private readonly DeviceBrick deviceBrick;
        private readonly IParametersManagerPort parameterManager;
        private readonly DeviceBrick systemDevice;

        private const string _WriteObjectCommunicationServiceId = "IocWriteObject";
        private const string ACTION_ID = "ProtectionRelock";

        /// <summary>
        /// Destination address and port are passed unchanged on every IocWriteObject call;
        /// _NbObject of 1 means each call writes one two-byte object.
        /// </summary>
        public const byte _DestinationAddress = 0x01;
        private const byte _NbObject = 0x01;
        public const byte _PortId = 0x00;

        public uint _CODParameterAddress;
        public uint _COD2ParameterAddress;
        public uint _CMIParameterAddress;
        /// <summary>
        /// Cached text of the protection level; null when the level attribute is missing or is not
        /// an IAttribute.
        /// </summary>
        private string protectionLevel;

        /// <summary>
        /// Set by ApplicationProtection when COD or COD2 is nonzero and left unchanged when both
        /// are zero.
        /// </summary>
        public uint _parameterAddress;
        public UInt16MixedAttribute parameterCODAttribute;
        public UInt16MixedAttribute parameterCOD2Attribute;
        public UInt16Attribute parameterKEYAttribute;
        private IAttribute parameterProtectionLevel;

        private const string _ErrorMsgCanNotConnectToDevice = "{0}-{1} : can not connect to the device";
        private const string _ModuleNameProtectionsOnline = "ATV320Protections";

        /// <summary>
        /// Construction fails if any address attribute's text is not a whole number from 0 to
        /// 65535, because ushort.Parse throws in that case.
        /// </summary>
        public ATV320ProtectionRelock(IDeviceBrick serviceOwner):base(SERVICE_ID, (IServiceOwner)serviceOwner)
        {
            this.deviceBrick = (DeviceBrick)serviceOwner;
            this.systemDevice = (DeviceBrick)GetRootDevice(this.deviceBrick);
            this.parameterManager = this.deviceBrick.ParametersManager;

            UInt16Attribute parameterCODAdressAttribute = (UInt16Attribute)this.parameterManager.GetAttribute(_CODPathAdress);
            UInt16Attribute parameterCOD2AdressAttribute = (UInt16Attribute)this.parameterManager.GetAttribute(_COD2PathAdress);
            UInt16Attribute parameterCMIAdressAttribute = (UInt16Attribute)this.parameterManager.GetAttribute(_CMIPathAdress);
            // The as cast leaves parameterProtectionLevel null when the level is absent, and a
            // null level later selects the COD2 register.
            this.parameterProtectionLevel = parameterManager.GetAttribute(_ProtectionLevelPath) as IAttribute;
            
            this._CODParameterAddress = ushort.Parse(parameterCODAdressAttribute.AsString());
            this._COD2ParameterAddress = ushort.Parse(parameterCOD2AdressAttribute.AsString());
            this._CMIParameterAddress = ushort.Parse(parameterCMIAdressAttribute.AsString());

            if (parameterProtectionLevel != null)
            {
                protectionLevel = parameterProtectionLevel.AsString();
            }           
        }

        /// <summary>
        /// Climbs ParentDevice links until a device has no parent or is its own parent; the
        /// self-parent check stops the loop from running forever. For example, a module whose
        /// parent is a drive with no parent returns the drive.
        /// </summary>
        protected IDeviceBrick GetRootDevice(DeviceBrick _deviceBrick)
        {
            IDeviceBrick _device = _deviceBrick;
            while ((_device.ParentDevice != null) && (_device.ParentDevice != _device))
                _device = _device.ParentDevice;

            return _device;
        }

        private ushort RetrieveOldCOD()
        {
            // The cast throws if the stored oldCOD attribute is not a UInt16Attribute.
            return ((UInt16Attribute)(this.systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ProtectionStates|PRM#oldCOD|ATB#value"))).Value;            
        }
        
        /// <summary>
        /// Takes COD if it is nonzero, otherwise COD2, otherwise 0, as the current code, and does
        /// the same with the saved Settings COD and COD2 for the previous code. For example, COD 0,
        /// COD2 1234 and both settings 0 give current 1234 and previous 0, which ComputeCODValue
        /// turns into 1.
        /// </summary>
        private ushort ApplicationProtection()
        {
            // Get current COD value
            ushort currentCOD = 0;
            this.parameterCODAttribute = (UInt16MixedAttribute)parameterManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#COD|ATB#Value");
            this.parameterCOD2Attribute = (UInt16MixedAttribute)parameterManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#COD2|ATB#Value");
            // The unboxing cast needs AsObject to return a boxed ushort; any other type throws
            // InvalidCastException.
            ushort cod = (ushort)this.parameterCODAttribute.AsObject();
            ushort cod2 = (ushort)this.parameterCOD2Attribute.AsObject();

            if (cod > 0)
            {
                currentCOD = cod;
                _parameterAddress = _CODParameterAddress;
            }
            else if (cod2 > 0)
            {
                currentCOD = cod2;
                _parameterAddress = _CODParameterAddress;
            }
            else if (cod == 0 && cod2 == 0)
            {
                currentCOD = cod;
            }

            // Get Last COD value
            ushort beforeCOD = 0;            
            if (Settings.Default.COD > 0)
            {
                beforeCOD = Settings.Default.COD;
            }
            else if (Settings.Default.COD2 > 0)
            {
                beforeCOD = Settings.Default.COD2;
            }
            else if (Settings.Default.COD == 0 && Settings.Default.COD2 == 0)
            {
                beforeCOD = Settings.Default.COD;
            }

            return ComputeCODValue(currentCOD, beforeCOD);
        }

        /// <summary>
        /// Starts at 1. A previous code of 0 or 1 with a current code above 1 gives 1, and a
        /// previous code above 1 keeps a current code above 1. A previous code of 1 or more with a
        /// current code of 0 gives 0. Other pairs keep the default: a previous code of 0 with a
        /// current code of 0 gives 1, and so does any current code of 1.
        /// </summary>
        private ushort ComputeCODValue(ushort currentCOD, ushort beforeCOD)
        {
            ushort newCOD = 1;
            if (beforeCOD == 0 && currentCOD > 1)
            {
                newCOD = 1;
            }
            if (beforeCOD == 1 && currentCOD > 1)
            {
                newCOD = 1;
            }
            if (beforeCOD == 1 && currentCOD == 0)
            {
                newCOD = 0;
            }
            if (beforeCOD > 1 && currentCOD > 1)
            {
                newCOD = currentCOD;
            }
            if (beforeCOD > 1 && currentCOD > 1)
            {
                newCOD = currentCOD;
            }
            if (beforeCOD > 1 && currentCOD == 0)
            {
                newCOD = 0;
            }
            return newCOD;
        }

        /// <summary>
        /// Codes from 0 to 9999 go to the device and return its write result. Larger codes throw
        /// instead of returning false, so callers must catch the exception.
        /// </summary>
        public bool WritePassword(ushort password)
        {
            bool success = false;
            if (IsValidPassword(password))
            {
                success = WritePasswordOnLine(password);
            }
            else
            {
                throw new ArgumentOutOfRangeException("password");
            }
            return success;
        }

        /// <summary>
        /// Write the security code on line
        /// </summary>
        private bool WritePasswordOnLine(ushort password)
        {
            bool success = false;
            if (systemDevice.ProtocolsManager.LockProtocol())
            {
                try
                {
                    // The code is sent high byte first: 1234 is 0x04D2 and goes out as 0x04 then
                    // 0xD2.
                    byte mostSignificantByte = GetMostSignificantByte(password);
                    byte leastSignificantByte = GetLeastSignificantByte(password);

                    object[] result = null;
                    if (parameterProtectionLevel != null)
                    {
                        // The level is read again here so that a change made after construction is
                        // honoured.
                        protectionLevel = parameterProtectionLevel.AsString();
                    }
                    // Only the exact text "Level1" writes to COD; any other level, or a null one,
                    // writes to COD2.
                    if (protectionLevel == "Level1")
                    {
                        result = systemDevice.ProtocolsManager.ExecuteCommunicationService(
                         _WriteObjectCommunicationServiceId, new object[]{
                            _CODParameterAddress, 
                            _NbObject, 
                            new byte[]{mostSignificantByte, leastSignificantByte},
                            _DestinationAddress, 
                            _PortId, 
                            ACTION_ID});

                        // Success is reported only when the service returns a two-element array,
                        // whose first element is taken as a bool.
                        if (result != null && result.Length == 2)
                        {
                            success = (bool)result[0];
                        }
                    }
                    else
                    {
                        result = systemDevice.ProtocolsManager.ExecuteCommunicationService(
                         _WriteObjectCommunicationServiceId, new object[]{
                            _COD2ParameterAddress, 
                            _NbObject, 
                            new byte[]{mostSignificantByte, leastSignificantByte},
                            _DestinationAddress, 
                            _PortId, 
                            ACTION_ID});

                        if (result != null && result.Length == 2)
                        {
                            success = (bool)result[0];
                        }
                    }

                    // The CMI write runs after either code write, whether or not that write
                    // succeeded, and its result does not change the returned value.
                    byte[] cmiValue = new byte[2] { 0x00, 0x02 };
                    systemDevice.ProtocolsManager.ExecuteCommunicationService(
                     _WriteObjectCommunicationServiceId, new object[]{
                            _CMIParameterAddress, 
                            _NbObject, 
                            cmiValue,
                            _DestinationAddress, 
                            _PortId, 
                            ACTION_ID});
                }
                finally
                {
                    // Runs even when a write throws, so the lock is never left held.
                    systemDevice.ProtocolsManager.ReleaseProtocolLock();
                }
            }

            return success;
        }

        public static bool IsValidPassword(ushort password)
        {
            // Limits codes to four decimal digits, 0 to 9999.
            return (password < 10000);
        }

        private byte GetLeastSignificantByte(ushort code)
        {
            return (byte)(code & 0x00FF);
        }

        private byte GetMostSignificantByte(ushort code)
        {
            // Shifting right by 8 keeps the high byte, so 0xABCD gives 0xAB.
            return (byte)((byte)(code >> 0x8) & 0x00FF);
        }

        /// <summary>
        /// Always writes code 1. Any exception, whether from the range check or from communication,
        /// is caught, and the outcome is returned as a one-element array holding a bool.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool success = true;

            try
            {
                success = WritePassword(1);
            }
            catch (Exception)
            {
                success = false;
            }

            return new object[] { success };
        }
    }
}
