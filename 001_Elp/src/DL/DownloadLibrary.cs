/*
 * Downloads one file through a native download library. DownloadFile creates a native instance and
 * starts the transfer with a static callback that records progress in a shared state field. It
 * then polls that field every 100 ms for at most about two seconds. The outcome sets the
 * proxy-needed flag and can report the wait time through the analytics handler, and a failed
 * attempt disables the object for all later calls. The native instance is destroyed on a
 * background task after each attempt, and Dispose destroys any instance still held.
 */
using Elp.AP;
using static Elp.Config.NativeMethods;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Elp.DL
{
    /// <summary>
    /// ダウンロード処理を実行するクラス
    /// </summary>
    internal class DownloadLibrary : Elp.DL.IDownloadLibrary, IDisposable
    {
        //プロキシサーバーに関わる情報が格納された構造体
        private IProxyInfo proxyInfo;
        /// <summary>
        /// Static and written by the static callback, so all instances share a single state value
        /// that the polling loop reads.
        /// </summary>
        private static CNWHDL_DOWNLOAD_STATE DL_STATE;
        private IntPtr instance = IntPtr.Zero;
        /// <summary>
        /// Held in a field so the delegate handed to native code stays referenced while this object
        /// lives.
        /// </summary>
        private cbDlStateInfo dlStateInfo = new cbDlStateInfo(cb_Dl_State_Info);
        private AppAnalyzeHandler appAnalyzeHandler;
        /// <summary>
        /// Once set, every later DownloadFile call on this object returns false at once.
        /// </summary>
        private bool isFailedDL;

        public bool IsFailedDL { get => isFailedDL; private set { } }

        public AppAnalyzeHandler AppAnalyzeHandler => appAnalyzeHandler;

        public DownloadLibrary(IProxyInfo pi)
        {
            // プロキシサーバーの情報取り出しようのインスタンス
            proxyInfo = pi;
        }

        public DownloadLibrary(IProxyInfo pi, AppAnalyzeHandler appAnalyze)
        {
            proxyInfo = pi;
            appAnalyzeHandler = appAnalyze;
        }

        /// <summary>
        /// 引数から受け取ったURLと保存先パスからダウンロードを行う
        /// ダウンロード後、リソースを解放する
        /// </summary>
        /// <param name="url">ﾀﾞｳﾝﾛｰﾄﾞ対象のUpDate情報URL</param>
        /// <param name="saveDirPath">保存先のパス(ﾕｰｻﾞｰ端末へのﾊﾟｽ)</param>
        /// <returns>ﾀﾞｳﾝﾛｰﾄﾞ成功した場合true</returns>
        public bool DownloadFile(string url, string saveDirPath, out string saveFileName, ref bool needProxyInfo, bool canGA)
        {

            // After a failed attempt this returns immediately with a null file name and leaves
            // needProxyInfo untouched.
            if (isFailedDL) { saveFileName = null; return false; }

            bool isTimeout = false;

            try
            {
                // 保存先フォルダのパスが存在するか確認
                if (!Directory.Exists(saveDirPath))
                {
                    // Thrown before saveFileName is assigned; the catch below rethrows it
                    // unchanged.
                    throw new DirectoryNotFoundException();
                }

                // The file name is the last path segment of the URL, so a URL ending in
                // /files/a.zip is saved as a.zip inside saveDirPath.
                saveFileName = Path.GetFileName(url);
                // 保存先ファイルのパスを作る
                string saveFilePath = Path.Combine(saveDirPath, saveFileName);

                if (saveFileName == null || saveFilePath == null)
                {
                    return false;
                }

                // ﾀﾞｳﾝﾛｰﾄﾞ処理インスタンス生成
                instance = DLLCNWHDL_CreateInstance();
                // A zero handle means no native instance was created; the attempt returns false,
                // and with no instance the finally block does not mark the object as failed.
                if (instance == IntPtr.Zero)
                {
                    return false;
                }

                // The state is reset before starting so that a value left by an earlier download
                // cannot end the polling loop early.
                DL_STATE = CNWHDL_DOWNLOAD_STATE.CNWHDL_DOWNLOAD_STATE_PROCESSING;

                // 引数に渡し状態をセットする。
                dlStateInfo = new cbDlStateInfo(cb_Dl_State_Info);

                // ﾀﾞｳﾝﾛｰﾄﾞ実行
                bool isSucceededDL = DLLCNWHDL_StartDownload(instance, IntPtr.Zero
                                                   , "Easy-Layout Editor CNWHDL" // 認証のアプリ名称
                                                   , url
                                                   , saveFilePath
                                                   , dlStateInfo) == CNWHDL_ERROR_CODE.CNWHDL_ERROR_CODE_SUCCESS;

                if (isSucceededDL)
                {
                    int wait = 0;

                    // Each pass sleeps 100 ms; after 20 passes wait reaches 2000 and the loop
                    // stops, so a download still processing at that point counts as timed out.
                    while (DL_STATE == CNWHDL_DOWNLOAD_STATE.CNWHDL_DOWNLOAD_STATE_PROCESSING && !isTimeout)
                    {
                        Thread.Sleep(100);
                        wait += 100;

                        if (wait >= 2000)
                        {
                            isTimeout = true;
                        }
                    }

                    // The reported value is the polling time in 100 ms steps, at most 2000, so a
                    // download finishing during the fifth sleep reports 500.
                    if (canGA)
                    {
                        if (appAnalyzeHandler != null)
                        {
                            appAnalyzeHandler.setParamString("rmds_download_speed", "name", "rmds_download_speed");
                            appAnalyzeHandler.setParamString("rmds_download_speed", "value", wait.ToString());
                            appAnalyzeHandler.sendParameters("rmds_download_speed");
                        }
                    }


                }
                // ﾀﾞｳﾝﾛｰﾄﾞ結果を返す
                needProxyInfo = DL_STATE == CNWHDL_DOWNLOAD_STATE.CNWHDL_DOWNLOAD_STATE_ERR_PROXY;
                // True only when the start call succeeded, the callback reported success and the
                // two-second limit was not reached; needProxyInfo is set from the final state even
                // on failure.
                return isSucceededDL && DL_STATE == CNWHDL_DOWNLOAD_STATE.CNWHDL_DOWNLOAD_STATE_SUCCESS
                                     && !isTimeout;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (instance != IntPtr.Zero)
                {

                    // Any ending other than success, including a timeout or a failed start, marks
                    // the object as failed.
                    if (DL_STATE != CNWHDL_DOWNLOAD_STATE.CNWHDL_DOWNLOAD_STATE_SUCCESS)
                    {
                        isFailedDL = true;
                    }

                    if (isTimeout)
                    {
                        // Cancel is sent only when the download is still running at the timeout; a
                        // state that has already changed needs no cancel.
                        if (DL_STATE == CNWHDL_DOWNLOAD_STATE.CNWHDL_DOWNLOAD_STATE_PROCESSING)
                            DLLCNWHDL_CancelDownload(instance);
                    }

                    // Destruction runs on a thread-pool task, so DownloadFile returns without
                    // waiting for the native teardown, and the field is zeroed before that task
                    // starts.
                    IntPtr target = instance;
                    instance = IntPtr.Zero;
                    Task.Run(() =>
                    {
                        DLLCNWHDL_DestroyInstance(target);
                    });
                }
            }
        }

        /// <summary>
        /// Called by the native library on each state change; it only copies the state so the
        /// polling loop in DownloadFile can see it.
        /// </summary>
        private static void cb_Dl_State_Info(DOWNLOADSTATEINFO DLStateInfo)
        {
            DL_STATE = DLStateInfo.downloadState;
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            // The flag ensures that repeated Dispose calls, or the finalizer after an explicit
            // Dispose, destroy the native instance at most once.
            if (!disposedValue)
            {
                if (instance != IntPtr.Zero)
                {
                    DLLCNWHDL_DestroyInstance(instance);
                    instance = IntPtr.Zero;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Runs Dispose(false) if the object is collected without Dispose, releasing any instance
        /// still held.
        /// </summary>
        ~DownloadLibrary()
        {
            Dispose(false);
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }

        #endregion
    }
}
