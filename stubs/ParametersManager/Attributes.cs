// Stand-in for the host's parameter-model engine, attributes part (ParametersManager.Valorizations.Attributes.*):
// an attribute stores one value in the storage form of its data type, converts it to and from text,
// displayed text, hex and bytes, keeps a range, holds properties (themselves attributes, PPT#…) and
// raises ValueChanged when a change really alters the value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes.Ranges;

namespace ParametersManager.Valorizations.Attributes
{
    public delegate void IAttributeValueChangedHandler(object sender, IAttribute attribute);

    public interface IAttribute : IElement
    {
        event IAttributeValueChangedHandler ValueChanged;
        DataType DataType { get; }
        object AsObject();
        string AsString();
        bool AsBoolean();
        byte[] AsBytes();
        string AsDisplayedValue();
        string AsHexString();
        IList AsList();
        bool ChangeFrom(object sender, object value);
        bool ChangeFromString(object sender, string value);
        bool ChangeFromDisplayedString(object sender, string value);
        bool ChangeFromHexString(object sender, string value);
        void UpdateRange(string range);
        Range Range { get; }
    }

    /// <summary>An attribute with properties (PPT#…) and a range.</summary>
    public interface IExtendedAttribute : IAttribute
    {
        IAttribute GetProperty(string id);
        IList<IAttribute> GetProperties();
    }

    /// <summary>Marks the numeric attributes (values that can be stepped up and down).</summary>
    public interface IIncrementable
    {
    }

    /// <summary>Attributes over enumerations: conversions between codes and displayed labels.</summary>
    public interface IEnumerableAttribute : IAttribute
    {
        string GetDisplayedValueFromCode(string code);
        string GetCodeValueFromDisplayedValue(string displayedValue);
    }

    public abstract class Attribute : ModelElement, IExtendedAttribute
    {
        private object value;
        private readonly List<IAttribute> properties = new List<IAttribute>();
        private Range range;

        protected Attribute(string id, DataType dataType) : base(id) { DataType = dataType; }

        public event IAttributeValueChangedHandler ValueChanged;

        public DataType DataType { get; private set; }

        /// <summary>The range in force: the one last given to UpdateRange, else the type's own.</summary>
        public Range Range { get { return range ?? (range = new Range(DataType.GetRange())); } }

        /// <summary>When false the range is not checked on changes (the brick turns it off for mixed values).</summary>
        public bool RangeCheckRequired { get; set; } = true;

        public override string Prefix { get { return Parent is IAttribute ? "PPT#" : "ATB#"; } }

        /// <summary>Sets the value without any event (model loading).</summary>
        public void Initialize(string text)
        {
            value = string.IsNullOrEmpty(text) && !(DataType is StringType) ? DataType.FromObject(DefaultText()) : DataType.FromString(text ?? "");
        }

        private string DefaultText()
        {
            var items = DataType as ItemsType;
            if (items != null && items.Items.Count > 0 && !(DataType is AbstractMixedType)) return items.Items[0].Value;
            return DataType is BooleanType ? "False" : DataType is ListOfStringsType ? "" : "0";
        }

        public void AddProperty(IAttribute property)
        {
            ((ModelElement)property).Parent = this;
            properties.RemoveAll(p => p.Id == property.Id);
            properties.Add(property);
        }

        public IAttribute GetProperty(string id) { return properties.FirstOrDefault(p => p.Id == id); }

        public IList<IAttribute> GetProperties() { return properties.ToList(); }

        public object AsObject() { return value; }
        public string AsString() { return DataType.ToText(value); }
        /// <summary>The value as a boolean (text "True"/"False" or a number); false when it reads as neither.</summary>
        public bool AsBoolean()
        {
            if (value is bool) return (bool)value;
            try
            {
                return (bool)new BooleanType("Boolean").FromObject(AsString());
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return false;
            }
        }
        public byte[] AsBytes() { return DataType.ToBytes(value); }
        public string AsDisplayedValue() { return DataType.ToDisplayed(value); }
        public IList AsList() { return value as IList ?? new List<string> { AsString() }; }

        public string AsHexString()
        {
            var numeric = (DataType as NumericType) ?? (DataType as ItemsType)?.Storage;
            return numeric != null ? numeric.ToHex(value) : AsString();
        }

        public bool ChangeFrom(object sender, object newValue) { return Change(sender, () => DataType.FromObject(newValue)); }
        public bool ChangeFromString(object sender, string newValue) { return Change(sender, () => DataType.FromString(newValue)); }
        public bool ChangeFromDisplayedString(object sender, string newValue) { return Change(sender, () => DataType.FromDisplayed(newValue)); }

