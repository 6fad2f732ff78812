/*
 * Prints the selected physical pages in three stages: it turns each page into a WPF canvas tree,
 * wraps the canvases in a FixedDocument whose print tickets carry the target printer's pixel
 * geometry, and sends numbered bitmap files that carry the virtual driver job's name to the target
 * printer through a GDI device context. Printing starts the work as a task that is not awaited.
 * PrintPageAsync then builds the canvases, waits for every XPS page view to load, builds the
 * document, prints it and releases canvases and XPS documents. Several fields hold state across
 * these steps: the cancellation source, the loadDocumentList counter, the paginator-to-XpsDocument
 * map and ErrorCode, which any step may set to stop the later stages. Observers follow progress
 * through the notifying IsFinishedXPSCreate, IsFinishedPrint, PrintedPage and ErrorCode
 * properties.
 */
using System;
using System.Windows;
using System.Printing;
using System.Printing.Interop;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Documents.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.Xml;
using System.Linq;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.IO;
using Elp.Util;
using Elp.Log;
using Elp.Defines;
using Elp.Pages;
using Elp.Common;
using Microsoft.Win32;
using Path = System.Windows.Shapes.Path;

namespace Elp.Config
{
    /// <summary>
    /// 印刷処理のModelクラスです。
    /// </summary>
    public partial class PrintModel : BindableBase
    {
        /// <summary>
        /// Set to false at the start of Printing and back to true by that run's continuation or its
        /// error path. The setter raises a change notification on every assignment, even when the
        /// value does not change.
        /// </summary>
        private bool isFinishedXPSCreate = false;

        /// <summary>
        /// XPSファイルの作成が完了しているかを示す値を取得／設定します。
        /// </summary>
        public bool IsFinishedXPSCreate
        {
            get
            {
                return isFinishedXPSCreate;
            }
            set
            {
                isFinishedXPSCreate = value;
                NotifyPropertyChanged("IsFinishedXPSCreate");
            }
        }

        private bool isFinishedPrint = false;

        /// <summary>
        /// 印刷処理が完了しているかを示す値を取得／設定します。
        /// </summary>
        public bool IsFinishedPrint
        {
            get
            {
                return isFinishedPrint;
            }
            set
            {
                isFinishedPrint = value;
                NotifyPropertyChanged("IsFinishedPrint");
            }
        }

        /// <summary>
        /// Reset to zero for each run and incremented once for each page PrintBMPAsync finishes, so
        /// it counts pages rather than bitmap strips.
        /// </summary>
        private int printedPage = 0;

        /// <summary>
        /// 印刷済みのページ数を設定／取得する
        /// </summary>
        public int PrintedPage
        {
            get
            {
                return printedPage;
            }
            set
            {
                printedPage = value;
                NotifyPropertyChanged("PrintedPage");
            }
        }

        /// <summary>
        /// 仮想ドライバが存在するかどうか
        /// </summary>
        public bool IsExistVirtualDriver
        {
            // Reading this property triggers the lazy queue lookup, so the first access enumerates
            // every print queue on the local print server.
            get
            {
                return VirtualDriverQueue != null;
            }
        }

        /// <summary>
        /// Returns true when no virtual driver exists, so callers can treat a missing driver the
        /// same as a driver with no leftover jobs. Otherwise the queue is refreshed first, because
        /// a PrintQueue's job list is a snapshot that stays stale until Refresh is called.
        /// </summary>
        public bool IsJobListEmptyOfVirtualDriver
        {
            get
            {
                if (!IsExistVirtualDriver)
                {
                    return true;
                }

                VirtualDriverQueue.Refresh();

                return !VirtualDriverQueue.GetPrintJobInfoCollection().Any();
            }
        }

        /// <summary>
        /// 印刷キャンセルを実行したかどうかを示す値を取得する。
        /// </summary>
        public bool IsCancelPrinting { get; private set; }

        /// <summary>
        /// A new source is created for each Printing call, and that run's continuation sets it back
        /// to null. PrintCancell uses null-conditional access, so cancelling when no run is in
        /// progress does nothing.
        /// </summary>
        private CancellationTokenSource printingCancellToken = null;
        /// <summary>
        /// Used only as a counter. CreateLogicalPageCanvas adds one entry for each XPS page view it
        /// creates, and each GetPageCompleted event removes one. PrintPageAsync waits for the bag
        /// to become empty before it builds the document.
        /// </summary>
        private ConcurrentBag<bool> loadDocumentList = new ConcurrentBag<bool>();
        /// <summary>
        /// Maps each page view's paginator to the XpsDocument it was opened from, so the files can
        /// be closed after printing by ReleaseAndClearPrintDatas or AsyncPrintCompleted.
        /// </summary>
        private ConcurrentDictionary<DocumentPaginator, XpsDocument> xpsDocumentDic = new ConcurrentDictionary<DocumentPaginator, XpsDocument>();

        private struct XPSPathAndTask
        {
            public string XpsPath { get; set; }
            public Task PrintTask { get; set; }
            public CancellationTokenSource TokenSource { get; set; }
            public List<PageMediaSize> PrintPageSizeList { get; set; }
        }
        private Dictionary<PrintPage, XPSPathAndTask> xpsPathAndTaskForPrint = new Dictionary<PrintPage, XPSPathAndTask>();
        /// <summary>
        /// Cached result of VirtualDriverQueue. It stays null, and the lookup repeats on every
        /// access, while no queue uses the virtual driver name.
        /// </summary>
        private PrintQueue _virtualDriverQueue = null;
        /// <summary>
        /// Closed and set back to null by AsyncPrintCompleted.
        /// </summary>
        private XpsDocument asyncXpsDoc = null;

        /// <summary>
        /// Zero means Success. Printing resets it, and PrintPageAsync checks it between stages, so
        /// a failure recorded by any step stops the stages that follow.
        /// </summary>
        private int errorCode = 0;

        /// <summary>
        /// エラーコード。0:正常、0以外:エラー
        /// </summary>
        public int ErrorCode { get { return errorCode; } set { errorCode = value; NotifyPropertyChanged("ErrorCode"); } }

        /// <summary>
        /// 印刷デバイスのパラメータ
        /// </summary>
        public struct PrintParam
        {
            /// <summary>
            /// Filled from GetDeviceCaps by GetPrintParam. The device width and height give the
            /// printable area in device pixels, and the DPI values are logical pixels per inch. The
            /// physical width and height cover the whole sheet in pixels, and the offsets are the
            /// unprintable left and top margins.
            /// </summary>
            public int IDeviceWidth;
            public int IDeviceHeight;
            public int IDeviceDPIX;
            public int IDeviceDPIY;
            public int IPhysicalWidth;
            public int IPhysicalHeight;
            public int IPhysicalOffsetX;
            public int IPhysicalOffsetY;
            /// <summary>
            /// Divisor that CalclatePrintParamForAppFineZoom applies to every other field; 1 means
            /// no reduction.
            /// </summary>
            public int IFineZoomScale;
        }

        /// <summary>
        /// 印刷処理に必要な情報
        /// </summary>
        public struct PrintingContext
        {
            public PrintSettingInfo PrintConfig;
            public PrintTicket PrintTicket;
            public bool UseLogicalPageSize;
            /// <summary>
            /// When null, CreatePagesForPrint sizes each canvas from the physical page's own
            /// original size.
            /// </summary>
            public Size? PageSizeForPrinting;
            public bool IsGDIPrinting;
            /// <summary>
            /// Used as the offset that shifts a logical page's content when its cut frame is shown
            /// on the left or at the top.
            /// </summary>
            public double PixelCutWidth;
        }

        public PrintModel()
        {
        }

        /// <summary>
        /// Raised at the end of ReleaseAndClearPrintDatas, after the XPS documents are closed, with
        /// null event args.
        /// </summary>
        public event EventHandler OnTerminatedPrint;

        /// <summary>
        /// 仮想ドライバのプリンタキューを取得します。
        /// </summary>
        private PrintQueue VirtualDriverQueue
        {
            get
            {
                // Only a queue that was found is cached, so this search runs again on each access
                // until a match exists.
                if (_virtualDriverQueue == null)
                {
                    PrintServer printServer = new PrintServer();
                    foreach (PrintQueue queue in printServer.GetPrintQueues())
                    {
                        // Matches on the driver name rather than the queue name, so if several
                        // queues use the virtual driver, the first one enumerated is taken.
                        if (queue.QueueDriver.Name == PrintDefines.VIRTUAL_PRINTER_DRIVER_NAME)
                        {
                            _virtualDriverQueue = queue;
                            break;
                        }
                        queue.Dispose();
                    }
                }

                return _virtualDriverQueue;
            }
        }

