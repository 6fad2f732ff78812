/*
 * Provides the view model behind the poster editing screen, where one image is spread over a grid
 * of physical pages. Toolbar, settings-area, drag, resize and trimming events come in through
 * handlers wired in the constructor. Each handler calls into the PosterCutSheetModel held in
 * ModeModel, then recomputes the scrollable area and, for heavier changes, waits for layout under
 * a wait cursor. Geometry is read back from the model through pass-through properties, and
 * OnPropertyChanged turns model changes into ruler, page-segment, scaling and total-size
 * refreshes. Arrow-key moves use a timer that enlarges the step the longer a key is held, and
 * Dispose removes every subscription the constructor made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Elp;
using Elp.Command;
using Elp.Command.ImageMove;
using Elp.Command.Scaling;
using Elp.Command.EditImageCommands;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels.CutSheet;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Descriptions;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.Views.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet {
    /// <summary>
    /// ポスターカット編集画面のViewModel
    /// </summary>
    public class PosterCutSheetEditPageViewModel : EditPageViewModelBase {
        /// <summary>
        /// ステータスバーに表示するフォーマット
        /// </summary>
        private const string StatusBarFormat = @"{0}{1}";

        /// <summary>
        /// CanExecutePropertyChanged用タイマーのインターバル
        /// </summary>
        private const double KeyOperationTimerInterval = 500;

        /// <summary>
        /// ページ内の分割領域を表すオブジェクトのリスト
        /// </summary>
        private ObservableCollection<PageSegment> pageSegmentCollectionVM;

        /// <summary>
        /// 全体選択用ボタンを押したときのコマンド
        /// </summary>
        private DelegateCommand selectAllObjectCommand;
        #region キー操作

        /// <summary>
        /// オブジェクトの移動時に実行する処理
        /// </summary>
        private DelegateCommand objectMoveCommand;

        /// <summary>
        /// 方向キーを押したときのコマンド
        /// </summary>
        private DelegateCommand arrowKeyDownCommand;

        /// <summary>
        /// 方向キーを離したときのコマンド
        /// </summary>
        private DelegateCommand arrowKeyUpCommand;

        /// <summary>
        /// 方向キー操作開始からの経過時間を計測するためのタイマー
        /// </summary>
        private System.Timers.Timer arrowKeyDownTimer;
        #endregion
        /// <summary>
        /// 移動量
        /// </summary>
        private double objectMovingValue;

        #region コンストラクタ
        /// <summary>
        /// Wires this view model to the toolbar, the settings area and the drag, resize and
        /// trimming description objects it creates. Dispose removes each of these handlers again.
        /// The cast of model.ModeModel means this page only works when the main model currently
        /// holds a PosterCutSheetModel; any other type makes the cast throw InvalidCastException.
        /// </summary>
        public PosterCutSheetEditPageViewModel(MainModel model, PageNavigateAreaViewModel pageNavigateVM,
            ToolBarViewModel toolBarVM, EditSettingAreaViewModel editSettingAreaVM,
            StatusBarViewModel statusBarVM, MenuBarViewModel menuBarVM, ModeBarViewModel modeBarVM)
            : base(model, pageNavigateVM, toolBarVM, editSettingAreaVM, statusBarVM, menuBarVM, modeBarVM) {
            this.ModeModel = (PosterCutSheetModel)model.ModeModel;

            // The timer is created stopped and only runs between ArrowKeyDown and ArrowKeyUp. No
            // SynchronizingObject is set, so Elapsed is raised on a thread-pool thread rather than
            // the UI thread. The interval is 500 milliseconds, which sets how often OnElapsedTimer
            // enlarges the move step.
            this.arrowKeyDownTimer = new System.Timers.Timer();
            this.arrowKeyDownTimer.Elapsed += this.OnElapsedTimer;
            this.arrowKeyDownTimer.Interval = PosterCutSheetEditPageViewModel.KeyOperationTimerInterval;

            // Resize, drag-start, drag-accept and trimming each use a description object that the
            // view raises events on. The handlers here turn those events into model operations.
            this.ResizeDescription = new ResizeDescription();
            this.ResizeDescription.Resizing += this.OnResizing;

            // Toolbar buttons raise plain events instead of commands. Each handler checks the
            // drag, resize and trimming state itself before it touches the model.
            this.ToolBarVM.UndoClicked += this.UndoClicked;
            this.ToolBarVM.RedoClicked += this.RedoClicked;

            this.ToolBarVM.MarginCutClicked += this.MarginCutClicked;

            this.ToolBarVM.OnViewScaleUpByButton += this.OnViewScaleUpByButton;
            this.ToolBarVM.OnViewScaleDownByButton += this.OnViewScaleDownByButton;

            this.ToolBarVM.InscribedClicked += this.InscribedClicked;
            this.ToolBarVM.CircumscribedClicked += this.CircumscribedClicked;
            this.ToolBarVM.ObjectSelectedClicked += this.ObjectSelectedClicked;

            this.DragStartDescription = new DragStartDescription();
            this.DragStartDescription.DragStart += this.OnDragStart;

            this.DragAcceptDescription = new DragAcceptDescription();
            this.DragAcceptDescription.DragAccept += this.OnDragAccept;

            this.ToolBarVM.TrimmingClicked += this.OnTrimming;

            this.TrimmingDescription = new TrimmingDescription();
            this.TrimmingDescription.OnTrimming += this.OnTrimmingExcue;
            this.TrimmingDescription.OnCancel += this.OnTrimmingCancel;

            // This one collection instance is kept for the page's lifetime.
            // UpdatePageSegmentCollectionVM clears and refills it in place instead of replacing
            // it, so existing bindings keep seeing the current segments.
            this.pageSegmentCollectionVM = new ObservableCollection<PageSegment>();

            // Every property notification this view model raises, including the synthetic
            // MEDIA_TYPE_CHANGE and PAGE_BORDERLESS_CHANGE names, is also delivered to the
            // settings area. That is how rejected setting changes get reflected back there.
            this.PropertyChanged += this.EditSettingAreaVM.NotifyFromEditPagesViewModel;

            // Paper, media type, borderless, split-count and orientation edits made in the
            // settings area reach the model only through these handlers.
            this.EditSettingAreaVM.PageBorderlessChanged += this.BorderlessChanged;
            this.EditSettingAreaVM.MediaSizeChanged += this.MediaSizeChanged;
            this.EditSettingAreaVM.MediaTypeChanged += this.MediaTypeChanged;

            this.EditSettingAreaVM.PosterSplitRowCountChanged += this.PosterSplitRowCountChanged;
            this.EditSettingAreaVM.PosterSplitColumnCountChanged += this.PosterSplitColmunCountChanged;
            this.EditSettingAreaVM.PageOrientationChanged += this.PageOrientationChanged;
        }
        #endregion

        #region コマンド
        #region SelectAllObject
        /// <summary>
        /// 全体選択用ボタンを押した場合は、画像を全体選択する処理を実行する
        /// キーを押した場合は、SelectAllObjectKeyが行う
        /// </summary>
        public ICommand SelectAllObjectCommand {
            get {
                // The command is created on first access and then reused, and its can-execute
                // argument is null. The same lazy pattern is used for the move and arrow-key
                // commands below.
                if (this.selectAllObjectCommand == null) {
                    this.selectAllObjectCommand = new DelegateCommand(this.OnSelectAllPage, null);
                }
                return this.selectAllObjectCommand;
            }
        }
        #endregion
        #region タイマー

        #region 方向キー
        /// <summary>
        /// オブジェクトの移動時に実行する処理
        /// </summary>
        public ICommand ObjectMoveCommand {
            get {
                if (this.objectMoveCommand == null) {
                    // The command parameter must be a boxed Key. OnKeyDownObjectMove ignores any
                    // other parameter type.
                    this.objectMoveCommand = new DelegateCommand(this.OnKeyDownObjectMove, null);
                }

                return this.objectMoveCommand;
            }
        }

        /// <summary>
        /// 方向キーを押したときのコマンド
        /// </summary>
        public ICommand ArrowKeyDownCommand {
            get {
                if (this.arrowKeyDownCommand == null) {
                    // Key-down starts the acceleration timer and records where each selected image
                    // starts. It must be paired with ArrowKeyUpCommand, which records the end
                    // positions and commits the move.
                    this.arrowKeyDownCommand = new DelegateCommand(this.ArrowKeyDown, null);
                }

                return this.arrowKeyDownCommand;
            }
        }

        /// <summary>
        /// 方向キーを離したときのコマンド
        /// </summary>
        public ICommand ArrowKeyUpCommand {
            get {
                if (this.arrowKeyUpCommand == null) {
                    this.arrowKeyUpCommand = new DelegateCommand(this.ArrowKeyUp, null);
                }

                return this.arrowKeyUpCommand;
            }
        }
        #endregion

        #endregion
        #endregion

        /// <summary>
        /// リサイズ時に実行する処理
        /// </summary>
        public ResizeDescription ResizeDescription {
            get;
            private set;
        }

        /// <summary>
        /// リサイズの最大値
        /// </summary>
        public override double ResizeMax {
            // The poster-specific limits replace the base class values for the resize and trimming
            // length fields.
            get { return EditLimitationDefine.RESIZE_LENGTH_MAX_POSTER; }
        }

        public PosterCutSheetModel ModeModel { get; private set; }

        /// <summary>
        /// トリミング実行用プロパティ
        /// </summary>
        public TrimmingDescription TrimmingDescription {
            get;
            private set;
        }

        /// <summary>
        /// トリミングの最大値
        /// </summary>
        public override double TrimmingMax {
            get { return EditLimitationDefine.TRIMMING_LENGTH_MAX_POSTER; }
        }

        /// <summary>
        /// 物理ページのリストへのアクセサ
        /// </summary>
        public ObservableCollection<PhysicalPage> PhysicalPageCollection {
            // Reads through ModeModel on every access, so it always reflects the model's current
            // page list. It is only valid before Dispose sets ModeModel to null.
            get { return this.ModeModel.PhysicalPageCollection; }
        }

        /// <summary>
        /// ページ内の分割領域を表すオブジェクトのリスト
        /// </summary>
        public ObservableCollection<PageSegment> PageSegmentCollectionVM {
            get { return this.pageSegmentCollectionVM; }
            private set { this.pageSegmentCollectionVM = value; }
        }
        /// <summary>
        /// RulerWidthのアクセサ
        /// </summary>
        public override double RulerWidth {
            // The ruler spans exactly the print page, so ruler width and height change whenever
            // the print page size changes. OnPropertyChanged raises RulerWidth and RulerHeight
            // notifications by hand for those cases.
            get { return this.PrintPageWidth; }
        }
        /// <summary>
        /// RulerHeightのアクセサ
        /// </summary>
        public override double RulerHeight {
            get { return this.PrintPageHeight; }
        }

        /// <summary>
        /// プリンターのマージンを表示するかどうか
        /// </summary>
        public Visibility PrinterMarginVisible {
            get {
                // Margins are hidden whenever borderless printing is on, because the image then
                // runs to the paper edge.
                return this.MainModel.ModeModel.IsBorderless ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        /// <summary>
        /// プリンターのマージン
        /// </summary>
        public Thickness PrinterMargin {
            get {
                return this.ModeModel.PrinterMargin;
            }
        }

        /// <summary>
        /// 移動量
        /// </summary>
        public double ObjectMovingValue {
            get { return this.objectMovingValue; }
            set {
                // The setter raises a notification even when the value is unchanged. It is written
                // both from the UI thread by the key handlers and from the timer's Elapsed
                // handler.
                this.objectMovingValue = value;
                this.NotifyPropertyChanged(nameof(this.ObjectMovingValue));
            }
        }

        /// <summary>
        /// The read-only properties from here to BorderlessArea are pass-throughs to ModeModel.
        /// OnPropertyChanged reacts to their names when the base class reports that they changed.
        /// </summary>
        public int SplitRowCount {
            get {
                return this.ModeModel.SplitRowCount;
            }
        }

        public int SplitColumnCount {
            get {
                return this.ModeModel.SplitColumnCount;
            }
        }

        public double PrintPageWidth {
            get {
                return this.ModeModel.PrintPageWidth;
            }
        }

        public double PrintPageHeight {
            get {
                return this.ModeModel.PrintPageHeight;
            }
        }

        public bool UseGapQuantity {
            get {
                return this.ModeModel.UseGapQuantity;
            }
        }

        public double PixelGapQuantity {
            get {
                return this.ModeModel.PixelGapQuantity;
            }
        }

        public double PixelGlueWidth {
            get {
                return this.ModeModel.PixelGlueWidth;
            }
        }

        public double PixelCutWidth {
            get {
                return this.ModeModel.PixelCutWidth;
            }
        }

        public bool IsBorderless {
            get {
                return this.ModeModel.IsBorderless;
            }
        }

        public Size BorderlessArea {
            get {
                return this.ModeModel.BorderlessArea;
            }
        }

        /// <summary>
        /// ページ外はみ出し部分の表示/非表示Visibility
        /// </summary>
        public Visibility BorderlessAreaVisibility {
            get {
                // The overflow area outside the page is only shown when borderless printing is on
                // and at least one image is selected. Changes to the selection and to IsBorderless
                // both re-raise this property.
                if (this.SelectedImageInfoCollection.Count > 0 && this.IsBorderless) {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// コンシューマから送られてきたビューのスケール率
        /// </summary>
        public override double ViewScaleForConsumerFromFLP {
            // Always 1, so this page applies no consumer-supplied scale factor.
            get { return 1; }
        }
        #region public関数
        /// <summary>
        /// 指定したimageInfoに対するドラッグ実行判定処理
        /// ドラッグ実行対象ならtrueを返す
        /// </summary>
        /// <param name="pageRect">ページの論理矩形</param>
        /// <param name="adornerRect">姿勢制御の論理矩形</param>
        /// <param name="mousePos">マウスの座標</param>
        /// <returns>ドラッグ実行判定</returns>
        public override bool IsIntersect(Rect pageRect, Rect adornerRect, Point mousePos) {
            return base.IsIntersect(pageRect, adornerRect, mousePos);
        }
        /// <summary>
        /// 表示サイズを変更する処理
        /// </summary>
        /// <param name="selectedValue">選択された表示サイズのEnumの値</param>
        public override void ViewScalingExec(ViewScalingTypes selectedValue) {
            // After the base class applies the new scaling type, the scrollable area is recomputed
            // on the assumption that there is no vertical scroll bar.
            base.ViewScalingExec(selectedValue);
            this.SetScrollableAreaWidth(false);
        }
        /// <summary>
        /// 戻るボタンを押して画面遷移する前の準備用処理
        /// </summary>
        public override void OnPreparationBackPage() {
            // Lets the model prepare for the return to layout selection first. It then drops any
            // project or history information loaded for this session, according to how the page
            // was entered. The transition mode is reset so the next entry starts fresh, and the
            // mode-specific settings are reset last.
            this.ModeModel.OnPreparationNavigateLayoutSelectPage();

            if (this.MainModel.TransitionMode == TransitionMode.Project) {
                this.MainModel.ClearProjectInfo();
            }

            if (this.MainModel.TransitionMode == TransitionMode.History) {
                this.MainModel.ClearHistoryInfo();
            }

            this.MainModel.TransitionMode = TransitionMode.Normal;

            this.MainModel.ConfigManagement.ALMSettingInfo.ResetModeSetting();
        }
        /// <summary>
        /// ページ遷移の準備用処理
        /// </summary>
        public override void OnPreparationNavigatePage() {
            // Navigation preparation is skipped while a drag or resize is still in progress, or
            // once the model is gone. Otherwise the tracked UI elements are released before the
            // model prepares the print-setting page.
            if (this.MainModel == null || this.MainModel.ModeModel == null || this.IsResizeProcessing || this.IsDragProcessing) {
                return;
            }

            this.UIElementManageList.Clear();

            this.ModeModel.OnPreparationNavigatePrintSettingPage();
        }

        /// <summary>
        /// 指定したimageInfoの印刷ページ内の論理矩形を取得する
        /// </summary>
        /// <param name="imageInfo">対象のImageInfo</param>
        /// <returns>印刷ページ内の論理矩形</returns>
        public override Rect GetLogicalPageRect(ImageInfo imageInfo) {
            // With no physical pages there is nothing to measure, so an empty Rect is returned.
            if (this.PhysicalPageCollection.Count == 0) {
                return new Rect();
            }

            // Despite the Max names, LeftMax and TopMax keep the smallest edge and RightMax and
            // BottomMax keep the largest. Together they form the bounding box of the first element
            // on every physical page.
            double? LeftMax = null;
            double? TopMax = null;
            double? RightMax = null;
            double? BottomMax = null;
            foreach (var physicalPage in this.PhysicalPageCollection) {
                var object1 = physicalPage.PageElementCollection.FirstOrDefault();
                //EditPagesViewModel.GetLogicalPageRectメソッドで、
                //画像自体の座標のみを計算対象に入れたくなかったので、
                //画像が入ってるImageContainerの座標も足して計算に入れます
                var objectLeft = physicalPage.Left + object1.Left;
                var objectTop = physicalPage.Top + object1.Top;

                // Example: pages at Left 0 and 100 whose first elements sit at Left 10 with
                // OrgWidth 90 give lefts 10 and 110 and rights 100 and 200. The result is a width
                // of 200 - 10 = 190.
                var objectRight = objectLeft + object1.OrgWidth;
                var objectBottom = objectTop + object1.OrgHeight;

                LeftMax = !LeftMax.HasValue ? objectLeft : Math.Min(LeftMax.Value, objectLeft);
                TopMax = !TopMax.HasValue ? objectTop : Math.Min(TopMax.Value, objectTop);
                RightMax = !RightMax.HasValue ? objectRight : Math.Max(RightMax.Value, objectRight);
                BottomMax = !BottomMax.HasValue ? objectBottom : Math.Max(BottomMax.Value, objectBottom);
            }

            var width = RightMax.Value - LeftMax.Value;
            var height = BottomMax.Value - TopMax.Value;

            // Only the size is meaningful. The rectangle is always placed at 0,0, whatever the
            // minimum left and top were.
            return new Rect(0, 0, width, height);
        }
        #endregion
        #region ページ遷移関係
        /// <summary>
        /// The order matters. The page is navigated to, the handler on the model's selection
        /// collection is attached (Dispose removes it), the start-page state is reset, the scroll
        /// area is reset and the Overall scaling type is chosen. The status bar and ruler are then
        /// refreshed before base loading completes. Centring and the total-size text come last, so
        /// they use the content and viewport sizes left by base.OnPageLoaded.
        /// </summary>
        internal override void OnPageLoaded(object param) {
            this.OnNavigatePage();

            this.ModeModel.SelectedImageInfoCollection.CollectionChanged += this.OnSelectedImageInfoCollectionChanged;

            this.MainModel.StartPage = StartPage.Continue;
            this.MainModel.InputPageNum = 0;

            this.ResetScrollableAreaWidth(true);
            this.CurrentScalingType = ViewScalingTypes.Overall;

            this.UpdateStatusBar();

            this.NotifyPropertyChanged(nameof(RulerHeight));

            base.OnPageLoaded(param);

            this.CorrectScrollViewerOffset();
            UpdateSize();
        }
        #endregion

        #region ビューサイズ関係
        /// <summary>
        /// 全体表示倍率を算出する処理
        /// </summary>
        /// <param name="targetCollection">対象のILayerInfoのリスト</param>
        /// <returns>全体表示倍率</returns>
        internal override double CalcOverallScalingRate(IList targetCollection) {
            // Returns 0 when the collection holds no operation info. Otherwise it returns the
            // smaller of the height-fit and width-fit rates, each computed as if the other axis's
            // scroll bar were shown. Example: a preview width less margins of 760 over RulerWidth
            // 1520 gives 0.5, and a height of 560 over RulerHeight 700 gives 0.8, so the overall
            // rate is 0.5.
            var imageInfo = targetCollection.Cast<IOperationInfo>().FirstOrDefault();
            if (imageInfo == null) {
                return 0;
            }

            var heightScalingRate = this.CalcHeightScalingRate(true);
            var widthScalingRate = this.CalcWidthScalingRate(true);

            return Math.Min(heightScalingRate, widthScalingRate);
        }

        /// <summary>
        /// 幅全体表示倍率を算出する処理
        /// </summary>
        /// <param name="targetCollection">対象のILayerInfoのリスト</param>
        /// <returns>幅全体表示倍率</returns>
        internal override double CalcFitWidthScalingRate(IList targetCollection) {
            var imageInfo = targetCollection.Cast<IOperationInfo>().FirstOrDefault();
            if (imageInfo == null) {
                return 0;
            }

            // Fit-to-width ignores height and uses the width-based rate alone, assuming a vertical
            // scroll bar.
            return this.CalcWidthScalingRate(true);
        }
        #endregion
        #region プロパティ変更時のイベントハンドラ
        /// <summary>
        /// プロパティ変更要求を受けて変更を通知させる処理
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="e">イベントハンドラ</param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // The base class handles each change first. Only the names listed below trigger extra
            // poster-specific refreshes, and any other name is ignored here.
            base.OnPropertyChanged(sender, e);
            switch (e.PropertyName) {
                case nameof(PixelGapQuantity):
                    // A change to the gap or glue width changes the overall poster extent. The
                    // view is re-scaled with the current scaling type, re-centred, and the
                    // total-size text is rebuilt.
                    this.ViewScalingExec(this.CurrentScalingType);
                    this.CorrectScrollViewerOffset();
                    this.UpdateSize();
                    break;
                case nameof(PixelGlueWidth):
                    this.ViewScalingExec(this.CurrentScalingType);
                    this.CorrectScrollViewerOffset();
                    this.UpdateSize();
                    break;
                case nameof(ViewSizeUnit):
                    // A unit change only alters how the total size is shown, not the geometry.
                    this.UpdateSize();
                    break;
                case nameof(SplitColumnCount):
                case nameof(SplitRowCount):
                    // A split-count change re-scales and updates the total size but does not
                    // re-centre the scroll position.
                    this.ViewScalingExec(this.CurrentScalingType);
                    this.UpdateSize();
                    break;
                case nameof(PrintPageWidth):
                    // The page segments are rebuilt only when the print page width changes.
                    // Height-only changes just refresh the ruler and the total size.
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.UpdatePageSegmentCollectionVM();
                    this.ViewScalingExec(this.CurrentScalingType);
                    this.UpdateSize();
                    break;
                case nameof(PrintPageHeight):
                    this.NotifyPropertyChanged(nameof(RulerHeight));
                    this.UpdateSize();
                    break;
                case nameof(this.PhysicalPageCollection):
                    // When the model replaces its page list, the list, both ruler extents and the
                    // status bar are all refreshed.
                    this.NotifyPropertyChanged(nameof(PhysicalPageCollection));
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));
                    this.UpdateStatusBar();
                    break;
                case "MEDIA_SIZE_CHANGE":
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case "PAGE_ORIENTATION_CHANGE":
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case nameof(IsBorderless):
                    // Turning borderless on or off flips both the overflow-area visibility and the
                    // margin visibility.
                    this.NotifyPropertyChanged(nameof(BorderlessAreaVisibility));
                    this.NotifyPropertyChanged(nameof(PrinterMarginVisible));
                    break;
                case nameof(PrinterMargin):
                    this.NotifyPropertyChanged(nameof(PrinterMargin));
                    break;
                case nameof(BorderlessArea):
                    this.NotifyPropertyChanged(nameof(BorderlessArea));
                    break;
            }
        }

        /// <summary>
        /// ビュー拡大率が変更されたときに呼ばれ、プロパティの更新状態及びスクロール領域の幅をリセットする処理
        /// </summary>
        protected override void OnViewScalingRateChanged() {
            // The horizontal overflow widths are zeroed before the scroll area is recomputed, so
            // the previous scale's overflow does not carry over. FitWidth and Overall are laid out
            // on the assumption that a vertical scroll bar is present.
            base.OnViewScalingRateChanged();

            this.LeftProtrudingWidth = 0;
            this.RightProtrudingWidth = 0;

            bool isDisplayScrollBarY = false;
            if (this.CurrentScalingType == ViewScalingTypes.FitWidth || this.CurrentScalingType == ViewScalingTypes.Overall) {
                isDisplayScrollBarY = true;
            }

            this.SetScrollableAreaWidth(isDisplayScrollBarY);
        }
        #endregion
        #region リソース解放処理
        /// <summary>
        /// リソースを破棄する
        /// </summary>
        /// <param name="disposing">IDisposable.Disposeメソッド以外から呼び出された時はfalseが入る</param>
        protected override void Dispose(bool disposing) {
            // Repeated calls return early through the Disposed flag. With disposing true, the
            // timer is disposed first so no further Elapsed calls arrive, and every handler the
            // constructor attached is detached. The selection handler is removed before ModeModel
            // is cleared, because removing it needs ModeModel. The base class is disposed last in
            // both cases.
            if (this.Disposed) {
                return;
            }

            if (disposing) {
                this.arrowKeyDownTimer.Dispose();

                this.ToolBarVM.UndoClicked -= this.UndoClicked;
                this.ToolBarVM.RedoClicked -= this.RedoClicked;
                this.ToolBarVM.TrimmingClicked -= this.OnTrimming;

                this.ToolBarVM.MarginCutClicked -= this.MarginCutClicked;

                this.ToolBarVM.OnViewScaleUpByButton -= this.OnViewScaleUpByButton;
                this.ToolBarVM.OnViewScaleDownByButton -= this.OnViewScaleDownByButton;

                this.ToolBarVM.InscribedClicked -= this.InscribedClicked;
                this.ToolBarVM.CircumscribedClicked -= this.CircumscribedClicked;
                this.ToolBarVM.ObjectSelectedClicked -= this.ObjectSelectedClicked;

                this.DragStartDescription.DragStart -= this.OnDragStart;
                this.DragStartDescription = null;

                this.DragAcceptDescription.DragAccept -= this.OnDragAccept;
                this.DragAcceptDescription = null;

                this.ResizeDescription.Resizing -= this.OnResizing;
                this.ResizeDescription = null;

                this.TrimmingDescription.OnTrimming -= this.OnTrimmingExcue;
                this.TrimmingDescription.OnCancel -= this.OnTrimmingCancel;
                this.TrimmingDescription = null;

                this.EditSettingAreaVM.PageBorderlessChanged -= this.BorderlessChanged;
                this.EditSettingAreaVM.PosterSplitRowCountChanged -= this.PosterSplitRowCountChanged;
                this.EditSettingAreaVM.PosterSplitColumnCountChanged -= this.PosterSplitColmunCountChanged;
                this.EditSettingAreaVM.PageOrientationChanged -= this.PageOrientationChanged;

                this.EditSettingAreaVM.MediaSizeChanged -= this.MediaSizeChanged;
                this.EditSettingAreaVM.MediaTypeChanged -= this.MediaTypeChanged;

                // Placement and view-line buttons are disabled so that they do not stay active
                // after this page goes away.
                this.ToolBarVM.PlaceIsEnabled = false;
                this.ToolBarVM.ViewLineIsEnabled = false;

                this.ModeModel.SelectedImageInfoCollection.CollectionChanged -= this.OnSelectedImageInfoCollectionChanged;

                this.PropertyChanged -= this.EditSettingAreaVM.NotifyFromEditPagesViewModel;

                this.ModeModel = null;
            }

            base.Dispose(disposing);
        }
        #endregion
        #region プロテクト・プライベート
        /// <summary>
        /// 横方向にはみ出た表示幅を設定する
        /// </summary>
        protected override void SetAllProtrudingWidth() {
            // Measures, in unscaled page units, how far the images on the first logical page reach
            // beyond the left and right grid areas. A margin is added, the result is floored, and
            // negative results are clamped to 0. Example: LeftGridAreaWidth 50, leftmost image
            // Left -120 and page Left 10 give -(50 - 120 + 10) = 60 before the margin is added.
            var printPage = this.PrintPageCollection.FirstOrDefault();
            if (printPage == null || printPage.PhysicalPageCollection == null || !printPage.PhysicalPageCollection.Any()) {
                return;
            }

            var logicalPage = printPage.PhysicalPageCollection.First().PageElementCollection.First() as LogicalPage;
            if (logicalPage == null || logicalPage.ObjectCollection.Count == 0) {
                return;
            }

            var images = logicalPage.ObjectCollection.Where((oc) => oc is ImageInfo).Select((oc) => (ImageInfo)oc);
            var imageLeftMax = images.Min((ii) => ii.Left);
            var imageRightMax = images.Max((ii) => ii.Left + ii.Width);
            double protrudingLeftWidth = -(this.LeftGridAreaWidth + imageLeftMax + logicalPage.Left);
            double protrudingRightWidth = imageRightMax + logicalPage.Left - this.PrintPageWidth - this.RightGridAreaWidth;

            // The left margin is min(M, M/rate), where M is SCROLLABLE_AREA_MAGIN. At rates of 1
            // or more it shrinks to M/rate, and below 1 it stays M. The right side uses min(2M,
            // M/rate), so at rate 0.25 it becomes 2M rather than 4M.
            protrudingLeftWidth += Math.Min(PageLayoutDefine.SCROLLABLE_AREA_MAGIN, PageLayoutDefine.SCROLLABLE_AREA_MAGIN / this.ViewScalingRate);
            protrudingRightWidth += Math.Min(PageLayoutDefine.SCROLLABLE_AREA_MAGIN * 2, PageLayoutDefine.SCROLLABLE_AREA_MAGIN / this.ViewScalingRate);

            protrudingLeftWidth = Math.Floor(protrudingLeftWidth);
            protrudingRightWidth = Math.Floor(protrudingRightWidth);

            this.LeftProtrudingWidth = protrudingLeftWidth > 0 ? protrudingLeftWidth : 0;
            this.RightProtrudingWidth = protrudingRightWidth > 0 ? protrudingRightWidth : 0;
        }

        /// <summary>
        /// 縦方向にはみ出た表示幅を設定する
        /// </summary>
        protected override void SetAllProtrudingHeight() {
            // Applies the same calculation to the vertical direction, using image tops and
            // bottoms, the top and bottom grid areas and PrintPageHeight.
            var printPage = this.PrintPageCollection.FirstOrDefault();
            if (printPage == null || printPage.PhysicalPageCollection == null || !printPage.PhysicalPageCollection.Any()) {
                return;
            }

            var logicalPage = printPage.PhysicalPageCollection.First().PageElementCollection.First() as LogicalPage;
            if (logicalPage == null || logicalPage.ObjectCollection.Count == 0) {
                return;
            }

            var images = logicalPage.ObjectCollection.Where((oc) => oc is ImageInfo).Select((oc) => (ImageInfo)oc);
            var imageTopMax = images.Min((ii) => ii.Top);
            var imageBottomMax = images.Max((ii) => ii.Top + ii.Height);
            double protrudingTopHight = -(this.TopGridAreaHeight + imageTopMax + logicalPage.Top);
            double protrudingBottomHight = imageBottomMax + logicalPage.Top - this.PrintPageHeight - this.BottomGridAreaHeight;

            protrudingTopHight += Math.Min(PageLayoutDefine.SCROLLABLE_AREA_MAGIN, PageLayoutDefine.SCROLLABLE_AREA_MAGIN / this.ViewScalingRate);
            protrudingBottomHight += Math.Min(PageLayoutDefine.SCROLLABLE_AREA_MAGIN * 2, PageLayoutDefine.SCROLLABLE_AREA_MAGIN / this.ViewScalingRate);

            protrudingTopHight = Math.Floor(protrudingTopHight);
            protrudingBottomHight = Math.Floor(protrudingBottomHight);

            this.TopProtrudingHeight = protrudingTopHight > 0 ? protrudingTopHight : 0;
            this.BottomProtrudingHeight = protrudingBottomHight > 0 ? protrudingBottomHight : 0;
        }

        /// <summary>
        /// ScrollViewerのコンテンツのサイズを補正する
        /// </summary>
        protected override void CorrectScrollViewerContentSize() {
            // The content size is the base page size plus the overflow on both sides, converted to
            // screen units by ViewScalingRate. The sizes are left unchanged if either result is
            // infinite, NaN, or below FIX_CONTENT_SIZE_VALUE.
            var scrollViewerContentHeight = this.CalcScrollViewerContentHeight();

            var scrollViewerContentWidth = this.CalcScrollViewerContentWidth();

            var calcedScrollViewerContentWidth = Math.Max(
                scrollViewerContentWidth + ((this.LeftProtrudingWidth + this.RightProtrudingWidth) * this.ViewScalingRate), 0);

            var calcedScrollViewerContentHeight = Math.Max(
                scrollViewerContentHeight + ((this.TopProtrudingHeight + this.BottomProtrudingHeight) * this.ViewScalingRate), 0);

            //DoubleExtensions.SafeEqualsだと例外が発生する
            if (Double.IsInfinity(calcedScrollViewerContentWidth) || Double.IsNaN(calcedScrollViewerContentWidth)
                || calcedScrollViewerContentWidth.SafeLessThan(PageLayoutDefine.FIX_CONTENT_SIZE_VALUE)
                || Double.IsInfinity(calcedScrollViewerContentHeight) || Double.IsNaN(calcedScrollViewerContentHeight)
                || calcedScrollViewerContentHeight.SafeLessThan(PageLayoutDefine.FIX_CONTENT_SIZE_VALUE)) {
                return;
            }

            // Predicts from the outer ScrollViewer size whether each scroll bar should be shown.
            // Each prediction is then compared with the bar's current state.
            var isDisplayScrollBarX = this.ScrollViewerSize.Width < calcedScrollViewerContentWidth;
            var isDisplayScrollBarY = this.ScrollViewerSize.Height < calcedScrollViewerContentHeight;

            //スクロールバー表示崩れ対応
            var isContentWidthCorrected = false;
            // When the vertical bar is about to appear or disappear and the content still fits
            // horizontally, the width is adjusted by one scroll-bar size to offset the width the
            // bar takes or frees. If adding the width back would itself flip the horizontal bar
            // while the height still fits, the adjustment is undone. At most one axis is corrected
            // per call.
            if (isDisplayScrollBarY != this.IsDisplayScrollBar.YDirValue) {
                if (calcedScrollViewerContentWidth <= this.ScrollViewerSize.Width) {
                    if (isDisplayScrollBarY) {
                        calcedScrollViewerContentWidth -= PageLayoutDefine.SCROLL_BAR_SIZE;
                    } else {
                        calcedScrollViewerContentWidth += PageLayoutDefine.SCROLL_BAR_SIZE;
                        if (this.ScrollViewerSize.Width < calcedScrollViewerContentWidth != this.IsDisplayScrollBar.XDirValue &&
                            calcedScrollViewerContentHeight <= this.ScrollViewerSize.Height) {
                            calcedScrollViewerContentWidth -= PageLayoutDefine.SCROLL_BAR_SIZE;
                        }
                    }
                    isContentWidthCorrected = true;
                }
            }

            // The same correction is applied to the height, but only when the width was not
            // already corrected in this call.
            if (!isContentWidthCorrected && isDisplayScrollBarX != this.IsDisplayScrollBar.XDirValue) {
                if (calcedScrollViewerContentHeight <= this.ScrollViewerSize.Height) {
                    if (isDisplayScrollBarX) {
                        calcedScrollViewerContentHeight -= PageLayoutDefine.SCROLL_BAR_SIZE;
                    } else {
                        calcedScrollViewerContentHeight += PageLayoutDefine.SCROLL_BAR_SIZE;
                    }
                }
            }

            // The predictions are recomputed against the viewport, which excludes visible bars.
            // The longer axis is handled first. On an axis without a scroll bar, the content
            // shrinks by FIX_CONTENT_SIZE_VALUE, and if it then falls below the scaled
            // page-plus-grid size, that side's grid area is reduced. Only one grid area shrinks
            // per call.
            isDisplayScrollBarX = this.ScrollViewerViewportSize.Width < calcedScrollViewerContentWidth;
            isDisplayScrollBarY = this.ScrollViewerViewportSize.Height < calcedScrollViewerContentHeight;
            if (calcedScrollViewerContentWidth >= calcedScrollViewerContentHeight) {
                var isGridAreaHasChanged = false;
                var parameterWidth = (this.RulerWidth + this.LeftGridAreaWidth + this.RightGridAreaWidth) * this.ViewScalingRate;
                if (!isDisplayScrollBarX) {
                    calcedScrollViewerContentWidth -= PageLayoutDefine.FIX_CONTENT_SIZE_VALUE;

                    if (calcedScrollViewerContentWidth < parameterWidth) {
                        this.RightGridAreaWidth =
                            Math.Floor(this.RightGridAreaWidth - PageLayoutDefine.FIX_CONTENT_SIZE_VALUE / this.ViewScalingRate);

                        isGridAreaHasChanged = true;
                    }
                }

                var parameterHight = (this.RulerHeight + this.TopGridAreaHeight + this.BottomGridAreaHeight) * this.ViewScalingRate;
                if (!isDisplayScrollBarY) {
                    calcedScrollViewerContentHeight -= PageLayoutDefine.FIX_CONTENT_SIZE_VALUE;

                    if (calcedScrollViewerContentHeight < parameterHight && !isGridAreaHasChanged) {
                        this.BottomGridAreaHeight =
                            Math.Floor(this.BottomGridAreaHeight - PageLayoutDefine.FIX_CONTENT_SIZE_VALUE / this.ViewScalingRate);
                    }
                }
            } else {
                var isGridAreaHasChanged = false;
                var parameterHight = (this.RulerHeight + this.TopGridAreaHeight + this.BottomGridAreaHeight) * this.ViewScalingRate;
                if (!isDisplayScrollBarY) {
                    calcedScrollViewerContentHeight -= PageLayoutDefine.FIX_CONTENT_SIZE_VALUE;

                    if (calcedScrollViewerContentHeight < parameterHight) {
                        this.BottomGridAreaHeight =
                            Math.Floor(this.BottomGridAreaHeight - PageLayoutDefine.FIX_CONTENT_SIZE_VALUE / this.ViewScalingRate);

                        isGridAreaHasChanged = true;
                    }
                }

                var parameterWidth = (this.RulerWidth + this.LeftGridAreaWidth + this.RightGridAreaWidth) * this.ViewScalingRate;
                if (!isDisplayScrollBarX) {
                    calcedScrollViewerContentWidth -= PageLayoutDefine.FIX_CONTENT_SIZE_VALUE;

                    if (calcedScrollViewerContentWidth < parameterWidth && !isGridAreaHasChanged) {
                        this.RightGridAreaWidth =
                            Math.Floor(this.RightGridAreaWidth - PageLayoutDefine.FIX_CONTENT_SIZE_VALUE / this.ViewScalingRate);
                    }
                }
            }

            // Both dimensions are floored so the ScrollViewer receives whole-pixel content sizes.
            this.ScrollViewerContentSize = new Size(Math.Floor(calcedScrollViewerContentWidth), Math.Floor(calcedScrollViewerContentHeight));
        }

        /// <summary>
        /// ScrollViewerのコンテンツの縦の長さを算出する
        /// </summary>
        /// <returns>ScrollViewerのコンテンツの縦の長さ</returns>
        protected override double CalcScrollViewerContentHeight() {
            // Example: RulerHeight 1000 at rate 0.5 plus vertical margins of 40 gives 540. If the
            // preview area is 600 high, the content grows to 600, so it never ends up smaller than
            // the visible area.
            var scrollViewerContentHeight = this.RulerHeight * this.ViewScalingRate;

            scrollViewerContentHeight += PageLayoutDefine.EDIT_PAGE_MARGIN.SumVerticalThickness();

            var previewAreaHight = this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Height, this.IsDisplayScrollBar.XDirValue);
            if (scrollViewerContentHeight < previewAreaHight) {
                scrollViewerContentHeight = previewAreaHight;
            }

            return scrollViewerContentHeight;
        }

        /// <summary>
        /// ScrollViewerのコンテンツの横の長さを算出する
        /// </summary>
        /// <returns>ScrollViewerのコンテンツの横の長さ</returns>
        protected override double CalcScrollViewerContentWidth() {
            // Applies the same rule horizontally. The preview width depends on whether the
            // vertical bar is shown.
            var scrollViewerContentWidth = this.RulerWidth * this.ViewScalingRate;

            scrollViewerContentWidth += PageLayoutDefine.EDIT_PAGE_MARGIN.SumHorizontalThickness();

            var previewAreaWidth = this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Width, this.IsDisplayScrollBar.YDirValue);
            if (scrollViewerContentWidth < previewAreaWidth) {
                scrollViewerContentWidth = previewAreaWidth;
            }

            return scrollViewerContentWidth;
        }
        /// <summary>
        /// ScrollViewerのオフセットを調整する
        /// </summary>
        protected override void CorrectScrollViewerOffset() {
            // Centres the viewport on the content. Example: content width 1200 and viewport 800
            // give an offset of 200. Content narrower than the viewport gives a negative value,
            // which is clamped to 0.
            var x = (this.ScrollViewerContentSize.Width / 2) - (this.ScrollViewerViewportSize.Width / 2);
            var y = (this.ScrollViewerContentSize.Height / 2) - (this.ScrollViewerViewportSize.Height / 2);

            this.ScrollViewerOffset = new Point {
                X = Math.Max(x, 0),
                Y = Math.Max(y, 0)
            };
        }

        /// <summary>
        /// ビュー拡大率が変更された際にスクロール領域の幅を変更する内容
        /// </summary>
        /// <param name="oldScalingRate">変更前の拡大率</param>
        /// <param name="newScalingRate">変更後の拡大率</param>
        protected override void SetScrollViewerOffsetFromViewScaling(double oldScalingRate, double newScalingRate) {
            // Nothing is done until the page has loaded and all four sizes are non-zero. Otherwise
            // a division and a centre offset would be computed from an empty layout.
            if (this.ScrollViewerContentSize.Width.SafeEquals(0)
                || this.ScrollViewerContentSize.Height.SafeEquals(0)
                || this.ScrollViewerViewportSize.Width.SafeEquals(0)
                || this.ScrollViewerViewportSize.Height.SafeEquals(0)
                || !this.IsPageLoaded) {
                return;
            }

            // Keeps the point at the viewport centre fixed across a zoom. Example: offset 100,
            // viewport 400, zoom from 1 to 2 gives (100 + 200) × 2 - 200 = 400. An offset of
            // exactly 0 is treated as not yet scrolled, and the view is centred instead. An axis
            // whose content fits gets offset 0.
            double x = 0;
            if (this.ScrollViewerContentSize.Width.SafeMoreThan(this.ScrollViewerViewportSize.Width)) {
                if (this.ScrollViewerOffset.X.SafeEquals(0)) {
                    x = (this.ScrollViewerContentSize.Width / 2) - (this.ScrollViewerViewportSize.Width / 2);
                } else {
                    x = (this.ScrollViewerOffset.X + (this.ScrollViewerViewportSize.Width / 2)) * (newScalingRate / oldScalingRate) - (this.ScrollViewerViewportSize.Width / 2);
                }
            }

            double y = 0;
            if (this.ScrollViewerContentSize.Height.SafeMoreThan(this.ScrollViewerViewportSize.Height)) {
                if (this.ScrollViewerOffset.Y.SafeEquals(0)) {
                    y = (this.ScrollViewerContentSize.Height / 2) - (this.ScrollViewerViewportSize.Height / 2);
                } else {
                    y = (this.ScrollViewerOffset.Y + (this.ScrollViewerViewportSize.Height / 2)) * (newScalingRate / oldScalingRate) - (this.ScrollViewerViewportSize.Height / 2);
                }
            }

            this.ScrollViewerOffset = new Point {
                X = x,
                Y = y
            };
        }
        #endregion
        #region イベントハンドラ
        #region OnSelectAllPage
        /// <summary>
        /// 全体選択したときの処理
        /// </summary>
        /// <param name="param">パラメータ</param>
        private void OnSelectAllPage(object param) {
            // Select-all is ignored during a drag, resize or trimming. The layout wait runs inside
            // the using block, so the wait cursor stays until the selection has been redrawn.
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode) {
                return;
            }

            using (new WaitCursor()) {
                this.ModeModel.SelectAllObject();

                WindowUtility.WaitForUpdateLayout();
            }
        }
        #endregion
        #region オブジェクト移動用
        #region OnObjectMove
        /// <summary>
        /// イメージ移動キー操作用処理を実行する
        /// </summary>
        /// <param name="param">パラメータ</param>
        private void OnKeyDownObjectMove(object param) {
            // Moves the selection by the current step, ObjectMovingValue, using the model method
            // chosen for the key. The scroll area is only recomputed when the move method returns
            // true.
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode) {
                return;
            }

            if (!(param is Key)) {
                return;
            }

            var targetDelegate = this.GetMoveObjectDelegate((Key)param);
            if (targetDelegate(this.ObjectMovingValue)) {
                this.SetScrollableAreaWidth(false);
            }
        }
        #endregion
        #endregion
        #region ArrowKeyDown
        /// <summary>
        /// Resets the step to the minimum and starts the acceleration timer. The start position of
        /// every selected image is stored in the model so that ArrowKeyUp can record end positions
        /// in the same order.
        /// </summary>
        private void ArrowKeyDown(object param) {
            if (this.IsTrimmingMode || this.IsDragProcessing || this.IsResizeProcessing) {
                return;
            }

            this.arrowKeyDownTimer.Start();
            this.ObjectMovingValue = EditLimitationDefine.OBJECT_MOVE_AMOUNT_MIN;

            foreach (var imageInfo in this.SelectedImageInfoCollection) {
                this.ModeModel.HoldImageKeyMoveSource(imageInfo);
            }
        }
        #endregion
        #region OnElapsedTimer
        private void OnElapsedTimer(object sender, ElapsedEventArgs e) {
            // The tick is handled on the UI thread; a tick arriving after the timer was stopped is
            // ignored.
            if (!Application.Current.Dispatcher.CheckAccess()) {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => this.OnElapsedTimer(sender, e)));
                return;
            }

            if (!this.arrowKeyDownTimer.Enabled) {
                return;
            }

            // The first tick replaces the minimum step with OBJECT_MOVE_AMOUNT_OFFSET, and each
            // later tick adds another OFFSET, so after n ticks the step is n × OFFSET. The timer
            // stops once the step reaches or passes OBJECT_MOVE_AMOUNT_MAX. Because the check
            // follows the addition, the final step can exceed MAX by less than one OFFSET.
            if (this.ObjectMovingValue == EditLimitationDefine.OBJECT_MOVE_AMOUNT_MIN) {
                this.ObjectMovingValue = EditLimitationDefine.OBJECT_MOVE_AMOUNT_OFFSET;
            } else {
                this.ObjectMovingValue += EditLimitationDefine.OBJECT_MOVE_AMOUNT_OFFSET;
            }

            if (this.ObjectMovingValue >= EditLimitationDefine.OBJECT_MOVE_AMOUNT_MAX) {
                this.arrowKeyDownTimer.Stop();
            }
        }
        #endregion
        #region ArrowKeyUp
        private void ArrowKeyUp(object param) {
            if (this.IsTrimmingMode || this.IsDragProcessing || this.IsResizeProcessing) {
                return;
            }

            // Stops the acceleration and records each selected image's end position by its index
            // in the selection, matching the order used in ArrowKeyDown. The model then commits
            // the whole key move, and the step returns to the minimum for the next press.
            this.arrowKeyDownTimer.Stop();

            foreach (var imageInfo in this.SelectedImageInfoCollection) {
                var index = this.SelectedImageInfoCollection.IndexOf(imageInfo);
                this.ModeModel.HoldImageKeyMoveDestination(index);
            }

            this.ModeModel.ArrowKeyUp();

            this.ObjectMovingValue = EditLimitationDefine.OBJECT_MOVE_AMOUNT_MIN;
        }
        #endregion
        #region OnDragStart
        /// <summary>
        /// ドラッグ操作でページ内イメージ一覧のアイテムが移動したときの処理
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="args">イベントハンドラ</param>
        private void OnDragStart(object sender, DragStartEventArgs e) {
            if (this.IsTrimmingMode) {
                return;
            }

            // Only a collection of ImageInfo starts a drag. The previous source list is cleared,
            // and each image is stored with the start point in collection order. OnDragAccept
            // pairs destinations with sources by that same index.
            if (e.DragItem is ObservableCollection<ImageInfo>) {
                var imageInfoCollection = (ObservableCollection<ImageInfo>)e.DragItem;
                this.ModeModel.DragDropSourceList.Clear();

                foreach (var imageInfo in imageInfoCollection) {
                    this.ModeModel.HoldImageMoveSource(imageInfo, e.DragStartPos);
                }
            }
        }
        #endregion
        #region OnDragAccept
        /// <summary>
        /// ドラッグ操作を受け入れたときの処理
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="args">イベントハンドラ</param>
        private void OnDragAccept(object sender, DragAcceptEventArgs e) {
            if (this.IsTrimmingMode) {
                return;
            }

            // A drop is accepted only when the destination list has as many items as there are
            // drag sources.
            if (e.DragDstItem is IList && ((IList)e.DragDstItem).Count == this.ModeModel.DragDropSourceList.Count) {
                foreach (MoveTargetSource moveTargetSource in this.ModeModel.DragDropSourceList) {
                    // The screen-space movement is divided by the zoom to get page units. Example:
                    // Left 100, start X 300, drop X 500 at rate 2 gives 100 + 200 / 2 = 200. If
                    // any image would land outside the print page, the drop is abandoned before
                    // any destination is recorded.
                    Point dragOjectPos = new Point {
                        X = moveTargetSource.SrcElement.Left + (e.DragAcceptPos.X - moveTargetSource.BeginPos.X) / this.ViewScalingRate,
                        Y = moveTargetSource.SrcElement.Top + (e.DragAcceptPos.Y - moveTargetSource.BeginPos.Y) / this.ViewScalingRate,
                    };

                    if (this.ModeModel.IsObjectOutPrintPage((moveTargetSource.SrcElement as ImageInfo), dragOjectPos)) {
                        return;
                    }
                }

                // Destination i is paired with source i. Move then turns the stored start and end
                // positions into the actual repositioning.
                var dragDstList = (IList)e.DragDstItem;
                for (int i = 0; i < this.ModeModel.DragDropSourceList.Count; i++) {
                    this.ModeModel.HoldImageMoveDestination((IPageElementContainer)dragDstList[i], e.DragAcceptPos, i);
                }

                //ドラッグ開始と終了の位置の差分で詰んだ情報を,コマンド経由でModelに設定し,Viewに通知する
                this.ModeModel.Move(this.ViewScalingRate);
                this.SetScrollableAreaWidth(false);
            }
        }
        #endregion
        #region Split関係
        #region OnPosterSplitRowCountChanged
        private void PosterSplitRowCountChanged(object sender, IntEventArgs e) {
            using (new WaitCursor()) {
                // The model rebuilds the page grid for the new row count. The scroll area is
                // recomputed assuming a vertical bar, and the wait cursor stays until layout has
                // caught up. The column and orientation handlers below follow the same steps.
                this.ModeModel.SplitRawCountChange(false);

                this.SetScrollableAreaWidth(true);

                WindowUtility.WaitForUpdateLayout();
            }
        }
        #endregion
        #region OnPosterSplitColmunCountChanged
        private void PosterSplitColmunCountChanged(object sender, IntEventArgs e) {
            using (new WaitCursor()) {
                this.ModeModel.SplitColmunCountChange(false);

                this.SetScrollableAreaWidth(true);

                WindowUtility.WaitForUpdateLayout();
            }
        }
        #endregion
        #endregion
        #region PageOrientationChanged
        private void PageOrientationChanged(object sender, StringEventArgs e) {
            using (new WaitCursor()) {
                // The new orientation arrives as a string in e.Param and is passed to the model
                // unchanged.
                this.ModeModel.PageOrientationChange(e.Param);

                this.SetScrollableAreaWidth(true);

                WindowUtility.WaitForUpdateLayout();
            }
        }
        #endregion
        #region OnResizing
        private void OnResizing(object sender, ResizeEventArgs events) {
            var scalingInfoList = new List<ScalingInfo>();
            var skipStack = false;

            // Each resized element is mapped back to its ImageInfo through the DataContext of the
            // target FrameworkElement. Elements without one are skipped. If any element asks to
            // skip the undo stack, the whole batch does, and this flag is set even for an element
            // that is later skipped for having zero old size.
            foreach (var targetInfo in events.ElementList) {
                var imageInfo = targetInfo.TargetObject?.AsCast<FrameworkElement>()?.DataContext?.AsCast<ImageInfo>();
                if (imageInfo == null) {
                    continue;
                }

                var newRect = new Rect(targetInfo.NewPosition, targetInfo.NewSize);
                var oldRect = new Rect(targetInfo.OldPosition, targetInfo.OldSize);

                if (targetInfo.SkipStack) {
                    skipStack = true;
                }

                if (oldRect.Width <= 0 || oldRect.Height <= 0) {
                    continue;
                }

                // The larger of the two ratios is used, so the image scales uniformly. Example:
                // 200×100 resized to 300×120 gives 1.5 and 1.2, so the ratio is 1.5.
                var widthRatio = newRect.Width / oldRect.Width;
                var heightRatio = newRect.Height / oldRect.Height;
                var resizeRatio = Math.Max(widthRatio, heightRatio);
                var canvas = targetInfo.ImageContainer.AsCast<UIElement>();
                var image = targetInfo.ImageCtrl.AsCast<UIElement>();

                var transform = this.GeneralTransformGenerator.Generate(canvas, image, true);
                scalingInfoList.Add(new ScalingInfo(resizeRatio, newRect, transform, imageInfo, true));
            }

            // Scaling is called even when every element was skipped and the list is empty. The
            // scroll area is only recomputed for changes that are recorded on the undo stack.
            this.ModeModel.Scaling(null, scalingInfoList, skipStack);

            if (!skipStack) {
                this.SetScrollableAreaWidth(false);
            }
        }
        #endregion
        #region UndoRedo
        /// <summary>
        /// アンドゥを実行する
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="e">イベントハンドラ</param>
        private void UndoClicked(object sender, EventArgs e) {
            if (this.IsDragProcessing || this.IsResizeProcessing) {
                return;
            }

            // The command that is about to be undone is read before Undo runs, because afterwards
            // NextUndoCommand refers to a different entry. IsUndoRedo stays true throughout, so
            // the borderless and media handlers skip their conflict checks while settings are
            // being restored.
            if (this.ModeModel.CanExecuteUndo()) {
                using (new WaitCursor()) {
                    this.ModeModel.IsUndoRedo = true;

                    var executedCommand = this.MainModel.ModeModel.OperationMgr.NextUndoCommand;
                    this.ModeModel.Undo();
                    this.OnUndoRedoExecuted(executedCommand);

                    WindowUtility.WaitForUpdateLayout();

                    this.ModeModel.IsUndoRedo = false;
                }
            }
        }

        /// <summary>
        /// リドゥを実行する
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="e">イベントハンドラ</param>
        private void RedoClicked(object sender, EventArgs e) {
            if (this.IsDragProcessing || this.IsResizeProcessing) {
                return;
            }

            // Works the same way as UndoClicked but uses the redo side of the operation manager.
            if (this.ModeModel.CanExecuteRedo()) {
                using (new WaitCursor()) {
                    this.ModeModel.IsUndoRedo = true;

                    var executedCommand = this.MainModel.ModeModel.OperationMgr.NextRedoCommand;
                    this.ModeModel.Redo();
                    this.OnUndoRedoExecuted(executedCommand);

                    WindowUtility.WaitForUpdateLayout();

                    this.ModeModel.IsUndoRedo = false;
                }
            }
        }
        #endregion
        #region OnTrimming
        /// <summary>
        /// トリミングを実行する
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="args">イベントハンドラ</param>
        private void OnTrimming(object sender, EventArgs e) {
            // Leaves trimming mode when there is no selection collection, a resize is in progress,
            // or the model has no image.
            if (this.SelectedImageInfoCollection == null || this.IsResizeProcessing) {
                this.IsTrimmingMode = false;
                return;
            }

            var imageInfo = this.MainModel.ModeModel.ImageInfoCollection.FirstOrDefault();
            if (imageInfo == null) {
                this.IsTrimmingMode = false;
                return;
            }

            // Trimming always targets the first image, so the selection is replaced with that
            // image alone.
            this.SelectedImageInfoCollection.Clear();
            this.SelectedImageInfoCollection.Add(imageInfo);

            // Because the new value is the opposite of the current one, each click toggles the
            // mode. The first click turns it on and the next turns it off. The undo-command flag
            // is cleared so the new trimming session starts without one.
            this.IsTrimmingMode = this.SelectedImageInfoCollection.Count == 1 && !this.IsTrimmingMode;
            this.ModeModel.IsTrimmingUndoCommandSet = false;

            this.SetScrollableAreaWidth(false);
        }

        /// <summary>
        /// Only the first tracked UI element is used, and nothing happens without its grid and
        /// image or during a resize. The transform built with false converts the drag's start and
        /// end points; the one built with true is passed to Trimming. RoundTrimmingPos adjusts the
        /// corners using the image's clip bounds and rotation, and the rotation is 0 when the image
        /// has no ImageInfo.
        /// </summary>
        private void OnTrimmingExcue(object sender, TrimmingEventArgs e) {
            if (this.UIElementManageList.First().EditAreaOverallGrid == null
                || this.UIElementManageList.First().ObjectImage == null
                || this.IsResizeProcessing) {
                return;
            }

            var canvasElement = this.UIElementManageList.First().ImageInfoBindCanvas;
            var imageElement = this.UIElementManageList.First().ObjectImage;

            // TrimmingBehavior hands the frame in logical-page coordinates, while this page's image
            // canvas starts at the image's Left/Top.
            var imageInfo = (ImageInfo)((FrameworkElement)imageElement).DataContext;
            var origin = new Vector(imageInfo.Left, imageInfo.Top);
            var setTransform = this.GeneralTransformGenerator.Generate(canvasElement, imageElement, false);
            var pageTopLeft = setTransform.Transform(e.StartPos - origin);
            var pageBottomRight = setTransform.Transform(e.EndPos - origin);
            var getTransform = this.GeneralTransformGenerator.Generate(canvasElement, imageElement, true);
            var angle = (imageElement as FrameworkElement)?.DataContext.AsCast<ImageInfo>()?.RotateAngle;

            this.RoundTrimmingPos(sender, imageElement.Clip.Bounds, angle ?? 0, ref pageTopLeft, ref pageBottomRight);

            this.ModeModel.Trimming(sender, pageTopLeft, pageBottomRight, getTransform);

            this.SetScrollableAreaWidth(false);
        }

        private void OnTrimmingCancel(object sender, EventArgs e) {
            // Cancelling only leaves trimming mode. No model change is made.
            this.IsTrimmingMode = false;
        }
        #endregion
        #region OnMarginCut
        /// <summary>
        /// マージンカット
        /// </summary>
        /// <param name="sender">イベント発行オブジェクト</param>
        /// <param name="args">イベントハンドラ</param>
        private void MarginCutClicked(object sender, EventArgs e) {
            if (this.IsDragProcessing || this.IsResizeProcessing) {
                return;
            }

            // Margin cut selects the first image alone and then builds one transform per tracked
            // UI element, in list order. The model receives that list.
            if (this.ModeModel.CanExecuteMarginCut()) {
                using (new WaitCursor()) {
                    var imageInfo = this.MainModel.ModeModel.ImageInfoCollection.FirstOrDefault();
                    if (imageInfo == null) {
                        return;
                    }

                    this.SelectedImageInfoCollection.Clear();
                    this.SelectedImageInfoCollection.Add(imageInfo);

                    var transformList = new List<GeneralTransform>();
                    foreach (var manage in this.UIElementManageList) {
                        var transform = this.GeneralTransformGenerator.Generate(manage.ImageInfoBindCanvas, manage.ObjectImage, true);
                        transformList.Add(transform);
                    }

                    this.ModeModel.MarginCut(sender, transformList);

                    //マージンカットによってスクロール最大幅が変わる可能性が有るため
                    this.SetScrollableAreaWidth(false);

                    //...処理を待機させるために処理を記述
                    WindowUtility.WaitForUpdateLayout();
                }
            }
        }
        #endregion
        #region GetMoveObjectDelegate
        /// <summary>
        /// 移動時に実行する処理を取得する
        /// </summary>
        /// <param name="key">キー操作情報</param>
        /// <returns>移動時に実行する処理</returns>
        private Func<double, bool> GetMoveObjectDelegate(Key key) {
            // Maps each arrow key to the matching model move method. Any other key leaves the
            // result null.
            Func<double, bool> result = null;

            switch (key) {
                case Key.Up:
                    result = this.ModeModel.ObjectMoveUp;
                    break;
                case Key.Down:
                    result = this.ModeModel.ObjectMoveDown;
                    break;
                case Key.Left:
                    result = this.ModeModel.ObjectMoveLeft;
                    break;
                case Key.Right:
                    result = this.ModeModel.ObjectMoveRight;
                    break;
            }

            return result;
        }
        #endregion

        private void BorderlessChanged(object sender, IntEventArgs e) {
            if (this.IsTrimmingMode) {
                return;
            }

            using (new WaitCursor()) {
                // An event value of 0 selects the borderless-on option name, and any other value
                // selects the off name. The current media type is read first so the requested
                // setting can be checked against it.
                var mediaType = CpptOperations.GetCurrentDispName(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_TYPE);
                var changePageBorderless = CPPTDefine.OPTION_NAME_BORDERLESS_OFF;

                if (e.Param == 0) {
                    changePageBorderless = CPPTDefine.OPTION_NAME_BORDERLESS_ON;
                }

                // The conflict check is skipped during undo or redo. When a conflict is reported,
                // the print setting is forced back to borderless off and PAGE_BORDERLESS_CHANGE is
                // raised so the settings area follows, and the model is left unchanged. Otherwise
                // the model applies the value cast to Borderless.
                if (!this.ModeModel.IsUndoRedo && this.ConflictMediaTypeAndPageBorderless(
                    mediaType, changePageBorderless, Properties.Resources.MEBConflictMessage)) {
                    CpptOperations.SetElementSelectOption(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_BORDERLESS,
                        null, CPPTDefine.OPTION_NAME_BORDERLESS_OFF, true);
                    this.NotifyPropertyChanged("PAGE_BORDERLESS_CHANGE");
                } else {
                    this.ModeModel.PageBorderlessChanged(this.MainModel.PrintSettingInfo.CPPT, (Borderless)e.Param);
                }

                this.ResetScrollableAreaWidth(true);

                //...処理を待機させるために処理を記述
                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void InscribedClicked(object sender, EventArgs e) {
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode) {
                return;
            }

            // Fit(true) is used by the Inscribed button and Fit(false) by the Circumscribed
            // button. Both are ignored during a drag, resize or trimming, and the scroll area is
            // recomputed afterwards.
            this.ModeModel.Fit(true);

            this.SetScrollableAreaWidth(true);
        }

        private void CircumscribedClicked(object sender, EventArgs e) {
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode) {
                return;
            }

            this.ModeModel.Fit(false);

            this.SetScrollableAreaWidth(true);
        }

        private void ObjectSelectedClicked(object sender, EventArgs e) {
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode) {
                return;
            }

            // Toggles the selection. An empty selection becomes the first image, and any existing
            // selection is cleared completely.
            if (this.SelectedImageInfoCollection.Count == 0) {
                var imageInfo = this.MainModel.ModeModel.ImageInfoCollection.FirstOrDefault();
                if (imageInfo == null) {
                    return;
                }

                this.SelectedImageInfoCollection.Clear();
                this.SelectedImageInfoCollection.Add(imageInfo);

            } else {
                this.SelectedImageInfoCollection.Clear();
            }

            this.SetScrollableAreaWidth(true);
        }

        private void OnSelectedImageInfoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Both properties depend on whether anything is selected, so every change to the
            // selection re-raises them.
            this.NotifyPropertyChanged(nameof(this.BorderlessAreaVisibility));

            this.NotifyPropertyChanged(nameof(this.IsSelectedImageInfoCollection));
        }

        private void UpdateStatusBar() {
            // Returns without changes until the status bar and the model's image list exist.
            if (this.StatusBarVM == null || this.ModeModel?.ImageInfoCollection == null) {
                return;
            }

            var statusBarArgs = new StatusBarArgs(StatusTypes.PosterEditStep);
            statusBarArgs.PixelWidth = this.ModeModel.PaperWidth;
            statusBarArgs.PixelHeight = this.ModeModel.PaperHeigth;
            statusBarArgs.IsBorderless = this.ModeModel.IsBorderless;
            statusBarArgs.MediaSizeName = this.ModeModel.curMediaSize;
            // The media size shown is normally the model's display name. It is replaced by the
            // option name only when that name is the custom media size option. The printer name
            // stays null when no queue is set.
            var names = CpptOperations.GetNameFromDispName(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, this.ModeModel.curMediaSize);
            if (names.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)) {
                statusBarArgs.MediaSizeName = names;
            }
            statusBarArgs.PrinterName = this.MainModel.ConfigManagement.PrintSettingInfo.Queue?.Name;

            this.StatusBarVM.StatusArgs = statusBarArgs;
        }

        /// <summary>
        /// アンドゥ・リドゥ後の後処理
        /// </summary>
        /// <param name="executedCommand">コマンド情報</param>
        private void OnUndoRedoExecuted(IUndoRedoCommand executedCommand) {
            // Only composite commands are searched. A contained settings change that touches the
            // borderless element re-raises SelectedPageBorderless once for each matching element.
            // A split-count change copies the model's row and column counts back into the settings
            // area.
            if (executedCommand is CompositeCommands) {
                foreach (OperationCommandBase command in (executedCommand as CompositeCommands).GetListCommand()) {
                    if (command is CpptChangeCommand) {
                        var elements = (command as CpptChangeCommand).CpptElementList;
                        for (int i = 0; i < elements.Count; i++) {
                            if (elements[i].ElementName.Equals(CPPTDefine.PAGE_BORDERLESS)) {
                                this.OnUndoRedoBorderless();
                            }
                        }
                    } else if (command is SplitCountChangeCommand) {
                        this.EditSettingAreaVM.PosterSplitRowCount = this.SplitRowCount;
                        this.EditSettingAreaVM.PosterSplitColumnCount = this.SplitColumnCount;
                    }
                }
            }

            // Delete操作後にSelectedImageInfoCollectionを更新する
            if (executedCommand is PasteCommand || executedCommand is DeleteCommand) {
                // After a paste or delete has been undone or redone, any selected image that is no
                // longer in the model is removed from the selection. The list is copied first
                // because the selection is changed while the list is being walked.
                var notExistings = this.SelectedImageInfoCollection.Except(this.ModeModel.ImageInfoCollection).ToList();
                if (notExistings.Any()) {
                    notExistings.ForEach((ii) => this.SelectedImageInfoCollection.Remove(ii));
                }
            }

            // Every undo or redo ends with a full scroll-area reset, because any of them may
            // change the layout.
            this.ResetScrollableAreaWidth(true);
        }

        private void OnUndoRedoBorderless() {
            this.NotifyPropertyChanged("SelectedPageBorderless");
        }

        private void UpdateSize() {
            double xSize = this.PrintPageWidth;
            double ySize = this.PrintPageHeight;

            // The print page size in pixels is converted to the chosen unit. Inches are rounded to
            // 2 decimals, and millimetres or any other unit to 1 decimal. The resource string used
            // as the format receives the width as {0} and the height as {1}.
            double xValue = SizeUnitConvertUtil.ConvertFromPixel(xSize, this.EditSettingAreaVM.SizeUnitType);
            double yValue = SizeUnitConvertUtil.ConvertFromPixel(ySize, this.EditSettingAreaVM.SizeUnitType);

            int rounding = 1;
            string unit = string.Empty;

            switch (this.EditSettingAreaVM.SizeUnitType) {
                case SizeUnitTypes.Inch:
                    rounding = 2;
                    unit = EasyLayoutPrint.Properties.Resources.STFPosterTotalSizeInch;
                    break;
                case SizeUnitTypes.MM:
                default:
                    rounding = 1;
                    unit = EasyLayoutPrint.Properties.Resources.STFPosterTotalSizeMM;
                    break;
            }

            this.EditSettingAreaVM.PosterTotalSize = string.Format(unit, xValue.ToHalfAdjust(rounding), yValue.ToHalfAdjust(rounding));
        }

        private void UpdatePageSegmentCollectionVM() {
            // Rebuilds the segments in place from the physical pages in collection order. Column
            // and row numbers are assigned row by row.
            this.PageSegmentCollectionVM.Clear();

            int row = 0;
            int column = 0;
            double left = 0;
            double top = 0;
            double width = 0;
            double height = 0;
            var thickness = new Thickness();

            this.PhysicalPageCollection.ToList().ForEach(pp => {
                left = pp.Left;
                top = pp.Top;
                // With a gap between pages, each segment uses the page's full size and the
                // separated line thickness. Without a gap, the size and the drawn sides depend on
                // the segment's position in the grid.
                if (this.UseGapQuantity) {
                    width = pp.OrgWidth;
                    height = pp.OrgHeight;
                    thickness = PageLayoutDefine.POSTER_SEPERATED_BORDER_LINE_THICKNESS;
                } else {
                    var size = this.UpdatePageSegmentLayerSize(row, column, pp);
                    width = size.Width;
                    height = size.Height;

                    thickness = this.UpdatePageSegmentLayerThickness(row, column);
                }

                this.PageSegmentCollectionVM.Add(new PageSegment(row, column, left, top, width, height, pp.Margin, thickness));

                //このPhysicalPageで分割順位Left→Rightにおいて、最後の列になっている場合
                if (++column >= this.SplitColumnCount) {
                    //列を0、行を行数に増やす

                    column = 0;
                    // Example with 3 columns: pages 0, 1 and 2 get row 0, columns 0 to 2, and page
                    // 3 wraps to row 1, column 0.
                    row++;
                }
            });
        }

        /// <summary>
        /// Starts from the right-bottom point of the page's first element. A segment that is not in
        /// the last column or last row is widened or heightened by the borderless overflow when
        /// borderless printing is on. The last column and last row use the page's full OrgWidth or
        /// OrgHeight. Example with 2 columns: point X 500 and borderless width 10 give 510 for
        /// column 0, and OrgWidth for column 1.
        /// </summary>
        private Size UpdatePageSegmentLayerSize(int row, int column, PhysicalPage physicalPage) {
            var point = physicalPage.PageElementCollection[0].Points[PointDefine.RIGHT_BOTTOM_INDEX];

            Size result = new Size(point.X, point.Y);

            // 右端
            if (column < this.SplitColumnCount - 1) {
                if (this.IsBorderless) {
                    result.Width = result.Width + this.BorderlessArea.Width;
                }
            } else {
                result.Width = physicalPage.OrgWidth;
            }
            // 下端
            if (row < this.SplitRowCount - 1) {
                if (this.IsBorderless) {
                    result.Height = result.Height + this.BorderlessArea.Height;
                }
            } else {
                result.Height = physicalPage.OrgHeight;
            }

            return result;
        }

        private Thickness UpdatePageSegmentLayerThickness(int row, int column) {
            // Thickness is a value type, so the changes below affect only this local copy. The
            // segment at row 0, column 0 keeps all four sides. Others in the first row drop the
            // left side, others in the first column drop the top, and inner segments drop both.
            // Each shared edge is therefore drawn only by the neighbour to the left or above.
            var result = PageLayoutDefine.POSTER_BORDER_LINE_THICKNESS;

            if (row != 0 || column != 0) {
                if (row == 0) {
                    result.Left = 0;
                } else if (column == 0) {
                    result.Top = 0;
                } else {
                    result.Left = 0;
                    result.Top = 0;
                }
            }

            return result;
        }

        private void MediaSizeChanged(object sender, StringEventArgs e) {
            // Records whether a wait cursor was already showing before this handler adds its own.
            var isWaitCursor = Mouse.OverrideCursor == Cursors.Wait;

            using (new WaitCursor()) {
                var name = e.Param;
                // The localised custom-size label is turned back into the print settings' display
                // name for the custom media size option before it reaches the model.
                if (e.Param.Equals(Properties.Resources.CMBCustomSize)) {
                    name = CpptOperations.GetDispNameFromName(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE);
                }

                // 用紙サイズの変更
                this.ModeModel.MediaSizeChange(name);

                // 表示上限値を更新する
                this.SetScrollableAreaWidth(true);

                //ステータスバー更新
                this.UpdateStatusBar();

                // Skips the layout wait during undo or redo, and when an outer operation already
                // set the wait cursor, since that outer operation does its own waiting.
                if (!this.ModeModel.IsUndoRedo && !isWaitCursor) {
                    //...処理を待機させるために処理を記述
                    WindowUtility.WaitForUpdateLayout();
                }
            }
        }

        private void MediaTypeChanged(object sender, StringEventArgs e) {
            using (new WaitCursor()) {
                //メディアタイプコンボボックスの現在選択中の要素獲得
                var mediaType = CpptOperations.GetCurrentDispName(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_TYPE);
                //page-borderless設定獲得
                var pageBorderless = CpptOperations.GetCurrentName(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_BORDERLESS);

                // The current media type and borderless option are read before the change is
                // applied. A conflict is only checked outside undo or redo, and only when the
                // requested type differs from the current one. On a conflict, the media type is
                // set back to the previous one and MEDIA_TYPE_CHANGE is raised so the settings
                // area follows. Otherwise the model applies the new type.
                if (!this.ModeModel.IsUndoRedo && e.Param != mediaType && this.ConflictMediaTypeAndPageBorderless(
                    e.Param, pageBorderless, Properties.Resources.MEBNonSuportMedia4Borderless)) {
                    CpptOperations.SetElementSelectOption(this.MainModel.PrintSettingInfo.CPPT,
                        CPPTDefine.PAGE_MEDIA_TYPE, mediaType, null, true);
                    this.NotifyPropertyChanged("MEDIA_TYPE_CHANGE");
                } else {
                    this.ModeModel.MediaTypeChange(e.Param);
                }

                //...処理を待機させるために処理を記述
                WindowUtility.WaitForUpdateLayout();
            }
        }
        /// <summary>
        /// The preview-area size for the given scroll-bar state, less the page margins, is divided
        /// by the ruler length to give the zoom at which the whole page fits that axis. Example:
        /// 800 preview width less 40 of margins over RulerWidth 1520 gives 0.5.
        /// </summary>
        private double CalcWidthScalingRate(bool isDisplayScrollBarY) {
            return (this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Width, isDisplayScrollBarY) - PageLayoutDefine.EDIT_PAGE_MARGIN.SumHorizontalThickness()) / this.RulerWidth;
        }

        private double CalcHeightScalingRate(bool isDisplayScrollBarX) {
            return (this.GetScrollViewerPreviewAreaSize(this.ScrollViewerSize.Height, isDisplayScrollBarX) - PageLayoutDefine.EDIT_PAGE_MARGIN.SumVerticalThickness()) / this.RulerHeight;
        }
        #endregion
    }
}