        public bool ChangeFromHexString(object sender, string newValue)
        {
            var numeric = (DataType as NumericType) ?? (DataType as ItemsType)?.Storage;
            if (numeric == null) return ChangeFromString(sender, newValue);
            return Change(sender, () => DataType.FromObject(numeric.FromHex(newValue)));
        }

        /// <summary>Converts, checks the range, stores; raises ValueChanged when the value differs.
        /// Returns false (value kept) when the input does not convert or lies outside the range.</summary>
        private bool Change(object sender, Func<object> convert)
        {
            object newValue;
            try
            {
                newValue = convert();
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                return false;
            }
            if (RangeCheckRequired && Range.CheckRangeEnabled && !Range.Contains(DataType, newValue)) return false;
            if (SameValue(value, newValue)) return true;
            value = newValue;
            ValueChanged?.Invoke(sender, this);
            return true;
        }

        private static bool SameValue(object a, object b)
        {
            var la = a as IList;
            var lb = b as IList;
            if (la != null && lb != null) return la.Cast<object>().SequenceEqual(lb.Cast<object>());
            return Equals(a, b);
        }

        public void UpdateRange(string newRange) { range = new Range(newRange) { CheckRangeEnabled = Range.CheckRangeEnabled }; }
    }

    public class StringAttribute : Attribute
    {
        public StringAttribute(string id, DataType type) : base(id, type) { }
    }

    public class BooleanAttribute : Attribute
    {
        public BooleanAttribute(string id, DataType type) : base(id, type) { }
    }

    public class Int16Attribute : Attribute, IIncrementable
    {
        public Int16Attribute(string id, DataType type) : base(id, type) { }
        public short Value { get { return (short)AsObject(); } }
    }

    public class UInt16Attribute : Attribute, IIncrementable
    {
        public UInt16Attribute(string id, DataType type) : base(id, type) { }
        public ushort Value { get { return (ushort)AsObject(); } }
    }

    public class Int32Attribute : Attribute, IIncrementable
    {
        public Int32Attribute(string id, DataType type) : base(id, type) { }
        public int Value { get { return (int)AsObject(); } }
    }

    public class UInt32Attribute : Attribute, IIncrementable
    {
        public UInt32Attribute(string id, DataType type) : base(id, type) { }
        public uint Value { get { return (uint)AsObject(); } }
    }

    public class ListOfStringsAttribute : Attribute
    {
        public ListOfStringsAttribute(string id, DataType type) : base(id, type) { }
    }

    /// <summary>Shared code of enumeration and mixed attributes (codes ↔ labels).</summary>
    public abstract class AbstractItemsAttribute : Attribute, IEnumerableAttribute
    {
        protected AbstractItemsAttribute(string id, DataType type) : base(id, type) { }

        private ItemsType Items { get { return (ItemsType)DataType; } }

        public string GetDisplayedValueFromCode(string code)
        {
            long c;
            EnumItem item = long.TryParse(code, NumberStyles.Integer, CultureInfo.InvariantCulture, out c) ? Items.FindByCode(c) : Items.FindByText(code);
            return item != null ? item.Label : code;
        }

