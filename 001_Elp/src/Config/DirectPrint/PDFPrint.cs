/*
 * Renders a PDF to temporary TIFF files with CPRapiWrapper and prints them on the virtual driver
 * queue through System.Drawing printing. Print checks the file header, reads the page count and
 * page sizes, and then picks one of two paths: a single job for all pages, or one job per page. On
 * both paths two tasks run at once. CreateAllPageTiff renders pages, and its callbacks report each
 * file path and each finished page into the shared tiffCreateEvent. The print task waits on that
 * same object for each page, then loads, prints and deletes the file. Either task that fails calls
 * Cancel on tiffCreateEvent so the other stops, and the TIFF input directory is emptied when the
 * path ends.
 */
using Elp.Log;
using Elp.Log.LogginFormat;
using Elp.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Threading;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;
using PageOrientation = System.Printing.PageOrientation;
using Elp.Defines;

namespace Elp.Config.DirectPrint
{
    /// <summary>
    /// Keeps per-print state in fields: DocumentName is read by the print routines when they create
    /// a job, PageNum and PdfSize are reported back through GetPageNum and GetDocumentSize, and
    /// tiffCreateEvent is the hand-off object between the rendering callbacks and the printing
    /// loop, replaced on every print path.
    /// </summary>
    internal class PDFPrint : DirectPrintBase
    {
        /// <summary>
        /// ドキュメント名
        /// </summary>
        private string DocumentName;

        /// <summary>
        /// PDFサイズ情報(WxH cm)
        /// </summary>
        private string PdfSize;

        /// <summary>
        /// 印刷対象ページ数
        /// </summary>
        private int PageNum;

        /// <summary>
        /// Tiff生成通知イベント
        /// </summary>
        private TiffCreateEvent tiffCreateEvent;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mainModel">MainModelクラスのオブジェクト</param>
        public PDFPrint(MainModel mainModel) :
            base(mainModel)
        {
        }

        /// <summary>
        /// 初期化処理。初期化完了後、Open()が呼び出されます。
        /// </summary>
        /// <returns>実行結果を返す（0=成功、0以外=失敗）</returns>
        public override int Initialize()
        {
            // No setup is needed here; the file is examined only when Print runs.
            return CPRError.SUCCESS;
        }

        /// <summary>
        /// 終了処理。終了処理完了後、プロセス終了します。
        /// </summary>
        /// <returns>実行結果を返す（0=成功、0以外=失敗）</returns>
        public override int ShutDown()
        {
            return CPRError.SUCCESS;
        }

        /// <summary>
        /// ファイルオープン要求メソッド
        /// <param name="filePath">引数：対象となるファイルのフルパス</param>
        /// </summary>
        /// <returns>実行結果を返す（0=成功、0以外=失敗）</returns>
        public override int Open(string filePath)
        {
            // Only the path is recorded. A missing or non-PDF file is not detected until Print,
            // where IsPdfFile returns false and Print returns 4.
            this.filePath = filePath;
            return CPRError.SUCCESS;
        }

