/*
 * Coordinates the main window. It creates the shared model and every bar, area and page view
 * model, wires their events to its own handlers, and moves the window between the top page, the
 * pages of the chosen editing mode, file dialogs and modal windows. Startup arguments are read in
 * the constructor and acted on once the window has loaded. Reading, saving and restoring files,
 * and printing, run on pool tasks that poll model flags and raise progress dialogs through the
 * dispatcher. A static lock lets only one of a timeout timer and the worker's continuation report
 * each file operation's result.
 */
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.Utils.MessageDialog.ViewModel;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels.Interfaces;
using EasyLayoutPrint.ViewModels.ModeImageSelectPageViewModels.PageViewModels;
using EasyLayoutPrint.ViewModels.ModeType;
using EasyLayoutPrint.ViewModels.ModeType.Interfaces;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.ViewModels.PageType;
using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeLayoutSelectPageViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels.ModePrintSettingPageViewModel;
using EasyLayoutPrint.Views;
using EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet;
using EasyLayoutPrint.Views.Controls.Favorite;
using EasyLayoutPrint.Views.Controls.ImagePreparationPage;
using EasyLayoutPrint.Views.Controls.Option;
using EasyLayoutPrint.Views.Controls.PrivacySettings;
using EasyLayoutPrint.Views.Controls.TopPage;
using EasyLayoutPrint.Views.Controls.WindowControls;
using EasyLayoutPrint.Views.Defines;
using Elp;
using Elp.Config;
using Elp.Defines;
using Elp.Log;
using Elp.Log.LogginFormat;
using Elp.Pages;
using Elp.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace EasyLayoutPrint.ViewModels
{
    /// <summary>
    /// Lives for the whole session. The bar, area, option and favorite view models are made once in
    /// the constructor. The page view models of an editing mode are rebuilt by UpdateModeType each
    /// time a mode is entered, and disposed by DestroyCurrentModeVM when the mode is left or
    /// replaced.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// 点滅状態
        /// </summary>
        private const uint FlashState = 14;

        /// <summary>
        /// 点滅数
        /// </summary>
        private const uint FlashCount = 5;

        /// <summary>
        /// 点滅のデフォルト・タイムアウト値
        /// </summary>
        private const uint FlashTimeout = 0;

        /// <summary>
        /// プログレスバー値を更新 XPS完成時
        /// </summary>
        private const int ProgressValueXPSComplate = 20;

        /// <summary>
        /// プログレスバー値を更新 プログレスバーの最大値
        /// </summary>
        private const int ProgressValueMaxValue = 100;

        /// <summary>
        /// お気に入りの最大数
        /// </summary>
        private const int MaxFavoriteCount = 100;

        /// <summary>
        /// 保存用プロジェクトファイル名の連番の最大値
        /// </summary>
        private const int ProjectFileCountUpMaxValue = 999;

        /// <summary>
        /// プロジェクトファイル読込・保存のタイムアウト判定用ロック
        /// </summary>
        private static readonly object PROJECT_FILE_TIMEOUT_LOCK = new object();

        /// <summary>
        /// Shared by every view model created here. Loaded files, the print model, options and
        /// favorites are read and written through it rather than held in this class.
        /// </summary>
        private Elp.MainModel mainModel;
        private EasyLayoutPrint.ViewModels.PageViewModels.ImagePreparationPageViewModel ImagePreparationVM;
        private PageNavigateAreaViewModel pageNavigateVM;
        private LayoutSelectAreaViewModel layoutSelectVM;
        private ToolBarViewModel toolBarVM;
        private EditSettingAreaViewModel editSettingAreaVM;
        private PrintSettingAreaViewModel printSettingAreaVM;
        private EasyLayoutPrint.ViewModels.PageViewModels.EditPageViewModelBase editPageBaseVM;
        private PrintSettingPageViewModelBase printSettingPageBaseVM;
        private FavoriteWindowViewModel favoriteVM;
        private OptionWindowViewModel optionVM;
        private PrivacySettingsWindowViewModel privacyVM;
        private FavoriteSelectAreaViewModel favoriteSelectAreaVM;
        /// <summary>
        /// Filled only in poster mode, and then always with a single element. The other modes leave
        /// it as it was, and DestroyCurrentModeVM disposes whatever it holds.
        /// </summary>
        private ImageSelectPageViewModelBase[] imageSelectPageVM;
        private PosterLayoutSelectPageViewModel layoutSelectPageVM;
        /// <summary>
        /// Null while the top page is shown. The CurrentModeType setter derives IsTopPage from it,
        /// so the two agree whenever the property rather than the field is written.
        /// </summary>
        private IEditModeType currentModeType;
        private bool isShowGuideStartApp;
        /// <summary>
        /// Starts true because the window opens on the top page before any mode exists.
        /// </summary>
        private bool isTopPage = true;
        private bool isEnableHomeButton;
        /// <summary>
        /// Starts as the home label. ShowAddJobMessage compares this field against
        /// Resources.ATLHome to tell the top page from a mode page.
        /// </summary>
        private string modeName = Resources.ATLHome;
        /// <summary>
        /// Set to Visible while a file dialog or modal window is open. It is set back to Collapsed
        /// when that window closes, either by CloseModalDialog, by a finally block or by a dialog
        /// callback.
        /// </summary>
        private Visibility mainWindowVisibility = Visibility.Collapsed;
        private Visibility modeBarSeparatorVisibility = Visibility.Collapsed;
        private Visibility modeBarGuideInfoVisibility = Visibility.Collapsed;
        /// <summary>
        /// Refilled by UpdateModeBarGuidance on every mode bar update. It is only ever cleared and
        /// appended to, never replaced, so bindings keep seeing the same collection instance.
        /// </summary>
        private ObservableCollection<GuideBarItem> modeBarGuidanceList = new ObservableCollection<GuideBarItem>();
        private Visibility modeBarSaveButtonVisibility = Visibility.Collapsed;
        private DelegateCommand loadedCommand;
        private DelegateCommand stateChangedCommand;
        /// <summary>
        /// Used for modal dialogs whose result is read straight after Raise returns. Many handlers
        /// rely on the response callback having run by then to decide whether to continue.
        /// </summary>
        private Messenger dialogMessenger = new Messenger();
        /// <summary>
        /// Used for progress dialogs. Each one is opened, updated and closed by separate Raise
        /// calls, made from pool tasks through the dispatcher.
        /// </summary>
        private Messenger asyncDialogMessenger = new Messenger();
        /// <summary>
        /// Set once in OnLoaded. OnErrorOccurred's pool task sleeps until it is true, so errors
        /// raised during construction are shown only after the main window has loaded.
        /// </summary>
        private bool mainWindowShown = false;
        /// <summary>
        /// Set only at the end of a fully successful OnApplicationShutdown. Every later call,
        /// whether from OnClosing, the App shutdown event or EventSaveHistoryCompleted, then
        /// returns at once.
        /// </summary>
        private bool hasExited = false;
        /// <summary>
        /// True when an add-job message came due while the window was minimized. OnStateChanged
        /// shows it once the window is restored and then clears the flag.
        /// </summary>
        private bool isReleaseMinimizedShowDialog;
        /// <summary>
        /// Backs IsActive. OnClosing sets it false while queued history saves keep the window from
        /// closing.
        /// </summary>
        private bool isActive = true;
        /// <summary>
        /// True on the top page and on the free-layout and page-layout edit pages, as set by
        /// UpdateIsAllowAddData on every page switch. OnDragAndDrop ignores drops while it is
        /// false.
        /// </summary>
        private bool isAllowAddData = true;
        /// <summary>
        /// True only while ConfirmOpenProjectFile shows its dialog. The open timer in
        /// OpenProjectFileAsync stops counting down during that time, so a dialog the user is
        /// reading does not count toward the timeout.
        /// </summary>
        private bool showConfirmOpenProjectFile;
        /// <summary>
        /// Same role as showConfirmOpenProjectFile, but for the print-history restore timer in
        /// OnRestorePrintHistory.
        /// </summary>
        private bool showConfirmRestoreHistoryFile;
        /// <summary>
        /// Last HighContrast value seen. SystemParametersStaticPropertyChanged compares the new
        /// value against it to decide whether a change needs handling.
        /// </summary>
        private bool previousHighContrastMode;
        /// <summary>
        /// Set by the cancel path of OnOpenCancelDialog's watcher and cleared by
        /// DataImportAndSwitchModePage. While it is set, that method's polling task stops waiting
        /// and does not enter a mode.
        /// </summary>
        private bool isOpenFileCancelSwitchModePage = false;

        // 多重起動防止(プリンタ一時停止時のエラー)用ミューテックス
        private static System.Threading.Mutex mutexSpoolerPause;
        /// <summary>
        /// True while PrepareOpenProjectFile's confirmation is showing. OnDragAndDrop starts no
        /// further project open during that time.
        /// </summary>
        private bool showConfirmByReadEditData;
        /// <summary>
        /// Set by OnClosing when print-history saves are still queued. EventSaveHistoryCompleted
        /// then skips its error dialogs and ends the process instead.
        /// </summary>
        private bool isCloseAfterSaveHistory;

        #region Enum

        /// <summary>
        /// WINDOWをフラッシュさせるための構造体定義
        /// </summary>
        private struct FLASHWINFO
        {
            /// <summary>
            /// この構造体のサイズ
            /// </summary>
            public uint CbSize;

            /// <summary>
            /// ウィンドウハンドル
            /// </summary>
            public IntPtr Hwnd;

            /// <summary>
            /// 点滅状態
            /// </summary>
            public uint DwFlags;

            /// <summary>
            /// 点滅数
            /// </summary>
            public uint UCount;

            /// <summary>
            /// 点滅のタイムアウト値（ミリ秒）
            /// </summary>
            public uint DwTimeout;
        }

        #endregion

        #region Public

        /// <summary>
        /// Builds and wires everything in dependency order, and ends early when the print setting
        /// has no CPPT. Every exception is caught and reported through ShowSTAErrorDialog, so
        /// construction never throws to its caller; a failure leaves a partly wired instance.
        /// </summary>
        public MainViewModel()
        {
            // Code reported if construction fails: 91 by default, 9997 when the startup arguments
            // are rejected, and 92 for memory shortage.
            int errorCode = 91;
            // A single empty replacement parameter, passed to the error dialog together with the
            // code.
            object[] param = new object[] { string.Empty };

            Elp.Log.Logger.WriteLineFunctionStart();
            try
            {
                // Application.Current is cast with 'as', so the shutdown and exit hooks are added
                // only when the running application is the App class.
                App app = System.Windows.Application.Current as App;
                if (app != null)
                {
                    app.ShutdownEvent += OnApplicationShutdown;
                    app.Exit += OnApplicationExit;
                }

                this.mainModel = new Elp.MainModel();
                // The error event is subscribed straight after the model is created. Errors raised
                // during the rest of startup therefore still reach OnErrorOccurred, which holds
                // them back until the window has loaded.
                mainModel.ErrorEvent += this.OnErrorOccurred;

                if (this.mainModel == null)
                {
                    throw new Exception();
                }

                // Read from the saved options here and written back in OnApplicationShutdown,
                // after the walk-through window may have changed it.
                this.IsSkipGuideWindow = mainModel.ConfigManagement.OptionInfo.IsSkipGuideWindow;

                // 起動オプションを処理
                if (this.ProsessArgument() == false)
                {
                    // ProsessArgument returns false only for '/M' given without a usable '/D'. The
                    // exception thrown here lands in the catch below, which reports this code.
                    errorCode = 9997;
                    throw new ArgumentOutOfRangeException();
                }

                // Model events: history-save completion, property changes, the drop-wait state,
                // and the start and progress of file reading. Each is handled further down in this
                // class.
                this.mainModel.PrintHistoryModel.EventSaveHistoryCompleted += EventSaveHistoryCompleted;
                this.mainModel.PropertyChanged += this.OnPropertyChanged;
                this.mainModel.DropStateChangeEvent += this.OnDropWaiting;
                this.mainModel.OpenFileStartEvent += this.OnOpenCancelDialog;
                this.mainModel.OpenFileProgressEvent += this.OnUpdateLoadingDialog;

                // The navigation area asks this class to validate and perform page moves and to
                // start printing. One instance is passed into every mode's page view models.
                this.pageNavigateVM = new PageNavigateAreaViewModel(this.mainModel);
                this.pageNavigateVM.OnValidationSwitchNextPage += this.SetSwitchNextPageState;
                this.pageNavigateVM.OnValidationSwitchPrevPage += this.SetSwitchPrevPageState;
                this.pageNavigateVM.OnSwitchNextPage += this.OnSwitchNextPage;
                this.pageNavigateVM.OnSwitchPrevPage += this.OnSwitchPrevPage;
                this.pageNavigateVM.OnExecutePrinting += this.OnExecutePrinting;

                this.ImagePreparationVM = new EasyLayoutPrint.ViewModels.PageViewModels.ImagePreparationPageViewModel(this.mainModel);

                this.layoutSelectVM = new LayoutSelectAreaViewModel(this.mainModel);
                this.layoutSelectVM.OnSelectLayoutMode += this.OnSelectLayoutMode;
                this.favoriteSelectAreaVM = new FavoriteSelectAreaViewModel(mainModel);
                this.favoriteSelectAreaVM.OnClickFavoriteManagement += this.OnFavoriteManagementOpen;
                this.favoriteSelectAreaVM.OnSelectLayoutMode += this.OnSelectLayoutMode;
                this.favoriteSelectAreaVM.FavoritDeleting += this.OnFavoriteDeleting;
                this.favoriteSelectAreaVM.DataImportAndSwitchModePage += this.DataImportAndSwitchModePage;
                // The top page reuses the layout-select and favorite-select areas created just
                // above rather than making its own, so their events reach the handlers subscribed
                // here.
                this.TopVM = new TopPageViewModel(this.mainModel, layoutSelectVM, favoriteSelectAreaVM);
                this.TopVM.IsCheckedPreviewCheckedBox += this.IsCheckedPreviewCheckedBox;
                this.TopVM.JobDeleted += this.OnDeleteJob;
                this.TopVM.OnFileOpen += this.OnFileOpen;
                this.TopVM.OnClickedWebManualLink += this.OnWalkThrough;
                this.TopVM.OnClickedDataImportGuide += this.OnDataImportGuide;
                this.TopVM.OnClickedUsageSurvey += this.OnUsageSurvey;

                this.toolBarVM = new EasyLayoutPrint.ViewModels.BarViewModels.ToolBarViewModel(this.mainModel);

                // The mode bar's walk-through, home and save handlers added here are removed again
                // in DestroyModeBarVM during Dispose.
                this.ModeBarVM = new ModeBarViewModel(this.mainModel);
                this.ModeBarVM.OnWalkThrough += this.OnWalkThrough;

                this.ModeBarVM.OnSwitchHomePage += this.OnSwitchHomePage;
                this.ModeBarVM.OnSaveProject += this.OnProjectFileSave;

                this.optionVM = new OptionWindowViewModel(this.mainModel);
                this.optionVM.CheckedSavePrintHistory += this.OnCheckedSavePrintHistory;
                this.optionVM.ClickedButtonDeleteHistory += this.OnClickedButtonDeleteHistory;

                this.privacyVM = new PrivacySettingsWindowViewModel(this.mainModel);

                // The status bar is given only the option info, not the whole model.
                StatusBarVM = new StatusBarViewModel(this.mainModel.ConfigManagement.OptionInfo);
                MenuBarVM = new MenuBarViewModel(this.mainModel, toolBarVM);
                MenuBarVM.OnOptionMenuItem += this.OnOptionWindow;
                MenuBarVM.OnFileOpen += this.OnFileOpen;
                MenuBarVM.OnProjectFileOpen += this.OnProjectFileOpen;
                MenuBarVM.OnProjectFileSave += this.OnProjectFileSave;
                MenuBarVM.OnFavoriteManagementMenuItem += this.OnFavoriteManagementOpen;
                MenuBarVM.OnVersionInfoMenuItem += this.OnVersionInfoOpen;
                MenuBarVM.OnClickedWebManualLink += this.OnWalkThrough;
                MenuBarVM.OnClickedDataImportGuide += this.OnDataImportGuide;
                MenuBarVM.OnClickedUsageSurvey += OnUsageSurvey;
                this.MenuBarVM.OnRestorePrintHistory += this.OnRestorePrintHistory;
                // Runs while CurrentModeType is still null, so the status bar starts with the
                // top-page count of selected documents.
                this.UpdateStatusBar();

                // Without a CPPT the remaining areas are not created, and editSettingAreaVM,
                // printSettingAreaVM and favoriteVM stay null. Dispose checks each one for null
                // before disposing it.
                if (this.mainModel.ConfigManagement.PrintSettingInfo.CPPT == null)
                {
                    return;
                }

                this.editSettingAreaVM = new EditSettingAreaViewModel(this.mainModel);

                this.printSettingAreaVM = new PrintSettingAreaViewModel(this.mainModel);
                this.printSettingAreaVM.OnFavoriteRecord += this.PreparationPrinting;
                // Two handlers on one multicast event run in subscription order. The copy count is
                // therefore written into the CPPT by PreparationPrinting before OnFavoriteRecord
                // opens its window.
                this.printSettingAreaVM.OnFavoriteRecord += this.OnFavoriteRecord;

                favoriteVM = new FavoriteWindowViewModel(this.mainModel);

                // The work folders for opening and saving project files are emptied at startup and
                // again in Dispose, so files left from an earlier run do not remain.
                FilePathUtil.DeleteFolder(ELEFileDefine.WORK_OPEN_FOLDER_PATH);
                FilePathUtil.DeleteFolder(ELEFileDefine.WORK_SAVE_FOLDER_PATH);

                // The starting contrast state is kept for the static change handler to compare
                // against. That handler is removed again in Dispose.
                previousHighContrastMode = SystemParameters.HighContrast;
                SystemParameters.StaticPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SystemParametersStaticPropertyChanged);

                this.mainModel.OnAPSendUserProperties("init", null);
            }
            catch (Exception e)
            {
                // An OutOfMemoryException, or any exception carrying this HResult, is reported as
                // 92 instead of the current code.
                if (e is OutOfMemoryException || e.HResult == -2147024882)
                {
                    errorCode = 92;
                }

                // The failure code is sent through OnAPSendEvent before the error dialog is shown
                // on its own STA thread.
                this.mainModel?.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                ErrorUtil.ShowSTAErrorDialog(errorCode, param);
            }
            finally
            {
                Elp.Log.Logger.WriteLineFunctionEnd();
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// ファイル読込開始時に進捗ダイアログを表示する
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnOpenCancelDialog(object sender, EventArgs e)
        {
            // Shows a cancellable loading dialog when the model starts reading a file, and runs a
            // watcher that closes it once reading ends. The dispatcher is captured first because
            // both pool tasks reach the UI thread through it.
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;

            // 進捗ダイアログのキャンセル用のトークンソース
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            CancellationToken cancelToken = cancelTokenSource.Token;

            // Marks the progress dialog as open. OnDragAndDrop checks this to refuse another
            // project open, and only the close callback below clears it.
            this.mainModel.IsShowProgressDialog = true;

            // The dialog is raised from a pool task so this event handler returns at once. Its
            // cancel button only cancels the token; the watcher does the rest.
            Task.Factory.StartNew(() =>
            {
                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogType.Progressing,
                    (m) =>
                    {
                        cancelTokenSource.Cancel(true);
                    },
                    Resources.STFLoading,
                    Resources.DLGLoading),
                    (m) => { });
                });
            });

            // Watcher loop. It wakes every 30 ms but acts only on every 30th wake, about every 900
            // ms. It leaves once the model is no longer waiting for dropped files, or after
            // handling a cancel.
            Task.Factory.StartNew(async () =>
            {
                int checkCount = 0;
                for (; ; )
                {
                    await Task.Delay(30);
                    if (++checkCount % 30 != 0)
                    {
                        continue;
                    }

                    int waitInterval = 30;
                    // Still receiving dropped files and not cancelled, so polling goes on. The
                    // extra delay only lengthens this round.
                    if (!cancelToken.IsCancellationRequested && this.mainModel.IsDropFileWaiting)
                    {
                        await Task.Delay(waitInterval);
                        continue;
                    }

                    // Cancel path. The dialog switches to its cancelling text, the model and the
                    // data-import poll are told to stop, and the virtual driver's jobs are deleted
                    // on the UI thread without waiting.
                    if (cancelToken.IsCancellationRequested)
                    {
                        dispatcher.Invoke(() =>
                        {
                            this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Update, 0, DialogType.Progressing,
                            (m) =>
                            {
                                cancelTokenSource.Cancel(true);
                            },
                            null,
                            Resources.DLGLoadingCancel, false),
                            (m) => { });
                        });

                        // IsOpenFileCancel informs the model. isOpenFileCancelSwitchModePage stops
                        // the polling task in DataImportAndSwitchModePage from entering a mode
                        // afterwards.
                        this.mainModel.IsOpenFileCancel = true;
                        this.isOpenFileCancelSwitchModePage = true;
                        dispatcher.Invoke(() =>
                        {
                            this.mainModel.ConfigManagement.PrintModel.DeleteAllVirtualDriverJobsWithoutWaitTime();
                        });

                        // ドロップ待ちが終わるまで待機
                        while (++checkCount % 30 != 0 || this.mainModel.IsDropFileWaiting)
                        {
                            // Waits until the counter reaches the next multiple of 30 and drop
                            // waiting has ended. For example, entering with checkCount at 60 runs
                            // at least 29 more 30 ms delays before the loop can leave at 90.
                            await Task.Delay(waitInterval);
                        }
                    }

                    // Reached both when reading ends normally and after a cancel. The close
                    // callback resets the preview position and clears IsShowProgressDialog.
                    dispatcher.Invoke(() =>
                    {
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Close, 0), (m) =>
                        {
                            this.mainModel.ResetPreviewCurrentIndex();
                            this.mainModel.IsShowProgressDialog = false;
                        });
                    });
                    break;
                }
            });
        }

        /// <summary>
        /// ファイル読込の進捗をダイアログに表示する
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnUpdateLoadingDialog(object sender, OpenFileProgressArgs e)
        {
            // Each progress event builds its text on a pool task and posts one update to the open
            // progress dialog through the dispatcher.
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            Task.Factory.StartNew(() =>
            {
                StringBuilder messageBodyBuilder = new StringBuilder();
                messageBodyBuilder.Append(e.FileName);
                // Page counts are added only when the total is known. With FileName 'a.pdf',
                // ReadPageNum 3 and TotalPageNum 10, the body is 'a.pdf' followed by '(3/10)' on a
                // second line; a total of 0 leaves just the name.
                if (e.TotalPageNum > 0)
                {
                    messageBodyBuilder.Append(string.Format("\n({0}/{1})", e.ReadPageNum, e.TotalPageNum));
                }

                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(0, Resources.STFLoading, Resources.DLGLoading, messageBodyBuilder.ToString(), true),
                    (m) => { });
                });
            });
        }

        /// <summary>
        /// ドロップ待ち状態が変わったときの処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnDropWaiting(object sender, DropStateChangeEventArgs e)
        {
            // Only DirectReadWaitDefine.START turns drop waiting on; every other value turns it
            // off. The flag is written on the UI thread, and its change is handled in
            // OnPropertyChanged, which refreshes the menus and top page.
            if (e.Param == DirectReadWaitDefine.START)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    this.mainModel.IsDropFileWaiting = true;
                });
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.mainModel.IsDropFileWaiting = false;
            });
        }

        /// <summary>
        /// 処理中フラグの取得または設定
        /// </summary>
        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                this.isActive = value;
                this.NotifyPropertyChanged("IsActive");
            }
        }

        /// <summary>
        ///  印刷済みの枚数
        /// </summary>
        public int PrintedPage
        {
            // Read repeatedly by the printing task in OnExecutePrinting to move the progress bar.
            get { return this.mainModel.ConfigManagement.PrintModel.PrintedPage; }
        }

        /// <summary>
        /// TOPページのViewModel
        /// </summary>
        public TopPageViewModel TopVM { get; private set; }

        /// <summary>
        /// ModeBarのViewModel
        /// </summary>
        public ModeBarViewModel ModeBarVM { get; private set; }

        /// <summary>
        /// StatusBarのViewModel
        /// </summary>
        public StatusBarViewModel StatusBarVM { get; private set; }

        /// <summary>
        /// MenuBarのViewModel
        /// </summary>
        public MenuBarViewModel MenuBarVM { get; private set; }

        /// <summary>
        /// 編集モードの種類
        /// </summary>
        public EnumModeType EnumModeType
        {
            // The mode kind is stored on the model. This wrapper only adds the change
            // notification.
            get { return this.mainModel.EnumModeType; }
            set
            {
                this.mainModel.EnumModeType = value;
                this.NotifyPropertyChanged("EnumModeType");
            }
        }

        /// <summary>
        /// 起動ページ
        /// </summary>
        public StartPage StartPage
        {
            get { return this.mainModel.StartPage; }
        }

        /// <summary>
        /// ModeBarの表示
        /// </summary>
        public string ModeName
        {
            get { return this.modeName; }
            set
            {
                this.modeName = value;
                this.NotifyPropertyChanged("ModeName");
            }
        }

        /// <summary>
        /// XPS作成完了Flag
        /// </summary>
        public bool IsFinishedXPSCreate
        {
            // Polled by OnExecutePrinting until the print model reports that XPS creation has
            // finished.
            get { return this.mainModel.ConfigManagement.PrintModel.IsFinishedXPSCreate; }
            set { this.mainModel.ConfigManagement.PrintModel.IsFinishedXPSCreate = value; }
        }

        /// <summary>
        /// プリント完了Flag
        /// </summary>
        public bool IsFinishedPrint
        {
            get { return this.mainModel.ConfigManagement.PrintModel.IsFinishedPrint; }
            set { this.mainModel.ConfigManagement.PrintModel.IsFinishedPrint = value; }
        }

        /// <summary>
        /// メインウィンドウの表示状態
        /// </summary>
        public Visibility MainWindowVisibility
        {
            get { return this.mainWindowVisibility; }
            set
            {
                this.mainWindowVisibility = value;
                this.NotifyPropertyChanged("MainWindowVisibility");
            }
        }

        /// <summary>
        /// modeBarの有効状態
        /// </summary>
        public bool IsEnableHomeButton
        {
            get { return this.isEnableHomeButton; }
            set
            {
                this.isEnableHomeButton = value;
                this.NotifyPropertyChanged("IsEnableHomeButton");
            }
        }

        /// <summary>
        /// modeBarのセパレーターの表示状態
        /// </summary>
        public Visibility ModeBarSeparatorVisibility
        {
            get
            {
                return this.modeBarSeparatorVisibility;
            }

            set
            {
                this.modeBarSeparatorVisibility = value;
                this.NotifyPropertyChanged("ModeBarSeparatorVisibility");
            }
        }

        /// <summary>
        /// modeBar印刷ガイドの表示状態
        /// </summary>
        public Visibility ModeBarGuideInfoVisibility
        {
            get
            {
                return this.modeBarGuideInfoVisibility;
            }

            set
            {
                this.modeBarGuideInfoVisibility = value;
                this.NotifyPropertyChanged("ModeBarGuideInfoVisibility");
            }
        }

        /// <summary>
        /// modeBar印刷ガイドリストの表示状態
        /// </summary>
        public ObservableCollection<GuideBarItem> ModeBarGuidanceList
        {
            get
            {
                return this.modeBarGuidanceList;
            }
        }

        /// <summary>
        /// modeBar保存ボタンの表示状態
        /// </summary>
        public Visibility ModeBarSaveButtonVisibility
        {
            get
            {
                return this.modeBarSaveButtonVisibility;
            }

            set
            {
                this.modeBarSaveButtonVisibility = value;
                this.NotifyPropertyChanged("ModeBarSaveButtonVisibility");
            }
        }

        /// <summary>
        /// Windowロードしたら走るCommand
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                if (this.loadedCommand == null)
                {
                    // Created on first use and then reused, so the view always binds to the same
                    // command object.
                    this.loadedCommand = new DelegateCommand(this.OnLoaded);
                }

                return this.loadedCommand;
            }
        }

        /// <summary>
        /// Windowステートが変わったら走るCommand
        /// </summary>
        public ICommand StateChangedCommand
        {
            get
            {
                if (this.stateChangedCommand == null)
                {
                    this.stateChangedCommand = new DelegateCommand(this.OnStateChanged);
                }

                return this.stateChangedCommand;
            }
        }

        /// <summary>
        /// ダイアログを表示するためのメッセージ
        /// </summary>
        public Messenger DialogMessenger
        {
            get
            {
                return this.dialogMessenger;
            }
        }

        /// <summary>
        /// ダイアログを表示するためのメッセージ(非同期用)。
        /// </summary>
        public Messenger AsyncDialogMessenger
        {
            get
            {
                return this.asyncDialogMessenger;
            }
        }

        /// <summary>
        /// ガイドウィンドウを自動起動させるか
        /// </summary>
        public bool IsSkipGuideWindow
        {
            // Set from the options in the constructor and from the walk-through window's check
            // box, then saved back to the options at shutdown.
            get;
            private set;
        }

        /// <summary>
        /// プリントエラーコード
        /// </summary>
        public int PrintErrorCode
        {
            get { return this.mainModel.ConfigManagement.PrintModel.ErrorCode; }
            set { this.mainModel.ConfigManagement.PrintModel.ErrorCode = value; }
        }

        /// <summary>
        /// ドロップ待ち判定用
        /// </summary>
        public bool IsDropFileWaiting
        {
            // Pass-through to the model. Several handlers return without doing anything while it
            // is true.
            get
            {
                return mainModel.IsDropFileWaiting;
            }

            set
            {
                mainModel.IsDropFileWaiting = value;
            }
        }

        /// <summary>
        /// 編集モードをModelを受け取る
        /// </summary>
        public IEditModeType CurrentModeType
        {
            get
            {
                return this.currentModeType;
            }

            set
            {
                // Setting the mode also sets IsTopPage, which is true exactly when no mode is set.
                // No notification is raised for CurrentModeType itself.
                this.currentModeType = value;
                this.IsTopPage = this.currentModeType == null;
            }
        }

        /// <summary>
        /// Topページ表示判定用
        /// </summary>
        public bool IsTopPage
        {
            get
            {
                return this.isTopPage;
            }

            private set
            {
                this.isTopPage = value;
                this.NotifyPropertyChanged("IsTopPage");
            }
        }

        /// <summary>
        /// オープニング画面自動表示用の判定レジストリ
        /// </summary>
        public bool IsShowGuideStartApp
        {
            get
            {
                return this.isShowGuideStartApp;
            }

            set
            {
                // Plain setter with no change notification. OnLoaded reads the value to decide
                // whether to send the top-page screen view.
                this.isShowGuideStartApp = value;
            }
        }

        /// <summary>
        /// ジョブ追加可能判定用
        /// </summary>
        public bool IsAllowAddData
        {
            get
            {
                return this.isAllowAddData;
            }

            private set
            {
                this.isAllowAddData = value;
                this.NotifyPropertyChanged("IsAllowAddData");
            }
        }

        /// <summary>
        /// True only when all of these hold: a mode is active; the current page is the edit or
        /// print setting page; there is undo/redo history or a print-setting edit; nothing has been
        /// printed since; and the operations are not saved. OnClosing asks for confirmation only in
        /// that case.
        /// </summary>
        private bool IsModifidDocument
        {
            get
            {
                if (currentModeType != null)
                {
                    var type = currentModeType.GetCurrentPageType();
                    if ((type is EditPageType) || (type is PrintSettingPageType))
                    {
                        if (mainModel.ModeModel.IsEditPageCanUndoRedo || printSettingAreaVM.IsPrintEditPageModify)
                        {
                            if (mainModel.IsPrinted == false && mainModel.ModeModel.OperationMgr.IsSaved == false)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// アップデートを促す確認画面を表示する。
        /// </summary>
        public void AppUpdateConfirm()
        {
            Elp.Log.Logger.WriteLineFunctionStart();
            // The dialog appears only when the model says an update should be announced. OK opens
            // the download page built by HtmlUtil; both answers are passed to OnAlmTargetExecuted
            // and OnAPSendEvent.
            if (mainModel.ShouldNotifyAppUpdate())
            {
                // Written in the dialog callback and read after Raise returns, relying on the
                // callback having run by then. When the user ticks the hide box, update notices
                // are switched off in the options.
                bool isCheckedHideDialog = false;
                this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLUpdateNotificationTitle,
                                            DialogType.AppUpdateConfirmation,
                                            string.Empty,
                                            IconType.None),
                (m) =>
                {
                    var dialogVM = m.Response as DialogViewModel;
                    if (dialogVM.IsOkButtonClicked)
                    {
                        Process.Start(HtmlUtil.GetHtmlDLPageUrl());
                        mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.UPDATE_YES, null);
                        mainModel.OnAPSendEvent("update_notifications", "OK");
                    }
                    else
                    {
                        mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.UPDATE_NO, null);
                        mainModel.OnAPSendEvent("update_notifications", "Cancel");
                    }

                    if (dialogVM.IsCheckedHideConfirm)
                    {
                        isCheckedHideDialog = true;
                    }
                });
                if (isCheckedHideDialog)
                {
                    mainModel.ConfigManagement.OptionInfo.IsShowUpdateNotify = false;
                    mainModel.OnAPSendUserProperties("update_notification", "Off");
                }
            }
            Elp.Log.Logger.WriteLineFunctionEnd();
        }

        /// <summary>
        /// 編集モードを選択したときに発動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnSelectLayoutMode(object sender, EventArgs e)
        {
            // Does nothing while dropped files are still being received.
            if (this.IsDropFileWaiting)
            {
                return;
            }

            // Without a usable printer the user gets only a message, and no mode is entered.
            if (this.mainModel.IsEnabledPrinter == false)
            {
                this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Message,
                                            Resources.MEBNotFoundPrinter,
                                            IconType.None),
                (m) =>
                {
                    this.mainModel.OnAPSendEvent("error_message", "Warning", ((int)Defines.CommonErrorCode.ERR_PRINTER_UNCONNECTED).ToString());
                });
                return;
            }

            // Without input data, the message's callback opens the file dialog through
            // DataImportAndSwitchModePage with null args. That method enters the mode itself once
            // the chosen files have loaded.
            if (this.mainModel.IsEnabledData == false)
            {
                this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Message,
                                            Resources.MEBNotFoundInputData,
                                            IconType.None),
                (m) =>
                {
                    this.mainModel.OnAPSendEvent("error_message", "Warning", ((int)Defines.CommonErrorCode.ERR_PRINTER_UNCONNECTED).ToString());
                    this.DataImportAndSwitchModePage(sender, null);
                });
                return;
            }

            // The mode's view models are built only when none exist. A call made while a mode is
            // active reuses them and just advances one page.
            if (this.CurrentModeType == null)
            {
                this.UpdateModeType();
            }

            this.OnSwitchNextPage(sender, e);
        }

        /// <summary>
        /// 操作説明ウィンドウの起動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnWalkThrough(object sender, EventArgs e)
        {
            // Returns without showing the guide while files are being dropped.
            if (this.IsDropFileWaiting)
            {
                return;
            }
            // The guide is shown modally over the main window, and its check box starts with the
            // current IsSkipGuideWindow value.
            WalkThroughWindowForConsumer window = new WalkThroughWindowForConsumer();
            window.Owner = Application.Current.MainWindow;
            window.IsChecked = this.IsSkipGuideWindow;

            // Screen views report the guide while it is open, and getScreenName's name for the
            // current page again after it closes.
            this.mainModel.OnAPSendScreenView("Guide");

            this.MainWindowVisibility = Visibility.Visible;
            window.Closed += this.CloseModalDialog;

            window.ShowDialog();
            // Only callers that pass no event args also trigger the OnAlmTargetExecuted entry for
            // the guide.
            if (e == null)
            {
                this.mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.PUSH_GUIDE, null);
            }

            // Whatever the check box shows when the window closes becomes the new
            // IsSkipGuideWindow, which is persisted at shutdown.
            this.IsSkipGuideWindow = window.IsChecked;

            this.mainModel.OnAPSendScreenView(this.getScreenName());
        }

        /// <summary>
        /// データ取り込みガイドの起動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnDataImportGuide(object sender, EventArgs e)
        {
            if (this.IsDropFileWaiting)
            {
                return;
            }
            // Same modal pattern as the walk-through guide. The OnAlmTargetExecuted entry is again
            // written only when e is null.
            DataImportGuide window = new DataImportGuide();
            window.Owner = Application.Current.MainWindow;

            this.MainWindowVisibility = Visibility.Visible;
            window.Closed += this.CloseModalDialog;

            this.mainModel.OnAPSendScreenView("DataEntry_Guide");
            window.ShowDialog();
            this.mainModel.OnAPSendScreenView(this.getScreenName());
            if (e == null)
            {
                this.mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.PUSH_INPUT_GUIDE, null);
            }
        }

        /// <summary>
        /// アプリケーション使用状況調査ウィンドウの起動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnUsageSurvey(object sender, EventArgs e)
        {
            if (this.IsDropFileWaiting)
            {
                return;
            }
            this.MainWindowVisibility = Visibility.Visible;
            PrivacySettingsWindow window = new PrivacySettingsWindow();
            window.Owner = Application.Current.MainWindow;
            // The privacy window shares the single privacyVM made in the constructor, so its state
            // carries over between openings.
            window.DataContext = this.privacyVM;
            window.Closed += this.CloseModalDialog;

            window.ShowDialog();
        }

        /// <summary>
        /// アプリケーション使用状況調査ウィンドウの起動要否を判断
        /// </summary>
        /// <returns>起動要否</returns>
        public bool IsShowPrivacySettingWindow()
        {
            // True only when the model does not hide privacy settings and no analytics agreement
            // has been recorded yet.
            if (!mainModel.IsHidePrivacySettings &&
                mainModel.ConfigManagement.AgInfo.APAgreement == Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_NONE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// お気に入りの登録ウィンドウの起動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnFavoriteRecord(object sender, EventArgs e)
        {
            // When the collection holds exactly MaxFavoriteCount (100) entries, only a message is
            // shown and the window is not opened.
            if (mainModel.ConfigManagement.FavoriteCollection.Count == MaxFavoriteCount)
            {
                this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Message,
                                            Resources.MEBMaxFavoriteCountMessage,
                                            IconType.None),
                (m) =>
                {
                });
                return;
            }
            // The favorite view model is reused between openings. Its mode name and item
            // visibility are refreshed from the current mode each time.
            favoriteVM.ModeName = this.ModeName;

            // ModeTypeVisibilities is indexed directly here, so the current EnumModeType must have
            // an entry in it.
            favoriteVM.UpdateVisibiity(mainModel.ModeTypeVisibilities[mainModel.EnumModeType]);

            FavoriteRecordWindow window = new FavoriteRecordWindow();
            window.Owner = Application.Current.MainWindow;
            window.DataContext = favoriteVM;

            this.MainWindowVisibility = Visibility.Visible;
            this.mainModel.OnAPSendScreenView("Favorite_Registration");
            window.Closed += this.CloseModalDialog;

            window.ShowDialog();
            this.mainModel.OnAPSendScreenView(this.getScreenName());
            // Once the window closes the favorite user property is sent, whether or not a favorite
            // was added.
            this.mainModel.OnAPSendUserProperties("favorite_registration", null);
        }

        /// <summary>
        /// 印刷履歴を残すかどうかのチェックOn,Off
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnCheckedSavePrintHistory(object sender, BooleanEventArgs e)
        {
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            bool newStatus = e.Param;
            bool hasSaved = false;
            // History counts as saved when the history folder exists and holds at least one
            // subfolder.
            if (System.IO.Directory.Exists(ELEFileDefine.HISTORY_FOLDER_PATH))
            {
                hasSaved = System.IO.Directory.GetDirectories(ELEFileDefine.HISTORY_FOLDER_PATH).Length > 0;
            }

            // Confirmation is asked only when switching from on to off while saved history exists.
            // Turning history on, or off with nothing saved, skips the dialog.
            if (this.optionVM.IsSavePrintHistory && !newStatus && hasSaved)
            {
                bool isCancel = false;
                // Dispatcher.Invoke runs the dialog on the UI thread and returns afterwards. The
                // code reads isCancel right after, relying on the callback having run.
                dispatcher.Invoke(() =>
                {
                    this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Confirmation,
                                            Resources.MEBConfirmPrintingHistoryDeletion,
                                            IconType.None),
                    (m) =>
                    {
                        var dialogVM = m.Response as DialogViewModel;
                        isCancel = dialogVM.IsCancelClicked;
                    });
                });

                // Cancel keeps the saved history, but the option still takes the new state below.
                if (isCancel == false)
                {
                    this.mainModel.OnAPSendEvent("remove_history");
                    this.mainModel.PrintHistoryModel.ClearAllHistory();
                }
            }

            this.optionVM.IsSavePrintHistory = newStatus;
            // Sent as 'On' or 'Off' for the new state, whatever the dialog answer was.
            this.mainModel.OnAPSendUserProperties("history_print", newStatus ? "On" : "Off");
        }

        /// <summary>
        /// 印刷履歴を削除する
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnClickedButtonDeleteHistory(object sender, EventArgs e)
        {
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            bool isCancel = false;
            // The dialog runs on the UI thread through Invoke, and isCancel is read after it
            // returns.
            dispatcher.Invoke(() =>
            {
                this.DialogMessenger.Raise(new DialogMessage(
                                        Resources.WTLTitleName,
                                        DialogType.Confirmation,
                                        Resources.MEBConfirmRemoveHistory,
                                        IconType.None),
                (m) =>
                {
                    var dialogVM = m.Response as DialogViewModel;
                    isCancel = dialogVM.IsCancelClicked;
                });
            });

            // Only a confirmed answer logs the action and clears all history; cancel leaves
            // everything as it was.
            if (isCancel == false)
            {
                this.mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.DELETE_HISTORY, null);
                this.mainModel.OnAPSendEvent("remove_history");
                this.mainModel.PrintHistoryModel.ClearAllHistory();
            }
        }

        /// <summary>
        /// オプションウィンドウの起動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        public void OnOptionWindow(object sender, EventArgs e)
        {
            // The option window shares optionVM. Its history check box and delete button therefore
            // reach OnCheckedSavePrintHistory and OnClickedButtonDeleteHistory, which the
            // constructor subscribed.
            OptionWindow window = new OptionWindow();
            window.Owner = Application.Current.MainWindow;
            window.DataContext = this.optionVM;
            this.MainWindowVisibility = Visibility.Visible;
            this.mainModel.OnAPSendScreenView("Option");
            window.Closed += this.CloseModalDialog;

            window.ShowDialog();
            this.mainModel.OnAPSendScreenView(this.getScreenName());
        }

        /// <summary>
        /// 終了ボタンが押された時の処理
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        public void OnClosing(CancelEventArgs e)
        {
            // 編集ページ以外のときはfalse
            if (this.IsModifidDocument)
            {
                // Only unsaved, unprinted edits trigger the exit confirmation, and cancelling it
                // sets e.Cancel.
                this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Confirmation,
                                            Resources.MEBConfirmByExit,
                                            IconType.None),
                (m) =>
                {
                    var dialogVM = m.Response as DialogViewModel;
                    if (dialogVM.IsCancelClicked)
                    {
                        e.Cancel = true;
                    }
                });
            }

            // Queued history saves also stop the close. The window is marked inactive, and
            // isCloseAfterSaveHistory tells EventSaveHistoryCompleted to run the shutdown steps
            // and end the process once saving finishes.
            if (mainModel.PrintHistoryModel.QueueSaveHistory.Count > 0)
            {
                IsActive = false;
                this.isCloseAfterSaveHistory = true;
                new WaitCursor();
                e.Cancel = true;
            }
            // Only a close that nobody cancelled runs the model's closing work and the shutdown
            // steps straight away.
            if (!e.Cancel)
            {
                this.mainModel.ClosingCommandExec(e);
                this.OnApplicationShutdown();
            }
        }

        /// <summary>
        /// ウィンドウステート変更時の処理
        /// </summary>
        /// <param name="param">ウィンドウのパラメータ</param>
        public void OnStateChanged(object param)
        {
            // Acts only when a Window is passed, that window is no longer minimized, and an
            // add-job message was deferred while it was minimized.
            if (param is Window)
            {
                if (((Window)param).WindowState != WindowState.Minimized)
                {
                    if (this.isReleaseMinimizedShowDialog)
                    {
                        // A missing ModeModel also counts as 'show' here, because null != false.
                        // The message is marked as shown before it appears, so later checks skip
                        // it.
                        if (this.mainModel?.ModeModel?.IsShowAddJobMessage != false)
                        {
                            this.mainModel?.ModeModel?.SetIsShowAddJobMessage(false);
                            // The message itself is shown only for a normal start, not one made
                            // with page-count or project arguments.
                            if (this.mainModel.StartPage == StartPage.Normal)
                            {
                                this.DialogMessenger.Raise(new DialogMessage(
                                                            Resources.WTLTitleName,
                                                            DialogType.Message,
                                                            Resources.MEBAddJobMessage,
                                                            IconType.None),
                                (m) =>
                                {
                                });
                            }
                        }

                        // The deferral is cleared whether or not the message was shown.
                        this.isReleaseMinimizedShowDialog = false;
                    }
                }
            }
        }

        /// <summary>
        /// メインウィンドウがロードされたときの処理
        /// </summary>
        /// <param name="param">パラメータ</param>
        public void OnLoaded(object param)
        {
            Elp.Log.Logger.WriteLineFunctionStart();
            // The current default printer is remembered once, unless a name is already set.
            // Shutdown passes it to SetDefaultPrinter when the model asks for that.
            if (this.mainModel.DefaultPrinterName == string.Empty)
            {
                this.mainModel.DefaultPrinterName = this.mainModel.GetDefaultPrinterName();
            }

            // From here on, the tasks waiting in OnErrorOccurred may show their dialogs.
            this.mainWindowShown = true;
            // With '/P' the start project file is opened, and nothing else in this method runs.
            if (App.CommandLineArgs.Contains("/P"))
            {
                this.OpenProjectFileAsync(this.mainModel.ConfigManagement.StartProjectFile);
                Elp.Log.Logger.WriteLineFunctionEnd();
                return;
            }

            // The top-page screen view is sent only when the guide flag is set and the arguments
            // did not choose a mode.
            if (this.isShowGuideStartApp
                && mainModel.EnumModeType == EnumModeType.TopPage)
            {
                mainModel.OnAPSendScreenView("Top");
            }

            // Everything below runs only with '/A'. That flag is either given alone or added by
            // ProsessArgument when '/M', '/N' and '/D' are all valid.
            if (App.CommandLineArgs.Contains("/A") == false)
            {
                Elp.Log.Logger.WriteLineFunctionEnd();
                return;
            }

            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;

            // 進捗ダイアログのキャンセル用のトークンソース
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            CancellationToken cancelToken = cancelTokenSource.Token;

            // Measures the load for the timing value sent when the start came from
            // StartFromAPP.EPPE.
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            sw.Start();

            try
            {
                // A paused virtual-driver queue triggers warning 41. The named mutex is taken
                // without waiting, so the warning appears only when no other process holds that
                // name at this moment.
                if (PrinterStatusUtil.IsPause(mainModel.ConfigManagement.PrintModel.CreateVirtualDriverQueue()))
                {
                    // 多重起動防止(プリンタ一時停止時のエラー)用ミューテックス初期化
                    string mutexName = this.GetType().Assembly.GetName().Name + "SpoolerPause";
                    mutexSpoolerPause = new System.Threading.Mutex(false, mutexName);

                    // ミューテックスが取得できるか確認
                    if (mutexSpoolerPause.WaitOne(TimeSpan.Zero, false))
                    {
                        int errCode = 41;
                        dispatcher.Invoke(() =>
                        {
                            this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(errCode), (m) =>
                            {
                            });
                        });
                        mainModel.OnAPSendEvent("error_message", "Warning", errCode.ToString());
                    }

                    // The mutex is closed straight after the check; it guards only the moment of
                    // showing the warning.
                    mutexSpoolerPause.Close();
                    mutexSpoolerPause = null;

                    // With no mode chosen by the arguments there is nothing to wait for, so a
                    // paused queue ends startup here.
                    if (this.EnumModeType == EnumModeType.TopPage)
                    {
                        // ドロップされたファイルがない場合は何もしない
                        return;
                    }
                }

                // The loading dialog's cancel button cancels the token that the watcher below
                // checks.
                Task.Factory.StartNew(() =>
                {
                    dispatcher.Invoke(() =>
                    {
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogType.Progressing,
                        (m) =>
                        {
                            cancelTokenSource.Cancel(true);
                        },
                        Resources.STFLoading,
                        Resources.DLGLoading),
                        (m) => { });
                    });
                });

                // Watcher. Every 30 ms it adds to totalWaitTime. On every 30th tick, about every
                // 900 ms, it reads the virtual driver's job list on the UI thread to judge whether
                // data is still coming.
                Task.Factory.StartNew(async () =>
                {
                    // プリンタ名が未設定のまま即処理開始などで
                    // プリンターが未接続判定になるといけないので監視時間のカウンタ
                    int checkCount = 0;

                    // 待機タイムアウト判定
                    bool isTimeOut = false;
                    // Becomes true once any job or loaded file has been seen. The 60-second
                    // no-data timeout applies only while it is false.
                    bool isFirstJobExisted = false;
                    int totalWaitTime = 0;
                    for (; ; )
                    {
                        await Task.Delay(30);
                        totalWaitTime += 30;
                        // checkCount is reset here, so each check comes 30 ticks after the
                        // previous one.
                        if (++checkCount % 30 == 0)
                        {
                            bool isJobListEmpty = false;
                            checkCount = 0;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                isJobListEmpty = mainModel.ConfigManagement.PrintModel.IsJobListEmptyOfVirtualDriver;
                            });
                            // The job list is empty but the model is still loading. The watcher
                            // waits up to 1000 ms more, in 30 ms steps, for the XPS info task,
                            // then decides whether nothing will arrive.
                            if (isJobListEmpty && mainModel.IsLoading)
                            {
                                int waitTime = 0;
                                int waitInterval = 30;
                                for (; ; )
                                {
                                    if (!mainModel.IsLoading || cancelToken.IsCancellationRequested)
                                    {
                                        break;
                                    }
                                    // A completed XPS info task, or 1000 ms of waiting, ends the
                                    // short wait. Here a missing task counts as not completed.
                                    if ((mainModel.InitXpsInfoTask?.IsCompleted ?? false) || waitTime >= 1000)
                                    {
                                        break;
                                    }
                                    await Task.Delay(waitInterval);
                                    waitTime += waitInterval;
                                    totalWaitTime += waitInterval;
                                    if (mainModel.ConfigManagement.FileManageCollection.Count != 0)
                                    {
                                        isFirstJobExisted = true;
                                    }
                                }

                                if (mainModel.IsLoading && !cancelToken.IsCancellationRequested)
                                {
                                    // Here a missing task counts as completed. With no files, a
                                    // start page other than ReceivePageSizeArg, and a job list
                                    // still empty on a second look, loading is cancelled as if the
                                    // user had pressed cancel.
                                    if ((mainModel.InitXpsInfoTask?.IsCompleted ?? true) &&
                                        !mainModel.ConfigManagement.FileManageCollection.Any() &&
                                        mainModel.StartPage != StartPage.ReceivePageSizeArg)
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            isJobListEmpty = mainModel.ConfigManagement.PrintModel.IsJobListEmptyOfVirtualDriver;
                                        });
                                        if (isJobListEmpty)
                                        {
                                            cancelTokenSource.Cancel();
                                        }
                                    }
                                }
                            }
                            else if (isJobListEmpty && !mainModel.IsLoading)
                            {
                                // Loading has ended with an empty job list; files already in the
                                // collection still count as the first job.
                                if (mainModel.ConfigManagement.FileManageCollection.Count != 0)
                                {
                                    isFirstJobExisted = true;
                                }
                            }
                            else if (!isJobListEmpty)
                            {
                                // Jobs are waiting in the virtual driver, so data has arrived.
                                isFirstJobExisted = true;
                            }
                        }

                        // With '/N', loading is not over until ImageInfoList holds InputPageNum
                        // images. After more than 60,000 ms with no job ever seen, this becomes a
                        // timeout. Otherwise the loop continues and skips the exit check below;
                        // for example, '/N 4' with two images and a job already seen keeps waiting
                        // until cancelled.
                        if (mainModel.StartPage == StartPage.ReceivePageSizeArg
                            && mainModel.ImageInfoList.Count < mainModel.InputPageNum
                            && !cancelToken.IsCancellationRequested)
                        {
                            if (totalWaitTime > 60000 && !isFirstJobExisted)
                            {
                                isTimeOut = true;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // The loop ends on cancel, on timeout, or once the model stops loading.
                        if (cancelToken.IsCancellationRequested || !mainModel.IsLoading || isTimeOut)
                        {
                            break;
                        }
                    }

                    dispatcher.Invoke(() =>
                    {
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Close, 0),
                        m => { });
                    });
                    sw.Stop();
                    // Cancel and timeout end the application. The model's closing work runs, its
                    // polling task is awaited, a timeout also shows a no-data message, and
                    // Applicaton_Shutdown gets ExitCodeDefine.LoadingCancel. OnApplicationShutdown
                    // shows no error dialogs for that exit code.
                    if (cancelToken.IsCancellationRequested || isTimeOut)
                    {
                        this.mainModel.ClosingCommandExec(null);
                        await this.mainModel.SinglePollingTask;

                        if (isTimeOut)
                        {
                            Elp.Log.Logger.WriteLine("##Timeout has occurred(Waiting for input data)");
                            dispatcher.Invoke(() =>
                            {
                                this.DialogMessenger.Raise(new DialogMessage(
                                                            Resources.WTLTitleName,
                                                            DialogType.Message,
                                                            Resources.MEBNoInputData,
                                                            IconType.None),
                                (m) =>
                                {
                                });
                            });
                        }

                        dispatcher.Invoke(() =>
                        {
                            (System.Windows.Application.Current as App).Applicaton_Shutdown(EasyLayoutPrint.Views.Defines.ExitCodeDefine.LoadingCancel);
                        });
                    }
                    else
                    {
                        // A completed load started from EPPE reports its duration in seconds.
                        if (this.mainModel.ConfigManagement.StartFromAPP == StartFromAPP.EPPE)
                        {
                            mainModel.OnAPSendTiming("file_load", StartFromAPP.EPPE.ToString(), sw.Elapsed.TotalSeconds.ToString());
                        }
                    }

                    // A '/N' start enters the mode automatically on the UI thread, with a null
                    // sender and null args.
                    if (this.mainModel.StartPage == StartPage.ReceivePageSizeArg)
                    {
                        dispatcher.Invoke(() =>
                        {
                            this.OnSelectLayoutMode(null, null);
                        });
                    }
                });
            }
            catch
            {
                // Errors while setting up the watcher are reported with code 91.
                ErrorUtil.ShowSTAErrorDialog(91);
            }
            finally
            {
                Elp.Log.Logger.WriteLineFunctionEnd();
            }
        }

        /// <summary>
        /// ページを切り替える
        /// </summary>
        /// <param name="nextPage">次に表示するページ</param>
        /// <param name="writePageMoveLog">ページ遷移ログを出力するか</param>
        public override void SwitchPage(Page nextPage, bool writePageMoveLog = true)
        {
            // Every page change first updates IsAllowAddData, then tells the model whether images
            // may be added; only the free-layout and page-layout edit pages allow that.
            this.UpdateIsAllowAddData(nextPage);

            if (nextPage is FreelayoutCutSheetEditPage || nextPage is PicDocCutSheetEditPage)
            {
                mainModel.IsEnableAddImageModeModel = true;
            }
            else
            {
                mainModel.IsEnableAddImageModeModel = false;
            }

            base.SwitchPage(nextPage);
        }

        /// <summary>
        /// 処理可能かどうかの制御を追加
        /// </summary>
        /// <param name="disposing">IDisposableインターフェースによる呼び出しであるか</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes in a fixed order. A second call returns at once through Disposed.
            if (this.Disposed)
            {
                return;
            }

            // Managed members are disposed only on the disposing path. Each one is checked for
            // null because the constructor's early return leaves some unset.
            if (disposing)
            {
                if (this.editPageBaseVM != null)
                {
                    this.editPageBaseVM.Dispose();
                }

                if (this.editSettingAreaVM != null)
                {
                    this.editSettingAreaVM.Dispose();
                }

                if (this.printSettingAreaVM != null)
                {
                    this.printSettingAreaVM.Dispose();
                }

                if (this.printSettingPageBaseVM != null)
                {
                    this.printSettingPageBaseVM.Dispose();
                }

                if (this.layoutSelectPageVM != null)
                {
                    this.layoutSelectPageVM.Dispose();
                }

                if (this.toolBarVM != null)
                {
                    this.toolBarVM.Dispose();
                }

                if (this.layoutSelectVM != null)
                {
                    this.layoutSelectVM.Dispose();
                }

                if (this.StatusBarVM != null)
                {
                    this.StatusBarVM.Dispose();
                }

                if (this.ModeBarVM != null)
                {
                    this.DestroyModeBarVM();
                }

                // The model is disposed after the bars and areas above, and before the favorite,
                // option, privacy and navigation view models.
                if (this.mainModel != null)
                {
                    this.mainModel.Dispose();
                }

                if (this.favoriteVM != null)
                {
                    this.favoriteVM.Dispose();
                }

                if (this.favoriteSelectAreaVM != null)
                {
                    this.favoriteSelectAreaVM.Dispose();
                }

                if (this.optionVM != null)
                {
                    this.optionVM.Dispose();
                }
                if (this.privacyVM != null)
                {
                    this.privacyVM.Dispose();
                }

                if (this.ImagePreparationVM != null)
                {
                    this.ImagePreparationVM.Dispose();
                }

                if (this.pageNavigateVM != null)
                {
                    this.pageNavigateVM.Dispose();
                }

                // A new delegate for the same instance method compares equal to the old one, so
                // this removes the handler added in the constructor.
                SystemParameters.StaticPropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SystemParametersStaticPropertyChanged);
            }

            // The model's error handler is removed, and the work folders emptied, on both the
            // disposing and the non-disposing path.
            if (this.mainModel != null)
            {
                this.mainModel.ErrorEvent -= this.OnErrorOccurred;
            }

            FilePathUtil.DeleteFolder(ELEFileDefine.WORK_OPEN_FOLDER_PATH);
            FilePathUtil.DeleteFolder(ELEFileDefine.WORK_SAVE_FOLDER_PATH);

            base.Dispose(disposing);
        }

        /// <summary>
        /// プロパティが更新されたときに走る
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Receives the model's PropertyChanged events, subscribed in the constructor, after
            // the base class has handled them.
            base.OnPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // New or changed files bring the window forward, or flash it when it is minimized.
                // They also refresh the selected-document count and may show the add-job message.
                case "FileManageCollection":
                    this.ActivateWindow();
                    this.UpdateStatusBar();
                    this.ShowAddJobMessage();
                    break;

                // A change of preview position returns focus through the model.
                case "PreviewCurrentIndex":
                    this.mainModel.SetFocus();
                    break;

                // The menus and top page recheck their enabled state when drop waiting starts or
                // stops.
                case "IsDropFileWaiting":
                    this.MenuBarVM.UpdateEnabled(this.CurrentModeType);
                    this.TopVM.UpdateEnabled(null);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// DataImport画面からの導線
        /// [１.DataEntry６(p283)]２.DataEntry６(p451)
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void DataImportAndSwitchModePage(object sender, SwitchModePageEventArgs e)
        {
            // Lets the user pick files and queues them for reading, then polls until reading
            // finishes and enters a mode. With args, as from the favorite select area, entry goes
            // through the args' SwitchModePage callback; with null args it uses the usual
            // next-page move.
            this.MainWindowVisibility = Visibility.Visible;
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = Resources.WTLFileOpen;
            openFileDialog.Multiselect = true;
            // The cancel flag is cleared before the dialog so that a cancel from an earlier load
            // cannot stop this one.
            isOpenFileCancelSwitchModePage = false;
            // The last folder used is reused only if it still exists; otherwise the dialog starts
            // in the user's personal documents folder.
            if (mainModel.ConfigManagement.RecentSelectDirectory == null ||
                Directory.Exists(mainModel.ConfigManagement.RecentSelectDirectory) == false)
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                openFileDialog.InitialDirectory = mainModel.ConfigManagement.RecentSelectDirectory;
            }
            openFileDialog.Filter = this.FilterStr;

            try
            {
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    mainModel.ConfigManagement.RecentSelectDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                    bool isafileContainPrj = this.IsContainsPrjFile(openFileDialog.FileNames);
                    // A project file may only be opened alone. Mixed with other files it gives
                    // error 77; alone it is opened as a project; otherwise all files go to
                    // FileSorting.
                    if (isafileContainPrj && openFileDialog.FileNames.Count() > 1)
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(77), (m) =>
                        {
                            mainModel.OnAPSendEvent("error_message", "Error", 77.ToString());
                        });
                    }
                    else if (isafileContainPrj == false)
                    {
                        this.mainModel.FileSorting(openFileDialog.FileNames);
                    }
                    else
                    {
                        this.OpenProjectFileAsync(openFileDialog.FileName);
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }

            // When nothing is waiting in WaitingQueueForPrint, the method hides the dialog state
            // and returns without entering a mode.
            if (this.mainModel.WaitingQueueForPrint.Count == 0)
            {
                this.MainWindowVisibility = Visibility.Collapsed;
                return;
            }

            try
            {
                // The poll runs on a pool task and checks on every 30th 30 ms tick, about every
                // 900 ms.
                _ = Task.Factory.StartNew(async () =>
                {
                    int checkCount = 0;
                    bool isLoadCompleted = false;
                    for (; ; )
                    {
                        await Task.Delay(30);
                        if (++checkCount % 30 != 0)
                        {
                            continue;
                        }

                        checkCount = 0;
                        // After a cancel the checks are skipped and the loop leaves at once with
                        // isLoadCompleted still false.
                        if (!this.isOpenFileCancelSwitchModePage)
                        {
                            bool isJobListEmpty = false;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                isJobListEmpty = this.mainModel.ConfigManagement.PrintModel.IsJobListEmptyOfVirtualDriver;
                            });
                            // Loading counts as complete only when the virtual driver has no jobs
                            // left and the model's waiting queue is empty.
                            if (!isJobListEmpty || this.mainModel.WaitingQueueForPrint.Count != 0)
                            {
                                continue;
                            }

                            isLoadCompleted = true;
                        }

                        break;
                    }

                    // The mode is entered only if loading completed, the model now has data, and
                    // no cancel came in meanwhile.
                    if (isLoadCompleted && this.mainModel.IsEnabledData && !this.isOpenFileCancelSwitchModePage)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Mode entry runs on the UI thread under a wait cursor and waits for
                            // layout to update before the cursor is restored.
                            using (new WaitCursor())
                            {
                                if (e != null)
                                {
                                    e.SwitchModePage?.Invoke(sender, e.FavoriteInfo);
                                }
                                else
                                {
                                    if (this.CurrentModeType == null)
                                    {
                                        this.UpdateModeType();
                                    }

                                    this.OnSwitchNextPage(sender, e);
                                }

                                WindowUtility.WaitForUpdateLayout();
                            }
                        });
                    }
                });
            }
            catch
            {
                ErrorUtil.ShowSTAErrorDialog(91);
            }
            finally
            {
                // The finally block runs as soon as the polling task has been started, not when
                // that task ends.
                this.MainWindowVisibility = Visibility.Collapsed;
                isOpenFileCancelSwitchModePage = false;
            }
        }

        /// <summary>
        /// アプリ内でのエラー発生時イベントハンドラ。
        /// エラーが起きたことをメインスレッドのメインウィンドウで表示する。
        /// ただし、メインウィンドウが表示される前に処理が中断する可能性があるため、
        /// メインウィンドウが表示されるまでタスクで待つ。
        /// </summary>
        /// <param name="sender">EventSource</param>
        /// <param name="e">FLPErrorEventArgs</param>
        private void OnErrorOccurred(object sender, Elp.Util.FLPErrorEventArgs e)
        {
            // The dialog is shown from a pool task that sleeps in 100 ms steps until OnLoaded has
            // run, so an error raised during construction waits for the window.
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            Task.Factory.StartNew(() =>
            {
                while (!this.mainWindowShown)
                {
                    System.Threading.Thread.Sleep(100);
                }

                dispatcher.Invoke(() =>
                        {
                            this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(e.ErrorCode, e.Params), (m) =>
                            {
                                // After the dialog closes, a fatal code shuts the application down
                                // with that code. Other recognized kinds clear their matching flag
                                // on the model, and only the first matching branch runs.
                                if (ErrorUtil.IsFatalError(e.ErrorCode))
                                {
                                    (System.Windows.Application.Current as App).Applicaton_Shutdown(e.ErrorCode);
                                }
                                else if (ErrorUtil.IsNotSupportDropFiles(e.ErrorCode))
                                {
                                    this.mainModel.IsNotSupportDropFiles = false;
                                }
                                else if (ErrorUtil.IsFailedInitSpooler(e.ErrorCode))
                                {
                                    this.mainModel.IsFailedInitSpooler = false;
                                }
                                else if (ErrorUtil.IsFormDBOver(e.ErrorCode))
                                {
                                    this.mainModel.IsFormDBOver = false;
                                }
                                else if (ErrorUtil.IsInsufficientMemoryNotShutDown(e.ErrorCode))
                                {
                                    this.mainModel.IsInsufficientMemoryNotShutDown = false;
                                }
                                else if (ErrorUtil.IsNotReadFiles(e.ErrorCode))
                                {
                                    this.mainModel.IsNotReadFiles = false;
                                }
                            });
                        });
            });
        }

        /// <summary>
        /// ファイルオープンボタンを押した場合、及びファイルオープンのコンテキストメニュー（「共通メニュー項目」、「＋ファイルを開く」）を選択した場合のファイル選択ダイアログを開く処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnFileOpen(object sender, EventArgs e)
        {
            // Same file-picking rules as DataImportAndSwitchModePage, but it only queues the
            // files; it neither waits for them nor changes page.
            this.MainWindowVisibility = Visibility.Visible;
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = Resources.WTLFileOpen;
            openFileDialog.Multiselect = true;
            if (this.mainModel.ConfigManagement.RecentSelectDirectory == null ||
                System.IO.Directory.Exists(this.mainModel.ConfigManagement.RecentSelectDirectory) == false)
            {
                openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            else
            {
                openFileDialog.InitialDirectory = this.mainModel.ConfigManagement.RecentSelectDirectory;
            }

            openFileDialog.Filter = this.FilterStr;
            // Screen views report 'SelectImage' while the dialog is open, and the current page's
            // name after it closes.
            mainModel.OnAPSendScreenView("SelectImage");
            try
            {
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The folder of the first selected file becomes the starting folder next time.
                    this.mainModel.ConfigManagement.RecentSelectDirectory = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

                    bool isafileContainPrj = this.IsContainsPrjFile(openFileDialog.FileNames);
                    if (isafileContainPrj && openFileDialog.FileNames.Count() > 1)
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(77), (m) =>
                        {
                            mainModel.OnAPSendEvent("error_message", "Error", 77.ToString());
                        });
                    }
                    else if (isafileContainPrj == false)
                    {
                        this.mainModel.FileSorting(openFileDialog.FileNames);
                    }
                    else
                    {
                        this.OpenProjectFileAsync(openFileDialog.FileName);
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                // Visibility is reset in finally, so an InvalidOperationException from the dialog
                // still restores it.
                this.MainWindowVisibility = Visibility.Collapsed;
            }
            this.mainModel.OnAPSendScreenView(this.getScreenName());
        }

        /// <summary>
        /// Builds the open-dialog filter from seven description and pattern pairs joined by BAR.
        /// The all-files entry comes first and the project-file entry last, with no bar after the
        /// final pattern, so the dialog starts on the first entry.
        /// </summary>
        private string FilterStr
        {
            get
            {
                var strAll = Resources.COBExtAll;
                var strImage = Resources.COBExtImage;
                var strWord = Resources.COBExtWord;
                var strPPT = Resources.COBExtPPT;
                var strExcel = Resources.COBExtExcel;
                var strPDF = Resources.COBExtensionPDF;
                var strELP = Resources.EditDataExtDescript;
                return strAll + OpenDialogFilter.BAR + OpenDialogFilter.ALL + OpenDialogFilter.BAR +
                        strImage + OpenDialogFilter.BAR + OpenDialogFilter.IMAGE + OpenDialogFilter.BAR +
                        strWord + OpenDialogFilter.BAR + OpenDialogFilter.WORD + OpenDialogFilter.BAR +
                        strPPT + OpenDialogFilter.BAR + OpenDialogFilter.POWERPOINT + OpenDialogFilter.BAR +
                        strExcel + OpenDialogFilter.BAR + OpenDialogFilter.EXCEL + OpenDialogFilter.BAR +
                        strPDF + OpenDialogFilter.BAR + OpenDialogFilter.PDF + OpenDialogFilter.BAR +
                        strELP + OpenDialogFilter.BAR + OpenDialogFilter.ELEPRJ;
            }
        }

        private bool IsContainsPrjFile(string[] fileNames)
        {
            // Matches the '.elep' extension ignoring case. 'A.ELEP' counts, but 'a.elep.bak' does
            // not, because Path.GetExtension returns only the last extension.
            return fileNames.Where((file) => string.Equals(Path.GetExtension(file), ".elep", StringComparison.OrdinalIgnoreCase)).Count() > 0;
        }

        /// <summary>
        /// プロジェクトファイル調子のコンテキストメニュー（「プロジェクトファイルを開く」）を選択した場合のファイル選択ダイアログを開く処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnProjectFileOpen(object sender, EventArgs e)
        {
            // Project files keep their own last-used folder, separate from the one used for input
            // files, and the filter offers only the project extension.
            this.MainWindowVisibility = Visibility.Visible;
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = Resources.WTLProjectFileOpen;
            if (this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory == null ||
                System.IO.Directory.Exists(this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory) == false)
            {
                openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            else
            {
                openFileDialog.InitialDirectory = this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory;
            }

            openFileDialog.Filter = Resources.EditDataExtDescript + OpenDialogFilter.BAR + OpenDialogFilter.ELEPRJ;
            mainModel.OnAPSendScreenView("ProjectFileOpen");
            try
            {
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

                    this.OpenProjectFileAsync(openFileDialog.FileName);
                }
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                this.MainWindowVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// プロジェクトファイル調子のコンテキストメニュー（「プロジェクトファイルに保存する」）を選択した場合のファイル選択ダイアログを開く処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnProjectFileSave(object sender, EventArgs e)
        {
            this.MainWindowVisibility = Visibility.Visible;
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Title = Resources.WTLProjectFileSave;
            // The dialog proposes the current project's folder and name when the mode already has
            // a project path whose folder exists. Otherwise it proposes the last project folder,
            // or the documents folder, together with a free numbered default name.
            if (mainModel.ModeModel != null &&
                string.IsNullOrEmpty(mainModel.ModeModel.ProjectFilePath) == false &&
                Directory.Exists(Path.GetDirectoryName(mainModel.ModeModel.ProjectFilePath)))
            {
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(mainModel.ModeModel.ProjectFilePath);
                saveFileDialog.FileName = Path.GetFileName(mainModel.ModeModel.ProjectFilePath);
            }
            else
            {
                if (this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory == null ||
                    System.IO.Directory.Exists(this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory) == false)
                {
                    saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
                else
                {
                    saveFileDialog.InitialDirectory = this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory;
                }
                saveFileDialog.FileName = this.GetSaveProjectFileName(saveFileDialog.InitialDirectory);
            }

            saveFileDialog.Filter = Resources.EditDataExtDescript + OpenDialogFilter.BAR + OpenDialogFilter.ELEPRJ;

            // The save dialog reports the same 'ProjectFileOpen' screen name as the open dialog.
            mainModel.OnAPSendScreenView("ProjectFileOpen");
            try
            {
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.mainModel.ConfigManagement.RecentSelectProjectFileDirectory = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);

                    // Saving runs in the background, and SaveProjectFileCompleted reports the
                    // result.
                    this.SaveProjectFileAsync(saveFileDialog.FileName);
                }
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                this.MainWindowVisibility = Visibility.Collapsed;
            }

            this.mainModel.OnAPSendScreenView(this.getScreenName());
        }

        /// <summary>
        /// 「開く」ボタンが押されるときの共通処理を実装する。
        ///  現在は編集用データがある場合の確認のみする。
        /// </summary>
        /// <returns>処理継続判定。yesの時はtrue、noの時はfalse。</returns>
        private bool PrepareOpenProjectFile()
        {
            // Asks before opening only when files are already loaded; answering cancel stops the
            // open.
            if (this.mainModel.ConfigManagement.FileManageCollection.Count > 0)
            {
                // While this flag is set, OnDragAndDrop starts no further project open.
                this.showConfirmByReadEditData = true;
                bool isExit = false;
                this.DialogMessenger.Raise(new DialogMessage(Resources.WTLTitleName, DialogType.Confirmation, Resources.MEBConfirmByReadEditData, IconType.None), (m) =>
                {
                    var dialogVM = m.Response as DialogViewModel;
                    isExit = dialogVM.IsCancelClicked;
                });

                // The warning event with code 79 is sent once the dialog closes, whatever the
                // answer.
                mainModel.OnAPSendEvent("error_message", "Warning", 79.ToString());

                this.showConfirmByReadEditData = false;
                if (isExit)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// プロジェクトファイルを開いた後の確認メッセージを表示する。
        /// </summary>
        /// <param name="confirmType">確認種類。通常のプロジェクトファイルならError0075、印刷履歴ならError104。</param>
        /// <returns>処理継続判定。yesならTrue、noならFalseが戻る。</returns>
        private bool ConfirmOpenProjectFile(ELEFileDefine.ReadELEFileConfirm confirmType)
        {
            // Called by the model's OpenProject on its worker thread whenever a file needs the
            // user's consent. The dialog is shown on the UI thread while the open timer is paused.
            bool isContinue = false;
            try
            {
                this.showConfirmOpenProjectFile = true;

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // IsDifferentAppVersion maps to 75 and IsOldFileVersion to 76. Any other kind
                    // shows nothing and returns false, which stops the open.
                    Dictionary<ELEFileDefine.ReadELEFileConfirm, int> alpErrorDictionary = new Dictionary<ELEFileDefine.ReadELEFileConfirm, int>() {
                        { ELEFileDefine.ReadELEFileConfirm.IsDifferentAppVersion, 75 },
                        { ELEFileDefine.ReadELEFileConfirm.IsOldFileVersion, 76 }
                    };

                    int errorCode = 0;
                    if (alpErrorDictionary.TryGetValue(confirmType, out errorCode))
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorConfirmMessage(errorCode), (m) =>
                        {
                            mainModel.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                            var dialogVM = m.Response as DialogViewModel;
                            isContinue = !dialogVM.IsCancelClicked;
                        });
                    }
                });
            }
            finally
            {
                // The timer resumes counting even when showing the dialog throws.
                this.showConfirmOpenProjectFile = false;
            }

            return isContinue;
        }

        /// <summary>
        /// プロジェクトファイルを開く処理
        /// </summary>
        /// <param name="projectFilePath">プロジェクトファイルパス</param>
        private void OpenProjectFileAsync(string projectFilePath)
        {
            // The open runs as three pool tasks: a timeout timer, the worker calling the model's
            // OpenProject, and the progress dialog. The static lock makes sure only one of the
            // timer and the worker's continuation calls OpenProjectFileCompleted.
            if (!this.PrepareOpenProjectFile())
            {
                return;
            }

            // TransitionMode is set before any page change, so ClearCurrentModeType knows a
            // project open is under way.
            mainModel.TransitionMode = TransitionMode.OpenProject;
            // The preparation page is shown unless the start page is ReceivePageSizeArg, as set by
            // '/N' or '/P'.
            if (this.StartPage != StartPage.ReceivePageSizeArg)
            {
                ImagePreparationPage imagePreparationPage = new ImagePreparationPage();
                this.SwitchPage(imagePreparationPage);
            }

            Elp.Log.Logger.WriteLine("Start from Project");

            // キャンセル用のTokenSource
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            // Thirty minutes in milliseconds: 30 × 60 × 1000 = 1,800,000. Counted down in 1000 ms
            // steps, that is 1800 ticks when no confirmation pauses it.
            int timeout = 30 * 60 * 1000;
            bool isTimeout = false;
            bool isTimerStop = false;
            Task.Factory.StartNew(() =>
            {
                while (timeout > 0)
                {
                    System.Threading.Thread.Sleep(1000);
                    // Seconds spent in a confirmation dialog are not counted.
                    if (!this.showConfirmOpenProjectFile)
                    {
                        timeout -= 1000;
                    }
                    // Under the lock, the timer either sees that the worker has finished and
                    // stops, or reaches zero, cancels the worker and reports Timeout itself.
                    lock (PROJECT_FILE_TIMEOUT_LOCK)
                    {
                        if (isTimerStop)
                        {
                            break;
                        }
                        else if (timeout <= 0)
                        {
                            isTimeout = true;
                            cancelTokenSource.Cancel();
                            OpenProjectFileCompleted(ELEFileDefine.ReadELEFileResult.Timeout, projectFilePath, string.Empty);
                        }
                    }
                }
            });

            // キャンセル用のトークンソース
            CancellationToken cancelToken = cancelTokenSource.Token;

            ELEFileDefine.ReadELEFileResult result = ELEFileDefine.ReadELEFileResult.Normal;

            string projectFileAppVersion = string.Empty;

            Task.Factory.StartNew(() =>
            {
                // result and projectFileAppVersion are captured locals. The worker writes them,
                // and the continuation reads them after the worker ends.
                result = this.mainModel.OpenProject(projectFilePath, this.ConfirmOpenProjectFile, cancelToken, ref projectFileAppVersion);
            }).ContinueWith(t =>
            {
                // If the timer has already reported a timeout, the worker's result is dropped.
                // Otherwise the timer is stopped and the result reported.
                lock (PROJECT_FILE_TIMEOUT_LOCK)
                {
                    if (!isTimeout)
                    {
                        isTimerStop = true;
                        OpenProjectFileCompleted(result, projectFilePath, projectFileAppVersion);
                    }
                }
            });

            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            Task.Factory.StartNew(() =>
            {
                dispatcher.Invoke(() =>
                {
                    // Pressing cancel first switches the dialog to its cancelling text, then
                    // cancels the token that OpenProject received.
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogType.Progressing,
                    (m) =>
                    {
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Update, 0, DialogType.Progressing,
                        (msg) =>
                        {
                        },
                        null,
                        Resources.DLGLoadingCancel, false),
                        (msg) => { });
                        cancelTokenSource.Cancel(true);
                    },
                    Resources.STFLoading,
                    Resources.DLGLoading),
                    (m) => { });
                });
            });
        }

        /// <summary>
        /// プロジェクトファイルを開く処理、完了時のコールバック
        /// </summary>
        /// <param name="result">読込完了結果</param>
        /// <param name="projectFilePath">プロジェクトファイルパス</param>
        /// <param name="projectFileAppVersion">読込を行ったファイルのアプリバージョン</param>
        private void OpenProjectFileCompleted(ELEFileDefine.ReadELEFileResult result, String projectFilePath, string projectFileAppVersion)
        {
            // Runs on the UI thread whichever task calls it, so every dialog and page change below
            // happens there.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // ToolLowerVersionELEP shows 74 and Timeout shows 73. ToolUpperVersionELEP
                        // gets its own message, and other results show no error here.
                        Dictionary<ELEFileDefine.ReadELEFileResult, int> alpErrorDictionary = new Dictionary<ELEFileDefine.ReadELEFileResult, int>() {
                        { ELEFileDefine.ReadELEFileResult.ToolLowerVersionELEP, 74 },
                        { ELEFileDefine.ReadELEFileResult.Timeout, 73 }
                    };

                        var errorCode = 0;
                        if (alpErrorDictionary.TryGetValue(result, out errorCode))
                        {
                            DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(errorCode), (m) =>
                            {
                                mainModel.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                            });
                        }
                        else if (result == ELEFileDefine.ReadELEFileResult.ToolUpperVersionELEP)
                        {
                            this.ShowProjectFileUpperVersionErrorMessage(projectFileAppVersion);
                        }

                        // The progress dialog is closed for every result, and its callback
                        // restores the cursor.
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Close, 0), (m) => { CursorChangeUtil.RestoreCursor(); });
                        if (result == ELEFileDefine.ReadELEFileResult.Normal)
                        {
                            // Clearing the mode first lets ClearCurrentModeType's guard pass.
                            // isPrepareOpenFile keeps the project info just read, and
                            // TransitionMode is set again because the clear resets it to Null.
                            this.CurrentModeType = null;
                            this.ClearCurrentModeType(false, true);
                            this.mainModel.TransitionMode = TransitionMode.OpenProject;
                            // Enters the mode for the loaded project, then stores the path on the
                            // new ModeModel so that a later save proposes the same file.
                            this.OnSelectLayoutMode(null, null);

                            if (this.mainModel.ModeModel != null)
                            {
                                this.mainModel.ModeModel.ProjectFilePath = projectFilePath;
                            }
                        }
                        else if (result == ELEFileDefine.ReadELEFileResult.NotPrintEditData)
                        {
                            // A file with no print edit data returns to the top page and, since
                            // TransitionMode is still OpenProject, clears the project info.
                            this.CurrentModeType = null;
                            this.ClearCurrentModeType(true);
                            Page topPage = new TopPage();
                            topPage.DataContext = this.TopVM;
                            SwitchPage(topPage);
                        }
                        else
                        {
                            // For any other result, the top page is shown when the current mode
                            // page has no previous page. Otherwise the window switches with
                            // StructureOrder.Reset to the view model that the previous page names
                            // as its next one.
                            IPageType prevPage = this.CurrentModeType?.GetCurrentPageType()?.GetPrevPage();

                            if (prevPage == null)
                            {
                                this.CurrentModeType = null;
                                this.ClearCurrentModeType();
                                Page topPage = new TopPage();
                                topPage.DataContext = this.TopVM;
                                SwitchPage(topPage);
                            }
                            else
                            {
                                // ClearCurrentModeType acts only if the page reached is the top
                                // page.
                                this.SwitchPage(StructureOrder.Reset, prevPage?.GetNextPageVM());
                                this.ClearCurrentModeType();
                            }
                        }
                    });
        }

        /// <summary>
        /// プロジェクトファイルのバージョンがアプリより新しい場合のエラーメッセージを表示する
        /// </summary>
        /// <param name="projectFileAppVersion">バージョン</param>
        private void ShowProjectFileUpperVersionErrorMessage(string projectFileAppVersion)
        {
            // When a newer app version is available, confirmation 81 is shown and OK opens the
            // download page. Otherwise plain error 80 is shown.
            if (mainModel.AppVerCheck.hasNewVersion(projectFileAppVersion))
            {
                this.DialogMessenger.Raise(ErrorUtil.CreateErrorConfirmMessage(81), (m) =>
                {
                    mainModel.OnAPSendEvent("error_message", "Error", 81.ToString());
                    var dialogVM = m.Response as DialogViewModel;
                    if (dialogVM.IsOkButtonClicked)
                    {
                        System.Diagnostics.Process.Start(Utils.HtmlUtil.GetHtmlDLPageUrl());
                    }
                });
            }
            else
            {
                this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(80), (m) =>
                {
                    mainModel.OnAPSendEvent("error_message", "Error", 80.ToString());
                });
            }
        }

        /// <summary>
        /// 保存用のプロジェクトファイル名を取得する
        /// </summary>
        /// <param name="directory">ディレクトリ</param>
        /// <returns>保存用のプロジェクトファイル名</returns>
        private string GetSaveProjectFileName(string directory)
        {
            // Tries the names ending in 1 to 999 and returns the first that does not exist in the
            // folder. With files 1 and 2 present the result ends in '3.elep'; if all 999 exist,
            // the last name tried, ending in '999.elep', is returned.
            string fileName = Resources.TXBDocPrnDefaultFileName + "1.elep";
            for (int i = 1; i <= ProjectFileCountUpMaxValue; i++)
            {
                fileName = Resources.TXBDocPrnDefaultFileName + i + ".elep";
                if (!File.Exists(Path.Combine(directory, fileName)))
                {
                    break;
                }
            }

            return fileName;
        }

        /// <summary>
        /// プロジェクトファイルを保存する処理
        /// </summary>
        /// <param name="projectFilePath">プロジェクトファイルパス</param>
        private void SaveProjectFileAsync(string projectFilePath)
        {
            // キャンセル用のTokenSource
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            // Same timeout scheme as OpenProjectFileAsync, but the countdown is never paused
            // because saving asks no questions.
            int timeout = 30 * 60 * 1000;
            bool isTimeout = false;
            bool isTimerStop = false;
            _ = Task.Factory.StartNew(() =>
            {
                while (timeout > 0)
                {
                    System.Threading.Thread.Sleep(1000);
                    timeout -= 1000;
                    lock (PROJECT_FILE_TIMEOUT_LOCK)
                    {
                        if (isTimerStop)
                        {
                            break;
                        }
                        else if (timeout <= 0)
                        {
                            isTimeout = true;
                            cancelTokenSource.Cancel();
                            SaveProjectFileCompleted(ELEFileDefine.WriteELEFileResult.Timeout, projectFilePath);
                        }
                    }
                }
            });

            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;

            // キャンセル用のトークンソース
            CancellationToken cancelToken = cancelTokenSource.Token;

            ELEFileDefine.WriteELEFileResult result = ELEFileDefine.WriteELEFileResult.Normal;

            Task.Factory.StartNew(() =>
            {
                // The copy count is written into the CPPT on the UI thread before the model saves,
                // so the saved project carries the current number of copies.
                dispatcher?.Invoke(() =>
                {
                    this.RefrectPrintSettingsToCppt();
                });
                result = this.mainModel.SaveProject(projectFilePath, cancelToken);
            }).ContinueWith(t =>
            {
                // As for opening, the lock lets only one of the timer and the continuation report
                // the result.
                lock (PROJECT_FILE_TIMEOUT_LOCK)
                {
                    if (!isTimeout)
                    {
                        isTimerStop = true;
                        this.SaveProjectFileCompleted(result, projectFilePath);
                    }
                }
            });

            Task.Factory.StartNew(() =>
            {
                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogType.Progressing,
                    (m) =>
                    {
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Update, 0, DialogType.Progressing,
                        (msg) =>
                        {
                        },
                        null,
                        Resources.MEBSaveEditDataCancel, false),
                        (msg) => { });
                        cancelTokenSource.Cancel(true);
                    },
                    Resources.WTLSavingEditData,
                    Resources.MEBSaveEditDataProcessing),
                    (m) => { });
                });
            });
        }

        /// <summary>
        /// プロジェクトファイルを保存する処理、完了時のコールバック
        /// </summary>
        /// <param name="result">読込完了結果</param>
        /// <param name="projectFilePath">プロジェクトファイルパス</param>
        private void SaveProjectFileCompleted(ELEFileDefine.WriteELEFileResult result, String projectFilePath)
        {
            // FailureOfStartCreatingProject shows 72 and Timeout shows 71. Only Normal shows the
            // completion message and records the path for the next save.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Dictionary<ELEFileDefine.WriteELEFileResult, int> alpErrorDictionary = new Dictionary<ELEFileDefine.WriteELEFileResult, int>() {{ ELEFileDefine.WriteELEFileResult.FailureOfStartCreatingProject, 72 },
                        { ELEFileDefine.WriteELEFileResult.Timeout, 71 }
                };

                int errorCode = 0;
                if (alpErrorDictionary.TryGetValue(result, out errorCode))
                {
                    DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(errorCode), (m) =>
                    {
                        mainModel.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                    });
                }

                this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Close, 0), (m) => { CursorChangeUtil.RestoreCursor(); });
                if (result == ELEFileDefine.WriteELEFileResult.Normal)
                {
                    this.DialogMessenger.Raise(new DialogMessage(
                        Resources.WTLTitleName,
                        DialogType.Message,
                        Resources.MEBSaveEditDataComplete,
                        IconType.None),
                        (m) => { });
                    if (this.mainModel.ModeModel != null)
                    {
                        this.mainModel.ModeModel.ProjectFilePath = projectFilePath;
                    }
                }
            });
        }

        /// <summary>
        /// イベントハンドラ
        /// 印刷履歴保存処理完了通知
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントの引数</param>
        private void EventSaveHistoryCompleted(object sender, EventArgs e)
        {
            // The save result arrives as the event's sender; anything that is not a
            // WriteELEFileResult counts as Normal.
            ELEFileDefine.WriteELEFileResult waitResult = ELEFileDefine.WriteELEFileResult.Normal;
            if (sender != null && sender is ELEFileDefine.WriteELEFileResult)
            {
                waitResult = (ELEFileDefine.WriteELEFileResult)sender;
            }

            // Errors 102 and 101 are shown only while the app is not closing.
            if (this.isCloseAfterSaveHistory == false)
            {
                Dictionary<ELEFileDefine.WriteELEFileResult, int> alpErrorDictionary = new Dictionary<ELEFileDefine.WriteELEFileResult, int>()
                {
                    { ELEFileDefine.WriteELEFileResult.FailureOfStartCreatingProject, 102 },
                    { ELEFileDefine.WriteELEFileResult.Timeout, 101 }
                };

                int errorCode = 0;
                if (alpErrorDictionary.TryGetValue(waitResult, out errorCode))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(errorCode), (m) =>
                        {
                            mainModel.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                        });

                    });
                }
            }

            // アプリ終了時なら自プロセスを終了する
            if (this.isCloseAfterSaveHistory)
            {
                // When OnClosing deferred the close, the first completion unsubscribes. It then
                // runs the shutdown steps and ends the process with exit code 0 through
                // BeginInvoke on the UI thread.
                mainModel.PrintHistoryModel.EventSaveHistoryCompleted -= this.EventSaveHistoryCompleted;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.OnApplicationShutdown();
                    Environment.Exit(0);
                }));
            }
        }

        /// <summary>
        /// お気に入り管理画面の起動
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnFavoriteManagementOpen(object sender, EventArgs e)
        {
            if (IsDropFileWaiting)
            {
                return;
            }

            FavoriteManagementWindow window = new FavoriteManagementWindow();
            window.Owner = Application.Current.MainWindow;

            // The management window opens at the favorite currently selected in the sender's area.
            // It opens at index 0 when the sender is something else or that favorite is no longer
            // in the collection.
            int index = 0;
            if (sender != null && sender is FavoriteSelectAreaViewModel)
            {
                FavoriteInfo info = ((FavoriteSelectAreaViewModel)sender).CurrentFavorite;
                if (info != null && this.mainModel.ConfigManagement.FavoriteCollection.Contains(info))
                {
                    index = this.mainModel.ConfigManagement.FavoriteCollection.IndexOf(info);
                }
            }

            // A new management view model is made for each opening, and its delete requests go to
            // OnFavoriteDeleting.
            FavoriteManagementViewModel favoriteManagementVM = new FavoriteManagementViewModel(this.mainModel, index);
            favoriteManagementVM.FavoriteDeleting += new System.EventHandler<DeleteFavoriteEventArgs>(this.OnFavoriteDeleting);
            window.DataContext = favoriteManagementVM;

            this.MainWindowVisibility = Visibility.Visible;
            this.mainModel.OnAPSendScreenView("Favorite_Edit");
            window.Closed += this.CloseModalDialog;

            window.ShowDialog();
            this.mainModel.OnAPSendUserProperties("favorite_registration", null);
            this.mainModel.OnAPSendScreenView(this.getScreenName());
        }

        /// <summary>
        /// バージョン情報の表示
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnVersionInfoOpen(object sender, EventArgs e)
        {
            this.MainWindowVisibility = Visibility.Visible;
            // The version dialog resets the visibility in its own callback, since no window Closed
            // handler is attached.
            this.DialogMessenger.Raise(new DialogMessage(
                                        Resources.DLGVersionTitle,
                                        DialogType.Version,
                                        string.Empty,
                                        IconType.None),
            (m) =>
            {
                this.MainWindowVisibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// お気に入りの削除要求
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="favoriteArgs">イベントパラメータ</param>
        private void OnFavoriteDeleting(object sender, DeleteFavoriteEventArgs favoriteArgs)
        {
            // Requests without a favorite are ignored, and the user confirms before anything is
            // removed.
            if (favoriteArgs.DeleteFavoriteInfo == null)
            {
                return;
            }

            bool isCancel = false;
            this.DialogMessenger.Raise(new DialogMessage(
                                        Resources.WTLTitleName,
                                        DialogType.Confirmation,
                                        Resources.MEBFavoriteDeleteMsg,
                                        IconType.None),
            (m) =>
            {
                var dialogVM = m.Response as DialogViewModel;
                isCancel = dialogVM.IsCancelClicked;
            });

            if (isCancel)
            {
                return;
            }

            // The index is taken before removal so that the selection can stay in place.
            int removeIndex = favoriteArgs.FavoriteCollection.IndexOf(favoriteArgs.DeleteFavoriteInfo);
            favoriteArgs.FavoriteCollection.Remove(favoriteArgs.DeleteFavoriteInfo);

            if (sender is IFavorite)
            {
                IFavorite iFavorite = sender as IFavorite;
                // Worked cases. With five favorites, deleting index 4 leaves four, so 4 <= 4
                // selects index 3 and the menus are refreshed. Deleting index 1 keeps index 1,
                // which is now the next favorite. Deleting the only favorite sets -1.
                if (iFavorite.FavoriteCollection.Count <= removeIndex)
                {
                    iFavorite.SelectedIndex = iFavorite.FavoriteCollection.Count - 1;
                    this.MenuBarVM.UpdateEnabled(null);
                }
                else
                {
                    iFavorite.SelectedIndex = removeIndex;
                }
            }

            this.mainModel.OnAPSendUserProperties("favorite_registration", null);
            // Only deletions from the favorite select area write the favorites file here; the full
            // collection is also saved at shutdown.
            if (sender is FavoriteSelectAreaViewModel)
            {
                mainModel.ConfigManagement.SaveFavorite();
            }
        }

        /// <summary>
        /// アプリケーション終了ボタンが押された時の処理
        /// </summary>
        /// <param name="e">Shutdownイベントの引数</param>
        private void OnApplicationShutdown(object sender = null, IntEventArgs e = null)
        {
            // Runs to the end at most once, because hasExited is set only after every step
            // succeeds.
            if (this.hasExited)
            {
                return;
            }

            // The exit code is 0 when the method is called without args, as from OnClosing or
            // EventSaveHistoryCompleted.
            var exitCode = e?.Param ?? 0;

            try
            {
                var print = mainModel.IsPrinted ? "Print" : "NotPrint";
                mainModel.OnAPSendEvent("app_shutdown", print, this.getScreenName());

                // Virtual driver jobs are deleted, and direct print initialization is waited for,
                // before any settings are saved.
                mainModel.ConfigManagement.PrintModel.DeleteAllVirtualDriverJobs();
                this.mainModel.DirectPrintInitializeTask?.Wait();

                // The guide-skip choice is copied back into the options before they are saved.
                if (this.mainModel?.ConfigManagement?.OptionInfo != null)
                {
                    this.mainModel.ConfigManagement.OptionInfo.IsSkipGuideWindow = this.IsSkipGuideWindow;
                    this.mainModel.ConfigManagement.SaveOptionInfo(this.mainModel.ConfigManagement.OptionInfo, false);
                }

                this.mainModel.ConfigManagement.SaveUpdateNotifInfo();
                this.mainModel.ConfigManagement.SaveFavorite();
                this.mainModel.ConfigManagement.SaveCurrentSelectPrinter();
                this.mainModel.ConfigManagement.SaveRecentSelectDirectory();
                this.mainModel.ConfigManagement.SaveRecentSelectProjectFileDirectory();
                this.mainModel.ConfigManagement.Dispose();

                // A full collection runs before the temporary folders are emptied. Finalizers are
                // waited for only when the model reports that all tasks are complete.
                GC.Collect();
                if (this.mainModel.IsAllTaskCompleted)
                {
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }

                this.mainModel.DeleteAllFilesInTheDirectory(PrintDefines.XPS_OUTPUT_DIRECTORY);
                this.mainModel.DeleteAllFilesInTheDirectory(PrintDefines.PRINT_IMAGE_OUTPUT_DIRECTORY);
                this.mainModel.DeleteAllFilesInTheDirectory(ReadXpsDefine.POLLING_DIRECTORY);
                this.mainModel.DeleteAllFilesInTheDirectory(TiffDirectoryDifine.TIFF_INPUT_IMAGE_DIRECTORY);

                // The default printer remembered in OnLoaded, or set by '/D', is restored when the
                // model says so.
                if (this.mainModel.CheckSetDefaultPrinter())
                {
                    this.mainModel.SetDefaultPrinter(this.mainModel.DefaultPrinterName);
                }

                // Usage Survey Log
                this.mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.OPT_HISTORY_SETTING, this.mainModel.ConfigManagement.OptionInfo.IsSavePrintHistory ? "1" : "0");
                this.mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.FAVOITES_NUM, this.mainModel.ConfigManagement.FavoriteCollection.Count.ToString());

                this.hasExited = true;
            }
            catch (Exception exception)
            {
                // Errors are shown only when the exit was not a loading cancel. FLPException codes
                // get the error dialog, file access exceptions are skipped, and any other
                // exception shows its message.
                if (exitCode != (int)EasyLayoutPrint.Views.Defines.ExitCodeDefine.LoadingCancel)
                {
                    if (exception is Elp.Util.FLPException)
                    {
                        this.mainModel.OnAPSendEvent("error_message", "Error", ((Elp.Util.FLPException)exception).ErrorCode.ToString());
                        ErrorUtil.ShowSTAErrorDialog(((Elp.Util.FLPException)exception).ErrorCode);
                    }
                    else
                    {
                        // ファイルアクセス例外は無視
                        if (!(exception is UnauthorizedAccessException) && !(exception is IOException))
                        {
                            this.DialogMessenger.Raise(new DialogMessage(Resources.WTLTitleName, DialogType.Message, exception.Message, IconType.Error), (m) =>
                            {
                                this.mainModel.OnAPSendEvent("error_message", "Error", exception.HResult.ToString());
                            });
                        }
                    }
                }

                // The process ends here from inside catch, so on this path the finally block's
                // APDispatch does not run.
                System.Environment.Exit(0);
            }
            finally
            {
                this.mainModel.APDispatch();
            }
        }

        /// <summary>
        /// アプリケーション終了ボタンが押された時の処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            Elp.Log.Logger.WriteLineBeginEnd("App end(OnApplicationExit)");
            // Disposes this view model, then removes both App handlers so that a later shutdown or
            // exit event does not reach the disposed instance.
            this.Dispose();
            App app = System.Windows.Application.Current as App;
            if (app != null)
            {
                app.ShutdownEvent -= this.OnApplicationShutdown;
            }

            System.Windows.Application.Current.Exit -= this.OnApplicationExit;
        }

        private bool IsEditPageModify()
        {
            // Returns true, meaning continue, unless there are unsaved edits and the user cancels.
            // Unlike IsModifidDocument, it ignores the page type and whether printing has
            // happened.
            bool ret = true;

            if (this.mainModel.ModeModel.IsEditPageCanUndoRedo || this.printSettingAreaVM.IsPrintEditPageModify)
            {
                if (this.mainModel.ModeModel.OperationMgr.IsSaved == false)
                {
                    this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Confirmation,
                                            Resources.MEBEditPageModify,
                                            IconType.None),
                    (m) =>
                    {
                        var dialogVM = m.Response as DialogViewModel;
                        ret = !dialogVM.IsCancelClicked;
                    });
                }
            }

            return ret;
        }

        /// <summary>
        /// TOPページへの切り替え処理（ヘッダのホームボタン処理）
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnSwitchHomePage(object sender, EventArgs e)
        {
            // Home is ignored when no mode is set. While a background image is being resized or
            // dragged, only the cursor changes.
            if (this.CurrentModeType == null)
            {
                return;
            }

            // 背景画像のリサイズ中またはドラッグ中は処理をしない
            if (this.editPageBaseVM.IsResizeProcessing || this.editPageBaseVM.IsDragProcessing)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeNWSE;
                return;
            }

            IPageType nowModePageType = this.CurrentModeType.GetCurrentPageType();
            // Leaving from the image select or layout select page needs no confirmation; from any
            // other page, IsEditPageModify can stop it.
            if (!(nowModePageType is ImageSelectPageType) &&
                !(nowModePageType is LayoutSelectPageType) &&
                this.IsEditPageModify() == false)
            {
                return;
            }

            // The copy count is kept in the CPPT before the mode is left.
            this.RefrectPrintSettingsToCppt();

            // After this switch, ClearCurrentModeType sees the top page and tears the mode down.
            this.SwitchPage(StructureOrder.Home, this.TopVM);
            this.ClearCurrentModeType();
        }

        /// <summary>
        /// 次ページ（編集ページ）への切り替え処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnSwitchNextPage(object sender, EventArgs e)
        {
            // Asks the current page for its next view model, so a mode must exist.
            ViewModelBase nextVM = this.CurrentModeType.GetCurrentPageType().GetNextPageVM();
            this.SwitchPage(StructureOrder.Forward, nextVM);
        }

        /// <summary>
        /// 前ページ（選択ページ）への切り替え処理
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnSwitchPrevPage(object sender, EventArgs e)
        {
            if (this.CurrentModeType == null)
            {
                return;
            }

            // 背景画像のリサイズ中またはドラッグ中は処理をしない
            if (this.editPageBaseVM.IsResizeProcessing || this.editPageBaseVM.IsDragProcessing)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeNWSE;
                return;
            }

            // After stepping back, ClearCurrentModeType tears the mode down only if the step
            // reached the top page.
            this.SwitchPage(StructureOrder.Back, this.CurrentModeType.GetCurrentPageType().GetPrevPageVM());
            this.ClearCurrentModeType();
        }

        /// <summary>
        /// modeTypeクリア
        /// </summary>
        /// <param name="isPrepareRestoreHistory">印刷履歴を開くための準備中か</param>
        /// <param name="isPrepareOpenFile">プロジェクトファイルを開くための準備中か</param>
        private void ClearCurrentModeType(bool isPrepareRestoreHistory = false, bool isPrepareOpenFile = false)
        {
            // Tears the mode down only when no mode is set or the current page is the top page;
            // otherwise it does nothing.
            if (this.CurrentModeType is null || this.CurrentModeType.GetCurrentPageType() is TopPageType)
            {
                // Page view models are disposed, and the menus, mode bar and home button return to
                // their home state.
                this.DestroyCurrentModeVM();

                this.CurrentModeType = null;

                this.MenuBarVM.UpdateEnabled(null);
                this.UpdateModeBar();
                this.IsEnableHomeButton = false;

                this.ModeBarSeparatorVisibility = Visibility.Collapsed;
                this.ModeBarGuideInfoVisibility = Visibility.Collapsed;

                // Project info is cleared when a project open is ending, unless isPrepareOpenFile
                // says the info just read is about to be used. History info is handled the same
                // way with isPrepareRestoreHistory.
                if (mainModel.TransitionMode == TransitionMode.OpenProject &
                    !isPrepareOpenFile)
                {
                    this.mainModel.ClearProjectInfo();
                }

                if (mainModel.TransitionMode == TransitionMode.History &
                    !isPrepareRestoreHistory)
                {
                    this.mainModel.ClearHistoryInfo();
                }

                // The transition, start page and page count are reset so that later mode entries
                // no longer follow the startup arguments.
                this.mainModel.TransitionMode = TransitionMode.Normal;

                this.TopVM.UpdateEnabled(null);
                this.mainModel.StartPage = StartPage.Normal;
                this.mainModel.InputPageNum = 0;

                this.UpdateStatusBar();

                // Model settings are saved, and the mode-related ALM settings reset, each time a
                // mode ends.
                this.mainModel.SaveModelSetting();
                mainModel.ConfigManagement.ALMSettingInfo.ResetModeSetting();
                CursorChangeUtil.RestoreCursor();
            }
        }

        /// <summary>
        /// 次ページ（編集ページ）への切り替え可能判定
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void SetSwitchNextPageState(object sender, EventArgs e)
        {
            // Moving on to the print setting page is allowed only if CheckSwitchPrintSettingPage
            // passes; every other next page is always allowed.
            if (this.CurrentModeType.GetCurrentPageType().GetNextPage() is PrintSettingPageType)
            {
                this.pageNavigateVM.CanSwitchPage = this.CheckSwitchPrintSettingPage();
            }
            else
            {
                this.pageNavigateVM.CanSwitchPage = true;
            }
        }

        /// <summary>
        /// 前ページ（選択ページ）切り替え可能判定
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void SetSwitchPrevPageState(object sender, EventArgs e)
        {
            var nowModePageType = this.CurrentModeType.GetCurrentPageType();
            var prevPage = this.CurrentModeType.GetCurrentPageType().GetPrevPage();

            // Only an edit page whose unsaved edits the user declines to drop blocks going back.
            // This method never sets the flag back to true.
            if (nowModePageType is EditPageType && !this.IsEditPageModify())
            {
                this.pageNavigateVM.CanSwitchPrevPage = false;
            }
        }

        /// <summary>
        /// 印刷設定ページ切り替え判定処理
        /// </summary>
        /// <returns>結果</returns>
        private bool CheckSwitchPrintSettingPage()
        {
            bool ret = true;

            // With no model or mode model there is nothing to check, so the switch is allowed.
            if (this.mainModel == null || this.mainModel.ModeModel == null)
            {
                return true;
            }

            int errorCode = 0;
            object[] replaceErrorMessage = new object[] { };
            // The mode model fills errorCode and the message parameters when it refuses the
            // switch.
            ret = this.mainModel.ModeModel.CanSwitchPrintSettingPage(ref errorCode, ref replaceErrorMessage);

            if (ret == false)
            {
                // 64 and 65 only change the cursor, and the switch stays refused.
                if (64 == errorCode ||
                   65 == errorCode)
                {
                    Mouse.OverrideCursor = Cursors.SizeNWSE;
                }
                else if (67 == errorCode)
                {
                    // For 67 the user is asked. Cancel refuses the switch and resets the selection
                    // to just the first image.
                    this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Confirmation,
                                            Resources.MEBMismatch4Borderless,
                                            new System.Uri("/Resources/img_borderlessPrintWay.png", System.UriKind.Relative),
                                            IconType.None),
                    (m) =>
                    {
                        var dialogVM = m.Response as DialogViewModel;
                        ret = !dialogVM.IsCancelClicked;

                        if (!ret)
                        {
                            mainModel.ModeModel.SelectedImageInfoCollection.Clear();
                            mainModel.ModeModel.SelectedImageInfoCollection.Add(mainModel.ModeModel.ImageInfoCollection[0]);
                        }
                    });
                }
                else if (68 == errorCode)
                {
                    // 68 offers three answers. IsCancelButtonClicked continues without printing
                    // empty pages, IsCancelClicked refuses the switch, and OK continues with empty
                    // pages printed.
                    this.DialogMessenger.Raise(new DialogMessage(
                                            Resources.WTLTitleName,
                                            DialogType.Confirmation,
                                            Resources.MEBEmptyPaper,
                                            IconType.None),
                    (m) =>
                    {
                        var dialogVM = m.Response as DialogViewModel;

                        if (dialogVM.IsCancelButtonClicked)
                        {
                            mainModel.ModeModel.IsPrintEmptyPage = false;
                            ret = true;
                            return;
                        }

                        if (dialogVM.IsCancelClicked)
                        {
                            ret = false;
                            return;
                        }

                        if (dialogVM.IsOkButtonClicked)
                        {
                            mainModel.ModeModel.IsPrintEmptyPage = true;
                            ret = true;
                        }
                    });
                }
                else
                {
                    // Any other code shows its error message with the parameters and refuses the
                    // switch.
                    this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(
                        errorCode,
                        replaceErrorMessage),
                    (m) =>
                    {
                        this.mainModel.OnAPSendEvent("error_message", "Warning", errorCode.ToString());
                    });
                }
            }

            return ret;
        }

        /// <summary>
        /// ページ切り替え
        /// </summary>
        /// <param name="order">切り替え元・直接切り替え先</param>
        /// <param name="vm">次に表示するViewModel</param>
        private void SwitchPage(StructureOrder order, ViewModelBase vm)
        {
            // Switches the view, then moves the mode's current page by order, so the button
            // visibilities, mode bar and screen name below all reflect the new page.
            bool isAddition = false;
            // Page view models enable the home button and separator, and hide the guide info until
            // UpdateModeBar decides.
            if (vm is PageViewModelBase)
            {
                this.IsEnableHomeButton = true;
                this.ModeBarSeparatorVisibility = Visibility.Visible;
                this.ModeBarGuideInfoVisibility = Visibility.Collapsed;
            }

            // The view type is looked up in the mode's dictionary from view model type to view
            // type.
            this.SwitchPage(this.CreateView(vm, this.CurrentModeType.GetVMDictionary()));
            this.CurrentModeType.ChangeCurrentPage(order);

            // NEXTボタンの表示
            this.mainModel.SetNextBtnVisiblity(this.CurrentModeType.GetCurrentPageType().GetNextBtnVisibility());

            // BACKボタンの表示
            this.mainModel.SetPrevBtnVisiblity(this.CurrentModeType.GetCurrentPageType().GetPrevBtnVisibility());

            // 印刷実行ボタンの表示
            this.mainModel.SetPrintBtnVisiblity(this.CurrentModeType.GetCurrentPageType().GetPrintBtnVisibility());

            // Every page change clears the printed flag, so IsModifidDocument and the
            // '_After_Print' screen names start over.
            this.mainModel.IsPrinted = false;
            this.UpdateModeBar();
            this.StatusBarVM.StatusArgs = new StatusBarArgs(StatusTypes.Empty);
            this.MenuBarVM.UpdateEnabled(this.CurrentModeType);
            // Forward moves pass isNext to getScreenName, which can then report 'Favorite_Flow'.
            if (order == StructureOrder.Forward)
            {
                isAddition = true;
            }
            mainModel.OnAPSendScreenView(this.getScreenName(isAddition));
        }

        /// <summary>
        /// splitter有無判定
        /// </summary>
        /// <param name="nextPage">次に表示するページ</param>
        private void UpdateIsAllowAddData(Page nextPage)
        {
            // Adding data is allowed only on the top page and the free-layout and page-layout edit
            // pages.
            if (nextPage is TopPage
                                     || nextPage is FreelayoutCutSheetEditPage
                                     || nextPage is PicDocCutSheetEditPage)
            {
                this.IsAllowAddData = true;
                return;
            }
            this.IsAllowAddData = false;
        }

        /// <summary>
        /// Typeの辞書型でViewを作る
        /// </summary>
        /// <typeparam name="T">ViewModelの型</typeparam>
        /// <param name="viewModel">ViewのデータコンテキストになるViewModel</param>
        /// <param name="dictionary">View、ViewModelの辞書型</param>
        /// <returns>作ったPage</returns>
        private Page CreateView<T>(T viewModel, Dictionary<Type, Type> dictionary)
        {
            Page nextPage = null;
            // Looks up the view type for the view model's runtime type and creates it with its
            // parameterless constructor. A null or unmapped view model yields null.
            if (viewModel != null && dictionary.ContainsKey(viewModel.GetType()))
            {
                nextPage = Activator.CreateInstance(dictionary[viewModel.GetType()]) as Page;
                if (nextPage != null)
                {
                    nextPage.DataContext = viewModel;
                    // The page's Tag is set to this view model alongside its DataContext.
                    nextPage.Tag = this;
                }
            }

            return nextPage;
        }

        /// <summary>
        /// モードタイプを作る
        /// </summary>
        private void UpdateModeType()
        {
            // Listeners on the old mode model's collections are detached before CreateModeModel
            // replaces it, and reattached at the end.
            this.MenuBarVM?.RemoveCollectionPropertyChanged();
            this.toolBarVM?.RemoveCollectionPropertyChanged();
            this.editSettingAreaVM?.RemoveModeModelPropertyChanged();

            try
            {
                // If the mode model cannot be created, the error is reported and the old page view
                // models and mode stay in place, with the listeners still detached.
                this.mainModel.CreateModeModel();
            }
            catch (FLPException e)
            {
                this.mainModel.OnAPSendEvent("error_message", "Error", e.ErrorCode.ToString());
                ErrorUtil.ShowSTAErrorDialog(e.ErrorCode, e.Params);
                return;
            }

            // The old page view models are disposed only after the new mode model exists.
            this.DestroyCurrentModeVM();

            // Each mode gets its own edit and print setting view models; poster mode also gets an
            // image select page and a layout select page.
            switch (this.mainModel.EnumModeType)
            {
                case EnumModeType.PageLayout:
                    this.editPageBaseVM = new PicDocCutSheetEditPageViewModel(this.mainModel, this.pageNavigateVM, this.toolBarVM, this.editSettingAreaVM, this.StatusBarVM, this.MenuBarVM, this.ModeBarVM);
                    this.printSettingPageBaseVM = new PicDocPrintSettingPageViewModel(this.mainModel, this.pageNavigateVM, this.printSettingAreaVM, this.StatusBarVM, this.toolBarVM);
                    this.CurrentModeType = new ModeType.PicDocModeType(this.TopVM, this.editPageBaseVM, this.printSettingPageBaseVM, this.mainModel.TransitionMode);
                    break;

                case EnumModeType.FreeLayout:
                    this.editPageBaseVM = new FreeLayoutCutSheetEditPageViewModel(this.mainModel, this.pageNavigateVM, this.toolBarVM, this.editSettingAreaVM, this.StatusBarVM, this.MenuBarVM, this.ModeBarVM);
                    this.printSettingPageBaseVM = new FreeLayoutPrintSettingPageViewModel(this.mainModel, this.pageNavigateVM, this.printSettingAreaVM, this.StatusBarVM, this.toolBarVM);
                    this.CurrentModeType = new ModeType.FreeLayoutModeType(this.TopVM, this.editPageBaseVM, this.printSettingPageBaseVM, this.mainModel.TransitionMode);
                    break;

                case EnumModeType.Poster:
                    this.editPageBaseVM = new PosterCutSheetEditPageViewModel(this.mainModel, this.pageNavigateVM, this.toolBarVM, this.editSettingAreaVM, this.StatusBarVM, this.MenuBarVM, this.ModeBarVM);
                    this.printSettingPageBaseVM = new PosterPrintSettingPageViewModel(this.mainModel, this.pageNavigateVM, this.printSettingAreaVM, this.StatusBarVM, this.toolBarVM);
                    this.imageSelectPageVM = new PosterImageSelectPageViewModel[] { new PosterImageSelectPageViewModel(this.mainModel, this.pageNavigateVM, this.StatusBarVM) };
                    this.layoutSelectPageVM = new PosterLayoutSelectPageViewModel(this.mainModel, this.pageNavigateVM, this.StatusBarVM);
                    this.CurrentModeType = new ModeType.PosterModeType(
                        this.TopVM,
                        this.imageSelectPageVM.FirstOrDefault(),
                        layoutSelectPageVM,
                        this.editPageBaseVM,
                        this.printSettingPageBaseVM,
                        this.mainModel.TransitionMode);
                    break;
            }

            // Removing the handler before adding it keeps exactly one subscription, since this
            // runs on every mode entry.
            this.printSettingPageBaseVM.PageNavigateVM.OnPreparationPrinting -= this.PreparationPrinting;
            this.printSettingPageBaseVM.PageNavigateVM.OnPreparationPrinting += this.PreparationPrinting;

            // The same pattern keeps a single handler on the print model's terminate event.
            this.mainModel.ConfigManagement.PrintModel.OnTerminatedPrint -= this.OnTerminatedPrint;
            this.mainModel.ConfigManagement.PrintModel.OnTerminatedPrint += this.OnTerminatedPrint;

            this.MenuBarVM.UpdateEnabled(this.CurrentModeType);
            this.MenuBarVM.CollectionPropertyChanged();
            this.TopVM.UpdateEnabled(this.CurrentModeType);

            this.toolBarVM.CollectionPropertyChanged();
            this.editSettingAreaVM.ModeModelPropertyChanged();
            this.editSettingAreaVM.ElpInfoPropertyChanged();

            // Finally, the bars and areas show only the items listed for this mode.
            this.UpdateAllVMs();
        }

        /// <summary>
        /// UIにパーツ表示切り替えを行う
        /// </summary>
        private void UpdateAllVMs()
        {
            // A mode with no entry in ModeTypeVisibilities leaves the current item visibility as
            // it is.
            if (this.mainModel.ModeTypeVisibilities.TryGetValue(mainModel.EnumModeType, out var layout) == false)
            {
                return;
            }
            this.toolBarVM.UpdateToolBarItemsVisibility(layout);
            this.printSettingAreaVM.UpdatePrintSettingItemsVisibility(layout);
            this.editSettingAreaVM.UpdateEditAreaItemsVisibiity(layout);
        }

        /// <summary>
        /// ModeBarの編集モード名更新
        /// </summary>
        private void UpdateModeBar()
        {
            // Refreshes the name, guidance, save button and enabled state together after each page
            // or mode change.
            this.UpdateSelectedModeName();
            this.UpdateModeBarGuidance();
            this.UpdateModeBarSaveButton();
            this.ModeBarVM.UpdateEnabled();
        }

        /// <summary>
        /// ModeBarの編集モード名更新
        /// [PP]共通
        /// </summary>
        private void UpdateSelectedModeName()
        {
            string modeName = string.Empty;

            // Mode types are compared by exact runtime type. A mode matching none of the three
            // leaves the name empty; no mode shows the home label.
            if (this.CurrentModeType != null)
            {
                System.Type currentModeType = this.CurrentModeType.GetType();

                if (currentModeType == typeof(ViewModels.ModeType.PicDocModeType))
                {
                    modeName = Resources.CMBModeNameDocument;
                }
                else if (currentModeType == typeof(ViewModels.ModeType.FreeLayoutModeType))
                {
                    modeName = Resources.CMBModeNameFreeLayout;
                }
                else if (currentModeType == typeof(ViewModels.ModeType.PosterModeType))
                {
                    modeName = Resources.TXBModeNamePoster;
                }
            }
            else
            {
                modeName = Resources.ATLHome;
            }

            this.ModeName = modeName;
        }

        private void UpdateModeBarGuidance()
        {
            // Guidance is shown only in poster mode, on its image select and layout select pages;
            // every other page clears and hides it.
            this.ModeBarGuidanceList.Clear();
            this.ModeBarGuideInfoVisibility = Visibility.Collapsed;

            if (this.CurrentModeType != null)
            {
                System.Type currentModeType = this.CurrentModeType.GetType();
                System.Type currentPageType = this.CurrentModeType.GetCurrentPageType()?.GetType();
                if (currentModeType == typeof(PosterModeType))
                {
                    if (currentPageType == typeof(ImageSelectPageType))
                    {
                        foreach (GuideBarItem item in Defines.GuideBarDefine.PosterGuide)
                        {
                            this.ModeBarGuidanceList.Add(item);
                        }
                        this.ModeBarGuideInfoVisibility = Visibility.Visible;
                    }
                    else if (currentPageType == typeof(LayoutSelectPageType))
                    {
                        foreach (GuideBarItem item in Defines.GuideBarDefine.PosterLayoutSelectGuide)
                        {
                            this.ModeBarGuidanceList.Add(item);
                        }
                        this.ModeBarGuideInfoVisibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// ModeBarの保存ボタンの表示状態更新
        /// </summary>
        private void UpdateModeBarSaveButton()
        {
            Visibility visibility = Visibility.Collapsed;

            if (this.CurrentModeType != null)
            {
                System.Type currentPageType = this.CurrentModeType.GetCurrentPageType()?.GetType();
                // The save button is visible only on the edit and print setting pages. The setter
                // is skipped when nothing changes, so no needless notification is raised.
                if (currentPageType == typeof(EditPageType) || currentPageType == typeof(PrintSettingPageType))
                {
                    visibility = Visibility.Visible;
                }
            }

            if (this.ModeBarSaveButtonVisibility != visibility)
            {
                this.ModeBarSaveButtonVisibility = visibility;
            }
        }

        /// <summary>
        /// 印刷を実行するイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントの引数</param>
        private void OnExecutePrinting(object sender, EventArgs e)
        {
            // Starts printing and watches it. One task shows a cancellable progress dialog;
            // another polls the print model until XPS creation and then printing finish; and the
            // continuation saves history after a clean run. The model's ExecutePrinting is called
            // last, once the watchers are queued.
            Elp.Log.Logger.WriteLineProcessStart("Print Start");
            // With trace logging on, the current edit and print settings are written to the log
            // first.
            if (Elp.Log.Logger.EnableTraceLog)
            {
                var loggerFormat = new TextLoggingFormat();
                var editSettings = this.editSettingAreaVM.CreateCurrentSettings();
                var printSettings = this.printSettingAreaVM.CreateCurrentSettings();

                Elp.Log.Logger.WriteLine(loggerFormat.DetailsFormat("***** Edit settings *****", editSettings));
                Elp.Log.Logger.WriteLine(loggerFormat.DetailsFormat("***** Print settings *****", printSettings));
            }

            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;

            // Cleared before the watcher starts, so it cannot see the value left by an earlier
            // print.
            this.IsFinishedPrint = false;
            int progressvalue = 0;

            Task.Factory.StartNew(() =>
            {
                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogType.Printing,
                        (m) =>
                        {
                            CursorChangeUtil.ChangeCursor();
                            // Cancel changes the cursor and asks the print model to cancel; the
                            // watcher then sees IsCancelPrinting.
                            this.mainModel.ConfigManagement.PrintModel.PrintCancell();
                        },
                        Resources.STFPrintStatus,
                        string.Empty),
                    (m) =>
                    {
                    });
                });
            });

            // The total is read once, and the progress formula divides by it.
            int totalPageCount = this.mainModel.ModeModel.TotalPrintPageCount;
            // Starts at -1 so the first loop pass always posts a value, posting 20 at once even
            // with no pages printed yet.
            int oldPrintedPageCount = -1;

            // Both waits poll every 10 ms (0x0a) and set the timeout error code after 30 minutes
            // each. An error code from the print model ends either wait early.
            Task.Factory.StartNew(() =>
            {
                // Xpsを作成する時間、印刷が先頭ページ出力の確認のタイムアウトまで 30分
                int xpsCreateTimeout = 30 * 60 * 1000;
                // The bar starts at 0 while XPS creation runs.
                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(
                        new ProgressMessage(DialogOperation.Update, 0),
                        m => { });
                });

                // XPSを作成時間と、ジョブ先頭ページ印刷完了までの時間計測開始
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                sw.Start();

                while (this.IsFinishedXPSCreate == false && this.PrintErrorCode == 0)
                {
                    System.Threading.Thread.Sleep(0x0a);
                    if ((xpsCreateTimeout -= 0x0a) < 0)
                    {
                        this.PrintErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_TakingXPSatCreatingPrintDoc;
                    }
                }

                int jobStartTimeout = 30 * 60 * 1000;

                while (this.IsFinishedPrint == false && this.PrintErrorCode == 0)
                {
                    System.Threading.Thread.Sleep(0x0a);
                    if ((jobStartTimeout -= 0x0a) < 0)
                    {
                        this.PrintErrorCode = (int)FatalErrorCodeDefine.Code.TimeOut_PrintJobInPrintRunProcess;
                    }

                    // プログレスバーが変化するごとに値変更
                    if (oldPrintedPageCount != this.PrintedPage)
                    {
                        oldPrintedPageCount = this.PrintedPage;
                        // XPS creation fills the first 20 of 100, and printed pages share the
                        // remaining 80. With 8 pages and 3 printed: 20 + 80 × 3 / 8 = 20 + 240 / 8
                        // = 50. Integer division rounds down.
                        progressvalue = ProgressValueXPSComplate + (ProgressValueMaxValue - ProgressValueXPSComplate) * this.PrintedPage / totalPageCount;
                        dispatcher.Invoke(() =>
                        {
                            this.AsyncDialogMessenger.Raise(
                                new ProgressMessage(DialogOperation.Update, progressvalue),
                                m => { });
                        });
                    }
                }

                // ジョブ完了までの時間を計測
                sw.Stop();

                // A print that was neither cancelled nor failed is recorded: the model marks it as
                // printed, runs ExecuteALM, and sends the screen view, the timing and the
                // page-count property.
                if (!this.mainModel.ConfigManagement.PrintModel.IsCancelPrinting && this.PrintErrorCode == 0)
                {
                    try
                    {
                        this.mainModel.IsPrinted = true;
                        this.mainModel.ExecuteALM();
                        this.mainModel.OnAPSendScreenView(this.getScreenName());
                        this.mainModel.OnAPSendEvent("print_setting");
                        this.mainModel.OnAPSendTiming("create_job", $"{sw.Elapsed.TotalSeconds}");
                        string volume = this.mainModel.almMng.GetPropertiesValue(Elp.ALM.ALMManager.ALMTag.PRINT_TOTAL);
                        this.mainModel.OnAPSendUserProperties("print_volume", volume);
                    }
                    catch (FLPException exception)
                    {
                        this.mainModel.OnAPSendEvent("error_message", "Error", exception.ErrorCode.ToString());
                        ErrorUtil.ShowSTAErrorDialog(exception.ErrorCode, exception.Params);
                    }
                }
                else if (this.mainModel.ConfigManagement.PrintModel.IsCancelPrinting && this.PrintErrorCode == 0)
                {
                    this.mainModel.OnAPSendEvent("print_cancel");
                }

                // The progress dialog is closed here, and its callback restores the cursor.
                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Close, 0), (m) => { CursorChangeUtil.RestoreCursor(); });
                });

                // A print error is shown after the progress dialog closes; a fatal one shuts the
                // application down with that code.
                if (this.PrintErrorCode != 0)
                {
                    dispatcher.Invoke(() =>
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(this.PrintErrorCode), (m) =>
                        {
                            this.mainModel.OnAPSendEvent("error_message", "Error", this.PrintErrorCode.ToString());
                            if (ErrorUtil.IsFatalError(this.PrintErrorCode))
                            {
                                (System.Windows.Application.Current as App).Applicaton_Shutdown(this.PrintErrorCode);
                            }
                        });
                    });
                }
            }).ContinueWith(t =>
            {
                // The continuation has no condition, so it runs even after a wait timed out.
                // History is saved only for a print that was not cancelled and has no error code.
                Elp.Log.Logger.WriteLineProcessEnd("Print End");
                if (!this.mainModel.ConfigManagement.PrintModel.IsCancelPrinting && this.PrintErrorCode == 0)
                {
                    this.SaveHistoryPrint(dispatcher);
                }
            });

            // Printing starts after the watchers have been queued.
            this.mainModel.ExecutePrinting();
        }

        /// <summary>
        /// 印刷履歴設定確認、保存する
        /// </summary>
        /// <param name="d">Dispatcher</param>
        private void SaveHistoryPrint(Dispatcher d)
        {
            // [ALL4][Google対応]初回印刷完了後にOptionを有効にする
            if (mainModel.ConfigManagement.OptionInfo.IsPrintedAfterInstalled == false &&
                mainModel.ConfigManagement.OptionInfo.IsSavePrintHistory == false)
            {
                // On the first print after installation with history off, the user is asked
                // whether to turn history on.
                d.Invoke(() =>
                {
                    this.DialogMessenger.Raise(new DialogMessage(
                                        Resources.WTLTitleName,
                                        DialogType.Confirmation,
                                        Resources.MEBConfirmTurnOnPrintingHistory,
                                        IconType.None),
                    (m) =>
                    {
                        var dialogVM = m.Response as DialogViewModel;
                        if (dialogVM.IsOkButtonClicked)
                        {
                            this.mainModel.ConfigManagement.OptionInfo.IsSavePrintHistory = true;
                            this.mainModel.OnAPSendUserProperties("history_print", "On");
                        }
                    });
                });
            }

            // 印刷履歴を保存する
            if (mainModel.ConfigManagement.OptionInfo.IsSavePrintHistory)
            {
                // The print is queued for saving; OnClosing waits for this queue to empty before
                // the app can close.
                this.mainModel.PrintHistoryModel.EnqueueSaveHistory(this.EnumModeType, this.mainModel.ConfigManagement, this.mainModel.ModeModel);
            }

            // [ALL4][Google対応]初回印刷完了後にOptionを有効にする
            if (mainModel.ConfigManagement.OptionInfo.IsPrintedAfterInstalled == false)
            {
                // The first-print flag is set in memory before saving, so the question above is
                // not asked again in this session even if saving fails.
                mainModel.ConfigManagement.OptionInfo.IsPrintedAfterInstalled = true;
                d.Invoke(() =>
                {
                    try
                    {
                        this.mainModel.ConfigManagement.SaveOptionInfo(this.mainModel.ConfigManagement.OptionInfo, true);
                    }
                    catch (Exception)
                    {
                        // 初回プリント完了時の設定はキャッシュで済ませるので、失敗しても何もしない
                    }
                });
            }
        }

        /// <summary>
        /// モーダルダイアログを閉じる
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void CloseModalDialog(object sender, EventArgs e)
        {
            // Each modal window's Closed handler removes itself from the window that closed.
            this.MainWindowVisibility = Visibility.Collapsed;
            ((Window)sender).Closed -= this.CloseModalDialog;
            // Closing the favorite record window also refreshes the menus for the current mode.
            if (sender is FavoriteRecordWindow)
            {
                this.MenuBarVM.UpdateEnabled(this.CurrentModeType);
            }
        }

        /// <summary>
        /// プレビューのチェックボックスのチェック状態が変更されたときに走る
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void IsCheckedPreviewCheckedBox(object sender, EventArgs e)
        {
            this.mainModel.IsCheckedPreviewCheckedBox();
            this.UpdateStatusBar();
        }

        /// <summary>
        /// ウィンドウを最前面に表示される
        /// </summary>
        private void ActivateWindow()
        {
            Window window = System.Windows.Application.Current.MainWindow;

            if (window == null)
            {
                return;
            }

            // A minimized window only flashes its icon, using FlashState, FlashCount and
            // FlashTimeout; otherwise the window is brought to the front.
            if (window.WindowState == WindowState.Minimized)
            {
                HwndSource targetHwnd = PresentationSource.FromVisual(window) as HwndSource;
                if (targetHwnd != null)
                {
                    FlashIconUtil.FlashIcon(targetHwnd.Handle, FlashState, FlashCount, FlashTimeout);
                }
            }
            else
            {
                WindowUtility.Activate(new WindowInteropHelper(window).Handle);
            }
        }

        /// <summary>
        /// StatusBarのViewModelを更新する
        /// </summary>
        private void UpdateStatusBar()
        {
            // The status bar is updated here only on the top page. While a mode is active this
            // returns, and SwitchPage sets the status to Empty on each page change.
            if (this.StatusBarVM == null)
            {
                return;
            }

            if (this.mainModel?.ConfigManagement?.FileManageCollection == null)
            {
                return;
            }

            if (this.CurrentModeType != null)
            {
                return;
            }

            StatusBarArgs statusArgs = new StatusBarArgs(StatusTypes.TopPage);
            // Counts the selected, non-null file entries; with three files of which two are
            // selected, SelectedDocument is 2.
            statusArgs.SelectedDocument = this.mainModel.ConfigManagement.FileManageCollection.Where(fm => fm != null && fm.IsSelected == true).Count();
            this.StatusBarVM.StatusArgs = statusArgs;
        }

        /// <summary>
        /// 印刷準備
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">EventArgs</param>
        private void PreparationPrinting(object sender, EventArgs e)
        {
            // Writes the copy count into the CPPT before printing starts and before a favorite is
            // recorded.
            this.RefrectPrintSettingsToCppt();
        }

        /// <summary>
        /// 印刷処理中断イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void OnTerminatedPrint(object sender, EventArgs e)
        {
            // Passes the print model's terminate event on to the current mode model.
            this.mainModel.ModeModel.OnTerminatedPrint(sender, e);
        }

        /// <summary>
        /// Job追加。メッセージボックスを表示するかどうかの判断処理
        /// </summary>
        private void ShowAddJobMessage()
        {
            // No message is shown when the mode model says not to, or while a history restore or
            // project open is under way.
            if (this.mainModel?.ModeModel?.IsShowAddJobMessage == false ||
               this.mainModel.TransitionMode == TransitionMode.History ||
               this.mainModel.TransitionMode == TransitionMode.OpenProject)
            {
                return;
            }

            // Invoke returns at the lambda's first await, or after the whole body when the wait
            // cursor is not showing, so the caller does not wait out the cursor loop.
            System.Windows.Application.Current.Dispatcher.Invoke(async () =>
            {
                // Waits in 500 ms steps while the wait cursor is showing.
                while (Mouse.OverrideCursor == Cursors.Wait)
                {
                    await Task.Delay(500);
                }

                // Nothing is shown on the top page; the message is only for mode pages that do not
                // accept added data.
                if (!modeName.Equals(Resources.ATLHome))
                {
                    if (!this.IsAllowAddData)
                    {
                        // A minimized window, or a message already deferred, hands the message on
                        // to OnStateChanged.
                        if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized ||
                            this.isReleaseMinimizedShowDialog)
                        {
                            this.isReleaseMinimizedShowDialog = true;
                        }
                        else
                        {
                            // The message is marked as shown before the dialog, and the dialog
                            // itself appears only for a normal start.
                            if (this.mainModel?.ModeModel?.IsShowAddJobMessage != false)
                            {
                                this.mainModel?.ModeModel?.SetIsShowAddJobMessage(false);
                                if (this.mainModel.StartPage == StartPage.Normal)
                                {
                                    this.DialogMessenger.Raise(new DialogMessage(
                                                                Resources.WTLTitleName,
                                                                DialogType.Message,
                                                                Resources.MEBAddJobMessage,
                                                                IconType.None),
                                    (m) =>
                                    {
                                    });
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// ジョブ削除
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void OnDeleteJob(object sender, EventArgs e)
        {
            // Does nothing when no preview is selected.
            if (this.TopVM.PreviewCurrentIndex < 0)
            {
                return;
            }
            XpsFileManagement xpsFile = this.TopVM.FileInfoCollection[this.TopVM.PreviewCurrentIndex];

            try
            {
                // Worked cases. With three entries, deleting index 2 first moves the preview to 1;
                // the removal leaves two, 2 > 2 fails, and the preview stays at 1. Deleting index
                // 0 leaves two, so the preview stays at 0, which is now the next file.
                int tempIndex = this.TopVM.PreviewCurrentIndex;

                // 存在するページジョブを削除した場合は、存在するジョブから選択するように変更
                if (this.TopVM.FileInfoCollection.Count - 1 == tempIndex)
                {
                    this.TopVM.PreviewCurrentIndex = tempIndex - 1;
                }

                this.TopVM.FileInfoCollection.RemoveAt(tempIndex);
                // Images that came from the deleted XPS are also dropped from the model's list.
                this.mainModel.ImageInfoList.RemoveAll(item => item.SrcXpsFilePath == xpsFile.XpsFilePath);

                if (this.TopVM.FileInfoCollection.Count > tempIndex)
                {
                    this.TopVM.PreviewCurrentIndex = tempIndex;
                }
                else
                {
                    this.TopVM.PreviewCurrentIndex = this.TopVM.FileInfoCollection.Count - 1;
                }

                this.mainModel.ConfigManagement.ALMSettingInfo.IsDeletedJob = true;
            }
            catch (Exception ex)
            {
                this.DialogMessenger.Raise(new DialogMessage(
                                        Resources.WTLTitleName,
                                        DialogType.Message,
                                        ex.Message,
                                        IconType.None),
                (m) =>
                {
                });
            }

            // The selected-document count is refreshed even if the removal failed.
            this.UpdateStatusBar();

            // サムネイル画像一時ファイル削除処理
            Task.Factory.StartNew(async () =>
            {
                // File deletion runs on a pool task and first waits for the entry's semaphore, so
                // it never overlaps other holders of that semaphore.
                await xpsFile.Semaphore.WaitAsync();
                try
                {
                    Elp.Util.CollectionUtil.ForEach(xpsFile.ThumbnailCollection, t =>
                    {
                        // サムネイル画像ファイルの削除
                        string thuFileName = t.ImageFileName;
                        File.Delete(thuFileName);

                        // ページ属性ファイルの削除
                        int pageNumber = int.Parse(thuFileName.Substring(thuFileName.Length - 7, 3));
                        // The page number is the three characters starting seven from the end of
                        // the thumbnail name. A name ending in '012.png' gives page 12, whose page
                        // attribute file is deleted.
                        File.Delete(FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, pageNumber));
                    });

                    // XPSブックマークファイルの削除
                    File.Delete(FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, 0));

                    // XPSファイルの削除
                    File.Delete(xpsFile.XpsFilePath);
                }
                catch (Exception ex)
                {
                    Elp.Log.Logger.WriteLine("Failed to delete File");
                    Elp.Log.Logger.WriteException(ex);
                }
                finally
                {
                    // The semaphore is released and the entry disposed whether or not deletion
                    // succeeded; a garbage collection follows.
                    xpsFile.Semaphore.Release();
                    xpsFile.Dispose();
                }
            }).ContinueWith(t =>
            {
                GC.Collect();
            });
        }

        /// <summary>
        /// modeのViewModelを消す
        /// </summary>
        private void DestroyCurrentModeVM()
        {
            // Disposes the edit, print setting, layout select and image select view models of the
            // current mode, skipping any that are null.
            this.SafeDestroyVM(ref this.editPageBaseVM);
            this.SafeDestroyVM(ref this.printSettingPageBaseVM);
            this.SafeDestroyVM(ref this.layoutSelectPageVM);
            if (imageSelectPageVM != null)
            {
                Array.ForEach(imageSelectPageVM, vm =>
                  {
                      this.SafeDestroyVM(ref vm);
                  });
            }
        }

        /// <summary>
        /// modeBarのViewModelを消す
        /// </summary>
        private void DestroyModeBarVM()
        {
            // Removes the three handlers added in the constructor, then disposes the mode bar and
            // drops the reference.
            if (this.ModeBarVM != null)
            {
                this.ModeBarVM.OnWalkThrough -= this.OnWalkThrough;
                this.ModeBarVM.OnSwitchHomePage -= this.OnSwitchHomePage;
                this.ModeBarVM.OnSaveProject -= this.OnProjectFileSave;
                this.ModeBarVM.Dispose();
                this.ModeBarVM = null;
            }
        }

        /// <summary>
        /// ViewModelOfPageを破棄する
        /// </summary>
        /// <typeparam name="T">ViewModelのタイプ</typeparam>
        /// <param name="vm">破棄する対象</param>
        private void SafeDestroyVM<T>(ref T vm) where T : PageViewModelBase
        {
            // Passing by ref lets the field itself be set to null, so a second call for the same
            // field returns early.
            if (vm == null)
            {
                return;
            }

            vm.Dispose();
            vm = null;
        }

        /// <summary>
        /// ハイコントラストモードでないときにモードが変わったら走る
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">PropertyChangedEvent</param>
        private void SystemParametersStaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only on HighContrast changes, and only when the value differs from the last one
            // seen or the last one was on. Off to on, on to off and on to on act; off to off does
            // not.
            if (e.PropertyName.Equals("HighContrast"))
            {
                if (previousHighContrastMode != SystemParameters.HighContrast || previousHighContrastMode == true)
                {
                    previousHighContrastMode = SystemParameters.HighContrast;

                    // Only an open edit page is affected: the user sees the unexpected-error
                    // message and is sent home.
                    if (this.CurrentModeType?.GetCurrentPageType() is EditPageType)
                    {
                        string errorMsg = string.Format(Resources.MEBUnexpectedError, string.Empty);

                        this.DialogMessenger.Raise(new DialogMessage(Resources.WTLTitleName, DialogType.Message, errorMsg, IconType.None), (m) =>
                        {
                            // After that message closes, open confirmation or untyped dialogs are
                            // closed, walking Windows from the last index down to 1; index 0 is
                            // never checked.
                            for (int i = App.Current.Windows.Count - 1; i > 0; i--)
                            {
                                System.Windows.Window window = App.Current.Windows[i];
                                DialogViewModel vm = window?.DataContext as DialogViewModel;
                                if (vm != null)
                                {
                                    if (vm.ShowDialogType == EasyLayoutPrint.Utils.MessageDialog.DialogType.Confirmation ||
                                        vm.ShowDialogType == EasyLayoutPrint.Utils.MessageDialog.DialogType.None)
                                    {
                                        window.Close();
                                    }
                                }
                            }
                        });

                        // The edit flags are cleared first, so the home command leaves without
                        // asking about unsaved edits.
                        this.mainModel.ModeModel.IsEditPageCanUndoRedo = false;
                        this.printSettingAreaVM.IsPrintEditPageModify = false;
                        this.ModeBarVM.HomeCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// 起動オプションをチェックする
        /// </summary>
        /// <returns>起動ページ、設定値読み込み可否</returns>
        public bool ProsessArgument()
        {
            // Logs the arguments, then applies them in order. '/A' alone starts normally, and a
            // '/P' with a value returns at once. Otherwise '/F', '/D', '/M' and '/N' are applied,
            // and the result decides between a top-page start and an automatic mode start.
            Elp.Log.Logger.WriteLineFunctionStart();
            if (0 < App.CommandLineArgs.Count)
            {
                // App.CommandLineArgsをデバッグログに出しておく
                string argsLog = "##Argument: ";
                for (int i = 0; i < App.CommandLineArgs.Count; i++)
                {
                    argsLog += App.CommandLineArgs[i] + ",";
                }

                Elp.Log.Logger.WriteLine(argsLog);
            }

            // '/A' given with nothing else needs no further parsing.
            if (App.CommandLineArgs.Contains("/A") && App.CommandLineArgs.Count == 1)
            {
                Elp.Log.Logger.WriteLineFunctionEnd();
                return true;
            }

            // プロジェクトファイルを開く時点で、他のコマンド引数はない
            if (this.SetFromCommandArgument("/P"))
            {
                Elp.Log.Logger.WriteLineFunctionEnd();
                return true;
            }

            // [ALL4 General対応]EPPE引数へ追加
            // 「/F」「/D」「/M」「/N」の組み合わせパターンがある場合は指示どおりにModeに遷移する
            this.SetFromCommandArgument("/F");

            // Each call returns false when its flag is absent, has no value, or the value is
            // rejected.
            bool isDValue = this.SetFromCommandArgument("/D");
            bool isMValue = this.SetFromCommandArgument("/M");
            bool isNValue = this.SetFromCommandArgument("/N");

            // 「/D」が利用できない場合、「/M」は利用できない
            if (!isDValue && isMValue)
            {
                // '/M' without a valid '/D' is the only combination rejected; the constructor then
                // reports 9997.
                Elp.Log.Logger.WriteLineFunctionEnd();
                return false;
            }
            else if (!isMValue || !isNValue || !isDValue)
            {
                // 「/M」「/N」「/D」のいずれかが揃わない場合はTOPページから起動する
                this.EnumModeType = EnumModeType.TopPage;
                // If any of the three is missing or invalid, startup goes to the top page and the
                // page count and start page are reset, even if '/M' or '/N' set them above.
                this.mainModel.EnumModeType = EnumModeType.TopPage;
                this.mainModel.StartPage = StartPage.Normal;
                this.mainModel.InputPageNum = 0;
            }
            else
            {
                // 「/M」以降のオプションは揃った場合
                if (!App.CommandLineArgs.Contains("/A"))
                {
                    // With all three valid, '/A' is added so that OnLoaded runs its loading
                    // watcher.
                    App.CommandLineArgs.Add("/A");
                }
            }

            Elp.Log.Logger.WriteLineFunctionEnd();
            return true;
        }

        /// <summary>
        /// コマンド引数から処理を決定する
        /// /M：POSTER指定時はポスターモードで起動する
        /// /N：入力ページ数を設定する
        /// /D：指定されたプリンターを選択する
        /// /F：起動元アプリを設定する
        /// /P：起動時に開くプロジェクトファイルを設定する
        /// </summary>
        /// <param name="args">取得した起動オプション</param>
        /// <returns>判定結果</returns>
        private bool SetFromCommandArgument(string args)
        {
            // A flag counts only when a value follows it: for ['/N', '3'] the value is '3', while
            // a lone ['/N'] returns false. IndexOf uses the first occurrence of the flag.
            if (!App.CommandLineArgs.Contains(args)
                || (App.CommandLineArgs.IndexOf(args) + 1) >= App.CommandLineArgs.Count())
            {
                return false;
            }

            switch (args)
            {
                case "/M":
                    // Only 'POSTER' is accepted for '/M'; any other value returns false.
                    string editMode = App.CommandLineArgs[App.CommandLineArgs.IndexOf(args) + 1];
                    switch (editMode)
                    {
                        case "POSTER":
                            this.EnumModeType = Elp.Defines.EnumModeType.Poster;
                            this.mainModel.EnumModeType = Elp.Defines.EnumModeType.Poster;
                            break;

                        default:
                            return false;
                    }
                    break;
                case "/N":
                    int inputPageNum;
                    // The page count must parse as an integer and be at least
                    // CommandLineArgsDefine.MIN_PAGE_NUM.
                    if (!Int32.TryParse(App.CommandLineArgs[App.CommandLineArgs.IndexOf(args) + 1], out inputPageNum)
                        || inputPageNum < EasyLayoutPrint.ViewModels.Defines.CommandLineArgsDefine.MIN_PAGE_NUM)
                    {
                        return false;
                    }
                    this.mainModel.InputPageNum = inputPageNum;
                    // ReceivePageSizeArg makes OnLoaded wait until this many images have been
                    // read.
                    this.mainModel.StartPage = StartPage.ReceivePageSizeArg;
                    break;

                // [ALL4General対応]EPPE引数へ追加
                case "/D":
                    // プリンター名の有効値チェック
                    string printerName = null;
                    // The printer name is matched against the full queue names, ignoring case.
                    // DefaultPrinterName and PrinterModelName are set even when no queue matches,
                    // and false is then returned.
                    List<string> printerFullNamelist = new List<string>();
                    for (int i = 0; i < this.mainModel.PrintSettingInfo.PrintQueueCollection.Count(); i++)
                    {
                        printerFullNamelist.Add(this.mainModel.PrintSettingInfo.PrintQueueCollection[i].FullName);
                    }
                    printerName = printerFullNamelist.FirstOrDefault(s => s.Equals(App.CommandLineArgs[App.CommandLineArgs.IndexOf(args) + 1], StringComparison.OrdinalIgnoreCase));

                    this.mainModel.DefaultPrinterName = printerName;
                    this.mainModel.PrinterModelName = printerName;
                    if (printerName != null)
                    {
                        // A name's index in the list equals its queue's index, so the queue is
                        // picked by that index.
                        this.mainModel.PrintSettingInfo.Queue = this.mainModel.PrintSettingInfo.PrintQueueCollection[printerFullNamelist.IndexOf(printerName)];
                    }
                    else
                    {
                        return false;
                    }

                    break;

                // [ALL4 General対応]EPPE引数へ追加
                case "/F":
                    // 起動元アプリ名のチェック
                    string appName = App.CommandLineArgs[App.CommandLineArgs.IndexOf(args) + 1];
                    switch (appName)
                    {
                        case "EPPE":
                            // 'EPPE' and 'PORTAL' set the start source and send their events; any
                            // other value returns false.
                            this.mainModel.ConfigManagement.StartFromAPP = StartFromAPP.EPPE;
                            mainModel.OnAPSendScreenView("Direct_Poster");
                            break;
                        case "PORTAL":
                            mainModel.OnAlmTargetExecuted(Elp.ALM.ALMManager.ALMTag.LAUNCH_FROM_PO, null);
                            this.mainModel.ConfigManagement.StartFromAPP = StartFromAPP.PORTAL;
                            break;

                        default:
                            return false;
                    }
                    break;
                case "/P":
                    // '/P' also sets ReceivePageSizeArg, which keeps OpenProjectFileAsync from
                    // switching to the preparation page, and marks a project open.
                    this.mainModel.ConfigManagement.StartProjectFile = App.CommandLineArgs[App.CommandLineArgs.IndexOf(args) + 1];
                    this.mainModel.StartPage = StartPage.ReceivePageSizeArg;
                    this.mainModel.TransitionMode = TransitionMode.OpenProject;
                    break;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Copies the print setting area's copy count into the CPPT's all-documents copies element.
        /// It runs before printing, saving, recording a favorite and going home.
        /// </summary>
        private void RefrectPrintSettingsToCppt()
        {
            CpptOperations.SetElementProperty(
                                this.mainModel.PrintSettingInfo.CPPT,
                                CPPTDefine.JOB_COPIES_ALL_DOCUMENTS,
                                this.printSettingAreaVM.CopyCount,
                                true);
        }

        /// <summary>
        /// Restores a print-history entry with the same three-task pattern as OpenProjectFileAsync;
        /// the sender carries the print date of the chosen entry.
        /// </summary>
        private void OnRestorePrintHistory(object sender, EventArgs e)
        {
            if (!this.PrepareOpenHistoryFile())
            {
                return;
            }

            mainModel.TransitionMode = TransitionMode.History;
            // The save button is hidden at once, before any page change.
            this.ModeBarSaveButtonVisibility = Visibility.Collapsed;

            if (this.StartPage != StartPage.ReceivePageSizeArg)
            {
                ImagePreparationPage imagePreparationPage = new ImagePreparationPage();
                this.SwitchPage(imagePreparationPage);
            }

            // キャンセル用のTokenSource
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            int timeout = 30 * 60 * 1000;
            bool isTimeout = false;
            bool isTimerStop = false;
            Task.Factory.StartNew(() =>
            {
                while (timeout > 0)
                {
                    System.Threading.Thread.Sleep(1000);
                    // Seconds spent in a restore confirmation are not counted.
                    if (!this.showConfirmRestoreHistoryFile)
                    {
                        timeout -= 1000;
                    }
                    lock (PROJECT_FILE_TIMEOUT_LOCK)
                    {
                        if (isTimerStop)
                        {
                            break;
                        }
                        else if (timeout <= 0)
                        {
                            // A timeout is reported without a print date.
                            isTimeout = true;
                            cancelTokenSource.Cancel();
                            this.OpenHistoryFileCompleted(ELEFileDefine.ReadELEFileResult.Timeout, string.Empty);
                        }
                    }
                }
            });

            // キャンセル用のトークンソース
            CancellationToken cancelToken = cancelTokenSource.Token;

            ELEFileDefine.ReadELEFileResult result = ELEFileDefine.ReadELEFileResult.Normal;

            string historyFileAppVersion = string.Empty;
            var itemPrintHistory = sender as PrintHistoryMenuItemData;

            Task.Factory.StartNew(() =>
            {
                // The model restores by print date and asks for consent through
                // ConfirmRestoreHistoryFile on this worker thread.
                result = this.mainModel.RestorePrintHistory(itemPrintHistory.PrintDate, this.ConfirmRestoreHistoryFile, cancelToken, ref historyFileAppVersion);
            }).ContinueWith(t =>
            {
                lock (PROJECT_FILE_TIMEOUT_LOCK)
                {
                    if (!isTimeout)
                    {
                        isTimerStop = true;
                        this.OpenHistoryFileCompleted(result, historyFileAppVersion, itemPrintHistory.PrintDate);
                    }
                }
            });

            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            Task.Factory.StartNew(() =>
            {
                dispatcher.Invoke(() =>
                {
                    this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogType.Progressing,
                    (m) =>
                    {
                        this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Update, 0, DialogType.Progressing,
                        (msg) =>
                        {
                        },
                        null,
                        Resources.DLGLoadingCancel, false),
                        (msg) => { });
                        cancelTokenSource.Cancel(true);
                    },
                    Resources.STFLoading,
                    Resources.DLGLoading),
                    (m) => { });
                });
                Elp.Log.Logger.WriteLine("Open from PrintHistory");
            });
        }

        /// <summary>
        /// 印刷履歴を開く処理、完了時のコールバック
        /// </summary>
        /// <param name="result">読込完了結果</param>
        /// <param name="historyFileAppVersion">読込を行ったファイルのアプリバージョン</param>
        /// <param name="historyDate">印刷日時</param>
        private void OpenHistoryFileCompleted(ELEFileDefine.ReadELEFileResult result, string historyFileAppVersion, DateTime? historyDate = null)
        {
            // Runs on the UI thread. ToolLowerVersionELEP and Timeout both show 103, and results
            // other than Normal and NotPrintEditData go back the same way as in
            // OpenProjectFileCompleted.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Dictionary<ELEFileDefine.ReadELEFileResult, int> alpErrorDictionary = new Dictionary<ELEFileDefine.ReadELEFileResult, int>() {
                        { ELEFileDefine.ReadELEFileResult.ToolLowerVersionELEP, 103 },
                        { ELEFileDefine.ReadELEFileResult.Timeout, 103 }
                    };

                var errorCode = 0;
                if (alpErrorDictionary.TryGetValue(result, out errorCode))
                {
                    DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(errorCode), (m) =>
                    {
                        mainModel.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                    });
                }

                this.AsyncDialogMessenger.Raise(new ProgressMessage(DialogOperation.Close, 0), (m) => { CursorChangeUtil.RestoreCursor(); });
                if (result == ELEFileDefine.ReadELEFileResult.Normal)
                {
                    // Clearing with isPrepareRestoreHistory keeps the history info just read.
                    // TransitionMode is set again afterwards because the clear resets it.
                    this.CurrentModeType = null;
                    this.ClearCurrentModeType(true);
                    this.mainModel.ConfigManagement.ALMSettingInfo.RestorePrintHistoryFlg = true;
                    this.mainModel.TransitionMode = TransitionMode.History;
                    this.OnSelectLayoutMode(null, null);
                }
                else if (result == ELEFileDefine.ReadELEFileResult.NotPrintEditData)
                {
                    this.CurrentModeType = null;
                    this.ClearCurrentModeType(true);
                    Page topPage = new TopPage();
                    topPage.DataContext = this.TopVM;
                    SwitchPage(topPage);
                }
                else
                {
                    IPageType prevPage = this.CurrentModeType?.GetCurrentPageType()?.GetPrevPage();

                    if (prevPage == null)
                    {
                        this.CurrentModeType = null;
                        this.ClearCurrentModeType();
                        Page topPage = new TopPage();
                        topPage.DataContext = this.TopVM;
                        SwitchPage(topPage);
                    }
                    else
                    {
                        this.SwitchPage(StructureOrder.Reset, prevPage?.GetNextPageVM());
                        this.ClearCurrentModeType();
                    }
                }
            });
        }

        /// <summary>
        /// 印刷履歴を開く前の処理を実装する。
        /// 現在は編集用データがある場合の確認のみする。
        /// </summary>
        /// <returns>処理継続判定。yesの時はtrue、noの時はfalse。</returns>
        private bool PrepareOpenHistoryFile()
        {
            // Unlike PrepareOpenProjectFile, it sets no drop-blocking flag and sends no warning
            // event.
            if (this.mainModel.ConfigManagement.FileManageCollection.Count > 0)
            {
                bool isExit = false;
                this.DialogMessenger.Raise(new DialogMessage(Resources.WTLTitleName, DialogType.Confirmation, Resources.MEBConfirmByReadPrintingHistory, IconType.None), (m) =>
                {
                    var dialogVM = m.Response as DialogViewModel;
                    isExit = dialogVM.IsCancelClicked;
                });

                if (isExit)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 印刷履歴を開いた後の確認メッセージを表示する。
        /// </summary>
        /// <param name="confirmType">確認種類。通常のプロジェクトファイルならError0075、印刷履歴ならError104。</param>
        /// <returns>処理継続判定。yesならTrue、noならFalseが戻る。</returns>
        private bool ConfirmRestoreHistoryFile(ELEFileDefine.ReadELEFileConfirm confirmType)
        {
            // IsDifferentAppVersion maps to 104 and IsOldFileVersion to 105, and any other kind
            // returns false. The flag pauses the restore timer while the dialog is open.
            bool isContinue = false;
            try
            {
                this.showConfirmRestoreHistoryFile = true;

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Dictionary<ELEFileDefine.ReadELEFileConfirm, int> alpErrorDictionary = new Dictionary<ELEFileDefine.ReadELEFileConfirm, int>() {
                        { ELEFileDefine.ReadELEFileConfirm.IsDifferentAppVersion, 104 },
                        { ELEFileDefine.ReadELEFileConfirm.IsOldFileVersion, 105 }
                    };

                    int errorCode = 0;
                    if (alpErrorDictionary.TryGetValue(confirmType, out errorCode))
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorConfirmMessage(errorCode), (m) =>
                        {
                            mainModel.OnAPSendEvent("error_message", "Error", errorCode.ToString());
                            var dialogVM = m.Response as DialogViewModel;
                            isContinue = !dialogVM.IsCancelClicked;
                        });
                    }
                });
            }
            finally
            {
                this.showConfirmRestoreHistoryFile = false;
            }

            return isContinue;
        }

        #endregion Private

        public void OnDragAndDrop(object sender, DragEventArgs e)
        {
            // Drops are ignored on pages that do not accept added data.
            if (this.IsAllowAddData == false)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A drop without a file list is ignored.
                var dropFiles = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
                if (dropFiles == null)
                {
                    return;
                }

                bool isafileContainPrj = this.IsContainsPrjFile(dropFiles);
                // A project file dropped with other files gives error 77, but not while a progress
                // dialog is open.
                if (isafileContainPrj && dropFiles.Count() > 1)
                {
                    if (!this.mainModel.IsShowProgressDialog)
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(77), (m) =>
                        {
                            mainModel.OnAPSendEvent("error_message", "Error", 77.ToString());
                        });
                    }
                }
                else
                {
                    if (!isafileContainPrj)
                    {
                        this.mainModel.FileSorting(dropFiles);
                    }
                    else
                    {
                        // A single dropped project file is opened only when no progress dialog and
                        // no open confirmation is showing.
                        if (!this.mainModel.IsShowProgressDialog && !this.showConfirmByReadEditData)
                        {
                            string[] projectFiles = dropFiles;
                            this.OpenProjectFileAsync(projectFiles.First());
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Builds the screen name: 'Top' on the top page, otherwise the mode prefix plus the page
        /// kind, with '_After_Print' once printed. Poster mode on the print setting page after
        /// printing, for example, gives 'Poster_PrintSetting_After_Print'.
        /// </summary>
        public string getScreenName(bool isNext = false)
        {
            if (this.IsTopPage)
            {
                return "Top";
            }

            String editMode = null;
            switch (this.EnumModeType)
            {
                case Elp.Defines.EnumModeType.PageLayout:
                    editMode = "PageLayout_";
                    break;

                case Elp.Defines.EnumModeType.FreeLayout:
                    editMode = "FreeLayout_";
                    break;

                case Elp.Defines.EnumModeType.Poster:
                    editMode = "Poster_";
                    break;
            }

            // IsTopPage is false only while a mode is set, so the mode is not null here. The page
            // kind is found by searching the page type's string form.
            string screen = this.currentModeType.GetCurrentPageType().ToString();

            if (screen.Contains("Edit"))
            {
                // A forward move into the edit page while adding jobs reports 'Favorite_Flow',
                // except in poster mode; the layout select page does the same in any mode.
                if (mainModel.TransitionMode == TransitionMode.Favorite &&
                   this.EnumModeType != EnumModeType.Poster &&
                   isNext)
                {
                    return "Favorite_Flow";
                }

                editMode += "Edit";
            }
            else if (screen.Contains("PrintSetting"))
            {
                editMode += "PrintSetting";
            }
            else if (screen.Contains("ImageSelect"))
            {
                editMode += "ImageSelect";
            }
            else if (screen.Contains("LayoutSelect"))
            {
                if (mainModel.TransitionMode == TransitionMode.Favorite && isNext)
                {
                    return "Favorite_Flow";
                }

                editMode += "LayoutSelect";
            }
            else
            {
                // A page type matching none of the four names is reported as 'Top'.
                return "Top";
            }

            if (this.mainModel.IsPrinted)
            {
                editMode += "_After_Print";
            }

            return editMode;
        }
    }
}
