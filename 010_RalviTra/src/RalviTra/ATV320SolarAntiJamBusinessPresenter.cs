using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using GUILibraryInterfaces.UIPresenter;
using ArchitectureLayer.Services;
using PritaRia;
using GUIDeviceLibrary.SafetyPopup;
using DD.FM;
using DD.FM.Architecture;
using DD.FM.Architecture.SafetyParams;
using DD.SysDev.Architecture;
using DriveTransportTypes;
using eType = RalviTra.DriveTransportTypes.eType;
using eReadWriteParam = RalviTra.DriveTransportTypes.eReadWriteParam;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ATV320SolarAntiJamHMI;
using System.Text.RegularExpressions;

namespace RalviTra
{
    /// <summary>
    /// Presenter for handling the business logic of ATV320SolarAntiJamHMI.
    /// </summary>
    public class ATV320SolarAntiJamBusinessPresenter : FunctionalBusinessPresenter
    {
        #region Fields

        protected const string SynchronizedYes = "YES";

        private const string FunctionsManagerBrickPath = @"FunctionModule#FunctionModule.DD.UserFunctions";
        private const string SafetyWarningDialogId = "SafetyWarningDialogId";
        protected const string ParameterManagerBrickPath = @"ATV320#DEV#Drive#DeviceModule.CD.ParameterModel";
        protected const string DeviceBrickPath = @"DEV#Drive#DeviceModule.DD.Device";
        private const string SynchronizedParameterPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        public const string ExtraDataPath = @"SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string ParamSelectionDialogId = @"ParameterSelectionDialogBox";
        private IConfiguration switchingConfiguration;
        public const string IsEditingAttribuePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing";
        public const string InFaultAttributePath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#InFault|ATB#value";
        public const string MotorRunningAttributePath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";
        public const string CmdPnlActiveAttributePath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#CmdPnlActive|ATB#value";
        public const string SystemDevicePath = @"SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private IAttribute activeAntiJamAttribute;
        private IAttribute activeTab;

        /// <summary>
        /// Configuration the controls are linked to
        /// </summary>
        protected IConfiguration LinkedConfiguration;

        public IAttribute ap25Attribute;

        /// <summary>
        /// This dictionary contains all high level short labels defined for Settings.
        /// This labels will be appended to the each parameter when user moves mouse on them.
        /// Sample label: Settings • Start-Up • AT-1
        /// </summary>
        public Dictionary<int, string> SettingParameterShortLabels { get; private set; }

        /// <summary>
        /// Mapping betwen SxyZ control names and corresponding Dxx control names.
        /// </summary>
        private Dictionary<string, string> switchingParametersADxxMapping = new Dictionary<string, string>();

        /// <summary>
        /// This class is used to extract the details from the identifier of switching parameters.
        /// This logic depends o the naming convention used for switching parameters.
        /// e.g: For AD01_Set1 switching parameter (i.e a configuration of switching parameter) will be 
        /// AD01_SwitchingParameter. These extracted details are used for the linking.
        /// </summary>
        private class SwitchingParameterDetails
        {
            /// <summary>
            /// For example, "AD01_SwitchingParameter_Set2" gives the name "AD01_SwitchingParameter"
            /// and set number 2.
            /// </summary>
            private const string SwitchingParameterNamePattern = @"(?<SwitchingParameterName>\w*_SwitchingParameter)_Set(?<SetNumber>\d*)";
            private static readonly Regex SwitchingParameterRegex;

            static SwitchingParameterDetails()
            {
                SwitchingParameterRegex = new Regex(SwitchingParameterNamePattern, RegexOptions.Compiled);
            }

            /// <summary>
            /// A null or empty id leaves ControlName null.
            /// </summary>
            public SwitchingParameterDetails(string controlId)
            {
                if (string.IsNullOrEmpty(controlId))
                {
                    return;
                }

                // If the id does not match the pattern, both groups are empty. ControlName is then
                // empty and ActiveSet keeps its default, so the mapping lookup in
                // WriteEditModeValueSet misses and nothing is written.
                Match regexMatch = SwitchingParameterRegex.Match(controlId);

                int setNumber;
                if (int.TryParse(regexMatch.Groups[@"SetNumber"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out setNumber))
                {
                    this.ActiveSet = (ParameterSet)setNumber;
                }

                //Ex: Type_SwitchingParameter
                this.ControlName = regexMatch.Groups[@"SwitchingParameterName"].Value;
            }

            public string ControlName { get; private set; }

            public ParameterSet ActiveSet { get; private set; }
        }

        /// <summary>
        /// This object will hold the parameter code and corresponding control info
        /// Sketch set control's info 
        /// </summary>
        protected Dictionary<string, SketchViewSetControlInfo> SketchviewSetControlsInfo;

        /// <summary>
        /// Contains all safety messages linked with this device
        /// </summary>
        protected SafetyMessages _safetyMessages;

        /// <summary>
        /// Configuration pointing on Devices.RAM
        /// </summary>
        protected IConfiguration ramConfiguration;

        #endregion

        #region ErrPopUp

        /// <summary>
        /// Writes a parameter to Device in direct connection (Having Device peer table structure).
        /// </summary>
        /// <param name="mbAddress">Modbus Address of parameter that need to be written.</param>
        /// <param name="writeValue">Value that need to be written.</param>
        private bool WriteParameterToDrive(ushort mbAddress, ushort writeValue)
        {
            Dictionary<ushort, WriteParamArgs> writeParameters = new Dictionary<ushort, WriteParamArgs>();
            // Every direct write is sent as a single 16-bit value.
            eType type = eType.Num16;
            writeParameters.Add(mbAddress, new WriteParamArgs { type = type, value = writeValue });

            object[] arguments = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons", new object[] { writeParameters });

            //First element contains a boolean that indicates the correctness of the reading, test it.
            bool ret = false;
            // The service reply is expected to be a two-element array: an overall success flag and
            // one status per written register. Any other shape counts as failure.
            if (arguments != null && arguments.Length == 2 && arguments[0] is bool && arguments[1] is eReadWriteParam[])
            {
                eReadWriteParam[] errors = (eReadWriteParam[])arguments[1];
                ret = (bool)arguments[0];

                // With exactly one register written, the result also needs its status to be
                // Param_OK. A status array of any other length leaves the overall flag alone.
                if (errors.Length == 1)
                {
                    bool success = errors[0] == eReadWriteParam.Param_OK;
                    ret &= success;
                }
            }
            return ret;
        }
        #endregion ErrPopUp

        #region Properties/private members

        protected UInt32EnumAttribute SynchronizedAttribute;
        protected bool Online
        {
            get { return SynchronizedAttribute != null && string.Equals(SynchronizedAttribute.AsString(), SynchronizedYes); }
        }

        #endregion

        #region Private Properties

        protected IAttribute MotorRunningAttribute;
        protected IAttribute CmdPnlActiveAttribute;
        protected IAttribute forcedLocalAttribute;
        protected IAttribute IsFaultAttribute;
        protected IAttribute HmisAttribute;
        protected IAttribute ForcedLocalAttribute;
        protected IAttribute isEditingAttr;

        #endregion

        #region Attributenames/suffix

        /// <summary>
        /// List of attribute names
        /// </summary>
        protected static class AttributeNames
        {
            public const string Value = @"Value";
            public const string Editing = @"editing";
            public const string LongLabel = @"LongLabel";
            public const string ReadOnly = @"ReadOnly";
            public const string FactoryValue = @"FactoryValue";
            public const string ShortLabel = @"ShortLabel";
            public const string RangeChanged = @"RangeChanged";
            public const string DecimalNumber = @"DecimalNb";
            public const string ModbusAddress = @"mbAddress";
            public const string ModifiedFs = @"ModifiedFS";
            public const string ModifiedCv = @"ModifiedCV";
            public const string ParameterVisible = "ParameterVisible";
            public const string MinValue = @"MinValue";
            public const string MaxValue = @"MaxValue";
            public const string ParameterDecimalPlaces = @"ParameterDecimalPlaces";
            public const string ParameterMandatory = @"ParameterMandatory";
            public const string WarningMessage = @"WarningMessage";
            public const string InfoMessage = @"InfoMessage";
            public const string TooltipMessageID = @"MessageID";

            public static string WarningMessageID { get; internal set; }
        }

