/*
 * Prints one image file as a single page on the virtual printer driver and returns a status code.
 * Open only stores the path. Print loads the image, rounds its resolutions, records the pixel size
 * and resolution that GetDocumentSize and GetResolution report, checks for cancellation, and then
 * hands the bitmap to PrintByPrintDocument. That method sizes a custom paper from the pixels and
 * dpi, clamps it to the defined limits, picks 300 or 600 dpi and prints to the printer or to a
 * file. Every exception, including AggregateException from the STA helper used by the WPF
 * FixedDocument path, ends in ConvertToDirectReadError.
 */
using Elp;
using Elp.Config.DirectPrint;
using Elp.Defines;
using Elp.Log;
using Elp.Log.LogginFormat;
using Elp.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;
using FixedDocument = System.Windows.Documents.FixedDocument;
using Image = System.Windows.Controls.Image;
using Matrix = System.Windows.Media.Matrix;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Norrotia.Config.DirectPrint
{
    /// <summary>
    /// 画像ダイレクト印刷クラス。
    /// </summary>
    class ImagePrint : DirectPrintBase
    {
        private const int THRESHOLD_IMAGE_AREA = 300000000;

        /// <summary>
        /// 画像ピクセルサイズ
        /// </summary>
        private string pixelSize;
        /// <summary>
        /// 解像度
        /// </summary>
        private int resolution;

        /// <summary>
        /// コンストラクター。
        /// </summary>
        /// <param name="mainModel">メインデータ。</param>
        public ImagePrint(MainModel mainModel)
            : base(mainModel)
        {
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <returns>戻り値</returns>
        public override int Initialize()
        {
            return 0;
        }

        /// <summary>
        /// 終了処理。
        /// </summary>
        /// <returns>戻り値</returns>
        public override int ShutDown()
        {
            return 0;
        }

        /// <summary>
        /// テキスト命令ボードをオープン。
        /// </summary>
        /// <param name="filePath">ファイルパス。</param>
        /// <returns>戻り値</returns>
        public override int Open(string filePath)
        {
            // Only the path is stored here; the file is first read in Print, so a missing or
            // unreadable file shows up there as an error status.
            this.filePath = filePath;
            return 0;
        }

        /// <summary>
        /// 印刷を行います(打ち切り可能)
        /// </summary>
        /// <returns>戻り値</returns>
        public override int Print()
        {
            if (Logger.EnableTraceLog)
            {
                TextLoggingFormat log = new TextLoggingFormat();
                Logger.WriteLineBeginEnd("***** Image File Direct Start *****");
            }
            NotifyPrintProgress(0, 0);
            System.Drawing.Image image = null;
            try
            {
                int TiifUse = 1;
                // Any failure here or below is caught and mapped to a status code, and the finally
                // block disposes whatever image was loaded.
                image = System.Drawing.Image.FromFile(filePath);
                // 印刷データのGammaを変換する。Imageから、gammaを求められないとのこと
                if (TiifUse != 0)
                {
                    try
                    {
                        // SetResolution copies the source dpi onto the new bitmap, so the size and
                        // resolution calculations below see the file's values rather than the
                        // copy's.
                        Bitmap storeBitmap = new Bitmap(image);
                        storeBitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                        // Disposing the original releases the file that Image.FromFile keeps open;
                        // from here on, image refers to the copy, which the finally block
                        // disposes. If the copy fails, the original stays in use.
                        if (image != null)
                            image.Dispose();
                        image = (System.Drawing.Image)storeBitmap;
                    }
                    catch (Exception)
                    {
                        // 読み込んだ画像がGif形式だと、gammaを変換できないので、Try-Catchでエラーハンドリング。
                    }
                }
                int sig = 1;
                // Both resolutions are rounded through ToHalfAdjust, and a zero result falls back
                // to 96, so none of the divisions below divide by zero.
                double hRes = DoubleExtensions.ToHalfAdjust(image.HorizontalResolution, sig);
                double vRes = DoubleExtensions.ToHalfAdjust(image.VerticalResolution, sig);

                if (hRes == 0)
                {
                    hRes = 96;
                }
                if (vRes == 0)
                {
                    vRes = 96;
                }
                this.pixelSize = image.Width.ToString() + "x" + image.Height.ToString();
                // Only the horizontal resolution is reported, truncated to an int.
                this.resolution = (int)hRes;
                // Pixels divided by dpi give inches, and times 2.54 give centimetres; for example,
                // 3000 px at 300 dpi is 10 in, or 25.4 cm. These values are only written to the
                // trace log.
                double width = image.Width * 2.54 / hRes;
                double height = image.Height * 2.54 / vRes;

                if (Logger.EnableTraceLog)
                {
                    TextLoggingFormat log = new TextLoggingFormat();

                    Logger.WriteLine(log.DetailsFormat("File Type", Path.GetExtension(filePath)));
                    Logger.WriteLine(log.DetailsFormat("Witdh(cm)", width.ToString()));
                    Logger.WriteLine(log.DetailsFormat("Height(cm)", height.ToString()));
                    Logger.WriteLine(log.DetailsFormat("h Resolution", hRes.ToString()));
                    Logger.WriteLine(log.DetailsFormat("v Resolution", vRes.ToString()));
                }
                // Cancellation is checked after the file is decoded and before any output starts;
                // the finally block still disposes the image on this path.
                if (this.mainModel.IsOpenFileCancel)
                {
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceld");
                    }
                    return (int)DirectPrintResultStatus.CANCEL;
                }

                if (Logger.EnableTraceLog)
                {
                    TextLoggingFormat log = new TextLoggingFormat();
                    Logger.WriteLine(log.DetailsFormat("PrintMethod", "PD"));
                }

                return this.PrintByPrintDocument(image);
            }
            catch (Exception e)
            {
                return this.ConvertToDirectReadError(e);
            }
            finally
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
                if (Logger.EnableTraceLog)
                {
                    TextLoggingFormat log = new TextLoggingFormat();
                    Logger.WriteLineBeginEnd("***** Image File Direct End *****");
                }
            }
        }

        /// <summary>
        /// 終了。
        /// </summary>
        public override void Close()
        {
        }
        #region Base D.Print.
        protected override string GetApplicationID()
        {
            return "IM";
        }
        public override string GetDocumentName()
        {
            // The document name comes from the base helper, built from the file name with no page
            // range.
            return this.GetDocumentNameOfDirectPrint(false, 0, 0, this.GetFileName());
        }
        #endregion Base D.Print.
        /// <summary>
        /// Runs the action on a new STA thread, which WPF document and print objects need. The task
        /// completes with the action's exception, so a caller that waits on it gets an
        /// AggregateException, which ConvertToDirectReadError unwraps.
        /// </summary>
        private static Task STATaskRun(Action func)
        {
            var tcs = new TaskCompletionSource<object>();
            var thread =
                new Thread(
                    () =>
                    {
                        try
                        {
                            func();
                            tcs.SetResult(null);
                        }
                        catch (Exception e)
                        {
                            tcs.SetException(e);
                        }
                    });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }
        /// <summary>
        /// Works in hundredths of an inch (pixels / dpi * 100; for example, 600 px at 300 dpi gives
        /// 200). An undersized page is scaled up by the larger of the two ratios so both sides
        /// reach the minimum, and an oversized one is scaled down by the smaller ratio so both fit.
        /// Both scalings keep the aspect ratio, and the maximum clamp runs last, so it wins when
        /// the limits conflict.
        /// </summary>
        private Size FixedPageSize(double pixWidth, double pixHeight, double hResolution, double vResolution)
        {
            var bFix = false;

            double width = pixWidth / hResolution * 100d;
            double height = pixHeight / vResolution * 100d;

            if (width < PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_WIDTH || height < PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_HEIGHT)
            {
                var rW = PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_WIDTH / width;
                var rH = PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_HEIGHT / height;
                var r = Math.Max(rW, rH);
                width = width * r;
                height = height * r;
                bFix = true;
            }
            if (width > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH || height > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT)
            {
                var rW = PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH / width;
                var rH = PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT / height;
                var r = Math.Min(rW, rH);
                width = width * r;
                height = height * r;
                bFix = true;
            }

            var adjustedwidth = pixWidth;
            var adjustedheight = pixHeight;

            // Without a clamp the original pixel counts are returned unchanged; otherwise the
            // clamped hundredths are turned back into pixels at the same dpi.
            if (bFix)
            {
                adjustedwidth = width * hResolution / 100d;
                adjustedheight = height * vResolution / 100d;
            }

            return new Size(adjustedwidth, adjustedheight);
        }

        /// <summary>
        /// Uniform stretch keeps the aspect ratio, and the clip stops the image from drawing past
        /// its own width and height.
        /// </summary>
        private Image CreateImage(ImageSource imageSource, double width, double height, Transform transform)
        {
            return new Image
            {
                Width = width,
                Height = height,
                Source = imageSource,
                Clip = new RectangleGeometry(new Rect(new Size(width, height))),
                RenderTransform = transform,
                Margin = new Thickness(0),
                Stretch = Stretch.Uniform,
            };
        }
        /// <summary>
        /// The page takes the image's size and places the image at its origin, so the image fills
        /// the page with no margin.
        /// </summary>
        private FixedPage CreateFixedPage(Image image)
        {
            FixedPage ret = new FixedPage();

            FixedPage.SetLeft(image, 0);
            FixedPage.SetTop(image, 0);
            ret.Width = image.Width;
            ret.Height = image.Height;
            ret.Children.Add(image);
            return ret;
        }
        private int PrintByPrintDocument(System.Drawing.Image imgData)
        {
            int sig = 1;
            double hRes = DoubleExtensions.ToHalfAdjust(imgData.HorizontalResolution, sig);
            double vRes = DoubleExtensions.ToHalfAdjust(imgData.VerticalResolution, sig);

            if (hRes == 0)
            {
                hRes = 96;
            }
            if (vRes == 0)
            {
                vRes = 96;
            }

            // PaperSize uses hundredths of an inch; for example, 2480 x 3508 px at 300 dpi gives
            // 826.67 and 1169.33, rounded to 827 x 1169.
            int PaperWidth = (int)Math.Round(imgData.Width / hRes * 100d);
            int PaperHeight = (int)Math.Round(imgData.Height / vRes * 100d);
            double width = imgData.Width * 2.54 / hRes;
            double height = imgData.Height * 2.54 / vRes;
            // The shorter side in centimetres decides whether the image counts as small.
            double minBorder = Math.Min(width, height);

            // When the shorter side is below the threshold, both paper sides are multiplied by the
            // same ratio and rounded up, so the shorter side reaches the threshold and the aspect
            // ratio is kept.
            if (minBorder < DirectThresholdDefine.THRESHOLD_FOR_CHANGE_PRINT_METHOD)
            {
                double thresholdRatio = (DirectThresholdDefine.THRESHOLD_FOR_CHANGE_PRINT_METHOD / minBorder);
                PaperWidth = (int)(PaperWidth * thresholdRatio).ToRoundUp();
                PaperHeight = (int)(PaperHeight * thresholdRatio).ToRoundUp();
            }

            // An oversized paper is shrunk by the smaller of the two limit ratios. The int cast
            // truncates, so a side can end one unit under the limit.
            if (PaperWidth > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH || PaperHeight > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT)
            {
                var fWidth = PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH / (double)PaperWidth;
                var fHeight = PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT / (double)PaperHeight;
                var f = Math.Min(fWidth, fHeight);
                PaperWidth = (int)(PaperWidth * f);
                PaperHeight = (int)(PaperHeight * f);
            }
            PrinterResolution prinRes = new PrinterResolution();
            prinRes.Kind = PrinterResolutionKind.Custom;

            int iHorizontalRes = (int)Math.Round(hRes);
            int iVerticalRes = (int)Math.Round(vRes);

            // 300 dpi is used on a 32-bit OS or process, or when both rounded resolutions are at
            // most 300; otherwise 600. For example, a 72 dpi image gets 300, and a 350 dpi image
            // in a 64-bit process gets 600.
            if (Environment.Is64BitOperatingSystem == false || Environment.Is64BitProcess == false
                || (iHorizontalRes <= DirectPrintResolutionDefine.RESOLUTION300 && iVerticalRes <= DirectPrintResolutionDefine.RESOLUTION300))
            {
                prinRes.X = DirectPrintResolutionDefine.RESOLUTION300;
                prinRes.Y = DirectPrintResolutionDefine.RESOLUTION300;
            }
            else
            {
                prinRes.X = DirectPrintResolutionDefine.RESOLUTION600;
                prinRes.Y = DirectPrintResolutionDefine.RESOLUTION600;
            }

            PrintDocument printDoc = new PrintDocument();

            printDoc.PrinterSettings.PrinterName = this.VirtualDriverFriendlyName;
            // StandardPrintController prints without the status dialog that PrintDocument shows by
            // default.
            printDoc.PrintController = new StandardPrintController();
            printDoc.DocumentName = this.GetDocumentName();
            printDoc.DefaultPageSettings.Landscape = false;
            printDoc.DefaultPageSettings.PrinterResolution = prinRes;

            // When the helper returns a file name, the job is written to that file instead of
            // being sent to the printer.
            string strFileName = this.GetPrintFileNameOfDirectPrint(false, 0, 0, 0, false);
            if (strFileName != null)
            {
                printDoc.PrinterSettings.PrintToFile = true;
                printDoc.PrinterSettings.PrintFileName = strFileName;
            }

            // DMPAPER_USER marks a user-defined paper, sized to the computed hundredths of an
            // inch, with zero margins, so the image can cover the whole sheet.
            printDoc.DefaultPageSettings.PaperSize = new PaperSize {RawKind = PrintDocumentDefine.DMPAPER_USER, Width = PaperWidth, Height = PaperHeight};
            printDoc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);

            // The whole image is stretched onto the full paper in the page's default
            // hundredth-inch units, and HasMorePages is false, so exactly one page is printed.
            // imgData must stay undisposed until Print returns; the caller's finally block keeps
            // this order.
            printDoc.PrintPage += (sender, e) =>
                                  {
                                      e.Graphics.DrawImage(imgData, 0, 0, PaperWidth, PaperHeight);
                                      e.HasMorePages = false;
                                  };

            try
            {
                // Print runs the PrintPage handler before it returns; its exceptions are mapped to
                // a status code here.
                printDoc.Print();
            }
            catch (Exception e)
            {
                return this.ConvertToDirectReadError(e);
            }

            return 0;
        }

        private int PrintByFixedDocument()
        {
            try
            {
                STATaskRun((Action)(() =>
                {
                    BitmapImage bitmapimage = null;
                    // The bytes are read into memory so that the file is not held open; the OnLoad
                    // cache decodes during EndInit, so the stream can be disposed as soon as the
                    // block ends.
                    using (var memoryStream = new StreamWrapper(new MemoryStream(File.ReadAllBytes(this.filePath))))
                    {
                        bitmapimage = new BitmapImage();
                        // A decode failure is rethrown, so it ends the thread's action and reaches
                        // the waiting caller as a faulted task.
                        bitmapimage.DecodeFailed += ((s, e) => { throw e.ErrorException; });
                        bitmapimage.BeginInit();
                        bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapimage.StreamSource = memoryStream;
                        bitmapimage.EndInit();
                        // Freezing makes the bitmap read-only.
                        bitmapimage.Freeze();
                    }

                    int sig = 1;
                    double hRes = DoubleExtensions.ToHalfAdjust(bitmapimage.DpiX, sig);
                    double vRes = DoubleExtensions.ToHalfAdjust(bitmapimage.DpiY, sig);

                    if (hRes == 0)
                    {
                        hRes = 96;
                    }
                    if (vRes == 0)
                    {
                        vRes = 96;
                    }

                    var size = this.FixedPageSize(bitmapimage.PixelWidth, bitmapimage.PixelHeight, hRes, vRes);
                    // Pixels are turned into 96-per-inch WPF units; for example, 600 px at 300 dpi
                    // becomes 192, or 2 inches.
                    var fixedsize = new Size(size.Width * 96d / hRes, size.Height * 96d / vRes);

                    // The same size in micrometres is what the custom media-size ticket receives.
                    var width = (int)SizeUnitConvertUtil.ConvertFromPixel(fixedsize.Width, SizeUnitTypes.Micrometer);
                    var height = (int)SizeUnitConvertUtil.ConvertFromPixel(fixedsize.Height, SizeUnitTypes.Micrometer);

                    var transform = new ScaleTransform();
                    var image = this.CreateImage(bitmapimage, fixedsize.Width, fixedsize.Height, transform);

                    var fixedPage = this.CreateFixedPage(image);

                    var printQueue = GetVirtualDriverQueue();

                    var printTicket = printQueue.UserPrintTicket;
                    printTicket.PageOrientation = PageOrientation.Portrait;

                    var customTicket = CreatePrintTicketForCustomMediaSize(printTicket, width, height);

                    // The user's default ticket, set to portrait, is merged with the custom size,
                    // and the validated result is applied to the document, the sequence and the
                    // job.
                    var finalPrintTicket = printQueue.MergeAndValidatePrintTicket(printTicket, customTicket).ValidatedPrintTicket;

                    var pageContent = new PageContent();
                    ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);

                    var fixedDocument = new FixedDocument();
                    fixedDocument.Pages.Add(pageContent);
                    fixedDocument.PrintTicket = finalPrintTicket;

                    var fixedDocSeq = new FixedDocumentSequence();
                    fixedDocSeq.PrintTicket = finalPrintTicket;

                    var dr = new DocumentReference();
                    dr.BeginInit();
                    dr.SetDocument(fixedDocument);
                    dr.EndInit();

                    ((System.Windows.Markup.IAddChild)fixedDocSeq).AddChild(dr);

                    var script = printQueue.CurrentJobSettings;
                    script.CurrentPrintTicket = finalPrintTicket;
                    script.Description = this.GetDocumentName();
                    // The write is synchronous, so the outer Wait returns only after the job has
                    // been handed to the queue or has failed.
                    PrintQueue.CreateXpsDocumentWriter(printQueue).Write(fixedDocSeq, finalPrintTicket);
                })).Wait();
            }
            catch (Exception err)
            {
                return this.ConvertToDirectReadError(err);
            }

            return 0;
        }

        /// <summary>
        /// Maps an exception to a DirectPrintResultStatus value. For an AggregateException, each
        /// inner exception is mapped in turn, and the first result that is not OK is returned; when
        /// all are OK, or there are none, the result is OK. Checking the HResult as well as the
        /// type also catches errors that arrive wrapped as COM exceptions.
        /// </summary>
        private int ConvertToDirectReadError(Exception e)
        {
            if (e is AggregateException)
            {
                foreach (var err in ((AggregateException)e).InnerExceptions)
                {
                    int engineErr = this.ConvertToDirectReadError(err);
                    if (engineErr != (int)DirectPrintResultStatus.OK)
                    {
                        return engineErr;
                    }
                }
                return (int)DirectPrintResultStatus.OK;
            }
            if (e is Win32Exception)
            {
                // A Win32Exception with native code 0 is treated as success; any other Win32 code
                // falls through to INTERNAL_ERROR.
                if (((Win32Exception)e).NativeErrorCode == 0)
                {
                    return (int)DirectPrintResultStatus.OK;
                }
            }
            else if (e is OutOfMemoryException
                || e.HResult == unchecked((int)0x8007000E)) // E_OUTOFMEMORY
            {
                return (int)DirectPrintResultStatus.OUT_OF_MEMORY;
            }
            else if (e is OverflowException
                || e.HResult == unchecked((int)0x80131516)) // COR_E_OVERFLOW
            {
                return (int)DirectPrintResultStatus.UNSUPPORTED_DATA_ON_APPLICATION;
            }
            return (int)DirectPrintResultStatus.INTERNAL_ERROR;
        }

        public override string GetDocumentSize()
        {
            // This holds the "width x height" pixel text set by Print; it is null until Print has
            // loaded an image.
            return this.pixelSize;
        }

        public override int GetPageNum()
        {
            // Always 0 for this image printer.
            return 0;
        }

        public override int GetResolution()
        {
            // This is the rounded horizontal dpi recorded by Print; it is 0 until Print has run.
            return this.resolution;
        }
    }
}
