/*
 * P/Invoke declarations for printing, the other part of NativeMethods: the GDI device context and
 * document calls that PrintModel sends the print images through, the spooler calls of
 * PrinterStatusUtil and of the Excel paper list, PrintImage, which draws one bitmap file onto a
 * device context scaled by scale / PrintImageBaseScal and returns the height it drew, and the PDF
 * module that CPRapiWrapper renders pages with, with its callbacks.
 * Module file names: gdi32.dll, winspool.drv, PrintImage.dll (print images), cprapi.dll (PDF).
 */
using System;
using System.Runtime.InteropServices;

namespace Elp.Config
{
    public static partial class NativeMethods
    {
        /// <summary>
        /// The module names are constants so the DllImport attributes can use them. Each module is
        /// loaded at the first call to one of its functions, so a module that cannot be found
        /// raises DllNotFoundException then, not at startup.
        /// </summary>
        private const string GDI32 = "gdi32.dll";
        private const string WINSPOOL = "winspool.drv";
        private const string PRINT_IMAGE = "PrintImage.dll";
        private const string CPRAPI = "cprapi.dll";

        #region GDI
        /// <summary>GetDeviceCapsの取得項目</summary>
        public const int HORZRES = 8;
        /// <summary>
        /// HORZRES and VERTRES give the printable area in device pixels and LOGPIXELSX/Y give
        /// pixels per inch, so the printable width in inches is HORZRES / LOGPIXELSX, e.g. 4800 /
        /// 600 = 8.
        /// </summary>
        public const int VERTRES = 10;
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;
        /// <summary>
        /// PHYSICALWIDTH/HEIGHT cover the whole sheet in device pixels and PHYSICALOFFSETX/Y give
        /// the unprintable left and top margin. At 600 dpi an offset of 100 is 100 / 600 ≈ 0.17
        /// inch, and the right margin is PHYSICALWIDTH − HORZRES − PHYSICALOFFSETX.
        /// </summary>
        public const int PHYSICALWIDTH = 110;
        public const int PHYSICALHEIGHT = 111;
        public const int PHYSICALOFFSETX = 112;
        public const int PHYSICALOFFSETY = 113;

