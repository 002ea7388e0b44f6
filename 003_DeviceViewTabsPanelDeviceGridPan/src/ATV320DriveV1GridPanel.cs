/*
 * Drives a WinForms parameter grid panel for one ATV320 drive. It links attributes in the drive's
 * parameter models to what the panel and the drive's function buttons show. OnLoad resolves the
 * device brick, hides and restores the grid as a lock-UI attribute toggles, and sets the
 * device-protection initialized flag on first load. SetConfiguration reads the port and model ids
 * from XML and subscribes confName_ValueChanged to the active-configuration, option-board and
 * configuration-name attributes. It also resolves the column label that confName_ValueChanged
 * fills with the active configuration name. Property pushes record the dataset id and load safety
 * messages, which OnBeforeStateTransition uses to ask for confirmation before a safety parameter
 * is edited.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping;
using ExtGUILibrary.Controls.Syncfusion.ExtPSGridGrouping.GridSetting;
using ParametersManager.Valorizations.Attributes;
using GUIDeviceLibrary.SafetyPopup;
using DD.SysDev.Architecture;
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using DD.FM.Architecture.SafetyParams;
using ParametersManager.Valorizations;

namespace DeviceView.TabsPanel.DeviceGridPanel
{
    /// <summary>
    /// Grid panel bound to the ATV320 drive device. State is spread across lazily resolved bricks
    /// and attribute fields that several handlers share, so the order of OnLoad and
    /// SetConfiguration affects what is ready.
    /// </summary>
    public class ATV320DriveV1GridPanel : ExtGUILibrary.Panels.GridPanel
    {
        /// <summary>
        /// Element ids looked up through kernel.ElementsProvider: the drive parameter model
        /// provider, the system device brick and the environment parameter model provider.
        /// </summary>
        private const string MODEL_PATH = "ATV320#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string SYSTEM_BRICK_PATH = "ATV320#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";        
        private const string EnvironmentModel_PATH = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";        
        /// <summary>
        /// Describes, as a '|'-separated path, the connection status attribute that
        /// GetBooleanConnexionAttribute reaches through its chain of GetModel, GetConfiguration,
        /// GetSubConfiguration, GetParameter and GetAttribute calls.
        /// </summary>
        private const string ATTRIBUTE_CONNEXION_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        /// <summary>
        /// A dataset id ending with this text turns off expand/collapse support in
        /// GetPropertyValue.
        /// </summary>
        private const string _MYMENU_DATA_SET_ID = "MyMenu";
        /// <summary>
        /// Connection status text that counts as connected; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        private const string ATTRIBUTE_ENUM_ONLINE = "ONLINE";
        private const string DEVICE_GRID_PANEL_ID = "PS3GridPanel";
        private const string DEVICE_MENU_PANEL_ID = "FullMenuGridPanel";
        public const string ATV320DeviceBrickId = "ATV320#DEV#Drive#DeviceModule.DD.Device";
        private UInt16Attribute parameterKEYAttribute;
        private DeviceBrick ATV320DeviceBrick;
        private SystemDeviceBrick ATV320sysDevice;
        private string dataSetId;
        private ParametersManagerBrick provider;
        private ParametersManagerBrick userPMProvider;
        private ParametersManagerBrick EnvironmentPMProvider;
        /// <summary>
        /// Refreshed from the environment model on every call to
        /// ActiveConfValAttribute_ValueChanged; false until then.
        /// </summary>
        private bool m_IsConnected = false;


        public ATV320DriveV1GridPanel()
        {
        }

        /// <summary>
        /// Static, so one settings object is shared by every instance of this panel.
        /// </summary>
        public static PSGridSetting settings;

        /// <summary>
        /// Resolves the drive brick, refreshes the configuration labels if SetConfiguration already
        /// ran, attaches the lock-UI handler, and performs the one-time key/initialized step.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The brick must be registered under ATV320DeviceBrickId, because its ParentDevice is
            // read on the next line.
            ATV320DeviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(ATV320DeviceBrickId);
            // The 'as' cast yields null when the parent is not a SystemDeviceBrick;
            // ATV320sysDevice then keeps its previous value.
            SystemDeviceBrick parentSystemDevice = ATV320DeviceBrick.ParentDevice as SystemDeviceBrick;
            if (parentSystemDevice != null)
            {
                ATV320sysDevice = parentSystemDevice;
            }
            // activeConfValAttribute is only assigned inside InitializeColumnConfigurations, which
            // SetConfiguration calls. The labels are refreshed here only when configuration was
            // applied before load.
            if (activeConfValAttribute != null)
            {
                confName_ValueChanged(this, activeConfValAttribute);
            }

            provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH);
            IModel parameterModel = provider.GetModel("DeviceParameters");
            // Protection flag that decides whether the KEY subscription below is made on this
            // load.
            isInitializaedAttribute = parameterModel.GetConfiguration("DeviceProtection").GetParameter("DeviceProtectionPrm").GetAttribute("IsInitializaed");

            IAttribute lockUIAttr = parameterModel.GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute("Value");

            if (lockUIAttr != null)
            {
                lockUIAttr.ValueChanged += new IAttributeValueChangedHandler(lockUIAttr_ValueChanged);
                // The lambda removes the handler when the panel is disposed, so the attribute
                // stops calling into a dead control. A new delegate over the same target and
                // method compares equal, so this removes the one added above.
                Disposed += (s, ev) => lockUIAttr.ValueChanged -= new IAttributeValueChangedHandler(lockUIAttr_ValueChanged);
            }

            // Runs only while the flag reads false. Setting it to true at the end means a later
            // load that sees the same attribute skips this block.
            if (!isInitializaedAttribute.AsBoolean())
            {
                // The explicit cast requires the KEY value attribute to be a UInt16Attribute; any
                // other attribute type throws InvalidCastException.
                parameterKEYAttribute = (UInt16Attribute)parameterModel.GetConfiguration("RAM").GetParameter("KEY").GetAttribute("Value");
                UInt16 key = (ushort)parameterKEYAttribute.AsObject();
                if (parameterKEYAttribute != null)
                    parameterKEYAttribute .ValueChanged += new IAttributeValueChangedHandler(parameterKEYAttribute_ValueChanged);
                isInitializaedAttribute.ChangeFrom(this, true);
            }
        }


        /// <summary>
        /// Set only when the lock-UI handler hides a visible grid, so that unlocking re-shows only
        /// a grid this handler hid.
        /// </summary>
        bool m_NeedUpdate;
        #region lockUI Attributes On GridPanel

        private delegate void AttributeValueChangedDelegate(object sender, IAttribute attribute);
        private delegate void EventArgsDelegate(EventArgs eventArgs);
        private delegate void NoArgumentDelegate();
        private delegate void OnBeforeStateTransitionDelegate(object sender, StateTransitionEventArgs e);
        private delegate void StringArgumentDelegate(string buffer);

        /// <summary>
        /// Lock handler for the grid. It reposts itself with BeginInvoke when called off the UI
        /// thread, then returns without waiting. Example: lock true while the grid is visible hides
        /// it and sets m_NeedUpdate; lock false then shows it and clears the flag. If the grid was
        /// already hidden when the lock came, it stays hidden after unlock.
        /// </summary>
        private void lockUIAttr_ValueChanged(object sender, IAttribute attribute)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new AttributeValueChangedDelegate(lockUIAttr_ValueChanged), sender, attribute);
                return;
            }

            if (attribute.AsBoolean())
            {
                if (psGrid1.Visible)
                {
                    m_NeedUpdate = true;
                    psGrid1.Visible = false;
                }
            }
            else
            {
                if (m_NeedUpdate)
                {
                    psGrid1.Visible = true;
                    m_NeedUpdate = false;
                }
            }
        }

        /// <summary>
        /// Unboxes the new KEY value; AsObject must return a boxed ushort, or the unboxing throws
        /// InvalidCastException.
        /// </summary>
        private void parameterKEYAttribute_ValueChanged(object sender, IAttribute attribute)
        {
           UInt16 key = (ushort)attribute.AsObject();
        }

        #endregion




        /// <summary>
        /// Writes the three configuration names as the labelId state of the function services.
        /// conf0Name goes to Configuration1Service, conf1Name to Configuration2Service and
        /// conf2Name to Configuration3Service. Nothing happens when the device brick or its
        /// function manager is missing.
        /// </summary>
        private void SetConfigurationButtonsTooltip(string conf0Name, string conf1Name, string conf2Name)
        {
            if (ATV320DeviceBrick != null && ATV320DeviceBrick.functionManager != null)
            {
                ATV320DeviceBrick.functionManager.ChangeFunctionState("DEV#DriveFunctions", "Configuration1Service", "labelId", conf0Name);
                ATV320DeviceBrick.functionManager.ChangeFunctionState("DEV#DriveFunctions", "Configuration2Service", "labelId", conf1Name);
                ATV320DeviceBrick.functionManager.ChangeFunctionState("DEV#DriveFunctions", "Configuration3Service", "labelId", conf2Name);
            }
        }

        

        /// <summary>
        /// CNFS value attribute naming the active configuration. Being null is also the guard that
        /// keeps InitializeColumnConfigurations from subscribing twice.
        /// </summary>
        private IAttribute activeConfValAttribute;
        private IAttribute OptionBoardValAttribute;
        private IAttribute chmConfModeValAttribute;
        private IAttribute confModeValAttribute;
        /// <summary>
        /// Configuration names from the CfgConfigNameZoneVar model. confName_ValueChanged fills
        /// them with defaults when they are empty.
        /// </summary>
        private IAttribute confName0;
        private IAttribute confName1;
        private IAttribute confName2;
        /// <summary>
        /// Enabled attributes of the three configuration function services, filled on each
        /// ActiveConfValAttribute_ValueChanged call.
        /// </summary>
        private IAttribute conf0EnabledAttribute;
        private IAttribute conf1EnabledAttribute;
        private IAttribute conf2EnabledAttribute;
        private IAttribute confSwitchEnabledAttribute;

        /// <summary>
        /// Resolves the system device and provider if they are missing, then on its first
        /// successful pass fetches the RAM, ConfModeInfo and name attributes. Repeated
        /// SetConfiguration calls add no duplicate handlers, because the whole block is skipped
        /// once activeConfValAttribute is set.
        /// </summary>
        private void InitializeColumnConfigurations()
        {
            if (systemDevice == null)
            {
                // Resolved as a DeviceBrick under the system brick path and stored as
                // IDeviceBrick.
                systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(SYSTEM_BRICK_PATH);

            }

            if (provider == null)
            {
                provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH);
            }

            

            if (provider != null)
            {
                if (activeConfValAttribute == null)
                {
                    IModel parameterModel = provider.GetModel("DeviceParameters");                    
                    IConfiguration mRamConf = parameterModel.GetConfiguration("RAM");
                    IParameter CnfsParameter = mRamConf.GetParameter("CNFS");
                    activeConfValAttribute = CnfsParameter.GetAttribute("Value");
                    IParameter OptionBoardParameter = mRamConf.GetParameter("O1CT");
                    OptionBoardValAttribute = OptionBoardParameter.GetAttribute("Value");
                    // The CHM and CONFMODE values are read for later use but get no change handler
                    // here; CONFMODE is checked in ActiveConfValAttribute_ValueChanged.
                    chmConfModeValAttribute = mRamConf.GetParameter("CHM").GetAttribute("Value");
                    confModeValAttribute = parameterModel.GetConfiguration("ConfModeInfo").GetParameter("CONFMODE").GetAttribute("Value");
                    // A change to either the active configuration or the option board re-runs the
                    // same label refresh.
                    activeConfValAttribute.ValueChanged += new IAttributeValueChangedHandler(confName_ValueChanged);
                    OptionBoardValAttribute.ValueChanged += new IAttributeValueChangedHandler(confName_ValueChanged);
                   
                    //MultiConf Id Part 
                    if (confName0 == null && confName1 == null && confName2 == null)
                    {
                        // The three names are attributes ConfName0, ConfName1 and ConfName2 of one
                        // ConfigurationName parameter.
                        IParameter confNameParameter = parameterModel.GetConfiguration("CfgConfigNameZoneVar").GetParameter("ConfigurationName");
                        confName0 = confNameParameter.GetAttribute("ConfName0");
                        confName1 = confNameParameter.GetAttribute("ConfName1");
                        confName2 = confNameParameter.GetAttribute("ConfName2");

                        confName0.ValueChanged += new IAttributeValueChangedHandler(confName_ValueChanged);
                        confName1.ValueChanged += new IAttributeValueChangedHandler(confName_ValueChanged);
                        confName2.ValueChanged += new IAttributeValueChangedHandler(confName_ValueChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores sender and attribute and recomputes everything from the current values. Example:
        /// CNFS "CNF1" with ConfName1 "Pump" gives activeConfName "Pump". A CNFS value outside CNF0
        /// to CNF2 leaves the name empty. confName0 to confName2 must already be resolved, since
        /// they are read without null checks.
        /// </summary>
        private void confName_ValueChanged(object sender, IAttribute attribute)
        {
            if (activeConfValAttribute != null)
            {
                string activeConf = activeConfValAttribute.AsString();

                string activeConfName = "";

                // Empty names get the defaults Conf0, Conf1 and Conf2 before they are read for
                // labels and tooltips.
                if (string.IsNullOrEmpty(confName0.AsString()))
                {
                    confName0.ChangeFrom(this, "Conf0");
                }

                if (string.IsNullOrEmpty(confName1.AsString()))
                {
                    confName1.ChangeFrom(this, "Conf1");
                }

                if (string.IsNullOrEmpty(confName2.AsString()))
                {
                    confName2.ChangeFrom(this, "Conf2");
                }

                switch (activeConf)
                {
                    case "CNF0":
                        activeConfName = confName0.AsString();
                        break;
                    case "CNF1":
                        activeConfName = confName1.AsString();
                        break;
                    case "CNF2":
                        activeConfName = confName2.AsString();
                        break;
                }

                // Tooltips are pushed even when the active configuration matched no case.
                SetConfigurationButtonsTooltip(confName0.AsString(), confName1.AsString(), confName2.AsString());
                // columnActiveConfAttribute is set only in SetConfiguration, and only when the
                // Columns model was found; without it there is no column label to write.
                if (columnActiveConfAttribute != null)
                    columnActiveConfAttribute.ChangeFrom(this, activeConfName);
            }
        }


        private IDeviceBrick systemDevice;

        protected bool gatingOffActivated;


        #region Override methods

        /// <summary>
        /// Taken from the configuration XML. They persist across calls, so a later buffer without
        /// these elements keeps the earlier ids.
        /// </summary>
        string m_ParameterManagerPortId;
        string m_ModelId;

        /// <summary>
        /// Example input: a document holding &lt;ParameterManagerPortId value="P"/&gt; and
        /// &lt;Model id="M"/&gt; stores P and M. The Columns/ActiveConfValue Label attribute of
        /// model M on port P then becomes the column label target.
        /// </summary>
        public override void SetConfiguration(string buffer)
        {
            base.SetConfiguration(buffer);
            XmlDocument configurationDocument = new XmlDocument();
            if (!String.IsNullOrEmpty(buffer) && !configurationDocument.Equals(String.Empty))
            {
                // Setting InnerXml parses the buffer; malformed XML throws XmlException out of
                // this method.
                configurationDocument.InnerXml = buffer;
                // GetElementsByTagName searches the whole document, and only the first match of
                // each tag is used.
                XmlNodeList portIdNodes = configurationDocument.GetElementsByTagName("ParameterManagerPortId");
                if (portIdNodes.Count > 0)
                {
                    XmlAttribute portIdAttr = portIdNodes[0].Attributes["value"];
                    if (portIdAttr != null)
                    {
                        this.m_ParameterManagerPortId = portIdAttr.Value;
                    }
                }

                XmlNodeList modelNodes = configurationDocument.GetElementsByTagName("Model");
                if (modelNodes.Count > 0)
                {
                    XmlAttribute modelIdAttr = modelNodes[0].Attributes["id"];
                    if (modelIdAttr != null)
                    {
                        this.m_ModelId = modelIdAttr.Value;
                    }
                }
            }

            // Runs even when the buffer was empty, so the configuration attributes are subscribed
            // whenever the provider can be found.
            InitializeColumnConfigurations();

            // The column label attribute is resolved only when both ids and the kernel are
            // available; each missing link along the chain leaves it unchanged.
            if (!string.IsNullOrEmpty(m_ParameterManagerPortId) && !string.IsNullOrEmpty(m_ModelId) && kernel != null)
            {
                ParametersManagerBrick parameterManagerPort = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.m_ParameterManagerPortId);

                if (parameterManagerPort != null)
                {
                    IModel model = parameterManagerPort.GetModel(m_ModelId);
                    if (model != null)
                    {
                        IConfiguration columnConfig = model.GetConfiguration("Columns");

                        if (columnConfig != null)
                        {
                            IParameter activeConfValueParameter = columnConfig.GetParameter("ActiveConfValue");
                            if (activeConfValueParameter != null)
                            {
                                columnActiveConfAttribute = activeConfValueParameter.GetAttribute("Label");
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// When a cell enters editing for a parameter listed in the safety messages, a modal
        /// OK/Cancel popup shows that parameter's message, and any result other than OK cancels the
        /// edit. The base method is called afterwards in every case and receives e with Cancel
        /// possibly set.
        /// </summary>
        protected override void OnBeforeStateTransition(object sender, StateTransitionEventArgs e)
        {
            if (e.CellState == CellStates.Editing && e.StateValue == true && e.Attribute != null && e.Attribute.Parent != null)
            {
                // Safety messages are keyed by the id of the attribute's parent parameter, not by
                // the attribute itself.
                string paramName = e.Attribute.Parent.Id;
                if (m_safetyMsgs.SafetyParameters.ContainsKey(paramName))
                {
                    SafetyPopupWindow safetyPopup = new SafetyPopupWindow(
                        m_safetyMsgs.SafetyParameters[paramName],
                        ePopupButtonType.OK_CANCEL_ENABLED);
                    DialogResult dr = safetyPopup.ShowDialog(this);
                    if (dr != DialogResult.OK)
                        e.Cancel = true;
                }
            }

            base.OnBeforeStateTransition(sender, e);
        }
        /// <summary>
        /// Returns true only when the environment ConnexionStatus value equals "ONLINE". It returns
        /// false when the environment provider cannot be resolved or the attribute is null. The
        /// provider is looked up once and cached.
        /// </summary>
        private bool GetBooleanConnexionAttribute(string ATTRIBUTE_CONNEXION_PATH)
        {
            bool boolConnAttribute = false;
            if (EnvironmentPMProvider == null)
            {
                EnvironmentPMProvider = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EnvironmentModel_PATH);
            }
            if (EnvironmentPMProvider != null)
            {
                IAttribute connAttribute = EnvironmentPMProvider.parameterManagerPort.GetModel("Environment").GetConfiguration("States").GetSubConfiguration("ApplicativeStates").GetParameter("ConnexionStatus").GetAttribute("value");
                if (connAttribute != null)
                {
                    boolConnAttribute = connAttribute.AsString() == ATTRIBUTE_ENUM_ONLINE;
                }
            }
            return boolConnAttribute;
        }
        /// <summary>
        /// Keeps the three configuration services consistent with a CNFS value. Example: "CNF2"
        /// unchecks services 1 and 2, checks Configuration3Service and labels the column with
        /// confName2. A value outside CNF0 to CNF2 leaves the column label as the literal "Conf0".
        /// The conf switch function is disabled at the start and re-enabled at the end.
        /// </summary>
        private void ActiveConfValAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            IModel parameterModel = provider.GetModel("DeviceParameters");
            IConfiguration confModeInfoConf = parameterModel.GetConfiguration("ConfModeInfo");

            if (userPMProvider == null)
            {
                // Function model provider, resolved once and cached for later calls.
                userPMProvider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATV320#FunctionModule#FunctionModule.CD.ParameterModel");
            }

            if (userPMProvider != null)
            {
                IModel userModel = userPMProvider.parameterManagerPort.GetModel("DEV#DriveFunctions");

                // Service numbering is offset by one: conf0 maps to Configuration1Service, conf1
                // to Configuration2Service and conf2 to Configuration3Service.
                conf0EnabledAttribute = userModel.GetConfiguration("Configuration1Service").GetParameter("Status").GetAttribute("enabled");
                conf1EnabledAttribute = userModel.GetConfiguration("Configuration2Service").GetParameter("Status").GetAttribute("enabled");
                conf2EnabledAttribute = userModel.GetConfiguration("Configuration3Service").GetParameter("Status").GetAttribute("enabled");

                IAttribute conf1CheckedAttribute = userModel.GetConfiguration("Configuration1Service").GetParameter("Status").GetAttribute("checked");
                IAttribute conf2CheckedAttribute = userModel.GetConfiguration("Configuration2Service").GetParameter("Status").GetAttribute("checked");
                IAttribute conf3CheckedAttribute = userModel.GetConfiguration("Configuration3Service").GetParameter("Status").GetAttribute("checked");

                confSwitchEnabledAttribute = userPMProvider.parameterManagerPort.GetModel("DEV#DriveFunctions").GetConfiguration("ATV320MultiConfIdFunction").GetParameter("Status").GetAttribute("enabled");


                //QRC-21142
                m_IsConnected = GetBooleanConnexionAttribute(ATTRIBUTE_CONNEXION_PATH);

                confSwitchEnabledAttribute.ChangeFrom(this, false);
                // Literal shown when the value matches none of CNF0 to CNF2.
                string activeConfName = "Conf0";
                if (attribute.AsString() == "CNF0")
                {
                    conf2CheckedAttribute.ChangeFrom(this, false);
                    conf3CheckedAttribute.ChangeFrom(this, false);
                    conf1CheckedAttribute.ChangeFrom(this, true);
                    activeConfName = confName0.AsString();
                }
                else if (attribute.AsString() == "CNF1")
                {
                    conf1CheckedAttribute.ChangeFrom(this, false);
                    conf3CheckedAttribute.ChangeFrom(this, false);
                    conf2CheckedAttribute.ChangeFrom(this, true);
                    activeConfName = confName1.AsString();
                }
                else if (attribute.AsString() == "CNF2")
                {
                    conf1CheckedAttribute.ChangeFrom(this, false);
                    conf2CheckedAttribute.ChangeFrom(this, false);
                    conf3CheckedAttribute.ChangeFrom(this, true);
                    activeConfName = confName2.AsString();
                }
                else if (attribute.AsString() == "NO" && m_IsConnected == false)
                {
                    // This piece of code will reset the CNFS Value back to 1 when CNFS value gets changed to 0 while connecting as a background task something that we seen. This addresses the issue described in QRC-21142.
                    // QRC-21108 Back to CNFS = 1 when connecting LCB or Safety
                    attribute.ChangeFrom(this, 1);
                }
                if (columnActiveConfAttribute != null)
                    columnActiveConfAttribute.ChangeFrom(this, activeConfName);

                // Offline and not in SINGLE mode: if any of the three enabled attributes reads as
                // the string "False", all three are set to true together.
                if (!m_IsConnected && confModeValAttribute.AsString() != "SINGLE")
                {
#region Bug 135695_Update Conf switch UI when Confmode changes.
                    //QRC-21142
                    if (conf0EnabledAttribute.AsString() == "False" || conf1EnabledAttribute.AsString() == "False" || conf2EnabledAttribute.AsString() == "False")
                    {
                        conf0EnabledAttribute.ChangeFrom(this, true);
                        conf1EnabledAttribute.ChangeFrom(this, true);
                        conf2EnabledAttribute.ChangeFrom(this, true);
                    }
#endregion
                }
                confSwitchEnabledAttribute.ChangeFrom(this, true);
            }
        }
        #endregion

        /// <summary>
        /// Safety parameter messages keyed by parameter id, reloaded from each new device model the
        /// panel is given.
        /// </summary>
        SafetyMessages m_safetyMsgs = new SafetyMessages();

        #region DataSource override
        /// <summary>
        /// Sets the value of PSGrid property according to the property name.
        /// </summary>
        /// <param name="propertyName">
        /// Name of the Property
        /// </param>
        /// <param name="propertyValue">
        /// Property Value
        /// </param>
        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            #region Switch
            // Only two keys are handled before the base call. A DATA_SOURCE_PMPORT_MODELID pair
            // with a null port or an empty model id is ignored. A model that is the same instance
            // as localDevicePM does not reload the safety messages.
            switch (propertyName)
            {
                case "DATA_SOURCE_DATASET":
                    dataSetId = (string)propertyValue;
                    break;

                case "DATA_SOURCE_PMPORT_MODELID":
                    // A value that is not this KeyValuePair type throws InvalidCastException, and
                    // nothing in this method catches it.
                    KeyValuePair<IParametersManagerPort, string> portAndModelId = (KeyValuePair<IParametersManagerPort, string>)propertyValue;
                    if(portAndModelId.Key == null || string.IsNullOrEmpty(portAndModelId.Value))
                        break;
                    IModel device = portAndModelId.Key.GetModel(portAndModelId.Value);
                    // The cast to object forces a reference comparison, whatever equality the
                    // model type defines.
                    if ((object)localDevicePM == device)
                        break;
                    localDevicePM = device;
                    m_safetyMsgs.FillSafetyDictionaries(device);
                    break;


            }
            #endregion

            // The base class receives every property, including the two handled above.
            base.SetPropertyValue(propertyName, propertyValue);
        }

        /// <summary>
        /// Last device model whose safety messages were loaded; it is compared by reference to skip
        /// reloading.
        /// </summary>
        IModel localDevicePM;

        public override void SetKernel(IKernel kernel)
        {
            base.SetKernel(kernel);
        }

        /// <summary>
        /// This method is used for updating the properties.
        /// </summary>
        /// <param name="propertyName">Name of the Property</param>
        /// <param name="propertyValue">Value of the Property</param>
        /// <returns></returns>
        public override bool UpdatePropertyValue(string propertyName, object propertyValue)
        {

            bool result = false;
            // Exceptions from the base class or the casts are caught, traced, and the result so far
            // is returned.
            try
            {
                // The base result is stored first, so it is still returned if the switch below
                // throws and the exception is traced.
                result = base.UpdatePropertyValue(propertyName, propertyValue);

                switch (propertyName)
                {

                    case "DATA_SOURCE_DATASET":
                        dataSetId = (string)propertyValue;
                        break;

                    case "DATA_SOURCE_PMPORT_MODELID":
                        KeyValuePair<IParametersManagerPort, string> portAndModelId = (KeyValuePair<IParametersManagerPort, string>)propertyValue;
                        if (portAndModelId.Key == null || string.IsNullOrEmpty(portAndModelId.Value))
                            break;
                        IModel device = portAndModelId.Key.GetModel(portAndModelId.Value);
                        if ((object)localDevicePM == device)
                            break;
                        localDevicePM = device;
                        m_safetyMsgs.FillSafetyDictionaries(device);
                        break;

                }
            }
            catch (Exception ex)
            {
                // Trace text holds the exception message and its stack trace on separate lines.
                string message = string.Format("Message = {0}{1}StackTrace = {2}", ex.Message, Environment.NewLine, ex.StackTrace);
                System.Diagnostics.Trace.WriteLine(message);
            }
            return result;
        }



        /// <summary>
        /// override the method to get the property values;
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override object GetPropertyValue(string propertyName)
        {
            object result = null;

            switch (propertyName)
            {
                // A null name returns null without consulting the base class.
                case null:
                    break;
                case "EXPAND_SUPPORTED":
                    // dataSetId comes from the DATA_SOURCE_DATASET property and must be set before
                    // this query, or EndsWith is called on null. Example: "Drive.MyMenu" returns
                    // false.
                    if (dataSetId.EndsWith(_MYMENU_DATA_SET_ID))
                        result = false;
                    else
                        result = this.ExpandCollapseSupported();
                    break;
                case "SEARCH_SUPPORTED":
                    result = this.SearchSupported();
                    break;
                case "LAST_SEARCH_SUCCESSFULL":
                    result = m_bLastSearchSuccessfull;
                    break;
                case "VISIBLE_COLUMNS_ORDER":
                    result = this.VisibleColumnsOrder();
                    break;
                default:
                    result = base.GetPropertyValue(propertyName);
                    break;
            }

            return result;
        }
        #endregion DataSource override

        #region Private methods

        /// <summary>
        /// Designer layout: empty attribute bindings for back colour, visibility and widget
        /// identifier, and a 1386 x 673 size, applied between SuspendLayout and ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ATV320DriveV1GridPanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = OperationValue.NONE;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = OperationValue.NONE;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = OperationValue.NONE;
            this.Size = new System.Drawing.Size(1386, 673);
            this.ResumeLayout(false);
        }
        #endregion

        ColumnDescriptorCollection columnDesc;
        ColumnDescriptorCollection hiddenColumnsDesc;

        /// <summary>
        /// Label of the ActiveConfValue column in the configured Columns model.
        /// confName_ValueChanged and ActiveConfValAttribute_ValueChanged write the active
        /// configuration name to it, and it stays null until SetConfiguration finds it.
        /// </summary>
        private IAttribute columnActiveConfAttribute;
        /// <summary>
        /// Device protection IsInitializaed flag read and set in OnLoad.
        /// </summary>
        private IAttribute isInitializaedAttribute;
        private IAttribute motorRunningStatus;
        private IAttribute currentDCInjection;
    }
}
