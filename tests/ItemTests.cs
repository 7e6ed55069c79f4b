/*
 * Builds items directly, without the parser, to check a collection's lookup by name and by
 * reference and the arguments that the collection and value-item constructors refuse.
 */
using System;
using System.Drawing;
using Xunit;

namespace ZenbeFen.WinForms.Configuration.Tests
{
    public class ItemTests
    {
        [Fact]
        public void CollectionBuiltInCodeAnswersByName()
        {
            CValueItem pValue = new CValueItem("Count", TypeCode.Int32, 42);
            CConfigurationItemCollection pInner = new CConfigurationItemCollection("Inner",
                new CConfigurationItem[] { new CColorItem("Back", Color.Red) });
            CConfigurationItemCollection pMain = new CConfigurationItemCollection("Main", new CConfigurationItem[] {
                pValue, pInner, new CFontItem("Heading", SystemFonts.DefaultFont),
                new CControlItem("Ok", "System.Windows.Forms.Button", "System.Windows.Forms.dll") });

            // Four direct members; the colour inside Inner is not counted.
            Assert.Equal(4, pMain.Count);
            Assert.Same(pValue, pMain["Count"]);
            // An unknown name gives null rather than throwing.
            Assert.Null(pMain["Missing"]);
            Assert.True(pMain.Contains("Inner"));
            Assert.True(pMain.Contains(pValue));
            // Contains with an item matches by reference, so a new item with the same name, type
            // and value is not found.
            Assert.False(pMain.Contains(new CValueItem("Count", TypeCode.Int32, 42)));
            // Nested items are reached by casting the member to a collection and indexing again.
            Assert.Equal(Color.Red, ((CColorItem)((CConfigurationItemCollection)pMain["Inner"])["Back"]).Value);

            Assert.Throws<ArgumentException>(() => new CConfigurationItemCollection("Main",
                new CConfigurationItem[] { pValue, null }));
            // A second item named Count is refused even though its type code differs.
            Assert.Throws<ArgumentException>(() => new CConfigurationItemCollection("Main",
                new CConfigurationItem[] { pValue, new CValueItem("Count", TypeCode.String, "x") }));
        }

        [Fact]
        public void ValueItemRefusesAnotherTypeOrAnUnlistedTypeCode()
        {
            // The boxed int is not widened to match Int64, and Char is refused even with a
            // matching char value.
            Assert.Throws<ArgumentException>(() => new CValueItem("n", TypeCode.Int64, 42));
            Assert.Throws<ArgumentException>(() => new CValueItem("n", TypeCode.Char, 'c'));
        }
    }
}
