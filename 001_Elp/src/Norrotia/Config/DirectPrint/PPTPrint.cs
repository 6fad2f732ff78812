/*
 * Drives PowerPoint through COM to print a presentation to the virtual printer, using the same
 * Initialize, Open, Print, Close, ShutDown order and result codes as the Excel printer. Before
 * creating its application object, it records whether a POWERPNT process was already running and
 * whether it showed a window. ShutDown acts on that state: an instance with a visible window is
 * never quit, and one that was not running before is waited on until the process exits. Print sets
 * the printer on the presentation's print options, builds the output file name and prints one
 * copy.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using Elp;
using Elp.Config.DirectPrint;
using Elp.Defines;
using Elp.Log;
using LogginFormat = Elp.Log.LogginFormat;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Norrotia.Config.DirectPrint
{
    /// <summary>
    /// PowerPoint直接印刷クラス
    /// </summary>
    internal class PPTPrint : DirectPrintBase
    {
        #region プロパティ

        /// <summary>
        /// パワーポイントオブジェクト
        /// </summary>
        public PowerPoint.Application PPTObj { get; private set; }
        /// <summary>
        /// プレゼンテーションオブジェクト
        /// </summary>
        public PowerPoint.Presentation PresentationObj { get; private set; }
        /// <summary>
        /// 既存パワーポイントの状態
        /// 0:未起動, 1:起動（タスクトレイ）, 2:起動（ウィンドウ）
        /// </summary>
        public int OpenedPPTState { get; private set; }
        #endregion

        #region コンストラクタ/デストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PPTPrint(MainModel mainModel)
            : base(mainModel)
        {
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 初期設定
        /// </summary>
        /// <returns>0 成功、5,8</returns>
        public override int Initialize()
        {
            try
            {
                if (IsInstalled() != true)
                {
                    return 5;
                }

                // Measured before the application object is created, because creating it starts or
                // reuses a POWERPNT process and the check would then always find one.
                OpenedPPTState = CheckOpenedPPT();
                PPTObj = new PowerPoint.Application();
                PPTObj.WindowState = PowerPoint.PpWindowState.ppWindowMinimized;
                // Alerts stay fully enabled here, unlike Excel, where they are switched off.
                PPTObj.DisplayAlerts = PowerPoint.PpAlertLevel.ppAlertsAll;
            }
            catch (COMException ex)
            {
                ShutDown();
                return 8;
            }

            return 0;
        }

        /// <summary>
        /// シャットダウン
        /// </summary>
        /// <returns></returns>
        public override int ShutDown()
        {
            if (PPTObj != null)
            {
                // State 2 means the user already had a visible PowerPoint, so Quit is skipped and
                // only the reference is released.
                if (OpenedPPTState != 2)
                {
                    try
                    {
                        // When no PowerPoint ran before, it polls every 250 ms for all POWERPNT
                        // processes to exit; time reaches 0 after 40 sleeps and drops below zero
                        // on the 41st, so the wait is capped at about 10.25 seconds and then moves
                        // on.
                        int time = 10000;
                        PPTObj.Quit();
                        if (OpenedPPTState == 0)
                        {
                            while (Process.GetProcessesByName("POWERPNT").Length != 0)
                            {
                                Thread.Sleep(250);
                                time -= 250;
                                if (time < 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    catch (COMException ex)
                    {
                    }
                }
                Marshal.ReleaseComObject(PPTObj);
                PPTObj = null;
            }
            return 0;
        }

        /// <summary>
        /// ファイル指定
        /// </summary>
        /// <param name="pptFile">ファイル名</param>
        /// <returns>0 正常、6、8</returns>
        public override int Open(string pptFile)
        {

            // Cleared first so a failed open leaves GetDocumentName returning null.
            this.filePath = null;

            try
            {
                if (!File.Exists(pptFile))
                {
                    return 6;
                }
                if (PPTObj == null)
                {
                    return 8;
                }
                // Arguments are ReadOnly, Untitled and WithWindow, all false, so the presentation
                // opens writable and without a window.
                PresentationObj = PPTObj.Presentations.Open(pptFile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse,
                                                           Microsoft.Office.Core.MsoTriState.msoFalse);
                filePath = pptFile;
            }
            catch (COMException ex)
            {
                Close();
                return 8;
            }

            return 0;
        }

        /// <summary>
        /// 印刷
        /// </summary>
        /// <returns>0 正常、それ以外失敗</returns>
        public override int Print()
        {
            try
            {
                if (Logger.EnableTraceLog)
                {
                    Logger.WriteLineBeginEnd("***** PowerPoint Direct Start *****");
                }

                if (PresentationObj == null)
                {
                    return 8;
                }

                NotifyPrintProgress(0, 0);

                // The printer is set before the cancel check, so a cancel still leaves it changed
                // but prints nothing.
                PresentationObj.PrintOptions.ActivePrinter = this.VirtualDriverFriendlyName;
                string printName = GetPrintFileNameOfDirectPrint(false, 0, 0, 0, false);

                if (this.mainModel.IsOpenFileCancel)
                {
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceld");
                    }
                    return 11;
                }

                // Arguments are From, To, PrintToFile and Copies, so the generated name is the
                // print-to-file target and one copy is printed.
                PresentationObj.PrintOut(-1, -1, printName, 1);

                if (Logger.EnableTraceLog)
                {
                    var logText2 = new LogginFormat.TextLoggingFormat();
                    try
                    {
                        var slidenum = PresentationObj.Slides.Count;
                        // Slide sizes are in points, and × 2.54 / 72 converts them to centimetres,
                        // so a 720-point width logs 25.4.
                        var sizeWidth = PresentationObj.PageSetup.SlideWidth * 2.54 / 72;
                        var sizeHeight = PresentationObj.PageSetup.SlideHeight * 2.54 / 72;

                        Logger.WriteLine(logText2.DetailsFormat("Slide", slidenum.ToString(),
                            null));
                        Logger.WriteLine(logText2.DetailsFormat("SlideWidth(cm)", sizeWidth.ToString(),
                            null));
                        Logger.WriteLine(logText2.DetailsFormat("SlideHeight(cm)", sizeHeight.ToString(),
                            null));
                    }
                    catch
                    {
                    }
                }

                return 0;
            }
            catch (COMException ex)
            {
                // Any COM error maps to 8, and the finally block still closes the trace section.
                return 8;
            }
            finally
            {
                if (Logger.EnableTraceLog)
                {
                    Logger.WriteLineBeginEnd("***** PowerPoint Direct End *****");
                }

            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public override void Close()
        {
            filePath = null;

            // Only the presentation is closed; the application is left for ShutDown. Close errors
            // are ignored so the reference is always released.
            if (PresentationObj != null)
            {
                try
                {
                    PresentationObj.Close();
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                }
                Marshal.ReleaseComObject(PresentationObj);
                PresentationObj = null;
            }
        }

        /// <summary>
        /// オフィスがインストールされているか？
        /// </summary>
        /// <returns></returns>
        private bool IsInstalled()
        {
            // COMオブジェクトが存在するかチェック
            if (Type.GetTypeFromProgID("PowerPoint.Application") != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 2 as soon as any POWERPNT process has a window title, 1 when processes exist but
        /// none has a title, and 0 when none run or the process query throws.
        /// </summary>
        private int CheckOpenedPPT()
        {
            int ret = 0;

            try
            {
                // 起動中のプロセスを検索
                Process[] hProcesses = Process.GetProcessesByName("POWERPNT");
                foreach (Process p in hProcesses)
                {
                    // プロセスのウィンドウタイトルが "" 以外は
                    // ユーザがメインウィンドウを表示させている
                    if (p.MainWindowTitle != "")
                    {
                        ret = 2;
                        break;
                    }
                    else
                    {
                        ret = 1;
                    }
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// 解放
        /// </summary>
        private void Dispose()
        {
            if (PresentationObj != null)
            {
                try
                {
                    PresentationObj.Close();
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                }
                Marshal.ReleaseComObject(PresentationObj);
                PresentationObj = null;
            }
            if (PPTObj != null)
            {
                // Follows ShutDown's rule of not quitting a windowed instance, but does not wait
                // for the process to exit.
                if (OpenedPPTState != 2)
                {
                    try
                    {
                        PPTObj.Quit();
                    }
                    catch (COMException ex)
                    {
                    }
                }

                Marshal.ReleaseComObject(PPTObj);
                PPTObj = null;
            }

            GC.Collect();
        }

        /// <summary>
        /// ファイル名からアプリケーションID取得
        /// </summary>
        /// <returns></returns>
        protected override string GetApplicationID()
        {
            // The same ID the Excel printer returns.
            return "OF";
        }
        #endregion

        #region 動的追加
        /// <summary>  
        /// Gets a title of document for printing.  
        /// </summary>  
        /// <returns>A title of document for printing.</returns>  
        public override string GetDocumentName()
        {
            // PowerPoint用の接頭辞を付ける
            return this.filePath != null ? OfficeFileNamePrefix.POWERPOINT_PREFIX + Path.GetFileName(this.filePath) : null;
        }

        /// <summary>  
        /// Gets a size of document for printing.  
        /// </summary>  
        /// <returns>A size of document for printing.</returns>  
        public override string GetDocumentSize()
        {
            // Null here and the zeros below mean the value cannot be determined for a
            // presentation.
            return null;    //判別不能       
        }

        /// <summary>  
        /// Gets a page number of document for printing.  
        /// </summary>  
        /// <returns>A page number of document for printing.</returns>  
        public override int GetPageNum()
        {
            return 0; //判別不能 
        }

        /// <summary>  
        /// Gets a resolution.  
        /// </summary>  
        /// <returns>A resolution.</returns>  
        public override int GetResolution()
        {
            return 0; //判別不能 
        }
        #endregion
    }
}
