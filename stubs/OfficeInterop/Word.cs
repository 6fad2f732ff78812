/*
 * Stand-in for Microsoft.Office.Interop.Word (the Office host program is not rebuilt): the types
 * and members 001_Elp/src/Config/WordPrint.cs calls, without implementation. WordPrint creates the
 * application from Word's registered class only, so without Word it takes its "host missing" path.
 */
namespace Microsoft.Office.Interop.Word
{
    public enum WdWindowState
    {
        wdWindowStateMinimize = 2,
    }

    public enum WdAlertLevel
    {
        wdAlertsNone = 0,
    }

    public enum WdPaperSize
    {
        wdPaperCustom = 41,
    }

    public enum WdInformation
    {
        wdNumberOfPagesInDocument = 4,
    }

    /// <summary>
    /// This stub declares Application as a plain interface without the CoClass attribute the real
    /// interop type carries, so it cannot be created with new. It can only be obtained as an object
    /// made from Word's registered class.
    /// </summary>
    public interface Application
    {
        bool Visible { get; set; }
        WdWindowState WindowState { get; set; }
        WdAlertLevel DisplayAlerts { get; set; }
        Application Application { get; }
        Documents Documents { get; }
        Document ActiveDocument { get; }
        dynamic WordBasic { get; }
        float PointsToMillimeters(float Points);
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
        void PrintOut(object Background, object Append, object PageRange, object OutputFileName, object From, object To,
            object Item, object Copies, object Pages, object PageType, object PrintToFile, object Collate,
            object ActivePrinterMacGX, object ManualDuplexPrint, object PrintZoomColumn, object PrintZoomRow,
            object PrintZoomPaperWidth, object PrintZoomPaperHeight);
    }

    public interface Documents
    {
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog);
    }

    public interface Document
    {
        PageSetup PageSetup { get; }
        Range Content { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface PageSetup
    {
        WdPaperSize PaperSize { get; }
        float PageWidth { get; }
        float PageHeight { get; }
    }

    public interface Range
    {
        object get_Information(WdInformation Type);
    }
}
