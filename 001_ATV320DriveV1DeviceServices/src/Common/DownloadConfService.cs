/*
 * Abstract base for configuration download services. DoExecute gates the transfer on ATV Logic
 * availability and on the downgraded-communication and compatibility states, which it reads from
 * the system device's extra-data parameters. It then calls the subclass's LaunchDownload and
 * finally runs the ATV Logic after-download hook. TransfertDeviceConfiguration is the protected
 * helper that sets sub-device security policy, writes pre-download parameters and streams
 * bitstream files through DownloadFiles inside an open/close system session. BeforeExecute caches
 * the firmware version attribute and the functions manager brick; while either is null, the AP11
 * update or the error dialogs are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.FM.Architecture;
using DD.HMIManager.Architecture;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ATV320DriveV1DeviceServices.Common.CompatibilityDialogBoxes;
using ATV320DriveV1DeviceServices.Upload;

namespace ATV320DriveV1DeviceServices.Common
{

    public abstract class DownloadConfService : TransferService
    {
        #region Constant

        private const string _FunctionNameDisplayComplexDialogBox = "DisplayComplexDialogBox";

        private const string _ErrorMsgCanNotGetAFunctionsManagerBrick = "{0}-{1} : can not get a functions manager brick";

        /// <summary>
        /// Paths into the system device's extra-data parameter model; DowngradedCom, DowngradedMode
        /// and CompatibilityMode each read the value attribute at one of these.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

        private const string COMPATIBILITYMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";

        private const string FIRST_DOWNLOAD_WARNING_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#FirstTimeDownload|ATB#value";

        private const string PREV_DOWNLOAD_COMPTMODE_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#PrevDownloadComptMode|ATB#value";

        private const byte DRIVE_SERIAL_NUMBER_ADDRESS = 128;

        private const int VSPE_INDEX = 2;

        private const string GET_OBJECT = "ReadIdentificationObject";

        private const byte SYSTEM_DEVICE_ADD = 1;

        private const byte PORT_ID = 0;

        private const string ACTION_ID = "ReadObjectAction";

        /// <summary>
        /// Mode texts compared with the values read at DOWNGRADEDMODEPATH and
        /// COMPATIBILITYMODEPATH; DoExecute and the switch in ShowQuestionBox match them by exact
        /// string equality.
        /// </summary>
        private const string _DRIVE_LESS_MODE = "DRIVE_LESS";

        private const string _DOWNLOAD_ONLY_MODE = "DOWNLOAD_ONLY";

        private const string _DRIVE_SUP_MODE = "DRIVE_SUP";

        private const string _NONE_MODE = "NONE";

        private const string _NUTRAL_CMPT_MODE = "NUTRAL";

        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";

        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";

        private const string _DRIVE_INCONST_CMPT_MODE = "DRIVE_INCONSISTENT";

        private const string _DEVICE_INCONST_CMPT_MODE = "DEVICE_INCONSISTENT";

        private const string _CODParameter = "COD";

        private const string _COD2Parameter = "COD2";

        /// <summary>
        /// Name of the value attribute read or written on each parameter touched here.
        /// </summary>
        private const string _Value = "Value";

        #endregion Constant

        #region Fields

        /// <summary>
        /// Kept so DoExecute can pass it to ShowQuestionBox.
        /// </summary>
        private readonly string serviceId = String.Empty;

        private readonly FileId faultFile = new FileId();

        private IAttribute _CODValue;

        private IAttribute _COD2Value;

        private IAttribute _CODCommonValue;

        private IAttribute _COD2CommonValue;

        /// <summary>
        /// File ids starting with this prefix are ATV Logic program files; DownloadFiles sends them
        /// from atvlogicFileBuffer instead of reading them from the device model.
        /// </summary>
        private const string AtvlogicFileNameStart = "0.0.25.";

        /// <summary>
        /// Filled by DoExecute just before LaunchDownload. It stays null when the ATV Logic program
        /// service is not registered or returns nothing; ATV Logic files are then not sent but
        /// still counted in the progress.
        /// </summary>
        protected byte[] atvlogicFileBuffer = null;

        /// <summary>
        /// Firmware version strings for which a successful transfer is followed by
        /// UpdateAP11Parameter; matching is exact string comparison.
        /// </summary>
        List<string> softwareVersions = new List<string>() { "V1.5IEXX", "V1.3IEXX", "V1.2IEXX" };

        #endregion Fields

        public const int _UserChoiceIndex = 0;
        
        /// <summary>
        /// GUI id of the modal screen shown when DownloadFiles reports a failed transfer.
        /// </summary>
        private const string _TransferInterruptionDangerScreenGuiId = "TransferInterruptionDangerScreen";
        
        /// <summary>
        /// TransferService constructor.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <param name="actionId">ServiceOwner's action identifier.</param>
        /// <param name="serviceOwner">service owner.</param>
        public DownloadConfService(string serviceId,
                                   string actionId,
                                   IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            this.serviceId = serviceId;
            actId = actionId;

            // systemDeviceBrick comes from the base constructor; when it is null both attributes
            // stay null, and DoExecute then skips clearing the status-bar label.
            if (systemDeviceBrick != null)
            {
                // The as cast means an element of another type leaves currentUCAttribute unset
                // rather than throwing.
                var tmpattribute = systemDeviceBrick.ExtraDataParametersManager.GetElement(currentUCPath) as IAttribute;
                if (tmpattribute != null)
                {
                    currentUCAttribute = tmpattribute;
                }

                var operationLabelAttribute = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(CURRENTOPERATION_LABEL) as StringAttribute;
                if (operationLabelAttribute != null)
                {
                    currentOperationLabelAttribute = operationLabelAttribute;
                }
            }
        }

        private const string currentUCPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";

        private StringAttribute currentOperationLabelAttribute;
        private const string CURRENTOPERATION_LABEL = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";

        protected ParametersManagerBrick environmentPm = null;

        private const string firmwarePath = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version";

        /// <summary>
        /// Set in BeforeExecute; TransfertDeviceConfiguration compares its string value with
        /// softwareVersions.
        /// </summary>
        private IAttribute firmwareVersionAttribute = null;

        protected IAttribute currentUCAttribute;

        protected string actId;

        /// <summary>
        /// Cached in BeforeExecute from the RAM configuration; null when the model or that
        /// configuration is missing.
        /// </summary>
        IParameter scsParam;

        IParameter codParam;

        IParameter cod2Param;

        IAttribute firstTimeWarningAtt = null;

        IAttribute prevDownloadComptModeAtt = null;

        /// <summary>
        /// Resolved in BeforeExecute; every error dialog in this class is skipped while it is null.
        /// </summary>
        FunctionsManagerBrick functionManager = null;
        /// <summary>
        /// {0} is replaced by kernel.DomainId in BeforeExecute.
        /// </summary>
        private const string cFunctionManagerBrickPath = "{0}#FunctionModule#FunctionModule.DD.UserFunctions";

        /// <summary>
        /// Subclass step that performs the transfer. Its returned array becomes DoExecute's result,
        /// with element 0 forced to false when the ATV Logic after-download hook fails.
        /// </summary>
        protected abstract object[] LaunchDownload(object[] arguments);

        #region Redefinition of Service methods

        public override bool BeforeExecute()
        {
            bool result = base.BeforeExecute();
            if (deviceModel != null)
            {
                // A missing RAM configuration leaves scsParam null.
                var ramConf = deviceModel.GetConfiguration("RAM");
                scsParam = ramConf != null ? ramConf.GetParameter("SCS") : null;
            }

            // The firmware version comes from the system device's parameter model, not from the
            // drive's own device model.
            ParametersManagerBrick environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel");
            if(environment != null)
            {
                firmwareVersionAttribute = environment.GetElement(firmwarePath) as IAttribute;
            }

            if(kernel != null)
            {
                functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(string.Format(cFunctionManagerBrickPath, kernel.DomainId));
            }

            return result;
        }

        #endregion Redefinition of Service methods

        protected override object[] DoExecute(params object[] arguments)
        {
            // {false, null} is returned unchanged from every early exit below.
            object[] results = new object[] { false, null };

            // ATVLogicCanDownload is false when its plugin service is not registered, so without
            // that service no download starts.
            if (ATVLogicCanDownload() == false)
            {
                // No Logic -> abort upload
                if (functionManager != null)
                {
                    functionManager.DisplayComplexDialogBoxNoBorder("ErrorMessageDisplayPanel", "Error1009");
                }

                return results;
            }

            // Check on AtvLogic program to upload
            atvlogicFileBuffer = this.AtvLogicGetCurrentProgram();

            // In downgraded communication with DOWNLOAD_ONLY mode the transfer is refused with a
            // functional error. A missing mode attribute gives null, which does not match, so the
            // download is not refused here.
            if (DowngradedCom() == true && DowngradedMode()==_DOWNLOAD_ONLY_MODE)
            {
                // Cancel the download
                kernel.ServicesManager.NotifyError(ErrorLevel.ERROR_FUNCTIONAL, ATV320DriveV1DeviceServices.Properties.Resources.ERROR_UPLOAD_ABORTED_FIRMWARE_VERSION);
                return results;
            }

            // A missing compatibility attribute yields null. Null differs from NUTRAL, but
            // ShowQuestionBox's default branch returns true for it, so the download proceeds.
            string compatibilityMode = CompatibilityMode();
            // Cancel the download
            if (DowngradedCom() == true && compatibilityMode != _NUTRAL_CMPT_MODE && (!ShowQuestionBox(serviceId, compatibilityMode)))
            {
                // The status-bar operation label is emptied because no transfer will run.
                results[0] = false;
                if (currentOperationLabelAttribute != null)
                {
                    currentOperationLabelAttribute.ChangeFromString(this, String.Empty);
                }
                return results;
            }

            // LaunchDownload may return null; the after-download hook still runs, and null is then
            // returned as is.
            results = LaunchDownload(arguments);

            // The hook runs even after a failed or partial download. When its service is not
            // registered it reports false, which marks the result as failed.
            bool state = this.AtvLogicAfterDownload();

            if (results != null && !state)
            {
                results[0] = false;
            }

            return results;
        }

        // MDI05088648 : download some parameters before sending bitstreams.
        private bool DownloadSomeParametersBeforeDownload()
        {
            // Stays true when there is no model or no PreDownloadParameters group.
            bool result = true;

            if (deviceModel != null)
            {
                IGroup preDownloadGroup = deviceModel.GetGroup("PreDownloadParameters");
                if (preDownloadGroup != null)
                {
                    foreach (IParameter parameter in preDownloadGroup.GetParameters())
                    {
                        // Because of the short-circuit &&, the first failed write stops all later
                        // writes and the method returns false.
                        result = result && WriteParameter(parameter);
                    }
                }
            }

            return result;
        }

        void UpdateAP11Parameter()
        {
            if (deviceModel != null)
            {
                ParametersManager.Valorizations.Configurations.IConfiguration ramConf = deviceModel.GetConfiguration("RAM");
                if (ramConf != null)
                {
                    // Does nothing when the model, the RAM configuration or AP11 is missing.
                    ParametersManager.Valorizations.Parameters.IParameter AP11 = ramConf.GetParameter("AP11");
                    if (AP11 != null)
                    {
                        // The value is set from the text "90" and then written to the device.
                        AP11.GetAttribute(_Value).ChangeFromString(this, "90");
                        this.WriteParameter(AP11);
                    }
                }
            }
        }
        
        bool DowngradedCom()
        {
            // A missing attribute counts as false.
            IAttribute result = null;
            bool downgradedCom = false;
            var tmpattribute = systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH) as IAttribute;
            if (tmpattribute != null)
            {
                result = tmpattribute;
            }

            if (result != null)
            {
                downgradedCom = result.AsBoolean();
            }
            return downgradedCom;
        }

        string DowngradedMode()
        {
            // Returns null when the attribute is missing, otherwise its text.
            IAttribute result = null;
            var tmpattribute = systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH) as IAttribute;
            if (tmpattribute != null)
            {
                result = tmpattribute;
            }

            if (result == null)
            {
                return null;
            }
            return result.AsString();
        }      

        string CompatibilityMode()
        {
            // Same pattern as DowngradedMode: null when the attribute is missing, otherwise its
            // text.
            IAttribute result = null;
            var tmpattribute = systemDeviceBrick.ExtraDataParametersManager.GetElement(COMPATIBILITYMODEPATH) as IAttribute;
            if (tmpattribute != null)
            {
                result = tmpattribute;
            }

            if (result == null)
            {
                return null;
            }
            return result.AsString();
        }

        public bool ShowQuestionBox(string currentServiceId, string compatibilityMode)
        {
            // Returns whether the download may go on for the given compatibility mode.
            CompatibilityDialogBoxes.DialogBoxUtility.DialogBoxStyle dialogBoxStyle = CompatibilityDialogBoxes.DialogBoxUtility.DialogBoxStyle.OK;
            bool returnvalue = true;
            IList<string> parameters = new List<string>();

            switch (compatibilityMode)
            {
                // DRIVE_INCONSISTENT shows error panel Error1013 and refuses the download without
                // a modal box.
                case _DRIVE_INCONST_CMPT_MODE:
                    if (functionManager != null)
                    {
                        functionManager.DisplayComplexDialogBoxNoBorder("ErrorMessageDisplayPanel", "Error1013");
                    }
                    return false;

                case _DEVICE_INCONST_CMPT_MODE:
                    // DEVICE_INCONSISTENT shows a modal OK box with title and text from the
                    // resources, then refuses the download.
                    parameters.Add(ATV320DriveV1DeviceServices.Properties.Resources.FWC_STMT_TITLE);
                    parameters.Add(ATV320DriveV1DeviceServices.Properties.Resources.FWC_STMT_DOWNLOAD_AVOIDANCE_DEVICE_INCONST);
                    dialogBoxStyle = CompatibilityDialogBoxes.DialogBoxUtility.DialogBoxStyle.OK;
                    this.DisplayModalDialogBox("CompatConfirmationId", true, parameters, dialogBoxStyle);
                    returnvalue = false;
                    break;
                case _DRIVE_SUP_MODE:
                case _DRIVE_LESS_MODE:
                // Every other value, null included, allows the download with no dialog.
                default:
                    break;
            }
            return returnvalue;
        }

        protected object[] TransfertDeviceConfiguration(object[] arguments)
        {
            // Single-element result; it stays false when a pre-download write fails or no file
            // list is registered.
            object[] result = { false };

            // Set CAL FW policy to encrypt
            this.SetCALFwSecureChannelPolicy();

            // Pre-download parameters are written before any bitstream, so one failed write
            // prevents every file from being sent.
            if (DownloadSomeParametersBeforeDownload() == false)
            {
                return result;
            }

            IList<FileId> bitstreamsToDownload = null;
            // Files registered for device address 1 and this action; the same address then opens
            // the system and receives each file.
            bitstreamsToDownload = this.GetListOfFiles(1, actId);

            if (bitstreamsToDownload != null)
            {
                result[0] = DownloadFiles(bitstreamsToDownload, 1);

                if ((bool)result[0] == false)
                {
                    // MDI05024641 : Download interruption -> service must finish by a popup message to notify to user
                    this.DisplayModalDialogBox(_TransferInterruptionDangerScreenGuiId, false, new object[] { false });
                }
                // MDI05774680: Commom parameter COD remains R/O
                else if (firmwareVersionAttribute != null && softwareVersions.Contains(firmwareVersionAttribute.AsString()))
                {
                    // Reached only after a successful transfer with a firmware version listed in
                    // softwareVersions.
                    this.UpdateAP11Parameter();
                }
            }
            else
            {
                // MDAD: no file registered
                if (functionManager != null)
                {
                    functionManager.DisplayComplexDialogBoxNoBorder("ErrorMessageDisplayPanel", "Error1004");
                }
            }

            return result;
        }

        protected void SetCALFwSecureChannelPolicy()
        {
            // Runs UpdateSecurityPolicyInDrive on each direct sub-device that offers it. The
            // system device itself and deeper sub-devices are not visited, and a missing brick or
            // empty sub-device list makes this a no-op.
            if (systemDeviceBrick != null)
            {
                if(systemDeviceBrick.SubDevices != null && systemDeviceBrick.SubDevices.Count > 0)
                {
                   IEnumerable<IDeviceBrick> subDevices = systemDeviceBrick.SubDevices.Values;
                   foreach (IDeviceBrick childDevice in subDevices)
                    {
                        if (childDevice.SynchronousServiceExists("UpdateSecurityPolicyInDrive"))
                        {
                            childDevice.ExecuteSynchronousDeviceService("UpdateSecurityPolicyInDrive");
                        }
                    }
                }
            }
        }

        void UpdateEIPTEMPfromRAM()
        {
            if (deviceModel != null)
            {
                
                IConfiguration ramConf = deviceModel.GetConfiguration("RAM");
                IConfiguration ethernetIpParameterConf = deviceModel.GetConfiguration("EthernetIPParameters");

                if (ramConf != null && ethernetIpParameterConf != null)
                {
                    foreach (IParameter ethernetIPparam in ethernetIpParameterConf.GetParameters())
                    {
                        IAttribute ramParameterValue = ramConf.GetParameter(ethernetIPparam.Id.Split('_')[0]).GetAttribute(_Value);
                        if (ramParameterValue != null)
                        {
                            ethernetIPparam.GetAttribute(_Value).ChangeFrom(this, ramParameterValue.AsObject());
                        }                        
                    }
                }
            }
        }

        private bool DownloadFiles(IList<FileId> fileIds, byte deviceAddress_m)
        {
            String downloadParametersDisplayMessageInfo = resources.GetString("DownloadParameters");
            bool transferResult = true;
            IList<DeviceId> destinationDeviceIds = ComputeDeviceId();

            // The active configuration id comes from the base class's CNFS parameter, whose value
            // must box a short for this unboxing cast. Files of that configuration are dropped by
            // GetFilesListToDownload.
            short confid = (short)((IAttribute)cnfsParam.GetAttribute(_Value)).AsObject();
            IList<FileId> fileIdsFiltered = GetFilesListToDownload(confid, fileIds);

            // The total counts every filtered file, including ones later skipped, so progress
            // advances once per handled file; three files report 1/3, 2/3 and 3/3.
            uint totalSendCount = (uint)fileIdsFiltered.Count ;
            // First progress step, reported before the system is opened.
            NotifyProgress(downloadParametersDisplayMessageInfo, 100, 1);

            // Files are sent only inside an opened system session. CloseSystem runs after the loop
            // even when the loop ends early through break.
            if (OpenSystemForDownload(destinationDeviceIds, deviceAddress_m, actId))
            {
                uint currentSentCount = 1;
                foreach (FileId fileId in fileIdsFiltered)
                {
                    string fileIdString = fileId.ToString();
                    string type = string.Empty;
                    // A file is sent only if the model holds it under type V1 or it is an ATV
                    // Logic file; any other file is skipped but still counted.
                    if (deviceModel.FileExists(fileIdString, "V1") ||
                        fileIdString.StartsWith(AtvlogicFileNameStart))
                    {
                        type = "V1";
                    }

                    if (!string.IsNullOrEmpty(type))
                    {
                        byte[] buffer = null;
                        try
                        {
                            if (fileIdString.StartsWith(AtvlogicFileNameStart))
                            {
                                if (atvlogicFileBuffer != null)
                                {
                                    buffer = atvlogicFileBuffer;
                                }
                            }
                            else
                            {
                                buffer = deviceModel.GetFileContent(fileIdString, type);
                            }
                        }
                        catch (System.Exception)
                        {
                            // An exception while reading content ends the loop with failure; the
                            // session is still closed below.
                            transferResult = false;
                            break;
                        }

                        if (buffer != null)
                        {
                            if (fileIdString != "0.0.8.0" && fileIdString != "0.0.8.1")
                            {
                                // The first failed file stops the loop, so later files are not
                                // sent and no further progress is reported.
                                transferResult = DownloadFile(deviceAddress_m, actId, fileId, buffer);

                                if (!transferResult)
                                {
                                    break;
                                }
                            } 
                        }
                    }

                    // progress
                    NotifyProgress(downloadParametersDisplayMessageInfo, totalSendCount, currentSentCount);
                    currentSentCount++;
                }

                this.CloseSystem(actId);
            }
            else
            {
                // error : can not go on beacause can not open the system
                kernel.ServicesManager.NotifyError(ErrorLevel.ERROR_SERIOUS, resources.GetString("ErrorDownload"));
                transferResult = false;
            }
            return transferResult;
        }

        #region CheckCompatibility & Upload sequence

        private IList<FileId> GetFilesListToDownload(short activeConfId, IList<FileId> initialFileIds)
        {
            // Keeps a file unless its configuration id equals the active one or, in one-conf mode,
            // is CONF1 or CONF2. Order is preserved and the input list is left as is.
            IList<FileId> fileIds = new List<FileId>();

            bool isInOneConffMode = IsInOneConffMode();

            foreach (FileId fileId in initialFileIds)
            {
                fileId.ToString();
                CONFID confId = GetFileConfId(fileId);
                if ((isInOneConffMode && (confId == CONFID.CONF1 || confId == CONFID.CONF2)) || ((short)confId == activeConfId))
                {
                    continue;
                }
                fileIds.Add(fileId);
            }

            return fileIds;
        }

        #region ATV Logic fileIDs and FileSystem path

        protected bool ATVLogicCanDownload()
        {
            bool ret = false;

            // The plugin service returns an array whose element 0 is a boxed bool.
            if (kernel.ServicesManager.SynchronousServiceRegistered("ATVLogicCanDownloadService"))
            {
                // should process in Atv Plugin
                ret = (bool)((object[])kernel.ServicesManager.ExecuteInternalService("ATVLogicCanDownloadService"))[0];
            }
            return ret;
        }

        protected byte[] AtvLogicGetCurrentProgram()
        {
            byte[] ret = null;

            if (kernel.ServicesManager.SynchronousServiceRegistered("AtvLogicGetCurrentProgramService"))
            {
                object[] result = kernel.ServicesManager.ExecuteInternalService("AtvLogicGetCurrentProgramService");
                // Element 0 must be a byte array when present; a null element 0 yields null.
                if (result[0] != null)
                {
                    ret = (byte[])result[0];
                }
            }
            return ret;
        }

        protected bool AtvLogicAfterDownload()
        {
            // Defaults to false when the service is not registered, which DoExecute treats as a
            // failed download.
            bool ret = false;

            if (kernel.ServicesManager.SynchronousServiceRegistered("AtvLogicAfterDownloadService"))
            {
                // should process in Atv Plugin
                ret = (bool)((object[])kernel.ServicesManager.ExecuteInternalService("AtvLogicAfterDownloadService"))[0];
            }
            return ret;
        }

        #endregion

        #region Protection

        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            // Stays {true} when neither the device nor any sub-device offers the unlock service.
            // Otherwise it is the array from the last call made, so a sub-device's answer replaces
            // the device's.
            object[] result = { true };

            if (device.SynchronousServiceExists("ATV320ProtectionUnlock"))
            {
                result = (object[])device.ExecuteSynchronousDeviceService("ATV320ProtectionUnlock", currentAction);
            }

            // Only direct sub-devices are unlocked here, whereas ProtectionRelock recurses.
            foreach (var subDevice in device.SubDevices.Values)
            {
                if (subDevice.SynchronousServiceExists("ATV320ProtectionUnlock"))
                {
                    result = (object[])subDevice.ExecuteSynchronousDeviceService("ATV320ProtectionUnlock", currentAction);
                }
            }

            return result;
        }

        protected void ProtectionRelock(IDeviceBrick device)
        {
            // Relocks the device, then recurses into each sub-device that itself offers the relock
            // service. A sub-device without that service is not entered, so its own children are
            // not relocked.
            if (device.SynchronousServiceExists("ATV320ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService("ATV320ProtectionRelock", null);
            }

            foreach (var subDevice in device.SubDevices.Values)
            {
                if (subDevice.SynchronousServiceExists("ATV320ProtectionRelock"))
                {
                    this.ProtectionRelock(subDevice);
                }
            }
        }

        #endregion

        #endregion
    }
}