        /// <summary>
        /// 印刷実行メソッド
        /// </summary>
        /// <returns>実行結果を返す（0=成功、0以外=失敗）</returns>
        public override int Print()
        {
            if (Logger.EnableTraceLog)
            {
                var loggingFormat = new TextLoggingFormat();
                Logger.WriteLineBeginEnd("***** PDF Direct Start *****");
            }

            // The header check runs before any native call. IsPdfFile turns every I/O error into
            // false, so an unreadable file also ends here with 4 and not with an exception.
            if (!IsPdfFile(this.filePath))
            {
                return 4;
            }

            try
            {
                // Stored in the field because GetPageNum reports it later; a zero or negative
                // count ends the print with 3 before any size data is read.
                PageNum = CPRapiWrapper.GetPageNumber(this.filePath);

                if (PageNum <= 0)
                {
                    return 3;
                }

                PDFInfo.PDFSizeInfo[] sizeList;

                // sizeList is indexed from 0 to PageNum-1 in the loop below, so the size call is
                // expected to return one entry per page.
                int result = CPRapiWrapper.GetPageSize(this.filePath, out sizeList);
                if (result != CPRapiErrorDefine.SUCCESS)
                {
                    return 3;
                }

                // PdfSize describes only the first page: each side in inches is multiplied by
                // CentemeterOfInch and by 10, then rounded away from zero. For example, with a
                // factor of 2.54, a page of 8.27 by 11.69 inches gives 210.058 and 296.926, which
                // become the string "210x297".
                if (0 != PageNum)
                {
                    //PDFサイズ情報を設定
                    double width = Math.Round(sizeList[0].widthInch * CentemeterOfInch * 10, MidpointRounding.AwayFromZero);
                    double height = Math.Round(sizeList[0].heightInch * CentemeterOfInch * 10, MidpointRounding.AwayFromZero);
                    PdfSize = width + "x" + height;
                }

                // サイズ確認
                bool pageByPageHit = false;
                // Three flags decide the print path. A page whose side is under the threshold
                // forces page-by-page at once. Oversize pages or mixed sizes alone do not, but
                // both together do.
                bool NotSamePageSize = false;
                bool isOverSizeOveride = false;
                // Trace for pages A (oversize) then B (a different, normal size): at i=0 only
                // isOverSizeOveride is set, at i=1 NotSamePageSize is set too, so the check below
                // switches to page-by-page. A document whose pages are all oversize and the same
                // size stays on the all-pages path, where PrintAllPages scales it down.
                for (int i = 0; i < PageNum; i++)
                {
                    // Sizes here are compared in centimetres after multiplying by
                    // CentemeterOfInch. Because the oversize test is an else-if, a page that is
                    // too small is never tested for oversize, but it breaks out anyway.
                    if (sizeList[i].widthInch * CentemeterOfInch < DirectThresholdDefine.THRESHOLD_FOR_CHANGE_PRINT_METHOD
                        || sizeList[i].heightInch * CentemeterOfInch < DirectThresholdDefine.THRESHOLD_FOR_CHANGE_PRINT_METHOD)
                    {
                        pageByPageHit = true;
                        break;
                    }
                    else if (sizeList[i].widthInch > PrintDefines.IMAGE_PRINT_MAX_PAPER_INCHSIZE_WIDTH_PDF
                        || sizeList[i].heightInch > PrintDefines.IMAGE_PRINT_MAX_PAPER_INCHSIZE_HEIGHT_PDF)
                    {
                        isOverSizeOveride = true;
                    }

                    // Every page is compared with page 0 with a tolerance of 0.00001 inch, so
                    // rounding noise in the reported sizes does not count as a different size;
                    // page 0 always matches itself.
                    if (!sizeList[0].widthInch.SafeEquals(sizeList[i].widthInch, 0.00001) || !sizeList[0].heightInch.SafeEquals(sizeList[i].heightInch, 0.00001))
                    {
                        NotSamePageSize = true;
                    }

                    // Both flags stay set once raised, so this can fire on a later page than the
                    // one that set the first flag.
                    if (isOverSizeOveride & NotSamePageSize)
                    {
                        pageByPageHit = true;
                        break;
                    }
                }

                if (pageByPageHit)
                {
                    result = PrintPageByPage(this.filePath, PageNum, sizeList);
                }
                else
                {
                    result = PrintAllPages(this.filePath, PageNum, sizeList);
                }

                // Forces a collection after the large page images of a print have been released,
                // before control returns to the caller.
                GC.Collect();

                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including AggregateException from the worker tasks, is mapped to
                // a numeric result code and not rethrown.
                return ConvertToDirectReadError(ex);
            }
            finally
            {
                if (Logger.EnableTraceLog)
                {
                    var loggingFormat = new TextLoggingFormat();
                    Logger.WriteLineBeginEnd("***** PDF Direct End *****");
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Close()
        {
        }

        ///<summary>
        /// アプリケーションID
        /// </summary>
        protected override string GetApplicationID()
        {
            // The fixed application ID "PD" is also written to the trace log as the print method
            // in PrintAllPages and in the page-by-page loop.
            return "PD";
        }

        ///<summary>
        /// ドキュメント名
        /// </summary>
        public override string GetDocumentName()
        {
            // The whole-file name passes CommandValueFixZero for width and height, unlike the
            // per-page overloads below, which pass real sizes for oversize pages.
            return GetDocumentNameOfDirectPrint(false, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, GetFileName());
        }

        ///<summary>
        /// ドキュメント名
        /// </summary>
        public string GetDocumentName(int fileCount, int countDigit, int pageNum, PDFInfo.PDFSizeInfo[] sizeList)
        {
            // Width and height stay 0 unless the page exceeds the PDF maximum inch size. In that
            // case each side is multiplied by CentemeterOfInch and 100 and rounded, and the result
            // is passed into the name.
            int width = 0;
            int height = 0;
            // The Length guard keeps a fileCount past the end of sizeList from throwing; such a
            // page simply gets zero sizes.
            if (sizeList.Length > fileCount)
            {
                if (sizeList[fileCount].widthInch > PrintDefines.IMAGE_PRINT_MAX_PAPER_INCHSIZE_WIDTH_PDF
                    || sizeList[fileCount].heightInch > PrintDefines.IMAGE_PRINT_MAX_PAPER_INCHSIZE_HEIGHT_PDF)
                {
                    width = (int)Math.Round(sizeList[fileCount].widthInch * CentemeterOfInch * 100);
                    height = (int)Math.Round(sizeList[fileCount].heightInch * CentemeterOfInch * 100);
                }
            }

            // A single-page document keeps the plain file name without a numeric suffix.
            if (pageNum == 1)
            {
                return GetDocumentNameOfDirectPrint(false, width, height, GetFileName());
            }

            // fileCount arrives 0-based and is made 1-based for the suffix, zero-padded to
            // countDigit digits. For example, fileCount 4 with countDigit 3 gives "_005".
            fileCount++;
            var printFileName = GetFileName() + "_" + fileCount.ToString("D" + countDigit);
            return GetDocumentNameOfDirectPrint(false, width, height, printFileName);
        }


        ///<summary>
        /// ドキュメント名
        /// </summary>
        public string GetDocumentName(PDFInfo.PDFSizeInfo sizeinfo)
        {
            // Used on the all-pages path, where one name describes the whole job from a single
            // size, that of the first page.
            int width = 0;
            int height = 0;

            // Same oversize rule and scaling as the per-page overload, so both paths encode sizes
            // the same way in the name.
            if (sizeinfo.widthInch > PrintDefines.IMAGE_PRINT_MAX_PAPER_INCHSIZE_WIDTH_PDF
                || sizeinfo.heightInch > PrintDefines.IMAGE_PRINT_MAX_PAPER_INCHSIZE_HEIGHT_PDF)
            {
                width = (int)Math.Round(sizeinfo.widthInch * CentemeterOfInch * 100);
                height = (int)Math.Round(sizeinfo.heightInch * CentemeterOfInch * 100);
            }

            return GetDocumentNameOfDirectPrint(false, width, height, GetFileName());
        }

        /// <summary>
        /// PDFのサイズを取得
        /// </summary>
        public override string GetDocumentSize()
        {
            return PdfSize;
        }

        /// <summary>
        /// 印刷対象ページ数の取得
        /// </summary>
        public override int GetPageNum()
        {
            return PageNum;
        }

        public override int GetResolution()
        {
            // Returns 0 because the render resolution is chosen per page size through the overload
            // that takes a PDFSizeInfo.
            return 0;
        }

        public int GetResolution(PDFInfo.PDFSizeInfo sizeInfo)
        {
            // Clamps the memory-based resolution. A value below the architecture minimum is raised
            // to that minimum, and a value from the minimum up to 300 is kept. Above 300 the
            // result is fixed at 300 when the page area is over the architecture threshold,
            // otherwise at 600. For example, a computed 450 on a small page becomes 600, while 250
            // stays 250.
            int ret = CalculateResolution(sizeInfo);
            int minResolution = GetMinResolutionPerArch();

            if (ret < minResolution)
            {
                return minResolution;
            }

            if (ret > PDFPrintDefine.RENDER_RESOLUTION300)
            {
                if (GetPDFArea(sizeInfo) > GetAreaThresholdPerArch())
                {
                    return PDFPrintDefine.RENDER_RESOLUTION300;
                }
                return PDFPrintDefine.RENDER_RESOLUTION600;
            }

            return ret;

        }

        public double GetPDFArea(PDFInfo.PDFSizeInfo pdfSizeInfo)
        {
            // Area in square centimetres using 2.54 cm per inch. For example, 8.27 by 11.69 inches
            // gives about 21.0 by 29.7 cm, or 623.7 cm².
            double width = pdfSizeInfo.widthInch * CentemeterOfInch;
            double height = pdfSizeInfo.heightInch * CentemeterOfInch;

            return (width * height);

        }

        public int GetAreaThresholdPerArch()
        {
            // Both the OS and the process must be 64-bit. A 32-bit process on a 64-bit OS gets the
            // 86 threshold, like the two other per-architecture getters in this class.
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                return PDFPrintDefine.THRESHOLD_PDF_AREA_64ARCH;

            }
            else
            {
                return PDFPrintDefine.THRESHOLD_PDF_AREA_86ARCH;
            }

        }

        private static Task STATaskRun(Action func)
        {
            // Runs func on a new thread set to STA, because the WPF objects built in
            // PrintByFixedDocument need one. The returned task completes when func returns or
            // throws. A caller that Waits on it receives any exception wrapped in an
            // AggregateException, which ConvertToDirectReadError unwraps.
            var tcs = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try
                {
                    func.Invoke();
                    tcs.SetResult(null);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            // The apartment state has to be set before Start; it cannot be changed once the thread
            // is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// 印刷用のページサイズを取得
        /// </summary>
        private Size FixedPageSize(double pixWidth, double pixHeight, double hResolution, double vResolution)
        {
            // Works in hundredths of an inch: pixels divided by dpi times 100. For example, 3000
            // by 1500 pixels at 300 dpi gives 1000 by 500.
            bool updateSize = false;

            // 解像度を反映した用紙サイズを取得する
            // 印刷物のサイズは用紙サイズとイコールになるのでbyte数やget_BitsPerPixelは不要
            double width = pixWidth / hResolution * 100;
            double height = pixHeight / vResolution * 100;

            // 用紙サイズ制限取得
            if (width < PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_WIDTH || height < PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_HEIGHT)
            {
                // Enlarging uses the larger of the two ratios, so both sides reach at least the
                // minimum and the aspect ratio is kept.
                double width_ratio = PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_WIDTH / width;
                double height_ratio = PrintDefines.IMAGE_PRINT_MIN_PAPER_SIZE_HEIGHT / height;
                double ratio = Math.Max(width_ratio, height_ratio);

                width *= ratio;
                height *= ratio;

                updateSize = true;
            }

            // The maximum step runs after the minimum step and shrinks by the smaller ratio. If
            // enlarging pushed a side past the maximum, the maximum wins.
            if (width > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH || height > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT)
            {
                double width_ratio = PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH / width;
                double height_ratio = PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT / height;
                double ratio = Math.Min(width_ratio, height_ratio);

                width *= ratio;
                height *= ratio;
                updateSize = true;
            }

            // The input pixel size is returned unchanged unless a limit applied. Otherwise the
            // adjusted hundredths of an inch are turned back into pixels at the same resolutions.
            double w = pixWidth;
            double h = pixHeight;
            if (updateSize)
            {
                w = width * hResolution / 100;
                h = height * vResolution / 100;
            }
            return new Size(w, h);
        }
        /// <summary>
        /// ImageSourceからImageを生成する
        /// </summary>
        /// <param name="imageSource">Imageのソース</param>
        /// <param name="width">画像の幅(pixel)</param>
        /// <param name="height">画像の高さ(pixel)</param>
        /// <param name="transform">回転の変換</param>
        /// <returns>生成したImage</returns>
        private Image CreateImage(ImageSource imageSource, double width, double height, Transform transform)
        {
            // The image is clipped to its own bounds and scaled with Stretch.Uniform, so the
            // bitmap fills the page rectangle without distortion and draws nothing outside it.
            return new Image
            {
                Width = width,
                Height = height,
                Source = imageSource,
                Clip = new RectangleGeometry(new Rect(new Size(width, height))),
                RenderTransform = transform,
                Margin = new Thickness(0),
                Stretch = Stretch.Uniform
            };
        }

        /// <summary>
        /// Imageから固定サイズページを生成する
        /// </summary>
        /// <param name="image">入れ物となる元Image</param>
        /// <returns>生成した固定サイズページ</returns>
        private FixedPage CreateFixedPage(Image image)
        {
            // The page is given exactly the image's size and the image is placed at the origin, so
            // page and image cover the same area with no margin.
            var page = new FixedPage();
            FixedPage.SetLeft(image, 0);
            FixedPage.SetTop(image, 0);
            page.Width = image.Width;
            page.Height = image.Height;
            page.Children.Add(image);
            return page;
        }

        /// <summary>
        /// XPSで1ページずつ印刷する
        /// </summary>
        /// <param name="bmp">印刷対象ページの画像</param>
        /// <returns>成功か失敗か</returns>
        private int PrintByFixedDocument(Bitmap bmp)
        {
            // imgData is assigned inside the STA lambda; all WPF work for the page happens on that
            // one thread, and the caller blocks on Wait until the job has been written.
            BitmapImage imgData = null;

            try
            {
                STATaskRun(() =>
                {
                    using (var memStream = new StreamWrapper(new MemoryStream()))
                    {
                        // The bitmap is re-encoded as BMP in memory so that the WPF decoder can
                        // read it from the stream.
                        bmp.Save(memStream, System.Drawing.Imaging.ImageFormat.Bmp);

                        imgData = new BitmapImage();
                        // A decode failure is rethrown from the event handler, so it surfaces
                        // through the task instead of leaving an empty image.
                        imgData.DecodeFailed += (s, e) => { throw e.ErrorException; };
                        imgData.BeginInit();
                        // OnLoad decodes the whole image during EndInit, so the stream can be
                        // disposed when the using block ends. Freeze then makes the image
                        // read-only so WPF can use it from other threads.
                        imgData.CacheOption = BitmapCacheOption.OnLoad;
                        imgData.StreamSource = memStream;
                        imgData.EndInit();
                        imgData.Freeze();
                    }

                    var digit = 1;
                    double horizontalResolution = imgData.DpiX.ToHalfAdjust(digit);
                    double vertialResolution = imgData.DpiY.ToHalfAdjust(digit);

                    // If ToHalfAdjust yields 0 for a resolution, 96 is used in its place; without
                    // this the divisions in FixedPageSize would divide by zero.
                    if (horizontalResolution == 0)
                    {
                        horizontalResolution = 96;
                    }

                    if (vertialResolution == 0)
                    {
                        vertialResolution = 96;
                    }

                    var pageSize = FixedPageSize(imgData.PixelWidth, imgData.PixelHeight, horizontalResolution, vertialResolution);

                    // Converts the page pixels to WPF units of 1/96 inch. For example, 3000 pixels
                    // at 300 dpi gives 960 units, which is 10 inches.
                    var fixedPageSize = new Size(pageSize.Width * 96 / horizontalResolution, pageSize.Height * 96 / vertialResolution);
                    // The media size for the custom print ticket comes from ConvertFromPixel with
                    // the micrometre unit, applied to the same 1/96-inch size the page is laid out
                    // in.
                    int mediaWidth = (int)fixedPageSize.Width.ConvertFromPixel(SizeUnitTypes.Micrometer);
                    int mediaHeight = (int)fixedPageSize.Height.ConvertFromPixel(SizeUnitTypes.Micrometer);
                    var transform = new ScaleTransform();
                    var image = CreateImage(imgData, fixedPageSize.Width, fixedPageSize.Height, transform);
                    var page = CreateFixedPage(image);
                    var queue = GetVirtualDriverQueue();
                    PrintTicket ticket = queue.UserPrintTicket;
                    ticket.PageOrientation = PageOrientation.Portrait;
                    // The custom-size ticket is merged with the queue's user ticket and validated,
                    // and the validated result is applied to the document, the sequence and the
                    // write call.
                    PrintTicket customPrintTicket = CreatePrintTicketForCustomMediaSize(ticket, mediaWidth, mediaHeight);
                    PrintTicket sperificPrintTicket = queue.MergeAndValidatePrintTicket(ticket, customPrintTicket).ValidatedPrintTicket;
                    var content = new PageContent();
                    ((IAddChild)content).AddChild(page);
                    var fixedDocument = new FixedDocument();
                    fixedDocument.Pages.Add(content);
                    fixedDocument.PrintTicket = sperificPrintTicket;
                    var fixedDocumentSequence = new FixedDocumentSequence();
                    fixedDocumentSequence.PrintTicket = sperificPrintTicket;
                    // The FixedDocument is wrapped in a DocumentReference so that it can be added
                    // to the FixedDocumentSequence the XPS writer receives.
                    var paginatorDocumentReference = new DocumentReference();
                    paginatorDocumentReference.BeginInit();
                    paginatorDocumentReference.SetDocument(fixedDocument);
                    paginatorDocumentReference.EndInit();
                    ((IAddChild)fixedDocumentSequence).AddChild(paginatorDocumentReference);
                    // The job settings carry the ticket and DocumentName as the job description,
                    // so the job appears under the name set for this page.
                    PrintJobSettings info = queue.CurrentJobSettings;
                    info.CurrentPrintTicket = sperificPrintTicket;
                    info.Description = DocumentName;
                    // The XPS writer writes synchronously on the STA thread, so the job is
                    // submitted before the task completes.
                    PrintQueue.CreateXpsDocumentWriter(queue).Write(fixedDocumentSequence, sperificPrintTicket);
                    return;
                }).Wait();
            }
            catch (Exception ex)
            {
                return ConvertToDirectReadError(ex);
            }


            return CPRError.SUCCESS;
        }

        /// <summary>
        /// Maps exceptions to result codes. An AggregateException is searched recursively, and the
        /// first inner exception that maps to a non-success code decides the result. An empty one,
        /// or one whose inner exceptions all map to success, returns SUCCESS.
        /// </summary>
        private int ConvertToDirectReadError(Exception e)
        {
            if (e is AggregateException)
            {
                foreach (var ex in ((AggregateException)e).InnerExceptions)
                {
                    int result = ConvertToDirectReadError(ex);
                    if (result != CPRError.SUCCESS)
                    {
                        return result;
                    }
                }
                return CPRError.SUCCESS;
            }
            else if (e is Win32Exception)
            {
                // A Win32Exception whose native code equals SUCCESS is not treated as an error.
                // Any other Win32Exception skips the checks below and returns 3.
                if (((Win32Exception)e).NativeErrorCode == CPRError.SUCCESS)
                {
                    return CPRError.SUCCESS;
                }
            }
            else if (e is OutOfMemoryException || e.HResult == -2147024882)
            {
                return 9;
            }
            else if (e is OverflowException || e.HResult == -2146233066)
            {
                return 10;
            }
            return 3;
        }
        public static bool IsPdfFile(string documentPath)
        {
            // Reads PDF_HEADER_MAGIC_NUMBER_SIZE bytes and compares their BitConverter.ToString
            // form, uppercase hex pairs joined by hyphens (bytes 0x01 0xAB give "01-AB"), with the
            // stored header string.
            byte[] buffer = new byte[PDFHeaderDefine.PDF_HEADER_MAGIC_NUMBER_SIZE];

            try
            {
                // A single Read is used. A file shorter than the buffer leaves the rest of the
                // buffer at its initial zeros.
                using (FileStream fs = new FileStream(documentPath, System.IO.FileMode.Open, FileAccess.Read))
                {
                    fs.Read(buffer, 0, buffer.Length);
                    return BitConverter.ToString(buffer) == PDFHeaderDefine.PDF_HEADER_MAGIC_NUMBER;
                }
            }
            catch
            {
                // Every failure to open or read, such as a missing file or a denied access, is
                // reported as not a PDF.
                return false;
            }
        }

        public int CalculateResolution(PDFInfo.PDFSizeInfo pdfSizeInfo)
        {
            long maxBytes = GetMaxBytesPerArch();
            // Chooses the largest dpi where width×dpi by height×dpi pixels at
            // RENDER_BYTES_PER_PIXEL bytes each fit in the byte budget, so dpi =
            // floor(sqrt(maxBytes / w / h / bytesPerPixel)). For example, a budget of
            // 1,000,000,000 bytes, a 10 by 10 inch page and 4 bytes per pixel give
            // floor(sqrt(2,500,000)) = 1581.
            if (pdfSizeInfo.widthInch > 0 && pdfSizeInfo.heightInch > 0)
            {
                return (int)Math.Floor(Math.Sqrt(maxBytes / pdfSizeInfo.widthInch / pdfSizeInfo.heightInch / (PDFPrintDefine.RENDER_BYTES_PER_PIXEL)));
            }
            // A zero or negative side would make the formula meaningless, so such pages fall back
            // to 300.
            return PDFPrintDefine.RENDER_RESOLUTION300;
        }

        public long GetMaxBytesPerArch()
        {
            // Larger process address space allows a larger render budget; the choice follows the
            // same OS-and-process test as GetAreaThresholdPerArch.
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                return PDFPrintDefine.MAX_RENDER_BYTES_64ARCH;

            }
            return PDFPrintDefine.MAX_RENDER_BYTES_86ARCH;
        }

        public int GetMinResolutionPerArch()
        {
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                // The lower resolution bound differs by architecture and is applied in
                // GetResolution even when the memory formula gives less.
                return PDFPrintDefine.MIN_RESOLUTION_64ARCH;
            }
            return PDFPrintDefine.MIN_RESOLUTION_86ARCH;
        }

        public int PrintAllPages(string filePath, int pageNum, PDFInfo.PDFSizeInfo[] sizeInfos)
        {
            try
            {
                // Runs one PrintDocument job for all pages while CreateAllPageTiff renders them in
                // parallel.
                if (Logger.EnableTraceLog)
                {
                    var loggingFormat = new TextLoggingFormat();
                    Logger.WriteLine(loggingFormat.DetailsFormat("PrintMethod", "PD"));
                }

                // A cancel requested before the job starts returns 11, the code every cancel path
                // in this class returns, without creating any files.
                if (mainModel.IsOpenFileCancel)
                {
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceld");
                    }
                    return 11;
                }

                //1ページ目のみだけどPageSize対応
                DocumentName = GetDocumentName(sizeInfos[0]);

                // Paper size in hundredths of an inch. scale stays 0, which means no scaling,
                // unless the first page exceeds the maximum. For example, with a maximum width of
                // 4000, a page of 8000 by 2000 gives width_ratio 0.5, and the height ratio, if
                // larger, is ignored.
                int paperWidth = (int)Math.Round(sizeInfos[0].widthInch * 100);
                int paperHeight = (int)Math.Round(sizeInfos[0].heightInch * 100);
                double scale = 0;

                if (paperWidth > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH || paperHeight > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT)
                {
                    double width_ratio = (double)PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH / paperWidth;
                    double height_ratio = (double)PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT / paperHeight;
                    scale = Math.Min(width_ratio, height_ratio);
                }

                // PrintDocumentクラスのインスタンスを作成する
                using (PrintDocument printDocument = new PrintDocument())
                {
                    // StandardPrintController prints without the progress dialog of the default
                    // controller, so no window appears for the job.
                    printDocument.PrinterSettings.PrinterName = VirtualDriverFriendlyName;
                    printDocument.PrintController = new StandardPrintController();
                    printDocument.DocumentName = DocumentName;
                    printDocument.DefaultPageSettings.Landscape = false;
                    //プリント指定があった場合は、プリント先をプリントファイルに設定
                    string printFileFullPath = GetPrintFileNameOfDirectPrint(false, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, false);
                    // GetPrintFileNameOfDirectPrint returns null when no print file is requested;
                    // otherwise the job is sent to that file instead of the printer.
                    if (printFileFullPath != null)
                    {
                        printDocument.PrinterSettings.PrintToFile = true;
                        printDocument.PrinterSettings.PrintFileName = printFileFullPath;
                    }
                    printDocument.DefaultPageSettings.Margins = new Margins(CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero);
                    // Assigning the field makes the same instance visible to the render callbacks
                    // and to WaitTiffCreated. It must be in place before either task starts, and
                    // the field still holds the disposed object after the using block ends.
                    using (TiffCreateEvent tiffCreateEvent = this.tiffCreateEvent = new TiffCreateEvent(pageNum))
                    {
                        // Each continuation cancels the shared event when its task returns a
                        // non-success code, so the other task stops waiting for pages that will
                        // never come. If a task faults, reading t.Result rethrows, WaitAll throws
                        // an AggregateException, and the catch below maps it.
                        Task<int> createPdfTask = Task.Run(() => { return CreateAllPageTiff(filePath, sizeInfos); })
                            .ContinueWith((t) => { if (t.Result != CPRError.SUCCESS) { tiffCreateEvent.Cancel(); } return t.Result; });
                        Task<int> printPdfTask = Task.Run(() => { return PrintXPSFromVirtualDriverAllPage(pageNum, sizeInfos, scale, printDocument); })
                            .ContinueWith((t) => { if (t.Result != CPRError.SUCCESS) { tiffCreateEvent.Cancel(); } return t.Result; });

                        Task.WaitAll(createPdfTask, printPdfTask);

                        // Cancel is checked first, so a user cancel wins over any error code
                        // either task returned.
                        if (mainModel.IsOpenFileCancel)
                        {
                            if (Logger.EnableTraceLog)
                            {
                                Logger.WriteLineBeginEnd("Canceled");
                            }
                            return 11;
                        }

                        // The TIFF creation result is checked before the print result.
                        // CreateAllPageTiff returns SUCCESS when it stopped because of the print
                        // task, so the print task's own code is what gets reported.
                        if (createPdfTask.Result != CPRError.SUCCESS)
                        {
                            return createPdfTask.Result;
                        }
                        else if (printPdfTask.Result != CPRError.SUCCESS)
                        {
                            return printPdfTask.Result;
                        }

                    }
                }


                return CPRError.SUCCESS;
            }
            catch (Exception ex)
            {
                return ConvertToDirectReadError(ex);
            }
            finally
            {
                // Runs on success, error and cancel alike, so the rendered TIFFs never outlive the
                // print call.
                mainModel.DeleteAllFilesInTheDirectory(TiffDirectoryDifine.TIFF_INPUT_IMAGE_DIRECTORY);
            }
        }

        private int PrintPageByPage(string filePath, int pageNum, PDFInfo.PDFSizeInfo[] sizeInfos)
        {
            try
            {
                // Same two-task layout as PrintAllPages, but without a shared PrintDocument: each
                // page becomes its own job inside PrintXPSFromVirtualDriverPageByPage.
                if (mainModel.IsOpenFileCancel)
                {
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceld");
                    }
                    return 11;
                }

                // The field is replaced here too, so the render callbacks and WaitTiffCreated use
                // the event created for this path.
                using (TiffCreateEvent tiffCreateEvent = this.tiffCreateEvent = new TiffCreateEvent(pageNum))
                {
                    Task<int> createPdfTask = Task.Run(() => { return CreateAllPageTiff(filePath, sizeInfos); })
                                .ContinueWith((t) => { if (t.Result != CPRError.SUCCESS) { tiffCreateEvent.Cancel(); } return t.Result; });

                    Task<int> printPdfTask = Task.Run(() => { return PrintXPSFromVirtualDriverPageByPage(pageNum, sizeInfos); })
                                .ContinueWith((t) => { if (t.Result != CPRError.SUCCESS) { tiffCreateEvent.Cancel(); } return t.Result; });

                    Task.WaitAll(createPdfTask, printPdfTask);

                    if (mainModel.IsOpenFileCancel)
                    {
                        if (Logger.EnableTraceLog)
                        {
                            Logger.WriteLineBeginEnd("Canceled");
                        }
                        return 11;
                    }

                    // As in PrintAllPages, a creator that stopped because the other task failed
                    // returns SUCCESS, so the printing task's error is the one reported.
                    if (createPdfTask.Result != CPRError.SUCCESS)
                    {
                        return createPdfTask.Result;
                    }
                    else if (printPdfTask.Result != CPRError.SUCCESS)
                    {
                        return printPdfTask.Result;
                    }
                }

                return CPRError.SUCCESS;
            }
            catch (Exception ex)
            {
                return ConvertToDirectReadError(ex);
            }
            finally
            {
                // The input directory is always emptied, including pages that were rendered but
                // not yet printed.
                mainModel.DeleteAllFilesInTheDirectory(TiffDirectoryDifine.TIFF_INPUT_IMAGE_DIRECTORY);
            }
        }

