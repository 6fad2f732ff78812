/*
 * Shows resize handles as an adorner over DecoratingVisual while the watched ListBoxItem is
 * selected. It hides this canvas when the item is unselected or the editor is in trimming mode.
 * OnLoaded builds the adorner once from ResizeHandleTemplate and subscribes to the item's Selected
 * and Unselected events, which call AddResizeAdorner and RemoveResizeAdorner; the
 * isVisibleResizeAdorner flag keeps those two calls paired. Each shown adorner registers a
 * ResizeContext naming the image container and image control in a manager that is static to the
 * class. ScaleCanvasLeft and ScaleCanvasTop position the canvas inside its parent Canvas.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using EasyLayoutPrint.Views.Adorners;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// リサイズ可能なキャンバスコントロールを提供します。
    /// </summary>
    public class ResizeCanvas : Canvas
    {
        #region 依存プロパティ

        /// <summary>
        /// OnPointChanged copies this value to the Canvas.Left attached property of this canvas;
        /// ScaleCanvasTop does the same for Canvas.Top.
        /// </summary>
        public static readonly DependencyProperty ScaleCanvasLeftProperty =
            DependencyProperty.Register("ScaleCanvasLeft",
                                        typeof(double),
                                        typeof(ResizeCanvas),
                                        new PropertyMetadata(0d, OnPointChanged));

        /// <summary>
        /// キャンバスのスケーリング後の横位置
        /// </summary>
        public double ScaleCanvasLeft
        {
            get { return (double)GetValue(ScaleCanvasLeftProperty); }
            set { SetValue(ScaleCanvasLeftProperty, value); }
        }
    
        public static readonly DependencyProperty ScaleCanvasTopProperty =
            DependencyProperty.Register("ScaleCanvasTop",
                                        typeof(double),
                                        typeof(ResizeCanvas),
                                        new PropertyMetadata(0d, OnPointChanged));
        /// <summary>
        /// キャンバスのスケーリング後の高さ位置依存プロパティ
        /// </summary>
        public double ScaleCanvasTop
        {
            get { return (double)GetValue(ScaleCanvasTopProperty); }
            set { SetValue(ScaleCanvasTopProperty, value); }
        }

        public static readonly DependencyProperty ResizeHandleTemplateProperty = 
            DependencyProperty.Register("ResizeHandleTemplate",
                                        typeof(ControlTemplate), 
                                        typeof(ResizeCanvas), 
                                        new PropertyMetadata(null));

        /// <summary>
        /// リサイズのハンドルのテンプレートを取得または設定します。
        /// </summary>
        public ControlTemplate ResizeHandleTemplate
        {
            get { return (ControlTemplate)GetValue(ResizeHandleTemplateProperty); }
            set { SetValue(ResizeHandleTemplateProperty, value); }
        }

        /// <summary>
        /// Toggling the mode while the item is selected rebuilds the adorner, so the new mode takes
        /// effect at once.
        /// </summary>
        public static readonly DependencyProperty IsTrimmingModeProperty = DependencyProperty.Register(
            "IsTrimmingMode",
            typeof(bool),
            typeof(ResizeCanvas),
            new PropertyMetadata(false,new PropertyChangedCallback(IsTrimmingModePropertyChanged)));


        public bool IsTrimmingMode
        {
            get { return (bool)GetValue(IsTrimmingModeProperty); }
            set { SetValue(IsTrimmingModeProperty, value); }
        }

        /// <summary>
        /// Its Selected and Unselected events drive the adorner. If it is null when the canvas
        /// loads, no adorner is created.
        /// </summary>
        public static readonly DependencyProperty ObservedListBoxItemProperty =
                        DependencyProperty.Register("ObservedListBoxItem",
                                                    typeof(ListBoxItem),
                                                    typeof(ResizeCanvas),
                                                    new PropertyMetadata(null));

        /// <summary>
        /// 状態を監視するListBoxItemを取得または設定します
        /// </summary>
        public ListBoxItem ObservedListBoxItem
        {
            get { return (ListBoxItem)GetValue(ObservedListBoxItemProperty); }
            set { SetValue(ObservedListBoxItemProperty, value); }
        }

        /// <summary>
        /// アドーナの対象UIElementを取得または設定します
        /// </summary>
        public static readonly DependencyProperty DecoratingVisualProperty = DependencyProperty.Register(
            "DecoratingVisual",
            typeof(FrameworkElement),
            typeof(ResizeCanvas),
            new PropertyMetadata(null));
        /// <summary>
        /// アドーナの対象UIElementを取得または設定します
        /// </summary>
        public FrameworkElement DecoratingVisual
        {
            get { return (FrameworkElement)GetValue(DecoratingVisualProperty); }
            set { SetValue(DecoratingVisualProperty, value); }
        }
        /// <summary>
        /// 関連付けられたイメージを含むキャンバスの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty AssociatedImageContainCanvasProperty
            = DependencyProperty.Register("AssociatedImageContainCanvas",
                                        typeof(FrameworkElement),
                                        typeof(ResizeCanvas),
                                        new PropertyMetadata(null));

        /// <summary>
        /// This value and AssociatedImageObject are read when the adorner is shown and stored in
        /// the registered ResizeContext as ImageContainer and ImageCtrl. Changing them later does
        /// not alter a context that is already registered.
        /// </summary>
        public FrameworkElement AssociatedImageContainCanvas
        {
            get { return (FrameworkElement)GetValue(AssociatedImageContainCanvasProperty); }
            set { SetValue(AssociatedImageContainCanvasProperty, value); }
        }
        public static readonly DependencyProperty AssociatedImageObjectProperty
            = DependencyProperty.Register("AssociatedImageObject",
                                        typeof(FrameworkElement),
                                        typeof(ResizeCanvas),
                                        new PropertyMetadata(null));

        public FrameworkElement AssociatedImageObject
        {
            get { return (FrameworkElement)GetValue(AssociatedImageObjectProperty); }
            set { SetValue(AssociatedImageObjectProperty, value); }
        }

        /// <summary>
        /// キャンバスの一番大きいサイズを依存プロパティ
        /// </summary>
        public static readonly DependencyProperty MaximumPaperSizeProperty = DependencyProperty.Register(
            "MaximumPaperSize",
            typeof(Size),
            typeof(ResizeCanvas),
            new PropertyMetadata(new Size()));

        /// <summary>
        /// キャンバスの一番大きいサイズを取得または設定します
        /// </summary>
        public Size MaximumPaperSize
        {
            get { return (Size)GetValue(MaximumPaperSizeProperty); }
            set { SetValue(MaximumPaperSizeProperty, value); }
        }
        /// <summary>
        /// Moving中のリサイズカーソルかを取得または設定します
        /// </summary>
        public static readonly DependencyProperty IsMovingResizeCursolProperty = DependencyProperty.Register(
            "IsMovingResizeCursol",
            typeof(bool),
            typeof(ResizeCanvas),
            new PropertyMetadata(false));

        /// <summary>
        /// Moving中のリサイズカーソルかを取得または設定します
        /// </summary>
        public bool IsMovingResizeCursol
        {
            get { return (bool)GetValue(IsMovingResizeCursolProperty); }
            set { SetValue(IsMovingResizeCursolProperty, value); }
        }
        #endregion

        #region プロパティ群

        /// <summary>
        /// Static, so one manager is shared by every ResizeCanvas. A context is added for a canvas
        /// in AddResizeAdorner and removed by canvas in RemoveResizeAdorner. GetMulticastContexts
        /// forwards to this shared manager, so its result is not limited to this canvas.
        /// </summary>
        static MulticastOperationContextMgr<ResizeCanvas, ResizeContext> multicastManager = new MulticastOperationContextMgr<ResizeCanvas, ResizeContext>();
        public List<MulticastOperationContext<ResizeCanvas, ResizeContext>> GetMulticastContexts()
        {
            return multicastManager.GetRegisterdContexts();
        }

        #endregion

        #region 内部フィールド群

        /// <summary>
        /// Built once in OnLoaded and reused on every selection. While it is null, AddResizeAdorner
        /// does nothing.
        /// </summary>
        private ResizeAdorner resizeAdorner;
        /// <summary>
        /// True exactly while the adorner is in the adorner layer and registered with the manager.
        /// It prevents adding twice and removing what was never added.
        /// </summary>
        private bool isVisibleResizeAdorner = false;

        #endregion

        #region 依存関係プロパティの変化処理

        /// <summary>
        /// Removing then adding reapplies the mode. In trimming mode AddResizeAdorner only hides
        /// the canvas, so the handles disappear; otherwise they return with a fresh context.
        /// </summary>
        private static void IsTrimmingModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ResizeCanvas)) return;
            ResizeCanvas c = (ResizeCanvas)d;
            if (c.ObservedListBoxItem != null && c.ObservedListBoxItem.IsSelected)
            {
                c.RemoveResizeAdorner();
                c.AddResizeAdorner();
            }
        }

        /// <summary>
        /// Registered only for ScaleCanvasLeft and ScaleCanvasTop, so any property other than
        /// ScaleCanvasLeft is treated as the top. Example: setting ScaleCanvasTop to 120 sets
        /// Canvas.Top of this canvas to 120.
        /// </summary>
        private static void OnPointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is UIElement)) return;
            if (!(e.NewValue is double)) return;
            UIElement topelement = (UIElement)obj;
            double result = (double)e.NewValue;
            // 左位置が変更された場合は、左に再配置
            // 上位置が変更された場合は、上に再配置
            if (e.Property.Name.Equals("ScaleCanvasLeft"))
            {
                SetLeft(topelement, result);
            }
            else
            {
                SetTop(topelement, result);
            }
        }

        #endregion

        #region クラスパブリックメソッド群

        public ResizeCanvas():base()
        {
            // Setup is deferred to Loaded. It needs ResizeHandleTemplate, DecoratingVisual and
            // ObservedListBoxItem.
            this.Loaded += OnLoaded;
            this.Loaded += OnReloaded;
            this.Unloaded += OnUnloaded;
        }
        #endregion

        #region インスタンスメソッド群
        private void OnLoaded(object sender, RoutedEventArgs e)
        {            
            // If a required value is missing, the handler returns while still subscribed, so a
            // later Loaded tries again. After a successful run it unsubscribes, so the adorner and
            // the item subscriptions are created only once.
            if (ResizeHandleTemplate == null) return;
            if (DecoratingVisual == null) return;
            if (ObservedListBoxItem == null) return;
            // The handles are a plain Control whose look comes entirely from ResizeHandleTemplate,
            // hosted by an adorner on this canvas.
            Control control = new Control();
            control.Template = ResizeHandleTemplate;
            this.resizeAdorner = new ResizeAdorner(this, control);
            

            ObservedListBoxItem.Selected += OnSelectedObservedListBoxItem;
            ObservedListBoxItem.Unselected += OnUnselectedObservedListBoxItem;
            // An item that is already selected at load will not raise Selected for that state, so
            // the adorner is shown now.
            if (ObservedListBoxItem.IsSelected)
            {
                AddResizeAdorner();
            }
            
            this.Loaded -= OnLoaded;
        }
        /// <summary>
        /// レイアウトが更新されたときに、リサイズアドーナの配置が無効であれば
        /// アドーナレイヤーの再配置を要求します
        /// </summary>
        /// <param name="sender"></param><param name="e"></param>
        private void OnLayoutUpdated(object sender, System.EventArgs e)
        {
            // Parent being non-null means the adorner is currently in a layer. An invalid arrange
            // is pushed to the whole adorner layer so the handles follow the element. The ?.
            // covers GetAdornerLayer returning null when no layer exists above the visual.
            if (resizeAdorner != null && !resizeAdorner.IsArrangeValid && resizeAdorner.Parent != null)
                AdornerLayer.GetAdornerLayer(DecoratingVisual)?.InvalidateArrange();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (isVisibleResizeAdorner) RemoveResizeAdorner();
        }

        private void OnReloaded(object sender, RoutedEventArgs e)
        {
            if (ObservedListBoxItem != null && ObservedListBoxItem.IsSelected) AddResizeAdorner();
        }

        private void OnSelectedObservedListBoxItem(object sender, RoutedEventArgs e)
        {
            AddResizeAdorner();
        }

        private void OnUnselectedObservedListBoxItem(object sender, RoutedEventArgs e)
        {
            RemoveResizeAdorner();
        }

        private void AddResizeAdorner()
        {
            // Returns when not initialised or already shown, so repeated Selected events add no
            // duplicate adorners or contexts. In trimming mode no adorner is added and the flag
            // stays false.
            if (resizeAdorner == null || DecoratingVisual == null || isVisibleResizeAdorner)
            {
                return;
            }
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(DecoratingVisual);
            //　トリミングウインドウモードでない場合に通常時のリサイズアドーナを表示します
            if (!IsTrimmingMode)
            {
                // The context records which container and image control belong to this canvas, for
                // readers of GetMulticastContexts.
                ResizeContext rc = new ResizeContext();
                rc.ImageContainer = this.AssociatedImageContainCanvas;
                rc.ImageCtrl = this.AssociatedImageObject;
                MulticastOperationContext<ResizeCanvas, ResizeContext> mc = new MulticastOperationContext<ResizeCanvas, ResizeContext>(this, rc);
                multicastManager.Add(mc);
                adornerLayer.Add(resizeAdorner);
                isVisibleResizeAdorner = true;
                this.Visibility = Visibility.Visible;
                // This LayoutUpdated subscription exists only while the adorner is shown and is
                // removed in RemoveResizeAdorner.
                DecoratingVisual.LayoutUpdated += OnLayoutUpdated;
                return;
            }
            // トリミングモードの場合は非表示に更新
            this.Visibility = Visibility.Hidden;
        }

        private void RemoveResizeAdorner()
        {
            // Returns without a decorating visual, or in the state marked shown but with no
            // adorner. When nothing is shown, the rest only hides the canvas.
            if (DecoratingVisual == null || (isVisibleResizeAdorner && resizeAdorner == null)) return;
            AdornerLayer adornerLayer = (resizeAdorner != null ? VisualTreeHelper.GetParent(resizeAdorner) as AdornerLayer : null)
                                        ?? AdornerLayer.GetAdornerLayer(DecoratingVisual);

            if (isVisibleResizeAdorner)
            {
                // Undoes each step of AddResizeAdorner: unregisters this canvas's context, removes
                // the adorner, clears the flag and stops the layout hook.
                multicastManager.Remove(this);
                adornerLayer?.Remove(resizeAdorner);
                isVisibleResizeAdorner =false;
                DecoratingVisual.LayoutUpdated -= OnLayoutUpdated;
            }
            //　非表示に更新
            this.Visibility = Visibility.Hidden;
        }
        #endregion
    }

    /// <summary>
    /// ResizeCanvas fills only ImageContainer and ImageCtrl. OrgPoint, OrgSize, StartSize,
    /// ScaleRoundCoeff and the two flags are not set there and start at their default values.
    /// </summary>
    public class ResizeContext
    {
        public Point OrgPoint
        {
            get;
            set;
        }
        public Size OrgSize
        {
            get;
            set;
        }
        public Size StartSize
        {
            get;
            set;
        }
        /// <summary>
        /// イメージのコンテイナを取得または設定します
        /// </summary>
        public UIElement ImageContainer
        {
            get;
            set;
        }

        /// <summary>
        /// イメージのコントロールを取得または設定します
        /// </summary> 
        public UIElement ImageCtrl
        {
            get;
            set;
        }

        /// <summary>
        /// 同じ用紙の他写真までの倍率を取得または設定します
        /// </summary>
        public double ScaleRoundCoeff
        {
            get;
            set;
        }
        public bool IsChangeLeft
        {
            get;
            set;
        }
        public bool IsChangeTop
        {
            get;
            set;
        }
    }
}