        /// <summary>
        /// 印刷処理を行います。
        /// </summary>
        /// <param name="printPage">枠内に番付が設定された物理ページクラス</param>
        /// <param name="context">印刷処理に必要な情報</param>
        public void Printing(PrintPage printPage, PrintingContext context)
        {
            Logger.WriteLineFunctionStart();

            // All state is reset before the status check, so observers never see flags or an error
            // code left over from an earlier run.
            IsFinishedXPSCreate = false;
            IsFinishedPrint = false;
            PrintedPage = 0;
            IsCancelPrinting = false;
            ErrorCode = 0;
            loadDocumentList = new ConcurrentBag<bool>();

            try
            {
                // Throws when either queue is paused, offline or has a start time set. The catch
                // below then marks the run as finished and cancelled without starting a task, and
                // ErrorCode keeps the specific status code.
                CheckPrinterStatus(context.PrintConfig);

                printingCancellToken = new CancellationTokenSource();

                CancellationToken token = printingCancellToken.Token;

                Task printTask = PrintPageAsync(token, printPage, context);

                // This continuation runs however the task ends, so both finished flags always
                // become true. IsCancelPrinting records whether cancellation was requested before
                // the source is dropped.
                printTask.ContinueWith((t) =>
                {
                    IsCancelPrinting = printingCancellToken.IsCancellationRequested;

                    printingCancellToken = null;

                    IsFinishedXPSCreate = true;
                    IsFinishedPrint = true;

                    return;
                });

                // The task is not awaited here; its completion can only be observed through the
                // flags that the continuation sets.
                printTask.FireAndForget();
            }
            catch
            {
                // On this path no printing task was started, so the flags are set here directly to
                // release anything that waits on them.
                IsFinishedXPSCreate = true;
                IsFinishedPrint = true;
                IsCancelPrinting = true;
            }
            finally
            {
                Logger.WriteLineFunctionEnd();
            }
        }

        /// <summary>
        /// 印刷処理をキャンセルする時に呼び出す。
        /// </summary>
        public void PrintCancell()
        {
            // Passing true makes the first failing token callback throw at once instead of being
            // collected. The token is polled at several points in PrintPageAsync and
            // PrintBMPAsync, so cancellation takes effect at the next check, not immediately.
            printingCancellToken?.Cancel(true);
        }

        /// <summary>
        /// 仮想ドライバに溜まったJOBを削除する
        /// </summary>
        public void DeleteAllVirtualDriverJobs()
        {
            // Expects the virtual driver to be installed, because VirtualDriverQueue is used here
            // without a null check.
            VirtualDriverQueue.Refresh();
            VirtualDriverQueue.GetPrintJobInfoCollection().ForEach(jobInfo => { jobInfo.Cancel(); });

            // Cancel only requests removal, so the loop polls every 100 ms, for at most 3000 ms or
            // about 30 checks, until the job list reads empty. It then returns whether or not the
            // list has emptied.
            int maxSleepTime = 3000;
            int sleepTime = 100;

            while (0 < maxSleepTime)
            {
                Thread.Sleep(sleepTime);
                VirtualDriverQueue.Refresh();
                if (!VirtualDriverQueue.GetPrintJobInfoCollection().Any())
                {
                    break;
                }
                maxSleepTime -= sleepTime;
            }
        }

        /// <summary>
        /// 仮想ドライバに溜まったJOBを削除する。削除完了の時間待ちを行わない仕様。
        /// </summary>
        public void DeleteAllVirtualDriverJobsWithoutWaitTime()
        {
            // 仮想プリンタの溜まった残骸を削除
            VirtualDriverQueue.Refresh();
            // Cancels the same jobs as DeleteAllVirtualDriverJobs but returns at once, so jobs may
            // still be listed after the call.
            VirtualDriverQueue.GetPrintJobInfoCollection().ForEach(jobInfo => { jobInfo.Cancel(); });
        }

        /// <summary>
        /// 仮想ドライバプリンタキューを生成します。
        /// </summary>
        /// <returns>生成した仮想仮想ドライバプリンタキュー。</returns>
        public PrintQueue CreateVirtualDriverQueue()
        {
            // Unlike VirtualDriverQueue, this does a fresh lookup on every call and caches
            // nothing. It returns the first queue whose driver has the virtual driver name, or
            // null.
            PrintServer printServer = new PrintServer();
            foreach (PrintQueue queue in printServer.GetPrintQueues())
            {
                if (queue.QueueDriver.Name == PrintDefines.VIRTUAL_PRINTER_DRIVER_NAME)
                {
                    return queue;
                }
                queue.Dispose();
            }

            return null;
        }

        /// <summary>
        /// ディレクトリを作成する
        /// </summary>
        /// <param name="path">ディレクトリパス</param>
        /// <returns>作成したディレクトリ情報</returns>
        private static DirectoryInfo SafeCreateDirectory(string path)
        {
            // Returns null when the directory already exists, so a null result does not by itself
            // mean failure.
            if (Directory.Exists(path))
            {
                return null;
            }

            // ユーザーディレクトリを作成していない可能性もあるので、呼び出す。
            FilePathUtil.SafeCreateUserDirectory(); ;
            return FilePathUtil.CreateDirectoryWithSecurity(path, true);
        }

        /// <summary>
        /// FixedPageページに指定したElementを設定し、
        /// ページコンテンツを作成する
        /// </summary>
        /// <param name="element">ページコンテンツに設定するWPFエレメント</param>
        /// <param name="pt">印刷設定</param>
        /// <returns>作成したページコンテンツ</returns>
        private static PageContent CreatePageContent(UIElement element, PrintTicket pt = null)
        {
            // 空のPageContentを作成
            PageContent page = new PageContent();

            // 空のFixedPageページを作成
            FixedPage fp = new FixedPage();

            // 要素を一番上の左の座標に設定
            FixedPage.SetLeft(element, 0);
            // Pinning the element at 0,0 and sizing the page from DesiredSize requires the element
            // to be measured already; an unmeasured element gives a zero-sized page.
            // CreatePagesForPrint measures and arranges each canvas for this reason.
            FixedPage.SetTop(element, 0);

            // FixedPageの幅と高さを設定
            fp.Width = element.DesiredSize.Width;
            fp.Height = element.DesiredSize.Height;

            // WPFエレメントをFixedPageページに設定
            fp.Children.Add(element);

            // 印刷設定をFixedPageページに設定
            if (pt != null)
            {
                // CreateFixedDocument passes a full ticket only for pages whose size differs from
                // the first page; every other page gets an empty ticket.
                fp.PrintTicket = pt;
            }

            // 作成したFixedPageをPageContentに追加
            ((IAddChild)page).AddChild(fp);

            return page;
        }

        /// <summary>
        /// 印刷するページを作成し、印刷を実施する。
        /// </summary>
        /// <param name="token">キャンセル処理を行うためのキャンセルトークン</param>
        /// <param name="printPage">印刷するページ</param>
        /// <param name="context">印刷処理に必要な情報</param>
        /// <param name="timeout">XPSファイル読み込みのタイムアウト時間(ミリ秒)</param>
        private async Task PrintPageAsync(CancellationToken token, PrintPage printPage, PrintingContext context, int timeout = 1800000)
        {
            // Runs four stages in order: build the canvases, wait for the XPS page loads, build
            // the FixedDocument, then print it. Cancellation and ErrorCode are checked between
            // stages, so a failed stage skips the rest while the canvases are still released.
            Logger.WriteLineFunctionStart();

            List<UIElement> pagesForPrint = new List<UIElement>();

            // Building the canvases also creates the XPS page views that fill loadDocumentList, so
            // the wait below depends on this call running first.
            pagesForPrint = CreatePagesForPrint(printPage, context);

            // 全ページのXPSファイル読み込みが終了するまで待つ。エラーコードのチェックも入れておく。
            await Task.Run(() =>
            {
                var t = timeout;
                // The loop ends when every page view has reported completion or when ErrorCode is
                // no longer Success. A timeout works by setting ErrorCode, which the loop
                // condition then sees; the default 1800000 ms in 10 ms steps is about 180000
                // polls.
                while (!loadDocumentList.IsEmpty && ErrorCode == (int)FatalErrorCodeDefine.Code.Success)
                {
                    Thread.Sleep(10);
                    t -= 10;
                    if (t < 0)
                    {
                        Logger.WriteLine("Time out to load XPS file.");
                        ErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_TakingXPSatCreatingPrintDoc;
                    }

                    if (token.IsCancellationRequested)
                    {
                        Logger.WriteLine("Cancel printing");
                        return;
                    }
                }
            }, token).ContinueWith(t =>
            {
                // Task.Run marks the task cancelled if the token fires before it starts. That
                // case, like a fault, is recorded with the same timeout error code.
                if (t.IsCanceled || t.IsFaulted)
                {
                    ErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_TakingXPSatCreatingPrintDoc;
                    Logger.WriteLine("Suspend Printing");
                    Logger.WriteException(t.Exception);
                }
            });

            // This early exit releases the canvases, their page views and the XPS documents. It
            // does not run ReleaseAndClearPrintDatas, so OnTerminatedPrint is not raised on this path.
            if (token.IsCancellationRequested || ErrorCode != (int)FatalErrorCodeDefine.Code.Success)
            {
                DeletePagesForPrintPrintPage(pagesForPrint);
                pagesForPrint.Clear();
                foreach (var doc in xpsDocumentDic.Values)
                {
                    if (doc != null)
                    {
                        doc.Close();
                    }
                }
                xpsDocumentDic.Clear();
                Logger.WriteLineFunctionEnd();
                GC.Collect();
                return;
            }

            // CreateFixedDocument fills this list with one entry per page in page order.
            // PrintBMPAsync reads it by page index to rescale each page for the target printer.
            List<PrintParam> printPageParamList = new List<PrintParam>();

            FixedDocument fd = CreateFixedDocument(pagesForPrint, printPageParamList, context);

            // ページコンテンツの処理が終了するまで待つ。
            if (ErrorCode == (int)FatalErrorCodeDefine.Code.Success)
            {
                // CreateFixedDocument reports failure only through ErrorCode and still returns a
                // document, so this check decides whether the document is printed.
                await PrintFixedDocument(token, printPageParamList, fd, context);
            }

            // Reached whether or not printing was attempted, so canvases and XPS documents are
            // also released after a document-building error.
            ReleaseAndClearPrintDatas(pagesForPrint, fd);

            Logger.WriteLineFunctionEnd();
        }

