/*
 * Base for the print setting step view models, tying the print setting area, tool bar and a dialog
 * messenger to the shared main model. The constructor subscribes to the print setting area's
 * property changes. When the guide choice changes it re-announces IsPrintGuide, and when the print
 * range changes it resets the preview to the first page and re-announces the preview pages.
 * Navigation tells the mode model the step was entered, and may warn once about settings restored
 * from an older history file. On unload the copy count is written back into the print ticket,
 * where the poster and free layout constructors read it again.
 */
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Defines;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Elp;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels;
using Elp.Pages;
using Converter = Elp.Util.SizeUnitConvertUtil;
using SizeUnitTypes = Elp.Util.SizeUnitTypes;

namespace EasyLayoutPrint.ViewModels.PageViewModels
{
    /// <summary>
    /// Subclasses override PhysicalPageCount and the preview members, which here return the first
    /// print page's count, null and 0.
    /// </summary>
    public abstract class PrintSettingPageViewModelBase : MainPageViewModelBase
    {
        // 印刷設定エリアViewModel
        private PrintSettingAreaViewModel printSettingAreaVM;

        // プレビュー画面インデックス
        private int currentIndex;

        private ToolBarViewModel toolBarVM;

        /// <summary>
        /// Created once per view model and exposed read-only, so the view attaches to the same
        /// instance for the whole lifetime.
        /// </summary>
        private readonly Messenger dialogMessenger = new Messenger();

        //--------------------------------------------------
        // ctor
        //--------------------------------------------------
        public PrintSettingPageViewModelBase(MainModel model,
                                PageNavigateAreaViewModel pageNavi,
                                PrintSettingAreaViewModel printSettingAreaVM,
                                StatusBarViewModel statusBarVM,
                                ToolBarViewModel toolBarVM)
            : base(model, pageNavi, statusBarVM)
        {
            this.printSettingAreaVM = printSettingAreaVM;
            // Detached again in Dispose; while attached, the settings area holds a reference to
            // this view model through the handler.
            this.printSettingAreaVM.PropertyChanged += OnPropertyChanged;
            this.toolBarVM = toolBarVM;
        }

        //--------------------------------------------------
        // プロパティ
        //--------------------------------------------------
        /// <summary>
        /// 印刷ページ情報のイメージリストを取得する
        /// </summary>
        public ObservableCollection<PrintPage> PrintPageCollection
        {
            get
            {
                return this.MainModel.ModeModel.PrintPageCollection;
            }
        }

        /// <summary>
        /// 総物理ページ数を取得する
        /// </summary>
        public virtual int PhysicalPageCount
        {
            get
            {
                // Requires at least one print page and counts only the first one's physical pages;
                // subclasses replace this with counts of their own lists.
                return this.PrintPageCollection[0].PhysicalPageCollection.Count;
            }
        }

        /// <summary>
        /// 印刷設定エリアViewModelを取得する
        /// </summary>
        public PrintSettingAreaViewModel PrintSettingAreaVM
        {
            get { return printSettingAreaVM; }
        }

        /// <summary>
        /// 印刷ガイドの有無を取得する
        /// </summary>
        public bool IsPrintGuide
        {
            get { return GetIsPrintGuide(); }
        }