        public string GetCodeValueFromDisplayedValue(string displayedValue)
        {
            // the code is the item's text value ("NO", "LI1"), as the brick compares it
            EnumItem item = Items.FindByText(displayedValue);
            return item != null ? item.Value : displayedValue;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes.Enum
{
    public abstract class AbstractEnumAttribute : AbstractItemsAttribute
    {
        protected AbstractEnumAttribute(string id, DataType type) : base(id, type) { }
    }

    public class Int16EnumAttribute : AbstractEnumAttribute
    {
        public Int16EnumAttribute(string id, DataType type) : base(id, type) { }
    }

    public class UInt16EnumAttribute : AbstractEnumAttribute
    {
        public UInt16EnumAttribute(string id, DataType type) : base(id, type) { }
    }

    public class UInt32EnumAttribute : AbstractEnumAttribute
    {
        public UInt32EnumAttribute(string id, DataType type) : base(id, type) { }
    }
}

namespace ParametersManager.Valorizations.Attributes.Mixed
{
    public abstract class AbstractMixedAttribute : AbstractItemsAttribute, IIncrementable
    {
        protected AbstractMixedAttribute(string id, DataType type) : base(id, type) { }
    }

    public class Int16MixedAttribute : AbstractMixedAttribute
    {
        public Int16MixedAttribute(string id, DataType type) : base(id, type) { }
    }

    public class UInt16MixedAttribute : AbstractMixedAttribute
    {
        public UInt16MixedAttribute(string id, DataType type) : base(id, type) { }
    }
}

namespace ParametersManager.Valorizations.Attributes.Ranges
{
    /// <summary>One part of a range: an interval of numbers or a set of texts.</summary>
    public interface IValueRange
    {
        /// <summary>Whether the stored value of an attribute of that type lies in this part.</summary>
        bool Contains(DataType type, object storedValue);
    }

    public interface ISetRange : IValueRange
    {
        /// <summary>The texts of the set (item values, labels or codes).</summary>
        IList<object> Values { get; }
    }

    public class IntervalRange : IValueRange
    {
        public IntervalRange(decimal min, decimal max) { Min = min; Max = max; }

        public decimal Min { get; private set; }
        public decimal Max { get; private set; }

        public bool Contains(DataType type, object storedValue)
        {
            if (!(type is NumericType || type is ItemsType)) return false;
            decimal d = Convert.ToDecimal(storedValue, CultureInfo.InvariantCulture);
            return d >= Min && d <= Max;
        }
    }

    public class SetRange : ISetRange
    {
        public SetRange(IEnumerable<string> values) { Values = values.Cast<object>().ToList(); }

        public IList<object> Values { get; private set; }

        public bool Contains(DataType type, object storedValue)
        {
            var items = type as ItemsType;
            EnumItem item = items?.FindByCode(Convert.ToInt64(storedValue, CultureInfo.InvariantCulture));
            var texts = item != null
                ? new[] { item.Value, item.Label, item.Code.ToString(CultureInfo.InvariantCulture) }
                : new[] { type.ToText(storedValue) };
            return Values.Any(v => texts.Contains(Convert.ToString(v, CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// A range in the engine's text form: parts "+[min;max]" (interval) and "+{a§b§c}" (set) allow values,
    /// the same parts with '-' forbid them, e.g. "+[0;50]+{NO§YES}". A value is inside when no allowed part
    /// exists or one holds it, and no forbidden part holds it. A mixed value that is one of its type's
    /// items is not checked against intervals.
    /// </summary>
    public class Range
    {
        private readonly List<IValueRange> allowed = new List<IValueRange>();
        private readonly List<IValueRange> forbidden = new List<IValueRange>();

        public Range(string text)
        {
            Text = text ?? "";
            int i = 0;
            while (i < Text.Length)
            {
                char sign = Text[i];
                if (sign != '+' && sign != '-' || i + 1 >= Text.Length) throw new FormatException("range: " + Text);
                char close = Text[i + 1] == '[' ? ']' : Text[i + 1] == '{' ? '}' : throw new FormatException("range: " + Text);
                int end = Text.IndexOf(close, i + 2);
                if (end < 0) throw new FormatException("range: " + Text);
                string body = Text.Substring(i + 2, end - i - 2);
                IValueRange part;
                if (close == ']')
                {
                    string[] bounds = body.Split(';');
                    part = new IntervalRange(decimal.Parse(bounds[0], CultureInfo.InvariantCulture), decimal.Parse(bounds[1], CultureInfo.InvariantCulture));
                }
                else
                    part = new SetRange(body.Split(new[] { '§' }, StringSplitOptions.RemoveEmptyEntries));
                (sign == '+' ? allowed : forbidden).Add(part);
                i = end + 1;
            }
        }

        public string Text { get; private set; }
        /// <summary>Whether changes are checked against this range (on by default).</summary>
        public bool CheckRangeEnabled { get; set; } = true;
        public IList<IValueRange> AllowedValues { get { return allowed; } }
        public IList<IValueRange> ForbiddenValues { get { return forbidden; } }

        public bool Contains(DataType type, object storedValue)
        {
            IEnumerable<IValueRange> allowedParts = allowed;
            var mixed = type as AbstractMixedType;
            if (mixed != null && mixed.FindByCode(Convert.ToInt64(storedValue, CultureInfo.InvariantCulture)) != null)
                allowedParts = allowed.OfType<ISetRange>().ToList();
            return (!allowedParts.Any() || allowedParts.Any(r => r.Contains(type, storedValue)))
                && !forbidden.Any(r => r.Contains(type, storedValue));
        }
    }
}
