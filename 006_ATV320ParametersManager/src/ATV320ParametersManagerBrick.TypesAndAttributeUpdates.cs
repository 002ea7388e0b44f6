/*
 * Keeps the nested types the brick uses, and refreshes one parameter's attributes from what an
 * ATV320 interpreter reports for its mnemo. The entry points UpdateMixedParameterAttributes and
 * UpdateRegisterParameterAttribute look up the parameter in a struct_GP. They then call the
 * per-attribute updaters in a fixed order: unit, min, max, range, factory values, value, then
 * displayed values. Releasing detaches every value-change handler and finalizes each group's
 * interpreter under a lock. The private helpers send save and parameter-changed events unless the
 * model is loading. They also read motor-specific parameter values from a schema-validated XML
 * mapping and write them into the RAM configuration while consistency is disabled.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ATV320Interpreter;
using ATV320ParametersManager.Properties;
using DD.SysDev;
using ParametersManager.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using Parameters = ParametersManager.Valorizations.Parameters;

namespace ATV320ParametersManager
{
    public partial class ATV320ParametersManagerBrick : ParametersManagerBrick
    {
        #region Private classes and structs
        /// <summary>
        /// Despite its name, this is a class, so instances are passed by reference. It bundles one
        /// interpreter with two lookups: attribute to mnemo, and mnemo to parameter. The update
        /// entry points below read only dicoParamByMnemo and ps3Interpreter from it.
        /// </summary>
        public class struct_GP
        {
            public IATV320Interpreter ps3Interpreter;
            public Dictionary<IAttribute, string> dicoParamMnemoByAttValue;
            public Dictionary<string, IParameter> dicoParamByMnemo;
        }

        /// <summary>
        /// Standard PCD states according to ATV320 documentation.
        /// </summary>
        [Flags]
        public enum PCDState
        {
            /// <summary>
            /// Not password protected.
            /// </summary>
            None = 0,
            /// <summary>
            /// Keypad protected.
            /// </summary>
            KeypadProtected = 0x2,
            /// <summary>
            /// Modbus protected.
            /// </summary>
            ModbusProtected = 0x8,
            /// <summary>
            /// Canopen protected.
            /// </summary>
            CANopenProtected = 0x40,
            /// <summary>
            /// Communication protected.
            /// </summary>
            CommunicationProtected = 512,
        }

        /// <summary>
        /// Represents all 3 configurations.
        /// </summary>
        public enum eConfId
        {
            /// <summary>
            /// Conf_Min aliases RAM and Conf_Max aliases ExcludedConfiguration, so the two bounds
            /// span values 0 to 8 inclusive. Conf_Min is declared before RAM, but both carry the
            /// value 0.
            /// </summary>
            Conf_Min = RAM,
            /// <summary>
            /// Working RAM.
            /// </summary>
            RAM = 0,
            /// <summary>
            /// Configuration 0 (motor part).
            /// </summary>
            Cfg0Motor = 1,
            /// <summary>
            /// Configuration 0 (user part).
            /// </summary>
            Cfg0User = 2,
            /// <summary>
            /// Configuration 1 (motor part).
            /// </summary>
            Cfg1Motor = 3,
            /// <summary>
            /// Configuration 1 (user part).
            /// </summary>
            Cfg1User = 4,
            /// <summary>
            /// Configuration 2 (motor part).
            /// </summary>
            Cfg2Motor = 5,
            /// <summary>
            /// Configuration 2 (user part).
            /// </summary>
            Cfg2User = 6,
            /// <summary>
            /// Common configuration part.
            /// </summary>
            CfgCommon = 7,
            /// <summary>
            /// Takes 8, right after CfgCommon (7), so it is the highest value and the one Conf_Max
            /// points at.
            /// </summary>
            ExcludedConfiguration = 8,
            Conf_Max = ExcludedConfiguration
        }

        /// <summary>
        /// Multiconfigurations.
        /// </summary>
        public enum eMultiConfId
        {
            /// <summary>
            /// These take the implicit values 0, 1 and 2, which do not line up with eConfId. For
            /// example, Conf1 is 1, which in eConfId is Cfg0Motor, so a plain cast between the two
            /// enums changes the meaning.
            /// </summary>
            Conf0,
            Conf1,
            Conf2
        }

        /// <summary>
        /// Implicit values: None is 0, and Set1 to Set3 are 1 to 3.
        /// </summary>
        private enum ParameterSet { None, Set1, Set2, Set3 }

        /// <summary>
        /// Constant attribute names kept in one place. "Value" is capitalised, while "editing" and
        /// "mbAddress" start in lower case.
        /// </summary>
        private static class AttributeNames
        {
            /// <summary>
            /// Mnemo of the value.
            /// </summary>
            public const string Value = "Value";
            /// <summary>
            /// Edit mode of the parameter.
            /// </summary>
            public const string Editing = "editing";
            /// <summary>
            /// Modbus mapping by parameter.
            /// </summary>
            public const string ModbusAddress = "mbAddress";
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Does nothing for a mnemo absent from gp.dicoParamByMnemo. The order matters: min and max
        /// are refreshed before the range text, which is built from the interpreter's min and max.
        /// The value is set before the displayed value, which reads the Value attribute's displayed
        /// text for enum and string types. The displayed min and max come last and read the Min and
        /// Max attributes just refreshed.
        /// </summary>
        protected virtual void UpdateMixedParameterAttributes(object sender, string sMnemo, struct_GP gp)
        {
            if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                var parameter = gp.dicoParamByMnemo[sMnemo];
                UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);
                // A monitored mnemo gets only its unit refreshed; all of its other attributes are
                // left as they are.
                if (!monitoredParameters.Contains(sMnemo))
                {
                    UpdateSimpleParameterMinValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateSimpleParameterMaxValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateMixedParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
                    // Must follow UpdateParameterValueAttribute, because for enum and string types
                    // the displayed text is taken from the freshly written Value attribute.
                    UpdateParameterDisplayedValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter); //NOSONAR : CSharpSquid:S1066 indirect function call responsible for udpating most attributes
                    UpdateParameterDisplayedMinValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateParameterDisplayedMaxValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
                }
            }
        }

        /// <summary>
        /// The register variant skips the min, max, range and displayed min/max updates. It
        /// refreshes only the unit, the factory values, the value and the displayed value, with the
        /// same monitored-mnemo rule as the mixed variant.
        /// </summary>
        protected virtual void UpdateRegisterParameterAttribute(object sender, string sMnemo, struct_GP gp)
        {
            if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
            {
                var parameter = gp.dicoParamByMnemo[sMnemo];
                UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);
                if (!monitoredParameters.Contains(sMnemo))
                {
                    UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
                    UpdateParameterDisplayedValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter); //NOSONAR : CSharpSquid:S1066 indirect function call responsible for udpating most attributes
                }
            }
        }

        /// <summary>
        /// Skipped when the parameter has no Value attribute, and always skipped for the mnemos VGP
        /// and CNFS. The value comes from the interpreter's current value for the mnemo. Unlike the
        /// min and max updaters, it is written without first comparing it to the stored value.
        /// </summary>
        protected virtual void UpdateParameterValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var tmpAtt = parameter.GetAttribute(_ATTRIBUTE_VALUE);
            if (tmpAtt != null && sMnemo != "VGP" && sMnemo != "CNFS")
            {
                var tmpValue = ps3Interpreter.GetParameterCurrentValue(sMnemo);
                if (sMnemo == "COD" || sMnemo == "COD2")
                {
                    // For COD and COD2, any positive value other than 1 is collapsed to 1. For
                    // example, 5 becomes 1, while 0 and negative values pass through unchanged.
                    if (tmpValue > 0 && tmpValue != 1)
                    {
                        tmpValue = 1;
                    }
                }
                tmpAtt.ChangeFrom(sender, tmpValue);
                // Runs after the attribute holds the new value, so the property update sees the
                // interpreter's value, not the previous one.
                UpdateParameterValueProperty(parameter);
            }
        }

        /// <summary>
        /// Acts only when cgtyAttribute reads "CUS"; in any other mode FactoryValue is left
        /// untouched. The interpreter default and the stored value are compared by their ToString
        /// text. For example, a default of 50 against a stored 50 makes no change and raises no
        /// ChangeFrom.
        /// </summary>
        protected virtual void UpdateParameterFactoryValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            if (cgtyAttribute.AsString() == "CUS")
            {
                var tmpAtt = parameter.GetAttribute("FactoryValue");
                if (tmpAtt != null)
                {
                    var tmpValue = ps3Interpreter.GetParameterDefaultValue(sMnemo);
                    if (tmpValue.ToString() != tmpAtt.AsObject().ToString())
                    {
                        tmpAtt.ChangeFrom(sender, tmpValue);
                    }
                }
            }
        }

        /// <summary>
        /// Has two sources. In "CUS" mode, UserFactoryValue comes from the interpreter default.
        /// Otherwise it is copied from the Value2 attribute, and left as is if the parameter has no
        /// Value2. In both branches it is written only when the text forms differ.
        /// </summary>
        protected virtual void UpdateParameterUserFactoryValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var userFactoryAtt = parameter.GetAttribute(_ATTRIBUTE_USERFSVALUE);
            if (userFactoryAtt != null)
            {
                if (cgtyAttribute.AsString() == "CUS")
                {
                    var factoryValue = ps3Interpreter.GetParameterDefaultValue(sMnemo);
                    if (factoryValue.ToString() != userFactoryAtt.AsObject().ToString())
                    {
                        userFactoryAtt.ChangeFrom(sender, factoryValue);
                    }
                }
                else
                {
                    var value2Att = parameter.GetAttribute(_ATTRIBUTE_VALUE2);
                    if (value2Att != null)
                    {
                        if (sMnemo == BrhParameter)
                        {
                            // For the BRH parameter, the Value2 text is parsed as an integer to
                            // reset the BRH defaults before the copy. This runs even when the copy
                            // itself turns out to be unnecessary. Convert.ToInt32 throws
                            // FormatException on non-integer text.
                            SetBrhParametersDefaultValues(Convert.ToInt32(value2Att.AsString()));
                        }
                        object user2Value = value2Att.AsObject();
                        if (user2Value.ToString() != userFactoryAtt.AsObject().ToString())
                        {
                            userFactoryAtt.ChangeFrom(sender, user2Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs factory, user factory, then display factory, so the display factory update sees
        /// both values already refreshed.
        /// </summary>
        protected virtual void UpdateParameterFactoryValueAttributes(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            UpdateParameterFactoryValueAttribute(sender, sMnemo, parameter, ps3Interpreter);
            UpdateParameterUserFactoryValueAttribute(sender, sMnemo, parameter, ps3Interpreter);
            UpdateParameterDisplayFactoryValueAttribute(sender, sMnemo, parameter, ps3Interpreter);
        }

        /// <summary>
        /// Compares the interpreter's int minimum as text with the stored text, and writes only on
        /// a difference. For example, 0 against "0" does nothing. Stored text formatted in another
        /// way, such as with a decimal point, counts as different and is rewritten.
        /// </summary>
        protected virtual void UpdateSimpleParameterMinValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var tmpAtt = parameter.GetAttribute(_ATTRIBUTE_MINVALUE);
            if (tmpAtt != null)
            {
                int currentMinValue = ps3Interpreter.GetNumericalParameterMinValue(sMnemo);
                if (!currentMinValue.ToString().Equals(tmpAtt.AsString()))
                {
                    tmpAtt.ChangeFrom(sender, currentMinValue);
                }
            }
        }

        /// <summary>
        /// Same text comparison as the minimum, applied to the interpreter's maximum and the
        /// MaxValue attribute.
        /// </summary>
        protected virtual void UpdateSimpleParameterMaxValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var tmpAtt = parameter.GetAttribute(_ATTRIBUTE_MAXVALUE);
            if (tmpAtt != null)
            {
                int currentMaxValue = ps3Interpreter.GetNumericalParameterMaxValue(sMnemo);
                if (!currentMaxValue.ToString().Equals(tmpAtt.AsString()))
                {
                    tmpAtt.ChangeFrom(sender, currentMaxValue);
                }
            }
        }

        /// <summary>
        /// Builds an interval range of the form "+[min;max]". For example, min 0 and max 500 give
        /// "+[0;500]". It is applied to the Value attribute only when both the Min and Max
        /// attributes exist, and it is written without comparing to the current range.
        /// </summary>
        protected virtual void UpdateSimpleParameterAttributeRange(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var tmpMaxAtt = parameter.GetAttribute(_ATTRIBUTE_MAXVALUE);
            var tmpMinAtt = parameter.GetAttribute(_ATTRIBUTE_MINVALUE);
            var tmpCurrentValueAttribute = parameter.GetAttribute(_ATTRIBUTE_VALUE);
            if (tmpMaxAtt != null && tmpMinAtt != null)
            {
                string currentMaxValue = ps3Interpreter.GetNumericalParameterMaxValue(sMnemo).ToString();
                string currentMinValue = ps3Interpreter.GetNumericalParameterMinValue(sMnemo).ToString();
                var sb = new StringBuilder();
                sb.Append("+[");
                sb.Append(currentMinValue);
                sb.Append(";");
                sb.Append(currentMaxValue);
                sb.Append("]");
                tmpCurrentValueAttribute.UpdateRange(sb.ToString());
            }
        }

        /// <summary>
        /// The range text is an interval followed by a value list. For example, min 0, max 10 and
        /// possible values A and B give "+[0;10]+{A§B}". With no possible values the list part is
        /// "+{}".
        /// </summary>
        protected virtual void UpdateMixedParameterAttributeRange(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var tmpMaxAtt = parameter.GetAttribute(_ATTRIBUTE_MAXVALUE);
            var tmpMinAtt = parameter.GetAttribute(_ATTRIBUTE_MINVALUE);
            var tmpCurrentValueAttribute = parameter.GetAttribute(_ATTRIBUTE_VALUE);


            // Fallback interval, kept when the parameter lacks either the Min or the Max
            // attribute.
            string minMaxRange = "+[0;255]";
            if (tmpMaxAtt != null && tmpMinAtt != null)
            {
                string currentMaxValue = ps3Interpreter.GetNumericalParameterMaxValue(sMnemo).ToString();
                string currentMinValue = ps3Interpreter.GetNumericalParameterMinValue(sMnemo).ToString();
                var sb = new StringBuilder();
                sb.Append("+[");
                sb.Append(currentMinValue);
                sb.Append(";");
                sb.Append(currentMaxValue);
                sb.Append("]");
                minMaxRange = sb.ToString();
            }

            string listValues = "+{";
            // Values are taken in the enumeration order of the interpreter's dictionary, so that
            // order decides the order in the list.
            foreach (var item in ps3Interpreter.GetParameterPossibleValues(sMnemo).Values)
            {
                // The separator is skipped for the first item because "+{" is exactly two
                // characters long. An empty first item leaves the length at 2, so items "" and "X"
                // produce "+{X}".
                if (listValues.Length > 2)
                {
                    listValues += "§";
                }
                listValues += item;
            }
            listValues += "}";

            tmpCurrentValueAttribute.UpdateRange(minMaxRange + listValues);
        }

        /// <summary>
        /// Mnemos in ignoredEnumMnemosForRangeUpdate are skipped entirely. Otherwise a "+{a§b}"
        /// list is built from the possible values. It is applied to the Value attribute if present,
        /// and the boolean range-changed attribute is then flipped.
        /// </summary>
        protected virtual void UpdateEnumParameterAttributeRange(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            if (!ignoredEnumMnemosForRangeUpdate.Contains(sMnemo))
            {
                var tmpAtt = parameter.GetAttribute(_ATTRIBUTE_VALUE);
                string range = "+{";
                foreach (var item in ps3Interpreter.GetParameterPossibleValues(sMnemo).Values)
                {
                    if (range.Length > 2)
                    {
                        range += "§";
                    }
                    range += item;
                }
                range += "}";
                if (tmpAtt != null)
                {
                    tmpAtt.UpdateRange(range);
                }
                // The flip happens even without a Value attribute and even when the list text is
                // unchanged. Flipping always produces a value different from the previous one,
                // whichever it was. The change is attributed to this brick, not to the sender
                // argument.
                var rangeChangedAttribute = parameter.GetAttribute(RangeChangedAttributeName) as BooleanAttribute;
                if (rangeChangedAttribute is not null)
                {
                    var currentValue = rangeChangedAttribute.AsBoolean();
                    rangeChangedAttribute.ChangeFrom(this, !currentValue);
                }
            }
        }

        protected virtual void UpdateParameterPossibleValues(string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            ps3Interpreter.getParameterType(sMnemo);
        }


        /// <summary>
        /// A parameter carrying the displayed-value attribute must also carry the Value attribute,
        /// since valueAtt is used without a check. For enum and string types, the displayed text
        /// depends on the Value's own displayed text. If that text is numeric, the interpreter's
        /// displayed text is used; if it is a label, the label is kept. For other types, the
        /// interpreter's text is used.
        /// </summary>
        protected virtual void UpdateParameterDisplayedValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var displayedValueAtt = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_VALUE);
            var valueAtt = parameter.GetAttribute(_ATTRIBUTE_VALUE);
            if (displayedValueAtt != null)
            {
                // Queried in every case, even on the path that ends up writing the Value
                // attribute's label instead.
                string currentDisplayedValue = ps3Interpreter.GetParameterDisplayedCurrentValue(sMnemo);
                if (valueAtt.DataType is IEnumDerivedType || valueAtt.DataType is StringType)
                {
                    string currentValue = valueAtt.AsDisplayedValue();
                    if (IsNumeric(currentValue, sMnemo)) //NOSONAR : CSharpSquid:S1066 Merging these conditions will reduce the readability of the code
                    {
                        if (!currentDisplayedValue.Equals(displayedValueAtt.AsString()))
                        {
                            displayedValueAtt.ChangeFromString(sender, currentDisplayedValue);
                        }
                    }
                    else if (!currentValue.Equals(displayedValueAtt.AsString()))
                    {
                        displayedValueAtt.ChangeFromString(sender, currentValue);
                    }
                }
                else
                {
                    // For BRH bit mnemos, the Value attribute's own displayed text replaces the
                    // interpreter's text.
                    if (BRHBits.Contains(sMnemo))
                    {
                        currentDisplayedValue = valueAtt.AsDisplayedValue();
                    }
                    // Written only when the text differs from what is already stored, so an
                    // unchanged value causes no ChangeFromString.
                    if (!currentDisplayedValue.Equals(displayedValueAtt.AsString()))
                    {
                        displayedValueAtt.ChangeFromString(sender, currentDisplayedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Needs the Min attribute whenever the displayed-min attribute exists. For enum and string
        /// types, a numeric min text takes the interpreter's displayed min, and a label is copied
        /// as is. That branch writes without comparing; only the other types compare with the
        /// stored text first.
        /// </summary>
        protected virtual void UpdateParameterDisplayedMinValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var minDisplayedValueAtt = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_MINVALUE);
            var tmpMinAtt = parameter.GetAttribute(_ATTRIBUTE_MINVALUE);
            if (minDisplayedValueAtt != null)
            {
                string currentDisplayedMinValue = ps3Interpreter.GetParameterDisplayedMinValue(sMnemo);
                if (tmpMinAtt.DataType is IEnumDerivedType || tmpMinAtt.DataType is StringType)
                {
                    string tmpMinAttDisplayedValue = tmpMinAtt.AsDisplayedValue();
                    if (IsNumeric(tmpMinAttDisplayedValue, sMnemo))
                    {
                        minDisplayedValueAtt.ChangeFromString(sender, currentDisplayedMinValue);
                    }
                    else
                    {
                        minDisplayedValueAtt.ChangeFromString(sender, tmpMinAttDisplayedValue);
                    }
                }
                else if (!currentDisplayedMinValue.Equals(minDisplayedValueAtt.AsString()))
                {
                    minDisplayedValueAtt.ChangeFromString(sender, currentDisplayedMinValue);
                }
            }
        }

        /// <summary>
        /// Mirrors the displayed-min logic using the Max attribute and the interpreter's displayed
        /// maximum. It has the same precondition: the Max attribute must exist whenever the
        /// displayed-max attribute does.
        /// </summary>
        protected virtual void UpdateParameterDisplayedMaxValueAttribute(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var maxDisplayedValueAtt = parameter.GetAttribute(_ATTRIBUTE_DISPLAYED_MAXVALUE);
            var tmpMaxAtt = parameter.GetAttribute(_ATTRIBUTE_MAXVALUE);
            if (maxDisplayedValueAtt != null)
            {
                string currentDisplayedMaxValue = ps3Interpreter.GetParameterDisplayedMaxValue(sMnemo);
                if (tmpMaxAtt.DataType is IEnumDerivedType || tmpMaxAtt.DataType is StringType)
                {
                    string tmpMaxAttDisplayedValue = tmpMaxAtt.AsDisplayedValue();
                    if (IsNumeric(tmpMaxAttDisplayedValue, sMnemo))
                    {
                        maxDisplayedValueAtt.ChangeFromString(sender, currentDisplayedMaxValue);
                    }
                    else
                    {
                        maxDisplayedValueAtt.ChangeFromString(sender, tmpMaxAttDisplayedValue);
                    }
                }
                else if (!currentDisplayedMaxValue.Equals(maxDisplayedValueAtt.AsString()))
                {
                    maxDisplayedValueAtt.ChangeFromString(sender, currentDisplayedMaxValue);
                }
            }
        }

        /// <summary>
        /// Acts only when the UnitId, UnitLabel and GpBasedUnit attributes all exist and
        /// GpBasedUnit is true. An interpreter unit id missing from dicoUnitParameterById leaves
        /// both attributes unchanged. Otherwise the id and the unit's short label are written
        /// together, with this brick as sender.
        /// </summary>
        protected virtual void UpdateParameterUnit(object sender, string sMnemo, IParameter parameter, IATV320Interpreter ps3Interpreter)
        {
            var unitIdAtt = parameter.GetAttribute(_ATTRIBUTE_UNITID);
            var unitLabelAtt = parameter.GetAttribute(_ATTRIBUTE_UNITLABEL);
            var gpBasedUnit = parameter.GetAttribute(_ATTRIBUTE_GPBASEDUNIT);

            if (unitIdAtt != null && unitLabelAtt != null && gpBasedUnit != null && gpBasedUnit.AsBoolean())
            {
                string currentUnitId = ps3Interpreter.getParameterUnitId(sMnemo);
                if (dicoUnitParameterById.ContainsKey(currentUnitId))
                {
                    var labelAtt = dicoUnitParameterById[currentUnitId].GetAttribute(_ATTRIBUTE_SHORTLABEL);
                    unitIdAtt.ChangeFromString(this, currentUnitId);
                    unitLabelAtt.ChangeFromString(this, labelAtt.AsString());
                }
            }
        }

        /// <summary>
        /// Each call creates a new interpreter bound to the kernel. Because the method is virtual,
        /// a derived brick can return another IATV320Interpreter.
        /// </summary>
        protected virtual IATV320Interpreter InstantiatePs3Interpreter()
        {
            return new ATV320Interpreter.ATV320Interpreter(kernel);
        }
        #endregion

        #region Releasable members
        /// <summary>
        /// Sets m_Released before any teardown step. Handlers are detached only when systemDevice
        /// is set. Every other attribute is checked for null first; synchronizationAtt is used
        /// without a check. The interpreters are finalized whether or not systemDevice is set, and
        /// base.Releasing runs last.
        /// </summary>
        protected override void Releasing()
        {
            m_Released = true;
            if (systemDevice != null)
            {
                systemDevice.TopologyApplied -= OnTopologyApplied; //NOSONAR : CSharpSquid:S3884 signature correct, but linguistic error : SonarQube suggests that it could refers to the member EventHandlerWhichMustBeComCompliant<T>::Invoke
                synchronizationAtt.ValueChanged -= synchronizationAtt_ValueChanged;
                if (pcdValAttr != null)
                {
                    pcdValAttr.ValueChanged -= pcdValAttr_ValueChanged;
                }
                if (cnfsAttribute != null)
                {
                    cnfsAttribute.ValueChanged -= SetActiveConfiguration;
                }
                if (persistenetAttribute != null)
                {
                    persistenetAttribute.ValueChanged -= persistenetAttribute_ValueChanged;
                }
                if (mptsRAMValueAttribute != null)
                {
                    mptsRAMValueAttribute.ValueChanged -= mptsRAMValueAttribute_ValueChanged;
                }
                if (accessManageAtt != null)
                {
                    accessManageAtt.ValueChanged -= OnAccessManageValueChanged;
                }
                if (userLevelAtt != null)
                {
                    userLevelAtt.ValueChanged -= OnUserModeValueChanged;
                }
                if (ap25Attribute != null)
                {
                    ap25Attribute.ValueChanged -= ap25Attribute_ValueChanged;
                }
                if (frhAttribute != null)
                {
                    frhAttribute.ValueChanged -= frhAttribute_ValueChanged;
                }
                if (activeConfigAttribute != null)
                {
                    activeConfigAttribute.ValueChanged -= configuration_ValueChanged;
                }
              
                // These register-bit attributes share one handler, and so do the two chax
                // attributes and the two status attributes. Each one must be detached separately.
                if (il1rAttribute != null)
                {
                    il1rAttribute.ValueChanged -= registerBitAttribute_ValueChanged;
                }
                if (cmdAttribute != null)
                {
                    cmdAttribute.ValueChanged -= registerBitAttribute_ValueChanged;
                }
                if (cmd1Attribute != null)
                {
                    cmd1Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
                }
                if (cmd2Attribute != null)
                {
                    cmd2Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
                }
                if (cmd3Attribute != null)
                {
                    cmd3Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
                }
                if (cmd4Attribute != null)
                {
                    cmd4Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
                }
                if (cha1Attribute != null)
                {
                    cha1Attribute.ValueChanged -= chaxAttribute_ValueChanged;
                }
                if (cha2Attribute != null)
                {
                    cha2Attribute.ValueChanged -= chaxAttribute_ValueChanged;
                }
                if (currentDCInjection != null)
                {
                    currentDCInjection.ValueChanged -= statusAttribute_ValueChanged;
                }
                if (motorRunningStatus != null)
                {
                    motorRunningStatus.ValueChanged -= statusAttribute_ValueChanged;
                }
                if (editingMode != null)
                {
                    editingMode.ValueChanged -= editingMode_ValueChanged;
                }
                if (connexionAttribute != null)
                {
                    connexionAttribute.ValueChanged -= connexionAttribute_ValueChanged;
                }
                if (switchModeAtt != null)
                {
                    switchModeAtt.ValueChanged -= switchmodeAtt_ValueChanged;
                }
                if (onOkOfFSBtnAttribute != null)
                {
                    onOkOfFSBtnAttribute.ValueChanged -= onOkOfFSBtnAttribute_ValueChanged;
                }
            }

            // The lock is taken once per interpreter, not around the whole loop. Other users of
            // LockAccess can therefore run between two finalizations.
            foreach (var gp in dicoGpByConfId.Values)
            {
                lock (LockAccess)
                {
                    gp.ps3Interpreter.FinalizePam();
                }
            }
            base.Releasing();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Maps every name in _DEVICE_CONFIG to its first entry and returns any other name
        /// unchanged. For example, with {A, B}, both "A" and "B" give "A", while "C" gives "C".
        /// </summary>
        private string GetGpNameForConfig(string config)
        {
            string gpName = config;
            if (_DEVICE_CONFIG.Contains(config))
            {
                gpName = _DEVICE_CONFIG[0];
            }
            return gpName;
        }

        /// <summary>
        /// Suppressed while the model is loading or in pretreatments mode. Both branches raise the
        /// same "SaveRequest" event; saveNow only chooses between SaveNowRequired and
        /// SaveNowNotRequired as the argument.
        /// </summary>
        private void NotifyToFDTSaveRequest(bool saveNow)
        {
            if (!bModelIsLoading && !isInPretreatmentsMode)
            {
                if (saveNow)
                {
                    kernel.ServicesManager.NotifyEvent("SaveRequest", SaveNowRequired);
                }
                else
                {
                    kernel.ServicesManager.NotifyEvent("SaveRequest", SaveNowNotRequired);
                }
            }
        }

        /// <summary>
        /// Uses the same loading and pretreatments suppression as the save request, with
        /// ON_PARAMETER_CHANGED_ROOT as the event argument.
        /// </summary>
        private void NotifyToFDTOnParameterChanged()
        {
            if (!bModelIsLoading && !isInPretreatmentsMode)
            {
                kernel.ServicesManager.NotifyEvent("OnParameterChanged", ON_PARAMETER_CHANGED_ROOT);
            }
        }

        /// <summary>
        /// Runs under lockObject. While loadingFromSavedData is set, the call writes nothing and
        /// only clears the flag, so exactly one call is consumed. Otherwise it needs waitDialog and
        /// an object[] holding, in order, the pairs, the MPTS int and the dialog bool. Shorter or
        /// mistyped arrays are ignored silently, and extra elements are unused.
        /// </summary>
        private void ApplyOptimizedParameters(object argument)
        {
            lock (lockObject)
            {
                if (!loadingFromSavedData)
                {
                    if (waitDialog is not null
                        && argument is object[] args && args.Length > 2 && args[0] is IEnumerable<KeyValuePair<string, string>> paramsToBeWritten && args[1] is int mptsValue && args[2] is bool launchWaitDialogBox)
                    {
                        if (launchWaitDialogBox)
                        {
                            waitDialog.LaunchWaitDialogBox();
                        }
                        Stopwatch watch = new Stopwatch();
                        watch.Start();
                        // The MPTS value is written before any parameter, and skipped if the
                        // attribute is absent.
                        mptsRAMValueAttribute?.ChangeFrom(this, mptsValue);
                        // Consistency stays disabled for all the writes and is re-enabled once
                        // after the last one.
                        DisableConsistency();
                        if (RamConfiguration != null)
                        {
                            // Pairs are applied in enumeration order, so a duplicate mnemo ends
                            // with its last value. Unknown mnemos and parameters without a Value
                            // attribute are skipped. Values are passed as text, so the conversion
                            // is left to each attribute.
                            foreach (KeyValuePair<string, string> kv in paramsToBeWritten)
                            {
                                var parameter = RamConfiguration.GetParameter(kv.Key);
                                if (parameter is not null)
                                {
                                    var tmpAtt = parameter.GetAttribute(_ATTRIBUTE_VALUE);
                                    if (tmpAtt is not null)
                                    {
                                        tmpAtt.ChangeFromString(this, kv.Value);
                                    }
                                }
                            }
                        }
                        EnableConsistency();
                        if (launchWaitDialogBox)
                        {
                            waitDialog.CloseWaitDialogBox();
                        }
                    }
                }
                else
                {
                    loadingFromSavedData = false;
                }
            }
        }

        /// <summary>
        /// Returns an empty list when either file is missing, after reporting a Medium error. It
        /// also returns an empty list when no drive reference is accepted or either drive attribute
        /// is null. Only the mapping file is extracted when the data folder is zipped; the schema
        /// path is used as resolved.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetOptimizedParameters(string currentFirmware, int mptsValue)
        {
            string mappingConfigFile = kernel.GetFullAbsoluteDataPath(null, Settings.Default.MotorReferenceConfigurationFilePath);
            string mappingSchemaFile = kernel.GetFullAbsoluteDataPath(null, Settings.Default.MotorReferenceSchemaFilePath);
            List<KeyValuePair<string, string>> optimizedParameters = new List<KeyValuePair<string, string>>(0);
            if (kernel != null && kernel.FilesManager.DataFolderZipped)
            {
                tempFileInformation = kernel.FilesManager.ExtractFileToIsoLatedStorage(mappingConfigFile);
                mappingConfigFile = tempFileInformation[0];
            }

            if (!File.Exists(mappingConfigFile))
            {
                kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Medium, String.Format(CultureInfo.CurrentCulture
                    , Resources.MotorReferenceMappingConfigMissing
                    , mappingConfigFile));

                return optimizedParameters;
            }

            if (!File.Exists(mappingSchemaFile))
            {
                kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Medium, String.Format(CultureInfo.CurrentCulture
                    , Resources.MotorReferenceMappingSchemaMissing
                    , mappingSchemaFile));

                return optimizedParameters;
            }
            // Reads the mapping as UTF-8 with schema validation. Without a validation handler, an
            // invalid document throws while the XPathDocument loads, and the exception is not
            // caught here.
            using (TextReader textReader = new StreamReader(mappingConfigFile, Encoding.UTF8))
            {
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                xmlReaderSettings.Schemas.Add(Settings.Default.DefaultSchemaNamespace, mappingSchemaFile);
                xmlReaderSettings.ValidationType = ValidationType.Schema;
                using (XmlReader xmlReader = XmlReader.Create(textReader, xmlReaderSettings))
                {
                    XPathDocument xPathDocument;
                    xPathDocument = new XPathDocument(xmlReader);
                    XPathNavigator navigator;
                    navigator = xPathDocument.CreateNavigator();
                    XmlNamespaceManager nsmgr;
                    nsmgr = new XmlNamespaceManager(navigator.NameTable);
                    nsmgr.AddNamespace("sch", Settings.Default.DefaultSchemaNamespace);

                    // Selects every DriveReference that owns a MotorReference with this MPTS
                    // value. XPath compares the attribute as a number, so for mptsValue 3, an
                    // attribute "03" also matches.
                    XPathNodeIterator nodeIterator = navigator.Select("/sch:DriveReferenceList/sch:DriveReference/sch:MotorReference[@MPTSValue=" + mptsValue.ToString() + "]/parent::sch:DriveReference", nsmgr);

                    if (nodeIterator.Current != null)
                    {
                        string selectedFirmwareVersion = string.Empty;
                        // Stops at the first candidate whose firmwareVersion equals
                        // currentFirmwareVersion. If none matches, selectedFirmwareVersion holds
                        // the last version read when the iterator runs out.
                        do //Check if there is a matching between the actuel firmware version of the drive and the referencing of the motor
                        {
                            selectedFirmwareVersion = nodeIterator.Current.GetAttribute("firmwareVersion", String.Empty);

                        } while (currentFirmwareVersion != selectedFirmwareVersion && nodeIterator.MoveNext());

                        if (driveReferenceAttribute is not null && driveVersionAttribute is not null)
                        {
                            // Accepts the selected reference when the drive version attribute
                            // equals its firmwareVersion, or when the reference uses the "*"
                            // wildcard.
                            if (String.Equals(driveVersionAttribute.AsString(), selectedFirmwareVersion) || String.Equals("*", selectedFirmwareVersion))
                            {
                                //If yes, load the parameters configured for the motor
                                nodeIterator = nodeIterator.Current.Select("./sch:MotorReference[@MPTSValue=" + mptsValue.ToString() + "]", nsmgr);
                                // Takes the first motor reference with this MPTS value inside the
                                // drive reference that matched.
                                nodeIterator.MoveNext();
                                if (nodeIterator.Current != null)
                                {
                                    XPathNodeIterator paramIterator = nodeIterator.Current.Select("./sch:Parameter", nsmgr);
                                    // Count works on a clone of the iterator, so sizing the list
                                    // does not move paramIterator.
                                    optimizedParameters = new List<KeyValuePair<string, string>>(paramIterator.Count);
                                    while (paramIterator.MoveNext() && paramIterator.Current != null)
                                    {
                                        // XPathNavigator.GetAttribute returns an empty string for
                                        // a missing attribute, so a Parameter without mnemo or
                                        // value yields an empty key or value, not an exception.
                                        string mnemo = paramIterator.Current.GetAttribute("mnemo", String.Empty);
                                        string value = paramIterator.Current.GetAttribute("value", String.Empty);
                                        optimizedParameters.Add(new KeyValuePair<string, string>(mnemo, value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The list holds the chosen motor reference's parameters in document order, or stays
            // empty when nothing was accepted.
            return optimizedParameters;
        }

        #endregion

    }
}
