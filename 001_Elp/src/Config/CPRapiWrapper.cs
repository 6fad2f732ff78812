/*
 * Wraps a native PDF library behind static methods that share one library context. InitCPRapi
 * creates the context, points the library log at a file in the temp folder and sets the page-size
 * reference mode. Every query method first calls InitCPRapi with the default directory if no
 * context exists yet. Dispose terminates the context and resets the handle, so the next call
 * starts a fresh one. GetAllPageImageToTiff binds three caller-supplied callbacks into a native
 * binder, renders every page to TIFF files under a base path, then deletes the binder and returns
 * the render result.
 */
using System;
using System.IO;
using System.Reflection;

using Elp.Common;
using Elp.Defines;
using Elp.Util;

namespace Elp.Config
{
    /// <summary>
    /// CPRapiラッパークラス
    /// </summary>
    class CPRapiWrapper
    {
        // ログディレクトリの格納場所
        private static readonly string logDirectory = Path.GetTempPath();
        private const string LOG_FILE_NAME = "cprapi21.log";
        private const bool WRITE_DEBUG_LOG = false;

        #region メンバ
        /// <summary>
        /// Passed to the binder as user data; it is replaced by a new instance with pageNum 0 on
        /// every render, so nothing from a previous render carries over.
        /// </summary>
        private static NativeMethods.CallbackPageData appData;      // CPRAPIコールバック関数に設定するユーザデータ領域
        // コールバック関数のインスタンス（本クラスにてメモリの実体を保持）
        private static NativeMethods.SetLayoutProc setLayoutCb;
        /// <summary>
        /// The binder holds only native function pointers, so these static references are what keep
        /// the delegates reachable; as locals the garbage collector could reclaim them while the
        /// library may still call back.
        /// </summary>
        private static NativeMethods.OutputOpenProc outputOpenCb;
        private static NativeMethods.PageEndProc pageEndCb;

        /// <summary>
        /// Zero means not initialised; each public method tests this to decide whether InitCPRapi
        /// must run first.
        /// </summary>
        static IntPtr context = IntPtr.Zero;       // CPRAPIコンテキスト
        #endregion

        /// <summary>
        /// cprapi初期化処理
        /// </summary>
        static public void InitCPRapi(string workDirectory = "")
        {
            string dir = workDirectory;
            // A null or empty argument falls back to the folder of the entry assembly, which is
            // what the lazy calls from the other methods always get.
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
            context = NativeMethods.CPR_initialize(null, dir);

            // ログ出力用に初期化する
            string cprapiLogFilePath = string.Empty;
            cprapiLogFilePath = Path.Combine(logDirectory, LOG_FILE_NAME);
            NativeMethods.CPR_log_config(context, cprapiLogFilePath, 0, 1000000, 4);

            // ページサイズ参照元の設定 0：PDF内部に記載されているページサイズ / 1：定義ファイルの用紙情報
            int psmode = 1;
            NativeMethods.CPR_set_pagesize_reference(context, psmode);
        }

        /// <summary>
        /// PDFの総ページ数を取得
        /// </summary>
        /// <param name="filePath">filePath</param>
        /// <returns>総ページ数</returns>
        static public int GetPageNumber(string filePath)
        {
            if (context == IntPtr.Zero)
            {
                InitCPRapi();
            }
            // The file path goes straight to the library and its count is returned unchanged, with
            // no error handling here.
            return NativeMethods.CPR_get_npages(context, filePath, IntPtr.Zero);
        }