        /// <summary>
        /// This list contains all suffixes that are added to sketchview control id
        /// </summary>
        protected static class AttributeSuffix
        {
            public const string RangeChanged = "_Range";
            public const string ReadOnly = "_ReadOnly";
            public const string ParameterVisible = "_ParameterVisible";
            public const string DecimalNumber = "_DecimalNumber";
            public const string ModifiedFs = "_ModifiedFs";
            public const string ModifiedCv = "_ModifiedCv";
            public const string UnitLabel = "UnitLabel";
            public const string ParameterMandatory = "_ParameterMandatory";
            public const string MandatoryMessageValue = "_MessageID";
            public const string TooltipMessageValue = "_ToolTipMessageID";
            public const string InfoMessage = "_InfoMessage";
            public const string DisplayedValue = @"_DisplayedValue";
        }

        /// <summary>
        /// Services of sender
        /// </summary>
        protected static class ServiceIds
        {
            public const string WriteSyncParameter = "WriteSynchronizedParameter";
            public const string ParametersManager = "ParametersManagerServices";
            public const string AutotuneLauncher = "AutotuneLauncher";
        }
        #endregion

        #region Application Methods

        /// <summary>
        /// This method writes the edited value of the displayed control
        /// </summary>
        /// <param name="controlInfo">Sketch view control info</param> 
        /// <param name="forceWrite">False by default</param> 
        /// <param name="isWritable">False if state is other than setup</param> 
        /// <returns>Decimal value that is written in string format</returns>
        public virtual object WriteEditModeValue(SketchViewSetControlInfo controlInfo, bool forceWrite, bool isWritable)
        {
            if (controlInfo == null)
            {
                return null;
            }
            var attrEditing = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, @"Value");

            if (controlInfo.ValueControlType == ValueControlType.IpAddress && attrEditing == null)
            {
                return WriteIPAddressEditModeValue(controlInfo, forceWrite, isWritable);
            }
            else if (attrEditing != null)
            {
                var value = Convert.ToString(controlInfo.Value, CultureInfo.InvariantCulture);
                if (controlInfo.ValueControlType == ValueControlType.Numeric)
                {
                    // A mixed attribute can hold either a number or a text code, so the unit is
                    // stripped only when what remains parses as a decimal. Text such as an enum
                    // label is kept whole.
                    if (attrEditing is AbstractMixedAttribute)
                    {
                        string tempValue = value;
                        tempValue = tempValue.GetValueWithoutUnit();
                        decimal decValue;
                        if (decimal.TryParse(tempValue, out decValue))
                        {
                            value = tempValue;
                        }
                    }
                    else
                    {
                        value = value.GetValueWithoutUnit();
                    }
                }

                IAttribute attrIsEditing = GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Editing);
                // The editing flag is raised only when the edit is writable and not part of an
                // apply or discard, so those two paths never open an edit session.
                if (this.Online && attrIsEditing != null && attrIsEditing.AsBoolean() && !this._isApplyDiscard && isWritable)
                {
                    attrIsEditing.ChangeFrom(this, false);
                    // Toggling the editing flag off and back on while online makes the edit start
                    // fresh, so a write already in progress is closed before the new one begins.
                    attrIsEditing.ChangeFrom(this, true);
                }
                if (((attrIsEditing != null) && !attrIsEditing.AsBoolean()) && !this._isApplyDiscard && isWritable)
                {
                    attrIsEditing.ChangeFrom(this, true);
                }

                string valueInDevice = string.Empty;
                object[] devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedData, attrEditing);
                if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                {
                    valueInDevice = devicevalue[0].ToString();
                }

