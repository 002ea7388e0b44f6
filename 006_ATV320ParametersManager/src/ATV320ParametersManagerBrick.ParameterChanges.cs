/*
 * Keeps a device parameter model in step with per-configuration interpreters, each held in a
 * struct_GP found through dicoGpByConfId. A changed attribute is mapped to its mnemonic, written
 * to the interpreter, and the parameters the interpreter then reports as modified are pushed back
 * into the model. Real values and displayed text are converted in both directions, and enumeration
 * labels are mapped back to their codes. The file also restores factory settings, shows or hides
 * two menu groups, and packs three bit parameters into the BrhParameter register. Interpreter
 * access is serialized on LockAccess, and the flags gpAccessInProgressNotifNotAllowed and
 * setParamValue limit what nested change calls do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml;

using DD.SysDev.Architecture;
using DD.SysDev.Kernel;
using DD.SysDev.Kernel.Enums;
using DD.SysDev.Kernel.Interfaces;
using DD.SysDev.ParametersManager.ArchitectureLayer;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Collections;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using FunctionsManager.Functions.Interfaces;
using FunctionsManager.Functions;
using FunctionsManager.Property;
using ParametersManager.Valorizations.Properties;
using Zallanex.Configurations.Common.Resource;
using ParametersManager.Architecture.Configurations.Definition;
using ParametersManager.Architecture.Settings;
using FilesManager;
using DD.SysDev.Architecture.Interfaces;
using ArchitectureLayer;
using schemacomponents;
using ParametersManager.Interfaces;
using ArchitectureLayer.Functions;
using KernelInterfaces;
using FDTHMI.SysDev.Interfaces;
using HMI.SysDev.ParametersManager;
using FDTHMI.Parameters.Enumerations;
using ParameterQualifier.SysDev.Interfaces;
using HMI.Bricks.SysDevExtraData;
using ATV320Interpreter;
using UIFDTHelper;
using OMEParametersManager;
using ATV320FunctionsTools;

namespace ATV320ParametersManager
{
    public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
    {
        /// <summary>
        /// Refreshes the owning parameter's displayed value, numeric min and max, and displayed min
        /// and max from the interpreter of its configuration. Nothing happens when the attribute's
        /// parent is not an IParameter, when the parameter has no displayed-value attribute, or
        /// when no GP matches the configuration.
        /// </summary>
        private void monitoredValue_ValueChanged(object sender, IAttribute attribute)
        {
            IParameter parameter = attribute.Parent as IParameter;
            if (parameter != null)
            {
                IExtendedAttribute paramDisplayedValue = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_VALUE);
                IAttribute paramValue = parameter.GetAttribute(_ATTRIBUTE_VALUE);

                IExtendedAttribute paramDisplayedMin = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_MINVALUE);
                IAttribute paramMin = parameter.GetAttribute(_ATTRIBUTE_MINVALUE);

                IExtendedAttribute paramDisplayedMax = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_MAXVALUE);
                IAttribute paramMax = parameter.GetAttribute(_ATTRIBUTE_MAXVALUE);

                // The parent's Id is the configuration name that GetGpForConfig maps to a GP.
                var configuration = parameter.Parent.Id;

                if (paramDisplayedValue!=null)
                {
                    struct_GP GP = GetGpForConfig(configuration);
                    if (GP != null)
                    {

                        // Interpreter reads take LockAccess, the same lock held by
                        // HandleParameterChangedEvent and ResetToFactorySettings while they write
                        // interpreter state.
                        lock (LockAccess)
                        {
                            var interpreter = GP.ps3Interpreter;
                            string sValueDisplayed = paramValue.AsDisplayedValue();
                            int lValueOut =0;
                            // The displayed value is replaced only when the raw value's text
                            // parses as Int32. For example "12" becomes the interpreter's text for
                            // (parameter.Id, 12), while non-integer text leaves the displayed
                            // attribute as it is.
                            if (Int32.TryParse(sValueDisplayed,out lValueOut))
                            {
                                sValueDisplayed = interpreter.GetParameterDisplayedValue(parameter.Id, lValueOut);

                                paramDisplayedValue.ChangeFromString(sender, sValueDisplayed);
                            }

                            // Numeric bounds are written only for attributes implementing
                            // IIncrementable; an `is` test on a missing attribute is false, so
                            // absent bounds are skipped.
                            if (paramMax is IIncrementable)
                            {
                                int maxValue = interpreter.GetNumericalParameterMaxValue(parameter.Id);
                                paramMax.ChangeFrom(sender, maxValue);
                            }

                            if (paramMin is IIncrementable)
                            {
                                int minValue = interpreter.GetNumericalParameterMinValue(parameter.Id);
                                paramMin.ChangeFrom(sender, minValue);
                            }

                            // Displayed bound strings are always fetched, but each is written only
                            // if the parameter has the matching attribute.
                            string sMinValue = interpreter.GetParameterDisplayedMinValue(parameter.Id);
                            if(paramDisplayedMin!=null)
                                paramDisplayedMin.ChangeFromString(sender, sMinValue);
                            string sMaxValue = interpreter.GetParameterDisplayedMaxValue(parameter.Id);
                            if(paramDisplayedMax!=null)
                                paramDisplayedMax.ChangeFromString(sender, sMaxValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets only the GP registered under the first _DEVICE_CONFIG entry; with no such GP the
        /// call does nothing.
        /// </summary>
        public virtual void ResetToFactorySettings()
        {
            if (dicoGpByConfId.ContainsKey(_DEVICE_CONFIG[0]))
            {
                ResetToFactorySettings(dicoGpByConfId[_DEVICE_CONFIG[0]]);
            }
        }

        /// <summary>
        /// Resolves the GPs serving a configuration. It returns the direct match if there is one.
        /// Otherwise, when the mapped name is _GP_CONF_COMMON and _GP_CONF0, _GP_CONF1 and
        /// _GP_CONF2 are all registered, it returns those three in that order. In every other case
        /// it returns null, which callers treat as "no conversion".
        /// </summary>
        public struct_GP[] GetGPInstance(string confName)
        {
            struct_GP GPInstance = GetGpForConfig(confName);
            if (GPInstance != null)
                return new struct_GP[] { GPInstance };
            else
            {
                // confName is overwritten with the mapped GP name; the comparison with
                // _GP_CONF_COMMON uses the mapped name, not the caller's.
                confName = GetGpNameForConfig(confName);
                if (confName.Equals(_GP_CONF_COMMON) && dicoGpByConfId.ContainsKey(_GP_CONF0) && dicoGpByConfId.ContainsKey(_GP_CONF1) && dicoGpByConfId.ContainsKey(_GP_CONF2))
                    return new struct_GP[] { dicoGpByConfId[_GP_CONF0], dicoGpByConfId[_GP_CONF1], dicoGpByConfId[_GP_CONF2] };
                else return null;
            }
        }

        /// <summary>
        /// Under LockAccess the interpreter is reset, then every mnemonic this GP maps is pushed
        /// back through UpdateParameters so the model shows the reset values. After that the custom
        /// menu group is emptied and the HMI protected parameters are unhidden, in that order.
        /// </summary>
        public virtual void ResetToFactorySettings(struct_GP GP)
        {
            lock (LockAccess)
            {
                GP.ps3Interpreter.ResetToFactorySettings();
                // The dictionary's Values view is copied into a new list, so UpdateParameters
                // receives a fixed snapshot of the mnemonics.
                List<string> mnemos = new List<string>(GP.dicoParamMnemoByAttValue.Values);
                UpdateParameters(this, mnemos, GP);
                // Reinitialize of the custom menu
                if (deviceModel != null)
                {
                    IGroup groupToBeCleared = deviceModel.GetGroup("ParametersListDataSources.TVMenu.MyMenu");
                    if (groupToBeCleared != null)
                    {
                        groupToBeCleared.Clear();
                    }
                }

                // Reinitialize HMI protected parameters
                this.ResetHMIProtectedParameters();

            }
        }

        /// <summary>
        /// Sets Hidden to false on each parameter of the "HMI_PROTECTED_PARAMETERS" configuration.
        /// It requires deviceModel, that configuration and each parameter's Hidden attribute to
        /// exist, since none of them is null-checked.
        /// </summary>
        private void ResetHMIProtectedParameters()
        {
            var protectedParameters = deviceModel.GetConfiguration("HMI_PROTECTED_PARAMETERS").GetParameters();

            foreach (var protectedParam in protectedParameters)
            {
                protectedParam.GetAttribute("Hidden").ChangeFrom(this, false);
            }

        }

        /// <summary>
        /// Turns a raw value into display text through the interpreter; in every case that does not
        /// qualify, the input string is returned unchanged. A conversion happens only when all of
        /// these hold: the attribute is a 16- or 32-bit integer type, or an enumerable whose value
        /// reads as a number; the parameter's parent is a configuration; some GP maps the
        /// attribute; and the value parses as Int32.
        /// </summary>
        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {

            string displayedValue = realValue;
            if (relatedAttribute.Parent != null)
            {
                IParameter param = null;
                // With the `as` cast, param stays null when the parent is not an IParameter; the
                // param?.Parent test below then blocks the conversion.
                IParameter paramOnEnum = relatedAttribute.Parent as IParameter;
                if (paramOnEnum != null)
                    param = paramOnEnum;

                if ((relatedAttribute is Int16Attribute || relatedAttribute is Int32Attribute || relatedAttribute is UInt16Attribute || relatedAttribute is UInt32Attribute
                    || ((relatedAttribute is IEnumerableAttribute) && param != null && IsNumeric(realValue, param.Id))))
                {
                    if (param?.Parent is IConfiguration)
                    {
                        var confName = ((param.Parent as IConfiguration).Id);
                        struct_GP[] GPs = GetGPInstance(confName);
                        if (GPs != null)
                        {
                            // The first non-null GP that maps the attribute converts it; every
                            // path through that GP ends the loop.
                            foreach (struct_GP GP in GPs)
                            {
                                if (GP != null)
                                {
                                    if (!GP.dicoParamMnemoByAttValue.ContainsKey(relatedAttribute))
                                        continue;
                                    IATV320Interpreter interpreter = GP.ps3Interpreter;
                                    string mnemo = GP.dicoParamMnemoByAttValue[relatedAttribute];

                                    int iValue = 0;
                                    // NumberStyles.Any with the invariant culture accepts text
                                    // such as "1,000" as 1000. Text such as "abc" fails, the loop
                                    // ends, and the original string is returned.
                                    if (!Int32.TryParse(realValue, NumberStyles.Any, CultureInfo.InvariantCulture, out iValue))
                                        break;

                                    displayedValue = interpreter.TransformRealValueToDisplayedValue(mnemo, iValue);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return displayedValue;
        }

        /// <summary>
        /// Maps an enumeration label back to its numeric code. Each GP of the parameter's
        /// configuration is asked for the possible values of parameter.Id, and the first key whose
        /// label equals displayedValue (case-sensitive) is returned. It returns -1 when the parent
        /// is not a configuration, when no GP is found, or when no label matches.
        /// </summary>
        public int GetNumericValueForEnumCode(string displayedValue, IParameter parameter)
        {
            int returnValue = -1;
            if (parameter.Parent is IConfiguration)
            {

                var confName = ((parameter.Parent as IConfiguration).Id);
                struct_GP[] GPs = GetGPInstance(confName);
                if (GPs != null)
                {
                    foreach (struct_GP GP in GPs)
                    {
                        if (GP != null)
                        {
                            IATV320Interpreter interpreter = GP.ps3Interpreter;
                            Dictionary<int, string> dicoValues = interpreter.GetParameterPossibleValues(parameter.Id);
                            // ContainsValue is a quick pre-check; the loop then finds the key. If
                            // several codes share a label, the first one in dictionary enumeration
                            // order wins.
                            if (dicoValues.ContainsValue(displayedValue))
                            {
                                // Find the key corresponding to the value 
                                foreach (var keyValues in dicoValues)
                                {
                                    if (keyValues.Value == displayedValue)
                                    {
                                        returnValue = keyValues.Key;
                                        return returnValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return returnValue;

        }

        /// <summary>
        /// Maps the configuration name with GetGpNameForConfig and looks it up in dicoGpByConfId;
        /// it returns null when no GP is registered under the mapped name.
        /// </summary>
        private struct_GP GetGpForConfig(string confName)
        {
            confName = GetGpNameForConfig(confName);
            if (dicoGpByConfId.ContainsKey(confName))
            {
                return dicoGpByConfId[confName];
            }
            return null;
        }

        /// <summary>
        /// Inverse of TransformRealValueToDisplayedValue, using the same attribute-type and numeric
        /// gate. Unlike the forward method, the loop does not stop at the first match: each GP that
        /// maps the attribute converts it, and the last result wins. A null displayedValue or a
        /// throwing interpreter yields null, and an attribute that no GP maps is returned
        /// unchanged.
        /// </summary>
        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {

            string realValue = displayedValue;
            if (relatedAttribute.Parent != null)
            {
                // Requires the parent to be an IParameter: this is a direct cast, so any other
                // parent type throws here.
                var param = (IParameter)relatedAttribute.Parent;

                if ((relatedAttribute is Int16Attribute || relatedAttribute is Int32Attribute || relatedAttribute is UInt16Attribute || relatedAttribute is UInt32Attribute
                    || ((relatedAttribute is IEnumerableAttribute) && param != null && IsNumeric(displayedValue, param.Id))))
                {
                    if (param?.Parent is ParametersManager.Valorizations.Configurations.IConfiguration)
                    {
                        var confName = ((param.Parent as IConfiguration).Id);
                        struct_GP[] GPs = GetGPInstance(confName);
                        if (GPs != null)
                        {
                            foreach (struct_GP GP in GPs)
                            {
                                if (GP != null && GP.dicoParamMnemoByAttValue.ContainsKey(relatedAttribute))
                                {
                                    IATV320Interpreter interpreter = GP.ps3Interpreter;
                                    string mnemo = GP.dicoParamMnemoByAttValue[relatedAttribute];
                                    try
                                    {
                                        realValue = null;
                                        if (displayedValue != null)
                                        {
                                            // The interpreter's result is formatted with the
                                            // invariant culture, so the stored text does not
                                            // depend on the current thread culture.
                                            realValue = Convert.ToString(interpreter.TransformDisplayedValueToRealValue(mnemo, displayedValue), CultureInfo.InvariantCulture);
                                        }
                                    }
                                    catch
                                    {
                                        realValue = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return realValue;
        }

        /// <summary>
        /// True when the text parses as a double under NumberStyles.Number and the invariant
        /// culture. For example "1,234.5" passes, while "1e3" fails because that style allows no
        /// exponent.
        /// </summary>
        private bool IsNumeric(string valueToTest)
        {
            double parsedValue;
            return double.TryParse(valueToTest, NumberStyles.Number, CultureInfo.InvariantCulture, out parsedValue);
        }

        /// <summary>
        /// Same test, but always false for mnemonics listed in isEnumTypeWithNumericDisplay. The
        /// conversion methods then treat number-like text of those enumerations as a label rather
        /// than a raw value.
        /// </summary>
        private bool IsNumeric(string valueToTest, string sMnemo)
        {
            bool bIsNum = false;

            if (!isEnumTypeWithNumericDisplay.Contains(sMnemo))
            {
                double parsedValue;
                bIsNum = double.TryParse(valueToTest, NumberStyles.Number, CultureInfo.InvariantCulture, out parsedValue);
            }
            return bIsNum;
        }

        /// <summary>
        /// Gets all the data from an Xml elments which contains all the config
        /// </summary>
        /// <param name="dataElement">Xml element cotaining data representing the device parameters</param>
        protected override void LoadingData(XmlElement dataElement)
        {
            // bDataLoadingInProgress is true only while the base load runs. During that time
            // HandleParameterChangedEvent pushes just the changed mnemonic instead of the
            // interpreter's full list of modified parameters.
            bDataLoadingInProgress = true;
            base.LoadingData(dataElement);
            bDataLoadingInProgress = false;

          

            // The persistence status gathered during pretreatments is published and passed to
            // UpdateErrorParametersPersistance, only when persistenetAttribute exists.
            if (persistenetAttribute != null)
            {
                persistenetAttribute.ChangeFrom(this, errorPersistenceStatusDuringPreatments);

                UpdateErrorParametersPersistance(errorPersistenceStatusDuringPreatments);
            }
            // loadingFromSavedData is set after loading, and every attribute in
            // m_MutableParameterList is reset to the text "False" before the firmware version is
            // reconciled.
            loadingFromSavedData = true;
            foreach (IAttribute relatedAtt in m_MutableParameterList)
            {
                relatedAtt.ChangeFromString(this, "False");
            }
            UpdateFirmWareVersion();
            
        }



        /// <summary>
        /// Reconciles the firmware version attributes of driveIdentParam. vgp is parsed from the
        /// DRIVE_VGP attribute; a missing parameter or attribute, or unparsable text, leaves it at
        /// 0. Only when the stored and displayed versions differ as displayed text, and vgp is 9 or
        /// 10, are both attributes set to the fixed string for that case; any other vgp leaves them
        /// untouched.
        /// </summary>
        private void UpdateFirmWareVersion()
        {
            int vgp;
            int.TryParse(driveIdentParam?.GetAttribute(DRIVE_VGP)?.AsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out vgp);
            var firmwareVersion = driveIdentParam?.GetAttribute(DRIVE_FIRMWARE_VERSION);
            var displayedFirmwareVersion = driveIdentParam?.GetAttribute(DRIVE_DISPLAYED_VERSION);

            if (displayedFirmwareVersion?.AsDisplayedValue() != firmwareVersion?.AsDisplayedValue())
            {
                if (vgp == 9)
                {
                    firmwareVersion?.ChangeFrom(this, "V2.7IEXX");
                    displayedFirmwareVersion?.ChangeFrom(this, "V2.7IEXX");
                }
                else if (vgp == 10)
                {
                    firmwareVersion?.ChangeFrom(this, "V2.9IEXX");
                    displayedFirmwareVersion?.ChangeFrom(this, "V2.9IEXX");
                }
            }

        }

        /// <summary>
        /// Virtual entry point for attribute changes; an override can act before or instead of
        /// HandleParameterChangedEvent.
        /// </summary>
        protected virtual void ParameterValueHasChanged(object sender, IAttribute attribute)
        {
            HandleParameterChangedEvent(sender, attribute);
        }

        /// <summary>
        /// Handles a parameter attribute change in three stages. First it updates the RAM
        /// configuration mirror, then it writes the value to the interpreter and propagates
        /// dependent parameters, and finally it marks the dataset modified and notifies the FDT
        /// side for some ids. The whole handler is skipped while the model loads, when systemDevice
        /// is null, or while translations load.
        /// </summary>
        private void HandleParameterChangedEvent(object sender, IAttribute attribute)
        {
            if (!bModelIsLoading && systemDevice != null && !systemDevice.IsLoadingTranslations)
            {
                // Requires the attribute's parent to be a parameter whose parent is a
                // configuration; otherwise the cast or the .Id access throws.
                IParameter parameter = (IParameter)attribute.Parent;
                var confName = ((parameter.Parent as IConfiguration).Id);

                // The RAM configuration mirror is updated only outside configuration changes,
                // uploads and parameter initialisation.
                if (!bConfigurationChangeInProgress && !uploadInProgress && !bParameterInitialisationInProgress)
                {
                    updateRamConfigurationParameter(confName, parameter, attribute);
                }

                // Re-entrance guard: a call that arrives while this flag is set skips the whole
                // interpreter stage and goes straight to the dataset-state stage. The flag is
                // cleared after all GPs have been handled.
                if (!gpAccessInProgressNotifNotAllowed)
                {
                    gpAccessInProgressNotifNotAllowed = true;
                    // For a common configuration all three GPs are tried, and only those whose
                    // dictionary maps the attribute act on it.
                    struct_GP[] gps = GetGPInstance(confName);
                    if (gps != null)
                    {
                        foreach (struct_GP GP in gps)
                        {
                            if (GP.dicoParamMnemoByAttValue.ContainsKey(attribute))
                            {

                                lock (LockAccess)
                                {
                                    IATV320Interpreter interpreter = GP.ps3Interpreter;
                                    string mnemo = GP.dicoParamMnemoByAttValue[attribute];
                                    // The value is read before checkBrhBits, which may repack the
                                    // BRH register and write it to the interpreter before this
                                    // parameter's own value is set.
                                    int value = GetParameterValue(mnemo, attribute, interpreter);
                                    checkBrhBits(GP, mnemo);
                                    // With setParamValue clear, the value is written to the
                                    // interpreter and changes are propagated. With it set, nothing
                                    // is written, and only this parameter's unit, displayed value,
                                    // displayed factory value and displayed bounds are refreshed
                                    // (when consistency is enabled).
                                    if (!setParamValue)
                                    {
                                        setParamValue = true;
                                        // A false result from the interpreter skips the
                                        // value-property update and all propagation for this GP.
                                        if (interpreter.SetParameterCurrentValue(mnemo, value))
                                        {
                                            UpdateParameterValueProperty(GP.dicoParamByMnemo[mnemo]);

                                            // Propagation scope: with consistency on and no load
                                            // running, outside pretreatments mode the
                                            // interpreter's list of modified parameters is
                                            // refreshed and all of them are pushed. In
                                            // pretreatments mode, or while loading, or with
                                            // consistency off, only this mnemonic is pushed.
                                            if (!bDataLoadingInProgress && bConsistencyEnabled)
                                            {
                                                List<string> modifiedParams;

                                                if (!isInPretreatmentsMode)
                                                {
                                                    modifiedParams = interpreter.GetParametersThatHaveBeenModified();
                                                    interpreter.UpdateModifiedParameterProperties(modifiedParams);
                                                }
                                                else
                                                {
                                                    modifiedParams = new List<string>() { mnemo };
                                                }

                                                UpdateParameters(sender, modifiedParams, GP);
                                            }
                                            else
                                            {
                                                UpdateParameters(sender, new List<string>() { mnemo }, GP);
                                            }
                                        }
                                        setParamValue = false;
                                    }
                                    else
                                    {
                                        if (bConsistencyEnabled)
                                        {
                                            IParameter relatedParam = GP.dicoParamByMnemo[mnemo];
                                            UpdateParameterUnit(sender, mnemo, relatedParam, GP.ps3Interpreter);
                                            UpdateParameterDisplayedValueAttribute(sender, mnemo, relatedParam, GP.ps3Interpreter);
                                            UpdateParameterDisplayFactoryValueAttribute(sender, mnemo, relatedParam, GP.ps3Interpreter);
                                            UpdateParameterDisplayedMinValueAttribute(sender, mnemo, relatedParam, GP.ps3Interpreter);
                                            UpdateParameterDisplayedMaxValueAttribute(sender, mnemo, relatedParam, GP.ps3Interpreter);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    gpAccessInProgressNotifNotAllowed = false;
                }
                // The dataset state changes only after topology initialization and before release.
                // The text comparison avoids rewriting VALID_MODIFIED when it is already set.
                if (systemDevice.IsTopologyInitialized && !m_Released)
                {
                    if (dataSetState.AsString() != VALID_MODIFIED)
                        dataSetState.ChangeFromString(this, VALID_MODIFIED);

                    // Pour le chargement/telechargement
                    if (bConsistencyEnabled && parameter != null && parameter.Persisted && ((IElement)parameter).Id != null)
                    {
                        // Only persisted parameters whose Id starts with "OCA" or "OMA", or equals
                        // "IOSA", set the extra-data attribute at procParamModifiedAttributePath
                        // to "true" and call NotifyToFDTOnParameterChanged.
                        if (((IElement)parameter).Id.StartsWith("OCA") || ((IElement)parameter).Id.StartsWith("OMA") || ((IElement)parameter).Id.Equals("IOSA"))
                        {
                            // AR27628 - FDT Integration for loading and unloading parameter values to PowerSuite
                            IAttribute att = ((DD.SysDev.Architecture.IDeviceBrick)systemDevice).ExtraDataParametersManager.GetAttribute(procParamModifiedAttributePath);
                            if (att != null)
                                att.ChangeFrom(this,"true");

                            NotifyToFDTOnParameterChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the VV13_MenuTimeDelayControl group from V0_MenuFonctionsApplicatives and takes
        /// its parameters off the settings list, except DEC, which stays. Each removed parameter
        /// has ModifiedFS cleared in RamConfiguration first. The menu step and the settings step
        /// each need their own groups, so one can happen without the other.
        /// </summary>
        private void RemoveTDCGroup()
        {
            IGroup applicativeFunctionsMenuGroup = deviceModel?.GetGroup("V0_MenuFonctionsApplicatives");
            IGroup tdcMenuGroup = deviceModel?.GetGroup("VV13_MenuTimeDelayControl");
            if (applicativeFunctionsMenuGroup != null && tdcMenuGroup != null)
                 applicativeFunctionsMenuGroup.RemoveSubGroup(tdcMenuGroup.Id);

            IGroup settingsGroup = deviceModel?.GetGroup("ParametersListDataSources.TVPS3.Settings");
            if (settingsGroup != null && tdcMenuGroup != null)
            {
                foreach (var localIdParameter in tdcMenuGroup.GetParametersByLocalId())
                {
                    if(localIdParameter.Value.Id != "DEC")
                    {
                        RamConfiguration.GetParameter(localIdParameter.Value.Id).GetAttribute(_ATTRIBUTE_VALUE).GetProperty(_PROPERTY_MODIFIEDFS).ChangeFrom(this, false);
                        settingsGroup.RemoveParameter(localIdParameter.Key);
                    }                  
                }
            }
        }

        /// <summary>
        /// Reverses RemoveTDCGroup: re-attaches the subgroup and adds every parameter, DEC
        /// included, to the settings list under its local id. ModifiedFS is set to true when the
        /// Value text differs from the FactoryValue text; it is never cleared here.
        /// </summary>
        private void AddTDCGroup()
        {
            IGroup applicativeFunctionsMenuGroup = deviceModel?.GetGroup("V0_MenuFonctionsApplicatives");
            IGroup tdcMenuGroup = deviceModel?.GetGroup("VV13_MenuTimeDelayControl");
            if (applicativeFunctionsMenuGroup != null && tdcMenuGroup != null)
                applicativeFunctionsMenuGroup.AddSubGroup(tdcMenuGroup);

            IGroup settingsGroup = deviceModel?.GetGroup("ParametersListDataSources.TVPS3.Settings");
            if (settingsGroup != null && tdcMenuGroup != null)
            {
                foreach (var localIdParameter in tdcMenuGroup.GetParametersByLocalId())
                {
                    IExtendedAttribute valueAttribute = RamConfiguration.GetParameter(localIdParameter.Value.Id).GetAttribute(_ATTRIBUTE_VALUE);
                    IExtendedAttribute factoryValueAttribute = RamConfiguration.GetParameter(localIdParameter.Value.Id).GetAttribute("FactoryValue");
                    if (valueAttribute.AsString() != factoryValueAttribute.AsString())
                    {
                        valueAttribute.GetProperty(_PROPERTY_MODIFIEDFS).ChangeFrom(this, true);
                    }
                    settingsGroup.AddParameter(localIdParameter.Value, localIdParameter.Key);
                }
            }
        }

        /// <summary>
        /// Adds each V0_Mbo parameter to the input/output menu and the settings list only if its
        /// local id is absent there, so repeated calls add nothing twice. ModifiedFS is set when
        /// the value differs from the factory value. Nothing happens unless all three groups exist.
        /// </summary>
        private void AddMBOGroup()
        {
            IGroup inputOutputMenuGroup = deviceModel?.GetGroup("V0_MenuInputOuput");
            IGroup mboGroup = deviceModel?.GetGroup("V0_Mbo");
            IGroup settingsGroup = deviceModel?.GetGroup("ParametersListDataSources.TVPS3.Settings");

            if (settingsGroup != null && mboGroup != null && inputOutputMenuGroup != null)
            {
                foreach (var localIdParameter in mboGroup.GetParametersByLocalId())
                {
                    if (!inputOutputMenuGroup.GetParametersByLocalId().ContainsKey(localIdParameter.Key))
                    {
                        inputOutputMenuGroup.AddParameter(localIdParameter.Value, localIdParameter.Key);
                    }
                    IExtendedAttribute valueAttribute = RamConfiguration.GetParameter(localIdParameter.Value.Id).GetAttribute(_ATTRIBUTE_VALUE);
                    IExtendedAttribute factoryValueAttribute = RamConfiguration.GetParameter(localIdParameter.Value.Id).GetAttribute("FactoryValue");
                    if (valueAttribute.AsString() != factoryValueAttribute.AsString())
                    {
                        valueAttribute.GetProperty(_PROPERTY_MODIFIEDFS).ChangeFrom(this, true);
                    }
                    if (!settingsGroup.GetParametersByLocalId().ContainsKey(localIdParameter.Key))
                        settingsGroup.AddParameter(localIdParameter.Value, localIdParameter.Key);
                }
            }
        }
        /// <summary>
        /// Takes each V0_Mbo parameter out of the input/output menu when present and clears its
        /// ModifiedFS flag unconditionally. It then removes the parameter from the settings list;
        /// when no entry matches, FirstOrDefault yields a default pair, and that default Key is
        /// what RemoveParameter receives.
        /// </summary>
        private void RemoveMBOGroup()
        {
            IGroup inputOutputMenuGroup = deviceModel?.GetGroup("V0_MenuInputOuput");
            IGroup mboGroup = deviceModel?.GetGroup("V0_Mbo");
            IGroup settingsGroup = deviceModel?.GetGroup("ParametersListDataSources.TVPS3.Settings");

            if (settingsGroup != null && mboGroup != null && inputOutputMenuGroup != null)
            {
                foreach (var localIdParameter in mboGroup.GetParametersByLocalId())
                {
                    if (inputOutputMenuGroup.GetParametersByLocalId().ContainsKey(localIdParameter.Key))
                    {
                        inputOutputMenuGroup.RemoveParameter(localIdParameter.Key);
                    }
                    RamConfiguration.GetParameter(localIdParameter.Value.Id).GetAttribute(_ATTRIBUTE_VALUE).GetProperty(_PROPERTY_MODIFIEDFS).ChangeFrom(this, false);
                    var localId = settingsGroup.GetParametersByLocalId().FirstOrDefault(x => x.Key == localIdParameter.Key).Key;
                    settingsGroup.RemoveParameter(localId);
                    
                }
            }
        }


        /// <summary>
        /// For a mnemonic in BRHBits, refreshes that bit parameter, then rebuilds the BrhParameter
        /// register from the bit parameters named BrhParameter plus "0" to "2". The register value
        /// is rendered as binary and reversed so index i is bit i. Bits 0 to 2 are overwritten, the
        /// string is reversed back and parsed. Example: register 8 (1000) with bit parameters 1, 0,
        /// 1 becomes 1101, which is 13.
        /// </summary>
        private void checkBrhBits(struct_GP gp, string sMnemo)
        {
            if (BRHBits.Contains(sMnemo))
            {
                IParameter relatedParam;
                // Change BRH attribute with bit value
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
                {
                    relatedParam = gp.dicoParamByMnemo[sMnemo];
                    UpdateParameterValueProperty(relatedParam);
                    UpdateParameterDisplayedValueAttribute(this, sMnemo, relatedParam, gp.ps3Interpreter);
                }

                // Update bit parameter value
                relatedParam = null;
                string refParam = BrhParameter;
                if (gp.dicoParamByMnemo.TryGetValue(refParam, out relatedParam))
                {
                    IExtendedAttribute value = relatedParam.GetAttribute(_ATTRIBUTE_VALUE);
                    IExtendedAttribute isEditing = relatedParam.GetAttribute("editing");
                    if (value != null)
                    {

                        // The value text must be an integer, or Convert.ToInt32 throws. Padding to
                        // 16 digits guarantees that indexes 0 to 2 exist even for 0, and bits
                        // above 2 pass through unchanged.
                        string binValue = Convert.ToString(Convert.ToInt32(value.AsString()), 2).PadLeft(16, '0');
                        char[] charValue = null;
                        charValue = binValue.ToCharArray();
                        Array.Reverse(charValue);

                        // Each index is independent, so the downward order has no effect. A bit
                        // whose parameter or Value attribute is missing keeps its current register
                        // bit, and any text other than "1" counts as 0.
                        for (int i = 2; i >= 0; i--)
                        {
                            if (gp.dicoParamByMnemo.TryGetValue(refParam + i, out relatedParam))
                            {
                                IExtendedAttribute paramValue = relatedParam.GetAttribute(_ATTRIBUTE_VALUE);
                                if (paramValue != null)
                                {
                                    char bit = (paramValue.AsString() == "1") ? '1' : '0';
                                    charValue[i] = bit;
                                }
                            }
                        }

                        Array.Reverse(charValue);
                        long currentVal = Convert.ToInt64(new string(charValue), 2);
                        // editing is true only while the register's Value is rewritten and the new
                        // number is sent to the interpreter under the parent parameter's Id.
                        isEditing.ChangeFrom(this, true);
                        if (value != null)
                        {
                            value.ChangeFromString(this, currentVal.ToString());
                            gp.ps3Interpreter.SetParameterCurrentValue(value.Parent.Id, Convert.ToInt32(value.AsString()));
                        }
                        isEditing.ChangeFrom(this, false);

                    }
                }
                // UpdateParameter runs for the changed bit mnemonic even when the BrhParameter
                // register itself is not in this GP.
                UpdateParameter(this, sMnemo, gp);
            }
        }

        /// <summary>
        /// Splits value into bits and writes bit i (0 to 2) as "0" or "1" into the user factory
        /// value of RAM parameter BrhParameter plus i. ModifiedFS is then set when that text
        /// differs from the parameter's Value, and cleared otherwise. Example: 5 reversed gives
        /// bit0 '1', bit1 '0', bit2 '1'. A missing parameter or attribute is skipped through the
        /// null-conditional calls.
        /// </summary>
        private void SetBrhParametersDefaultValues(int value)
        {
            char[] charValue = Convert.ToString(value, 2).PadLeft(16, '0').ToCharArray();
            Array.Reverse(charValue);
            for (int i = 0; i <= 2; i++)
            {
                // User factory value property
                IParameter BRHparameter = deviceModel?.GetConfiguration("RAM")?.GetParameter(BrhParameter + i);
                IExtendedAttribute UFValue = BRHparameter?.GetAttribute(_ATTRIBUTE_USERFSVALUE);

                if (UFValue != null)
                    UFValue.ChangeFrom(this, charValue[i].ToString());

                IExtendedAttribute valueAttribute = BRHparameter?.GetAttribute(_ATTRIBUTE_VALUE);
                IAttribute ModifiedFS = valueAttribute?.GetProperty(_PROPERTY_MODIFIEDFS);
                if (UFValue != null && valueAttribute != null && UFValue.AsString() != valueAttribute.AsString())
                {
                    if (ModifiedFS != null)
                    {
                        ModifiedFS.ChangeFrom(this, true);
                    }
                }
                else
                {
                    if (ModifiedFS != null)
                    {
                        ModifiedFS.ChangeFrom(this, false);
                    }
                }
            }

        }
    }
}
