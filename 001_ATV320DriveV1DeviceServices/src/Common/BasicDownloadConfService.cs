/*
 * Runs the shared download flow for drive configuration services. DoExecute first reads
 * communication and compatibility flags from the Environment model, then hands off to the
 * subclass's LaunchDownload. TransfertDeviceConfiguration, available to subclasses, builds an
 * ordered list of file identifiers and passes it to DownloadFiles. DownloadFiles opens a transfer
 * session and pushes each file the device model holds, then reopens the session to write grouped
 * parameters and restore a value saved beforehand. The function manager is resolved only in
 * BeforeExecute, so ShowQuestionBox can show its error panel only after that has run.
 * ProtectionUnlock and ProtectionRelock walk a device and its subdevices to call the matching
 * synchronous services.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ArchitectureLayer.Services;
using ArchitectureLayer.Services.ServicesValuesTypes;
using ATV320DriveV1DeviceServices.Common.CompatibilityDialogBoxes;
using ATV320DriveV1DeviceServices.Upload;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ATV320DriveV1DeviceServices.Properties;

#endregion

namespace ATV320DriveV1DeviceServices.Common
{
    /// <summary>
    /// Abstract base that adds the compatibility gate and file transfer sequence on top of
    /// BasicTransferService; subclasses supply the actual step through LaunchDownload.
    /// </summary>
    public abstract class BasicDownloadConfService : BasicTransferService
    {

        #region Constants

        private const string _FunctionNameDisplayComplexDialogBox =
            "DisplayComplexDialogBox";

        private const string _ErrorMsgCanNotGetAFunctionsManagerBrick =
            "{0}-{1} : can not get a functions manager brick";

        /// <summary>
        /// These three paths are read from the extra-data parameters manager by DowngradedCom,
        /// DowngradedMode and CompatibilityMode respectively, each ending at the value attribute.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private const string COMPATIBILITYMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";

        private const string FIRST_DOWNLOAD_WARNING_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#FirstTimeDownload|ATB#value";
        private const string PREV_DOWNLOAD_COMPTMODE_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#PrevDownloadComptMode|ATB#value";

        private const byte DRIVE_SERIAL_NUMBER_ADDRESS = 128;
        /// <summary>
        /// Starting value of the per-file progress counter in DownloadFiles, so the first file
        /// reports 5 * 2 = 10 rather than 0.
        /// </summary>
        private const int VSPE_INDEX = 2;

        // Constants for ReadSerialNumber
        private const string GET_OBJECT = "ReadIdentificationObject";
        /// <summary>
        /// Device address handed by TransfertDeviceConfiguration to DownloadFiles, which passes it
        /// on to the open and per-file transfer calls.
        /// </summary>
        private const byte SYSTEM_DEVICE_ADD = 1;
        private const byte PORT_ID = 0;
        private const string ACTION_ID = "ReadObjectAction";

        private const string _DRIVE_LESS_MODE = "DRIVE_LESS";
        /// <summary>
        /// Only this mode value blocks the download outright in DoExecute when downgraded
        /// communication is on.
        /// </summary>
        private const string _DOWNLOAD_ONLY_MODE = "DOWNLOAD_ONLY";
        private const string _DRIVE_SUP_MODE = "DRIVE_SUP";
        private const string _NONE_MODE = "NONE";

        /// <summary>
        /// A compatibility mode equal to this value skips ShowQuestionBox entirely; any other
        /// value, including null, goes through it.
        /// </summary>
        private const string _NUTRAL_CMPT_MODE = "NUTRAL";
        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
        private const string _DRIVE_INCONST_CMPT_MODE = "DRIVE_INCONSISTENT";
        private const string _DEVICE_INCONST_CMPT_MODE = "DEVICE_INCONSISTENT";

        #endregion

        #region Attributes

        /// <summary>
        /// Kept from the constructor and passed to ShowQuestionBox as the current service id.
        /// </summary>
        private readonly string serviceId = string.Empty;

        protected ParametersManager.Architecture.ParametersManagerBrick environmentPm;
        private const string currentUCPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";
        private const string firmwarePath = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        /// <summary>
        /// Stays null when the element at currentUCPath is missing or is not an attribute.
        /// </summary>
        protected ParametersManager.Valorizations.Attributes.IAttribute currentUCAttribute;
        /// <summary>
        /// Compared by exact string against supportedFWList to decide whether the option board file
        /// is transferred.
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute firmwareVersionAttribute;
        /// <summary>
        /// Action id passed to every open, transfer and close call in DownloadFiles so they all act
        /// on the same session.
        /// </summary>
        protected string actId;
        /// <summary>
        /// Set in DownloadFiles to the SCS parameter of the RAM configuration, which receives the
        /// value read before the transfer.
        /// </summary>
        private ParametersManager.Valorizations.Parameters.IParameter scsParam;

        private const string _TransferInterruptionDangerScreenGuiId = "TransferInterruptionDangerScreen";

        /// <summary>
        /// Membership is an exact, case-sensitive string match against the drive firmware version
        /// attribute.
        /// </summary>
        private List<string> supportedFWList = new List<string> { "V2.7IEXX", "V2.7IEXX" };

        /// <summary>
        /// The function manager brick.
        /// </summary>
        private FunctionsManagerBrick functionManager;

        /// <summary>
        /// The function manager brick path.
        /// </summary>
        private const string cFunctionManagerBrickPath = "{0}#FunctionModule#FunctionModule.DD.UserFunctions";

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicDownloadConfService"/> class.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="serviceOwner">
        ///     The service owner.
        /// </param>

        public BasicDownloadConfService(string serviceId, string actionId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            // Unlike actId, serviceId is readonly and used only to feed ShowQuestionBox.
            this.serviceId = serviceId;
            actId = actionId;

            // systemDeviceBrick comes from the base constructor; when it is null both attributes
            // stay null and the option board file is never added.
            if (systemDeviceBrick != null)
            {
                var currentUCParameter = systemDeviceBrick.ExtraDataParametersManager.GetElement(currentUCPath) ;
                if (currentUCParameter is ParametersManager.Valorizations.Attributes.IAttribute)
                {
                    currentUCAttribute = (ParametersManager.Valorizations.Attributes.IAttribute)currentUCParameter;
                }
                // The as cast yields null if the firmware element is absent or not an attribute,
                // which TransfertDeviceConfiguration checks before use.
                firmwareVersionAttribute = systemDeviceBrick.ParametersManager.GetElement(firmwarePath) as ParametersManager.Valorizations.Attributes.IAttribute;
            }
        }

        #endregion Constructors

        #region Methods Download

        /// <summary>
        /// Launches the download procedure itself.
        /// </summary>
        /// <param name="arguments">Array of parameters.</param>
        /// <returns>Result status of the command.</returns>
        protected abstract object[] LaunchDownload(object[] arguments);

        /// <summary>
        ///     Launch the download procedure.
        /// </summary>
        /// <param name="arguments">Array of parameters.</param>
        /// <returns>Result status of the command.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Default result when the download is refused or not run: false status with no
            // payload.
            object[] result = { false, null };

            // Both conditions are needed: a DOWNLOAD_ONLY mode is ignored unless downgraded
            // communication is also true, and the error is notified without calling
            // LaunchDownload.
            if (DowngradedCom() && !string.IsNullOrEmpty(DowngradedMode())
                && DowngradedMode() == _DOWNLOAD_ONLY_MODE)
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.LONG_DURATION_TRANSIENT_PERSISTENT_MESSAGE, Resources.ERROR_UPLOAD_ABORTED_FIRMWARE_VERSION);
            }
            else
            {
                // May be null when the compatibility attribute is missing; null is not equal to
                // the neutral mode, so the question box is still consulted and its default branch
                // returns true.
                string comptMode = CompatibilityMode();
                // The short-circuit means ShowQuestionBox runs only with downgraded communication
                // on and a non-neutral mode; a false answer aborts before LaunchDownload.
                if (DowngradedCom() && comptMode != _NUTRAL_CMPT_MODE
                    && ShowQuestionBox(serviceId, comptMode) == false)
                {
                    result[0] = false;
                    return result;
                }

                result = LaunchDownload(arguments);
            }

            return result;
        }

        /// <summary>
        /// Does the down grade com.
        /// </summary>
        /// <returns>returns the ing down grade com</returns>
        private bool DowngradedCom()
        {
            ParametersManager.Valorizations.Attributes.IAttribute attrib = null;
            bool ret = false;
            // Returns false when the element is missing or not an attribute, so an absent flag is
            // treated as normal communication.
            var downgradedComParameter = systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH);
            if (downgradedComParameter is ParametersManager.Valorizations.Attributes.IAttribute)
            {
                attrib = (ParametersManager.Valorizations.Attributes.IAttribute)downgradedComParameter;
            }

            if (attrib != null)
            {
                ret = attrib.AsBoolean();
            }

            return ret;
        }

        /// <summary>
        /// Does the downgraded mode.
        /// </summary>
        /// <returns>returns the downgraded mode</returns>
        private string DowngradedMode()
        {
            ParametersManager.Valorizations.Attributes.IAttribute attrib = null;

            // An absent or non-attribute element gives an empty string, which DoExecute treats as
            // no downgraded mode.
            var downgradedModeParameter = systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH);
            if (downgradedModeParameter is ParametersManager.Valorizations.Attributes.IAttribute)
            {
                attrib = (ParametersManager.Valorizations.Attributes.IAttribute)downgradedModeParameter;
            }

            if (attrib != null)
            {
                return attrib.AsString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Resolves the function manager by formatting the brick path with the kernel's domain id,
        /// for example a domain id D gives D#FunctionModule#FunctionModule.DD.UserFunctions; with
        /// no kernel it stays unset.
        /// </summary>
        public override bool BeforeExecute()
        {
            if (kernel != null)
            {
                functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(string.Format(cFunctionManagerBrickPath, kernel.DomainId));
            }

            return base.BeforeExecute();
        }

        /// <summary>
        /// Compatibility mode
        /// </summary>
        /// <returns>returns the compatibility mode</returns>
        private string CompatibilityMode()
        {
            ParametersManager.Valorizations.Attributes.IAttribute attrib = null;

            // Unlike DowngradedMode, a missing attribute returns null here rather than an empty
            // string.
            var compatibilityParameter = systemDeviceBrick.ExtraDataParametersManager.GetElement(COMPATIBILITYMODEPATH);
            if (compatibilityParameter is ParametersManager.Valorizations.Attributes.IAttribute)
            {
                attrib = (ParametersManager.Valorizations.Attributes.IAttribute)compatibilityParameter;
            }

            if (attrib == null)
            {
                return null;
            }

            return attrib.AsString();
           
        }

        /// <summary>
        /// To display a prompt message 
        /// @param currentServiceId
        /// @param compatibilityMode
        /// </summary>
        /// <returns><c>true</c> if [is question box was shown] [the specified current service identifier]; otherwise, <c>false</c>.</returns>
        public bool ShowQuestionBox(string currentServiceId, string compatibilityMode)
        {
            // Answers whether the download may go on for a compatibility mode; despite the name it
            // never asks the user, it only informs.
            DialogBoxUtility.DialogBoxStyle dlgstyle = DialogBoxUtility.DialogBoxStyle.OK;
            bool isResponseYes = true;
            IList<string> complexParameters = new List<string>();

            switch (compatibilityMode)
            {
                // DRIVE_SUP and DRIVE_LESS allow the download silently, with no dialog.
                case _DRIVE_SUPR_CMPT_MODE:
                    isResponseYes = true;
                    break;
                case _DRIVE_INCONST_CMPT_MODE:
                    // When BeforeExecute found no function manager the error panel is skipped, but
                    // the download is still refused.
                    if (functionManager != null)
                    {
                        functionManager.DisplayComplexDialogBoxNoBorder("ErrorMessageDisplayPanel", new object[] { "Error1013" });
                    }

                    isResponseYes = false;

                    break;
                case _DRIVE_LESS_CMPT_MODE:
                    isResponseYes = true;
                    break;

                // Builds a title and message pair and shows them in a modal OK-only dialog, then
                // refuses the download regardless of how the dialog is closed.
                case _DEVICE_INCONST_CMPT_MODE:

                    complexParameters.Add(Resources.FWC_STMT_TITLE);

                    complexParameters.Add(Resources.FWC_STMT_DOWNLOAD_AVOIDANCE_DEVICE_INCONST);

                    dlgstyle = DialogBoxUtility.DialogBoxStyle.OK;
                    DisplayModalDialogBox("CompatConfirmationId", true, new object[] { complexParameters, dlgstyle });

                    isResponseYes = false;
                    break;

                // Any other mode, including null, leaves isResponseYes at true so the download
                // proceeds.
                default:
                    break;
            }

            return isResponseYes;
        }

        /// <summary>
        /// Transfer the Device configuration and Option board configuration
        /// </summary>
        /// <param name="arguments">arguments</param>
        /// <returns>returns the tranfered configurations</returns>
        protected object[] TransfertDeviceConfiguration(object[] arguments)
        {
            // Single-element result whose only slot receives the boolean from DownloadFiles.
            object[] result = { false };

            byte[] fileConfVector = { 0x00, 0x00, 0x0A, 0x00 };
            var confFileId = new FileId();
            // Each FileId is filled from a fixed four-byte vector starting at offset 0; the list
            // order set here is the order DownloadFiles transfers the files.
            confFileId.FromBuffer(fileConfVector, 0);
            IList<FileId> fileIds = new List<FileId>();
            fileIds.Add(confFileId);

            // The option board file goes between the configuration file and the firmware file, and
            // only when the firmware version matches the supported list exactly.
            if (firmwareVersionAttribute != null && supportedFWList.Contains(firmwareVersionAttribute.AsString()) )
            {
                 //Get option board config
                byte[] obConfVector = { 0x00, 0x00, 0x10, 0x00 };
                var obConfFileId = new FileId();
                obConfFileId.FromBuffer(obConfVector, 0);
                fileIds.Add(obConfFileId);
            }
           
            //Get device firmware
            byte[] deviceFimwareFileConfVector = { 0x00, 0x00, 0x12, 0x00 };
            var deviceFirmwareFileConfFileId = new FileId();
            deviceFirmwareFileConfFileId.FromBuffer(deviceFimwareFileConfVector, 0);
            fileIds.Add(deviceFirmwareFileConfFileId);

            
            // Files are downloaded to the system device at address 1.
            result[0] = DownloadFiles(fileIds, SYSTEM_DEVICE_ADD);
            if ((bool)result[0] == false)
            {
                // Any failure, including a failed session open, ends with the modal transfer
                // interruption screen.
                DisplayModalDialogBox(_TransferInterruptionDangerScreenGuiId, false, new object[] { false });
            }
            return result;
        }

        /// <summary>
        /// Download files in the drive memory using the file transfer protocol. Progression
        /// notification is sent if something subscribed.
        /// </summary>
        /// <param name="fileIds">The complete list of files to get.</param>
        /// <param name="deviceAddress">The device address in the slot one.</param>
        /// <returns>Status of the current operation.</returns>
        private bool DownloadFiles(IList<FileId> fileIds, byte deviceAddress_m)
        {
            string title = Resources.DownloadParameters;
            bool statut = true;

            // Device ids are computed once and reused for both session openings below.
            IList<DeviceId> deviceIdList = ComputeDeviceId();
            // The SCS value is captured before any file is written so it can be written back at
            // the end; a missing parameter, attribute or non-short value falls back to 0.
            var scsValue =
                (cnfsParam?.GetAttribute("Value")
                    ?.AsObject() as short?) ?? 0;
            var nbFileProcessing = (uint)fileIds.Count;
            NotifyProgress(title, 100, 0);

            // If the session cannot be opened, no file is sent, an error is notified and false is
            // returned.
            bool systemOpened = OpenSystemForDownload(deviceIdList, deviceAddress_m, actId);
            
            if (systemOpened == true)
            {
                // Progress for three files runs as (title, 30, 10), (30, 15), (30, 20); the
                // counter also rises for skipped files, so gaps appear when a file is missing.
                uint indFileProcessing = VSPE_INDEX;

                foreach (FileId fileId in fileIds)
                {
                    string fileConfIdString = fileId.ToString();
                    string fileVersion = string.Empty;
                    // The V1 content is preferred; V2 is tried only when V1 is absent, and a null
                    // device model counts as absent for both.
                    if (deviceModel?.FileExists(fileConfIdString, "V1") ?? false)
                    {
                        fileVersion = "V1";
                    }
                    else
                    {
                        if (deviceModel?.FileExists(fileConfIdString, "V2") ?? false)
                        {
                            fileVersion = "V2";
                        }
                        
                    }


                    // A file absent in both versions is skipped without marking the download as
                    // failed.
                    if (!string.IsNullOrEmpty(fileVersion))
                    {
                        byte[] fileContent = null;
                        try
                        {
                            // An exception while reading content fails the whole download and
                            // stops the loop, so later files are not attempted.
                            fileContent = deviceModel?.GetFileContent(fileConfIdString, fileVersion);
                        }
                        catch (Exception)
                        {
                            statut = false;
                            break;
                        }

                        // Null content is skipped silently and leaves statut unchanged.
                        if (fileContent != null)
                        {
                            NotifyProgress(title, 10 * nbFileProcessing, 5 * indFileProcessing);
                            statut = DownloadFile(deviceAddress_m, actId, fileId, fileContent);
                            // The first failed file transfer stops the loop; statut then stays
                            // false and the parameter writes below are skipped.
                            if (statut == false)
                            {
                                break;
                            }
                        }
                    }

                    indFileProcessing++;
                }

                // The session is closed after the file loop and opened again so the parameter
                // writes below run in a fresh session.
                CloseSystem(actId);
                //opening session again
                systemOpened = OpenSystemForDownload(deviceIdList, deviceAddress_m, actId);

                // Parameter writes and the SCS restore happen only when every attempted file
                // succeeded and the session reopened.
                if (statut && systemOpened)
                {
                    NotifyProgress(title, 100, 80);
                    var settingsParametersInOtherFilesGroup =
                        deviceModel?.GetGroup("SettingsParametersInOtherFilesGroup");
                    //Parameters in other files settings
                    if (settingsParametersInOtherFilesGroup != null)
                    {
                        var groupedParameters = settingsParametersInOtherFilesGroup.GetParameters();
                        // The event travels with the parameters so the work item can signal it;
                        // WaitOne blocks this thread until it is set, keeping these writes ahead
                        // of the topology checks.
                        var wrEvent = new AutoResetEvent(false);
                        System.Threading.ThreadPool.QueueUserWorkItem(WriteParameters, new object[] { groupedParameters, wrEvent });
                        wrEvent.WaitOne();
                    }
                    
                    var drive_Prev = systemDeviceBrick?.ParametersManager?.GetModel("Topology")
                        ?.GetConfiguration("System_Current")
                        ?.GetSubConfiguration("Drive_Current");
                    if (drive_Prev!= null)
                    {
                        var isStandardMode_Prev= drive_Prev.GetParameter("Drive_Identification")?.GetAttribute("Drive_IsStandardMode");
                        var drive_New = systemDeviceBrick?.ParametersManager?.GetModel("Topology")
                            ?.GetConfiguration("System_New")
                            ?.GetSubConfiguration("Drive_New");
                        if (drive_New != null)
                        {
                            var isStandardMode_New =  drive_New.GetParameter("Drive_Identification")?.GetAttribute("Drive_IsStandardMode");
                            
                            bool isOptionBoardTabExist = false;

                            // The current drive configuration wins: the new drive's option board
                            // name is checked only when the current standard mode attribute is
                            // missing or empty.
                            if (isStandardMode_Prev != null && !string.IsNullOrEmpty( isStandardMode_Prev.AsString() ))
                            {
                                var isStandardModeValue = drive_Prev.GetSubConfiguration("ATV320OB_Current")
                                    ?.GetParameter("ATV320OB_Identification")
                                    ?.GetAttribute("ATV320OB_Name");
                                isOptionBoardTabExist = CheckIfOptionBoardParameterListTabExists(isStandardModeValue);
                            }
                            else if (isStandardMode_New != null && !string.IsNullOrEmpty(isStandardMode_New.AsString()))
                            {
                                var isStandardModeValue = drive_New.GetSubConfiguration("ATV320OB_New")
                                    ?.GetParameter("ATV320OB_Identification")
                                    ?.GetAttribute("ATV320OB_Name");
                                isOptionBoardTabExist = CheckIfOptionBoardParameterListTabExists(isStandardModeValue);
                            }

                            // EtherNet group parameters are written only when the option board
                            // name matched in CheckIfOptionBoardParameterListTabExists; otherwise
                            // that group is left untouched.
                            if (isOptionBoardTabExist)
                            {
                                //option board settings
                                var eternetSettingsGroup = deviceModel?.GetGroup("EtherNetParametersGroup");
                                if (eternetSettingsGroup != null)
                                {
                                    var groupedParameters = eternetSettingsGroup.GetParameters();
                                    var wrEvent = new AutoResetEvent(false);
                                    System.Threading.ThreadPool.QueueUserWorkItem(WriteParameters, new object[] { groupedParameters, wrEvent });
                                    wrEvent.WaitOne();
                                }
                            }
                        }
                    }

                    NotifyProgress(title, 100, 90);

                    if (deviceModel != null)
                    {
                        // The captured SCS value from before the transfer is written back through
                        // the RAM configuration parameter, with this service as the change source.
                        scsParam = deviceModel.GetConfiguration("RAM")?.GetParameter("SCS");
                        if (scsParam != null)
                        {
                            scsParam.GetAttribute("Value")
                                ?.ChangeFrom(this, scsValue);

                            WriteParameter(scsParam);
                        }
                    }

                    NotifyProgress(title, 100, 100);

                }
            }

            else
            {
                // Null-conditional calls let the failure be reported even without a kernel or
                // services manager.
                kernel?.ServicesManager?.NotifyError(ErrorLevel.LONG_DURATION_TRANSIENT_MESSAGE, Resources.ErrorDownload);
                statut = false;
            }

            // This final progress report and close run on every path, so a successful download
            // closes the reopened session here.
            NotifyProgress(title, 100, 100);
            CloseSystem(actId);

            return statut;
        }


        /// <summary>
        /// Returns true only for a non-null attribute whose string equals the exact option board
        /// name literal; the comparison is case-sensitive.
        /// </summary>
        private bool CheckIfOptionBoardParameterListTabExists(ParametersManager.Valorizations.Attributes.IAttribute optionBoardNameAttr)
        {
            bool isOptionBoardParamListTabExist = false;

            if (optionBoardNameAttr != null && 
                optionBoardNameAttr.AsString().Equals("Modbus TCP - EtherNet IP"))
            {
                isOptionBoardParamListTabExist = true;
            }

            return isOptionBoardParamListTabExist;
        }

        #endregion Methods

        #region Methods Protection
        /// <summary>
        /// Relock the drive and the subdevices.
        /// </summary>
        protected void ProtectionRelock(IDeviceBrick device)
        {
            // The device's own relock runs before any subdevice.
            if (device.SynchronousServiceExists("ATV320ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService("ATV320ProtectionRelock", null);
            }

            // Recursion continues only into subdevices that expose the relock service, so a
            // subdevice without it, and any of its children, is skipped.
            foreach (IDeviceBrick subDevice in from subDev in device.SubDevices.Values where subDev.SynchronousServiceExists("ATV320ProtectionRelock") select subDev)
            {
                ProtectionRelock(subDevice);
            }
        }

        /// <summary>
        /// Unlock the drive and the subdevices.
        /// </summary>
        /// <param name="device">The drive device.</param>
        /// <param name="currentAction">The current action (download, backup, restore, reset to factory).</param>
        /// <returns>Status value.</returns>
        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            // Defaults to success when neither the device nor any subdevice offers the unlock
            // service.
            object[] status = { true };

            if (device.SynchronousServiceExists("ATV320ProtectionUnlock"))
            {
                status = (object[])device.ExecuteSynchronousDeviceService("ATV320ProtectionUnlock", new object[] { currentAction });
            }

            // Unlike ProtectionRelock, this does not recurse: only direct subdevices are unlocked,
            // one level deep.
            foreach (IDeviceBrick subDevice in from subDev in device.SubDevices.Values where subDev.SynchronousServiceExists("ATV320ProtectionUnlock") select subDev)
            {
                // Each call overwrites status, so the returned value reflects the last unlock that
                // ran.
                status = (object[])subDevice.ExecuteSynchronousDeviceService("ATV320ProtectionUnlock", new object[] { currentAction });
            }

            return status;
        }
        #endregion Methods
    }
}
