/*
 * Reads a UI configuration XML document into an array of named item collections. Each public Parse
 * overload checks its arguments and wraps the input in an XmlTextReader that resolves nothing
 * external. The schema overloads layer a schema-validating reader on top, and every overload hands
 * its reader to the private Parse(XmlReader). That method walks the document down through
 * ParseUIConfigurationElement and ParseItemCollectionElement, which passes each child element to
 * the parser for its kind: plain values, controls, fonts, colours or nested collections. Any
 * failure leaves the public methods as a CConfigurationException, with other exception types kept
 * as the inner exception.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Resolvers;
using System.Xml.Schema;

namespace ZenbeFen.WinForms.Configuration
{
    public sealed class CConfigurationParser
    {
        #region Static fields

        /// <summary>
        /// Message used when an exception of another type is wrapped at a Parse boundary.
        /// </summary>
        private static readonly string _cstrErrorFailedParseConfig = "Failed to parse configuration.";

        /// <summary>
        /// {0} takes the raw text and {1} the target type name. For an unknown Type attribute, {0}
        /// is the type text and {1} is TypeCode.
        /// </summary>
        private static readonly string _cstrErrorUnableParseItemValue = 
            "Unable to parse the '{0}' string to a {1} value.";

        /// <summary>
        /// {0} is the Type text of an Item whose TypeCode name is defined but has no case in
        /// ParseItemElement, such as Object or Char.
        /// </summary>
        private static readonly string _cstrErrorNotSupportedItemType =
            "The '{0}' item type is not supported by parser.";

        /// <summary>
        /// {0} is the Name attribute of the Font element whose size, style flags or Font
        /// construction failed.
        /// </summary>
        private static readonly string _cstrErrorInitFontItem = "Unable initialize font item: '{0}'.";

        #endregion

        #region Private types

        /// <summary>
        /// Local names of the elements the parser reacts to. They are compared case-sensitively,
        /// while the namespace around them is compared without regard to case.
        /// </summary>
        private class CElement
        {
            public const string UIConfiguration = "UIConfiguration";
            public const string ItemCollection = "ItemCollection";
            public const string Item = "Item";
            public const string Control = "Control";
            public const string NamedColor = "NamedColor";
            public const string SystemColor = "SystemColor";
            public const string Color = "Color";
            public const string Font = "Font";
        }

        /// <summary>
        /// Local names of the attributes read from elements. Only the local name is compared, so an
        /// attribute with any prefix or in any namespace counts the same.
        /// </summary>
        private class CAttribute
        {
            public const string Name = "Name";
            public const string Type = "Type";
            public const string Value = "Value";
            public const string Class = "Class";
            public const string Assembly = "Assembly";
            public const string Family = "Family";
            public const string Size = "Size";
            public const string Bold = "Bold";
            public const string Italic = "Italic";
            public const string Strikeout = "Strikeout";
            public const string Underline = "Underline";
        }

        #endregion

        #region Private constructors

        /// <summary>
        /// No instances are made; all entry points are static.
        /// </summary>
        private CConfigurationParser()
        {
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// XmlTextReader opens the path itself, and the reader is closed in finally whether Parse
        /// succeeds or throws.
        /// </summary>
        public static CConfigurationItemCollection[] Parse(string strConfigFile)
        {
            try
            {
                if (CConfigHelper.IsNullOrEmptyString(strConfigFile))
                {
                    throw new ArgumentNullException("strConfigFile");
                }

                XmlReader xrConfig = null;
                try
                {
                    // Clearing the resolver keeps DTDs and external entities named in the file
                    // from being fetched.
                    xrConfig = new XmlTextReader(strConfigFile) { XmlResolver = null };
                    return Parse(xrConfig);
                }
                finally
                {
                    if (xrConfig != null)
                    {
                        xrConfig.Close();
                    }
                }
            }
            catch (CConfigurationException pError)
            {
                // A configuration error passes out as it is. Everything else, including the
                // ArgumentNullException above, reaches the caller only as the inner exception of
                // the generic failure.
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }
        }

        /// <summary>
        /// The schema file is loaded first, so an unreadable or invalid schema fails before the
        /// configuration file is opened.
        /// </summary>
        public static CConfigurationItemCollection[] Parse(string strConfigFile, string strConfigSchemaFile)
        {
            try
            {
                if (CConfigHelper.IsNullOrEmptyString(strConfigFile))
                {
                    throw new ArgumentNullException("strConfigFile");
                }

                if (CConfigHelper.IsNullOrEmptyString(strConfigSchemaFile))
                {
                    throw new ArgumentNullException("strConfigSchemaFile");
                }

                XmlTextReader xrConfigXml = null;
                XmlValidatingReader xrValidatingReader = null;
                try
                {
                    XmlSchema xsConfig = null;

                    // The using block closes the schema file as soon as it is read; only the
                    // parsed XmlSchema object is kept.
                    using (StreamReader srConfigSchema = new StreamReader(strConfigSchemaFile))
                    {
                        xsConfig = XmlSchema.Read(srConfigSchema, null);
                    }

                    xrConfigXml = new XmlTextReader(strConfigFile) { XmlResolver = null };
                    // The validating reader pulls its nodes from the text reader, and all parsing
                    // below goes through it. A null resolver would keep the validator from
                    // looking up the added schema, so it gets one that holds no URI, and nothing
                    // outside the document is fetched.
                    xrValidatingReader = new XmlValidatingReader(xrConfigXml);
                    xrValidatingReader.XmlResolver = new XmlPreloadedResolver(XmlKnownDtds.None);
                    // ValidationType.Schema is set and no validation event handler is attached, so
                    // a node that breaks the schema throws while Parse reads it and comes out
                    // wrapped.
                    xrValidatingReader.Schemas.Add(xsConfig);
                    xrValidatingReader.ValidationType = ValidationType.Schema;
                    // The validator keeps the resolver that it was set up with; the text reader's
                    // is cleared again, so the document is read as without a schema.
                    xrConfigXml.XmlResolver = null;

                    // The validating reader is passed on rather than the text reader, so each node
                    // the parser sees has gone through validation.
                    return Parse(xrValidatingReader);
                }
                finally
                {
                    // The outer reader is closed before the inner one it reads from. The null
                    // checks cover a failure before either reader exists, such as a bad schema.
                    if (xrValidatingReader != null)
                    {
                        xrValidatingReader.Close();
                    }
                    if (xrConfigXml != null)
                    {
                        xrConfigXml.Close();
                    }
                }
            }
            catch (CConfigurationException pError)
            {
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }
        }

        /// <summary>
        /// Unlike the path overload, this one closes the reader with a using block. The caller's
        /// stream is read from its current position.
        /// </summary>
        public static CConfigurationItemCollection[] Parse(Stream stConfigFile)
        {
            try
            {
                if (stConfigFile == null)
                {
                    throw new ArgumentNullException("stConfigFile");
                }

                using (XmlReader xrConfig = new XmlTextReader(stConfigFile) { XmlResolver = null })
                {
                    return Parse(xrConfig);
                }
            }
            catch (CConfigurationException pError)
            {
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }
        }

        /// <summary>
        /// Follows the same steps as the path-and-schema overload, but reads the schema straight
        /// from the given stream with no using block around it.
        /// </summary>
        public static CConfigurationItemCollection[] Parse(Stream stConfigFile, Stream stConfigSchemaFile)
        {
            try
            {
                if (stConfigFile == null)
                {
                    throw new ArgumentNullException("stConfigFile");
                }
                if (stConfigSchemaFile == null)
                {
                    throw new ArgumentNullException("stConfigSchemaFile");
                }

                XmlTextReader xrConfigXml = null;
                XmlValidatingReader xrValidatingReader = null;
                try
                {
                    // Reading the schema before the configuration reader is made means a faulty
                    // schema fails early, and finally then finds both readers null.
                    XmlSchema xsConfig = XmlSchema.Read(stConfigSchemaFile, null);

                    xrConfigXml = new XmlTextReader(stConfigFile) { XmlResolver = null };
                    xrValidatingReader = new XmlValidatingReader(xrConfigXml);
                    // Same resolver arrangement as the path overload: the preloaded resolver holds
                    // no DTDs, so nothing outside the document is fetched.
                    xrValidatingReader.XmlResolver = new XmlPreloadedResolver(XmlKnownDtds.None);

                    xrValidatingReader.Schemas.Add(xsConfig);
                    xrValidatingReader.ValidationType = ValidationType.Schema;
                    // The validator keeps the resolver that it was set up with; the text reader's
                    // is cleared again, so the document is read as without a schema.
                    xrConfigXml.XmlResolver = null;

                    return Parse(xrValidatingReader);
                }
                finally
                {
                    if (xrValidatingReader != null)
                    {
                        xrValidatingReader.Close();
                    }
                    if (xrConfigXml != null)
                    {
                        xrConfigXml.Close();
                    }
                }
            }
            catch (CConfigurationException pError)
            {
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }
        }

        /// <summary>
        /// Works like the stream overload but over a caller's TextReader, which has already decoded
        /// the text. The XmlTextReader is closed in finally.
        /// </summary>
        public static CConfigurationItemCollection[] Parse(TextReader trConfigFile)
        {
            try
            {
                if (trConfigFile == null)
                {
                    throw new ArgumentNullException("trConfigFile");
                }

                XmlReader xrConfig = null;
                try
                {
                    xrConfig = new XmlTextReader(trConfigFile) { XmlResolver = null };
                    return Parse(xrConfig);
                }
                finally
                {
                    if (xrConfig != null)
                    {
                        xrConfig.Close();
                    }
                }
            }
            catch (CConfigurationException pError)
            {
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }
        }

        /// <summary>
        /// TextReader form of the schema-validating parse. XmlSchema.Read consumes the schema
        /// reader before the configuration is touched.
        /// </summary>
        public static CConfigurationItemCollection[] Parse(TextReader trConfigFile, TextReader trConfigSchemaFile)
        {
            try
            {
                if (trConfigFile == null)
                {
                    throw new ArgumentNullException("trConfigFile");
                }
                if (trConfigSchemaFile == null)
                {
                    throw new ArgumentNullException("trConfigSchemaFile");
                }

                XmlTextReader xrConfigXml = null;
                XmlValidatingReader xrValidatingReader = null;
                try
                {
                    XmlSchema xsConfig = XmlSchema.Read(trConfigSchemaFile, null);

                    xrConfigXml = new XmlTextReader(trConfigFile) { XmlResolver = null };
                    xrValidatingReader = new XmlValidatingReader(xrConfigXml);
                    xrValidatingReader.XmlResolver = new XmlPreloadedResolver(XmlKnownDtds.None);

                    xrValidatingReader.Schemas.Add(xsConfig);
                    xrValidatingReader.ValidationType = ValidationType.Schema;
                    // The validator keeps the resolver that it was set up with; the text reader's
                    // is cleared again, so the document is read as without a schema.
                    xrConfigXml.XmlResolver = null;

                    return Parse(xrValidatingReader);
                }
                finally
                {
                    if (xrValidatingReader != null)
                    {
                        xrValidatingReader.Close();
                    }
                    if (xrConfigXml != null)
                    {
                        xrConfigXml.Close();
                    }
                }
            }
            catch (CConfigurationException pError)
            {
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// True only when the current node's local name matches exactly and its namespace is the
        /// known one. An element with the right name in no namespace or another namespace is
        /// ignored.
        /// </summary>
        private static bool IsKnownElement(XmlReader xrConfig, string strElementName)
        {
            return xrConfig.LocalName == strElementName && IsKnownNamespace(xrConfig);
        }

        private static bool IsKnownNamespace(XmlReader xrConfig)
        {
            // The last argument makes the comparison ignore case, so a namespace URI that differs
            // only in letter case still counts as known.
            return string.Compare(xrConfig.NamespaceURI, 
                CConfigHelper.KnownConfigurationXmlNamespace, true) == 0;
        }

        /// <summary>
        /// Collections from every UIConfiguration element in the document go into one list, so a
        /// document with two such elements returns the collections of both in document order.
        /// </summary>
        private static CConfigurationItemCollection[] Parse(XmlReader xrConfig)
        {
            ArrayList alConfigItems = new ArrayList();

            try
            {
                // Reachable only from within this class, and each public overload passes a reader
                // it built.
                if (xrConfig == null)
                {
                    throw new ArgumentNullException("xrConfig");
                }

                // Other elements are read through, not skipped, so a UIConfiguration nested inside
                // unknown elements is still found.
                while (xrConfig.Read())
                {
                    if (xrConfig.IsStartElement())
                    {
                        // An empty UIConfiguration has no end tag, so entering it would make the
                        // inner loop read past it looking for one. It is passed over instead.
                        if (IsKnownElement(xrConfig, CElement.UIConfiguration) && !xrConfig.IsEmptyElement)
                        {
                            ParseUIConfigurationElement(xrConfig, alConfigItems);
                        }
                    }
                }
            }
            catch (CConfigurationException pError)
            {
                throw pError;
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(_cstrErrorFailedParseConfig, pError);
            }

            // Passing the element type to ToArray gives a typed array, which is empty rather than
            // null when no collection was found.
            return alConfigItems.ToArray(typeof(CConfigurationItemCollection)) as CConfigurationItemCollection[];
        }

        /// <summary>
        /// Starts with the reader on a UIConfiguration start tag and returns once its matching end
        /// tag is read, so the outer loop goes on after it. Named, non-empty collections found at
        /// any depth below it are appended. Collections nested in those are consumed by
        /// ParseItemCollectionElement and never seen here.
        /// </summary>
        private static void ParseUIConfigurationElement(XmlReader xrConfig, ArrayList alConfigItems)
        {
            while (xrConfig.Read())
            {
                if (xrConfig.IsStartElement())
                {
                    // As in Parse, an empty ItemCollection has no end tag for the parser to stop
                    // at.
                    if (IsKnownElement(xrConfig, CElement.ItemCollection) && !xrConfig.IsEmptyElement)
                    {
                        CConfigurationItemCollection pConfigItemCollection = ParseItemCollectionElement(xrConfig);
                        // Null stands for an unnamed or empty collection, which leaves no trace in
                        // the result.
                        if (pConfigItemCollection != null)
                        {
                            alConfigItems.Add(pConfigItemCollection);
                        }
                    }
                }
                else if (xrConfig.NodeType == XmlNodeType.EndElement)
                {
                    // Only the end tag of a known-namespace UIConfiguration ends the loop; end
                    // tags of unknown elements inside it are read through.
                    if (IsKnownElement(xrConfig, CElement.UIConfiguration))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Expects the reader on a non-empty ItemCollection start tag and leaves it on that
        /// collection's own end tag, so callers can keep reading after it. A collection is returned
        /// only when it is named and ends up holding at least one item; otherwise the result is
        /// null.
        /// </summary>
        private static CConfigurationItemCollection ParseItemCollectionElement(XmlReader xrConfig)
        {
            CConfigurationItemCollection pConfigItemCollection = null;
            string strItemCollectionName = string.Empty;

            // Name is looked for among all the attributes, whatever their order.
            if (xrConfig.MoveToFirstAttribute())
            {
                do
                {
                    if (xrConfig.LocalName == CAttribute.Name)
                    {
                        strItemCollectionName = xrConfig.Value;
                    }
                }
                while (xrConfig.MoveToNextAttribute());
                // Moving back from the attributes to the element lets the next Read step into the
                // element's content.
                xrConfig.MoveToElement();
            }

            if (strItemCollectionName != string.Empty)
            {
                // The internal constructor takes no item array, so children are added one at a
                // time as they are parsed.
                pConfigItemCollection = new CConfigurationItemCollection(strItemCollectionName);

                while (xrConfig.Read())
                {
                    if (xrConfig.IsStartElement())
                    {
                        // Elements from other namespaces, and known names missing from the switch,
                        // are read through, and this loop still visits their own children.
                        if (IsKnownNamespace(xrConfig))
                        {
                            CConfigurationItem pConfigItem = null;

                            switch (xrConfig.LocalName)
                            {
                                // Each case gives null for an element that lacks required
                                // attributes, so that element is dropped without error, while a
                                // malformed value throws.
                                case CElement.Item:
                                    {
                                        pConfigItem = ParseItemElement(xrConfig);
                                        break;
                                    }
                                case CElement.Control:
                                    {
                                        pConfigItem = ParseControlElement(xrConfig);
                                        break;
                                    }
                                case CElement.Font:
                                    {
                                        pConfigItem = ParseFontElement(xrConfig);
                                        break;
                                    }
                                // All three colour element names take the same path; the value
                                // text alone decides between hex and name parsing.
                                case CElement.Color:
                                case CElement.NamedColor:
                                case CElement.SystemColor:
                                    {
                                        pConfigItem = ParseColorElement(xrConfig);
                                        break;
                                    }
                                case CElement.ItemCollection:
                                    {
                                        // A nested collection becomes an item of this one under
                                        // its own name. An empty one is passed over, because the
                                        // recursive call would find no end tag to stop at.
                                        if (!xrConfig.IsEmptyElement)
                                        {
                                            pConfigItem = ParseItemCollectionElement(xrConfig);
                                        }
                                        break;
                                    }
                            }

                            if (pConfigItem != null)
                            {
                                // A name already used in this collection makes AddItem throw
                                // ArgumentException, which Parse(XmlReader) wraps as a
                                // configuration error.
                                pConfigItemCollection.AddItem(pConfigItem);
                            }
                        }
                    }
                    else if (xrConfig.NodeType == XmlNodeType.EndElement)
                    {
                        // Nested collections consume their own end tags in the recursive call, so
                        // the first known ItemCollection end tag reached here belongs to this
                        // collection.
                        if (IsKnownElement(xrConfig, CElement.ItemCollection))
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // An unnamed collection is dropped whole: its content is passed over up to its own
                // end tag, so none of it lands in the collection around it.
                int nDepth = xrConfig.Depth;
                // For example, a start tag at depth 2 is passed over until an end tag at depth 2
                // appears. End tags of its children, at depth 3 or more, do not stop the loop.
                while (xrConfig.Read() && (xrConfig.NodeType != XmlNodeType.EndElement || xrConfig.Depth != nDepth))
                {
                }
            }

            // A named collection whose children were all dropped counts as absent too, so a
            // collection holding only empty collections disappears along with them.
            if (pConfigItemCollection != null && pConfigItemCollection.Count > 0)
            {
                return pConfigItemCollection;
            }
            return null;
        }

        /// <summary>
        /// Builds a typed value from the Name, Type and Value attributes. Without Name the element
        /// is silently ignored, and without Type the value stays a string. Without Value the text
        /// is empty, which suits String but makes every other type fail to parse.
        /// </summary>
        private static CValueItem ParseItemElement(XmlReader xrConfig)
        {
            CValueItem pValueItem = null;

            if (xrConfig.HasAttributes)
            {
                string strName = string.Empty;
                string strType = string.Empty;
                string strValue = string.Empty;

                // Attributes are visited by index and matched by local name; any other attribute
                // is ignored.
                for (int i = 0; i < xrConfig.AttributeCount; i++)
                {
                    xrConfig.MoveToAttribute(i);
                    switch (xrConfig.LocalName)
                    {
                        case CAttribute.Name:
                            {
                                strName = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Type:
                            {
                                strType = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Value:
                            {
                                strValue = xrConfig.Value;
                                break;
                            }
                    }
                }
                // Returning to the element lets the caller's next Read enter its content or move
                // past it.
                xrConfig.MoveToElement();

                if (strName != string.Empty)
                {
                    TypeCode eValueTypeCode = TypeCode.String;
                    if (strType != string.Empty)
                    {
                        // IsDefined with a string is case-sensitive, so Type must spell a TypeCode
                        // member exactly: Int32 passes, while int32 is refused with the
                        // unable-to-parse message.
                        if (Enum.IsDefined(typeof(TypeCode), strType))
                        {
                            eValueTypeCode = (TypeCode)Enum.Parse(typeof(TypeCode), strType);
                        }
                        else
                        {
                            throw new CConfigurationException(
                                string.Format(_cstrErrorUnableParseItemValue, strType, typeof(TypeCode).Name));
                        }
                    }

                    object objItemValue = null;

                    // The integer cases parse with the invariant number format and the default
                    // integer style, which allows surrounding white space and a leading sign.
                    // Out-of-range text, such as 256 for Byte, raises OverflowException, which is
                    // wrapped like a format error.
                    switch (eValueTypeCode)
                    {
                        case TypeCode.Boolean:
                            {
                                objItemValue = ParseBooleanValue(strValue);
                                break;
                            }
                        case TypeCode.Byte:
                            {
                                try
                                {
                                    objItemValue = Byte.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "Byte"), pError);
                                }
                                break;
                            }
                        case TypeCode.DateTime:
                            {
                                objItemValue = ParseDateTimeValue(strValue);
                                break;
                            }
                        case TypeCode.Decimal:
                            {
                                try
                                {
                                    // Decimal.Parse uses the default Number style here, so
                                    // invariant thousands separators are accepted: 1,234.5 gives
                                    // 1234.5.
                                    objItemValue = Decimal.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "Decimal"), pError);
                                }
                                break;
                            }
                        case TypeCode.Double:
                            {
                                objItemValue = ParseDoubleValue(strValue);
                                break;
                            }
                        case TypeCode.Int16:
                            {
                                try
                                {
                                    objItemValue = Int16.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "Int16"), pError);
                                }
                                break;
                            }
                        case TypeCode.Int32:
                            {
                                try
                                {
                                    objItemValue = Int32.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "Int32"), pError);
                                }
                                break;
                            }
                        case TypeCode.Int64:
                            {
                                try
                                {
                                    objItemValue = Int64.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "Int64"), pError);
                                }
                                break;
                            }
                        case TypeCode.SByte:
                            {
                                try
                                {
                                    objItemValue = SByte.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "SByte"), pError);
                                }
                                break;
                            }
                        case TypeCode.Single:
                            {
                                objItemValue = ParseSingleValue(strValue);
                                break;
                            }
                        case TypeCode.String:
                            {
                                // The Value text is stored unchanged, including an empty string
                                // when Value is missing.
                                objItemValue = strValue;
                                break;
                            }
                        case TypeCode.UInt16:
                            {
                                try
                                {
                                    objItemValue = UInt16.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "UInt16"), pError);
                                }
                                break;
                            }
                        case TypeCode.UInt32:
                            {
                                try
                                {
                                    objItemValue = UInt32.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "UInt32"), pError);
                                }
                                break;
                            }
                        case TypeCode.UInt64:
                            {
                                try
                                {
                                    objItemValue = UInt64.Parse(strValue, NumberFormatInfo.InvariantInfo);
                                }
                                catch (Exception pError)
                                {
                                    throw new CConfigurationException(
                                        string.Format(_cstrErrorUnableParseItemValue, strValue, "UInt64"), pError);
                                }
                                break;
                            }
                        // Defined TypeCode names with no case here, such as Object, Char, DBNull
                        // or Empty, end as a not-supported error naming the Type text.
                        default:
                            throw new CConfigurationException(
                                string.Format(_cstrErrorNotSupportedItemType, strType));
                    }

                    // The value is boxed from the matching parse, so its runtime type agrees with
                    // the chosen TypeCode; for example, Byte gives a boxed byte.
                    pValueItem = new CValueItem(strName, eValueTypeCode, objItemValue);
                }
            }

            return pValueItem;
        }

        /// <summary>
        /// Accepts 1, yes, true, 0, no and false in any letter case by upper-casing first; for
        /// example, Yes becomes YES and gives true. Surrounding spaces are not trimmed, so ' true'
        /// is refused.
        /// </summary>
        private static bool ParseBooleanValue(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "1":
                case "YES":
                case "TRUE":
                    {
                        return true;
                    }
                case "0":
                case "NO":
                case "FALSE":
                    {
                        return false;
                    }
                default:
                    {
                        throw new CConfigurationException(
                            string.Format(_cstrErrorUnableParseItemValue, strValue, "Boolean"));
                    }
            }
        }

        private static DateTime ParseDateTimeValue(string strValue)
        {
            // All white space is removed first, wherever it sits, so a space between the date and
            // time parts also disappears.
            string strValueExt = Regex.Replace(strValue, @"\s", "");
            // A date alone in yyyy-MM-dd form is ten characters long, so midnight is appended to
            // complete the T-separated format.
            if (strValueExt.Length == 10)
            {
                strValueExt += "T00:00:00";
            }

            try
            {
                // ParseExact with the invariant culture needs the date, a literal T, and hours,
                // minutes and seconds; it accepts no fraction of a second and no time zone.
                return DateTime.ParseExact(strValueExt,
                    CConfigHelper.KnownDateTimeFormat, DateTimeFormatInfo.InvariantInfo);
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(
                    string.Format(_cstrErrorUnableParseItemValue, strValue, "DateTime"), pError);
            }
        }

        private static double ParseDoubleValue(string strValue)
        {
            try
            {
                // The special words are matched after upper-casing, so infinity, -Infinity and nan
                // all match. Anything else goes to Double.Parse.
                switch (strValue.ToUpper())
                {
                    case "-INFINITY":
                        {
                            return Double.NegativeInfinity;
                        }
                    case "+INFINITY":
                    case "INFINITY":
                        {
                            return Double.PositiveInfinity;
                        }
                    case "NAN":
                        {
                            return Double.NaN;
                        }
                    default:
                        {
                            // The invariant format and the default float style accept exponents
                            // such as 1.5E3 and the invariant thousands separator.
                            return Double.Parse(strValue, NumberFormatInfo.InvariantInfo);
                        }
                }
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(
                    string.Format(_cstrErrorUnableParseItemValue, strValue, "Double"), pError);
            }
        }

        /// <summary>
        /// Applies the same rules as ParseDoubleValue at single precision. It also reads the font
        /// Size attribute, so Size accepts the same special words.
        /// </summary>
        private static float ParseSingleValue(string strValue)
        {
            try
            {
                switch (strValue.ToUpper())
                {
                    case "-INFINITY":
                        {
                            return Single.NegativeInfinity;
                        }
                    case "+INFINITY":
                    case "INFINITY":
                        {
                            return Single.PositiveInfinity;
                        }
                    case "NAN":
                        {
                            return Single.NaN;
                        }
                    default:
                        {
                            return Single.Parse(strValue, NumberFormatInfo.InvariantInfo);
                        }
                }
            }
            catch (Exception pError)
            {
                throw new CConfigurationException(
                    string.Format(_cstrErrorUnableParseItemValue, strValue, "Single"), pError);
            }
        }

        /// <summary>
        /// Returns a control item only when Name, Class and Assembly are all present and non-empty;
        /// if any is missing, the element is dropped without error. The Class and Assembly text is
        /// passed on as written, with no check here.
        /// </summary>
        private static CControlItem ParseControlElement(XmlReader xrConfig)
        {
            CControlItem pControlItem = null;

            // An element with no attributes at all gives null, like one that lacks the required
            // attributes.
            if (xrConfig.HasAttributes)
            {
                string strName = string.Empty;
                string strClass = string.Empty;
                string strAssembly = string.Empty;

                for (int i = 0; i < xrConfig.AttributeCount; i++)
                {
                    xrConfig.MoveToAttribute(i);
                    switch (xrConfig.LocalName)
                    {
                        case CAttribute.Name:
                            {
                                strName = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Class:
                            {
                                strClass = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Assembly:
                            {
                                strAssembly = xrConfig.Value;
                                break;
                            }
                    }
                }
                xrConfig.MoveToElement();

                if (strName != string.Empty && strClass != string.Empty && strAssembly != string.Empty)
                {
                    pControlItem = new CControlItem(strName, strClass, strAssembly);
                }
            }

            return pControlItem;
        }

        /// <summary>
        /// Reads Name and Value and turns Value into a colour, either from a # plus six hex digits
        /// or from a colour name. A missing Name or Value drops the element, and a Value matching
        /// neither form throws.
        /// </summary>
        private static CColorItem ParseColorElement(XmlReader xrConfig)
        {
            CColorItem pColorItem = null;

            if (xrConfig.HasAttributes)
            {
                string strName = string.Empty;
                string strColor = string.Empty;

                for (int i = 0; i < xrConfig.AttributeCount; i++)
                {
                    xrConfig.MoveToAttribute(i);
                    switch (xrConfig.LocalName)
                    {
                        case CAttribute.Name:
                            {
                                strName = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Value:
                            {
                                strColor = xrConfig.Value;
                                break;
                            }
                    }
                }
                xrConfig.MoveToElement();

                if (strName != string.Empty && strColor != string.Empty)
                {
                    Color clrValue = Color.Empty;

                    // The CConfigurationException thrown inside this try for a bad hex value or an
                    // unknown name is caught by the catch below and wrapped again, so the caller
                    // finds the same message on the outer exception and on its inner one.
                    try
                    {
                        if (strColor.StartsWith("#"))
                        {
                            if (Regex.IsMatch(strColor, CConfigHelper.ColorValuePattern))
                            {
                                // Replacing # with FF adds a full alpha byte: #1A2B3C becomes
                                // FF1A2B3C, which parses as hex to 0xFF1A2B3C. That is a negative
                                // Int32 whose top byte FromArgb takes as alpha 255, giving an
                                // opaque colour with red 0x1A, green 0x2B and blue 0x3C.
                                clrValue = Color.FromArgb(int.Parse(strColor.Replace("#", "FF"), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo));
                            }
                            else
                            {
                                throw new CConfigurationException(
                                    string.Format(_cstrErrorUnableParseItemValue, strColor, "Color"));
                            }
                        }
                        else
                        {
                            // Anything without "#" is looked up by colour name. System colour
                            // names are found the same way. FromName never returns Color.Empty,
                            // so an unknown name is refused here.
                            clrValue = Color.FromName(strColor);
                            if (!clrValue.IsKnownColor)
                            {
                                throw new CConfigurationException(
                                    string.Format(_cstrErrorUnableParseItemValue, strColor, "Color"));
                            }
                        }
                    }
                    catch (Exception pError)
                    {
                        throw new CConfigurationException(
                            string.Format(_cstrErrorUnableParseItemValue, strColor, "Color"), pError);
                    }

                    // The CColorItem constructor refuses Color.Empty, so the item is built only
                    // for a colour that differs from it.
                    if (clrValue != Color.Empty)
                    {
                        pColorItem = new CColorItem(strName, clrValue);
                    }
                }
            }

            return pColorItem;
        }

        /// <summary>
        /// Builds a Font from Name, Family, Size and four style flags. Name and Family are
        /// required, or the element is dropped. Size defaults to 8.25 and the unit is always
        /// points.
        /// </summary>
        private static CFontItem ParseFontElement(XmlReader xrConfig)
        {
            CFontItem pFontItem = null;

            if (xrConfig.HasAttributes)
            {
                string strName = string.Empty;
                string strFamily = string.Empty;
                string strSize = string.Empty;
                string strBold = string.Empty;
                string strItalic = string.Empty;
                string strStrikeout = string.Empty;
                string strUnderline = string.Empty;

                for (int i = 0; i < xrConfig.AttributeCount; i++)
                {
                    xrConfig.MoveToAttribute(i);
                    switch (xrConfig.LocalName)
                    {
                        case CAttribute.Name:
                            {
                                strName = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Family:
                            {
                                strFamily = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Size:
                            {
                                strSize = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Bold:
                            {
                                strBold = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Italic:
                            {
                                strItalic = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Strikeout:
                            {
                                strStrikeout = xrConfig.Value;
                                break;
                            }
                        case CAttribute.Underline:
                            {
                                strUnderline = xrConfig.Value;
                                break;
                            }
                    }
                }
                xrConfig.MoveToElement();

                if (strName != string.Empty && strFamily != string.Empty)
                {
                    Font pFont = null;

                    try
                    {
                        // Size goes through ParseSingleValue, so the special words parse too.
                        // INFINITY then reaches the Font constructor, which refuses sizes that are
                        // not positive finite numbers, and that failure is wrapped with the font
                        // message.
                        float nSize = CConfigHelper.DefaultFontSize;
                        if (strSize != string.Empty)
                        {
                            nSize = ParseSingleValue(strSize);
                        }

                        // Each flag that is present and true is OR-ed in. For example, Bold=yes
                        // with Italic=1 gives Bold|Italic, while Bold=no leaves Regular. An
                        // unreadable flag such as maybe throws inside the try and is reported with
                        // the font message.
                        FontStyle eFontStyle = FontStyle.Regular;
                        if (strBold != string.Empty && ParseBooleanValue(strBold))
                        {
                            eFontStyle |= FontStyle.Bold;
                        }
                        if (strItalic != string.Empty && ParseBooleanValue(strItalic))
                        {
                            eFontStyle |= FontStyle.Italic;
                        }
                        if (strStrikeout != string.Empty && ParseBooleanValue(strStrikeout))
                        {
                            eFontStyle |= FontStyle.Strikeout;
                        }
                        if (strUnderline != string.Empty && ParseBooleanValue(strUnderline))
                        {
                            eFontStyle |= FontStyle.Underline;
                        }

                        // The family name is passed as text, and the Font constructor, not this
                        // code, decides what happens with a family that is not installed.
                        pFont = new Font(strFamily, nSize, eFontStyle, CConfigHelper.DefaultFontUnit);
                    }
                    catch (Exception pError)
                    {
                        // Every failure in the block, whether from the size, the flags or the
                        // construction, is reported under the item's Name with the original
                        // exception inside.
                        throw new CConfigurationException(
                            string.Format(_cstrErrorInitFontItem, strName), pError);
                    }
                    
                    if (pFont != null)
                    {
                        pFontItem = new CFontItem(strName, pFont);
                    }
                }
            }

            return pFontItem;
        }

        #endregion
    }
}