                // This forces a write of a value that already equals the embedded value. It only
                // runs when forceWrite is true and the device brick offers the synchronous write
                // service; otherwise the displayed-to-embedded service below handles the value.
                if (isWritable && !string.IsNullOrEmpty(valueInDevice) && forceWrite != false && string.Equals(valueInDevice, value) && _deviceBrick.SynchronousServiceExists(ServiceIds.WriteSyncParameter))
                {
                    devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.WriteSyncParameter, (IServiceOwner)_deviceBrick, (attrEditing.Parent as IParameter));
                }
                else if (this._isApplyDiscard && this.Online)
                {
                    if (controlInfo.ValueControlType == ValueControlType.Numeric)
                    {
                        string rawValue = GetRawValueFromEditModeValue(value, controlInfo.ParameterCode);
                        if (!string.IsNullOrEmpty(rawValue))
                        {
                            value = rawValue;
                        }
                    }
                    attrEditing.ChangeFromDisplayedString(this, value);
                }
                else
                {
                    devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.SetDisplayedValueToEmbedded, attrEditing, value);
                }

                if (controlInfo.ValueControlType == ValueControlType.Numeric)
                {
                    //Check whether the edited value is in the range, we can set flag now false
                    if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                    {
                        bool isWritten;
                        if (Boolean.TryParse(Convert.ToString(devicevalue[0], CultureInfo.CurrentCulture), out isWritten))
                        {
                            if (!isWritten)
                            {
                                CheckIfNumericValueWithinRange(controlInfo, value, attrEditing);
                            }
                        }
                    }
                }
                // The editing flag is cleared after the write, except during apply or discard,
                // where it was never raised here.
                if (attrIsEditing != null && !this._isApplyDiscard)
                {
                    attrIsEditing.ChangeFrom(this, false);
                }

                // The displayed value is read back after the write, so the control shows what the
                // model actually holds rather than what the user typed. For example, typed text
                // that was clamped or rounded comes back changed.
                devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDisplayedValue, attrEditing);

                // return the value that is written, which will be updated into the text content of control
                if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                {
                    return devicevalue[0];
                }
            }

            return null;
        }

        public object WriteEditModeValueSet(SketchViewSetControlInfo controlInfo, bool forceWrite)
        {
            if (controlInfo != null)
            {
                // The control id holds both the switching parameter name and the set number. The
                // name maps to the Dxx control, and the set number picks which SxyZ control
                // receives the value.
                SwitchingParameterDetails switchingParameterDetail = new SwitchingParameterDetails(controlInfo.Id);

                string controlId = null;
                if (this.switchingParametersADxxMapping.TryGetValue(switchingParameterDetail.ControlName, out controlId))
                {
                    SketchViewSetControlInfo controlToBeValidated;

                    if (this.SketchviewSetControlsInfo.TryGetValue(controlId, out controlToBeValidated))
                    {
                        string sxyzControlName = PritaRia.Utilities.BuildSxyzControlName(switchingParameterDetail.ActiveSet, controlId);
                        SketchViewSetControlInfo sxyzSketchControl;

                        if (this.SketchviewSetControlsInfo.TryGetValue(sxyzControlName, out sxyzSketchControl))
                        {
                            IAttribute attrEditing = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value);
                            if (attrEditing != null)
                            {
                                string value = Convert.ToString(controlInfo.Value, CultureInfo.InvariantCulture);
                                if (controlInfo.ValueControlType == ValueControlType.Numeric)
                                {
                                    value = value.GetValueWithoutUnit();
                                }

                                //Retrieve the associated switching parameter ID
                                object[] devicevalue;
                                IParameter switchingParameter;
                                IAttribute switchingParameterValue = null;
                                if (this.switchingConfiguration != null)
                                {
                                    // The switching configuration holds a companion parameter
                                    // named by the parameter code plus the switching suffix. Its
                                    // value attribute converts the typed text when it is not an
                                    // Int16 mixed attribute holding a number.
                                    if ((switchingParameter = this.switchingConfiguration.GetParameter(controlInfo.ParameterCode + SwitchingParameterSuffix)) != null)
                                    {
                                        IExtendedAttribute valueAttrib = switchingParameter.GetAttribute(@"Value");
                                        switchingParameterValue = valueAttrib;
                                        if (valueAttrib != null)
                                        {
                                            decimal parsedValue;
                                            // For a numeric entry into an Int16 mixed switching
                                            // value, the embedded value comes from the edited
                                            // attribute's own conversion instead of from the
                                            // switching attribute.
                                            if (switchingParameterValue is Int16MixedAttribute && decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                                            {
                                                devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedValueFromDisplayedValue, attrEditing, value);
                                            }
                                            else
                                            {
                                                switchingParameterValue.ChangeFromDisplayedString(this, value);
                                                devicevalue = new object[1];
                                                devicevalue[0] = switchingParameterValue.AsObject();
                                            }
                                        }
                                        else
                                        {
                                            devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedValueFromDisplayedValue, attrEditing, value);
                                        }
                                    }
                                    else
                                    {
                                        devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedValueFromDisplayedValue, attrEditing, value);
                                    }
                                }
                                else
                                {
                                    devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedValueFromDisplayedValue, attrEditing, value);
                                }

                                if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                                {
                                    //Store the modified value after validation
                                    var strValue = sxyzSketchControl.Value.ToString().Trim();

                                    sxyzSketchControl.Value = devicevalue[0].ToString().Trim();

                                    //Only validate numeric values
                                    if (controlInfo.ValueControlType == ValueControlType.Combo ||
                                       (controlInfo.ValueControlType == ValueControlType.Numeric &&
                                        this.IsNumericValueWithinRange(controlInfo)))
                                    {
                                        sxyzSketchControl.Value = this.WriteEditedValue(sxyzSketchControl, forceWrite);
                                    }
                                    else
                                    {
                                        //No write was done restore the previous value
                                        sxyzSketchControl.Value = strValue;
                                    }

                                    //We need to write out the value associated with the switching parameter as well to facilitate the bidirectional linking.
                                    //We need to do this towards the end in order for this control to have a value within range and validated to enable 
                                    //associate behaviour for the switching parameter
                                    if (switchingParameterValue != null)
                                    {
                                        //The values may differ for e.g Fr2 can have value L2 however sw param may have 2
                                        //Update only if the values differ

                                        if (String.Equals(((switchingParameterValue.AsObject()).ToString()), sxyzSketchControl.Value.ToString().Trim()))
                                        {
                                            devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.SetDisplayBoundValue, attrEditing, sxyzSketchControl.Value.ToString().Trim());
                                        }
                                        else
                                        {
                                            switchingParameterValue.ChangeFrom(this, sxyzSketchControl.Value);
                                            devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.SetDisplayBoundValue, attrEditing,
                                                                                                 switchingParameterValue.AsDisplayedValue());
                                        }
                                    }
                                    else
                                    {
                                        devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.SetDisplayBoundValue, attrEditing,
                                                                                                    sxyzSketchControl.Value.ToString());
                                    }

                                    if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                                    {
                                        return devicevalue[0].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This method writes the edited value of the displayed control
        /// </summary>
        /// <param name="controlInfo">Sketch view control info</param>
        /// <param name="forceWrite">false by default</param>       
        /// <returns>Decimal value that was written in string format</returns>
        public object WriteEditedValue(SketchViewSetControlInfo controlInfo, bool forceWrite)
        {
            if (controlInfo == null)
            {
                return null;
            }

            var attrEditing = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value);
            if (attrEditing != null)
            {
                var value = Convert.ToString(controlInfo.Value, CultureInfo.InvariantCulture);
                if (controlInfo.ValueControlType == ValueControlType.Numeric)
                {
                    value = value.GetValueWithoutUnit();
                }

                IAttribute attrIsEditing = GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Editing);

                if (this.Online && attrIsEditing != null && attrIsEditing.AsBoolean())
                {
                    attrIsEditing.ChangeFrom(this, false);
                    attrIsEditing.ChangeFrom(this, true);
                }
                if ((attrIsEditing != null) && !attrIsEditing.AsBoolean())
                {
                    attrIsEditing.ChangeFrom(this, true);
                }

                string valueInDevice = string.Empty;
                object[] devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedData, attrEditing);
                if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                {
                    valueInDevice = devicevalue[0].ToString();
                }

                if (!string.IsNullOrEmpty(valueInDevice) && forceWrite != false && string.Equals(valueInDevice, value) && _deviceBrick.SynchronousServiceExists(ServiceIds.WriteSyncParameter))
                {
                    devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.WriteSyncParameter, (IServiceOwner)_deviceBrick, (attrEditing.Parent as IParameter));
                }
                else
                {
                    devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.SetDisplayedValueToEmbedded, attrEditing, value);
                }

                if (controlInfo.ValueControlType == ValueControlType.Numeric)
                {
                    //Check whether the edited value is in the range, we can set flag now false
                    if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                    {
                        bool isWritten;
                        if (Boolean.TryParse(Convert.ToString(devicevalue[0], CultureInfo.CurrentCulture), out isWritten))
                        {
                            if (!isWritten)
                            {
                                CheckIfNumericValueWithinRange(controlInfo, value, attrEditing);
                            }
                        }
                    }
                }
                if (attrIsEditing != null)
                {
                    attrIsEditing.ChangeFrom(this, false);
                }
                devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDisplayedValue, attrEditing);
                // return the value that is written, which will be updated into the text content of control
                if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                {
                    return devicevalue[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Check whether inc/dec value is in range
        /// </summary>
        /// <param name="controlInfo">Sketch view control info</param>
        /// <returns>true if in range; otherwise false</returns>
        private bool IsNumericValueWithinRange(SketchViewSetControlInfo controlInfo)
        {
            IAttribute valueAttribute = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value);
            object[] value = this.kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.CheckIfValueIsInLimits, valueAttribute, controlInfo.Value.ToString());
            return (value != null && value.Length > 0 && value[0] != null && value[0] is bool && (bool)value[0]);
        }

        /// <summary>
        /// Asks the parameters manager whether the value to write is within the limits of the parameter
        /// </summary>
        /// <param name="controlInfo">Sketch view control info</param>
        /// <param name="valueToWrite">Value that was written</param>
        /// <param name="valueAttribute">Value attribute of the parameter</param>
        private void CheckIfNumericValueWithinRange(SketchViewSetControlInfo controlInfo, string valueToWrite, IAttribute valueAttribute)
        {
            this.kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.CheckIfValueIsInLimits, valueAttribute, valueToWrite);
        }

        /// <summary>
        /// Displays the parameter selection dialog box
        /// </summary>
        /// <param name="arguments">Arguments of the dialog box</param>
        /// <returns>Result of the dialog box; null if no arguments</returns>
        public object[] DisplaySafetyDialogBox(object[] arguments)
        {
            object[] dialogResult = null;
            if (arguments != null)
            {
                dialogResult = _functionManager.DisplayComplexDialogBox(ParamSelectionDialogId, arguments);
            }
            return dialogResult;
        }

        /// <summary>
        /// Converts an edit mode value into the raw value of the parameter
        /// </summary>
        /// <param name="displayValue">Displayed value</param>
        /// <param name="parameterId">Id of parameter</param>
        /// <returns>Raw value without unit; empty if not available</returns>
        protected virtual string GetRawValueFromEditModeValue(string displayValue, string parameterId)
        {
            IAttribute valueAttribute;
            string rawValue = string.Empty;
            if ((valueAttribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.Value)) != null && !string.IsNullOrEmpty(displayValue))
            {
                object[] value = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedValueFromDisplayedValue, valueAttribute, displayValue);
                if (value != null && value.Length > 0 && value[0] != null)
                {
                    rawValue = value[0].ToString().GetValueWithoutUnit();
                }
            }
            return rawValue;
        }

        public string GetEnumValueBycode(string parameterId)
        {
            string displayedValue = string.Empty;
            var valueAttribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.Value);
            if (valueAttribute != null)
            {
                displayedValue = valueAttribute.AsObject().ToString();
            }
            return displayedValue;
        }
        /// <summary>
        /// Get displayed enumerated value of parameter from its code
        /// </summary>
        /// <param name="parameterId">Id of parameter</param>
        /// <param name="code">Code of parameter</param>
        /// <returns>Displayed enum value of parameter if available; empty otherwise</returns>
        public string GetDisplayedValueOfCode(string parameterId, string code)
        {
            string displayedValue = string.Empty;
            var valueAttribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.Value) as IEnumerableAttribute;
            if (valueAttribute != null)
            {
                displayedValue = valueAttribute.GetDisplayedValueFromCode(code);
            }
            return displayedValue;
        }

        /// <summary>
        /// Get code of enum value of parameter
        /// </summary>
        /// <param name="parameterId">Id of parameter</param>
        /// <param name="displayedValue">Displayed enum value of parameter</param>
        /// <returns>Code of the enum value of parameter if available; empty otherwise</returns>
        public string GetCodeOfEnumeration(string parameterId, string displayedValue)
        {
            string code = string.Empty;
            var valueAttribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.Value) as IEnumerableAttribute;
            if (valueAttribute != null)
            {
                code = valueAttribute.GetCodeValueFromDisplayedValue(displayedValue);
            }
            return code;
        }

        /// <summary>
        /// Get Attribute corresponding to ParameterId passed for display mode
        /// Get the containing configuration for the attribute
        /// Get the device brick that is representing this device
        /// Get the device mode (eCommunicationMode)
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="attributeId">Attribute Id</param>
        /// <returns>Displayed value</returns>
        public virtual string GetDisplayModeValue(string parameterId, string attributeId)
        {
            string displayedValue = string.Empty;
            var attribute = GetAttributeOfParameterFromLinkedConf(parameterId, attributeId);

            if (attribute != null)
            {
                object[] value = this.kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDisplayedValue, attribute);
                if (value != null && value.Length > 0 && value[0] != null) // service is returning a value
                {
                    displayedValue = value[0].ToString();
                }
            }

            return displayedValue;
        }

        /// <summary>
        /// Returns the factory value of parameter
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <returns>Factory value of parameter, if available</returns>
        public string GetDefaultValue(string parameterId)
        {
            return GetDisplayModeValue(parameterId, AttributeNames.FactoryValue);
        }

        /// <summary>
        /// Returns the current value of parameter
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <returns>Current value of parameter, if available</returns>
        public string GetCurrentValue(string parameterId)
        {
            return GetDisplayModeValue(parameterId, AttributeNames.Value);
        }

        /// <summary>
        /// Returns, the short label of a parameter.
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <returns>Short label of parameter</returns>
        public string GetShortLabel(string parameterId)
        {
            string shortLabel = string.Empty;
            IAttribute attribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.ShortLabel);
            if (attribute != null)
            {
                shortLabel = attribute.AsString();
                // An empty label falls back to the parameter id. A missing attribute still returns
                // empty.
                if (string.IsNullOrEmpty(shortLabel))
                {
                    shortLabel = parameterId;
                }
            }
            return shortLabel;
        }

        public object GetSafetyMessage(string parameterId)
        {
            SafetyMessages.SafetyParameter safetyParameter;
            // A safety message exists for this parameter exactly when its code is in the safety
            // dictionary. The result is true, or null when there is none.
            if (_safetyMessages.SafetyParameters.TryGetValue(parameterId, out safetyParameter))
            {
                return new object[] { true };
            }
            return null;
        }

        /// <summary>
        /// This method reads the parameter corresponding to the control id.
        /// </summary>
        /// <param name="controlInfo">Sketch set control info</param>
        /// <returns>it return the value to be disaplced in edit mode</returns>
        public virtual object GetEditModeValue(SketchViewSetControlInfo controlInfo)
        {
            if (controlInfo == null)
            {
                return null;
            }
            var attrEditing = GetAttributeOfParameterFromLinkedConf(controlInfo.ParameterCode, AttributeNames.Value);

            if (attrEditing != null)
            {
                object[] value = this.kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedData, (attrEditing));
                if (value != null && value.Length > 0 && value[0] != null)
                {
                    return value[0];
                }
            }
            return null;
        }

        /// <summary>
        /// This Method returns the displayed value of an attribute 
        /// that is incremented one step
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="currentValue">Current value of parameter</param>
        /// <returns>Incremeneted value of the parameter on success; null otherwise</returns>
        public virtual object GetIncrementedEditModeValue(string parameterId, string currentValue)
        {
            if (!string.IsNullOrEmpty(currentValue))
            {
                var attribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.Value);
                if (attribute != null)
                {
                    string value;
                    if (attribute is AbstractMixedAttribute)
                    {
                        string tempValue = currentValue.GetValueWithoutUnit();
                        decimal decValue;                                                                                       // Removing Wild Character
                        // Mixed attributes keep the raw text when the unit-stripped text is not a
                        // number, so the service steps an enum code.
                        value = decimal.TryParse(tempValue, out decValue) ? tempValue : currentValue;
                    }
                    else
                    {
                        value = currentValue.GetValueWithoutUnit();                                                                                       // Removing Wild Character
                    }


                    object[] incrValue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetIncVal, attribute, value);
                    if (incrValue != null && incrValue.Length > 0 && incrValue[0] != null)
                    {
                        return incrValue[0].ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This Method returns the displayed value of an attribute 
        /// that is decremented one step
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="currentValue">Current value of parameter</param>
        /// <returns>Decremeneted value of the parameter on success; null otherwise</returns>
        public virtual object GetDecrementedEditModeValue(string parameterId, string currentValue)
        {
            if (!string.IsNullOrEmpty(currentValue))
            {
                var attribute = GetAttributeOfParameterFromLinkedConf(parameterId, AttributeNames.Value);
                if (attribute != null)
                {
                    string value;
                    if (attribute is AbstractMixedAttribute)
                    {
                        string tempValue = currentValue.GetValueWithoutUnit();
                        decimal decValue;   // Removing Wild Character
                        // This follows the same rule as increment: the unit is stripped only when
                        // the rest is numeric.
                        value = decimal.TryParse(tempValue, out decValue) ? tempValue : currentValue;
                    }
                    else
                    {
                        value = currentValue.GetValueWithoutUnit();   // Removing Wild Character
                    }

                    object[] decrValue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDecVal, attribute, value);
                    if (decrValue != null && decrValue.Length > 0 && decrValue[0] != null)
                    {
                        return decrValue[0].ToString();
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Links parameters
        /// </summary>
        public void LinkDeviceParameters()
        {
            this._deviceParamList = new List<ScopeGUI.DeviceParameter>();
            foreach (KeyValuePair<string, SketchViewSetControlInfo> controlInfo in SketchviewSetControlsInfo)
            {
                if (!String.IsNullOrEmpty(controlInfo.Value.ParameterCode))
                {
                    // An ADxx control receives the edits of its switching parameters, e.g. of
                    // "AD01_SwitchingParameter_Set2" for AD01.
                    if (PritaRia.Utilities.GetADxxParameterControlNumber(controlInfo.Value.ParameterCode) > 0)
                    {
                        this.switchingParametersADxxMapping[controlInfo.Value.ParameterCode + SwitchingParameterSuffix] = controlInfo.Value.Id;
                    }
                    IParameter parameter = LinkedConfiguration.GetParameter(controlInfo.Value.ParameterCode);

                    IAttribute valueAttrib = this.GetAttributeOfParameterFromLinkedConf(controlInfo.Value.ParameterCode, AttributeNames.Value);

                    if (parameter != null)
                    {
                        // The value attribute is read without a null check. A parameter that has
                        // no Value attribute throws here.
                        this.RegisterLink(controlInfo.Value.Id, parameter.Id + "|" + parameter.Parent.PMId + "|" + valueAttrib.Path);
                    }
                    IAttribute warningMessage = this.GetAttributeOfParameterFromLinkedConf(controlInfo.Value.ParameterCode, AttributeNames.WarningMessage);
                    if (warningMessage != null)
                    {
                        RegisterLink(controlInfo.Value.Id + "_MessageID", warningMessage.PMId + "|" + warningMessage.Path);
                        if ((warningMessage as IExtendedAttribute)?.GetProperty(AttributeNames.WarningMessageID) != null)
                        {
                            // The same message id is linked a second time to the parameter's
                            // WarningMessage attribute when a WarningMessageID property exists. If
                            // the parameter itself is null, this throws.
                            RegisterLink(controlInfo.Value.Id + "_MessageID", parameter.PMId + "|" + parameter.Path + "|ATB#WarningMessage");
                        }
                    }

                    // If Numeric
                    if (controlInfo.Value.ValueControlType == ValueControlType.Numeric)
                    {
                        IAttribute decimalNbAttr = this.GetAttributeOfParameterFromLinkedConf(controlInfo.Value.ParameterCode, AttributeNames.DecimalNumber);
                        if (decimalNbAttr != null)
                        {
                            this.RegisterLink(controlInfo.Value.Id + AttributeSuffix.DecimalNumber, decimalNbAttr.PMId + "|" + decimalNbAttr.Path);
                        }
                    }
                    //if combo
                    else if (controlInfo.Value.ValueControlType == ValueControlType.Combo)
                    {
                        // The combo choices are filled from the range now. Later range changes
                        // arrive through the _Range link.
                        controlInfo.Value.EnumItems = this.GetPossibleValuesOfEditionAttribute(valueAttrib);
                        IAttribute rangeAttr = this.GetAttributeOfParameterFromLinkedConf(controlInfo.Value.ParameterCode, AttributeNames.RangeChanged);
                        if (rangeAttr != null)
                        {
                            this.RegisterLink(controlInfo.Value.Id + AttributeSuffix.RangeChanged, rangeAttr.PMId + "|" + rangeAttr.Path);
                        }
                    }


                    // Value
                    if (valueAttrib != null)
                    {
                        this.RegisterLink(controlInfo.Value.Id, valueAttrib.PMId + "|" + valueAttrib.Path);
                        IExtendedAttribute valueAttributeExtended = valueAttrib as IExtendedAttribute;

                        if (parameter != null)
                        {
                            if (valueAttributeExtended != null)
                            {
                                //ModifiedFs
                                if (valueAttributeExtended.GetProperty(AttributeNames.ModifiedFs) != null)
                                {
                                    this.RegisterLink(controlInfo.Value.Id + AttributeSuffix.ModifiedFs, parameter.PMId + "|" + parameter.Path + "|ATB#Value|PPT#ModifiedFS");
                                }

                                //readonly
                                if (valueAttributeExtended.GetProperty(AttributeNames.ReadOnly) != null)
                                {
                                    this.RegisterLink(controlInfo.Value.Id + (AttributeSuffix.ReadOnly), parameter.PMId + "|" + parameter.Path + "|ATB#Value|PPT#ReadOnly");
                                }
                            }
                        }

                        if (valueAttributeExtended != null)
                        {
                            IAttribute modified = valueAttributeExtended.GetProperty(AttributeNames.ModifiedFs);
                            IAttribute readOnly = valueAttributeExtended.GetProperty(AttributeNames.ReadOnly);

                            if (modified != null)
                            {
                                modified.AsBoolean();
                            }
                            if (readOnly != null)
                            {
                                bool isReadOnly = readOnly.AsBoolean();
                                // Read-only parameters start with their control disabled.
                                controlInfo.Value.ValueControlEnabled = !isReadOnly;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method Initializes the properties. 
        /// </summary>
        public virtual bool Initialize(Dictionary<String, SketchViewSetControlInfo> controlsInfo)
        {
            if (controlsInfo == null)
            {
                return false;
            }

            // The control map must be set before linking, labels and the initial push to the
            // screen, because all of them walk it.
            SketchviewSetControlsInfo = controlsInfo;
            string linkedDomain = this.kernel.DomainId;
            string path = ParameterManagerBrickPath;
            string brickPath = linkedDomain + "#" + DeviceBrickPath;
            _deviceBrick = this.kernel.ElementsProvider.GetElement<DeviceBrick>(brickPath);
            ParametersManagerBrick deviceParameterBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(path);

            // This assumes the parameter manager brick exists. A missing brick throws here.
            this.DeviceModel = deviceParameterBrick.GetModel("DeviceParameters");
            this.InitializeLinkedConfiguration();

            if (DeviceModel != null)
            {
                this.switchingConfiguration = this.DeviceModel.GetConfiguration("SwitchingEnumParameters");
            }

            string systemDevicePath = linkedDomain + "#" + ExtraDataPath;

            ParametersManagerBrick systemDevicePMBrick = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDevicePath);
            // A new Initialize replaces the state handlers of an earlier one instead of adding more.
            DetachStateHandlers();
            HmisAttribute = GetAttributeOfParameterFromLinkedConf("HMIS", AttributeNames.Value);

            if (systemDevicePMBrick != null)
            {
                this.SynchronizedAttribute = systemDevicePMBrick.parameterManagerPort.GetAttribute(SynchronizedParameterPath) as UInt32EnumAttribute;
                if (SynchronizedAttribute != null)
                {
                    // Synchronization changes update the visibility of the action buttons.
                    SynchronizedAttribute.ValueChanged += SynchronizedAttributeValueChanged;
                }
                activeTab = systemDevicePMBrick.parameterManagerPort.GetAttribute(ActiveTabPath);
                MotorRunningAttribute = systemDevicePMBrick.parameterManagerPort.GetAttribute(MotorRunningAttributePath);
                CmdPnlActiveAttribute = systemDevicePMBrick.parameterManagerPort.GetAttribute(CmdPnlActiveAttributePath);
                IsFaultAttribute = systemDevicePMBrick.parameterManagerPort.GetAttribute(InFaultAttributePath);
                // The Autotune button follows these four states; the screen starts in the state they give.
                HmisAttribute.ValueChanged += SetAutotuneButtonState;
                MotorRunningAttribute.ValueChanged += SetAutotuneButtonState;
                CmdPnlActiveAttribute.ValueChanged += SetAutotuneButtonState;
                IsFaultAttribute.ValueChanged += SetAutotuneButtonState;
                SetAutotuneButtonState(this, null);
            }
            SetLongLabels();
            LinkDeviceParameters();
            _safetyMessages = new SafetyMessages();
            _safetyMessages.FillSafetyDictionaries(DeviceModel);
            this._functionManager = this.kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(this.kernel.DomainId + "#" + FunctionsManagerBrickPath);
            // The HMI gets its first values only after linking and safety data are ready.
            SendInfoToHMI("SetControlValue", SketchviewSetControlsInfo);
            return true;
        }

        private void SendInfoToHMI(string infoId, object newValue)
        {
            KernelInterfaces.Techno.UiEventMessage msg = new UIMessagesLibrary.UISpecificMessages.EventInfo(panelId) { InfoId = infoId, Value = newValue };
            this.NotifyHMIEventOccured(msg);
        }

        /// <summary>
        /// Display safety popup and received user action.
        /// </summary>
        /// <param name="paramCode">Parameter code</param>
        /// <returns>True if the user chooses to continue; otherwise false</returns>
        protected virtual object GetSafetyDialogResult(string paramCode)
        {
            bool result = false;
            if (_functionManager != null)
            {
                SafetyMessages.SafetyParameter safetyParameter;
                if (_safetyMessages.SafetyParameters.TryGetValue(paramCode, out safetyParameter))
                {
                    if (safetyParameter != null)
                    {
                        var statementOfHazard = safetyParameter.StatementOfHazard;
                        var statementOfAvoidance = safetyParameter.StatementOfAvoidance;
                        var statementOfConsequence = safetyParameter.Category.StatementOfConsequence;
                        string safetyCategoryTitle = safetyParameter.Category.Title;
                        // The category type is mapped to the popup's safety type by its enum name,
                        // so both enums must keep matching member names, or Enum.Parse throws.
                        SafetyParams param = new SafetyParams((SafetyParams.eSafetyType)(Enum.Parse(typeof(SafetyParams.eSafetyType), safetyParameter.Category.Type.ToString())),
                            safetyCategoryTitle, default(SafetyParams.ePopupButtonType), statementOfHazard, statementOfAvoidance,
                            statementOfConsequence, String.Empty);
                        var dialogResult = _functionManager.DisplayComplexDialogBoxNoBorder(SafetyWarningDialogId, new object[] { param });
                        // Only a Yes button press confirms. Closing the dialog or getting any
                        // other result returns false.
                        if (dialogResult != null && dialogResult.Length > 0 && dialogResult[0] is int && (int)dialogResult[0] == (int)MsgBt.MsgBtYes)
                        {
                            result = true;
                        }
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Get attribute of the parameter corresponding to the linkedConfiguration 
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="attributeId">Attribute Id</param>
        /// <returns>Attribute on success; null otherwise</returns>
        protected IAttribute GetAttributeOfParameterFromLinkedConf(string parameterId, string attributeId)
        {
            // Null or empty ids, or having no linked configuration, give null instead of throwing.
            if (!(String.IsNullOrEmpty(parameterId) || String.IsNullOrEmpty(attributeId)) && LinkedConfiguration != null)
            {
                IParameter parameter;
                if ((parameter = LinkedConfiguration.GetParameter(parameterId)) != null)
                {
                    return parameter.GetAttribute(attributeId);
                }
            }

            return null;
        }

        /// <summary>
        /// Virtual method, allowing to intialize linkedconfiguration property according to the use case
        /// </summary>
        protected virtual void InitializeLinkedConfiguration()
        {
            //Initialize the linked attributes
            if (DeviceModel != null)
            {
                // Controls are linked to the RAM configuration by default. Derived presenters can
                // pick another one.
                LinkedConfiguration = DeviceModel.GetConfiguration("RAM");
            }
        }

        /// <summary>
        /// This method registers the linking.
        /// </summary>
        /// <param name="objectId">Object Guid for free text link registering</param>
        /// <param name="globalDataPath">Free text Gdp</param>
        internal void RegisterLink(object objectId, string globalDataPath)
        {
            this.Linker.RegisterLink(objectId, globalDataPath);
        }

        /// <summary>
        /// This method gets the acclowed values
        /// </summary>
        /// <param name="editAttribute">Attribute to find its ownall possible values</param>
        /// <returns>Collection of strings containing allowed values</returns>
        protected Collection<string> GetPossibleValuesOfEditionAttribute(IAttribute editAttribute)
        {
            Collection<string> enumDisplayedValues = new Collection<string>();

            if (editAttribute != null && editAttribute.Range != null)
            {
                foreach (IValueRange valueRange in editAttribute.Range.AllowedValues)
                {
                    // Only set ranges add choices. Forbidden values are removed afterwards, so a
                    // value that is both allowed and forbidden never appears.
                    ISetRange setRange = valueRange as ISetRange;
                    if (setRange != null)
                    {
                        foreach (object value in setRange.Values)
                        {
                            enumDisplayedValues.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
                        }
                    }
                }

                foreach (IValueRange valueRange in editAttribute.Range.ForbiddenValues)
                {
                    ISetRange setRange = valueRange as ISetRange;
                    if (setRange != null)
                    {
                        foreach (object value in setRange.Values)
                        {
                            enumDisplayedValues.Remove(Convert.ToString(value, CultureInfo.InvariantCulture));
                        }
                    }
                }

                // For enum attributes the collected codes are turned into displayed labels, and
                // duplicate labels are dropped. For example, two codes that share one label give a
                // single entry.
                IEnumerableAttribute enumAttr = editAttribute as IEnumerableAttribute;
                if (enumAttr != null)
                {
                    Collection<string> codes = enumDisplayedValues;
                    enumDisplayedValues = new Collection<string>();
                    foreach (string code in codes)
                    {
                        string enumVal = enumAttr.GetDisplayedValueFromCode(code);
                        // Labels are kept in first-seen order.
                        if (!enumDisplayedValues.Contains(enumVal))
                        {
                            enumDisplayedValues.Add(enumVal);
                        }
                    }
                }
            }

            return enumDisplayedValues;
        }

        /// <summary>
        /// Send the Info to HMI
        /// </summary>
        /// <param name="infoId">Id of the info that need to be sent</param>
        /// <param name="newValue">New Value of the info</param>
        protected void SendInfoToHmi(string infoId, object newValue)
        {
            KernelInterfaces.Techno.UiEventMessage msg = new UIMessagesLibrary.UISpecificMessages.EventInfo(panelId) { InfoId = infoId, Value = newValue };
            this.NotifyHMIEventOccured(msg);
        }

        #endregion

        #region Overriden

        /// <summary>
        /// Initializes the presenter.
        /// <param name="id">panel id</param> 
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            // Store panel Id
            panelId = id;
            return true;
        }


        /// <summary>
        /// Releases the presenter.
        /// </summary>
        /// <returns>True, if successful</returns>        
        public override bool ReleasePresenter()
        {
            DetachStateHandlers();
            return true;
        }

        /// <summary>
        /// Performs an unload action
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            DetachStateHandlers();
        }

        /// <summary>
        /// The drive's states no longer notify this presenter; Initialize attaches them again.
        /// </summary>
        private void DetachStateHandlers()
        {
            if (SynchronizedAttribute != null)
            {
                SynchronizedAttribute.ValueChanged -= SynchronizedAttributeValueChanged;
            }
            foreach (IAttribute state in new[] { HmisAttribute, MotorRunningAttribute, CmdPnlActiveAttribute, IsFaultAttribute }.Where(a => a != null))
            {
                state.ValueChanged -= SetAutotuneButtonState;
            }
        }


        /// <summary>
        /// Treats the request coming from hmi
        /// </summary>
        /// <param name="request">request as received from hmi</param>
        /// <returns>Response to be given to hmi</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            // A request that is both kinds would have its SetInfo response replaced by the action
            // response.
            var setInfoRequest = request as SetInfoRqst;
            if (setInfoRequest != null)
            {
                response = this.SetInfoIdValue(setInfoRequest.InfoId, setInfoRequest.Value);
            }
            var performActionRequest = request as PerformActionRqst;
            if (performActionRequest != null)
            {
                response = this.PerformAction(performActionRequest.ActionId, performActionRequest.Arguments);
            }
            return response;
        }

        /// <summary>
        /// Sets the info id value.
        /// </summary>
        /// <param name="infoId">infomation Id</param>
        /// <param name="newValue">new value</param>
        /// <returns>UiResponseMessage object</returns>
        private UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            SetInfoRsp rsp = new UIMessagesLibrary.UISpecificMessages.SetInfoRsp(panelId) { InfoId = infoId };
            switch (infoId)
            {
                case "Initialize":
                    // Initialize is driven by the HMI sending the control map as the value.
                    rsp.Success = this.Initialize(newValue as Dictionary<string, SketchViewSetControlInfo>);
                    break;
                case "RestorePreviouslyValidatedNumericValue":
                    var controlInfo = newValue as SketchViewSetControlInfo;
                    if (controlInfo != null)
                    {
                        RestorePreviouslyValidatedNumericValue(controlInfo);
                        rsp.Success = true;
                    }
                    break;
            }
            return rsp;
        }

        /// <summary>
        /// Restores the previously validated numeric value.
        /// </summary>
        /// <param name="controlInfo">Sketch set control info</param>
        public void RestorePreviouslyValidatedNumericValue(SketchViewSetControlInfo controlInfo)
        {
            string parameterCode = controlInfo.ParameterCode;
            IAttribute isEditingAttr;
            // Clearing the editing flag ends the session, so the model's last validated value
            // applies again.
            if ((isEditingAttr = GetAttributeOfParameterFromActiveConf(parameterCode, AttributeNames.Editing)) != null)
            {
                isEditingAttr.ChangeFrom(this, false);
            }
        }


        /// <summary>
        /// Executes the specified action.
        /// </summary>
        /// <param name="actionId">Id of action to execute</param>
        /// <param name="arguments">Arguments that are aassociated with action</param>
        /// <returns>Method returns object as a out parameter method</returns>   
        public virtual UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(panelId) { Success = false };

            SketchViewSetControlInfo info;
            if ((info = arguments as SketchViewSetControlInfo) != null)
            {
                switch (actionId)
                {
                    //This action is supposed to get the EDIT mode value. So will take Value (not DisplayedValue)

                    //Get incremented value of the specifed list of parameters. 
                    //Only one parameter is supported. 
                    case "GetIncrementedEditModeValue":
                        {
                            response.Result = this.GetIncrementedEditModeValue(info.ParameterCode, info.Value.ToString());
                        }
                        break;

                    //Get decremented value of the specifed list of parameters. 
                    //Only one parameter is supported.
                    case "GetDecrementedEditModeValue":
                        {
                            response.Result = this.GetDecrementedEditModeValue(info.ParameterCode, info.Value.ToString());
                        }
                        break;

                    //Get Current edit mode value of selected controlId
                    case "GetEditModeValue":
                        {
                            response.Result = this.GetEditModeValue(info);
                        }
                        break;

                    // Get currently associated safety message of the selected Id
                    case "GetSafetyMessage":
                        {
                            response.Result = this.GetSafetyMessage(info.ParameterCode);
                        }
                        break;

                    //Display the safety dialog box
                    case "Safety_Dialog":
                        response.Result = GetSafetyDialogResult(info.ParameterCode);
                        break;

                    //This action is supposed to get the Display mode value. So will take DisplayedValue (not Value)

                    #region GetDisplayModeValue

                    //Get displayed value of the specifed controlname. 
                    case "GetCurrentValue":
                        response.Result = GetCurrentValue(info.ParameterCode);
                        break;

                    //Get Factory value of the specifed controlname. 
                    case "GetDefaultValue":
                        response.Result = GetDefaultValue(info.ParameterCode);
                        break;

                    //Get ShortLabel value value of the specifed controlname. 
                    case "GetShortLabel":
                        response.Result = GetShortLabel(info.ParameterCode);
                        break;

                    //Action is invoked when user selects value in combo box
                    case "GetCodeOfEnumeration":
                        response.Result = GetCodeOfEnumeration(info.ParameterCode, info.Value.ToString());
                        break;

                    //Gets displayed value of the given parameter
                    case "GetDisplayedValue":
                        response.Result = GetDisplayModeValue(info.ParameterCode, AttributeNames.Value);
                        break;

                    // Gets displayed value of the given enum code of parameter
                    case "GetDisplayedValueOfCode":
                        response.Result = GetDisplayedValueOfCode(info.ParameterCode, info.Value.ToString());
                        break;
                    // Gets displayed value of the given enum code of parameter
                    case "GetEnumValueBycode":
                        response.Result = GetEnumValueBycode(info.ParameterCode);
                        break;
                        #endregion
                }
                // Set the response success to be true
                if (response.Result != null)
                {
                    response.Success = true;
                }
            }
            else
            {
                switch (actionId)
                {
                    //Write edit mode value into drive.
                    case "WriteEditModeValue":
                        object[] controlInfoAndForceWrite = arguments as object[];
                        if (controlInfoAndForceWrite != null && controlInfoAndForceWrite.Length == 2 &&
                            (info = controlInfoAndForceWrite[0] as SketchViewSetControlInfo) != null && controlInfoAndForceWrite[1] is bool)
                        {
                            // Controls whose id contains the switching suffix go through the
                            // set-aware write. All others use the plain write.
                            if (info.Id.Contains(SwitchingParameterSuffix))
                            {
                                response.Result = WriteEditModeValueSet(info, (bool)controlInfoAndForceWrite[1]);
                            }
                            else
                            {
                                response.Result = WriteEditedValue(info, (bool)controlInfoAndForceWrite[1]);
                            }
                        }
                        break;

                    case "ExecuteAutotune":
                        response.Result = this.ExecuteAutotune();
                        break;

                    //Display safety popup
                    case "DisplaySafetyDialogBox":
                        object[] dialogArgs = arguments as object[];
                        if (dialogArgs != null && dialogArgs.Length == 3)
                        {
                            response.Result = this.DisplaySafetyDialogBox(dialogArgs);
                        }
                        break;

                    case "ShowDialog":
                        string dialogPanelId;
                        if ((dialogPanelId = arguments as string) == null)
                            break;
                        ShowDialog(dialogPanelId);
                        break;
                    case "MessageDialogg":
                        object[] messageDialogArgs = arguments as object[];
                        if (messageDialogArgs == null || messageDialogArgs.Length != 2)
                            break;
                        if (!(messageDialogArgs[0] is MsgConf) || !(messageDialogArgs[1] is List<string>))
                            break;
                        MsgConf msgDialogConf = (MsgConf)messageDialogArgs[0];
                        List<string> msgLines = messageDialogArgs[1] as List<string>;
                        response.Result = ShowMessageDialog(msgDialogConf, msgLines);
                        break;

                    case "UpdateValueToDrive":
                        //To write parameter directly to drive. 
                        if (Online && arguments != null && arguments is object[])
                        {
                            object[] writeParameters = arguments as object[];
                            if (writeParameters != null && writeParameters.Length == 2)
                            {
                                ushort mbAddress = 0;
                                ushort writeValue = 0;
                                // Both the register address and the value must parse as 16-bit
                                // unsigned numbers, 0 to 65535. For example, 70000 fails to parse
                                // and nothing is written.
                                if (ushort.TryParse(writeParameters[0].ToString(), out mbAddress) &&
                                    ushort.TryParse(writeParameters[1].ToString(), out writeValue))
                                {
                                    response.Result = this.WriteParameterToDrive(mbAddress, writeValue);
                                }
                            }
                        }
                        break;
                }
            }
            return response;
        }

        /// <summary>
        /// This method Handles the linking response
        /// </summary>
        /// <param name="objectId">Object id for which the response is received</param>
        /// <param name="newValue">new value of the linked data</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (objectId != null)
            {
                // The null check runs again inside the handler, which can also be called directly.
                this.OnNotificationLinkedDataHasChanged(objectId, newValue);
            }
        }

        /// <summary>
        /// This method Handles the linking response
        /// </summary>
        /// <param name="objectId">Object id for which the response is received</param>
        /// <param name="newValue">new value of the linked data</param>
        public void OnNotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (newValue == null || objectId == null)
            {
                return;
            }

            string objectIdString = objectId.ToString();
            SketchViewSetControlInfo controlInfo;
            if (SketchviewSetControlsInfo != null && this.SketchviewSetControlsInfo.TryGetValue(objectIdString, out controlInfo))
            {
                this.UpdateOnValueChange(controlInfo);
            }
            else
                if (SketchviewSetControlsInfo != null && this.SketchviewSetControlsInfo.TryGetValue(objectIdString, out controlInfo))
            {
                this.UpdateOnValueChange(controlInfo);
            }

            // The id ends with the decimal-number suffix of a numeric control's DecimalNb link.
            if (objectIdString.EndsWith(AttributeSuffix.DecimalNumber))
            {
                this.UpdateOnDecimalNumberChange(objectIdString);
            }

            //For readonly
            if (objectIdString.EndsWith(AttributeSuffix.ReadOnly))
            {
                UpdateOnReadOnlyChanged(newValue, objectIdString);
            }
        }

        private void UpdateOnReadOnlyChanged(object newValue, string objectIdString)
        {
            SketchViewSetControlInfo controlInfo;

            //Removing ReadOnly and checking for control
            string controlId = objectIdString.Substring(0, objectIdString.IndexOf(AttributeSuffix.ReadOnly, StringComparison.InvariantCultureIgnoreCase));
            if (!String.IsNullOrEmpty(controlId) && SketchviewSetControlsInfo.TryGetValue(controlId, out controlInfo))
            {
                if (!string.IsNullOrEmpty(controlInfo.ParameterCode))
                {
                    if (newValue is bool)
                    {
                        // A read-only true disables the control and tells the HMI to refresh its
                        // gating.
                        controlInfo.ValueControlEnabled = !(bool)newValue;
                        SendInfoToHMI("UpdateGatingOff", controlInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the associated value content controls
        /// </summary>
        /// <param name="controlInfo">Sketch set control info</param>
        protected void UpdateOnValueChange(SketchViewSetControlInfo controlInfo)
        {
            IAttribute attr;
            if ((attr = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value)) != null)
            {
                if (controlInfo.ValueControlType == ValueControlType.Combo)
                {
                    // The combo choices are replaced only when they differ, so the HMI is not sent
                    // a list it already has.
                    Collection<string> enumItemsNew = this.GetPossibleValuesOfEditionAttribute(attr);
                    if (!PritaRia.Utilities.AreEnumItemsEqual(enumItemsNew, controlInfo.EnumItems))
                    {
                        controlInfo.EnumItems = enumItemsNew; // Update only if it's different                        
                    }
                }

                // ** SET PARAMETER VALUE ** 
                object[] value = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDisplayedValue, attr);

                if (value != null && value.Length > 0 && value[0] != null)
                {
                    controlInfo.Value = value[0];
                }

                if ((attr = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value)) != null)
                {
                    IParameter paramActive = attr.Parent as IParameter;
                    if (paramActive != null)
                    {
                        // A Value attribute without a ReadOnly property leaves the control enabled.
                        controlInfo.ValueControlEnabled = !(paramActive.GetAttribute(AttributeNames.Value).GetProperty(AttributeNames.ReadOnly)?.AsBoolean() ?? false);
                    }
                }

                this.SendInfoToHMI("SetControlValue", controlInfo);
            }

        }

        /// <summary>
        /// Method to adjust the displayed decimals based on the application setting
        /// </summary>
        /// <param name="id">Id of the changed decimal number link</param>
        private void UpdateOnDecimalNumberChange(string id)
        {
            SketchViewSetControlInfo controlInfo;
            // This is called only when the id ends with the suffix, so IndexOf always finds it.
            string controlId = id.Substring(0, id.IndexOf(AttributeSuffix.DecimalNumber, StringComparison.InvariantCulture));
            if (SketchviewSetControlsInfo.TryGetValue(controlId, out controlInfo))
            {
                IAttribute attr;

                if ((attr = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value)) != null)
                {
                    // ** SET PARAMETER VALUE ** 
                    object[] value = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDisplayedValue, (attr));
                    if ((attr = this.GetAttributeOfParameterFromActiveConf(controlInfo.ParameterCode, AttributeNames.Value)) != null)
                    {
                        IParameter paramActive = attr.Parent as IParameter;
                        if (paramActive != null)
                        {
                            controlInfo.ValueControlEnabled = !(paramActive.GetAttribute(AttributeNames.Value).GetProperty(AttributeNames.ReadOnly)?.AsBoolean() ?? false);
                        }
                    }


                    if (value != null && value.Length > 0 && value[0] != null)
                    {
                        controlInfo.Value = value[0];
                        this.SendInfoToHMI("SetControlValue", controlInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Sets long label in display mode.
        /// </summary>
        private void SetLongLabels()
        {
            //Longlabels in display mode for all the parmeters.
            foreach (KeyValuePair<string, SketchViewSetControlInfo> sketchset in this.SketchviewSetControlsInfo)
            {
                IAttribute longLabelAttr;
                if ((longLabelAttr = this.GetAttributeOfParameterFromLinkedConf(sketchset.Value.ParameterCode, AttributeNames.LongLabel)) != null)
                {
                    sketchset.Value.LongLabel = longLabelAttr.AsString();
                }
            }
        }

        private void OnActiveAntiJamAttributeValueChanged(object sender, IAttribute attribute)
        {
            HighlightParameterSet();
        }

        private MsgBt ShowMessageDialog(MsgConf msgConf, List<string> textLinesList)
        {
            DD.FM.MsgBt result = MsgBt.MsgBtNo; //MsgBt.MsgBtNo is used as default value
            // This takes the first functions manager. If there is none, the list index throws
            // before the null check.
            FunctionsManagerBrick funcMngrBrick = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>()[0]; //Well, if there is no panel system, there is no HMI ...
            if (funcMngrBrick != null)
            {
                result = funcMngrBrick.DisplayMessageDialogBox(msgConf, textLinesList);
            }
            return result;
        }

        private void SynchronizedAttributeValueChanged(object sender, IAttribute attribute)
        {
            bool value = false;
            if (attribute != null)
            {
                // The action buttons are shown only when the drive is synchronized and the
                // presenter is in direct mode.
                value = (attribute.AsString() == SynchronizedYes);
                value = value && _isDirectMode;
            }

            UiEventMessage msg = new UIMessagesLibrary.UISpecificMessages.EventInfo(panelId) { InfoId = "SetActionButtonsVisibility", Value = value };
            this.NotifyHMIEventOccured(msg);

            // The second event is sent with no InfoId, just the same visibility value.
            msg = new UIMessagesLibrary.UISpecificMessages.EventInfo(panelId) { Value = value };
            this.NotifyHMIEventOccured(msg);
        }

        protected bool _isApplyDiscard;
        #endregion
        private bool _isDirectMode;
        private void HighlightParameterSet()
        {
            int intValue;
            // The attribute value is parsed as an integer and cast to ParameterSet. A value that
            // does not parse highlights nothing.
            if (int.TryParse(activeAntiJamAttribute.AsObject().ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            {
                PritaRia.ParameterSet activeParameterSet = (PritaRia.ParameterSet)intValue;

                this.SendInfoToHmi("HighlightActiveParameterSet", activeParameterSet);
            }
        }

        private IList<ScopeGUI.DeviceParameter> _deviceParamList;

        protected IDeviceBrick _deviceBrick;
        protected ParametersManagerBrick _devicePm;
        protected FunctionsManagerBrick _functionManager;
        protected bool IsDirectMode = false;
        #region Private methods
        protected ParametersManager.Valorizations.Model.IModel DeviceModel;
        
        private const string IP_ADDRESS_CODE_SUFIX = "_IPAddressCode";
        private const string SwitchingParameterSuffix = "_SwitchingParameter";

        /// <summary>
        /// Get attibute of a parameter for a provided attribute id.
        /// </summary>
        /// <param name="parameterId">Parameter id.</param>
        /// <param name="attributeId">Attribute id.</param>
        /// <returns>Returns the attribute.</returns>
        protected IAttribute GetAttributeOfParameterFromActiveConf(string parameterId, string attributeId)
        {
            return GetAttributeOfParameterFromLinkedConf(parameterId, attributeId);
        }

       
        /// <summary>
        /// Show dialog.
        /// </summary>
        /// <param name="PanelId">PanelId.</param>
        /// <returns>Return the dialog.</returns>
        private object ShowDialog(string PanelId)
        {
            if (PanelId == null)
                return null;
            // The dialog is given two placeholder objects as its arguments.
            return this.kernel.ElementsProvider.GetElements<FunctionsManagerBrick>()[0].DisplayComplexDialogBox(PanelId, new object[] { new object(), new object() });
        }


        /// <summary>
        /// Write control value, if parameter is of type IP Address.
        /// </summary>
        /// <param name="controlInfo">Passes control info.</param>
        /// <param name="forceWrite">Passes boolean to set whether to force write or not.</param>
        /// <param name="isWritable">Passes boolean to set whether writable or readonly.</param>
        /// <returns>The written IP address; null if none</returns>
        private object WriteIPAddressEditModeValue(SketchViewSetControlInfo controlInfo, bool forceWrite, bool isWritable)
        {
            if (controlInfo == null)
            {
                return null;
            }

            if (controlInfo.IPAddressInfo == null)
            {
                return null;
            }

            var ipAddress = (IpAddress)controlInfo.IPAddressInfo;

            if (ipAddress != null)
            {
                if (!string.IsNullOrEmpty(controlInfo.Value.ToString()) && controlInfo.Value.ToString().Split('.').Length >= ipAddress.IpCodes.Count)
                {
                    // The dotted address is split into octets that are matched to IpCodes by
                    // position. Each index is moved forward even when a code has no attribute, so
                    // positions stay in line. An address with fewer octets than codes writes
                    // nothing, like an empty one.
                    string[] splitValue = controlInfo.Value.ToString().Split(new[] { '.' });
                    int ipCodeIndex = 0;

                    foreach (string ipCode in ipAddress.IpCodes)
                    {
                        IAttribute attrEditing;
                        if ((attrEditing = this.GetAttributeOfParameterFromActiveConf(ipCode, AttributeNames.Value)) != null)
                        {
                            string value = Convert.ToString(splitValue[ipCodeIndex], CultureInfo.InvariantCulture);

                            IAttribute attrIsEditing = GetAttributeOfParameterFromActiveConf(ipCode, AttributeNames.Editing);

                            if (this.Online && attrIsEditing != null && attrIsEditing.AsBoolean() && !this._isApplyDiscard && isWritable)
                            {
                                attrIsEditing.ChangeFrom(this, false);
                                attrIsEditing.ChangeFrom(this, true);
                            }
                            if (((attrIsEditing != null) && !attrIsEditing.AsBoolean()) && !this._isApplyDiscard && isWritable)
                            {
                                attrIsEditing.ChangeFrom(this, true);
                            }
                            string valueInDevice = string.Empty;
                            object[] devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetEmbeddedData, attrEditing);
                            if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                            {
                                valueInDevice = devicevalue[0].ToString();
                            }

                            if (isWritable && !string.IsNullOrEmpty(valueInDevice) && forceWrite != false && string.Equals(valueInDevice, value) && _deviceBrick.SynchronousServiceExists(ServiceIds.WriteSyncParameter))
                            {
                                devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.WriteSyncParameter, (IServiceOwner)_deviceBrick, (attrEditing.Parent as IParameter));
                            }
                            else
                            {
                                devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.SetDisplayedValueToEmbedded, attrEditing, value);
                            }

                            if (attrIsEditing != null && !this._isApplyDiscard)
                            {
                                attrIsEditing.ChangeFrom(this, false);
                            }

                            devicevalue = kernel.ServicesManager.ExecuteInternalService(ServiceIds.ParametersManager, PMServicesType.GetDisplayedValue, attrEditing);

                            if (devicevalue != null && devicevalue.Length > 0 && devicevalue[0] != null)
                            {
                                ipAddress.UpdateIpAddress(ipCode, devicevalue[0] as string);
                            }
                        }
                        ipCodeIndex++;
                    }
                }

                // The control gets the assembled address, which reflects the read-back values of
                // each octet.
                controlInfo.Value = ipAddress.IP;
                return ipAddress.IP;
            }

            return null;
        }

        /// <summary>
        /// Execute Autotune
        /// </summary>
        public bool ExecuteAutotune()
        {
            // When the device has no AutotuneManager service, the result defaults to success
            // without running autotune.
            object[] statusAndInformation = { true };
            
            if (_deviceBrick != null && _deviceBrick.SynchronousServiceExists("AutotuneManager"))
            {
                statusAndInformation = (object[])_deviceBrick.ExecuteSynchronousDeviceService("AutotuneManager", null);
            }
            // This cast assumes the service returns a non-empty array whose first element is a
            // bool.
            bool success = (bool)statusAndInformation[0];
            SetAutotuneButtonState(this, null);
            return success;
        }
        
        public void SetAutotuneButtonState(object sender, IAttribute attribute)
        {
            // Autotune is enabled only when the motor is stopped, the command panel is active, the
            // drive is not in fault, and HMIS reads "RDY". All four attributes must be set before
            // this runs.
            bool isSetAutotuneEnabled = !MotorRunningAttribute.AsBoolean() && CmdPnlActiveAttribute.AsBoolean() && !IsFaultAttribute.AsBoolean() && HmisAttribute.AsString().Equals("RDY");
            SendInfoToHmi("SetAutotuneEnabled", isSetAutotuneEnabled);
        }
        #endregion
    }
}
