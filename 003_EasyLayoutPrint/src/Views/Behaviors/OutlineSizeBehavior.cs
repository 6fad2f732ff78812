/*
 * Keeps an OutlineSizeAdorner beside the canvas of the first selected image or physical page,
 * showing that item's size converted to SizeUnit. A change to either selection collection picks
 * the item and its canvas from PageCanvasDic. That happens either at once or through a
 * DeferredCommandQueue, which waits for a mouse-up or a PageCanvasDic change carrying the matching
 * event-args type. Once an adorner exists, several events each lead to one OnCanvasLayoutUpdated
 * call that refreshes the text and position: property changes on the tracked item, view-property
 * changes, the adorner's first resize and a debounced ScrollViewer resize. Setting PlacementAxis
 * clamps the label into view and writes AdditionalProtrudingWidth, which the next placement reads
 * back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Elp.Common;
using Elp.Pages;
using Elp.Defines;
using Elp.Util;
using EasyLayoutPrint.Views.Adorners;
using EasyLayoutPrint.Views.Controls.EditPage;
using EasyLayoutPrint.Utils;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// マウスドラッグによるサイズ表示アドーナの表示動作を定義します。
    /// </summary>
    public class OutlineSizeBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// ヘッダー情報。表示対象とするImageInfoが切り替わったスロット。
        /// </summary>
        public ObservableCollection<ImageInfo> SelectedImageInfoCollection
        {
            // The default collection comes from the property metadata, so it is one instance
            // shared by every behavior that never sets this property. A change to this property or
            // to SelectedPhysicalPageCollection runs OnSelectedItemsCollectionChanged.
            get => (ObservableCollection<ImageInfo>)GetValue(SelectedImageInfoCollectionProperty);
            set => SetValue(SelectedImageInfoCollectionProperty, value);
        }

        /// <summary>
        /// 現在選択されているページ情報を保持した物理ページコレクション。
        /// </summary>
        public ObservableCollection<PhysicalPage> SelectedPhysicalPageCollection
        {
            get => (ObservableCollection<PhysicalPage>)GetValue(SelectedPhysicalPageCollectionProperty);
            set => SetValue(SelectedPhysicalPageCollectionProperty, value);
        }

        /// <summary>
        /// キーにページ情報、値に描画エリア(Canvas)を保持したディクショナリ。
        /// </summary>
        /// <remarks>
        /// 各種サイズ表示アドーナーのサイズを特定の描画エリアに合わせる際に参照される。
        /// </remarks>
        public ObservableDictionary<object, FrameworkElement> PageCanvasDic
        {
            // Keys are all ImageInfo or all PhysicalPage. DeferredInitAdorner picks its mode from
            // the first key's type, and the selection handlers cast every key to one of those
            // types. Replacing the dictionary moves the TryDeferredCommand subscription to the new
            // one.
            get => (ObservableDictionary<object, FrameworkElement>)GetValue(PageCanvasDicProperty);
            set => SetValue(PageCanvasDicProperty, value);
        }

        /// <summary>
        /// 画像の移動量を表示する際のサイズ単位。
        /// </summary>
        public SizeUnitTypes SizeUnit
        {
            // SizeUnit, ViewScalingRate, IsViewRotate and PreviewOrder all go through
            // OnViewPropertyUpdated. While a canvas is tracked, that asks for one reposition on
            // the next ScrollViewer layout pass.
            get => (SizeUnitTypes)GetValue(SizeUnitProperty);
            set => SetValue(SizeUnitProperty, value);
        }

        /// <summary>
        /// 画像移動前の状態に対するプレビューの拡大率。
        /// </summary>
        public double ViewScalingRate
        {
            // Scales the canvas's ActualWidth and ActualHeight in GetPlacementAxis, and divides
            // the label height plus margin in OnOutlineAdornerMoved.
            get => (double)GetValue(ViewScalingRateProperty);
            set => SetValue(ViewScalingRateProperty, value);
        }

        /// <summary>
        /// プレビューの描画方向。
        /// </summary>
        public bool IsViewRotate
        {
            // When true, the label is centred below the canvas and the protruding width is
            // measured from the first selected image's Left. When false, the label sits left of
            // the canvas, vertically centred. It also enables the wheel handling in
            // ScrollViewer_MouseWheel.
            get => (bool)GetValue(IsViewRotateProperty);
            set => SetValue(IsViewRotateProperty, value);
        }

        /// <summary>
        /// プレビュー上の画像の配置方法。
        /// </summary>
        public PreviewOrderType PreviewOrder
        {
            // Its value isn't read in this class; a change only triggers a reposition through
            // OnViewPropertyUpdated.
            get => (PreviewOrderType)GetValue(PreviewOrderProperty);
            set => SetValue(PreviewOrderProperty, value);
        }

        /// <summary>
        /// スクロールビューワー
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            // Has no change callback. OnAttached subscribes to it directly, so it has to be set
            // before the behavior attaches, and replacing it later leaves the handlers on the old
            // viewer.
            get => (ScrollViewer)GetValue(ScrollViewerProperty);
            set => SetValue(ScrollViewerProperty, value);
        }

        /// <summary>
        /// 画像の飛び出しサイズ量。
        /// </summary>
        public double AdditionalProtrudingWidth
        {
            // Written by OnOutlineAdornerMoved: how far, in canvas units, the label reaches past
            // the left edge, or 0 when it fits. GetPlacementAxis reads it back and shifts the
            // measured canvas area left by this amount, so each placement builds on the previous
            // one until something resets it to 0.
            get => (double)GetValue(AdditionalProtrudingWidthProperty);
            set => SetValue(AdditionalProtrudingWidthProperty, value);
        }

        /// <summary>
        /// 物理ページのサイズ。
        /// </summary>
        public Size PhysicalPageOutlineSize
        {
            // Pixel size shown when a physical page, not an image, is selected;
            // GetRoundedOutlineSize converts it to SizeUnit and rounds it.
            get => (Size)GetValue(PhysicalPageOutlineSizeProperty);
            set => SetValue(PhysicalPageOutlineSizeProperty, value);
        }

        /// <summary>
        /// 左グリッドエリアの横幅。
        /// </summary>
        public double LeftGridAreaWidth
        {
            // Only used in rotated view, as the threshold that the label's computed top position
            // must exceed for AdditionalProtrudingWidth to be 0.
            get => (double)GetValue(LeftGridAreaWidthProperty);
            set => SetValue(LeftGridAreaWidthProperty, value);
        }

        /// <summary>
        /// 断裁なし印刷かどうか
        /// </summary>
        public bool IsBorderless
        {
            // For physical page sizes, selects ToRoundDown when true and ToRoundUp when false in
            // GetRoundedOutlineSize.
            get => (bool)GetValue(IsBorderlessProperty);
            set => SetValue(IsBorderlessProperty, value);
        }

        /// <summary>
        /// 描画エリアのタイマー。
        /// </summary>
        private static DispatcherTimer timer;
        /// <summary>
        /// タイマー処理を行う間隔。
        /// </summary>
        private readonly int timerInterval = 300;
        /// <summary>
        /// 除算する際の値。
        /// </summary>
        private readonly double halfDivisor = 2;
        /// <summary>
        /// アウトラインの間隔。
        /// </summary>
        private readonly double outlineMargn = 4;
        /// <summary>
        /// 配置軸。
        /// </summary>
        private Point placementAxis;

        /// <summary>
        /// 配置軸。
        /// </summary>
        private Point PlacementAxis
        {
            get => placementAxis;
            set
            {
                // The setter always calls OnOutlineAdornerMoved. That method may replace
                // placementAxis through the field, not this property, so the clamp doesn't
                // recurse; callers read PlacementAxis again afterwards to get the clamped value.
                placementAxis = value;
                OnOutlineAdornerMoved();
            }
        }

        /// <summary>
        /// Elp描画エリア。
        /// </summary>
        private FrameworkElement canvas;
        /// <summary>
        /// このBehaviorに関連付けがされた画像情報。
        /// </summary>
        private ImageInfo imageInfo;
        /// <summary>
        /// このBehaviorに関連付けがされた物理ページ。
        /// </summary>
        private PhysicalPage physicalPage;
        /// <summary>
        /// アウトラインのアドーナ。
        /// </summary>
        private OutlineSizeAdorner outlineAdorner;
        /// <summary>
        /// アドーナをセットするレイヤー。
        /// </summary>
        private AdornerLayer layer;

        /// <summary>
        /// 選択状態が変更されたら、ゼロ以下にならないようAdditionalProtrudingWidthを変更するためのフラグ
        /// </summary>
        private bool isDeleteExecute;
        /// <summary>
        /// 遅延実行キュー
        /// </summary>
        DeferredCommandQueue deferredCmdQueue = new DeferredCommandQueue(8);

        /// <summary>
        /// Eventが発生する状態をセットする時間の遅延を想定したIDeferredCommandクラスです。
        /// </summary>
        class AdornerUpdateDeferred : IDeferredCommand
        {
            private Action deferredFunc;
            private bool isDone;
            private Type eventArgsType;

            /// <summary>
            /// func runs when a notification with exactly eventArgsType arrives. The image handler
            /// uses MouseButtonEventArgs for a selection made during a drag, and the triggering
            /// event's own args type otherwise.
            /// </summary>
            public AdornerUpdateDeferred(Action func, Type eventArgsType)
            {
                this.deferredFunc = func;
                this.eventArgsType = eventArgsType;
            }

            #region IDeferredCommand

            /// <summary>
            /// No key: the command is found by its event args type only.
            /// </summary>
            public object Key => null;

            public bool NotifyConditionChanged(object o)
            {
                // Compares exact runtime types, so a derived args type doesn't match. Example: a
                // command registered with typeof(MouseButtonEventArgs) runs on a PreviewMouseUp
                // passed through TryDeferredCommand. A later matching notification runs the action
                // again; isDone only records that it has run at least once.
                if (o.GetType() == eventArgsType)
                {
                    this.deferredFunc();
                    isDone = true;
                }

                return isDone;
            }

            /// <summary>
            /// Always false: no object ever matches this command through IsMatch.
            /// </summary>
            public bool IsMatch(object o) => false;

            public bool IsDone() => isDone;

            #endregion
        }

        #region DependencyProperty

        /// <summary>
        /// ヘッダー情報。表示対象とするImageInfoが切り替わったスロット。
        /// </summary>
        public static readonly DependencyProperty SelectedImageInfoCollectionProperty
            = DependencyProperty.Register("SelectedImageInfoCollection", typeof(ObservableCollection<ImageInfo>), typeof(OutlineSizeBehavior),
            new FrameworkPropertyMetadata(new ObservableCollection<ImageInfo>(), OnSelectedItemsCollectionChanged));

        /// <summary>
        /// 現在選択されているページ情報を保持した物理ページコレクション。
        /// </summary>
        public static readonly DependencyProperty SelectedPhysicalPageCollectionProperty
            = DependencyProperty.Register("SelectedPhysicalPageCollection", typeof(ObservableCollection<PhysicalPage>), typeof(OutlineSizeBehavior),
            new PropertyMetadata(new ObservableCollection<PhysicalPage>(), OnSelectedItemsCollectionChanged));

        /// <summary>
        /// キーにページ情報、値に描画エリア(Canvas)を保持したディクショナリ。
        /// </summary>
        public static readonly DependencyProperty PageCanvasDicProperty
            = DependencyProperty.Register("PageCanvasDic", typeof(ObservableDictionary<object, FrameworkElement>), typeof(OutlineSizeBehavior),
            new PropertyMetadata(null, OnPageCanvasDicPropertyChanged));

        /// <summary>
        /// 画像の移動量を表示する際のサイズ単位。
        /// </summary>
        public static readonly DependencyProperty SizeUnitProperty
            = DependencyProperty.Register("SizeUnit", typeof(SizeUnitTypes), typeof(OutlineSizeBehavior),
            new PropertyMetadata(SizeUnitTypes.Millimeter, OnViewPropertyUpdated));

        /// <summary>
        /// 画像移動前の状態に対するプレビューの拡大率。
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty
            = DependencyProperty.Register("ViewScalingRate", typeof(double), typeof(OutlineSizeBehavior),
            new PropertyMetadata(1d, OnViewPropertyUpdated));

        /// <summary>
        /// プレビューの描画方向。
        /// </summary>
        public static readonly DependencyProperty IsViewRotateProperty
            = DependencyProperty.Register("IsViewRotate", typeof(bool), typeof(OutlineSizeBehavior),
            new PropertyMetadata(false, OnViewPropertyUpdated));

        /// <summary>
        /// プレビュー上の画像の配置方法。
        /// </summary>
        public static readonly DependencyProperty PreviewOrderProperty
            = DependencyProperty.Register("PreviewOrder", typeof(PreviewOrderType), typeof(OutlineSizeBehavior),
            new PropertyMetadata(PreviewOrderType.RightDown, OnViewPropertyUpdated));

        /// <summary>
        /// スクロールビューワー
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty
            = DependencyProperty.Register("ScrollViewer", typeof(ScrollViewer), typeof(OutlineSizeBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// 画像の飛び出しサイズ量。
        /// </summary>
        public static readonly DependencyProperty AdditionalProtrudingWidthProperty
            = DependencyProperty.Register("AdditionalProtrudingWidth", typeof(double), typeof(OutlineSizeBehavior),
            new PropertyMetadata(0d));

        /// <summary>
        /// 物理ページのサイズ。
        /// </summary>
        public static readonly DependencyProperty PhysicalPageOutlineSizeProperty
            = DependencyProperty.Register("PhysicalPageOutlineSize", typeof(Size), typeof(OutlineSizeBehavior),
            new PropertyMetadata(new Size()));

        /// <summary>
        /// 左グリッドエリアの横幅。
        /// </summary>
        public static readonly DependencyProperty LeftGridAreaWidthProperty
            = DependencyProperty.Register("LeftGridAreaWidth", typeof(double), typeof(OutlineSizeBehavior),
            new PropertyMetadata(0d));

        /// <summary>
        /// 断裁なし印刷かどうか
        /// </summary>
        public static readonly DependencyProperty IsBorderlessProperty
            = DependencyProperty.Register("IsBorderless", typeof(bool), typeof(OutlineSizeBehavior),
            new PropertyMetadata(false));

        #endregion

        #region Event Callback

        /// <summary>
        /// 選択コレクションが変更された場合のコールバック。
        /// </summary>
        private static void OnSelectedItemsCollectionChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d?.AsCast<OutlineSizeBehavior>();
            if (owner != null)
            {
                // Whichever of the two properties changed, the handlers leave the replaced
                // collection and are attached once to both current collections.
                if (e.OldValue is ObservableCollection<ImageInfo> oldImages)
                {
                    oldImages.CollectionChanged -= owner.OnSelectedImageinfoChanged;
                }

                if (e.OldValue is ObservableCollection<PhysicalPage> oldPages)
                {
                    oldPages.CollectionChanged -= owner.OnSelectedPhysicalPageChanged;
                }

                if (owner.SelectedImageInfoCollection != null)
                {
                    owner.SelectedImageInfoCollection.CollectionChanged -= owner.OnSelectedImageinfoChanged;
                    owner.SelectedImageInfoCollection.CollectionChanged += owner.OnSelectedImageinfoChanged;
                }

                if (owner.SelectedPhysicalPageCollection != null)
                {
                    owner.SelectedPhysicalPageCollection.CollectionChanged -= owner.OnSelectedPhysicalPageChanged;
                    owner.SelectedPhysicalPageCollection.CollectionChanged += owner.OnSelectedPhysicalPageChanged;
                }
            }
        }

        /// <summary>
        /// 調整プレビューに関するプロパティが更新された際のコールバック。
        /// </summary>
        private static void OnViewPropertyUpdated(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is OutlineSizeBehavior)
            {
                var view = (OutlineSizeBehavior)d;
                // Only while a canvas is tracked. OnCanvasLayoutUpdated removes this handler after
                // it has run with an adorner present, so one property change yields one reposition
                // after the next layout pass.
                if (view.canvas != null && view.ScrollViewer != null)
                {
                    view.ScrollViewer.LayoutUpdated += view.OnCanvasLayoutUpdated;
                }
            }
        }

        /// <summary>
        /// PageCanvasDicPropertyが変更された際のイベントコールバック
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPageCanvasDicPropertyChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d?.AsCast<OutlineSizeBehavior>();

            if (owner != null)
            {
                ObservableDictionary<object, FrameworkElement> oldValue = e.OldValue as ObservableDictionary<object, FrameworkElement>;
                // The dictionary's CollectionChanged feeds TryDeferredCommand, which is how
                // deferred initialisation waits for a canvas to be registered. Unhooking the old
                // dictionary stops it from driving this behavior.
                if (oldValue != null)
                {
                    oldValue.CollectionChanged -= owner.TryDeferredCommand;
                }

                ObservableDictionary<object, FrameworkElement> newValue = e.NewValue as ObservableDictionary<object, FrameworkElement>;
                if (newValue != null)
                {
                    newValue.CollectionChanged += owner.TryDeferredCommand;
                }
            }
        }

        #endregion

        /// <summary>
        ///  アタッチされた際の処理。
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // A resize hides the label and debounces a reposition through the timer. Wheel events
            // may be swallowed in rotated view, and unloading runs the same cleanup as detaching.
            ScrollViewer.SizeChanged += ScrollViewer_SizeChanged;
            ScrollViewer.Unloaded += ScrollViewer_Unloaded;
            ScrollViewer.PreviewMouseWheel += this.ScrollViewer_MouseWheel;
        }

        private void ScrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs the detach cleanup when the viewer leaves the tree, so the handlers and the
            // adorner are released then.
            this.OnDetaching();
        }

        /// <summary>
        /// デタッチされた際の処理。
        /// </summary>
        protected override void OnDetaching()
        {
            // Removing a handler that was never added does nothing for these events, so this works
            // whichever of the mouse-up handlers are currently attached.
            this.AssociatedObject.PreviewMouseUp -= this.TryDeferredCommand;
            this.AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
            this.AssociatedObject.PreviewMouseUp -= this.MultiSelectedDeleteProtrudingWidth;
            timer.Tick -= this.OnIntervalElapsed;
            if (this.ScrollViewer != null)
            {
                this.ScrollViewer.SizeChanged -= ScrollViewer_SizeChanged;
                this.ScrollViewer.Unloaded -= ScrollViewer_Unloaded;
                this.ScrollViewer.PreviewMouseWheel -= this.ScrollViewer_MouseWheel;
            }

            if (this.imageInfo != null)
            {
                this.imageInfo.PropertyChanged -= OnPageElementChanged;
            }

            if (this.physicalPage != null)
            {
                this.physicalPage.PropertyChanged -= OnPageElementChanged;
            }

            if (this.canvas != null)
            {
                this.canvas.LayoutUpdated -= this.OnCanvasLayoutUpdated;
            }

            if (this.outlineAdorner != null)
            {
                this.outlineAdorner.SizeChanged -= OutlineAdorner_SizeChanged;
            }

            if (this.SelectedImageInfoCollection != null)
            {
                this.SelectedImageInfoCollection.CollectionChanged -= OnSelectedImageinfoChanged;
            }

            if (this.SelectedPhysicalPageCollection != null)
            {
                this.SelectedPhysicalPageCollection.CollectionChanged -= OnSelectedPhysicalPageChanged;
            }

            // Removes the adorner and, if one was shown, resets AdditionalProtrudingWidth to 0.
            this.DeleteOutLine(true);
            base.OnDetaching();
        }

        /// <summary>
        /// 遅延実行キューに条件の変化を通知します。
        /// </summary>
        private void TryDeferredCommand(object sender, EventArgs e)
        {
            // PageCanvas描画が終わる前にコールすると例外になるので待つ。
            if (this.SelectedImageInfoCollection != null
                && this.SelectedImageInfoCollection.Any())
            {
                // 選択時に１回目のセットで送られてくるのがImageInfo、２回目で送られてくるのがPhysicalPage
                // PhysicalPageの場合がDictionaryに登録しきれないと落ちるので回避。
                if (this.PageCanvasDic[this.SelectedImageInfoCollection.FirstOrDefault()] == null)
                {
                    // While the first selected item's entry is still null, the notification is
                    // dropped, not queued. A later event has to come through here again before
                    // pending commands can run.
                    return;
                }
            }
            else if (this.SelectedPhysicalPageCollection != null
                && this.SelectedPhysicalPageCollection.Any()
                && this.PageCanvasDic[this.SelectedPhysicalPageCollection.FirstOrDefault()] == null)
            {
                // Image selection is checked first; the physical page check applies only when no
                // image is selected.
                return;
            }

            // HACK 例外対策
            // CollectionChangedイベントがほぼ同時に複数渡された場合に、this.PageCanvasDic.Add()が
            // 何故か複数回呼ばれてしまい、「Dictionary has same key.」の例外が起きることがある！
            // そのため、例外回避のための一時的な対症療法だが、ディファードコマンドを追加。CanvasLayoutUpdate時にも同様に遅延させる

            // マウスボタンを押したらDeferredを追加する
            // しかし、DataGridで項目を選択した時はOutlineSizeBehaviorも動いてしまうため、Deferredキューに要素が溜まりまくってしまう
            // キューに対する追加のみマウスイベント絡みにして対策している。

            this.deferredCmdQueue.Notify(e);
        }


        /// <summary>
        /// ImageInfoのまとめである、SelectedImageInfoCollection変更時のハンドラです。
        /// </summary>
        private void OnSelectedImageinfoChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Exactly one image selected means show its label. Any other count, including 0, falls
            // through to the removal logic below.
            if (this.SelectedImageInfoCollection.Count == 1)
            {
                // マウスボタン押下時でのコレクション変更
                // マウスボタンを押したらアップでアドーナを設定
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    // ドラッグ後にマウスを離したタイミングでテンプレートを起動して表示（キャンセルされる可能性もある）
                    this.AssociatedObject.PreviewMouseUp -= this.TryDeferredCommand;
                    this.AssociatedObject.PreviewMouseUp += this.TryDeferredCommand;
                    // Added on every single-item selection made with the button down.
                    // MultiSelectedDeleteProtrudingWidth removes itself only once the selection
                    // has grown past one item by mouse-up.
                    this.AssociatedObject.PreviewMouseUp -= this.MultiSelectedDeleteProtrudingWidth;
                    this.AssociatedObject.PreviewMouseUp += this.MultiSelectedDeleteProtrudingWidth;

                    // Bound to MouseButtonEventArgs, so it runs on the PreviewMouseUp passed
                    // through TryDeferredCommand, placing the label after the drag ends.
                    var act = new AdornerUpdateDeferred(this.DeferredInitAdorner, typeof(MouseButtonEventArgs));
                    deferredCmdQueue.Register(act);

                    return;
                }

                // マウスボタン押下なし時でのコレクション変更
                // マウスボタンを押していないがアドーナをセットしたい
                if (this.PageCanvasDic != null && !this.PageCanvasDic.Any())
                {
                    //ディファードコマンドに送信引数も記憶させる．
                    var act = new AdornerUpdateDeferred(this.DeferredInitAdorner, e.GetType());
                    deferredCmdQueue.Register(act);
                }
                else
                {
                    this.DeferredInitAdorner();
                }

                return;
            }

            // コレクションに項目削除のある複数選択変更の場合
            // 複数選択時は選択が外れた項目のImageInfoから検索してそのImageInfoが乗ってたPageCanvasを取得し、
            // そのPageCanvasを構成するWindowのマウスポインタ位置と見比べて、一致したらアドーナ生成
            {
                // Compares the mouse position against each registered canvas's bounds in
                // MainWindow coordinates. The query is lazy and is only evaluated by the Any()
                // call below.
                var wnd = Application.Current.MainWindow;
                Point mousePosOnWnd = Mouse.GetPosition(wnd);

                var dragAreas = this.PageCanvasDic.Values.Where(element =>
                {
                    Point startDragPos = element.TranslatePoint(new Point(0, 0), wnd);
                    Point endDragPos = element.TranslatePoint(new Point(element.ActualWidth, element.ActualHeight), wnd);
                    Rect dragArea = new Rect(startDragPos, endDragPos);
                    return dragArea.Contains(mousePosOnWnd);
                });

                // この時点ではPageCanvasDicに新しく登録しているやつはなく、解除するやつが残っている
                this.PageCanvasDic.Keys.Cast<ImageInfo>().ToList().ForEach(ii => ii.PropertyChanged -= OnPageElementChanged);

                // Discards pending initialisations queued for the previous single selection.
                this.deferredCmdQueue.Clear();

                // 移動開始のタイミングではSelectedImageInfoCollectionが1個も無い場合があるけどこれはクリックにつき、かつシングル選択され直すやつ
                if (this.SelectedImageInfoCollection.Count == 0)
                {
                    // The width is reset only when the pointer is over no registered canvas.
                    // isDeleteExecute then lets a later multi-selection whose count matches
                    // PageCanvasDic reset it too, unless MultiSelectedDeleteProtrudingWidth clears
                    // the flag first on mouse-up.
                    this.DeleteOutLine(dragAreas == null || !dragAreas.Any());
                    isDeleteExecute = true;
                    return;
                }
            }

            // Example: after a clear sets isDeleteExecute, selecting two images that both have
            // registered canvases makes the counts equal (2 and 2). The width then goes to 0 and
            // the flag is cleared.
            if (this.SelectedImageInfoCollection.Count == this.PageCanvasDic.Count)
            {
                if (this.isDeleteExecute)
                {
                    this.AdditionalProtrudingWidth = 0;
                }

                this.DeleteOutLine(false);
                this.isDeleteExecute = false;
                return;
            }

            // Counts differ: remove the label but keep the current protruding width.
            this.DeleteOutLine(false);
        }

        /// <summary>
        /// PhysicalPageのまとめである、SelectedPhysicalPageCollection変更時のハンドラです。
        /// </summary>
        private void OnSelectedPhysicalPageChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.SelectedPhysicalPageCollection.Count == 1)
            {
                // ヘッダーの見開き切替のため、Keyを検索して一致するものがあったら、ディファードなしで直実行
                if (this.PageCanvasDic.Where(kvp => kvp.Key.Equals(this.SelectedPhysicalPageCollection.First())).Any())
                {
                    this.DeferredInitAdorner();
                }
                // ページを増やしていくタイミングでマウスボタン押下の問題
                // ページのeventarg保持との整合性がとれない
                else
                {
                    //ディファードコマンドに送信引数も記憶させる．
                    var act = new AdornerUpdateDeferred(this.DeferredInitAdorner, e.GetType());
                    deferredCmdQueue.Register(act);
                }

                return;
            }

            // Zero or several pages selected: unhook every PhysicalPage key and remove the label,
            // resetting the width.
            this.PageCanvasDic.Keys.Cast<PhysicalPage>().ToList().ForEach(pp => pp.PropertyChanged -= OnPageElementChanged);
            this.DeleteOutLine(true);
        }

        /// <summary>
        /// アドーナからグリッド情報、画像情報を取り除きます。
        /// </summary>
        private void DeleteOutLine(bool doResetAdditionalWidth = true)
        {
            if (this.canvas != null)
            {
                this.canvas.LayoutUpdated -= this.OnCanvasLayoutUpdated;
                this.canvas = null;
            }

            this.canvas = null;
            this.imageInfo = null;
            this.physicalPage = null;

            if (this.layer != null && this.outlineAdorner != null)
            {
                this.layer.Remove(this.outlineAdorner);
                this.outlineAdorner = null;

                // Reset only when an adorner was actually removed; with no label shown, the width
                // stays as it was.
                if (doResetAdditionalWidth)
                {
                    this.AdditionalProtrudingWidth = 0;
                }
            }
        }

        private void MultiSelectedDeleteProtrudingWidth(object sender, EventArgs e)
        {
            //複数選択がされたらProtrudingをリセットする
            if (this.SelectedImageInfoCollection.Count > 1)
            {
                this.AdditionalProtrudingWidth = 0;
                this.AssociatedObject.PreviewMouseUp -= this.MultiSelectedDeleteProtrudingWidth;
            }

            this.isDeleteExecute = false;
        }

        private void DeferredInitAdorner()
        {
            this.AssociatedObject.PreviewMouseUp -= this.TryDeferredCommand;

            // HACK 例外対策
            // CollectionChangedイベントがほぼ同時に複数渡された場合に、this.PageCanvasDic.Add()が
            // 何故か複数回呼ばれてしまい、「Dictionary has same key.」の例外が起きることがある！
            // そのため、例外回避のための一時的な対症療法だが、ディファードコマンドを追加。CanvasLayoutUpdate時にも同様に遅延させる

            if (this.PageCanvasDic is null || !this.PageCanvasDic.Any())
            {
                // Nothing is registered yet, so there is no canvas to attach to and no state
                // changes.
                return;
            }

            Action act = null;
            FrameworkElement newtarget = null;

            // The first key's type decides the mode: ImageInfo keys pair with the first selected
            // image, PhysicalPage keys with the first selected page. Any other key type leaves
            // newtarget null and returns.
            var key = this.PageCanvasDic.First().Key;
            if (key is ImageInfo)
            {
                this.imageInfo = this.SelectedImageInfoCollection.FirstOrDefault();
                newtarget = this.PageCanvasDic[this.imageInfo];
                // The PropertyChanged subscription is wrapped so it only happens after newtarget
                // is known to be non-null.
                act = new Action(() => { this.imageInfo.PropertyChanged += OnPageElementChanged; });

            }
            else if (key is PhysicalPage)
            {
                this.physicalPage = this.SelectedPhysicalPageCollection.FirstOrDefault();
                newtarget = this.PageCanvasDic[this.physicalPage];
                act = new Action(() => { this.physicalPage.PropertyChanged += OnPageElementChanged; });
            }

            if (newtarget == null)
            {
                return;
            }

            // Swaps canvases before subscribing, moving LayoutUpdated off the previous canvas so
            // that canvas can't reposition the label for the new item.
            var oldtarget = this.canvas;
            this.canvas = newtarget;
            if (oldtarget != null)
            {
                oldtarget.LayoutUpdated -= this.OnCanvasLayoutUpdated;
            }
            act?.Invoke();

            // Creates the adorner only if none exists; an existing label is reused and moved by
            // the next layout update.
            this.InitAdorner();
        }
        /// <summary>
        /// Canvasの要素変更をトラップするイベントハンドラ。
        /// </summary>
        private void OnPageElementChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this.canvas == null)
            {
                return;
            }

            // Any property change on the tracked item arms one reposition for the canvas's next
            // layout pass.
            this.canvas.LayoutUpdated += this.OnCanvasLayoutUpdated;
        }

        /// <summary>
        /// Canvasの表示が更新された場合のイベントハンドラです。
        /// </summary>
        private void OnCanvasLayoutUpdated(object sender, EventArgs e)
        {
            // Until InitAdorner has run, the handlers stay subscribed, so the first layout pass
            // after it still repositions.
            if (this.outlineAdorner == null)
            {
                return;
            }

            // One-shot: all three triggers are removed before the work begins, so repeated layout
            // passes don't run this again.
            this.canvas.LayoutUpdated -= this.OnCanvasLayoutUpdated;
            this.ScrollViewer.LayoutUpdated -= this.OnCanvasLayoutUpdated;
            this.AssociatedObject.PreviewMouseUp -= this.AssociatedObject_PreviewMouseUp;

            if (!this.SelectedPhysicalPageCollection.Any() && !this.SelectedImageInfoCollection.Any())
            {
                return;
            }

            this.UpdateOutlineSize();

            // A direct call (null sender) from the timer or the mouse-up handler while the left
            // button is still down only refreshes the size. Placement waits for the next
            // PreviewMouseUp, which calls here again.
            if (this.AssociatedObject == null
                || (Mouse.LeftButton == MouseButtonState.Pressed && sender == null))
            {
                this.AssociatedObject.PreviewMouseUp += this.AssociatedObject_PreviewMouseUp;
                return;
            }

            this.outlineAdorner.ViewSizeUnit = this.SizeUnit;
            // Setting the property runs OnOutlineAdornerMoved, which may clamp X and change
            // AdditionalProtrudingWidth, so Left and Top are read back from the property
            // afterwards.
            this.PlacementAxis = this.GetPlacementAxis();
            this.outlineAdorner.Left = this.PlacementAxis.X;
            this.outlineAdorner.Top = this.PlacementAxis.Y;
        }

        /// <summary>
        /// アドーナの状態を更新します。
        /// </summary>
        private void UpdateOutlineSize()
        {
            // An image selection takes precedence over a page selection.
            if (this.SelectedImageInfoCollection != null && this.SelectedImageInfoCollection.Any())
            {
                var outline = this.imageInfo.GetOutlineSize(null, null);
                this.outlineAdorner.OutlineSize = this.GetRoundedOutlineSize(outline.Width, outline.Height);
            }
            else if (this.SelectedPhysicalPageCollection != null && this.SelectedPhysicalPageCollection.Any())
            {
                // Page size comes from the bound PhysicalPageOutlineSize, not from the page
                // object.
                var width = this.PhysicalPageOutlineSize.Width;
                var height = this.PhysicalPageOutlineSize.Height;

                this.outlineAdorner.OutlineSize = this.GetRoundedOutlineSize(width, height);
            }
        }

        /// <summary>
        /// アドーナを再配置するイベントハンドラ。
        /// </summary>
        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A null sender marks a direct call for the pressed-button check in
            // OnCanvasLayoutUpdated.
            this.OnCanvasLayoutUpdated(null, null);
            this.AssociatedObject.PreviewMouseUp -= this.AssociatedObject_PreviewMouseUp;
        }

        /// <summary>
        /// アドーナのサイズ変更イベントハンドラ。
        /// </summary>
        private void OutlineAdorner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs once, when the new adorner first gets its size, because placement needs its
            // ActualWidth and ActualHeight. The non-null sender skips the pressed-button deferral.
            this.OnCanvasLayoutUpdated(sender, null);
            this.outlineAdorner.SizeChanged -= this.OutlineAdorner_SizeChanged;
        }

        private void ScrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // In rotated view, a downward wheel turn (negative Delta) at the bottom of the scroll
            // range is marked handled unless either Ctrl key is down, so the viewer doesn't
            // receive it.
            if (this.ScrollViewer.VerticalOffset == this.ScrollViewer.ScrollableHeight
                && this.IsViewRotate
                && e.Delta < 0
                && ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) != KeyStates.Down)
                && ((Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) != KeyStates.Down))
            {
                e.Handled = true;
            }
        }

        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Debounce: the timer is static and shared by every instance. Each resize drops the
            // previous timer's handler and stops it, hides the adorner layer and starts a fresh
            // 300 ms timer, so only the last resize of a burst repositions the label.
            if (timer != null)
            {
                timer.Tick -= this.OnIntervalElapsed;
                timer.Stop();
                timer = null;
            }

            if (this.layer != null)
            {
                this.layer.Visibility = System.Windows.Visibility.Hidden;
            }

            timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(this.timerInterval)
            };
            timer.Start();
            timer.Tick += this.OnIntervalElapsed;
        }

        private void OnIntervalElapsed(object sender, EventArgs e)
        {
            // Stops first so the tick runs only once, then repositions with a null sender and
            // shows the layer that the resize hid.
            timer.Stop();
            this.OnCanvasLayoutUpdated(null, null);
            timer.Tick -= this.OnIntervalElapsed;
            if (this.layer != null)
            {
                this.layer.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// アドーナを初期化します。
        /// </summary>
        private void InitAdorner()
        {
            if (this.outlineAdorner == null)
            {
                // Uses the layer above AssociatedObject, the element GetPlacementAxis measures
                // against.
                this.layer = AdornerLayer.GetAdornerLayer(this.AssociatedObject);
                var eol = new OutlineSize();
                this.outlineAdorner = new OutlineSizeAdorner(this.AssociatedObject, eol);
                this.layer.Add(this.outlineAdorner);
                // The first SizeChanged places the label once its actual size is known.
                this.outlineAdorner.SizeChanged += this.OutlineAdorner_SizeChanged;
            }
        }

        /// <summary>
        /// 配置軸の座標を取得します。
        /// </summary>
        private Point GetPlacementAxis()
        {
            var start = new Point();
            var end = new Point();
            var dragArea = new Rect();
            double x = 0;
            double y = 0;

            // Rotated: centre the label horizontally under the canvas. Example: canvas Left 10,
            // Top 20, ActualWidth 200, ActualHeight 300, ViewScalingRate 0.5 and label width 60
            // give x = 10 + 150/2 - 30 = 55 and y = 20 + 100 + 4 = 124. The canvas height supplies
            // the horizontal span and its width the vertical offset.
            if (this.IsViewRotate)
            {
                start = this.canvas.TranslatePoint(new Point(0, 0), this.AssociatedObject);
                end = this.canvas.TranslatePoint(new Point(this.canvas.ActualWidth, this.canvas.ActualHeight), this.AssociatedObject);
                dragArea = new Rect(start, end);

                var r = this.outlineAdorner.ActualWidth / this.halfDivisor;
                var c_rate = this.canvas.ActualHeight * this.ViewScalingRate;
                var c_rate_w = this.canvas.ActualWidth * this.ViewScalingRate;
                x = dragArea.Left + c_rate / this.halfDivisor - r;
                y = dragArea.Top + c_rate_w + this.outlineMargn;
            }
            else
            {
                // Not rotated: the measured area starts AdditionalProtrudingWidth left of the
                // canvas origin, and the label goes outlineMargn (4) further left than its own
                // width, vertically centred. Example: area Left 50, label 80 × 20, canvas
                // ActualHeight 300 and rate 1 give x = 50 - 80 - 4 = -34 and y = Top + 150 - 10.
                // OnOutlineAdornerMoved then handles the negative x.
                start = this.canvas.TranslatePoint(new Point(-this.AdditionalProtrudingWidth, 0), this.AssociatedObject);
                end = this.canvas.TranslatePoint(new Point(this.canvas.ActualWidth - this.AdditionalProtrudingWidth, this.canvas.ActualHeight), this.AssociatedObject);
                dragArea = new Rect(start, end);

                var r = this.outlineAdorner.ActualHeight / this.halfDivisor;
                var c_rate = this.canvas.ActualHeight * this.ViewScalingRate;

                x = dragArea.Left - this.outlineAdorner.ActualWidth - this.outlineMargn;
                y = dragArea.Top + c_rate / this.halfDivisor - r;
            }

            return new Point(x, y);
        }

        private Size GetRoundedOutlineSize(double width, double height)
        {
            // width and height arrive in pixels and are converted to SizeUnit before any rounding.
            var outlineWidth = SizeUnitConvertUtil.ConvertFromPixel(width, this.SizeUnit);
            var outlineHeight = SizeUnitConvertUtil.ConvertFromPixel(height, this.SizeUnit);

            // Rounding depends only on whether a physical page is selected, not on which size was
            // passed in.
            if (this.SelectedPhysicalPageCollection != null && this.SelectedPhysicalPageCollection.Any())
            {
                // Inch values keep 2 decimals and every other unit 1. Each value first passes
                // ToHalfAdjust(5), then ToRoundDown when IsBorderless or ToRoundUp otherwise.
                var decimals = this.SizeUnit == SizeUnitTypes.Inch ? SizeUnitConvertUtil.INCH_DIGIT : SizeUnitConvertUtil.MILLI_DIGIT;

                outlineWidth = outlineWidth.ToHalfAdjust(5);
                outlineHeight = outlineHeight.ToHalfAdjust(5);

                if (this.IsBorderless)
                {
                    outlineWidth = outlineWidth.ToRoundDown(decimals);
                    outlineHeight = outlineHeight.ToRoundDown(decimals);
                }
                else
                {
                    outlineWidth = outlineWidth.ToRoundUp(decimals);
                    outlineHeight = outlineHeight.ToRoundUp(decimals);
                }
            }

            return new Size(outlineWidth, outlineHeight);
        }

        /// <summary>
        /// アドーナが移動した際の処理。
        /// </summary>
        private void OnOutlineAdornerMoved()
        {
            if (this.IsViewRotate)
            {
                // Rotated: top is the first selected image's Left minus the label height plus
                // margin, divided by ViewScalingRate. Example: Left 10, label height 20 and rate
                // 0.5 give top = 10 - 24/0.5 = -38.
                var firstImage = this.SelectedImageInfoCollection.FirstOrDefault();

                if (this.placementAxis.X < 0)
                {
                    // Clamps through the field, not PlacementAxis, so this method isn't
                    // re-entered.
                    this.placementAxis = new Point(this.outlineMargn, this.placementAxis.Y);
                }

                if (firstImage == null)
                {
                    return;
                }

                var top = firstImage.Left - (this.outlineAdorner.ActualHeight + this.outlineMargn) / this.ViewScalingRate;

                // Example: with top -38, LeftGridAreaWidth 30 and width 0, the threshold is -30,
                // so the width becomes |-38 + 30 - 0| = 8. With top -20 it would be 0.
                if (top > -this.LeftGridAreaWidth + this.AdditionalProtrudingWidth)
                {
                    this.AdditionalProtrudingWidth = 0;
                }
                else
                {
                    this.AdditionalProtrudingWidth = Math.Abs(top + (this.LeftGridAreaWidth - this.AdditionalProtrudingWidth));
                }
            }
            else
            {
                // A non-negative x means the label fits left of the canvas, so nothing protrudes.
                if (this.placementAxis.X >= 0)
                {
                    this.AdditionalProtrudingWidth = 0;
                    return;
                }

                // Both points are ScrollViewer coordinates mapped into canvas coordinates, so
                // their X difference is the overhang (x minus outlineMargn) in canvas units.
                // Example: with no scaling between the two, x = -34 gives |-38| = 38, and x is
                // clamped to 4.
                var scvWindow_formula = this.ScrollViewer.TranslatePoint(new Point(0, 0), this.canvas);
                var dragWindow_formula = this.ScrollViewer.TranslatePoint(new Point(this.placementAxis.X - this.outlineMargn, 0), this.canvas);

                this.AdditionalProtrudingWidth = Math.Abs(dragWindow_formula.X - scvWindow_formula.X);
                // Writes the field again, so the clamp doesn't call this method recursively.
                this.placementAxis = new Point(this.outlineMargn, this.placementAxis.Y);
            }
        }
    }
}
