/*
 * Stand-in for Microsoft.Office.Interop.Excel (the Office host program is not rebuilt): the types
 * and members 001_Elp/src/Norrotia/Config/DirectPrint/ExcelPrint.cs calls, without
 * implementation. Creating the application fails as it does where the host cannot be started, so
 * ExcelPrint takes its "host missing" or COM failure path.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWindowState
    {
        xlMinimized = -4140,
    }

    public enum XlSheetVisibility
    {
        xlSheetHidden = 0,
        xlSheetVisible = -1,
    }

    public enum XlSheetType
    {
        xlWorksheet = -4167,
    }

    public enum XlPaperSize
    {
        xlPaperA4 = 9,
    }

    public enum XlPageOrientation
    {
        xlPortrait = 1,
        xlLandscape = 2,
    }

    public enum XlCellType
    {
        xlCellTypeLastCell = 11,
    }

    public class Application
    {
        public Application()
        {
            // In this stub, constructing the application always throws COMException. The real
            // interop instead starts Excel through COM and fails only where it cannot be started,
            // so no member below is ever reached.
            throw new COMException("Excel is not available.");
        }

        public XlWindowState WindowState { get; set; }
        public bool DisplayAlerts { get; set; }
        public string ActivePrinter { get; set; }
        public Workbooks Workbooks { get; }

        public void Quit()
        {
        }
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly);
    }

    public interface Workbook
    {
        object ActiveSheet { get; }
        Sheets Sheets { get; }
        Sheets Worksheets { get; }
        Sheets Charts { get; }
        Sheets DialogSheets { get; }
        Sheets Excel4MacroSheets { get; }
        Sheets Excel4IntlMacroSheets { get; }
        void PrintOut(object From, object To, object Copies, object Preview, object ActivePrinter, object PrintToFile, object Collate, object PrToFileName);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
    }

    public interface DialogSheet
    {
        XlSheetVisibility Visible { get; set; }
    }

    public interface Chart
    {
        XlSheetVisibility Visible { get; set; }
    }

    public interface Worksheet
    {
        XlSheetType Type { get; }
        XlSheetVisibility Visible { get; set; }
        PageSetup PageSetup { get; }
        Range UsedRange { get; }
        void Activate();
        void ResetAllPageBreaks();
    }

    public interface Range
    {
        Range SpecialCells(XlCellType Type, object Value);
        object Select();
    }

    public interface PageSetup
    {
        XlPaperSize PaperSize { get; set; }
        XlPageOrientation Orientation { get; set; }
        object Zoom { get; set; }
        object FitToPagesTall { get; set; }
        object FitToPagesWide { get; set; }
        bool CenterHorizontally { get; set; }
        bool CenterVertically { get; set; }
        bool PrintGridlines { get; }
        string PrintArea { get; }
        Pages Pages { get; }
    }

    public interface Pages
    {
        int Count { get; }
    }
}