        /// <summary>
        /// 全てのページを画像に変換
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private int CreateAllPageTiff(string filePath, PDFInfo.PDFSizeInfo[] sizeInfos)
        {
            int ret = 8;
            try
            {
                // The input directory is created only when it is missing. The user directory is
                // set up first so the nested directory can be created under it.
                if (!Directory.Exists(TiffDirectoryDifine.TIFF_INPUT_IMAGE_DIRECTORY))
                {
                    //初期化
                    FilePathUtil.SafeCreateUserDirectory();

                    //入力ディレクトリ
                    FilePathUtil.CreateDirectoryWithSecurity(TiffDirectoryDifine.TIFF_INPUT_IMAGE_DIRECTORY, true);
                }

                DateTime dt = DateTime.Now;
                // File names start with "input_" plus a timestamp formatted with the invariant
                // culture. This prefix is passed to the native call as the title.
                string title = string.Format("{0}\\input_{1}"
                                            , TiffDirectoryDifine.TIFF_INPUT_IMAGE_DIRECTORY
                                            , dt.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo));

                // The resolution passed here is derived from the first page. Each page's pixel
                // size is then set separately in UpdateLayoutSetting from that page's own size.
                int resolution = GetResolution(sizeInfos[0]);

                ret = CPRapiWrapper.GetAllPageImageToTiff(
                            filePath,
                            resolution,
                            title,
                            UpdateLayoutSetting,
                            OnCreateTiffStart,
                            OnCreateTiffEnd
                            );

                // On a native failure the cause is sorted out: a user cancel gives 11, a stop
                // caused by the print task gives SUCCESS so that its code wins, and anything else
                // gives 3.
                if (ret != CPRapiErrorDefine.SUCCESS)
                {
                    if (mainModel.IsOpenFileCancel)
                    {
                        return 11;
                    }
                    else if (tiffCreateEvent.IsAnotherTaskFailure)
                    {
                        return CPRError.SUCCESS;
                    }
                    return 3;
                }

                ret = CPRError.SUCCESS;
            }
            catch (Exception ex)
            {
                // Exceptions here are mapped to result codes, and the continuation in the caller
                // then cancels the print side.
                if (Logger.EnableTraceLog)
                {
                    Logger.WriteLineBeginEnd("Canceled(Exception int CreateAllPageTiff())");
                }
                return ConvertToDirectReadError(ex);
            }

