/*
 * Lets the user view and edit the drive's transfer rights. ExecuteFunction reads the current
 * password and transfer rights through an ATV320ProtectionManager and shows one of two dialogs,
 * chosen by whether the code is zero. It then passes the dialog result to UpdateTransferRights,
 * which writes the edited rights and shows a confirmation or an error panel. The function module
 * and the protection manager are both obtained once, in the constructor.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.CommunicationInterfaces;
using KernelInterfaces.ExchangeProtocols.Parameter;
using ArchitectureLayer.Services;
using System;
using System.Collections.Generic;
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
    /// Function service to edit the transfer rights
    /// </summary>
    public class ATV320ProtectionTransferRights: FunctionService
    {
        #region Console TransferRight Parameters

        public uint _CODParameterAddress;
        public uint _COD2ParameterAddress;
        public uint _DLRParameterAddress;
        public uint _ULRParameterAddress;

        public uint _parameterAddress;
        public UInt16MixedAttribute parameterCODAttribute;
        public UInt16MixedAttribute parameterCOD2Attribute;
        public Int16EnumAttribute parameterULRAttribute;
        public Int16EnumAttribute parameterDLRAttribute;
        public UInt16Attribute parameterKEYAttribute;

        private const string _ReadObjectCommunicationServiceId = "IocReadObject";
        private const string _WriteObjectCommunicationServiceId = "IocWriteObject";

        #endregion

        public const string _FunctionModelId = @"TransferRightService";
        public const string _ServiceId = @"TransferRightService";

        private const byte _NbObject = 0x01;
        private const byte _TotalObjectsSize = 0x02;

        public const byte _DestinationAddress = 0x01;
        public const byte _PortId = 0x00;

        public const string _CODPath = "MDL#DeviceParameters|CFG#RAM|PRM#COD|ATB#Value";
        public const string _COD2Path = "MDL#DeviceParameters|CFG#RAM|PRM#COD2|ATB#Value";
        public const string _KEYPath = "MDL#DeviceParameters|CFG#RAM|PRM#KEY|ATB#Value";
        public const string _CODPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#COD|ATB#mbAddress";
        public const string _COD2PathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#COD2|ATB#mbAddress";
        public const string _KEYPathAdress = "MDL#DeviceParameters|CFG#RAM|PRM#KEY|ATB#mbAddress";

        private readonly DeviceBrick deviceBrick;
        private readonly IParametersManagerPort parameterManager;
        private readonly FunctionsManagerBrick functionManager;

        private readonly ATV320ProtectionManager protectionManager;

        /// <summary>
        /// The owner must be a DeviceBrick. The function module is looked up by a fixed element id,
        /// and the protection manager is built on the same device, so reads and writes target the
        /// owning drive.
        /// </summary>
        public ATV320ProtectionTransferRights(IArchitectureElement serviceOwner)
            : base(_ServiceId, _FunctionModelId, serviceOwner)
        {
            this.deviceBrick = (DeviceBrick)serviceOwner;
            this.parameterManager = this.deviceBrick.ParametersManager;
            this.functionManager = this.deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATV320#FunctionModule#FunctionModule.DD.UserFunctions");
            this.protectionManager = new ATV320ProtectionManager(this.deviceBrick);
        }

        protected override bool ExecuteFunction()
        {
            string key = "NotKnown";
            // key is passed by reference starting as "NotKnown", and its value after the call is
            // not used here.
            ushort cod = protectionManager.ReadPassword(ref key);
            TransferRights rights = protectionManager.ReadTransferRights();

            object[] result = null;
            // Because cod is a ushort, the two branches together cover every value, so one dialog
            // is always shown with the rights just read. The method returns true whatever the user
            // chose or the write did.
            if (cod > 0)
            {
                result  = this.functionManager.DisplayComplexDialogBox("TransferRightWhenPasswordDefinedDialogBox", new object[] {rights});
                UpdateTransferRights(result);
            }
            else if (cod == 0)
            {
                result = this.functionManager.DisplayComplexDialogBox("TransferRightWhenPasswordNotDefinedDialogBox", new object[] { rights });
                UpdateTransferRights(result);
            }
            return true;
        }

        /// <summary>
        /// Writes the edited rights through the protection manager. On success it shows a
        /// confirmation message with the transfer-rights title; on failure it shows the
        /// ErrorMessageDisplayPanel with the "Error1030" key.
        /// </summary>
        private void UpdateTransferRights(object[] result)
        {
            // Only an OK result is acted on, and result[1] must then hold the edited
            // TransferRights. A cancelled dialog, or a result without that slot, writes nothing.
            if (result != null && result.Length > 1 && (DialogBoxResult)result[0] == DialogBoxResult.OK)
            {
                // The cast throws if the dialog placed anything other than a TransferRights in the
                // second slot.
                TransferRights _transferRights = (TransferRights)result[1];
                if (protectionManager.WriteTransferRights(_transferRights))
                {
                    DD.FM.MsgConf _message = new DD.FM.MsgConf(MsgIco.Confirmation, MsgStyle.Application, MsgBt.Ok, Resources.TITLE_TRANSFER_RIGHT);
                    List<string> _bodyList = new List<string>();
                    _bodyList.Add(Resources.TRANSFER_RIGHTS_SUCCESS);
                    this.functionManager.DisplayMessageDialogBox(_message, _bodyList);
                }
                else
                {
                    // The error panel is shown only when the function module lookup returned an
                    // element.
                    if (this.functionManager != null)
                        this.functionManager.DisplayComplexDialogBoxNoBorder("ErrorMessageDisplayPanel", new object[] { "Error1030" });
                }
            }
        }
    }
}
