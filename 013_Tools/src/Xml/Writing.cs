/*
 * Helpers for writing XML into a StringBuilder through an XmlWriter, and for copying attributes
 * from an XmlReader to a writer. The expected order is: CreateXmlWriter, then one StartBuffer
 * overload to write the document start and root element, then element and attribute writes, then
 * CloseBuffer to finish and close the writer. The attribute-copy helpers act on the reader's
 * current element. They convert boolean text "true"/"false" to "1"/"0", and decimal byte text to
 * hexadecimal. Preconditions are checked with Debug.Assert, which is active only in debug builds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Xml;


namespace Tools.Xml
{
    public static class Writing
    {
        #region Writer

        /// <summary>
        /// Create an XmlWriter with some predefined paramters.
        /// </summary>
        /// <param name="indent">True to write indented result.</param>
        /// <param name="omitDeclaration">True to omit the xml declaration.</param>
        /// <returns>An XmlWriter.</returns>
        public static XmlWriter CreateXmlWriter(bool indent, bool omitDeclaration, StringBuilder output)
        {
            Debug.Assert(output != null);

            // Indent and OmitXmlDeclaration come from the caller; the XML goes into the given
            // StringBuilder.
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Encoding = System.Text.Encoding.UTF8;
            xmlSettings.Indent = indent;
            xmlSettings.OmitXmlDeclaration = omitDeclaration;
            return System.Xml.XmlWriter.Create(output, xmlSettings);
        }

        /// <summary>
        /// Allow to close an Xml buffer for writing.
        /// </summary>
        /// <param name="writer">The Xml writer to close.</param>
        public static void CloseBuffer(XmlWriter writer)
        {
            Debug.Assert(writer != null);

            // Closes the innermost open element, the root if the caller has closed all its
            // children. WriteEndDocument then closes anything still open.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            // The writer cannot be reused after Close; the caller reads the finished XML from the
            // StringBuilder it passed in.
            writer.Close();
        }

        /// <summary>
        /// Allow to start an Xml buffer for writing.
        /// </summary>
        /// <param name="writer">The Xml writer to start.</param>
        public static void StartBuffer(XmlWriter writer, string rootName, string documentNameSpace, params KeyValuePair<string, string>[] namespaces)
        {
            Debug.Assert(writer != null);
            Debug.Assert(rootName != null);

            writer.WriteStartDocument();
            // A null documentNameSpace writes the root with no namespace of its own.
            writer.WriteStartElement(rootName, documentNameSpace);
            // With params, calling with no pairs gives an empty array; null arrives only when
            // passed explicitly.
            if (namespaces != null)
            {
                foreach (KeyValuePair<string, string> attributeNameSpace in namespaces)
                {
                    Debug.Assert(attributeNameSpace.Key != null);
                    writer.WriteAttributeString("xmlns", attributeNameSpace.Key, null, attributeNameSpace.Value);
                }
            }
        }

        public static void CopyAnAttributeIfExists(XmlReader inputReader, XmlWriter outputWriter, string inputAttName, string outputAttName)
        {
            Debug.Assert(inputReader != null);
            Debug.Assert(outputWriter != null);
            Debug.Assert(inputAttName != null);
            Debug.Assert(inputAttName != String.Empty);
            Debug.Assert(outputAttName != null);
            Debug.Assert(outputAttName != string.Empty);

            // MoveToAttribute moves the reader onto the attribute node when it exists, and leaves
            // the reader where it was otherwise.
            bool attFound = inputReader.MoveToAttribute(inputAttName);
            if (attFound)
            {
                string attributeValue = inputReader.Value;

                // Special case of boolean
                if (inputReader.ValueType == typeof(Boolean))
                {
                    if (attributeValue != "0" && attributeValue != "1")
                    {
                        // Boolean.Parse accepts "true" or "false" in any case and surrounding
                        // whitespace; any other text throws FormatException. Example: "True"
                        // becomes "1".
                        Boolean valueAsBoolean = Boolean.Parse(attributeValue);
                        if (valueAsBoolean)
                        {
                            attributeValue = "1";
                        }
                        else
                        {
                            attributeValue = "0";
                        }
                    }
                }

                outputWriter.WriteAttributeString(outputAttName, attributeValue);
                // Returns the reader to the owning element, so later attribute lookups and reads
                // continue from the element and not from the attribute.
                inputReader.MoveToElement();
            }
        }

        /// <summary>
        /// Same copy and boolean conversion as CopyAnAttributeIfExists, except that a missing
        /// attribute is an error here.
        /// </summary>
        public static void CopyAnAttribute(XmlReader inputReader, XmlWriter outputWriter, string inputAttName, string outputAttName)
        {
            Debug.Assert(inputReader != null);
            Debug.Assert(outputWriter != null);
            Debug.Assert(inputAttName != null);
            Debug.Assert(inputAttName != string.Empty);
            Debug.Assert(outputAttName != null);
            Debug.Assert(outputAttName != string.Empty);

            bool attFound = inputReader.MoveToAttribute(inputAttName);

            string attributeValue = inputReader.Value;

            if (attFound)
            {
                // Special case of boolean
                if (inputReader.ValueType == typeof(Boolean))
                {
                    if (attributeValue != "0" && attributeValue != "1")
                    {
                        Boolean valueAsBoolean = Boolean.Parse(attributeValue);
                        if (valueAsBoolean)
                        {
                            attributeValue = "1";
                        }
                        else
                        {
                            attributeValue = "0";
                        }
                    }
                }

                outputWriter.WriteAttributeString(outputAttName, attributeValue);
                inputReader.MoveToElement();
            }
            else
            {
                // The reader stays on its current node when the attribute is missing, so no
                // MoveToElement is needed before throwing.
                throw new XmlException("Cannot reach the attribute '" + inputAttName + "'.");
            }
        }

        public static void CopyAnHexBinAttribute(XmlReader inputReader, XmlWriter outputWriter, string inputAttName, string outputAttName)
        {
            Debug.Assert(inputReader != null);
            Debug.Assert(outputWriter != null);
            Debug.Assert(inputAttName != null);
            Debug.Assert(inputAttName != "");
            Debug.Assert(outputAttName != null);
            Debug.Assert(outputAttName != "");

            // GetAttribute reads the value without moving the reader, so unlike the copy methods
            // above there is nothing to restore afterwards.
            string strValue = inputReader.GetAttribute(inputAttName);
            if (strValue != null)
            {
                // Parses the text as a decimal number 0–255. Out-of-range text throws
                // OverflowException and non-numeric text throws FormatException.
                Byte byteValue = Convert.ToByte(strValue);
                outputWriter.WriteStartAttribute(outputAttName);
                // Writes the single byte as two hex digits. Example: "10" becomes "0A" and "255"
                // becomes "FF".
                outputWriter.WriteBinHex(new Byte[] { byteValue }, 0, 1);
                outputWriter.WriteEndAttribute();
            }
            else
            {
                throw new XmlException("Cannot reach the attribute '" + inputAttName + "'.");
            }
        }

        /// <summary>
        /// Allow to start an Xml buffer for writing.
        /// </summary>
        /// <param name="writer">The Xml writer to start.</param>
        public static void StartBuffer(XmlWriter writer, string rootName, string documentNameSpace, Dictionary<string, string> namespaces)
        {
            Debug.Assert(writer != null);
            Debug.Assert(rootName != null);

            writer.WriteStartDocument();
            writer.WriteStartElement(rootName, documentNameSpace);
            if (namespaces != null)
            {
                foreach (KeyValuePair<string, string> attributeNameSpace in namespaces)
                {
                    Debug.Assert(attributeNameSpace.Key != null);
                    writer.WriteAttributeString("xmlns", attributeNameSpace.Key, null, attributeNameSpace.Value);
                }
            }
        }

        /// <summary>
        /// Allow to write an attribute value if the source is not null.
        /// </summary>
        /// <param name="source">Source element.</param>
        /// <param name="attName">The name of the attribut to create in the Xml buffer.</param>
        /// <param name="writer">The Xml writer.</param>
        public static void WriteAttributeIfSourceNotNull(string source, string attName, XmlWriter writer)
        {
            Debug.Assert(attName != null);
            Debug.Assert(attName != string.Empty);
            Debug.Assert(writer != null);

            // An empty string is not null, so it still produces an attribute with an empty value.
            if (source != null)
            {
                writer.WriteAttributeString(attName, source);
            }
        }

        /// <summary>
        /// Allow to write a mandatory attribute value.
        /// </summary>
        /// <param name="source">Source value, must not be null.</param>
        /// <param name="attName">The name of the attribut to create in the Xml buffer.</param>
        /// <param name="writer">The Xml writer.</param>
        public static void WriteMandatoryAttribute(string source, string attName, XmlWriter writer)
        {
            // Unlike WriteAttributeIfSourceNotNull, a missing value is a caller error here,
            // checked only in debug builds.
            Debug.Assert(source != null);
            Debug.Assert(writer != null);
            Debug.Assert(attName != null);

            writer.WriteAttributeString(attName, source);
        }

        #endregion

        public static void WriteAsBooleanAttribute(XmlWriter outputWriter, String attributeValue, string attributeName)
        {
            // Start and end attribute wrap the value written by WriteAsBoolean, so the normalized
            // "0"/"1" becomes the attribute text.
            outputWriter.WriteStartAttribute(attributeName);
            WriteAsBoolean(outputWriter, attributeValue);
            outputWriter.WriteEndAttribute();
        }

        public static void WriteAsBoolean(XmlWriter outputWriter, String attributeValue)
        {
            // "0" and "1" pass through unchanged. Other text must parse with Boolean.Parse: null
            // throws ArgumentNullException, and text other than true/false throws FormatException.
            if (attributeValue != "0" && attributeValue != "1")
            {
                Boolean valueAsBoolean = Boolean.Parse(attributeValue);
                if (valueAsBoolean)
                {
                    attributeValue = "1";
                }
                else
                {
                    attributeValue = "0";
                }
            }
            // Writes the normalized text at the writer's current position, as element text or as
            // an attribute value inside an open attribute.
            outputWriter.WriteValue(attributeValue);
        }
    }
}
