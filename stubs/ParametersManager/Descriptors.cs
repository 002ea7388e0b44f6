// Stand-in for the host's parameter-model engine, descriptors part (ParametersManager.Descriptors.*):
// the data types of a model. A data type converts values to its storage form, to text, to displayed
// text and to bytes, knows its default range and instantiates attributes of its kind.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;

using PMAttribute = ParametersManager.Valorizations.Attributes.Attribute;
namespace ParametersManager.Descriptors
{
    /// <summary>The data types a model declares (built-in ones plus the model file's own).</summary>
    public class ModelDescriptor
    {
        private readonly Dictionary<string, DataTypes.DataType> types = new Dictionary<string, DataTypes.DataType>();

        public ModelDescriptor()
        {
            foreach (var t in new DataTypes.DataType[] { new DataTypes.StringType("String"), new DataTypes.BooleanType("Boolean"),
                new DataTypes.Int16Type("Int16"), new DataTypes.UInt16Type("UInt16"), new DataTypes.Int32Type("Int32"),
                new DataTypes.UInt32Type("UInt32"), new DataTypes.ListOfStringsType("ListOfStrings") })
                types[t.Id] = t;
        }

        public DataTypes.DataType GetDataType(string id)
        {
            DataTypes.DataType t;
            return id != null && types.TryGetValue(id, out t) ? t : null;
        }

        public void AddDataType(DataTypes.DataType type) { types[type.Id] = type; }
    }
}

namespace ParametersManager.Descriptors.DataTypes
{
    public interface IDataType
    {
        string Id { get; }
    }

    /// <summary>Base of all data types; storage conversions throw FormatException/OverflowException on bad input.</summary>
    public abstract class DataType : IDataType
    {
        protected DataType(string id) { Id = id; }

        public string Id { get; private set; }

        /// <summary>A copy of the type (same id and settings).</summary>
        public DataType Copy() { return (DataType)MemberwiseClone(); }

        /// <summary>Converts any input to the storage form of the type.</summary>
        public abstract object FromObject(object value);

        public virtual object FromString(string value) { return FromObject(value); }

        public virtual string ToText(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }

        public virtual string ToDisplayed(object value) { return ToText(value); }

        public virtual object FromDisplayed(string value) { return FromString(value); }

        public virtual byte[] ToBytes(object value) { return Encoding.ASCII.GetBytes(ToText(value) ?? ""); }

        /// <summary>The type's own range, in the range text form ("+[min;max]", "+{a§b}").</summary>
        public virtual string GetRange() { return ""; }

        protected abstract PMAttribute CreateAttribute(string id);

        /// <summary>A new attribute of this type, holding the given value text.</summary>
        public IAttribute InstantiateAttribute(string id, bool readOnly, string value)
        {
            PMAttribute attribute = CreateAttribute(id);
            attribute.Initialize(value);
            if (readOnly)
            {
                var property = new BooleanAttribute("ReadOnly", new BooleanType("Boolean"));
                property.Initialize("True");
                attribute.AddProperty(property);
            }
            return attribute;
        }
    }

    public class StringType : DataType
    {
        public StringType(string id) : base(id) { }
        public override object FromObject(object value) { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }
        protected override PMAttribute CreateAttribute(string id) { return new StringAttribute(id, this); }
    }

    public class BooleanType : DataType
    {
        public BooleanType(string id) : base(id) { }

