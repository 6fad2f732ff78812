/*
 * Drives Excel through COM to print a workbook to the virtual printer. Initialize starts a
 * minimized Excel with alerts off, Open loads the workbook, Print adjusts every visible worksheet
 * and prints, then Close and ShutDown release the COM objects. Print first points Excel at the
 * virtual driver through ActivePrinter, which maps between Excel's printer string and the per-user
 * Devices registry key. It then loads that printer's paper list into PrintSettings, so
 * SelectPaperSizeAndOrientation can try A4 and the largest paper in both orientations for each
 * sheet. Results are integer codes: 0 success, 5 Excel not registered, 6 file missing, 8 COM
 * failure or missing object, 11 cancelled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using Elp;
using Elp.Config.DirectPrint;
using Elp.Log;
using LogginFormat = Elp.Log.LogginFormat;
using Norrotia.Config.DirectPrint;
using Excel = Microsoft.Office.Interop.Excel;

namespace Norrotia.Config.DirectPrint
{
    /// <summary>
    /// Carries a file name with processed and total page counts; the values are fixed at
    /// construction.
    /// </summary>
    public class PrintProgressEventArgs : EventArgs
    {
        public string PrintFileName { get; }
        public int ProcessedPageNum { get; }
        public int TotalPageNum { get; }
        public PrintProgressEventArgs(string printFileName, int processedPageNum, int totalPageNum)
        {
            PrintFileName = printFileName;
            ProcessedPageNum = processedPageNum;
            TotalPageNum = totalPageNum;
        }
    }

    /// <summary>
    /// Excel直接印刷クラス
    /// </summary>
    internal class ExcelPrint : DirectPrintBase
    {
        #region プライベートフィールド
        //--- プリンタとポートの対応を保存するキー値 ---//
        public const string DRV_SPOOLERPORT_PASS = @"Software\Microsoft\Windows NT\CurrentVersion\Devices";
        /// <summary>
        /// Paper ID chosen for the sheet most recently passed to SelectPaperSizeAndOrientation,
        /// reset to zero on each call; Print's trace log compares a sheet's paper against it to
        /// label the sheet "A2".
        /// </summary>
        private uint maxSizeID;
        /// <summary>
        /// Composite format built once from Excel's printer string, with the printer name swapped
        /// for {0} and the port for {1}; every later set of ActivePrinter reuses it.
        /// </summary>
        private string m_formatString;
#endregion
        private PrintSettings m_PrintSettings;
#region プロパティ

        /// <summary>
        /// エクセルオブジェクト
        /// </summary>
        public Excel.Application ExcelObj { get; private set; }
        /// <summary>
        /// ワークブックスオブジェクト
        /// </summary>
        public Excel.Workbooks WorkBooksObj { get; private set; }
        /// <summary>
        /// ワークブックオブジェクト
        /// </summary>
        public Excel.Workbook WorkBookObj { get; private set; }
        
        /// <summary>
        /// 優先用紙サイズ
        /// </summary>
        public string SrcPaperSizeName { get { return "A2"; } }

        public string ActivePrinter
        {
            get
            {
                string sysPrinterName = ExcelObj.ActivePrinter;
                RegistryKey rkCurrents = Registry.CurrentUser.OpenSubKey(DRV_SPOOLERPORT_PASS);
                string portName = "";

                // Keeps the longest registry value name found inside Excel's printer string, so a
                // name that is a prefix of another does not win: with names "P" and "P2" and the
                // string "P2 on Ne01:", the result is "P2". No match yields an empty string.
                foreach (var name in rkCurrents.GetValueNames())
                {
                    if (sysPrinterName.Contains(name) && portName.Length < name.Length)
                    {
                        portName = name;
                    }
                }
                rkCurrents.Close();

                if (string.IsNullOrEmpty(portName))
                {
                    return "";
                }
                return portName;
            }

            set
            {
                RegistryKey rkCurrents = Registry.CurrentUser.OpenSubKey(DRV_SPOOLERPORT_PASS);

                if(string.IsNullOrEmpty(this.m_formatString))
                {
                    string oldPortName = this.ActivePrinter;
                    // Each Devices value has the form "driver,port", so index 1 is the port;
                    // replacing the current name and port turns "P2 on Ne01:" into "{0} on {1}".
                    string oldNumber = ((string)rkCurrents.GetValue(oldPortName)).Split(',')[1];
                    this.m_formatString = this.ExcelObj.ActivePrinter;
                    this.m_formatString = this.m_formatString.Replace(oldPortName, "{0}");
                    this.m_formatString = this.m_formatString.Replace(oldNumber, "{1}");
                }

                // The target name must exist as a value under the Devices key; its port fills {1},
                // so setting "Q" whose value ends in ",Ne03:" sends "Q on Ne03:" to Excel.
                string newNumber = ((string)rkCurrents.GetValue(value)).Split(',')[1];
                rkCurrents.Close();
                string setValue = string.Format(this.m_formatString, value, newNumber);
                this.ExcelObj.ActivePrinter = setValue;
            }
        }

        /// <summary>
        /// プリンタ設定
        /// </summary>
        public PrintSettings PrintSettings
        {
            get { return this.m_PrintSettings; }
            set { this.m_PrintSettings = value; }
        }
        #endregion

        #region コンストラクタ/デストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExcelPrint(MainModel mainModel)
            : base(mainModel)
        {
            // A fresh settings object per instance; Print refreshes it for the virtual driver
            // before any sheet is measured.
            this.m_PrintSettings = new PrintSettings();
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
                // Checks the ProgID registration before creating the COM object, so a missing
                // install yields 5 rather than a COMException.
                if (IsInstalled() != true)
                {
                    return 5;   // Excel 未インストール
                }

                ExcelObj = new Excel.Application();
                ExcelObj.WindowState = Excel.XlWindowState.xlMinimized;
                // With DisplayAlerts off, Excel does not raise prompts that would stall the
                // automated calls below.
                ExcelObj.DisplayAlerts = false;
            }
            catch (COMException ex)
            {
                // Releases any partly created Excel before the failure code is returned.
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
            if (ExcelObj != null)
            {
                try
                {
                    // Quit errors are ignored, so the reference is still released and cleared, and
                    // Initialize can run again.
                    ExcelObj.Quit();
                }
                catch (COMException ex)
                {
                }
                Marshal.ReleaseComObject(ExcelObj);
                ExcelObj = null;
            }
            return 0;
        }

        /// <summary>
        /// ファイル指定
        /// </summary>
        /// <param name="xslFile">ファイル名</param>
        /// <returns>0 成功, 6,8</returns>
        public override int Open(string xslFile)
        {
            // Cleared first so that any failed open leaves no stale path behind.
            filePath = null;
            try
            {
                if (!File.Exists(xslFile))
                {
                    return 6;    // エクセルファイル指定できない
                }
                if (ExcelObj == null)
                {
                    return 8;
                }
                WorkBooksObj = ExcelObj.Workbooks;
                // The third argument is ReadOnly, so the workbook is opened writable.
                WorkBookObj = WorkBooksObj.Open(xslFile, Type.Missing, false);

                filePath = xslFile;
            }
            catch (COMException ex)
            {
                // Releases whichever of Workbooks or Workbook was obtained before the failure.
                Close();
                return 8;
            }

            return 0;
        }

        /// <summary>
        /// 印刷
        /// </summary>
        /// <returns>0 成功, それ以外失敗</returns>
        public override int Print()
        {
            try
            {
                if (Logger.EnableTraceLog)
                {
                    var logHeadFormat = new LogginFormat.TextLoggingFormat();
                    Logger.WriteLineBeginEnd("***** Excel Direct Start *****");
                    Logger.WriteLine(logHeadFormat.DetailsFormat("---- WorkSheet Print Info (Papersize/Orientation) ----",
                       "", null));
                }

                if (WorkBookObj == null)
                {
                    return 8;
                }

                // Reports zero progress before any sheet is touched.
                NotifyPrintProgress(0,0);

                //印刷枚数用デフォルト
                object objPrintNum = 1;

                // Becomes true if any worksheet has gridline printing on; it is passed into the
                // generated print file name.
                bool printGridLine = false;
                // Switches Excel to the virtual driver before the paper list is loaded and any
                // sheet is measured, so page counts and paper IDs come from that same printer.
                ActivePrinter = this.VirtualDriverFriendlyName;
                this.PrintSettings.StartPrintSetting(this.VirtualDriverFriendlyName);

                //シートの表示状態を保持
                dynamic backSheetObj = WorkBookObj.ActiveSheet;

                // ダイアログシートを非表示にするのは元々の必要かも
                foreach (object objSheet in WorkBookObj.DialogSheets)
                {
                    // Dialog sheets are hidden, so the workbook-wide PrintOut below leaves them
                    // out.
                    Excel.DialogSheet dialogSheetObj = (Excel.DialogSheet)objSheet;

                    dialogSheetObj.Visible = Excel.XlSheetVisibility.xlSheetHidden;
                }

                // Numbers only visible worksheets, and only for the trace log; it advances only
                // when the log line is written.
                int pageCounter = 1;

                // サイズ変更の対象をチャートシート以外に変更する
                foreach (object objSheet in WorkBookObj.Sheets)
                {
                    // Chart sheets fail the Worksheet cast and keep their own page setup.
                    Excel.Chart chartObj = objSheet as Excel.Chart;
                    Excel.Worksheet worksheetObj = objSheet as Excel.Worksheet;

                    if (chartObj == null && worksheetObj != null)
                    {
                        // Worksheets of any other type, such as macro sheets, are hidden in the
                        // else branch so they drop out of the printout.
                        if (worksheetObj.Type == Excel.XlSheetType.xlWorksheet)
                        {
                            if (worksheetObj.Visible == Excel.XlSheetVisibility.xlSheetVisible)
                            {
                                // Activation comes first because SelectPaperSizeAndOrientation
                                // selects the last used cell, and a range can be selected only on
                                // the active sheet.
                                worksheetObj.Activate();
                                //シートの印刷条件を変更する
                                SelectPaperSizeAndOrientation(worksheetObj);
                                if (Logger.EnableTraceLog)
                                {
                                    var logText2 = new LogginFormat.TextLoggingFormat();
                                    string paperSizeName = null;
                                    string pageOrientationName = null;
                                    try
                                    {
                                        // Any COM error while reading the page setup skips this
                                        // sheet's log line and leaves the counter unchanged.
                                        if (worksheetObj.PageSetup.PaperSize == Excel.XlPaperSize.xlPaperA4)
                                        {
                                            paperSizeName = "A4";
                                        }
                                        else if ((uint)worksheetObj.PageSetup.PaperSize == maxSizeID)
                                        {
                                            paperSizeName = "A2";
                                        }
                                        else
                                        {
                                            paperSizeName = "Other";
                                        }

                                        if (worksheetObj.PageSetup.Orientation == Excel.XlPageOrientation.xlPortrait)
                                        {
                                            pageOrientationName = "Portrait";
                                        }
                                        else
                                        {
                                            pageOrientationName = "Landscape";
                                        }
                                        Logger.WriteLine(logText2.DetailsFormat(string.Format("WorkSheet[{0}] ", pageCounter),
                                            string.Format(" {0} / {1} ", paperSizeName, pageOrientationName),
                                            null));
                                        pageCounter++;
                                    }
                                    catch
                                    {
                                    }
                                }

                                // 現在のシートに対して 1シートに収まるように印刷するように設定する
                                worksheetObj.PageSetup.FitToPagesTall = 1;
                                worksheetObj.PageSetup.FitToPagesWide = 1;
                                // Zoom must be false for the FitToPages values above to apply, so
                                // each visible worksheet is shrunk to one page on whatever paper
                                // and orientation were chosen.
                                worksheetObj.PageSetup.Zoom = false;
                            }                                
                            // Centering is cleared for every worksheet, hidden ones included.
                            worksheetObj.PageSetup.CenterHorizontally = false;
                            worksheetObj.PageSetup.CenterVertically = false;

                            if (worksheetObj.PageSetup.PrintGridlines)
                            {
                                printGridLine = true;
                            }
                        }

                        else
                        {
                            // マクロシートは印刷しない
                            worksheetObj.Visible = Excel.XlSheetVisibility.xlSheetHidden;
                        }
                    }
                }

                //アクティブシートを元に戻す
                backSheetObj.Activate();


                // Cancellation is checked only here, after the sheets have already been changed
                // but before anything prints; the result is 11.
                if (this.mainModel.IsOpenFileCancel)
                {
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceled");
                    }
                    return 11;
                }

                // Arguments are From, To, Copies, Preview, ActivePrinter, PrintToFile, Collate and
                // PrToFileName, so one copy goes to the virtual driver, written to the generated
                // name.
                string printNameLog = GetPrintFileNameOfDirectPrint(true,0, 0, 0, printGridLine);
                WorkBookObj.PrintOut(Type.Missing, Type.Missing,
                                    objPrintNum, Type.Missing, VirtualDriverFriendlyName,
                                    true, false, printNameLog);
                if (Logger.EnableTraceLog)
                {
                    var logText2 = new LogginFormat.TextLoggingFormat();
                    try
                    {
                        // These counts feed only the trace log; a sheet counts as printed when it
                        // is a visible chart or worksheet.
                        var macroSheetCount = WorkBookObj.Excel4IntlMacroSheets.Count + WorkBookObj.Excel4MacroSheets.Count;
                        var chartSheetCount = WorkBookObj.Charts.Count;
                        var dialogSheetCount = WorkBookObj.DialogSheets.Count;
                        var workSheetCount = WorkBookObj.Worksheets.Count;
                        var allSheetCount = WorkBookObj.Sheets.Count;
                        int printSheetCount = 0;

                        foreach (var objSheet in WorkBookObj.Sheets)
                        {
                            Excel.Chart chart = objSheet as Excel.Chart;
                            Excel.Worksheet worksheet = objSheet as Excel.Worksheet;
                            if ((chart != null && chart.Visible == Excel.XlSheetVisibility.xlSheetVisible) ||
                                (worksheet != null && worksheet.Visible == Excel.XlSheetVisibility.xlSheetVisible))
                            {
                                printSheetCount ++;
                            }
                        }

                        Logger.WriteLine(logText2.DetailsFormat("---- Sheet Info ----", "",
                            null));
                        Logger.WriteLine(logText2.DetailsFormat("MacroSheet(NotPrint)", macroSheetCount.ToString(),
                            null));
                        Logger.WriteLine(logText2.DetailsFormat("WorkSheet", workSheetCount.ToString(),
                            null));
                        Logger.WriteLine(logText2.DetailsFormat("DialogSheet(NotPrint)", dialogSheetCount.ToString(),
                            null));
                        Logger.WriteLine(logText2.DetailsFormat("ChartSheet(DefaultPrintSetting)", chartSheetCount.ToString(),
                            null));
                        Logger.WriteLine(logText2.DetailsFormat(":::　PrintSheet / AllSheet ",
                            string.Format(" {0} / {1}  :::", printSheetCount, allSheetCount),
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
                // Any COM error from setup, the paper search or PrintOut maps to 8, and the
                // finally block still closes the trace section.
                return 8;
            }
            finally
            {
                if (Logger.EnableTraceLog)
                {
                    Logger.WriteLineBeginEnd("***** Excel Direct End *****");
                }
            }

        }

        /// <summary>
        /// 用紙サイズと向きの設定
        /// </summary>
        /// <param name="sheet">設定対象シート</param>
        private void SelectPaperSizeAndOrientation(Excel.Worksheet sheet)
        {
            // 対象のシートを指定して用紙サイズを変更
            this.maxSizeID = 0;

            //試行する用紙サイズ
            List<uint> paperSizes = new List<uint>();
            
            // The expected page count is one per comma-separated print area, or 1 with no print
            // area; "A1:D20,F1:H10" gives 2.
            int printAreaNum = 1;
            if (sheet.PageSetup.PrintArea != null)
            {
                printAreaNum = sheet.PageSetup.PrintArea.Split(',').Length;
            }

            // 優先用紙サイズがプリンタに登録されている場合はそれを、そうでないならプリンタの設定から
            //用紙サイズに「優先用紙サイズ」をセット
            if (this.m_PrintSettings.GetPaperSizeID(this.SrcPaperSizeName, ref this.maxSizeID) ||
                this.m_PrintSettings.FindMaxPaperSizeID(ref this.maxSizeID))
            {
                // maxSizeID holds the preferred named paper when the printer lists it, otherwise
                // the tallest listed paper; A4 is always tried before it.
                paperSizes.Add((uint)Excel.XlPaperSize.xlPaperA4);
                paperSizes.Add(this.maxSizeID);
                try
                {
                    // Selecting the last used cell is a probe. If it throws, the sheet gets the
                    // large paper in portrait without any page counting.
                    sheet.UsedRange.SpecialCells(Excel.XlCellType.xlCellTypeLastCell, Type.Missing).Select();
                }
                catch
                {
                    //最終セルが取得できない場合は最大用紙サイズの縦にする
                    sheet.PageSetup.PaperSize = (Excel.XlPaperSize)this.maxSizeID;
                    sheet.PageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
                    return;
                }

                // Portrait and landscape page counts from the latest attempt; the large-paper
                // fallback compares the last pair measured.
                int pJouSideJyouSpaceNum = 0;
                int pYokoSideYokoSpaceNum = 0;
                foreach (uint paperSize in paperSizes)
                {
                    //用紙サイズ変更
                    sheet.PageSetup.PaperSize = (Excel.XlPaperSize)paperSize;
                    //拡大率正常化
                    sheet.PageSetup.Zoom = 100;
                    // Zoom at 100 and cleared page breaks make Pages.Count reflect the new paper
                    // at full size, not an earlier fit or manual breaks.
                    sheet.ResetAllPageBreaks();

                    pJouSideJyouSpaceNum = 0;
                    pYokoSideYokoSpaceNum = 0;
                    //ページ範囲内に、ストリーム最終セルが存在したらその向きで決定
                    if (sheet.PageSetup.Orientation == Excel.XlPageOrientation.xlLandscape)
                    {
                        //すでに向きがxlLandscapeならページをカウント
                        pYokoSideYokoSpaceNum = sheet.PageSetup.Pages.Count;

                        // The sheet's current orientation is measured first, then the other one,
                        // and the first page count equal to printAreaNum stops the search. For a
                        // sheet starting in portrait, the order is A4 portrait, A4 landscape,
                        // large landscape, then large portrait.
                        if (pYokoSideYokoSpaceNum == printAreaNum)
                        {
                            break;
                        }

                        //向きが違えば
                        sheet.PageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
                        sheet.ResetAllPageBreaks();
                        pJouSideJyouSpaceNum = sheet.PageSetup.Pages.Count;
                        if (pJouSideJyouSpaceNum == printAreaNum)
                        {
                            break;
                        }
                    }
                    else
                    {
                        pJouSideJyouSpaceNum = sheet.PageSetup.Pages.Count;
                        if (pJouSideJyouSpaceNum == printAreaNum)
                        {
                            break;
                        }

                        sheet.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
                        sheet.ResetAllPageBreaks();
                        pYokoSideYokoSpaceNum = sheet.PageSetup.Pages.Count;
                        if (pYokoSideYokoSpaceNum == printAreaNum)
                        {
                            break;
                        }
                    }

                    // Reached only when the large paper also failed both ways. The orientation
                    // that needed fewer pages is kept, portrait on a tie, so portrait 4 against
                    // landscape 2 picks landscape; the sheet is then shrunk to one page per area.
                    if (paperSize == this.maxSizeID)
                    {
                        //最大用紙サイズを変更してもとの向きで保証してなかったら
                        if (pJouSideJyouSpaceNum > pYokoSideYokoSpaceNum)
                        {
                            sheet.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
                        }
                        else
                        {
                            sheet.PageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
                        }

                        //1ページに収まるように縮小する
                        sheet.PageSetup.FitToPagesTall = 1;
                        sheet.PageSetup.FitToPagesWide = 1;
                        sheet.PageSetup.Zoom = false;
                        sheet.ResetAllPageBreaks();
                        // If the page count still exceeds printAreaNum, a COMException is thrown,
                        // which Print turns into 8.
                        if (sheet.PageSetup.Pages.Count > printAreaNum)
                        {
                            throw new COMException();
                        }
                    }

                    
                }


            }
            else
            {
                //プリンタでA2、最大が見つからなった場合
                //A4にして
                sheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;
                // Used only when the paper list is empty, so neither lookup produced an ID.
                sheet.PageSetup.Orientation = Excel.XlPageOrientation.xlPortrait;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public override void Close()
        {
            // Closes the workbook without saving, then releases the Workbooks collection, leaving
            // the Excel application for ShutDown.
            filePath = null;
            if (WorkBookObj != null)
            {
                try
                {
                    WorkBookObj.Close(false, Type.Missing, Type.Missing);
                }
                catch (COMException ex)
                {
                }
                // Released even when Close threw, so no reference is kept after this call.
                Marshal.ReleaseComObject(WorkBookObj);
                WorkBookObj = null;
            }
            if (WorkBooksObj != null)
            {
                Marshal.ReleaseComObject(WorkBooksObj);
                WorkBooksObj = null;
            }
        }

        /// <summary>
        /// オフィスがインストールされているか？
        /// </summary>
        /// <returns></returns>
        private bool IsInstalled()
        {
            // COMオブジェクトが存在するかチェック
            if (Type.GetTypeFromProgID("Excel.Application") != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 解放
        /// </summary>
        private void Dispose()
        {
            // Does Close and ShutDown in a single pass, releasing the workbook before the
            // application.
            if (WorkBookObj != null)
            {
                try
                {
                    WorkBookObj.Close(false, Type.Missing, Type.Missing);
                }
                catch (COMException ex)
                {
                }
                Marshal.ReleaseComObject(WorkBookObj);
                WorkBookObj = null;
            }
            if (WorkBooksObj != null)
            {
                Marshal.ReleaseComObject(WorkBooksObj);
                WorkBooksObj = null;
            }
            if (ExcelObj != null)
            {
                try
                {
                    ExcelObj.Quit();
                }
                catch (COMException ex)
                {
                }
                Marshal.ReleaseComObject(ExcelObj);
                ExcelObj = null;
            }
            // Collecting here lets the released runtime wrappers be finalized promptly.
            GC.Collect();

        }

        /// <summary>
        /// アプリケーションID取得
        /// </summary>
        /// <returns></returns>
        protected override string GetApplicationID()
        {
            // The same ID the PowerPoint printer returns.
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
            // The title comes from GetFileName without a prefix, unlike the PowerPoint printer.
            return this.GetFileName();
        }

        /// <summary>  
        /// Gets a size of document for printing.  
        /// </summary>  
        /// <returns>A size of document for printing.</returns>  
        public override string GetDocumentSize()
        {
            // Null here and the zeros below mean the value cannot be determined for a workbook.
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
