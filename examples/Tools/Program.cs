// Example of part 013 (Tools): the XML writing helpers, the two-key dictionary and the read-only view.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Tools.Collection;
using Tools.Xml;

class Program
{
    static void Main()
    {
        var output = new StringBuilder();
        XmlWriter writer = Writing.CreateXmlWriter(true, true, output);
        Writing.StartBuffer(writer, "Parameters", null, (Dictionary<string, string>)null);
        writer.WriteStartElement("Parameter");
        Writing.WriteMandatoryAttribute("ACC", "mnemonic", writer);
        // A null source value is passed to show the attribute call's behaviour for a missing
        // value.
        Writing.WriteAttributeIfSourceNotNull(null, "unit", writer);
        Writing.WriteAsBooleanAttribute(writer, "true", "readOnly");
        writer.WriteEndElement();
        Writing.CloseBuffer(writer);
        Console.WriteLine(output);

        var byConfigAndMnemo = new DoubleDictionnary<string, string, int>();
        byConfigAndMnemo.Add("RAM", "ACC", 30);
        byConfigAndMnemo.Add("RAM", "DEC", 40);
        byConfigAndMnemo.Add("RAM_TMP", "ACC", 50);
        // The indexer replaces the value stored for the existing pair RAM/ACC, changing 30 to 35.
        byConfigAndMnemo["RAM", "ACC"] = 35;
        // Two pairs were added under the first key RAM, so Count("RAM") reports the number of
        // entries for that key.
        Console.WriteLine("RAM/ACC = " + byConfigAndMnemo["RAM", "ACC"] + ", entries in RAM = " + byConfigAndMnemo.Count("RAM"));
        // This removes the pair with second key ACC under every first key. RAM_TMP held only ACC,
        // so the next line shows whether an emptied first key is still present.
        byConfigAndMnemo.RemoveAllFromSecundKey("ACC");
        Console.WriteLine("after removing ACC everywhere: RAM_TMP present = " + byConfigAndMnemo.ContainsFirstKey("RAM_TMP")
            + ", values = " + string.Join(",", byConfigAndMnemo.Values));

        var source = new Dictionary<string, int> { { "HSP", 500 } };
        var view = new ReadOnlyGenericDictionary<string, int>(source);
        // Add is called on the view while a key is added to the source directly, and the printed
        // keys show which of the two changes the view reflects.
        view.Add("LSP", 0);
        source["ITH"] = 150;
        Console.WriteLine("read-only view: IsReadOnly = " + view.IsReadOnly + ", keys = " + string.Join(",", view.Keys));
    }
}
