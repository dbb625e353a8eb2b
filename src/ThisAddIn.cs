/*
 * Takes the Excel application and the factory from the host in its constructor and keeps them
 * where other code can reach them through the static Globals class. Its answer to the host's
 * request for ribbons is one TalnodorRibbon.
 */
using Excel = Microsoft.Office.Interop.Excel;
using Ribbon = Microsoft.Office.Tools.Ribbon;

namespace DorsaDex
{
    /// <summary>
    /// The add-in class that Excel's VSTO runtime creates. It hands the runtime the ribbon.
    /// </summary>
    public class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Excel.Application Application;

        public ThisAddIn(Microsoft.Office.Tools.Excel.ApplicationFactory factory, Excel.Application application)
        {
            Application = application;
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
        }

        protected override Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            return new Ribbon.IRibbonExtension[] { new TalnodorRibbon() };
        }
    }

    /// <summary>
    /// Both properties stay null until a ThisAddIn is constructed, and a later construction
    /// replaces them.
    /// </summary>
    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Excel.ApplicationFactory Factory { get; set; }
    }
}
