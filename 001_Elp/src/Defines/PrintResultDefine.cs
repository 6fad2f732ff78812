/*
 * Result codes of direct printing and of printing a layout. The direct-print readers return plain
 * ints: CPRError.SUCCESS and DirectPrintResultStatus for the PDF and image readers, RETURN_STATE
 * and ERROR for the Office readers, with the values MainModel.PollingDropFile tells apart (9 out of
 * memory, anything else but 0 a read failure). FatalErrorCodeDefine.Code is what
 * PrintModel.ErrorCode reports; each value is an error number of the error dialog table of the
 * application.
 */
namespace Elp.Defines
{
    /// <summary>
    /// PDFダイレクト印刷の結果コード
    /// </summary>
    public static class CPRError
    {
        public const int SUCCESS = 0;
    }

    /// <summary>
    /// ダイレクト印刷の結果コード
    /// </summary>
    public enum DirectPrintResultStatus
    {
        OK = 0,
        INTERNAL_ERROR = 3,
        OUT_OF_MEMORY = 9,
        UNSUPPORTED_DATA_ON_APPLICATION = 10,
        CANCEL = 11,
    }

    /// <summary>
    /// Officeダイレクト印刷の戻り値
    /// </summary>
    public enum RETURN_STATE
    {
        RETUNR_STATE_SUCCESS = 0,
        RETUNR_STATE_API_ERROR = 5,
    }

    /// <summary>
    /// Officeダイレクト印刷のエラー値
    /// </summary>
    public enum ERROR
    {
        ERROR_OPEN_FILE = 6,
        ERROR_OFFICEFILE_API = 8,
        ERROR_CANCELED = 11,
    }

    /// <summary>
    /// 印刷コマンドの共通値
    /// </summary>
    public static class CommonPrintDefine
    {
        public const int CommandValueFixZero = 0;
    }

    /// <summary>
    /// 印刷処理のエラーコード
    /// </summary>
    public static class FatalErrorCodeDefine
    {
        public enum Code
        {
            Success = 0,
            TimeOut_TakingXPSatCreatingPrintDoc = 32,
            TimeOut_PrintJobInPrintRunProcess = 32,
            Canceled_JobOfVirtualPrinter = 32,
            ErrorInCreatingPrintingPrintDoc = 33,
            PrinterStatusError_Pause = 41,
            PrinterStatusError_WorkOffline = 42,
            PrinterStatusError_SettedStartTime = 43,
        }
    }
}
