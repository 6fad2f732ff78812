/*
 * Holds the shared state of the photo layout editing screen and keeps the view-side caches in step
 * with the model. It reads page, logical-page and selected-photo collections straight from the
 * mode model. It keeps change handlers attached down the print page → physical page → logical page
 * → photo tree, and drops the ListBoxItems and canvases cached for model objects that leave it.
 * The scrollable area is sized by a fixed pipeline: side areas from the content size, then
 * protruding sizes, then side areas widened by them, then the content size rebuilt. Zooming either
 * scales the offset or keeps the viewport centre. Crop handles are pinned to image edges by handle
 * name and rotation, and a borderless check against MainModel.PrintSettingInfo.CPPT raises a
 * dialog through DialogMessenger.
 */
using Canon.IJ.PrinterExtensionLibrary;
using Elp;
using Elp.Common;
using Elp.Config;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.Descriptions;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Defines;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace EasyLayoutPrint.ViewModels.PageViewModels
{
    /// <summary>
    /// 編集画面ViewModel在
    /// </summary>
    public abstract class EditPageViewModelBase : MainPageViewModelBase
    {

        /// <summary>
        /// 配置コマンド
        /// </summary>
        private DelegateCommand arrangeCommand;

        /// <summary>
        /// コピーコマンド
        /// </summary>
        private DelegateCommand copyCommand;

        /// <summary>
        /// カットコマンド
        /// </summary>
        private DelegateCommand cutCommand;

        /// <summary>
        /// 削除コマンド
        /// </summary>
        private DelegateCommand deleteCommand;

        /// <summary>
        /// フィットコマンド
        /// </summary>
        private DelegateCommand fitCommand;

        /// <summary>
        /// グリッド表示コマンド
        /// </summary>
        private DelegateCommand gridCommand;

        /// <summary>
        /// 左回転コマンド
        /// </summary>
        private DelegateCommand leftTurnCommand;

        /// <summary>
        /// 写真サイズ変更コマンド
        /// </summary>
        private DelegateCommand changeObjectSizeCommand;

        /// <summary>
        /// 余白切り取りコマンド
        /// </summary>
        private DelegateCommand marginCutCommand;

        /// <summary>
        /// 貼り付けコマンド
        /// </summary>
        private DelegateCommand pasteCommand;

        /// <summary>
        /// やり直しコマンド
        /// </summary>
        private DelegateCommand redoCommand;

        /// <summary>
        /// 右回転コマンド
        /// </summary>
        private DelegateCommand rightTurnCommand;

        /// <summary>
        /// トリミングコマンド
        /// </summary>
        private DelegateCommand trimmingCommand;

        /// <summary>
        /// 元に戻すコマンド
        /// </summary>
        private DelegateCommand undoCommand;

        /// <summary>
        /// ビュー回転コマンド
        /// </summary>
        private DelegateCommand viewRotateCommand;

        /// <summary>
        /// ビューの回収するコマンド
        /// </summary>
        private DelegateCommand releaseViewResources;

        /// <summary>
        /// ルーラーの幅
        /// </summary>
        public abstract double RulerWidth { get; }

        /// <summary>
        /// ルーラーの高さ
        /// </summary>
        public abstract double RulerHeight { get; }

        /// <summary>
        /// コンテナからダイアログを起動するメッセンジャー
        /// </summary>
        private Messenger dialogMessenger = new Messenger();

        /// <summary>
        /// 追加余白幅Pixel
        /// </summary>
        private double additionalProtrudingWidth;

        /// <summary>
        /// 左側の設定エリア幅Pixel
        /// </summary>
        private double leftGridAreaWidth;

        /// <summary>
        /// 右側の設定エリア幅Pixel
        /// </summary>
        private double rightGridAreaWidth;

        /// <summary>
        /// 上側の設定エリア高さPixel
        /// </summary>
        private double topGridAreaHeight;

        /// <summary>
        /// 下側の設定エリア高さPixel
        /// </summary>
        private double bottomGridAreaHeight;

        /// <summary>
        /// 左側のビューのドロップできない部分の幅Pixel
        /// </summary>
        private double leftProtrudingWidth;

        /// <summary>
        /// 右側のビューのドロップできない部分の幅Pixel
        /// </summary>
        private double rightProtrudingWidth;

        /// <summary>
        /// 上側のビューのドロップできない部分の高さPixel
        /// </summary>
        private double topProtrudingHeight;

        /// <summary>
        /// 下側のビューのドロップできない部分の高さPixel
        /// </summary>
        private double bottomProtrudingHeight;

        /// <summary>
        /// ツールバーのViewModel
        /// </summary>
        private ToolBarViewModel toolBarVM;

        /// <summary>
        /// トリミング可能範囲の表示ボックスのVisibility
        /// </summary>
        private Visibility selectedRangeBorderVisibility = Visibility.Hidden;

        /// <summary>
        /// トリミング可能範囲の表示ボックスの位置とサイズ
        /// </summary>
        private Rect selectedRangeBorderRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// 編集メニュー
        /// </summary>
        private MenuBarViewModel menuBarVM;

        /// <summary>
        /// 編集モードのツールバー
        /// </summary>
        private ModeBarViewModel modeBarVM;

        /// <summary>
        /// EditSettingAreaのViewModel
        /// </summary>
        private EditSettingAreaViewModel editSettingAreaVM;

        /// <summary>
        /// 選択範囲のトリミングマウス開始座標
        /// </summary>
        private Point selectedRangeDragStartPoint;

        /// <summary>
        /// 複数選択して移動処理中の、それぞれの写真を移動させたときのトリミングマウスの開始座標のDictionary
        /// </summary>
        private Dictionary<object, Point> selectedRangeDragStartPointEachImageDic = new Dictionary<object, Point>();

        /// <summary>
        /// ページ描画完了フラグ
        /// </summary>
        private bool isPageLoaded;

        /// <summary>
        /// 全ビューパネルのListBoxItemのDictionary
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> ImageInfoListBoxItemDic { get; private set; }

        /// <summary>
        /// 全ビューパネルのListBoxItemのDictionary
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> LogicalPageListBoxItemDic { get; private set; }

        /// <summary>
        /// 全ビューパネルのListBoxItemのDictionary
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> PhysicalPageListBoxItemDic { get; private set; }

        /// <summary>
        /// 全ビューパネルのコンテンツを乗せるキャンバスのDictionary
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> PhysicalPageCanvasDic { get; private set; }

        /// <summary>
        /// 全ビューパネルのコンテンツを乗せるキャンバスのDictionary
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> LogicalPageCanvasDic { get; private set; }

        /// <summary>
        /// 全ビューパネルのコンテンツを乗せるキャンバスのDictionary
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> ImageInfoCanvasDic { get; private set; }

        /// <summary>
        /// ドロップされたターゲットの要素コレクション
        /// </summary>
        public ObservableCollection<object> DropedTargetElements { get; private set; }

        /// <summary>
        /// EasyEditorのデータモデル
        /// </summary>
        public ObservableCollection<PrintPage> PrintPageCollection
        {
            // Returns the mode model's own collection instance, so the handlers the constructor
            // and OnPrintPageCollectionChanged attach sit on the very collection other view models
            // edit; if the mode model ever swapped in a new instance, those handlers would stay on
            // the old one.
            get { return MainModel.ModeModel.PrintPageCollection; }
        }

        /// <summary>
        /// 選択中の用紙コレクション
        /// </summary>
        public ObservableCollection<PhysicalPage> SelectedPhysicalPageCollection
        {
            // Selection collections live in the mode model, so every view model reading them
            // shares one selection; nothing is cached here.
            get { return MainModel.ModeModel.SelectedPhysicalPageCollection; }
        }

        /// <summary>
        /// 選択中の選択面コレクション
        /// </summary>
        public ObservableCollection<LogicalPage> SelectedLogicalPageCollection
        {
            get { return MainModel.ModeModel.SelectedLogicalPageCollection; }
        }

        /// <summary>
        /// 選択中の写真コレクション
        /// </summary>
        public ObservableCollection<ImageInfo> SelectedImageInfoCollection
        {
            // Each read goes back to the mode model, so callers always see the current selected
            // photos rather than a snapshot taken at construction.
            get { return MainModel.ModeModel.SelectedImageInfoCollection; }
        }

        /// <summary>
        /// 1つでも写真が選択されているかどうかを返すBoolean値
        /// </summary>
        public bool IsSelectedImageInfoCollection
        {
            // Computed on each read from the shared selection count: zero selected photos gives
            // false, one or more gives true.
            get { return SelectedImageInfoCollection.Count > 0; }
        }

        /// <summary>
        /// 左側のビューのドロップできない部分の幅Pixel
        /// </summary>
        public double LeftProtrudingWidth
        {
            get
            {
                return leftProtrudingWidth;
            }
            protected set
            {
                // Exact comparison: any difference, however small, stores the value and raises the
                // notification, while repeated assignments of the same value, such as the zeros
                // written by SetAllProtrudingWidth on every sizing pass, raise nothing.
                if (leftProtrudingWidth != value)
                {
                    leftProtrudingWidth = value;
                    NotifyPropertyChanged("LeftProtrudingWidth");
                }
            }
        }

        /// <summary>
        /// 右側のビューのドロップできない部分の幅Pixel
        /// </summary>
        public double RightProtrudingWidth
        {
            get
            {
                return rightProtrudingWidth;
            }
            protected set
            {
                if (rightProtrudingWidth != value)
                {
                    rightProtrudingWidth = value;
                    NotifyPropertyChanged("RightProtrudingWidth");
                }
            }
        }

        /// <summary>
        /// 追加余白幅Pixel
        /// </summary>
        public double AdditionalProtrudingWidth
        {
            get { return additionalProtrudingWidth; }
            set
            {
                // An unchanged value returns at once, so assignments that change nothing never
                // trigger a full recompute of the scrollable area.
                if (additionalProtrudingWidth == value)
                {
                    return;
                }
                additionalProtrudingWidth = value;
                // The new value is stored even after disposal, but the recompute is skipped,
                // because it reads the page collections and raises notifications on a view model
                // that has already detached its handlers.
                if (Disposed)
                {
                    return;
                }
                // Zeroes the left and right protruding widths and reruns the sizing pipeline
                // twice; the scroll offset is not corrected, because the default argument is
                // false.
                ResetScrollableAreaWidth();
            }
        }

        /// <summary>
        /// 左側の設定エリア幅Pixel
        /// </summary>
        public double LeftGridAreaWidth
        {
            get
            {
                return leftGridAreaWidth;
            }
            protected set
            {
                // Grid area sizes are compared with a 1e-05 tolerance: a new 200.000001 against a
                // stored 200 counts as equal, so neither the field nor the notification changes.
                // The sizing code in this class floors these values to whole pixels, so any real
                // change it makes is at least one pixel and always gets through.
                if (DoubleExtensions.SafeEquals(leftGridAreaWidth, value, 1e-05) == false)
                {
                    leftGridAreaWidth = value;
                    NotifyPropertyChanged("LeftGridAreaWidth");
                }
            }
        }

        /// <summary>
        /// 右側の設定エリア幅Pixel
        /// </summary>
        public double RightGridAreaWidth
        {
            get
            {
                return rightGridAreaWidth;
            }
            protected set
            {
                if (DoubleExtensions.SafeEquals(rightGridAreaWidth, value, 1e-05) == false)
                {
                    rightGridAreaWidth = value;
                    NotifyPropertyChanged("RightGridAreaWidth");
                }
            }
        }

        /// <summary>
        /// 上側のビューのドロップできない部分の高さPixel
        /// </summary>
        public double TopProtrudingHeight
        {
            get
            {
                return topProtrudingHeight;
            }
            protected set
            {
                if (topProtrudingHeight != value)
                {
                    topProtrudingHeight = value;
                    NotifyPropertyChanged("TopProtrudingHeight");
                }
            }
        }

        /// <summary>
        /// 下側のビューのドロップできない部分の高さPixel
        /// </summary>
        public double BottomProtrudingHeight
        {
            get
            {
                return bottomProtrudingHeight;
            }
            protected set
            {
                if (bottomProtrudingHeight != value)
                {
                    bottomProtrudingHeight = value;
                    NotifyPropertyChanged("BottomProtrudingHeight");
                }
            }
        }

        /// <summary>
        /// 上側の設定エリア高さPixel
        /// </summary>
        public double TopGridAreaHeight
        {
            get
            {
                return topGridAreaHeight;
            }
            protected set
            {
                // Vertical grid areas follow the same 1e-05 tolerance rule as the width setters,
                // so sub-pixel noise never raises TopGridAreaHeight changes.
                if (DoubleExtensions.SafeEquals(topGridAreaHeight, value, 1e-05) == false)
                {
                    topGridAreaHeight = value;
                    NotifyPropertyChanged("TopGridAreaHeight");
                }
            }
        }

        /// <summary>
        /// 下側の設定エリア高さPixel
        /// </summary>
        public double BottomGridAreaHeight
        {
            get
            {
                return bottomGridAreaHeight;
            }
            protected set
            {
                if (DoubleExtensions.SafeEquals(bottomGridAreaHeight, value, 1e-05) == false)
                {
                    bottomGridAreaHeight = value;
                    NotifyPropertyChanged("BottomGridAreaHeight");
                }
            }
        }

        /// <summary>
        /// ツールバーのViewModelプロパティ
        /// </summary>
        public ToolBarViewModel ToolBarVM
        {
            get { return toolBarVM; }
        }

        /// <summary>
        /// 編集画面の設定エリアのViewModelプロパティ
        /// </summary>
        public EditSettingAreaViewModel EditSettingAreaVM
        {
            get { return editSettingAreaVM; }
        }

        /// <summary>
        /// トリミングモードプロパティ
        /// </summary>
        public bool IsTrimmingMode
        {
            get
            {
                // Trimming, resize and drag flags are stored on the mode model, not in this
                // object, so other view models sharing that model see the same state; these
                // setters raise no notification of their own.
                return MainModel.ModeModel.IsTrimmingMode;
            }
            set
            {
                MainModel.ModeModel.IsTrimmingMode = value;
            }
        }

        /// <summary>
        /// リサイズ処理中かどうかのフラグ
        /// </summary>
        public bool IsResizeProcessing
        {
            get
            {
                return MainModel.ModeModel.IsResizeProcessing;
            }
            set
            {
                MainModel.ModeModel.IsResizeProcessing = value;
            }
        }

        /// <summary>
        /// ドラッグ処理中かどうかのフラグ
        /// </summary>
        public bool IsDragProcessing
        {
            get
            {
                return MainModel.ModeModel.IsDragProcessing;
            }
            set
            {
                MainModel.ModeModel.IsDragProcessing = value;
            }
        }

        /// <summary>
        /// ページ描画完了フラグプロパティ
        /// </summary>
        public bool IsPageLoaded
        {
            get { return isPageLoaded; }
            set
            {
                // Acts only on an actual transition: reporting a load while already loaded does
                // nothing, and OnPageUnloaded clears the flag so the next OnPageLoaded applies the
                // layout again.
                if (isPageLoaded != value)
                {
                    isPageLoaded = value;
                    NotifyPropertyChanged("IsPageLoaded");

                    // 最初のレイアウトを適用する
                    if (isPageLoaded)
                    {
                        // The flag is already true when ViewScalingExec runs with the current
                        // scaling type, so anything it reaches that checks IsPageLoaded, such as
                        // SetScrollViewerOffsetFromViewScaling, no longer stops at its guard.
                        ViewScalingExec(CurrentScalingType);
                    }
                }
            }
        }

        #region コマンド

        /// <summary>
        /// 配置コマンド
        /// </summary>
        public ICommand ArrangeCommand
        {
            get
            {
                if (arrangeCommand == null)
                {
                    arrangeCommand = new DelegateCommand(n =>
                    {
                    });
                }
                return arrangeCommand;
            }
        }

        /// <summary>
        /// コピーコマンド
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new DelegateCommand(n =>
                    {
                    });
                }
                return copyCommand;
            }
        }

        /// <summary>
        /// カットコマンド
        /// </summary>
        public ICommand CutCommand
        {
            get
            {
                if (cutCommand == null)
                {
                    cutCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return cutCommand;
            }
        }

        /// <summary>
        /// 削除コマンド
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new DelegateCommand(n =>
                    {
                    });
                }
                return deleteCommand;
            }
        }

        /// <summary>
        /// フィットコマンド
        /// </summary>
        public ICommand FitCommand
        {
            get
            {
                if (fitCommand == null)
                {
                    fitCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return fitCommand;
            }
        }

        /// <summary>
        /// グリッド表示コマンド
        /// </summary>
        public ICommand GridCommand
        {
            get
            {
                if (gridCommand == null)
                {
                    gridCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return gridCommand;
            }
        }

        /// <summary>
        /// 左回転コマンド
        /// </summary>
        public ICommand LeftTurnCommand
        {
            get
            {
                if (leftTurnCommand == null)
                {
                    leftTurnCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return leftTurnCommand;
            }
        }

        /// <summary>
        /// 写真サイズ変更コマンド
        /// </summary>
        public ICommand ObjectSizeChangeCommand
        {
            get
            {
                if (changeObjectSizeCommand == null)
                {
                    changeObjectSizeCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return changeObjectSizeCommand;
            }
        }

        /// <summary>
        /// 余白切り取りコマンド
        /// </summary>
        public ICommand MarginCutCommand
        {
            get
            {
                if (marginCutCommand == null)
                {
                    marginCutCommand = new DelegateCommand
                    (n =>
                    {
                    });
                }
                return marginCutCommand;
            }
        }

        /// <summary>
        /// 貼り付けコマンド
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                if (pasteCommand == null)
                {
                    pasteCommand = new DelegateCommand(n =>
                    {
                    });
                }
                return pasteCommand;
            }
        }

        /// <summary>
        /// やり直しコマンド
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                if (redoCommand == null)
                {
                    redoCommand = new DelegateCommand(n =>
                    {
                    });
                }
                return redoCommand;
            }
        }

        /// <summary>
        /// 右回転コマンド
        /// </summary>
        public ICommand RightTurnCommand
        {
            get
            {
                if (rightTurnCommand == null)
                {
                    rightTurnCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return rightTurnCommand;
            }
        }

        /// <summary>
        /// トリミングコマンド
        /// </summary>
        public ICommand TrimmingCommand
        {
            get
            {
                if (trimmingCommand == null)
                {
                    trimmingCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return trimmingCommand;
            }
        }

        /// <summary>
        /// 元に戻すコマンド
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                if (undoCommand == null)
                {
                    undoCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return undoCommand;
            }
        }

        /// <summary>
        /// ビュー回転コマンド
        /// </summary>
        public ICommand ViewRotateCommand
        {
            get
            {
                if (viewRotateCommand == null)
                {
                    viewRotateCommand = new DelegateCommand
                        (n =>
                    {
                    });
                }
                return viewRotateCommand;
            }
        }

        /// <summary>
        /// ビューの回収するコマンド
        /// </summary>
        public ICommand ReleaseViewResources
        {
            get
            {
                if (releaseViewResources == null)
                {
                    // Created on first read and cached, so every binding gets the same command
                    // instance; executing it empties all view element caches through
                    // ReleaseViewResourcesExec, which ignores the parameter.
                    releaseViewResources = new DelegateCommand(ReleaseViewResourcesExec);
                }
                return releaseViewResources;
            }
        }

        #endregion

        /// <summary>
        /// Getterはデフォルトのドラッグ開始処理を返す
        /// 別処理にしたい場合はSetterで上書きする
        /// </summary>
        public DragStartDescription DragStartDescription { get; set; }

        /// <summary>
        /// Getterはデフォルトのドラッグ受付処理を返す
        /// 別処理にしたい場合はSetterで上書きする
        /// </summary>
        public DragAcceptDescription DragAcceptDescription { get; set; }

        /// <summary>
        /// トリミング範囲を更新するコマンド
        /// BitmapScissorsのDragDeltaEvent用TrimmingThumbがフルパスでここをバインドしている
        /// </summary>
        public ICommand UpdateScissorsCommand { get; set; }

        /// <summary>
        /// ストレッチを行う最大サイズ
        /// </summary>
        public virtual double ResizeMax
        {
            // Resize and trimming limits come from shared constants, and each property is virtual,
            // so a derived screen can return other bounds without changing the code that reads
            // them.
            get { return EditLimitationDefine.RESIZE_LENGTH_MAX; }
        }

        /// <summary>
        /// ストレッチを行う最小サイズ
        /// </summary>
        public virtual double ResizeMin
        {
            get { return EditLimitationDefine.RESIZE_LENGTH_MIN; }
        }

        /// <summary>
        /// トリミングを行う最大サイズ
        /// </summary>
        public virtual double TrimmingMax
        {
            get { return EditLimitationDefine.TRIMMING_LENGTH_MAX; }
        }

        /// <summary>
        /// トリミングを行う最小サイズ
        /// </summary>
        public virtual double TrimmingMin
        {
            get { return EditLimitationDefine.TRIMMING_LENGTH_MIN; }
        }

        /// <summary>
        /// 配置要素の計算に一時的に使用するビューの単位指定
        /// このビューの単位指定は、View上でのサイズとして使用する
        /// Modelに格納されるサイズは初期値はpixelであり、この設定には依存しない
        /// </summary>
        public SizeUnitTypes ViewSizeUnit
        {
            get { return MainModel.ConfigManagement.OptionInfo.ViewSizeUnit; }
            set
            {
                // Stored in the shared option info before the notification is raised, so a binding
                // that re-reads on the notification already gets the new unit.
                MainModel.ConfigManagement.OptionInfo.ViewSizeUnit = value;
                NotifyPropertyChanged("ViewSizeUnit");
            }
        }

        /// <summary>
        /// ルーラー表示プロパティ
        /// </summary>
        public Visibility RulerVisibility
        {
            get { return MainModel.ConfigManagement.OptionInfo.RulerVisibility; }
            set
            {
                // OnPropertyChanged relays a RulerVisibility change raised by the option info as
                // well, so if the option info notifies for this write too, bindings can see the
                // notification twice.
                MainModel.ConfigManagement.OptionInfo.RulerVisibility = value;
                NotifyPropertyChanged("RulerVisibility");
            }
        }

        /// <summary>
        /// グリッド表示プロパティ
        /// </summary>
        public bool IsGridVisible
        {
            get
            {
                // Reads go through GetIsGridVisible and writes through SetIsGridVisible, so a
                // derived screen can override either one alone. The setter notifies after the
                // write whether or not the value changed.
                return GetIsGridVisible();
            }
            set
            {
                SetIsGridVisible(value);
                NotifyPropertyChanged("IsGridVisible");
            }
        }

        /// <summary>
        /// グリッドスペーシングプロパティ
        /// </summary>
        public double GridSpacing
        {
            // Spacing is read in pixels from the option info on every access; there is no cached
            // copy here to keep in sync.
            get { return MainModel.ConfigManagement.OptionInfo.GridSpacingPixel; }
        }

        /// <summary>
        /// トリミング可能範囲の表示ボックスのVisibilityプロパティ
        /// </summary>
        public Visibility SelectedRangeBorderVisibility
        {
            get { return selectedRangeBorderVisibility; }
            set
            {
                // No equality check: every assignment raises SelectedRangeBorderVisibility, even
                // when the same Visibility is written again.
                selectedRangeBorderVisibility = value;
                NotifyPropertyChanged("SelectedRangeBorderVisibility");
            }
        }

        /// <summary>
        /// トリミング可能範囲の表示ボックスの位置とサイズプロパティ
        /// </summary>
        public Rect SelectedRangeBorderRect
        {
            get { return selectedRangeBorderRect; }
            set
            {
                // Every assignment notifies, even with an equal Rect, so moving the trimming range
                // box on each drag step always refreshes its binding.
                selectedRangeBorderRect = value;
                NotifyPropertyChanged("SelectedRangeBorderRect");
            }
        }

        /// <summary>
        /// 選択範囲のトリミングマウス開始座標プロパティ
        /// </summary>
        public Point SelectedRangeDragStartPoint
        {
            get { return selectedRangeDragStartPoint; }
            set
            {
                // No notification is raised; only code that reads the property back sees the new
                // start point.
                selectedRangeDragStartPoint = value;
            }
        }

        /// <summary>
        /// 複数選択して移動処理中の、それぞれの写真を移動させたときのトリミングマウスの開始座標のDictionary
        /// </summary>
        public Dictionary<object, Point> SelectedRangeDragStartPointEachImageDic
        {
            get { return selectedRangeDragStartPointEachImageDic; }
            set
            {
                // The setter replaces the whole dictionary; code still holding the previous
                // instance keeps writing to it, and this property no longer sees those entries.
                selectedRangeDragStartPointEachImageDic = value;
            }
        }

        /// <summary>
        /// 現在のプレビュー順番タイプのプロパティ
        /// </summary>
        public PreviewOrderType CurrentPreviewOrder
        {
            get
            {
                // Read from the mode model on each access; it picks the branch in
                // SetScrollViewerOffsetFromViewScaling, where FrontToRear scales the offset and
                // every other order keeps the viewport centre fixed.
                return MainModel.ModeModel.SelectedPreviewOrder;
            }
        }

        /// <summary>
        /// プレビュー順番用のDictionaryのプロパティ
        /// </summary>
        public IEnumerable PreviewOrderDic
        {
            get
            {
                // The base GetPreviewOrderDic yields null, meaning no entries; a derived screen
                // overrides it to supply the choices.
                return GetPreviewOrderDic();
            }
        }

        /// <summary>
        /// データモデルに紐づいたUIのオブジェクト
        /// </summary>
        public List<UIElementManage> UIElementManageList { get; private set; }

        /// <summary>
        /// messengerプロパティ
        /// </summary>
        public Messenger DialogMessenger
        {
            // The same Messenger instance for the object's lifetime, so a view subscribes once and
            // receives both the navigation warning and the borderless dialog.
            get { return dialogMessenger; }
        }

        /// <summary>
        /// トリミング処理用のコンバーター
        /// </summary>
        protected GeneralTransformGenerator GeneralTransformGenerator { get; private set; }

        /// <summary>
        /// ユーザーコントロールを初期化するコンストラクタ
        /// </summary>
        /// <param name="model">親モデル</param>
        /// <param name="pageNavigateVM">ページ移動エリアのViewModel</param>
        /// <param name="toolBarVM">ツールバーのViewModel</param>
        /// <param name="editSettingAreaVM">印刷設定エリアのViewModel</param>
        /// <param name="statusBarVM">親モデル外のステータスエリアをもつViewModel</param>
        public EditPageViewModelBase(MainModel model, PageNavigateAreaViewModel pageNavigateVM, ToolBarViewModel toolBarVM, EditSettingAreaViewModel editSettingAreaVM, StatusBarViewModel statusBarVM, MenuBarViewModel menuBarVM, ModeBarViewModel modeBarVM)
            : base(model, pageNavigateVM, statusBarVM)
        {
            // The bar and area view models are stored before any handler is attached, because
            // every collection handler calls menuBarVM and modeBarVM as soon as a collection
            // changes.
            this.toolBarVM = toolBarVM;
            this.menuBarVM = menuBarVM;
            this.modeBarVM = modeBarVM;
            this.editSettingAreaVM = editSettingAreaVM;

            // Mode model and option info changes both go to the same OnPropertyChanged, which
            // switches only on the property name, so a name raised by either source takes the same
            // path.
            MainModel.ModeModel.PropertyChanged += OnPropertyChanged;
            MainModel.ConfigManagement.OptionInfo.PropertyChanged += OnPropertyChanged;
            // Handlers are attached at every depth of the tree that already exists: the print
            // pages, their physical pages, and each logical page's photo collection. The
            // collection handlers then extend this wiring as items are added. Example: two print
            // pages with three physical pages each attach two physical-page handlers and six
            // page-element handlers, plus one photo handler per logical page.
            PrintPageCollection.CollectionChanged += OnPrintPageCollectionChanged;
            PrintPageCollection.ForEach(printPage =>
            {
                printPage.PhysicalPageCollection.CollectionChanged += OnPhysicalPageCollectionChanged;
                printPage.PhysicalPageCollection.ForEach(physicalPage =>
                {
                    physicalPage.PageElementCollection.CollectionChanged += OnLogicalPageCollectionChanged;
                    // Every element of PageElementCollection is cast to LogicalPage here, so at
                    // construction the collection must hold only logical pages; any other element
                    // type throws InvalidCastException.
                    physicalPage.PageElementCollection.ForEach(lp => ((LogicalPage)lp).ObjectCollection.CollectionChanged += OnObjectCollectionChanged);
                });
            });

            // The converter and caches are created once, with private setters, so views binding to
            // these dictionaries keep the same instances; ReleaseViewResourcesExec empties them in
            // place instead of recreating them.
            this.GeneralTransformGenerator = new GeneralTransformGenerator();
            this.UIElementManageList = new List<UIElementManage>();
            this.ImageInfoListBoxItemDic = new ObservableDictionary<object, FrameworkElement>();
            this.LogicalPageListBoxItemDic = new ObservableDictionary<object, FrameworkElement>();
            this.PhysicalPageListBoxItemDic = new ObservableDictionary<object, FrameworkElement>();
            this.ImageInfoCanvasDic = new ObservableDictionary<object, FrameworkElement>();
            this.LogicalPageCanvasDic = new ObservableDictionary<object, FrameworkElement>();
            this.PhysicalPageCanvasDic = new ObservableDictionary<object, FrameworkElement>();

            DropedTargetElements = new ObservableCollection<object>();
        }

        /// <summary>
        /// ページ遷移時のイベント
        /// </summary>
        public override void OnNavigatePage()
        {
            // The base navigation runs first; the mode model is then initialised from the sorted
            // image list, the file list and the transition mode taken from MainModel.
            base.OnNavigatePage();

            // MainModelが生成されていないときは処理しない
            if (MainModel == null) return;

            // ModeModelを初期化する
            var imageList = MainModel.GetSortedImageInfoList();
            var fileInfos = MainModel.FileManageItemsSource;
            var transitionMode = MainModel.TransitionMode;

            // Same mode model entry as OnNavigateEditPage, but fed with the sorted list and
            // FileManageItemsSource rather than ImageInfoList and the configuration's
            // FileManageCollection.
            MainModel.ModeModel.OnNavigateEditPage(imageList, fileInfos, transitionMode);

            // ダイアログを兼ねた遷移判定は、トップ画面からの遷移に限定する
            if (transitionMode == TransitionMode.FromTopScreen)
            {
                // ELEファイル内のインスタンスの状態を確認
                if (MainModel.ELEFileInfo != null)
                {
                    // ELEファイルの復元で、
                    if (MainModel.ELEFileInfo.IsIncompatibleLowerVersion)
                    {
                        // EADファイルのみで初期化していた場合は警告ダイアログを出す

                        MainModel.ELEFileInfo.IsIncompatibleLowerVersion = false;

                        // The flag was cleared just before this point, so later navigations from
                        // the top screen do not warn again; the dispatcher is captured here so the
                        // task body can marshal back to it.
                        var dispatcher = Application.Current.Dispatcher;

                        // NOTE:새로운 테스크로 처리할 필요는 없지만 기존 코드에 근거하여..
                        Task.Factory.StartNew(() =>
                        {
                            // Invoke runs the dialog call on the dispatcher's thread and blocks
                            // only the task; OnNavigatePage does not wait for the task, so
                            // navigation finishes independently of the warning.
                            dispatcher?.Invoke(() =>
                            {
                                // The dialog is built from message number 82; its callback reports
                                // the same number as text, with "Warning" as the first value,
                                // through OnAPSendEvent under the name error_message.
                                DialogMessenger.Raise(EasyLayoutPrint.Utils.ErrorUtil.CreateErrorMessage(82), msg => {
                                    MainModel.OnAPSendEvent("error_message", new string [] {"Warning", 82.ToString()});
                                });
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 編集用データを準備して編集画面へ遷移する際の処理
        /// </summary>
        public virtual void OnPreparationNavigateEditPage()
        {
            // MainModelが生成されていないときは処理しない
            if (MainModel == null) return;

            // ModeModelを初期化する
            var imageList = MainModel.GetSortedImageInfoList();
            var fileInfos = MainModel.FileManageItemsSource;
            var transitionMode = MainModel.TransitionMode;

            // Calls the mode model's preparation step instead of its navigation step, with the
            // same three inputs OnNavigatePage uses; there is no base call and no warning dialog
            // on this path.
            MainModel.ModeModel.OnPreparationNavigateEditPage(imageList, fileInfos, transitionMode);
        }

        /// <summary>
        /// 編集用データを準備する際の処理
        /// </summary>
        public virtual void OnNavigateEditPage()
        {
            // MainModelが生成されていないときは処理しない
            if (MainModel == null) return;

            // ModeModelを初期化する
            var imageList = MainModel.ImageInfoList;
            var fileInfos = MainModel.ConfigManagement.FileManageCollection;
            var transitionMode = MainModel.TransitionMode;

            // Unlike OnNavigatePage, the image list is taken unsorted from ImageInfoList, and the
            // files come from the configuration's FileManageCollection.
            MainModel.ModeModel.OnNavigateEditPage(imageList, fileInfos, transitionMode);
        }

        /// <summary>
        /// メインページのページロード
        /// </summary>
        /// <param name="param">パラメータ</param>
        internal override void OnPageLoaded(object param)
        {
            // The cursor is restored before IsPageLoaded is set, because the setter immediately
            // applies the first scaling.
            CursorChangeUtil.RestoreCursor();

            IsPageLoaded = true;
        }

        /// <summary>
        /// メインページのページアンロードのコマンドメソッド
        /// </summary>
        /// <param name="param">パラメータ</param>
        internal override void OnPageUnloaded(object param)
        {
            // Clearing the flag here is what lets the next load apply the scaling again, since the
            // setter acts only on a change.
            IsPageLoaded = false;
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        /// <param name="disposing">マネージリソースを解放するかどうか</param>
        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so handlers are detached only once and the base
            // disposal is not rerun.
            if (Disposed) return;

            if (disposing)
            {
                // 登録したイベントハンドラを解除する
                MainModel.ModeModel.PropertyChanged -= OnPropertyChanged;
                // These lines detach the same handler methods the constructor and the collection
                // handlers attached; after this, model changes no longer reach this view model
                // through them.
                MainModel.ConfigManagement.OptionInfo.PropertyChanged -= OnPropertyChanged;
                PrintPageCollection.CollectionChanged -= OnPrintPageCollectionChanged;
                PrintPageCollection.ToList().ForEach(pp => pp.PhysicalPageCollection.CollectionChanged -= OnPhysicalPageCollectionChanged);
                // Physical and logical pages are reached through the mode model's flat
                // PhysicalPageCollection and LogicalPageCollection, not by walking the print page
                // tree; ToList takes a snapshot before handlers are removed.
                MainModel.ModeModel.PhysicalPageCollection.ToList().ForEach(pp => pp.PageElementCollection.CollectionChanged -= OnLogicalPageCollectionChanged);
                MainModel.ModeModel.LogicalPageCollection.ToList().ForEach(lp => lp.ObjectCollection.CollectionChanged -= OnObjectCollectionChanged);
            }

            // Base disposal runs last, after every handler that touches MainModel has been
            // removed.
            base.Dispose(disposing);
        }

        /// <summary>
        /// トリミング可能範囲を考慮した上で、メインビュー上に選択面が配置されているかどうかを返却する
        /// </summary>
        /// <param name="pageRect">ビュー上の選択面の位置とサイズ</param>
        /// <param name="adornerRect">トリミング可能なビュー上の範囲</param>
        /// <param name="mousePos">マウスの位置</param>
        public virtual bool IsIntersect(Rect pageRect, Rect adornerRect, Point mousePos)
        {
            // メインビュー上に選択面が丸ごと配置されているかどうか
            var b_contain = adornerRect.Contains(pageRect);

            // メインビュー上に選択面が1pixelでも被っていればtrue
            var b_contain2 = adornerRect.IntersectsWith(pageRect);

            // IntersectsWith in WPF also counts touching edges: adorner (0,0,100,100) and page
            // (100,0,50,50) share only the line x=100 and still give true. A page fully inside the
            // adorner gives true as well, while an empty Rect on either side gives false.
            return b_contain || b_contain2;
        }

        /// <summary>
        /// ビュー上の写真が配置されている選択面の位置とサイズRect(Pixel)を返却する
        /// </summary>
        /// <param name="imageInfo">写真モデル</param>
        /// <returns>ビュー上の写真が配置されている選択面の位置とサイズRect(Pixel)</returns>
        public virtual Rect GetLogicalPageRect(ImageInfo imageInfo)
        {
            // Finds the logical page that holds the photo by a linear search over the mode model's
            // logical pages; the photo must belong to one, because the result is dereferenced on
            // the next line.
            var lpModelObj = GetLogicalPage(imageInfo);
            // The rect always starts at (0,0) and carries the page's original size in its own
            // coordinates, not its place in the view; a page with OrgWidth 600 and OrgHeight 400
            // yields (0,0,600,400).
            return new Rect(0, 0, lpModelObj.OrgWidth, lpModelObj.OrgHeight);
        }

        /// <summary>
        /// PrintPageMainPageViewModelのコンストラクタから呼び出される
        /// インスタンス生成時に追加されるPropertyChanged処理
        /// </summary>
        /// <param name="sender">PropertyChangedを呼んだオブジェクト</param>
        /// <param name="e">呼び出し時の引数</param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handles its own property names first; this override adds only the
            // RulerVisibility relay.
            base.OnPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // ルーラー表示プロパティ
                case "RulerVisibility":
                    // The option info is subscribed in the constructor, so a ruler change made
                    // anywhere in the options is raised again under this view model's own property
                    // name for its bindings.
                    NotifyPropertyChanged("RulerVisibility");
                    break;
            }
        }

        /// <summary>
        /// スクロールビューワーのviewportサイズが変わったときの動作
        /// </summary>
        protected override void OnScrollViewerViewportSizeChanged()
        {
            base.OnScrollViewerViewportSizeChanged();

            // A viewport resize recomputes the side areas and the content size, but asks for no
            // offset correction, so the scroll position is left to the ScrollViewer.
            SetScrollableAreaWidth();
        }

        /// <summary>
        /// トリミング範囲の座標補正
        /// </summary>
        /// <param name="sender">イベントを誘発したオブジェクト</param>
        /// <param name="imageBounds">メインビュー上の写真Rect位置とサイズ情報</param>
        /// <param name="rotateAngle">回転角度</param>
        /// <param name="dragStartPos">ドラッグ開始位置</param>
        /// <param name="dragEndPos">ドラッグ終了位置</param>
        protected void RoundTrimmingPos(object sender, Rect imageBounds, int rotateAngle, ref Point dragStartPos, ref Point dragEndPos)
        {
            // Runs on crop handle drags: when the sender is not a Thumb, both points stay as
            // given. Otherwise, the coordinates the named handle does not control are pinned to
            // image edges, so only the dragged edge follows the mouse. Example at 0 degrees with
            // imageBounds (10,20,100,50): Top sets dragStart.X to 10 and dragEnd to (110,70),
            // leaving only dragStart.Y from the mouse.
            if (sender is Thumb)
            {
                Thumb theThumb = (Thumb)sender;

                // At 0 degrees the start point stands for the image's top-left and the end point
                // for its bottom-right, so handles on the left or top edges move the start and
                // pins go to Left/Top or Right/Bottom.
                if (rotateAngle == 0)
                {
                    // 左上
                    if (theThumb.Name.Equals("TrimmingThumb_LT"))
                    {
                        // The top-left handle moves both start coordinates, so only the end point
                        // is pinned, to the bottom-right corner (Right, Bottom).
                        dragEndPos.X = imageBounds.Right;
                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 上
                    else if (theThumb.Name.Equals("TrimmingThumb_Top"))
                    {
                        dragStartPos.X = imageBounds.Left;

                        dragEndPos.X = imageBounds.Right;
                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 右上
                    else if (theThumb.Name.Equals("TrimmingThumb_RT"))
                    {
                        dragStartPos.X = imageBounds.Left;

                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 右
                    else if (theThumb.Name.Equals("TrimmingThumb_Right"))
                    {
                        dragStartPos.X = imageBounds.Left;
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 右下
                    else if (theThumb.Name.Equals("TrimmingThumb_RB"))
                    {
                        // The bottom-right handle moves the end point freely; the start point is
                        // pinned to the top-left corner.
                        dragStartPos.X = imageBounds.Left;
                        dragStartPos.Y = imageBounds.Top;
                    }
                    // 下
                    else if (theThumb.Name.Equals("TrimmingThumb_Bottom"))
                    {
                        dragStartPos.X = imageBounds.Left;
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.X = imageBounds.Right;
                    }
                    // 左下
                    else if (theThumb.Name.Equals("TrimmingThumb_LB"))
                    {
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.X = imageBounds.Right;
                    }
                    // 左
                    else if (theThumb.Name.Equals("TrimmingThumb_Left"))
                    {
                        // The left handle moves only dragStart.X; the start's Y and the whole end
                        // point are pinned, so the crop keeps the image's full height.
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.X = imageBounds.Right;
                        dragEndPos.Y = imageBounds.Bottom;
                    }
                }
                else if (rotateAngle == 90 || rotateAngle == -270)
                {
                    // 左上
                    if (theThumb.Name.Equals("TrimmingThumb_LT"))
                    {
                        // At 90 or -270 degrees the start point pins to Left/Bottom and the end
                        // point to Right/Top, because the image edge under each view handle has
                        // turned. Example with imageBounds (10,20,100,50): the Right handle sets
                        // start to (10,70) and end.X to 110, leaving end.Y from the mouse.
                        dragEndPos.X = imageBounds.Right;
                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 上
                    else if (theThumb.Name.Equals("TrimmingThumb_Top"))
                    {
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.X = imageBounds.Right;
                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 右上
                    else if (theThumb.Name.Equals("TrimmingThumb_RT"))
                    {
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.X = imageBounds.Right;
                    }
                    // 右
                    else if (theThumb.Name.Equals("TrimmingThumb_Right"))
                    {
                        dragStartPos.X = imageBounds.Left;
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.X = imageBounds.Right;
                    }
                    // 右下
                    else if (theThumb.Name.Equals("TrimmingThumb_RB"))
                    {
                        // With this rotation, the view's bottom-right handle drives the end point,
                        // and the start is pinned to (Left, Bottom).
                        dragStartPos.X = imageBounds.Left;
                        dragStartPos.Y = imageBounds.Bottom;
                    }
                    // 下
                    else if (theThumb.Name.Equals("TrimmingThumb_Bottom"))
                    {
                        dragStartPos.X = imageBounds.Left;
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 左下
                    else if (theThumb.Name.Equals("TrimmingThumb_LB"))
                    {
                        dragStartPos.X = imageBounds.Left;

                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 左
                    else if (theThumb.Name.Equals("TrimmingThumb_Left"))
                    {
                        dragStartPos.X = imageBounds.Left;

                        dragEndPos.X = imageBounds.Right;
                        dragEndPos.Y = imageBounds.Top;
                    }
                }
                else if (rotateAngle == -90 || rotateAngle == 270)
                {
                    // 左上
                    if (theThumb.Name.Equals("TrimmingThumb_LT"))
                    {
                        // At -90 or 270 degrees the start pins to Right/Top and the end to
                        // Left/Bottom. Example with imageBounds (10,20,100,50): the Bottom handle
                        // sets start to (110,20) and end.Y to 70, leaving end.X from the mouse.
                        dragEndPos.X = imageBounds.Left;
                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 上
                    else if (theThumb.Name.Equals("TrimmingThumb_Top"))
                    {
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.X = imageBounds.Left;
                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 右上
                    else if (theThumb.Name.Equals("TrimmingThumb_RT"))
                    {
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.X = imageBounds.Left;
                    }
                    // 右
                    else if (theThumb.Name.Equals("TrimmingThumb_Right"))
                    {
                        dragStartPos.X = imageBounds.Right;
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.X = imageBounds.Left;
                    }
                    // 右下
                    else if (theThumb.Name.Equals("TrimmingThumb_RB"))
                    {
                        // The view's bottom-right handle again moves only the end point, and the
                        // start is pinned to (Right, Top) for this rotation.
                        dragStartPos.X = imageBounds.Right;
                        dragStartPos.Y = imageBounds.Top;
                    }
                    // 下
                    else if (theThumb.Name.Equals("TrimmingThumb_Bottom"))
                    {
                        dragStartPos.X = imageBounds.Right;
                        dragStartPos.Y = imageBounds.Top;

                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 左下
                    else if (theThumb.Name.Equals("TrimmingThumb_LB"))
                    {
                        dragStartPos.X = imageBounds.Right;

                        dragEndPos.Y = imageBounds.Bottom;
                    }
                    // 左
                    else if (theThumb.Name.Equals("TrimmingThumb_Left"))
                    {
                        dragStartPos.X = imageBounds.Right;

                        dragEndPos.X = imageBounds.Left;
                        dragEndPos.Y = imageBounds.Bottom;
                    }
                }
                else
                {
                    // 左上
                    if (theThumb.Name.Equals("TrimmingThumb_LT"))
                    {
                        // Every other angle lands here, including 180 and -180, and also any angle
                        // not matched above, such as 45. Start pins to Right/Bottom and end to
                        // Left/Top. Example with imageBounds (10,20,100,50): the top-left handle
                        // sets end to (10,20).
                        dragEndPos.X = imageBounds.Left;
                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 上
                    else if (theThumb.Name.Equals("TrimmingThumb_Top"))
                    {
                        dragStartPos.X = imageBounds.Right;

                        dragEndPos.X = imageBounds.Left;
                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 右上
                    else if (theThumb.Name.Equals("TrimmingThumb_RT"))
                    {
                        dragStartPos.X = imageBounds.Right;

                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 右
                    else if (theThumb.Name.Equals("TrimmingThumb_Right"))
                    {
                        dragStartPos.X = imageBounds.Right;
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.Y = imageBounds.Top;
                    }
                    // 右下
                    else if (theThumb.Name.Equals("TrimmingThumb_RB"))
                    {
                        // At 180 degrees the view's bottom-right handle leaves the end point free
                        // and pins the start to the image's (Right, Bottom).
                        dragStartPos.X = imageBounds.Right;
                        dragStartPos.Y = imageBounds.Bottom;
                    }
                    // 下
                    else if (theThumb.Name.Equals("TrimmingThumb_Bottom"))
                    {
                        dragStartPos.X = imageBounds.Right;
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.X = imageBounds.Left;
                    }
                    // 左下
                    else if (theThumb.Name.Equals("TrimmingThumb_LB"))
                    {
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.X = imageBounds.Left;
                    }
                    // 左
                    else if (theThumb.Name.Equals("TrimmingThumb_Left"))
                    {
                        dragStartPos.Y = imageBounds.Bottom;

                        dragEndPos.X = imageBounds.Left;
                        dragEndPos.Y = imageBounds.Top;
                    }
                }
            }
        }

        /// <summary>
        /// 編集ビューのリソースを解放する処理
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void ReleaseViewResourcesExec(object obj)
        {
            // Empties every view element cache and the dropped-target list in place, so the
            // instances bound by views remain. The argument is ignored, which is why
            // OnPrintPageCollectionChanged can pass null.
            ImageInfoListBoxItemDic.CollectionRemoveAll();
            LogicalPageListBoxItemDic.CollectionRemoveAll();
            PhysicalPageListBoxItemDic.CollectionRemoveAll();
            PhysicalPageCanvasDic.CollectionRemoveAll();
            LogicalPageCanvasDic.CollectionRemoveAll();
            ImageInfoCanvasDic.CollectionRemoveAll();
            DropedTargetElements.CollectionRemoveAll();
        }

        /// <summary>
        /// 用紙コレクションが変更されたときの処理
        /// </summary>
        /// <param name="sender">イベントを発生した人</param>
        /// <param name="e">イベント発生の引数</param>
        protected virtual void OnPhysicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //メニューバーの処理
            menuBarVM.UpdateEnabledOnPagesChanged();
            //編集ツールバーの処理
            modeBarVM.UpdateEnabledOnPagesChanged(); 

            // Menu and mode bar states are refreshed and the content size recomputed on every
            // physical page change, whatever the action.
            SetScrollViewerContentSize();

            e.NewItemsAction<PhysicalPage>(
                // 新しく追加された写真に対しての処理を追加
                newItem =>
                {
                    // A physical page added later gets the same wiring the constructor gives
                    // existing ones: its page element collection and each logical page's photo
                    // collection.
                    newItem.PageElementCollection.CollectionChanged += OnLogicalPageCollectionChanged;

                    newItem.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>(lp => lp.ObjectCollection.CollectionChanged += OnObjectCollectionChanged);
                });

            e.OldItemsAction<PhysicalPage>(
                // 削除された写真に対しての処理を追加
                oldItem =>
                {
                    // NOTE:削除される直前でModelに対して保持しているイベントハンドラ等を削除する

                    // 用紙の場合、インスタンスの削除に合わせてCanvasを保持するキーを削除
                    if (oldItem.PageElementCollection != null)
                    {
                        // The removed page's logical pages are cleared while
                        // OnLogicalPageCollectionChanged is still attached, so any notifications
                        // the clear raises still run the per-logical-page cleanup; the handler is
                        // detached only afterwards.
                        oldItem.PageElementCollection.CollectionRemoveAll();
                    }
                    // Keys are the model objects themselves; RemoveDictionaryItems ignores pages
                    // that never had a ListBoxItem or canvas cached.
                    RemoveDictionaryItems(PhysicalPageListBoxItemDic, oldItem);
                    RemoveDictionaryItems(PhysicalPageCanvasDic, oldItem);

                    if (oldItem.PageElementCollection != null)
                    {
                        oldItem.PageElementCollection.CollectionChanged -= OnLogicalPageCollectionChanged;
                    }
                });
        }

        /// <summary>
        /// 選択面コレクションが変更されたときの処理
        /// </summary>
        /// <param name="sender">イベントを発生した人</param>
        /// <param name="e">イベント発生の引数</param>
        protected virtual void OnLogicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //メニューバーの処理
            menuBarVM.UpdateEnabledOnPagesChanged(); 
            //編集ツールバーの処理
            modeBarVM.UpdateEnabledOnPagesChanged(); 

            e.NewItemsAction<LogicalPage>(
                // 新しく追加された写真に対しての処理を追加
                newItem =>
                {
                    // Only the photo collection of a newly added logical page needs wiring; photos
                    // are the deepest level handled.
                    newItem.ObjectCollection.CollectionChanged += OnObjectCollectionChanged;
                });

            e.OldItemsAction<LogicalPage>(
                // 削除された写真に対しての処理を追加
                oldItem =>
                {
                    // NOTE:削除される直前でModelに対して保持しているイベントハンドラ等を削除する

                    // 選択面の場合、インスタンスの削除に合わせてCanvasを保持するキーを削除
                    if (oldItem.ObjectCollection != null)
                    {
                        // Same order as for physical pages: the photos are cleared while
                        // OnObjectCollectionChanged is still attached, then the cache entries go,
                        // and only then is the handler detached.
                        oldItem.ObjectCollection.CollectionRemoveAll();
                    }
                    RemoveDictionaryItems(LogicalPageListBoxItemDic, oldItem);
                    RemoveDictionaryItems(LogicalPageCanvasDic, oldItem);

                    if (oldItem.ObjectCollection != null)
                    {
                        oldItem.ObjectCollection.CollectionChanged -= OnObjectCollectionChanged;
                    }
                });
        }

        /// <summary>
        /// 選択面配下の写真コレクションが変更されたときの処理
        /// </summary>
        /// <param name="sender">イベントを発生した人</param>
        /// <param name="e">イベント発生の引数</param>
        protected virtual void OnObjectCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //メニューバーの処理
            menuBarVM.UpdateEnabledOnPagesChanged();
            //編集モードツールバーの処理
            modeBarVM.UpdateEnabledOnPagesChanged();

            // Only removed items are handled here, because photos added to a logical page need no
            // handler wiring of their own.
            e.OldItemsAction<PageElement>(
                // 削除された写真に対しての処理を追加
                oldItem =>
                {
                    // NOTE:削除される直前でModelに対して保持しているイベントハンドラ等を削除する

                    // 写真の場合、インスタンスの削除に合わせてListBoxItemを保持するキーを削除
                    if (oldItem is ImageInfo)
                    {
                        // Non-image elements are skipped. Before the entry is dropped, the cached
                        // ListBoxItem's Content is set to null, so the item no longer refers to
                        // the removed photo.
                        if (ImageInfoListBoxItemDic.Contains(oldItem))
                        {
                            // The as-cast leaves a cached element that is not a ListBoxItem
                            // untouched; it is still removed from both dictionaries below.
                            var item = ImageInfoListBoxItemDic[oldItem] as ListBoxItem;
                            if (item != null)
                            {
                                item.Content = null;
                            }
                        }
                        RemoveDictionaryItems(ImageInfoListBoxItemDic, oldItem);
                        RemoveDictionaryItems(ImageInfoCanvasDic, oldItem);
                    }
                });
        }

        /// <summary>
        /// ViewのDictionaryから要素を削除するときの処理
        /// </summary>
        /// <param name="dic">削除するDictionary</param>
        /// <param name="deleteItem">削除する値</param>
        protected void RemoveDictionaryItems(ObservableDictionary<object, FrameworkElement> dic, object deleteItem)
        {
            // Tolerates a null dictionary and a key that was never registered, so removal handlers
            // can call this for every old item without checking first.
            if (dic == null || dic.ContainsKey(deleteItem) == false) return;
            dic.Remove(deleteItem);
        }

        /// <summary>
        /// 左右の入り飛び出し幅の設定を初期化処理する
        /// </summary>
        protected void ResetScrollableAreaWidth(bool doCorrectScrollViewerOffset = false)
        {
            // 左右の入り、飛び出し幅の設定値を初期化
            LeftProtrudingWidth = 0;
            // Left and right protruding widths are zeroed before recomputing. The pipeline then
            // runs twice: its first pass computes side widths from the old ScrollViewerContentSize
            // and then rewrites that size. The second pass recomputes the side areas from the size
            // just produced. Top and bottom heights are not cleared here; the base
            // SetAllProtrudingHeight zeroes them inside each pass.
            RightProtrudingWidth = 0;

            // 左右の入り、飛び出し幅は設定値に依存する
            // 設定値を0クリアしたので、左右の入り、飛び出し幅と依存関係のある値も再計算する
            SetScrollableAreaWidth(doCorrectScrollViewerOffset);

            // 左右の入り、飛び出し幅と依存関係にある値が再計算されて書き換わってしまう影響のため、もう一度同じ処理を行う
            SetScrollableAreaWidth(doCorrectScrollViewerOffset);
        }

        #region for スクロールエリア設定
        /// <summary>
        /// 左右の入り飛び出し幅の設定で算出される、依存する各値を再計算する
        /// </summary>
        protected void SetScrollableAreaWidth(bool doCorrectScrollViewerOffset = false)
        {
            // 両翼を算出する
            SetAllGridAreaSize();

            // 左右の入り、飛び出し幅を算出する
            SetAllProtrudingSize();

            // 算出した左右の入り、飛び出し幅に依存する設定の幅を再計算する
            CorrectAllGridAreaSize();

            // 再計算した左右の設定の幅に依存する、パネル全体のサイズを再計算する
            CorrectScrollViewerContentSize();

            // スクロールしている位置を補正する
            if (doCorrectScrollViewerOffset)
            {
                // Runs only when requested, and CorrectScrollViewerOffset itself acts only in
                // FitWidth. Before this step, the content width was rebuilt as
                // floor(CalcScrollViewerContentWidth + (left + right protruding) ×
                // ViewScalingRate) minus FIX_CONTENT_SIZE_VALUE. Example: a calc width of 1000.7
                // with protruding widths 10 and 10 at rate 2 gives 1040.7, floored to 1040.
                // Results that are infinite, NaN or below FIX_CONTENT_SIZE_VALUE leave the size
                // unchanged.
                CorrectScrollViewerOffset();
            }
        }

        #region for スクロールエリア設定
        #region for サイズの設定

        /// <summary>
        /// すべてのパネルの左右の設定エリア幅と上下の設定エリア高さを設定する
        /// </summary>
        private void SetAllGridAreaSize()
        {
            // This is the first step of the sizing pipeline in SetScrollableAreaWidth. The order
            // is: side areas from the current content size, then protruding sizes, then side areas
            // widened by them, then the content size rebuilt. Each step reads what the previous
            // one wrote, so reordering them changes the result.
            SetAllGridAreaWidth();
            SetAllGridAreaHeight();
        }

        /// <summary>
        /// すべてのパネルの左右の設定エリア幅を設定する
        /// </summary>
        protected virtual void SetAllGridAreaWidth()
        {
            // ビュー内に写真が存在しない場合は終了する
            var firstPP = PrintPageCollection.FirstOrDefault();
            // With no physical page on the first print page, the side widths keep their previous
            // values; only the first print page is checked.
            if (firstPP == null || firstPP.PhysicalPageCollection == null || firstPP.PhysicalPageCollection.Count == 0) return;

            // Each side gets half of the unscaled content width left after the protruding widths
            // and the ruler. Example: content width 1200 at ViewScalingRate 1.5 is 800 unscaled;
            // minus 0, 0 and a ruler of 20 gives 780, so each side gets 390. A result below
            // EDIT_PAGE_MARGIN_UNIT / ViewScalingRate is raised to it, then floored to whole
            // pixels so rounding errors do not build up at the panel edges.
            double w = (ScrollViewerContentSize.Width / ViewScalingRate - LeftProtrudingWidth - RightProtrudingWidth - RulerWidth) / 2;

            // 左右設定値最小幅の計算
            double tmpWidth = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT / ViewScalingRate;

            // 計算結果が最小幅より小さい時
            if (w.SafeLessThan(tmpWidth))
            {
                // 最小幅を代入
                w = tmpWidth;
            }

            // NOTE:left、rigthは誤差が蓄積されると使い切れなかったdoppable prortrudingエリア分の余白がパネル端に表示される
            //      X.0になるようにすることで防止する
            // 左の設定エリア幅X.0ピクセル
            this.LeftGridAreaWidth = Math.Floor(w);

            // 右の設定エリア幅X.0ピクセル
            this.RightGridAreaWidth = Math.Floor(w);
        }

        /// <summary>
        /// すべてのパネルの上下の設定エリア高さを設定する
        /// </summary>
        protected virtual void SetAllGridAreaHeight()
        {
            // ビュー内に写真が存在しない場合は終了する
            var firstPP = PrintPageCollection.FirstOrDefault();
            if (firstPP == null || firstPP.PhysicalPageCollection == null || firstPP.PhysicalPageCollection.Count == 0) return;

            // Same rule vertically: (content height / rate − top − bottom protruding − ruler
            // height) / 2, raised to the same minimum and floored. Example: a height of 900 at
            // rate 1 with a ruler of 20 and no protruding gives 440 for each side.
            double h = (ScrollViewerContentSize.Height / ViewScalingRate - TopProtrudingHeight - BottomProtrudingHeight - RulerHeight) / 2;

            // 上下設定値最小高さの計算
            double tmpHeight = PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT / ViewScalingRate;

            // 計算結果が最小高さより小さい時
            if (h.SafeLessThan(tmpHeight))
            {
                // 最小幅を代入
                h = tmpHeight;
            }

            // 上の設定エリア高さX.0ピクセル
            this.TopGridAreaHeight = Math.Floor(h);

            // 下の設定エリア高さX.0ピクセル
            this.BottomGridAreaHeight = Math.Floor(h);
        }
        #endregion for サイズの設定
        #endregion for スクロールエリア設定

        #region for 入り飛び出しエリアの再設計
        /// <summary>
        /// 両翼、飛び出しすべてのパネルの左右の入り飛び出し幅と上下の入り飛び出し高さを設定する
        /// </summary>
        private void SetAllProtrudingSize()
        {
            SetAllProtrudingWidth();
            SetAllProtrudingHeight();
        }

        /// <summary>
        /// すべてのパネルの左右の入り飛び出し幅を設定する
        /// </summary>
        protected virtual void SetAllProtrudingWidth()
        {
            // The base zeroes both widths, so with it the widening step in CorrectAllGridAreaWidth
            // adds nothing; a derived screen can override this to supply nonzero widths.
            this.LeftProtrudingWidth = 0;
            this.RightProtrudingWidth = 0;
        }

        /// <summary>
        /// すべてのパネルの上下の入り飛び出し高さを設定する
        /// </summary>
        protected virtual void SetAllProtrudingHeight()
        {
            // The base zeroes both heights; overriding this is how a derived screen gives the
            // vertical pipeline nonzero protruding heights.
            this.TopProtrudingHeight = 0;
            this.BottomProtrudingHeight = 0;
        }

        /// <summary>
        /// すべてのパネルの左右の設定エリア幅と上下の設定エリア高さを更新する
        /// </summary>
        private void CorrectAllGridAreaSize()
        {
            // In the widening step, each side area grows by its protruding size and is floored
            // again. Example: a left area of 390 with left protruding 25.6 becomes floor(415.6) =
            // 415. This step must run after SetAllProtrudingSize, whose results it adds.
            CorrectAllGridAreaWidth();
            CorrectAllGridAreaHeight();
        }

        /// <summary>
        /// すべてのパネルの左右の設定エリア幅を更新する
        /// </summary>
        /// <remarks>
        /// 左右設定エリア幅に依存する、左右の入り飛び出し幅は既に設定済みとしている。
        /// </remarks>
        protected virtual void CorrectAllGridAreaWidth()
        {
            // 左の設定エリア幅X.0ピクセル
            this.LeftGridAreaWidth = Math.Floor(this.LeftGridAreaWidth + this.LeftProtrudingWidth);

            // 右の設定エリア幅X.0ピクセル
            this.RightGridAreaWidth = Math.Floor(this.RightGridAreaWidth + this.RightProtrudingWidth);
        }

        /// <summary>
        /// すべてのパネルの上下の設定エリア高さを更新する
        /// </summary>
        /// <remarks>
        /// 上下設定エリア高さに依存する、上下の入り飛び出し高さは既に設定済みとしている。
        /// </remarks>
        protected virtual void CorrectAllGridAreaHeight()
        {
            // 上の設定エリア高さX.0ピクセル
            this.TopGridAreaHeight = Math.Floor(this.TopGridAreaHeight + this.TopProtrudingHeight);

            // 下の設定エリア高さX.0ピクセル
            this.BottomGridAreaHeight = Math.Floor(this.BottomGridAreaHeight + this.BottomProtrudingHeight);
        }

        /// <summary>
        /// パネル全体のサイズを更新する
        /// </summary>
        protected virtual void CorrectScrollViewerContentSize()
        {
            // 縦幅を算出する
            double y = CalcScrollViewerContentHeight();

            // 横幅を算出する
            double x = Math.Max(Math.Floor(CalcScrollViewerContentWidth() + (this.LeftProtrudingWidth + this.RightProtrudingWidth) * ViewScalingRate), 0);

            // 縦幅を算出する
            double yy = Math.Max(Math.Floor(y + (this.TopProtrudingHeight + this.BottomProtrudingHeight) * ViewScalingRate), 0);

            // 算出したパネルサイズが妥当かどうかを判定する
            if (double.IsInfinity(x) || double.IsNaN(x) || x.SafeLessThan(PageLayoutDefine.FIX_CONTENT_SIZE_VALUE) ||
                double.IsInfinity(yy) || double.IsNaN(yy) || yy.SafeLessThan(PageLayoutDefine.FIX_CONTENT_SIZE_VALUE)
                ) return;

            // パネルサイズを算出し直す
            this.ScrollViewerContentSize = new Size(x - PageLayoutDefine.FIX_CONTENT_SIZE_VALUE, yy - PageLayoutDefine.FIX_CONTENT_SIZE_VALUE);
        }
        #endregion for 入り飛び出しエリアの再設計

        /// <summary>
        /// スクロールしている位置を補正する
        /// </summary>
        protected virtual void CorrectScrollViewerOffset()
        {
            // The offset is repositioned only in FitWidth scaling; every other scaling type keeps
            // the current offset untouched.
            if (this.CurrentScalingType != ViewScalingTypes.FitWidth) return;

            double rate = 0.0;
            // The horizontal offset is set to the left protruding share of the scrollable width.
            // With both widths zero, the rate stays 0 and the view goes to the left edge without
            // dividing. Example: left 30 and right 10 give 0.75; with ScrollableWidth 400, X
            // becomes 300 and Y is kept.
            if (this.LeftProtrudingWidth + this.RightProtrudingWidth != 0.0)
                rate = this.LeftProtrudingWidth / (this.LeftProtrudingWidth + this.RightProtrudingWidth);

            Point tmpOffset = new Point()
            {
                X = this.ScrollableWidth * rate,
                Y = this.ScrollViewerOffset.Y,
            };

            this.ScrollViewerOffset = tmpOffset;
        }
        #endregion for スクロールエリア設定

        /// <summary>
        /// パネル倍率が変更されたときスクロールしている位置を補正する
        /// </summary>
        /// <param name="oldScalingRate">変更前のパネル倍率</param>
        /// <param name="newScalingRate">変更後のパネル倍率</param>
        protected override void SetScrollViewerOffsetFromViewScaling(double oldScalingRate, double newScalingRate)
        {
            // パネルサイズの設定がまだ行われていない場合は終了する
            if (ScrollViewerContentSize.Width.SafeEquals(0, 1e-05) == true ||
                ScrollViewerContentSize.Height.SafeEquals(0, 1e-05) == true ||
                ScrollViewerViewportSize.Width.SafeEquals(0, 1e-05) == true ||
                ScrollViewerViewportSize.Height.SafeEquals(0, 1e-05) == true ||
                IsPageLoaded == false)
            {
                // Nothing is adjusted until content and viewport sizes are known (none within
                // 1e-05 of zero) and the page has loaded. Past this guard, FrontToRear order
                // scales the existing offset by new/old rate: offset (200,100) going from rate 1.0
                // to 2.0 becomes (400,200). An offset of (0,0), an old rate of 0 or an unchanged
                // rate leaves the offset as it is.
                return;
            }

            // 表面プレビュー順で
            if (CurrentPreviewOrder == PreviewOrderType.FrontToRear)
            {
                // 変更前と変更後のパネル倍率が異なるとき
                if (oldScalingRate != 0 && oldScalingRate.SafeEquals(newScalingRate, 1e-05) == false &&
                    (ScrollViewerOffset.X != 0 ||
                     ScrollViewerOffset.Y != 0))
                {
                    // 각 방향별로 축소 확대되면, 1을 나누어 비율을 구함.
                    // 즉, 메인 뷰어 내에서 스크롤 된 크기를 창에 대해 비율로 구한다.
                    Point resizeScale = new Point()
                    {
                        X = ScrollViewerOffset.X / oldScalingRate,
                        Y = ScrollViewerOffset.Y / oldScalingRate,
                    };

                    // 구한 창에 대한 비율에 배율을 곱하여, 다시 스크롤 값을 정한다.
                    ScrollViewerOffset = new Point()
                    {
                        X = resizeScale.X * newScalingRate,
                        Y = resizeScale.Y * newScalingRate,
                    };
                }
            }
            // ビュー回転回転プレビュー順のとき
            else
            {
                // スクロールビュワーの中心の位置を写真の前後反転の座標を基準に計算する
                double horizontalOffset = 0;
                // Every other preview order keeps the content point at the viewport centre fixed;
                // on an axis where the content fits inside the viewport, the offset becomes 0.
                if (ScrollViewerContentSize.Width.SafeMoreThan(ScrollViewerViewportSize.Width))
                {
                    double centerPos = ScrollViewerOffset.X + ScrollViewerViewportSize.Width / 2;
                    // Example: viewport width 600, offset X 300, rate 1.0 to 2.0: the centre 300 +
                    // 300 = 600 scales to 1200, and minus 300 gives offset 900, so the same
                    // content point stays mid-viewport. The result is not clamped here.
                    horizontalOffset = centerPos * (newScalingRate / oldScalingRate) - ScrollViewerViewportSize.Width / 2;
                }

                // スクロールビュワーの中心の位置を写真の前後反転の座標を基準に計算する
                double verticalOffset = 0;
                if (ScrollViewerContentSize.Height.SafeMoreThan(ScrollViewerViewportSize.Height))
                {
                    double centerPos = ScrollViewerOffset.Y + ScrollViewerViewportSize.Height / 2;
                    // The vertical axis follows the same centre-keeping rule, using the viewport
                    // height instead of the width.
                    verticalOffset = centerPos * (newScalingRate / oldScalingRate) - ScrollViewerViewportSize.Height / 2;
                }

                // Both axes are written in one assignment, so the previous offset is replaced as a
                // whole rather than axis by axis.
                ScrollViewerOffset = new Point()
                {
                    X = horizontalOffset,
                    Y = verticalOffset,
                };
            }
        }

        /// <summary>
        /// 貼り付け操作が行われたときスクロールしている位置を補正する
        /// </summary>
        protected virtual void SetScrollViewerOffsetFromPaste()
        {
        }

        /// <summary>
        /// 削除操作が行われたときスクロールしている位置を補正する
        /// </summary>
        protected virtual void SetScrollViewerOffsetFromDelete()
        {
        }

        /// <summary>
        /// 用紙移動操作が行われたときスクロールしている位置を補正する
        /// </summary>
        protected virtual void SetScrollViewerOffsetFromPageMove()
        {
        }

        /// <summary>
        /// グリッド表示プロパティ
        /// </summary>
        protected virtual bool GetIsGridVisible()
        {
            // The base reports the grid as not visible; a derived screen overrides this to report
            // its own grid state.
            return false;
        }

        /// <summary>
        /// Writes the choice to the shared option info: true becomes Visible, and false becomes
        /// Collapsed rather than Hidden.
        /// </summary>
        protected virtual void SetIsGridVisible(bool value)
        {
            MainModel.ConfigManagement.OptionInfo.GridVisibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// プレビュー順番用のDictionaryのプロパティ
        /// </summary>
        protected virtual IEnumerable GetPreviewOrderDic()
        {
            // 非表示
            return null;
        }

        /// <summary>
        /// 用紙が変更されたときの処理
        /// </summary>
        /// <param name="sender">イベントを発生した人</param>
        /// <param name="e">イベント発生の引数</param>
        private void OnPrintPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //メニューバーの処理
            menuBarVM.UpdateEnabledOnPagesChanged(); 
            //編集ツールバーの処理
            modeBarVM.UpdateEnabledOnPagesChanged();

            // A new print page gets handlers on every level below it: its physical pages, their
            // page elements, and each logical page's photos, matching what the constructor wires
            // for existing print pages.
            e.NewItemsAction<PrintPage>(
                // 新しく追加された写真に対しての処理を追加
                newItem =>
                {
                    newItem.PhysicalPageCollection.CollectionChanged += OnPhysicalPageCollectionChanged;

                    newItem.PhysicalPageCollection.CastedCollectionDoAction<PhysicalPage, PhysicalPage>(pp =>
                    {
                        pp.PageElementCollection.CollectionChanged += OnLogicalPageCollectionChanged;

                        pp.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>(lp => lp.ObjectCollection.CollectionChanged += OnObjectCollectionChanged);
                    });
                });

            e.OldItemsAction<PrintPage>(
                // 削除された用紙に対しての処理を追加
                oldItem =>
                {
                    oldItem.PhysicalPageCollection.CollectionChanged -= OnPhysicalPageCollectionChanged;

                    oldItem.PhysicalPageCollection.CastedCollectionDoAction<PhysicalPage, PhysicalPage>(pp =>
                    {
                        pp.PageElementCollection.CollectionChanged -= OnLogicalPageCollectionChanged;

                        pp.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>(lp =>
                        {
                            lp.ObjectCollection.CollectionChanged -= OnObjectCollectionChanged;
                            lp.ObjectCollection.ToList().ForEach(obj =>
                            {
                                RemoveDictionaryItems(ImageInfoListBoxItemDic, obj);
                                RemoveDictionaryItems(ImageInfoCanvasDic, obj);
                            });
                            RemoveDictionaryItems(LogicalPageListBoxItemDic, lp);
                            RemoveDictionaryItems(LogicalPageCanvasDic, lp);
                        });

                        RemoveDictionaryItems(PhysicalPageListBoxItemDic, pp);
                        RemoveDictionaryItems(PhysicalPageCanvasDic, pp);
                    });
                });

            // リセットされた場合はコレクションから個々の情報が削除されるイベントは発生しないので、リソース解放もここで行う
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset reports no old items, so the per-item cleanup in the other handlers
                // never runs; every view element cache is emptied here instead.
                ReleaseViewResourcesExec(null);
            }
        }

        /// <summary>
        /// ビュー上の写真が配置されている選択面を返却する
        /// </summary>
        /// <param name="imageInfo">写真モデル</param>
        /// <returns>選択面モデル</returns>
        private LogicalPage GetLogicalPage(ImageInfo imageInfo)
        {
            // Linear search over the mode model's logical pages, returning the first whose photo
            // collection contains the image, or null when none does.
            return
                MainModel.ModeModel.LogicalPageCollection.Where(lp => lp.ObjectCollection.Contains(imageInfo)).FirstOrDefault();
        }

        /// <summary>
        /// Returns true, after showing an information dialog with the given message, when
        /// borderless is on but the media type does not support it. The option properties for
        /// mediaType are read from MainModel.PrintSettingInfo.CPPT only when borderless equals the
        /// on option; any other value returns false at once. A media type without the borderless
        /// property also gives false.
        /// </summary>
        public bool ConflictMediaTypeAndPageBorderless(string mediaType, string borderless, string message)
        {
            bool result = false;

            if (borderless == CPPTDefine.OPTION_NAME_BORDERLESS_ON)
            {
                var op = CpptOperations.GetAllOption(MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_TYPE, mediaType);
                for (var i = 0; i < op.Properties.Count; i++)
                {
                    if (op.Properties[i].Name == CPPTDefine.OPTION_NAME_BORDERLESS)
                    {
                        // Example: with borderless on and a property whose value is not
                        // BORDERLESS_SUPPORTED, the dialog titled with WTLTitleName is raised and
                        // the result becomes true; this method changes no setting, so the caller
                        // acts on the result.
                        if (op.Properties[i].Value != CPPTDefine.BORDERLESS_SUPPORTED)
                        {
                            //ボーダーレスではない場合
                            DialogMessage dm = new DialogMessage(Resources.WTLTitleName, DialogType.Message, message, IconType.Information);
                            // The callback is empty, so the dialog's answer is not used; the
                            // return value alone carries the outcome.
                            DialogMessenger.Raise(dm, (x) => { });

                            result = true;
                        }
                        // Only the first property with the borderless name is examined; any later
                        // ones are ignored.
                        break;
                    }
                }
            }

            return result;
        }
    }
}