        private Size GetPageSizeForPrint(Size baseSize, PrintingContext context)
        {
            bool isOn = CanonPrintingPrintTicketExtensions.IsBorderlessON(context.PrintConfig.CPPT);
            return new Size(baseSize.Width, baseSize.Height);
        }

        // canvasをページコンテンツとしてFixdDocumentへセットする。
        /// <summary>
        /// FixedDocument クラスを生成します。
        /// </summary>
        /// <param name="printPageList">印刷するページのリスト</param>
        /// <param name="printPageParamList">印刷パラメータのList(Out)</param>
        /// <param name="context">印刷処理に必要な情報</param>
        /// <returns>生成したFixedDocumentクラス</returns>
        private FixedDocument CreateFixedDocument(List<UIElement> printPageList, List<PrintParam> printPageParamList, PrintingContext context)
        {
            Logger.WriteLineFunctionStart();

            FixedDocument docRef = new FixedDocument();
            PrintParam baseParam = default(PrintParam);
            try
            {
                // The first page's size sets the document-wide ticket, and every later page is
                // compared against it. Kept inside the try, like the device context and ticket
                // below, so that a list without a printable page becomes a document-building error
                // code instead of an exception.
                var baseSize = GetPageSizeForPrint(printPageList[0].DesiredSize, context);
                PrintTicket baseTicket = GetPagePTForCreateImage(context, baseSize, out baseParam);

                foreach (UIElement currentPage in printPageList)
                {
                    var curParam = baseParam;
                    PrintTicket pageTicket = null;
                    //幅と高さの両方が一致している場合は、ページサイズ変更は発生していないので、
                    //ページ用の印刷設定を作成しません。
                    var curSize = GetPageSizeForPrint(currentPage.DesiredSize, context);
                    // For example, if the first page is 800×1130 and a later page is 1130×800, the
                    // sizes differ, so that page gets its own ticket and device parameters. A page
                    // of equal size reuses baseParam with an empty ticket.
                    if (baseSize != curSize)
                    {
                        pageTicket = GetPagePTForCreateImage(context, curSize, out curParam);
                    }
                    else
                    {
                        pageTicket = new PrintTicket();
                    }

                    // Set Print Parameter
                    printPageParamList.Add(curParam);

                    // Fixed Fine Zoom
                    if (curParam.IFineZoomScale > 1)
                    {
                        // Frame outlines are redrawn thicker so they keep their visible width
                        // after the resolution reduction.
                        FixedFrameBorderForAppFineZoom(currentPage, curParam.IFineZoomScale);
                    }

                    PageContent content = CreatePageContent(currentPage, pageTicket);
                    docRef.Pages.Add(content);
                }
                // Set only after all pages are added; if an exception occurs, the partly filled
                // document is returned without this ticket.
                docRef.PrintTicket = baseTicket;
            }
            catch
            {
                ErrorCode = (int)FatalErrorCodeDefine.Code.ErrorInCreatingPrintingPrintDoc;
            }
            finally
            {
                Logger.WriteLineFunctionEnd();
            }
            return docRef;
        }

        private PrintTicket GetPagePTForCreateImage(PrintingContext context, Size pageSize, out PrintParam printParam)
        {
            // Get XPS Setting.
            PrintSettingInfo printInfo = context.PrintConfig;
            // The default ticket only supplies the media size for the virtual driver's ticket. The
            // device context itself is created from context.PrintTicket.
            PrintTicket defaultTicket = CpptOperations.GetCurrentPrintTicket(printInfo.CPPT);
            PrintQueue queue = printInfo.Queue;

            IntPtr printerDC = IntPtr.Zero;
            byte[] dm = null;
            int width = (int)pageSize.Width;
            int height = (int)pageSize.Height;

            // The target printer's DC is queried so that the virtual driver renders with the
            // target's pixel geometry. The DC is deleted as soon as its capabilities have been
            // read.
            dm = CreateDevmodeForPrint(queue, context);
            printerDC = CreatePrinterDC(queue.FullName, dm);
            PrintParam param = GetPrintParam(printerDC);
            NativeMethods.DeleteDC(printerDC);

            // ここでFineZoomスケールの振り分け
            CalclatePrintParamForAppFineZoom(ref param);

            // PrintTicket新規作成
            PrintTicket pt = GetPrintTicketForCreateImage(param, defaultTicket);
            printParam = param;

            return pt;
        }

        // LocalFineZoom
        private void CalclatePrintParamForAppFineZoom(ref PrintParam param)
        {
            // Scales the geometry down when the longer physical side exceeds a per-process
            // threshold, with a separate limit for 64-bit processes. The scale is the ceiling of
            // length over threshold, raised until it divides the horizontal DPI exactly. Example:
            // threshold 10000, longer side 25000, 600 DPI gives (25000+9999)/10000 = 3. Since 600
            // % 3 = 0, every field is divided by 3, DPI becomes 200 and IFineZoomScale is 3.
            int len = Math.Max(param.IPhysicalHeight, param.IPhysicalWidth);
            int threshold = System.Environment.Is64BitProcess ? PrintDefines.APP_FINEZOOM_THRESHOLD_64 : PrintDefines.APP_FINEZOOM_THRESHOLD_32;
            if (len > threshold)
            {
                int scale = (len + threshold - 1) / threshold;
                // The loop stops only on an exact divisor, so the horizontal DPI divides without
                // remainder. The other fields use integer division and can lose up to scale-1
                // pixels each.
                while (param.IDeviceDPIX % scale != 0)
                {
                    scale++;
                }
                param.IDeviceDPIX /= scale;
                param.IDeviceDPIY /= scale;
                param.IDeviceHeight /= scale;
                param.IDeviceWidth /= scale;
                param.IPhysicalHeight /= scale;
                param.IPhysicalWidth /= scale;
                param.IPhysicalOffsetX /= scale;
                param.IPhysicalOffsetY /= scale;
                param.IFineZoomScale = scale;
            }
        }

        /// <summary>
        /// Completion handler for an XPS writer. It closes that writer's document and every source
        /// XPS document, then empties the map, the same cleanup as ReleaseAndClearPrintDatas.
        /// </summary>
        private void AsyncPrintCompleted(object sender, WritingCompletedEventArgs e)
        {
            if (asyncXpsDoc != null)
            {
                asyncXpsDoc.Close();
                asyncXpsDoc = null;
            }
            foreach (var doc in xpsDocumentDic.Values)
            {
                if (doc != null)
                {
                    doc.Close();
                }
            }

            xpsDocumentDic.Clear();
        }

        /// <summary>
        /// 印刷ページページリストをクリアしてメモリを開放する
        /// </summary>
        /// <param name="pagesForPrint"></param>
        private void DeletePagesForPrintPrintPage(List<UIElement> pagesForPrint)
        {
            // Each element is cast to Canvas, so the list must hold only canvases, which is what
            // CreatePagesForPrint produces.
            foreach (UIElement page in pagesForPrint)
            {
                DeletePhysicalPageCanvas((Canvas)page);
            }
            pagesForPrint.Clear();
        }

        /// <summary>
        /// 物理ページキャンバスのコンテンツをクリアしてメモリを開放する
        /// </summary>
        /// <param name="physicalCanvas"></param>
        private void DeletePhysicalPageCanvas(Canvas physicalCanvas)
        {
            // Only Canvas children are logical pages; frame border Path children are simply
            // removed by the Clear call below.
            foreach (var LogicalCanvas in physicalCanvas.Children.OfType<Canvas>())
            {
                DeleteLogicalPageCanvas(LogicalCanvas);
            }
            physicalCanvas.Children.Clear();
        }

        /// <summary>
        /// 論理ページキャンバスのコンテンツをクリアしてメモリを開放する
        /// </summary>
        /// <param name="logicalCanvas"></param>
        private void DeleteLogicalPageCanvas(Canvas logicalCanvas)
        {
            foreach (var DocumentCanvas in logicalCanvas.Children.OfType<DocumentPageView>())
            {
                // The view is detached before its pending page load is cancelled, and the
                // completion handler is removed so that a late event cannot take an entry from
                // loadDocumentList.
                var paginator = DocumentCanvas.DocumentPaginator;
                DocumentCanvas.DocumentPaginator = null;
                paginator.CancelAsync(DocumentCanvas);
                paginator.GetPageCompleted -= DocumentPaginator_GetPageCompleted;
            }
            logicalCanvas.Children.Clear();
        }

