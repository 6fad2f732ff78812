/*
 * Records each finished print job in a history folder and keeps an index of those jobs both in
 * memory and in PrintHistoryInfo.xml. EnqueueSaveHistory first snapshots the job state on an STA
 * thread through the dispatcher. It then queues a background task that, under LockTask, writes the
 * job files through ELEHistoryFileModel, renders a preview PNG, appends an index entry, prunes
 * folders and entries that no longer pair up, trims once more than twenty folders exist and
 * rewrites the index. QueueSaveHistory counts pending saves, and EventSaveHistoryCompleted fires
 * when the last one finishes. PrintHistoryInfo must already be set, for example by
 * ReadPrintHistoryInfo, before a save appends to it.
 */
namespace Elp.Config
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;

    using Elp.Common;
    using Elp.Defines;
    using Elp.Log;
    using Elp.Config.ELEFile;
    using Elp.Util;
    using Elp.OperationModels;
    using Elp.OperationModels.CutSheet;
    using Elp.Pages;

    /// <summary>
    /// Owns the in-memory history list and hands job file reading and writing to one private
    /// ELEHistoryFileModel. Disk writes for a save run on thread-pool tasks. Reads and changes of
    /// UI objects and of the list are sent to the dispatcher.
    /// </summary>
    public class PrintHistoryModel : BindableBase
    {
        /// <summary>
        /// An HResult built from a Win32 error keeps the Win32 code in its low 16 bits, so masking
        /// with this isolates it for comparison with the two disk-full codes below.
        /// </summary>
        private const int SYSTEM_ERROR_CODE_MASK = 0xFFFF;
        /// <summary>
        /// Both of these codes map to DiskFullError in the catch filters of the save and thumbnail
        /// code; any other IOException becomes GeneralError.
        /// </summary>
        private const int ERROR_HANDLE_DISK_FULL = 0x27;
        private const int ERROR_DISK_FULL = 0x70;

        private PrintHistoryInfo printHistoryInfo;

        /// <summary>
        /// Only assigning a new instance raises change notification; adding or removing entries
        /// inside its PrintHistoryCollection does not pass through this setter.
        /// </summary>
        public PrintHistoryInfo PrintHistoryInfo
        {
            get
            {
                return this.printHistoryInfo;
            }
            set
            {
                this.printHistoryInfo = value;
                this.NotifyPropertyChanged("PrintHistoryInfo");
            }
        }

        public ELEHistoryFileInfo HistoryFileInfo
        {
            get
            {
                return this.HistoryFileModel?.HistoryFileInfo;
            }
        }

        /// <summary>
        /// Reports ELEHistoryFileModel's copying state, or false when there is no model.
        /// </summary>
        public bool CopyingDataFiles
        {
            get
            {
                return this.HistoryFileModel?.CopyingDataFiles ?? false;
            }
        }

        /// <summary>
        /// Unlike the two properties above, this dereferences HistoryFileModel without a null check
        /// and relies on the constructor having set it.
        /// </summary>
        public ArrayList XpsFromProjectFileOrRollback
        {
            get
            {
                return this.HistoryFileModel.XpsFromProjectFileOrRollback;
            }
        }

        /// <summary>
        /// Created once in the constructor and never replaced here, so restore, clear and save
        /// calls all reach the same instance.
        /// </summary>
        private ELEHistoryFileModel HistoryFileModel { get; set; }

        /// <summary>
        /// Holds one task per pending save. Each task dequeues one item in its own finally block,
        /// so Count reaches zero only once as many saves have finished as were enqueued.
        /// </summary>
        public Queue<Task<ELEFileDefine.WriteELEFileResult>> QueueSaveHistory { get; set; }

        /// <summary>
        /// Every save task takes this lock, so the file writes, thumbnail rendering and index
        /// pruning of different jobs never interleave.
        /// </summary>
        private object LockTask { get; set; } = new object();

        /// <summary>
        /// Raised on the thread-pool thread of the save that empties the queue. The sender is that
        /// save's boxed WriteELEFileResult and the event args are null, so results of earlier saves
        /// are not reported here.
        /// </summary>
        public event EventHandler EventSaveHistoryCompleted;

        public PrintHistoryModel()
        {
            this.HistoryFileModel = new ELEHistoryFileModel();

            if (this.QueueSaveHistory == null)
            {
                QueueSaveHistory = new Queue<Task<ELEFileDefine.WriteELEFileResult>>();
            }
        }

        /// <summary>
        /// Loads the history index. A missing file yields an empty list. A read that returns null
        /// leaves the current PrintHistoryInfo unchanged. Every path that completes returns
        /// Success, so read problems show only as an unchanged or empty list.
        /// </summary>
        public ELEFileDefine.ReadELEFileResult ReadPrintHistoryInfo()
        {
            // The index file sits directly in the history folder, which also holds one subfolder
            // per saved job, named by its print date.
            string filePath = Path.Combine(ELEFileDefine.HISTORY_FOLDER_PATH, "PrintHistoryInfo.xml");

            if (!File.Exists(filePath))
            {
                this.PrintHistoryInfo = new PrintHistoryInfo(new System.Collections.ObjectModel.ObservableCollection<PrintHistory>());
                return ELEFileDefine.ReadELEFileResult.Success;
            }

#pragma warning disable 4014
            using (ELEFileReader eleFileReader = new ELEFileReader(filePath))
            {
                // A default token can never be cancelled, so the read always runs to completion.
                CancellationToken cancellationToken = new CancellationToken();
                var historyInfo = ELEXmlUtil.ReadXmlFile(filePath, cancellationToken, eleFileReader.CorrectRestoreInfoForVersionDiff);
                if (historyInfo != null)
                {
                    this.PrintHistoryInfo = new PrintHistoryInfo(historyInfo);
                }
            }
#pragma warning restore 4014

            return ELEFileDefine.ReadELEFileResult.Success;
        }

        /// <summary>
        /// Forwards every argument unchanged to ELEHistoryFileModel.RestoreHistory, including the
        /// ref configMng and the out historyFileAppVersion.
        /// </summary>
        public ELEFileDefine.ReadELEFileResult RestoreHistory(string filePath,
            ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate,
            ELEFileDefine.ReadConfirmCallback confirmCallback, CancellationToken cancellationToken,
            ref ConfigManagement configMng,
            out string historyFileAppVersion)
        {
            return this.HistoryFileModel.RestoreHistory(filePath, managementFilesClearDelegate, confirmCallback, cancellationToken, ref configMng, out historyFileAppVersion);
        }

        /// <summary>
        /// Clears only ELEHistoryFileModel's file info; the history list and the job folders stay
        /// untouched.
        /// </summary>
        public void ClearHistoryInfo()
        {
            this.HistoryFileModel.ClearFileInfo();
        }

        public void ClearCurrentDataFiles(ref ConfigManagement configMng)
        {
            this.HistoryFileModel?.ClearCurrentDataFiles(ref configMng);
        }

        /// <summary>
        /// ManagementSaveAsync runs its snapshot phase synchronously before it returns, so this
        /// call blocks the caller until the job state is captured. Only the disk work runs later,
        /// on the task queued here. The queue is locked until the task is in it, so the task's own
        /// dequeue always finds it.
        /// </summary>
        public void EnqueueSaveHistory(EnumModeType enumModeType, ConfigManagement configManagement, ModeModelBase modeModel)
        {
            lock (QueueSaveHistory)
            {
                QueueSaveHistory.Enqueue(this.ManagementSaveAsync(enumModeType, configManagement, modeModel));
            }
        }

        /// <summary>
        /// Deletes the whole history folder, which also holds PrintHistoryInfo.xml, and then
        /// empties the in-memory list, so disk and memory both end up empty without rewriting the
        /// index.
        /// </summary>
        public void ClearAllHistory()
        {
            FilePathUtil.DeleteFolder(ELEFileDefine.HISTORY_FOLDER_PATH);

            this.PrintHistoryInfo?.PrintHistoryCollection?.Clear();
        }

        /// <summary>
        /// Persists the current list. The RestoreInfo snapshot is built on the dispatcher thread,
        /// and the XML is then written on the calling thread. A null printHistoryInfo writes
        /// nothing.
        /// </summary>
        private void UpdatePrintHistoryInfo(PrintHistoryInfo printHistoryInfo, CancellationToken cancellationToken)
        {
            string filePath = Path.Combine(ELEFileDefine.HISTORY_FOLDER_PATH, "PrintHistoryInfo.xml");
            RestoreInfo info = null;

            if (printHistoryInfo != null)
            {
                DispatcherUtil.InvokeCurrentDispatcher(
                    new Action(() =>
                    {
                        info = printHistoryInfo.GetRestoreInfo();
                    }
                ));
                ELEXmlUtil.WriteXmlFile(info, cancellationToken, filePath);
            }
        }

        /// <summary>
        /// Creates the index entry for a job just saved, keyed by dateHistory, the same time that
        /// names the job folder. It appends the entry on the dispatcher thread and writes the whole
        /// updated index. PrintHistoryInfo must already be set, or the Add throws.
        /// </summary>
        private void WritePrintHistoryInfo(DateTime dateHistory, PrintHistorySaveInfo printHistorySaveHistoryInfo, CancellationToken cancellationToken)
        {
            string filePath = Path.Combine(ELEFileDefine.HISTORY_FOLDER_PATH, "PrintHistoryInfo.xml");
            RestoreInfo info = null;

            DispatcherUtil.InvokeCurrentDispatcher(
                new System.Action(() =>
                {
                    var history = new PrintHistory()
                    {
                        PrintDate = dateHistory,
                        PrinterModelName = printHistorySaveHistoryInfo.HistoryInfo.PrinterModelName,
                        PrinterName = printHistorySaveHistoryInfo.HistoryInfo.PrinterName
                    };

                    // FileNames stays unset when the job had no managed files.
                    if (printHistorySaveHistoryInfo.FileManageCollection != null && printHistorySaveHistoryInfo.FileManageCollection.Count > 0)
                    {
                        history.FileNames = ELEFileWriter.ConvertToPrintHistoryFileNames(printHistorySaveHistoryInfo.FileManageCollection);
                    }

                    this.PrintHistoryInfo.PrintHistoryCollection.Add(history);
                    // The snapshot is taken inside the same dispatcher call, so it already
                    // includes the new entry.
                    info = this.PrintHistoryInfo.GetRestoreInfo();
                }
            )
            );
            ELEXmlUtil.WriteXmlFile(info, cancellationToken, filePath);
        }

        /// <summary>
        /// Reconciles job folders with index entries, matching dates to the second. The removal set
        /// is first the folder dates that have no entry. Only if there are none does it become the
        /// entries that have no folder. Example: folders 10:00:00 and 10:05:00 with entries
        /// 10:05:00 and 10:07:00 give {10:00:00}. The 10:00:00 folder is deleted, and the 10:07:00
        /// entry waits for a later save that finds no orphan folder.
        /// </summary>
        private void RemoveHistoryNotAvailable(string[] folder)
        {
            if (Directory.Exists(ELEFileDefine.HISTORY_FOLDER_PATH) && this.PrintHistoryInfo != null && folder != null && folder.Length != 0)
            {
                // Throws FormatException if any folder name does not parse with FORMAT_DATETIME.
                // Inside a save task, the catch there ends the save as GeneralError.
                List<DateTime> listHistoryFolder = this.GetDateTimes(folder);
                if (this.PrintHistoryInfo.PrintHistoryCollection != null && this.PrintHistoryInfo.PrintHistoryCollection.Count > 0
                    && listHistoryFolder != null && listHistoryFolder.Count > 0)
                {
                    List<DateTime> listItem = this.PrintHistoryInfo.PrintHistoryCollection.OrderByDescending(x => x.PrintDate).Select(x => x.PrintDate).ToList();
                    List<DateTime> dateSpecials = listHistoryFolder.Where(p => listItem.All(p2 => !this.CompareListDateTime(p2, p))).ToList();
                    if (dateSpecials.Count == 0)
                    {
                        dateSpecials = listItem.Where(p => listHistoryFolder.All(p2 => !this.CompareListDateTime(p2, p))).ToList();
                    }

                    // Every folder is checked against every date in the removal set. A date's
                    // entry is removed on the first pass, and later passes find nothing more to
                    // remove.
                    for (int i = 0; i < folder.Length; i++)
                    {
                        if (dateSpecials != null && dateSpecials.Count > 0)
                        {
                            this.RemoveHistoryNotUse(dateSpecials, folder[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes folder when its last path segment equals one of the dates formatted with
        /// FORMAT_DATETIME, and removes the first list entry that matches each date to the second.
        /// It is called once per folder, so entry removal happens on the first call and later calls
        /// change nothing.
        /// </summary>
        private void RemoveHistoryNotUse(IList<DateTime> dateSpecials, string folder)
        {
            foreach (var item in dateSpecials)
            {
                string itemSpecical = item.ToString(DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo);
                // The folder name is the text after the last backslash, and it is compared exactly
                // with the formatted date string.
                if (folder != null && Directory.Exists(folder) && itemSpecical.Equals(folder.Remove(0, folder.LastIndexOf('\\') + 1)))
                {
                    FilePathUtil.DeleteFolder(folder);
                }

                var itemHistory = this.PrintHistoryInfo.PrintHistoryCollection.FirstOrDefault(x => this.CompareListDateTime(x.PrintDate, item));

                if (itemHistory != null)
                {
                    this.PrintHistoryInfo.PrintHistoryCollection.Remove(itemHistory);
                }
            }
        }

        /// <summary>
        /// Treats two dates as equal when they agree from year down to second, dropping
        /// milliseconds and finer ticks. Example: 10:15:30.250 and 10:15:30.900 match, while
        /// 10:15:30.900 and 10:15:31.000 do not.
        /// </summary>
        private bool CompareListDateTime(DateTime dateFolder, DateTime dateItem)
        {
            dateFolder = new DateTime(dateFolder.Year, dateFolder.Month, dateFolder.Day, dateFolder.Hour, dateFolder.Minute, dateFolder.Second);
            dateItem = new DateTime(dateItem.Year, dateItem.Month, dateItem.Day, dateItem.Hour, dateItem.Minute, dateItem.Second);
            if (DateTime.Compare(dateFolder, dateItem) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns full folder paths into dates by keeping the text after the last backslash and
        /// parsing it exactly with FORMAT_DATETIME under the invariant culture. Null or empty input
        /// gives an empty list. One unparsable name throws, and no partial list is returned.
        /// </summary>
        private List<DateTime> GetDateTimes(string[] folder)
        {
            List<string> listDisplay = new List<string>();
            if (folder != null && folder.Length != 0)
            {
                var folderCount = folder.Select(x => x.Remove(0, x.LastIndexOf('\\') + 1));
                if (folderCount != null)
                {
                    listDisplay = folder.Select(x => x.Remove(0, x.LastIndexOf('\\') + 1)).ToList();
                }
            }

            List<DateTime> list = new List<DateTime>();

            if (listDisplay != null && listDisplay.Count > 0)
            {
                var listCount = listDisplay.Select(x => DateTime.ParseExact(x.ToString(), DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None));
                if (listCount != null)
                {
                    list = listDisplay.Select(x => DateTime.ParseExact(x.ToString(), DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None)).ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Acts only when more than 20 folders were listed. It removes the index entry with the
        /// earliest PrintDate and deletes at most one folder, because the loop breaks after its
        /// first delete, so each call trims by at most one.
        /// </summary>
        private void RemoveHistoryOldest(ref string[] folder)
        {
            if (folder != null && folder.Count() > 20)
            {
                if (this.PrintHistoryInfo != null && this.PrintHistoryInfo.PrintHistoryCollection != null)
                {
                    DateTime dateHistoryOld = new DateTime();
                    var itemOld = new PrintHistory();
                    // With an empty list, dateHistoryOld keeps DateTime.MinValue and no entry is
                    // removed.
                    if (this.PrintHistoryInfo.PrintHistoryCollection.Count > 0)
                    {
                        dateHistoryOld = this.PrintHistoryInfo.PrintHistoryCollection.ToArray().Min(x => x.PrintDate);
                        // If several entries share the earliest date exactly, only the first of
                        // them is removed.
                        itemOld = this.PrintHistoryInfo.PrintHistoryCollection.FirstOrDefault(x => x.PrintDate == dateHistoryOld);

                        this.PrintHistoryInfo.PrintHistoryCollection.Remove(itemOld);
                    }

                    for (int i = 0; i < folder.Length; i++)
                    {
                        string folderPath = dateHistoryOld.ToString(DirectoryDefine.FORMAT_DATETIME);
                        if (!string.IsNullOrEmpty(folderPath) &&
                             (folder[i] != null && folderPath.Equals(folder[i].Remove(0, folder[i].LastIndexOf('\\') + 1))))
                        {
                            FilePathUtil.DeleteFolder(folder[i]);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 記憶用画像作成メソッド
        /// </summary>
        private System.Windows.Controls.Image CreateImage(ImageInfo contentsObject)
        {
            // Builds an Image element from an ImageInfo. The bitmap, at its original size, is
            // clipped to TrimRect in its own coordinates, then scaled by ScaleRate, rotated by
            // RotateAngle about its top-left, and moved to Left/Top plus the matrix offset.
            // Example: Left 10 and Top 20 with a matrix offset of (5, 0) put the image origin at
            // (15, 20). A null Matrix is replaced on contentsObject itself, so the input is
            // changed.
            var rotateCenter = new Point();
            if (contentsObject.Matrix == null)
            {
                contentsObject.Matrix = new MatrixTransform();
            }

            // A MatrixTransform that is not frozen can only be read on its owning thread, so the
            // offset is read through the application dispatcher.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                rotateCenter = new Point(contentsObject.Left + contentsObject.Matrix.Value.OffsetX, contentsObject.Top + contentsObject.Matrix.Value.OffsetY);
            })); 

            // The group applies its children in order, so scaling comes before rotation and the
            // translation is applied last, unaffected by either.
            var scale = new ScaleTransform(contentsObject.ScaleRate, contentsObject.ScaleRate);
            var rotate = new RotateTransform(contentsObject.RotateAngle);
            var mov = new TranslateTransform(rotateCenter.X, rotateCenter.Y);

            var rectangleGeometory = new RectangleGeometry(contentsObject.TrimRect);
            var transformGroup = new TransformGroup();

            transformGroup.Children.Add(scale);
            transformGroup.Children.Add(rotate);
            transformGroup.Children.Add(mov);

            var img = new System.Windows.Controls.Image()
            {
                Width = contentsObject.ImageOrgWidth,
                Height = contentsObject.ImageOrgHeight,
                Source = contentsObject.BitmapSource,
                Clip = rectangleGeometory,
                RenderTransform = transformGroup,
                Margin = new Thickness(0)
            };

            return img;
        }

        /// <summary>
        /// Renders the job's first physical page into Thumbnail.png inside the folder named by
        /// dateHistory. The work runs on a new STA thread that the caller joins, so the method is
        /// synchronous. That thread creates the folder and hands rendering to the application
        /// dispatcher at Background priority. Exceptions from that dispatcher call come back to
        /// this thread. There, a partial Thumbnail.png is deleted and the result becomes
        /// DiskFullError or GeneralError, while the folder stays.
        /// </summary>
        private ELEFileDefine.WriteELEFileResult SaveThumbnail(DateTime dateHistory, EnumModeType enumModeType, PrintHistorySaveInfo printHistorySaveInfo)
        {
            var result = ELEFileDefine.WriteELEFileResult.Success;

            Thread thread = new Thread(new ThreadStart(() =>
            {
                string saveUniqueFolderPath = Path.Combine(ELEFileDefine.HISTORY_FOLDER_PATH, dateHistory.ToString(DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo));

                FilePathUtil.CreateDirectoryWithSecurity(saveUniqueFolderPath, false);

                try
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        PrintModel printModel = new PrintModel();
                        var reportUiControls = new List<UIElement>();
                        try
                        {
                            // Create Thumbnail
                            ObservableCollection<PhysicalPage> physicalPageCollection = printHistorySaveInfo.PrintPageCollection[0].PhysicalPageCollection;
                            bool borderless = printHistorySaveInfo.Borderless;
                            Size printAreaSize = new Size(0, 0);
                            if (borderless)
                            {
                                printAreaSize = printHistorySaveInfo.BorderlessPrintArea;
                            }

                            physicalPageCollection[0].LoadContent(false, false, 0);
                            // Only PrintPageCollection[0] and its first physical page are drawn,
                            // so a job with several pages gets a preview of its first page.
                            Canvas physicalPageCanvas = printModel.CreatePhysicalPageCanvas(physicalPageCollection[0], borderless, printAreaSize, printHistorySaveInfo.PixelCutWidth, false);
                            if (physicalPageCanvas != null)
                            {
                                // A white background keeps empty page areas opaque in the PNG
                                // instead of transparent.
                                physicalPageCanvas.Background = Brushes.White;
                                physicalPageCanvas.RenderTransform = physicalPageCollection[0].RenderTransform;

                                Size totalSize = new Size(physicalPageCollection[0].OrgWidth, physicalPageCollection[0].OrgHeight);
                                // Poster jobs are previewed at the full poster size, with the
                                // image clipped to the total trim rectangle and split lines drawn
                                // over it. Other modes use the page's OrgWidth and OrgHeight.
                                if (enumModeType == EnumModeType.Poster)
                                {
                                    totalSize = printHistorySaveInfo.PosterTotalSize;

                                    // Turning off ClipToBounds on the first child lets the poster
                                    // image extend past that child's bounds; the grandchild is
                                    // clipped to TotalImageTrimRect instead.
                                    physicalPageCanvas.Children[0].ClipToBounds = false;

                                    ((physicalPageCanvas.Children[0] as Canvas).Children[0]).Clip = new RectangleGeometry(printHistorySaveInfo.TotalImageTrimRect);

                                    var settingInfo = new ELPSettingInfo();
                                    // The stored ELP setting RestoreInfo is turned back into an
                                    // ELPSettingInfo so the split counts and gap settings can be
                                    // read.
                                    ELEXmlUtil.RestoreELPSettingInfo(printHistorySaveInfo.ELPSettingInfo, ref settingInfo);
                                    if (settingInfo.UseGapQuantity)
                                    {
                                        this.CreateThumbnailByPosterUseGap(settingInfo, totalSize, physicalPageCanvas);
                                    }
                                    else
                                    {
                                        this.CreateThumbnailByPosterNoUseGap(settingInfo, totalSize, physicalPageCanvas);
                                    }
                                }

                                // Measure and Arrange lay the canvas out at totalSize. A canvas
                                // outside any visual tree gets no layout pass otherwise, and
                                // RenderTargetBitmap renders its current layout.
                                physicalPageCanvas.Measure(totalSize);
                                physicalPageCanvas.Arrange(new Rect(new Point(), totalSize));

                                reportUiControls.Add(physicalPageCanvas);

                                // The PNG is written here, still inside the dispatcher call, so
                                // its IOExceptions reach the catch filters below.
                                this.ResizeThumbnailSpecial(totalSize, physicalPageCanvas, saveUniqueFolderPath);
                            }
                        }
                        finally
                        {
                            // Runs whether or not rendering succeeded, so a canvas created here is
                            // released even on failure; when the canvas was null, the list is
                            // empty.
                            printModel.ReleaseAndClearPrintDatas(reportUiControls);
                        }
                    }
                ), System.Windows.Threading.DispatcherPriority.Background);
                }
                catch (IOException ex) when ((ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_HANDLE_DISK_FULL || (ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_DISK_FULL)
                {
                    // Reached only for disk-full IO errors. A half-written Thumbnail.png is
                    // removed, so a failed save leaves no broken preview.
                    string filePath = Path.Combine(saveUniqueFolderPath, "Thumbnail.png");
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    result = ELEFileDefine.WriteELEFileResult.DiskFullError;
                }
                catch (Exception)
                {
                    string filePath = Path.Combine(saveUniqueFolderPath, "Thumbnail.png");
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    result = ELEFileDefine.WriteELEFileResult.GeneralError;
                }
            }));

            // The thread is STA, as WPF code requires, and Join makes this method wait until the
            // thread has set result.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            return result;
        }

        /// <summary>
        /// Create Thumbnail of Poster Use Gap Line.
        /// </summary>
        /// <param name="settingInfo">Setting Information.</param>
        /// <param name="pageSize">Page Size.</param>
        /// <param name="physicalPageCanvas">Canvas of Physical Page.</param>
        private void CreateThumbnailByPosterUseGap(ELPSettingInfo settingInfo, Size pageSize, Canvas physicalPageCanvas)
        {
            Thickness borderLineThickness = new Thickness(1);
            int colSize = settingInfo.PosterSplitColumnCount;
            int rowSize = settingInfo.PosterSplitRowCount;
            // Each tile gets an even share of the page size left after the gaps between tiles.
            // Example: width 1000, 3 columns and a gap of 20 give (1000 - 2 × 20) / 3 = 320. Tiles
            // then start at x = 0, 340 and 680, and gap strips at x = 320 and 660.
            double splitedWidth = (pageSize.Width - (settingInfo.PixelGapQuantity * (colSize - 1))) / colSize;
            double splitedHeight = (pageSize.Height - (settingInfo.PixelGapQuantity * (rowSize - 1))) / rowSize;
            var gapBrush = ELEFileDefine.PRINT_HISTORY_THUMBNAIL_POSTER_GAP_BACKGROUND_BRUSH;

            // Create Horizontal Line.
            double x = splitedWidth;
            // Adds one full-height strip in the gap brush at each inner column boundary, colSize -
            // 1 in all; a single column adds none.
            for (int col = 0; col < colSize - 1; col++)
            {
                var horzLine = new Grid();
                horzLine.Width = settingInfo.PixelGapQuantity;
                horzLine.Height = pageSize.Height;
                horzLine.Background = gapBrush;
                Canvas.SetLeft(horzLine, x);

                physicalPageCanvas.Children.Add(horzLine);
                x += splitedWidth + settingInfo.PixelGapQuantity;
            }

            // Create Vertical Line.
            double y = splitedHeight;
            // Same for rows: full-width strips of gap height at each inner row boundary. Only
            // Canvas.SetTop is set, so they start at the left edge.
            for (int row = 0; row < rowSize - 1; row++)
            {
                var vertLine = new Grid();
                vertLine.Width = pageSize.Width;
                vertLine.Height = settingInfo.PixelGapQuantity;
                vertLine.Background = gapBrush;
                Canvas.SetTop(vertLine, y);

                physicalPageCanvas.Children.Add(vertLine);
                y += splitedHeight + settingInfo.PixelGapQuantity;
            }

            var borderBrush = ELEFileDefine.PRINT_HISTORY_THUMBNAIL_POSTER_SEPERATED_BORDER_LINE_BRUSH;
            var backBrush = Brushes.Transparent;

            double startY = 0;

            // Lines are sized in page units, but the bitmap is scaled by this factor, so
            // thicknesses are multiplied by its reciprocal to come out about one pixel wide.
            // Example: a page 1200 wide gives scale 0.25 and a border 4 units thick, which renders
            // as 1 pixel.
            double thumbnailScale = this.CalclateThumnailScale(pageSize);

            if (thumbnailScale != 0.0f)
            {
                double thumbnailScaleReciprocal = 1.0f / thumbnailScale;
                var splitBorderLineThickness = new Thickness(borderLineThickness.Left * thumbnailScaleReciprocal, borderLineThickness.Top * thumbnailScaleReciprocal, borderLineThickness.Right * thumbnailScaleReciprocal, borderLineThickness.Bottom * thumbnailScaleReciprocal);

                // Places a transparent, outlined rectangle over every tile, stepping by tile size
                // plus gap, so each tile gets its own outline and the gaps stay outside them.
                for (int row = 0; row < rowSize; row++)
                {
                    double startX = 0;
                    for (int col = 0; col < colSize; col++)
                    {
                        var splitedPage = new System.Windows.Controls.Border();
                        splitedPage.Width = splitedWidth;
                        splitedPage.Height = splitedHeight;
                        splitedPage.BorderBrush = borderBrush;
                        splitedPage.Background = backBrush;
                        splitedPage.BorderThickness = splitBorderLineThickness;

                        // The last column and row are shortened by half a thumbnail pixel in page
                        // units, 2 units at scale 0.25, pulling their right or bottom outline in
                        // by that much.
                        if (col == colSize - 1)
                        {
                            splitedPage.Width -= 0.5 * thumbnailScaleReciprocal;
                        }

                        if (row == rowSize - 1)
                        {
                            splitedPage.Height -= 0.5 * thumbnailScaleReciprocal;
                        }

                        Canvas.SetLeft(splitedPage, startX);
                        Canvas.SetTop(splitedPage, startY);

                        physicalPageCanvas.Children.Add(splitedPage);
                        startX += splitedWidth + settingInfo.PixelGapQuantity;
                    }

                    startY += splitedHeight + settingInfo.PixelGapQuantity;
                }
            }
        }

        /// <summary>
        /// Create Thumbnail of Poster No Use Gap Line.
        /// </summary>
        /// <param name="settingInfo">Setting Information.</param>
        /// <param name="pageSize">Page Size.</param>
        /// <param name="physicalPageCanvas">Canvas of Physical Page.</param>
        private void CreateThumbnailByPosterNoUseGap(ELPSettingInfo settingInfo, Size pageSize, Canvas physicalPageCanvas)
        {
            var borderLineThickness = new Thickness(1);
            int colSize = settingInfo.PosterSplitColumnCount;
            int rowSize = settingInfo.PosterSplitRowCount;
            // Without gaps, the tiles are an even split. Example: width 900 with 3 columns gives
            // tiles 300 wide and boundaries at 300 and 600.
            double splitedWidth = pageSize.Width / colSize;
            double splitedHeight = pageSize.Height / rowSize;

            var borderBrush = ELEFileDefine.PRINT_HISTORY_THUMBNAIL_POSTER_SEPERATED_BORDER_LINE_BRUSH;
            var backBrush = Brushes.Transparent;

            double thumbnailScale = this.CalclateThumnailScale(pageSize);
            if (thumbnailScale != 0.0f)
            {
                double thumbnailScaleReciprocal = 1.0f / thumbnailScale;

                // Frame Page
                var border = new System.Windows.Controls.Border();
                // The frame outlines the whole page with lines one pixel thick after scaling, and
                // is shortened by half a thumbnail pixel, pulling its right and bottom lines in.
                border.Width = pageSize.Width;
                border.Height = pageSize.Height;
                border.BorderBrush = borderBrush;
                border.Background = backBrush;
                border.BorderThickness = new Thickness(borderLineThickness.Left * thumbnailScaleReciprocal, borderLineThickness.Top * thumbnailScaleReciprocal, borderLineThickness.Right * thumbnailScaleReciprocal, borderLineThickness.Bottom * thumbnailScaleReciprocal);
                border.Width -= 0.5 * thumbnailScaleReciprocal;
                border.Height -= 0.5 * thumbnailScaleReciprocal;
                physicalPageCanvas.Children.Add(border);

                // Left Column
                double width = 0;
                // Each inner boundary gets a left-anchored border that grows by one tile and shows
                // only its right edge. With 3 columns of 300, these are 300 and 600 wide and draw
                // the lines at those boundaries.
                for (int i = 0; i < colSize - 1; i++)
                {
                    var sideBorder = new System.Windows.Controls.Border();
                    sideBorder.Width = width + splitedWidth;
                    sideBorder.Height = pageSize.Height;
                    sideBorder.Padding = new Thickness(0);
                    sideBorder.Margin = new Thickness(0);
                    sideBorder.BorderBrush = borderBrush;
                    sideBorder.Background = backBrush;
                    sideBorder.BorderThickness = new Thickness(0, 0, borderLineThickness.Right * thumbnailScaleReciprocal, 0);
                    physicalPageCanvas.Children.Add(sideBorder);

                    width += splitedWidth;
                }

                // Top Row
                double height = 0;
                // Same approach for rows: top-anchored borders of growing height that show only
                // their bottom edge.
                for (int i = 0; i < rowSize - 1; i++)
                {
                    var sideBorder = new System.Windows.Controls.Border();
                    sideBorder.Width = pageSize.Width;
                    sideBorder.Height = height + splitedHeight;
                    sideBorder.Padding = new Thickness(0);
                    sideBorder.Margin = new Thickness(0);
                    sideBorder.BorderBrush = borderBrush;
                    sideBorder.Background = backBrush;
                    sideBorder.BorderThickness = new Thickness(0, 0, 0, borderLineThickness.Bottom * thumbnailScaleReciprocal);
                    physicalPageCanvas.Children.Add(sideBorder);

                    height += splitedHeight;
                }
            }
        }

        /// <summary>
        /// Create Thumbnail.
        /// </summary>
        /// <param name="totalSize">Total Size of Thumbnail.</param>
        /// <param name="physicalPageCanvas">Canvas of Physical Page.</param>
        /// <param name="saveUniqueFolderPath">Save Unique Folder of Print History.</param>
        private void ResizeThumbnailSpecial(Size totalSize, Canvas physicalPageCanvas, string saveUniqueFolderPath)
        {
            // Rendering at 96 × scale DPI into a bitmap of size × scale pixels maps the whole
            // canvas onto the smaller bitmap. Example: a 1200 × 900 canvas at scale 0.25 becomes
            // 300 × 225 pixels at 24 DPI. Each side is kept at least 1 pixel.
            double thumbnailScale = this.CalclateThumnailScale(totalSize);
            double dpi = 96 * thumbnailScale;

            // サムネイルの大きさを決める
            double pixelWidth = Math.Max(totalSize.Width * thumbnailScale, 1);
            double pixelHeight = Math.Max(totalSize.Height * thumbnailScale, 1);
            var bitmap = new RenderTargetBitmap((int)pixelWidth, (int)pixelHeight, dpi, dpi, System.Windows.Media.PixelFormats.Pbgra32);
            // Render uses the layout from the Measure and Arrange done by the caller.
            bitmap.Render(physicalPageCanvas);
            bitmap.Freeze();
            using (var stream = new FileStream(Path.Combine(saveUniqueFolderPath, "Thumbnail.png"), FileMode.OpenOrCreate))
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Returns the factor that fits the longer side into 300 units without enlarging. For 1200
        /// × 900 it is 300 / 1200 = 0.25, while 200 × 150 gives 1.5, capped to 1. A zero size
        /// divides to positive infinity in double arithmetic and also yields 1.
        /// </summary>
        private double CalclateThumnailScale(Size totalSize)
        {
            return Math.Min(300 / Math.Max(totalSize.Width, totalSize.Height), 1);
        }

        /// <summary>
        /// Works in two phases. First, a joined STA thread gathers everything the save needs
        /// through the dispatcher into a PrintHistorySaveInfo: printer and version data, settings
        /// in RestoreInfo form, print pages, poster size and trim rectangle, cut width and
        /// borderless area. The returned task then does the disk work under LockTask. dateHistory
        /// is taken once and names the job folder, the thumbnail folder and the index entry, which
        /// lets later pruning pair them up.
        /// </summary>
        private Task<ELEFileDefine.WriteELEFileResult> ManagementSaveAsync(EnumModeType enumModeType, ConfigManagement configManagement, ModeModelBase modeModel)
        {
            PrintHistorySaveInfo printHistorySaveInfo = null;

            DateTime dateHistory = DateTime.Now;
            Thread thread = new Thread(new ThreadStart(() =>
            {
                Rect totalImageTrimRect;
                ELEHistoryFileInfo historyFileInfo = null;
                DispatcherUtil.InvokeCurrentDispatcher(new Action(
                    () =>
                    {
                        historyFileInfo = new ELEHistoryFileInfo();
                        Version version = Assembly.GetExecutingAssembly().GetName().Version;

                        // The stored version keeps only Major.Minor.Build of the executing
                        // assembly and drops the revision.
                        historyFileInfo.ApplicationVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                        historyFileInfo.PrintDate = dateHistory;
                        historyFileInfo.PrinterName = configManagement.PrintSettingInfo.Queue.Name;
                        historyFileInfo.PrinterModelName = configManagement.PrintSettingInfo.Queue.QueueDriver.Name;
                        historyFileInfo.PrinterMargin = configManagement.PrintSettingInfo.CPPT.GetPrinterMargin();
                        historyFileInfo.EnumModeType = enumModeType;
                        historyFileInfo.FileCollection = configManagement.FileManageCollection?.Select(f => new XPSFile(f)).ToList() ?? new List<XPSFile>();

                        if (configManagement.FileManageCollection != null && configManagement.FileManageCollection.Count > 0)
                        {
                            historyFileInfo.FileNames = ELEFileWriter.ConvertToPrintHistoryFileNames(configManagement.FileManageCollection);
                        }
                    })
                );

                Size totalSize = new Size();
                totalImageTrimRect = new Rect();

                bool borderless = false;
                Size borderlessPrintArea = new Size(0, 0);
                // For poster jobs, totalSize becomes the print page size; for other modes it stays
                // an empty Size, since SaveThumbnail then sizes from the page itself.
                if (enumModeType == EnumModeType.Poster)
                {
                    PosterCutSheetModel posterModel = modeModel as PosterCutSheetModel;
                    DispatcherUtil.InvokeCurrentDispatcher(new Action(
                        () =>
                        {
                            totalImageTrimRect = posterModel.GetTotalImageTrimRect();
                        })
                    );

                    totalSize = new Size(posterModel.PrintPageWidth, posterModel.PrintPageHeight);
                }

                IList<PrintPage> printPageCollectionInfo = null;
                DispatcherUtil.InvokeCurrentDispatcher(new Action(
                    () =>
                {
                    var printPageCollection = modeModel.GetSavePrintPages();
                    printPageCollectionInfo = RestoreInfoUtil.CloneRestorePrintPage(printPageCollection);
                })
                );

                double pixelCutWidth = 0.0;
                DispatcherUtil.InvokeCurrentDispatcher(new Action(
                    () =>
                {
                    pixelCutWidth = modeModel.PixelCutWidth;
                    borderless = configManagement.PrintSettingInfo.CPPT.IsBorderlessON();

                    if (borderless)
                    {
                        borderlessPrintArea = configManagement.PrintSettingInfo.CPPT.GetBorderlessPrintArea();
                    }
                })
                );

                printHistorySaveInfo = new PrintHistorySaveInfo();
                printHistorySaveInfo.HistoryInfo = historyFileInfo;
                printHistorySaveInfo.ELPSettingInfo = ELEXmlUtil.ELPSettingInfoToRestoreInfo(configManagement.PrintSettingInfo.ELPInfo);
                printHistorySaveInfo.ALMSettingInfo = ELEXmlUtil.ALMSettingInfoToRestoreInfo(configManagement.ALMSettingInfo);
                printHistorySaveInfo.CpptInfo = ELEXmlUtil.CpptToRestoreInfo(configManagement.PrintSettingInfo.CPPT);
                printHistorySaveInfo.PrintPageCollection = printPageCollectionInfo;
                printHistorySaveInfo.PosterTotalSize = totalSize;
                printHistorySaveInfo.FileManageCollection = configManagement.FileManageCollection;
                printHistorySaveInfo.PixelCutWidth = pixelCutWidth;
                printHistorySaveInfo.TotalImageTrimRect = totalImageTrimRect;
                printHistorySaveInfo.Borderless = borderless;
                printHistorySaveInfo.BorderlessPrintArea = borderlessPrintArea;
            }));

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            // Steps run in order and stop at the first failure: job files, thumbnail, index entry,
            // then pruning and the index rewrite. An early return still passes through finally,
            // which releases the lock, dequeues one item and, if the queue is then empty, raises
            // EventSaveHistoryCompleted with this save's result.
            return Task.Run(() =>
            {
                ELEFileDefine.WriteELEFileResult result = ELEFileDefine.WriteELEFileResult.Success;
                try
                {
                    // Only one save runs this block at a time, so saves enqueued close together
                    // write their folders and the index one after another.
                    Monitor.Enter(LockTask);

                    result = HistoryFileModel.SaveHistory(dateHistory, enumModeType, printHistorySaveInfo);
                    if (result != ELEFileDefine.WriteELEFileResult.Success)
                    {
                        return result;
                    }

                    result = this.SaveThumbnail(dateHistory, enumModeType, printHistorySaveInfo);
                    if (result != ELEFileDefine.WriteELEFileResult.Success)
                    {
                        return result;
                    }

                    var cancellationToken = new CancellationToken();
                    // The entry is appended only after the job files and thumbnail exist, so a
                    // failed save adds no index entry.
                    this.WritePrintHistoryInfo(dateHistory, printHistorySaveInfo, cancellationToken);

                    if (Directory.Exists(ELEFileDefine.HISTORY_FOLDER_PATH))
                    {
                        // The folder list is read once and shared by both pruning steps.
                        string[] folder = Directory.GetDirectories(ELEFileDefine.HISTORY_FOLDER_PATH);

                        this.RemoveHistoryNotAvailable(folder);
                        this.RemoveHistoryOldest(ref folder);
                        // The index is written again because pruning may have removed entries
                        // after WritePrintHistoryInfo saved it.
                        this.UpdatePrintHistoryInfo(this.printHistoryInfo, cancellationToken);
                    }

                    Log.Logger.WriteLine("Save PrintHistory Success");
                    return result;
                }
                catch (IOException ex) when ((ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_HANDLE_DISK_FULL || (ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_DISK_FULL)
                {
                    // Disk-full errors from any step, including pruning and the index writes, are
                    // reported as DiskFullError; everything else becomes GeneralError.
                    result = ELEFileDefine.WriteELEFileResult.DiskFullError;
                    return result;
                }
                catch (Exception)
                {
                    result = ELEFileDefine.WriteELEFileResult.GeneralError;
                    return result;
                }
                finally
                {
                    Monitor.Exit(LockTask);
                    // Removes one item from the queue as the count of pending saves; it need not
                    // be this task's own item.
                    lock (QueueSaveHistory)
                    {
                        QueueSaveHistory.Dequeue();
                        if (QueueSaveHistory.Count == 0)
                        {
                            // The result is passed as the sender, boxed as object.
                            EventSaveHistoryCompleted?.Invoke(result, null);
                        }
                    }
                }
            });
        }
    }
}
