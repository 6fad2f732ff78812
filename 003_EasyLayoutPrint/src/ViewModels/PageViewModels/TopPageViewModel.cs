/*
 * Start screen view model that turns user actions into plain events for the host to handle: file
 * open, job delete, the preview swap check box, and the web manual, data import guide and usage
 * survey links. Each command's execute method just raises its event with the command parameter as
 * sender and null arguments. Job list data, thumbnails, the preview index and the drop and drag
 * flags live in the main model, and these properties pass straight through to it. Enablement
 * depends on whether a file drop is pending and on the current edit mode, which UpdateEnabled
 * stores before asking the commands to re-query.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Elp;
using Elp.Config;
using Elp.Util;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.ViewModels.ModeType.Interfaces;

namespace EasyLayoutPrint.ViewModels.PageViewModels
{
    /// <summary>
    /// TOP画面ViewModeクラス
    /// </summary>
    public class TopPageViewModel : PageViewModelBase
    {
        /// <summary>
        /// With no subscriber the matching command does nothing, because every invocation uses the
        /// null-conditional operator.
        /// </summary>
        public event EventHandler IsCheckedPreviewCheckedBox;
        public event EventHandler JobDeleted;
        public event EventHandler OnFileOpen;
        public event EventHandler OnClickedWebManualLink;
        public event EventHandler OnClickedDataImportGuide;
        public event EventHandler OnClickedUsageSurvey;

        private LayoutSelectAreaViewModel layoutSelectVM;
        
        /// <summary>
        /// レイアウト選択エリアViewModeクラスを取得する
        /// </summary>
        public LayoutSelectAreaViewModel LayoutSelectVM
        {
            get { return this.layoutSelectVM; }
        }

        /// <summary>
        /// お気に入り選択エリアViewModelを取得する
        /// </summary>
        public FavoriteSelectAreaViewModel FavoriteSelectVM { get; private set; }

        /// <summary>
        /// 取込画像ファイルリストを取得する
        /// </summary>
        public ObservableCollection<XpsFileManagement> FileInfoCollection
        {
            // Returns the main model's collection itself, so adds and removes made there show up
            // in bound views without a new notification from here.
            get { return this.MainModel.ConfigManagement.FileManageCollection; }
        }

        /// <summary>
        /// プレビューインデックスを取得もしくは設定する
        /// </summary>
        public int PreviewCurrentIndex
        {
            // Stored in the main model, so other view models reading MainModel.PreviewCurrentIndex
            // see the same value.
            get { return this.MainModel.PreviewCurrentIndex; }
            set
            {
                this.MainModel.PreviewCurrentIndex = value;
                NotifyPropertyChanged(nameof(this.PreviewCurrentIndex));
            }
        }

        /// <summary>
        /// サムネイルリストを取得する
        /// </summary>
        public ObservableCollection<Thumbnail> ThumbnailCollection
        {
            get { return this.MainModel.ThumbnailCollection; }
        }

        /// <summary>
        /// プレビュー用のページ単位で入れ替えチェックボックスのコマンドを取得する
        /// </summary>
        public ICommand PreviewCheckBoxCheckedCommand
        {
            get
            {
                return this.previewCheckBoxCheckedCommand;
            }
        }

        /// <summary>
        /// ジョブリストから1ジョブを削除するコマンドを取得する
        /// </summary>
        public ICommand ClickedJobDeleteCommand { get; private set; }

        /// <summary>
        /// ウェブマニュアルリンクをクリックしたときのコマンドを取得する
        /// </summary>
        public ICommand ClickedWebManualLinkCommand
        {
            get
            {
                // Built on first read, so until then UpdateEnabled has no instance to refresh; no
                // enablement predicate is supplied.
                if (this.clickedWebManualLinkCommand == null)
                    this.clickedWebManualLinkCommand = new DelegateCommand(this.ClickedWebManualLink, null);
                return this.clickedWebManualLinkCommand;
            }
        }

        /// <summary>
        /// データ取り込みガイドリンクをクリックしたときのコマンドを取得する
        /// </summary>
        public ICommand DataImportGuideCommand
        {
            get
            {
                // Lazily built with a predicate that disables the link while a dropped file is
                // being taken in.
                if (this.clickedDataImportGuideCommand == null)
                    this.clickedDataImportGuideCommand = new DelegateCommand(this.ClickedDataImportGuide, this.ClickedDataImportGuideCommandCanExecute);
                return this.clickedDataImportGuideCommand;
            }
        }

        /// <summary>
        /// ユーザー調査リンクをクリックしたときのコマンドを取得する
        /// </summary>
        public ICommand UsageSurveyCommand
        {
            get
            {
                if (this.clickedUsageSurveyCommand == null)
                    this.clickedUsageSurveyCommand = new DelegateCommand(this.ClickedUsageSurvey, null);
                return this.clickedUsageSurveyCommand;
            }
        }

        /// <summary>
        /// ファイル選択ボタンが押されたときのコマンド
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                // Enabled only while no edit mode is set; see OpenCommandCanExecute.
                if (this.openCommand == null)
                    this.openCommand = new DelegateCommand(this.Open, this.OpenCommandCanExecute);
                return this.openCommand;
            }
        }

        /// <summary>
        /// ジョブ取込中かどうかを取得もしくは設定する
        /// </summary>
        public bool IsDropFileWaiting
        {
            // Passes straight through to the main model and raises no change notification from
            // this view model.
            get { return MainModel.IsDropFileWaiting; }
            set { MainModel.IsDropFileWaiting = value; }
        }

        /// <summary>
        /// ジョブのドラッグ中かどうかを取得もしくは設定する
        /// </summary>
        public bool IsDragProcessing
        {
            // Same pass-through as IsDropFileWaiting; the drag state is held by the main model.
            get { return MainModel.IsDragProcessing; }
            set { MainModel.IsDragProcessing = value; }
        }

        /// <summary>
        /// ジョブリストにドロップされている対象をドラッグしたときの位置を取得する
        /// </summary>
        public int DropTargetItemIndexOfJobList
        {
            // Starts at -1, before any drag over the job list has set a position.
            get { return this.dropTargetItemIndexOfJobList; }
            set
            {
                this.dropTargetItemIndexOfJobList = value;
                this.NotifyPropertyChanged(nameof(this.DropTargetItemIndexOfJobList));
            }
        }

        /// <summary>
        /// お気に入りタブが選択されているかどうか
        /// </summary>
        public bool IsSelectedFavoriteTab
        {
            get { return this.isSelectedFavoriteTab; }
            set
            {
                this.isSelectedFavoriteTab = value;
                this.NotifyPropertyChanged(nameof(this.IsSelectedFavoriteTab));
            }
        }

        //------------------------------------------------------------
        // コンストラクタ
        //------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TopPageViewModel(MainModel model, LayoutSelectAreaViewModel layout, FavoriteSelectAreaViewModel favoriteSelectVm)
            : base(model)
        {
            // Main model changes are routed to the inherited handler.
            this.MainModel.PropertyChanged += OnPropertyChanged;
            this.layoutSelectVM = layout;
            this.FavoriteSelectVM = favoriteSelectVm;

            // Unlike the lazily built commands, these two exist from construction, so
            // UpdateEnabled can always refresh the delete command.
            this.previewCheckBoxCheckedCommand = new DelegateCommand(this.PreviewCheckBoxChecked, null);
            // Delete is disabled while IsDropFileWaiting is true; the predicate is re-read only
            // when UpdateEnabled raises the change.
            this.ClickedJobDeleteCommand = new DelegateCommand(this.DeleteJob, o => !this.IsDropFileWaiting);
        }

        /// <summary>
        /// プレビューチェックボックスがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void PreviewCheckBoxChecked(object param)
        {
            // The command parameter becomes the event sender, so handlers read the clicked item
            // from sender.
            this.IsCheckedPreviewCheckedBox?.Invoke(param, null);
        }

        /// <summary>
        /// ウェブマニュアルリンクがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void ClickedWebManualLink(object param)
        {
            this.OnClickedWebManualLink?.Invoke(param, null);
        }

        /// <summary>
        /// データ取り込みガイドリンクがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void ClickedDataImportGuide(object param)
        {
            this.OnClickedDataImportGuide?.Invoke(param, null);
        }

        private bool ClickedDataImportGuideCommandCanExecute(object param)
        {
            // Reads the main model flag directly; the view learns of a change only after
            // UpdateEnabled runs.
            return !this.MainModel.IsDropFileWaiting;
        }

        /// <summary>
        /// ユーザー調査リンクがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void ClickedUsageSurvey(object param)
        {
            this.OnClickedUsageSurvey?.Invoke(param, null);
        }

        /// <summary>
        /// ジョブ削除がクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void DeleteJob(object param)
        {
            this.JobDeleted?.Invoke(param, null);
        }

        /// <summary>
        /// コマンドの実行可能状態を更新する
        /// </summary>
        /// <param name="currentModeType"></param>
        public void UpdateEnabled(IEditModeType currentModeType)
        {
            // Stored first because OpenCommandCanExecute reads it when the commands are re-queried
            // just below; call this whenever the mode or the drop-waiting flag changes.
            this.currentModeType = currentModeType;

            (this.ClickedJobDeleteCommand as DelegateCommand)?.OnCanExecuteChanged();

            // A command still null has never been read, so nothing is bound to it and there is
            // nothing to refresh.
            if (this.openCommand != null) this.openCommand.OnCanExecuteChanged();
            if (this.clickedDataImportGuideCommand != null) this.clickedDataImportGuideCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// ファイル選択ボタンがクリックされた時の処理
        /// </summary>
        /// <param name="param"></param>
        private void Open(object param)
        {
            this.OnFileOpen?.Invoke(param, null);
        }

        private bool OpenCommandCanExecute(object param)
        {
            // A null mode means no edit mode has been passed yet; once UpdateEnabled passes a
            // mode, file open is disabled.
            return currentModeType == null;
        }

        #region private members
        /// <summary>
        /// Backing fields for the lazily built commands; the preview check box command is created
        /// in the constructor instead.
        /// </summary>
        private DelegateCommand previewCheckBoxCheckedCommand;
        private DelegateCommand clickedWebManualLinkCommand;
        private DelegateCommand clickedDataImportGuideCommand;
        private DelegateCommand clickedUsageSurveyCommand;
        private DelegateCommand openCommand;

        private bool isSelectedFavoriteTab;

        private int dropTargetItemIndexOfJobList = -1;

        /// <summary>
        /// Last mode given to UpdateEnabled; null until then.
        /// </summary>
        private IEditModeType currentModeType;

        #endregion
    }
}
