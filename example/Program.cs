/*
 * Parses the configuration named by the first argument, through the schema-checking overload when
 * a second argument is given, then walks each top-level collection depth-first and prints one line
 * per item, indenting nested collections by two more spaces per level. Control items are
 * instantiated as they are printed, with the Windows Forms folder as the only search path. The
 * exit code is 2 when no argument is given, 1 when the parser reports a configuration error and 0
 * after a full walk.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ZenbeFen.WinForms.Configuration;

namespace ZenbeFen.WinForms.Configuration.Example
{
    /// <summary>
    /// Prints every collection and item of a UI configuration, going into nested collections, and
    /// creates each control that it names. Arguments: the configuration's path and, optionally, a
    /// schema's path to validate it against.
    /// </summary>
    internal static class CProgram
    {
        private static int Main(string[] arrArgs)
        {
            // Only the first two arguments are read; any further ones are ignored.
            if (arrArgs.Length < 1)
            {
                Console.Error.WriteLine("Usage: ZenbeFen.WinForms.Configuration.Example.exe <configuration.xml> [<schema.xsd>]");
                return 2;
            }

            try
            {
                // The two-argument overload validates against the schema as it parses, so an
                // invalid document fails here before anything is printed.
                CConfigurationItemCollection[] arrCollections = arrArgs.Length > 1
                    ? CConfigurationParser.Parse(arrArgs[0], arrArgs[1])
                    : CConfigurationParser.Parse(arrArgs[0]);

                // Controls are looked for in the folder that holds System.Windows.Forms.
                string[] arrSearchPaths = new string[] { Path.GetDirectoryName(typeof(Control).Assembly.Location) };
                foreach (CConfigurationItemCollection pCollection in arrCollections)
                {
                    // Each top-level collection starts at the left margin with an empty indent.
                    PrintCollection(pCollection, string.Empty, arrSearchPaths);
                }
                return 0;
            }
            catch (CConfigurationException pError)
            {
                // When the parser wraps a lower-level failure, such as an overflow, the inner
                // message is appended so the cause shows on the same line.
                Console.Error.WriteLine(pError.InnerException == null
                    ? pError.Message : pError.Message + " " + pError.InnerException.Message);
                return 1;
            }
        }

        private static void PrintCollection(CConfigurationItemCollection pCollection, string strIndent, string[] arrSearchPaths)
        {
            // Count covers direct members only: a nested collection counts as one item, whatever
            // it holds.
            Console.WriteLine("{0}{1}: ItemCollection of {2} items", strIndent, pCollection.Name, pCollection.Count);
            // The string is reassigned locally, so the caller's indent is unchanged and siblings
            // after a nested collection print at their own level again.
            strIndent += "  ";

            foreach (CConfigurationItem pItem in pCollection)
            {
                // An item matching none of these types is skipped without output.
                if (pItem is CConfigurationItemCollection)
                {
                    PrintCollection((CConfigurationItemCollection)pItem, strIndent, arrSearchPaths);
                }
                else if (pItem is CValueItem)
                {
                    CValueItem pValueItem = (CValueItem)pItem;
                    // Invariant culture keeps numbers, infinities and dates printed the same on
                    // every machine.
                    Console.WriteLine("{0}{1}: {2} = {3}", strIndent, pItem.Name, pValueItem.TypeCode,
                        Convert.ToString(pValueItem.Value, CultureInfo.InvariantCulture));
                }
                else if (pItem is CColorItem)
                {
                    Console.WriteLine("{0}{1}: Color = {2}", strIndent, pItem.Name, ((CColorItem)pItem).Value);
                }
                else if (pItem is CFontItem)
                {
                    Console.WriteLine("{0}{1}: Font = {2}", strIndent, pItem.Name, ((CFontItem)pItem).Value);
                }
                else if (pItem is CControlItem)
                {
                    CControlItem pControlItem = (CControlItem)pItem;
                    // CreateInstance gives null when the class or assembly cannot be found, which
                    // prints as "nothing".
                    object objControl = pControlItem.CreateInstance(arrSearchPaths);
                    Console.WriteLine("{0}{1}: Control {2} in {3}, created: {4}", strIndent, pItem.Name,
                        pControlItem.Class, pControlItem.Assembly, objControl == null ? "nothing" : objControl.GetType().FullName);
                }
            }
        }
    }
}
