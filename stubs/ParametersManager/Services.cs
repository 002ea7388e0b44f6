// Stand-in for the host's parameter-model engine, services and tools part (ParametersManager.Services,
// ParametersManager.Tools): the "ParametersManagerServices" internal service doing the value
// conversions PMServicesType names, and the element copier.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ArchitectureLayer.Services;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Services
{
    /// <summary>The requests of the "ParametersManagerServices" internal service (first argument).</summary>
    public enum PMServicesType
    {
        /// <summary>(attr) → [stored value as text]</summary>
        GetEmbeddedData,
        /// <summary>(attr) → [displayed value]</summary>
        GetDisplayedValue,
        /// <summary>(attr, displayed) → [true when the attribute took the value]</summary>
        SetDisplayedValueToEmbedded,
        /// <summary>(attr, displayed) → [storage value of that displayed text], the attribute unchanged; [null] when it does not convert</summary>
        GetEmbeddedValueFromDisplayedValue,
        /// <summary>(attr, displayed) → sets the value brought into the range's bounds; [displayed value after]</summary>
        SetDisplayBoundValue,
        /// <summary>(attr, displayed) → [true when the value converts and lies in the range]</summary>
        CheckIfValueIsInLimits,
        /// <summary>(attr, displayed) → [displayed text one step above, kept in the range; for an enumeration the next allowed item's label]</summary>
        GetIncVal,
        /// <summary>(attr, displayed) → [displayed text one step below, kept in the range; for an enumeration the previous allowed item's label]</summary>
        GetDecVal,
        /// <summary>(attr, text) → [displayed text of that value (text, item label or code)]</summary>
        ConvertTo,
        /// <summary>(attr, displayed) → sets it; [true when taken]</summary>
        ConvertFrom,
        /// <summary>(attr) → [displayed value followed by the parameter's UnitLabel, if any]</summary>
        ConvertToMandU,
        /// <summary>(attr, displayed) → [raw value text]</summary>
        Value2Raw,
    }

    /// <summary>The internal service "ParametersManagerServices": Execute(PMServicesType, attribute, [text]).
    /// A parameters-manager brick registers it in its kernel's services manager when it loads a model.</summary>
    public class ParametersManagerServices : SynchronousService
    {
        public const string ServiceId = "ParametersManagerServices";

        public ParametersManagerServices(IServiceOwner owner) : base(ServiceId, owner) { }

        protected override object[] DoExecute(params object[] args)
        {
            var request = (PMServicesType)args[0];
            var attribute = (Valorizations.Attributes.Attribute)args[1];
            string text = args.Length > 2 ? Convert.ToString(args[2], CultureInfo.InvariantCulture) : null;
            DataType type = attribute.DataType;
            switch (request)
            {
                case PMServicesType.GetEmbeddedData: return new object[] { attribute.AsString() };
                case PMServicesType.GetDisplayedValue: return new object[] { attribute.AsDisplayedValue() };
                case PMServicesType.SetDisplayedValueToEmbedded:
                case PMServicesType.ConvertFrom: return new object[] { attribute.ChangeFromDisplayedString(this, text) };
                case PMServicesType.GetEmbeddedValueFromDisplayedValue: return new object[] { TryConvert(() => type.FromDisplayed(text)) };
                case PMServicesType.CheckIfValueIsInLimits:
                    object value = TryConvert(() => type.FromDisplayed(text));
                    return new object[] { value != null && attribute.Range.Contains(type, value) };
                case PMServicesType.SetDisplayBoundValue:
                    object bounded = TryConvert(() => Bound(attribute, type.FromDisplayed(text), 0));
                    if (bounded != null) attribute.ChangeFrom(this, bounded);
                    return new object[] { attribute.AsDisplayedValue() };
                case PMServicesType.GetIncVal:
                case PMServicesType.GetDecVal:
                    int step = request == PMServicesType.GetIncVal ? 1 : -1;
                    if (type is AbstractEnumType) return new object[] { StepItem(attribute, (AbstractEnumType)type, text, step) };
                    object stepped = TryConvert(() => Bound(attribute, type.FromDisplayed(text), step));
                    return new object[] { stepped == null ? null : type.ToDisplayed(stepped) };
                case PMServicesType.ConvertTo:
                    object converted = TryConvert(() => type.FromString(text));
                    return new object[] { converted == null ? null : type.ToDisplayed(converted) };
                case PMServicesType.ConvertToMandU:
                    IAttribute unit = (attribute.Parent as IParameter)?.GetAttribute("UnitLabel");
                    string unitText = unit?.AsString();
                    return new object[] { attribute.AsDisplayedValue() + (string.IsNullOrEmpty(unitText) ? "" : " " + unitText) };
                case PMServicesType.Value2Raw:
                    object raw = TryConvert(() => type.FromDisplayed(text));
                    return new object[] { raw == null ? null : type.ToText(raw) };
            }
            return new object[0];
        }

        private static object TryConvert(Func<object> convert)
        {
            try
            {
                return convert();
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>The label of the next (step 1) or previous (step -1) item the range allows, staying on the last one at either end.</summary>
        private static string StepItem(Valorizations.Attributes.Attribute attribute, AbstractEnumType type, string label, int step)
        {
            var allowed = type.Items.Where(i => attribute.Range.Contains(type, type.Storage.FromObject(i.Code))).ToList();
            EnumItem current = type.FindByText(label ?? "");
            int index = current == null ? -1 : allowed.IndexOf(current);
            if (allowed.Count == 0) return label;
            if (index < 0) return allowed[step > 0 ? 0 : allowed.Count - 1].Label;
            return allowed[Math.Max(0, Math.Min(allowed.Count - 1, index + step))].Label;
        }

        /// <summary>The value moved by step raw units and brought into the nearest interval of the range (numbers only).</summary>
        private static object Bound(Valorizations.Attributes.Attribute attribute, object value, int step)
        {
            var numeric = (attribute.DataType as NumericType) ?? (attribute.DataType as ItemsType)?.Storage;
            if (numeric == null) return value;
            decimal d = Convert.ToDecimal(value, CultureInfo.InvariantCulture) + step;
            var intervals = attribute.Range.AllowedValues.OfType<Valorizations.Attributes.Ranges.IntervalRange>().Select(r => Tuple.Create(r.Min, r.Max)).ToList();
            if (intervals.Count > 0 && !intervals.Any(i => d >= i.Item1 && d <= i.Item2))
            {
                decimal lowest = intervals.Min(i => i.Item1), highest = intervals.Max(i => i.Item2);
                d = d < lowest ? lowest : d > highest ? highest
                    : (step >= 0 ? intervals.Where(i => i.Item1 > d).Min(i => i.Item1) : intervals.Where(i => i.Item2 < d).Max(i => i.Item2));
            }
            return attribute.DataType.FromObject(numeric.FromObject(d));
        }
    }
}

namespace ParametersManager.Tools
{
    /// <summary>Copies chosen attributes from one parameter to another (source id → target id), as text.</summary>
    public class ParametersManagerElementCopier
    {
        private readonly List<KeyValuePair<string, string>> attributesToCopy = new List<KeyValuePair<string, string>>();

        public void Reset() { attributesToCopy.Clear(); }

        public void AddAttributeToCopy(string sourceAttributeId, string targetAttributeId)
        {
            attributesToCopy.Add(new KeyValuePair<string, string>(sourceAttributeId, targetAttributeId));
        }

        public void CopyParameter(IParameter source, IParameter target)
        {
            foreach (var pair in attributesToCopy)
            {
                IAttribute from = source.GetAttribute(pair.Key);
                IAttribute to = target.GetAttribute(pair.Value);
                if (from != null && to != null) to.ChangeFromString(this, from.AsString());
            }
        }
    }
}
