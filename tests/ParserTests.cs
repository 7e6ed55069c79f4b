/*
 * Checks the parser through its path, stream and text-reader inputs, with and without a schema,
 * against one shared sample that covers each element kind. AssertSample holds the expected reading
 * of that sample, so each input form must produce the same items. Other tests build small
 * documents with Document and check which failures come back wrapped in CConfigurationException,
 * which malformed elements are dropped silently, and how control items are instantiated.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ZenbeFen.WinForms.Configuration.Tests
{
    public class ParserTests
    {
        #region Helpers

        /// <summary>
        /// Boolean Yes and the font flags yes, 1 and no show spellings the parser accepts; Title
        /// has no Type attribute.
        /// </summary>
        private const string _cstrSample =
            "<UIConfiguration xmlns='http://www.zenbefen.biz/2007/UIConfiguration'>" +
            "<ItemCollection Name='Main'>" +
            "<Item Name='Count' Type='Int32' Value='42'/>" +
            "<Item Name='Enabled' Type='Boolean' Value='Yes'/>" +
            "<Item Name='Day' Type='DateTime' Value='2007-05-01'/>" +
            "<Item Name='Stamp' Type='DateTime' Value='2007-05-01T13:45:10'/>" +
            "<Item Name='Low' Type='Double' Value='-Infinity'/>" +
            "<Item Name='Title' Value='Hello'/>" +
            "<Control Name='Ok' Class='System.Windows.Forms.Button' Assembly='System.Windows.Forms.dll'/>" +
            "<Color Name='Back' Value='#336699'/>" +
            "<NamedColor Name='Fore' Value='Red'/>" +
            "<SystemColor Name='Face' Value='Control'/>" +
            "<Font Name='Heading' Family='Arial' Size='12' Bold='yes' Italic='1' Underline='no'/>" +
            "<ItemCollection Name='Inner'><Item Name='Depth' Type='Byte' Value='2'/></ItemCollection>" +
            "</ItemCollection>" +
            "</UIConfiguration>";

        /// <summary>
        /// The text-reader overload, through which most tests parse.
        /// </summary>
        private static CConfigurationItemCollection[] Parse(string strXml)
        {
            return CConfigurationParser.Parse(new StringReader(strXml));
        }

        /// <summary>
        /// Wraps the given elements in the root and a single collection named Main, so a test can
        /// take the result with Assert.Single.
        /// </summary>
        private static string Document(string strItems)
        {
            return "<UIConfiguration xmlns='http://www.zenbefen.biz/2007/UIConfiguration'>" +
                "<ItemCollection Name='Main'>" + strItems + "</ItemCollection></UIConfiguration>";
        }

        private static string SchemaPath
        {
            get
            {
                // The schema file is expected beside the test assembly.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIConfiguration.xsd");
            }
        }

        private static void AssertSample(CConfigurationItemCollection[] arrCollections)
        {
            CConfigurationItemCollection pMain = Assert.Single(arrCollections);
            Assert.Equal("Main", pMain.Name);
            // Twelve direct items; Depth inside Inner is not counted here.
            Assert.Equal(12, pMain.Count);
            Assert.Equal(42, ((CValueItem)pMain["Count"]).Value);
            Assert.Equal(true, ((CValueItem)pMain["Enabled"]).Value);
            // A value with no time part is read as midnight of that day.
            Assert.Equal(new DateTime(2007, 5, 1), ((CValueItem)pMain["Day"]).Value);
            Assert.Equal(new DateTime(2007, 5, 1, 13, 45, 10), ((CValueItem)pMain["Stamp"]).Value);
            // The literal -Infinity is read as negative infinity.
            Assert.Equal(double.NegativeInfinity, ((CValueItem)pMain["Low"]).Value);
            // With no Type attribute the value is read as a string.
            Assert.Equal(TypeCode.String, ((CValueItem)pMain["Title"]).TypeCode);
            Assert.Equal("Hello", ((CValueItem)pMain["Title"]).Value);

            CControlItem pControl = (CControlItem)pMain["Ok"];
            Assert.Equal("System.Windows.Forms.Button", pControl.Class);
            Assert.Equal("System.Windows.Forms.dll", pControl.Assembly);

            // A six-digit colour is read as opaque, so its ARGB has FF as the alpha byte ahead of
            // 336699.
            Assert.Equal(unchecked((int)0xFF336699), ((CColorItem)pMain["Back"]).Value.ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ((CColorItem)pMain["Fore"]).Value.ToArgb());
            // A SystemColor keeps its system-colour identity rather than being reduced to a fixed
            // ARGB value.
            Assert.True(((CColorItem)pMain["Face"]).Value.IsSystemColor);

            Font pFont = ((CFontItem)pMain["Heading"]).Value;
            Assert.Equal(12F, pFont.Size);
            // Bold yes and Italic 1 are set, Underline no is not; with no unit given the size is
            // in points.
            Assert.Equal(FontStyle.Bold | FontStyle.Italic, pFont.Style);
            Assert.Equal(GraphicsUnit.Point, pFont.Unit);

            CConfigurationItemCollection pInner = (CConfigurationItemCollection)pMain["Inner"];
            // A Byte item boxes a byte, so the expected value must be cast for Equal to match.
            Assert.Equal((byte)2, ((CValueItem)pInner["Depth"]).Value);
        }

        #endregion

        [Fact]
        public void PathStreamAndTextReaderGiveTheSameItems()
        {
            string strFile = Path.GetTempFileName();
            try
            {
                File.WriteAllText(strFile, _cstrSample);
                AssertSample(CConfigurationParser.Parse(strFile));
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(strFile);
            }
            // The stream overload is fed the same text as UTF-8 bytes.
            AssertSample(CConfigurationParser.Parse(new MemoryStream(Encoding.UTF8.GetBytes(_cstrSample))));
            AssertSample(Parse(_cstrSample));
        }

        [Fact]
        public void ErrorsComeBackAsConfigurationException()
        {
            CConfigurationException pError = Assert.Throws<CConfigurationException>(
                () => Parse(Document("<Item Name='b' Type='Byte' Value='256'/>")));
            Assert.Contains("'256'", pError.Message);
            // 256 does not fit a Byte: the message quotes the value and the inner exception is the
            // overflow itself.
            Assert.IsType<OverflowException>(pError.InnerException);

            pError = Assert.Throws<CConfigurationException>(
                () => Parse(Document("<Item Name='b' Type='Boolean' Value='maybe'/>")));
            Assert.Contains("'maybe'", pError.Message);

            pError = Assert.Throws<CConfigurationException>(
                () => Parse(Document("<Font Name='f' Family='Arial' Bold='maybe'/>")));
            // A font error names the item, not the attribute.
            Assert.Contains("'f'", pError.Message);
            // The attribute failure is itself a CConfigurationException, nested inside the one for
            // the item.
            Assert.IsType<CConfigurationException>(pError.InnerException);

            pError = Assert.Throws<CConfigurationException>(
                () => Parse(Document("<Item Name='a' Value='1'/><NamedColor Name='a' Value='Red'/>")));
            // Duplicate names across different element kinds reach the collection constructor,
            // whose ArgumentException comes back wrapped.
            Assert.IsType<ArgumentException>(pError.InnerException);

            pError = Assert.Throws<CConfigurationException>(() => CConfigurationParser.Parse((string)null));
            Assert.IsType<ArgumentNullException>(pError.InnerException);
            pError = Assert.Throws<CConfigurationException>(() => CConfigurationParser.Parse(string.Empty));
            // An empty path is reported with the same inner exception type as a null one.
            Assert.IsType<ArgumentNullException>(pError.InnerException);

            // Each of the first four elements lacks a required attribute (Assembly, Name, Family,
            // Name) and is dropped without an error, leaving only kept.
            CConfigurationItemCollection pMain = Assert.Single(Parse(Document(
                "<Control Name='c' Class='X'/><Color Value='Red'/><Font Name='f'/><Item Type='Int32' Value='1'/>" +
                "<Item Name='kept' Value='x'/>")));
            Assert.Equal("kept", ((CConfigurationItem)Assert.Single(pMain)).Name);
        }

        [Fact]
        public void SchemaValidatesAndEndsTheParseOnAnError()
        {
            string strFile = Path.GetTempFileName();
            try
            {
                File.WriteAllText(strFile, _cstrSample);
                // The valid sample passes the schema and yields the same items.
                AssertSample(CConfigurationParser.Parse(strFile, SchemaPath));

                string strInvalid = Document("<Item Name='a' Value='1'/><Unknown Name='u'/>");
                File.WriteAllText(strFile, strInvalid);
                CConfigurationException pError = Assert.Throws<CConfigurationException>(
                    () => CConfigurationParser.Parse(strFile, SchemaPath));
                // IsAssignableFrom lets the inner exception be a schema exception or any type
                // derived from it.
                Assert.IsAssignableFrom<System.Xml.Schema.XmlSchemaException>(pError.InnerException);

                // The stream form of the schema overload; the using block closes the schema stream
                // after the check.
                using (Stream stSchema = File.OpenRead(SchemaPath))
                {
                    Assert.Throws<CConfigurationException>(() => CConfigurationParser.Parse(
                        new MemoryStream(Encoding.UTF8.GetBytes(strInvalid)), stSchema));
                }
                // The text-reader form of the schema overload, given the schema text read into
                // memory.
                Assert.Throws<CConfigurationException>(() => CConfigurationParser.Parse(
                    new StringReader(strInvalid), new StringReader(File.ReadAllText(SchemaPath))));
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        [Fact]
        public void CollectionNameTypeAndColourAreReadAsWritten()
        {
            // Repeating the default namespace on the collection does not stop its Name from being
            // read.
            CConfigurationItemCollection pMain = Assert.Single(Parse(
                "<UIConfiguration xmlns='http://www.zenbefen.biz/2007/UIConfiguration'>" +
                "<ItemCollection xmlns='http://www.zenbefen.biz/2007/UIConfiguration' Name='Main'>" +
                "<Item Name='x' Value='1'/></ItemCollection></UIConfiguration>"));
            Assert.Equal("Main", pMain.Name);

            // An unnamed nested collection is dropped together with its whole content, including
            // the named collection inside, leaving only b.
            pMain = Assert.Single(Parse(Document(
                "<ItemCollection><Item Name='a' Value='1'/><ItemCollection Name='n'><Item Name='c' Value='3'/></ItemCollection>" +
                "</ItemCollection><Item Name='b' Value='2'/>")));
            Assert.Equal("b", ((CConfigurationItem)Assert.Single(pMain)).Name);

            CConfigurationException pError = Assert.Throws<CConfigurationException>(
                () => Parse(Document("<Item Name='x' Type='int' Value='5'/>")));
            // Type names are matched as written, so lowercase int is refused; the message quotes
            // the string and the target type.
            Assert.Equal("Unable to parse the 'int' string to a TypeCode value.", pError.Message);

            pError = Assert.Throws<CConfigurationException>(
                () => Parse(Document("<Color Name='Back' Value='Bluee'/>")));
            // A misspelt colour name is refused with the same message form, naming Color.
            Assert.Equal("Unable to parse the 'Bluee' string to a Color value.", pError.Message);
        }

        [Fact]
        public void ControlItemCreatesTheControlItNames()
        {
            CControlItem pControl = (CControlItem)Parse(_cstrSample)[0]["Ok"];
            // Button is found in the folder that holds the Windows Forms assembly.
            string[] arrSearchPaths = new string[] { Path.GetDirectoryName(typeof(Button).Assembly.Location) };

            Assert.IsType<Button>(pControl.CreateInstance(arrSearchPaths));
            // An unknown class or an unknown assembly makes CreateInstance return null rather than
            // throw.
            Assert.Null(new CControlItem("n", "No.Such.Class", pControl.Assembly).CreateInstance(arrSearchPaths));
            Assert.Null(new CControlItem("n", pControl.Class, "NoSuchAssembly").CreateInstance(arrSearchPaths));
        }
    }
}