        /// <summary>
        ///  全ページサイズを取得
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sizeInfos">ページサイズ格納用配列</param>
        /// <returns></returns>
        static public int GetPageSize(string filePath, out PDFInfo.PDFSizeInfo[] sizeInfos)
        {
            if (context == IntPtr.Zero)
            {
                InitCPRapi();
            }

            IntPtr pageInfo;
            int cntoputarry = 0;
            // The library returns a handle to a native size array and reports its length through
            // the out parameter; the handle is released with CPR_release_pagesizearray once every
            // entry has been read.
            pageInfo = NativeMethods.CPR_get_pagesizearray(context, filePath, IntPtr.Zero, out cntoputarry);

            // A zero or negative count is returned as-is, together with an empty array.
            if (cntoputarry <= 0)
            {
                sizeInfos = new PDFInfo.PDFSizeInfo[0];
                return cntoputarry;
            }

            sizeInfos = new PDFInfo.PDFSizeInfo[cntoputarry];
            for (int i = 0; i < cntoputarry; i++)
            {
                double doubleWidth;
                double doubleHeight;
                // Pages are numbered from 1 in the library: slot i holds page i+1, so for 3 pages
                // the loop asks for pages 1, 2 and 3. A zero return leaves that slot at its
                // default width and height of 0.
                if (NativeMethods.UTL_get_pageinfo(pageInfo, i + 1, out doubleWidth, out doubleHeight) != 0)
                {
                    // Sizes arrive as double inches and are narrowed to float.
                    sizeInfos[i].widthInch = (float)doubleWidth;
                    sizeInfos[i].heightInch = (float)doubleHeight;
                }
            }

            NativeMethods.CPR_release_pagesizearray(pageInfo);
            pageInfo = IntPtr.Zero;

            // Success is reported even if some slots stayed at 0.
            return CPRapiErrorDefine.SUCCESS;
        }

        /// <summary>
        /// 全ページのタイル毎のBITMAPからTIFFファイルを取得する
        /// </summary>
        /// <param name="filePath">filePath</param>
        /// <param name="resolution">解像度</param>
        /// <param name="outputBaseTiffPath">出力先ベースTIFFフォルダパス</param>
        /// <param name="pOutputOpenCb">outputOpenコールバック関数</param>
        /// <param name="pSetLayoutProc">setLayoutコールバック関数</param>
        /// <param name="pPageEndCb">pageEndコールバック関数</param>
        /// <returns>エラーコード</returns>
        static public int GetAllPageImageToTiff(string filePath, int resolution, string outputBaseTiffPath, NativeMethods.SetLayoutProc pSetLayoutProc, NativeMethods.OutputOpenProc pOutputOpenCb, NativeMethods.PageEndProc pPageEndCb)
        {
            if (context == IntPtr.Zero)
            {
                InitCPRapi();
            }

            // コールバック関数に渡すユーザ定義データの生成
            appData = new NativeMethods.CallbackPageData();
            appData.pageNum = 0;

            // コールバック関数のインスタンスを設定
            setLayoutCb = new NativeMethods.SetLayoutProc(pSetLayoutProc.Invoke);
            // Each callback is wrapped in a new delegate built from its Invoke method, so all
            // three arguments must be non-null.
            outputOpenCb = new NativeMethods.OutputOpenProc(pOutputOpenCb.Invoke);
            pageEndCb = new NativeMethods.PageEndProc(pPageEndCb.Invoke);

            // コールバック関数を登録しコールバックバインダを生成
            IntPtr callbackBinder = NativeMethods.CPR_create_callbacks_binder(setLayoutCb, IntPtr.Zero, IntPtr.Zero, outputOpenCb, IntPtr.Zero, pageEndCb, appData);

            // エラー時に処理解像度とcallbackで取得する解像度が異なるので、解像度の正負を反転させる。
            int negativeResolution = -resolution;
            int result = NativeMethods.CPR_render_to_tiff(context, filePath, IntPtr.Zero, null, outputBaseTiffPath, negativeResolution, negativeResolution, callbackBinder);

            // コールバックバインダを解放する
            NativeMethods.CPR_delete_callbacks_binder(callbackBinder);

            // The value returned is the render call's code; deleting the binder afterwards does
            // not change it.
            return result;
        }

        /// <summary>
        /// cprapi解放処理
        /// </summary>
        static public void Dispose()
        {
            // A second call does nothing because the handle is already zero; resetting it lets a
            // later call initialise again on demand.
            if (context != IntPtr.Zero)
            {
                NativeMethods.CPR_terminate(context);
                context = IntPtr.Zero;
            }
        }
    }
}
