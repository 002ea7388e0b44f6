/*
 * Keeps the drive's multiple-configuration state consistent across its parameter model, and
 * refreshes parameter attributes from the interpreter of a parameter group.
 * UpdateConfigurationMode derives the configuration mode from the CNF1, CNF2 and CHM values in the
 * RAM configuration. updateRamConfigurationParameter mirrors a RAM edit into the temporary
 * configuration and into the value0/value1/value2 slots that the selector CNFS points at.
 * SetActiveConfiguration reacts to a chosen configuration: it activates that configuration and
 * sets the checked and enabled flags in the drive-functions model. It also stores the provider and
 * the flag attributes in fields that UpdateConfigurationMode reuses. UpdateParameter dispatches on
 * the interpreter's parameter type to a type-specific updater, then refreshes gating state,
 * factory values and the BRH bit parameters. UpdateParameterValueProperty maintains the
 * modified-from-factory and modified-since-save flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ATV320ParametersManager.Properties;
using ATV320Interpreter;
using DD.FM;
using DD.FM.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ATV320ParametersManager
{
    /// <summary>
    /// Parameters manager of ATV320
    /// </summary>
    public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
    {
        #region "Modify RAM transform to Temp."

        /// <summary>
        /// Modify RAM transform to Temp.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="attribute">The attribute object.</param>
        private void UpdateConfigurationMode(object sender, IAttribute attribute)
        {
            // The three RAM attributes are looked up again on each call and stored in fields, so
            // every comparison below uses the current RAM values.
            cnf1Attribute = this.RamConfiguration.GetParameter("CNF1").GetAttribute(_ATTRIBUTE_VALUE);
            cnf2Attribute = this.RamConfiguration.GetParameter("CNF2").GetAttribute(_ATTRIBUTE_VALUE);
            chmAttribute = this.RamConfiguration.GetParameter("CHM").GetAttribute(_ATTRIBUTE_VALUE);
            // Nothing is derived or written while bModelIsLoading is true.
            if (bModelIsLoading == false)
            {
                // If either CNF1 or CNF2 holds anything other than NO, a multiple configuration is
                // in use, and CHM then picks between the two multi modes. For example, CNF1 not NO
                // with CHM equal to NO gives index 1, while CHM not NO gives index 2.
                if (cnf1Attribute.AsString().Equals("NO") == false || cnf2Attribute.AsString().Equals("NO") == false)
                {
                    if (chmAttribute.AsString().Equals("NO"))
                    {
                        // The mode is written by index only when its text does not already match,
                        // so an unchanged mode raises no change event.
                        if (confModeAttribute.AsString().Equals("MULTI") == false)
                        {
                            confModeAttribute.ChangeFrom(this, 1);
                        }
                    }
                    else
                    {
                        if (confModeAttribute.AsString().Equals("MULTIMOTOR") == false)
                        {
                            confModeAttribute.ChangeFrom(this, 2);
                        }
                    }
                }
                else if (cnf1Attribute.AsString().Equals("NO") && (cnf2Attribute.AsString().Equals("NO") && (chmAttribute.AsString().Equals("NO") && confModeAttribute.AsString().Equals("SINGLE") == false)))
                {
                    // This branch is reached only when CNF1, CNF2 and CHM are all NO and the mode
                    // text is not already SINGLE. It sets the mode to index 0 and the CNFS
                    // selector to index 1. When the mode is already SINGLE, the whole branch,
                    // including the flag reset below, is skipped.
                    confModeAttribute.ChangeFrom(this, 0);
                    cnfsAttribute.ChangeFrom(this, 1);
                    // userPMProvider is the field that SetActiveConfiguration fills. While it is
                    // null, the drive-function flags are left untouched.
                    if (this.userPMProvider != null)
                    {
                        IModel model = this.userPMProvider.parameterManagerPort.GetModel("DEV#DriveFunctions");
                        if (model != null)
                        {
                            // These three Status "enabled" attributes are the same fields that
                            // SetActiveConfiguration reads and writes. Configuration1Service
                            // through Configuration3Service map to the conf0 through conf2 fields.
                            conf0EnabledAttribute = model.GetConfiguration("Configuration1Service").GetParameter("Status")
                                .GetAttribute("enabled");
                            conf1EnabledAttribute = model.GetConfiguration("Configuration2Service").GetParameter("Status")
                                .GetAttribute("enabled");
                            conf2EnabledAttribute = model.GetConfiguration("Configuration3Service").GetParameter("Status")
                                .GetAttribute("enabled");
                            // Only when offline and with all three attributes found: if any of
                            // them reads True, all three are set to false, which hides the
                            // per-configuration entries once the drive falls back to a single
                            // configuration.
                            if(m_IsConnected == false && conf0EnabledAttribute!=null && conf1EnabledAttribute !=null &&
                                conf2EnabledAttribute != null)
                                if (conf0EnabledAttribute.AsString()=="True" || conf1EnabledAttribute.AsString() == "True" || 
                                    conf2EnabledAttribute.AsString() == "True")
                                {
                                    conf0EnabledAttribute.ChangeFrom(this, false);
                                    conf1EnabledAttribute.ChangeFrom(this, false);
                                    conf2EnabledAttribute.ChangeFrom(this, false);
                                }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Modify RAM transform to EPROM.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private void UpdateRAM_EPROMConfigParameter(IParameter param)
        {
            // Outside pretreatments mode this method does nothing. Inside it, the interpreter's
            // current value for the parameter overwrites the parameter's value attributes and its
            // temporary copy.
            if (this.isInPretreatmentsMode)
            {
                // The temporary attribute stays null when there is no temporary configuration or
                // it has no parameter with this Id. It is then skipped below.
                IAttribute tempAttribute = null;
                if (this.RamTempConfiguration != null)
                {
                    IParameter tempParam = this.RamTempConfiguration.GetParameter(param.Id);
                    if (tempParam != null)
                    {
                        tempAttribute = tempParam.GetAttribute(_ATTRIBUTE_VALUE);
                    }
                }
                IAttribute attr0 = param.GetAttribute(_ATTRIBUTE_VALUE0);
                IAttribute attr1 = param.GetAttribute(_ATTRIBUTE_VALUE1);
                IAttribute attr2 = param.GetAttribute(_ATTRIBUTE_VALUE2);
                IAttribute attr = param.GetAttribute(_ATTRIBUTE_VALUE);
                // The CNFS selector itself is never overwritten from the interpreter here.
                if (param.Id != "CNFS")
                {
                    // The value comes from the RAM group's interpreter as an int and is written
                    // unchanged into every value attribute the parameter has. Slots that are
                    // missing (null) are skipped one by one.
                    int val = this.GpOfRAM.ps3Interpreter.GetParameterCurrentValue(param.Id);

                    if (attr != null)
                    {
                        attr.ChangeFrom(this, val);
                    }

                    if (attr0 != null)
                    {
                        attr0.ChangeFrom(this, val);
                    }

                    if (attr1 != null)
                    {
                        attr1.ChangeFrom(this, val);
                    }

                    if (attr2 != null)
                    {
                        attr2.ChangeFrom(this, val);
                    }

                    if (tempAttribute != null)
                    {
                        tempAttribute.ChangeFrom(this, val);
                    }
                }
            }
        }

        /// <summary>
        /// Update RAM Configuration Parameter
        /// </summary>
        /// <param name="confName">The currently updated configuration Name.</param>
        /// <param name="param">The parameter which is updated.</param>
        /// <param name="attributeChanged">The attribute updated.</param>
        private void updateRamConfigurationParameter(string confName, IParameter param, IAttribute attributeChanged)
        {
            // The changed attribute's object value feeds the slot writes below. The temporary copy
            // is instead synchronised from the parameter's value attribute text.
            object val = attributeChanged.AsObject();

            // Only edits in the RAM configuration are propagated. Any other configuration name
            // leaves everything unchanged.
            if (confName == "RAM")
            {
                //update temp value
                if (this.RamTempConfiguration != null)
                {
                    IParameter paramTemp = this.RamTempConfiguration.GetParameter(param.Id);
                    if (paramTemp != null)
                    {
                        IExtendedAttribute currentAttribute = param.GetAttribute(_ATTRIBUTE_VALUE);
                        IExtendedAttribute tempAttribute = paramTemp.GetAttribute(_ATTRIBUTE_VALUE);

                        // The texts are compared first, so an equal temporary value is not
                        // rewritten and raises no event.
                        if (currentAttribute.AsString() != tempAttribute.AsString())
                        {
                            tempAttribute.ChangeFromString(this, currentAttribute.AsString());
                        }
                    }
                }

                // Slot routing runs only while the CNFS selector reads CNF0, CNF1, CNF2 or NO.
                if (cnfsAttribute.AsString() == "CNF0" || cnfsAttribute.AsString() == "CNF2" || cnfsAttribute.AsString() == "CNF1"
                    || cnfsAttribute.AsString() == "NO") // modif request RM000219469
                {
                    string targetId = String.Empty;
                    // In SINGLE mode the target is never redirected away from configuration 0, and
                    // motor values are not spread to the other slots.
                    bool isSingleMode = false;

                    if (confModeAttribute.AsString().Equals("SINGLE"))
                    {
                        isSingleMode = true;
                    }

                    bool isMotorRelated = false;

                    // A parameter without a value0 attribute keeps an empty targetId, which
                    // matches none of the Cfg branches below.
                    if (param.GetAttribute(_ATTRIBUTE_VALUE0) != null)
                    {
                        // The group name is the second '#'-separated part of the second
                        // '|'-separated segment of the value0 path. For example, a path
                        // "A|B#Cfg0Motor|C" gives "Cfg0Motor". A path with fewer segments makes
                        // the array indexing throw.
                        string group = param.GetAttribute(_ATTRIBUTE_VALUE0).Path.Split('|')[1].Split('#')[1];

                        // Any group whose name contains "Motor" is flagged as motor related,
                        // whatever its configuration digit.
                        if (group.Contains("Motor") == true) // if it is motor related parameter
                        {
                            isMotorRelated = true;
                        }

                        // Only these four groups become targets. Every other group leaves targetId
                        // empty, so no slot is written for it.
                        if (group == "Cfg0User" || group == "Cfg0Motor" || group == _GP_CONF_COMMON
                            || group == _CONF_EXCLUDED_ID)
                        {
                            targetId = group; //"Cfg0User" for parameters presented in RAM embedded configuration.  
                        }

                        // Outside SINGLE mode, selector CNF1 or CNF2 redirects the target by
                        // replacing the '0' in the group name. For example, "Cfg0User" with CNF2
                        // selected becomes "Cfg2User" and so writes value2. CNF0 and NO keep slot
                        // 0.
                        if (targetId != _GP_CONF_COMMON && isSingleMode == false)
                        {
                            if (cnfsAttribute.AsString() == "CNF1")
                            {
                                targetId = targetId.Replace('0', '1');
                            }
                            else if (cnfsAttribute.AsString() == "CNF2")
                            {
                                targetId = targetId.Replace('0', '2');
                            }
                        }
                    }

                    // The slots are read from the RAM configuration's own parameter with the same
                    // Id. That parameter and the slots used by the chosen branch are dereferenced
                    // without null checks, so they must exist.
                    IConfiguration RamEmbeddedConfiguration = this.RamConfiguration;
                    IParameter paramRAMEmbedded = RamEmbeddedConfiguration.GetParameter(param.Id);
                    IAttribute value0Attribute = paramRAMEmbedded.GetAttribute(_ATTRIBUTE_VALUE0);
                    IAttribute value1Attribute = paramRAMEmbedded.GetAttribute(_ATTRIBUTE_VALUE1);
                    IAttribute value2Attribute = paramRAMEmbedded.GetAttribute(_ATTRIBUTE_VALUE2);
                    // In MULTIMOTOR mode, motor parameters stay separate per configuration,
                    // because the spreading to the other slots below is skipped.
                    bool isGpOfMotorSupportsMultimotor = false;
                    if (confModeAttribute.AsString().Equals("MULTIMOTOR"))
                    {
                        isGpOfMotorSupportsMultimotor = true;
                    }

                    // Each branch writes the slot of the targeted configuration and compares it
                    // first, so an unchanged value raises no event. The common branch writes all
                    // three slots as soon as one of them differs.
                    if (targetId == "Cfg0User" || targetId == "Cfg0Motor") // configuration 0
                    {
                        // Equals on boxed values also compares types, so a slot holding the same
                        // number as a different numeric type counts as different and is rewritten.
                        if (value0Attribute.AsObject().Equals(val) == false)
                        {
                            value0Attribute.ChangeFrom(this, val);
                        }

                        // A motor parameter in MULTI mode is shared by all configurations, so the
                        // other two slots receive the same value. For example, with CNF1 selected,
                        // editing a Cfg0Motor parameter routes to Cfg1Motor, which writes value1
                        // and then value0 and value2.
                        if (isMotorRelated && isGpOfMotorSupportsMultimotor == false && (isSingleMode == false))
                        {
                            if (value1Attribute.AsObject().Equals(val) == false)
                            {
                                value1Attribute.ChangeFrom(this, val);
                            }

                            if (value2Attribute.AsObject().Equals(val) == false)
                            {
                                value2Attribute.ChangeFrom(this, val);
                            }
                        }
                    }
                    else if (targetId == "Cfg1User" || targetId == "Cfg1Motor") // configuration 1
                    {
                        // Same scheme as configuration 0, with slot 1 as the primary target and
                        // slots 0 and 2 as the motor copies.
                        if (value1Attribute.AsObject().Equals(val) == false)
                        {
                            value1Attribute.ChangeFrom(this, val);
                        }

                        if (isMotorRelated && isGpOfMotorSupportsMultimotor == false && (isSingleMode == false))
                        {
                            if (value0Attribute.AsObject().Equals(val) == false)
                            {
                                value0Attribute.ChangeFrom(this, val);
                            }

                            if (value2Attribute.AsObject().Equals(val) == false)
                            {
                                value2Attribute.ChangeFrom(this, val);
                            }
                        }
                    }
                    else if (targetId == "Cfg2User" || targetId == "Cfg2Motor") // configuration 2
                    {
                        // Same scheme, with slot 2 as the primary target and slots 0 and 1 as the
                        // motor copies.
                        if (value2Attribute.AsObject().Equals(val) == false)
                        {
                            value2Attribute.ChangeFrom(this, val);
                        }

                        if (isMotorRelated && isGpOfMotorSupportsMultimotor == false && (isSingleMode == false))
                        {
                            if (value0Attribute.AsObject().Equals(val) == false)
                            {
                                value0Attribute.ChangeFrom(this, val);
                            }

                            if (value1Attribute.AsObject().Equals(val) == false)
                            {
                                value1Attribute.ChangeFrom(this, val);
                            }
                        }
                    }
                    else if (targetId == _GP_CONF_COMMON && (value0Attribute.AsObject().Equals(val) == false || value1Attribute.AsObject().Equals(val) == false || value2Attribute.AsObject().Equals(val) == false)) // configuration common
                    {
                        // Common parameters ignore the mode and the selector: all three slots
                        // receive the same value.
                        value0Attribute.ChangeFrom(this, val);
                        value1Attribute.ChangeFrom(this, val);
                        value2Attribute.ChangeFrom(this, val);
                    }
                }
            }
        }

        #endregion

        #region "Display Configuration Change Warning"

        /// <summary>
        /// Display change configuration warning on drive
        /// </summary>
        public void DisplayConfigurationChangeWarning()
        {
            //Read active configuration
            string cnf = activeConfAttribute.AsString();
            // confToSet is the CNFS selector text, and cnf is the currently active configuration
            // text.
            string confToSet = cnfsAttribute.AsString();

            // The warning starts enabled and is switched off below for an inactive configuration
            // or SINGLE mode.
            bool enableWarning = true;

            //Check whether one the configuration is inactive
            if (confToSet.Equals("NO") || cnf.Equals("NO"))
            {
                enableWarning = false;
            }

            //Check multimultiple configured but actually operating on single
            if (confModeAttribute.AsString() == "SINGLE")
            {
                enableWarning = false;
            }

            //check whether target configuration is different from active configuration
            if (!confToSet.Equals("NO") && confToSet != cnf)
            {
                // Whenever the selector names a configuration other than the active one, the
                // warning is switched back on, even in SINGLE mode. The selector's value is then
                // copied into the active attribute. For example, active CNF0 and selector CNF1
                // turn the warning on and make CNF1 active. The local cnf is not refreshed.
                enableWarning = true;
                activeConfAttribute.ChangeFrom(this, cnfsAttribute.AsObject());
            }

            //Display warning only whern device is communicating
            if ((this.m_IsConnected) && (!String.IsNullOrEmpty(confToSet)))
            {
                // The dialog appears only when connected with a non-empty selector. Offline, only
                // the active attribute update above takes effect.
                if (enableWarning)
                {
                    // The user-functions brick is looked up by its path and asked to show a
                    // screen-style information message with no buttons. The message has the
                    // resource title and a single line of text.
                    FunctionsManagerBrick ParameterUserFunctions = this.kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("ATV320#FunctionModule#FunctionModule.DD.UserFunctions");
                    MsgConf confMsg = new MsgConf(MsgIco.MSG_ICO_INFORMATION, MsgStyle.MSG_S_SCREEN, MsgBt.MSG_BT_NONE, Resources.ACTIVE_CONF_TITLE);
                    List<string> tabMsg = new List<string>();
                    tabMsg.Add(Resources.ActiveConfiguration);
                    ParameterUserFunctions.DisplayMessageDialogBox(confMsg, tabMsg);
                }
            }
        }

        #endregion

        #region "Set Active Configuration"

        /// <summary>
        /// Set active configuration
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="attribute">The attribute object</param>
        public void SetActiveConfiguration(object sender, IAttribute attribute)
        {
            // The provider is fetched again on every call and kept in the field, which also makes
            // it available to UpdateConfigurationMode.
            this.userPMProvider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATV320#FunctionModule#FunctionModule.CD.ParameterModel");
            if (this.userPMProvider != null)
            {
                IModel driveFunctionModel = this.userPMProvider.parameterManagerPort.GetModel("DEV#DriveFunctions");
                if (driveFunctionModel != null)
                {
                    conf0EnabledAttribute = driveFunctionModel.GetConfiguration("Configuration1Service").GetParameter("Status")
                                .GetAttribute("enabled");
                    conf1EnabledAttribute = driveFunctionModel.GetConfiguration("Configuration2Service").GetParameter("Status")
                                .GetAttribute("enabled");
                    conf2EnabledAttribute = driveFunctionModel.GetConfiguration("Configuration3Service").GetParameter("Status")
                                .GetAttribute("enabled");

                    // The "checked" attributes of the three configuration services mark which
                    // configuration is selected. The "enabled" attributes above control whether
                    // their entries can be used.
                    conf0StatusAttribute = driveFunctionModel.GetConfiguration("Configuration1Service").GetParameter("Status")
                                .GetAttribute("checked");
                    conf1StatusAttribute = driveFunctionModel.GetConfiguration("Configuration2Service").GetParameter("Status")
                                .GetAttribute("checked");
                    conf2StatusAttribute = driveFunctionModel.GetConfiguration("Configuration3Service").GetParameter("Status")
                                .GetAttribute("checked");
                    // This model lookup is chained without null checks, unlike the lookups of the
                    // three configuration services.
                    this.confSwitchEnabledAttribute = this.userPMProvider.parameterManagerPort.GetModel("DEV#DriveFunctions").GetConfiguration("ATV320MultiConfIdFunction").GetParameter("Status")
                            .GetAttribute("enabled");
                    // The target configuration is the text of the attribute whose change triggered
                    // this handler.
                    string targetConfiguration = attribute.AsString();
                    string currentActiveConfiguration = activeConfAttribute.AsString();
                    currentActiveConfiguration.ToUpperInvariant();
                    // If the multi-configuration function has no "enabled" attribute, nothing else
                    // in this method runs.
                    if (this.confSwitchEnabledAttribute != null)
                    {
                        // Disable the configuration checked event for soft decide
                        this.confSwitchEnabledAttribute.ChangeFrom(this, false);
                        // The switch runs only when all three checked attributes exist. The
                        // enabled-flag block after it runs regardless.
                        if (this.conf0StatusAttribute != null && this.conf1StatusAttribute != null && this.conf2StatusAttribute != null)
                            switch (targetConfiguration)
                            {
                                // Because && binds tighter than ||, activation happens when (no
                                // change is in progress and the active configuration is not NO) or
                                // the mode is not SINGLE. For example, in SINGLE mode with active
                                // configuration NO, nothing is activated, but the checked flags
                                // still move to CNF0.
                                case "CNF0":
                                    // If configuration confirmation is not required, or the drive is in multiple configuration mode
                                    if (!bConfigurationChangeInProgress && !currentActiveConfiguration.Equals("NO") || 
                                        confModeAttribute.AsString() != "SINGLE")
                                    {
                                        ActivateConfiguration(eMultiConfId.Conf0);
                                    }

                                    // The other two checked flags are cleared before the target's
                                    // flag is set.
                                    conf1StatusAttribute.ChangeFrom(this, false);
                                    conf2StatusAttribute.ChangeFrom(this, false);
                                    conf0StatusAttribute.ChangeFrom(this, true);
                                    break;

                                case "CNF1":
                                    // If configuration confirmation is not required, or the drive is in multiple configuration mode
                                    if (!bConfigurationChangeInProgress && !currentActiveConfiguration.Equals("NO") || 
                                        confModeAttribute.AsString() != "SINGLE")
                                    {
                                        ActivateConfiguration(eMultiConfId.Conf1);
                                    }

                                    conf0StatusAttribute.ChangeFrom(this, false);
                                    conf2StatusAttribute.ChangeFrom(this, false);
                                    conf1StatusAttribute.ChangeFrom(this, true);
                                    break;

                                case "CNF2":
                                    // If configuration confirmation is not required, or the drive is in multiple configuration mode
                                    if (!bConfigurationChangeInProgress && !currentActiveConfiguration.Equals("NO") || 
                                        confModeAttribute.AsString() != "SINGLE")
                                    {
                                        ActivateConfiguration(eMultiConfId.Conf2);
                                    }

                                    conf0StatusAttribute.ChangeFrom(this, false);
                                    conf1StatusAttribute.ChangeFrom(this, false);
                                    conf2StatusAttribute.ChangeFrom(this, true);
                                    break;

                                case "NO":
                                    // Selecting NO in SINGLE mode writes index 1 back into the
                                    // same attribute that triggered this call. In other modes, NO
                                    // changes nothing here.
                                    if (confModeAttribute.AsString() == "SINGLE")
                                    {
                                        attribute.ChangeFrom(this, 1);
                                    }
                                    break;
                            }
                        // to show the parameter selection/popup menu option in ParameterManagement
                        if (this.conf0EnabledAttribute != null && this.conf1EnabledAttribute != null && this.conf2EnabledAttribute != null)
                        {
                            // Offline in a multi mode, all three entries are enabled if any reads
                            // False. Online, all three are disabled if any reads True. Offline in
                            // SINGLE mode, they are left as they are here.
                            if (this.m_IsConnected == false)
                            {
                                if (this.confModeAttribute.AsString() != "SINGLE" &&
                                    (this.conf0EnabledAttribute.AsString() == "False" || this.conf1EnabledAttribute.AsString() == "False" || 
                                    this.conf2EnabledAttribute.AsString() == "False"))
                                {
                                    this.conf0EnabledAttribute.ChangeFrom(this, true);
                                    this.conf1EnabledAttribute.ChangeFrom(this, true);
                                    this.conf2EnabledAttribute.ChangeFrom(this, true);
                                }
                            }
                            else if (this.m_IsConnected == true)
                            {
                                if(this.conf0EnabledAttribute.AsString()=="True" || this.conf1EnabledAttribute.AsString() == "True" || 
                                    this.conf2EnabledAttribute.AsString() == "True")
                                {
                                    this.conf0EnabledAttribute.ChangeFrom(this, false);
                                    this.conf1EnabledAttribute.ChangeFrom(this, false);
                                    this.conf2EnabledAttribute.ChangeFrom(this, false);
                                }
                            }
                        }
                        // Enable again the configuration checked event
                        this.confSwitchEnabledAttribute.ChangeFrom(this, true);
                    }
                }
            }
        }

        #endregion


        #region "GetBooleanConnexionAttribute"

        /// <summary>
        /// Gets the BooleanConnexionAttribute
        /// </summary>
        /// <param name="ATTRIBUTE_CONNEXION_PATH">The attribute path.</param>
        /// <returns>return true or false</returns>
        private bool GetBooleanConnexionAttribute(string ATTRIBUTE_CONNEXION_PATH)
        {
            // The result is true only when the connexion attribute's text equals the online
            // enumeration text. It is false when that field is null.
            bool physicalConnexion = false;

            if (connexionAttribute != null)
            {
                physicalConnexion = (connexionAttribute.AsString() == ATTRIBUTE_ENUM_ONLINE);                    
            }
            return physicalConnexion;
        }

        #endregion

        #region "Model"

        #region "Parameter User FS Value Changed"

        /// <summary>
        /// Parameters the user fsvalue changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="attribute">The attribute.</param>
        protected virtual void ParameterUserFSValueChanged(object sender, IAttribute attribute)
        {
            //Check if the attribute theated is an attribute of a parameter
            IParameter parameter = null;
            // Events whose attribute does not belong to a parameter are ignored.
            IParameter tempParam = attribute.Parent as IParameter;
            if (tempParam != null)
            {
                parameter = tempParam;

                //Identify the configuration of the parameter
                IConfiguration configuration = null;
                IConfiguration tempConf = parameter.Parent as IConfiguration;
                if (tempConf != null)
                {
                    configuration = tempConf;
                }
                // A parameter outside any configuration passes a null configuration Id to
                // GetGpForConfig.
                string configId = configuration != null ? configuration.Id : null;
                ATV320ParametersManagerBrick.struct_GP GpParam = this.GetGpForConfig(configId);

                //Get the mnemo concerned by the event
                string sMnemo = parameter.Id;

                // When a group is found, the mnemonic must be a key of its dictionary, or the
                // indexer below throws KeyNotFoundException.
                if (GpParam != null)
                {
                    //Get the interpreter
                    IATV320Interpreter ps3Interpreter = GpParam.ps3Interpreter;

                    //update Displayed FactoryValue when udpate UserFS value
                    this.UpdateParameterDisplayFactoryValueAttribute(sender, sMnemo, parameter, ps3Interpreter);

                    //update the value property of all other parameters displaying this DisplayedFactoryValue 
                    this.UpdateParameterValueProperty(GpParam.dicoParamByMnemo[sMnemo]);
                }
            }
        }

        #endregion

        #region "Update Parameter Display FactoryValue Attribute"

        /// <summary>
        /// Updates the parameter display factory value attribute.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sMnemo">The mnemo.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="ps3Interpreter">The ps3 interpreter.</param>
        protected virtual void UpdateParameterDisplayFactoryValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            // Without a displayed factory value attribute nothing is done. When that attribute
            // exists, the user factory value attribute must exist too.
            IExtendedAttribute displayedFactoryValueAttribute = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_FACTORYVALUE);
            IAttribute userFSValueAttribute = parameter.GetAttribute(_ATTRIBUTE_USERFSVALUE);

            if (displayedFactoryValueAttribute != null)
            {
                // For enumeration and string types, the displayed text of the user value is
                // copied, and only when it differs from the current text.
                if (userFSValueAttribute.DataType is IEnumDerivedType || userFSValueAttribute.DataType is StringType)
                {
                    string newDisplayedFactoryValue = userFSValueAttribute.AsDisplayedValue();
                    if (!newDisplayedFactoryValue.Equals(displayedFactoryValueAttribute.AsString()))
                        displayedFactoryValueAttribute.ChangeFromString(sender, newDisplayedFactoryValue);
                }
                else
                {
                    // For numeric types, the user value is converted with the invariant culture.
                    // Under CGTY "OEM", the interpreter renders that user value. Under "CUS", it
                    // renders the parameter's default value instead.
                    int userValue = Convert.ToInt32(userFSValueAttribute.AsObject(), CultureInfo.InvariantCulture);
                    String displayedValue = null;

                    if (cgtyAttribute.AsString() == "OEM")
                    {
                        displayedValue = ps3Interpreter.GetParameterDisplayedValue(sMnemo, userValue);
                    }
                    else if (cgtyAttribute.AsString() == "CUS")
                    {
                        displayedValue = ps3Interpreter.GetParameterDisplayedDefaultValue(sMnemo);
                    }
                    displayedFactoryValueAttribute.ChangeFromString(sender, displayedValue);
                }
            }
        }

        #endregion

        #region "Update Parameters"

        /// <summary>
        /// Updates the parameters.
        /// </summary>
        protected virtual void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate, ATV320ParametersManagerBrick.struct_GP gp)
        {
            // When consistency is disabled the whole list is ignored. Otherwise each mnemonic is
            // updated in list order.
            if (this.bConsistencyEnabled)
            {

                foreach (string sMnemo in listParamsMnemoToUpdate)
                {
                    this.UpdateParameter(sender, sMnemo, gp);
                }
            }
        }

        #endregion

        /// <summary>
        /// To get the paramter value
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <param name="attribute"></param>
        /// <param name="ps3Interpreter"></param>
        /// <returns></returns>
        protected int GetParameterValue(string sMnemo, IAttribute attribute, IATV320Interpreter ps3Interpreter)
        {
            // The parameter kind comes from the interpreter, not from the attribute's data type.
            // The attribute type only decides below whether a list-like value is read.
            Parameter.enumType eParamType = ps3Interpreter.getParameterType(sMnemo);
            //to set brh [0-2] bits
            if (BRHBits.Contains(sMnemo)) return 0;
            // BRH bit mnemonics return 0 before any value is read.
            int retValue;
            // For unknown types, and for enum-like types whose attribute is not enum or mixed, val
            // stays a bare object. Its text is not numeric, so TryParse fails and 0 is returned.
            object val = new object();
            switch (eParamType)
            {
                case Parameter.enumType.NUMERICAL_TYPE:
                case Parameter.enumType.REGISTER_TYPE:
                    val = attribute.AsObject();
                    break;

                case Parameter.enumType.LIST_TYPE:
                case Parameter.enumType.MIXED_TYPE:
                case Parameter.enumType.MULTIPLE_LIST_TYPE:
                    if (attribute.DataType is AbstractEnumType || attribute.DataType is AbstractMixedType)
                    {
                        val = attribute.AsObject();
                    }
                    break;

                case Parameter.enumType.UNKNOWN_TYPE:
                    break;
            }

            // TryParse leaves retValue at 0 when parsing fails. For example, a numeric attribute
            // holding 12.5 gives the text "12.5", which is not an integer, so 0 is returned.
            Int32.TryParse(val.ToString(), out retValue);

            return retValue;
        }

        /// <summary>
        /// Check parameter 
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        public bool IsMixedTypeParameter(string sMnemo)
        {
            bool mixedTypeParameter = false;
            // The active group's interpreter is used here, while IsParameterSigned below uses the
            // RAM group and falls back to false when that group or its interpreter is missing.
            if (this.ActiveGP.ps3Interpreter.getParameterType(sMnemo) == Parameter.enumType.MIXED_TYPE)
            {
                mixedTypeParameter = true;
            }
            return mixedTypeParameter;
        }

        /// <summary>
        /// To check parameter is signed or not
        /// </summary>
        /// <param name="mnemo"></param>
        /// <returns></returns>
        public bool IsParameterSigned(string mnemo)
        {
            bool result = false;
            if (this.GpOfRAM != null && this.GpOfRAM.ps3Interpreter != null)
            {
                result = this.GpOfRAM.ps3Interpreter.IsParameterSigned(mnemo);
            }
            return result;
        }

        #endregion

        #region "Update Parameter"

        /// <summary>
        /// Updates the parameter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sMnemo">The mnemo.</param>
        /// <param name="gp">The gp.</param>
        protected virtual void UpdateParameter(object sender, string sMnemo, ATV320ParametersManagerBrick.struct_GP gp)
        {
            // BRH bit mnemonics take a short path: they get only flags and a displayed value
            // refresh, and skip the type dispatch and factory steps. A bit missing from the
            // group's dictionary is not updated at all.
            IParameter paramBRHBit = null;
            //for BCI start bit
            if (BRHBits.Contains(sMnemo))
            {
                if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out paramBRHBit))
                {
                    this.UpdateParameterValueProperty(paramBRHBit);
                    this.UpdateParameterDisplayedValueAttribute(this, sMnemo, paramBRHBit, gp.ps3Interpreter);
                }
                return;
            }

            // Each parameter kind is routed to its own updater. The updaters themselves skip
            // mnemonics that are absent from the group.
            switch (gp.ps3Interpreter.getParameterType(sMnemo))
            {
                case Parameter.enumType.NUMERICAL_TYPE: // For all other elements
                    this.UpdateSimpleParameterAttributes(sender, sMnemo, gp);
                    break;

                case Parameter.enumType.LIST_TYPE:
                    this.UpdateEnumerateParameterAttributes(sender, sMnemo, gp);
                    break;

                case Parameter.enumType.REGISTER_TYPE:
                    this.UpdateRegisterParameterAttribute(sender, sMnemo, gp);
                    break;

                case Parameter.enumType.MIXED_TYPE:
                    this.UpdateMixedParameterAttributes(sender, sMnemo, gp);
                    break;

                case Parameter.enumType.MULTIPLE_LIST_TYPE:
                    this.UpdateMultiListParameterAttribute(sender, sMnemo, gp);
                    break;

                // Unknown parameters have no attributes to update by type.
                case Parameter.enumType.UNKNOWN_TYPE:
                    break;
            }


            // Gating state is re-evaluated after any update of a mnemonic known to this group.
            if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                this.UpdateReadOnlyPropertyOfParameters();
            }

            //update factoryValue Attributes of Rom and all opened configuration
            if (this.isInPretreatmentsMode && gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                // While a configuration is loading, factory values are neither recomputed nor
                // copied, but the displayed factory value is still refreshed below.
                if (!this.bAConfIsLoading)
                {
                    this.UpdateParameterFactoryValueAttribute(sender, sMnemo, gp.dicoParamByMnemo[sMnemo], gp.ps3Interpreter);
                    // The copier is reset before use so that only the FactoryValue and user
                    // factory value pair is copied. The parameter is copied onto itself only when
                    // the first device configuration exists.
                    modelCopier.Reset();
                    modelCopier.AddAttributeToCopy("FactoryValue", _ATTRIBUTE_USERFSVALUE);
                    if (this.deviceModel.GetConfiguration(_DEVICE_CONFIG[0]) != null)
                    {
                        modelCopier.CopyParameter(gp.dicoParamByMnemo[sMnemo], gp.dicoParamByMnemo[sMnemo]);
                    }
                }

                this.UpdateParameterDisplayFactoryValueAttribute(sender, sMnemo, gp.dicoParamByMnemo[sMnemo], gp.ps3Interpreter);
            }

            //For BRH bits(0-2) it will automatically change the value to newly selected value to display 
            if (sMnemo == BrhParameter && gp.dicoParamByMnemo.TryGetValue(sMnemo, out paramBRHBit))
            {
                // Editing the BRH parameter itself re-derives its bit parameters from the new
                // value.
                UpdateBRHBits(sMnemo, gp, paramBRHBit);
            }
        }

        #region "Update BRH Bits"

        /// <summary>
        /// Update the 0-2 bits according to the value of the modified parameter.
        /// </summary>
        /// <param name="sMnemo">The mnemo.</param>
        /// <param name="gp">Group of parameters.</param>
        /// <param name="parameter">The parameter which is modified.</param>
        private void UpdateBRHBits(string sMnemo, ATV320ParametersManagerBrick.struct_GP gp, IParameter parameter)
        {
            // The value text is parsed as an int, written in binary, left-padded to 16 digits and
            // reversed, so array index i holds bit i. For example, 5 gives "101", padded to
            // "0000000000000101"; reversed, bits 0 and 2 are '1' and bit 1 is '0'.
            if (sMnemo == BrhParameter)
            {
                IParameter paramBRHBits = null;
                // Get value of parameter in binary
                char[] brhValInBinary =
                    Convert.ToString(Convert.ToInt32(
                        parameter.GetAttribute(ATV320ParametersManagerBrick._ATTRIBUTE_VALUE).AsString()), 2).PadLeft(16,
                        '0').ToCharArray();
                Array.Reverse(brhValInBinary);
                string sMnemoBits = BrhParameter;

                // Bits 2 down to 0 are looked up as the BRH mnemonic followed by the digit.
                // Missing bit parameters, or bits without both attributes, are skipped.
                for (int i = 2; i >= 0; i--)
                {
                    if (gp.dicoParamByMnemo.TryGetValue(sMnemoBits + i, out paramBRHBits))
                    {
                        IExtendedAttribute valueAttribute =
                            paramBRHBits.GetAttribute(ATV320ParametersManagerBrick._ATTRIBUTE_VALUE);

                        IExtendedAttribute valueDisplayedAttribute =
                            paramBRHBits.GetAttribute(ATV320ParametersManagerBrick._ATTRIBUTE_DISPLAYED_VALUE);

                        if (valueAttribute != null && valueDisplayedAttribute != null)
                        {
                            // Each bit is written as the text "1" or "0" to both the value and the
                            // displayed value, and then its modified flags are refreshed.
                            valueAttribute.ChangeFrom(this, brhValInBinary[i].ToString());
                            valueDisplayedAttribute.ChangeFrom(this, brhValInBinary[i].ToString());

                            this.UpdateParameterValueProperty(paramBRHBits);
                        }
                    }
                }
            }
        }

        #endregion

        #region "Update ReadOnly Property Of Parameters"

        /// <summary>
        /// Updates the gating off state from the motor run and current injection status.
        /// </summary>
        public virtual void UpdateReadOnlyPropertyOfParameters()
        {
            // Gating off is true while the motor runs or current injection is active. It is
            // evaluated only when a system device is present, and the field is written only when
            // the result changes.
            if (this.systemDevice != null)
            {
                bool motorRunStatus = motorRunStatusAttribute.AsBoolean();
                bool currentInjection = currentInjectionStatusAttribute.AsBoolean();
                if (this.gatingOffActivated != (motorRunStatus || currentInjection))
                {
                    this.gatingOffActivated = motorRunStatus || currentInjection;
                }
            }
        }
        #endregion

        #region "Update Parameter Value Property"
        /// <summary>
        /// Updates the parameter value property.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public virtual void UpdateParameterValueProperty(IParameter param)
        {
            // A null parameter is ignored.
            if (param == null) return;
            // The value attribute must exist, or the code below throws. The displayed value and
            // user factory value attributes are optional.
            IExtendedAttribute valueAttribute = param.GetAttribute(_ATTRIBUTE_VALUE);
            IExtendedAttribute displayedValueAttribute = param.GetAttribute(_ATTRIBUTE_DISPLAYED_VALUE);
            IExtendedAttribute userFSValueAttribute = param.GetAttribute(_ATTRIBUTE_USERFSVALUE);

            // The value attribute must carry the modified-FS property, because it is used without
            // a null check.
            IAttribute propertyModifiedAttribute = valueAttribute.GetProperty(_PROPERTY_MODIFIEDFS);

            // A parameter counts as modified from factory settings when its value text differs
            // from the user factory value text; without a user factory value it does not. The
            // same flag is mirrored on the displayed value.
            if (userFSValueAttribute != null && valueAttribute.AsString() != userFSValueAttribute.AsString())
            {
                propertyModifiedAttribute.ChangeFrom(this, true);
                if (displayedValueAttribute != null)
                {
                    propertyModifiedAttribute = displayedValueAttribute.GetProperty(_PROPERTY_MODIFIEDFS);
                    propertyModifiedAttribute.ChangeFrom(this, true);
                }
            }
            else
            {
                propertyModifiedAttribute.ChangeFrom(this, false);
                if (displayedValueAttribute != null)
                {
                    propertyModifiedAttribute = displayedValueAttribute.GetProperty(_PROPERTY_MODIFIEDFS);
                    propertyModifiedAttribute.ChangeFrom(this, false);
                }
            }

            IAttribute propertyModifiedSaveAttribute = valueAttribute.GetProperty(_PROPERTY_MODIFIEDSAVE);
            // The modified-since-save flag is set to true on every call, so any refresh marks the
            // parameter as changed since the last save. ResetModifiedSaveProperty is what clears
            // it.
            propertyModifiedSaveAttribute.ChangeFrom(this, true);
            if (displayedValueAttribute != null)
            {
                IAttribute propertyModifiedSaveDisplayedAttribute = displayedValueAttribute.GetProperty(_PROPERTY_MODIFIEDSAVE);
                propertyModifiedSaveDisplayedAttribute.ChangeFrom(this, true);
            }
        }

        public virtual void ResetModifiedSaveProperty(IParameter param)
        {
            // Clears the modified-since-save flag on both the value and the displayed value.
            // Missing attributes or properties are skipped one by one.
            IExtendedAttribute valueAttribute = param.GetAttribute(_ATTRIBUTE_VALUE);
            IExtendedAttribute displayedValueAttribute = param.GetAttribute(_ATTRIBUTE_DISPLAYED_VALUE);

            IAttribute propertyModifiedSaveAttribute = null;
            if (valueAttribute != null)
            {
                propertyModifiedSaveAttribute = valueAttribute.GetProperty(_PROPERTY_MODIFIEDSAVE);
                if (propertyModifiedSaveAttribute != null)
                {
                    propertyModifiedSaveAttribute.ChangeFrom(this, false);
                }
            }

            if (displayedValueAttribute != null)
            {
                propertyModifiedSaveAttribute = displayedValueAttribute.GetProperty(_PROPERTY_MODIFIEDSAVE);
                if (propertyModifiedSaveAttribute != null)
                {
                    propertyModifiedSaveAttribute.ChangeFrom(this, false);
                }
            }
        }


        #endregion

        #region "Update Parameter Attributes"

        #region "Update Simple Parameter Attributes"

        /// <summary>
        /// Updates the simple parameter attributes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sMnemo">The mnemo.</param>
        /// <param name="gp">The gp.</param>
        protected virtual void UpdateSimpleParameterAttributes(object sender, string sMnemo, ATV320ParametersManagerBrick.struct_GP gp)
        {
            // Parameters absent from the group are skipped. The unit is always refreshed. RPI
            // always gets the full refresh, but any other monitored parameter gets only its unit.
            if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                IParameter param = gp.dicoParamByMnemo[sMnemo];

                this.UpdateParameterUnit(sender, sMnemo, param, gp.ps3Interpreter);
                if (sMnemo.Equals("RPI") == true || !monitoredParameters.Contains(sMnemo))
                {
                    // Minimum, maximum and range are refreshed before the factory, value and
                    // displayed attributes, followed by the displayed minimum and maximum.
                    this.UpdateSimpleParameterMinValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateSimpleParameterMaxValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateSimpleParameterAttributeRange(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterFactoryValueAttributes(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterDisplayedValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterDisplayedMinValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterDisplayedMaxValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                }
            }
        }

        #endregion

        #region "Update Enumerate Parameter Attributes"

        /// <summary>
        /// Updates the enumerate parameter attributes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sMnemo">The mnemo.</param>
        /// <param name="gp">The gp.</param>
        protected virtual void UpdateEnumerateParameterAttributes(object sender, string sMnemo, ATV320ParametersManagerBrick.struct_GP gp)
        {
            // A monitored enumeration gets only its unit. Others also get their range, factory
            // values, value and displayed value, in that order.
            if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                IParameter param = gp.dicoParamByMnemo[sMnemo];
                this.UpdateParameterUnit(sender, sMnemo, param, gp.ps3Interpreter);
                if (!monitoredParameters.Contains(sMnemo))
                {
                    this.UpdateEnumParameterAttributeRange(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterFactoryValueAttributes(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterDisplayedValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                }
            }
        }

        #endregion

        #region "Update Multilist Parameter Attributes"

        /// <summary>
        /// Updates the multi list parameter attribute.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="sMnemo">The mnemo.</param>
        /// <param name="gp">The gp.</param>
        protected virtual void UpdateMultiListParameterAttribute(object sender, string sMnemo, ATV320ParametersManagerBrick.struct_GP gp)
        {
            // A multi-list has no range or factory step here: only the unit, plus the value and
            // displayed value for parameters that are not monitored.
            if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                IParameter param = gp.dicoParamByMnemo[sMnemo];
                this.UpdateParameterUnit(sender, sMnemo, param, gp.ps3Interpreter);
                if (!monitoredParameters.Contains(sMnemo))
                {
                    this.UpdateParameterValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                    this.UpdateParameterDisplayedValueAttribute(sender, sMnemo, param, gp.ps3Interpreter);
                }
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