        /// <summary>
        /// 印刷する物理ページのキャンバスのリストを作成する
        /// </summary>
        /// <param name="printPage">印刷するページ</param>
        /// <param name="context">印刷処理に必要な情報</param>
        /// <returns>印刷する物理ページのキャンバスのリスト</returns>
        private List<UIElement> CreatePagesForPrint(PrintPage printPage, PrintingContext context)
        {
            Logger.WriteLineFunctionStart();

            PrintSettingInfo printInfo = context.PrintConfig;
            var targetSize = context.PageSizeForPrinting;

            var printTicket = printInfo.CPPT;

            List<UIElement> outCanvas = new List<UIElement>();

            PhysicalPage[] childPages = new PhysicalPage[printPage.PhysicalPageCollection.Count];
            printPage.PhysicalPageCollection.CopyTo(childPages, 0);

            // Sizes are used as given when the ticket's orientation name contains
            // CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P; otherwise width and height are swapped
            // below.
            bool isTheSameOrientation = CpptOperations.GetCurrentName(printTicket, CPPTDefine.PAGE_ORIENTATION).Contains(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
            bool isBorderless = CanonPrintingPrintTicketExtensions.IsBorderlessON(printTicket);
            Size borderlessArea = new Size(0, 0);
            // Without borderless output the area stays 0×0, and CreatePhysicalPageCanvas applies
            // no borderless scaling.
            if (isBorderless)
            {
                borderlessArea = CanonPrintingPrintTicketExtensions.GetBorderlessPrintArea(printTicket);
            }
            foreach (PhysicalPage page in childPages)
            {
                // 番付が選択されているか
                if (page.GetType() != typeof(PhysicalPage))
                {
                    continue;
                }
                if (!page.IsSelected)
                {
                    continue;
                }
                // 枠内に番付、画像があるか
                if (!IsContainsObject(page) && !printInfo.IsPrintEmptyPage)
                {
                    continue;
                }

                Canvas physicalCanvas = CreatePhysicalPageCanvas(page, isBorderless, borderlessArea, context.PixelCutWidth);

                // 印刷ページサイズを意図したサイズへ変更する。
                if (targetSize != null)
                {
                    // Example: a target size of 595×842 gives a 595×842 canvas under the matching
                    // orientation and an 842×595 canvas otherwise.
                    if (isTheSameOrientation)
                    {
                        physicalCanvas.Width = targetSize.Value.Width;
                        physicalCanvas.Height = targetSize.Value.Height;
                    }
                    else
                    {
                        physicalCanvas.Width = targetSize.Value.Height;
                        physicalCanvas.Height = targetSize.Value.Width;
                    }
                }
                else
                {
                    // 印刷ページサイズの指定がない場合は、物理ページの値をそのまま使用
                    if (isTheSameOrientation)
                    {
                        physicalCanvas.Width = page.OrgWidth;
                        physicalCanvas.Height = page.OrgHeight;
                    }
                    else
                    {
                        physicalCanvas.Width = page.OrgHeight;
                        physicalCanvas.Height = page.OrgWidth;
                    }
                }
                physicalCanvas.RenderTransform = page.RenderTransform;

                // canvasを一番左上の合わせる。
                Size canvasSizeForLayout = new Size(physicalCanvas.Width, physicalCanvas.Height);
                // Measuring and arranging gives the canvas a DesiredSize. CreatePageContent uses
                // it to size each FixedPage, and CreateFixedDocument uses it to compare page
                // sizes.
                physicalCanvas.Measure(canvasSizeForLayout);
                physicalCanvas.Arrange(new Rect(new Point(), canvasSizeForLayout));

                outCanvas.Add(physicalCanvas);
            }

            Logger.WriteLineFunctionEnd();
            return outCanvas;
        }

        /// <summary>
        /// 印刷が終了したら、印刷ページやXPS等の未使用のデータを解放して、メモリ使用量を減らす。
        /// </summary>
        /// <param name="printPageList">印刷したページのリスト</param>
        /// <param name="outfd">解放するFixedDocument</param>
        public void ReleaseAndClearPrintDatas(List<UIElement> printPageList, FixedDocument outfd)
        {
            Logger.WriteLineFunctionStart();

            DeletePagesForPrintPrintPage(printPageList);
            printPageList.Clear();

            // Invoking an empty callback at SystemIdle priority on the current thread's dispatcher
            // returns only after that dispatcher's higher-priority work has been processed.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                DispatcherPriority.SystemIdle,
                new DispatcherOperationCallback(delegate
                { return null; }),
                null);

            if (outfd != null)
            {
                // Emptying each FixedPage detaches the canvases from the document before the
                // collection below.
                foreach (var doc in outfd.Pages)
                {
                    doc.Child.Children.Clear();
                }
            }
            // 印刷完了時に、解放
            foreach (var doc in xpsDocumentDic.Values)
            {
                if (doc != null)
                {
                    doc.Close();
                }
            }
            xpsDocumentDic.Clear();
            OnTerminatedPrint?.Invoke(this, null);
            GC.Collect();

            Logger.WriteLineFunctionEnd();
        }

        /// <summary>
        /// Print Devmodeを作成する
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private byte[] CreateDevmodeForPrint(PrintQueue queue, PrintingContext context)
        {
            Logger.WriteLineFunctionStart();

            // The DEVMODE is built by merging context.PrintTicket over the target queue's user
            // defaults, using the queue's own print schema version.
            PrintTicket printTicket = context.PrintTicket;
            PrintTicketConverter converter = new PrintTicketConverter(queue.FullName, queue.ClientPrintSchemaVersion);

            byte[] dm = converter.ConvertPrintTicketToDevMode(printTicket, BaseDevModeType.UserDefault);

            Logger.WriteLineFunctionEnd();

            return dm;
        }

        /// <summary>
        /// プリンタのデバイスコンテキストを作成する
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="dm"></param>
        /// <returns></returns>
        private IntPtr CreatePrinterDC(string printerName, byte[] dm)
        {
            // The DEVMODE bytes are copied to unmanaged memory for CreateDC and freed after the
            // call. The caller owns the returned DC and must delete it, as GetPagePTForCreateImage
            // does.
            IntPtr dmPtr = Marshal.AllocHGlobal(dm.Length);
            Marshal.Copy(dm, 0, dmPtr, dm.Length);

            IntPtr printerDC = NativeMethods.CreateDC("WINSPOOL", printerName, IntPtr.Zero, dmPtr);
            Marshal.FreeHGlobal(dmPtr);

            return printerDC;
        }

        /// <summary>
        /// デバイスコンテキストを更新する
        /// </summary>
        /// <param name="printerDC"></param>
        /// <param name="dm"></param>
        /// <returns></returns>
        private IntPtr ResetDC(IntPtr printerDC, byte[] dm)
        {
            // Uses the same marshalling as CreatePrinterDC, but applies the DEVMODE to an existing
            // DC and returns whatever ResetDC reports.
            IntPtr dmPtr = Marshal.AllocHGlobal(dm.Length);
            Marshal.Copy(dm, 0, dmPtr, dm.Length);

            IntPtr retDC = NativeMethods.ResetDC(printerDC, dmPtr);
            Marshal.FreeHGlobal(dmPtr);

            return retDC;
        }