            return ret;
        }

        /// <summary>
        /// 全てのページを印刷 
        /// </summary>
        /// <returns></returns>
        private int PrintXPSFromVirtualDriverAllPage(int pageNum, PDFInfo.PDFSizeInfo[] sizeInfos, double scale, PrintDocument printDocument)
        {
            // targetPage, imgData, paperWidth, paperHeight and ret are captured by both handlers.
            // QueryPageSettings runs before each PrintPage, waits for the next TIFF, loads it and
            // sets the paper; PrintPage then draws, disposes and deletes it. ret holds the last
            // value written by either handler and is what this method returns.
            NotifyPrintProgress(0, 0);
            int targetPage = 0;
            int paperWidth = 0;
            int paperHeight = 0;
            System.Drawing.Image imgData = null;
            int ret = 8;

            // QueryPageSettingsイベントハンドラ メソッド
            printDocument.QueryPageSettings += ((sender, e) =>
            {
                try
                {
                    // Setting e.Cancel stops the whole job. ret records why, because Print itself
                    // does not return a status.
                    if (mainModel.IsOpenFileCancel)
                    {
                        e.Cancel = true;
                        ret = 11;
                        return;
                    }

                    NotifyPrintProgress(targetPage, pageNum);
                    // targetPage is still 0-based here: for the first page WaitTiffCreated(0)
                    // waits for page 1, which is the file loaded just below after the increment.
                    ret = WaitTiffCreated(targetPage);
                    if (ret == TiffWaitDefine.CANCELED)
                    {
                        e.Cancel = true;
                        ret = 11;
                        return;
                    }
                    else if (ret == TiffWaitDefine.TIMEOUT)
                    {
                        e.Cancel = true;
                        ret = 8;
                        return;
                    }
                    else if (ret == TiffWaitDefine.TIFF_CREATE_FAILURE)
                    {
                        e.Cancel = true;
                        ret = CPRError.SUCCESS;
                        return;
                    }


                    //印刷！

                    imgData = System.Drawing.Image.FromFile(tiffCreateEvent.GetFilePath(++targetPage));

                    var digit = 1;
                    double horizontalResolution = imgData.HorizontalResolution.ToHalfAdjust(digit);
                    double vertialResolution = imgData.VerticalResolution.ToHalfAdjust(digit);

                    if (horizontalResolution == 0)
                    {
                        horizontalResolution = 96;
                    }

                    if (vertialResolution == 0)
                    {
                        vertialResolution = 96;
                    }
                    // Paper size in hundredths of an inch from pixels and dpi. For example, 2480
                    // pixels at 300 dpi gives 826.67, rounded to 827.
                    paperWidth = (int)Math.Round(imgData.Width / horizontalResolution * 100);
                    paperHeight = (int)Math.Round(imgData.Height / vertialResolution * 100);

                    // The first page's scale is applied to every page and the result truncated; a
                    // page smaller than the first is shrunk by the same factor.
                    if (scale != 0)
                    {
                        paperWidth = (int)(paperWidth * scale);
                        paperHeight = (int)(paperHeight * scale);
                    }

                    // 通常用紙サイズと異なるカスタムサイズをPrintDocumentクラスに設定
                    e.PageSettings.PaperSize = new PaperSize
                    {
                        RawKind = PrintDocumentDefine.DMPAPER_USER,
                        Width = paperWidth,
                        Height = paperHeight
                    };

                    var resolution = new PrinterResolution();
                    resolution.Kind = PrinterResolutionKind.Custom;

                    int horizontalResolutionInt32 = (int)Math.Round(horizontalResolution);
                    int verticalResolutionInt32 = (int)Math.Round(vertialResolution);
                    // The printer resolution is 300 only when both image resolutions round to 300
                    // or less; otherwise 600. For example, 200 by 200 gives 300, while 300 by 301
                    // gives 600.
                    if (horizontalResolutionInt32 <= DirectPrintResolutionDefine.RESOLUTION300
                        && verticalResolutionInt32 <= DirectPrintResolutionDefine.RESOLUTION300)
                    {
                        resolution.X = DirectPrintResolutionDefine.RESOLUTION300;
                        resolution.Y = DirectPrintResolutionDefine.RESOLUTION300;
                    }
                    else
                    {
                        resolution.X = DirectPrintResolutionDefine.RESOLUTION600;
                        resolution.Y = DirectPrintResolutionDefine.RESOLUTION600;
                    }

                    e.PageSettings.PrinterResolution = resolution;
                }    // QueryPageSettingsのメソッドブロック部の「}」
                catch (Exception ex)
                {
                    ret = ConvertToDirectReadError(ex);
                    e.Cancel = true;
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceled(Exception in QueryPageSettings())");
                    }
                }
            });