        public override object FromObject(object value)
        {
            if (value is bool) return value;
            var text = value as string;
            if (text != null)
            {
                bool b;
                if (bool.TryParse(text.Trim(), out b)) return b;
                return Convert.ToInt64(text.Trim(), CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }

        public override byte[] ToBytes(object value) { return BitConverter.GetBytes((ushort)((bool)value ? 1 : 0)); }
        public override string GetRange() { return "+{True§False}"; }
        protected override PMAttribute CreateAttribute(string id) { return new BooleanAttribute(id, this); }
    }

    /// <summary>Integer types: storage is the CLR integer of the type; displayed text is value / 10^Decimals.</summary>
    public abstract class NumericType : DataType
    {
        protected NumericType(string id, long min, long max, int size) : base(id) { TypeMin = min; TypeMax = max; Size = size; }

        public long TypeMin { get; private set; }
        public long TypeMax { get; private set; }
        /// <summary>Size in bytes of the storage.</summary>
        public int Size { get; private set; }
        public int Decimals { get; set; }

        protected abstract object Box(long value);

        public long ToLong(object value)
        {
            long result;
            var text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    result = long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                else
                    result = long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            else if (value is bool) result = (bool)value ? 1 : 0;
            else if (value is decimal || value is double || value is float) result = (long)Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            else result = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (result < TypeMin || result > TypeMax) throw new OverflowException(Id + ": " + result + " out of [" + TypeMin + ";" + TypeMax + "]");
            return result;
        }

        public override object FromObject(object value) { return Box(ToLong(value)); }

        public object FromHex(string text) { return Box(ToLong("0x" + text.Trim())); }

        public string ToHex(object value)
        {
            long v = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            ulong bits = Size == 2 ? (ushort)v : (uint)v;
            return bits.ToString("X");
        }

        public override string ToDisplayed(object value)
        {
            long v = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (Decimals == 0) return v.ToString(CultureInfo.InvariantCulture);
            return (v / (decimal)Math.Pow(10, Decimals)).ToString("F" + Decimals, CultureInfo.InvariantCulture);
        }

        public override object FromDisplayed(string value)
        {
            decimal d = decimal.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return Box(ToLong(Math.Round(d * (decimal)Math.Pow(10, Decimals))));
        }

        public override byte[] ToBytes(object value)
        {
            long v = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            return Size == 2 ? BitConverter.GetBytes((ushort)v) : BitConverter.GetBytes((uint)v);
        }

        public override string GetRange() { return "+[" + TypeMin + ";" + TypeMax + "]"; }
    }

    public class Int16Type : NumericType
    {
        public Int16Type(string id) : base(id, short.MinValue, short.MaxValue, 2) { }
        /// <summary>A ushort is a 16-bit word (as the device sends it): its bit pattern is the value.</summary>
        public override object FromObject(object value) { return value is ushort ? (short)(ushort)value : base.FromObject(value); }
        protected override object Box(long value) { return (short)value; }
        protected override PMAttribute CreateAttribute(string id) { return new Int16Attribute(id, this); }
    }

    public class UInt16Type : NumericType
    {
        public UInt16Type(string id) : base(id, ushort.MinValue, ushort.MaxValue, 2) { }
        protected override object Box(long value) { return (ushort)value; }
        protected override PMAttribute CreateAttribute(string id) { return new UInt16Attribute(id, this); }
    }

    public class Int32Type : NumericType
    {
        public Int32Type(string id) : base(id, int.MinValue, int.MaxValue, 4) { }
        protected override object Box(long value) { return (int)value; }
        protected override PMAttribute CreateAttribute(string id) { return new Int32Attribute(id, this); }
    }

    public class UInt32Type : NumericType
    {
        public UInt32Type(string id) : base(id, uint.MinValue, uint.MaxValue, 4) { }
        protected override object Box(long value) { return (uint)value; }
        protected override PMAttribute CreateAttribute(string id) { return new UInt32Attribute(id, this); }
    }

    /// <summary>A list of texts; its text form joins the items with ';'.</summary>
    public class ListOfStringsType : DataType
    {
        public ListOfStringsType(string id) : base(id) { }

        public override object FromObject(object value)
        {
            var text = value as string;
            if (text != null) return text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var items = value as System.Collections.IEnumerable;
            if (items != null) return items.Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)).ToList();
            return new List<string>();
        }

        public override string ToText(object value) { return string.Join(";", (List<string>)value); }
        protected override PMAttribute CreateAttribute(string id) { return new ListOfStringsAttribute(id, this); }
    }

    /// <summary>Common base of enumeration and mixed types: an integer storage plus named items.</summary>
    public abstract class ItemsType : DataType
    {
        protected ItemsType(string id, NumericType storage) : base(id) { Storage = storage; }

        public NumericType Storage { get; private set; }
        public IList<EnumItem> Items { get; } = new List<EnumItem>();

        public EnumItem FindByCode(long code) { return Items.FirstOrDefault(i => i.Code == code); }

