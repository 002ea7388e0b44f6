/*
 * Exercises the XML writing helpers and two dictionary types from the tool libraries. The XML
 * tests copy attributes from an XmlReader placed on an element into a buffer opened by StartBuffer
 * and closed by CloseBuffer, then compare the exact serialized output. The dictionary tests step
 * through add, replace, count and remove, checking which keys remain after each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Tools.Collection;
using Tools.Xml;
using Xunit;

namespace Tests.Tools
{
    public class ToolsTests
    {
        [Fact]
        public void Writing_BuildsADocumentAndConvertsAttributes()
        {
            var reader = XmlReader.Create(new StringReader("<in id=\"26\" name=\"drive\"/>"));
            reader.MoveToContent();
            var output = new StringBuilder();
            XmlWriter writer = Writing.CreateXmlWriter(false, true, output);
            // Opens the root with default namespace urn:a and declares the extra prefix p; in the
            // output, the p declaration comes first and the default namespace comes last.
            Writing.StartBuffer(writer, "root", "urn:a", new KeyValuePair<string, string>("p", "urn:p"));
            Writing.WriteMandatoryAttribute("v", "a", writer);
            // A null source writes nothing, so no b attribute appears.
            Writing.WriteAttributeIfSourceNotNull(null, "b", writer);
            Writing.WriteAsBooleanAttribute(writer, "True", "c");
            // The decimal 26 read from id is written as hex 1A.
            Writing.CopyAnHexBinAttribute(reader, writer, "id", "hex");
            Writing.CopyAnAttributeIfExists(reader, writer, "missing", "m");
            Writing.CopyAnAttribute(reader, writer, "name", "n");
            // Unlike the IfExists variant above, a missing source attribute throws here, and
            // nothing is written.
            Assert.Throws<XmlException>(() => Writing.CopyAnAttribute(reader, writer, "missing", "m"));
            // Only boolean text that converts is accepted; "yes" fails.
            Assert.Throws<FormatException>(() => Writing.WriteAsBoolean(writer, "yes"));
            Writing.CloseBuffer(writer);
            Assert.Equal("<root xmlns:p=\"urn:p\" a=\"v\" c=\"1\" hex=\"1A\" n=\"drive\" xmlns=\"urn:a\" />", output.ToString());
        }

        [Fact]
        public void Writing_CopiesSchemaBooleansWrittenAsDigitsOrWords()
        {
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, XmlReader.Create(new StringReader("<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">" +
                "<xs:element name=\"in\"><xs:complexType><xs:attribute name=\"on\" type=\"xs:boolean\"/>" +
                "<xs:attribute name=\"off\" type=\"xs:boolean\"/></xs:complexType></xs:element></xs:schema>")));
            // Schema validation types on and off as xs:boolean, so "false" comes back from the
            // copy as "0" while "1" stays "1".
            var reader = XmlReader.Create(new StringReader("<in on=\"1\" off=\"false\"/>"), settings);
            reader.MoveToContent();
            var output = new StringBuilder();
            XmlWriter writer = Writing.CreateXmlWriter(false, true, output);
            Writing.StartBuffer(writer, "root", null);
            Writing.CopyAnAttributeIfExists(reader, writer, "on", "a");
            Writing.CopyAnAttributeIfExists(reader, writer, "off", "b");
            // Reading the same source attribute twice works because the reader stays on the
            // element between copies.
            Writing.CopyAnAttribute(reader, writer, "on", "c");
            Writing.CloseBuffer(writer);
            Assert.Equal("<root a=\"1\" b=\"0\" c=\"1\" />", output.ToString());
        }

        [Fact]
        public void DoubleDictionnary_KeepsEntriesByTwoKeysAndDropsEmptyFirstKeys()
        {
            var d = new DoubleDictionnary<string, int, string>();
            d.Add("ACC", 1, "a1");
            d.Add("ACC", 2, "a2");
            d.Add("DEC", 2, "d2");
            // A duplicate key pair throws, whereas the indexer below replaces the value.
            Assert.Throws<ArgumentException>(() => d.Add("ACC", 1, "again"));
            d["ACC", 1] = "a1bis";
            Assert.Equal(("a1bis", 2, "d2"), (d["ACC", 1], d.Count("ACC"), d.GetAloneEntry("DEC")));
            // Removes both ACC/2 and DEC/2; DEC then has no entries and is dropped as a first key.
            d.RemoveAllFromSecundKey(2);
            Assert.False(d.ContainsFirstKey("DEC") || d.ContainsKeys("ACC", 2));
            Assert.Equal(new[] { "a1bis" }, d.Values);
            // Removing the last entry under ACC drops the first key too.
            d.Remove("ACC", 1);
            Assert.False(d.ContainsFirstKey("ACC"));
            d.Add("HSP", 1, "h");
            d.RemoveAllFromFirstKey("HSP");
            Assert.Empty(d.Values);
        }

        [Fact]
        public void ReadOnlyGenericDictionary_ShowsTheSourceAndIgnoresWrites()
        {
            var source = new Dictionary<string, int> { { "ACC", 30 } };
            var view = new ReadOnlyGenericDictionary<string, int>(source);
            // Added after the view was built and still seen through it, giving a count of 2.
            source["DEC"] = 40;
            Assert.True(view.IsReadOnly && view.Count == 2 && view["DEC"] == 40 && view.TryGetValue("ACC", out int acc) && acc == 30);
            // Add, indexer set and Clear throw nothing; Remove returns false, and the source is
            // left unchanged.
            view.Add("HSP", 1);
            view["ACC"] = 0;
            Assert.False(view.Remove("ACC"));
            view.Clear();
            Assert.Equal(new Dictionary<string, int> { { "ACC", 30 }, { "DEC", 40 } }, source);
        }
    }
}
