/*
 * Handles attribute change events for the ATV320 parameters manager brick, plus the lookups and
 * bit tests those handlers use. Several handlers only re-run ActivateParameterSet outside standard
 * mode. Others update UI state derived from the device: the AP25 dependent groups, tab and
 * function enablement on synchronization, the gating-off state of mutable parameters, safety icon
 * paths and configuration button checks. Parameter access goes through RamConfiguration via
 * GetAttributeOfParameterFromRAM, which returns null when any link in the chain is missing.
 * ConfigurationPretreatment fills the per-configuration struct_GP dictionaries and attaches change
 * handlers, and it skips parameters already recorded by MonitoringGroupPretreatments in
 * monitoredParameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Services.Calculated;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Expression;
using ParametersManager.Valorizations.Attributes.Regex;
using ParametersManager.Valorizations.Attributes.Select;
using ParametersManager.Valorizations.Attributes.UcMinMaxManager;
using ParametersManager.Valorizations.Commands;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Extensions;
using ParametersManager.Valorizations.Extensions.Expression;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Indexed;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Element;
using ParametersManager.Services.Conny;
using ParametersManager.Valorizations.Utilities;

using DD.FM;
using DD.FM.Services;
using DD.FM.Services.Base;
using DD.HMI;
using DD.HMI.Services;
using DD.PS3;
using DD.SysDev.Architecture;
using DD.SysDev.Services;
using DD.SysDev.Services.Calculated;
using DD.SM.FileSystem;
using DD.SM.Services;
using DD.SysDev.Services.Base;


namespace ATV320ParametersManager
{
    public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
    {
        #region Internal methods

        /// <summary>
        /// Copies the active configuration attribute's text into activeConfigurationName, then
        /// rewrites the three known codes to user configuration names; for example "CNF1" becomes
        /// "Cfg1User". Any other text is kept as read, and when activeConfigAttribute is null the
        /// previous name stays unchanged.
        /// </summary>
        private void UpdateActiveConfigurationName()
        {
            if (activeConfigAttribute != null)
            {
                activeConfigurationName = activeConfigAttribute.AsString();

                switch (activeConfigurationName)
                {
                    case "CNF0":
                        activeConfigurationName = "Cfg0User";
                        break;
                    case "CNF1":
                        activeConfigurationName = "Cfg1User";
                        break;
                    case "CNF2":
                        activeConfigurationName = "Cfg2User";
                        break;
                }
            }
        }

        /// <summary>
        /// Compares the BEN parameter's plain value attribute with the per-configuration one, whose
        /// id is the value attribute id followed by the fourth character of confValue; for "CNF2"
        /// that suffix is "2". confValue must therefore have at least four characters. When both
        /// attributes exist and their text differs, the plain attribute goes through ChangeFrom
        /// with its own current object and this brick as sender.
        /// </summary>
        private void UpdateBENParameter(string confValue)
        {
            if (RamConfiguration != null)
            {
                IAttribute curveInCNFAttribute = RamConfiguration.GetParameter("BEN").GetAttribute(_ATTRIBUTE_VALUE);
                IAttribute curveInConfigAttribute = RamConfiguration.GetParameter("BEN").GetAttribute(_ATTRIBUTE_VALUE + confValue.Substring(3, 1));
                if (curveInCNFAttribute != null && curveInConfigAttribute != null && curveInCNFAttribute.AsString() !=
                    curveInConfigAttribute.AsString())
                {
                    curveInCNFAttribute.ChangeFrom(this, curveInCNFAttribute.AsObject());
                }
            }
        }

    

        /// <summary>
        /// Translates a displayed enumeration label into its code using the RAM value attribute of
        /// the parameter. It returns an empty string when the parameter or its value attribute is
        /// missing, or when that attribute is not an IEnumerableAttribute.
        /// </summary>
        private string GetCodeOfEnumeration(string parameterId, string displayedValue)
        {
            var codeValue = string.Empty;

            var valueAttribute = GetAttributeOfParameterFromRAM(parameterId, _ATTRIBUTE_VALUE) as IEnumerableAttribute;

            if (valueAttribute != null)
            {
                codeValue = valueAttribute.GetCodeValueFromDisplayedValue(displayedValue);
            }

            return codeValue;
        }

        /// <summary>
        /// Converts a displayed value to its raw form. It passes PMServicesType.Value2Raw, the
        /// parameter's RAM value attribute and the text to the parameters manager internal service,
        /// then takes the string form of the first result element. An empty string comes back when
        /// the attribute is missing, the input is null or empty, or the service returns no non-null
        /// first element.
        /// </summary>
        private string GetRawValueFromDisplayedValue(string displayedValue, string parameterId)
        {
            var rawValue = string.Empty;
            IAttribute valueAttribute = GetAttributeOfParameterFromRAM(parameterId, _ATTRIBUTE_VALUE);

            if (valueAttribute != null && !string.IsNullOrEmpty(displayedValue))
            {
                object[] result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId,
                    new object[]{PMServicesType.Value2Raw, valueAttribute, displayedValue});

                if (result != null && result.Length > 0 && result[0] != null)
                {
                    rawValue = result[0].ToString();
                }
            }
            return rawValue;
        }

        /// <summary>
        /// Reads from RAM exactly as GetAttributeOfParameterFromRAM does, so the RAM configuration
        /// is what this class treats as the active configuration.
        /// </summary>
        private IAttribute GetAttributeOfParameterFromActiveConf(string parameterId, string attributeId)
        {

            return GetAttributeOfParameterFromRAM(parameterId, attributeId);
        }
        #endregion Internal methods


        #region Static methods

        /// <summary>
        /// Returns whether the bit numbered by the digits after prefix is set in currentValue,
        /// which is parsed as an unsigned 16-bit number. The prefix match ignores case, and the
        /// suffix is a zero-based bit index that must lie in 0..15. With prefix "CMD", name "cmd3"
        /// and value "8", bit 3 of 8 is set, so the result is true. Names without the prefix, or
        /// with a non-numeric suffix, return false.
        /// </summary>
        private static bool IsCommandRegisterBitActive(string prefix, string name, string currentValue)
        {
            var isRegisterBitActive = false;
            int index;
            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(name.Substring(prefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                var bits = GetBits(currentValue);
                isRegisterBitActive = bits[index] == true;
            }
            return isRegisterBitActive;
        }
        /// <summary>
        /// Runs the same test for logic-input names, but the number after "LI" is one-based. "LI1"
        /// checks bit 0, so with value "5" (binary 101) LI1 and LI3 are active and LI2 is not.
        /// </summary>
        private static bool IsLIRegisterBitActive(string name, string currentValue)
        {
            var isRegisterBitActive = false;
            int index;
            if (name.StartsWith("LI", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(name.Substring("LI".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                index = index - 1;
                var bits = GetBits(currentValue);
                isRegisterBitActive = bits[index] == true;
            }
            return isRegisterBitActive;
        }

        /// <summary>
        /// Parses value as an invariant-culture ushort and wraps its two bytes in a 16-bit
        /// BitArray. On a little-endian platform, bit 0 is the least significant bit of the number.
        /// Text that is not an integer in 0..65535 gives null.
        /// </summary>
        private static BitArray GetBits(string value)
        {
            ushort currentValue;
            if (ushort.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out currentValue))
            {
                return new BitArray(BitConverter.GetBytes(currentValue));
            }
            return null;
        }

        #endregion Static methods

        #region Event handling
        /// <summary>
        /// Re-evaluates the active parameter set only outside standard mode; in standard mode this
        /// change is ignored.
        /// </summary>
        private void frhAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (isStandardMode == false)
            {
                ActivateParameterSet();
            }
        }

        /// <summary>
        /// AP 25 attribute value changed 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void ap25Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            // Delegates directly, so the value carried by this event decides which of the
            // dependent groups is shown.
            ShowAndHideAP25DependentGroup(attribute);
        }

        /// <summary>
        ///Show and Hide Group according to AP25 Attribute value
        /// </summary>
        /// <param name="attribute"></param>
        private void ShowAndHideAP25DependentGroup(IAttribute attribute)
        {
            // Value "1" swaps the MBO group for the TDC group and shows the RmpmGroupPath group.
            // Value "2" swaps TDC for MBO and hides that group. Any other value, a null attribute
            // or an unsynchronized device removes both groups and hides it.
            IGroup group = null;
            IAttribute IsVisibleAttribute = null;

            if (extraDataParametersManager != null)
            {
                // The group is looked up in the extra data manager by RmpmGroupPath. If that
                // manager, the group or its Visibility attribute is missing, only the add and
                // remove calls run and no visibility is written.
                group = extraDataParametersManager.GetElement(RmpmGroupPath) as IGroup;
            }

            if (group != null)
            {
                IsVisibleAttribute = group.GetAttribute("Visibility");
            }

            // Group swaps require the synchronization text to equal SynchronizedYes exactly; a
            // null synchronizationAtt counts as not synchronized.
            bool isSyncSucced = synchronizationAtt != null && string.Equals(synchronizationAtt.AsString(), SynchronizedYes);

            if (attribute?.AsString() == "1" && isSyncSucced)
            {
                RemoveMBOGroup();
                AddTDCGroup();

                if (IsVisibleAttribute != null)
                {
                    IsVisibleAttribute.ChangeFrom(this, true);
                }
            }
            else if (attribute?.AsString() == "2" && isSyncSucced)
            {
                RemoveTDCGroup();
                AddMBOGroup();

                if (IsVisibleAttribute != null)
                {
                    IsVisibleAttribute.ChangeFrom(this, false);
                }
            }
            else
            {
                RemoveTDCGroup();
                RemoveMBOGroup();
                if (IsVisibleAttribute != null)
                {
                    IsVisibleAttribute.ChangeFrom(this, false);
                }
            }
        }

        /// <summary>
        /// Re-evaluates the active parameter set only outside standard mode.
        /// </summary>
        private void chaxAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (isStandardMode == false)
            {
                ActivateParameterSet();
            }
        }

        /// <summary>
        /// Shared handler for register bit attributes; it re-evaluates the active parameter set
        /// only outside standard mode.
        /// </summary>
        private void registerBitAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (isStandardMode == false)
            {
                ActivateParameterSet();
            }
        }

        /// <summary>
        /// Keeps activeConfigurationName in step with each change of the configuration attribute.
        /// </summary>
        private void configuration_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateActiveConfigurationName();
        }
        
        /// <summary>
        /// Walks RamConfiguration to the named parameter and returns its named attribute. It
        /// returns null when either id is null or empty, no RAM configuration is loaded, or the
        /// parameter does not exist. The helpers in this class test for that null instead of
        /// catching an exception.
        /// </summary>
        protected IAttribute GetAttributeOfParameterFromRAM(string parameterId, string attributeId)
        {
            if (!string.IsNullOrEmpty(parameterId) && !string.IsNullOrEmpty(attributeId))
            {
                if (RamConfiguration != null)
                {
                    IParameter parameter;

                    if((parameter = RamConfiguration.GetParameter(parameterId)) != null)
                    {
                        return parameter.GetAttribute(attributeId);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Mirrors the RAM value into MPTSValueAttribute as a string. It reads the
        /// mptsRAMValueAttribute field rather than the event argument, and it writes nothing when
        /// MPTSValueAttribute is null.
        /// </summary>
        private void mptsRAMValueAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if(MPTSValueAttribute != null)
            {
                MPTSValueAttribute.ChangeFromString(this, mptsRAMValueAttribute.AsString());
            }
        }
        #endregion Event handling

        #region Internal services

        /// <summary>
        /// Attaches monitoredValue_ValueChanged to the value attribute of each parameter in the
        /// named device model group. Each id is recorded in monitoredParameters, so a repeated call
        /// for the same group, or a parameter shared with another group, is subscribed only once.
        /// ConfigurationPretreatment consults the same set before attaching its own value handler.
        /// A null or empty name, or an unknown group, does nothing.
        /// </summary>
        private void MonitoringGroupPretreatments(string groupName)
        {
            if (!string.IsNullOrEmpty(groupName))
            {
                IGroup group;
                if ((group = deviceModel.GetGroup(groupName)) != null)
                {
                    foreach (IParameter parameter in group.GetParameters())
                    {
                        string mnemo = parameter.Id;
                        if (!monitoredParameters.Contains(mnemo))
                        {
                            monitoredParameters.Add(mnemo);
                            parameter.GetAttribute(_ATTRIBUTE_VALUE).ValueChanged +=
                                monitoredValue_ValueChanged;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes the gating-off status first, then re-evaluates the active parameter set when
        /// outside standard mode.
        /// </summary>
        private void statusAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateGattingOffStatus();
            if (isStandardMode == false)
            {
                ActivateParameterSet();
            }
        }

        /// <summary>
        /// Method to update gating off status
        /// </summary>
        public void UpdateGattingOffStatus()
        {
            // The editing-mode handler is detached while this runs, so attribute writes made here
            // cannot re-enter this method through editingMode_ValueChanged; it is re-attached at
            // the end.
            editingMode.ValueChanged -= editingMode_ValueChanged;

            var motorRunning = motorRunningStatus.AsBoolean();
            var dcInjection = currentDCInjection.AsBoolean();

            // Gating off is active when the motor runs or DC injection is on. Nothing is written
            // unless that combined state differs from the cached gatingOffActivated; for example,
            // a cached false with motorRunning true triggers one update.
            if (!(gatingOffActivated == (motorRunning | dcInjection)))
            {
                gatingOffActivated = motorRunning | dcInjection;
                // With a provider, a progress label and rolling indicator are shown and the UI is
                // locked. Every mutable parameter then receives the new state as the text "True"
                // or "False", after which the lock, label and indicator are reset.
                if (provider != null)
                {
                    if (currentOperationLabelAttribute != null)
                        currentOperationLabelAttribute.ChangeFrom(this, Properties.Resources.UPDATE_GATTINGOFF);

                    if (rollingAttrib != null)
                        rollingAttrib.ChangeFrom(this, true);

                    IAttribute lockUi = deviceModel.GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute(_ATTRIBUTE_VALUE);
                    lockUi.ChangeFrom(this, true);
                    foreach (var par in m_MutableParameterList)
                    {
                        par.ChangeFromString(this, gatingOffActivated.ToString());
                    }
                    lockUi.ChangeFrom(this, false);

                    if (currentOperationLabelAttribute != null)
                        currentOperationLabelAttribute.ChangeFrom(this, String.Empty);

                    if (rollingAttrib != null)
                        rollingAttrib.ChangeFrom(this, false);
                }
            }
            editingMode.ValueChanged += editingMode_ValueChanged;
        }

        /// <summary>
        /// Only a change to true triggers the recomputation; switching editing mode off does
        /// nothing here.
        /// </summary>
        private void editingMode_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute.AsBoolean())
            {
                UpdateGattingOffStatus();
            }
        }

        /// <summary>
        /// changes the standard mode to expert mode and vice versa depending on the command
        /// </summary>
        private void switchmodeAtt_ValueChanged(object sender, IAttribute attribute)
        {
            // The cast yields null when systemDevice is not a SystemDeviceBrick. In that case the
            // standard-mode attribute cannot be found, and the whole mode switch is skipped.
            var sysDev = systemDevice as SystemDeviceBrick;
            // Acts only when the command is "EXPERT_ONLY" while the brick is in standard mode. It
            // writes "NO" to the system device's Drive_IsStandardMode attribute, flags the mode
            // change, reapplies the topology, and then loops until the system device reports its
            // topology initialized.
            if (attribute != null && attribute.AsString().Equals("EXPERT_ONLY") && isStandardMode)
            {
                IAttribute driveIsStandardAtt = sysDev?.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode");

                if (attribute != null && driveIsStandardAtt != null && (driveIsStandardAtt.AsString() != null))
                {
                    if (attribute.AsString() == "EXPERT_ONLY")
                    {
                        driveIsStandardAtt.ChangeFrom(this, "NO");
                    }
                    else
                    {
                        driveIsStandardAtt.ChangeFrom(this, SynchronizedYes);
                    }

                    if (sysDev != null)
                    {
                        sysDev.ModeChangingBetweenStandardAndExpert = true;
                        sysDev.ApplyTopology(false);
                    }

                    do
                    {
                    } while (!systemDevice.IsTopologyInitialized);
                }
            }
        }

        /// <summary>
        /// Handles synchronization changes. On SynchronizedYes or "NO" it refreshes the AP25 groups
        /// and, when continue-in-locked-mode is set, disables or re-enables device tabs and
        /// functions; any other value goes straight to the final steps. In standard mode, only the
        /// operate tab is affected, plus the option board parameter list tab on the gateway card.
        /// Every call ends with the parameter set activation outside standard mode and the
        /// sub-device security menu refresh.
        /// </summary>
        private void synchronizationAtt_ValueChanged(object sender, IAttribute attribute)
        {
            // The gateway card is recognised only by this exact option board name text.
            bool isGatewayCard = false;
            if (optionBoardNameAttr != null && optionBoardNameAttr.AsString().Equals("Modbus TCP - EtherNet IP"))
            {
                isGatewayCard = true;
            }

            if (attribute.AsString() == SynchronizedYes)
            {
                // The locked-mode flag is re-read on each synchronization change and cached in
                // isItContinueInLockedMode.
                isItContinueInLockedMode = continueInLockedModeAttribute.AsBoolean();

                if (ap25Attribute != null)
                {
                    // On synchronization, groups are updated only for AP25 values "1" and "2", so
                    // other values leave the groups as they are. The "NO" branch always calls the
                    // update, which then removes both groups.
                    if (ap25Attribute.AsString().Equals("1") || ap25Attribute.AsString().Equals("2"))
                        ShowAndHideAP25DependentGroup(ap25Attribute);
                }

                if (isItContinueInLockedMode)
                {
                    // Outside standard mode, locked mode disables the topology, parameter list,
                    // fault, scope, safety and logic tabs. It then activates the monitoring tab
                    // and disables the listed functions. The operate tab is disabled in both
                    // modes.
                    if (!isStandardMode)
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "TopologyTabPage", false });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ParametersListTabPage", false });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "FaultTabPage", false });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "ScopeTabPage", false });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "SafetyTab", false });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ATVLogic", false });
                    }
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "OperateTab", false });

                    if (isStandardMode & isGatewayCard)
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive$DEV#ATV320OB", "ParametersListTabPage", false });
                    }

                    if (!isStandardMode)
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", new object[] { "DEV#Drive", "MonitoringTabPage" });

                        ATV320DeviceBrick.FunctionManager.DisableFunctions("Oscilloscope", "ATV320MultiConfIdFunction", "PersonalisationServiceId", "RefreshConfiguration", "Factory Settings",
                            "ATV320Configuration", "Safety Function", "MultiConfigurtionId", "ATV320Protection", "ATV320Autotune", "CustomizeATV320FactorySettingsService",
                            "ExecuteATV320FactorySettingsService", "SaveATV320ConfigurationService", "RestoreATV320ConfigurationService", "ATV320MultiConfIdFunction",
                            "ChangePasswordService", "RemovePasswordService", "TransferRightService", "AtvLogicExportFunctionService", "AtvLogicImportFunctionService", "SafetySignatureWizardLauncherService");
                    }
                }
                // Runs after the tab handling, so the personalization warning can appear once the
                // device is synchronized.
                CheckForPersonalizationStatus();

                systDevicePMPort.GetModel("Topology").GetConfiguration("System_Current").GetSubConfiguration("Drive_Current").GetParameter("Drive_Identification");
            }
            else if (attribute.AsString() == "NO")
            {
                if (ap25Attribute != null)
                {
                    ShowAndHideAP25DependentGroup(ap25Attribute);
                }

                isItContinueInLockedMode = continueInLockedModeAttribute.AsBoolean();
                if (isItContinueInLockedMode)
                {
                    // Outside standard mode, the same tabs as on synchronization are re-enabled.
                    // The operate tab is re-enabled in both modes. The locked-mode flag is then
                    // cleared, so a later synchronization locks again only if the flag is set
                    // anew.
                    if (!isStandardMode)
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "TopologyTabPage", true });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ParametersListTabPage", true });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "FaultTabPage", true });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "System", "ScopeTabPage", true });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "SafetyTab", true });
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "ATVLogic", true });
                    }
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive", "OperateTab", true });
                    if(isStandardMode & isGatewayCard)
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", new object[] { "DEV#Drive$DEV#ATV320OB", "ParametersListTabPage", true });
                    }
                    if (!isStandardMode)
                    {
                        ATV320DeviceBrick.FunctionManager.EnableFunctions("Oscilloscope", "ATV320MultiConfIdFunction", "PersonalisationServiceId", "RefreshConfiguration", "Factory Settings",
                            "ATV320Configuration", "Safety Function", "MultiConfigurtionId", "ATV320Protection", "CustomizeATV320FactorySettingsService",
                            "ExecuteATV320FactorySettingsService", "SaveATV320ConfigurationService", "RestoreATV320ConfigurationService", "ATV320MultiConfIdFunction",
                            "ChangePasswordService", "RemovePasswordService", "TransferRightService", "AtvLogicExportFunctionService", "AtvLogicImportFunctionService", "SafetySignatureWizardLauncherService");
                    }
                    continueInLockedModeAttribute.ChangeFrom(this, false);
                }
                else
                {
                    // Without locked mode, only this shorter list of configuration functions is
                    // enabled on desynchronization.
                    ATV320DeviceBrick.FunctionManager.EnableFunctions("ATV320MultiConfIdFunction", "PersonalisationServiceId", "RefreshConfiguration", "Factory Settings",
                        "ATV320Configuration", "MultiConfigurtionId", "ATV320Protection");
                }
            }

            if (!isStandardMode)
            {
                ActivateParameterSet();
            }

            EnableDisableCALChangePassword();
        }

        /// <summary>
        /// method to fire EnableDisableSecurityMenuForCAL event based on the CAL demand
        /// </summary>
        private void EnableDisableCALChangePassword()
        {
            // Runs the EnableDisableSecurityMenuForCAL synchronous service on each sub-device that
            // exposes it. With no ATV320DeviceBrick, or with no sub-devices, nothing happens.
            if (ATV320DeviceBrick != null && ATV320DeviceBrick.SubDevices != null && ATV320DeviceBrick.SubDevices.Count > 0)
            {
                foreach (var subDevice in ATV320DeviceBrick.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists("EnableDisableSecurityMenuForCAL"))
                    {
                        subDevice.ExecuteSynchronousDeviceService("EnableDisableSecurityMenuForCAL");
                    }
                }
            }
        }

        /// <summary>
        /// Method to show parameter personalization status message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void pcdValAttr_ValueChanged(object sender, IAttribute attribute)
        {
            CheckForPersonalizationStatus();
        }

        /// <summary>
        /// Shows an OK-only warning only when every one of these holds: the device is synchronized,
        /// ShowPersonalizationStatusToUser is set, a RAM configuration exists, and bit 9 (mask 512)
        /// of pcdValAttr's value is set. In addition, at least one HMI_PROTECTED_PARAMETERS entry
        /// must have Hidden true. The value must be a boxed ushort for the cast. For example,
        /// 0x0201 passes the mask test and 0x0100 does not. The search stops at the first hidden
        /// parameter.
        /// </summary>
        private void CheckForPersonalizationStatus()
        {
            if (synchronizationAtt.AsString() == SynchronizedYes && ShowPersonalizationStatusToUser && RamConfiguration != null && pcdValAttr != null && ((ushort)pcdValAttr.AsObject() & 512) == 512)
            {
                var hmiDictionary = deviceModel.GetConfiguration("HMI_PROTECTED_PARAMETERS").GetParameters();
                bool bIsHiddenParameterPresent = false;
                foreach (IParameter item in hmiDictionary)
                {
                    IAttribute hiddenAttr = item.GetAttribute("Hidden");
                    if (hiddenAttr != null && hiddenAttr.AsBoolean() == true)
                    {
                        bIsHiddenParameterPresent = true;
                        break;
                    }
                }

                if (bIsHiddenParameterPresent == true)
                {
                    MsgConf msg = new MsgConf()
                    {
                        title = Properties.Resources.PARAMETER_PERSONALIZATION_TITLE,
                        iconType = MsgIco.warning,
                        buttonsList = MsgStyle.okOnly
                    };

                    List<string> headerContent = new List<string>()
                    {
                        Properties.Resources.PARAMETER_PERSONALIZATION_STATUS_MESSAGE
                    };

                    ATV320DeviceBrick.FunctionManager.DisplayMessageDialogBox(msg, headerContent);

                }
            }
        }
        #endregion  Internal services

        

        #region Standard Internal services

        /// <summary>
        /// Recomputes the safety icon whenever the safety state changes.
        /// </summary>
        private void safetyStateAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            InitializeSafetyIconStatus();
        }

        /// <summary>
        /// Chooses one of four icon paths from the safety state and the connection state. State "1"
        /// counts as safe, while "0" or any other text counts as unsafe. "OFFLINE" or "DISTURBED"
        /// select the offline pair. For example, state "1" while DISTURBED gives
        /// safeOfflineIconPath. The path is written with a null sender.
        /// </summary>
        private void InitializeSafetyIconStatus()
        {
            bool bSfState = false;
            if (safetyStateAttribute.AsObject().ToString() == "0")
                bSfState = false;
            else if (safetyStateAttribute.AsObject().ToString() == "1")
                bSfState = true;

            if (connexionAttribute.AsString() == "OFFLINE" || connexionAttribute.AsString() == "DISTURBED")
            {
                if (bSfState)
                {
                    safetySateIconPathAtt.ChangeFrom(null, safeOfflineIconPath);
                }
                else
                {
                    safetySateIconPathAtt.ChangeFrom(null, unsafeOfflineIconPath);
                }
            }
            else
            {
                if (bSfState)
                {
                    safetySateIconPathAtt.ChangeFrom(null, safeOnlineIconPath);
                }
                else
                {
                    safetySateIconPathAtt.ChangeFrom(null, unsafeOnlineIconPath);
                }
            }
        }

        /// <summary>
        /// Outside standard mode, this fetches the function module's parameters manager from the
        /// kernel and stores it in userPMProvider. When any of the three configuration services has
        /// enabled "False", it enables all three and checks only the one matching cnfsAttribute.
        /// CNF0 maps to Configuration1Service, CNF1 to Configuration2Service and CNF2 to
        /// Configuration3Service. An unknown code leaves the checks untouched, and if all three
        /// were already enabled, nothing is written.
        /// </summary>
        private void SetConfigurationButtonsEnabled()
        {
            if (isStandardMode == true)
                return;

            userPMProvider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATV320#FunctionModule#FunctionModule.CD.ParameterModel");

            if (userPMProvider != null)
            {
                var model = userPMProvider.parameterManagerPort.GetModel("DEV#DriveFunctions");
                if (model != null)
                {
                    // The three enabled attributes are kept in fields, and each is read from the
                    // Status parameter of its configuration service.
                    conf0EnabledAttribute = model.GetConfiguration("Configuration1Service").GetParameter("Status").GetAttribute("enabled");
                    conf1EnabledAttribute = model.GetConfiguration("Configuration2Service").GetParameter("Status").GetAttribute("enabled");
                    conf2EnabledAttribute = model.GetConfiguration("Configuration3Service").GetParameter("Status").GetAttribute("enabled");
                    if (conf0EnabledAttribute != null && conf1EnabledAttribute != null && conf2EnabledAttribute != null)
                    {
                        if (conf0EnabledAttribute.AsString() == "False" || conf1EnabledAttribute.AsString() == "False" || conf2EnabledAttribute.AsString() == "False")
                        {
                            conf0EnabledAttribute.ChangeFrom(this, true);
                            conf1EnabledAttribute.ChangeFrom(this, true);
                            conf2EnabledAttribute.ChangeFrom(this, true);

                            if (cnfsAttribute != null)
                            {
                                string strCnf = cnfsAttribute.AsString();
                                var cnfChecked = model.GetConfiguration("Configuration1Service").GetParameter("Status").GetAttribute("checked");
                                var cnfChecked1 = model.GetConfiguration("Configuration2Service").GetParameter("Status").GetAttribute("checked");
                                var cnfChecked2 = model.GetConfiguration("Configuration3Service").GetParameter("Status").GetAttribute("checked");

                                if (cnfChecked != null && cnfChecked1 != null && cnfChecked2 != null)
                                {
                                    if (strCnf == "CNF0")
                                    {
                                        cnfChecked.ChangeFrom(this, true);
                                        cnfChecked1.ChangeFrom(this, false);
                                        cnfChecked2.ChangeFrom(this, false);
                                    }
                                    else if (strCnf == "CNF1")
                                    {
                                        cnfChecked.ChangeFrom(this, false);
                                        cnfChecked1.ChangeFrom(this, true);
                                        cnfChecked2.ChangeFrom(this, false);
                                    }
                                    else if (strCnf == "CNF2")
                                    {
                                        cnfChecked.ChangeFrom(this, false);
                                        cnfChecked1.ChangeFrom(this, false);
                                        cnfChecked2.ChangeFrom(this, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion  Standard Internal services

        /// <summary>
        /// Outside standard mode, this records whether the connection equals ATTRIBUTE_ENUM_ONLINE
        /// and refreshes the safety icon. On "OFFLINE" or "DISTURBED", it restores the
        /// configuration buttons unless the configuration mode is "SINGLE".
        /// </summary>
        private void connexionAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (isStandardMode == true)
                return;

            if (attribute != null)
                m_IsConnected = attribute.AsString().Equals(ATTRIBUTE_ENUM_ONLINE);

            InitializeSafetyIconStatus();
            if (attribute.AsString().Equals("OFFLINE") || attribute.AsString().Equals("DISTURBED"))
            {
                if (confModeAttribute.AsString() != "SINGLE")
                {
                    SetConfigurationButtonsEnabled();
                }
            }
        }


        /// <summary>
        /// Registers each parameter that has a value attribute in the struct_GP lookup tables, both
        /// by mnemonic and by its value and displayed-value attributes. It also fills any empty
        /// unit, displayed, factory, min and max display attributes through the GP's
        /// ps3Interpreter. When bConfLoading is set, every such parameter's current value is also
        /// pushed into the interpreter and the update calls are run.
        /// </summary>
        private void ConfigurationPretreatment(bool bConfLoading, IConfiguration configuration, bool visited, struct_GP currentGP)
        {
            foreach (var parameter in configuration.GetParameters())
            {
                var valueAttribute = parameter.GetAttribute(_ATTRIBUTE_VALUE);
                var displayedValueAttribute = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_VALUE);
                var displayedFactoryValueAttribute = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_FACTORYVALUE);
                var displayedMinValueAttribute = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_MINVALUE);
                var displayedMaxValueAttribute = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_MAXVALUE);
                var userfsValueAttribute = parameter.GetAttribute(_ATTRIBUTE_USERFSVALUE);
                var unitIdAttribute = parameter.GetAttribute(_ATTRIBUTE_UNITID);
                // The mnemonic attribute is read without a null check, so every parameter of the
                // configuration is expected to carry one.
                var mnemo = parameter.GetAttribute(_ATTRIBUTE_MNEMO).AsString();


                if (valueAttribute != null)
                {
                    // initialization for value change
                    if (!currentGP.dicoParamByMnemo.ContainsKey(mnemo) && !currentGP.dicoParamMnemoByAttValue.ContainsKey(valueAttribute))
                    {
                        // Registration happens only when neither the mnemonic nor the value
                        // attribute is already present. A second pass over the same configuration
                        // therefore skips the fill-in and subscription steps and goes straight to
                        // the loading step.
                        currentGP.dicoParamByMnemo.Add(mnemo, parameter);
                        currentGP.dicoParamMnemoByAttValue.Add(valueAttribute, mnemo);
                        if (unitIdAttribute != null && string.IsNullOrEmpty(unitIdAttribute.AsString()))
                        {
                            UpdateParameterUnit(this, mnemo, parameter, currentGP.ps3Interpreter);
                        }
                        if (displayedValueAttribute != null)
                        {
                            // The displayed value attribute maps to the same mnemonic, so a change
                            // on either attribute can be traced back to this parameter.
                            currentGP.dicoParamMnemoByAttValue.Add(displayedValueAttribute, mnemo);

                            if (string.IsNullOrEmpty(displayedValueAttribute.AsString()))
                            {
                                UpdateParameterDisplayedValueAttribute(this, mnemo, parameter, currentGP.ps3Interpreter);
                            }
                        }
                        if (displayedFactoryValueAttribute != null && string.IsNullOrEmpty(displayedFactoryValueAttribute.AsString()))
                        {
                            UpdateParameterDisplayFactoryValueAttribute(this, mnemo, parameter, currentGP.ps3Interpreter);
                        }
                        if (displayedMinValueAttribute != null && string.IsNullOrEmpty(displayedMinValueAttribute.AsString()))
                        {
                            UpdateParameterDisplayedMinValueAttribute(this, mnemo, parameter, currentGP.ps3Interpreter);
                        }
                        if (displayedMaxValueAttribute != null && string.IsNullOrEmpty(displayedMaxValueAttribute.AsString()))
                        {
                            UpdateParameterDisplayedMaxValueAttribute(this, mnemo, parameter, currentGP.ps3Interpreter);
                        }
                        if (visited == false)
                        {
                            // Monitored parameters get their handler from
                            // MonitoringGroupPretreatments instead. RPI is subscribed here even
                            // when it is monitored, and handlers are attached only when visited is
                            // false.
                            if (mnemo.Equals("RPI") || (!monitoredParameters.Contains(mnemo)))
                            {
                                valueAttribute.ValueChanged += ParameterValueHasChanged;
                                if (userfsValueAttribute != null)
                                {
                                    userfsValueAttribute.ValueChanged += ParameterUserFSValueChanged;
                                }
                            }
                        }
                    }
                    if (bConfLoading)
                    {
                        // The interpreter receives the integer value before
                        // UpdateParameterValueProperty and UpdateParameter run. This uses the
                        // parameter stored under the mnemonic, which may be an instance registered
                        // by an earlier pass.
                        int value = GetParameterValue(mnemo, valueAttribute, currentGP.ps3Interpreter);
                        currentGP.ps3Interpreter.SetParameterCurrentValue(mnemo, value);
                        UpdateParameterValueProperty(currentGP.dicoParamByMnemo[mnemo]);
                        UpdateParameter(this, mnemo, currentGP);
                    }
                }
            }
        }

        /// <summary>
        /// When a parameter's unit id changes, this finds the struct_GP of the parameter's parent
        /// configuration and regenerates the displayed value, min, max and factory display
        /// attributes, passing the original sender on. The casts require the attribute's parent to
        /// be a parameter whose parent is a configuration. When no GP matches the configuration id,
        /// the refresh is skipped.
        /// </summary>
        private void paramAttributeUnitId_ValueChanged(object sender, IAttribute attribute)
        {
            IParameter parameter = (IParameter)attribute.Parent;

            if (parameter != null)
            {
                IConfiguration configuration = (IConfiguration)parameter.Parent;
                if (configuration != null)
                {
                    struct_GP gp = GetGpForConfig(configuration.Id);

                    if (gp != null)
                    {
                        UpdateParameterDisplayedValueAttribute(sender, parameter.Id, parameter, gp.ps3Interpreter);
                        UpdateParameterDisplayedMinValueAttribute(sender, parameter.Id, parameter, gp.ps3Interpreter);
                        UpdateParameterDisplayedMaxValueAttribute(sender, parameter.Id, parameter, gp.ps3Interpreter);
                        UpdateParameterDisplayFactoryValueAttribute(sender, parameter.Id, parameter, gp.ps3Interpreter);
                    }
                }
            }
        }
    }
}