        public EnumItem FindByText(string text)
        {
            text = text.Trim();
            return Items.FirstOrDefault(i => i.Value == text) ?? Items.FirstOrDefault(i => i.Label == text)
                ?? Items.FirstOrDefault(i => string.Equals(i.Value, text, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>One entry of an enumeration: numeric code, value name, displayed label.</summary>
    public class EnumItem
    {
        public EnumItem(long code, string value, string label) { Code = code; Value = value; Label = string.IsNullOrEmpty(label) ? value : label; }
        public long Code { get; private set; }
        public string Value { get; private set; }
        public string Label { get; private set; }
    }
}

namespace ParametersManager.Descriptors.DataTypes.Enums
{
    /// <summary>Marks the types whose values are enumeration entries.</summary>
    public interface IEnumDerivedType : IDataType
    {
        IList<EnumItem> Items { get; }
    }

    /// <summary>Enumeration over an integer storage: the stored value is the item code; text is the item value name.</summary>
    public abstract class AbstractEnumType : ItemsType, IEnumDerivedType
    {
        protected AbstractEnumType(string id, NumericType storage) : base(id, storage) { }

        public override object FromObject(object value)
        {
            var text = value as string;
            if (text != null)
            {
                EnumItem item = FindByText(text);
                if (item != null) return Storage.FromObject(item.Code);
            }
            object code = Storage.FromObject(value);
            if (FindByCode(Convert.ToInt64(code)) == null) throw new FormatException(Id + ": no item for " + value);
            return code;
        }

        public override string ToText(object value)
        {
            EnumItem item = FindByCode(Convert.ToInt64(value));
            return item != null ? item.Value : Storage.ToText(value);
        }

        public override string ToDisplayed(object value)
        {
            EnumItem item = FindByCode(Convert.ToInt64(value));
            return item != null ? item.Label : Storage.ToText(value);
        }

        public override byte[] ToBytes(object value) { return Storage.ToBytes(value); }
        public override string GetRange() { return "+{" + string.Join("§", Items.Select(i => i.Value)) + "}"; }
    }

    public class Int16EnumType : AbstractEnumType
    {
        public Int16EnumType(string id) : base(id, new Int16Type("Int16")) { }
        protected override PMAttribute CreateAttribute(string id) { return new Int16EnumAttribute(id, this); }
    }

    public class UInt16EnumType : AbstractEnumType
    {
        public UInt16EnumType(string id) : base(id, new UInt16Type("UInt16")) { }
        protected override PMAttribute CreateAttribute(string id) { return new UInt16EnumAttribute(id, this); }
    }

    public class UInt32EnumType : AbstractEnumType
    {
        public UInt32EnumType(string id) : base(id, new UInt32Type("UInt32")) { }
        protected override PMAttribute CreateAttribute(string id) { return new UInt32EnumAttribute(id, this); }
    }
}

namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    /// <summary>A number that may also take named values (items): text is the item name when the code has one.</summary>
    public abstract class AbstractMixedType : ItemsType
    {
        protected AbstractMixedType(string id, NumericType storage) : base(id, storage) { }

        public override object FromObject(object value)
        {
            var text = value as string;
            if (text != null)
            {
                EnumItem item = FindByText(text);
                if (item != null) return Storage.FromObject(item.Code);
            }
            return Storage.FromObject(value);
        }

        public override string ToDisplayed(object value)
        {
            EnumItem item = FindByCode(Convert.ToInt64(value));
            return item != null ? item.Label : Storage.ToDisplayed(value);
        }

        public override object FromDisplayed(string value)
        {
            EnumItem item = FindByText(value);
            return item != null ? Storage.FromObject(item.Code) : Storage.FromDisplayed(value);
        }

        public override string ToText(object value)
        {
            EnumItem item = FindByCode(Convert.ToInt64(value));
            return item != null ? item.Value : Storage.ToText(value);
        }

        public override byte[] ToBytes(object value) { return Storage.ToBytes(value); }
        public override string GetRange() { return Storage.GetRange() + "+{" + string.Join("§", Items.Select(i => i.Value)) + "}"; }
    }

    public class Int16MixedType : AbstractMixedType
    {
        public Int16MixedType(string id) : base(id, new Int16Type("Int16")) { }
        protected override PMAttribute CreateAttribute(string id) { return new Int16MixedAttribute(id, this); }
    }

    public class UInt16MixedType : AbstractMixedType
    {
        public UInt16MixedType(string id) : base(id, new UInt16Type("UInt16")) { }
        protected override PMAttribute CreateAttribute(string id) { return new UInt16MixedAttribute(id, this); }
    }
}
