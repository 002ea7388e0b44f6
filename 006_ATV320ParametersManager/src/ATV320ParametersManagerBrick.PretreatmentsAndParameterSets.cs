/*
 * Sets up the drive's parameter model at startup and then keeps the active parameter set in step
 * with channel and command state. Pretreatments runs first. It caches the system device, models
 * and many attributes in fields and subscribes change handlers. It also groups monitored
 * parameters and pretreats the RAM and RAM-temp configurations, and it builds a map from Modbus
 * address to parameter id. The parameter-set helpers read those cached fields. They pick Set1,
 * Set2, Set3 or None from the CHA1/CHA2 channels and the synchronization status, and then copy
 * each matching Sxyz value into the active configuration through the parameters-manager convert
 * services, in edit mode. Pretreatments must therefore complete before ActivateParameterSet or any
 * of the IsXxxActive checks run.
 */
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Implementations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Attributes;
using ATV320ParametersManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using ArchitectureLayer.Dependency.Interface;
using ParametersManager.FunctionsDetailsTools;
using ParametersManager.Attributes;
using DD.SysDev.Architecture;
using PMAttributes = ParametersManager.Valorizations.Attributes;
using PMAttributesMixed = ParametersManager.Valorizations.Attributes.Mixed;
using System.Linq;
using ParametersManager.Valorizations.Attributes.Events;
using System.Windows.Forms;
using System.Globalization;
using ParametersManager.Services;
using SystemDevice;
using ParametersManager.Architecture;
using static ATV320ParametersManager.ATV320ParametersManagerBrick;
using ParametersManager.Valorizations.Attributes.Mixed;

