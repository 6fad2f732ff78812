/*
 * Loads or frees the image of one item depending on whether its area, once translated into the
 * owning ScrollViewer's coordinates, overlaps that viewer's visible rectangle. DecideLoadingImage
 * makes every decision. It is reached from scroll changes on the viewer, from one-shot
 * LayoutUpdated hooks on ObservabledElement after the watched collection changes, from size and
 * position property changes while the DataContext image has no bitmap, and from a retry hook on
 * this canvas after an unload. When the item has left ObservabledItemCollection, or the viewer or
 * canvas goes away, RemoveEventHandlers detaches every subscription so the instance stops
 * reacting.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// OwnerScrollViewer内にあるImageオブジェクトの位置が変更されたことを監視し、
    /// 読み込み表示領域内にあることを判定する機能を提供するキャンバスコントロールです
    /// </summary>
	public class RelativeCanvas : Canvas
	{
        #region 変数群        

        /// <summary>
        ///  OwnerScrollViewerに変化があったかをフックしたかを表す値を取得または設定します
        /// </summary>
        private bool isLayoutEventHooked = false;        
        #endregion

        #region プロパティ
        /// <summary>
        /// Setting a ScrollViewer here subscribes its ScrollChanged and Unloaded events to this
        /// canvas. The previous ScrollViewer, if any, has both events unsubscribed first.
        /// </summary>
        public static readonly DependencyProperty OwnerScrollViewerProperty =DependencyProperty.Register(
            "OwnerScrollViewer",
            typeof(ScrollViewer),
            typeof(RelativeCanvas),
            new PropertyMetadata(null, new PropertyChangedCallback(DoOnOwnerScrollViewerPropertyChanged)));
       
        /// <summary>
        /// 対象となるImageオブジェクトの親のコントロールを取得または設定します
        /// </summary>
        public ScrollViewer OwnerScrollViewer
        {
            get { return (ScrollViewer)GetValue(OwnerScrollViewerProperty); }
            set { SetValue(OwnerScrollViewerProperty, value); }
        }

        /// <summary>
        /// Imageオブジェクトの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty TargetUIElementProperty = DependencyProperty.Register(
            "TargetUIElement",
            typeof(UIElement),
            typeof(RelativeCanvas),
            new PropertyMetadata(null));

        /// <summary>
        /// 表示対象のImageオブジェクトを取得または設定します
        /// </summary>
        public UIElement TargetUIElement
        {
            get { return (UIElement)GetValue(TargetUIElementProperty); }
            set { SetValue(TargetUIElementProperty, value); }
        }

        /// <summary>
        /// The item whose image is loaded or freed. DecideLoadingImage acts only while it is an
        /// ImageInfo and is still present in ObservabledItemCollection.
        /// </summary>
        public static readonly DependencyProperty TargetItemProperty = DependencyProperty.Register(
            "TargetItem",
            typeof(object),
            typeof(RelativeCanvas),
            new PropertyMetadata(null));

        public object TargetItem
        {
            get { return GetValue(TargetItemProperty); }
            set { SetValue(TargetItemProperty, value); }
        }

        /// <summary>
        /// 監視対象となるコレクションの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ObservabledCollectionProperty = DependencyProperty.Register(
            "ObservabledCollection",
            typeof(INotifyCollectionChanged),
            typeof(RelativeCanvas),
            new PropertyMetadata(null, new PropertyChangedCallback(DoObservabledCollectionChanged)));

        /// <summary>
        /// 監視対象となるコレクションを取得または設定します
        /// </summary>
        public INotifyCollectionChanged ObservabledCollection
        {
            get { return (INotifyCollectionChanged)GetValue(ObservabledCollectionProperty); }
            set { SetValue(ObservabledCollectionProperty, value); }
        }

        /// <summary>
        /// 監視対象となるUIElementの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ObservabledElementProperty = DependencyProperty.Register(
            "ObservabledElement",
            typeof(UIElement),
            typeof(RelativeCanvas),
            new PropertyMetadata(null));
        /// <summary>
        /// 監視対象となるUIElementの横幅を監視するための依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ObservabledElementWidthProperty = DependencyProperty.Register(
            "ObservabledElementWidth",
            typeof(Double),
            typeof(RelativeCanvas),
            new PropertyMetadata(0.0, new PropertyChangedCallback(DoObservabledElementSizeChanged)));
        /// <summary>
        /// 監視対象となるUIElementの高さを監視するための依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ObservabledElementHeightProperty = DependencyProperty.Register(
            "ObservabledElementHeight",
            typeof(Double),
            typeof(RelativeCanvas),
            new PropertyMetadata(0.0, new PropertyChangedCallback(DoObservabledElementSizeChanged)));

        /// <summary>
        /// 監視対象となるコレクションに対するUIElementを取得または設定します
        /// </summary>
        public UIElement ObservabledElement
        {
            get { return (UIElement)GetValue(ObservabledElementProperty); }
            set { SetValue(ObservabledElementProperty, value); }
        }

        /// <summary>
        /// UIElementの横幅を取得または設定します
        /// </summary>
        public double ObservabledElementWidth
        {
            get { return (double)GetValue(ObservabledElementWidthProperty); }
            set { SetValue(ObservabledElementWidthProperty, value); }
        }
        /// <summary>
        /// UIElementの高さを取得または設定します
        /// </summary>
        public double ObservabledElementHeight
        {
            get { return (double)GetValue(ObservabledElementHeightProperty); }
            set { SetValue(ObservabledElementHeightProperty, value); }
        }

        /// <summary>
        /// ビューに表示したアイテムのコレクションを監視するための依存プロパティ
        /// </summary>
            public static readonly DependencyProperty ObservabledItemCollectionProperty= DependencyProperty.Register(
            "ObservabledItemCollection",
            typeof(IEnumerable),
            typeof(RelativeCanvas),            
            new PropertyMetadata(null));

        /// <summary>
        /// ビューに表示したアイテムのコレクションを取得または設定します
        /// </summary>
        public IEnumerable ObservabledItemCollection
        {
            // DecideLoadingImage treats this sequence as the current list of shown items. A
            // TargetItem missing from it, or a null sequence, makes the canvas detach all of its
            // handlers.
            get => (IEnumerable)GetValue(ObservabledItemCollectionProperty);
            set => SetValue(ObservabledItemCollectionProperty, value);
        }

        public int ViewDegree
        {
            get { return (int)GetValue(ViewDegreeProperty); }
            set { SetValue(ViewDegreeProperty, value); }
        }

        public static readonly DependencyProperty ViewDegreeProperty = DependencyProperty.Register(
            "ViewDegree",
            typeof(int),
            typeof(RelativeCanvas),
            new PropertyMetadata(0));

        /// <summary>
        /// A change to any of DataWidth, DataHeight, DataLeft or DataTop runs
        /// OnDataContextAxisChanged. That callback rechecks visibility only while the DataContext
        /// image has no bitmap yet.
        /// </summary>
        public static readonly DependencyProperty DataWidthProperty = DependencyProperty.Register(
              "DataWidth",
              typeof(double),
              typeof(RelativeCanvas),
              new PropertyMetadata(0.0, new PropertyChangedCallback(OnDataContextAxisChanged)));

        public double DataWidth
        {
            get { return (double)GetValue(DataWidthProperty); }
            set { SetValue(DataWidthProperty, value); }
        }

        public static readonly DependencyProperty DataHeightProperty = DependencyProperty.Register(
              "DataHeight",
              typeof(double),
              typeof(RelativeCanvas),
              new PropertyMetadata(0.0, new PropertyChangedCallback(OnDataContextAxisChanged)));

        public double DataHeight
        {
            get { return (double)GetValue(DataHeightProperty); }
            set { SetValue(DataHeightProperty, value); }
        }

        public static readonly DependencyProperty DataLeftProperty = DependencyProperty.Register(
              "DataLeft",
              typeof(double),
              typeof(RelativeCanvas),
              new PropertyMetadata(0.0, new PropertyChangedCallback(OnDataContextAxisChanged)));

        public double DataLeft
        {
            get { return (double)GetValue(DataLeftProperty); }
            set { SetValue(DataLeftProperty, value); }
        }

        public static readonly DependencyProperty DataTopProperty = DependencyProperty.Register(
              "DataTop",
              typeof(double),
              typeof(RelativeCanvas),
              new PropertyMetadata(0.0, new PropertyChangedCallback(OnDataContextAxisChanged)));

        public double DataTop
        {
            get { return (double)GetValue(DataTopProperty); }
            set { SetValue(DataTopProperty, value); }
        }

        /// <summary>
        /// イメージをトリミングするかを表す依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsTrimmingModeProperty = DependencyProperty.Register(
                "IsTrimmingMode",
                typeof(bool),
                typeof(RelativeCanvas),
                new PropertyMetadata(false));
        
        /// <summary>
        /// イメージをトリミングするかを取得または設定します
        /// </summary>
        public bool IsTrimmingMode
        {
            get { return (bool)GetValue(IsTrimmingModeProperty); }
            set { SetValue(IsTrimmingModeProperty, value); }
        }
        
        /// <summary>
        /// Canvasから見たTurimmingViewの絶対位置Xを取得または設定します
        /// </summary>
        public static readonly DependencyProperty TrimLeftProperty = DependencyProperty.Register(
                "TrimLeft",
                typeof(double),
                typeof(RelativeCanvas),
                new PropertyMetadata(0.0));
        /// <summary>
        /// Canvasから見たTurimmingViewの絶対位置Yを取得または設定します
        /// </summary>
        public static readonly DependencyProperty TrimTopProperty = DependencyProperty.Register(
            "TrimTop",
            typeof(double),
            typeof(RelativeCanvas),
            new PropertyMetadata(0.0));
        /// <summary>
        /// TrimLeftを取得または設定します
        /// </summary>
        public double TrimLeft
        {
            get { return (double)GetValue(TrimLeftProperty); }
            set { SetValue(TrimLeftProperty, value); }
        }
        /// <summary>
        /// TrimTopを取得または設定します
        /// </summary>
        public double TrimTop
        {
            get { return (double)GetValue(TrimTopProperty); }
            set { SetValue(TrimTopProperty, value); }
        }

        /// <summary>
        /// Defaults to 5.0 and is read only when the owning viewer's DataContext is a
        /// PosterCutSheetEditPageViewModel. There it is taken as a percentage of
        /// ViewScalingDefines.MAX_VALUE, so the default passes MAX_VALUE / 100 * 5 to LoadContent.
        /// </summary>
        public static readonly DependencyProperty ViewScaleForConsumerFromFLPProperty = DependencyProperty.Register("ViewScaleForConsumerFromFLP",
            typeof(double), typeof(RelativeCanvas), new PropertyMetadata(5.0));
        public double ViewScaleForConsumerFromFLP
        {
            get { return (double)GetValue(ViewScaleForConsumerFromFLPProperty); }
            set { SetValue(ViewScaleForConsumerFromFLPProperty, value); }
        }
        #endregion
        #region 依存関係プロパティの変化処理群
        /// <summary>
        /// When the canvas is removed and Parent becomes null, the subscriptions made by this class
        /// are dropped. The viewer, collection and element then no longer hold delegates to this
        /// canvas and stop calling DecideLoadingImage.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            if (Parent == null)
            {
                RemoveEventHandlers();
            }
            base.OnVisualParentChanged(oldParent);
        }
        
        /// <summary>
        /// Only an incoming ScrollViewer is handled; null or other values return early.
        /// ScrollChanged makes every scroll re-evaluate visibility, and Unloaded makes unloading
        /// the viewer detach this canvas.
        /// </summary>
        private static void DoOnOwnerScrollViewerPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(obj is RelativeCanvas)) return;
            if (e.OldValue is ScrollViewer)
            {
                ((ScrollViewer)e.OldValue).ScrollChanged -= ((RelativeCanvas)obj).OnScrollChanged;
                ((ScrollViewer)e.OldValue).Unloaded -= ((RelativeCanvas)obj).OnUnLoaded;
            }
            if (!(e.NewValue is ScrollViewer)) return;
            RelativeCanvas target = (RelativeCanvas)obj;
            ScrollViewer newViewer = (ScrollViewer)e.NewValue;
            newViewer.ScrollChanged -= target.OnScrollChanged;
            newViewer.ScrollChanged += target.OnScrollChanged;
            newViewer.Unloaded -= target.OnUnLoaded;
            newViewer.Unloaded += target.OnUnLoaded;            
        }
        
        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so
        /// replacing the bound collection does not leave this canvas listening to both. A null side
        /// is skipped.
        /// </summary>
        private static void DoObservabledCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RelativeCanvas)) return;
            RelativeCanvas target = (RelativeCanvas)d;
            if (e.OldValue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= target.DoCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)e.NewValue).CollectionChanged += target.DoCollectionChanged;
        }

        /// <summary>
        /// Geometry changes matter here only for an image not yet loaded: while BitmapSource is
        /// null, a new position or size may have brought it into view. An image that already has a
        /// bitmap is not rechecked by this path.
        /// </summary>
        private static void OnDataContextAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RelativeCanvas)) return;
            if (!(((RelativeCanvas)d).DataContext is ImageInfo)) return;
            RelativeCanvas target = (RelativeCanvas)d;
            if (((ImageInfo)target.DataContext).BitmapSource == null)
            {
                target.DecideLoadingImage();
            }           
            return;
        }

        /// <summary>
        /// Applies the same rule as OnDataContextAxisChanged when the watched element's width or
        /// height property changes.
        /// </summary>
        private static void DoObservabledElementSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RelativeCanvas)) return;
            if (!(((RelativeCanvas)d).DataContext is ImageInfo)) return;
            RelativeCanvas target = (RelativeCanvas)d;
            if (((ImageInfo)target.DataContext).BitmapSource == null)
            {
                target.DecideLoadingImage();
            }
            return;
        }

        #endregion

        #region 各種イベントハンドラ群
        /// <summary>
        /// Every change of scroll offset, extent or viewport re-runs the visibility decision.
        /// </summary>
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            DecideLoadingImage();
        }
 
        private void DoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // UIリストが更新タイミングはニュアンスで条件が曖昧なので、
            // LayoutUpdatedを都度Hook/UnHookする
            if (ObservabledElement == null) return;
            // Removing before adding keeps at most one subscription. Several collection changes
            // before the next layout pass therefore lead to a single check.
            ObservabledElement.LayoutUpdated -= OnLayoutUpdated;
            ObservabledElement.LayoutUpdated += OnLayoutUpdated;
        }

        /// <summary>
        /// Waiting for the element's LayoutUpdated means item positions have been arranged before
        /// TranslatePoint measures them. The handler detaches itself, so it runs once per
        /// collection change, not on every later pass.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (ObservabledElement == null) return;            
            // LayoutUpdatedの登録を解除し、Imageオブジェクトの読み込みを判定する
            ObservabledElement.LayoutUpdated -= OnLayoutUpdated;
            DecideLoadingImage();
        }        
        
        /// <summary>
        /// Raised by OwnerScrollViewer's Unloaded; the canvas then stops listening to the viewer,
        /// the collection, the element and its own retry hook.
        /// </summary>
        private void OnUnLoaded(object sender, EventArgs e)
        {
            RemoveEventHandlers();
        }
        #endregion
        #region インスタンスメソッド群
        /// <summary>
        /// OwnerScrollViewer内に対象オブジェクトがあるかを判定し、
        /// あればロード、なければ解放しLayoutUpdated要求をhookします
        /// </summary>
        private void DecideLoadingImage()
        {
            // ObservabledItemsが更新される前の状態をチェックして
            // 遅延読み込みのイベントhookを増やさないようにしています。
            if (!ContainTargetItem())
            {
                // アイテムが消えているので処理を抜けます
                // すでに登録されていれば解除する
                RemoveEventHandlers();
                // A removed item is not loaded, freed or hooked again.
                return;
            }            
            // Without a viewer, a target element or an ImageInfo item, nothing is loaded, freed or
            // hooked.
            if(OwnerScrollViewer!=null && TargetUIElement != null && TargetItem is ImageInfo)
            {
                ImageInfo img = (ImageInfo)TargetItem;
                // A zero width or height would give an empty area, so the check is skipped and no
                // retry hook is added.
                if(img.Height==0.0f|| img.Width == 0.0f)
                {
                    return;
                }
                // The visible area in viewer coordinates. For example, an 800 x 600 viewer gives
                // (0,0)-(800,600), independent of the scroll offset, because the translated image
                // corners already include the scrolling transform.
                Rect rect = new Rect(new Point(0, 0), new Point(OwnerScrollViewer.ActualWidth,OwnerScrollViewer.ActualHeight));
                Point newImagePos = new Point(0, 0);
                Point newImagePl = new Point(img.Width, img.Height);
                // In trimming mode the image area is shifted by TrimLeft and TrimTop inside this
                // canvas; otherwise it starts at the canvas origin.
                if (IsTrimmingMode)
                {
                    newImagePos = new Point(TrimLeft, TrimTop);
                    newImagePl = new Point(TrimLeft+img.Width,TrimTop+img.Height);
                }

                // Both corners are mapped into viewer coordinates, and a Rect built from two
                // points takes the smaller and larger of each coordinate. Example: a 200 x 150
                // image mapped to (700,550) gives the cell (700,550)-(900,700), which overlaps the
                // 800 x 600 viewport and is loaded. Mapped to (0,650), it ends at (200,800), lies
                // entirely below the viewport and is unloaded.
                Point newImagePoint = this.TranslatePoint(newImagePos,OwnerScrollViewer);
                Point newImagePlusPoint = this.TranslatePoint(newImagePl,OwnerScrollViewer);
                Rect cell = new Rect(newImagePoint, newImagePlusPoint);
               
                // IntersectsWith also counts rectangles that only share an edge, so an image
                // touching the viewport border is loaded.
                if(rect.Contains(cell)||rect.IntersectsWith(cell))
                {
                    try
                    {
                        if (OwnerScrollViewer.DataContext is PosterCutSheetEditPageViewModel)
                        {
                            // The poster cut sheet editor passes a scale of
                            // ViewScaleForConsumerFromFLP percent of MAX_VALUE; every other editor
                            // passes 0.
                            img.LoadContent(false, false, ((ViewScalingDefines.MAX_VALUE / 100d) * ViewScaleForConsumerFromFLP));
                        }
                        else
                        {
                            img.LoadContent(false, false, 0d);
                        }
                    }
                    catch (FLPException exp)
                    {
                        // A load failure is shown in a dialog and not rethrown, so scrolling
                        // continues. The next trigger calls LoadContent again.
                        ErrorUtil.ShowSTAErrorDialog(exp.ErrorCode, exp.Params);
                    } 
                    
                }
                else                
                {
                    // Out of view, the content is freed and a one-shot retry is hooked on this
                    // canvas's LayoutUpdated, so the next layout pass checks again.
                    img.UnloadContent();
                    HookLayoutEvent();
                }
                return;
            }                       
        }
        /// <summary>
        /// Runs the check, then releases the hook. isLayoutEventHooked is still true during the
        /// call, so a HookLayoutEvent made inside it adds nothing; afterwards the handler is
        /// removed and the flag cleared.
        /// </summary>
        private void ReTryLoadingImage(object sender, EventArgs e)
        {
            DecideLoadingImage();
            this.isLayoutEventHooked = false;            
            this.LayoutUpdated -= ReTryLoadingImage;
        }
        /// <summary>
        /// The flag keeps a single ReTryLoadingImage subscription, however often an out-of-view
        /// image is checked before the next layout pass.
        /// </summary>
        private void HookLayoutEvent()
        {
            if (this.isLayoutEventHooked)
                return;
            this.isLayoutEventHooked = true;
            this.LayoutUpdated+=ReTryLoadingImage;
        }

        /// <summary>
        /// 現在、最新の状態でObservabledItemsと TargetItemが含まれているかをチェックします
        /// </summary>
        /// <returns></returns>
        private bool ContainTargetItem()
        {
            bool result = false;
            if (ObservabledItemCollection != null && TargetItem != null)
            {
                // Linear search using object.Equals. A null collection or item yields false, which
                // makes DecideLoadingImage detach.
                result = ObservabledItemCollection.Cast<object>().Contains(TargetItem);
            }

            return result;
        }

        /// <summary>
        /// Can run any number of times, because removing a handler that is not subscribed has no
        /// effect.
        /// </summary>
        private void RemoveEventHandlers()
        {
            this.LayoutUpdated -= ReTryLoadingImage;
            if (ObservabledCollection != null)
                ObservabledCollection.CollectionChanged -= DoCollectionChanged;
            if(OwnerScrollViewer!=null)
            {
                OwnerScrollViewer.ScrollChanged -= OnScrollChanged;
                OwnerScrollViewer.Unloaded -= OnUnLoaded;
            }
            if (ObservabledElement != null)
                ObservabledElement.LayoutUpdated -= OnLayoutUpdated;
        }

        #endregion
    }
}
