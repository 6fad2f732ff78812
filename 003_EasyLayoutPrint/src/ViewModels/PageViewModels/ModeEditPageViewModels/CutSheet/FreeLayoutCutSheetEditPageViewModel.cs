/*
 * Drives the free-layout cut-sheet editing page by turning toolbar clicks, key commands, drag,
 * resize and trimming events, and print-setting changes into calls on the FreeLayoutCutSheetModel
 * held in ModeModel. After each call it refreshes the view: it rebuilds the selection, recomputes
 * the scrollable area and ruler size, and waits for layout. Most handlers return early while a
 * drag, resize or trimming is in progress, so only one gesture can act on the objects at a time.
 * ModeModel.IsUserObjectChanged is set by every editing path and cleared at construction. Paper
 * size and orientation changes read it to decide whether to ask before rearranging. Dispose must
 * detach every handler the constructor attached.
 */
using Elp;
using Elp.Command;
using Elp.Command.EditImageCommands;
using Elp.Command.Scaling;
using Elp.Common;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels.CutSheet;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.Utils.MessageDialog.ViewModel;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.Descriptions;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators;
using EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet;
using EasyLayoutPrint.Views.Defines;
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

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    /// <summary>
    /// 自由レイアウトカットシートの編集ページ用ViewModel。
    /// </summary>
    public class FreeLayoutCutSheetEditPageViewModel : EditPageViewModelBase
    {
        /// <summary>
        /// ステータスバーに表示する文字列のフォーマット。
        /// </summary>
        private const string StatusBarFormat = "{0}{1}";

        /// <summary>
        /// キーボード操作時タイマのインターバル。(単位：ms)
        /// </summary>
        private const double KeyOperationTimerInterval = 500.0;

        #region Field

        /// <summary>
        /// Command fields are created on first access by their matching ICommand properties and
        /// then reused, so the view always binds to the same instance.
        /// </summary>
        private DelegateCommand selectAllObjectCommand;

        private DelegateCommand objectMoveCommand;

        private DelegateCommand arrowKeyDownCommand;

        private DelegateCommand arrowKeyUpCommand;

        private DelegateCommand addEmptyPhysicalPageCommand;

        private DelegateCommand deletePhysicalPageCommand;

        #region Timer

        /// <summary>
        /// Drives the arrow-key acceleration: it is started on key down, raises ObjectMovingValue
        /// every KeyOperationTimerInterval milliseconds while the key is held, and is stopped on
        /// key up or once the maximum step is reached.
        /// </summary>
        private Timer arrowKeyDownTimer;

        #endregion

        /// <summary>
        /// Distance applied per arrow-key move; reset to OBJECT_MOVE_AMOUNT_MIN on every key down
        /// and key up and increased by the timer in between.
        /// </summary>
        private double objectMovingValue;

        /// <summary>
        /// Backing field for EnableAutoScroll; it is copied from ModeModel.EnableAutoScroll
        /// whenever that model property reports a change.
        /// </summary>
        private bool enableAutoScroll;

        #endregion

        /// <summary>
        /// <see cref="FreeLayoutCutSheetEditPageViewModel"/> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="model"></param>
        /// <param name="pageNavigateVM"></param>
        /// <param name="toolBarVM"></param>
        /// <param name="editSettingAreaVM"></param>
        /// <param name="statusBarVM"></param>
        /// <param name="menuBarVM"></param>
        /// <param name="modeBarVM"></param>
        public FreeLayoutCutSheetEditPageViewModel(
            MainModel model,
            PageNavigateAreaViewModel pageNavigateVM,
            ToolBarViewModel toolBarVM,
            EditSettingAreaViewModel editSettingAreaVM,
            StatusBarViewModel statusBarVM,
            MenuBarViewModel menuBarVM,
            ModeBarViewModel modeBarVM)
            : base(
                model,
                pageNavigateVM,
                toolBarVM,
                editSettingAreaVM,
                statusBarVM,
                menuBarVM,
                modeBarVM)
        {
            // The cast throws InvalidCastException if the main model's current mode model is not a
            // FreeLayoutCutSheetModel, so this view model can only be built while that mode is
            // active.
            this.ModeModel = (FreeLayoutCutSheetModel)model.ModeModel;

            #region TIMER

            // System.Timers.Timer is created without a SynchronizingObject, so OnElapsedTimer runs
            // on a thread-pool thread rather than the UI thread.
            this.arrowKeyDownTimer = new Timer();
            this.arrowKeyDownTimer.Elapsed +=
                new ElapsedEventHandler(this.OnElapsedTimer);
            this.arrowKeyDownTimer.Interval = KeyOperationTimerInterval;

            #endregion

            #region ModeOptionInterface

            //Resizeイベント登録
            this.ResizeDescription = new ResizeDescription();
            // Every subscription made here from this point on has a matching removal in Dispose;
            // adding a new handler here needs a matching line there, or the toolbar and
            // setting-area view models keep this instance alive.
            this.ResizeDescription.Resizing += new ResizeDescription.ResizeEventHandler(OnResizing);

            this.ToolBarVM.ArrangeClicked += new EventHandler<EventArgs>(this.ArrangeClicked);
            this.ToolBarVM.FitClicked += new EventHandler<EventArgs>(this.FitClicked);
            this.ToolBarVM.UndoClicked += new EventHandler<EventArgs>(this.UndoClicked);
            this.ToolBarVM.RedoClicked += new EventHandler<EventArgs>(this.RedoClicked);
            this.ToolBarVM.MarginCutClicked += new EventHandler<EventArgs>(this.MarginCutClicked);
            this.ToolBarVM.CopyClicked += new EventHandler<EventArgs>(this.CopyClicked);
            this.ToolBarVM.CutClicked += new EventHandler<EventArgs>(this.CutClicked);
            this.ToolBarVM.PasteClicked += new EventHandler<EventArgs>(this.PasteClicked);
            this.ToolBarVM.DeleteClicked += new EventHandler<EventArgs>(this.DeleteClicked);
            this.ToolBarVM.LeftRotateClicked += new EventHandler<EventArgs>(this.LeftRotateClicked);
            this.ToolBarVM.RightRotateClicked += new EventHandler<EventArgs>(this.RightRotateClicked);
            this.ToolBarVM.AlignTopClicked += new EventHandler<EventArgs>(this.AlignTopClicked);
            this.ToolBarVM.AlignBottomClicked += new EventHandler<EventArgs>(this.AlignBottomClicked);
            this.ToolBarVM.AlignLeftClicked += new EventHandler<EventArgs>(this.AlignLeftClicked);
            this.ToolBarVM.AlignRightClicked += new EventHandler<EventArgs>(this.AlignRightClicked);
            this.ToolBarVM.CenterVerticalClicked += new EventHandler<EventArgs>(this.CenterVerticalClicked);
            this.ToolBarVM.CenterHorizontalClicked += new EventHandler<EventArgs>(this.CenterHorizontalClicked);
            this.ToolBarVM.GridClicked += new EventHandler<EventArgs>(this.GridClicked);
            this.ToolBarVM.ViewNormalClicked += new EventHandler<EventArgs>(this.ViewNormalClicked);
            this.ToolBarVM.View1ColumnClicked += new EventHandler<EventArgs>(this.View1ColumnClicked);
            this.ToolBarVM.View2ColumnClicked += new EventHandler<EventArgs>(this.View2ColumnClicked);
            this.ToolBarVM.BringFrontClicked += new EventHandler<EventArgs>(this.BringFrontClicked);
            this.ToolBarVM.SendBackClicked += new EventHandler<EventArgs>(this.SendBackClicked);
            this.ToolBarVM.BringForwardClicked += new EventHandler<EventArgs>(this.BringForwardClicked);
            this.ToolBarVM.SendBackwardClicked += new EventHandler<EventArgs>(this.SendBackwardClicked);
            this.ToolBarVM.ChangeObjectSizeClicked += new EventHandler<EventArgs>(this.ChangeObjectSizeClicked);
            this.ToolBarVM.OnViewScaleUpByButton += new EventHandler<EventArgs>(this.OnViewScaleUpByButton);
            this.ToolBarVM.OnViewScaleDownByButton += new EventHandler<EventArgs>(this.OnViewScaleDownByButton);

            //ツールバー初期状態
            this.ToolBarVM.ViewLineIsEnabled = true;
            // Copies the current arrange order and spacing from the option settings into the mode
            // model before any arrange can run; OnPropertyChanged repeats this whenever either
            // option changes.
            this.SetArrangeOptionValue();

            this.DragStartDescription = new DragStartDescription();
            this.DragStartDescription.DragStart +=
                new DragStartDescription.DragStartEventHandler(this.OnDragStart);
            this.DragAcceptDescription = new DragAcceptDescription();
            this.DragAcceptDescription.DragAccept +=
                new DragAcceptDescription.DragAcceptEventHandler(this.OnDragAccept);
            // Maps a page container to its drop-target element; OnDragAccept looks up the element
            // for each destination to translate points, and entries are removed when their logical
            // page leaves the collection.
            this.DroppableElementDic =
                new ObservableDictionary<object, FrameworkElement>();
            this.DropedTargetElements.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(this.OnDropedDataCollectionChanged);

            //トリミングイベント設定
            this.ToolBarVM.TrimmingClicked += new EventHandler<EventArgs>(OnTrimming);
            this.TrimmingDescription = new TrimmingDescription();
            this.TrimmingDescription.OnTrimming += new TrimmingDescription.TrimmingEventHandler(OnTrimmingExcue);
            this.TrimmingDescription.OnCancel += new EventHandler(OnTrimmingCancel);

            #endregion

            #region EditSettingArea

            // Forwards every property notification raised by this view model, including the
            // "MEDIA_SIZE_CHANGE" and "PAGE_ORIENTATION_CHANGE" names, to the edit setting area so
            // its controls can follow.
            this.PropertyChanged +=
                new PropertyChangedEventHandler(this.EditSettingAreaVM.NotifyFromEditPagesViewModel);
            this.EditSettingAreaVM.FrameBorderChanged += new EventHandler<IntEventArgs>(this.FrameBorderChanged);
            this.EditSettingAreaVM.GutterEdgeChanged += new EventHandler<IntEventArgs>(this.GutterEdgeChanged);
            this.EditSettingAreaVM.DocumentDuplexChanged +=
                new EventHandler<IntEventArgs>(this.DocumentDuplexChanged);
            this.EditSettingAreaVM.PageOrientationChanged +=
                new EventHandler<StringEventArgs>(this.PageOrientationChanged);
            this.EditSettingAreaVM.MediaSizeChanged +=
                new EventHandler<StringEventArgs>(this.MediaSizeChanged);
            this.EditSettingAreaVM.MediaTypeChanged +=
                new EventHandler<StringEventArgs>(this.MediaTypeChanged);

            #endregion

            // Starts the page with no recorded user edits, so the first paper size or orientation
            // change rearranges without asking.
            this.ModeModel.IsUserObjectChanged = false;
        }

        /// <summary>
        /// Always false here; it is passed to the ruler and scaling calculators so they lay pages
        /// out as single sheets.
        /// </summary>
        public bool IsDuplexLayout
        {
            get { return false; }
        }

        #region IsAutoScroll

        /// <summary>
        /// スクロールバーを自動で再配置するかを取得または設定する
        /// </summary>
        public bool EnableAutoScroll
        {
            get
            {
                return this.enableAutoScroll;
            }
            set
            {
                this.enableAutoScroll = value;
                this.NotifyPropertyChanged(nameof(EnableAutoScroll));
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// 表示できるすべてのページを選択状態にするコマンドを取得します。
        /// </summary>
        public ICommand SelectAllObjectCommand
        {
            // Lazily creates the command on first read and returns the same instance afterwards;
            // the other command properties below follow the same pattern.
            get
            {
                if (this.selectAllObjectCommand == null)
                {
                    this.selectAllObjectCommand = new DelegateCommand(this.OnSelectAllPage);
                }
                return this.selectAllObjectCommand;
            }
        }

        /// <summary>
        /// オブジェクトの移動を実行するコマンドを取得します。
        /// </summary>
        public ICommand ObjectMoveCommand
        {
            get
            {
                if (this.objectMoveCommand == null)
                {
                    this.objectMoveCommand = new DelegateCommand(this.OnKeyDownObjectMove);
                }
                return this.objectMoveCommand;
            }
        }

        /// <summary>
        /// Arrowキー押下時のコマンドを取得します。
        /// </summary>
        public ICommand ArrowKeyDownCommand
        {
            get
            {
                if (this.arrowKeyDownCommand == null)
                {
                    this.arrowKeyDownCommand = new DelegateCommand(this.ArrowKeyDown);
                }
                return this.arrowKeyDownCommand;
            }
        }

        /// <summary>
        /// Arrowキー離上時のコマンドを取得します。
        /// </summary>
        public ICommand ArrowKeyUpCommand
        {
            get
            {
                if (this.arrowKeyUpCommand == null)
                {
                    this.arrowKeyUpCommand = new DelegateCommand(this.ArrowKeyUp);
                }
                return this.arrowKeyUpCommand;
            }
        }

        /// <summary>
        /// 物理ページの空白ページを追加するコマンドを取得します。
        /// </summary>
        public ICommand AddEmptyPhysicalPageCommand
        {
            get
            {
                if (this.addEmptyPhysicalPageCommand == null)
                {
                    this.addEmptyPhysicalPageCommand = new DelegateCommand(this.AddEmptyPhysicalPage);
                }

                return this.addEmptyPhysicalPageCommand;
            }
        }

        /// <summary>
        /// 物理ページを削除するコマンドを取得します。
        /// </summary>
        public ICommand DeletePhysicalPageCommand
        {
            get
            {
                if (this.deletePhysicalPageCommand == null)
                {
                    this.deletePhysicalPageCommand = new DelegateCommand(this.DeletePhysicalPage);
                }

                return this.deletePhysicalPageCommand;
            }
        }

        #endregion

        /// <summary> 
        /// リサイズ処理を管理するオブジェクト
        /// </summary>
        public ResizeDescription ResizeDescription { get; private set; }

        /// <summary>
        /// モード操作情報を取得します。
        /// </summary>
        public FreeLayoutCutSheetModel ModeModel { get; private set; }

        /// <summary>
        /// トリミング操作を行うオブジェクトを取得します。
        /// </summary>
        public TrimmingDescription TrimmingDescription { get; private set; }

        /// <summary>
        /// プリンタ余白を表示するかの判定値を取得します。
        /// </summary>
        public Visibility PrinterMarginVisible
        {
            // The printer margin overlay is hidden for borderless printing and shown otherwise;
            // OnPropertyChanged re-raises this when IsBorderless changes.
            get
            {
                return this.MainModel.ModeModel.IsBorderless ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        #region Move Value

        /// <summary>
        /// オブジェクトの移動量を取得または設定します。
        /// </summary>
        public double ObjectMovingValue
        {
            // Raising the change notification lets bound controls follow the value while the
            // key-repeat timer increases it.
            get
            {
                return this.objectMovingValue;
            }
            set
            {
                this.objectMovingValue = value;
                this.NotifyPropertyChanged(nameof(ObjectMovingValue));
            }
        }
        #endregion

        #region Arrange Option

        /// <summary>
        /// Read straight from the option settings on every access; SetArrangeOptionValue copies it
        /// into the mode model.
        /// </summary>
        private Elp.Defines.ArrangeOrderTypes ArrangeOrder
        {
            get { return this.MainModel.ConfigManagement.OptionInfo.ArrangeOrderTypes; }
        }

        private double ArrangeMargin
        {
            get { return this.MainModel.ConfigManagement.OptionInfo.AutoArrangeSpacingPixel; }
        }

        #endregion

        #region Selectable

        public ObservableDictionary<object, FrameworkElement> DroppableElementDic { get; private set; }

        #endregion

        #region PhysicalPageCollection

        /// <summary>
        /// 印刷ページのコレクションを取得する。
        /// </summary>
        public ObservableCollection<PhysicalPage> PhysicalPageCollection
        {
            get { return this.ModeModel.PhysicalPageCollection; }
        }

        #endregion

        #region Ruler

        /// <summary>
        /// Builds a new calculator on every read from the current preview order, page collection,
        /// viewport size and scaling rate, so ruler sizes always reflect the latest state without
        /// caching.
        /// </summary>
        private IRulerSizeCalculator RulerSizeCalculator
        {
            get
            {
                return RulerSizeCalculatorFactory.Create(
                    CurrentPreviewOrder, IsDuplexLayout, ModeModel.PhysicalPageCollection, ScrollViewerViewportSize, ViewScalingRate, true);
            }
        }

        /// <summary>
        /// 定規の描画幅を取得する。
        /// </summary>
        public override double RulerWidth
        {
            get
            {
                // Falls back to 0 if the factory returns null.
                return RulerSizeCalculator?.CalcRulerWidth() ?? 0;
            }
        }

        /// <summary>
        /// 定規の描画高さを取得する。
        /// </summary>
        public override double RulerHeight
        {
            get
            {
                return RulerSizeCalculator?.CalcRulerHeight() ?? 0;
            }
        }
        #endregion

        #region IsIntersect

        /// <summary>
        /// 交差判定用
        /// </summary>
        /// <param name="pageRect">ページの矩形情報</param>
        /// <param name="adornerRect">装飾の矩形情報</param>
        /// <param name="mousePos">マウス位置</param>
        /// <returns></returns>
        public override bool IsIntersect(Rect pageRect, Rect adornerRect, Point mousePos)
        {
            // Only tests whether the mouse point lies inside the page rectangle; the adorner
            // rectangle is not used in this mode.
            return pageRect.Contains(mousePos);
        }

        #endregion

        /// <summary>
        /// 表示倍率スケール変更を実行する。
        /// </summary>
        /// <param name="selectedValue">表示倍率のモード</param>
        public override void ViewScalingExec(ViewScalingTypes selectedValue)
        {
            // After the base applies the new scale, the scrollable width is recomputed and the
            // ruler sizes re-announced, because both depend on ViewScalingRate.
            base.ViewScalingExec(selectedValue);

            this.SetScrollableAreaWidth(true);

            this.NotifyPropertyChanged(nameof(RulerWidth));
            this.NotifyPropertyChanged(nameof(RulerHeight));
        }

        /// <summary>
        /// ページが遷移する前の処理。  
        /// </summary>
        public override void OnPreparationNavigatePage()
        {
            // MainModelが未設定、もしくはMainModel.ModeModelが未設定の場合は処理終了（MainModelが未設定になるケースがあるため）
            if (this.MainModel == null ||
               this.MainModel.ModeModel == null)
            {
                // Nothing to prepare when there is no model to hand settings to.
                return;
            }
            else if (this.IsResizeProcessing || this.IsDragProcessing)
            {
                // Navigation preparation is skipped while a resize or drag is still running, so
                // the model is not handed over mid-gesture.
                return;
            }

            // Drops the per-image UI element records before the model prepares the print setting
            // page, then copies the empty-page print flag into the print settings.
            this.UIElementManageList.Clear();
            this.ModeModel.OnPreparationNavigatePrintSettingPage();
            this.MainModel.PrintSettingInfo.IsPrintEmptyPage = MainModel.ModeModel.IsPrintEmptyPage;
        }

        #region Update Graphic

        internal override IEnumerable GetEditPageViewScaleDic()
        {
            // Offers every scale entry except FitWidth on this page.
            return ViewScalingDefines.ViewScalingDic.Where(dic => dic.Key != ViewScalingTypes.FitWidth);
        }

        internal override void OnPageLoaded(object param)
        {
            // Navigation work runs first so the model is ready before the scale, status bar and
            // ruler sizes are computed from it.
            OnNavigatePage();

            CurrentScalingType = ViewScalingTypes.ModeOriginalValue;

            this.UpdateStatusBar();

            this.NotifyPropertyChanged(nameof(RulerHeight));
            this.NotifyPropertyChanged(nameof(RulerWidth));

            base.OnPageLoaded(param);
        }

        #endregion

        #region View Adjustment

        /// <summary>
        /// Picks an initial scale depending on preview order and also sets the displayed percentage
        /// name as a side effect.
        /// </summary>
        internal override double CalcModeOriginalViewScalingRate(IList targetCollection)
        {
            double rate = 1;

            // Passing true makes the calculator assume both scroll bars are shown, so the chosen
            // scale leaves room for them.
            var calculator = this.GetScalingRateCalculator(targetCollection, true);

            switch (CurrentPreviewOrder)
            {
                case PreviewOrderType.LeftUpToDown:
                    // In the top-to-bottom order the width fit covers at most four pages: with
                    // seven pages the rate is computed for four, with two pages for two.
                    int countMax = Math.Min(4, targetCollection.Count);
                    rate = calculator.CalcWidthScalingRate(
                        countMax, IsDuplexLayout);
                    break;
                case PreviewOrderType.Pages1x:
                case PreviewOrderType.Pages2x:
                    // For the one- and two-column orders the whole content is fitted; any other
                    // order leaves the rate at 1 before correction.
                    rate = calculator.CalcOverallScalingRate();
                    break;
            }

            rate = CorrectScalingRatioToAnyValue(rate);

            // The percentage shown is the scaling value divided by ViewScaleForConsumerFromFLP and
            // rounded to the nearest whole number before being formatted into the resource string.
            int percentValue = (int)Math.Round((CalcScalingValue(rate) / ViewScaleForConsumerFromFLP));
            this.CurrentScalingName = string.Format(
                                    Properties.Resources.STFScaleFormat,
                                    percentValue.ToString());

            return rate;
        }

        internal override double CalcOverallScalingRate(IList targetCollection)
        {
            return this.GetScalingRateCalculator(targetCollection).CalcOverallScalingRate();
        }
        #endregion

        #region Undo/Redo

        /// <summary>
        /// Reacts to property names raised by the base and the models; several names are plain
        /// strings rather than real properties and act as messages.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "GridSpacingPixel":
                    this.NotifyPropertyChanged("GridSpacing");
                    break;
                case "ArrangeOrderTypes":
                case "AutoArrangeSpacingPixel":
                    this.SetArrangeOptionValue();
                    break;
                case "GridVisibility":
                    this.NotifyPropertyChanged(nameof(IsGridVisible));
                    break;
                case "SelectedPreviewOrder":
                    this.NotifyPropertyChanged(nameof(CurrentPreviewOrder));
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));

                    // Only the Overall and FitWidth scales depend on how pages are arranged, so
                    // only those are recomputed when the preview order changes; a fixed percentage
                    // is left as it is.
                    if (CurrentScalingType == ViewScalingTypes.Overall ||
                        CurrentScalingType == ViewScalingTypes.FitWidth)
                    {
                        ViewScalingExec(CurrentScalingType);
                    }
                    break;
                // Page additions or removals change the ruler extent and the paper shown in the
                // status bar, so both are refreshed.
                case nameof(ModeModel.PhysicalPageCollection):
                    this.NotifyPropertyChanged(nameof(PhysicalPageCollection));
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));

                    this.UpdateStatusBar();
                    break;
                // Raised by MediaSizeChanged, including when a size change is rolled back, so the
                // page list and rulers are re-read and a fit-type scale is reapplied.
                case "MEDIA_SIZE_CHANGE":
                    this.NotifyPropertyChanged(nameof(PhysicalPageCollection));
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));

                    if (CurrentScalingType == ViewScalingTypes.Overall ||
                        CurrentScalingType == ViewScalingTypes.FitWidth)
                    {
                        ViewScalingExec(CurrentScalingType);
                    }
                    break;
                // Raised by PageOrientationChanged when it rolls back the selection; handled the
                // same way as a media size change.
                case "PAGE_ORIENTATION_CHANGE":
                    this.NotifyPropertyChanged(nameof(PhysicalPageCollection));
                    this.NotifyPropertyChanged(nameof(RulerWidth));
                    this.NotifyPropertyChanged(nameof(RulerHeight));

                    if (CurrentScalingType == ViewScalingTypes.Overall ||
                        CurrentScalingType == ViewScalingTypes.FitWidth)
                    {
                        ViewScalingExec(CurrentScalingType);
                    }
                    break;
                case nameof(ModeModel.IsBorderless):
                    this.NotifyPropertyChanged(nameof(PrinterMarginVisible));
                    break;
                case nameof(ModeModel.EnableAutoScroll):
                    // Invoking an empty action at Background priority blocks until the dispatcher
                    // has processed the pending work queued at higher priorities, such as layout
                    // and render, before the auto-scroll flag is passed to the view.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                    }, System.Windows.Threading.DispatcherPriority.Background);
                    this.EnableAutoScroll = ModeModel.EnableAutoScroll;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// このインスタンスの破棄。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated disposal returns at once, so the unsubscriptions below run only once.
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Stopping key acceleration first means no further Elapsed callbacks reach this
                // instance after it is torn down.
                this.arrowKeyDownTimer.Dispose();

                // Removing a newly created delegate works because delegates compare equal when
                // target and method match, so each line detaches the handler added in the
                // constructor.
                this.ToolBarVM.ArrangeClicked -= new EventHandler<EventArgs>(this.ArrangeClicked);
                this.ToolBarVM.FitClicked -= new EventHandler<EventArgs>(this.FitClicked);
                this.ToolBarVM.UndoClicked -= new EventHandler<EventArgs>(this.UndoClicked);
                this.ToolBarVM.RedoClicked -= new EventHandler<EventArgs>(this.RedoClicked);
                //トリミングイベント
                this.ToolBarVM.TrimmingClicked -= new EventHandler<EventArgs>(OnTrimming);
                this.ToolBarVM.MarginCutClicked -= new EventHandler<EventArgs>(this.MarginCutClicked);
                this.ToolBarVM.PasteClicked -= new EventHandler<EventArgs>(this.PasteClicked);
                this.ToolBarVM.DeleteClicked -= new EventHandler<EventArgs>(this.DeleteClicked);
                this.ToolBarVM.CopyClicked -= new EventHandler<EventArgs>(this.CopyClicked);
                this.ToolBarVM.CutClicked -= new EventHandler<EventArgs>(this.CutClicked);
                this.ToolBarVM.LeftRotateClicked -= new EventHandler<EventArgs>(this.LeftRotateClicked);
                this.ToolBarVM.RightRotateClicked -= new EventHandler<EventArgs>(this.RightRotateClicked);
                this.ToolBarVM.AlignTopClicked -= new EventHandler<EventArgs>(this.AlignTopClicked);
                this.ToolBarVM.AlignBottomClicked -= new EventHandler<EventArgs>(this.AlignBottomClicked);
                this.ToolBarVM.AlignLeftClicked -= new EventHandler<EventArgs>(this.AlignLeftClicked);
                this.ToolBarVM.AlignRightClicked -= new EventHandler<EventArgs>(this.AlignRightClicked);
                this.ToolBarVM.CenterHorizontalClicked -= new EventHandler<EventArgs>(this.CenterHorizontalClicked);
                this.ToolBarVM.CenterVerticalClicked -= new EventHandler<EventArgs>(this.CenterVerticalClicked);
                this.ToolBarVM.GridClicked -= new EventHandler<EventArgs>(this.GridClicked);
                this.ToolBarVM.BringFrontClicked -= new EventHandler<EventArgs>(this.BringFrontClicked);
                this.ToolBarVM.SendBackClicked -= new EventHandler<EventArgs>(this.SendBackClicked);
                this.ToolBarVM.BringForwardClicked -= new EventHandler<EventArgs>(this.BringForwardClicked);
                this.ToolBarVM.SendBackwardClicked -= new EventHandler<EventArgs>(this.SendBackwardClicked);
                this.ToolBarVM.ChangeObjectSizeClicked -= new EventHandler<EventArgs>(this.ChangeObjectSizeClicked);
                this.ToolBarVM.ViewNormalClicked -= new EventHandler<EventArgs>(this.ViewNormalClicked);
                this.ToolBarVM.View1ColumnClicked -= new EventHandler<EventArgs>(this.View1ColumnClicked);
                this.ToolBarVM.View2ColumnClicked -= new EventHandler<EventArgs>(this.View2ColumnClicked);
                this.ToolBarVM.OnViewScaleUpByButton -= new EventHandler<EventArgs>(this.OnViewScaleUpByButton);
                this.ToolBarVM.OnViewScaleDownByButton -= new EventHandler<EventArgs>(this.OnViewScaleDownByButton);

                this.DragStartDescription.DragStart -= new DragStartDescription.DragStartEventHandler(this.OnDragStart);
                // Each description object is nulled after its handler is detached, so any later
                // use of it by this instance fails instead of acting on a disposed page.
                this.DragStartDescription = null;
                this.DragAcceptDescription.DragAccept -= new DragAcceptDescription.DragAcceptEventHandler(this.OnDragAccept);
                this.DragAcceptDescription = null;
                this.DropedTargetElements.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnDropedDataCollectionChanged);

                this.ResizeDescription.Resizing -= new ResizeDescription.ResizeEventHandler(OnResizing);
                ResizeDescription = null;

                this.TrimmingDescription.OnTrimming -= new TrimmingDescription.TrimmingEventHandler(OnTrimmingExcue);
                this.TrimmingDescription.OnCancel -= new EventHandler(OnTrimmingCancel);
                this.TrimmingDescription = null;

                this.EditSettingAreaVM.FrameBorderChanged -= new EventHandler<IntEventArgs>(this.FrameBorderChanged);
                this.EditSettingAreaVM.GutterEdgeChanged -= new EventHandler<IntEventArgs>(this.GutterEdgeChanged);
                this.EditSettingAreaVM.DocumentDuplexChanged -= new EventHandler<IntEventArgs>(this.DocumentDuplexChanged);
                this.EditSettingAreaVM.PageOrientationChanged -= new EventHandler<StringEventArgs>(this.PageOrientationChanged);
                this.EditSettingAreaVM.MediaSizeChanged -= new EventHandler<StringEventArgs>(this.MediaSizeChanged);
                this.EditSettingAreaVM.MediaTypeChanged -= new EventHandler<StringEventArgs>(this.MediaTypeChanged);

                // Leaves the shared toolbar in a neutral state for the next page: placement
                // disabled and view-line buttons enabled.
                this.ToolBarVM.PlaceIsEnabled = false;
                this.ToolBarVM.ViewLineIsEnabled = true;
                this.PropertyChanged -= new PropertyChangedEventHandler(this.EditSettingAreaVM.NotifyFromEditPagesViewModel);

                // ModeModel is cleared last because the lines above still read through it;
                // UpdateStatusBar checks for this null.
                this.ModeModel = null;
            }

            base.Dispose(disposing);
        }

        #region GridLine

        protected override bool GetIsGridVisible()
        {
            // The grid follows the stored option value, not only the toolbar toggle.
            return this.MainModel.ConfigManagement.OptionInfo.GridVisibility == Visibility.Visible;
        }

        #endregion

        #region Edit Area

        #region Release

        protected override void ReleaseViewResourcesExec(object obj)
        {
            base.ReleaseViewResourcesExec(obj);
            // Clears the drop-target map along with the other view resources, so no stale element
            // is used in a later drag.
            this.DroppableElementDic.CollectionRemoveAll();
        }

        #endregion

        #endregion

        protected override void OnLogicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnLogicalPageCollectionChanged(sender, e);

            // For each logical page removed from the collection, its drop-target entry is removed
            // as well.
            e.OldItemsAction<LogicalPage>(oldItem =>
            {
                this.RemoveDictionaryItems(DroppableElementDic, oldItem);
            });
        }

        #region ScrollableArea

        /// <summary>
        /// Works out how far placed images stick out past the left and right edges of the page
        /// area, so the scrollable area can be widened to reach them.
        /// </summary>
        protected override void SetAllProtrudingWidth()
        {
            // Only the first print page is measured; with no page or no physical pages the current
            // widths are kept.
            var printPage = this.PrintPageCollection.FirstOrDefault();
            if (printPage == null ||
                !printPage.PhysicalPageCollection.Any())
            {
                return;
            }

            double imgMinLeftPos = 0;
            double imgMaxRightPos = 0;

            // The column count from the ruler calculator tells the position calculator how pages
            // sit side by side.
            int columnCount = this.RulerSizeCalculator.CalcPhysicalPageColumnCount();
            this.CalcImageDisplayHorizontalPosition(printPage.PhysicalPageCollection, columnCount, ref imgMinLeftPos, ref imgMaxRightPos);

            // imgMinLeftPos is negative when an image starts left of the page; with a left grid
            // area of 20 and an image at -50 the overhang is 30.
            double leftProtrudingWidth = -(this.LeftGridAreaWidth + imgMinLeftPos);
            double rightProtrudingWidth = imgMaxRightPos - this.RulerWidth - this.RightGridAreaWidth;

            // The right side gets twice the margin the left side gets.
            leftProtrudingWidth += PageLayoutDefine.SCROLLABLE_AREA_MAGIN;
            rightProtrudingWidth += PageLayoutDefine.SCROLLABLE_AREA_MAGIN * 2;

            // Negative overhangs mean nothing sticks out, so they are clamped to 0.
            this.LeftProtrudingWidth = leftProtrudingWidth > 0 ? leftProtrudingWidth : 0;
            this.RightProtrudingWidth = rightProtrudingWidth > 0 ? rightProtrudingWidth : 0;

            // Added after the clamp, so the left width is never below AdditionalProtrudingWidth.
            LeftProtrudingWidth += AdditionalProtrudingWidth;
        }

        /// <summary>
        /// Vertical counterpart of SetAllProtrudingWidth: measures how far images extend above and
        /// below the page area, with the same first-page guard, margins and clamping but no extra
        /// term.
        /// </summary>
        protected override void SetAllProtrudingHeight()
        {
            var printPage = this.PrintPageCollection.FirstOrDefault();
            if (printPage == null ||
                !printPage.PhysicalPageCollection.Any())
            {
                return;
            }

            double imgMinTopPos = 0;
            double imgMaxBottomPos = 0;

            int columnCount = this.RulerSizeCalculator.CalcPhysicalPageColumnCount();
            this.CalcImageDisplayVerticalPosition(printPage.PhysicalPageCollection, columnCount, ref imgMinTopPos, ref imgMaxBottomPos);

            double topProtrudingHeight = -(this.TopGridAreaHeight + imgMinTopPos);
            // The bottom overhang is the lowest image edge minus the ruler height and bottom grid
            // area; for example, an image ending at 900 with a ruler height of 800 and a bottom
            // grid area of 40 sticks out 60.
            double bottomProtrudingHeight = imgMaxBottomPos - this.RulerHeight - this.BottomGridAreaHeight;

            topProtrudingHeight += PageLayoutDefine.SCROLLABLE_AREA_MAGIN;
            bottomProtrudingHeight += PageLayoutDefine.SCROLLABLE_AREA_MAGIN * 2;

            this.TopProtrudingHeight = topProtrudingHeight > 0 ? topProtrudingHeight : 0;
            this.BottomProtrudingHeight = bottomProtrudingHeight > 0 ? bottomProtrudingHeight : 0;
        }

        /// <summary>
        /// In one- and two-column orders the base layout is used; in the top-to-bottom order both
        /// side areas get one margin unit.
        /// </summary>
        protected override void SetAllGridAreaWidth()
        {
            var printPage = this.PrintPageCollection.FirstOrDefault();
            if (printPage == null ||
                printPage.PhysicalPageCollection == null ||
                printPage.PhysicalPageCollection.Count == 0)
            {
                return;
            }

            if (CurrentPreviewOrder == PreviewOrderType.Pages1x ||
                CurrentPreviewOrder == PreviewOrderType.Pages2x)
            {
                base.SetAllGridAreaWidth();
                return;
            }

            // Dividing by the scale keeps the on-screen width constant: at rate 2 the stored width
            // is half a margin unit, at rate 0.5 it is two.
            double gridAreaWidth = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT / this.ViewScalingRate;

            this.LeftGridAreaWidth = gridAreaWidth;
            this.RightGridAreaWidth = gridAreaWidth;

        }

        /// <summary>
        /// Splits the leftover content height between the top and bottom grid areas: the top gets
        /// one margin unit and the bottom gets what remains, never less than one margin unit.
        /// </summary>
        protected override void SetAllGridAreaHeight()
        {
            var printPage = this.PrintPageCollection.FirstOrDefault();
            if (printPage == null ||
                printPage.PhysicalPageCollection == null ||
                printPage.PhysicalPageCollection.Count == 0)
            {
                return;
            }

            // Content height is converted from screen pixels into page units by dividing by the
            // scale.
            double contentHeight = this.ScrollViewerContentSize.Height / this.ViewScalingRate;
            double topProtrudingHeight = this.TopProtrudingHeight;
            // The index label has a fixed screen height, so in page units it grows as the scale
            // shrinks: with rate 0.5 and a label height of 20 it is 40.
            double indexAreaHeight = Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / this.ViewScalingRate);
            // 現在のスケールによって、インデックスエリアの高さを超えているなら、
            if (topProtrudingHeight.SafeMoreThan(indexAreaHeight))
            {
                // 調整。
                topProtrudingHeight -= indexAreaHeight;
            }

            // Subtracts from the available height everything that is not grid area: the part of
            // the top overhang beyond the index label, the bottom overhang, the ruler and the
            // label itself.
            double gridAreaHeight = contentHeight
                - topProtrudingHeight
                - this.BottomProtrudingHeight
                - this.RulerHeight
                - PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / this.ViewScalingRate;

            // The top area receives exactly this margin after flooring, independent of the height
            // left over.
            double marginHeight = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT / this.ViewScalingRate;
            double bottomGridAreaHeight = gridAreaHeight - marginHeight;

            // marginを下回っていたら、marginサイズを入れる。
            if (bottomGridAreaHeight.SafeLessThan(marginHeight))
            {
                bottomGridAreaHeight = marginHeight;
            }

            // こちらはTopをやった後なので、roundしておかないと意図しない大きさになる。
            this.TopGridAreaHeight = Math.Floor(marginHeight);
            // ROUNDしなおし
            this.BottomGridAreaHeight = Math.Floor(bottomGridAreaHeight);
        }

        /// <summary>
        /// Ruler sizes depend on the viewport, so they are re-announced after every viewport
        /// resize, and the side areas and panel size are rebuilt from them.
        /// </summary>
        protected override void OnScrollViewerViewportSizeChanged()
        {
            base.OnScrollViewerViewportSizeChanged();

            this.NotifyPropertyChanged(nameof(RulerWidth));
            this.NotifyPropertyChanged(nameof(RulerHeight));
            this.ResetScrollableAreaWidth();
        }

        protected override void OnViewScalingRateChanged()
        {
            base.OnViewScalingRateChanged();

            // The protrusions are zeroed before the width is recomputed, so values measured at the
            // previous scale do not feed into the new layout.
            this.LeftProtrudingWidth = 0;
            this.RightProtrudingWidth = 0;

            this.SetScrollableAreaWidth(true);
        }

        /// <summary>
        /// Returns screen pixels: the ruler height is multiplied by the scale, then the edit
        /// margins and index label, which are already screen sizes, are added.
        /// </summary>
        protected override double CalcScrollViewerContentHeight()
        {
            double height = 0;

            height += this.RulerHeight * this.ViewScalingRate;
            height += ThicknessExtensions.SumVerticalThickness(PageLayoutDefine.EDIT_PAGE_MARGIN);
            height += PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT;

            // Short content is stretched to the viewport height minus one scroll bar thickness, so
            // the content never falls short of the visible area.
            if (height.SafeLessThan(this.ScrollViewerSize.Height))
            {
                height = this.ScrollViewerSize.Height;
                height -= PageLayoutDefine.SCROLL_BAR_SIZE;
            }

            return height;
        }

        /// <summary>
        /// Same rule as the height: scaled ruler width plus horizontal margins, raised to the
        /// viewport width minus a scroll bar thickness when smaller.
        /// </summary>
        protected override double CalcScrollViewerContentWidth()
        {
            double width = 0;

            width = this.RulerWidth * this.ViewScalingRate;
            width += ThicknessExtensions.SumHorizontalThickness(PageLayoutDefine.EDIT_PAGE_MARGIN);

            if (width.SafeLessThan(this.ScrollViewerSize.Width))
            {
                width = this.ScrollViewerSize.Width;
                width -= PageLayoutDefine.SCROLL_BAR_SIZE;
            }

            return width;
        }
        /// <summary>
        /// 対象となるTopBar、BottomBarの高さを補正、BottomBarに補正を加えたときに丸め込む
        /// </summary>
        protected override void CorrectAllGridAreaHeight()
        {
            // Only the part of the top overhang beyond the index label area adds to the top area;
            // when the overhang is within the label area the correction is 0.
            double indexAreaHeight = Math.Floor(PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT / this.ViewScalingRate);
            double correctedTopGridArea = Math.Max(this.TopProtrudingHeight - indexAreaHeight, 0);

            // TopBarからはみ出ている分を足しておく。
            double topGridArea = Math.Floor(this.TopGridAreaHeight + correctedTopGridArea);

            this.TopGridAreaHeight = Math.Floor(topGridArea);

            // The whole bottom overhang is added, then floored.
            this.BottomGridAreaHeight = Math.Floor(this.BottomGridAreaHeight + this.BottomProtrudingHeight);
        }
        #endregion

        protected override IEnumerable GetPreviewOrderDic()
        {
            // Preview order choices come from a shared item table.
            return ElpItemDictionary.COB_PREVIEW_ORDER;
        }

        #region Private Method

        #region Calculator

        private DisplayPositionCalculator GetDisplayPositionCalculator(IList<PhysicalPage> physicalPageCollection)
        {
            // A new calculator is made per call from the pages and the current scale; the helpers
            // below use it to find image extents in display units.
            return new DisplayPositionCalculator(physicalPageCollection, ViewScalingRate);
        }

        private void CalcImageDisplayHorizontalPosition(IList<PhysicalPage> physicalPageCollection,
            int columnCount,
            ref double minLeftPos,
            ref double maxRightPos)
        {
            this.GetDisplayPositionCalculator(physicalPageCollection).CalcImageHorizontalPosition(
                columnCount, ref minLeftPos, ref maxRightPos);
        }

        private void CalcImageDisplayVerticalPosition(IList<PhysicalPage> physicalPageCollection,
            int columnCount,
            ref double minTopPos,
            ref double maxBottomPos)
        {
            this.GetDisplayPositionCalculator(physicalPageCollection).CalcImageVerticalPosition(
                columnCount, ref minTopPos, ref maxBottomPos);
        }

        /// <summary>
        /// Works on the value from IsDisplayScrollBar; when calcDisplayScrollBar is true both
        /// directions are forced on so the rate leaves room for scroll bars.
        /// </summary>
        private IScalingRateCalculator GetScalingRateCalculator(IList targetCollection, bool calcDisplayScrollBar = false)
        {
            var displayScrollbar = this.IsDisplayScrollBar;
            if (calcDisplayScrollBar)
            {
                displayScrollbar.XDirValue = true;
                displayScrollbar.YDirValue = true;
            }

            return ScalingRateCalculatorFactory.Create(
                              targetCollection.Cast<IOperationInfo>(),
                   this.ScrollViewerSize, displayScrollbar,
                   true, CurrentPreviewOrder, this.IsDuplexLayout);
        }

        #endregion

        #region Select Area

        /// <summary>
        /// すべてのページを選択状態にする。
        /// </summary>
        /// <param name="param"></param>
        private void OnSelectAllPage(object param)
        {
            // Selecting all is ignored during drag, resize or trimming so the selection does not
            // change under an active gesture.
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode)
            {
                return;
            }

            using (new WaitCursor())
            {
                // The wait cursor stays until layout has caught up with the new selection.
                this.ModeModel.SelectAllObject();

                WindowUtility.WaitForUpdateLayout();
            }
        }

        #endregion

        /// <summary>
        /// Handles one arrow-key move step using the current ObjectMovingValue, which the
        /// key-repeat timer may have raised.
        /// </summary>
        private void OnKeyDownObjectMove(object param)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing || this.IsTrimmingMode)
            {
                return;
            }

            // Only a Key parameter is accepted; anything else is ignored.
            if (!(param is Key))
            {
                return;
            }

            // GetMoveObjectDelegate maps the four arrow keys to the model's move methods; the
            // scroll area is refreshed and the page marked as edited only when the move method
            // reports that something moved.
            if (this.GetMoveObjectDelegate((Key)param).Invoke(this.ObjectMovingValue))
            {
                this.SetScrollableAreaWidth();
                ModeModel.IsUserObjectChanged = true;
            }
        }

        #region Timer Event

        /// <summary>
        /// Starts a key-move session: the step restarts at the minimum, the timer begins raising
        /// it, and each selected image's starting position is recorded in selection order for
        /// ArrowKeyUp to pair with.
        /// </summary>
        private void ArrowKeyDown(object param)
        {
            if (!(this.IsTrimmingMode || this.IsDragProcessing || this.IsResizeProcessing))
            {
                this.arrowKeyDownTimer.Start();
                this.ObjectMovingValue = EditLimitationDefine.OBJECT_MOVE_AMOUNT_MIN;

                foreach (var item in this.SelectedImageInfoCollection)
                {
                    this.ModeModel.HoldImageKeyMoveSource(item);
                }
            }
        }

        #region Timer Event

        /// <summary>
        /// タイマを実行した際に呼ばれるイベント
        /// </summary>
        private void OnElapsedTimer(object sender, ElapsedEventArgs e)
        {
            // The tick is handled on the UI thread; a tick arriving after the timer was stopped is
            // ignored.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => this.OnElapsedTimer(sender, e)));
                return;
            }

            if (!this.arrowKeyDownTimer.Enabled)
            {
                return;
            }

            // The first tick replaces the minimum with OBJECT_MOVE_AMOUNT_OFFSET and each later
            // tick adds another offset, so after n ticks the step is n times the offset.
            if (this.ObjectMovingValue == EditLimitationDefine.OBJECT_MOVE_AMOUNT_MIN)
            {
                this.ObjectMovingValue = EditLimitationDefine.OBJECT_MOVE_AMOUNT_OFFSET;
            }
            else
            {
                this.ObjectMovingValue += EditLimitationDefine.OBJECT_MOVE_AMOUNT_OFFSET;
            }

            // Once the step reaches or passes the maximum the timer stops, and the step stays at
            // that value until the key is released.
            if (this.ObjectMovingValue >= EditLimitationDefine.OBJECT_MOVE_AMOUNT_MAX)
            {
                this.arrowKeyDownTimer.Stop();
            }
        }

        #endregion

        /// <summary>
        /// Ends a key-move session: the timer is stopped, destinations are recorded and the model
        /// commits the move before the step returns to the minimum.
        /// </summary>
        private void ArrowKeyUp(object param)
        {
            if (!(this.IsTrimmingMode || this.IsDragProcessing || this.IsResizeProcessing))
            {
                this.arrowKeyDownTimer.Stop();

                // 同じ順序で選択オブジェクトを更新
                foreach (var item in this.SelectedImageInfoCollection)
                {
                    // The index is the item's position in the selection, which matches the order
                    // in which ArrowKeyDown recorded the sources.
                    int movedIndex = this.SelectedImageInfoCollection.IndexOf(item);
                    this.ModeModel.HoldImageKeyMoveDestination(movedIndex);
                }

                // Called after every destination is recorded so the model can finish the whole
                // move as one step.
                this.ModeModel.ArrowKeyUp();

                this.ObjectMovingValue = EditLimitationDefine.OBJECT_MOVE_AMOUNT_MIN;
            }
        }
        #endregion

        /// <summary>
        /// 空白の物理ページを追加する。
        /// </summary>
        /// <param name="param"></param>
        private void AddEmptyPhysicalPage(object param)
        {
            // Adding a page is refused during trimming, drag or resize.
            if (!(this.IsTrimmingMode || this.IsDragProcessing || this.IsResizeProcessing))
            {
                this.ModeModel.AddEmptyPhysicalPage();
            }
        }

        /// <summary>
        /// 指定された物理ページを削除する。
        /// </summary>
        /// <param name="param"></param>
        private void DeletePhysicalPage(object param)
        {
            if (!(this.IsTrimmingMode || this.IsDragProcessing || this.IsResizeProcessing))
            {
                // The command parameter must be the PhysicalPage to delete; null or any other type
                // is ignored.
                if (param == null || !(param is PhysicalPage))
                {
                    return;
                }

                this.ModeModel.DeletePhysicalPage((PhysicalPage)param);
                // Deleting a page can remove selected images, so the selection is rebuilt
                // afterwards.
                this.UpdateSelectedImageInfoCollection();
            }
        }

        #region Drag Event

        /// <summary>
        /// Records the source of each dragged image with its start position, paired by index;
        /// DragStartPosList must have at least as many entries as the dragged items.
        /// </summary>
        private void OnDragStart(object sender, DragStartEventArgs e)
        {
            if (this.IsTrimmingMode == false &&
                 e.DragItem is ObservableCollection<ImageInfo>)
            {
                // Only the free-layout event arguments carry start positions; other argument types
                // leave the source list untouched.
                var evtArgs = e as DragStartForFLConsumerEventArgs;
                if (evtArgs != null)
                {
                    var items = (ObservableCollection<ImageInfo>)e.DragItem;

                    // The previous drag's sources are discarded so that the indexes used in
                    // OnDragAccept line up with this drag.
                    this.ModeModel.DragDropSourceList.Clear();

                    for (int i = 0; i < items.Count; i++)
                    {
                        this.ModeModel.HoldImageMoveSource(
                            items[i], evtArgs.DragStartPosList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Completes a drag by pairing each recorded source with the destination at the same index,
        /// then moving them in one model call.
        /// </summary>
        private void OnDragAccept(object sender, DragAcceptEventArgs e)
        {
            if (this.IsTrimmingMode)
            {
                return;
            }

            // The drop is handled only when the destination list has exactly as many entries as
            // sources were recorded; otherwise nothing moves.
            if (e.DragDstItem is IList &&
                 ((IList)e.DragDstItem).Count == this.ModeModel.DragDropSourceList.Count)
            {
                var evtArgs = e as DragAcceptForFLConsumerEventArgs;
                if (evtArgs != null)
                {
                    var dragDstCollection = (IList)e.DragDstItem;

                    for (int i = 0; i < this.ModeModel.DragDropSourceList.Count; i++)
                    {
                        var dropTarget = this.DroppableElementDic.Where(pair => pair.Key == dragDstCollection[i]).First();

                        Point dragPos = evtArgs.DragAcceptPosList[i];

                        // In stack mode the drop point is shifted by the offset between the
                        // dragged element and the image's drawn element, both measured in the drop
                        // target's coordinates and multiplied by the scale.
                        if (evtArgs.IsStackMode)
                        {
                            IOperationInfo moveItem = this.ModeModel.DragDropSourceList[i].SrcElement;
                            var moveDrawElement = this.ImageInfoCanvasDic
                                .Where(kvp => kvp.Key == moveItem)
                                .Select(kvp => kvp.Value)
                                .FirstOrDefault();

                            Point startPos = evtArgs.DragItem.TranslatePoint(new Point(), dropTarget.Value);
                            Point drawStartPos = moveDrawElement.TranslatePoint(new Point(), dropTarget.Value);

                            // For example, with the dragged element at (100, 50), the drawn
                            // element at (90, 40) and rate 2, the drop point moves by (20, 20).
                            Vector movePos = startPos - drawStartPos;

                            dragPos += movePos * this.ViewScalingRate;
                        }

                        this.ModeModel.HoldImageMoveDestination(
                            (IPageElementContainer)dragDstCollection[i],
                            dragPos,
                            evtArgs.IsStackMode,
                            i);
                    }

                    // 選択状態の解除。
                    // コレクションから削除される画像に対し、
                    // ViewModel側のDependencyPropertyがFalseになる前にコレクションが空になってしまう。
                    // リストの参照が欲しいので、コピーする。
                    var selectedImageInfoList = this.SelectedImageInfoCollection.ToList();

                    this.SelectedImageInfoCollection.Clear();

                    // The model moves every held source to its held destination using the current
                    // scale.
                    this.ModeModel.Move(ViewScalingRate);

                    // Layout must settle before the copied items are re-added so the removed and
                    // re-created visuals pick up their selected state.
                    if (selectedImageInfoList.Count > 0)
                    {
                        WindowUtility.WaitForUpdateLayout();
                        selectedImageInfoList.ForEach(
                            ii => this.SelectedImageInfoCollection.Add(ii));
                    }

                    this.SetScrollableAreaWidth();
                    ModeModel.IsUserObjectChanged = true;

                    // Forces a full collection, runs pending finalizers, then collects again so
                    // objects released by those finalizers are reclaimed as well.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                }
            }
        }
        #endregion

        /// <summary>
        /// 自動配置ボタンが押されたときの処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント情報</param>
        private void ArrangeClicked(object sender, EventArgs e)
        {
            // Auto-arrange is ignored during drag, resize and trimming.
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode)
            {
                return;
            }

            // The model rearranges first; the selection is then rebuilt against the new layout
            // under a wait cursor.
            this.ModeModel.AutoArrange(sender, false);

            using (new WaitCursor())
            {
                this.UpdateSelectedImageInfoCollection();
                this.SetScrollableAreaWidth(true);

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 全数切りボタンが押されたときの処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント情報</param>
        private void FitClicked(object sender, EventArgs e)
        {
            // Fit acts on the current selection and is skipped when nothing is selected or
            // trimming is active.
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            // 全数切りが実行しないなら早期Returnさせて処理の呼び出し速度を上げる
            if (this.SelectedImageInfoCollection.Count == 0 || this.IsTrimmingMode)
            {
                return;
            }

            var transformList = new List<GeneralTransform>();

            // One transform is built per managed UI element, in list order, mapping between the
            // element's canvas and its image; the model receives them as a list.
            foreach (UIElementManage uiElementManage in this.UIElementManageList)
            {
                GeneralTransform transform =
                    this.GeneralTransformGenerator.Generate(uiElementManage.ImageInfoBindCanvas, uiElementManage.ObjectImage);

                transformList.Add(transform);
            }

            this.ModeModel.Fit(transformList);

            this.UpdateSelectedImageInfoCollection();
            this.SetScrollableAreaWidth(true);
            ModeModel.IsUserObjectChanged = true;
        }

        /// <summary>
        /// Turns each resized element into a ScalingInfo and applies all of them in one model call.
        /// </summary>
        private void OnResizing(object sender, ResizeEventArgs events)
        {
            List<ScalingInfo> infos = new List<ScalingInfo>();
            bool skipStack = false;
            foreach (ResizeEventArgsElement e in events.ElementList)
            {
                // Elements whose data context is not an ImageInfo are skipped.
                ImageInfo info = e.TargetObject?.AsCast<FrameworkElement>()?.DataContext?.AsCast<ImageInfo>();
                if (info != null)
                {
                    Rect newRect = new Rect(e.NewPosition, e.NewSize);
                    Rect oldRect = new Rect(e.OldPosition, e.OldSize);
                    // Once any element asks to skip the undo stack the flag stays true for the
                    // whole batch.
                    skipStack = e.SkipStack ? true : skipStack;
                    //新サイズ、旧サイズの幅を比較
                    if (oldRect.Width > 0 && oldRect.Height > 0)
                    {
                        double widthScale = newRect.Width / oldRect.Width;
                        double heightScale = newRect.Height / oldRect.Height;
                        // The larger of the two ratios is used: going from 100x50 to 150x60 gives
                        // 1.5 and 1.2, so the bias is 1.5.
                        double bias = Math.Max(widthScale, heightScale);

                        UIElement canvas = e.ImageContainer.AsCast<UIElement>();
                        UIElement image = e.ImageCtrl.AsCast<UIElement>();
                        GeneralTransform transform = this.GeneralTransformGenerator.Generate(canvas, image);

                        infos.Add(new ScalingInfo(bias, newRect, transform, info));
                    }
                }
            }
            // All elements go to the model in one call, even when the list is empty.
            this.ModeModel.Scaling(null, infos, skipStack);
            this.SetScrollableAreaWidth();
            this.ModeModel.IsUserObjectChanged = true;
        }

        /// <summary>
        /// Undoボタンが押された場合のイベント。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UndoClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            // The whole undo runs under IsUndoRedo, which makes AutoArrangeExecuteConf answer yes
            // without a dialog and lets MediaSizeChanged skip its layout wait.
            if (this.ModeModel.CanExecuteUndo())
            {
                using (new WaitCursor())
                {
                    this.ModeModel.IsUndoRedo = true;

                    // Read before Undo runs, since afterwards the next undo command is a different
                    // one.
                    var undoCommand = MainModel.ModeModel.OperationMgr.NextUndoCommand;

                    this.ModeModel.Undo();

                    // Drops selected images that the undone command removed before the selection
                    // is rebuilt.
                    this.OnUndoRedoExecuted(undoCommand);

                    // 選択状態の解除。
                    // コレクションから削除される画像に対し、
                    // ViewModel側のDependencyPropertyがFalseになる前にコレクションが空になってしまう。
                    // リストの参照が欲しいので、コピーする。
                    var selectedImageInfoList = this.SelectedImageInfoCollection.ToList();

                    this.SelectedImageInfoCollection.Clear();
                    // Layout is waited on between clearing and re-adding so each image's visual
                    // sees its deselection before it is selected again.
                    WindowUtility.WaitForUpdateLayout();

                    if (selectedImageInfoList.Count > 0)
                    {
                        selectedImageInfoList.ForEach(
                            ii => this.SelectedImageInfoCollection.Add(ii));
                    }

                    WindowUtility.WaitForUpdateLayout();

                    // Cleared only after the final layout wait so any handler reacting during the
                    // undo still sees the flag set.
                    this.ModeModel.IsUndoRedo = false;
                }
            }
        }

        /// <summary>
        /// Redoボタンが押された場合のイベント。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RedoClicked(object sender, EventArgs e)
        {
            // Mirrors UndoClicked step for step, using the next redo command and Redo.
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.ModeModel.CanExecuteRedo())
            {
                using (new WaitCursor())
                {
                    this.ModeModel.IsUndoRedo = true;

                    var redoCommand = MainModel.ModeModel.OperationMgr.NextRedoCommand;

                    this.ModeModel.Redo();

                    this.OnUndoRedoExecuted(redoCommand);

                    // 選択状態の解除。
                    // コレクションから削除される画像に対し、
                    // ViewModel側のDependencyPropertyがFalseになる前にコレクションが空になってしまう。
                    // リストの参照が欲しいので、コピーする。
                    var selectedImageInfoList = this.SelectedImageInfoCollection.ToList();

                    this.SelectedImageInfoCollection.Clear();
                    WindowUtility.WaitForUpdateLayout();

                    if (selectedImageInfoList.Count > 0)
                    {
                        selectedImageInfoList.ForEach(
                            ii => this.SelectedImageInfoCollection.Add(ii));
                    }

                    WindowUtility.WaitForUpdateLayout();

                    this.ModeModel.IsUndoRedo = false;
                }
            }
        }

        #region Trimming

        /// <summary>
        /// Toggles trimming mode for the first selected image, narrowing the selection to that one
        /// image.
        /// </summary>
        private void OnTrimming(object sender, EventArgs e)
        {
            // With no selection collection or an active resize, trimming mode is turned off
            // instead of toggled.
            if (this.SelectedImageInfoCollection == null ||
                this.IsResizeProcessing)
            {
                this.IsTrimmingMode = false;
                return;
            }

            ImageInfo firstSelectedImageInfo = this.SelectedImageInfoCollection.FirstOrDefault();
            this.SelectedImageInfoCollection.Clear();
            if (firstSelectedImageInfo != null)
            {
                this.SelectedImageInfoCollection.Add(firstSelectedImageInfo);
            }
            //もし複数選択されていたら、トリミングは実行しない
            this.IsTrimmingMode = this.SelectedImageInfoCollection.Count == 1 && !this.IsTrimmingMode;
            // Reset each time the mode is toggled.
            this.ModeModel.IsTrimmingUndoCommandSet = false;
            this.SetScrollableAreaWidth();
        }

        /// <summary>
        /// Applies a trimming rectangle drawn by the user to the first managed image.
        /// </summary>
        private void OnTrimmingExcue(object sender, TrimmingEventArgs e)
        {
            // Requires the first managed element to have its overall grid and image; skipped
            // during a resize.
            if (this.UIElementManageList.First().EditAreaOverallGrid == null ||
                this.UIElementManageList.First().ObjectImage == null ||
                this.IsResizeProcessing)
            {
                return;
            }
            UIElement canvas = this.UIElementManageList.First().ImageInfoBindCanvas;
            UIElement image = this.UIElementManageList.First().ObjectImage;
            // The third argument false builds the reverse of the canvas-to-image transform built a
            // few lines below, so the two map in opposite directions.
            GeneralTransform reverseTransform = this.GeneralTransformGenerator.Generate(canvas, image, false);
            // デバイス依存単位で取得されるので、デバイス非依存単位に変換する
            Point startPointOnImage = reverseTransform.Transform(e.StartPos);
            Point endPointOnImage = reverseTransform.Transform(e.EndPos);

            GeneralTransform transform = this.GeneralTransformGenerator.Generate(canvas, image);

            // 回転していれば角度を戻す。
            int? angle = (image as FrameworkElement)?.DataContext?.AsCast<ImageInfo>()?.RotateAngle;
            // Start and end points are adjusted in place against the image's clip bounds before
            // being handed to the model.
            RoundTrimmingPos(sender, image.Clip.Bounds, angle ?? 0, ref startPointOnImage, ref endPointOnImage);

            this.ModeModel.Trimming(sender, startPointOnImage, endPointOnImage, transform);

            this.SetScrollableAreaWidth();
            ModeModel.IsUserObjectChanged = true;
        }

        private void OnTrimmingCancel(object sender, EventArgs e)
        {
            this.IsTrimmingMode = false;
        }

        #endregion

        /// <summary>
        /// フレームボーダー値変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrameBorderChanged(object sender, IntEventArgs e)
        {
            // The int payload is cast to FrameBorder and applied with the wait cursor held until
            // layout settles; the gutter and duplex handlers below follow the same pattern.
            using (new WaitCursor())
            {
                this.ModeModel.SetFrameBorder((FrameBorder)e.Param);

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// ノド値変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GutterEdgeChanged(object sender, IntEventArgs e)
        {
            using (new WaitCursor())
            {
                this.ModeModel.SetGutterEdge((GutterEdge)e.Param);

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 両面印刷値変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentDuplexChanged(object sender, IntEventArgs e)
        {
            using (new WaitCursor())
            {
                this.ModeModel.DocumentDuplexChanged((Duplex)e.Param);

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// Decides whether a paper change may go ahead and sets ModeModel.IsAutoArrangeExec to say
        /// whether objects are rearranged.
        /// </summary>
        private bool AutoArrangeExecuteConf()
        {
            // During undo or redo the change always goes ahead without a dialog and
            // IsAutoArrangeExec keeps its current value.
            if (this.ModeModel.IsUndoRedo)
            {
                return true;
            }

            // With no user edits the change goes ahead with arranging; with edits the user is
            // asked.
            bool execute = true;
            if (ModeModel.IsUserObjectChanged)
            {
                execute = false;
                this.DialogMessenger.Raise(
                    new DialogMessage(
                        Resources.WTLTitleName,
                        DialogType.Confirmation,
                        Resources.MEBObjectChanged,
                        IconType.None),
                        m =>
                {
                    DialogViewModel vm = m.Response as DialogViewModel;
                    // IsCancelButtonClicked goes ahead without arranging, IsCancelClicked stops
                    // the change, IsOkButtonClicked goes ahead with arranging; any other response
                    // leaves execute false.
                    if (vm.IsCancelButtonClicked)
                    {
                        this.ModeModel.IsAutoArrangeExec = false;
                        execute = true;
                    }
                    else if (vm.IsCancelClicked)
                    {
                        execute = false;
                    }
                    else if (vm.IsOkButtonClicked)
                    {
                        this.ModeModel.IsAutoArrangeExec = true;
                        execute = true;
                    }
                });
            }
            else
            {
                ModeModel.IsAutoArrangeExec = true;
            }

            return execute;
        }

        /// <summary>
        /// 用紙の向き変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageOrientationChanged(object sender, StringEventArgs e)
        {
            string newOrientation = e.Param;
            // The event carries a display name; it is converted to the internal name so it can be
            // compared with the model's orientation.
            string nameValue = CpptOperations.GetNameFromDispName(
                this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_ORIENTATION, newOrientation);

            if (this.ModeModel.PageOrientation.Equals(nameValue))
            {
                return;
            }
            else if (!AutoArrangeExecuteConf())
            {
                // 中断時の値戻し
                string oldOrientation = CpptOperations.GetDispNameFromName(
                        this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_ORIENTATION, ModeModel.PageOrientation);
                CpptOperations.SetElementSelectOption(
                    this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_ORIENTATION, oldOrientation);
                // The notification reaches the setting area through the forwarding set up in the
                // constructor and makes this page re-read pages, rulers and fit scale.
                this.NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");

                return;
            }

            using (new WaitCursor())
            {
                // The model receives the display name from the event, not the converted internal
                // name.
                this.ModeModel.PageOrientationChange(e.Param);

                this.UpdateSelectedImageInfoCollection();
                this.SetScrollableAreaWidth();

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 用紙サイズ値変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaSizeChanged(object sender, StringEventArgs e)
        {
            string newMediaSize = e.Param;

            // UI変換(e.ParamがResource.CMBCustomSizeのとき、COB_MEDIA_SIZEでカスタムに当たるものに変換する)
            if (e.Param.Equals(Resources.CMBCustomSize))
            {
                // The custom-size label from the combo box is replaced by the display name that
                // the print settings use for the custom option, so it compares with curMediaSize.
                newMediaSize = Elp.Config.CpptOperations.GetDispNameFromName(
                    MainModel.PrintSettingInfo.CPPT,
                    CPPTDefine.PAGE_MEDIA_SIZE,
                    CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE);
            }

            // 用紙設定が同設定値ならば、以降処理なし(カスタム対応)
            if (this.ModeModel.curMediaSize.Equals(newMediaSize))
            {
                // For the custom size, a repeated selection is ignored only when both width and
                // height in the print settings still equal the model's values; otherwise the new
                // custom dimensions go ahead.
                if (e.Param.Equals(Resources.CMBCustomSize))
                {
                    if (ModeModel.CurMicrometerCustomWidth == 
                        Elp.Config.CpptOperations.GetParameterValue(
                        MainModel.PrintSettingInfo.CPPT,
                        CPPTDefine.PAGE_MEDIA_SIZE_WIDTH)
                        && ModeModel.CurMicrometerCustomHeight ==
                        Elp.Config.CpptOperations.GetParameterValue(
                        MainModel.PrintSettingInfo.CPPT,
                        CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT))
                    {
                        return;                        
                    }
                }
                else
                {
                    return;
                }
            }

            // カスタムサイズ取消しエラー表示中の場合には、以降処理なし
            if (EditSettingAreaVM.IsCancelMediaSizeChange)
            {
                // Checked before the dialog so that any MediaSizeChanged raised while a rollback
                // below is running returns here.
                return;
            }

            // 編集内容確認ダイアログ
            if (!AutoArrangeExecuteConf())
            {
                // Saved before anything changes so the rollback can restore it.
                string prevMediaSize = ModeModel.curMediaSize;         

                // カスタムサイズ取消しをして、エラー表示を本クラスから行うため設定値を変更する。
                EditSettingAreaVM.IsCancelMediaSizeChange = true;

                // カスタムからの再選択でエラーの場合は、カスタム値に戻る
                if (ModeModel.curMediaSize.Equals(
                    CpptOperations.GetDispNameFromName(
                    MainModel.PrintSettingInfo.CPPT,
                    CPPTDefine.PAGE_MEDIA_SIZE, 
                    CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)))
                {
                    CpptOperations.SetElementSelectOption(
                        MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, newMediaSize);
                    this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
                }

                // 取り消しの場合は、元の設定値に戻す。
                CpptOperations.SetElementSelectOption(
                    MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, prevMediaSize);
                this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");

                // Cleared only after both rollback notifications have been raised.
                EditSettingAreaVM.IsCancelMediaSizeChange = false;

                return;
            }

            using (new WaitCursor())
            {
                //自動配置の実行有無に合わせた用紙サイズ設定
                this.ModeModel.MediaSizeChange(newMediaSize, false);

                this.UpdateSelectedImageInfoCollection();
                this.SetScrollableAreaWidth();
                this.UpdateStatusBar();

                // During undo or redo the layout wait is skipped; the undo handler waits for
                // layout itself afterwards.
                if (!this.ModeModel.IsUndoRedo)
                {
                    WindowUtility.WaitForUpdateLayout();
                }
            }
        }
        /// <summary>
        /// 用紙種類変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaTypeChanged(object sender, StringEventArgs e)
        {
            // Media type changes go straight to the model with no confirmation.
            using (new WaitCursor())
            {
                this.ModeModel.MediaTypeChange(e.Param);

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 余白カット
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MarginCutClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            // The model decides whether margin cut applies; otherwise the click does nothing.
            if (this.ModeModel.CanExecuteMarginCut())
            {
                using (new WaitCursor())
                {
                    var transformList = new List<GeneralTransform>();

                    foreach (UIElementManage uiElementManage in this.UIElementManageList)
                    {
                        GeneralTransform transform =
                            this.GeneralTransformGenerator.Generate(uiElementManage.ImageInfoBindCanvas, uiElementManage.ObjectImage);

                        transformList.Add(transform);
                    }

                    this.ModeModel.MarginCut(sender, transformList);

                    this.SetScrollableAreaWidth();
                    ModeModel.IsUserObjectChanged = true;

                    WindowUtility.WaitForUpdateLayout();
                }
            }
        }

        /// <summary>
        /// クリップボードへのコピー。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode)
            {
                return;
            }

            // Copy leaves the page unchanged, so the edit flag is not set.
            this.ModeModel.Copy();
        }

        /// <summary>
        /// クリップボードから貼り付ける。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode)
            {
                return;
            }

            this.ModeModel.Paste();

            // Pasting adds objects, so the scrollable area is reset rather than only recomputed.
            this.ResetScrollableAreaWidth();
            ModeModel.IsUserObjectChanged = true;
        }

        /// <summary>
        /// 選択ファイルの削除。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            // Delete needs a selection and is refused during trimming.
            if (this.SelectedImageInfoCollection.Count == 0 || this.IsTrimmingMode)
            {
                return;
            }

            this.ModeModel.Delete();

            this.ResetScrollableAreaWidth(true);
            ModeModel.IsUserObjectChanged = true;
        }

        /// <summary>
        /// FLエディタでカットを行った場合の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CutClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode)
            {
                return;
            }

            // The page is marked as edited after a cut, as after paste or delete.
            this.ModeModel.Cut();

            this.ResetScrollableAreaWidth(true);
            ModeModel.IsUserObjectChanged = true;
        }

        /// <summary>
        /// 左回転イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生情報</param>
        private void LeftRotateClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            using (new WaitCursor())
            {
                // The model decides whether a 90-degree turn is allowed; the scroll reset and edit
                // flag run either way.
                if (this.ModeModel.CanExecuteRotate(-90))
                {
                    this.ModeModel.Rotate(-90);
                }

                this.ResetScrollableAreaWidth(true);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 右回転イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生情報</param>
        private void RightRotateClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            using (new WaitCursor())
            {
                if (this.ModeModel.CanExecuteRotate(90))
                {
                    this.ModeModel.Rotate(90);
                }

                this.ResetScrollableAreaWidth(true);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 上揃え。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignTopClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            // Aligning needs at least one image in the model and is refused during trimming; the
            // center handlers below use the same checks.
            if (this.IsTrimmingMode ||
                this.ModeModel.ImageInfoCollection == null ||
                this.ModeModel.ImageInfoCollection.Count == 0)
            {
                return;
            }

            using (new WaitCursor())
            {
                var transformList = new List<GeneralTransform>();

                // Builds the canvas-to-image transforms for all managed elements before the model
                // aligns them.
                this.AddGeneralTransform(transformList);

                this.ModeModel.AlignTop(sender, transformList);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 下揃え。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignBottomClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode ||
                this.ModeModel.ImageInfoCollection == null ||
                this.ModeModel.ImageInfoCollection.Count == 0)
            {
                return;
            }

            using (new WaitCursor())
            {
                var transformList = new List<GeneralTransform>();

                this.AddGeneralTransform(transformList);

                this.ModeModel.AlignBottom(sender, transformList);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 左揃え。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignLeftClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode ||
                this.ModeModel.ImageInfoCollection == null ||
                this.ModeModel.ImageInfoCollection.Count == 0)
            {
                return;
            }

            using (new WaitCursor())
            {
                var transformList = new List<GeneralTransform>();

                this.AddGeneralTransform(transformList);

                this.ModeModel.AlignLeft(sender, transformList);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 右揃え。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignRightClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode ||
                this.ModeModel.ImageInfoCollection == null ||
                this.ModeModel.ImageInfoCollection.Count == 0)
            {
                return;
            }

            using (new WaitCursor())
            {
                var transformList = new List<GeneralTransform>();

                this.AddGeneralTransform(transformList);

                this.ModeModel.AlignRight(sender, transformList);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 上下中央揃え。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CenterVerticalClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode ||
                this.ModeModel.ImageInfoCollection == null ||
                this.ModeModel.ImageInfoCollection.Count == 0)
            {
                return;
            }

            using (new WaitCursor())
            {
                var transformList = new List<GeneralTransform>();

                this.AddGeneralTransform(transformList);

                this.ModeModel.CenterVertical(sender, transformList);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 左右中央揃え。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CenterHorizontalClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            if (this.IsTrimmingMode ||
                this.ModeModel.ImageInfoCollection == null ||
                this.ModeModel.ImageInfoCollection.Count == 0)
            {
                return;
            }

            using (new WaitCursor())
            {
                var transformList = new List<GeneralTransform>();

                this.AddGeneralTransform(transformList);

                this.ModeModel.CenterHorizontal(sender, transformList);
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// Returns the model's move method for the four arrow keys and null for any other key.
        /// </summary>
        private Func<double, bool> GetMoveObjectDelegate(Key key)
        {
            Func<double, bool> moveProcess = null;

            switch (key)
            {
                case Key.Up:
                    moveProcess = this.ModeModel.ObjectMoveUp;
                    break;
                case Key.Down:
                    moveProcess = this.ModeModel.ObjectMoveDown;
                    break;
                case Key.Left:
                    moveProcess = this.ModeModel.ObjectMoveLeft;
                    break;
                case Key.Right:
                    moveProcess = this.ModeModel.ObjectMoveRight;
                    break;
            }

            return moveProcess;
        }

        /// <summary>
        /// グリッド表示。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridClicked(object sender, EventArgs e)
        {
            // Flips the grid state only; the stored option value is read back through
            // GetIsGridVisible.
            this.IsGridVisible = !this.IsGridVisible;
        }

        /// <summary>
        /// 最前面へ移動。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BringFrontClicked(object sender, EventArgs e)
        {
            // Layer-order changes run without drag or trimming checks and always mark the page as
            // edited; the three handlers below do the same.
            using (new WaitCursor())
            {
                this.ModeModel.BringFront();
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 最背面へ移動。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendBackClicked(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                this.ModeModel.SendBack();
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 前面へ移動。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BringForwardClicked(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                this.ModeModel.BringForward();
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// 背面へ移動。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendBackwardClicked(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                this.ModeModel.SendBackward();
                ModeModel.IsUserObjectChanged = true;

                WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// オブジェクトサイズの設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeObjectSizeClicked(object sender, EventArgs e)
        {
            if (this.IsDragProcessing || this.IsResizeProcessing)
            {
                return;
            }

            // 選択がないならば処理終了
            if (this.SelectedImageInfoCollection.Count == 0 || this.IsTrimmingMode)
            {
                return;
            }

            SizeUnitTypes viewSizeUnit = this.MainModel.ConfigManagement.OptionInfo.ViewSizeUnit;
            // Captures the selected images' sizes in the configured display unit; the same object
            // is shared with the dialog and later turned into the scaling list.
            var oldObjSizeInfo = new ObjectsSizeChange(this.ModeModel.SelectedImageInfoCollection, viewSizeUnit);

            var dialogViewModel = new ChangeObjectSizeWindowViewModel(oldObjSizeInfo, viewSizeUnit);
            var changeObjectDialog = new ChangeObjectSizeWindow()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = dialogViewModel
            };

            // TrueならばViewへ反映する
            bool? result = changeObjectDialog.ShowDialog();
            // ShowDialog returns null or false when the dialog is closed without confirming; only
            // true applies the change.
            if (result == true)
            {
                this.ModeModel.Scaling(oldObjSizeInfo, oldObjSizeInfo.GetScalingInfoList(), false);
                this.SetScrollableAreaWidth();
                this.ModeModel.IsUserObjectChanged = true;
            }
        }

        /// <summary>
        /// 通常表示。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewNormalClicked(object sender, EventArgs e)
        {
            // Switching the view layout is left to the model's check, but the scrollable area is
            // reset either way; the 1-column and 2-column handlers below do the same.
            if (this.ModeModel.CanExecuteViewLine())
            {
                this.ModeModel.ViewLine(PreviewOrderType.LeftUpToDown);
            }

            this.ResetScrollableAreaWidth(true);
        }

        /// <summary>
        /// 1列表示。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void View1ColumnClicked(object sender, EventArgs e)
        {
            if (this.ModeModel.CanExecuteViewLine())
            {
                this.ModeModel.ViewLine(PreviewOrderType.Pages1x);
            }

            this.ResetScrollableAreaWidth(true);
        }

        /// <summary>
        /// 2列表示。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void View2ColumnClicked(object sender, EventArgs e)
        {
            if (this.ModeModel.CanExecuteViewLine())
            {
                this.ModeModel.ViewLine(PreviewOrderType.Pages2x);
            }

            this.ResetScrollableAreaWidth(true);
        }
        #endregion

        /// <summary>
        /// 座標変換情報のリストを作成する。
        /// </summary>
        /// <param name="transformList">変換情報を追加するリスト</param>
        private void AddGeneralTransform(List<GeneralTransform> transformList)
        {
            foreach (UIElementManage uiElementManage in this.UIElementManageList)
            {
                GeneralTransform transform =
                    this.GeneralTransformGenerator.Generate(uiElementManage.ImageInfoBindCanvas, uiElementManage.ObjectImage);

                transformList.Add(transform);
            }
        }

        /// <summary>
        /// Sends paper size, borderless state, media size and printer name to the status bar;
        /// returns quietly before the model or status bar exist, or after disposal.
        /// </summary>
        private void UpdateStatusBar()
        {
            // ステータスバー
            if (this.StatusBarVM == null ||
                this.ModeModel?.ImageInfoCollection == null)
            {
                return;
            }

            StatusBarArgs args = new StatusBarArgs(StatusTypes.FLEditStep);
            args.PixelWidth = this.ModeModel.PaperWidth;
            args.PixelHeight = this.ModeModel.PaperHeigth;
            args.IsBorderless = this.ModeModel.IsBorderless;
            args.MediaSizeName = this.ModeModel.curMediaSize;
            // For the custom size the status bar receives the internal option name instead of the
            // display name.
            string nameOfMediaSizeFromDispName = CpptOperations.GetNameFromDispName(
                MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, this.ModeModel.curMediaSize);
            if (nameOfMediaSizeFromDispName.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                args.MediaSizeName = nameOfMediaSizeFromDispName;
            }

            // The printer name stays null when no print queue is set.
            args.PrinterName =
                this.MainModel.ConfigManagement.PrintSettingInfo.Queue?.Name;

            this.StatusBarVM.StatusArgs = args;
        }

        /// <summary>
        /// Removes from the selection any image that the executed command took out of the model, so
        /// the selection never points at missing images.
        /// </summary>
        private void OnUndoRedoExecuted(IUndoRedoCommand executedCommand)
        {
            // 元に戻すのか、やり直すのか、どちらも使うことがある。
            // 画像情報を１つ貼り付けて移動する、というのを複数やった場合、PasteMoveCommandが複数回格納される
            // Paste、Delete
            // コマンドの中に、ObjectInfoが予めあるかを調べて不整合を起こさない

            if (executedCommand is CompositeCommands)
            {
                // A composite command's inner commands are scanned; each PasteCommand found
                // triggers the same removal, which has no further effect after the first pass.
                var compositeCommand = (CompositeCommands)executedCommand;

                var commandList = compositeCommand.GetListCommand();

                foreach (OperationCommandBase item in commandList)
                {
                    // 見えていたものがDeleteが行われて削除されるのはコマンド上おかしいが、出来る。
                    if (item is PasteCommand)
                    {
                        var NotExistImageInfoList =
                            this.SelectedImageInfoCollection.Except(this.ModeModel.ImageInfoCollection).ToList();
                        if (NotExistImageInfoList.Any())
                        {
                            NotExistImageInfoList.ForEach(
                                ii => this.SelectedImageInfoCollection.Remove(ii));
                        }
                    }
                }
            }
            // Paste, delete and add commands change which images exist, so the selection is
            // checked against the model's current images.
            if (executedCommand is PasteCommand ||
                executedCommand is DeleteCommand ||
                executedCommand is AddImageCommand)
            {
                List<ImageInfo> notExitImageInfoList = this.SelectedImageInfoCollection
                    .Except(this.ModeModel.ImageInfoCollection).ToList();
                if (notExitImageInfoList.Any())
                {
                    notExitImageInfoList.ForEach(
                        ii => this.SelectedImageInfoCollection.Remove(ii));
                }
            }

            // Margincutで表示状態に乱れが発生するため。
            this.ResetScrollableAreaWidth(true);
        }

        /// <summary>
        /// 無余白表示状態を更新する。
        /// </summary>
        private void OnUndoRedoBorderless()
        {
            this.MainModel.ModeModel.IsBorderless = !MainModel.ModeModel.IsBorderless;
            this.NotifyPropertyChanged("SelectedPageBorderless");
        }

        #region Arrange
        /// <summary>
        /// 並び順、間隔の設定値をモードに設定する
        /// </summary>
        private void SetArrangeOptionValue()
        {
            // Arrange order and spacing are copied from the options so AutoArrange uses the
            // current settings.
            this.ModeModel.ArrangeOrder = this.ArrangeOrder;
            this.ModeModel.ArrangeMargin = this.ArrangeMargin;
        }
        #endregion

        #region Selectable
        private void OnDropedDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-announces the drop target list as a whole whenever its contents change.
            NotifyPropertyChanged("DropedTargetElements");
        }
        #endregion

        #region UpdatePageCollection
        /// <summary>
        /// 選択中のオブジェクトコレクションの再選択を行う
        /// </summary>
        private void UpdateSelectedImageInfoCollection()
        {
            // 選択状態の解除。
            // コレクションから削除される画像に対し、
            // ViewModel側のDependencyPropertyがFalseになる前にコレクションが空になってしまう。
            // リストの参照が欲しいので、コピーする。
            List<ImageInfo> selectedImageInfoList = this.SelectedImageInfoCollection.ToList();

            this.SelectedImageInfoCollection.Clear();
            if (selectedImageInfoList.Count > 0)
            {
                // Layout is waited on before re-adding so each visual sees its deselection first;
                // with nothing selected the wait is skipped.
                WindowUtility.WaitForUpdateLayout();
                selectedImageInfoList.ForEach(
                    ii => this.SelectedImageInfoCollection.Add(ii));
            }
        }
        #endregion
    }
}
