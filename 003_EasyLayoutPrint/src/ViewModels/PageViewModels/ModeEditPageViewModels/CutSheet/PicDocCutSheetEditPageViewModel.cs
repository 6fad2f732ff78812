/*
 * Runs the cut-sheet page editing screen. The constructor subscribes to toolbar, edit-setting,
 * drag and selection events; each handler passes the action to the cut-sheet mode model and then
 * refreshes the scroll viewer extent, the rulers, the previous/next enablement and the status bar.
 * Most edits end in OnCommandExecuted, which resizes the scroll content and reapplies Overall or
 * FitWidth scaling so the zoom follows the new page set. Drag state, drop-side indicators and the
 * auto-scroll flag are notifying properties that the view binds to. Dispose removes every
 * constructor subscription and then drops the model reference, so no handler should run after
 * disposal.
 */
using System;
using System.Linq;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    public partial class PicDocCutSheetEditPageViewModel : EditPageViewModelBase
    {
        private const int DisplayIndexOffset = 1;
        /// <summary>
        /// Backing fields for IsPreviousPageMove and IsRearPageMove. ContextMenuItemEnabledChange
        /// recomputes both whenever the selection or the page collection changes.
        /// </summary>
        private bool isPreviousPageMove;
        private bool isRearPageMove;
        private EasyLayoutPrint.ViewModels.DelegateCommand moveSelectPageDownCommand;
        private EasyLayoutPrint.ViewModels.DelegateCommand moveSelectPageUpCommand;
        private EasyLayoutPrint.ViewModels.DelegateCommand movePreviousPageCommand;
        private EasyLayoutPrint.ViewModels.DelegateCommand moveRearPageCommand;
        private EasyLayoutPrint.ViewModels.DelegateCommand moveFirstPageCommand;
        private EasyLayoutPrint.ViewModels.DelegateCommand moveLastPageCommand;
        /// <summary>
        /// Physical and logical drag flags are kept separately. Only the flag that matches the
        /// current N-in-1 state is copied to the mode model's IsDragProcessing.
        /// </summary>
        private bool isDragPhysicalpageProcessing;
        private bool isDragLogicalpageProcessing;
        /// <summary>
        /// The four drop-side flags are recalculated together in OnDropedDataCollectionChanged,
        /// which clears all of them and then sets at most one.
        /// </summary>
        private bool isTopOfDropTarget;
        private bool isLeftOfDropTarget;
        private bool isRightOfDropTarget;
        private bool isBottomOfDropTarget;
        /// <summary>
        /// Set true only for the duration of keyboard selection moves and paste. It is also copied
        /// from the model when the model raises EnableAutoScroll.
        /// </summary>
        private bool enableAutoScroll;

        /// <summary>
        /// ModeModel is assigned first because the selection subscriptions below dereference it.
        /// The cast throws if the main model's mode model is not a cut-sheet model.
        /// </summary>
        public PicDocCutSheetEditPageViewModel(Elp.MainModel model,
            EasyLayoutPrint.ViewModels.OperationAreaViewModels.PageNavigateAreaViewModel pageNavigateVM,
            EasyLayoutPrint.ViewModels.BarViewModels.ToolBarViewModel toolBarVM,
            EasyLayoutPrint.ViewModels.OperationAreaViewModels.EditSettingAreaViewModel editSettingAreaVM,
            EasyLayoutPrint.ViewModels.BarViewModels.StatusBarViewModel statusBarVM,
            EasyLayoutPrint.ViewModels.BarViewModels.MenuBarViewModel menuBarVM,
            EasyLayoutPrint.ViewModels.BarViewModels.ModeBarViewModel modeBarVM)
            : base(model, pageNavigateVM, toolBarVM, editSettingAreaVM, statusBarVM, menuBarVM, modeBarVM)
        {
            ModeModel = (Elp.OperationModels.CutSheet.PicDocCutSheetModel)model.ModeModel;
            ToolBarVM.UndoClicked += UndoClicked;
            ToolBarVM.RedoClicked += RedoClicked;
            ToolBarVM.CopyClicked += CopyClicked;
            ToolBarVM.CutClicked += CutClicked;
            ToolBarVM.DeleteClicked += DeleteClicked;
            ToolBarVM.PasteClicked += PasteClicked;
            ToolBarVM.LeftRotateClicked += LeftRotateClicked;
            ToolBarVM.RightRotateClicked += RightRotateClicked;
            ToolBarVM.WhitePageInsertClicked += WhitePageInsertClicked;
            ToolBarVM.ViewNormalClicked += ViewNormalClicked;
            ToolBarVM.View1ColumnClicked += View1ColumnClicked;
            ToolBarVM.View2ColumnClicked += View2ColumnClicked;
            ToolBarVM.OnViewScaleUpByButton += OnViewScaleUpByButton;
            ToolBarVM.OnViewScaleDownByButton += OnViewScaleDownByButton;
            EditSettingAreaVM.Nin1ModeChanged += Nin1ModeChanged;
            EditSettingAreaVM.Nin1PageOrderChanged += Nin1PageOrderChanged;
            EditSettingAreaVM.Nin1FrameBorderChanged += Nin1FrameBorderChanged;
            EditSettingAreaVM.DocumentDuplexChanged += DocumentDuplexChanged;
            EditSettingAreaVM.PageOrientationChanged += PageOrientationChanged;
            EditSettingAreaVM.MediaSizeChanged += MediaSizeChanged;
            EditSettingAreaVM.MediaTypeChanged += MediaTypeChanged;
            EditSettingAreaVM.GutterEdgeChanged += GutterEdgeChanged;
            // Drag descriptions are created here for the view to bind to. Dispose unhooks them and
            // sets them to null.
            DragStartDescription = new EasyLayoutPrint.ViewModels.Descriptions.DragStartDescription();
            DragStartDescription.DragStart += OnDragStart;
            DragAcceptDescription = new EasyLayoutPrint.ViewModels.Descriptions.DragAcceptDescription();
            DragAcceptDescription.DragAccept += OnDragAccept;
            // Every property change raised by this view model is also forwarded to the
            // edit-setting area. Dispose removes this forwarding.
            PropertyChanged += EditSettingAreaVM.NotifyFromEditPagesViewModel;
            // A selection change in either the physical or the logical collection updates
            // previous/next enablement and the status bar through OnCollectionChanged.
            ModeModel.SelectedPhysicalPageCollection.CollectionChanged += this.OnSelectedPhysicalPageIndexChanged;
            ModeModel.SelectedLogicalPageCollection.CollectionChanged += this.OnSelectedLogicalPageIndexChanged;
            // DropedTargetElements holds the elements currently under a drag. Each change
            // recalculates which side of the target shows the drop indicator.
            DropedTargetElements.CollectionChanged += OnDropedDataCollectionChanged;
        }

        public bool IsPreviousPageMove
        {
            get => isPreviousPageMove;
            set
            {
                isPreviousPageMove = value;
                NotifyPropertyChanged("IsPreviousPageMove");
            }
        }

        public bool IsRearPageMove
        {
            get => isRearPageMove;
            set
            {
                isRearPageMove = value;
                NotifyPropertyChanged("IsRearPageMove");
            }
        }

        /// <summary>
        /// True only in Normal preview order with a duplex model. In one- and two-column orders the
        /// ruler and scaling calculators always receive false, even for duplex documents.
        /// </summary>
        public bool IsDuplexLayout => (CurrentPreviewOrder == Elp.Defines.PreviewOrderType.Normal) && (ModeModel?.IsDuplex ?? false) ? true : false;

        /// <summary>
        /// Both this and IsNin1Mode read false once ModeModel is null, which is the case after
        /// Dispose.
        /// </summary>
        public bool IsBorderless => ModeModel != null && ModeModel.IsBorderless;

        public bool IsNin1Mode => ModeModel != null && ModeModel.IsNin1Mode;

        /// <summary>
        /// The setter does not copy its own value to the model directly. It writes whichever of the
        /// two flags matches the current mode. For example, in N-in-1 mode, setting this to true
        /// leaves the model's IsDragProcessing equal to the logical flag.
        /// </summary>
        public bool IsDragPhysicalpageProcessing
        {
            get
            {
                return isDragPhysicalpageProcessing;
            }
            set
            {
                isDragPhysicalpageProcessing = value;
                MainModel.ModeModel.IsDragProcessing = IsNin1Mode ? isDragLogicalpageProcessing : isDragPhysicalpageProcessing;
                this.NotifyPropertyChanged("IsDragPhysicalpageProcessing");
            }
        }

        /// <summary>
        /// Mirrors IsDragPhysicalpageProcessing. In non-N-in-1 mode the physical flag is the one
        /// sent to the model.
        /// </summary>
        public bool IsDragLogicalpageProcessing
        {
            get
            {
                return isDragLogicalpageProcessing;
            }
            set
            {
                isDragLogicalpageProcessing = value;
                MainModel.ModeModel.IsDragProcessing = IsNin1Mode ? isDragLogicalpageProcessing : isDragPhysicalpageProcessing;
                this.NotifyPropertyChanged("IsDragLogicalpageProcessing");
            }
        }

        /// <summary>
        /// The drop-side setters are private, so only the drop-collection handler can change them.
        /// </summary>
        public bool IsTopOfDropTarget
        {
            get
            {
                return isTopOfDropTarget;
            }
            private set
            {
                isTopOfDropTarget = value;
                NotifyPropertyChanged("IsTopOfDropTarget");
            }
        }

        public bool IsLeftOfDropTarget
        {
            get
            {
                return isLeftOfDropTarget;
            }
            private set
            {
                isLeftOfDropTarget = value;
                NotifyPropertyChanged("IsLeftOfDropTarget");
            }
        }

        public bool IsRightOfDropTarget
        {
            get
            {
                return isRightOfDropTarget;
            }
            private set
            {
                isRightOfDropTarget = value;
                NotifyPropertyChanged("IsRightOfDropTarget");
            }
        }

        public bool IsBottomOfDropTarget
        {
            get
            {
                return isBottomOfDropTarget;
            }
            private set
            {
                isBottomOfDropTarget = value;
                NotifyPropertyChanged("IsBottomOfDropTarget");
            }
        }

        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged. The
        /// true-then-false pulse around a move is therefore always observed.
        /// </summary>
        public bool EnableAutoScroll
        {
            get
            {
                return enableAutoScroll;
            }
            set
            {
                enableAutoScroll = value;
                NotifyPropertyChanged(nameof(EnableAutoScroll));
            }
        }

        /// <summary>
        /// Assigned from outside this class and invoked with a null parameter by
        /// UpdateScrollViewerOffset. While it is unassigned, offset updates do nothing.
        /// </summary>
        public System.Windows.Input.ICommand UpdateAutoScrollCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Passes the model's collection straight through. It is re-notified when the model
        /// replaces the collection or when page numbers are renumbered.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Elp.Pages.PhysicalPage> PhysicalPageCollection => ModeModel.PhysicalPageCollection;

        /// <summary>
        /// A new calculator is built from the factory on every read, so RulerWidth and RulerHeight
        /// always reflect the current preview order, duplex layout, pages, viewport and scale.
        /// Nothing is cached, so any input change only needs a notification for the rulers to
        /// update.
        /// </summary>
        private EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators.IRulerSizeCalculator RulerSizeCalculator
            => EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators.RulerSizeCalculatorFactory.Create(
                    CurrentPreviewOrder,
                    IsDuplexLayout,
                    ModeModel.PhysicalPageCollection,
                    ScrollViewerViewportSize,
                    ViewScalingRate,
                    true);

        /// <summary>
        /// Falls back to 0 when the factory returns no calculator.
        /// </summary>
        public override double RulerWidth => RulerSizeCalculator?.CalcRulerWidth() ?? 0;

        public override double RulerHeight => RulerSizeCalculator?.CalcRulerHeight() ?? 0;

        /// <summary>
        /// Each navigation command is created lazily on first access, and the same instance is
        /// returned after that.
        /// </summary>
        public System.Windows.Input.ICommand MoveSelectPageDownCommand
        {
            get
            {
                if (moveSelectPageDownCommand == null)
                {
                    moveSelectPageDownCommand = new EasyLayoutPrint.ViewModels.DelegateCommand(this.OnDownKeyKeyDown);
                }
                return moveSelectPageDownCommand;
            }
        }

        public System.Windows.Input.ICommand MoveSelectPageUpCommand
        {
            get
            {
                if (moveSelectPageUpCommand == null)
                {
                    moveSelectPageUpCommand = new EasyLayoutPrint.ViewModels.DelegateCommand(this.OnUpKeyKeyDown);
                }
                return moveSelectPageUpCommand;
            }
        }

        public System.Windows.Input.ICommand MovePreviousPageCommand
        {
            get
            {
                if (movePreviousPageCommand == null)
                {
                    movePreviousPageCommand = new EasyLayoutPrint.ViewModels.DelegateCommand(this.OnMovePreviousPage);
                }
                return movePreviousPageCommand;
            }
        }

        public System.Windows.Input.ICommand MoveRearPageCommand
        {
            get
            {
                if (moveRearPageCommand == null)
                {
                    moveRearPageCommand = new EasyLayoutPrint.ViewModels.DelegateCommand(this.OnMoveRearPage);
                }
                return moveRearPageCommand;
            }
        }

        public System.Windows.Input.ICommand MoveFirstPageCommand
        {
            get
            {
                if (moveFirstPageCommand == null)
                {
                    moveFirstPageCommand = new EasyLayoutPrint.ViewModels.DelegateCommand(this.OnMoveFirstPage);
                }
                return moveFirstPageCommand;
            }
        }

        public System.Windows.Input.ICommand MoveLastPageCommand
        {
            get
            {
                if (moveLastPageCommand == null)
                {
                    moveLastPageCommand = new EasyLayoutPrint.ViewModels.DelegateCommand(this.OnMoveLastPage);
                }
                return moveLastPageCommand;
            }
        }

        /// <summary>
        /// Typed view of MainModel.ModeModel. It is set in the constructor and becomes null in
        /// Dispose.
        /// </summary>
        protected Elp.OperationModels.CutSheet.PicDocCutSheetModel ModeModel { get; private set; }

        /// <summary>
        /// After the base class applies the new scale, the scrollable width is recalculated and
        /// both ruler sizes are re-notified, because both depend on ViewScalingRate.
        /// </summary>
        public sealed override void ViewScalingExec(EasyLayoutPrint.ViewModels.ViewScalingTypes selectedValue)
        {
            base.ViewScalingExec(selectedValue);
            ResetScrollableAreaWidth();
            NotifyPropertyChanged(nameof(RulerWidth));
            NotifyPropertyChanged(nameof(RulerHeight));
        }

        /// <summary>
        /// Adds a vertical condition to the base test: the mouse Y must lie within the page's Top
        /// and Bottom, inclusive. For a page spanning Y 100 to 400, a mouse at Y 410 fails even if
        /// the base check passes.
        /// </summary>
        public override bool IsIntersect(System.Windows.Rect pageRect, System.Windows.Rect adornerRect, System.Windows.Point mousePos)
            => base.IsIntersect(pageRect, adornerRect, mousePos) && (pageRect.Top <= mousePos.Y && mousePos.Y <= pageRect.Bottom);

        /// <summary>
        /// The guard checks MainModel.ModeModel, the source of the typed ModeModel. It skips
        /// preparing the print-setting page when no mode model exists.
        /// </summary>
        public override void OnPreparationNavigatePage()
        {
            base.OnPreparationNavigatePage();
            if (MainModel == null || MainModel.ModeModel == null)
            {
                return;
            }
            ModeModel.OnPreparationNavigatePrintSettingPage();
        }

        /// <summary>
        /// FitWidth is removed from the scaling choices offered on this screen.
        /// </summary>
        internal override System.Collections.IEnumerable GetEditPageViewScaleDic()
            => EasyLayoutPrint.ViewModels.Defines.ViewScalingDefines.ViewScalingDic.Where(dic => dic.Key != EasyLayoutPrint.ViewModels.ViewScalingTypes.FitWidth);

        /// <summary>
        /// Navigation runs first. Then the scaling type is reset to ModeOriginalValue and the ruler
        /// height and status bar are refreshed. The base load handling runs last.
        /// </summary>
        internal override void OnPageLoaded(object param)
        {
            OnNavigatePage();
            CurrentScalingType = EasyLayoutPrint.ViewModels.ViewScalingTypes.ModeOriginalValue;
            NotifyPropertyChanged("RulerHeight");
            UpdateStatusBar();
            base.OnPageLoaded(param);
        }

        /// <summary>
        /// Normal order fits the width of at most four pages: with 10 pages pageCount is 4, with 2
        /// pages it is 2. One- and two-column orders fit all pages. Any other order keeps 1.0. The
        /// result is then corrected, and as a side effect CurrentScalingName is set to the rounded
        /// percentage text.
        /// </summary>
        internal override double CalcModeOriginalViewScalingRate(System.Collections.IList targetCollection)
        {
            var viewScale = 1.0;
            // Passing true makes the calculator assume both scroll bars are visible, whatever is
            // shown now.
            var calculator = GetScalingRateCalculator(targetCollection, true);
            switch (CurrentPreviewOrder)
            {
                case Elp.Defines.PreviewOrderType.Normal:
                    var pageCount = System.Math.Min(4, targetCollection.Count);
                    viewScale = calculator.CalcWidthScalingRate(pageCount, IsDuplexLayout);
                    break;

                case Elp.Defines.PreviewOrderType.OneColumn:
                case Elp.Defines.PreviewOrderType.TwoColumn:
                    viewScale = calculator.CalcOverallScalingRate();
                    break;

                default:
                    break;
            }
            viewScale = CorrectScalingRatioToAnyValue(viewScale);
            // Math.Round rounds to even by default. If the quotient is 74.5 the label shows 74,
            // and if it is 75.5 it shows 76.
            int v = (int)Math.Round(CalcScalingValue(viewScale) / ViewScaleForConsumerFromFLP);
            CurrentScalingName = string.Format(Properties.Resources.STFScaleFormat, v.ToString());
            return viewScale;
        }

        /// <summary>
        /// Unlike the mode-original calculation, this uses the current scroll bar visibility
        /// instead of forcing both bars on.
        /// </summary>
        internal override double CalcOverallScalingRate(System.Collections.IList targetCollection)
            => GetScalingRateCalculator(targetCollection).CalcOverallScalingRate();

        /// <summary>
        /// The Disposed check makes repeated calls return at once. Every handler added in the
        /// constructor is removed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }
            if (disposing)
            {
                ToolBarVM.UndoClicked -= UndoClicked;
                ToolBarVM.RedoClicked -= RedoClicked;
                ToolBarVM.CopyClicked -= CopyClicked;
                ToolBarVM.CutClicked -= CutClicked;
                ToolBarVM.DeleteClicked -= DeleteClicked;
                ToolBarVM.PasteClicked -= PasteClicked;
                ToolBarVM.LeftRotateClicked -= LeftRotateClicked;
                ToolBarVM.RightRotateClicked -= RightRotateClicked;
                ToolBarVM.WhitePageInsertClicked -= WhitePageInsertClicked;
                ToolBarVM.ViewNormalClicked -= ViewNormalClicked;
                ToolBarVM.View1ColumnClicked -= View1ColumnClicked;
                ToolBarVM.View2ColumnClicked -= View2ColumnClicked;
                ToolBarVM.OnViewScaleUpByButton -= OnViewScaleUpByButton;
                ToolBarVM.OnViewScaleDownByButton -= OnViewScaleDownByButton;
                EditSettingAreaVM.Nin1ModeChanged -= Nin1ModeChanged;
                EditSettingAreaVM.Nin1PageOrderChanged -= Nin1PageOrderChanged;
                EditSettingAreaVM.Nin1FrameBorderChanged -= Nin1FrameBorderChanged;
                EditSettingAreaVM.DocumentDuplexChanged -= DocumentDuplexChanged;
                EditSettingAreaVM.PageOrientationChanged -= PageOrientationChanged;
                EditSettingAreaVM.MediaSizeChanged -= MediaSizeChanged;
                EditSettingAreaVM.MediaTypeChanged -= MediaTypeChanged;
                EditSettingAreaVM.GutterEdgeChanged -= GutterEdgeChanged;
                DragStartDescription.DragStart -= OnDragStart;
                DragStartDescription = null;
                DragAcceptDescription.DragAccept -= OnDragAccept;
                DragAcceptDescription = null;
                // These two unsubscriptions must come before ModeModel is set to null, because
                // they reach its collections.
                ModeModel.SelectedPhysicalPageCollection.CollectionChanged -= this.OnSelectedPhysicalPageIndexChanged;
                ModeModel.SelectedLogicalPageCollection.CollectionChanged -= this.OnSelectedLogicalPageIndexChanged;
                ModeModel = null;
                // On leaving this screen, placing is turned off in the toolbar and the view-line
                // buttons are turned back on.
                ToolBarVM.PlaceIsEnabled = false;
                ToolBarVM.ViewLineIsEnabled = true;
                DropedTargetElements.CollectionChanged -= OnDropedDataCollectionChanged;
                PropertyChanged -= EditSettingAreaVM.NotifyFromEditPagesViewModel;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Read directly from the model on every access. It is re-notified when the model reports
        /// PixelGutter.
        /// </summary>
        public double PixelGutter => ModeModel.PixelGutter;

        /// <summary>
        /// Converts change notifications from the base class and the model into notifications for
        /// this view model. Any change that affects page extent (preview order, pages, gutter,
        /// media size, orientation, duplex, gutter edge) re-notifies RulerWidth and RulerHeight,
        /// because those are computed on read.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            var propertyName = e.PropertyName;

            switch (propertyName)
            {
                case "SelectedPreviewOrder":
                    NotifyPropertyChanged(nameof(CurrentPreviewOrder));
                    NotifyPropertyChanged(nameof(IsDuplexLayout));
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case nameof(IsNin1Mode):
                    NotifyPropertyChanged(nameof(IsNin1Mode));
                    break;
                case nameof(Elp.OperationModels.CutSheet.PicDocCutSheetModel.PhysicalPageCollection):
                    NotifyPropertyChanged(nameof(PhysicalPageCollection));
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case nameof(Elp.Pages.PhysicalPage.OrgPageNum):
                    NotifyPropertyChanged(nameof(PhysicalPageCollection));
                    break;
                case nameof(PixelGutter):
                    NotifyPropertyChanged(nameof(PixelGutter));
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case "MEDIA_SIZE_CHANGE":
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case "PAGE_ORIENTATION_CHANGE":
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case "DUPLEX_CHANGE":
                    NotifyPropertyChanged(nameof(IsDuplexLayout));
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case "GUTTEREDGE_CHANGE":
                    NotifyPropertyChanged(nameof(RulerWidth));
                    NotifyPropertyChanged(nameof(RulerHeight));
                    break;
                case nameof(EnableAutoScroll):
                    // A synchronous empty Invoke at Background priority returns only after queued
                    // higher-priority dispatcher work, such as layout and rendering, has run. Only
                    // then is the model flag copied and, if auto-scroll has ended, the current
                    // scaling reapplied.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Background);
                    EnableAutoScroll = ModeModel.EnableAutoScroll;
                    if (!ModeModel.EnableAutoScroll)
                    {
                        // When auto-scroll turns off, the current scaling type is run again so the
                        // scroll extent and rulers match the final layout.
                        ViewScalingExec(CurrentScalingType);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the offset update to the view through the bound command.
        /// </summary>
        private void UpdateScrollViewerOffset() => this.UpdateAutoScrollCommand?.Execute(null);

        /// <summary>
        /// Cut-sheet pages have no protruding area, so both side widths are always zero.
        /// </summary>
        protected override void SetAllProtrudingWidth()
        {
            LeftProtrudingWidth = 0.0;
            RightProtrudingWidth = 0.0;
        }

        /// <summary>
        /// Likewise, top and bottom protrusion are always zero for cut sheets.
        /// </summary>
        protected override void SetAllProtrudingHeight()
        {
            TopProtrudingHeight = 0.0;
            BottomProtrudingHeight = 0.0;
        }

        /// <summary>
        /// Ruler size depends on the viewport, so both rulers are re-notified after the base
        /// handling, and the side areas (centring in one and two columns) are rebuilt from them.
        /// </summary>
        protected override void OnScrollViewerViewportSizeChanged()
        {
            base.OnScrollViewerViewportSizeChanged();
            NotifyPropertyChanged(nameof(RulerWidth));
            NotifyPropertyChanged(nameof(RulerHeight));
            ResetScrollableAreaWidth();
        }

        /// <summary>
        /// Protrusion is cleared before the scrollable width is calculated so the new width uses
        /// zero side widths.
        /// </summary>
        protected override void OnViewScalingRateChanged()
        {
            base.OnViewScalingRateChanged();
            LeftProtrudingWidth = 0.0;
            RightProtrudingWidth = 0.0;
            SetScrollableAreaWidth();
        }

        /// <summary>
        /// Does nothing while the first print page has no physical pages. The column orders use the
        /// base layout. Normal order divides a fixed margin unit by the scaling rate: with a unit
        /// of 20, a rate of 0.5 gives 40 per side and a rate of 2 gives 10.
        /// </summary>
        protected override void SetAllGridAreaWidth()
        {
            var firstPrintPage = PrintPageCollection.FirstOrDefault();
            if (firstPrintPage == null || firstPrintPage.PhysicalPageCollection == null || firstPrintPage.PhysicalPageCollection.Count == 0)
            {
                return;
            }
            if (CurrentPreviewOrder == Elp.Defines.PreviewOrderType.OneColumn || CurrentPreviewOrder == Elp.Defines.PreviewOrderType.TwoColumn)
            {
                base.SetAllGridAreaWidth();
                return;
            }
            var gridAreaMargin = Views.Defines.PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT / ViewScalingRate;
            LeftGridAreaWidth = gridAreaMargin;
            RightGridAreaWidth = gridAreaMargin;
        }

        /// <summary>
        /// Height is the scaled ruler height plus the vertical edit-page margins plus one index
        /// label. For example, a ruler of 1000 at rate 0.5 with margins of 40 and a label of 20
        /// gives 560.
        /// </summary>
        protected override double CalcScrollViewerContentHeight()
        {
            double dataAreaHeight = 0.0;

            dataAreaHeight += RulerHeight * ViewScalingRate;
            dataAreaHeight += Elp.Util.ThicknessExtensions.SumVerticalThickness(Views.Defines.PageLayoutDefine.EDIT_PAGE_MARGIN);
            dataAreaHeight += Views.Defines.PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT;

            return dataAreaHeight;
        }

        /// <summary>
        /// Width is the scaled ruler width plus horizontal margins, but never less than the viewer
        /// width. When it is padded up to the viewer width and a vertical scroll bar is shown, the
        /// bar width is subtracted. For example, 540 in an 800-wide viewer with a vertical bar
        /// becomes 800 minus SCROLL_BAR_SIZE.
        /// </summary>
        protected override double CalcScrollViewerContentWidth()
        {
            double dataAreaWidth = 0.0;

            dataAreaWidth = RulerWidth * ViewScalingRate;
            dataAreaWidth += Elp.Util.ThicknessExtensions.SumHorizontalThickness(Views.Defines.PageLayoutDefine.EDIT_PAGE_MARGIN);

            if (dataAreaWidth < ScrollViewerSize.Width)
            {
                dataAreaWidth = ScrollViewerSize.Width;
                if (IsDisplayScrollBar.YDirValue)
                {
                    dataAreaWidth -= Views.Defines.PageLayoutDefine.SCROLL_BAR_SIZE;
                }
            }
            return dataAreaWidth;
        }

        protected override System.Collections.IEnumerable GetPreviewOrderDic() => EasyLayoutPrint.ViewModels.Defines.ElpItemDictionary.COB_PREVIEW_ORDER;

        /// <summary>
        /// Every element of targetCollection must implement IOperationInfo; Cast throws when
        /// enumerated otherwise. When calcDisplayScrollBar is true, both scroll directions are
        /// marked visible before the factory call.
        /// </summary>
        private EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators.IScalingRateCalculator GetScalingRateCalculator(System.Collections.IList targetCollection, bool calcDisplayScrollBar = false)
        {
            var isDisplayScrollBar = IsDisplayScrollBar;
            if (calcDisplayScrollBar)
            {
                isDisplayScrollBar.XDirValue = true;
                isDisplayScrollBar.YDirValue = true;
            }
            return EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators.ScalingRateCalculatorFactory.Create(
                targetCollection.Cast<Elp.Pages.Interfaces.IOperationInfo>(),
                ScrollViewerSize,
                isDisplayScrollBar, true, CurrentPreviewOrder, IsDuplexLayout);
        }

        /// <summary>
        /// EnableAutoScroll is raised before the model moves the selection and lowered immediately
        /// after. Bindings therefore see a true-false pulse limited to the keyboard move. The new
        /// object() is only a placeholder argument for the model method.
        /// </summary>
        private void OnDownKeyKeyDown(object param)
        {
            EnableAutoScroll = true;
            ModeModel.SelectPageMoveDown(new object());
            EnableAutoScroll = false;
        }

        /// <summary>
        /// Same true-false bracket as the down-key handler, around moving the selection up.
        /// </summary>
        private void OnUpKeyKeyDown(object param)
        {
            EnableAutoScroll = true;
            ModeModel.SelectPageMoveUp(new object());
            EnableAutoScroll = false;
        }

        /// <summary>
        /// Each navigation handler first lets the model change the current page, then asks the view
        /// to update its scroll offset.
        /// </summary>
        private void OnMovePreviousPage(object param)
        {
            ModeModel.MovePreviousPage();
            UpdateScrollViewerOffset();
        }

        private void OnMoveRearPage(object param)
        {
            ModeModel.MoveRearPage();
            UpdateScrollViewerOffset();
        }

        private void OnMoveFirstPage(object param)
        {
            ModeModel.MoveFirstPage();
            UpdateScrollViewerOffset();
        }

        private void OnMoveLastPage(object param)
        {
            ModeModel.MoveLastPage();
            UpdateScrollViewerOffset();
        }

        private delegate void EditSettingAreaDelegate(
            string beforeElementName, string beforeOptionName, bool isBeforeAuto, bool isCallDeleateWS);
        private delegate void ToolBarCommandDelegate();
        /// <summary>
        /// Runs the given toolbar action, then the shared refresh sequence.
        /// </summary>
        private void CommandDelegateMethod(ToolBarCommandDelegate toolCommandDelegate)
        {
            toolCommandDelegate();
            OnCommandExecuted();
        }

        /// <summary>
        /// Physical and logical selection changes share the same refresh.
        /// </summary>
        private void OnSelectedPhysicalPageIndexChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged();
        }

        private void OnSelectedLogicalPageIndexChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged();
        }

        /// <summary>
        /// After the base handling and the shared refresh, the first print page's pages are
        /// renumbered 1, 2, 3 and so on in collection order. A page is written only when its number
        /// differs. For example, after the third page moves to the front, numbers 3, 1, 2, 4 become
        /// 1, 2, 3, 4.
        /// </summary>
        protected override void OnPhysicalPageCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnPhysicalPageCollectionChanged(sender, e);
            OnCollectionChanged();

            int pageCount = 0;
            Elp.Util.CollectionUtil.ForEach(PrintPageCollection.First().PhysicalPageCollection, pp =>
            {
                // Pre-increment makes the first page compare against 1, not 0.
                if (pp.OrgPageNum != ++pageCount)
                {
                    pp.OrgPageNum = pageCount;
                }
            });
            NotifyPropertyChanged(nameof(PhysicalPageCollection));
        }
        /// <summary>
        /// Shared refresh after any selection or page-collection change: updates previous/next
        /// enablement, then the status bar.
        /// </summary>
        private void OnCollectionChanged()
        {
            ContextMenuItemEnabledChange();
            UpdateStatusBar();
        }

        /// <summary>
        /// Does nothing after Dispose. Otherwise it builds a fresh args object from the model's
        /// paper size, borderless state and media size, and replaces the status bar's args.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (ModeModel == null)
            {
                return;
            }
            var statusBarArgs = new EasyLayoutPrint.ViewModels.BarViewModels.StatusBarArgs(EasyLayoutPrint.ViewModels.BarViewModels.StatusTypes.PicDocEditStep)
            {
                PixelWidth = ModeModel.PaperWidth,
                PixelHeight = ModeModel.PaperHeigth,
                IsBorderless = ModeModel.IsBorderless,
                MediaSizeName = ModeModel.curMediaSize,
            };

            // The model's media size display name is converted to its option name. Only for the
            // custom size option does the status bar show that option name instead of the display
            // name.
            var name = Elp.Config.CpptOperations.GetNameFromDispName(MainModel.PrintSettingInfo.CPPT, Elp.Defines.CPPTDefine.PAGE_MEDIA_SIZE, ModeModel.curMediaSize);
            if (name.Equals(Elp.Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                statusBarArgs.MediaSizeName = name;
            }
            statusBarArgs.PrinterName = MainModel.ConfigManagement.PrintSettingInfo.Queue?.Name;
            StatusBarVM.StatusArgs = statusBarArgs;
        }

        /// <summary>
        /// Returns without touching either flag when there are no pages, or when the selection for
        /// the current mode is null or empty, so the flags keep their previous values. Without
        /// N-in-1, the first selected page is compared with the first and last positions. For
        /// example, with 5 pages and index 0 selected, previous is false and rear is true. With a
        /// single page, both are false.
        /// </summary>
        private void ContextMenuItemEnabledChange()
        {
            if (ModeModel == null || ModeModel.PrintPageCollection?.FirstOrDefault()?.PhysicalPageCollection == null || !(ModeModel.PrintPageCollection.FirstOrDefault().PhysicalPageCollection.Count > 0))
            {
                return;
            }
            if ((!IsNin1Mode) && SelectedPhysicalPageCollection != null && SelectedPhysicalPageCollection.Count != 0)
            {
                var physicalPageCollection = ModeModel.PrintPageCollection.First().PhysicalPageCollection;
                var selectedPhysicalPageIndex = physicalPageCollection.IndexOf(SelectedPhysicalPageCollection.First());

                this.IsPreviousPageMove = selectedPhysicalPageIndex != physicalPageCollection.IndexOf(physicalPageCollection.FirstOrDefault());
                this.IsRearPageMove = selectedPhysicalPageIndex != physicalPageCollection.IndexOf(physicalPageCollection.LastOrDefault());
            }
            else if ((IsNin1Mode) && SelectedLogicalPageCollection != null && SelectedLogicalPageCollection.Count != 0)
            {
                var selectedLogicalPage = SelectedLogicalPageCollection.FirstOrDefault();
                var physicalPageCollection = ModeModel.PrintPageCollection.First().PhysicalPageCollection;
                var selectedPhysicalPage = physicalPageCollection.Where(pp => pp.PageElementCollection.Contains(selectedLogicalPage)).FirstOrDefault();
                var selectedPhysicalPageIndex = physicalPageCollection.IndexOf(selectedPhysicalPage);
                var isFirstPhysicalPage = selectedPhysicalPageIndex == physicalPageCollection.IndexOf(physicalPageCollection.FirstOrDefault());
                var isLastPhysicalPage = selectedPhysicalPageIndex == physicalPageCollection.IndexOf(physicalPageCollection.LastOrDefault());
                var isFirstLogicalPage = false;
                var isLastLogicalPage = false;

                if (isFirstPhysicalPage)
                {
                    isFirstLogicalPage = selectedPhysicalPage.PageElementCollection.IndexOf(selectedLogicalPage) == selectedPhysicalPage.PageElementCollection.IndexOf(selectedPhysicalPage.PageElementCollection.FirstOrDefault());
                }

                if (isLastPhysicalPage)
                {
                    isLastLogicalPage = selectedPhysicalPage.PageElementCollection.IndexOf(selectedLogicalPage) == selectedPhysicalPage.PageElementCollection.IndexOf(selectedPhysicalPage.PageElementCollection.LastOrDefault());
                }
                this.IsPreviousPageMove = !isFirstLogicalPage;
                this.IsRearPageMove = !isLastLogicalPage;
            }
        }

        /// <summary>
        /// A drag is held only when the dragged item type matches the mode: physical pages without
        /// N-in-1, logical pages with it. Any other combination holds nothing. In the logical case,
        /// the model's source list is cleared first so earlier sources do not carry over.
        /// </summary>
        private void OnDragStart(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.DragStartEventArgs e)
        {
            if (e.DragItem is System.Collections.ObjectModel.ObservableCollection<Elp.Pages.PhysicalPage> && !IsNin1Mode)
            {
                var page = ((System.Collections.ObjectModel.ObservableCollection<Elp.Pages.PhysicalPage>)e.DragItem).FirstOrDefault();
                ModeModel.HoldDragTarget(page);
            }
            else if (e.DragItem is System.Collections.ObjectModel.ObservableCollection<Elp.Pages.LogicalPage> && IsNin1Mode)
            {
                var page = ((System.Collections.ObjectModel.ObservableCollection<Elp.Pages.LogicalPage>)e.DragItem).FirstOrDefault();
                ModeModel.DragDropSourceList.Clear();
                ModeModel.HoldDragTarget(page);
            }
        }

        /// <summary>
        /// N-in-1 drops move the logical pages and clear the source list. Otherwise the first
        /// dropped physical page is moved, the scroll content is resized, and the offset is updated
        /// only if the page's index actually changed. Empty or mismatched drops just clear the drag
        /// source.
        /// </summary>
        private void OnDragAccept(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.DragAcceptEventArgs e)
        {
            if (IsNin1Mode && e.DragDstItem is System.Collections.IList && ((System.Collections.IList)e.DragDstItem).Count != 0)
            {
                ModeModel.Nin1PageMove(e.DragDstItem as System.Collections.IList);
                ModeModel.DragDropSourceList.Clear();
                UpdateScrollViewerOffset();
            }
            else if (!IsNin1Mode && e.DragDstItem is System.Collections.IList && ((System.Collections.IList)e.DragDstItem).Count != 0)
            {
                var page = ((System.Collections.IList)e.DragDstItem)[0];
                // The index is read before and after PageMove. A drop onto the page's own position
                // leaves both indices equal and skips the scroll update.
                var beforeDropPageIndex = ModeModel.PhysicalPageCollection.IndexOf((Elp.Pages.PhysicalPage)page);
                ModeModel.PageMove(page);
                var afterDropPageIndex = ModeModel.PhysicalPageCollection.IndexOf((Elp.Pages.PhysicalPage)page);
                SetScrollViewerContentSize();
                ResetScrollableAreaWidth(false);

                if (beforeDropPageIndex != afterDropPageIndex)
                {
                    UpdateScrollViewerOffset();
                }
            }
            else
            {
                ModeModel.DragDropSourceList.Clear();
            }
        }

        /// <summary>
        /// Ignored while a drag is in progress. Auto-scroll stays on while the view processes the
        /// pasted pages. The Background-priority wait keeps the flag true until queued layout work
        /// has run.
        /// </summary>
        private void PasteClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing) { return; }

            EnableAutoScroll = true;
            ModeModel.Paste();

            System.Windows.Application.Current.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Background);
            EnableAutoScroll = false;
            OnCommandExecuted();
        }

        /// <summary>
        /// During undo or redo the model's IsUndoRedo flag skips the extra layout wait. A normal
        /// orientation change waits for layout before the wait cursor is released.
        /// </summary>
        private void PageOrientationChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.StringEventArgs e)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.PageOrientationChange(e.Param);
                OnCommandExecuted();
                if (!ModeModel.IsUndoRedo)
                {
                    EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
                }
            }
        }

        /// <summary>
        /// Passing true makes OnCommandExecuted wait for layout after each of its steps, because
        /// changing the N-in-1 mode rebuilds the page arrangement.
        /// </summary>
        private void Nin1ModeChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.IntEventArgs i)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.Nin1ModeChanged((Elp.Defines.Nin1Mode)i.Param, true, false);
                OnCommandExecuted(true);
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// Page order and frame border changes follow the same sequence: model update, shared
        /// refresh, then a layout wait under the wait cursor.
        /// </summary>
        private void Nin1PageOrderChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.IntEventArgs i)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.Nin1PageOrderChanged((Elp.Defines.Nin1PageOrder)i.Param);
                OnCommandExecuted();
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        private void Nin1FrameBorderChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.IntEventArgs i)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.Nin1FrameBorderChanged((Elp.Defines.Nin1FrameBorder)i.Param);
                OnCommandExecuted();
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// Duplex changes also alter IsDuplexLayout, which the model announces as DUPLEX_CHANGE and
        /// OnPropertyChanged re-notifies.
        /// </summary>
        private void DocumentDuplexChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.IntEventArgs e)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.DocumentDuplexChanged((Elp.Defines.Duplex)e.Param);
                OnCommandExecuted();
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// All four side flags are cleared first. The axis then comes from the N-in-1 page order,
        /// or without N-in-1 from the preview order: vertical for one column, right otherwise. The
        /// side is picked from whether the model reports the target as back (isFirstDragPage) or
        /// front (isFirstDropPage). The first matching rule wins. For example, with left-to-right
        /// order and back true, only IsRightOfDropTarget is set. If neither is reported, all stay
        /// false.
        /// </summary>
        private void OnDropedDataCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("DropedTargetElements");
            IsTopOfDropTarget = IsLeftOfDropTarget = IsRightOfDropTarget = IsBottomOfDropTarget = false;
            var isFirstDragPage = ModeModel.IsBackOfDropTarget(DropedTargetElements);
            var isFirstDropPage = ModeModel.IsFrontOfDropTarget(DropedTargetElements);
            var isRightOfDropTarget = false;
            var isLeftOfDropTarget = false;
            var isBottomOfDropTarget = false;
            var isTopOfDropTarget = false;

            if (ModeModel != null)
            {
                if (MainModel.ModeModel.Nin1Mode != Elp.Defines.Nin1Mode.CobOff)
                {
                    switch (MainModel.ModeModel.Nin1ModePageOrder)
                    {
                        case Elp.Defines.Nin1PageOrder.LefttoRight:
                        case Elp.Defines.Nin1PageOrder.TopToBottomAndLefttoRight:
                        case Elp.Defines.Nin1PageOrder.BottomToTopAndLefttoRight:
                            isRightOfDropTarget = true;
                            break;
                        case Elp.Defines.Nin1PageOrder.RighttoLeft:
                        case Elp.Defines.Nin1PageOrder.TopToBottomAndRighttoLeft:
                        case Elp.Defines.Nin1PageOrder.BottomToTopAndRighttoLeft:
                            isLeftOfDropTarget = true;
                            break;
                        case Elp.Defines.Nin1PageOrder.TopToBottom:
                        case Elp.Defines.Nin1PageOrder.LefttoRightAndTopToBottom:
                        case Elp.Defines.Nin1PageOrder.RighttoLeftAndTopToBottom:
                            isTopOfDropTarget = true;
                            break;
                        case Elp.Defines.Nin1PageOrder.BottomToTop:
                        case Elp.Defines.Nin1PageOrder.LefttoRightAndBottomToTop:
                        case Elp.Defines.Nin1PageOrder.RighttoLeftAndBottomToTop:
                            isBottomOfDropTarget = true;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Without N-in-1, only the one-column order stacks pages vertically, so it
                    // uses the top axis. Normal and two-column orders use the right axis.
                    if (CurrentPreviewOrder != Elp.Defines.PreviewOrderType.OneColumn)
                    {
                        isRightOfDropTarget = true;
                    }
                    else
                    {
                        isTopOfDropTarget = true;
                    }
                }
            }

            // Right axis with back, or left axis with front, puts the indicator on the right. The
            // next rule mirrors this for the left side.
            if ((isRightOfDropTarget && isFirstDragPage) || (isLeftOfDropTarget && isFirstDropPage))
            {
                IsRightOfDropTarget = true;
                return;
            }
            if ((isRightOfDropTarget && isFirstDropPage) || (isLeftOfDropTarget && isFirstDragPage))
            {
                IsLeftOfDropTarget = true;
                return;
            }
            // The vertical axes follow the same pattern: top axis with back, or bottom axis with
            // front, gives the bottom indicator.
            if ((isTopOfDropTarget && isFirstDragPage) || (isBottomOfDropTarget && isFirstDropPage))
            {
                IsBottomOfDropTarget = true;
                return;
            }
            if ((isTopOfDropTarget && isFirstDropPage) || (isBottomOfDropTarget && isFirstDragPage))
            {
                IsTopOfDropTarget = true;
                return;
            }
        }

        /// <summary>
        /// X comes from the scroll content position. Y is the summed height of all earlier pages.
        /// Size is the page's original size times the current scale, so a page of 600 by 800 at
        /// rate 0.5 is 300 by 400. physicalPageIndex must be within the collection.
        /// </summary>
        private System.Windows.Rect CreatePhysicalPageRect(System.Collections.ObjectModel.ObservableCollection<Elp.Pages.PhysicalPage> physicalPageCollection, int physicalPageIndex)
        {
            var physicalPage = physicalPageCollection[physicalPageIndex];
            var pos = CalcPhysicalPageHeightSum(physicalPageCollection, physicalPageIndex);
            var scalingRate = ViewScalingRate;

            return new System.Windows.Rect {
                X = ScrollViewerContentPos.X,
                Y = pos,
                Width = physicalPage.OrgWidth * scalingRate,
                Height = physicalPage.OrgHeight * scalingRate,
            };
        }

        /// <summary>
        /// Sums the label height plus scaled height of the first takePhysicalPageCount pages,
        /// adding the top margin only when at least one page is counted. For example, two pages of
        /// height 100 at rate 0.5 with a label of 20 give 140 plus the top margin; zero pages give
        /// 0.
        /// </summary>
        private double CalcPhysicalPageHeightSum(System.Collections.ObjectModel.ObservableCollection<Elp.Pages.PhysicalPage> physicalPageCollection, int takePhysicalPageCount)
        {
            var sumHeight = physicalPageCollection.Take(takePhysicalPageCount).Sum(pp =>
                Views.Defines.PageLayoutDefine.PHYSICAL_PAGE_INDEX_LABEL_HEIGHT + pp.OrgHeight * ViewScalingRate);

            if (takePhysicalPageCount == 0)
            {
                return sumHeight;
            }

            var topMargin = Views.Defines.PageLayoutDefine.EDIT_PAGE_MARGIN.Top;

            return sumHeight + topMargin;
        }

        /// <summary>
        /// Order matters: the scroll content size is set first, then the scrollable width, then the
        /// ruler height notification. Overall and FitWidth scaling are reapplied last because they
        /// depend on the new extent. When needWaitForUpdateLayout is true, layout is waited on
        /// after each step.
        /// </summary>
        private void OnCommandExecuted(bool needWaitForUpdateLayout = false)
        {
            Action refresh = () =>
            {
                if (needWaitForUpdateLayout)
                {
                    Utils.WindowUtility.WaitForUpdateLayout();
                }
            };

            SetScrollViewerContentSize();
            refresh();
            ResetScrollableAreaWidth(false);
            refresh();
            NotifyPropertyChanged("RulerHeight");
            refresh();
            if (CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.Overall || CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.FitWidth)
            {
                ViewScalingExec(CurrentScalingType);
                refresh();
            }
        }

        /// <summary>
        /// Only composite commands are acted on; any other command type passes through untouched.
        /// </summary>
        private void OnUndoRedoExecuted(Elp.Command.IUndoRedoCommand executedCommand)
        {
            if (executedCommand is Elp.Command.EditImageCommands.CompositeCommands)
            {
                ((Elp.Command.EditImageCommands.CompositeCommands)executedCommand).GetListCommand();
            }
        }

        /// <summary>
        /// Toggles the model's borderless state and raises the SelectedPageBorderless notification.
        /// </summary>
        private void OnUndoRedoBorderless()
        {
            MainModel.ModeModel.IsBorderless = !MainModel.ModeModel.IsBorderless;
            NotifyPropertyChanged("SelectedPageBorderless");
        }
        /// <summary>
        /// Ignored during a drag. If the model rejects the rotation, the scrollable width is still
        /// recalculated and layout is still waited on.
        /// </summary>
        private void LeftRotateClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing) { return; }

            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                if (ModeModel.CanExecuteRotate(-90))
                {
                    ModeModel.Rotate(-90);
                }
                ResetScrollableAreaWidth();
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// Same sequence as left rotation, with the opposite angle.
        /// </summary>
        private void RightRotateClicked(object sender, System.EventArgs e)
        {
            if (IsDragProcessing) { return; }

            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                if (ModeModel.CanExecuteRotate(90))
                {
                    ModeModel.Rotate(90);
                }
                ResetScrollableAreaWidth();
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        /// <summary>
        /// The wait cursor and layout wait happen only when the model allows the insert. The side
        /// areas are rebuilt after it, as after a rotation, so the layout is centred anew.
        /// </summary>
        private void WhitePageInsertClicked(object sender, System.EventArgs e)
        {
            if (ModeModel.CanExecuteWhitePageInsert())
            {
                using (new EasyLayoutPrint.Utils.WaitCursor())
                {
                    ModeModel.WhitePageInsert(0);
                    ResetScrollableAreaWidth();
                    EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
                }
            }
        }

        /// <summary>
        /// The scrollable width is reset, and Overall or FitWidth scaling reapplied, even when the
        /// model refuses to change the view line. The column handlers below follow the same
        /// pattern.
        /// </summary>
        private void ViewNormalClicked(object sender, System.EventArgs e)
        {
            if (ModeModel.CanExecuteViewLine())
            {
                ModeModel.ViewLine(Elp.Defines.PreviewOrderType.Normal);
            }
            ResetScrollableAreaWidth();
            if (CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.Overall || CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.FitWidth)
            {
                ViewScalingExec(CurrentScalingType);
            }

        }

        private void View1ColumnClicked(object sender, System.EventArgs e)
        {
            if (ModeModel.CanExecuteViewLine())
            {
                ModeModel.ViewLine(Elp.Defines.PreviewOrderType.OneColumn);
            }
            ResetScrollableAreaWidth();
            if (CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.Overall || CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.FitWidth)
            {
                ViewScalingExec(CurrentScalingType);
            }
        }

        private void View2ColumnClicked(object sender, System.EventArgs e)
        {
            if (ModeModel.CanExecuteViewLine())
            {
                ModeModel.ViewLine(Elp.Defines.PreviewOrderType.TwoColumn);
            }
            ResetScrollableAreaWidth();
            if (CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.Overall || CurrentScalingType == EasyLayoutPrint.ViewModels.ViewScalingTypes.FitWidth)
            {
                ViewScalingExec(CurrentScalingType);
            }
        }

        /// <summary>
        /// The custom-size entry from the combo box is converted to the printer's display name for
        /// the custom media size option before it reaches the model. The status bar is refreshed
        /// because it shows the paper size and media name.
        /// </summary>
        private void MediaSizeChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.StringEventArgs e)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                string mediaSize = e.Param;
                if (e.Param.Equals(Properties.Resources.CMBCustomSize))
                {
                    mediaSize = Elp.Config.CpptOperations.GetDispNameFromName(
                        MainModel.PrintSettingInfo.CPPT,
                        Elp.Defines.CPPTDefine.PAGE_MEDIA_SIZE,
                        Elp.Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE);
                }
                ModeModel.MediaSizeChange(mediaSize);
                OnCommandExecuted();
                UpdateStatusBar();
                if (!ModeModel.IsUndoRedo)
                {
                    EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
                }
            }
        }

        /// <summary>
        /// Media type and gutter edge changes skip the shared refresh and only wait for layout.
        /// Ruler updates for the gutter edge arrive through the GUTTEREDGE_CHANGE notification.
        /// </summary>
        private void MediaTypeChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.StringEventArgs e)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.MediaTypeChange(e.Param);
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }

        private void GutterEdgeChanged(object sender, EasyLayoutPrint.ViewModels.Descriptions.EventArgs.IntEventArgs e)
        {
            using (new EasyLayoutPrint.Utils.WaitCursor())
            {
                ModeModel.SetGutterEdge((Elp.Defines.GutterEdge)e.Param);
                EasyLayoutPrint.Utils.WindowUtility.WaitForUpdateLayout();
            }
        }
    }
}