        /// <summary>
        /// Returns IntPtr.Zero on failure, with the reason in Marshal.GetLastWin32Error; lpInitData
        /// is a DEVMODE pointer, or zero for the driver defaults. Every context made here is
        /// released with DeleteDC.
        /// </summary>
        [DllImport(GDI32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, IntPtr lpszOutput, IntPtr lpInitData);

        /// <summary>
        /// The W entry point is named so it matches CharSet.Unicode; it applies a new DEVMODE to an
        /// existing context and returns the same handle, or zero on failure.
        /// </summary>
        [DllImport(GDI32, CharSet = CharSet.Unicode, EntryPoint = "ResetDCW")]
        public static extern IntPtr ResetDC(IntPtr hdc, IntPtr lpInitData);

        [DllImport(GDI32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport(GDI32)]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Returns the spooler job id, which is greater than zero, or a value ≤ 0 on failure. One
        /// StartPage/EndPage pair follows for each sheet, and EndDoc closes the document.
        /// </summary>
        [DllImport(GDI32, CharSet = CharSet.Unicode, EntryPoint = "StartDocW", SetLastError = true)]
        public static extern int StartDoc(IntPtr hdc, [In] DocInfow lpdi);

        [DllImport(GDI32, SetLastError = true)]
        public static extern int StartPage(IntPtr hdc);

        [DllImport(GDI32, SetLastError = true)]
        public static extern int EndPage(IntPtr hdc);

        [DllImport(GDI32, SetLastError = true)]
        public static extern int EndDoc(IntPtr hdc);
        #endregion

        #region winspool
        /// <summary>DeviceCapabilitiesの取得項目</summary>
        public enum DeviceCapabilitiesFlags : ushort
        {
            /// <summary>
            /// Entry i of all three lists describes the same paper: PAPERS gives a 16-bit id,
            /// PAPERSIZE a POINT in tenths of a millimetre, and PAPERNAMES a 64-character name.
            /// </summary>
            PAPERS = 2,
            PAPERSIZE = 3,
            PAPERNAMES = 16,
        }

        /// <summary>
        /// The handle returned in phPrinter must be released with ClosePrinter; pDefault may be
        /// IntPtr.Zero.
        /// </summary>
        [DllImport(WINSPOOL, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        /// <summary>
        /// First call with pForm = IntPtr.Zero and cbBuf = 0, which fails and sets pcbNeeded.
        /// Allocate that many bytes and call again; pcReturned then gives the number of FORM_INFO_1
        /// records for Level 1.
        /// </summary>
        [DllImport(WINSPOOL, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumForms(IntPtr hPrinter, uint Level, IntPtr pForm, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        [DllImport(WINSPOOL, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Call once with pOutput = IntPtr.Zero to get the paper count, then again with count ×
        /// element size bytes. For 10 papers that is 20 bytes for PAPERS, 80 for PAPERSIZE, and 10
        /// × 64 × 2 = 1280 for PAPERNAMES with this Unicode entry point. −1 means failure.
        /// </summary>
        [DllImport(WINSPOOL, CharSet = CharSet.Unicode, EntryPoint = "DeviceCapabilitiesW")]
        public static extern int DeviceCapabilities(string pDevice, string pPort, DeviceCapabilitiesFlags fwCapability, IntPtr pOutput, IntPtr pDevMode);
        #endregion

        #region 印刷イメージ出力
        /// <summary>PrintImageの拡大率の基準値（この値で等倍）</summary>
        public const int PrintImageBaseScal = 1000;

        /// <summary>
        /// ビットマップファイルをデバイスコンテキストの(x, y)に拡大率 scal / PrintImageBaseScal で描画し、
        /// 描画した高さ（デバイスピクセル）を返す。失敗時は 0。
        /// </summary>
        [DllImport(PRINT_IMAGE, CharSet = CharSet.Unicode)]
        public static extern int PrintImage(IntPtr hdc, string bmpFilePath, int x, int y, int scalX, int scalY);
        #endregion

        #region PDFモジュール
        /// <summary>
        /// コールバックに渡されるユーザデータ
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class CallbackPageData
        {
            /// <summary>TIFF作成が完了したページ数</summary>
            public int pageNum;
            /// <summary>作成中のTIFFファイルパス</summary>
            public string outputTiffFilePath;
        }

        /// <summary>ページ毎のレイアウト設定（0を返すと処理中断）</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate int SetLayoutProc(CallbackPageData appData, int targetPage, int pageNum,
            ref double contentsWidthInch, ref double contentsHeightInch, ref int unitType,
            ref int xPositionPixel, ref int yPositionPixel, ref int pageWidthPixel, ref int pageHeightPixel,
            ref int pageRotation, ref int xClipPositionPixel, ref int yClipPositionPixel,
            ref int clipWidthPixel, ref int clipHeightPixel);

        /// <summary>ページのTIFF出力開始（0を返すと処理中断）</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate int OutputOpenProc(CallbackPageData appData, int targetPage, int pageNum, string filePath);

        /// <summary>ページのTIFF出力終了</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void PageEndProc(CallbackPageData appData, int targetPage, int pageNum, IntPtr fonts, IntPtr rect);

        /// <summary>
        /// The returned context is the first argument of the other CPR_ calls and is ended by
        /// CPR_terminate. This module uses Cdecl, unlike the gdi32 and winspool calls.
        /// </summary>
        [DllImport(CPRAPI, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CPR_initialize(string licenseKey, string workDirectory);

        [DllImport(CPRAPI, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CPR_log_config(IntPtr context, string logFilePath, int logLevel, int maxFileSize, int generations);

        [DllImport(CPRAPI, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CPR_set_pagesize_reference(IntPtr context, int mode);

        [DllImport(CPRAPI, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CPR_get_npages(IntPtr context, string filePath, IntPtr password);

        /// <summary>
        /// Read the returned array one page at a time with UTL_get_pageinfo for the count pages,
        /// then free it with CPR_release_pagesizearray.
        /// </summary>
        [DllImport(CPRAPI, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CPR_get_pagesizearray(IntPtr context, string filePath, IntPtr password, out int count);

        [DllImport(CPRAPI, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UTL_get_pageinfo(IntPtr pageSizeArray, int page, out double widthInch, out double heightInch);

        [DllImport(CPRAPI, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CPR_release_pagesizearray(IntPtr pageSizeArray);

        /// <summary>
        /// The delegates become native function pointers held by the binder. The caller must keep
        /// them referenced, for example in fields, until CPR_delete_callbacks_binder; otherwise the
        /// garbage collector may free them while the module still calls them.
        /// </summary>
        [DllImport(CPRAPI, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CPR_create_callbacks_binder(SetLayoutProc setLayout, IntPtr reserved1, IntPtr reserved2,
            OutputOpenProc outputOpen, IntPtr reserved3, PageEndProc pageEnd, CallbackPageData appData);

        [DllImport(CPRAPI, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CPR_render_to_tiff(IntPtr context, string filePath, IntPtr password, string pageRange,
            string outputBaseTiffPath, int xResolution, int yResolution, IntPtr callbacksBinder);

        [DllImport(CPRAPI, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CPR_delete_callbacks_binder(IntPtr callbacksBinder);

        [DllImport(CPRAPI, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CPR_terminate(IntPtr context);
        #endregion
    }
}
