/*
 * The other part of PrintModel: the last stage of a print run and the release of canvases made
 * without a document. PrintFixedDocument writes the FixedDocument to the virtual driver's queue as
 * a job of its own name, marks XPS creation finished, finds that job in the queue, polling every
 * CHECK_INTERVAL_MILLISEC for at most TIMEOUT_COUNT milliseconds, then prints the numbered bitmaps
 * that the virtual driver renders for the job on a device context of the target printer through
 * PrintBMPAsync, and deletes that context. A failure is recorded in ErrorCode, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using Elp.Defines;
using Elp.Log;

namespace Elp.Config
{
    public partial class PrintModel
    {
        /// <summary>
        /// FixedDocumentを使わずに作成したページを解放する。
        /// </summary>
        /// <param name="printPageList">解放するページのリスト</param>
        public void ReleaseAndClearPrintDatas(List<UIElement> printPageList)
        {
            ReleaseAndClearPrintDatas(printPageList, null);
        }

        /// <summary>
        /// FixedDocumentを仮想ドライバで印刷イメージにして、印刷先プリンタに出力する。
        /// </summary>
        /// <param name="token">キャンセル処理を行うためのキャンセルトークン</param>
        /// <param name="printPageParamList">ページごとの印刷パラメータ</param>
        /// <param name="fd">印刷するFixedDocument</param>
        /// <param name="context">印刷処理に必要な情報</param>
        private async Task PrintFixedDocument(CancellationToken token, List<PrintParam> printPageParamList, FixedDocument fd, PrintingContext context)
        {
            Logger.WriteLineFunctionStart();
            try
            {
                // 仮想ドライバのジョブ名。仮想ドライバが出力するビットマップファイル名の接頭辞になる。
                string jobName = Guid.NewGuid().ToString("N");
                PrintQueue virtualDriverQueue = VirtualDriverQueue;
                virtualDriverQueue.CurrentJobSettings.Description = jobName;

                // XPSを仮想ドライバへ書き込む
                var writingCompleted = new TaskCompletionSource<WritingCompletedEventArgs>();
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(virtualDriverQueue);
                writer.WritingCompleted += AsyncPrintCompleted;
                writer.WritingCompleted += (sender, e) => writingCompleted.TrySetResult(e);
                writer.WriteAsync(fd, fd.PrintTicket as PrintTicket);

                WritingCompletedEventArgs written = await writingCompleted.Task;
                IsFinishedXPSCreate = true;
                if (written.Cancelled || written.Error != null)
                {
                    Logger.WriteLine("Failed to write XPS to the virtual driver.");
                    if (written.Error != null)
                    {
                        Logger.WriteException(written.Error);
                    }
                    ErrorCode = (int)FatalErrorCodeDefine.Code.ErrorInCreatingPrintingPrintDoc;
                    return;
                }

                // 仮想ドライバのジョブを探す
                PrintSystemJobInfo virtualDriverJobInfo = null;
                int waitTime = 0;
                while (virtualDriverJobInfo == null)
                {
                    if (token.IsCancellationRequested)
                    {
                        Logger.WriteLine("Cancel printing");
                        return;
                    }
                    virtualDriverQueue.Refresh();
                    virtualDriverJobInfo = virtualDriverQueue.GetPrintJobInfoCollection().FirstOrDefault(job => job.JobName == jobName);
                    if (virtualDriverJobInfo == null)
                    {
                        if (waitTime > PrintDefines.TIMEOUT_COUNT)
                        {
                            Logger.WriteLine("Time out to find the job of the virtual driver.");
                            ErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_PrintJobInPrintRunProcess;
                            return;
                        }
                        await Task.Delay(PrintDefines.CHECK_INTERVAL_MILLISEC);
                        waitTime += PrintDefines.CHECK_INTERVAL_MILLISEC;
                    }
                }

                // 印刷先プリンタのデバイスコンテキストを作成し、印刷イメージを出力する
                PrintQueue queue = context.PrintConfig.Queue;
                IntPtr printerDC = CreatePrinterDC(queue.FullName, CreateDevmodeForPrint(queue, context));
                try
                {
                    await PrintBMPAsync(token, printerDC, virtualDriverJobInfo, printPageParamList, context);
                }
                finally
                {
                    NativeMethods.DeleteDC(printerDC);
                }
            }
            catch (Exception e)
            {
                // Like PrintBMPAsync, a failure is recorded rather than thrown, so the run does not
                // end as a success.
                Logger.WriteException(e);
                ErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_PrintJobInPrintRunProcess;
            }
            finally
            {
                Logger.WriteLineFunctionEnd();
            }
        }
    }
}