        /// <summary>
        /// プレビュー画面インデックスを取得もしくは設定する
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                // Raises the change every time, even when the new value equals the old one.
                currentIndex = value;
                NotifyPropertyChanged(nameof(this.CurrentIndex));
            }
        }

        /// <summary>
        /// ツールバー画面ViewModelを取得する
        /// </summary>
        public ToolBarViewModel ToolBarVM
        {
            get
            {
                return this.toolBarVM;
            }
        }

        /// <summary>
        /// ダイアログメッセンジャーを取得する
        /// </summary>
        public Messenger DialogMessenger
        {
            get { return this.dialogMessenger; }
        }

        /// <summary>
        /// プレビュー用の物理ページを取得する
        /// </summary>
        public virtual List<PhysicalPage> PreviewPhysicalPageCollection
        {
            get
            {
                // Base default of no preview pages; PreviewPhysicalPageCount returns 0 to match.
                return null;
            }
        }

        /// <summary>
        /// プレビュー用の物理ページ数を取得する
        /// </summary>
        public virtual int PreviewPhysicalPageCount
        {
            get
            {
                return 0;
            }
        }

        //--------------------------------------------------
        // パブリックメソッド
        //--------------------------------------------------
        /// <summary>
        /// 印刷設定ページが遷移した時のイベント
        /// </summary>
        public override void OnNavigatePage()
        {
            base.OnNavigatePage();

            // Without a mode model there is nothing to prepare, so the history check below is
            // skipped too.
            if (this.MainModel == null || this.MainModel.ModeModel == null)
            {
                return;
            }

            MainModel.ModeModel.OnNavigatePrintSettingPage();

            // 履歴からユーザー設定の復帰で古いバージョンの場合はメッセージを出す
            if (this.MainModel.TransitionMode == TransitionMode.History &&
                this.MainModel.HistoryFileInfo != null && this.MainModel.HistoryFileInfo.IsIncompatibleLowerVersion)
            {
                // Cleared before the dialog is queued, so entering this step again does not repeat
                // the warning.
                this.MainModel.HistoryFileInfo.IsIncompatibleLowerVersion = false;

                // The dispatcher is read here on the calling thread and captured for the
                // background task below.
                var Dispatcher = System.Windows.Application.Current.Dispatcher;
                // The task only marshals back to the UI thread, so the dialog is raised after the
                // current UI work, including this navigation, has finished rather than in the
                // middle of it.
                var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Dispatcher?.Invoke(() =>
                    {
                        this.DialogMessenger.Raise(ErrorUtil.CreateErrorMessage(Message.R_CNELE_PDL_4011_MsgErrIncompatibleLowerVersion), (m) =>
                        {
                            // Runs when the dialog's callback fires and reports the warning with
                            // its message number as a string.
                            this.MainModel.OnAPSendEvent("error_message", new string[] { "Warning", Message.R_CNELE_PDL_4011_MsgErrIncompatibleLowerVersion.ToString() });
                        });
                    });
                });
            }
        }

        /// <summary>
        /// 印刷設定ページのアンロード時のイベント
        /// </summary>
        internal override void OnPageUnloaded(object param)
        {
            // 部数を印刷設定へ反映
            CpptOperations.SetElementProperty(MainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS, PrintSettingAreaVM.CopyCount, true);
        }

        /// <summary>
        /// リソースを破棄する
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls after the first do nothing.
            if (this.Disposed) return;

            if (disposing)
            {
                PageNavigateVM.OnPreparationPrinting -= PreparationPrinting;
                // Removes the handler added in the constructor.
                printSettingAreaVM.PropertyChanged -= OnPropertyChanged;
                toolBarVM = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // IsPrintGuide is computed from SelectedPrintGuide, so only a change in that property
            // re-announces it.
            if (e.PropertyName == nameof(PrintSettingAreaVM.SelectedPrintGuide))
            {
                this.NotifyPropertyChanged(nameof(IsPrintGuide));
            }
            else if (e.PropertyName == nameof(PrintSettingAreaVM.PrintRangeByPrt) ||
                     e.PropertyName == nameof(PrintSettingAreaVM.PrintRangeText))
            {
                // A new range can shrink the preview list, so the index goes back to the first
                // page; for example, showing the fifth of six pages and then narrowing the range
                // to two pages would otherwise point past the end.
                this.CurrentIndex = 0;
                this.NotifyPropertyChanged(nameof(PreviewPhysicalPageCollection));
                this.NotifyPropertyChanged(nameof(PreviewPhysicalPageCount));
            }
        }

        protected virtual void PreparationPrinting(object sender, System.EventArgs e) { }

        private bool GetIsPrintGuide()
        {
            // True only for PrintGuide.Print; any other choice means no guides.
            return PrintSettingAreaVM.SelectedPrintGuide == PrintGuide.Print;
        }
    }
}
