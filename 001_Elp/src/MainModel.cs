/*
 * Coordinates the editing session behind the main window. It owns the configuration, print history
 * and project file models, builds the active ModeModel for the chosen layout mode, and prints that
 * model's pages through the configured print model. The constructor starts two background loops.
 * One drains WaitingQueueForPrint by opening each dropped file with a direct-print handler and
 * printing it to the virtual driver queue. The other polls the spool folder for XPS jobs, adds an
 * XpsFileManagement entry with placeholder thumbnails for each job, and swaps in the real page
 * bitmaps as their PNG and DAT files appear. Both loops stop once isClosing is set; UI-bound
 * collections are only touched through DoActionAtUiThread, and usage counters and analytics events
 * are assembled here from the current print settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Elp.ALM;
using Elp.AP;
using Elp.Command;
using Elp.Common;
using Elp.Config;
using Elp.Config.DirectPrint;
using Elp.Config.ELEFile;
using Elp.Config.IO;
using static Elp.Config.PrintModel;
using Elp.ContentsVisibilities;
using Elp.ContentsVisibilities.Interfaces;
using Elp.DL;
using Elp.Log;
using Elp.OperationModels;
using Elp.OperationModels.Factory;
using Elp.Pages;
using Elp.Util;
using static Elp.AP.AppAnalyzeDefine;
using static Elp.ALM.ALMManager;
using static Elp.Defines.ELEFileDefine;
using static Elp.Util.DatFileReadUtil;
using Elp.Defines;
using Norrotia.Config.DirectPrint;

namespace Elp {
    /// <summary>
    /// MainModelクラス
    /// </summary>
    // Suppression is necessary because it is impossible to disclose details of the security to external program coders.
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", 
                                "CA1707:IdentifiersShouldNotContainUnderscores", 
                                Justification = "This is a measure for the parameter name input from outside.")]
    public class MainModel : BindableBase {
        /// <summary>
        /// Usage counter store. ExecuteALM and OnAlmTargetExecuted increment tags here and call
        /// Save after every single change, so each increment is persisted on its own; Dispose
        /// releases it.
        /// </summary>
        public ALMManager almMng = new ALMManager();

        /// <summary>
        /// Analytics handler. Values are staged per event name with setParamString or
        /// setParamNumber and only leave on sendParameters or sendUserProperties; the constructor
        /// decides opt-out and license state before any event is staged.
        /// </summary>
        private AppAnalyzeHandler AppHundler = new AppAnalyzeHandler();

        /// <summary>
        /// Shared stop flag read by both polling loops, every DAT read helper and
        /// DoActionAtUiThread. ClosingCommandExec sets it under LOCK_OBJ, and fatal FLPException
        /// paths set it directly. Once it is true, helpers return 0, null or an empty Rect, and UI
        /// actions are skipped.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// The single reader used for every DAT value in this class: job-level values through
        /// DatValueNumberJob and page-level values through DatValueNumberPage.
        /// </summary>
        private DatFileReader datFileReader;
        private Point viewElementLeftTop;
        private Rect viewPortClient;
        private ConfigManagement configManagement;
        private OperationManager operationMgr;
        private List<string> noExistFileList;
        private System.Printing.PageOrientation page_orientation;
        private double scrollToVerticalOffset;
        private double scrollToHorizontalOffset;

        private bool isScrollObjectTop;
        private Orientation pageDirection;
        private VerticalAlignment verticalAlignment;
        private EnumModeType enumModeType;
        private TransitionMode transitionMode;
        private StartPage startPage;
        private int inputPageNum;

        private bool isDropFileWaiting;
        private bool isOpenFileCancel;

        private bool isPrinted;

        /// <summary>
        /// -1 means no file is previewed. GetThumbnailCollection and SetFocus treat any value
        /// outside 0..Count-1 the same way, so a stale index after removals is harmless.
        /// </summary>
        private int previewCurrentIndex = -1;

        private bool isHidePrivacySettings;
        /// <summary>
        /// Handshake flag. ClearFileManageCollection sets it and blocks; the next PollingXpsFolder
        /// pass does the clearing and resets it in a finally block, which releases the waiting
        /// caller.
        /// </summary>
        private bool isClearXpsFilesAndHistory;

        /// <summary>
        /// Set only by the constructor, and only when update notification is enabled in the
        /// options. ShouldNotifyAppUpdate reads it.
        /// </summary>
        private bool hasNewVersion;

        /// <summary>
        /// One-shot values captured after a successful direct print: image size and resolution from
        /// an ImagePrint, document size from a PDFPrint. The next "input_data" event sends each
        /// value once and resets it to empty.
        /// </summary>
        private string directPrintImageSize = string.Empty;
        private string directPrintResolution = string.Empty;
        private string directPrintPdfSize = string.Empty;

        /// <summary>
        /// Milliseconds ClearFileManageCollection sleeps between checks of
        /// isClearXpsFilesAndHistory.
        /// </summary>
        private const int CLEAR_DATA_FILES_CHECK_INTERVAL = 200;
        private const int POLLING_XPS_HISTORY_TIME_OUT = 3000;
        /// <summary>
        /// Minimum number of hours between two update notifications in ShouldNotifyAppUpdate.
        /// </summary>
        private static readonly int UPDATE_NOTIF_INTERVAL_HOURS = 24;
        /// <summary>
        /// Static, so the lock is shared by every MainModel instance. It serializes
        /// ExecutePrinting, the closing flag write and the DAT reads in GetPageCount, GetPixelSize,
        /// GetResolution and GetExculudeBlankRect.
        /// </summary>
        private static readonly object LOCK_OBJ = new object();
        /// <summary>
        /// ログに出すソースファイル名
        /// </summary>
        private const string SourceFile = nameof(MainModel);

        /// <summary>
        /// Shared by the analytics server check and AppVerCheck. APDispatch casts it back to
        /// DownloadLibrary to read IsFailedDL.
        /// </summary>
        private IDownloadLibrary downloadLibrary;

        /// <summary>
        /// Set while the polling loop clears data, so pages still finishing for earlier jobs are
        /// not pushed into the ModeModel. It is reset when loadingXpsList becomes empty.
        /// </summary>
        private bool isSkipAddImageInfo;

        /// <summary>
        /// Raised from background threads as well as the caller's thread. The sender is the boxed
        /// integer error code, and the args carry the same code with its message parameters.
        /// </summary>
        public event EventHandler<FLPErrorEventArgs> ErrorEvent;
        /// <summary>
        /// Raised on the drop polling thread with START while a dropped file is processed or its
        /// spool job is watched, and with END once the queue is empty.
        /// </summary>
        public event EventHandler<DropStateChangeEventArgs> DropStateChangeEvent;
        /// <summary>
        /// Raised on the drop polling thread when a batch of dropped files begins, that is, when
        /// the first file is taken while IsDropFileWaiting is false.
        /// </summary>
        public event EventHandler<EventArgs> OpenFileStartEvent;
        /// <summary>
        /// Forwarded from the direct-print handler's progress event while Print runs, carrying file
        /// name, processed pages and total pages.
        /// </summary>
        public event EventHandler<OpenFileProgressArgs> OpenFileProgressEvent;

        /// <summary>
        /// Continuation of the XPS folder loop. It completes only after the loop sees isClosing and
        /// the fault handler has run; IsAllTaskCompleted checks it.
        /// </summary>
        public Task SinglePollingTask {
            get;
            private set;
        }

        /// <summary>
        /// The InitXpsInfo batch currently or most recently being awaited by PollingXpsFolder.
        /// </summary>
        public Task InitXpsInfoTask {
            get;
            private set;
        }

        /// <summary>
        /// Owns opening and saving project files. ELEFileInfo exposes the file it loaded, and its
        /// XpsFromProjectFileOrRollback list keeps project jobs out of per-job input analytics.
        /// </summary>
        private ELEFileModel ELEFileModel { get; } = new ELEFileModel();

        public string PrinterModelName {
            get;
            set;
        }

        public ModeModelBase ModeModel {
            get;
            private set;
        }

        public PrintHistoryModel PrintHistoryModel {
            get;
            private set;
        }

        /// <summary>
        /// Null only when PrintHistoryModel is null. UpdateProjectFileImageInfo consults it only
        /// when no project file info exists.
        /// </summary>
        public ELEHistoryFileInfo HistoryFileInfo {
            get {
                return this.PrintHistoryModel?.HistoryFileInfo;
            }
        }

        public ELEFileInfo ELEFileInfo {
            get {
                return this.ELEFileModel?.ELEFileInfo;
            }
        }

        /// <summary>
        /// One ImageInfo per spooled page, in arrival order. InitImageInfo adds entries on the UI
        /// thread with the loading bitmap; UpdateXpsInfo fills in the real bitmap; the clear step
        /// in PollingXpsFolder disposes and empties the list.
        /// </summary>
        public List<ImageInfo> ImageInfoList {
            get;
            private set;
        }

        /// <summary>
        /// Result of the analytics server check made in the constructor. When false the handler is
        /// opted out at start, and OnAPSetOptOut can never opt it back in.
        /// </summary>
        public bool CanGASend {
            get;
            private set;
        }
        /// <summary>
        /// While false, PollingDropFile treats the next queued file as the start of a batch: it
        /// sets the wait cursor and raises OpenFileStartEvent before opening the file.
        /// </summary>
        public bool IsDropFileWaiting {
            get {
                return this.isDropFileWaiting;
            }
            set {
                this.isDropFileWaiting = value;
                NotifyPropertyChanged(nameof(this.IsDropFileWaiting));
            }
        }

        /// <summary>
        /// When set, the next drop polling pass empties the whole queue and resets the flag. It is
        /// also checked before Open and before Print, so a file already in progress stops without
        /// printing and raises no error dialog.
        /// </summary>
        public bool IsOpenFileCancel {
            get {
                return this.isOpenFileCancel;
            }
            set {
                this.isOpenFileCancel = value;
                NotifyPropertyChanged(nameof(this.IsOpenFileCancel));
            }
        }

        /// <summary>
        /// Viewの左上の座標を取得・設定します。
        /// </summary>
        public Point ViewElementLeftTop {
            get {
                return this.viewElementLeftTop;
            }

            set {
                this.viewElementLeftTop = value;
                NotifyPropertyChanged(nameof(this.ViewElementLeftTop));
            }
        }

        public Rect ViewPortClient {
            get {
                return this.viewPortClient;
            }

            set {
                this.viewPortClient = value;
                NotifyPropertyChanged(nameof(this.ViewPortClient));
            }
        }

        /// <summary>
        /// ConfigManagementを取得・設定します。
        /// </summary>
        public ConfigManagement ConfigManagement {
            get {
                return this.configManagement;
            }

            set {
                this.configManagement = value;
                NotifyPropertyChanged(nameof(this.ConfigManagement));
            }
        }

        /// <summary>
        /// 印刷オプションを取得・設定します。
        /// </summary>
        public PrintSettingInfo PrintSettingInfo {
            // Reads and writes straight through ConfigManagement.PrintSettingInfo, so change
            // notification for this property comes from here, not from the configuration object.
            get {
                return this.ConfigManagement.PrintSettingInfo;
            }

            set {
                this.ConfigManagement.PrintSettingInfo = value;
                NotifyPropertyChanged(nameof(this.PrintSettingInfo));
            }
        }

        /// <summary>
        /// INputDataに表示するコレクションを取得します。
        /// </summary>
        public ObservableCollection<XpsFileManagement> FileManageItemsSource {
            get {
                // The live collection owned by ConfigManagement. FileManageCollectionChanged is
                // attached to it in the constructor.
                return this.ConfigManagement.FileManageCollection;
            }
        }

        /// <summary>
        /// The setter always notifies, even for an unchanged value, and also notifies
        /// ThumbnailCollection because that property is computed from this index.
        /// </summary>
        public int PreviewCurrentIndex {
            get {
                return this.previewCurrentIndex;
            }

            set {
                this.previewCurrentIndex = value;
                NotifyPropertyChanged(nameof(this.PreviewCurrentIndex));
                NotifyPropertyChanged(nameof(this.ThumbnailCollection));
            }
        }

        /// <summary>
        /// A fresh empty collection is returned on every read while no valid file is previewed.
        /// Otherwise it returns the live thumbnail collection of the previewed file, so edits to it
        /// show up directly.
        /// </summary>
        public ObservableCollection<Thumbnail> ThumbnailCollection {
            get {
                return GetThumbnailCollection();
            }
        }

        public List<string> NoExistFileList {
            get {
                return this.noExistFileList;
            }

            set {
                this.noExistFileList = value;
                NotifyPropertyChanged(nameof(this.NoExistFileList));
            }
        }

        public System.Printing.PageOrientation PageOrientation {
            get {
                return this.page_orientation;
            }

            set {
                this.page_orientation = value;
                NotifyPropertyChanged(nameof(this.PageOrientation));
            }
        }

        public double ScrollToVerticalOffset {
            get {
                return this.scrollToVerticalOffset;
            }

            set {
                this.scrollToVerticalOffset = value;
                NotifyPropertyChanged(nameof(this.ScrollToVerticalOffset));
            }
        }

        public double ScrollToHorizontalOffset {
            get {
                return this.scrollToHorizontalOffset;
            }

            set {
                this.scrollToHorizontalOffset = value;
                NotifyPropertyChanged(nameof(this.ScrollToHorizontalOffset));
            }
        }

        public bool IsScrollObjectTop {
            get {
                return this.isScrollObjectTop;
            }


            set {
                this.isScrollObjectTop = value;
                NotifyPropertyChanged(nameof(this.IsScrollObjectTop));
            }
        }

        public Orientation PageDirection {
            get {
                return this.pageDirection;
            }

            set {
                this.pageDirection = value;
                NotifyPropertyChanged(nameof(this.PageDirection));
            }
        }

        public VerticalAlignment VerticalAlignment {
            get {
                return this.verticalAlignment;
            }

            set {
                this.verticalAlignment = value;
                NotifyPropertyChanged(nameof(this.VerticalAlignment));
            }
        }

        public bool IsReadFirstPage { get; private set; }

        /// <summary>
        /// True only when at least one print queue exists and at least one input file is selected.
        /// </summary>
        public bool IsEnabledEditSelect {
            get {
                return GetIsEnabledEditSelect();
            }
        }

        public bool IsEnabledPrinter {
            get {
                return GetIsEnabledPrinter();
            }
        }

        public bool IsEnabledData {
            get {
                return GetIsEnabledData();
            }
        }
        public bool IsLoading { get; private set; }

        public AppVerCheck AppVerCheck { get; private set; }

        /// <summary>
        /// Visibility rules for each layout mode, including Nothing, built once in the constructor.
        /// </summary>
        public Dictionary<EnumModeType, IContentsVisibility> ModeTypeVisibilities {
            get;
            private set;
        }

        /// <summary>
        /// TransitionModeを取得・設定します。
        /// </summary>
        public TransitionMode TransitionMode {
            // The setter raises no change notification. InitImageInfo reads the backing field to
            // decide whether the history model or the project model is copying data files.
            get {
                return this.transitionMode;
            }

            set {
                if (this.transitionMode != value) {
                    this.transitionMode = value;
                }
            }
        }

        /// <summary>
        /// While true, InitXpsInfo waits in 100 ms steps before it adds a new file entry, so the
        /// entry never lands in FileManageCollection in the middle of a drag operation.
        /// </summary>
        public bool IsDragProcessing { get; set; }

        /// <summary>
        /// A task that was never started counts as completed. The two polling loops run until
        /// isClosing, so this becomes true only after closing, once both loops and any direct-print
        /// initialization have finished.
        /// </summary>
        public bool IsAllTaskCompleted {
            get {
                if (this.SinglePollingTask?.IsCompleted ?? true) {
                    if (this.SingleDropFilePollingTask?.IsCompleted ?? true) {
                        if (this.DirectPrintInitializeTask?.IsCompleted ?? true) {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        private string defaultPrinterName = "";
        /// <summary>
        /// Remembered printer name that CheckSetDefaultPrinter compares against the current system
        /// default.
        /// </summary>
        public string DefaultPrinterName {
            get { return this.defaultPrinterName; }
            set {
                this.defaultPrinterName = value;
                NotifyPropertyChanged(nameof(this.DefaultPrinterName));
            }
        }

        /// <summary>
        /// Set to true by the constructor when the region matches one of the listed region codes or
        /// could not be determined; nothing shown here sets it back.
        /// </summary>
        public bool IsHidePrivacySettings {
            get {
                return this.isHidePrivacySettings;
            }

            private set {
                this.isHidePrivacySettings = value;
                NotifyPropertyChanged(nameof(this.IsHidePrivacySettings));
            }
        }

        public bool HasNewVersion{
            get {
                return this.hasNewVersion;
            }

            private set {
                this.hasNewVersion = value;
            }
        }

        /// <summary>
        /// One-shot latch. After FileSorting reports the first unsupported drop, further
        /// unsupported files are dropped silently while it stays true.
        /// </summary>
        public bool IsNotSupportDropFiles { get; set; }

        /// <summary>
        /// One-shot latches for PollingDropFile results: paused queue (2) here, result 7 and result
        /// 9 below, and every other failure in IsNotReadFiles. Each latch shows its error only the
        /// first time.
        /// </summary>
        public bool IsFailedInitSpooler { get; set; }

        public bool IsFormDBOver { get; set; }

        public bool IsInsufficientMemoryNotShutDown { get; set; }

        public bool IsNotReadFiles { get; set; }

        /// <summary>
        /// While true, a new batch is not started: PollingDropFile returns before touching the
        /// queue head, so queued files wait instead of being cleared.
        /// </summary>
        public bool IsShowProgressDialog {
            get; set;
        }

        /// <summary>
        /// Gates the hand-off of fully loaded pages from the XPS polling loop to
        /// ModeModel.AddImageInfo. It is also reported as "add_in_edit" in input analytics.
        /// </summary>
        public bool IsEnableAddImageModeModel {
            get;
            set;
        }

        /// <summary>
        /// Initial navigation state shows only the Next button. These three properties change only
        /// through their Set methods and raise no notification.
        /// </summary>
        public Visibility PrevBtnVisiblity { get; private set; } = Visibility.Collapsed;

        public Visibility NextBtnVisiblity { get; private set; } = Visibility.Visible;

        public Visibility PrintBtnVisiblity { get; private set; } = Visibility.Collapsed;

        public EnumModeType EnumModeType {
            get {
                return this.enumModeType;
            }

            set {
                this.enumModeType = value;
                NotifyPropertyChanged(nameof(this.EnumModeType));
            }
        }

        public StartPage StartPage {
            get {
                return this.startPage;
            }

            set {
                this.startPage = value;
                NotifyPropertyChanged(nameof(this.StartPage));
            }
        }

        public int InputPageNum {
            get {
                return this.inputPageNum;
            }

            set {
                this.inputPageNum = value;
                NotifyPropertyChanged(nameof(this.InputPageNum));
            }
        }

        public bool IsPrinted {
            get {
                return this.isPrinted;
            }
            set {
                this.isPrinted = value;
            }
        }

        /// <summary>
        /// Files accepted by FileSorting, processed head first by the drop polling thread. That
        /// thread reads and removes items only through the UI dispatcher; FileSorting appends on
        /// the caller's thread.
        /// </summary>
        public ObservableCollection<DropFileInfo> WaitingQueueForPrint {
            get;
            private set;
        }

        /// <summary>
        /// Continuation of the drop polling loop. Like SinglePollingTask, it finishes only after
        /// isClosing is set.
        /// </summary>
        public Task SingleDropFilePollingTask {
            get;
            private set;
        }

        /// <summary>
        /// The latest direct-print Initialize call. It is run as a task and waited on immediately,
        /// so IsAllTaskCompleted can tell whether initialization is in progress.
        /// </summary>
        public Task DirectPrintInitializeTask {
            get;
            private set;
        }

        #region Method

        /// <summary>
        /// ClosingCommandExec
        /// </summary>
        /// <param name="param">param</param>
        public void ClosingCommandExec(object param) {
            // Taking LOCK_OBJ means the flag is set only after any running ExecutePrinting or DAT
            // read has finished. Both polling loops then stop at their next check.
            lock (LOCK_OBJ) {
                this.isClosing = true;
            }
        }
        /// <summary>
        /// プレビュー画面にスクロールするときフォーカスが当たった時のイトベントが発生する。
        /// そのため、スクロールメソッドを実行する。
        /// </summary>

        public void IsCheckedPreviewCheckedBox() {
            // Only re-raises IsEnabledEditSelect, so the view re-evaluates it when the preview
            // checkbox changes.
            NotifyPropertyChanged(nameof(IsEnabledEditSelect));
        }
        /// <summary>
        /// 印刷ジョブを実行する。
        /// </summary>
        public void ExecutePrinting() {
            Logger.WriteLineFunctionStart(SourceFile, nameof(ExecutePrinting));

            // The whole print run holds LOCK_OBJ, so closing and the DAT reads on the polling
            // threads wait until every page has been sent.
            lock (LOCK_OBJ) {

                // Fixed to true; every job printed here is flagged as GDI printing in the context.
                bool isGDIPrinting = true;

                // Read before any option changes. When borderless is off, page scaling is forced
                // off in the CPPT options.
                bool isBorderlessPrinting = this.PrintSettingInfo.CPPT.IsBorderlessON();

                bool useLogicalPageSize = this.ModeModel.UseLogicalPageForPrinting();
                var pageSizeForPrinting = this.ModeModel.GetPageSizeForPrinting();

                if (!isBorderlessPrinting) {
                    // Must run before GetCurrentPrintTicket below, because the ticket is taken
                    // from the current CPPT option state.
                    this.PrintSettingInfo.CPPT.SetElementSelectOption(CPPTDefine.PAGE_SCALING, null, CPPTDefine.OPTION_NAME_PAGE_SCALING_OFF, true);
                }

                // ビビッドドキュメントモードで固定印刷をすると、紙種が強制的に OHP フィルムにされてしまう不具合対応
                var userDefVividDocumentMode = this.PrintSettingInfo.GetUserDefVividDocumentMode();
                // Applied only when a user-defined value exists, and before the ticket is taken so
                // the printed ticket carries it.
                if (!string.IsNullOrEmpty(userDefVividDocumentMode)) {
                    this.PrintSettingInfo.CPPT.SetElementSelectOption(CPPTDefine.PAGE_VIVID_DOCUMENT_MODE, null, userDefVividDocumentMode, true);
                }

                // One ticket is captured and shared by every page of this run.
                var pt = PrintSettingInfo.CPPT.GetCurrentPrintTicket();
                var printingContext = new PrintingContext() {
                    PrintConfig = this.PrintSettingInfo,
                    PrintTicket = pt,
                    UseLogicalPageSize = useLogicalPageSize,
                    PageSizeForPrinting = pageSizeForPrinting,
                    IsGDIPrinting = isGDIPrinting,
                    PixelCutWidth = this.ModeModel.PixelCutWidth
                };

                // Pages go out one at a time in PrintPageCollection order, all with the same
                // context.
                foreach (var page in this.ModeModel.PrintPageCollection) {
                    this.ConfigManagement.PrintModel.Printing(page, printingContext);
                }

                Logger.WriteLineFunctionEnd(SourceFile, nameof(ExecutePrinting));
            }
        }

        /// <summary>
        /// 指定したディレクトリのすべてのファイルを削除する
        /// </summary>
        /// <param name="directoryPath">ディレクトリパス</param>
        public void DeleteAllFilesInTheDirectory(string directoryPath) {
            // A missing directory is a no-op.
            if (!Directory.Exists(directoryPath)) {
                return;
            }

            // 指定したディレクトリからすべてのファイルを取得し
            // 各ファイルを削除する
            foreach (string filePath in Directory.GetFiles(directoryPath, ReadXpsDefine.ALL_FILES_SEARCH_PATTERN, SearchOption.TopDirectoryOnly).ToList()) {
                // Skips files that disappeared between listing and deletion.
                if (File.Exists(filePath)) {
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// ModeModel生成メソッドです。
        /// EnumModeTypeに応じたModelを生成して、メンバの_mainModelに代入します。
        /// 
        /// <summary>
        public void CreateModeModel() {

            // Model生成ファクトリー
            var factory = new ModeModelFactory();

            // ここでGCによって回収させておかないと本来フォーカスしているページにフォーカスを当てる処理が正常に動作しない
            this.ModeModel?.Dispose();
            // The previous ModeModel is disposed before the new one is built, so the factory never
            // runs while the old model still holds its resources.
            GC.Collect();

            // ModelType別に印刷ハンドラを生成。
            this.ModeModel = factory.CreateModeModel(this.EnumModeType, this.ConfigManagement, this.ELEFileInfo, this.HistoryFileInfo, this.TransitionMode);

        }

        /// <summary>
        /// コレクション「ImageInfoList」を
        /// 挿入順にソートして返却します。
        /// </summary>
        public List<ImageInfo> GetSortedImageInfoList() {
            // テキストボックスに表示されているXpsファイルパスのリストを作成
            var xpsFilePathList = new List<string>();
            // Collects the XPS paths in the order they are listed in the input data collection.
            this.FileManageItemsSource.Aggregate(xpsFilePathList, (dstCollection, item) => {
                dstCollection.Add(item.XpsFilePath);
                return dstCollection;
            });

            // Sorts images by their source file's position in that list. OrderBy is stable, so
            // pages from one file keep their insertion order, and an image whose file is no longer
            // listed gets index -1 and sorts first. Example: files [A, B] and images B1, A1, A2
            // give A1, A2, B1.
            return this.ImageInfoList
                .OrderBy(info => xpsFilePathList.IndexOf(info.SrcXpsFilePath)).ToList();
        }

        /// <summary>
        /// プレビューフォーカスを設定します。
        /// </summary>
        public void SetFocus() {
            // An index outside the collection leaves the focus flags unchanged.
            if (this.PreviewCurrentIndex < 0 || this.PreviewCurrentIndex >= this.FileManageItemsSource.Count) {
                return;
            }
            // Clearing every flag first leaves exactly one focused file.
            CollectionUtil.ForEach(this.FileManageItemsSource, file => { file.IsFocused = false; });
            this.FileManageItemsSource[this.PreviewCurrentIndex].IsFocused = true;
        }

        /// <summary>
        /// PrevBtnVisiblityを設定します。
        /// </summary>
        public void SetPrevBtnVisiblity(Visibility visibility) {
            // The value is stored without notification; the view must read it after calling.
            this.PrevBtnVisiblity = visibility;
        }

        /// <summary>
        /// NextBtnVisiblityを設定します。
        /// </summary>
        public void SetNextBtnVisiblity(Visibility visibility) {
            this.NextBtnVisiblity = visibility;
        }

        /// <summary>
        /// PrintBtnVisiblityを設定します。
        /// </summary>
        public void SetPrintBtnVisiblity(Visibility visibility) {
            this.PrintBtnVisiblity = visibility;
        }

        /// <summary>
        /// ALM連携処理実行
        /// </summary>
        public void ExecuteALM() {
            // モードによってトップ分析タグは変動
            List<ALMTag> almTags = this.ModeModel.GetAlmTag(this.ConfigManagement);
            // 共通
            almTags?.Add(ALMTag.PRINT_TOTAL);

            // (TOP)Data off使用率：データの削除またはチェックマークを外しての印刷指示があった場合
            if (this.ConfigManagement.ALMSettingInfo.IsDeletedJob ||
                this.FileManageItemsSource.Any(mgr => !mgr.IsSelected)) {
                // Counted when a job was deleted in this session or any input file is unchecked at
                // print time.
                almTags?.Add(ALMTag.TOP_DATAOFF);
            }

            // (TOP)Favorites使用率：メニューバーより「選択したファイルをお気に入りに登録」を選択した場合
            if (this.TransitionMode == TransitionMode.Favorite) {
                // Favorite transitions add one more tag.
                almTags?.Add(ALMTag.TOP_FAVORITES);
            }

            // ログ出力先使用不可時の処理
            if (!CheckDiskSpaceUtil.CheckDiskSpace()) {
                // The disk check comes after the tags are collected but before any is counted, so
                // when it fails nothing is incremented or saved.
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }

            // Each tag is counted and saved in turn, so a failure partway leaves the earlier
            // increments on disk.
            almTags?.ForEach(tag => {
                this.almMng.CountUp(tag);
                this.almMng.Save(true);
            });
        }

        /// <summary>
        /// ALMを更新処理を実行
        /// </summary>
        /// <param name="tag"></param>
        public void OnAlmTargetExecuted(ALMTag tag, string tagValue = null) {
            // With a value the tag's property is overwritten; without one the tag is incremented.
            // Either way the store is saved at once.
            if (tagValue != null) {
                this.almMng.SetPropertiesValue(tag, tagValue);
            } else {
                this.almMng.CountUp(tag);
            }
            this.almMng.Save(true);
        }

        /// <summary>
        /// Set optOut of application analyze.
        /// </summary>
        public void OnAPSetOptOut(bool setting) {
            // A setting of true means opt out. Collection is enabled only when the server check
            // passed and the setting is false.
            if (this.CanGASend && !setting) {
                this.AppHundler.setOptout(false);
            } else {
                this.AppHundler.setOptout(true);
            }

            // The agreement is recorded regardless of CanGASend: false stores agree and true
            // stores disagree, both with the current agreement version, then the AP config is
            // written.
            if (setting == false) {
                this.ConfigManagement.AgInfo.APAgreement = AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_AGREE;
                this.ConfigManagement.AgInfo.APAgreementVer = AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_VER;
                this.ConfigManagement.WriteAPConfig();
            } else {
                this.ConfigManagement.AgInfo.APAgreement = AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_DISAGREE;
                this.ConfigManagement.AgInfo.APAgreementVer = AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_VER;
                this.ConfigManagement.WriteAPConfig();
            }
        }

        /// <summary>
        /// Set licenseAgreement of application analyze.
        /// </summary>
        public void OnAPSetLicenseAgreement(bool setting) {
            this.AppHundler.setLicenseAgreement(setting);
        }

        /// <summary>
        /// Send screenView of application analyze.
        /// </summary>
        public void OnAPSendScreenView(string screenName) {
            this.AppHundler.sendScreenView(screenName);
        }

        /// <summary>
        /// Send event parameters of Google Analytics.
        /// </summary>
        /// <param name="eventName"> event name.</param>
        /// <param name="paramValue"> event params.</param>
        public void OnAPSendEvent(string eventName, params string[] paramValue) {
            // Every event carries its own name, including unknown event names, which are sent with
            // nothing else.
            this.AppHundler.setParamString(eventName, "name", eventName);
            string modeType = string.Empty;

            // The mode label is shared by several cases. A poster with no ModeModel, and the
            // Nothing mode, leave it empty.
            switch (this.EnumModeType) {
                case EnumModeType.FreeLayout:
                    modeType = "FreeLayout";
                    break;
                case EnumModeType.Poster:
                    if (this.ModeModel != null) {
                        // A poster that uses a gap quantity is a tile poster; otherwise it is an
                        // overlap poster.
                        if (this.ModeModel.UseGapQuantity) {
                            modeType = "TilePoster";
                        } else {
                            modeType = "OverlapPoster";
                        }
                    }
                    break;
                case EnumModeType.PictureDocument:
                    modeType = "PageLayout";
                    break;
            }

            switch (eventName) {
                case "print_setting":
                    // Get count job
                    int copyNum = this.PrintSettingInfo.CPPT.GetParameterValueInt(CPPTDefine.JOB_COPIES_ALL_DOCUMENTS);
                    // Total sheets sent equals pages times copies. Example: 3 print pages with 2
                    // copies gives print_count 6.
                    int printCount = this.ModeModel.TotalPrintPageCount * copyNum;
                    this.AppHundler.setParamNumber(eventName, "print_count", printCount);

                    // Get count copy
                    this.AppHundler.setParamNumber(eventName, "copy_count", copyNum);

                    // Get mode type
                    this.AppHundler.setParamString(eventName, "mode", modeType);

                    // Get printer name
                    this.AppHundler.setParamString(eventName, "printer_name", this.PrinterModelName);

                    // Get media type
                    this.AppHundler.setParamString(eventName, "media_type", this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.PAGE_MEDIA_TYPE));

                    // Get media size
                    string mediaSize = this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.PAGE_MEDIA_SIZE);
                    // A custom size is reported with its dimensions. A width parameter of 210000
                    // becomes 210.0, giving the custom option name followed by "_210.0x297.0" for
                    // a 297000 height.
                    if (CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE.Equals(mediaSize)) {
                        // メディアサイズXYの取得
                        double width = this.PrintSettingInfo.CPPT.GetParameterValue(CPPTDefine.PAGE_MEDIA_SIZE_WIDTH) * 0.001;
                        double height = this.PrintSettingInfo.CPPT.GetParameterValue(CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT) * 0.001;
                        mediaSize = $"{mediaSize}_{width:F1}x{height:F1}";
                    }
                    this.AppHundler.setParamString(eventName, "media_size", mediaSize);

                    // Get poster detail print setting
                    if (this.EnumModeType == EnumModeType.Poster) {
                        // Get borderless
                        string borderless = "On";
                        // Any option other than the off option is reported as "On".
                        if (this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.PAGE_BORDERLESS) == CPPTDefine.OPTION_NAME_BORDERLESS_OFF) {
                            borderless = "Off";
                        }
                        this.AppHundler.setParamString(eventName, "borderless", borderless);

                        // Get m x n
                        this.AppHundler.setParamString(eventName, "division_num", this.PrintSettingInfo.ELPInfo.PosterSplitColumnCount.ToString() + "x" + this.PrintSettingInfo.ELPInfo.PosterSplitRowCount.ToString());

                        // Get parameter
                        if (this.ModeModel.UseGapQuantity) {
                            // Converted from pixels to millimetres and rounded to one decimal. The
                            // cast to long then drops the decimal, so 12.34 mm is sent as 12.
                            var value = SizeUnitConvertUtil.ConvertFromPixel(this.PrintSettingInfo.ELPInfo.PixelGapQuantity, SizeUnitTypes.Millimeter);
                            this.AppHundler.setParamNumber(eventName, "parameter", (long)Math.Round(value, 1, MidpointRounding.AwayFromZero));
                        } else {
                            var value = SizeUnitConvertUtil.ConvertFromPixel(this.PrintSettingInfo.ELPInfo.PixelGlueWidth, SizeUnitTypes.Millimeter);
                            this.AppHundler.setParamNumber(eventName, "parameter", (long)Math.Round(value, 1, MidpointRounding.AwayFromZero));
                        }

                        // Get total size
                        double totalWidth = this.PrintSettingInfo.ELPInfo.PosterTotalSizeWidth;
                        double totalHeight = this.PrintSettingInfo.ELPInfo.PosterTotalSizeHeight;
                        // Rounded to one decimal and formatted with F1, so a 420.04 mm width
                        // becomes "420.0".
                        totalWidth = Math.Round(SizeUnitConvertUtil.ConvertFromPixel(totalWidth, SizeUnitTypes.Millimeter), 1);
                        totalHeight = Math.Round(SizeUnitConvertUtil.ConvertFromPixel(totalHeight, SizeUnitTypes.Millimeter), 1);
                        this.AppHundler.setParamString(eventName, "total_size", totalWidth.ToString("F1") + "x" + totalHeight.ToString("F1"));
                    }

                    // Get color mode
                    string colorMode = "Color";
                    // Only the exact color option name counts as Color; every other output color
                    // option is reported as Mono.
                    if (this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.PAGE_OUTPUT_COLOR) == CPPTDefine.PAGE_COLORMODE_OPTION_NAME_COLOR) {
                        colorMode = "Color";
                    } else {
                        colorMode = "Mono";
                    }
                    this.AppHundler.setParamString(eventName, "color_mode", colorMode);

                    // Free Layout
                    if (this.enumModeType == EnumModeType.FreeLayout) {
                        // With automatic duplex, one-sided gives "Off". Otherwise the value stays
                        // "Auto" and the binding edge is added from the two-sided option name.
                        // Non-automatic duplex is "Manual".
                        bool isDuplexAutoSetting = this.ModeModel.IsDuplexAutomatic();

                        // Get Duplex
                        string duplex = "Auto";
                        if (isDuplexAutoSetting) {
                            if (this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.DUPLEX_ALL_DOCUMENTS) == CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) {
                                duplex = "Off";
                            } else {
                                string duplexOptName = this.PrintSettingInfo.CPPT.GetDuplexOptName(Elp.Defines.Duplex.CobOn);
                                if (duplexOptName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG)) {
                                    this.AppHundler.setParamString(eventName, "binding", "LongEdge");

                                } else if (duplexOptName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_SHORT)) {
                                    this.AppHundler.setParamString(eventName, "binding", "ShortEdge");
                                }
                            }
                        }
                        // Auto & plain
                        else {
                            duplex = "Manual";
                        }
                        this.AppHundler.setParamString(eventName, "duplex", duplex);

                        // Get object
                        this.AppHundler.setParamNumber(eventName, "object_num", this.ModeModel.ImageInfoCollection.Count());

                        // Get page
                        this.AppHundler.setParamNumber(eventName, "page_num", this.ModeModel.TotalPrintPageCount);

                        // Get input
                        this.AppHundler.setParamNumber(eventName, "input_data_num", this.ConfigManagement.FileManageCollection.Count());
                    }

                    // Picture document
                    if (this.EnumModeType == EnumModeType.PictureDocument) {
                        // Same duplex and binding rules as the free layout branch.
                        bool isDuplexAutoSetting = this.ModeModel.IsDuplexAutomatic();

                        // Get Duplex
                        string duplex = "Auto";
                        if (isDuplexAutoSetting) {
                            if (this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.DUPLEX_ALL_DOCUMENTS) == CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED) {
                                duplex = "Off";
                            } else {
                                string duplexOptName = this.PrintSettingInfo.CPPT.GetDuplexOptName(Elp.Defines.Duplex.CobOn);
                                if (duplexOptName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG)) {
                                    this.AppHundler.setParamString(eventName, "binding", "LongEdge");

                                } else if (duplexOptName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_SHORT)) {
                                    this.AppHundler.setParamString(eventName, "binding", "ShortEdge");
                                }
                            }
                        }
                        // Auto & plain
                        else {
                            duplex = "Manual";
                        }
                        this.AppHundler.setParamString(eventName, "duplex", duplex);

                        // 2in1,4in1.
                        var nin1Mode = this.PrintSettingInfo.ELPInfo.SelectedNin1Mode;
                        var layoutNin1Mode = "Off";

                        // Only the five listed N-in-1 modes get a label; any other value is
                        // reported as "Off".
                        switch (nin1Mode) {
                            case Nin1Mode.Cob2in1:
                                layoutNin1Mode = "2in1";
                                break;
                            case Nin1Mode.Cob4in1:
                                layoutNin1Mode = "4in1";
                                break;
                            case Nin1Mode.Cob6in1:
                                layoutNin1Mode = "6in1";
                                break;
                            case Nin1Mode.Cob9in1:
                                layoutNin1Mode = "9in1";
                                break;
                            case Nin1Mode.Cob16in1:
                                layoutNin1Mode = "16in1";
                                break;
                            default:
                                break;
                        }

                        this.AppHundler.setParamString(eventName, "page_layout", layoutNin1Mode);

                        // Get page
                        this.AppHundler.setParamNumber(eventName, "page_num", this.ModeModel.TotalPrintPageCount);

                        // Get input
                        this.AppHundler.setParamNumber(eventName, "input_data_num", this.ConfigManagement.FileManageCollection.Count());
                    }

                    // Get print job
                    this.AppHundler.setParamString(eventName, "print_grade", this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.PAGE_OUTPUT_QUALITY));

                    // Get start from APP
                    string startFromApp = "StandAlone";

                    // 選択状態で画像情報を持つファイルの一覧を取得する
                    List<XpsFileManagement> selectedFiles = null;
                    // Keeps the selected files that own at least one thumbnail whose image name
                    // matches the PngFilePath of an image placed in the ModeModel, so only files
                    // that contribute to the layout are considered.
                    if (this.ModeModel != null) {
                        selectedFiles = this.ConfigManagement.FileManageCollection
                                                .Where(mgr => mgr.IsSelected && mgr.ThumbnailCollection.Any(thumbnail => this.ModeModel.ImageInfoCollection.Any(ii => ii.PngFilePath.Equals(thumbnail.ImageFileName))))
                                                .ToList();
                    }

                    // In default start, a start project file wins. Otherwise any contributing file
                    // with one of the three direct-open identifiers gives "StandAlone", and
                    // anything else gives "VirtualDriver". With no ModeModel the list stays null
                    // and the label stays "StandAlone".
                    if (this.ConfigManagement.StartFromAPP == StartFromAPP.Default) {
                        if (!string.IsNullOrEmpty(this.ConfigManagement.StartProjectFile)) {
                            startFromApp = "ProjectFile";
                        } else if (selectedFiles != null) {
                            if (selectedFiles.Any(jobMgr => jobMgr.ApplicationIdentifier.Equals("IM") || jobMgr.ApplicationIdentifier.Equals("OF") || jobMgr.ApplicationIdentifier.Equals("PD"))) {
                                startFromApp = "StandAlone";
                            } else {
                                startFromApp = "VirtualDriver";
                            }
                        }
                    } else if (this.configManagement.StartFromAPP == StartFromAPP.EPPE) {
                        startFromApp = "EPPE";
                    } else if (this.configManagement.StartFromAPP == StartFromAPP.Portal) {
                        startFromApp = "CISC";
                    }

                    this.AppHundler.setParamString(eventName, "launch_mode", startFromApp);

                    // Get transition
                    string transitionType = this.TransitionMode.ToString();
                    // File open transitions are reported as "Project"; every other transition uses
                    // its enum name.
                    if (this.TransitionMode == TransitionMode.FileOpen) {
                        transitionType = "Project";
                    }

                    this.AppHundler.setParamString(eventName, "transition_type", transitionType);

                    break;

                case "update_notifications":
                    // The caller passes the operation as the first parameter.
                    this.AppHundler.setParamString(eventName, "Operation", paramValue[0]);
                    break;

                case "input_data":
                    // For a project file, page_num is the sum of PAGE_NUM over the DAT files of
                    // every job loaded from the project. Example: jobs with 3 and 5 pages give 8.
                    // A non-numeric value makes int.Parse throw.
                    if (paramValue[0] == "file_type" && paramValue[1] == "ProjectFile") {
                        this.AppHundler.setParamString(eventName, "name", eventName);
                        this.AppHundler.setParamString(eventName, "file_type", "ProjectFile");
                        int projectPageNum = 0;
                        foreach (var xpsPath in ELEFileModel.XpsFromProjectFileOrRollback) {
                            string xpsDatFilePath = FilePathUtil.GetDatFilePath((string)xpsPath);
                            projectPageNum += int.Parse(datFileReader.ReadTextValue(xpsDatFilePath, DatValueNumberJob.PAGE_NUM));
                        }

                        this.AppHundler.setParamNumber(eventName, "page_num", projectPageNum);
                    } else if (paramValue[0] == "file_type" && paramValue[1] == "HistoryFile") {
                        this.AppHundler.setParamString(eventName, "name", eventName);
                        this.AppHundler.setParamString(eventName, "file_type", "HistoryFile");
                        this.AppHundler.setParamString(eventName, "history_index", paramValue[2]);
                        int historyPageNum = 0;
                        foreach (var xpsPath in PrintHistoryModel.XpsFromProjectFileOrRollback) {
                            string xpsDatFilePath = FilePathUtil.GetDatFilePath((string)xpsPath);
                            historyPageNum += int.Parse(datFileReader.ReadTextValue(xpsDatFilePath, DatValueNumberJob.PAGE_NUM));
                        }

                        this.AppHundler.setParamNumber(eventName, "page_num", historyPageNum);
                    } else {
                        // Otherwise the first parameter is the job's DAT path, as passed by
                        // UpdateXpsInfo when a job's last page is loaded.
                        bool isOpenDataFile = false;
                        bool isOpenFromVirtualDriver = false;

                        if (this.ConfigManagement.StartFromAPP == StartFromAPP.Default) {
                            // If open the direct print file, then set value of from is EPPE, EPPC.
                            XpsFileManagement lastTargetInfo = null;
                            // 選択状態で画像情報を持つファイルのうち一番最後のものを取得する
                            if (this.ModeModel != null) {
                                // The origin is taken from the last contributing selected file;
                                // with no ModeModel, from the last selected file. With neither, no
                                // "from" value is sent.
                                lastTargetInfo = this.ConfigManagement.FileManageCollection
                                                .Where(mgr => mgr.IsSelected && mgr.ThumbnailCollection.Any(thumbnail => this.ModeModel.ImageInfoCollection.Any(ii => ii.PngFilePath.Equals(thumbnail.ImageFileName))))
                                                .LastOrDefault();
                            } else if (this.ConfigManagement.FileManageCollection.Count > 0) {
                                lastTargetInfo = this.ConfigManagement.FileManageCollection.Where(x => x.IsSelected).LastOrDefault();
                            }

                            if (lastTargetInfo != null) {
                                if (lastTargetInfo.ApplicationIdentifier.Equals("IM") || lastTargetInfo.ApplicationIdentifier.Equals("OF") || lastTargetInfo.ApplicationIdentifier.Equals("PD")) {
                                    this.AppHundler.setParamString(eventName, "from", "Direct");
                                    isOpenDataFile = true;
                                } else {
                                    this.AppHundler.setParamString(eventName, "from", "VirtualDriver");
                                    isOpenFromVirtualDriver = true;
                                }
                            }
                        } else if (this.configManagement.StartFromAPP == StartFromAPP.EPPE) {
                            this.AppHundler.setParamString(eventName, "from", "EPPE");
                        }

                        // Get file type
                        string xpsDatFilePath = paramValue[0];
                        string identifer = this.datFileReader.ReadTextValue(xpsDatFilePath, DatValueNumberJob.IDENTIFIER);

                        string pageNum = this.datFileReader.ReadTextValue(xpsDatFilePath, DatValueNumberJob.PAGE_NUM);

                        // A job with an empty identifier is reported as type "None" with its page
                        // count and media size.
                        if (identifer == "") {
                            this.AppHundler.setParamString(eventName, "file_type", "None");
                            this.AppHundler.setParamString(eventName, "page_num", pageNum);
                            OnAPSendLoadImageData(xpsDatFilePath);

                        } else {
                            // The extension comes from the job's document name. Extension group 5
                            // is reported as "Other", and a leading dot is removed, so ".pdf"
                            // becomes "pdf".
                            string extension = Path.GetExtension(this.datFileReader.ReadTextValue(xpsDatFilePath, DatValueNumberJob.DOC_NAME));
                            int extGroup = DropFileExtensionUtility.GetExtGroup(extension);
                            extension = extGroup != 5 ? extension : "Other";
                            if (extension.Contains(".")) {
                                extension = extension.Remove(0, 1);
                            }
                            this.AppHundler.setParamString(eventName, "file_type", extension);

                            // Get page
                            if (extGroup == 3 || extGroup == 1 || extGroup == 2 || extGroup == 4 || extGroup == 5) {
                                this.AppHundler.setParamString(eventName, "page_num", pageNum);
                            }

                            if (isOpenDataFile) {
                                // The stored direct-print values are sent once and cleared, so a
                                // later job cannot reuse them.
                                if (extGroup == 0) {
                                    // Get image size
                                    if (!string.IsNullOrEmpty(this.directPrintImageSize)) {
                                        this.AppHundler.setParamString(eventName, "image_size", this.directPrintImageSize);
                                        this.directPrintImageSize = string.Empty;
                                    }

                                    // Get resolution
                                    if (!string.IsNullOrEmpty(this.directPrintResolution)) {
                                        this.AppHundler.setParamString(eventName, "resolution", this.directPrintResolution);
                                        this.directPrintResolution = string.Empty;
                                    }

                                } else if (extGroup == 4) {
                                    if (!string.IsNullOrEmpty(this.directPrintPdfSize)) {
                                        this.AppHundler.setParamString(eventName, "media_size", this.directPrintPdfSize);
                                        this.directPrintPdfSize = string.Empty;
                                    }
                                }
                            } else if (isOpenFromVirtualDriver) {
                                // Get page size
                                this.OnAPSendLoadImageData(xpsDatFilePath);
                            }
                        }

                        // Get add in edit
                        this.AppHundler.setParamString(eventName, "add_in_edit", this.IsEnableAddImageModeModel.ToString());
                    }
                    break;

                case "error_message":
                    this.AppHundler.setParamString(eventName, "type", paramValue[0]);
                    // The second parameter must parse as an integer. A code with no ErrorID member
                    // is sent as the raw string.
                    string errorName = Enum.GetName(typeof(ErrorID), int.Parse(paramValue[1]));
                    this.AppHundler.setParamString(eventName, "id", errorName ?? paramValue[1]);
                    break;

                case "print_cancel":
                    this.AppHundler.setParamString(eventName, "mode", modeType);
                    break;

                case "remove_history":
                    break;

                case "save_projectfile":
                    this.AppHundler.setParamString(eventName, "mode", modeType);
                    // Counts are sent only for the two modes that place images; poster saves send
                    // just the mode.
                    if (this.enumModeType == EnumModeType.PictureDocument || this.enumModeType == EnumModeType.FreeLayout) {
                        this.AppHundler.setParamNumber(eventName, "object_num", this.ModeModel.ImageInfoCollection.Count());
                        this.AppHundler.setParamNumber(eventName, "page_num", this.ModeModel.TotalPrintPageCount);
                        this.AppHundler.setParamNumber(eventName, "input_data_num", this.ConfigManagement.FileManageCollection.Count());
                    }
                    break;

                case "add_favorite":
                    this.AppHundler.setParamString(eventName, "mode", modeType);
                    break;

                case "app_shutdown":
                    // Both parameters are required; fewer than two throws
                    // IndexOutOfRangeException.
                    this.AppHundler.setParamString(eventName, "parameter", paramValue[0]);
                    this.AppHundler.setParamString(eventName, "exit_page", paramValue[1]);
                    break;
                default:
                    break;
            }

            // Sending happens after all parameters for this event name have been staged.
            this.AppHundler.sendParameters(eventName);
        }

        /// <summary>
        /// Send timing analtyze event parameter of Google Analytics.
        /// </summary>
        /// <param name="eventName"> event name.</param>
        /// <param name="paramValue"> event params.</param>
        public void OnAPSendTiming(string eventName, params string[] paramValue) {
            this.AppHundler.setParamString(eventName, "name", eventName);

            // File load timing takes a type and a value; every other timing event takes only a
            // value.
            if (eventName == "file_load") {
                this.AppHundler.setParamString(eventName, "type", paramValue[0]);
                this.AppHundler.setParamString(eventName, "value", paramValue[1]);
            } else {
                this.AppHundler.setParamString(eventName, "value", paramValue[0]);
            }

            this.AppHundler.sendParameters(eventName);
        }

        /// <summary>
        /// Send user properties of Google Analytics.
        /// </summary>
        /// <param name="property"> user property name.</param>
        /// <param name="value"> user property value.</param>
        public void OnAPSendUserProperties(string property, string value = null) {
            // Get printer selected
            if (property.Equals("init") || property.Equals("selected_printer")) {
                this.AppHundler.setParamString("UserProperty", "selected_printer", this.PrinterModelName);
            }

            // Get name printer registration
            if (property.Equals("init")) {
                this.AppHundler.setParamNumber("UserProperty", "printer_registration", this.PrintSettingInfo.PrintQueueCollection.Count());
            }

            // Get print volume
            if (property.Equals("print_volume")) {
                this.AppHundler.setParamString("UserProperty", "print_volume", value);
            }

            // Get form count
            if (property.Equals("init") || property.Equals("form_db_num")) {
                long count = 0;
                // Any failure reading the form count is reported as 0.
                try {
                    count = PrinterStatusUtil.GetFormCount(this.PrintSettingInfo.Queue.FullName);
                } catch {
                    // Prefer not to log because this parameter is not used as an evaluation index.
                }
                this.AppHundler.setParamNumber("UserProperty", "form_db_num", count);
            }

            // Get update notification
            if (property.Equals("init") || property.Equals("update_notification")) {
                // An explicit value overrides the saved option, so the new setting can be reported
                // before it is stored.
                string updateNotification = value != null ? value : (this.ConfigManagement.OptionInfo.IsShowUpdateNotify ? "On" : "Off");
                this.AppHundler.setParamString("UserProperty", "update_notification", updateNotification);
            }

            // Get history print
            if (property.Equals("init") || property.Equals("history_print")) {
                string historyPrint = value != null ? value : (this.ConfigManagement.OptionInfo.IsSavePrintHistory ? "On" : "Off");
                this.AppHundler.setParamString("UserProperty", "history_print", historyPrint);
            }

            // Get favorite registration count
            if (property.Equals("init") || property.Equals("favorite_registration")) {
                this.AppHundler.setParamNumber("UserProperty", "favorite_registration", this.ConfigManagement.FavoriteCollection.Count());
            }

            this.AppHundler.sendUserProperties();
        }

        /// <summary>
        /// Send buffered events of application analyze.
        /// </summary>
        public void APDispatch() {
            // Buffered events are dispatched only when the download library has not failed;
            // otherwise they stay buffered.
            if (!((DownloadLibrary)this.downloadLibrary).IsFailedDL) {
                this.AppHundler.Dispatch();
            }
        }

        /// <summary>
        /// ドロップされたファイルを処理する。
        /// 印刷対象ファイルはキューに登録
        /// 対象ファイルをキューから削除する
        /// 正常判定する
        /// </summary>
        /// <param name="filePathList">添付ファイルURI</param>
        public void FileSorting(string[] filePathList) {
            // Each path is classified by its extension group before it is queued. A null array
            // queues nothing.
            var fileInfoList = new ObservableCollection<DropFileInfo>();

            if (filePathList != null) {
                foreach (var item in filePathList) {
                    string extension = Path.GetExtension(item);
                    fileInfoList.Add(new DropFileInfo(item, extension, DropFileExtensionUtility.GetExtGroup(extension), Path.GetFileName(item)));
                }
            }

            foreach (var fileInfo in fileInfoList) {
                // 対応外の拡張子の場合
                if (fileInfo.ExtGroup == 5) {
                    if (false == this.IsNotSupportDropFiles) {
                        // -- ログ開始 --
                        int errorCode = 25;
                        // GoogleAnalyticsの送信項目を設定
                        this.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                        var objs = new object[] { string.Empty, };
                        var errArgs = new FLPErrorEventArgs(errorCode, objs);
                        this.ErrorEvent?.Invoke(errorCode, errArgs);

                        this.IsNotSupportDropFiles = true;
                    }
                } else {
                    // Supported files keep their drop order, and the drop polling thread processes
                    // them from the head.
                    this.WaitingQueueForPrint.Add(fileInfo);
                }
            }
        }

        public ReadELEFileResult OpenProject(string projectFilePath, ReadConfirmCallback confirmCallback, CancellationToken cancellationToken, ref string projectFileAppVersion) {
            var configMgr = this.ConfigManagement;
            // The current mode's print settings are saved before the project replaces the
            // configuration through the ref argument.
            configMgr.PrintSettingInfo.SaveModelSetting(EnumModeType);

            // ClearFileManageCollection is passed as a callback and blocks until the XPS polling
            // loop has cleared the current data, so this call must not run on that loop's own
            // thread.
            var result = this.ELEFileModel.Open(projectFilePath, ClearFileManageCollection, confirmCallback, cancellationToken, ref configMgr, out projectFileAppVersion);
            if (result == ReadELEFileResult.Success) {
                // Only a full success takes the mode and printer from the file and rebinds the
                // saved images.
                this.EnumModeType = this.ELEFileInfo.EnumModeType;
                this.PrinterModelName = this.ELEFileInfo.PrinterModelName;

                // Saved images get the loading placeholder first. Those whose pages are already in
                // ImageInfoList are filled in at once; the rest are filled in later by
                // UpdateProjectFileImageInfo as UpdateXpsInfo loads each page.
                var projectImageCollection = InitImageInfoForOpen(); ;
                UpdateImageInfoForOpen(projectImageCollection);
            }

            // A data-only success still counts as a load for analytics and usage counters.
            if (result == ReadELEFileResult.Success || result == ReadELEFileResult.Success_DataOnly) {
                this.OnAPSendUserProperties("selected_printer");
                this.OnAPSendUserProperties("form_db_num");
                this.OnAPSendEvent("input_data", "file_type", "ProjectFile");
                this.OnAlmTargetExecuted(ALMTag.LOAD);
            }
            return result;
        }

        public void ClearProjectInfo() {
            this.ELEFileModel?.ClearFileInfo();
        }

        public WriteELEFileResult SaveProject(string projectFilePath, CancellationToken cancellationToken) {
            var result = WriteELEFileResult.GeneralError;

            IList<PrintPage> orgPrintPages = null;
            try {
                // GetSavePrintPages supplies the pages to write. The finally block always hands
                // them back to ClearSavePrintPages, whether Save succeeds, reports an error or
                // throws.
                orgPrintPages = this.ModeModel.GetSavePrintPages();
                result = this.ELEFileModel.Save(projectFilePath, this.EnumModeType, this.ConfigManagement, orgPrintPages, cancellationToken);
                if (result == WriteELEFileResult.Success) {
                    // The saved state and the save counters change only on success.
                    this.ModeModel.OperationMgr.IsSaved = true;
                    this.OnAlmTargetExecuted(ALMTag.SAVE);
                    this.OnAPSendEvent("save_projectfile");
                }

            } finally {
                // Undo the working page
                if (orgPrintPages != null) {
                    this.ModeModel.ClearSavePrintPages(orgPrintPages);
                }
            }
            return result;
        }

        public void SaveModelSetting() {
            this.ConfigManagement.PrintSettingInfo.SaveModelSetting(this.EnumModeType);
        }

        public string GetDefaultPrinterName() {
            try {
                // Any failure, including the absence of a default queue, returns an empty string.
                var printServer = new LocalPrintServer();
                var name = printServer.DefaultPrintQueue.FullName;
                printServer.Dispose();
                return name;
            } catch (Exception) {
                return "";
            }
        }

        public bool SetDefaultPrinter(string printerName) {
            try {
                var printServer = new LocalPrintServer();
                // The queue is matched by exact FullName, and the first match becomes the default.
                var queueCol = printServer.GetPrintQueues().Where(queue => queue.FullName == printerName);
                if (queueCol.Count() > 0) {
                    printServer.DefaultPrintQueue = queueCol.ElementAt(0);
                    // Commit writes the new default back to the print server; false is returned
                    // when no queue matches or any step throws.
                    printServer.Commit();
                    printServer.Dispose();
                    return true;
                } else {
                    return false;
                }
            } catch (Exception) {
                return false;
            }
        }

        public bool CheckSetDefaultPrinter() {
            try {
                string nowDefaultPrinterName = GetDefaultPrinterName();
                // True only when a name was remembered, the current default is the virtual printer
                // driver, and it differs from the remembered name, that is, when the default was
                // switched to the virtual driver afterwards.
                if (defaultPrinterName != "" && Elp.Defines.PrintDefines.VIRTUAL_PRINTER_DRIVER_NAME == nowDefaultPrinterName && nowDefaultPrinterName != defaultPrinterName) {
                    return true;
                } else {
                    return false;
                }
            } catch(Exception) {
                return false;
            }
        }

        /// <summary>
        /// ResetPreviewCurrentIndex
        /// </summary>
        public void ResetPreviewCurrentIndex() {
            // Setting -1 and then the old value makes bound views see a real change and rebuild
            // the thumbnails, even when the index itself does not change.
            int idx = PreviewCurrentIndex;
            PreviewCurrentIndex = -1;
            PreviewCurrentIndex = idx;
        }

        public bool ShouldNotifyAppUpdate() {
            // Portal starts count as default starts for update notification.
            bool startFromAppDefault = (this.ConfigManagement.StartFromAPP == StartFromAPP.Default || this.ConfigManagement.StartFromAPP == StartFromAPP.Portal);

            // A notification also requires the option to be on, a newer version and a successful
            // version download.
            if (startFromAppDefault && this.ConfigManagement.OptionInfo.IsShowUpdateNotify && this.HasNewVersion && this.AppVerCheck.IsSuccessfulDL) {
                var lastDtText = ConfigManagement.UpdateNotifInfo.LastNotifDate;
                // The stored timestamp is parsed with the invariant culture, matching how it is
                // written below.
                var lastDateTime = DateTimeUtil.GetDateTimeFromString(lastDtText, CultureInfo.InvariantCulture);
                var nowDateTime = DateTime.Now;
                // At most one notification per interval. Example: last notified at 09:00 and now
                // 10:00 the next day; more than 24 hours have passed, so it returns true and
                // stores the new time.
                if (DateTimeUtil.HasPassedHours(lastDateTime, nowDateTime, UPDATE_NOTIF_INTERVAL_HOURS)) {
                    ConfigManagement.UpdateNotifInfo.LastNotifDate = nowDateTime.ToString(CultureInfo.InvariantCulture);
                    return true;
                }
                return false;
            } else {
                return false;
            }

        }
        #endregion

        /// <summary>
        /// プロパティ「IsColor」を基に、
        /// 各ImageInfoのカラー表示可能性を更新するメソッド。
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnPropertyChanged(sender, e);
            // Color mode changes from the configuration, print model or history model all arrive
            // here, because the constructor subscribes this handler to all three.
            switch (e.PropertyName) {
                case "ColorMode":
                    this.OnIsColorChanged();
                    break;
            }
        }

        protected override void Dispose(bool disposing) {
            if (this.Disposed) {
                return;
            }
            if (disposing) {
                // Handlers attached in the constructor are detached before the configuration is
                // disposed, so no change event reaches a half-disposed model.
                AppHundler.Dispose();
                almMng.Dispose();
                this.configManagement.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
                this.configManagement.PrintModel.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
                this.configManagement.FileManageCollection.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.FileManageCollectionChanged);
                this.configManagement.Dispose();
                this.PrintHistoryModel.Dispose();
                // Static wrapper, released together with this model.
                CPRapiWrapper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 現在のカラーモードを各ImageInfoに反映します。
        /// </summary>
        private void OnIsColorChanged() {
            // Every image placed in the current ModeModel takes the current color mode, then the
            // print pages are re-announced so previews redraw.
            bool isColor = this.IsColor();
            foreach (var imageInfo in this.ModeModel.ImageInfoCollection) {
                imageInfo.IsColor = isColor;
            }
            NotifyPropertyChanged("PrintPageCollection");
        }

        /// <summary>
        /// プレビュー対象ファイルのサムネイル一覧を取得します。
        /// </summary>
        private ObservableCollection<Thumbnail> GetThumbnailCollection() {
            var thumbnails = new ObservableCollection<Thumbnail>();
            // Any valid index returns the file's own thumbnail collection; otherwise an empty one.
            if (this.FileManageItemsSource.Any() && this.PreviewCurrentIndex > -1 && this.PreviewCurrentIndex < this.FileManageItemsSource.Count) {
                thumbnails = this.FileManageItemsSource[this.PreviewCurrentIndex].ThumbnailCollection;
            }
            return thumbnails;
        }

        private bool GetIsEnabledEditSelect() {
            bool isEnabledPrinter = GetIsEnabledPrinter();
            bool isEnabledData = GetIsEnabledData();
            // The non-short-circuit & evaluates both checks every time.
            return isEnabledPrinter & isEnabledData;
        }

        private bool GetIsEnabledPrinter() {
            return this.ConfigManagement.PrintSettingInfo.PrintQueueCollection.Any();
        }

        private bool GetIsEnabledData() {
            // True when at least one input file is selected.
            return this.FileManageItemsSource.Where(item => item.IsSelected).Any();
        }

        /// <summary>
        /// MainModel初期化処理
        /// </summary>
        public MainModel() {
            Logger.WriteLineFunctionStart(SourceFile, "Constructor");
            // The download library must exist before the analytics server check and AppVerCheck
            // below, which both use it.
            this.downloadLibrary = new DownloadLibrary(new ProxyInfo(), this.AppHundler);

            // ユーザ設定情報クラスのインスタンスを作成
            this.configManagement = new ConfigManagement();
            // Subscribed before anything else reads the configuration, so color mode changes are
            // never missed.
            this.configManagement.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
            this.PrintHistoryModel = new PrintHistoryModel();

            // オペレーション管理クラスのインスタンスを作成
            this.operationMgr = new OperationManager();

            // プリンタモデル名取得
            if (this.configManagement.PrintSettingInfo.Queue != null) {
                // The printer model name is the driver name of the configured queue, or empty when
                // no queue is configured.
                this.PrinterModelName = this.configManagement.PrintSettingInfo.Queue.QueueDriver.Name;
            } else {
                this.PrinterModelName = "";
            }
            Logger.WriteLine($"##PrinterModelName: {this.PrinterModelName}");

            // PrintModelのプロパティに変更があった場合、モデルに通知する。
            this.configManagement.PrintModel.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
            this.configManagement.FileManageCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.FileManageCollectionChanged);
            this.IsReadFirstPage = false;
            this.ImageInfoList = new List<ImageInfo>();
            this.datFileReader = new DatFileReader();
            this.ModeTypeVisibilities = new Dictionary<EnumModeType, IContentsVisibility>() {
                { EnumModeType.Nothing,new NothingModeVisibilityes() },
                { EnumModeType.PictureDocument, new PicDocModeVisibilities() },
                { EnumModeType.FreeLayout,new FreeLayoutModeVisibilities() },
                { EnumModeType.Poster, new PosterModeVisibilities() },
            };

            this.IsLoading = true;
            this.IsDragProcessing = false;
            // The user data directory is created before the analytics handler and print history
            // touch the file system.
            FilePathUtil.SafeCreateUserDirectory();

            this.AppHundler.initialize();

            GASendServerCheck c = new GASendServerCheck(downloadLibrary);
            // The server check result decides below whether analytics can be enabled at all.
            this.CanGASend = c.GASendCheck();

            StringBuilder tmpRegion = new StringBuilder();
            string region = string.Empty;
            string countryName = string.Empty;
            // The region is upper-cased. An empty value, or one RegionInfo rejects, marks the
            // lookup as failed.
            bool result = this.AppHundler.getRegion(tmpRegion);
            if (result) {
                region = tmpRegion.ToString().ToUpper();
                if (string.IsNullOrEmpty(region)) {
                    result = false;
                } else {
                    try {
                        countryName = new RegionInfo(region).TwoLetterISORegionName;
                    } catch {
                        result = false;
                    }
                }
            }
            Elp.Log.Logger.WriteLine($"##Region: {region}");

            // Automatic optOut of application analyze if users credentail file exists or license info is a trial
            if (this.configManagement.AgInfo.APAgreement != APConfigDefine.AGREEMENT_AGREE
                || countryName.Equals(LocaleDefine.REGION_CN_STR, StringComparison.OrdinalIgnoreCase)
                || countryName.Equals(LocaleDefine.REGION_IR_STR, StringComparison.OrdinalIgnoreCase)
                || countryName.Equals(LocaleDefine.REGION_KP_STR, StringComparison.OrdinalIgnoreCase)
                || countryName.Equals(LocaleDefine.REGION_SY_STR, StringComparison.OrdinalIgnoreCase)
                || !result
                || !this.CanGASend) {
                this.AppHundler.setOptout(true);
                this.AppHundler.setLicenseAgreement(false);
            } else {
                this.AppHundler.setOptout(false);
                this.AppHundler.setLicenseAgreement(true);
            }

            // Privacy settings are hidden for the listed regions or an unknown region, whatever
            // the agreement state.
            if (countryName.Equals(LocaleDefine.REGION_CN_STR, StringComparison.OrdinalIgnoreCase)
                || countryName.Equals(LocaleDefine.REGION_IR_STR, StringComparison.OrdinalIgnoreCase)
                || countryName.Equals(LocaleDefine.REGION_KP_STR, StringComparison.OrdinalIgnoreCase)
                || countryName.Equals(LocaleDefine.REGION_SY_STR, StringComparison.OrdinalIgnoreCase)
                || !result) {
                this.IsHidePrivacySettings = true;
            }

            AppVerCheck = new AppVerCheck(downloadLibrary);

            // 設定で「通知メッセージ表示」可（既定値で可）の場合は
            if (this.configManagement.OptionInfo.IsShowUpdateNotify) {
                // The executing assembly's version string is what the downloaded version data is
                // compared against.
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                hasNewVersion = AppVerCheck.hasNewVersion(version.ToString());
            }

            // Subscribed before the history is read, so changes raised while reading already reach
            // OnPropertyChanged.
            this.PrintHistoryModel.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
            this.PrintHistoryModel.ReadPrintHistoryInfo();

            // The XPS loop starts before WaitingQueueForPrint exists; the drop loop starts only
            // after it is created, so its first read of the queue finds a collection.
            this.StartPollingXpsFolderAsync();
            this.WaitingQueueForPrint = new ObservableCollection<DropFileInfo>();
            this.StartDropFilePolling();

            Logger.WriteLineFunctionEnd(SourceFile, "Constructor");
        }

        /// <summary>
        /// Jobsファイルのポーリング処理を実行します。
        /// </summary>
        private void StartDropFilePolling() {
            Logger.WriteLineFunctionStart(SourceFile, nameof(this.StartDropFilePolling));

            // Task.Run()の戻り値のTask<TResult>は、Taskクラスを継承しているため、
            // 必ずマルチスレッド処理が実行されるTask.Run()を呼び出す
            this.SingleDropFilePollingTask = Task.Run(() => {
                // The virtual driver queue is created on the polling thread. Failure raises error
                // 91, and the loop still runs with a null queue.
                var virtualDriverQueue = this.configManagement.PrintModel.CreateVirtualDriverQueue();
                if (virtualDriverQueue == null) {
                    // エラーメッセージ表示
                    int errorCode = 91;
                    // GoogleAnalyticsの送信項目を設定
                    this.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                    var objs = new object[] { string.Empty, };
                    var errArgs = new FLPErrorEventArgs(errorCode, objs);
                    this.ErrorEvent?.Invoke(errorCode, errArgs);
                }
               // 方のポーリング処理
                bool isWaitingCursor = false;
                // One queued file is handled per pass, with 500 ms between passes, until closing.
                while (!this.isClosing) {
                    this.PollingDropFile(virtualDriverQueue, ref isWaitingCursor);
                    Thread.Sleep(500);
                }
            }).ContinueWith(t => {
                // A faulted loop reports error 91, or 92 when the inner exception is
                // OutOfMemoryException, as a warning; the end log line is written either way.
                if (t.IsFaulted) {
                    int errorCode = 91;
                    var objs = new object[] { string.Empty, };
                    if (t.Exception.InnerException is OutOfMemoryException) {
                        errorCode = 92;
                    }
                    // GoogleAnalyticsの送信項目を設定
                    this.OnAPSendEvent("error_message", "Warning", errorCode.ToString());
                    var errArgs = new FLPErrorEventArgs(errorCode, objs);
                    this.ErrorEvent?.Invoke(errorCode, errArgs);
                }
                Logger.WriteLineFunctionEnd(SourceFile, nameof(this.StartDropFilePolling));
            });
        }

        private void PollingDropFile(System.Printing.PrintQueue virtualDriverQueue, ref bool isWaitingCursor) {
            DropFileInfo dFInfo = null;
            IDirectPrint directPrint = null;

            // Cancel empties the whole queue on the UI thread; nothing is processed on this pass.
            if (this.IsOpenFileCancel) {
                this.DoActionAtUiThread(() => { this.WaitingQueueForPrint.Clear(); });
                this.IsOpenFileCancel = false;
            } else {
                this.DoActionAtUiThread(() => {
                    // The head is only read here; it is removed at the end of the pass, so files
                    // added meanwhile stay behind it.
                    dFInfo = this.WaitingQueueForPrint.FirstOrDefault();
                });
            }

            // With nothing to do, a wait cursor that is still shown is ended.
            if ((dFInfo == null) || this.isClosing) {
                if (isWaitingCursor) {
                    DropStateChangeEvent(this, new DropStateChangeEventArgs(DirectReadWaitDefine.END));
                    isWaitingCursor = false;
                }
                return;
            }

            // ファイルドロップ待ち状態ではない場合
            if (!this.IsDropFileWaiting) {
                if (this.IsShowProgressDialog) {
                    return;// ファイル整理中は、アプリキャンセルでは処理終了できないように、WaitingQueueForPrintをクリアしない。
                }
                // 処理中同期マウスアイコンに設定する
                DropStateChangeEvent(this, new DropStateChangeEventArgs(DirectReadWaitDefine.START));
                isWaitingCursor = true;

                // ドロップ待ち開始
                this.IsOpenFileCancel = false;
                OpenFileStartEvent(this, null);
            }

            // Result codes: 0 success, 2 paused queue, 3 no handler for the extension group, 8
            // closing; any other value comes from the handler.
            int ret = 0;

            // A paused virtual driver queue stops the file before a handler is created.
            if (PrinterStatusUtil.IsPause(virtualDriverQueue)) {
                ret = 2;
            }

            if (ret == 0) {
                directPrint = DirectPrintFactory.Create(dFInfo.ExtGroup, this);
                if (directPrint == null) {
                    ret = 3;
                } else {
                    if (this.isClosing) {
                        ret = 8;
                    } else {
                        // Initialize runs on a separate task that is waited on at once, so
                        // DirectPrintInitializeTask shows it as in progress.
                        this.DirectPrintInitializeTask = Task.Run(() => ret = directPrint.Initialize());
                        this.DirectPrintInitializeTask.Wait();
                    }
                }
            }

            // Open and Print are skipped when the user cancelled; a cancel between them skips only
            // Print.
            if (ret == 0 && !this.IsOpenFileCancel) {
                if (this.isClosing) {
                    ret = 8;
                } else {
                    ret = directPrint.Open(dFInfo.FilePath);
                }

                if (ret == 0) {
                    if (this.isClosing) {
                        ret = 8;
                    } else {
                        if (!this.IsOpenFileCancel) {
                            // The progress handler is attached only for the duration of Print.
                            directPrint.PrintProgressEvent += new System.EventHandler<PrintProgressEventArgs>(this.OnDirectPrintProgress);
                            ret = directPrint.Print();
                            directPrint.PrintProgressEvent -= new System.EventHandler<PrintProgressEventArgs>(this.OnDirectPrintProgress);
                        }
                    }
                    if (!this.isClosing) {
                        if (ret == 0) {
                            // Size and resolution are kept for the "input_data" event sent when
                            // the spooled job's last page loads.
                            if (directPrint is ImagePrint) {
                                this.directPrintImageSize = directPrint.GetDocumentSize();
                                this.directPrintResolution = directPrint.GetResolution().ToString();

                            } else if (directPrint is PDFPrint) {
                                this.directPrintPdfSize = directPrint.GetDocumentSize();
                            }

                            string fileName = directPrint.GetDocumentName();
                            // Blocks this thread until the spooled job of this document finishes
                            // or disappears.
                            this.WatchJob(fileName, virtualDriverQueue);
                        }
                    }

                    if (!this.isClosing) {
                        // Close and ShutDown are skipped once closing has started.
                        directPrint.Close();
                    }
                }

                if (!this.isClosing) {
                    // 変換終了
                    directPrint.ShutDown();
                }
            }

            // Errors are reported only when not closing and not cancelled. Each result class shows
            // its dialog only once, through its latch; other failures use code 27.
            if (!this.isClosing && ret != 0 && !this.IsOpenFileCancel) {
                int errorCode = 27;
                string errType = "Error";
                bool isShowErrDialog = false;
                switch (ret) {
                    case 2:
                        if (!this.IsFailedInitSpooler) {
                            errorCode = 41;
                            errType = "Warning";
                            this.IsFailedInitSpooler = true;
                            isShowErrDialog = true;
                        }
                        break;
                    case 7:
                        if (!this.IsFormDBOver) {
                            errorCode = 26;
                            this.IsFormDBOver = true;
                            isShowErrDialog = true;
                        }
                        break;
                    case 9:
                        if (!this.IsInsufficientMemoryNotShutDown) {
                            errorCode = 96;
                            this.IsInsufficientMemoryNotShutDown = true;
                            isShowErrDialog = true;
                        }
                        break;
                    default:
                        if (!this.IsNotReadFiles) {
                            this.IsNotReadFiles = true;
                            isShowErrDialog = true;
                        }
                        break;
                }
                if (isShowErrDialog) {
                    // -- ログ開始 --
                    // GoogleAnalyticsの送信項目を設定
                    this.OnAPSendEvent("error_message", errType, errorCode.ToString());
                    var objs = new object[] { string.Empty, };
                    var errArgs = new FLPErrorEventArgs(errorCode, objs);
                    this.ErrorEvent?.Invoke(errorCode, errArgs);
                }
            }

            // The file is removed whatever the result, so a failing file is not retried.
            this.DoActionAtUiThread(() => {
                this.WaitingQueueForPrint.Remove(dFInfo);
            });

            int QCount = 0;
            this.DoActionAtUiThread(() => {
                QCount = this.WaitingQueueForPrint.Count();
            });

            // An empty queue ends the wait cursor.
            if (QCount == 0 && !this.isClosing) {
                DropStateChangeEvent(this, new DropStateChangeEventArgs(DirectReadWaitDefine.END));
                isWaitingCursor = false;
            }
        }

        /// <summary>
        /// ダイレクト印刷進捗通知イベントのイベントハンドラメソッドです。
        /// </summary>
        /// <param name="sender">イベントの送信元オブジェクト</param>
        /// <param name="e">ダイレクト印刷進捗情報引数</param>
        private void OnDirectPrintProgress(object sender, PrintProgressEventArgs e) {
            // Re-raises the handler's progress as OpenFileProgressEvent with the same file name
            // and page counts.
            this.OpenFileProgressEvent?.Invoke(this, new OpenFileProgressArgs(e.PrintFileName, e.ProcessedPageNum, e.TotalPageNum));
        }

        public void WatchJob(string targetJobName, System.Printing.PrintQueue virtualDriverQueue) {
            PrintJobInfoCollection jobs = null;
            PrintSystemJobInfo targetJob = null;

            try {
                // The one-second pause gives the spooler time to list the new job; if the queue
                // refresh or job listing fails, the method returns without waiting.
                DropStateChangeEvent(this, new DropStateChangeEventArgs(DirectReadWaitDefine.START));
                Thread.Sleep(1000);
                virtualDriverQueue.Refresh();
                jobs = virtualDriverQueue.GetPrintJobInfoCollection();
            } catch (Exception) {
                return;
            }
            foreach (var job in jobs) {
                // The first job whose name starts with the document name, compared ordinally, is
                // the one watched.
                if (job.Name.StartsWith(targetJobName, StringComparison.Ordinal)) {
                    targetJob = job;
                    break;
                }
            }

            if (targetJob == null) {
                return;
            }
            // Polls every 300 ms until the job is completed, printed or deleted, has left the
            // queue, or closing starts, raising START each round to keep the wait cursor on.
            while (!this.isClosing) {
                try {
                    targetJob.Refresh();
                } catch (Exception) {
                    break;
                }
                if ((targetJob.JobStatus & (PrintJobStatus.Completed | PrintJobStatus.Printed | PrintJobStatus.Deleted)) != 0) {
                    break;
                }
                DropStateChangeEvent(this, new DropStateChangeEventArgs(DirectReadWaitDefine.START));
                Thread.Sleep(300);
            }

        }

        /// <summary>
        /// Pngファイルのポーリング処理を実行します。
        /// </summary>
        private void StartPollingXpsFolderAsync() {
            Logger.WriteLineFunctionStart(SourceFile, nameof(this.StartPollingXpsFolderAsync));
            this.SinglePollingTask = Task.Run(
                async () => {
                    // Loop-lifetime state: every XPS seen with its page count, every PNG already
                    // handled, and the jobs whose pages are still loading, in arrival order.
                    var addedXpsInfoDic = new Dictionary<string, int>();
                    var addedImageList = new List<string>();
                    var loadingXpsList = new List<string>();
                    this.isSkipAddImageInfo = false;

                    while (!this.isClosing) {
                        // Each pass is awaited in full before the 500 ms pause, so passes never
                        // overlap.
                        await this.PollingXpsFolder(addedXpsInfoDic, addedImageList, loadingXpsList);
                        await Task.Delay(500);
                    }
                }).ContinueWith(t => {
                    if (t.IsFaulted) {
                        int errorCode = 91;
                        var objs = new object[] { string.Empty, };
                        if (t.Exception.InnerException is OutOfMemoryException) {
                            errorCode = 92;
                        }
                        // GoogleAnalyticsの送信項目を設定
                        this.OnAPSendEvent("error_message", "Warning", errorCode.ToString());
                        var errArgs = new FLPErrorEventArgs(errorCode, objs);
                        this.ErrorEvent?.Invoke(errorCode, errArgs);
                    }
                    Logger.WriteLineFunctionEnd(SourceFile, nameof(this.StartPollingXpsFolderAsync));
                });
        }
        /// <summary>
        /// 指定ディレクトリをポーリングを行い、新規で作成されたファイルに対して処理を実施する。
        /// </summary>
        private async Task PollingXpsFolder(Dictionary<string, int> addedXpsInfoDic, List<string> addedImageList, List<string> loadingXpsList) {

            if (this.isClearXpsFilesAndHistory) {
                try {
                    // Set before anything is cleared, so pages still pending for old jobs are not
                    // handed to the ModeModel.
                    this.isSkipAddImageInfo = true;
                    this.DoActionAtUiThread(() => {
                        // Images are disposed and the list cleared on the UI thread, which binds
                        // to them.
                        this.ImageInfoList?.ToList().ForEach(i => i?.Dispose());
                        this.ImageInfoList.Clear();
                    });
                    var configMgr = this.ConfigManagement;
                    ELEFileModel.ClearCurrentDataFiles(ref configMgr);
                    this.PrintHistoryModel.ClearCurrentDataFiles(ref configMgr);
                    // The tracking state is emptied too, so job files that remain afterwards are
                    // picked up again as new.
                    addedXpsInfoDic.Clear();
                    addedImageList.Clear();
                    loadingXpsList.Clear();
                    GC.Collect();
                } catch (Exception) {
                } finally {
                    // Reset even when clearing throws; the exception is swallowed, so
                    // ClearFileManageCollection always gets released.
                    this.isClearXpsFilesAndHistory = false;
                }
            }

            Dictionary<string, int> newXpsDic = new Dictionary<string, int>();
            Dictionary<string, string> newImageDic = new Dictionary<string, string>();
            // Xpsフォルダを取得できるかチェック
            if (Directory.Exists(ReadXpsDefine.POLLING_DIRECTORY)) {
                // 指定ディレクトリ配下のXpsファイルを取得する
                var xpsFilePathList = Directory.GetFiles(ReadXpsDefine.POLLING_DIRECTORY, ReadXpsDefine.XPS_SEARCH_PATTERN, SearchOption.TopDirectoryOnly);
                try {
                    // Scanning sorts every XPS into newly seen jobs and newly ready page images.
                    CollectionUtil.ForEach(xpsFilePathList, (xpsFilePath) => {
                        AddExistXpsPaths(xpsFilePath, addedXpsInfoDic, newXpsDic, addedImageList, newImageDic);
                    });
                    // New jobs are set up before new images are loaded, so UpdateXpsInfo can find
                    // both the ImageInfo and the file entry for each page.
                    if (newXpsDic.Count() > 0) {
                        this.InitXpsInfoTask = this.InitXpsInfo(newXpsDic, loadingXpsList);
                        await this.InitXpsInfoTask;
                        newXpsDic.Clear();
                    }
                    if (newImageDic.Count() > 0) {
                        // BitmapImage.CreateOptions.DelayCreation弱で行った場合に
                        // OutOfMemoryExceptionが発生するケースがあったため
                        // WaitからTask.Delayで待機するように変更。
                        await Task.Delay(300);
                        // A nonzero code from the image update is rethrown as FLPException and
                        // handled below like any other fatal error.
                        int errorCode = await this.UpdateXpsInfo(newImageDic);
                        if (errorCode != 0) {
                            throw new FLPException(errorCode);
                        }
                        newImageDic.Clear();

                        //初期化終了
                        this.IsLoading = false;
                    }
                    if (loadingXpsList.Count > 0) {
                        // Jobs are handed over in arrival order. The first job with a page not yet
                        // updated stops the loop. Example: with jobs A and B, if page 2 of A is
                        // pending, B waits even when B is complete.
                        foreach (var xpsFileName in loadingXpsList.ToArray()) {
                            var newImageInfoList = new List<ImageInfo>();
                            newImageInfoList = this.ImageInfoList.Where(img => img.SrcXpsFilePath == xpsFileName).ToList();
                            if (newImageInfoList.Exists(img => img.IsUpdated == false)) {
                                break;
                            }
                            loadingXpsList.Remove(xpsFileName);
                            // The finished pages go to the ModeModel only when adding is enabled
                            // and no clear happened while they loaded.
                            if (this.IsEnableAddImageModeModel && !this.isSkipAddImageInfo) {
                                this.DoActionAtUiThread(() => {
                                    this.ModeModel?.AddImageInfo(newImageInfoList);
                                });
                            }
                            // The skip flag is cleared only once every job pending at clear time
                            // has drained.
                            if (loadingXpsList.Count == 0) {
                                isSkipAddImageInfo = false;
                            }
                        }
                    }
                } catch (FLPException flpex) {
                    // GoogleAnalyticsの送信項目を設定
                    this.OnAPSendEvent("error_message", "Error", flpex.ErrorCode.ToString());
                    // Any FLPException stops both loops through isClosing before the error is
                    // raised.
                    this.isClosing = true;
                    var errArgs = new FLPErrorEventArgs(flpex.ErrorCode, flpex.Params);
                    this.ErrorEvent?.Invoke(flpex.ErrorCode, errArgs);
                }
            }
        }

        private void AddExistXpsPaths(string xpsFilePath, Dictionary<string, int> addedXpsInfoDic, Dictionary<string, int> newXpsDic, List<string> addedImageList, Dictionary<string, string> newImageDic) {
            // Job-level DAT path of the XPS file.
            var xpsDatFilePath = FilePathUtil.GetDatFilePath(xpsFilePath);

            // DATファイルが存在しない場合は、
            // 対象がAbortフォルダの可能性もあるため処理対象外
            if (!File.Exists(xpsDatFilePath)) {
                return;
            }

            int pageCount = 0;
            // The page count is read from the DAT once per XPS; later passes reuse the cached
            // value.
            if (!addedXpsInfoDic.ContainsKey(xpsFilePath)) {
                // ページ数の確認
                pageCount = this.GetPageCount(xpsDatFilePath);
                addedXpsInfoDic.Add(xpsFilePath, pageCount);
                newXpsDic.Add(xpsFilePath, pageCount);
            } else {
                pageCount = addedXpsInfoDic[xpsFilePath];
            }
            AddExistImagePaths(xpsFilePath, pageCount, addedImageList, newImageDic);
        }

        private void AddExistImagePaths(string xpsFilePath, int pageCount, List<string> addedImageList, Dictionary<string, string> newImageDic) {
            // Pages are numbered from 1. Example: a 3-page job with only page 1 ready queues page
            // 1 now and pages 2 and 3 on later passes.
            for (int i = 1; i <= pageCount; i++) {
                var imageFilePath = FilePathUtil.GetPngFilePath(xpsFilePath, i);
                var imageDatFilePath = FilePathUtil.GetDatFilePath(xpsFilePath, i);

                // Pngファイルが存在していない場合は、まだ生成中なので、コレクションに追加しない。
                // また、初期化中に一度画像情報を作成したファイルを覚えておき、それに含まれてないものを対象とする
                if (File.Exists(imageFilePath) && File.Exists(imageDatFilePath) && !addedImageList.Contains(imageFilePath)) {
                    // PNGの全てのページを取得
                    addedImageList.Add(imageFilePath);
                    // Once a page is queued, it is never queued again, whatever happens to it
                    // later.
                    newImageDic.Add(imageFilePath, imageDatFilePath);
                }
            }
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        private async Task InitXpsInfo(Dictionary<string, int> newXpsDic, List<string> xpsInProcessList) {
            foreach (var item in newXpsDic) {
                // Job-level DAT with the document name, identifier, roll width and gridlines flag.
                var datFilePath = FilePathUtil.GetDatFilePath(item.Key);

                // The job joins the loading list before its pages exist, so the hand-off to the
                // ModeModel waits for all of them.
                xpsInProcessList.Add(item.Key);
                XpsFileManagement xpsFileManage = new XpsFileManagement() {
                    XpsFilePath = item.Key,
                    PageCount = item.Value,
                    XpsFileName = this.datFileReader.ReadTextValue(datFilePath, DatValueNumberJob.DOC_NAME),
                    ApplicationIdentifier = this.datFileReader.ReadTextValue(datFilePath, DatValueNumberJob.IDENTIFIER),
                    SpecifiedRollWidth = this.datFileReader.ReadIntValue(datFilePath, DatValueNumberJob.SPECIFIED_ROLLWIDTH) * DatFileReader.SpecifiedRollWidthToMicro,
                    IsSelected = true
                };

                try {
                    // A value of 1 enables gridlines; any other value, or a failed read, disables
                    // them.
                    xpsFileManage.ExcelPrintGridlinesEnable = (this.datFileReader.ReadIntValue(datFilePath, DatValueNumberJob.GRIDLINES_FLAG) == 1) ? true : false;
                } catch (Exception) {
                    xpsFileManage.ExcelPrintGridlinesEnable = false;
                }

                try {

                    // An FLPException aborts the rest of this batch after the entry is disposed, and
                    // goes on to the polling loop's catch, which sends and raises it. Those jobs are
                    // already recorded as seen, so they are not picked up again.
                    await this.InitImageInfo(item.Key, item.Value, xpsFileManage);

                } catch (FLPException) {
                    xpsFileManage.Dispose();
                    throw;
                }

                // 例外処理により、ループ処理を終了
                if (this.isClosing) {
                    return;
                }

                // ドラッグアンドドロップにより、ファイル情報コレクションの追加処理が加えられている場合、
                // 終了するまでループ処理を一時中断する。
                await Task.Run(async () => {
                    // Waiting happens on a pool thread so this method does not block while a drag
                    // is in progress.
                    while (this.IsDragProcessing) {
                        await Task.Delay(100);
                    }
                });

                // ファイル情報コレクションに情報を追加
                this.DoActionAtUiThread(() => {
                    // The entry is added on the UI thread because the view binds to the
                    // collection.
                    this.ConfigManagement.FileManageCollection.Add(xpsFileManage);
                });

                // 2015/2/12 文字コードの修正に限り、IsSelection判定はデフォルト値でないためインスタンス生成後に移動
                this.PreviewCurrentIndex = this.ConfigManagement.FileManageCollection.Count - 1;

            }
        }


        /// <summary>
        /// Creates a placeholder thumbnail and an ImageInfo for each page. It waits for each page's
        /// DAT file and lock to clear, and stops quietly when closing starts.
        /// </summary>
        private async Task InitImageInfo(string xpsFilePath, int pageCount, XpsFileManagement xpsFileManage) {
            // 読込中画像URIを取得
            var loadingImageUri = ReadXpsDefine.LOADING_IMAGE_URI;

            // 読込中画像の読込と解放を、ページ数分繰り返さないため、先に読込み
            var loadingBitmap = await this.CreateBitmapImageAsync(loadingImageUri);
            // 読込中画像情報を作成してサムネイルリストの先頭に追加
            for (int i = 1; i <= pageCount; i++) {
                // Closing stops the loop between pages, leaving the pages created so far.
                if (this.isClosing) {
                    return;
                }

                // 画像ファイルパスを取得する
                var imageFilePath = FilePathUtil.GetPngFilePath(xpsFilePath, i);

                // サムネイル用のThumbnail要素を生成する。
                xpsFileManage.ThumbnailCollection.Add(new Thumbnail(imageFilePath, loadingBitmap, false));

                // サムネイル表示用ImageInfoを作成して、クラス変数に追加する
                var datFilePath = FilePathUtil.GetDatFilePath(xpsFilePath, i);

                // ファイルが存在するまで待機する
                int checkCount = 0;
                // Waits for the page DAT in 300 ms steps. Every third check (counts 0, 3, 6...),
                // when no copy is in progress, the virtual driver job list is checked; if it is
                // empty, FLPException 21 ends the wait.
                while (!File.Exists(datFilePath)) {
                    if (this.isClosing) {
                        return;
                    }

                    // 待機時間内で処理が終了しない。
                    bool isCopying;

                    // Which model's copy state counts depends on whether the current transition is
                    // a history restore.
                    if (this.transitionMode == TransitionMode.History){
                        isCopying = this.PrintHistoryModel.CopyingDataFiles;
                    } else {
                        isCopying = this.ELEFileModel.CopyingDataFiles;
                    }

                    if (checkCount % 3 == 0 && !isCopying) {
                        checkCount = 0;
                        // Jobリストが空だったら、エラー画面に遷移
                        bool isEmpty = false;
                        this.DoActionAtUiThread(() => {
                            isEmpty = this.ConfigManagement.PrintModel.IsJobListEmptyOfVirtualDriver;
                        });
                        if (isEmpty) {
                            throw new FLPException(21);
                        }

                    }

                    await Task.Delay(300);
                    checkCount++;
                }

                // Datファイルを読み込み、書き込み
                while (FilePathUtil.IsFileLocked(datFilePath)) {
                    if (this.isClosing) {
                        return;
                    }

                    await Task.Delay(300);
                }

                // 情報を作成して登録
                this.DoActionAtUiThread(() => {
                    // The loading URI becomes ImageFilePath and the real page PNG becomes
                    // PngFilePath, so the image shows the placeholder until UpdateImageInfoBitmap
                    // runs. A failure here is handled locally and never reaches the caller.
                    try {
                        // 作成時に既に読込中とされるようにstreamを保管
                        var ii = this.CreateImageInfo(xpsFilePath, i, loadingImageUri, imageFilePath, loadingBitmap);
                        this.ImageInfoList.Add(ii);
                    } catch (FLPException flpex) {
                        // GoogleAnalyticsの送信項目を設定
                        this.OnAPSendEvent("error_message", "Error", flpex.ErrorCode.ToString());
                        this.isClosing = true;
                        var errArgs = new FLPErrorEventArgs(flpex.ErrorCode, flpex.Params);
                        this.ErrorEvent?.Invoke(flpex.ErrorCode, errArgs);
                    }
                });
            }
        }

        /// <summary>
        /// Loads each ready page PNG at reduced size and puts it into the file's thumbnail, the
        /// ImageInfo and any matching project or history image.
        /// </summary>
        private async Task<int> UpdateXpsInfo(Dictionary<string, string> newImageDic) {
            int retCode = 0;
            string xpsFilePath = null;
            XpsFileManagement xpsFileManage = null;
            ImageInfo imageInfo = null;
            
             foreach (var item in newImageDic) {
                var imgFilePath = item.Key;
                var imgDatFilePath = item.Value;

                // The page PNG path leads back to its XPS file and that file's job DAT.
                xpsFilePath = FilePathUtil.GetXpsFilePath(imgFilePath);
                var xpsDatFilePath = FilePathUtil.GetDatFilePath(xpsFilePath);

                imageInfo = this.ImageInfoList.FirstOrDefault(ii => this.IsRelatedImageFilePath(imgFilePath, ii));
                xpsFileManage = this.ConfigManagement.FileManageCollection.FirstOrDefault(xfm => xfm.XpsFilePath.Equals(xpsFilePath));
                // A page missing its job DAT, ImageInfo or file entry is skipped; it stays in the
                // handled list, so it is not retried.
                if (File.Exists(xpsDatFilePath) && imageInfo != null && xpsFileManage != null) {
                    // The per-file semaphore serializes updates to one file. The membership check
                    // after waiting catches a file removed meanwhile, and continue still releases
                    // it through finally.
                    await xpsFileManage.Semaphore.WaitAsync();
                    try {

                        if (this.ConfigManagement.FileManageCollection.Contains(xpsFileManage) == false) {
                            continue;
                        }

                        byte[] imageData = await this.LoadBitmapImageAsync(imgFilePath);
                        var bitmapImage = await this.CreateBitmapImageAsyncForLessMemory(imgDatFilePath, imageData);

                        // A failed decode ends the whole batch with code 92; the break also
                        // releases the semaphore.
                        if (bitmapImage == null) {
                            retCode = 92;
                            break;
                        }

                        // Create a rotated image for thumbnail display
                        int thumbnailIndex = imageInfo.OrgPageNum - 1;
                        this.DoActionAtUiThread(() => {
                            xpsFileManage.ThumbnailCollection[thumbnailIndex].ImageFileName = imgFilePath;
                            xpsFileManage.ThumbnailCollection[thumbnailIndex].ImageSource = bitmapImage;
                        });

                        // The working ImageInfo and any loaded project or history copies are
                        // updated in one UI call.
                        this.DoActionAtUiThread(() => {
                            UpdateImageInfoBitmap(imageInfo, imgFilePath, imageData, bitmapImage);
                            UpdateProjectFileImageInfo(imageInfo, imgFilePath, imageData, bitmapImage);
                        });

                    } finally {
                        xpsFileManage.Semaphore.Release();
                    }

                    // After the last page of a job that did not come from a project or history,
                    // the input analytics event is sent with the job DAT path. Example: for a
                    // 4-page job, this happens on the page 4 PNG.
                    var lastPngFilePath = string.Format(ReadXpsDefine.PNG_FILE_FORMAT, xpsFilePath, xpsFileManage.PageCount);
                    if (lastPngFilePath.Equals(imgFilePath) && !this.ELEFileModel.XpsFromProjectFileOrRollback.Contains(xpsFilePath) && !this.PrintHistoryModel.XpsFromProjectFileOrRollback.Contains(xpsFilePath)) {
                        // -- ログ開始 --
                        this.OnAPSendEvent("input_data", xpsDatFilePath, "");
                    }
                }
            }
            return retCode;
        }

        /// <summary>
        /// printTicketのOption名から、カラーであるか判定する
        /// </summary>
        /// <returns>カラーである場合はtrue 違う場合はfalse</returns>
        private bool IsColor() {
            // Compares the current output color option name with the color option name.
            return this.PrintSettingInfo.CPPT.GetCurrentName(CPPTDefine.PAGE_OUTPUT_COLOR).Equals(CPPTDefine.PAGE_COLORMODE_OPTION_NAME_COLOR);
        }

        private bool IsRelatedImageFilePath(string imageFilePath, ImageInfo imageInfo) {
            // Rebuilds the expected PNG path from the image's source XPS and page number, then
            // compares ordinally.
            string orgImageFilePath = FilePathUtil.GetPngFilePath(imageInfo.SrcXpsFilePath, imageInfo.OrgPageNum);
            return imageFilePath.Equals(orgImageFilePath);
        }

        private void UpdateImageInfoBitmap(ImageInfo imageInfo, string imgFilePath, byte[] imageData, BitmapSource bitmapSource) {
            // The thumbnail and the full image share one bitmap. InvokeUpdated comes last, so
            // listeners see every field already set.
            imageInfo.ThumbnailBmpSource = bitmapSource;
            imageInfo.BitmapSource = bitmapSource;
            imageInfo.ImageFilePath = imgFilePath;
            imageInfo.ImageData = imageData;
            // 画像の更新が終わったことを通知
            imageInfo.InvokeUpdated();
        }

        // For Unit test
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private ImageInfo CreateImageInfo(string xpsFilePath, int pageNum, string imageFilePath, string pngFilePath, BitmapSource bitmapSource) {

            // Missing paths or bitmap stop the session: isClosing is set before FLPException 24 is
            // thrown.
            if (string.IsNullOrEmpty(xpsFilePath) || string.IsNullOrEmpty(imageFilePath) || bitmapSource == null) {
                this.isClosing = true;
                throw new FLPException(24);
            }

            var datFilePath = FilePathUtil.GetDatFilePath(xpsFilePath, pageNum);
            if (this.isClosing) {
                return null;
            }
            // Pixel size and resolution come from the page DAT, each read under LOCK_OBJ.
            double width = GetPixelSize(datFilePath, true);
            double height = GetPixelSize(datFilePath, false);
            var resolution = new DirectionValue<double> {
                XDirValue = GetResolution(datFilePath, true),
                YDirValue = GetResolution(datFilePath, false)
            };

            // 分母が０のためゼロ割-∞となりアラートを抑止しているため
            if (resolution.XDirValue == 0 || resolution.YDirValue == 0) {
                throw new FLPException(24);
            }

            var draftSize = ImageInfo.GetDraftSize(xpsFilePath, pageNum);
            double orgWidth = draftSize.Width;
            double orgHeight = draftSize.Height;

            // Thumbnail dimensions are computed from four times the pixel size and the axis
            // resolution, rounded down to whole units.
            double thumbnailWidth = SizeUnitConvertUtil.CalcBasedResolutionValue(resolution.XDirValue, width * 4d).ToRoundDown(0);
            double thumbnailHeight = SizeUnitConvertUtil.CalcBasedResolutionValue(resolution.YDirValue, height * 4d).ToRoundDown(0);

            var imageinfo = new ImageInfo() {
                SrcXpsFilePath = xpsFilePath,
                OrgPageNum = pageNum,
                ImageFilePath = imageFilePath,
                BitmapSource = bitmapSource,
                PngFilePath = pngFilePath,
                PixelHeight = height,
                PixelWidth = width,
                OrgHeight = orgHeight,
                OrgWidth = orgWidth,
                ThumbnailHeight = thumbnailHeight,
                ThumbnailWidth = thumbnailWidth,
                Resolution = resolution,
                ImageOrgHeight = orgHeight,
                ImageOrgWidth = orgWidth
            };

            // Resolution and original size must be set first, because the blank-area rectangle
            // reads both.
            imageinfo.ExcludeBlankRect = this.GetExculudeBlankRect(datFilePath, imageinfo);

            // New images start unscaled for both printing and view.
            double scaleRate = 1d;
            imageinfo.ScaleRate = scaleRate;
            imageinfo.ViewScaleRate = scaleRate;
            imageinfo.Height = orgHeight;
            imageinfo.Width = orgWidth;
            imageinfo.InitClip();

            imageinfo.IsColor = true;
            imageinfo.InitClip();

            // The trim rectangle after clip initialization is kept as the default to return to.
            imageinfo.DefaultTrimRect = imageinfo.TrimRect;

            return imageinfo;
        }

        private async Task<BitmapImage> CreateBitmapImageAsync(string imageFileUri) {
            // Closing returns null without loading.
            if (this.isClosing) {
                return null;
            }

            // Decoding runs on a pool thread. OnLoad reads the whole file during EndInit so the
            // file is not kept open, and Freeze lets the UI thread use the bitmap.
            var bi = await Task.Run(() => {
                try {
                    var ret = new BitmapImage();
                    // In the case of image corruption BitmapImage.BeginInit () will through " Exception is not his OutOfMemoryException"
                    ret.DecodeFailed += (s, e) => { throw e.ErrorException; };

                    ret.BeginInit();
                    // 2014/07/07 If the image is not being completed processing while displaying without completing the processing message has occurred
                    ret.CacheOption = BitmapCacheOption.OnLoad;
                    ret.UriSource = new Uri(imageFileUri);
                    ret.EndInit();
                    ret.Freeze();
                    return ret;
                } catch (OutOfMemoryException) {
                    // Only OutOfMemoryException becomes null; any other failure propagates to the
                    // awaiting caller.
                    return null;
                }
            });

            return bi;
        }

        /// <summary>
        /// Picks a reduced decode size from the page's pixel size and resolution, so large pages do
        /// not decode at full resolution.
        /// </summary>
        private async Task<BitmapImage> CreateBitmapImageAsyncForLessMemory(string imgDatFilePath, byte[] imageData) {
            const int CM_TO_INCH_RESOLUTION_H = 4;
            double imgWidthPx = GetPixelSize(imgDatFilePath, true);
            double imgHeightPx = GetPixelSize(imgDatFilePath, false);
            double xResolution = GetResolution(imgDatFilePath, true);
            double yResolution = GetResolution(imgDatFilePath, false);

            // Target = ceil(pixels / resolution × 25.4) × 4. Example: 2480 px at 300 gives
            // ceil(209.97) = 210, so 840; 3508 px at 300 gives ceil(297.01) = 298, so 1192.
            double newDecodeWidth = (Math.Ceiling(imgWidthPx / xResolution * 25.4)) * CM_TO_INCH_RESOLUTION_H;
            double newDecodeHeight = (Math.Ceiling(imgHeightPx / yResolution * 25.4)) * CM_TO_INCH_RESOLUTION_H;

            // When either target exceeds the source, both are zeroed and the image decodes at full
            // size.
            if (newDecodeWidth > imgWidthPx || newDecodeHeight > imgHeightPx) {
                newDecodeWidth = 0;
                newDecodeHeight = 0;
            } else if (imgWidthPx / newDecodeWidth >= imgHeightPx / newDecodeHeight) {
                newDecodeHeight = 0;// In case of horizontal aspect ratio, changed to 0, which optimizes autoscaling
            } else {
                newDecodeWidth = 0; // In case of portrait aspect ratio, changed to 0, which optimizes autoscaling
            }

            return await this.CreateBitmapImageAsync(imageData, (int)newDecodeWidth, (int)newDecodeHeight);
        }

        // For Unit test
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private async Task<BitmapImage> CreateBitmapImageAsync(byte[] data, int decodePixelW = 0, int decodePixelH = 0) {
            var bi = await Task.Run(() => {
                // The stream is read-only and disposed right after EndInit, which is why the cache
                // option must load everything at once.
                using (var ms = new MemoryStream(data, false)) {
                    var ret = new BitmapImage();
                    // 2015/1/30 CacheOption changed to OnLoad to prevent streaming while in-memory
                    ret.BeginInit();
                    ret.CacheOption = BitmapCacheOption.OnLoad;
                    ret.StreamSource = ms;

                    // Zero means unset, so that axis keeps its natural size, or scales with the
                    // other axis when one is set.
                    if (decodePixelW != 0) {
                        ret.DecodePixelWidth = decodePixelW; // Optimized for auto trimming
                    }

                    if (decodePixelH != 0) {
                        ret.DecodePixelHeight = decodePixelH;    // Optimized for page auto scaling
                    }

                    ret.EndInit();
                    ret.Freeze();
                    return ret;
                }
            });

            return bi;
        }

        // For Unit test
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private async Task<byte[]> LoadBitmapImageAsync(string imageFileUri) {
            var imgBinary = await Task.Run(() => {
                byte[] dst;

                // Delete sharing lets the spooler remove the file while it is being read. The
                // whole file goes into an array sized by its length.
                using (var fs = new FileStream(imageFileUri, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete)) {
                    dst = new byte[fs.Length];
                    fs.Read(dst, 0, dst.Length);
                }

                return dst;
            });

            return imgBinary;
        }

        private int GetPageCount(string datFilePath) {
            int pageCount = 0;
            // Closing returns 0, so the job contributes no pages on that pass.
            lock (LOCK_OBJ) {
                if (this.isClosing) {
                    return 0;
                }

                // ファイル全ページを取得
                pageCount = this.datFileReader.ReadIntValue(datFilePath, DatValueNumberJob.PAGE_NUM);
            }
            return pageCount;
        }

        private double GetPixelSize(string datFilePath, bool isWidth) {
            // Chooses the page DAT field by axis.
            DatValueNumberPage indexNumber = (isWidth == true) ? DatValueNumberPage.PIXEL_WIDTH : DatValueNumberPage.PIXEL_HEIGHT;
            double pixcelSize = 0;
            lock (LOCK_OBJ) {
                if (this.isClosing) {
                    return 0;
                }

                // ピクセル数を取得
                pixcelSize = this.datFileReader.ReadDoubleValue(datFilePath, indexNumber);
            }
            return pixcelSize;
        }

        private double GetResolution(string datFilePath, bool isXDir) {
            DatValueNumberPage indexNumber = (isXDir) ? DatValueNumberPage.XPS_X_RESOLUTION : DatValueNumberPage.XPS_Y_RESOLUTION;
            double ret = 0;
            // The resolution is stored as an integer and returned as double. Closing returns 0,
            // which CreateImageInfo rejects.
            lock (LOCK_OBJ) {
                if (this.isClosing) {
                    return ret;
                }

                // 解像度を取得
                ret = this.datFileReader.ReadIntValue(datFilePath, indexNumber);
            }
            return ret;
        }

        private Rect GetExculudeBlankRect(string datFilePath, ImageInfo imageinfo) {
            double width = 0;
            double height = 0;
            double leftMargin = 0;
            double topMargin = 0;
            double rightBottomMarginX = 0;
            double rightBottomMarginY = 0;
            // Closing returns an empty rectangle and leaves MarginThickness untouched.
            lock (LOCK_OBJ) {
                if (this.isClosing) {
                    return new Rect();
                }

                // ファイル全ページを取得
                DatFileReader datFileReader = this.datFileReader;
                width = datFileReader.ReadDoubleValue(datFilePath, DatValueNumberPage.PIXEL_WIDTH);
                height = datFileReader.ReadDoubleValue(datFilePath, DatValueNumberPage.PIXEL_HEIGHT);
                leftMargin = datFileReader.ReadDoubleValue(datFilePath, DatValueNumberPage.BLANK_LEFT);
                topMargin = datFileReader.ReadDoubleValue(datFilePath, DatValueNumberPage.BLANK_TOP);
                rightBottomMarginX = datFileReader.ReadDoubleValue(datFilePath, DatValueNumberPage.BLANK_RIGHT);
                rightBottomMarginY = datFileReader.ReadDoubleValue(datFilePath, DatValueNumberPage.BLANK_BOTTOM);

                // Size and margins are converted with the resolution of their own axis.
                width = SizeUnitConvertUtil.CalcBasedResolutionValue(imageinfo.Resolution.XDirValue, width);
                height = SizeUnitConvertUtil.CalcBasedResolutionValue(imageinfo.Resolution.YDirValue, height);
                leftMargin = SizeUnitConvertUtil.CalcBasedResolutionValue(imageinfo.Resolution.XDirValue, leftMargin);
                rightBottomMarginX = SizeUnitConvertUtil.CalcBasedResolutionValue(imageinfo.Resolution.XDirValue, rightBottomMarginX);
                topMargin = SizeUnitConvertUtil.CalcBasedResolutionValue(imageinfo.Resolution.YDirValue, topMargin);
                rightBottomMarginY = SizeUnitConvertUtil.CalcBasedResolutionValue(imageinfo.Resolution.YDirValue, rightBottomMarginY);

                // The margins are also stored on the image as a side effect.
                imageinfo.MarginThickness = new Thickness(leftMargin, topMargin, rightBottomMarginX, rightBottomMarginY);
            }

            // With no margins on an axis, the original size is used. Otherwise the length is the
            // size minus both margins. Example: width 100 with left 5 and right 10 gives x 5 and
            // width 85.
            double rectWidth = (leftMargin == 0 && rightBottomMarginX == 0) ? imageinfo.OrgWidth : (width - rightBottomMarginX - leftMargin);
            double rectHeight = (topMargin == 0 && rightBottomMarginY == 0) ? imageinfo.OrgHeight : (height - rightBottomMarginY - topMargin);

            return new Rect(leftMargin, topMargin, rectWidth, rectHeight);
        }

        private void DoActionAtUiThread(Action action) {
            // Thread sync problem is solved
            if (!this.isClosing) {
                // Invoke is synchronous, so the caller waits for the action. When closing, or with
                // no application dispatcher, nothing runs and captured locals keep their defaults;
                // a queue head read that is skipped looks like an empty queue.
                Application.Current?.Dispatcher?.Invoke(action);
            }
        }

        /// <summary>
        /// ファイル管理アイテムが追加/削除された時にプレビュー画像のサムネイルを新規コピーして詰替える
        /// UI上で分からないようにするため、必ずSelectedItemとプロパティを変更する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void FileManageCollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // The preview thumbnails and the edit enable state both depend on the collection's
            // contents.
            NotifyPropertyChanged("ThumbnailCollection");
            NotifyPropertyChanged(nameof(IsEnabledEditSelect));
        }
        private void ClearFileManageCollection() {
            // Blocks the caller in 200 ms steps until the XPS polling loop runs its clear step. It
            // returns only while that loop is still running.
            this.isClearXpsFilesAndHistory = true;
            while (this.isClearXpsFilesAndHistory) {
                Thread.Sleep(CLEAR_DATA_FILES_CHECK_INTERVAL);
            }
        }
        private void OnAPSendLoadImageData(string xpsDatFilePath) {
            // Page dimensions from the job DAT are divided by 1000 and rounded half away from
            // zero. Example: 209970 gives 209.97 and is sent as 210.
            double width = datFileReader.ReadIntValue(xpsDatFilePath, DatValueNumberJobPageInfo.MILLI_WIDTH, 2);
            double height = datFileReader.ReadIntValue(xpsDatFilePath, DatValueNumberJobPageInfo.MILLI_HEIGHT, 2);
            width = Math.Round(width / 1000, MidpointRounding.AwayFromZero);
            height = Math.Round(height / 1000, MidpointRounding.AwayFromZero);
            this.AppHundler.setParamString("input_data", "media_size", width.ToString() + "x" + height.ToString());
        }
        
        private IList<ImageInfo> InitImageInfoForOpen(bool isRestore = false) {
            // Collects every ImageInfo inside the loaded project, or the restored history when
            // isRestore is true, and points each at the loading placeholder.
            IList<PrintPage> printPageList = this.ELEFileInfo?.PrintPageCollection;

            if (isRestore) {
                printPageList = this.HistoryFileInfo.PrintPageCollection;
            }

            // テンポラリファイルを生成して、プロジェクトロード中はテンポラリファイルのImageInfoを保持する
            // テンポラリファイルURI、ビットマップを設定
            var loadingImageUri = ReadXpsDefine.LOADING_IMAGE_URI;
            // Blocks on the async loader, so the placeholder is ready before any image is touched.
            var loadingBitmap = this.CreateBitmapImageAsync(loadingImageUri).Result;
            var imageInfoList = new List<ImageInfo>();
            // Walks print pages, physical pages, page elements, logical pages and objects; a null
            // collection at any level is skipped.
            CollectionUtil.ForEach(printPageList, p => {
                var physicalPageCollection = p.PhysicalPageCollection;
                if (physicalPageCollection == null) {
                    return;
                }
                CollectionUtil.ForEach(physicalPageCollection, pp => {
                    var pageElementCollection = pp.PageElementCollection;
                    if (pageElementCollection == null) {
                        return;
                    }
                    CollectionUtil.ForEach(pageElementCollection, pe => {
                        if (pe is LogicalPage lp) {
                            var objectCollection = lp.ObjectCollection;
                            if (objectCollection == null) {
                                return;
                            }
                            CollectionUtil.ForEach(objectCollection, ob => {
                                if (ob is ImageInfo ii) {
                                    // The bitmap changes on the UI thread, because saved images
                                    // may already be bound.
                                    this.DoActionAtUiThread(() => {
                                        ii.ImageFilePath = loadingImageUri;
                                        ii.BitmapSource = loadingBitmap;
                                    });
                                    imageInfoList.Add(ii);
                                }
                            });
                        }
                    });
                });
            });
            return imageInfoList;
        }

        private void UpdateImageInfoForOpen(IList<ImageInfo> projectImageInfoList) {
            // 既存設定が変更されていれば、設定値を上書き
            CollectionUtil.ForEach(projectImageInfoList, prjImageInfo => {
                this.DoActionAtUiThread(() => {
                    foreach (var imageInfo in this.ImageInfoList) {
                        if (imageInfo.ImageFilePath.Equals(prjImageInfo.PngFilePath, StringComparison.OrdinalIgnoreCase)) {
                            this.UpdateImageInfoBitmap(prjImageInfo, imageInfo.ImageFilePath, imageInfo.ImageData, imageInfo.BitmapSource);
                            // カラー状態が変わっていたらPrintPageも書き換える
                            if (prjImageInfo.IsColor != imageInfo.IsColor) {
                                prjImageInfo.ChangeColor();
                            }
                            // Only the first matching working image is used.
                            break;
                        }
                    }
                });
            });
        }

        private void UpdateProjectFileImageInfo(ImageInfo imageInfo, string imgFilePath, byte[] imageData, BitmapSource bitmapSource) {
            // テンポラリファイルのイメージインフォを置き換える
            IList<PrintPage> printPageList = null;
            // Project data takes precedence; history data is used only when no project is loaded.
            if (this.ELEFileInfo != null) {
                printPageList = this.ELEFileInfo?.PrintPageCollection;
            } else if (this.HistoryFileInfo != null) {
                printPageList = this.HistoryFileInfo?.PrintPageCollection;
            }
            if (printPageList != null) {
                CollectionUtil.ForEach(printPageList, pr => {
                    var physicalPageCollection = pr.PhysicalPageCollection;
                    if (physicalPageCollection == null) {
                        return;
                    }
                    CollectionUtil.ForEach(physicalPageCollection, pp => {
                        var pageElementCollection = pp.PageElementCollection;
                        if (pageElementCollection == null) {
                            return;
                        }
                        CollectionUtil.ForEach(pageElementCollection, pe => {
                            if (pe is LogicalPage lp) {
                                var objectCollection = lp.ObjectCollection;
                                if (objectCollection == null) {
                                    return;
                                }
                                CollectionUtil.ForEach(objectCollection, ob => {
                                    if (ob is ImageInfo ii) {
                                        // Every saved image with the same PNG path, ignoring case,
                                        // is updated with its own clone of the bitmap, so no two
                                        // images share one instance.
                                        if (string.Equals(ii.PngFilePath, imgFilePath, StringComparison.OrdinalIgnoreCase)) {
                                            UpdateImageInfoBitmap(ii, imgFilePath, imageData, bitmapSource.Clone());
                                            // カラー状態が変わっていたらPrintPageも書き換える
                                            if (ii.IsColor != imageInfo.IsColor) {
                                                ii.ChangeColor();
                                            }
                                        }
                                    }
                                });
                            }
                        });
                    });
                });
            }
        }
        public ReadELEFileResult RestorePrintHistory(DateTime historyPrintDate, ReadConfirmCallback confirmCallback, CancellationToken cancellationToken, ref string historyFileAppVersion) {
            // Project and history data are cleared before the restore, so only the restored
            // history is rebound afterwards.
            this.ClearProjectInfo();
            ClearHistoryInfo();
            var configMgr = this.ConfigManagement;
            configMgr.PrintSettingInfo.SaveModelSetting(EnumModeType);

            // The history folder name is the print date in the fixed directory format with
            // invariant culture.
            string historyFolderPath = Path.Combine(HISTORY_FOLDER_PATH, historyPrintDate.ToString(DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo));
            var result = this.PrintHistoryModel.RestoreHistory(historyFolderPath, ClearFileManageCollection, confirmCallback, cancellationToken, ref configMgr, out historyFileAppVersion);
            if (result == ReadELEFileResult.Success) {
                this.EnumModeType = this.HistoryFileInfo.EnumModeType;
                this.PrinterModelName = this.HistoryFileInfo.PrinterModelName;

                // Same rebinding as OpenProject, but over the history file's pages.
                var projectImageCollection = InitImageInfoForOpen(true); ;
                UpdateImageInfoForOpen(projectImageCollection);
            }

            if (result == ReadELEFileResult.Success || result == ReadELEFileResult.Success_DataOnly) {
                this.OnAPSendUserProperties("selected_printer");
                this.OnAPSendUserProperties("form_db_num");
                // The list is reversed before the search, so the reported index counts from the
                // end of the stored list; an unmatched date gives -1.
                var printHistoryCollection = this.PrintHistoryModel?.PrintHistoryInfo?.PrintHistoryCollection?.ToList();
                printHistoryCollection.Reverse();

                int historyIndex = printHistoryCollection.FindIndex((x) => { return x.PrintDate == historyPrintDate; });
                this.OnAPSendEvent("input_data", "file_type", "HistoryFile", historyIndex.ToString());
                this.OnAlmTargetExecuted(ALMTag.LOAD_HISTORY);
            }
            return result;
        }
        public void ClearHistoryInfo() {
            this.PrintHistoryModel?.ClearHistoryInfo();
        }
    }
}
