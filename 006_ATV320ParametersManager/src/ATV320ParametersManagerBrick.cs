/*
 * Connects the ATV320 parameters-manager brick to the system device's topology and extra-data
 * parameter models, and reacts each time the topology is applied. The constructor registers the
 * PS3 configuration schema and builds the two thread entry points. DoLoadConfiguration reads the
 * optional PS3 DLL path and installs the ATV320 port. InitializeMembers must run before any
 * topology event: it resolves the system device, ports, models and cached attributes, subscribes
 * OnTopologyApplied and the factory-settings button handler, and stays repeatable until its key
 * members resolve. Factory-settings reset and optimized-parameter application run on worker
 * threads that the caller joins at once, so both behave synchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.IO;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.DataTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Structured;
using ParametersManager.Valorizations.Attributes.Structured.Table;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Parameters.Enum;
using ParametersManager.Valorizations.Parameters.Structured;
using ParametersManager.Valorizations.Parameters.Structured.Table;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Services;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Architecture;

using ATV320FunctionsTools;
using FilesManager;
using DD.SysDev.Architecture;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Globalization;
using System.Linq;
using ParametersManager.Tools;
using System.Diagnostics.CodeAnalysis;

namespace ATV320ParametersManager
{
    public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
    {
        #region Constructor & Destructor

        /// <summary>
        /// Backing field for the read-only Released property.
        /// </summary>
        private bool m_Released = false;
        public bool Released
        {
            get { return m_Released; }
        }

        // MPTS attribute name of external DPM model
        private const string MPTSValueAttributePath = "MDL#Environment|CFG#MotorReferenceMapping|PRM#MPTS|ATB#value";
        // Parameter Modified changed flag path
        private const string procParamModifiedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        /// <summary>
        /// Group paths end in a GRP# segment instead of an attribute; RmpmGroupPath is resolved and
        /// cast to IGroup at the end of OnTopologyApplied.
        /// </summary>
        private const string RmpmGroupPath = "MDL#ExtraDataPM|GRP#Monitoring|GRP#Monitoring.TVMonitoring|GRP#Monitoring.TVMonitoring.ATV320Node|GRP#Monitoring.TVMonitoring.DeviceParametersNode|GRP#Monitoring.TVMonitoring.RMPM";
        private const string TdcmGroupPath = "MDL#ExtraDataPM|GRP#Monitoring|GRP#Monitoring.TVMonitoring|GRP#Monitoring.TVMonitoring.ATV320Node|GRP#Monitoring.TVMonitoring.DeviceParametersNode|GRP#Monitoring.TVMonitoring.TDCM";
        private const string _DEVICEPM_MODEL_ID = "DeviceParameters";
        private const string BrhParameter = "BRH";
        private const string _GP_CONF0 = "Cfg0";
        private const string _GP_CONF1 = "Cfg1";
        private const string _GP_CONF2 = "Cfg2";
        private const string _GP_CONF_COMMON = "CfgCommon";
        private const string _ATTRIBUTE_FACTORYVALUE = "FactoryValue";
        private const string _ATTRIBUTE_MAXVALUE = "MaxValue";
        private const string _ATTRIBUTE_MINVALUE = "MinValue";
        private const string _ATTRIBUTE_MNEMO = "Mnemo";
        private const string _ATTRIBUTE_CONFNEEDGPINSTANCE = "NeedGpInstance";
        private const string _ATTRIBUTE_VALUE = "Value";
        private const string _ATTRIBUTE_VALUE0 = "Value0";
        private const string _ATTRIBUTE_VALUE1 = "Value1";
        private const string _ATTRIBUTE_VALUE2 = "Value2";
        private const string DRIVE_VGP = "Drive_VGP";
        private const string DRIVE_FIRMWARE_VERSION = "Drive_Firmware Version";
        private const string DRIVE_DISPLAYED_VERSION = "Drive_Displayed Version";
        private const string _ATTRIBUTE_DISPLAYED_VALUE = "DisplayedValue";
        private const string _ATTRIBUTE_DISPLAYED_MINVALUE = "DisplayedMinValue";
        private const string _ATTRIBUTE_DISPLAYED_MAXVALUE = "DisplayedMaxValue";
        private const string _ATTRIBUTE_DISPLAYED_FACTORYVALUE = "DisplayedFactoryValue";
        private const string _ATTRIBUTE_FSVALUE = "FactoryValue";
        private const string _ATTRIBUTE_USERFSVALUE = "UserFactoryValue";
        private const string RangeChangedAttributeName = "RangeChanged";
        private const string _ATTRIBUTE_UNITID = "UnitId";
        private const string _ATTRIBUTE_UNITLABEL = "UnitLabel";
        private const string _ATTRIBUTE_GPBASEDUNIT = "GpBasedUnit";
        private const string _ATTRIBUTE_SHORTLABEL = "ShortLabel";
        private const string _ATTRIBUTE_MUTABLE = "MutableValue";
        private const string _PROPERTY_MODIFIEDFS = "ModifiedFS";
        private const string _PROPERTY_MODIFIEDSAVE = "ModifiedSave";
        private const string _PROPERTY_READONLY = "ReadOnly";
        private const string _CONF_UNIT_ID = "UNITS";
        private const string _CONF_RAM_TMP_ID = "RAM_TMP";
        private const string _CONF_EXCLUDED_ID = "ExcludedConfiguration";
        private const string ParametersManagerServicesId = "ParametersManagerServices";
        private const string SynchronizedYes = "YES";
        private const string SwitchingParameterSuffix = "_SwitchingParameter";
        private Dictionary<int, string> modbusAddressParameterId;
        private const string MOTOR_RUNNING = "MotorRunning";
        private const string CURRENT_INJECTION = "CurrentInjection";
        private const string ENVIRONEMENT_MODEL_ID = "Environment";
        private const string DEVICE_STATES_CONFIG = "DeviceStates";
        /// <summary>
        /// Full kernel element ids, passed as is to kernel.ElementsProvider.GetElement.
        /// </summary>
        private const string systemExtraDataPMFullId = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string extraDataPMFullId = "ATV320#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel";
        private const string systemDevicePMFullId = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string SYSTEM_BRICK_PATH = "ATV320#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private bool m_IsConnected;
        private const string ATTRIBUTE_ENUM_ONLINE = "ONLINE";
        private const string EnvironmentModel_PATH = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string ATTRIBUTE_CONNEXION_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        private const string currentUCPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";
        private const string CONNECT_FROM_OFFLINE_PROJECT = "ConnectToDevice";
        private const string CONNECT_FROM_HOME_PAGE = "CreateProjectOnlineAction";
        private const string LOAD_FROM_DEVICE = "LoadValuesFromDevice";
        private const string _ContinueInLockedModeAttrPath = "MDL#DeviceParameters|CFG#DeviceProtection|PRM#DeviceProtectionPrm|ATB#ContinueInLockedMode";
        private const string safetyStateAttributePath = "MDL#DeviceParameters|CFG#RAM|PRM#SFTY|ATB#Value";
        public const string CONNECTION_STATUS_ATTRIBUT_PATH = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        public const string SYNCHRONIZATION_STATUS_ATTRIBUT_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        public const string SAFETYSTATUS_ICONPATH_ATTRIBUT_PATH = "MDL#Environment|CFG#DTMSynchroBar|PRM#Right_Area|ATB#icon.Path";
        public const string ATV320DeviceBrickId = "ATV320#DEV#Drive#DeviceModule.DD.Device";
        private const string CURRENTOPERATION_LABEL = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";
        private StringAttribute currentOperationLabelAttribute;
        private const string ROLLING_MODEATTR = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";
        private const string OnOkOfFSBtnPath = "MDL#Environment|CFG#ApplicativeStates|ATB#onOKOfFSButton";
        private BooleanAttribute rollingAttrib;
        private IAttribute onOkOfFSBtnAttribute;
        protected IAttribute currentUCAttribute;
        private IAttribute safetyStateAttribute;
        private IAttribute continueInLockedModeAttribute;
        private IConfiguration RamConfiguration;
        private IConfiguration RamTempConfiguration;
        private IAttribute confModeAttribute;
        private IAttribute cnf1Attribute;
        private IAttribute cnf2Attribute;
        private IAttribute chmAttribute;
        private IAttribute cgtyAttribute;
        private IAttribute cnfsAttribute;
        private IAttribute activeConfAttribute;
        private IAttribute connexionAttribute;
        private IAttribute synchronizationAtt;
        private IAttribute pcdValAttr;
        private bool bConfigurationChangeInProgress;
        private DeviceBrick ATV320DeviceBrick;
        private IAttribute safetySateIconPathAtt;
        private bool obSlotChanged;
        private string absolutePath;
        private string safeOfflineIconPath;
        private string unsafeOfflineIconPath;
        private string safeOnlineIconPath;
        private string unsafeOnlineIconPath;
        private ParametersManagerBrick userPMProvider;
        private IAttribute conf0EnabledAttribute;
        private IAttribute conf1EnabledAttribute;
        private IAttribute conf2EnabledAttribute;
        private IAttribute conf0StatusAttribute;
        private IAttribute conf1StatusAttribute;
        private IAttribute conf2StatusAttribute;
        private IAttribute confSwitchEnabledAttribute;
        private IAttribute motorRunningStatus;
        private IAttribute driveReferenceAttribute;
        private IAttribute driveVersionAttribute;
        private IAttribute MPTSValueAttribute;
        private IAttribute mptsRAMValueAttribute;
        private ParameterizedThreadStart applyOptimizedParametersThreadStart;
        private ParameterizedThreadStart applyFactorySettingsThreadStart;
        private PleaseDialogBoxManager waitDialog;
        private IAttribute currentDCInjection;
        private IModel provider;
        private bool bParameterInitialisationInProgress;
        private bool isItContinueInLockedMode;
        private IAttribute persistenetAttribute;
        private IAttribute switchModeAtt;
        private IAttribute accessManageAtt;
        private IAttribute userLevelAtt;
        private ISystemDevice systemDevice;
        private IAttribute optionBoardNameAttr;
        private IAttribute encoderBoardNameAttr;
        private ParametersManagerBrick extraDataParametersManager;
        private struct_GP GpOfRAM;
        /// <summary>
        /// Relative schema path, added to configSchemas by the constructor.
        /// </summary>
        protected const string _PS3_CONFIGURATION_XML_VALIDATION_SCHEMA_NAME = ".\\data\\Schemas\\ATV320\\ATV320ParametersManager\\CD.PS3PM.Config.xsd";
        protected const string _PS3_PAM_DLL_FILE_XML_NODE_NAME = "Ps3PamDll";
        protected const string _OPERATIONS_FILE_XML_ATTRIBUTE_NAME = "file";
        private string ps3PamDllPath;
        private bool gpAccessInProgressNotifNotAllowed;
        protected bool gatingOffActivated;
        private bool bModelIsLoading;
        private bool isInPretreatmentsMode;
        private bool bAConfIsLoading;
        private bool bConsistencyEnabled;
        private bool bDataLoadingInProgress;
        private bool IsFactorySettingsApplicableMessageShown;
        private const string NO_DATASET_MODIFIED = "NO_DATASET_MODIFIED";
        private const string VALID_MODIFIED = "VALID_MODIFIED";
        private const string AP25VALUEIS1 = "1";
        private const string AP25VALUEIS2 = "2";
        private UInt16EnumAttribute dataSetState;
        private bool bMembersInitialized;
        private IParameter driveIdentParam;
        private IParameter obIdentParam;
        private IParameter ebIdentParam;
        private IModel deviceModel;
        private IParametersManagerPort systExtraPMPort;
        private IParametersManagerPort systDevicePMPort;
        private IAttribute motorRunStatusAttribute;
        private IAttribute currentInjectionStatusAttribute;
        private bool isMultiConf;
        private bool isMultiMotor;
        private eConfId activeGPId;
        private PCDState m_PcdState;
        private string activeConfigurationName;
        private IConfiguration switchingConfiguration;
        private IAttribute frhAttribute;
        private IAttribute il1rAttribute;
        private IAttribute cmdAttribute;
        private IAttribute cmd1Attribute;
        private IAttribute cmd2Attribute;
        private IAttribute cmd3Attribute;
        private IAttribute cmd4Attribute;
        private IAttribute ap25Attribute;
        private IAttribute cha1Attribute;
        private IAttribute cha2Attribute;
        private IAttribute ftdAttribute;
        private IAttribute f2dAttribute;
        private IAttribute commandActiveAttribute;
        private IAttribute activeConfigAttribute;
        private IAttribute activeParameterSetAttribute;
        private IAttribute downGradeCOMAttributePath;
        private bool isStandardMode;
        private bool uploadInProgress;
        private IAttribute editingMode;
        private bool errorPersistenceStatusDuringPreatments;
        private bool loadingFromSavedData;
        private bool setParamValue;
        /// <summary>
        /// Fixed XML request bodies that differ only in the value of their saveNow flag.
        /// </summary>
        private const string SaveNowRequired = "<SaveRequest saveNow = \"true\"/>";
        private const string SaveNowNotRequired = "<SaveRequest saveNow = \"false\"/>";
        private const string ON_PARAMETER_CHANGED_ROOT = "<OnParameterChanged/>";

        public bool IsMultiConf
        {
            get { return isMultiConf; }
            set { isMultiConf = value; }
        }

        public bool IsMultiMotor
        {
            get { return isMultiMotor; }
        }

        public struct_GP ActiveGP
        {
            // ActiveGPId's integer value indexes _DEVICE_CONFIG to get a configuration name, which
            // is then looked up in DicoGpByConfId. For example, a value of 2 gives "Cfg0User". An
            // enum value of 9 or more throws ArgumentOutOfRangeException, and a name with no
            // dictionary entry throws KeyNotFoundException.
            get { return DicoGpByConfId[_DEVICE_CONFIG[(int)ActiveGPId]]; }
        }

        public eConfId ActiveGPId
        {
            get { return activeGPId; }
            protected set { activeGPId = value; }
        }

        public Dictionary<string, struct_GP> DicoGpByConfId
        {
            get { return dicoGpByConfId; }
        }

        public bool ShowPersonalizationStatusToUser
        {
            get { return showPersonalizationStatusToUser; }
            set { showPersonalizationStatusToUser = value; }
        }

        /// <summary>
        /// Held in OnTopologyApplied while the RAM PS3 interpreter's modified-parameter list is
        /// read and applied, so other holders of this lock cannot interleave with that update.
        /// </summary>
        private object LockAccess = new object();
        /// <summary>
        /// The order is significant: a name's position must equal the eConfId integer that ActiveGP
        /// uses to find it, from "RAM" at 0 to "ExcludedConfiguration" at 8.
        /// </summary>
        private readonly List<string> _DEVICE_CONFIG = new List<string>() { "RAM", "Cfg0Motor", "Cfg0User", "Cfg1Motor", "Cfg1User", "Cfg2Motor", "Cfg2User", "CfgCommon", "ExcludedConfiguration" };
        private List<string> BRHBits = new List<string>() { "BRH0", "BRH1", "BRH2" };
        private List<IAttribute> m_MutableParameterList = new List<IAttribute>();
        private readonly List<string> ignoredEnumMnemosForRangeUpdate = new List<string>() { "NAME", "CGTY", "FSTS" };
        private readonly List<string> isEnumTypeWithNumericDisplay = new List<string>() { "TBR", "TFO", "LO1S", "TAR", "USB", "INTP", "INR", "URES", "R1S", "R2S", "DO1S", "BRH0", "BRH1", "BRH2" };
        private readonly IList<string> adxxParameterIds = new List<string>() { "AD01", "AD02", "AD03", "AD04", "AD05", "AD06", "AD07", "AD08", "AD09", "AD10", "AD11", "AD12", "AD13", "AD14", "AD15" };
        private Dictionary<string, struct_GP> dicoGpByConfId = new Dictionary<string, struct_GP>();
        private readonly Dictionary<string, IParameter> dicoUnitParameterById = new Dictionary<string, IParameter>();
        private List<string> monitoredParameters = new List<string>();
        private readonly ParametersManagerElementCopier modelCopier = new ParametersManagerElementCopier();
        private bool showPersonalizationStatusToUser = true;
        private string currentFirmwareVersion = string.Empty;
        private object parameterUpdateLock = new object();
        private object lockObject = new object();
        private string[] tempFileInformation = new string[2];


        /// <summary>
        /// Replaces configSchemas with a new list holding only the PS3 schema. It also creates the
        /// two ParameterizedThreadStart delegates once, so each worker thread started later reuses
        /// them.
        /// </summary>
        public ATV320ParametersManagerBrick()
            : base()
        {
            configSchemas = new List<string>();
            configSchemas.Add(_PS3_CONFIGURATION_XML_VALIDATION_SCHEMA_NAME);
            applyOptimizedParametersThreadStart = new ParameterizedThreadStart(ApplyOptimizedParameters);
            applyFactorySettingsThreadStart = new ParameterizedThreadStart(ApplyFactorySettingsForAllParameters);
        }

        /// <summary>
        /// The base configuration loads first. The Ps3PamDll node is optional and is skipped when
        /// absent. If the node exists without a "file" attribute, the indexer yields null and
        /// reading Value throws. The ATV320 port is assigned after the base load, so it is the port
        /// in place when this method returns.
        /// </summary>
        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
            base.DoLoadConfiguration(configDocument);
            XmlNode archiveNode = configDocument.DocumentElement.SelectSingleNode(_PS3_PAM_DLL_FILE_XML_NODE_NAME);
            if (archiveNode != null)
            {
                ps3PamDllPath = archiveNode.Attributes[_OPERATIONS_FILE_XML_ATTRIBUTE_NAME].Value;
            }
            // Standalone port (specific implementation).
            parameterManagerPort = new ATV320ParametersManagerPort(this, this);
        }

        //Loaded from ATV320RAM constructor
        //if the equations are modified to update the MAX MIN then the ini file for topology contains
        //entries that update the values when the VPS reads the file to redownload the PS3 file.
        public void InitializeMembers()
        {
            // bMembersInitialized becomes true only when driveIdentParam, dataSetState and
            // deviceModel all resolve. Until then, each later call runs the whole block again.
            if (!bMembersInitialized)
            {
                // systemDevice is used without a null check, so the system device brick must
                // already be registered in the kernel when this runs. Its TopologyApplied event is
                // what drives OnTopologyApplied.
                systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(SYSTEM_BRICK_PATH) as ISystemDevice;
                systemDevice.TopologyApplied += new TopologyApplied(OnTopologyApplied);

                extraDataParametersManager = kernel.ElementsProvider.GetElement(extraDataPMFullId) as ParametersManagerBrick;
                // Both ports must be available; if either is null, nothing else in the method is
                // set up.
                systExtraPMPort = ((IDeviceBrick)systemDevice).ExtraDataParametersManager;
                systDevicePMPort = ((IDeviceBrick)systemDevice).ParametersManager;

                if (systExtraPMPort != null && systDevicePMPort != null)
                {
                    //get standard mode, present in System_New of PM
                    IModel systemModel = systDevicePMPort.GetModel("Topology");
                    // Only the final attributes of these chains are checked. Every intermediate
                    // configuration and parameter must exist in the Topology model, or a
                    // NullReferenceException is thrown.
                    IAttribute attribIsStandardMode = systemModel.GetConfiguration("System_New").GetSubConfiguration("Drive_New").GetParameter("Drive_Identification").GetAttribute("Drive_IsStandardMode");
                    optionBoardNameAttr = systemModel.GetConfiguration("System_New").GetSubConfiguration("Drive_New").GetSubConfiguration("ATV320OB_New").GetParameter("ATV320OB_Identification").GetAttribute("ATV320OB_Name");
                    if (attribIsStandardMode != null)
                    {
                        // Standard mode is on only when the value equals "YES", ignoring case. If
                        // the attribute is missing, isStandardMode keeps its current value, which
                        // is false unless it was set before.
                        if (attribIsStandardMode.AsString().Equals(SynchronizedYes, StringComparison.OrdinalIgnoreCase))
                        {
                            isStandardMode = true;
                        }
                        else
                        {
                            isStandardMode = false;
                        }
                    }

                    //Initialize the drive and OB identifier parameters
                    IConfiguration systemConfig = systemModel.GetConfiguration("System_New").GetSubConfiguration("Drive_New");
                    driveIdentParam = systemConfig.GetParameter("Drive_Identification");
                    obIdentParam = systemConfig.GetParameter("ATV320OB_Identification");

                    // The as-cast yields null when the attribute is missing or is not a
                    // UInt16EnumAttribute, and in that case initialization stays incomplete.
                    dataSetState = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value") as UInt16EnumAttribute;

                    // Get model of device.
                    deviceModel = GetModel(_DEVICEPM_MODEL_ID);

                    if (driveIdentParam != null && dataSetState != null && deviceModel != null)
                    {
                        bMembersInitialized = true;
                    }
                    // The handler runs the factory-settings reset whenever this attribute changes
                    // to true.
                    onOkOfFSBtnAttribute = systExtraPMPort.GetAttribute(OnOkOfFSBtnPath);
                    if (onOkOfFSBtnAttribute != null)
                    {
                        onOkOfFSBtnAttribute.ValueChanged += new IAttributeValueChangedHandler(onOkOfFSBtnAttribute_ValueChanged);
                    }

                    IModel devStatesModel = systExtraPMPort.GetModel(ENVIRONEMENT_MODEL_ID);
                    if (devStatesModel != null)
                    {
                        IConfiguration devStatesConfig = devStatesModel.GetConfiguration(DEVICE_STATES_CONFIG);
                        // devStatesConfig and both parameters are used without null checks, so the
                        // Environment model must contain DeviceStates with MotorRunning and
                        // CurrentInjection whenever that model exists.
                        IParameter param = devStatesConfig.GetParameter(MOTOR_RUNNING);
                        motorRunStatusAttribute = param.GetAttribute("value");
                        param = devStatesConfig.GetParameter(CURRENT_INJECTION);
                        currentInjectionStatusAttribute = param.GetAttribute("value");
                    }
                    // Drive reference and firmware version from the topology
                    ParametersManagerBrick systemDevicePM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel");
                    if (systemDevicePM != null)
                    {
                        driveReferenceAttribute = systemDevicePM.GetElement("MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference") as IAttribute;
                        driveVersionAttribute = systemDevicePM.GetElement("MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version") as IAttribute;
                        if (driveVersionAttribute != null)
                        {
                            currentFirmwareVersion = driveVersionAttribute.AsString();
                        }
                    }
                    // Drive MPTS value update uding infolder
                    ParametersManagerBrick extraDataPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                    if (extraDataPM != null)
                    {
                        // OnTopologyApplied handles MPTS only when this attribute and
                        // mptsRAMValueAttribute are both non-null.
                        MPTSValueAttribute = extraDataPM.GetElement(MPTSValueAttributePath) as IAttribute;
                    }
                    DeviceBrick deviceBrick = systemDevice as DeviceBrick;
                    if (deviceBrick != null)
                    {
                        // waitDialog is created only when the system device is a DeviceBrick.
                        // Without it, ApplyFactorySettingsForAllParameters does nothing at all.
                        waitDialog = new PleaseDialogBoxManager(deviceBrick);
                    }
                    // ShowPersistCheckbox is set to true in standard mode and to false otherwise,
                    // on every pass through this block.
                    IAttribute persistance = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ShowPersistCheckbox");
                    if (persistance != null)
                    {
                        if (isStandardMode)
                        {
                            persistance.ChangeFrom(this, true);
                        }
                        else
                        {
                            persistance.ChangeFrom(this, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handler fires on every change but acts only when the new value is true. It starts a
        /// worker thread and joins it, so the thread raising the change is blocked until the reset
        /// ends. IsTopologyInitialized is passed in and decides whether the wait dialog is shown.
        /// </summary>
        void onOkOfFSBtnAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (onOkOfFSBtnAttribute.AsBoolean())
            {
                object[] parameters = new object[] { systemDevice.IsTopologyInitialized };
                Thread applyFactorySettingThread = new Thread(applyFactorySettingsThreadStart);
                applyFactorySettingThread.Start(parameters);
                applyFactorySettingThread.Join();
            }
        }
        /// <summary>
        /// The new boolean value is applied to the fault-data parameters first, and then a save
        /// request is sent with the argument true.
        /// </summary>
        void persistenetAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            bool persist = attribute.AsBoolean();
            UpdateErrorParametersPersistance(persist);
            NotifyToFDTSaveRequest(true);
        }

        /// <summary>
        /// Sets Persisted on every parameter of the FaultDataSources group and its subgroups, and
        /// on the RAM parameters LFT and PS30 when they exist. deviceModel and the FaultDataSources
        /// group must be non-null, since neither is checked.
        /// </summary>
        private void UpdateErrorParametersPersistance(bool persist)
        {
            UpdateParameterPersistance(deviceModel.GetGroup("FaultDataSources"), persist);
            IParameter LFT_Param = deviceModel.GetConfiguration("RAM").GetParameter("LFT");
            if (LFT_Param != null)
            {
                LFT_Param.Persisted = persist;
            }
            IParameter PS30_Param = deviceModel.GetConfiguration("RAM").GetParameter("PS30");
            if (PS30_Param != null)
            {
                PS30_Param.Persisted = persist;
            }
        }

        /// <summary>
        /// Walks the group depth-first. A parameter whose id starts with "DF" and contains ':' also
        /// updates the RAM parameter named by the text before the first ':'; for example, "DF3:2"
        /// also updates RAM "DF3". The parameter itself is always updated, whether or not the RAM
        /// match exists.
        /// </summary>
        private void UpdateParameterPersistance(IGroup group, bool persist)
        {
            foreach (IParameter param in group.GetParameters())
            {
                if (param.Id.Contains(":") && param.Id.StartsWith("DF"))
                {
                    string paramId = param.Id.Substring(0, param.Id.IndexOf(":"));
                    IParameter refParam = deviceModel.GetConfiguration("RAM").GetParameter(paramId);
                    if (refParam != null)
                    {
                        refParam.Persisted = persist;
                    }
                }
                param.Persisted = persist;
            }

            foreach (IGroup childgrp in group.GetSubgroups())
            {
                UpdateParameterPersistance(childgrp, persist);
            }
        }

        #endregion

        /// <summary>
        /// Disables Configuration Update so that default configuration is not downloaded
        /// </summary>
        public void DisableConfigurationUpdate(bool value)
        {
            // The flag is stored in uploadInProgress: true disables configuration updates and
            // false enables them again.
            uploadInProgress = value;
        }

        /// <summary>
        /// Expects an object[] whose first element is a bool that says whether to show the wait
        /// dialog. Nothing runs when waitDialog is null or the argument is not an object[].
        /// Consistency is turned off for the reset and on again afterwards. No try/finally
        /// surrounds these calls, so an exception from ResetToFactorySettings skips
        /// EnableConsistency and CloseWaitDialogBox.
        /// </summary>
        private void ApplyFactorySettingsForAllParameters(object argument)
        {
            if (waitDialog != null)
            {
                object[] parameters = argument as object[];
                if (parameters != null)
                {
                    bool shouldDisplayWaitDialog = (bool)parameters[0];
                    if (shouldDisplayWaitDialog)
                    {
                        waitDialog.LaunchWaitDialogBox();
                    }
                    DisableConsistency();
                    ResetToFactorySettings();
                    EnableConsistency();
                    if (shouldDisplayWaitDialog)
                    {
                        waitDialog.CloseWaitDialogBox();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each TopologyApplied event, with steps in this order: check option board slot A,
        /// pretreat the RAM and RAM_TMP configurations, enable consistency, run the optional
        /// control service, and push the RAM PS3 changes. It then adjusts function visibility,
        /// applies or resets MPTS values, may reset parameters after a slot change, and ends with
        /// UI group clean-up.
        /// </summary>
        private void OnTopologyApplied()
        {
            bool isOBSlotAChanged = false;
            // The slot-A change is checked before the configurations are pretreated. Its result is
            // used only in the manual-reset test further down.
            isOBSlotAChanged = IsOptionBoardSlotAUpdated();
            if (RamConfiguration != null)
            {
                PretreatConfigurationIdentification(RamConfiguration);
            }
            if (RamTempConfiguration != null)
            {
                PretreatConfigurationIdentification(RamTempConfiguration);
            }

            EnableConsistency();//Re-enable consistency check
            // The service runs only when it is registered, so a domain without it skips this step
            // with no error.
            if (kernel.ServicesManager.SynchronousServiceRegistered("SetCurrentControlParameters"))
            {
                kernel.ServicesManager.ExecuteInternalService("SetCurrentControlParameters");
            }

            lock (LockAccess)
            {
                // GpOfRAM's interpreter reports which parameters changed, and UpdateParameters
                // applies exactly that list to the RAM group.
                List<string> parametersModified = GpOfRAM.ps3Interpreter.GetParametersThatHaveBeenModified();
                UpdateParameters(this, parametersModified, GpOfRAM);
            }


            if (!isStandardMode)
            {
                // In non-standard mode, the ConfModeInfo configuration, its CONFMODE parameter and
                // an IExtendedAttribute Value must exist, since none is null-checked. The
                // comparison is ordinal and case-sensitive, so only the exact strings "MULTI" and
                // "MULTIMOTOR" enable the buttons.
                IExtendedAttribute confModeInfo = deviceModel.GetConfiguration("ConfModeInfo").GetParameter("CONFMODE").GetAttribute(_ATTRIBUTE_VALUE) as IExtendedAttribute;
                // enable configuration buttons if MULTI or MULTIMOTOR Modes are selected
                if (confModeInfo.AsString().Equals("MULTI") || confModeInfo.AsString().Equals("MULTIMOTOR"))
                {
                    SetConfigurationButtonsEnabled();
                }
            }
            if (isStandardMode)
            {
                // ATV320DeviceBrick must be set by the time this runs. Function states are passed
                // as strings, with "true" hiding the function.
                ATV320DeviceBrick.FunctionManager.ChangeFunctionState("SystemFunctions", "SelectPrintableData", "Status.hidden", "true");
            }
            //making visible edit topology option to user
            ATV320DeviceBrick.FunctionManager.ChangeFunctionState("SystemFunctions", "EditTopologyDialog", "Status.hidden", "false");
            int mptsValueFromFirmware;
            // MPTS is handled only when both attributes exist and the firmware value parses as an
            // invariant-culture integer. A text that does not parse leaves the RAM value
            // untouched. For example, "3" parses to 3, so optimized parameters for
            // currentFirmwareVersion and 3 are fetched and packed with IsTopologyInitialized as a
            // three-element argument array.
            if (mptsRAMValueAttribute != null && MPTSValueAttribute != null && int.TryParse(MPTSValueAttribute.AsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out mptsValueFromFirmware))
            {
                if (mptsValueFromFirmware > 0)
                {
                    IEnumerable<KeyValuePair<string, string>> parameterValues = GetOptimizedParameters(currentFirmwareVersion, mptsValueFromFirmware);
                    object[] arguments = new object[] { parameterValues, mptsValueFromFirmware, systemDevice.IsTopologyInitialized };
                    // currentUCAttribute must be non-null here. Optimized parameters are skipped
                    // when the current use case ends with "CreateProjectOnlineAction".
                    if (!currentUCAttribute.AsString().EndsWith(CONNECT_FROM_HOME_PAGE))
                    {
                        // Join makes this blocking, so the topology handler does not return until
                        // the optimized parameters are applied.
                        Thread applyOptimizedParametersThread = new Thread(applyOptimizedParametersThreadStart);
                        applyOptimizedParametersThread.Start(arguments);
                        applyOptimizedParametersThread.Join();
                    }
                }
                else
                {
                    // mptsValueFromFirmware is not valid (<=0). We can then assume mptsRAMValueAttribute default value (ie. 0) is correct. It is cube the validity would have been checked by TopologyEquations.xml declaration.
                    mptsRAMValueAttribute.ChangeFrom(this, 0);
                }
            }
            // NOTE: This is added to handle the below usecase
            // Steps: 1. Set different OB conn in OB and it is resetted to its default state
            //    2. Set different EB conn in OB and it is resetted to its default state
            //    3. Set  OB conn as particular value in OB
            //    4. Set OB conn as other value save the parameters
            //    5. ATV320 restarts, the values with default PS3 will be downloaded
            //    6. Now change the OBSlotA from drop down , application will reset the parameters to their factory values.
            if (obSlotChanged & isOBSlotAChanged)
            {
                ResetParametersManually();
            }

            // These three UI adjustments run after every topology application, whatever branches
            // were taken above.
            EnableDisableCALChangePassword();
            RemoveTDCGroup();
            RemoveMBOGroup();
            if (extraDataParametersManager != null)
            {
                // The null-conditional access means a missing RMPM group or a missing Visibility
                // attribute skips this step. Otherwise the group's visibility is set to false on
                // every topology application.
                ParametersManager.Valorizations.Groups.IGroup group = extraDataParametersManager.GetElement(RmpmGroupPath) as ParametersManager.Valorizations.Groups.IGroup;
                ParametersManager.Valorizations.Attributes.IAttribute attribute = group?.GetAttribute("Visibility");
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, false);
                }
            }
        }
    }
}
