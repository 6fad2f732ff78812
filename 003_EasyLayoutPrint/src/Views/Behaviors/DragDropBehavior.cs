/*
 * Lets the user drag a set of selected page items, showing a translucent ghost of them in the
 * adorner layer of AdornerGrid while the pointer moves. A press first captures the mouse in the
 * preview handler. The bubbling handler then records the start point, notifies
 * DragStartDescription and builds the ghost from a canvas holding one rectangle per selected item.
 * Each move scrolls ScrollViewer when the pointer is past its edges, repositions the ghost and
 * refills DropTargets with the data contexts of the droppable elements the ghost overlaps. On
 * release the final targets go to DragAcceptDescription, then the ghost, targets and capture are
 * cleared. The fields orgPos, dragItem, dragGhost and visualSourceCanvas carry one drag from press
 * to release.
 */
using EasyLayoutPrint.ViewModels.Descriptions;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.Views.Adorners;
using EasyLayoutPrint.Utils;
using Elp.Common;
using Elp.Defines;
using Elp.Pages.Interfaces;
using Elp.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.ObjectModel;


namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ドラッグ＆ドロップ操作全般を処理するビヘイビア
    /// </summary>
    internal class DragDropBehavior : Behavior<FrameworkElement>
    {
        #region Definitions

        /// <summary>
        /// ゴーストの色
        /// </summary>
        protected static readonly Color GHOST_COLOR = new Color()
        {
            A = 255, 
            R = 39, 
            G = 126, 
            B = 211
        };

        #endregion

        #region Dependency Properties

        /// <summary>
        /// ドラッグ&amp;ドロップで開始していいことを示す、依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty AllowedEffectsProperty = DependencyProperty.Register(
            nameof(AllowedEffects), typeof(DragDropEffects), typeof(DragDropBehavior), new UIPropertyMetadata(DragDropEffects.All));

        /// <summary>
        /// モデルのリスト。
        /// 並べ替え元モデルのリストに対して、依存関係プロパティを登録します。
        /// </summary>
        public static readonly DependencyProperty DragDropDataProperty = DependencyProperty.Register(
            nameof(DragDropData), typeof(IList), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// リストのオーナーを保持する、依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty DragDropDataOwnerProperty = DependencyProperty.Register(
            nameof(DragDropDataOwner), typeof(object), typeof(DragDropBehavior), new PropertyMetadata (null));

        /// <summary>
        /// 調整モードかどうかを保持する依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty IsTrimmingModeProperty = DependencyProperty.Register(
            nameof(IsTrimmingMode), typeof(bool), typeof(DragDropBehavior), new PropertyMetadata(false));

        /// <summary>
        /// ドラッグ操作が開始したときの説明インスタンス。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty DragStartDescriptionProperty = DependencyProperty.Register(
            nameof(DragStartDescription), typeof(DragStartDescription), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// ドラッグ操作が終了したときの説明インスタンス。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty DragAcceptDescriptionProperty = DependencyProperty.Register(
            nameof(DragAcceptDescription), typeof(DragAcceptDescription), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// ドラッグ中アイテムの位置関係を調整するのに使用する
        /// </summary>
        public static readonly DependencyProperty RootElementProperty =
            DependencyProperty.Register("RootElement", typeof(FrameworkElement), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// ゴーストの生成されるLayer？
        /// </summary>
        public static readonly DependencyProperty AdornerGridProperty =
            DependencyProperty.Register("AdornerGrid", typeof(FrameworkElement), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Adonerのスクロールを制御する
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.Register("ScrollViewer", typeof(ScrollViewer), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// ドロップ可能なUIコレクションを保持します
        /// </summary>
        public static readonly DependencyProperty DroppableElementDicProperty =
            DependencyProperty.Register("DroppableElementDic", typeof(ObservableDictionary<object, FrameworkElement>), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// ドラッグ中アイテムのUIコレクションを保持します
        /// </summary>
        public static readonly DependencyProperty AdornerElementDicProperty =
            DependencyProperty.Register("AdornerElementDic", typeof(ObservableDictionary<object, FrameworkElement>), typeof(DragDropBehavior), new PropertyMetadata(null));


        /// <summary>
        /// 表示が回転しているかどうか
        /// </summary>
        public static readonly DependencyProperty IsViewRotateProperty =
            DependencyProperty.Register("IsViewRotate", typeof(bool), typeof(DragDropBehavior), new PropertyMetadata(false));

        /// <summary>
        /// 用紙表示倍率
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty =
            DependencyProperty.Register("ViewScalingRate", typeof(double), typeof(DragDropBehavior), new PropertyMetadata(1d));

        /// <summary>
        /// ドラッグ処理中かどうか
        /// </summary>
        public static readonly DependencyProperty IsDragProcessingProperty =
            DependencyProperty.Register("IsDragProcessing", typeof(bool), typeof(DragDropBehavior), new PropertyMetadata(false));


        /// <summary>
        /// Holds the data contexts of the droppable elements the ghost currently overlaps. It is
        /// refilled on every drag move, set to the final targets just before the accept
        /// notification, and emptied after the drop. When null, move-time target tracking is
        /// skipped.
        /// </summary>
        public static readonly DependencyProperty DropTargetsProperty =
            DependencyProperty.Register("DropTargets", typeof(IList), typeof(DragDropBehavior), new PropertyMetadata(null));

        #endregion


        #region Define

        /// <summary>ドラッグスクロール時の移動量（※本来はウィンドウサイズを元に算出する」</summary>
        private static readonly double DragScrollAmount = 3;

        #endregion

        #region Fields

        /// <summary>ドラッグ開始地点</summary>
        private Point orgPos;

        /// <summary>ドラッグ中の項目</summary>
        private IInputElement dragItem;

        /// <summary>ドラッグゴースト</summary>
        private DragAdorner dragGhost;

        /// <summary>ドラッグ中の項目のイメージを作成するCanvas</summary>
        private Canvas visualSourceCanvas;

        #endregion

        #region Properties

        #region Protected Properties

        /// <summary>
        /// ドラッグ中の項目へ実際の参照インスタンスを格納するプロパティです。
        /// </summary>
        protected IInputElement DragItem => dragItem;

        /// <summary>
        /// ドラッグゴーストを制御するプロパティです。
        /// </summary>
        protected DragAdorner DragGhost => dragGhost;

        /// <summary>
        /// ドラッグ中の項目のイメージを作成するCanvasを制御するプロパティです。
        /// </summary>
        protected Canvas VisualSourceCanvas
        {
            // Set by CreateGhost and read by GetDropTarget, which nulls it when asked to clear.
            // After that, every hit test returns an empty list until the next ghost is built.
            get => visualSourceCanvas;
            set => visualSourceCanvas = value;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// ドラッグ開始地点
        /// </summary>
        protected Point OrgPos => orgPos;

        /// <summary>
        /// ドラッグ操作の開始が許可される場合に取得、または設定します。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public DragDropEffects AllowedEffects
        {
            // NOTE:ドラッグ操作の開始を許可するかどうかを指定するプロパティ。
            //      この値は、ドラッグ＆ドロップ操作の実行タイミングにより、取得と設定が可能。

            get => (DragDropEffects)GetValue(AllowedEffectsProperty);
            set => SetValue(AllowedEffectsProperty, value);
        }

        /// <summary>
        /// DragDrop実行時のデータリストを取得、または設定します。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public IList DragDropData
        {
            // The selected item models. A drag starts only when this list contains the attached
            // element's DataContext, so it must be set before the first press on an item.
            get => (IList)GetValue(DragDropDataProperty);
            set => SetValue(DragDropDataProperty, value);
        }

        /// <summary>
        /// ドラッグ＆ドロップで開始するときのオーナーを取得、または設定します。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public object DragDropDataOwner
        {
            get => GetValue(DragDropDataOwnerProperty);
            set => SetValue(DragDropDataOwnerProperty, value);
        }

        /// <summary>
        /// 調整モードかどうかを取得、又は設定します。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public bool IsTrimmingMode
        {
            // While true, press, move and release all return early and the move cursor is not
            // shown.
            get => (bool)GetValue(IsTrimmingModeProperty);
            set => SetValue(IsTrimmingModeProperty, value);
        }

        /// <summary>
        /// ドラッグ操作が開始したときの説明インスタンスを取得、または設定します。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public DragStartDescription DragStartDescription
        {
            // When null the drag still runs and the ghost still appears; only the start
            // notification is skipped.
            get => (DragStartDescription)GetValue(DragStartDescriptionProperty);
            set => SetValue(DragStartDescriptionProperty, value);
        }

        /// <summary>
        /// ドラッグ操作が終わったときの説明インスタンスを取得、または設定します。 このプロパティは、依存関係プロパティです。
        /// </summary>
        public DragAcceptDescription DragAcceptDescription
        {
            // When null, release skips target computation and notification but still removes the
            // ghost and resets the drag state.
            get => (DragAcceptDescription)GetValue(DragAcceptDescriptionProperty);
            set => SetValue(DragAcceptDescriptionProperty, value);
        }

        /// <summary>
        /// ドラッグ中アイテムの位置関係を調整するのに使用するを取得、又は設定する
        /// </summary>
        public FrameworkElement RootElement
        {
            // Its DataContext must be an EditPageViewModelBase for GetDropTarget to report any
            // target. UpdateDragGhost does nothing while this is null, and GetApparentSize takes
            // its window as the coordinate base.
            get => (FrameworkElement) GetValue(RootElementProperty);
            set => SetValue(RootElementProperty, value);
        }

        /// <summary>
        /// ゴーストの生成されるLayer？のGridを取得、又は設定する
        /// </summary>
        public FrameworkElement AdornerGrid
        {
            // Base for the positions passed in the start and accept arguments and for the ghost
            // offset. Its adorner layer hosts the ghost.
            get => (FrameworkElement) GetValue(AdornerGridProperty);
            set => SetValue(AdornerGridProperty, value);
        }

        /// <summary>
        /// Adonerのスクロール制御オブジェクトを取得・設定する
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            // Target of edge scrolling and the common axis for the drop-target rectangles. When
            // null, no scrolling happens.
            get => (ScrollViewer) GetValue(ScrollViewerProperty);
            set => SetValue(ScrollViewerProperty, value);
        }

        /// <summary>
        /// ドロップ可能なUIコレクションを保持します
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> DroppableElementDic
        {
            // Its values are the candidate drop areas that GetDropTarget tests against the ghost.
            get => (ObservableDictionary<object, FrameworkElement>) GetValue(DroppableElementDicProperty);
            set => SetValue(DroppableElementDicProperty, value);
        }

        /// <summary>
        /// ドラッグ中アイテムのUIコレクションを保持します
        /// </summary>
        public ObservableDictionary<object, FrameworkElement> AdornerElementDic
        {
            // Maps item models to their UI elements. Entries whose key is an IOperationInfo found
            // in DragDropData become the ghost's source elements.
            get => (ObservableDictionary<object, FrameworkElement>) GetValue(AdornerElementDicProperty);
            set => SetValue(AdornerElementDicProperty, value);
        }

        /// <summary>
        /// 表示が回転しているかどうかを指定するプロパティ
        /// </summary>
        public bool IsViewRotate
        {
            // Passed unchanged to the DragAdorner built in CreateGhost.
            get => (bool) GetValue(IsViewRotateProperty);
            set => SetValue(IsViewRotateProperty, value);
        }

        /// <summary>
        /// 画面表示されている用紙の倍率（実倍率0.5）を指定するプロパティ
        /// </summary>
        public double ViewScalingRate
        {
            // Scales the ghost canvas coordinates in GetDropTarget. For example, a child at Left
            // 100 with Width 40 at rate 0.5 spans 50 to 70.
            get => (double) GetValue(ViewScalingRateProperty);
            set => SetValue(ViewScalingRateProperty, value);
        }

        /// <summary>
        /// ドラッグ処理中かどうかを取得、又は設定する
        /// </summary>
        public bool IsDragProcessing
        {
            // Set true at drag start and false on release or lost capture. MouseMove ignores the
            // pointer unless it is true.
            get => (bool) GetValue(IsDragProcessingProperty);
            set => SetValue(IsDragProcessingProperty, value);
        }

        public IList DropTargets
        {
            // The getter casts to ObservableCollection<object>, so the bound value must be that
            // type or null; any other IList throws InvalidCastException on read.
            get => (ObservableCollection<object>) GetValue(DropTargetsProperty);
            set => SetValue(DropTargetsProperty, value);
        }

        #endregion

        #endregion

        #region Method

        #region OnAttached

        /// <summary>
        /// アタッチ時のタイミングに行う処理です。
        /// </summary>
        protected override void OnAttached()
        {
            // NOTE:アタッチ時は、ドラッグ＆ドロップで関わるイベント全てフックする

            base.OnAttached();

            // The preview handler below tunnels first and captures the mouse; this bubbling
            // handler then starts the drag. If a child marks the press handled, the drag does not
            // start even though capture was taken.
            this.AssociatedObject.MouseLeftButtonDown += this.AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.MouseMove += this.AssociatedObject_MouseMove;
            this.AssociatedObject.MouseUp += this.AssociatedObject_MouseUp;
            this.AssociatedObject.MouseEnter += this.AssociatedObject_MouseEnter;
            this.AssociatedObject.MouseLeave += this.AssociatedObject_MouseLeave;
            // Tears down the ghost whenever capture is lost, both after a normal release and when
            // capture is taken away mid-drag.
            this.AssociatedObject.LostMouseCapture += this.AssociatedObject_LostMouseCapture;
        }

        #endregion

        #region OnDetaching

        /// <summary>
        /// デタッチ時のタイミングに行う処理です。
        /// </summary>
        protected override void OnDetaching()
        {
            // NOTE:デタッチ時は、ドラッグ＆ドロップで関わるイベント全てアンフックする

            this.AssociatedObject.MouseLeftButtonDown -= this.AssociatedObject_MouseLeftButtonDown;
            // Unhooks exactly the handlers added in OnAttached, so a detached element no longer
            // drives drags.
            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.MouseMove -= this.AssociatedObject_MouseMove;
            this.AssociatedObject.MouseUp -= this.AssociatedObject_MouseUp;
            this.AssociatedObject.MouseEnter -= this.AssociatedObject_MouseEnter;
            this.AssociatedObject.MouseLeave -= this.AssociatedObject_MouseLeave;
            this.AssociatedObject.LostMouseCapture -= this.AssociatedObject_LostMouseCapture;
            // Called last so AssociatedObject is still available while the handlers are removed.
            base.OnDetaching();
        }

        #endregion

        #region AssociatedObject_MouseEnter

        /// <summary>
        /// マウスカーソルが内に入ったときに実行されます。
        /// </summary>
        protected void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            // The move cursor appears only when there is something selected to drag and trimming
            // mode is off.
            if (this.ChangeMoveCursor())
            {
                Mouse.OverrideCursor = Cursors.SizeAll;
            }
        }

        /// <summary>
        /// Checks only that the list is non-empty, not that it contains this element. The cursor
        /// can therefore show over an item that CanExecuteDragProcess would refuse to drag.
        /// </summary>
        protected virtual bool ChangeMoveCursor()
        {
            return !IsTrimmingMode && DragDropData != null && DragDropData.Count > 0;
        }

        #endregion

        #region AssociatedObject_MouseLeave

        /// <summary>
        /// マウスカーソルが外に出ると実行されます。
        /// </summary>
        protected void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the override unconditionally, dropping any cursor set on enter.
            Mouse.OverrideCursor = null;
        }

        #endregion

        #region CreateDragStartEventArgs 関連イベントＦＲ実行する引数への依存解消

        /// <summary>
        /// The position is relative to AdornerGrid, the same base that UpdateDragGhost uses for the
        /// ghost offset.
        /// </summary>
        protected virtual DragStartEventArgs CreateDragStartEventArgs(MouseButtonEventArgs e)
        {
            return new DragStartEventArgs(e, DragDropData, e.GetPosition(AdornerGrid)
            );
        }

        #endregion

        #region CreateDragAcceptEventArgs 関連イベントＦＲ実行する引数への依存解消

        /// <summary>
        /// dragDstItem is the list of overlapped data contexts, or null when the pointer never
        /// moved or no target list was built.
        /// </summary>
        protected virtual DragAcceptEventArgs CreateDragAcceptEventArgs(MouseButtonEventArgs e, object dragDstItem)
        {
            var dropPos = e.GetPosition(AdornerGrid);
            return new DragAcceptEventArgs(e, dragDstItem, dropPos);
        }

        #endregion

        #region AssociatedObject_MouseLeftButtonDown

        /// <summary>
        /// マウスの左ボタンが押下されたときに実行されます。
        /// </summary>
        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Uses the same guard as the preview handler, so capture and drag start succeed or
            // fail together.
            if (!CanExecuteDragProcess())
            {
                return;
            }

            // Measured relative to AssociatedObject. IsMoved compares later positions in that same
            // element's coordinates, and CreateGhost adds an offset to it to place the ghost.
            this.orgPos = e.GetPosition(this.AssociatedObject);

            // Set before the start notification so its handlers, and the move handler, see a drag
            // in progress.
            this.IsDragProcessing = true;

            // NOTE:ドラッグ開始要求イベントを発火
            if (this.DragStartDescription != null)
            {
                var args = CreateDragStartEventArgs(e);
                // Runs before the ghost is built, so the handler may still change the selection
                // that CreateSelectedItemCanvasList reads.
                this.DragStartDescription.OnDragStart(sender, args);
            }

            // NOTE:ドラッグアイテムを優先するインスタンスに格納
            if (sender is IInputElement)
            {
                // Must be set before ShowDragGhost, because UpdateDragGhost only positions the
                // ghost when dragItem is a Visual.
                this.dragItem = (IInputElement)sender;
            }

            // Replaces any earlier ghost and positions the new one at the pointer right away.
            ShowDragGhost(e);
        }

        #endregion

        #region AssociatedObject_PreviewMouseLeftButtonDown

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {
            if (!CanExecuteDragProcess())
            {
                return;
            }

            // Capture keeps move and release events arriving after the pointer leaves the element,
            // including past the ScrollViewer edges where OnMouseDrag scrolls.
            AssociatedObject.CaptureMouse();
        }

        /// <summary>
        /// The cast throws InvalidCastException when DataContext is non-null and not an
        /// IOperationInfo, and the Contains call needs DragDropData to be non-null. A null
        /// DataContext simply fails to match.
        /// </summary>
        private bool CanExecuteDragProcess()
        {
            //調整モード時は、ドラッグ処理を実行しない（是非はおいといて・・）

            //調整時や、リストが空の場合は、ドラッグ処理不実行

            if (IsTrimmingMode || !DragDropData.Contains((IOperationInfo)AssociatedObject.DataContext))
            {
                return false;
            }

            return true;

        }

        #endregion

        #region AssociatedObject_MouseMove

        /// <summary>
        /// Handles only moves with the left button held after a drag has started.
        /// </summary>
        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)

        {
            // NOTE:実行条件に合致した場合のみ、ドラッグ時の応答メソッドを呼ぶ

            if (IsTrimmingMode || e.LeftButton != MouseButtonState.Pressed || !IsDragProcessing)
                return;

            // NOTE:ドラッグ中のマウス挙動メソッド
            this.OnMouseDrag(e);
            // NOTE:ドラッグゴーストの移動
            this.UpdateDragGhost(e);

            // Target tracking runs only when a DropTargets collection is bound.
            if (this.DropTargets != null)
            {
                //ドラッグ対象がドロップ可能なものの上にいる

                List<FrameworkElement> dropTarget = GetDropTarget(this.ScrollViewer, e, false);

                // Passing false keeps the ghost canvas for later moves. A pointer that has not
                // left orgPos yields null, so a plain click reports no targets.
                var targetList = IsMoved(orgPos, e.GetPosition(AssociatedObject))	
                                 && dropTarget != null	
                                     ? dropTarget.Select(c => c.DataContext).ToList()	
                                     : null;	
                // Cleared before refilling so the collection shows only the current overlap;
                // observers see a Clear followed by one Add per target.
                DropTargets.Clear();	
                // Leaves DropTargets empty when the pointer is still at its start point.
                if (targetList == null) return;	
                targetList.ForEach(dc =>	
                {	
                    DropTargets.Add(dc);	
                });

            }
        }

        #endregion

        #region AssociatedObject_MouseUp

        /// <summary>
        /// マウスの左ボタンが開放されたときに実行されます。
        /// </summary>
        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // NOTE:実行条件に合致した場合のみ、ドラッグ部品から解放された際の応答メソッドを呼ぶ
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            if (IsTrimmingMode || dragGhost == null)
            {
                if (!IsTrimmingMode) this.AssociatedObject.ReleaseMouseCapture();
                return;
            }


            // The wait cursor covers the accept handler and the layout wait at the end.
            using (new WaitCursor())
            {
                if (this.DragAcceptDescription != null)
                {
                    //ドラッグ対象がドロップ可能なものの上にいる
                    List<FrameworkElement> acceptTarget = GetDropTarget(this.ScrollViewer, e, true);

                    // Passing true nulls the ghost canvas after this final hit test, so later
                    // calls return empty until a new drag builds another ghost.
                    var dragList = IsMoved(orgPos, e.GetPosition(AssociatedObject))	
                                   && acceptTarget != null	
                                       ? acceptTarget.Select(c => c.DataContext).ToList()	
                                       : null;

                    // NOTE:ドラッグ終了要求イベントを発火

                    DragAcceptEventArgs args = CreateDragAcceptEventArgs(e, dragList);

                    // The final targets are published before the accept notification, so its
                    // handler can read them from DropTargets as well as from the arguments.
                    if (DropTargets != null)
                    {
                        DropTargets.Clear();
                        dragList?.ForEach(dc =>
                        {
                            DropTargets.Add(dc);
                        });
                    }

                    // The sender passed is this behavior, not the element the mouse went up on.
                    this.DragAcceptDescription.OnDragAccept(this, args);
                }

                // NOTE:ドラッグゴーストを削除
                this.HideDragGhost();

                // Runs even when DragAcceptDescription is null, so no stale targets outlive the
                // drop.
                DropTargets?.Clear();

                this.IsDragProcessing = false;

                // Stops the release from bubbling to ancestors once a drop was processed.
                e.Handled = true;

                dragItem = null;

                // Releasing capture raises LostMouseCapture, which repeats the hide and reset;
                // both steps do nothing the second time.
                this.AssociatedObject.ReleaseMouseCapture();

                WindowUtility.WaitForUpdateLayout();

            }
        }

        #endregion

        #region AssociatedObject_LostMouseCapture

        /// <summary>
        /// マウスキャプチャを失ったときに実行されます。
        /// </summary>
        private void AssociatedObject_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // HideDragGhost returns at once when no ghost exists, so a second call after a normal
            // release is harmless.
            HideDragGhost();
            IsDragProcessing = false;
        }

        #endregion

        #region GetDropTarget

        /// <summary>
        /// ドロップ対象のリストを返す
        /// ドラッグ部品から解放された際のリストは、このメソッドを呼出時に破棄する。
        /// ドラッグ操作時は、即時破棄しない。
        /// </summary>
        protected virtual List<FrameworkElement> GetDropTarget(UIElement axisBaseElement, MouseEventArgs e, bool clearVisualSourceCanvas = true)
        {
            // Always returns a list, never null, so callers get an empty list when nothing
            // overlaps.
            var dropTarget = new List<FrameworkElement>();

            //ドラッグ対象がない、
            if (visualSourceCanvas == null || visualSourceCanvas.Children.Count != DragDropData.Count || dragGhost == null)
            {
                // Returns empty when the canvas was already consumed by an earlier clearing call,
                // when no ghost exists, or when some selected item produced no rectangle, so the
                // child count differs from DragDropData.
                return dropTarget;
            }

            //ドラッグゴーストの四隅の位置
            var dragGhostPoints = dragGhost.TranslatePoint(new Point(0, 0), axisBaseElement);
            var dragGhostPointe = dragGhost.TranslatePoint(new Point(dragGhost.ActualWidth, dragGhost.ActualHeight),
                axisBaseElement);
            var dragGhostRect = new Rect(dragGhostPoints, dragGhostPointe);

            //欠け判定
            foreach (var droppableElementItem in this.DroppableElementDic)
            {
                // Every ghost rectangle is tested against every droppable area. An area overlapped
                // by several rectangles is added once per rectangle, so the result can hold
                // duplicates.
                foreach (FrameworkElement item in visualSourceCanvas.Children)
                {
                    //ドロップ対象（Canvasは、大きさが０～１な気がするので）
                    var dragTargetPoints = droppableElementItem.Value.TranslatePoint(new Point(0, 0), axisBaseElement);
                    var dragTargetPointe = droppableElementItem.Value.TranslatePoint(
                        new Point(
                            droppableElementItem.Value.ActualWidth,
                            droppableElementItem.Value.ActualHeight
                        ), axisBaseElement
                    );
                    var dragTargetRect = new Rect(dragTargetPoints, dragTargetPointe);

                    //ドラッグゴーストの位置
                    var left = Canvas.GetLeft(item);
                    var top = Canvas.GetTop(item);
                    // Canvas coordinates are scaled into ghost space. For example, Left 80 and Top
                    // 20 at rate 0.5 become (40, 10).
                    var dst = new Point(left * ViewScalingRate, top * ViewScalingRate);
                    var border = new Vector(item.Width * ViewScalingRate, item.Height * ViewScalingRate);
                    var follower = dst + border;
                    var rect = new Rect(dst, follower);

                    //ドラッグ対象がドロップ可能なものの内にいる
                    var topLeft = dragGhost.TranslatePoint(rect.TopLeft, axisBaseElement);
                    var bottomRight = dragGhost.TranslatePoint(rect.BottomRight, axisBaseElement);
                    var customRect = new Rect(topLeft, bottomRight);

                    // The page view model decides overlap from both rectangles and the pointer
                    // position. Any other DataContext type means no area is ever added.
                    if (RootElement.DataContext is EditPageViewModelBase context &&
                        context.IsIntersect(dragTargetRect, customRect, e.GetPosition(axisBaseElement)))
                    {
                        dropTarget.Add(droppableElementItem.Value);
                    }
                }
            }

            // Only the release path clears the canvas; move-time calls keep it for the next move.
            if (clearVisualSourceCanvas) visualSourceCanvas = null;

            return dropTarget;
        }

        #endregion

        #region ShowDragGhost

        /// <summary>
        /// ドラッグゴーストを表示します
        /// </summary>
        protected void ShowDragGhost(MouseEventArgs e)
        {
            // Removes any existing ghost first, so at most one adorner is in the layer.
            this.HideDragGhost();

            this.dragGhost = this.CreateGhost();

            // GetAdornerLayer returns null when AdornerGrid has no adorner layer above it, and the
            // Add call below would then throw.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.AdornerGrid);

            layer.Add(this.dragGhost);

            // Places the new ghost at the pointer without waiting for the next move.
            this.UpdateDragGhost(e);
        }

        #endregion

        #region HideDragGhost

        /// <summary>
        /// ドラッグゴーストを非表示にします
        /// </summary>
        private void HideDragGhost()
        {
            // Returning early makes repeated calls on release and lost capture safe.
            if (this.dragGhost == null) return;
            
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.AdornerGrid);

            layer.Remove(dragGhost);

            // Nulling the field also makes MouseUp ignore later releases until a new ghost exists.
            dragGhost = null;
        }

        #endregion

        #region UpdateDragGhost

        /// <summary>
        /// ドラッグゴーストの位置を更新します。
        /// </summary>
        protected virtual void UpdateDragGhost(MouseEventArgs e)
        {
            // With no active window, for example while the application is in the background, the
            // ghost stays where it was.
            Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            if (this.dragGhost == null
                || this.dragItem is Visual == false || window == null || this.RootElement == null
               )
                return;

            //ドロップ基準Grid(AdornerGrid)からみたマウスの位置
            var offset = GetMouseOffset(e, AdornerGrid);

            //ドラッグゴーストの調整するX,Y位置
            double left = DragGhost.CalcLeftOffset(offset.X);
            // DragAdorner turns the pointer offset inside AdornerGrid into the ghost's placement
            // values.
            double top = DragGhost.CalcTopOffset(offset.Y);

            //ドラッグゴーストの位置調整の為パラメータに格納
            dragGhost.SetLeftOffset(left);
            dragGhost.SetTopOffset(top);

            // Makes the adorner layer lay out and render the ghost at its new offsets.
            dragGhost.UpdateAdornerLayout();
        }

        #endregion

        #region GetMouseOffset

        /// <summary>
        /// baseとして渡された部品に相対的なマウスカーソルの位置を返します
        /// </summary>
        protected Point GetMouseOffset(MouseEventArgs e, UIElement baseElem)
        {
            // Both points are taken in active-window coordinates and subtracted. For example, a
            // pointer at (300, 200) with the base element's origin at (50, 80) gives (250, 120).
            Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            var currentPos = e.GetPosition(window);
            var baseAxis = baseElem.TranslatePoint(new Point(0, 0), window);
            var axisPosX = currentPos.X - baseAxis.X;
            var axisPosY = currentPos.Y - baseAxis.Y;
            return new Point(axisPosX, axisPosY);
        }

        #endregion

        #region CreateGhost

        /// <summary>
        /// ゴーストを作成する
        /// </summary>
        protected virtual DragAdorner CreateGhost()
        {
            //選択している部品スキャンして、XY方向最大値設定

            var selectedItemCanvasList = CreateSelectedItemCanvasList();

            // The bounds come from the item models, not the UI. Min and Max throw
            // InvalidOperationException when no selected item has an entry in AdornerElementDic.
            var adornerLeft = selectedItemCanvasList.Min(canvas => ((IOperationInfo)canvas.DataContext).Left);
            var adornerTop = selectedItemCanvasList.Min(canvas => ((IOperationInfo)canvas.DataContext).Top);
            var adornerRight = selectedItemCanvasList.Max(canvas => ((IOperationInfo)canvas.DataContext).Points[PointDefine.RIGHT_BOTTOM_INDEX].X);
            var adornerBottom = selectedItemCanvasList.Max(canvas => ((IOperationInfo)canvas.DataContext).Points[PointDefine.RIGHT_BOTTOM_INDEX].Y);

            // For example, items spanning x 100–150 and 180–260 with y 40–90 give a size of 160 by
            // 50.
            var adornerSize = new Size(adornerRight - adornerLeft, adornerBottom - adornerTop);

            // Each edge element is the first one whose corner coordinate exactly equals the bound.
            // GetApparentSize needs all four to be found.
            var leftEdgeObj = selectedItemCanvasList
                .Where(ii => ((IOperationInfo)ii.DataContext).Points[PointDefine.LEFT_TOP_INDEX].X == adornerLeft)
                .FirstOrDefault();
            var rightEdgeObj = selectedItemCanvasList.Where(ii =>
                    ((IOperationInfo)ii.DataContext).Points[PointDefine.RIGHT_BOTTOM_INDEX].X == adornerRight)
                .FirstOrDefault();
            var topEdgeObj = selectedItemCanvasList
                .Where(ii => ((IOperationInfo)ii.DataContext).Points[PointDefine.LEFT_TOP_INDEX].Y == adornerTop)
                .FirstOrDefault();
            var bottomEdgeObj = selectedItemCanvasList.Where(ii =>
                    ((IOperationInfo)ii.DataContext).Points[PointDefine.RIGHT_BOTTOM_INDEX].Y == adornerBottom)
                .FirstOrDefault();

            //ドラッグ開始部品のゴースト左上からのずれ

            var offsetVector = new Vector(
                ((IOperationInfo)this.AssociatedObject.DataContext).Left - adornerLeft,
                ((IOperationInfo)this.AssociatedObject.DataContext).Top - adornerTop);

            // Stored for GetDropTarget, which hit-tests each of its children.
            this.VisualSourceCanvas = CreateAdornerCanvas(selectedItemCanvasList, adornerSize);

            var apparentSize = GetApparentSize(leftEdgeObj, topEdgeObj, rightEdgeObj, bottomEdgeObj);
            // Moves the start point by the dragged item's offset from the selection's top-left.
            // For example, orgPos (10, 5) for an item at Left 200, Top 60 in a selection starting
            // at (120, 40) gives (90, 25).
            var neomousepoint = orgPos + offsetVector;
            return new DragAdorner(this.AdornerGrid, VisualSourceCanvas, 0.5, neomousepoint, apparentSize, IsViewRotate);
        }

        #endregion

        #region CreateAdornerCanvas

        /// <summary>
        /// 渡されたCanvasのリストからドロップ基準描画Grid基準のCanvasリストを作成します。
        /// </summary>
        protected virtual Canvas CreateAdornerCanvas(List<FrameworkElement> selectedItemCanvasList, Size canvasSize)
        {
            // Sized to the selection bounds, so rectangles shifted to the origin fit inside it.
            var canvas = new Canvas()
            {
                Width = canvasSize.Width,
                Height = canvasSize.Height
            };

            //非表示中を考慮しGridの左上に持ってくる

            //選択中部品で、最も左にあるものがGridのx=0となるようしメモリをずらす
            double? adjustX = selectedItemCanvasList.Min(itemCanvas => (itemCanvas.DataContext as IOperationInfo)?.Left);
            // Min over nullable values ignores nulls. The result is null only when no element has
            // an IOperationInfo DataContext, and then the shift becomes 0.
            double? adjustY = selectedItemCanvasList.Min(itemCanvas => (itemCanvas.DataContext as IOperationInfo)?.Top);

            //ドラッグ対象での左上がマイナスにあると、ゴーストが作成されない為、
            adjustX = adjustX == null ? 0d : adjustX;
            adjustY = adjustY == null ? 0d : adjustY;


            //選択している部品スキャンして、ドロップ基準になるGridへの投影用Canvasを作成
            foreach (FrameworkElement itemCanvas in selectedItemCanvasList)
            {
                // Elements without an IOperationInfo get no rectangle. That lowers the child
                // count, which makes GetDropTarget return an empty list.
                if (itemCanvas.DataContext is IOperationInfo)
                {
                    var item = (IOperationInfo)itemCanvas.DataContext;
                    // Each item gets its own brush of the ghost color at 0.6 opacity.
                    var ghost = new SolidColorBrush()
                    {
                        Opacity = 0.6,
                        Color = GHOST_COLOR
                    };

                    //Canvasを投影用

                    var tmpVisual = new Rectangle();

                    //演算するのもどうかと思うので、都度算出

                    tmpVisual.Width = item.Points[PointDefine.RIGHT_TOP_INDEX].X -
                                      item.Points[PointDefine.LEFT_TOP_INDEX].X;
                    // Width and height come from corner differences. For example, a left-top at
                    // (120, 40) with a right-top x of 170 and a left-bottom y of 90 gives 50 by
                    // 50.
                    tmpVisual.Height = item.Points[PointDefine.LEFT_BOTTOM_INDEX].Y -
                                       item.Points[PointDefine.LEFT_TOP_INDEX].Y;

                    tmpVisual.Fill = ghost;

                    //先ほどCanvasの左上へ移動させた分だけずらしてやる

                    Canvas.SetLeft(tmpVisual, item.Left - adjustX.Value);
                    // Shifts by the selection's minimum. For example, items at Left 120 and 200
                    // with adjustX 120 are placed at 0 and 80.
                    Canvas.SetTop(tmpVisual, item.Top - adjustY.Value);

                    //ドラッグ基準描画Grid基準のCanvasリストに格納

                    canvas.Children.Add(tmpVisual);
                }
            }

            // The returned canvas is not added to any visual tree here; DragAdorner receives it as
            // the visual source.
            return canvas;
        }

        #endregion

        #region GetApparentSize

        /// <summary>
        /// 見かけ上のゴーストのサイズを返す
        /// </summary>
        /// <param name="leftEdgeObj"></param>
        /// <param name="topEdgeObj"></param>
        /// <param name="rightEdgeObj"></param>
        /// <param name="bottomEdgeObj"></param>
        /// <returns></returns>
        protected virtual Size GetApparentSize(FrameworkElement leftEdgeObj, FrameworkElement topEdgeObj,
            FrameworkElement rightEdgeObj, FrameworkElement bottomEdgeObj)
        {
            // Uses the root element's window as the common base for the size measurement.
            Window window = Window.GetWindow(RootElement);

            // NOTE：現状０，０指定で作成しているため
            //       親要素からの距離の相対的なものを実サイズに上乗せする必要がある（タブが出ない場合は、それほどずれないかも）

            Point lp = leftEdgeObj.TranslatePoint(new Point(0, 0), AssociatedObject);
            Point rp = new Point(rightEdgeObj.ActualWidth, rightEdgeObj.ActualHeight);
            Point rPos = rightEdgeObj.TranslatePoint(rp, AssociatedObject);
            Point tp = topEdgeObj.TranslatePoint(new Point(0, 0), AssociatedObject);
            Point bp = new Point(bottomEdgeObj.ActualWidth, bottomEdgeObj.ActualHeight);
            // The edge corners are first gathered in AssociatedObject coordinates, so the two
            // corners below can combine x from one element with y from another.
            Point bPos = bottomEdgeObj.TranslatePoint(bp, AssociatedObject);

            //Grid基準部品左上
            Point topLeft = AssociatedObject.TranslatePoint(new Point(lp.X, tp.Y), window);
            //Grid基準部品右下
            Point lowerRight = AssociatedObject.TranslatePoint(new Point(rPos.X, bPos.Y), window);

            //そのサイズを返す

            return new Size(Math.Abs(lowerRight.X - topLeft.X), Math.Abs(lowerRight.Y - topLeft.Y));
        }

        #endregion

        #region IsMoved

        /// <summary>
        /// マウスが動かされたかどうかを判定するメソッド
        /// </summary>
        protected bool IsMoved(Point srcPos, Point dstPos)
        {
            // NOTE:マウスカーソルの移動が許容範囲内の場合は、無視する
            //      マウスカーソルは、物理的な制約から小数点以下に座標を返す可能性があり、
            //      誤差を無視する。
            //      ※結果浮動小数点誤差で、位置が同一と判定されない事がある。
            //       　DoubleExtensionsで拡張

            return !(srcPos.X.SafeEquals(dstPos.X, 1e-05) && srcPos.Y.SafeEquals(dstPos.Y, 1e-05));
        }

        #endregion

        #region OnMouseDrag

        /// <summary>
        /// ドラッグ実行時のスクロール指示メソッド
        /// ScrollViewerのオブジェクトをインジェクションしてもらうことにする
        /// </summary>
        private void OnMouseDrag(MouseEventArgs e)
        {
            // With no ScrollViewer bound, dragging never scrolls.
            if (this.ScrollViewer == null) return;

            var currentPos = e.GetPosition(ScrollViewer);
            // Edges at 0 and at the viewer's size mean scrolling starts only once the pointer is
            // outside the viewer, which capture allows. For example, x = -4 lowers the horizontal
            // offset by DragScrollAmount on each move event.
            int edgeX = 0; int edgeY = 0;
            double windowWidth = ScrollViewer.ActualWidth;
            double windowHeight = ScrollViewer.ActualHeight;

            //左にドラッグ
            if (edgeX > currentPos.X)
            {
                // Each step moves a fixed 3 units per move event, so scrolling continues only
                // while the mouse keeps moving past the edge.
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - DragScrollAmount);
            }
            //右にドラッグ
            else if (windowWidth < currentPos.X)
            {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + DragScrollAmount);
            }

            //上にドラッグ
            if (edgeY > currentPos.Y)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset - DragScrollAmount);
            }
            //下にドラッグ
            else if (windowHeight < currentPos.Y)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + DragScrollAmount);
            }
        }

        #endregion

        #region CreateSelectedItemCanvasList

        /// <summary>
        /// 選択している部品のUIリストを返します。
        /// </summary>
        protected virtual List<FrameworkElement> CreateSelectedItemCanvasList()
        {
            // Entries are returned in dictionary enumeration order. A key in DragDropData that has
            // no entry here gets no ghost rectangle.
            return AdornerElementDic
                .Where(aeDic => aeDic.Key is IOperationInfo && DragDropData.Contains(aeDic.Key))
                .Select(aeDic => aeDic.Value).ToList();
        }

        #endregion

        #endregion
    }
}
