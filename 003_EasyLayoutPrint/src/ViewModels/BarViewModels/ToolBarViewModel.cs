/*
 * Turns the editor's current state into toolbar button enablement and toolbar clicks into events
 * for the main editor. Each command is created on first access and pairs a click handler, which
 * only raises the matching event, with a CanExecute predicate. The predicates read the mode model
 * of mainModel: its trimming, drag and resize flags, its selection and page counts, and its clip
 * info. They also read the screen type stored by UpdateEnabled and the button visibilities stored
 * by UpdateToolBarItemsVisibility, so the predicates only reflect whatever those two calls last
 * stored. CollectionPropertyChanged hooks the mode model's property and selection events, and the
 * handlers re-signal only the commands whose predicates read the changed state.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using Elp.Common;
using Elp.Defines;
using Elp.OperationModels.CutSheet;
using Elp.Pages;
using EasyLayoutPrint.ViewModels.ModeType.Interfaces;
using EasyLayoutPrint.ViewModels.PageType;
using EasyLayoutPrint.Utils;
using Elp.ContentsVisibilities.Interfaces;
using EasyLayoutPrint.ViewModels;

namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    /// <summary>
    /// Inherits NotifyPropertyChanged from ViewModelBase and overrides its OnPropertyChanged. That
    /// one handler receives change events from both the option info and the mode model, and routes
    /// them by property name.
    /// </summary>
    public class ToolBarViewModel : ViewModelBase
    {
        /// <summary>
        /// Used as a minimum count: comparisons of the form Count &gt;= COLLECTION_INDEX mean at
        /// least one image is selected. In the PicDocN1Http cut and delete check it is instead the
        /// exact page count that disables the command.
        /// </summary>
        private static readonly int COLLECTION_INDEX = 1;

        /// <summary>
        /// The minimum number of selected images for PlaceCommandCanExecute to pass. One selected
        /// image never enables placement, while two or more can.
        /// </summary>
        private static readonly int COLLECTION_MULTIPLE = 2;

        /// <summary>
        /// The single source of state for every predicate. The constructor dereferences it and its
        /// ConfigManagement.OptionInfo at once, so a null model fails at construction.
        /// </summary>
        private Elp.MainModel mainModel;
        /// <summary>
        /// Null until the first UpdateEnabled call. While it is null, both screen checks return
        /// false, so every predicate that requires the edit page stays disabled.
        /// </summary>
        private IEditModeType currentModeType;

        /// <summary>
        /// Every command field stays null until its property getter first runs. The refresh methods
        /// skip null fields, because no control can be bound to a command that was never handed
        /// out.
        /// </summary>
        private DelegateCommand undoCommand;
        private DelegateCommand redoCommand;
        private DelegateCommand arrangeCommand;
        private DelegateCommand copyCommand;
        private DelegateCommand cutCommand;
        private DelegateCommand deleteCommand;

        private DelegateCommand fitCommand;
        private DelegateCommand inscribedCommand;
        private DelegateCommand circumscribedCommand;
        private DelegateCommand objectselectedCommand;
        private DelegateCommand gridCommand;
        private DelegateCommand objectTurnCommand;
        private DelegateCommand changeObjectSizeCommand;
        private DelegateCommand marginCutCommand;
        private DelegateCommand pasteCommand;
        private DelegateCommand trimmingCommand;

        private DelegateCommand leftRotateCommand;
        private DelegateCommand rightRotateCommand;
        private DelegateCommand whitePageInsertCommand;
        private DelegateCommand viewNormalCommand;
        private DelegateCommand view1ColumnCommand;
        private DelegateCommand view2ColumnCommand;
        private DelegateCommand alignTopCommand;
        private DelegateCommand alignBottomCommand;
        private DelegateCommand alignLeftCommand;
        private DelegateCommand alignRightCommand;
        private DelegateCommand centerVerticalCommand;
        private DelegateCommand centerHorizontalCommand;

        /// <summary>
        /// Plain flags rather than commands. The refresh methods recompute them from
        /// PlaceCommandCanExecute and ViewLineCommandCanExecute and publish them through their
        /// properties.
        /// </summary>
        private bool placeIsEnabled;
        private bool viewLineIsEnabled;

        /// <summary>
        /// The four stacking-order commands share one predicate, BringFrontCanExecute. They
        /// therefore always enable and disable together.
        /// </summary>
        private DelegateCommand bringFrontComand;
        private DelegateCommand sendBackComand;
        private DelegateCommand bringForwardComand;
        private DelegateCommand sendBackwardComand;
        private DelegateCommand viewScaleUpButtonCommand;
        private DelegateCommand viewScaleDownButtonCommand;

        /// <summary>
        /// Undo処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> UndoClicked;

        /// <summary>
        /// Redo処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> RedoClicked;

        /// <summary>
        /// 画像、用紙整列圧が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> ArrangeClicked;

        /// <summary>
        /// コピー処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> CopyClicked;

        /// <summary>
        /// 切り取り処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> CutClicked;

        /// <summary>
        /// 画像の削除処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> DeleteClicked;

        /// <summary>
        /// 「画像にあわせる」処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> FitClicked;
        /// <summary>
        /// Raised inside a wait cursor and followed by a layout wait. The same applies to
        /// CircumscribedClicked below.
        /// </summary>
        public event EventHandler<EventArgs> InscribedClicked;
        public event EventHandler<EventArgs> CircumscribedClicked;
        /// <summary>
        /// 「グリッド線」処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> GridClicked;

        /// <summary>
        /// 「余白をカットする」処理が実行された際のイベントハンドラー
        /// </summary> 
        public event EventHandler<EventArgs> MarginCutClicked;

        /// <summary>
        /// Raised by ObjectTurnCommand. That command has no CanExecute predicate and is never
        /// re-signalled by the refresh methods.
        /// </summary>
        public event EventHandler<EventArgs> ObjectTurnClicked;

        /// <summary>
        /// 貼り付け処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> PasteClicked;
        /// <summary>
        /// Raised by TrimmingCommand, whose predicate depends on the mode type and on exactly one
        /// image being selected.
        /// </summary>
        public event EventHandler<EventArgs> TrimmingClicked;

        public event EventHandler<EventArgs> ViewRotateClicked;

        /// <summary>
        /// 左90回転処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> LeftRotateClicked;

        /// <summary>
        /// 右90回転処理が実行された際のイベントハンドラー
        /// </summary>
        public event EventHandler<EventArgs> RightRotateClicked;

        /// <summary>
        /// Raised by WhitePageInsertCommand once CanExecuteWhitePageInsert on the mode model allows
        /// it.
        /// </summary>
        public event EventHandler<EventArgs> WhitePageInsertClicked;

        /// <summary>
        /// This event and the two column-view events below are raised inside a wait cursor. All
        /// three commands share the ViewLineCanExecute predicate.
        /// </summary>
        public event EventHandler<EventArgs> ViewNormalClicked;

        public event EventHandler<EventArgs> View1ColumnClicked;

        public event EventHandler<EventArgs> View2ColumnClicked;

        /// <summary>
        /// This event and the five align and center events below come from commands created without
        /// a predicate. The refresh methods never signal those commands.
        /// </summary>
        public event EventHandler<EventArgs> AlignTopClicked;

        public event EventHandler<EventArgs> AlignBottomClicked;

        public event EventHandler<EventArgs> AlignLeftClicked;

        public event EventHandler<EventArgs> AlignRightClicked;

        public event EventHandler<EventArgs> CenterVerticalClicked;

        public event EventHandler<EventArgs> CenterHorizontalClicked;

        /// <summary>
        /// Raised inside a wait cursor, followed by a layout wait. The command is enabled on the
        /// edit page whenever trimming mode is off.
        /// </summary>
        public event EventHandler<EventArgs> ObjectSelectedClicked;

        /// <summary>
        /// Each of the four stacking events is raised with the command parameter ignored and this
        /// view model as sender.
        /// </summary>
        public event EventHandler<EventArgs> BringFrontClicked;

        public event EventHandler<EventArgs> SendBackClicked;

        public event EventHandler<EventArgs> BringForwardClicked;

        public event EventHandler<EventArgs> SendBackwardClicked;

        /// <summary>
        /// Raised by ChangeObjectSizeCommand. That command needs at least one selected image and no
        /// trimming, drag or resize in progress.
        /// </summary>
        public event EventHandler<EventArgs> ChangeObjectSizeClicked;

        /// <summary>
        /// Unlike the other events, this one and OnViewScaleDownByButton pass the command parameter
        /// as the sender instead of this view model, so subscribers receive whatever the button
        /// bound as its parameter.
        /// </summary>
        public event EventHandler<EventArgs> OnViewScaleUpByButton;

        public event EventHandler<EventArgs> OnViewScaleDownByButton;

        /// <summary>
        /// Only the option info is hooked here. The mode model's events are hooked separately by
        /// CollectionPropertyChanged, so a caller must call that method before selection changes
        /// can refresh the toolbar.
        /// </summary>
        public ToolBarViewModel(Elp.MainModel mainModel)
        {
            this.mainModel = mainModel;
            // Routes option changes such as ToolBarVisibility into the shared OnPropertyChanged
            // override.
            this.mainModel.ConfigManagement.OptionInfo.PropertyChanged += OnPropertyChanged;
        }

        #region コマンド
        /// <summary>
        /// Undo
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                // The command is built on first read and cached. Later reads return the same
                // instance, so every control bound to UndoCommand shares one object, and
                // UpdateEnabled signals it.
                if (this.undoCommand == null)
                {
                    this.undoCommand = new DelegateCommand(this.OnUndoClicked, this.UndoCommandCanExecute);
                }

                return this.undoCommand;
            }
        }

        /// <summary>
        /// Redo
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                if (this.redoCommand == null)
                {
                    this.redoCommand = new DelegateCommand(this.OnRedoClicked, this.RedoCommandCanExecute);
                }

                return this.redoCommand;
            }
        }

        /// <summary>
        /// 並び替え
        /// </summary>
        public ICommand ArrangeCommand
        {
            get
            {
                if (this.arrangeCommand == null)
                {
                    this.arrangeCommand = new DelegateCommand(this.OnArrangeClicked, this.ArrangeCommandCanExecute);
                }

                return this.arrangeCommand;
            }
        }

        /// <summary>
        /// コピー
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (this.copyCommand == null)
                {
                    this.copyCommand = new DelegateCommand(this.OnCopyClicked, this.CopyCommandCanExecute);
                }

                return this.copyCommand;
            }
        }

        /// <summary>
        /// 切り取り
        /// </summary>
        public ICommand CutCommand
        {
            get
            {
                if (this.cutCommand == null)
                {
                    // Cut and delete share ObjectSelectCommandCanExecute. This predicate depends
                    // on the mode type and also on page counts, which is why the page-collection
                    // handlers re-signal both commands.
                    this.cutCommand = new DelegateCommand(this.OnCutClicked, this.ObjectSelectCommandCanExecute);
                }

                return this.cutCommand;
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    // Same predicate as cut, so delete and cut are always enabled together.
                    this.deleteCommand = new DelegateCommand(this.OnDeleteClicked, this.ObjectSelectCommandCanExecute);
                }

                return this.deleteCommand;
            }
        }

        public ICommand FitCommand
        {
            get
            {
                if (this.fitCommand == null)
                {
                    // The fit predicate needs at least one selected image, which is why
                    // OnSelectedImageCollectionChanged re-signals this command.
                    this.fitCommand = new DelegateCommand(this.OnFitClicked, this.FitCommandCanExecute);
                }

                return this.fitCommand;
            }
        }

        public ICommand InscribedCommand
        {
            get
            {
                if (this.inscribedCommand == null)
                {
                    // The inscribed, circumscribed and object-selected predicates check only the
                    // screen type and trimming mode. Selection changes do not change their result,
                    // though the image handler still signals them.
                    this.inscribedCommand = new DelegateCommand(this.OnInscribedClicked, this.InscribedCanExecute);
                }

                return this.inscribedCommand;
            }
        }

        public ICommand CircumscribedCommand
        {
            get
            {
                if (this.circumscribedCommand == null)
                {
                    this.circumscribedCommand = new DelegateCommand(this.OnCircumscribedClicked, this.CircumscribedCanExecute);
                }

                return this.circumscribedCommand;
            }
        }

        public ICommand ObjectSelectedCommand
        {
            get
            {
                if (this.objectselectedCommand == null)
                {
                    this.objectselectedCommand = new DelegateCommand(this.OnObjectSelectedClicked, this.ObjectSelectedCanExecute);
                }

                return this.objectselectedCommand;
            }
        }

        /// <summary>
        /// 「グリッド線」
        /// </summary>
        public ICommand GridCommand
        {
            get
            {
                if (this.gridCommand == null)
                {
                    this.gridCommand = new DelegateCommand(this.OnGridClicked, this.GridCommandCanExecute);
                }

                return this.gridCommand;
            }
        }

        public ICommand ObjectTurnCommand
        {
            get
            {
                if (this.objectTurnCommand == null)
                {
                    // Built without a predicate. No refresh method signals it, so its enabled
                    // state never follows the mode model.
                    this.objectTurnCommand = new DelegateCommand(this.OnObjectTurnClicked);
                }

                return this.objectTurnCommand;
            }
        }

        public ICommand ChangeObjectSizeCommand
        {
            get
            {
                if (this.changeObjectSizeCommand == null)
                {
                    this.changeObjectSizeCommand = new DelegateCommand(this.OnChangeObjectSizeClicked, this.ChangeObjectSizeCanExecute);
                }

                return this.changeObjectSizeCommand;
            }
        }

        /// <summary>
        /// 「余白をカットする」
        /// </summary>
        public ICommand MarginCutCommand
        {
            get
            {
                if (this.marginCutCommand == null)
                {
                    this.marginCutCommand = new DelegateCommand(this.OnMarginCutClicked, this.MarginCutCanExecute);
                }

                return this.marginCutCommand;
            }
        }

        /// <summary>
        ///  貼り付け
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                if (this.pasteCommand == null)
                {
                    this.pasteCommand = new DelegateCommand(this.OnPasteClicked, this.PasteCommandCanExecute);
                }

                return this.pasteCommand;
            }
        }

        public ICommand TrimmingCommand
        {
            get
            {
                if (this.trimmingCommand == null)
                {
                    // The lambda forwards the parameter to OnTrimmingClicked. It behaves the same
                    // as passing the method directly.
                    this.trimmingCommand =
                     new DelegateCommand((param) => this.OnTrimmingClicked(param), this.TrimmingCommandCanExecute);
                }

                return this.trimmingCommand;
            }
        }

        /// <summary>
        /// 左90回転
        /// </summary>
        public ICommand LeftRotateCommand
        {
            get
            {
                if (this.leftRotateCommand == null)
                {
                    // The left and right rotate predicates differ only in the angle passed to
                    // CanExecuteRotate. They are signalled together everywhere.
                    this.leftRotateCommand = new DelegateCommand(this.OnLeftRotateClicked, this.RotateLeftCanExecute);
                }

                return this.leftRotateCommand;
            }
        }

        /// <summary>
        /// 右90回転
        /// </summary>
        public ICommand RightRotateCommand
        {
            get
            {
                if (this.rightRotateCommand == null)
                {
                    this.rightRotateCommand = new DelegateCommand(
                        this.OnRightRotateClicked, this.RotateRightCanExecute);
                }

                return this.rightRotateCommand;
            }
        }

        public ICommand WhitePageInsertCommand
        {
            get
            {
                if (this.whitePageInsertCommand == null)
                {
                    this.whitePageInsertCommand = new DelegateCommand(this.OnWhitePageInsertClicked, this.WhitePageInsertCanExecute);
                }

                return this.whitePageInsertCommand;
            }
        }

        public ICommand ViewNormalCommand
        {
            get
            {
                if (this.viewNormalCommand == null)
                {
                    // View normal, one column and two column all use ViewLineCanExecute. That
                    // predicate defers to CanExecuteViewLine on the mode model after the screen
                    // and visibility checks.
                    this.viewNormalCommand = new DelegateCommand(this.OnViewNormalClicked, this.ViewLineCanExecute);
                }

                return this.viewNormalCommand;
            }
        }

        public ICommand View1ColumnCommand
        {
            get
            {
                if (this.view1ColumnCommand == null)
                {
                    this.view1ColumnCommand = new DelegateCommand(this.OnView1ColumnClicked, this.ViewLineCanExecute);
                }

                return this.view1ColumnCommand;
            }
        }

        public ICommand View2ColumnCommand
        {
            get
            {
                if (this.view2ColumnCommand == null)
                {
                    this.view2ColumnCommand = new DelegateCommand(this.OnView2ColumnClicked, this.ViewLineCanExecute);
                }

                return this.view2ColumnCommand;
            }
        }

        public ICommand AlignTopCommand
        {
            get
            {
                if (this.alignTopCommand == null)
                {
                    // Built without a predicate and absent from every refresh method.
                    this.alignTopCommand = new DelegateCommand(this.OnAlignTopClicked);
                }

                return this.alignTopCommand;
            }
        }

        public ICommand AlignBottomCommand
        {
            get
            {
                if (this.alignBottomCommand == null)
                {
                    this.alignBottomCommand = new DelegateCommand(this.OnAlignBottomClicked);
                }

                return this.alignBottomCommand;
            }
        }

        public ICommand AlignLeftCommand
        {
            get
            {
                if (this.alignLeftCommand == null)
                {
                    this.alignLeftCommand = new DelegateCommand(this.OnAlignLeftClicked);
                }

                return this.alignLeftCommand;
            }
        }

        public ICommand AlignRightCommand
        {
            get
            {
                if (this.alignRightCommand == null)
                {
                    this.alignRightCommand = new DelegateCommand(this.OnAlignRightClicked);
                }

                return this.alignRightCommand;
            }
        }

        public ICommand CenterVerticalCommand
        {
            get
            {
                if (this.centerVerticalCommand == null)
                {
                    this.centerVerticalCommand = new DelegateCommand(this.OnCenterVerticalClicked);
                }

                return this.centerVerticalCommand;
            }
        }

        public ICommand CenterHorizontalCommand
        {
            get
            {
                if (this.centerHorizontalCommand == null)
                {
                    this.centerHorizontalCommand = new DelegateCommand(this.OnCenterHorizontalClicked);
                }

                return this.centerHorizontalCommand;
            }
        }

        /// <summary>
        /// 最前面へ移動
        /// </summary>
        public ICommand BringFrontCommand
        {
            get
            {
                if (this.bringFrontComand == null)
                {
                    // Passed through a lambda so that the parameter reaches OnBringFrontClicked.
                    // That handler does not use the parameter.
                    this.bringFrontComand = new DelegateCommand((param) => this.OnBringFrontClicked(param), this.BringFrontCanExecute);
                }

                return this.bringFrontComand;
            }
        }

        /// <summary>
        /// 最背面へ移動
        /// </summary>
        public ICommand SendBackCommand
        {
            get
            {
                if (this.sendBackComand == null)
                {
                    this.sendBackComand = new DelegateCommand((param) => this.OnSendBackClicked(param), this.SendBackCanExecute);
                }

                return this.sendBackComand;
            }
        }

        /// <summary>
        /// 前面へ移動
        /// </summary>
        public ICommand BringForwardCommand
        {
            get
            {
                if (this.bringForwardComand == null)
                {
                    this.bringForwardComand = new DelegateCommand((param) => this.OnBringForwardClicked(param), this.BringForwardCanExecute);
                }

                return this.bringForwardComand;
            }
        }

        /// <summary>
        /// 背面へ移動
        /// </summary>
        public ICommand SendBackwardCommand
        {
            get
            {
                if (this.sendBackwardComand == null)
                {
                    this.sendBackwardComand = new DelegateCommand((param) => this.OnSendBackwardClicked(param), this.SendBackwardCanExecute);
                }

                return this.sendBackwardComand;
            }
        }

        /// <summary>
        /// 「拡大」処理
        /// </summary>
        public ICommand ViewScaleUpButtonCommand
        {
            get
            {
                if (this.viewScaleUpButtonCommand == null)
                {
                    // Scale up and scale down are enabled on both the edit page and the
                    // print-setting page, unlike the edit-only commands.
                    this.viewScaleUpButtonCommand = new DelegateCommand(
                        this.OnViewScaleUpByButtonClicked, this.ViewScaleUpByButtonCanExecute);
                }

                return this.viewScaleUpButtonCommand;
            }
        }

        /// <summary>
        /// 「縮小」処理
        /// </summary>
        public ICommand ViewScaleDownButtonCommand
        {
            get
            {
                if (this.viewScaleDownButtonCommand == null)
                {
                    this.viewScaleDownButtonCommand = new DelegateCommand(
                        this.OnViewScaleDownByButtonClicked, this.ViewScaleDownByButtonCanExecute);
                }

                return this.viewScaleDownButtonCommand;
            }
        }
        #endregion コマンド
        #region プロパティ
        /// <summary>
        /// 「ツールバーを表示する」が選択されているかどうか
        /// </summary>
        public System.Windows.Visibility ToolBarVisibility
        {
            // Read straight from the option info, so the value always matches the configuration
            // object and is not cached here.
            get { return this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility; }
            set
            {
                // The value is written to the option info before notifying. If OptionInfo raises
                // its own change for this name, OnPropertyChanged forwards a second
                // ToolBarVisibility notification.
                this.mainModel.ConfigManagement.OptionInfo.ToolBarVisibility = value;
                base.NotifyPropertyChanged("ToolBarVisibility");
            }
        }

        /// <summary>
        /// This and the following visibility properties have private setters, assigned only in
        /// UpdateToolBarItemsVisibility. Several predicates return false unless the matching
        /// visibility is exactly Visible, so a Hidden button also stays disabled.
        /// </summary>
        public System.Windows.Visibility ArrangeBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility ClipBoardBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility FitBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility InscribedBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility CircumscribedBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility ObjectSelectedBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility GridBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility ObjectTurnBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility WhitePageInsertBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility ViewLineBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility ChangeObjectSizeBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility MarginCutBtnVisibility
        {
            get;
            private set;
        }

        /// <summary>
        /// Undo and redo both require this to be Visible. The undo-redo separator mirrors it.
        /// </summary>
        public System.Windows.Visibility UndoRedoBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility TrimmingBtnVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility ViewScaleBtnVisibility
        {
            get;
            private set;
        }

        /// <summary>
        /// The single-button separators return the visibility of their button. A separator is
        /// therefore collapsed, hidden or visible exactly as that button is.
        /// </summary>
        public System.Windows.Visibility UndoRedoOperationSeparatorVisibility
        {
            get { return this.UndoRedoBtnVisibility; }
        }

        public System.Windows.Visibility ObjectPageOperationSeparatorVisibility
        {
            get { return this.ObjectTurnBtnVisibility; }
        }

        public System.Windows.Visibility WhitePageInsertOperationSeparatorVisibility
        {
            get { return this.WhitePageInsertBtnVisibility; }
        }

        /// <summary>
        /// Visible when any of fit, inscribed or object-selected is not Collapsed. For example, if
        /// fit is Collapsed, inscribed is Hidden and object-selected is Collapsed, Hidden is not
        /// Collapsed, so the separator is Visible.
        /// </summary>
        public System.Windows.Visibility FitOperationSeparatorVisibility
        {
            get
            {
                if (this.FitBtnVisibility != System.Windows.Visibility.Collapsed
                    || this.InscribedBtnVisibility != System.Windows.Visibility.Collapsed
                    || this.ObjectSelectedBtnVisibility != System.Windows.Visibility.Collapsed)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility ArrangeOperationSeparatorVisibility
        {
            get { return this.ArrangeBtnVisibility; }
        }
        /// <summary>
        /// Follows the grid button alone. Any state other than Collapsed, including Hidden, gives
        /// Visible.
        /// </summary>
        public System.Windows.Visibility ViewOperationSeparatorVisibility
        {
            get
            {
                if (GridBtnVisibility != System.Windows.Visibility.Collapsed)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }
        public System.Windows.Visibility ObjectSelectedOperationSeparatorVisibility
        {
            get { return this.ObjectSelectedBtnVisibility; }
        }

        /// <summary>
        /// Recomputed from PlaceCommandCanExecute by every refresh method that also signals the
        /// arrange-related commands. The setter notifies even when the value is unchanged.
        /// </summary>
        public bool PlaceIsEnabled
        {
            get
            {
                return this.placeIsEnabled;
            }

            set
            {
                this.placeIsEnabled = value;
                NotifyPropertyChanged("PlaceIsEnabled");
            }
        }

        /// <summary>
        /// Fed by ViewLineCommandCanExecute, which checks the drag, resize and trimming flags. This
        /// differs from ViewLineCanExecute, which the view commands use.
        /// </summary>
        public bool ViewLineIsEnabled
        {
            get
            {
                return this.viewLineIsEnabled;
            }

            set
            {
                this.viewLineIsEnabled = value;
                NotifyPropertyChanged("ViewLineIsEnabled");
            }
        }



        /// <summary>
        /// Falls back to Normal when mainModel or its mode model is null. Because of this fallback,
        /// bindings read a defined order before any mode model exists.
        /// </summary>
        public Elp.Defines.PreviewOrderType CurrentPreviewOrder
        {
            get
            {
                if (this.mainModel != null && this.mainModel.ModeModel != null)
                {
                    return this.mainModel.ModeModel.SelectedPreviewOrder;
                }

                return Elp.Defines.PreviewOrderType.Normal;
            }
        }
        #endregion プロパティ

        #region パブリックメソッド
        /// <summary>
        /// ItemsEnableの更新
        /// </summary>
        /// <param name="currentModeType">現在の画面</param>
        public void UpdateEnabled(IEditModeType currentModeType)
        {
            // Stored before any command is signalled, because the predicates call
            // CheckCurrentTypeIsEditPage, which reads this field. Signalling first would evaluate
            // against the previous screen.
            this.currentModeType = currentModeType;

            // Only commands already created are signalled. Align, center and object-turn commands
            // are not in this list.
            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }

            if (this.arrangeCommand != null)
            {
                this.arrangeCommand.OnCanExecuteChanged();
            }

            if (this.copyCommand != null)
            {
                this.copyCommand.OnCanExecuteChanged();
            }

            if (this.cutCommand != null)
            {
                this.cutCommand.OnCanExecuteChanged();
            }

            if (this.deleteCommand != null)
            {
                this.deleteCommand.OnCanExecuteChanged();
            }

            if (this.fitCommand != null)
            {
                this.fitCommand.OnCanExecuteChanged();
            }

            if (this.gridCommand != null)
            {
                this.gridCommand.OnCanExecuteChanged();
            }

            if (this.changeObjectSizeCommand != null)
            {
                this.changeObjectSizeCommand.OnCanExecuteChanged();
            }

            if (this.marginCutCommand != null)
            {
                this.marginCutCommand.OnCanExecuteChanged();
            }

            if (this.pasteCommand != null)
            {
                this.pasteCommand.OnCanExecuteChanged();
            }

            if (this.leftRotateCommand != null)
            {
                this.leftRotateCommand.OnCanExecuteChanged();
            }

            if (this.rightRotateCommand != null)
            {
                this.rightRotateCommand.OnCanExecuteChanged();
            }

            if (this.whitePageInsertCommand != null)
            {
                this.whitePageInsertCommand.OnCanExecuteChanged();
            }

            // Computed rather than signalled because these are plain boolean properties. Both read
            // the visibility properties, so the values reflect the last
            // UpdateToolBarItemsVisibility call.
            this.PlaceIsEnabled = this.PlaceCommandCanExecute();
            this.ViewLineIsEnabled = this.ViewLineCommandCanExecute();

            if (this.trimmingCommand != null)
            {
                this.trimmingCommand.OnCanExecuteChanged();
            }

            if (this.bringFrontComand != null)
            {
                this.bringFrontComand.OnCanExecuteChanged();
            }

            if (this.sendBackComand != null)
            {
                this.sendBackComand.OnCanExecuteChanged();
            }

            if (this.bringForwardComand != null)
            {
                this.bringForwardComand.OnCanExecuteChanged();
            }

            if (this.sendBackwardComand != null)
            {
                this.sendBackwardComand.OnCanExecuteChanged();
            }

            if (this.inscribedCommand != null)
            {
                this.inscribedCommand.OnCanExecuteChanged();
            }

            if (this.circumscribedCommand != null)
            {
                this.circumscribedCommand.OnCanExecuteChanged();
            }

            if (this.objectselectedCommand != null)
            {
                this.objectselectedCommand.OnCanExecuteChanged();
            }

            if (this.viewNormalCommand != null)
            {
                this.viewNormalCommand.OnCanExecuteChanged();
            }

            if (this.view1ColumnCommand != null)
            {
                this.view1ColumnCommand.OnCanExecuteChanged();
            }

            if (this.view2ColumnCommand != null)
            {
                this.view2ColumnCommand.OnCanExecuteChanged();
            }

            if (this.viewScaleUpButtonCommand != null)
            {
                this.viewScaleUpButtonCommand.OnCanExecuteChanged();
            }

            if (this.viewScaleDownButtonCommand != null)
            {
                this.viewScaleDownButtonCommand.OnCanExecuteChanged();
            }

            // Republished so that bindings to CurrentPreviewOrder pick up a preview order that may
            // have changed with the screen.
            this.NotifyPropertyChanged("CurrentPreviewOrder");

        }

        /// <summary>
        /// Subscribes to the mode model instance present at the time of the call. Calling this
        /// twice subscribes every handler twice, and ModeModel must be non-null here.
        /// </summary>
        public void CollectionPropertyChanged()
        {
            this.mainModel.ModeModel.PropertyChanged += OnPropertyChanged;
            this.mainModel.ModeModel.SelectedPhysicalPageCollection.CollectionChanged +=
                this.OnSelectedPhysicalPageCollectionChanged;
            this.mainModel.ModeModel.SelectedLogicalPageCollection.CollectionChanged +=
                this.OnSelectedLogicalPageCollectionChanged;
            this.mainModel.ModeModel.SelectedImageInfoCollection.CollectionChanged +=
                this.OnSelectedImageCollectionChanged;
        }

        /// <summary>
        /// Unsubscribes from the current mode model. To detach the handlers that
        /// CollectionPropertyChanged attached, this has to run while the same instance is still in
        /// place.
        /// </summary>
        public void RemoveCollectionPropertyChanged()
        {
            // With no mode model there is nothing to detach, so the method returns before touching
            // its collections.
            if (this.mainModel.ModeModel == null)
            {
                return;
            }

            this.mainModel.ModeModel.PropertyChanged -= OnPropertyChanged;
            this.mainModel.ModeModel.SelectedPhysicalPageCollection.CollectionChanged -=
                this.OnSelectedPhysicalPageCollectionChanged;
            this.mainModel.ModeModel.SelectedLogicalPageCollection.CollectionChanged -=
                this.OnSelectedLogicalPageCollectionChanged;
            this.mainModel.ModeModel.SelectedImageInfoCollection.CollectionChanged -=
                this.OnSelectedImageCollectionChanged;

            // When at least one print page exists, the physical-page handler is also removed from
            // the first print page's PhysicalPageCollection.
            if (this.mainModel.ModeModel.PrintPageCollection != null
                && this.mainModel.ModeModel.PrintPageCollection.Any())
            {
                this.mainModel.ModeModel.PrintPageCollection[0].PhysicalPageCollection.CollectionChanged -=
                    this.OnSelectedPhysicalPageCollectionChanged;
            }
        }

        /// <summary>
        /// A null argument leaves every visibility unchanged. Otherwise each button visibility is
        /// replaced by the value the given object reports, and the later predicates compare against
        /// these values.
        /// </summary>
        public void UpdateToolBarItemsVisibility(IContentsVisibility currentModeType)
        {
            if (currentModeType != null)
            {
                this.UndoRedoBtnVisibility = currentModeType.GetUndoRedoBtnVisibility();
                this.ArrangeBtnVisibility = currentModeType.GetArrangeBtnVisibility();
                this.ClipBoardBtnVisibility = currentModeType.GetClipBoardBtnVisibility();
                this.FitBtnVisibility = currentModeType.GetFitBtnVisibility();
                this.InscribedBtnVisibility = currentModeType.GetInscribedBtnVisibility();
                this.CircumscribedBtnVisibility = currentModeType.GetCircumscribedBtnVisibility();
                this.ObjectSelectedBtnVisibility = currentModeType.GetObjectSelectedBtnVisibility();
                this.GridBtnVisibility = currentModeType.GetGridBtnVisibility();
                this.ChangeObjectSizeBtnVisibility = currentModeType.GetChangeObjectSizeBtnVisibility();
                this.MarginCutBtnVisibility = currentModeType.GetMarginCutBtnVisibility();
                this.ObjectTurnBtnVisibility = currentModeType.GetObjectTurnBtnVisibility();
                this.TrimmingBtnVisibility = currentModeType.GetTrimmingBtnVisibility();
                this.UndoRedoBtnVisibility = currentModeType.GetUndoRedoBtnVisibility();
                this.ViewScaleBtnVisibility = currentModeType.GetViewScaleBtnVisibility();
                this.WhitePageInsertBtnVisibility = currentModeType.GetWhitePageInsertBtnVisibility();
                this.ViewLineBtnVisibility = currentModeType.GetViewLineBtnVisibility();

                foreach (var name in new[] { "UndoRedoBtnVisibility", "ArrangeBtnVisibility", "ClipBoardBtnVisibility",
                    "FitBtnVisibility", "InscribedBtnVisibility", "CircumscribedBtnVisibility", "ObjectSelectedBtnVisibility",
                    "GridBtnVisibility", "ChangeObjectSizeBtnVisibility", "MarginCutBtnVisibility", "ObjectTurnBtnVisibility",
                    "TrimmingBtnVisibility", "ViewScaleBtnVisibility", "WhitePageInsertBtnVisibility", "ViewLineBtnVisibility",
                    "UndoRedoOperationSeparatorVisibility", "ObjectPageOperationSeparatorVisibility",
                    "WhitePageInsertOperationSeparatorVisibility", "FitOperationSeparatorVisibility",
                    "ArrangeOperationSeparatorVisibility", "ViewOperationSeparatorVisibility",
                    "ObjectSelectedOperationSeparatorVisibility" })
                {
                    this.NotifyPropertyChanged(name);
                }

            }
        }

        /// <summary>
        /// 画像の変更通知のイベントハンドラーを登録する。
        /// </summary>
        /// <param name="imageInfo">画像情報</param>
        public void SetImageInfoPropertyChanged(Elp.Pages.ImageInfo imageInfo)
        {
            // The image-level handler re-signals size, margin-cut, rotate, trimming, undo and redo
            // on any property change of this image. Registering the same image twice makes each
            // change signal twice.
            imageInfo.PropertyChanged += this.OnImageInfoPropertyChanged;
        }
        #endregion パブリックメソッド

        #region プロテクトメソッド
        /// <summary>
        /// Shared by option-info and mode-model events. The base call runs first, then the
        /// ToolBarVisibility forward, then the mode-model dispatch.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps whatever handling ViewModelBase performs for the event ahead of the toolbar's
            // own routing.
            base.OnPropertyChanged(sender, e);

            // Forwarded before the mode-model check, so toolbar visibility changes still reach
            // bindings while no mode model exists.
            if (e.PropertyName.Equals("ToolBarVisibility"))
            {
                NotifyPropertyChanged("ToolBarVisibility");
            }

            // Past this point every branch signals commands whose predicates read the mode model.
            // Without one there is nothing to recompute.
            if (this.mainModel.ModeModel == null)
            {
                return;
            }

            if (this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_INDEX)
            {
                var imageInfo = this.mainModel.ModeModel.SelectedImageInfoCollection[0];
            }

            // Each name triggers only the refresh its predicates depend on. For example, ClipInfo
            // re-signals paste alone, while IsDragProcessing re-signals almost every command.
            switch (e.PropertyName)
            {
                case "IsTrimmingMode":
                    this.DoIsTrimmingModeChanged();
                    break;
                case "IsResizeProcessing":
                    this.DoIsEditObjectProcessingChanged();
                    break;
                case "IsDragProcessing":
                    this.DoIsEditObjectProcessingChanged();
                    break;
                case "ClipInfoList":
                    this.DoClipInfoChanged();
                    break;
                case "ClipInfo":
                    this.DoClipInfoChanged();
                    break;
                case "Matrix":
                    this.DoRotateChanged();
                    break;
                case "TrimRect":
                    this.DoMarginCutChanged();
                    break;

                case "SelectedPreviewOrder":
                    this.NotifyPropertyChanged("CurrentPreviewOrder");
                    break;

                // Any other property name, including option-info properties other than
                // ToolBarVisibility once a mode model exists, refreshes undo, redo and arrange.
                default:
                    this.DoImageInfoChanged();
                    break;
            }
        }
        #endregion プロテクトメソッド

        #region プライベートメソッド
        /// <summary>
        /// Cut and delete are signalled because their predicate reads page counts in PicDocN1Http.
        /// Undo and redo are refreshed along with them.
        /// </summary>
        private void OnSelectedPhysicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.cutCommand != null)
            {
                this.cutCommand.OnCanExecuteChanged();
            }

            if (this.deleteCommand != null)
            {
                this.deleteCommand.OnCanExecuteChanged();
            }

            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Same set as the physical-page handler. In Nin1 mode the cut and delete predicate reads
        /// the logical page count instead.
        /// </summary>
        private void OnSelectedLogicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.cutCommand != null)
            {
                this.cutCommand.OnCanExecuteChanged();
            }

            if (this.deleteCommand != null)
            {
                this.deleteCommand.OnCanExecuteChanged();
            }

            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Selection is read by most predicates, so this refresh is broad. It covers clipboard,
        /// fit, size, margin cut, rotate, trimming, undo, redo, arrange, grid, paste, page insert,
        /// stacking order and the two placement flags.
        /// </summary>
        private void OnSelectedImageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (this.copyCommand != null)
            {
                this.copyCommand.OnCanExecuteChanged();
            }

            if (this.cutCommand != null)
            {
                this.cutCommand.OnCanExecuteChanged();
            }

            if (this.deleteCommand != null)
            {
                this.deleteCommand.OnCanExecuteChanged();
            }

            if (this.changeObjectSizeCommand != null)
            {
                this.changeObjectSizeCommand.OnCanExecuteChanged();
            }

            if (this.marginCutCommand != null)
            {
                this.marginCutCommand.OnCanExecuteChanged();
            }

            if (this.leftRotateCommand != null)
            {
                this.leftRotateCommand.OnCanExecuteChanged();
            }

            if (this.rightRotateCommand != null)
            {
                this.rightRotateCommand.OnCanExecuteChanged();
            }

            if (this.fitCommand != null)
            {
                this.fitCommand.OnCanExecuteChanged();
            }

            // PlaceIsEnabled depends on which images are selected and whether they share a page,
            // so it is recomputed on every selection change.
            this.PlaceIsEnabled = this.PlaceCommandCanExecute();
            this.ViewLineIsEnabled = this.ViewLineCommandCanExecute();

            if (this.trimmingCommand != null)
            {
                this.trimmingCommand.OnCanExecuteChanged();
            }

            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }

            if (this.arrangeCommand != null)
            {
                this.arrangeCommand.OnCanExecuteChanged();
            }

            if (this.inscribedCommand != null)
            {
                this.inscribedCommand.OnCanExecuteChanged();
            }

            if (this.circumscribedCommand != null)
            {
                this.circumscribedCommand.OnCanExecuteChanged();
            }

            if (this.objectselectedCommand != null)
            {
                this.objectselectedCommand.OnCanExecuteChanged();
            }

            if (this.gridCommand != null)
            {
                this.gridCommand.OnCanExecuteChanged();
            }

            if (this.pasteCommand != null)
            {
                this.pasteCommand.OnCanExecuteChanged();
            }

            if (this.whitePageInsertCommand != null)
            {
                this.whitePageInsertCommand.OnCanExecuteChanged();
            }

            if (this.bringFrontComand != null)
            {
                this.bringFrontComand.OnCanExecuteChanged();
            }

            if (this.sendBackComand != null)
            {
                this.sendBackComand.OnCanExecuteChanged();
            }

            if (this.bringForwardComand != null)
            {
                this.bringForwardComand.OnCanExecuteChanged();
            }

            if (this.sendBackwardComand != null)
            {
                this.sendBackwardComand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Runs for changes on individual images hooked through SetImageInfoPropertyChanged. It
        /// covers only the commands whose predicates depend on image geometry or history.
        /// </summary>
        private void OnImageInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.changeObjectSizeCommand != null)
            {
                this.changeObjectSizeCommand.OnCanExecuteChanged();
            }

            if (this.marginCutCommand != null)
            {
                this.marginCutCommand.OnCanExecuteChanged();
            }

            if (this.leftRotateCommand != null)
            {
                this.leftRotateCommand.OnCanExecuteChanged();
            }

            if (this.rightRotateCommand != null)
            {
                this.rightRotateCommand.OnCanExecuteChanged();
            }

            if (this.trimmingCommand != null)
            {
                this.trimmingCommand.OnCanExecuteChanged();
            }

            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Trimming mode appears in most predicates, so nearly every command is signalled. The
        /// placement flags are recomputed as well.
        /// </summary>
        private void DoIsTrimmingModeChanged()
        {
            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }

            if (this.arrangeCommand != null)
            {
                this.arrangeCommand.OnCanExecuteChanged();
            }

            if (this.copyCommand != null)
            {
                this.copyCommand.OnCanExecuteChanged();
            }

            if (this.cutCommand != null)
            {
                this.cutCommand.OnCanExecuteChanged();
            }

            if (this.deleteCommand != null)
            {
                this.deleteCommand.OnCanExecuteChanged();
            }

            if (this.fitCommand != null)
            {
                this.fitCommand.OnCanExecuteChanged();
            }

            if (this.inscribedCommand != null)
            {
                this.inscribedCommand.OnCanExecuteChanged();
            }

            if (this.circumscribedCommand != null)
            {
                this.circumscribedCommand.OnCanExecuteChanged();
            }

            if (this.objectselectedCommand != null)
            {
                this.objectselectedCommand.OnCanExecuteChanged();
            }

            if (this.gridCommand != null)
            {
                this.gridCommand.OnCanExecuteChanged();
            }

            if (this.changeObjectSizeCommand != null)
            {
                this.changeObjectSizeCommand.OnCanExecuteChanged();
            }

            if (this.marginCutCommand != null)
            {
                this.marginCutCommand.OnCanExecuteChanged();
            }

            if (this.pasteCommand != null)
            {
                this.pasteCommand.OnCanExecuteChanged();
            }

            if (this.leftRotateCommand != null)
            {
                this.leftRotateCommand.OnCanExecuteChanged();
            }

            if (this.rightRotateCommand != null)
            {
                this.rightRotateCommand.OnCanExecuteChanged();
            }

            if (this.whitePageInsertCommand != null)
            {
                this.whitePageInsertCommand.OnCanExecuteChanged();
            }

            this.PlaceIsEnabled = this.PlaceCommandCanExecute();
            this.ViewLineIsEnabled = this.ViewLineCommandCanExecute();

            if (this.bringFrontComand != null)
            {
                this.bringFrontComand.OnCanExecuteChanged();
            }

            if (this.sendBackComand != null)
            {
                this.sendBackComand.OnCanExecuteChanged();
            }

            if (this.bringForwardComand != null)
            {
                this.bringForwardComand.OnCanExecuteChanged();
            }

            if (this.sendBackwardComand != null)
            {
                this.sendBackwardComand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Handles both IsResizeProcessing and IsDragProcessing, so the toolbar disables while an
        /// object is being moved or resized and re-enables when that ends.
        /// </summary>
        private void DoIsEditObjectProcessingChanged()
        {
            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }

            if (this.arrangeCommand != null)
            {
                this.arrangeCommand.OnCanExecuteChanged();
            }

            if (this.copyCommand != null)
            {
                this.copyCommand.OnCanExecuteChanged();
            }

            if (this.cutCommand != null)
            {
                this.cutCommand.OnCanExecuteChanged();
            }

            if (this.deleteCommand != null)
            {
                this.deleteCommand.OnCanExecuteChanged();
            }

            if (this.fitCommand != null)
            {
                this.fitCommand.OnCanExecuteChanged();
            }

            if (this.gridCommand != null)
            {
                this.gridCommand.OnCanExecuteChanged();
            }

            if (this.changeObjectSizeCommand != null)
            {
                this.changeObjectSizeCommand.OnCanExecuteChanged();
            }

            if (this.marginCutCommand != null)
            {
                this.marginCutCommand.OnCanExecuteChanged();
            }

            if (this.pasteCommand != null)
            {
                this.pasteCommand.OnCanExecuteChanged();
            }

            if (this.leftRotateCommand != null)
            {
                this.leftRotateCommand.OnCanExecuteChanged();
            }

            if (this.rightRotateCommand != null)
            {
                this.rightRotateCommand.OnCanExecuteChanged();
            }

            this.PlaceIsEnabled = this.PlaceCommandCanExecute();

            if (this.whitePageInsertCommand != null)
            {
                this.whitePageInsertCommand.OnCanExecuteChanged();
            }

            this.ViewLineIsEnabled = this.ViewLineCommandCanExecute();

            if (this.trimmingCommand != null)
            {
                this.trimmingCommand.OnCanExecuteChanged();
            }

            if (this.bringFrontComand != null)
            {
                this.bringFrontComand.OnCanExecuteChanged();
            }

            if (this.sendBackComand != null)
            {
                this.sendBackComand.OnCanExecuteChanged();
            }

            if (this.bringForwardComand != null)
            {
                this.bringForwardComand.OnCanExecuteChanged();
            }

            if (this.sendBackwardComand != null)
            {
                this.sendBackwardComand.OnCanExecuteChanged();
            }

            if (this.inscribedCommand != null)
            {
                this.inscribedCommand.OnCanExecuteChanged();
            }

            if (this.circumscribedCommand != null)
            {
                this.circumscribedCommand.OnCanExecuteChanged();
            }

            if (this.objectselectedCommand != null)
            {
                this.objectselectedCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only the paste predicate reads ClipInfoList or ClipInfo.
        /// </summary>
        private void DoClipInfoChanged()
        {
            if (this.pasteCommand != null)
            {
                this.pasteCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Used as the fallback for unrecognised property names. Only the history and arrange
        /// commands are refreshed.
        /// </summary>
        private void DoImageInfoChanged()
        {
            if (this.undoCommand != null)
            {
                this.undoCommand.OnCanExecuteChanged();
            }

            if (this.redoCommand != null)
            {
                this.redoCommand.OnCanExecuteChanged();
            }

            if (this.arrangeCommand != null)
            {
                this.arrangeCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// A change to Matrix can change whether CanExecuteRotate allows a further turn in either
        /// direction.
        /// </summary>
        private void DoRotateChanged()
        {
            if (this.leftRotateCommand != null)
            {
                this.leftRotateCommand.OnCanExecuteChanged();
            }

            if (this.rightRotateCommand != null)
            {
                this.rightRotateCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// A change to TrimRect can change whether CanExecuteMarginCut allows the command.
        /// </summary>
        private void DoMarginCutChanged()
        {
            if (this.marginCutCommand != null)
            {
                this.marginCutCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Each click handler ignores its parameter and raises its event with this view model as
        /// sender. With no subscriber the null-conditional call does nothing.
        /// </summary>
        private void OnUndoClicked(object param)
        {
            this.UndoClicked?.Invoke(this, new EventArgs());
        }

        private void OnRedoClicked(object param)
        {
            this.RedoClicked?.Invoke(this, new EventArgs());
        }

        private void OnArrangeClicked(object param)
        {
            this.ArrangeClicked?.Invoke(this, new EventArgs());
        }

        private void OnCopyClicked(object param)
        {
            this.CopyClicked?.Invoke(this, new EventArgs());
        }

        private void OnCutClicked(object param)
        {
            // The wait cursor lasts until the using block ends. It therefore covers the
            // synchronous event handlers and the layout wait that follows them.
            using (new WaitCursor())
            {
                this.CutClicked?.Invoke(this, new EventArgs());

                // Runs after the handlers have changed the document, so the block does not end,
                // and the cursor does not reset, before the resulting layout pass.
                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnDeleteClicked(object param)
        {
            using (new WaitCursor())
            {
                this.DeleteClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnFitClicked(object param)
        {
            using (new WaitCursor())
            {
                this.FitClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnInscribedClicked(object param)
        {
            using (new WaitCursor())
            {
                this.InscribedClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnCircumscribedClicked(object param)
        {
            using (new WaitCursor())
            {
                this.CircumscribedClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnObjectSelectedClicked(object param)
        {
            using (new WaitCursor())
            {
                this.ObjectSelectedClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnGridClicked(object param)
        {
            this.GridClicked?.Invoke(this, new EventArgs());
        }

        private void OnObjectTurnClicked(object param)
        {
            this.ObjectTurnClicked?.Invoke(this, new EventArgs());
        }

        private void OnMarginCutClicked(object param)
        {
            this.MarginCutClicked?.Invoke(this, new EventArgs());
        }

        private void OnPasteClicked(object param)
        {
            using (new WaitCursor())
            {
                this.PasteClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnTrimmingClicked(object param)
        {
            this.TrimmingClicked?.Invoke(this, new EventArgs());
        }

        private void OnViewRotateClicked(object param)
        {
            this.ViewRotateClicked?.Invoke(this, new EventArgs());
        }

        private void OnLeftRotateClicked(object param)
        {
            this.LeftRotateClicked?.Invoke(this, new EventArgs());
        }

        private void OnRightRotateClicked(object param)
        {
            this.RightRotateClicked?.Invoke(this, new EventArgs());
        }

        private void OnWhitePageInsertClicked(object param)
        {
            this.WhitePageInsertClicked?.Invoke(this, new EventArgs());
        }

        private void OnViewNormalClicked(object param)
        {
            using (new WaitCursor())
            {
                this.ViewNormalClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnView1ColumnClicked(object param)
        {
            using (new WaitCursor())
            {
                this.View1ColumnClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnView2ColumnClicked(object param)
        {
            using (new WaitCursor())
            {
                this.View2ColumnClicked?.Invoke(this, new EventArgs());

                WindowUtility.WaitForUpdateLayout();
            }
        }

        private void OnAlignTopClicked(object param)
        {
            this.AlignTopClicked?.Invoke(this, new EventArgs());
        }

        private void OnAlignBottomClicked(object param)
        {
            this.AlignBottomClicked?.Invoke(this, new EventArgs());
        }

        private void OnAlignLeftClicked(object param)
        {
            this.AlignLeftClicked?.Invoke(this, new EventArgs());
        }

        private void OnAlignRightClicked(object param)
        {
            this.AlignRightClicked?.Invoke(this, new EventArgs());
        }

        private void OnCenterVerticalClicked(object param)
        {
            this.CenterVerticalClicked?.Invoke(this, new EventArgs());
        }

        private void OnCenterHorizontalClicked(object param)
        {
            this.CenterHorizontalClicked?.Invoke(this, new EventArgs());
        }

        private void OnBringFrontClicked(object param)
        {
            this.BringFrontClicked?.Invoke(this, new EventArgs());
        }

        private void OnSendBackClicked(object param)
        {
            this.SendBackClicked?.Invoke(this, new EventArgs());
        }

        private void OnBringForwardClicked(object param)
        {
            this.BringForwardClicked?.Invoke(this, new EventArgs());
        }

        private void OnSendBackwardClicked(object param)
        {
            this.SendBackwardClicked?.Invoke(this, new EventArgs());
        }

        private void OnChangeObjectSizeClicked(object param)
        {
            this.ChangeObjectSizeClicked?.Invoke(this, new EventArgs());
        }

        private void OnViewScaleUpByButtonClicked(object param)
        {
            // The command parameter becomes the sender, so subscribers can read what the button
            // bound, at the cost of not receiving the view model.
            this.OnViewScaleUpByButton?.Invoke(param, new EventArgs());
        }

        private void OnViewScaleDownByButtonClicked(object param)
        {
            this.OnViewScaleDownByButton?.Invoke(param, new EventArgs());
        }

        /// <summary>
        /// 貼り付け処理が実行できるかどうか
        /// </summary>
        private bool PasteCommandCanExecute(object param)
        {
            // Paste requires a mode model and the edit page. Before the first UpdateEnabled,
            // currentModeType is null and this returns false.
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            // Paste is blocked while trimming, dragging or resizing, and DoIsTrimmingModeChanged
            // and DoIsEditObjectProcessingChanged re-signal it when those flags flip.
            if (this.mainModel.ModeModel.IsTrimmingMode == true ||
                this.mainModel.ModeModel.IsDragProcessing == true ||
                this.mainModel.ModeModel.IsResizeProcessing == true)
            {
                return false;
            }

            // Either a clip list or a single clip is enough. Paste is disabled only when both are
            // null.
            return this.mainModel.ModeModel.ClipInfoList != null || this.mainModel.ModeModel.ClipInfo != null;
        }

        /// <summary>
        /// トリミング処理が実行できるかどうか
        /// </summary>
        private bool TrimmingCommandCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            // In Poster mode the mode model decides through CanExecuteTrimming. In every other
            // mode the local rule in the else branch applies.
            if (this.mainModel.EnumModeType == EnumModeType.Poster || !this.CheckCurrentTypeIsEditPage())
            {
                return this.mainModel.ModeModel.CanExecuteTrimming();
            }
            else
            {
                // Requires exactly one selected image and no drag or resize. With two images
                // selected, Count != 1 is true, so the negation gives false.
                return !(this.mainModel.ModeModel.IsDragProcessing == true ||
                         this.mainModel.ModeModel.IsResizeProcessing == true ||
                         this.mainModel.ModeModel.SelectedImageInfoCollection.Count != 1);
            }
        }

        /// <summary>
        /// 選択された画像情報を削除できるかどうか
        /// </summary>
        private bool ObjectSelectCommandCanExecute(object param)
        {
            // This predicate checks the screen first and never checks ModeModel for null itself.
            if (!this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            bool returnValue = false;
            // Only two mode types can enable cut and delete. Every other mode type falls to the
            // default branch and disables them.
            switch (this.mainModel.EnumModeType)
            {
                // In this mode cut and delete need at least one selected image and no resize, trim
                // or drag.
                case EnumModeType.PicDocCutSheet2:

                    returnValue = this.mainModel.ModeModel.IsResizeProcessing == false &&
                                  this.mainModel.ModeModel.IsTrimmingMode == false &&
                                  this.mainModel.ModeModel.IsDragProcessing == false &&
                                  this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_INDEX;
                    break;

                case EnumModeType.PicDocN1Http:
                    // The as cast gives null when ModeModel is not a PicDocCutSheetModel, and the
                    // IsNin1Mode reads below use the result directly.
                    var picDocCutSheetModel = this.mainModel.ModeModel as PicDocCutSheetModel;

                    // Outside Nin1 mode the physical page count is tested, and inside it the
                    // logical page count. Any count other than 1 passes: with 3 pages and no drag
                    // the result is true, and with exactly 1 page it is false.
                    if (picDocCutSheetModel.IsNin1Mode == false &&
                        this.mainModel.ModeModel.PhysicalPageCollection.Count != COLLECTION_INDEX)
                    {
                        returnValue = this.mainModel.ModeModel.IsDragProcessing == false;
                    }
                    else if (picDocCutSheetModel.IsNin1Mode == true &&
                             this.mainModel.ModeModel.LogicalPageCollection.Count != COLLECTION_INDEX)
                    {
                        returnValue = this.mainModel.ModeModel.IsDragProcessing == false;
                    }
                    else
                    {
                        returnValue = false;
                    }
                    break;

                // Other mode types leave returnValue false.
                default:
                    returnValue = false;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// 「画像にあわせる」が実行できるかどうか
        /// </summary>
        private bool FitCommandCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            // Fit needs at least one selected image. With Count 0, the test 0 >= 1 fails and the
            // method returns false.
            if (this.mainModel.ModeModel.IsResizeProcessing == false &&
                this.mainModel.ModeModel.IsDragProcessing == false &&
                this.mainModel.ModeModel.IsTrimmingMode == false &&
                this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_INDEX)
            {
                return true;
            }

            return false;
        }

        private bool InscribedCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            // Selection and drag are not consulted, only trimming mode. The same is true of the
            // circumscribed and object-selected predicates.
            return this.mainModel.ModeModel.IsTrimmingMode == false;
        }

        private bool CircumscribedCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            return this.mainModel.ModeModel.IsTrimmingMode == false;
        }

        private bool ObjectSelectedCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }
            return this.mainModel.ModeModel.IsTrimmingMode == false;
        }

        /// <summary>
        /// （重ならない位置への）整列処理が実行できるかどうか
        /// </summary>
        private bool PlaceCommandCanExecute()
        {
            // Placement is tied to the arrange button. If ArrangeBtnVisibility is not Visible,
            // PlaceIsEnabled is false whatever the selection.
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ArrangeBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            bool returnValue = false;

            // Needs no resize, drag or trim and at least two selected images. With one image, 1 >=
            // 2 fails.
            if (this.mainModel.ModeModel.IsResizeProcessing == false &&
                this.mainModel.ModeModel.IsDragProcessing == false &&
                this.mainModel.ModeModel.IsTrimmingMode == false &&
                this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_MULTIPLE)
            {
                // The first selected image fixes the reference page that every other selected
                // image must share.
                var selectedImage = this.mainModel.ModeModel.SelectedImageInfoCollection[0];

                var logicalPageCollection = this.mainModel.ModeModel.LogicalPageCollection;

                // Finds the first logical page whose object collection holds the image. If none
                // does, the reference is null, and then only images on no page match.
                var selectedItem =
                    logicalPageCollection.Where(lp => lp.ObjectCollection.Contains(selectedImage)).FirstOrDefault();

                returnValue = true;

                // Each selected image, the first included, is looked up in the logical pages. The
                // cost grows with selection size times page count.
                foreach (var ii in this.mainModel.ModeModel.SelectedImageInfoCollection)
                {
                    var currentLp =
                    logicalPageCollection.Where(
                        lp => lp.ObjectCollection.Contains(ii)).FirstOrDefault();

                    // Compared by reference. Images A and B on page 1 with C on page 2 give a
                    // mismatch at C, so the result becomes false and the loop stops.
                    if (selectedItem != currentLp)
                    {
                        returnValue = false;
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 「ページ枠が見えるように配置する」処理が実行できるかどうか
        /// </summary>
        private bool ViewLineCommandCanExecute()
        {
            // This feeds the ViewLineIsEnabled flag from the editing flags, while
            // ViewLineCanExecute feeds the view commands from CanExecuteViewLine. Both require
            // ViewLineBtnVisibility to be Visible.
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ViewLineBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            return this.mainModel.ModeModel.IsResizeProcessing == false
                && this.mainModel.ModeModel.IsDragProcessing == false
                && this.mainModel.ModeModel.IsTrimmingMode == false;
        }

        /// <summary>
        /// コマンドが実行できるかどうか
        /// </summary>
        private bool CommandCanExecute(object param)
        {
            // The common rule: a mode model, the edit page, and no resize, drag or trim in
            // progress. GridCommandCanExecute reuses it.
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage())
            {
                return false;
            }

            return this.mainModel.ModeModel.IsResizeProcessing == false &&
                   this.mainModel.ModeModel.IsDragProcessing == false &&
                   this.mainModel.ModeModel.IsTrimmingMode == false;
        }

        /// <summary>
        /// グリッド線を表示できるかどうか
        /// </summary>   
        private bool GridCommandCanExecute(object param)
        {
            // The && operators stop at the first false. The screen check runs first, then the
            // resize, mode-type and drag tests, then CommandCanExecute, which repeats those checks
            // and adds trimming mode.
            return CheckCurrentTypeIsEditPage() == true &&
                this.mainModel.ModeModel.IsResizeProcessing == false
                && this.mainModel.EnumModeType == EnumModeType.PicDocCutSheet2
                && this.mainModel.ModeModel.IsDragProcessing == false
                && this.CommandCanExecute(param) == true;
        }

        /// <summary>
        /// 「自動整列」処理が実行できるかどうか
        /// </summary>
        private bool ArrangeCommandCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ArrangeBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Arrange counts all images in the mode model, not the selection. One unselected image
            // is enough, while an empty collection gives false.
            return this.mainModel.ModeModel.IsResizeProcessing == false &&
                   this.mainModel.ModeModel.IsDragProcessing == false &&
                   this.mainModel.ModeModel.IsTrimmingMode == false &&
                   this.mainModel.ModeModel.ImageInfoCollection.Count > 0;
        }

        /// <summary>
        /// 編集後の表示を戻す処理が実行できるかどうか
        /// </summary>
        private bool UndoCommandCanExecute(object param)
        {
            // Undo is also tied to UndoRedoBtnVisibility, so a screen that hides undo and redo
            // also disables both commands.
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.UndoRedoBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Trimming mode does not block undo here, only resize and drag. The history check
            // itself is CanExecuteUndo on the mode model.
            return this.mainModel.ModeModel.IsResizeProcessing == false &&
                   this.mainModel.ModeModel.IsDragProcessing == false &&
                   this.mainModel.ModeModel.CanExecuteUndo();
        }

        /// <summary>
        /// Undoの取り消し(Redo)が実行できるかどうか
        /// </summary>
        private bool RedoCommandCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null ||
                !this.CheckCurrentTypeIsEditPage() ||
                this.UndoRedoBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Mirrors undo, with CanExecuteRedo deciding once no resize or drag is running.
            return this.mainModel.ModeModel.IsResizeProcessing == false &&
                   this.mainModel.ModeModel.IsDragProcessing == false &&
                   this.mainModel.ModeModel.CanExecuteRedo();
        }

        /// <summary>
        /// コピー処理が実行できるかどうか
        /// </summary>
        private bool CopyCommandCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null ||
                !this.CheckCurrentTypeIsEditPage() ||
                this.ClipBoardBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            bool returnValue = true;

            // Copy rules depend on the mode type. PicDocN1Http blocks only during drag.
            if (this.mainModel.EnumModeType == EnumModeType.PicDocN1Http)
            {
                return this.mainModel.ModeModel.IsDragProcessing == false;
            }
            else if (this.mainModel.EnumModeType == EnumModeType.PicDocCutSheet2)
            {
                // In PicDocCutSheet2, copy needs at least one selected image and no resize, drag
                // or trim.
                return this.mainModel.ModeModel.IsResizeProcessing == false &&
                       this.mainModel.ModeModel.IsDragProcessing == false &&
                       this.mainModel.ModeModel.IsTrimmingMode == false &&
                       this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_INDEX;
            }

            // Any other mode type returns the initial true once the screen and
            // clipboard-visibility checks pass.
            return returnValue;
        }

        /// <summary>
        /// 右90回転が実行できるかどうか
        /// </summary>
        private bool RotateRightCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ObjectTurnBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Right rotation passes 90 to CanExecuteRotate, and the left predicate passes -90. The
            // mode model decides whether that turn is allowed.
            return this.mainModel.ModeModel.CanExecuteRotate(90);
        }

        /// <summary>
        /// 左90回転処理が実行できるかどうか
        /// </summary>
        private bool RotateLeftCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ObjectTurnBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Signalled together with the right-rotate command in every refresh. A Matrix change
            // re-evaluates both.
            return this.mainModel.ModeModel.CanExecuteRotate(-90);
        }

        /// <summary>
        /// 「裏面印刷用ページを追加」処理が実行できるかどうか
        /// </summary>
        private bool WhitePageInsertCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.WhitePageInsertBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // The local checks cover only the screen and visibility. The mode model decides the
            // rest through CanExecuteWhitePageInsert.
            return this.mainModel.ModeModel.CanExecuteWhitePageInsert();
        }

        /// <summary>
        /// 「ページ枠が見えるように配置する」処理が実行できるかどうか
        /// </summary>
        private bool ViewLineCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ViewLineBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Unlike ViewLineCommandCanExecute, this does not read the drag, resize or trimming
            // flags directly.
            return this.mainModel.ModeModel.CanExecuteViewLine();
        }

        /// <summary>
        /// クリアランスが実行できるかどうか
        /// </summary>
        private bool ChangeObjectSizeCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.ChangeObjectSizeBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Size change needs at least one selected image and no trim, drag or resize. With
            // Count 0, the comparison 0 >= 1 fails.
            return this.mainModel.ModeModel.IsTrimmingMode == false &&
                   this.mainModel.ModeModel.IsDragProcessing == false &&
                   this.mainModel.ModeModel.IsResizeProcessing == false &&
                   this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_INDEX;
        }

        /// <summary>
        /// 余白をカットが実行できるかどうか
        /// </summary>
        private bool MarginCutCanExecute(object param)
        {
            if (this.mainModel.ModeModel == null || !this.CheckCurrentTypeIsEditPage() ||
                this.MarginCutBtnVisibility != Visibility.Visible)
            {
                return false;
            }

            // Margin cut is left to CanExecuteMarginCut after the local checks. DoMarginCutChanged
            // re-signals it when TrimRect changes.
            return this.mainModel.ModeModel.CanExecuteMarginCut();
        }

        /// <summary>
        /// 最前面へ処理が実行できるかどうか
        /// </summary>
        private bool BringFrontCanExecute(object param)
        {
            // Only ModeModel is checked here. The screen type is not, so stacking order can be
            // enabled off the edit page when the other conditions hold.
            if (this.mainModel.ModeModel == null)
            {
                return false;
            }

            // Requires PicDocCutSheet2, no resize, drag or trim, and at least one selected image.
            // All four stacking commands use this same result.
            return
                this.mainModel.EnumModeType == EnumModeType.PicDocCutSheet2 &&
                this.mainModel.ModeModel.IsResizeProcessing == false &&
                this.mainModel.ModeModel.IsDragProcessing == false &&
                this.mainModel.ModeModel.IsTrimmingMode == false &&
                this.mainModel.ModeModel.SelectedImageInfoCollection.Count >= COLLECTION_INDEX;
        }

        /// <summary>
        /// 最背面への処理が実行できるかどうか
        /// </summary>
        private bool SendBackCanExecute(object param)
        {
            // Delegates to BringFrontCanExecute, so send back enables exactly when bring front
            // does. Bring forward and send backward below delegate the same way.
            return this.BringFrontCanExecute(param);
        }

        /// <summary>
        /// 前面への処理が実行できるかどうか
        /// </summary>
        private bool BringForwardCanExecute(object param)
        {
            return this.BringFrontCanExecute(param);
        }

        /// <summary>
        /// 背面への処理が実行できるかどうか
        /// </summary>
        private bool SendBackwardCanExecute(object param)
        {
            return this.BringFrontCanExecute(param);
        }

        /// <summary>
        /// 拡大処理が実行できるかどうか
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>可不可</returns>
        private bool ViewScaleUpByButtonCanExecute(object param)
        {
            if (this.mainModel.ModeModel != null)
            {
                // Scaling is allowed on either the edit page or the print-setting page. Any other
                // screen, or a null currentModeType, disables it.
                if (this.CheckCurrentTypeIsEditPage() || this.CheckCurrentTypeIsPrintSettingPage())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 縮小処理が実行できるかどうか
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <returns>可不可</returns>
        private bool ViewScaleDownByButtonCanExecute(object param)
        {
            if (this.mainModel.ModeModel != null)
            {
                if (this.CheckCurrentTypeIsEditPage() || this.CheckCurrentTypeIsPrintSettingPage())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 現在の画面種類を確認する。
        /// </summary>
        /// <returns>true :  編集ページ。
        ///          false : 編集ページ以外</returns>
        private bool CheckCurrentTypeIsEditPage()
        {
            // Every edit-only predicate reaches this check, so a null screen type disables them
            // all until UpdateEnabled supplies one.
            if (this.currentModeType == null)
            {
                return false;
            }

            // The is test also accepts any subclass of EditPageType as an edit page.
            return this.currentModeType.GetCurrentPageType() is EditPageType;
        }

        /// <summary>
        /// 現在の画面種類を確認する。
        /// </summary>
        /// <returns>true :  用紙レイアウト設定画面
        ///          false : 用紙レイアウト設定ページ以外</returns>
        private bool CheckCurrentTypeIsPrintSettingPage()
        {
            if (this.currentModeType == null)
            {
                return false;
            }

            // Used only by the two scale predicates. The same is test also accepts subclasses of
            // PrintSettingPageType.
            return this.currentModeType.GetCurrentPageType() is PrintSettingPageType;
        }
        #endregion プライベートメソッド
    }
}