            // PrintPageイベントハンドラ メソッド
            printDocument.PrintPage += ((sender, e) =>
            {
                try
                {
                    // The cancel check is repeated here because cancel may arrive between
                    // QueryPageSettings and PrintPage.
                    if (mainModel.IsOpenFileCancel)
                    {
                        e.Cancel = true;
                        ret = 11;
                        return;
                    }

                    // imgData is null when QueryPageSettings failed to load the page without
                    // cancelling, so the job is stopped with 8.
                    if (imgData == null)
                    {
                        //エラー
                        e.Cancel = true;
                        ret = 8;
                        return;
                    }

                    // 印刷対象ページ分印刷を行う

                    // 2) 印刷を行うメソッド
                    // Graphicsオブジェクト、X座標、Y座標、Width(余白を含む用紙の幅)、Height(余白を含む用紙の高さ)
                    e.Graphics.DrawImage(imgData, 0, 0, paperWidth, paperHeight);

                    //1ページを印字終えたら破棄
                    imgData.Dispose();
                    // Image.FromFile keeps the file locked until disposal, so the image must be
                    // disposed before the TIFF can be deleted.
                    imgData = null;
                    System.IO.File.Delete(tiffCreateEvent.GetFilePath(targetPage));

                    //受け渡しページ数よりExeで行う印刷予定ページ数の方が大きい場合は次ページあり
                    e.HasMorePages = targetPage < pageNum;
                    ret = CPRError.SUCCESS;
                }
                catch (Exception ex)
                {
                    ret = ConvertToDirectReadError(ex);
                    e.Cancel = true;
                    if (Logger.EnableTraceLog)
                    {
                        Logger.WriteLineBeginEnd("Canceled(Exception int PrintPage())");
                    }
                }
                finally
                {
                    // The finally releases the image when DrawImage or the delete threw before the
                    // normal disposal.
                    if (imgData != null)
                    {
                        imgData.Dispose();
                        imgData = null;
                    }
                }
            });