        /// <summary>
        /// 印刷デバイスの設定に行う複数の情報取得NativeメソッドAPIをラップするメソッド
        /// </summary>
        /// <param name="printerDC">デバイスコンテキスト</param>
        /// <returns>印刷パラメータ</returns>
        PrintParam GetPrintParam(IntPtr printerDC)
        {
            // All values come straight from the DC in device units; nothing is converted to WPF
            // units here.
            PrintParam param = new PrintParam
            {
                IDeviceWidth = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.HORZRES),
                IDeviceHeight = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.VERTRES),
                IDeviceDPIX = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.LOGPIXELSX),
                IDeviceDPIY = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.LOGPIXELSY),
                IPhysicalWidth = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.PHYSICALWIDTH),
                IPhysicalHeight = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.PHYSICALHEIGHT),
                IPhysicalOffsetX = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.PHYSICALOFFSETX),
                IPhysicalOffsetY = NativeMethods.GetDeviceCaps(printerDC, NativeMethods.PHYSICALOFFSETY),
                IFineZoomScale = 1,
            };
            return param;
        }

        private PrintTicket GetPrintTicketForCreateImage(PrintParam param, PrintTicket pt)
        {
            Logger.WriteLineFunctionStart();

            // The ticket starts from the virtual driver queue's user ticket, because that driver
            // renders the images. Only the media size is taken from the target ticket.
            PrintQueue queue = VirtualDriverQueue;
            PrintTicket pt1 = queue.UserPrintTicket;
            pt1.PageMediaSize = pt.PageMediaSize;

            // Update PrintTicket For Image Printing.
            XmlDocument xmlPrintConfig = new XmlDocument();
            // The target printer's pixel geometry is written into the ticket XML by extension
            // methods, and the XML is then parsed into a new PrintTicket.
            xmlPrintConfig.Load(pt1.GetXmlStream());

            xmlPrintConfig.SetEnable();
            xmlPrintConfig.SetMediaPixelSize(param.IPhysicalWidth, param.IPhysicalHeight);
            xmlPrintConfig.SetImageablePixelSize(param.IDeviceWidth, param.IDeviceHeight);
            xmlPrintConfig.SetMarginPixel(param.IPhysicalOffsetX, param.IPhysicalOffsetY);
            xmlPrintConfig.SetPrintDPI(param.IDeviceDPIX, param.IDeviceDPIY);

            PrintTicket pt2 = null;
            using (MemoryStream stream = new MemoryStream())
            {
                xmlPrintConfig.Save(stream);
                // The stream is rewound because the PrintTicket constructor reads from the
                // stream's current position.
                stream.Position = 0;
                pt2 = new PrintTicket(stream);
            }
            // Merging and validating against the virtual queue settles the ticket to what that
            // queue supports, and the validated ticket is the one the pages use.
            var vres = queue.MergeAndValidatePrintTicket(pt2, null);
            Logger.WriteLineFunctionEnd();
            return vres.ValidatedPrintTicket;
        }

        /// <summary>
        /// ファイルロックを確認する
        /// </summary>
        /// <param name="path">チェック対象のファイルパス</param>
        /// <returns>ファイルロックされているならTrue、ロックされていない場合false</returns>
        private bool IsFileLocked(string path)
        {
            try
            {
                // Opening for read-write with FileShare.None fails while any other handle is open,
                // so a bitmap still being written counts as locked. Any other failure, such as a
                // missing file, also returns true.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
            catch
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 仮想ドライバで生成された印刷イメージを、印刷先ドライバに出力する
        /// </summary>
        /// <param name="token">キャンセル処理を行うためのキャンセルトークン</param>
        /// <param name="printerDC">印刷先のデバイスコンテキスト</param>
        /// <param name="virtualDriverJobInfo">仮想ドライバのジョブ情報</param>
        /// <param name="printPageParamList">ページごとの印刷パラメータ</param>
        /// <param name="context">印刷処理に必要な情報クラス</param>
        private async Task PrintBMPAsync(CancellationToken token, IntPtr printerDC, PrintSystemJobInfo virtualDriverJobInfo, List<PrintParam> printPageParamList, PrintingContext context)
        {
            Logger.WriteLineFunctionStart();

            // Drives a GDI document on the target DC. It calls StartDoc, then for each page calls
            // StartPage, draws numbered bitmaps one below another until the page's scaled height
            // is covered, and calls EndPage. It finishes with EndDoc.
            PrintSettingInfo printSettingInfo = context.PrintConfig;

            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            // A single waiting budget of 1800000 ms counted in 500 ms steps. sleepTime is never
            // reset, so the budget covers the whole document rather than each page.
            int maxSleepTime = 1800000;
            int checkIntervalMillisec = 500;
            int sleepTime = 0;

            // Running vertical position on the current page in target device pixels; it returns to
            // 0 only after EndPage.
            int printedCurentPageHeight = 0;
            // Bitmap numbering starts at 1 and continues across pages, so strip numbers do not
            // restart for each page.
            int nextBMPNumber = 1;
            string prefFileName = string.Empty;

            // 本印刷のジョブの情報
            PrintSystemJobInfo targetDriverJobInfo = null;

            // 印刷がキャンセルされているかをチェックする関数を定義
            Func<PrintSystemJobInfo, bool> isCanceledJob =
                (jobinfo) =>
                {
                    // Job state is refreshed through the application dispatcher because these
                    // functions are called from the worker task below. IsDeleting is true once a
                    // cancellation is in progress.
                    return Application.Current.Dispatcher.Invoke(() =>
                    {
                        jobinfo.Refresh();
                        return jobinfo.IsDeleting;
                    });
                };

            // 印刷が削除されているかをチェックする関数を定義
            Func<PrintSystemJobInfo, bool> isDeletedJob =
                (jobinfo) =>
                {
                    return Application.Current.Dispatcher.Invoke(() =>
                    {
                        jobinfo.Refresh();
                        return jobinfo.IsDeleted;
                    });
                };

            // The virtual driver job's name becomes the prefix of every bitmap file name that is
            // read below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                prefFileName = virtualDriverJobInfo.JobName;
                return prefFileName;
            });

            if (!Directory.Exists(PrintDefines.PRINT_IMAGE_OUTPUT_DIRECTORY))
            {
                FilePathUtil.SafeCreateUserDirectory();
                FilePathUtil.CreateDirectoryWithSecurity(PrintDefines.PRINT_IMAGE_OUTPUT_DIRECTORY, true);
            }

            Exception exception = null;
            PrintedPage = 0;
            await Task.Run(() =>
            {
                int iRet = 0;

                DocInfow docInfow = new DocInfow();
                // cbSize must hold the structure's marshalled size. StartDoc returns the new job
                // ID, and a value of 0 or less means failure.
                docInfow.CBSize = Marshal.SizeOf(docInfow);
                docInfow.PDocName = PrintDefines.DOC_NAME;
                docInfow.POutputFile = null;
                docInfow.PDataType = null;
                docInfow.FWType = 0;
                iRet = NativeMethods.StartDoc(printerDC, docInfow);
                if (iRet <= 0)
                {
                    throw new Exception("Failed StartDoc");
                }

                // 印刷対象JobInfo取り出し
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The ID returned by StartDoc identifies the target printer's job. That job is
                    // watched for cancellation from elsewhere and is cancelled when this run is
                    // cancelled.
                    return targetDriverJobInfo = printSettingInfo.Queue.GetJob(iRet);
                });
                StringBuilder fileNameBuilder = new StringBuilder();
                fileNameBuilder.AppendFormat(PrintDefines.BMP_FILE_PATH_FORMAT, PrintDefines.PRINT_IMAGE_OUTPUT_DIRECTORY, prefFileName, nextBMPNumber);

                // One pass per entry of printPageParamList, so the bitmaps must cover exactly the
                // pages that CreateFixedDocument described.
                for (int i = 0; i < printPageParamList.Count; i++)
                {
                    //強制停止実行の動作
                    if (token.IsCancellationRequested)
                    {
                        Logger.WriteLine("Cancel printing");
                        return;
                    }
                    // If the virtual job is being deleted, or the target job is being deleted or
                    // already deleted, the run stops with Canceled_JobOfVirtualPrinter. In that
                    // case EndDoc is not called.
                    if (isCanceledJob(virtualDriverJobInfo) ||
                        isCanceledJob(targetDriverJobInfo) ||
                        isDeletedJob(targetDriverJobInfo))
                    {
                        //ELE以外で印刷ジョブがキャンセルされた場合は、印刷を終了する
                        Logger.WriteLine("Printing was canceled in other module, not ELE.");
                        ErrorCode = (int)FatalErrorCodeDefine.Code.Canceled_JobOfVirtualPrinter;
                        return;
                    }

                    //StartPage
                    int pageHeight = 0;
                    int printImageScalX = NativeMethods.PrintImageBaseScal;
                    int printImageScalY = NativeMethods.PrintImageBaseScal;
                    // dispatcher.Invokeを使用せずに、下記を実施するとファイルが生成されない問題があーる
                    dispatcher.Invoke(() =>
                    {
                        // Example: with a target at 600 DPI and a page rendered at 300 DPI, each
                        // scale is 600 × base / 300, twice the base. A rendered device height of
                        // 3300 becomes a page height of 6600 to fill.
                        PrintParam targetPrinterInfo = GetPrintParam(printerDC);
                        PrintParam orginalPrinterInfo = printPageParamList[i];
                        // ずれ補正量計算
                        printImageScalX = targetPrinterInfo.IDeviceDPIX * NativeMethods.PrintImageBaseScal / orginalPrinterInfo.IDeviceDPIX;
                        printImageScalY = targetPrinterInfo.IDeviceDPIY * NativeMethods.PrintImageBaseScal / orginalPrinterInfo.IDeviceDPIY;
                        // ページ縦は、デバイスドットの高さにずれ補正量を加味。
                        pageHeight = (orginalPrinterInfo.IDeviceHeight * printImageScalY) / NativeMethods.PrintImageBaseScal;
                    });

                    // Returns a value of 0 or less on failure; the thrown exception is caught by
                    // the continuation below.
                    iRet = NativeMethods.StartPage(printerDC);
                    if (iRet <= 0)
                    {
                        throw exception = new Exception("Failed StartPage");
                    }

                    for (; ; )
                    {
                        //強制停止実行の動作
                        if (token.IsCancellationRequested)
                        {
                            Logger.WriteLine("Cancel printing");
                            return;
                        }
                        if (isCanceledJob(virtualDriverJobInfo) ||
                            isCanceledJob(targetDriverJobInfo) ||
                            isDeletedJob(targetDriverJobInfo))
                        {
                            //ELE以外で印刷ジョブがキャンセルされた場合は、印刷を終了する
                            Logger.WriteLine("Printing was canceled in other module, not ELE.");
                            ErrorCode = (int)FatalErrorCodeDefine.Code.Canceled_JobOfVirtualPrinter;
                            return;
                        }
                        //PrintImage
                        int localImageHeight;
                        // A bitmap is drawn only once it exists and can be opened exclusively, so
                        // a file still being written is waited for rather than read half-finished.
                        if (System.IO.File.Exists(fileNameBuilder.ToString()) && !IsFileLocked(fileNameBuilder.ToString()))
                        {
                            // Each strip is drawn at x 0 and the current vertical position with
                            // the page's scale. The returned strip height advances the position,
                            // and a return of 0 is treated as failure.
                            localImageHeight = NativeMethods.PrintImage(printerDC, fileNameBuilder.ToString(), 0, printedCurentPageHeight, printImageScalX, printImageScalY);
                            if (localImageHeight == 0)
                            {
                                throw new Exception("Failed PrintImage");
                            }
                            printedCurentPageHeight += localImageHeight;

                            nextBMPNumber++;
                            // The drawn file is deleted before the name moves to the next number,
                            // so the directory holds only strips not yet printed.
                            System.IO.File.Delete(fileNameBuilder.ToString());
                            fileNameBuilder.Clear();
                            fileNameBuilder.AppendFormat(PrintDefines.BMP_FILE_PATH_FORMAT, PrintDefines.PRINT_IMAGE_OUTPUT_DIRECTORY, prefFileName, nextBMPNumber);
                        }
                        else
                        {
                            // 分割したBMPファイルが存在していないし、仮想ドライバの印刷が終了していたら強制的に印刷を停止して、エラーにする
                            if (!System.IO.File.Exists(fileNameBuilder.ToString()) && isDeletedJob(virtualDriverJobInfo))
                            {
                                Logger.WriteLine("The job has been deleted and the next BMP does not exist");
                                ErrorCode = (int)FatalErrorCodeDefine.Code.Canceled_JobOfVirtualPrinter;
                                return;
                            }
                            System.Threading.Thread.Sleep(checkIntervalMillisec);
                            sleepTime += checkIntervalMillisec;
                        }
                        if (sleepTime > maxSleepTime)
                        {
                            throw new Exception("Print Image TimeOut");
                        }
                        // Example: with a page height of 6600 and strips of 2000, four strips
                        // reach 8000 and end the page. The position may pass the page height.
                        if (pageHeight <= printedCurentPageHeight)
                        {
                            break;
                        }
                    }
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    //EndPage
                    if (pageHeight <= printedCurentPageHeight)
                    {
                        // Always true after a normal exit from the inner loop, since that loop
                        // breaks only on this condition. The position resets for the next page.
                        printedCurentPageHeight = 0;
                        iRet = NativeMethods.EndPage(printerDC);
                        if (iRet <= 0)
                        {
                            throw new Exception("Failed EndPage");
                        }
                    }

                    // Each increment raises a change notification, so observers see progress page
                    // by page.
                    PrintedPage++;
                }
                if (token.IsCancellationRequested)
                {
                    return;
                }
                //EndDoc
                iRet = NativeMethods.EndDoc(printerDC);
                if (iRet <= 0)
                {
                    throw new Exception("Failed EndDoc");
                }
            }, token).ContinueWith(t =>
            {
                // Wait rethrows the task's exception so that it can be logged. Every cancelled or
                // faulted outcome, including a failed StartDoc or PrintImage, is recorded as
                // TimeOut_PrintJobInPrintRunProcess.
                if (t.IsCanceled || t.IsFaulted)
                {
                    try
                    {
                        t.Wait();
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                        ErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_PrintJobInPrintRunProcess;
                    }
                }
                // キャンセルされた場合は、本印刷のジョブを削除する
                if (token.IsCancellationRequested)
                {
                    Logger.WriteLine("Cancel printing");
                    // On cancellation the target job is cancelled unless it is already deleted,
                    // being deleted or completed. The job is null when StartDoc was never reached
                    // or did not succeed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (targetDriverJobInfo != null)
                        {
                            targetDriverJobInfo.Refresh();
                            if (!targetDriverJobInfo.IsDeleted && !targetDriverJobInfo.IsDeleting && !targetDriverJobInfo.IsCompleted)
                            {
                                targetDriverJobInfo.Cancel();
                            }
                        }
                    });
                }
                Logger.WriteLineFunctionEnd();
            });
        }

        /// <summary>
        /// 物理ページのキャンバスを作成する
        /// </summary>
        /// <param name="physicalPages">PhysicalPageクラス</param>
        /// <param name="isBorderless">ボーダーレスがオンであることを示す値</param>
        /// <param name="borderlessArea">ボーダーレスエリア</param>
        /// <param name="pixelCutWidth">裁ち枠の幅</param>
        /// <param name="useXpsForImage">画像データを読み込む際にXPSを利用する場合true、BitmapSourceを利用する場合false</param>
        /// <returns>変換されたCanvas空間</returns>
        public Canvas CreatePhysicalPageCanvas(PhysicalPage physicalPages, bool isBorderless, Size borderlessArea, double pixelCutWidth, bool useXpsForImage = true)
        {
            Canvas pageCanvas = new Canvas();

            LogicalPage[] childPages = new LogicalPage[physicalPages.PageElementCollection.Count];
            physicalPages.PageElementCollection.CopyTo(childPages, 0);

            // page elementの枠内分でcanvasを作成
            foreach (LogicalPage page in childPages)
            {
                // CreateLogicalPageCanvas resets this flag for each logical page.
                bool needClip = true;

                //裁ち枠・裁ち線を考慮した座標を用意（裁ち枠が基準の座標で、用紙サイズと比べやすくします）
                var offset = new Point();
                // Example: with a cut width of 12 and both IsVisibleCut and IsVisibleCutTop set,
                // the offset is (12, 12). XPS images inside are placed 12 further right and down,
                // and the translate below subtracts 12. Those images therefore land where they
                // would without the frame, while the canvas and its clip start 12 up and left.
                if (page.IsVisibleCut)
                {
                    offset.X = pixelCutWidth;
                }
                if (page.IsVisibleCutTop)
                {
                    offset.Y = pixelCutWidth;
                }

                // 具体的なpageObjectを座標に配置 --
                Canvas logicalCanvas = CreateLogicalPageCanvas(page, offset, ref needClip, useXpsForImage);

                // canvasを論理ページの大きさに合わせる
                logicalCanvas.Width = page.OrgWidth;
                logicalCanvas.Height = page.OrgHeight;

                // canvasを一番左上の合わせる。
                Size canvasSizeForLayout = new Size(logicalCanvas.Width, logicalCanvas.Height);
                logicalCanvas.Measure(canvasSizeForLayout);
                logicalCanvas.Arrange(new Rect(new Point(), canvasSizeForLayout));
                logicalCanvas.Margin = new Thickness(0);
                // 位置移動を行っていない場合のみクリップする
                logicalCanvas.ClipToBounds = needClip;

                // Transforms apply in the order added: borderless scaling about the physical
                // page's centre, then the page's own transform, then the move to the page
                // position.
                TransformGroup transform = new TransformGroup();
                //EZB-3978 出力物だけボーダーレスの拡大縮小判定
                if (isBorderless)
                {
                    // Example: a 1000×1400 page with a 20×20 borderless area gives a 1040×1440
                    // area, scaleX 0.9615 and scaleY 0.9722. The smaller value, 0.9615, is used
                    // for both axes so proportions are kept, centred on (500, 700). Clipping is
                    // turned off, and the canvas is widened by the area on each side.
                    logicalCanvas.ClipToBounds = false;

                    logicalCanvas.Width += borderlessArea.Width * 2;
                    logicalCanvas.Height += borderlessArea.Height * 2;

                    // 印刷領域の拡大
                    Size newArea = new Size(physicalPages.OrgWidth + borderlessArea.Width * 2, physicalPages.OrgHeight + borderlessArea.Height * 2);
                    double scaleX = physicalPages.OrgWidth / newArea.Width;
                    double scaleY = physicalPages.OrgHeight / newArea.Height;

                    //EZB-3828 同倍率で拡大縮小する処置
                    double scale = (scaleX < scaleY) ? scaleX : scaleY;

                    ScaleTransform expand = new ScaleTransform(scale, scale, physicalPages.OrgWidth / 2, physicalPages.OrgHeight / 2);
                    transform.Children.Add(expand);
                }

                //位置調整、回転移動
                if (page.RenderTransform != null)
                {
                    transform.Children.Add(page.RenderTransform);
                }

                double X = (page.Left - offset.X);
                double Y = (page.Top - offset.Y);
                transform.Children.Add(new TranslateTransform(X, Y));

                logicalCanvas.RenderTransform = transform;

                pageCanvas.Children.Add(logicalCanvas);

                // 論理ページの枠線作成
                if (page.FrameBorder != FrameBorder.CobNo)
                {
                    // The frame outline gets only the page's own transform, not the borderless
                    // scale or the position move, because its rectangle already includes the
                    // page's Left and Top.
                    Path pathFromPageObject = CreateFrameBorder(page);

                    TransformGroup t = new TransformGroup();
                    if (page.RenderTransform != null)
                    {
                        t.Children.Add(page.RenderTransform);
                    }
                    pathFromPageObject.RenderTransform = t;

                    pageCanvas.Children.Add(pathFromPageObject);
                }
            }

            //canvasを返す。
            return pageCanvas;
        }

        /// <summary>
        /// 論理ページのキャンバスを生成する
        /// </summary>
        /// <param name="logicalPages"></param>
        /// <param name="offset"></param>
        /// <param name="needClip"></param>
        /// <param name="useXpsForImage"></param>
        /// <returns></returns>
        private Canvas CreateLogicalPageCanvas(LogicalPage logicalPages, Point offset, ref bool needClip, bool useXpsForImage = true)
        {
            // needClip starts true and becomes false once any element is shifted or drawn
            // unclipped: an XPS image with a non-zero offset, any bitmap image or any rule line.
            needClip = true;
            //論理ページに配置されているPageElementをコピーし、ZOrder順に並び換え
            var childPages = new PageElement[logicalPages.ObjectCollection.Count];
            logicalPages.ObjectCollection.CopyTo(childPages, 0);

            //描画順序が印刷結果に影響するので、ZOrder順に並べます
            childPages = childPages.OrderBy(i => i.ZOrderIndex).ToArray();

            Canvas outPutCanvas = new Canvas();
            foreach (PageElement object1 in childPages)
            {
                //Nullは無視して次に進める
                if (object1 != null)
                {
                    UIElement element = null;
                    // An XPS source takes priority over a bitmap. An ImageInfo with neither source
                    // adds no element but can still get a frame border.
                    if (object1 is ImageInfo imageInfo)
                    {
                        if (imageInfo.SrcXpsFilePath != null)
                        {
                            if (useXpsForImage)
                            {
                                var dpv = CreateDocumentPageView(imageInfo, offset);
                                if (dpv != null)
                                {
                                    // Counted only when a view was created; a zero-sized image
                                    // returns null and adds nothing to wait for.
                                    loadDocumentList.Add(true);
                                }
                                element = dpv;
                            }
                            else
                            {
                                // The bitmap path used when XPS loading is not wanted is sized
                                // from the original image size, not from Width and Height.
                                element = CreateImage(imageInfo, imageInfo.ImageOrgWidth, imageInfo.ImageOrgHeight);
                            }
                            if (offset.X != 0 || offset.Y != 0)
                            {
                                needClip = false;
                            }
                        }
                        else if (imageInfo.BitmapSource != null)
                        {
                            element = CreateImage(imageInfo, imageInfo.Width, imageInfo.Height);
                            needClip = false;
                        }
                    }
                    else if (object1 is LineInfo line)
                    {
                        element = CreateBorderLineObject(line.BorderLineType, line.OrgWidth, line.OrgHeight, line.IsPaperSaving);
                        needClip = false;
                    }
                    else
                    {
                        // Elements of any other type are skipped entirely, including their frame
                        // borders.
                        continue;
                    }
                    if (element != null)
                    {
                        outPutCanvas.Children.Add(element);
                    }

                    if (object1.FrameBorder != FrameBorder.CobNo)
                    {
                        Path framePath = CreateFrameBorder(object1);
                        outPutCanvas.Children.Add(framePath);
                    }
                }
            }

            //canvasを返す。
            return outPutCanvas;
        }

        // 画像の場合
        /// <summary>
        /// XPSファイルのページを表示するDocumentPageViewを作成する
        /// </summary>
        /// <param name="contentsObject">内容物画像</param>
        /// <param name="offset">裁ち枠を考慮したオフセット</param>
        /// <returns>印刷データ</returns>
        private DocumentPageView CreateDocumentPageView(ImageInfo contentsObject, Point offset)
        {
            // 幅か高さがゼロの場合は、印刷をしない。
            if (contentsObject.ImageOrgWidth == 0 || contentsObject.ImageOrgHeight == 0)
            {
                return null;
            }

            string xpsPath = contentsObject.SrcXpsFilePath;
            int pageNum = contentsObject.OrgPageNum;

            //Matrixが未設定のケースではMatrixを用意する
            if (contentsObject.Matrix == null)
            {
                // The new MatrixTransform is stored back on the ImageInfo, so the caller's object
                // is changed.
                contentsObject.Matrix = new MatrixTransform();
            }
            // Position = element Left/Top + matrix translation + cut frame offset; for example,
            // Left 100, a matrix offset of 5 and a cut offset of 12 give X = 117.
            Point matrixHoseiti = new Point(contentsObject.Left + contentsObject.Matrix.Value.OffsetX + offset.X, contentsObject.Top + contentsObject.Matrix.Value.OffsetY + offset.Y);

            // The document stays open after this method returns; xpsDocumentDic holds it until the
            // print cleanup closes it.
            XpsDocument xpsDoc = new XpsDocument(xpsPath, System.IO.FileAccess.Read);

            //更新用
            DocumentPageView view = new DocumentPageView();
            view.DocumentPaginator = xpsDoc.GetFixedDocumentSequence().DocumentPaginator;
            // The handler removes one loadDocumentList entry when the page finishes loading, which
            // is what PrintPageAsync waits for.
            view.DocumentPaginator.GetPageCompleted += new GetPageCompletedEventHandler(DocumentPaginator_GetPageCompleted);
            xpsDocumentDic.TryAdd(view.DocumentPaginator, xpsDoc);

            //全体的な調整
            //拡大縮小
            ScaleTransform scale = new ScaleTransform(contentsObject.ScaleRate, contentsObject.ScaleRate);
            RotateTransform angle = new RotateTransform(contentsObject.RotateAngle);
            //位置調整
            TranslateTransform myMatrix = new TranslateTransform(matrixHoseiti.X, matrixHoseiti.Y);
            //TrimRectでクリッピング
            RectangleGeometry rect = new RectangleGeometry(contentsObject.TrimRect);
            // Order matters: scale first, then rotate about the origin, then translate, so the
            // rotation does not move the translated position.
            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(angle);
            group.Children.Add(myMatrix);

            // 読み込む画像を指定
            view.PageNumber = pageNum - 1;
            // OrgPageNum is one-based while PageNumber is zero-based. The clip applies in the
            // view's own coordinates before the render transform, so TrimRect is in unscaled page
            // units.
            view.Clip = rect;
            view.RenderTransform = group;
            view.Margin = new Thickness(0);
            return view;
        }

        /// <summary>
        /// 枠作成用のPathを作成する。
        /// </summary>
        /// <param name="contentsObject">枠が記載されているオブジェクト</param>
        /// <returns>設定したPath</returns>
        private Path CreateFrameBorder(PageElement contentsObject)
        {
            //枠表示の線幅
            double borderThickness = 1.0;

            // Images frame their own bounds, while other elements frame FrameRect shifted by their
            // Left and Top.
            RectangleGeometry rect;
            if (contentsObject is ImageInfo image)
            {
                rect = CreateFrameBorderRect(image.Left, image.Top, image.Width, image.Height, borderThickness);
            }
            else
            {
                rect = CreateFrameBorderRect(contentsObject.Left + contentsObject.FrameRect.X, contentsObject.Top + contentsObject.FrameRect.Y, contentsObject.FrameRect.Width, contentsObject.FrameRect.Height, borderThickness);
            }

            // Dash values are multiples of the stroke thickness. {0,1} draws zero-length dashes,
            // {1,0} a continuous line, and {5,5} dashes and gaps five thicknesses long. A cut mark
            // starts as a solid rectangle that the clip below reduces to its corners.
            DoubleCollection pattern = new DoubleCollection { 0, 1 };   // FrameBorder.CobNo
            switch (contentsObject.FrameBorder)
            {
                case FrameBorder.CobNo:
                    pattern = new DoubleCollection { 0, 1 };
                    break;
                case FrameBorder.CobSobSolidLine:
                    pattern = new DoubleCollection { 1, 0 };
                    break;
                case FrameBorder.CobDottedBorderLine:
                    pattern = new DoubleCollection { 5, 5 };
                    break;
                case FrameBorder.CobCutMark:
                    pattern = new DoubleCollection { 1, 0 };
                    break;
            }

            Path path = new Path
            {
                // データ設定
                Data = rect,
                // 点線を指定するのに設定するプロパティ
                StrokeDashArray = pattern,
                // 枠線の色
                Stroke = Brushes.Black,
                // 枠線の太さ
                StrokeThickness = borderThickness
            };

            // A logical page's frame is clipped to the page's original size, measured from the
            // frame origin.
            if (contentsObject is LogicalPage logicalPageObject)
            {
                //枠を論理ページの範囲でクリッピングする。
                rect =  new RectangleGeometry(new Rect(contentsObject.Left + contentsObject.FrameRect.X, contentsObject.Top + contentsObject.FrameRect.Y, logicalPageObject.OrgWidth, logicalPageObject.OrgHeight));
                path.Clip = rect;
                path.ClipToBounds = true;
            }
            else if (contentsObject is ImageInfo)
            {
                ImageInfo entry = (ImageInfo)contentsObject;
                Rect rectangle = new Rect(entry.Left, entry.Top, entry.Width, entry.Height);
                if (contentsObject.FrameBorder == FrameBorder.CobCutMark)
                {
                    // トンボは四隅だけを表示する
                    var geometryGroup = new GeometryGroup();
                    geometryGroup.FillRule = FillRule.Nonzero;
                    // Each corner clip is a square whose side is the mark length, set at that
                    // corner of the image. Inflating it by 1 on every side keeps the stroke's
                    // outer edge at the corner from being cut off.
                    double markLength = SizeUnitConvertUtil.ConvertToPixel(PrintDefines.FRAMEBORDER_CUTMARK_LENGTH_MILLI, SizeUnitTypes.Millimeter);
                    var upperLeft = new Rect(rectangle.TopLeft, rectangle.TopLeft + new Vector(markLength, markLength));
                    var upperRight = new Rect(rectangle.TopRight, rectangle.TopRight + new Vector(-markLength, markLength));
                    var lowerLeft = new Rect(rectangle.BottomLeft, rectangle.BottomLeft + new Vector(markLength, -markLength));
                    var lowerRight = new Rect(rectangle.BottomRight, rectangle.BottomRight + new Vector(-markLength, -markLength));
                    upperLeft.Inflate(1, 1);
                    upperRight.Inflate(1, 1);
                    lowerLeft.Inflate(1, 1);
                    lowerRight.Inflate(1, 1);

                    geometryGroup.Children.Add(new RectangleGeometry(upperLeft));
                    geometryGroup.Children.Add(new RectangleGeometry(upperRight));
                    geometryGroup.Children.Add(new RectangleGeometry(lowerLeft));
                    geometryGroup.Children.Add(new RectangleGeometry(lowerRight));
                    path.Clip = geometryGroup;
                    path.ClipToBounds = true;
                }
                else
                {
                    path.Clip = new RectangleGeometry(rectangle);
                    path.ClipToBounds = true;
                }
            }

            return path;
        }

        /// <summary>
        /// 座標データから四角形のジオメトリを作成する
        /// </summary>
        /// <param name="x">原本のx座標</param>
        /// <param name="y">原本のy座標</param>
        /// <param name="width">枠の幅</param>
        /// <param name="height">枠の高さ</param>
        /// <param name="borderThickness">枠の太さ</param>
        /// <returns>四角形のジオメトリ</returns>
        private RectangleGeometry CreateFrameBorderRect(double x, double y, double width, double height, double borderThickness)
        {
            // Insets the rectangle by a third of the thickness on each side and shrinks the size
            // by two thirds, never below zero. For example, (10, 10, 100, 50) with thickness 1
            // becomes (10.333, 10.333, 99.333, 49.333).
            return new RectangleGeometry(new Rect(x + borderThickness / 3, y + borderThickness / 3, Math.Max(0, width - borderThickness * 2 / 3), Math.Max(0, height - borderThickness * 2 / 3)));
        }

        /// <summary>
        /// 枠の座標から、原本の座標を求める
        /// </summary>
        /// <param name="frameBorderRect">枠の情報</param>
        /// <param name="borderThickness">線太さ</param>
        /// <param name="orgX">原本のX座標（出力用）</param>
        /// <param name="orgY">原本のY座標（出力用）</param>
        /// <param name="orgWidth">原本の幅（出力用）</param>
        /// <param name="orgHeight">原本の高さ（出力用）</param>
        private void GetOrgRectForFrameBorder(Rect frameBorderRect, double borderThickness, out double orgX, out double orgY, out double orgWidth, out double orgHeight)
        {
            // Reverses CreateFrameBorderRect: (10.333, 10.333, 99.333, 49.333) with thickness 1
            // gives back (10, 10, 100, 50), except where the forward clamp to zero has lost size.
            orgX = frameBorderRect.X - borderThickness / 3;
            orgY = frameBorderRect.Y - borderThickness / 3;
            orgWidth = frameBorderRect.Width + borderThickness * 2 / 3;
            orgHeight = frameBorderRect.Height + borderThickness * 2 / 3;
        }


        /// <summary>
        /// イメージコントロールを作成する
        /// </summary>
        /// <param name="contentsObject">印刷対象オブジェクト</param>
        /// <param name="imageWidth">画像の幅</param>
        /// <param name="imageHeight">画像の高さ</param>
        /// <returns>作成したイメージコントロール</returns>
        private Image CreateImage(ImageInfo contentsObject, double imageWidth, double imageHeight)
        {
            //Matrixが未設定のケースではMatrixを用意する
            if (contentsObject.Matrix == null)
            {
                contentsObject.Matrix = new MatrixTransform();
            }
            // Unlike CreateDocumentPageView, no cut frame offset is added here, and the caller
            // supplies the displayed size.
            Point matrixHoseiti = new Point(contentsObject.Left + contentsObject.Matrix.Value.OffsetX, contentsObject.Top + contentsObject.Matrix.Value.OffsetY);

            //全体的な調整
            //拡大縮小
            ScaleTransform scale = new ScaleTransform(contentsObject.ScaleRate, contentsObject.ScaleRate);
            RotateTransform angle = new RotateTransform(contentsObject.RotateAngle);
            //位置調整
            TranslateTransform myMatrix = new TranslateTransform(matrixHoseiti.X, matrixHoseiti.Y);
            //TrimRectでクリッピング
            RectangleGeometry rect = new RectangleGeometry(contentsObject.TrimRect);
            TransformGroup group = new TransformGroup();
            group.Children.Add(scale);
            group.Children.Add(angle);
            group.Children.Add(myMatrix);

            Image image = new Image
            {
                // 画像をSourceに設定
                Width = imageWidth,
                Height = imageHeight,
                Source = contentsObject.BitmapSource,
                Clip = rect,
                RenderTransform = group,
                Margin = new Thickness(0)
            };

            return image;
        }

        /// <summary>
        /// ファインズーム対応のために枠線を調整
        /// </summary>
        /// <param name="page"></param>
        /// <param name="fineZoomScale"></param>
        private void FixedFrameBorderForAppFineZoom(UIElement page, int fineZoomScale)
        {
            // Walks the canvas tree recursively. Only Path children, the frame borders built by
            // CreateFrameBorder, are changed; elements of other types are left as they are.
            if (page is Canvas canvas)
            {
                foreach (UIElement item in canvas.Children)
                {
                    if (item is Canvas)
                    {
                        FixedFrameBorderForAppFineZoom(item, fineZoomScale);
                    }
                    else if (item is Path path)
                    {
                        // 縮小された解像度で印刷しても枠線が細くならないように、
                        // 線の太さをスケール倍にして、枠の座標を再計算する。

                        // 元の枠情報取得
                        double borderThickness = path.StrokeThickness;
                        double orgX = 0;
                        double orgY = 0;
                        double orgWidth = 0;
                        double orgHeight = 0;
                        // Example: a thickness-1 frame at (10.333, 10.333, 99.333, 49.333) with
                        // scale 3 first recovers (10, 10, 100, 50). It then becomes thickness 3,
                        // inset by 1, at (11, 11, 98, 48).
                        GetOrgRectForFrameBorder(path.Data.Bounds, borderThickness, out orgX, out orgY, out orgWidth, out orgHeight);
                        // 枠情報再設定
                        double borderThicknessForPrint = borderThickness * fineZoomScale;
                        path.StrokeThickness = borderThicknessForPrint;
                        path.Data = CreateFrameBorderRect(orgX, orgY, orgWidth, orgHeight, borderThicknessForPrint);
                    }
                }
            }
        }

        private Line CreateBorderLineObject(BorderLineType borderLineType, double borderLineWidth, double borderLineThickness, bool isRotate)
        {
            // Line types other than the two handled below leave the dash array empty, which draws
            // a solid line.
            var strokeDashArray = new DoubleCollection();

            switch (borderLineType)
            {
                //EZB-3010 特殊罫線名称修正
                case BorderLineType.CobDottedBorderLine: // 点
                    strokeDashArray.Add(BorderLineDefines.DottedBorderLineSolidLength);
                    strokeDashArray.Add(BorderLineDefines.DottedBorderLineSpaceLength);
                    break;
                case BorderLineType.CobCenterAndBothEnds:
                    {
                        //破線
                        double solidLength = SizeUnitConvertUtil.ConvertToPixel(BorderLineDefines.CenterAndBothEndsSolidLengthMilli, SizeUnitTypes.Millimeter);
                        //線の太さに対する比の値に補正
                        solidLength /= borderLineThickness;
                        //ここからスペースの計算
                        double solidTotal = solidLength * BorderLineDefines.CenterAndBothEndsSolidCount; //実線の長さ
                        double spaceLength = (borderLineWidth / borderLineThickness - solidTotal) / BorderLineDefines.CenterAndBothEndsSpaceCount;

                        strokeDashArray.Add(solidLength.ToRoundUp(0));
                        strokeDashArray.Add(spaceLength.ToRoundDown(0));
                    }
                    break;
            }

            //点線パターン設定値を作成したので、罫線の作成こちらの関数で生成
            return BorderLineDefines.CreateBorderLine(borderLineWidth, borderLineThickness, isRotate, strokeDashArray);
        }

        private void DocumentPaginator_GetPageCompleted(object sender, GetPageCompletedEventArgs e)
        {
            var pager = sender as DocumentPaginator;
            // Removes one entry whichever view finished, since the bag only counts outstanding
            // loads; TryTake on an empty bag simply returns false.
            if (!loadDocumentList.IsEmpty)
            {
                loadDocumentList.TryTake(out var x);
            }
            if (pager != null)
            {
                // Unsubscribing means each paginator is counted at most once, even if it later
                // completes more page requests.
                pager.GetPageCompleted -= DocumentPaginator_GetPageCompleted;
            }


        }

        /// <summary>
        /// 枠内に印刷対象があるかを判定する。
        /// </summary>
        /// <param name="physicalPage">指定物理ページ</param>
        /// <returns>Trueなら枠内に印刷対象あり、Falseなら印刷対象なし</returns>
        private bool IsContainsObject(PhysicalPage physicalPage)
        {
            bool isContainsObject = false;
            // Scans elements in order. A logical page with objects, or any image, returns true,
            // and an empty logical page moves on to the next element. The first element of any
            // other type ends the scan with false, and an empty collection also gives false.
            foreach (PageElement pageElement in physicalPage.PageElementCollection)
            {
                if (pageElement is LogicalPage logicalPage)
                {
                    if (logicalPage.ObjectCollection.Count != 0)
                    {
                        isContainsObject = true;
                        break;
                    }
                    continue;
                }
                else if (pageElement is ImageInfo)
                {
                    isContainsObject = true;
                    break;
                }
                break;
            }
            return isContainsObject;
        }

        /// <summary>
        /// プリンタのステータスを確認する。
        /// </summary>
        /// <param name="printConfig">印刷設定用情報</param>
        private void CheckPrinterStatus(PrintSettingInfo printConfig)
        {
            // 一時停止、オフライン、印刷開始時刻の設定を、
            // 仮想ドライバと印刷先プリンタの両方で確認する
            string printerStatusMessage = string.Empty;
            // Checks run in a fixed order (pause, then offline, then start time) and stop at the
            // first condition found on either queue, so only one error code is recorded.
            if (PrinterStatusUtil.IsPause(this.VirtualDriverQueue) ||
                PrinterStatusUtil.IsPause(printConfig.Queue)
            )
            {
                ErrorCode = (int)FatalErrorCodeDefine.Code.PrinterStatusError_Pause;
            }
            else if (PrinterStatusUtil.IsWorkOffline(this.VirtualDriverQueue) ||
                     PrinterStatusUtil.IsWorkOffline(printConfig.Queue)
            )
            {
                ErrorCode = (int)FatalErrorCodeDefine.Code.PrinterStatusError_WorkOffline;
            }
            else if (PrinterStatusUtil.IsSetStartTime(this.VirtualDriverQueue, out printerStatusMessage) ||
                     PrinterStatusUtil.IsSetStartTime(printConfig.Queue, out printerStatusMessage)
            )
            {
                Logger.WriteLine("Print start time is set");
                ErrorCode = (int)FatalErrorCodeDefine.Code.PrinterStatusError_SettedStartTime;
            }

            // Printing resets ErrorCode to Success before this call, so a non-zero value here came
            // from these checks. The throw makes Printing skip starting the task.
            if (ErrorCode != (int)FatalErrorCodeDefine.Code.Success)
            {
                throw new Exception("PrinterStatusError");
            }
        }
    }
}