namespace ATV320ParametersManager
{
    /// <summary> 
    /// parameters manager for ATV320 Product
    /// </summary>
    public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
    {
        /// <summary>
        /// Startup wiring for the brick. When bConfLoading is true, the factory-reset and
        /// RAM_EEPROM dump block is skipped, and only caching, grouping, pretreatment and
        /// subscriptions run. The order matters: attributes are cached before the handlers that
        /// read them are attached, and ActivateParameterSet runs only after every channel and
        /// register attribute is in place.
        /// </summary>
        protected virtual void Pretreatments(bool bConfLoading)
        {
            bParameterInitialisationInProgress = true; // Prevent event call while init is in progress
            // The element must be an ISystemDevice. The `as` cast yields null otherwise, and the
            // next lines dereference systemDevice without a check.
            systemDevice = Kernel.ElementsProvider.GetElement<DeviceBrick>(SYSTEM_BRICK_PATH) as ISystemDevice;
            deviceModel = GetModel(_DEVICEPM_MODEL_ID);
            // provider and deviceModel refer to the same model object, so provider's RAM
            // configuration is deviceModel's RAM configuration.
            provider = deviceModel;
            systExtraPMPort = systemDevice.ExtraDataParametersManager;

            ParametersManager.Valorizations.Model.IModel envirModelApp = systExtraPMPort.GetModel(ENVIRONEMENT_MODEL_ID);
            IParameter myparam;
            IConfiguration statesConfi;
            StringAttribute currentOperationLabelAtt;
            SystemDeviceBrick mySystemDeviceBrick;
            ParametersManager.Valorizations.Model.IModel myModel;
            IGroup parameterSwitchingGroup;

            // With no environment model, RAM mutable-parameter collection, the DC-injection and
            // motor-running subscriptions and the editing-mode subscription are all skipped.
            if (envirModelApp != null)
            {
                statesConfi = envirModelApp.GetConfiguration(DEVICE_STATES_CONFIG);
                IConfiguration RAM = provider.GetConfiguration("RAM");
                IConfiguration excludedConfiguration = provider.GetConfiguration(_CONF_EXCLUDED_ID);
                // Only RAM parameters whose mutable attribute reads exactly "GatingOff"
                // contribute. Their value attribute's read-only property is added to
                // m_MutableParameterList, and so is the displayed-value read-only property when a
                // displayed-value attribute exists. Any other mutable value is ignored.
                foreach (IParameter param in RAM.GetParameters())
                {
                    ParametersManager.Valorizations.Attributes.IExtendedAttribute mutableAtt = param.GetAttribute(_ATTRIBUTE_MUTABLE);
                    if (mutableAtt != null)
                    {
                        string mutableVariable = mutableAtt.AsString();
                        switch (mutableVariable)
                        {
                            case "GatingOff":
	                        		m_MutableParameterList.Add(param.GetAttribute(_ATTRIBUTE_VALUE).GetProperty(_PROPERTY_READONLY));
	                                ParametersManager.Valorizations.Attributes.IExtendedAttribute displayedValue = param.GetAttribute(_ATTRIBUTE_DISPLAYED_VALUE);
	                                if (displayedValue != null)
	                                {
	                                    m_MutableParameterList.Add(displayedValue.GetProperty(_PROPERTY_READONLY));
	                                }
	                                break;
                            default:
                                break;
                        }
                    }
                }
                if (statesConfi != null)
                {
                    // Both parameters must exist in the states configuration, because their
                    // results are dereferenced directly. DC injection and motor running share one
                    // handler. motorRunningStatus is also read later by
                    // FrequencyThresholdExceeded.
                    myparam = statesConfi.GetParameter(CURRENT_INJECTION);
                    currentDCInjection = myparam.GetAttribute("value");
                    currentDCInjection.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(statusAttribute_ValueChanged);

                    myparam = statesConfi.GetParameter(MOTOR_RUNNING);
                    motorRunningStatus = myparam.GetAttribute("value");
                    motorRunningStatus.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(statusAttribute_ValueChanged);

                }
                editingMode = systExtraPMPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode");
                if (editingMode != null)
                {
                    editingMode.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(editingMode_ValueChanged);
                }

            }

            // If the label attribute is missing or is not a StringAttribute, the field keeps its
            // existing value. That value must already be non-null, because the next call uses it.
            currentOperationLabelAtt = systExtraPMPort.GetAttribute(CURRENTOPERATION_LABEL) as StringAttribute;
            if (currentOperationLabelAtt != null)
            {
                currentOperationLabelAttribute = currentOperationLabelAtt;
            }

            // Shows an initializing label for the whole pretreatment; it is cleared once
            // pretreatment ends.
            currentOperationLabelAttribute.ChangeFrom(this, Resources.INITIALIZING_PARAMETERS);

            // A direct cast: if a non-boolean attribute is returned, this throws rather than
            // yielding null.
            rollingAttrib = (BooleanAttribute)systExtraPMPort.GetAttribute(ROLLING_MODEATTR);


            systDevicePMPort = systemDevice.ParametersManager;
            ATV320DeviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(ATV320DeviceBrickId);
            connexionAttribute = systExtraPMPort.GetAttribute(ATTRIBUTE_CONNEXION_PATH);
            currentUCAttribute = systExtraPMPort.GetAttribute(currentUCPath);
            // Both chains require the DeviceProtection and RAM configurations and their parameters
            // to exist. Any missing link throws.
            continueInLockedModeAttribute = deviceModel.GetConfiguration("DeviceProtection").GetParameter("DeviceProtectionPrm").GetAttribute("ContinueInLockedMode");
            safetyStateAttribute = deviceModel.GetConfiguration("RAM").GetParameter("SFTY").GetAttribute(_ATTRIBUTE_VALUE);
            safetySateIconPathAtt = systExtraPMPort.GetAttribute(SAFETYSTATUS_ICONPATH_ATTRIBUT_PATH);
            synchronizationAtt = systExtraPMPort.GetAttribute(SYNCHRONIZATION_STATUS_ATTRIBUT_PATH);
            mySystemDeviceBrick = (SystemDeviceBrick)systemDevice;
            switchModeAtt = mySystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SwitchMode");

            // The four icon paths are built once from the "Safety" bitmap folder and kept in
            // fields, giving one icon per combination of safe or unsafe with offline or online.
            absolutePath = kernel.GetFullAbsoluteBitmapsPath("Safety");

            safeOfflineIconPath = Path.Combine(absolutePath, "safeOffline.png");
            unsafeOfflineIconPath = Path.Combine(absolutePath, "unsafeOffline.png");
            safeOnlineIconPath = Path.Combine(absolutePath, "safeOnline.png");
            unsafeOnlineIconPath = Path.Combine(absolutePath, "unsafeOnline.png");

            // These four subscriptions have no null guard. The synchronization, connection,
            // safety-state and switch-mode attributes must all resolve, or startup fails here.
            synchronizationAtt.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(synchronizationAtt_ValueChanged);
            connexionAttribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(connexionAttribute_ValueChanged);
            safetyStateAttribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(safetyStateAttribute_ValueChanged);
            switchModeAtt.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(switchmodeAtt_ValueChanged);

            myModel = GetModel(_DEVICEPM_MODEL_ID);
            connexionAttribute = systExtraPMPort.GetAttribute(ATTRIBUTE_CONNEXION_PATH);

            // DPO FUNCTION - START
            RamConfiguration = myModel.GetConfiguration("RAM");
            RamTempConfiguration = myModel.GetConfiguration(_CONF_RAM_TMP_ID);

            // ... then get associated CNFS and PCD attributes
            cnfsAttribute = RamConfiguration.GetParameter("CNFS").GetAttribute(_ATTRIBUTE_VALUE);

            // Only outside standard mode are PCD and CNFS changes observed. A CNFS change then
            // calls SetActiveConfiguration.
            if (!this.isStandardMode)
            {
                // Start activating DPO and giving priority to "CNFS" parameter.
                pcdValAttr = RamConfiguration.GetParameter("PCD").GetAttribute(_ATTRIBUTE_VALUE);
                pcdValAttr.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(pcdValAttr_ValueChanged);

                cnfsAttribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(SetActiveConfiguration);
            }

            // ActiveConf and CONFMODE both come from the ConfModeInfo configuration of the device
            // model.
            activeConfAttribute = myModel.GetConfiguration("ConfModeInfo").GetParameter("ActiveConf").GetAttribute(_ATTRIBUTE_VALUE);
            confModeAttribute = myModel.GetConfiguration("ConfModeInfo").GetParameter("CONFMODE").GetAttribute(_ATTRIBUTE_VALUE);

            // CHM & CGTY & CNF1 & CNF2 parameters are not saved in DPO Functionnality but These passed to CONFMODE
            cgtyAttribute = RamConfiguration.GetParameter("CGTY").GetAttribute(_ATTRIBUTE_VALUE);
            cnf1Attribute = RamConfiguration.GetParameter("CNF1").GetAttribute(_ATTRIBUTE_VALUE);
            cnf2Attribute = RamConfiguration.GetParameter("CNF2").GetAttribute(_ATTRIBUTE_VALUE);
            chmAttribute = RamConfiguration.GetParameter("CHM").GetAttribute(_ATTRIBUTE_VALUE);

            // CNF1, CNF2 and CHM changes recompute the configuration mode. CGTY is cached but not
            // subscribed here.
            cnf1Attribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(UpdateConfigurationMode);
            cnf2Attribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(UpdateConfigurationMode);
            chmAttribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(UpdateConfigurationMode);
            // DPO FUNCTION - END

            #region Pretreatment on monitoredParameters list

            // Initialization of grouped variables
            // This is necessary to have ALL grouped variables otherwise this would depend from grouping setting in ATV320_Keypad
            // Grouping of parameters is parametrable and can be done after loading of :
            // - configuration group wich contains the list  of grouped parameters ("monitoredParameterList")
            // - operating group (may ve void)
            isInPretreatmentsMode = true;
            if (deviceModel != null)
            {
                // Grouping parameters from config file
                MonitoringGroupPretreatments("MonitoringParameterList");
                MonitoringGroupPretreatments("OperateMonitoringSupportedParameters");

                IConfiguration unitConfiguration = deviceModel.GetConfiguration(_CONF_UNIT_ID);
                if (unitConfiguration != null)
                {
                    // Keyed by parameter id. The first parameter seen for an id is kept and later
                    // duplicates are skipped, so repeated calls do not throw.
                    foreach (IParameter param in unitConfiguration.GetParameters())
                    {
                        if (!dicoUnitParameterById.ContainsKey(param.Id))
                        {
                            dicoUnitParameterById.Add(param.Id, param);
                        }
                    }
                }

                // Start at startup ... 
                if (RamConfiguration != null)
                {
                    // A configuration's GP is instantiated and identified only once per
                    // configuration id. If it already exists, the old GP is reused but
                    // ConfigurationPretreatment still runs again.
                    if (!dicoGpByConfId.ContainsKey(RamConfiguration.Id))
                    {
                        InstanciateConfigurationGp(RamConfiguration, monitoredParameters);
                        PretreatConfigurationIdentification(RamConfiguration);
                    }

                    // GpOfRAM is kept in a field because the dump block below walks its mnemonic
                    // dictionary.
                    GpOfRAM = GetGpForConfig(RamConfiguration.Id);
                    ConfigurationPretreatment(bConfLoading, RamConfiguration, false, GpOfRAM);
                }

                // Start at startup ... 
                if (RamTempConfiguration != null)
                {
                    if (!dicoGpByConfId.ContainsKey(RamTempConfiguration.Id))
                    {
                        InstanciateConfigurationGp(RamTempConfiguration, monitoredParameters);
                        PretreatConfigurationIdentification(RamTempConfiguration);
                    }

                    struct_GP GpOfRAMTEMP = GetGpForConfig(RamTempConfiguration.Id);
                    ConfigurationPretreatment(bConfLoading, RamTempConfiguration, false, GpOfRAMTEMP);
                }

                // When not loading a configuration, the block works in four steps. First, every
                // interpreter is reset to factory settings under LockAccess. Next, with
                // consistency disabled, RAM_EEPROM is refreshed for each RAM parameter that is not
                // monitored. Then consistency is enabled only while every RAM parameter's
                // modified-from-default flag is cleared. Finally, consistency is disabled again.
                if (!bConfLoading)
                {
                    #region Dump all configs
                    // Ensure consistency between ParameterManager GP and Interpreter GP (mandatory if FDR file is fact factory settings)
                    foreach (KeyValuePair<string, struct_GP> entry in dicoGpByConfId)
                    {
                        struct_GP gp = entry.Value;
                        // LockAccess serializes interpreter access, so the reset cannot interleave
                        // with other interpreter use that takes the same lock.
                        lock (LockAccess)
                        {
                            gp.ps3Interpreter.ResetToFactorySettings();
                        }
                    }
                    DisableConsistency();
                    // Update RAM_EEPROM value for parameters of RAM which are not monitored

                    foreach (System.Collections.Generic.KeyValuePair<string, IParameter> mnemoParameter in GpOfRAM.dicoParamByMnemo)
                    {
                        if (!monitoredParameters.Contains(mnemoParameter.Key))
                        {
                            UpdateRAM_EPROMConfigParameter(mnemoParameter.Value);
                        }
                    }

                    if (RamConfiguration != null)
                    {
                        EnableConsistency();

                        // Set isModifiedFromFactory = false for all parameters of RAM
                        foreach (IParameter param in RamConfiguration.GetParameters())
                        {
                            param.IsModifiedFromDefault = false;
                        }
                        DisableConsistency();
                    }
                    #endregion Dump all configs
                }

                #region set range Check for monitored parameters
                {
                    // Set RangeCheckRequired = false for displayed parameters of Operate page monitoring

                    IGroup mpGroup = deviceModel.GetGroup("MonitoringParameterList");
                    if (mpGroup != null)
                    {
                        foreach (IParameter param in mpGroup.GetParameters())
                        {
                            string paramId = param.Id;
                            if (monitoredParameters.Contains(paramId))
                            {
                                IExtendedAttribute attribute_value = param.GetAttribute(_ATTRIBUTE_VALUE);

                                // Force monitoredValue change event handler ! cause some parameters are in readonly and monitored during Operate page (Eg:AMA_BRP) so have to update IConfiguration when MP value changes
                                monitoredValue_ValueChanged(this, attribute_value);

                                PMAttributes.IAttribute attrib = param.GetAttribute(_ATTRIBUTE_VALUE), attrib0 = param.GetAttribute(_ATTRIBUTE_VALUE0), attrib1 = param.GetAttribute(_ATTRIBUTE_VALUE1), attrib2 = param.GetAttribute(_ATTRIBUTE_VALUE2);
                                // A mixed attribute gets RangeCheckRequired cleared only if it
                                // also derives from Attribute. Range.CheckRangeEnabled is handled
                                // separately just below.
                                if (attrib is PMAttributesMixed.AbstractMixedAttribute)
                                {
                                    PMAttributes.Attribute converttoattribute = attrib as PMAttributes.Attribute;
                                    if (converttoattribute != null)
                                    {
                                        converttoattribute.RangeCheckRequired = false;
                                    }
                                }
                                if (attrib != null && attrib.Range != null)
                                {
                                    attrib.Range.CheckRangeEnabled = false;
                                }
                                if (attrib0 != null && attrib0.Range != null)
                                {
                                    attrib0.Range.CheckRangeEnabled = false;
                                }
                                if (attrib1 != null && attrib1.Range != null)
                                {
                                    attrib1.Range.CheckRangeEnabled = false;
                                }
                                if (attrib2 != null && attrib2.Range != null)
                                {
                                    attrib2.Range.CheckRangeEnabled = false;
                                }
                            }
                        }
                    }
                }
                #endregion set range Check for monitored parameters
            }

            // Init errorPersistenceStatusDuringPretreatments and update to false
            persistenetAttribute = systExtraPMPort.GetAttribute("MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist");
            if (persistenetAttribute != null)
            {
                errorPersistenceStatusDuringPreatments = persistenetAttribute.AsBoolean();

                if (isStandardMode)
                {
                    persistenetAttribute.ChangeFrom(this, false);
                    UpdateErrorParametersPersistance(false);
                }
                persistenetAttribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(persistenetAttribute_ValueChanged);
            }
            // Ends the pretreatment window opened above and clears the label set at its start.
            isInPretreatmentsMode = false;
            currentOperationLabelAttribute.ChangeFrom(this, "");

            #endregion  Pretreatment on monitoredParameters list

            // MPTS is optional. Its change handler is attached only when both the RAM
            // configuration and the parameter exist.
            if (RamConfiguration != null)
            {
                IParameter mptsParameter = RamConfiguration.GetParameter("MPTS");
                if (mptsParameter != null)
                {
                    mptsRAMValueAttribute = mptsParameter.GetAttribute(_ATTRIBUTE_VALUE);
                    mptsRAMValueAttribute.ValueChanged += new PMAttributes.IAttributeValueChangedHandler(mptsRAMValueAttribute_ValueChanged);
                }
            }

            parameterSwitchingGroup = deviceModel.GetGroup("ParameterSwitchingGroup");
            if (parameterSwitchingGroup != null)
            {
                // The map is built only when the group's parameters come back as a
                // List<IParameter>. Otherwise modbusAddressParameterId keeps whatever value it
                // already had.
                object parameterSwitchingGroupParameters = parameterSwitchingGroup.GetParameters();
                List<IParameter> parameterSwitchingGroupParameterList = parameterSwitchingGroupParameters as List<IParameter>;

                if (parameterSwitchingGroupParameterList != null)
                {
                    // Each parameter's RAM mbAddress is parsed as an invariant integer. Unparsable
                    // addresses are skipped, and for a repeated address the first parameter wins.
                    // For example, if A and B both have mbAddress "100", the map holds only 100 →
                    // A.
                    modbusAddressParameterId = new Dictionary<int, string>(parameterSwitchingGroupParameterList.Count);
                    foreach (IParameter parameter in parameterSwitchingGroupParameterList)
                    {
                        int modbusAddress;

                        PMAttributes.IAttribute modbusAddressAttribute = GetAttributeOfParameterFromRAM(parameter.Id, "mbAddress");
                        if (modbusAddressAttribute != null)
                        {
                            if (int.TryParse(modbusAddressAttribute.AsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out modbusAddress))
                            {
                                if (!modbusAddressParameterId.ContainsKey(modbusAddress))
                                {
                                    modbusAddressParameterId.Add(modbusAddress, parameter.Id);
                                }
                            }
                        }
                    }
                }
            }

            // activeParameterSetAttribute is written by ActivateParameterSet, and
            // switchingConfiguration supplies the optional enum parameters used when converting
            // switched values.
            activeParameterSetAttribute = systExtraPMPort.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#ParameterSwitchingSet|ATB#ActiveSet");
            switchingConfiguration = deviceModel.GetConfiguration("SwitchingEnumParameters");
            activeConfigAttribute = GetAttributeOfParameterFromRAM("CNFS", _ATTRIBUTE_VALUE);
            cha1Attribute = GetAttributeOfParameterFromRAM("CHA1", _ATTRIBUTE_VALUE);
            cha2Attribute = GetAttributeOfParameterFromRAM("CHA2", _ATTRIBUTE_VALUE);
            ftdAttribute = GetAttributeOfParameterFromRAM("FTD", _ATTRIBUTE_VALUE);
            f2dAttribute = GetAttributeOfParameterFromRAM("F2D", _ATTRIBUTE_VALUE);
            frhAttribute = GetAttributeOfParameterFromRAM("FRH", _ATTRIBUTE_VALUE);
            il1rAttribute = GetAttributeOfParameterFromRAM("IL1R", _ATTRIBUTE_VALUE);
            cmdAttribute = GetAttributeOfParameterFromRAM("CMD", _ATTRIBUTE_VALUE);
            cmd1Attribute = GetAttributeOfParameterFromRAM("CMD1", _ATTRIBUTE_VALUE);
            cmd2Attribute = GetAttributeOfParameterFromRAM("CMD2", _ATTRIBUTE_VALUE);
            cmd3Attribute = GetAttributeOfParameterFromRAM("CMD3", _ATTRIBUTE_VALUE);
            cmd4Attribute = GetAttributeOfParameterFromRAM("CMD4", _ATTRIBUTE_VALUE);
            ap25Attribute = GetAttributeOfParameterFromRAM("AP25", _ATTRIBUTE_VALUE);

            // Each handler is attached only if its attribute resolved.
            // UpdateActiveConfigurationName runs regardless, so the cached active configuration
            // name is refreshed once at startup.
            if (activeConfigAttribute != null)
            {
                activeConfigAttribute.ValueChanged += configuration_ValueChanged;
            }
            UpdateActiveConfigurationName();
            if (frhAttribute != null)
            {
                frhAttribute.ValueChanged += frhAttribute_ValueChanged;
            }
            if (il1rAttribute != null)
            {
                // IL1R and the CMD to CMD4 registers share one handler, as CHA1 and CHA2 share
                // another. Any of them changing can alter which parameter set is active.
                il1rAttribute.ValueChanged += registerBitAttribute_ValueChanged;
            }
            if (cmdAttribute != null)
            {
                cmdAttribute.ValueChanged += registerBitAttribute_ValueChanged;
            }
            if (cmd1Attribute != null)
            {
                cmd1Attribute.ValueChanged += registerBitAttribute_ValueChanged;
            }
            if (cmd2Attribute != null)
            {
                cmd2Attribute.ValueChanged += registerBitAttribute_ValueChanged;
            }
            if (cmd3Attribute != null)
            {
                cmd3Attribute.ValueChanged += registerBitAttribute_ValueChanged;
            }
            if (cmd4Attribute != null)
            {
                cmd4Attribute.ValueChanged += registerBitAttribute_ValueChanged;
            }
            if (cha1Attribute != null)
            {
                cha1Attribute.ValueChanged += chaxAttribute_ValueChanged;
            }
            if (cha2Attribute != null)
            {
                cha2Attribute.ValueChanged += chaxAttribute_ValueChanged;
            }
            if (ap25Attribute != null)
            {
                ap25Attribute.ValueChanged += ap25Attribute_ValueChanged;
            }

            // Outside standard mode the active parameter set is applied once at startup. It needs
            // the channel, register, threshold and synchronization fields cached above.
            if (!isStandardMode)
            {
                ActivateParameterSet();
            }

            // The null-conditional chain yields null if the brick or its extra-data manager is
            // missing, and then no handler is attached. The user-level attribute below is handled
            // the same way.
            accessManageAtt = ((DeviceBrick)mySystemDeviceBrick)?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#AccessManagementCAL");
            if (accessManageAtt != null)
            {
                accessManageAtt.ValueChanged += OnAccessManageValueChanged;
            }

            userLevelAtt = ((DeviceBrick)mySystemDeviceBrick)?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#ProjectInformation|PRM#UserInformation|ATB#UserLevel");
            if (userLevelAtt != null)
            {
                userLevelAtt.ValueChanged += OnUserModeValueChanged;
            }
        }

        /// <summary>
        /// A change of user level only re-evaluates which menu functions are enabled.
        /// </summary>
        private void OnUserModeValueChanged(object sender, PMAttributes.IAttribute attribute)
        {
            EnableDisableMenuFunctions();
        }

        /// <summary>
        /// A change of the access-management state only re-evaluates whether the change-password
        /// function is enabled.
        /// </summary>
        private void OnAccessManageValueChanged(object sender, PMAttributes.IAttribute attribute)
        {
            EnableDisableCALChangePassword();
        }

        /// <summary>
        /// The chosen set is published as a ushort on activeParameterSetAttribute, which must be
        /// non-null. For each adxx id, the digits in its name give the control number. For example,
        /// if the set's integer value is 2 and the id's digits are 3, the Sxyz id is S203. When the
        /// set is None, the set is still published but no value is copied.
        /// </summary>
        private void ActivateParameterSet()
        {
            ParameterSet activeParameterSet = GetActiveParameterSet();
            activeParameterSetAttribute.ChangeFrom(this, (ushort)activeParameterSet);

            foreach (string adxxParameterId in adxxParameterIds)
            {
                int parameterNumber = GetParameterControlNumber(adxxParameterId);

                if (activeParameterSet != ParameterSet.None)
                {
                    string sxyzParameterId = BuildSxyzParameterId(activeParameterSet, parameterNumber);
                    UpdateSwitchingParameterOnValueChange(adxxParameterId, sxyzParameterId);
                }
            }
        }

        /// <summary>
        /// The result is None unless the synchronization status equals SynchronizedYes. When
        /// synchronized, an active and assigned CHA2 gives Set3. Otherwise, an assigned CHA1 gives
        /// Set2 if it is active and Set1 if not. For example, CHA2 assigned but inactive with CHA1
        /// assigned and inactive gives Set1. All four channel checks run before the synchronization
        /// test, so both channel attributes must be non-null even when not synchronized.
        /// </summary>
        private ParameterSet GetActiveParameterSet()
        {
            ParameterSet result = ParameterSet.None;

            bool cha1Active = IsChannelActive(cha1Attribute);
            bool cha2Active = IsChannelActive(cha2Attribute);
            bool cha1Assigned = IsChannelAssigned(cha1Attribute);
            bool cha2Assigned = IsChannelAssigned(cha2Attribute);

            if (synchronizationAtt != null && string.Equals(synchronizationAtt.AsString(), SynchronizedYes))
            {
                if (cha2Active && cha2Assigned)
                {
                    result = ParameterSet.Set3;
                }
                else if (cha1Assigned)
                {
                    result = cha1Active ? ParameterSet.Set2 : ParameterSet.Set1;
                }
            }

            return result;
        }

        /// <summary>
        /// The adxx value, parsed as an integer, is a Modbus address. The map turns it into the
        /// target parameter id, whose active-configuration value receives the Sxyz value. If that
        /// id has a switching enum parameter (id plus suffix), the raw Sxyz integer is written into
        /// the enum and its displayed text is converted. Otherwise the raw value's text is
        /// converted directly. Any missing attribute, unparsable value or unknown address ends the
        /// call silently. modbusAddressParameterId must already have been built.
        /// </summary>
        private void UpdateSwitchingParameterOnValueChange(string adxxParameterId, string sxyzParameterId)
        {
            string parameterId = string.Empty;
            if (!string.IsNullOrEmpty(adxxParameterId) && !string.IsNullOrEmpty(sxyzParameterId))
            {
                PMAttributes.IAttribute sourceAttribute = GetAttributeOfParameterFromRAM(adxxParameterId, _ATTRIBUTE_VALUE);
                if (sourceAttribute != null)
                {
                    PMAttributes.IAttribute destinationAttribute = GetAttributeOfParameterFromRAM(sxyzParameterId, _ATTRIBUTE_VALUE);
                    if (destinationAttribute != null)
                    {
                        int modbusAddressValue;
                        if (int.TryParse(sourceAttribute.AsObject().ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out modbusAddressValue))
                        {
                            if (modbusAddressParameterId.TryGetValue(modbusAddressValue, out parameterId))
                            {
                                PMAttributes.IAttribute activeParameterAttribute = GetAttributeOfParameterFromActiveConf(parameterId, _ATTRIBUTE_VALUE);
                                if (activeParameterAttribute != null)
                                {
                                    object destinationAttributeValue = destinationAttribute.AsObject();

                                    object[] convertToResult = null;
                                    bool isConverted = false;
                                    if (switchingConfiguration != null)
                                    {
                                        IParameter switchingParameter;
                                        if ((switchingParameter = switchingConfiguration.GetParameter(parameterId + SwitchingParameterSuffix)) != null)
                                        {
                                            PMAttributes.IExtendedAttribute switchingAttribute = switchingParameter.GetAttribute(_ATTRIBUTE_VALUE);
                                            if (switchingAttribute != null)
                                            {
                                                int sourceValue;
                                                // With a switching enum present, a non-integer Sxyz
                                                // value stops the update. Without an enum, that text
                                                // would still be passed to conversion.
                                                if (!int.TryParse(destinationAttributeValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out sourceValue))
                                                {
                                                    return;
                                                }

                                                // switchingAttribute.AsObject() returns the first enum value and not the actual value; need to cast actual data type
                                                if (activeParameterAttribute is PMAttributesMixed.Int16MixedAttribute)
                                                {
                                                    // Casting to short makes the boxed value match an
                                                    // Int16 target, so the enum lookup gets the data
                                                    // type it expects.
                                                    switchingAttribute.ChangeFrom(this, (short)sourceValue);
                                                }
                                                else
                                                {
                                                    switchingAttribute.ChangeFrom(this, sourceValue);
                                                }

                                                destinationAttributeValue = switchingAttribute.AsDisplayedValue();
                                                convertToResult = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId,
                                                    new object[] { PMServicesType.ConvertTo, activeParameterAttribute, destinationAttributeValue.ToString() });
                                                isConverted = true;
                                            }
                                        }
                                    }
                                    if (!isConverted)
                                    {
                                        convertToResult = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId,
                                            new object[] { PMServicesType.ConvertTo, activeParameterAttribute, destinationAttributeValue.ToString() });
                                    }

                                    // Only a non-empty result whose first element is non-null is
                                    // written. A failed conversion leaves the active configuration
                                    // unchanged.
                                    if (convertToResult != null && convertToResult.Length != 0 && convertToResult[0] != null)
                                    {
                                        string submittedValueToEditModeAttribute = convertToResult[0].ToString();
                                        WriteEditModeValue(parameterId, submittedValueToEditModeAttribute);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The unit is stripped from the display text before ConvertFrom writes it into the active
        /// configuration's value, and ConvertToMandU follows. When the command connection is
        /// enabled and an "editing" attribute exists, the write is wrapped in editing mode. If
        /// editing is already on while synchronized, it is turned off and back on so the change is
        /// raised again, and editing is reset to false after the write.
        /// </summary>
        private void WriteEditModeValue(string parameterId, string displayValue)
        {
            bool commandConnectionEnabled = commandActiveAttribute != null && commandActiveAttribute.AsBoolean();
            if (!string.IsNullOrEmpty(parameterId))
            {
                PMAttributes.IAttribute activeParameterAttribute;
                if ((activeParameterAttribute = GetAttributeOfParameterFromActiveConf(parameterId, _ATTRIBUTE_VALUE)) != null)
                {
                    string value = GetValueWithoutUnit(displayValue);
                    bool isSynchronized = synchronizationAtt != null && string.Equals(synchronizationAtt.AsString(), SynchronizedYes);
                    PMAttributes.IAttribute editingAttribute = GetAttributeOfParameterFromActiveConf(parameterId, "editing");
                    if (commandConnectionEnabled && editingAttribute != null)
                    {
                        if (isSynchronized && editingAttribute.AsBoolean())
                        {
                            editingAttribute.ChangeFrom(this, false);
                            editingAttribute.ChangeFrom(this, true);
                        }
                        if (!editingAttribute.AsBoolean())
                        {
                            editingAttribute.ChangeFrom(this, true);
                        }
                    }
                    object[] convertFromResult = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, new object[] { PMServicesType.ConvertFrom, activeParameterAttribute, value });
                    convertFromResult = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, new object[] { PMServicesType.ConvertToMandU, activeParameterAttribute });

                    if (commandConnectionEnabled && editingAttribute != null)
                    {
                        editingAttribute.ChangeFrom(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first space-separated token. For example, "50.0 Hz" gives "50.0" and "12"
        /// gives "12". A leading space gives an empty string, because the first token is empty, and
        /// null or empty input also gives an empty string.
        /// </summary>
        private static string GetValueWithoutUnit(string numericText)
        {
            if (string.IsNullOrEmpty(numericText))
            {
                return string.Empty;
            }

            string result = string.Empty;
            string[] results = numericText.Split(new char[] { ' ' });
            if (results.Length != 0)
            {
                result = results[0];
            }

            return result;
        }

        /// <summary>
        /// Takes the first run of digits in the name and parses it with the current culture. For
        /// example, "AD12X3" gives 12. A name with no digits, or a digit run too long for an int,
        /// gives 0.
        /// </summary>
        private static int GetParameterControlNumber(string parameterName)
        {
            Regex indexRegex = new Regex(@"(?<Index>\d+)", RegexOptions.Compiled);
            string value = indexRegex.Match(parameterName).Groups["Index"].Value;
            int result = 0;
            int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result);
            return result;
        }

        /// <summary>
        /// "S", then the set's integer value, then the number padded to at least two digits. For
        /// example, value 1 and number 5 give "S105", and number 123 gives three digits.
        /// </summary>
        private static string BuildSxyzParameterId(ParameterSet parameterSet, int parameterNumber)
        {
            return string.Format("S{0}{1}", (int)parameterSet, parameterNumber.ToString("d2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The threshold counts as exceeded only while the motor is reported running and both raw
        /// values parse as invariant integers. Absolute values are compared, and equality counts.
        /// For example, frequency -50 against threshold 40 gives true. Raw text with a decimal part
        /// fails to parse and gives false.
        /// </summary>
        private bool FrequencyThresholdExceeded(PMAttributes.IAttribute frequencyThresholdAttribute)
        {
            bool result = false;
            string frequencyText = GetRawValueFromDisplayedValue(frhAttribute.AsDisplayedValue(), frhAttribute.Parent.Id);
            string thresholdText = GetRawValueFromDisplayedValue(frequencyThresholdAttribute.AsDisplayedValue(), frequencyThresholdAttribute.Parent.Id);
            int frequency, threshold;

            if (motorRunningStatus != null && motorRunningStatus.AsBoolean() && int.TryParse(frequencyText, NumberStyles.Integer, CultureInfo.InvariantCulture, out frequency) && int.TryParse(thresholdText, NumberStyles.Integer, CultureInfo.InvariantCulture, out threshold))
            {
                result = Math.Abs(frequency) >= Math.Abs(threshold);
            }
            return result;
        }

        /// <summary>
        /// FTA is checked against the FTD threshold and F2A against the F2D threshold. Any other
        /// code is reported inactive.
        /// </summary>
        private bool IsFRHActive(string code)
        {
            bool result = false;
            switch (code)
            {
                case "FTA":
                    result = FrequencyThresholdExceeded(ftdAttribute);
                    break;
                case "F2A":
                    result = FrequencyThresholdExceeded(f2dAttribute);
                    break;
            };

            return result;
        }

        /// <summary>
        /// The logic-input code is checked against the current IL1R register text, so il1rAttribute
        /// must be non-null.
        /// </summary>
        private bool IsLIActive(string liName)
        {
            return IsLIRegisterBitActive(liName, il1rAttribute.AsString());
        }

        /// <summary>
        /// Each CMD variant pairs one prefix (CD, C1, C2, C3 or C4) with its own register
        /// attribute. The matching attribute must be non-null when that prefix is chosen.
        /// </summary>
        private bool IsCMDActive(string cmdName)
        {
            return IsCommandRegisterBitActive("CD", cmdName, cmdAttribute.AsString());
        }
        private bool IsCMD1Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C1", cmdName, cmd1Attribute.AsString());
        }
        private bool IsCMD2Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C2", cmdName, cmd2Attribute.AsString());
        }
        private bool IsCMD3Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C3", cmdName, cmd3Attribute.AsString());
        }
        private bool IsCMD4Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C4", cmdName, cmd4Attribute.AsString());
        }

        /// <summary>
        /// The displayed value is mapped back to its enumeration code. Any code other than exactly
        /// "NO" counts as assigned, using a case-sensitive ordinal comparison.
        /// </summary>
        private bool IsChannelAssigned(PMAttributes.IAttribute channelAttribute)
        {
            string displayValue = channelAttribute.AsDisplayedValue();
            return !string.Equals(GetCodeOfEnumeration(channelAttribute.Parent.Id, displayValue), "NO");
        }

        /// <summary>
        /// Dispatches on the enumeration code. LI, CD and C1 to C4 prefixes are matched
        /// case-insensitively and route to the register-bit checks, while FTA and F2A must match
        /// exactly and route to the frequency-threshold check. Any other code is inactive. The code
        /// must be non-null, because StartsWith is called on it.
        /// </summary>
        private bool IsChannelActive(PMAttributes.IAttribute channelAttribute)
        {
            string displayValue = channelAttribute.AsDisplayedValue();
            string enumerationCode = GetCodeOfEnumeration(channelAttribute.Parent.Id, displayValue);
            bool result = false;

            if (enumerationCode.StartsWith("LI", StringComparison.OrdinalIgnoreCase))
            {
                result = IsLIActive(enumerationCode);
            }
            else if (enumerationCode.StartsWith("CD", StringComparison.OrdinalIgnoreCase))
            {
                result = IsCMDActive(enumerationCode);
            }
            else if (enumerationCode.StartsWith("C1", StringComparison.OrdinalIgnoreCase))
            {
                result = IsCMD1Active(enumerationCode);
            }
            else if (enumerationCode.StartsWith("C2", StringComparison.OrdinalIgnoreCase))
            {
                result = IsCMD2Active(enumerationCode);
            }
            else if (enumerationCode.StartsWith("C3", StringComparison.OrdinalIgnoreCase))
            {
                result = IsCMD3Active(enumerationCode);
            }
            else if (enumerationCode.StartsWith("C4", StringComparison.OrdinalIgnoreCase))
            {
                result = IsCMD4Active(enumerationCode);
            }
            else if (string.Equals(enumerationCode, "FTA") || string.Equals(enumerationCode, "F2A"))
            {
                result = IsFRHActive(enumerationCode);
            }

            return result;
        }

        /// <summary>
        /// Returns the cached active configuration name without querying the model, so it reflects
        /// the last time that field was updated.
        /// </summary>
        public string GetActiveConfID()
        {
            return activeConfigurationName;
        }
    }
}