            // 印刷
            try
            {
                printDocument.Print();
                // The final progress of pageNum out of pageNum is reported only when the handlers
                // left ret at SUCCESS.
                if (ret == CPRError.SUCCESS)
                {
                    NotifyPrintProgress(pageNum, pageNum);
                }
            }
            catch (Exception ex)
            {
                return ConvertToDirectReadError(ex);
            }
            finally
            {
                // Releases an image that QueryPageSettings loaded but PrintPage never drew, as
                // happens when the job was cancelled in between.
                if (imgData != null)
                {
                    imgData.Dispose();
                    imgData = null;
                }
                //印刷後に用紙コンフリクトするといけないので
                Thread.Sleep(100);
            }

            return ret;
        }

        /// <summary>
        /// 1ページずつ印刷
        /// </summary>
        /// <returns></returns>
        private int PrintXPSFromVirtualDriverPageByPage(int pageNum, PDFInfo.PDFSizeInfo[] sizeList)
        {
            System.Drawing.Image imgData = null;
            try
            {
                int targetPage = 0;
                int ret = 8;
                // The suffix width follows the page count's digit count. For example, 120 pages
                // give a width of 3, so the names run from "_001" to "_120".
                var digit = pageNum.ToString().Length;
                for (int i = 0; i < pageNum; i++)
                {
                    if (mainModel.IsOpenFileCancel)
                    {
                        //ポーリングしてキャンセルチェック
                        return 11;
                    }

                    // DocumentName is set before PrintByPrintDocument reads it, so each page's job
                    // carries its own numbered name and size.
                    DocumentName = GetDocumentName(targetPage, digit, pageNum, sizeList);

                    NotifyPrintProgress(targetPage, pageNum);
                    // As on the all-pages path, a 0-based targetPage waits for the 1-based page
                    // targetPage+1.
                    ret = WaitTiffCreated(targetPage);
                    if (ret == TiffWaitDefine.CANCELED)
                    {
                        return 11;
                    }
                    else if (ret == TiffWaitDefine.TIMEOUT)
                    {
                        return 8;
                    }
                    else if (ret == TiffWaitDefine.TIFF_CREATE_FAILURE)
                    {
                        // A render failure returns SUCCESS here so that CreateAllPageTiff's code
                        // is the one reported.
                        return CPRError.SUCCESS;
                    }

                    //キャンセルされた場合、この処理までにキャンセルをポーリングしていないと
                    //次の印刷を行ってしまうので。。。

                    if (Logger.EnableTraceLog)
                    {
                        var loggingFormat = new TextLoggingFormat();
                        Logger.WriteLine(loggingFormat.DetailsFormat("PrintMethod", "PD"));
                    }

                    //印刷するbitmapを取り出す
                    imgData = System.Drawing.Image.FromFile(tiffCreateEvent.GetFilePath(++targetPage));

                    //印刷
                    ret = PrintByPrintDocument(imgData);
                    //一度のJobで大量のファイルを生成されると困るので印刷した端から削除
                    System.IO.File.Delete(tiffCreateEvent.GetFilePath(targetPage));

                    // The first failed page ends the loop; later pages are not printed.
                    if (ret != CPRError.SUCCESS)
                    {
                        return ret;
                    }
                }

                NotifyPrintProgress(pageNum, pageNum);
                return CPRError.SUCCESS;
            }
            catch (Exception ex)
            {
                return ConvertToDirectReadError(ex);
            }
            finally
            {
                // Releases the image if an exception was thrown before PrintByPrintDocument
                // disposed it.
                if (imgData != null)
                {
                    imgData.Dispose();
                    imgData = null;
                }
            }
        }

        /// <summary>
        /// PrintDocumentで印刷
        /// </summary>
        /// <param name="imgData"></param>
        private int PrintByPrintDocument(System.Drawing.Image imgData)
        {
            var digit = 1;
            // The same resolution rule as the all-pages path: ToHalfAdjust to one digit, with 96
            // in place of 0.
            double horizontalResolution = imgData.HorizontalResolution.ToHalfAdjust(digit);
            double vertialResolution = imgData.VerticalResolution.ToHalfAdjust(digit);

            if (horizontalResolution == 0)
            {
                horizontalResolution = 96;
            }

            if (vertialResolution == 0)
            {
                vertialResolution = 96;
            }
            // The paper size starts in hundredths of an inch from pixels and dpi.
            int paperWidth = (int)Math.Round(imgData.Width / horizontalResolution * 100);
            int paperHeight = (int)Math.Round(imgData.Height / vertialResolution * 100);

            // 帳票印刷用に継承したカスタムドライバのメディアサイズバリデーション対策
            // 速度優先印刷を使用して印刷すると、印刷物の副走査方向の最小サイズが14.0cmに制限されていますので、プログラム見直し時には、ご注意ください。
            // そのため、14.0cmよりも小さいサイズの場合は、変倍を行って最小でも14.5cmの印刷物を出力するようにプログラム修正をお願いいたします。
            // ※帳票印刷用は上記内容は修正済み
            double horizontalResolutionCentemeter = imgData.Width * CentemeterOfInch / horizontalResolution;
            double verticalResolutionCentemeter = imgData.Height * CentemeterOfInch / vertialResolution;
            double minSizeCentemeter = Math.Min(horizontalResolutionCentemeter, verticalResolutionCentemeter);
            if (minSizeCentemeter < DirectThresholdDefine.THRESHOLD_FOR_CHANGE_PRINT_METHOD)
            {
                double ratio = DirectThresholdDefine.THRESHOLD_FOR_CHANGE_PRINT_METHOD / minSizeCentemeter;
                paperWidth = (int)(paperWidth * ratio).ToRoundUp(0);
                paperHeight = (int)(paperHeight * ratio).ToRoundUp(0);
            }

            // 帳票印刷用に継承したカスタムドライバのメディアサイズバリデーション対策
            // 帳票印刷用ドライバの場合、速度優先印刷を行う設定にされている場合、
            // 上限サイズは、長辺1168.5 mm、短辺490.3 mmでバリデーションがあるのでプログラム見直し時には、ご注意ください。
            // そのため、最大用紙サイズ以内になるように倍率を調整してください。
            if (paperWidth > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH || paperHeight > PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT)
            {
                double width_ratio = (double)PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_WIDTH / (double)paperWidth;
                double height_ratio = (double)PrintDefines.IMAGE_PRINT_MAX_PAPER_SIZE_HEIGHT / (double)paperHeight;
                double ratio = Math.Min(width_ratio, height_ratio);

                paperWidth = (int)(paperWidth * ratio);
                paperHeight = (int)(paperHeight * ratio);
            }

            // 通常印刷での初期化
            var resolution = new PrinterResolution();
            resolution.Kind = PrinterResolutionKind.Custom;

            int horizontalResolutionInt32 = (int)Math.Round(horizontalResolution);
            int verticalResolutionInt32 = (int)Math.Round(vertialResolution);
            // The printer resolution rule is the same as in PrintXPSFromVirtualDriverAllPage: 300
            // only when both resolutions are 300 or less.
            if (horizontalResolutionInt32 <= DirectPrintResolutionDefine.RESOLUTION300
                && verticalResolutionInt32 <= DirectPrintResolutionDefine.RESOLUTION300)
            {
                resolution.X = DirectPrintResolutionDefine.RESOLUTION300;
                resolution.Y = DirectPrintResolutionDefine.RESOLUTION300;
            }
            else
            {
                resolution.X = DirectPrintResolutionDefine.RESOLUTION600;
                resolution.Y = DirectPrintResolutionDefine.RESOLUTION600;
            }

            // PrintDocumentクラスのインスタンスを作成する
            using (PrintDocument printDocument = new PrintDocument())
            {
                string printerName = VirtualDriverFriendlyName;
                printDocument.PrinterSettings.PrinterName = printerName;

                // 印刷ページ生成に使用するクラスのインスタンスを作成し 印刷コントローラに設定する
                printDocument.PrintController = new StandardPrintController();

                printDocument.DocumentName = DocumentName;
                printDocument.DefaultPageSettings.Landscape = false;
                printDocument.DefaultPageSettings.PrinterResolution = resolution;

                //プリント指定があった場合は、プリント先をプリントファイルに設定
                string printFileFullPath = GetPrintFileNameOfDirectPrint(false, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, false);
                if (printFileFullPath != null)
                {
                    printDocument.PrinterSettings.PrintToFile = true;
                    printDocument.PrinterSettings.PrintFileName = printFileFullPath;
                }

                // 通常用紙サイズと異なるカスタムサイズをPrintDocumentクラスに設定
                printDocument.DefaultPageSettings.PaperSize = new PaperSize
                {
                    RawKind = PrintDocumentDefine.DMPAPER_USER,              //RawKindにより拡張サイズを指定
                    Width = paperWidth,
                    Height = paperHeight
                };

                // 余白を「なし」にする
                printDocument.DefaultPageSettings.Margins = new Margins(CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero, CommonPrintDefine.CommandValueFixZero);

                // The single handler draws the only page and ends the job. It disposes the image
                // through the captured parameter, so the caller's reference points to a disposed
                // image afterwards.
                printDocument.PrintPage += ((sender, e) =>
                {
                    e.Graphics.DrawImage(imgData, 0, 0, paperWidth, paperHeight);
                    //1ページを印字終えたら破棄
                    imgData.Dispose();
                    imgData = null;
                    e.HasMorePages = false;
                });

                try
                {
                    // Print runs the PrintPage handler synchronously before it returns.
                    printDocument.Print();
                }
                catch (Exception ex)
                {
                    return ConvertToDirectReadError(ex);
                }
                finally
                {
                    // Disposes the image if Print failed before the handler ran.
                    if (imgData != null)
                    {
                        imgData.Dispose();
                        imgData = null;
                    }
                }
            }
            return CPRError.SUCCESS;
        }

        /// <summary>
        /// Tiff生成待ち
        /// </summary>
        /// <param name="targetPage">対象ページ</param>
        /// <returns>Tiff生成結果</returns>
        private int WaitTiffCreated(int targetPage)
        {
            // Waits up to 1800000 ms, which is 30 minutes, in 500 ms slices while WaitTiffCreated
            // keeps returning true. Each slice checks cancel, the remaining budget and a failure
            // on the render side. The budget is tested before it is reduced, so the timeout is
            // returned once it has gone below zero.
            int timeout = 1800000;
            while (tiffCreateEvent.WaitTiffCreated(targetPage + 1, 500))
            {
                if (mainModel.IsOpenFileCancel)
                {
                    return TiffWaitDefine.CANCELED;
                }
                else if (timeout < 0)
                {
                    return TiffWaitDefine.TIMEOUT;
                }
                else if (tiffCreateEvent.IsAnotherTaskFailure)
                {
                    return TiffWaitDefine.TIFF_CREATE_FAILURE;
                }

                timeout -= 500;
            }

            // Cancel is checked once more after the page is ready, so a cancel that arrives while
            // the last slice finishes is still honoured.
            if (mainModel.IsOpenFileCancel)
            {
                return TiffWaitDefine.CANCELED;
            }

            return TiffWaitDefine.SUCCESS;
        }


        /// <summary>
        /// Render callback called for each page. Returning 0 stops the native rendering, which is
        /// how cancel and a failed print task reach CreateAllPageTiff, and returning 1 continues.
        /// It sets only pageWidthPixel and pageHeightPixel from this page's own resolution; the
        /// other ref values are left as they came in.
        /// </summary>
        public int UpdateLayoutSetting(
            NativeMethods.CallbackPageData appData,                       //内部データ  
            int targetPage,                 //ページ
            int pageNum,                    //ページ数
            ref double contentsWidthInch,    //[out]画像の左右ピクセル数　半ページなら半分に切る
            ref double contentsHeightInch,   //[out]画像の上下ピクセル数　半ページなら半分に切る
            ref int unitType,               //[out]cprapiUnitPixel:ピクセル、cprapiUnitInch:インチ
            ref int xPositionPixel,         //[out]TIFF左上から画像挿入開始Ｘ座標
            ref int yPositionPixel,         //[out]TIFF左上から画像挿入開始Ｙ座標
            ref int pageWidthPixel,         //[out]TIFF生成画像横pixel数　半ページならContentsにあわせた倍の数
            ref int pageHeightPixel,        //[out]TIFF生成画像縦pixel数　半ページならContentsにあわせた半分の数
            ref int pageRotation,           //[out]画像回転
            ref int xClipPositionPixel,     //[out]画像切り抜き始め位置X座標
            ref int yClipPositionPixel,     //[out]画像切り抜き始め位置Y座標
            ref int clipWidthPixel,         //[out]画像切り抜き終わり位置X座標
            ref int clipHeightPixel         //[out]画像切り抜き終わり位置Y座標
            )
        {
            try
            {
                //キャンセル
                if (mainModel.IsOpenFileCancel)
                {
                    return 0;               //処理中断時は 0 を返す
                }

                if (tiffCreateEvent.IsAnotherTaskFailure)
                {
                    return 0;               //処理中断時は 0 を返す
                }

                // The page's content size in inches goes through the same memory-based resolution
                // choice as the first page does in CreateAllPageTiff.
                PDFInfo.PDFSizeInfo pdfSizeInfo = new PDFInfo.PDFSizeInfo(contentsWidthInch, contentsHeightInch);
                int resolution = GetResolution(pdfSizeInfo);
                //サイズ測定はcentimeter
                double width = pdfSizeInfo.widthInch * CentemeterOfInch;
                double height = pdfSizeInfo.heightInch * CentemeterOfInch;

                // ログ出力
                if (Logger.EnableTraceLog)
                {
                    var area = GetPDFArea(pdfSizeInfo);
                    var loggingFormat = new TextLoggingFormat();
                    Logger.WriteLine(loggingFormat.DetailsFormat("---- Page", string.Format("{0}/{1} ----", targetPage, pageNum)));
                    Logger.WriteLine(loggingFormat.DetailsFormat("Witdh(cm)", width.ToString()));
                    Logger.WriteLine(loggingFormat.DetailsFormat("Height(cm)", height.ToString()));
                    Logger.WriteLine(loggingFormat.DetailsFormat("PDFArea(W cm x H cm)", area.ToString()));
                    Logger.WriteLine(loggingFormat.DetailsFormat("Render Resolution", resolution.ToString()));
                }
                // Pixels are content inches times resolution, passed through ToHalfAdjust(0). For
                // example, 8.5 by 11 inches at 300 dpi gives 2550 by 3300.
                var digit = 0;
                int widthPixel = (int)((contentsWidthInch * resolution).ToHalfAdjust(digit));
                int heightPixel = (int)((contentsHeightInch * resolution).ToHalfAdjust(digit));

                pageWidthPixel = widthPixel;
                pageHeightPixel = heightPixel;
                return 1;
            }
            catch (Exception)
            {
                return 0;                   // 処理中止の場合は 0 を返す
            }
        }

        /// <summary>
        /// Called before each page's TIFF is written. Returning 0 stops rendering, while 1 lets it
        /// continue.
        /// </summary>
        private int OnCreateTiffStart(
            NativeMethods.CallbackPageData appData,                       //内部データ  
            int targetPage,                 //ページ
            int pageNum,                    //ページ数
            string filePath                 //TIFF一時ファイルパス
            )
        {
            try
            {
                // The path is stored in appData even when the call then stops rendering.
                appData.outputTiffFilePath = filePath;

                //キャンセル
                if (mainModel.IsOpenFileCancel)
                {
                    return 0;           //処理中断時は 0 を返す
                }

                if (tiffCreateEvent.IsAnotherTaskFailure)
                {
                    return 0;               //処理中断時は 0 を返す
                }

                // Registers the file path under its page number so that GetFilePath on the
                // printing side can find the file once the page is signalled as done.
                tiffCreateEvent.UpdateFilePath(targetPage, filePath);

                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private void OnCreateTiffEnd(
            NativeMethods.CallbackPageData appData,                       //内部データ  
            int targetPage,                 //ページ
            int pageNum,                    //ページ数
            IntPtr fonts,                    //TIFF生成した時点でのフォント情報
            IntPtr rect                     //TIFF生成した時点での矩形情報
            )
        {
            // Counts the finished page in appData and signals it. This is what lets
            // WaitTiffCreated on the printing side return for the page, so the page number
            // signalled here must match the 1-based numbers the printing side waits for.
            appData.pageNum++;
            tiffCreateEvent.NotifyTiffCreate(targetPage);
        }
    }
}
