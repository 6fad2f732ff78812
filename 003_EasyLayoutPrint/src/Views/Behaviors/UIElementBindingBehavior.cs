/*
 * Keeps a shared list of UIElementManage records, one for each selected list entry, each holding
 * the editing-view elements tied to that entry. The change callback for SelectedListBoxItem
 * subscribes to that item's Selected, Unselected and Unloaded events. On selection outside
 * trimming mode, with all five element properties set, a record is added, either at once or when
 * the associated element finishes loading. On deselection or unload, every record for that item is
 * removed. Unload also detaches the handlers and clears every property.
 */
using EasyLayoutPrint.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{

    /// <summary>
    /// ListBoxItemにバインドされたUIElementを取得するBehavior
    /// </summary>
    public class UIElementBindingBehavior : Behavior<FrameworkElement>
    {
        #region 依存プロパティ
        /// <summary>
        /// 印刷ページ編集画面の全体を保持する画面領域の依存プロパティ
        /// </summary>
        public static readonly DependencyProperty RootGridProperty
            = DependencyProperty.Register("RootGrid", typeof(FrameworkElement), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 印刷ページ編集画面の全体を保持する画面領域の依存プロパティ
        /// </summary>
        public FrameworkElement RootGrid
        {
            get { return (FrameworkElement)GetValue(RootGridProperty); }
            set { SetValue(RootGridProperty, value); }
        }

        /// <summary>
        /// ViewBoxを保持するGridの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ViewBoxContainsGridProperty
            = DependencyProperty.Register("ViewBoxContainsGrid", typeof(FrameworkElement), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// ViewBoxを保持するGridの依存プロパティ
        /// </summary>
        public FrameworkElement ViewBoxContainsGrid
        {
            get { return (FrameworkElement)GetValue(ViewBoxContainsGridProperty); }
            set { SetValue(ViewBoxContainsGridProperty, value); }
        }

        /// <summary>
        /// 印刷プレビューページのItemsControlの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty PrintPageItemsControlProperty
            = DependencyProperty.Register("PrintPageItemsControl", typeof(FrameworkElement), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 印刷プレビューページのItemsControlの依存プロパティ
        /// </summary>
        public FrameworkElement PrintPageItemsControl
        {
            get { return (FrameworkElement)GetValue(PrintPageItemsControlProperty); }
            set { SetValue(PrintPageItemsControlProperty, value); }
        }

        /// <summary>
        /// 画像を保持するCanvasの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty ImagesContainCanvasProperty
            = DependencyProperty.Register("ImagesContainCanvas", typeof(FrameworkElement), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 画像を保持するCanvasの依存プロパティ
        /// </summary>
        public FrameworkElement ImagesContainCanvas
        {
            get { return (FrameworkElement)GetValue(ImagesContainCanvasProperty); }
            set { SetValue(ImagesContainCanvasProperty, value); }
        }

        /// <summary>
        /// InageInfoControllerの静的プロパティ
        /// </summary>
        public static readonly DependencyProperty ImageElementProperty
            = DependencyProperty.Register("ImageElement", typeof(FrameworkElement), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// InageInfoControllerの静的プロパティ
        /// </summary>
        public FrameworkElement ImageElement
        {
            get { return (FrameworkElement)GetValue(ImageElementProperty); }
            set { SetValue(ImageElementProperty, value); }
        }

        /// <summary>
        /// UIElement操作クラスのリスト依存プロパティ
        /// </summary>
        public static readonly DependencyProperty UIElementManageListProperty
            = DependencyProperty.Register("UIElementManageList", typeof(List<UIElementManage>), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// UIElement操作クラスのリスト
        /// </summary>
        public List<UIElementManage> UIElementManageList
        {
            // The list belongs to the bound source and is changed in place. When it is null,
            // adding and removing records do nothing.
            get { return (List<UIElementManage>)GetValue(UIElementManageListProperty); }
            set { SetValue(UIElementManageListProperty, value); }
        }

        /// <summary>
        /// トリミングモードかどうか依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsTrimmingModeProperty
            = DependencyProperty.Register("IsTrimmingMode", typeof(bool), typeof(UIElementBindingBehavior),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// トリミングモードかどうか
        /// </summary>
        public bool IsTrimmingMode
        {
            get { return (bool)GetValue(IsTrimmingModeProperty); }
            set { SetValue(IsTrimmingModeProperty, value); }
        }

        /// <summary>
        /// SelectedListBoxItemの静的プロパティ
        /// </summary>
        public static readonly DependencyProperty SelectedListBoxItemProperty
            = DependencyProperty.Register("SelectedListBoxItem", typeof(ListBoxItem), typeof(UIElementBindingBehavior),
              new FrameworkPropertyMetadata((object)null, OnSelectedListBoxItemPropertyChanged));

        /// <summary>
        /// SelectedListBoxItemの静的プロパティ
        /// </summary>
        public ListBoxItem SelectedListBoxItem
        {
            get { return (ListBoxItem)this.GetValue(UIElementBindingBehavior.SelectedListBoxItemProperty); }
            set { this.SetValue(UIElementBindingBehavior.SelectedListBoxItemProperty, value); }
        }

        #endregion

        #region コールバック
        /// <summary>
        /// Behaviorが解除されるときに呼ばれる
        /// </summary>
        protected override void OnDetaching()
        {
            // Same three handlers that the change callback subscribed, so the item no longer
            // points back to this behavior.
            if (this.SelectedListBoxItem != null)
            {
                this.SelectedListBoxItem.Selected -= OnSelectedListBoxItem;
                this.SelectedListBoxItem.Unselected -= OnUnselectedListBoxItem;
                this.SelectedListBoxItem.Unloaded -= OnUnloadedSelectedListBoxItem;
            }
            // Setting SelectedListBoxItem to null fires the change callback, which subscribes to
            // nothing for a null value.
            this.ImageElement = null;
            this.ImagesContainCanvas = null;
            this.PrintPageItemsControl = null;
            this.RootGrid = null;
            this.SelectedListBoxItem = null;
            this.UIElementManageList = null;
            this.ViewBoxContainsGrid = null;

            base.OnDetaching();
        }
        #endregion

        #region 依存プロパティのコールバック
        /// <summary>
        /// 選択されたリストボックスリストボックスアイテムの変数変更
        /// </summary>
        /// <param name="d">変更される依存オブジェクト</param>
        /// <param name="e">イベントデータが含まれるイベント引数</param>
        private static void OnSelectedListBoxItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a new ListBoxItem is subscribed to. The earlier value's handlers stay in place.
            if (d is UIElementBindingBehavior)
            {
                var behavior = (UIElementBindingBehavior)d;
                if (e.NewValue is ListBoxItem == true)
                {
                    var value = (ListBoxItem)e.NewValue;
                    // Selecting the item adds a record, while deselecting or unloading it removes
                    // records.
                    value.Selected += behavior.OnSelectedListBoxItem;
                    value.Unselected += behavior.OnUnselectedListBoxItem;
                    value.Unloaded += behavior.OnUnloadedSelectedListBoxItem;
                }
            }
        }
        #endregion

        #region 使用メソッド
        /// <summary>
        /// ListBoxItemがSelectedされた
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ルーテッドイベントの引数</param>
        private void OnSelectedListBoxItem(object sender, RoutedEventArgs e)
        {
            // トリミングモードでない
            if (this.IsTrimmingMode == false)
            {
                // プロパティは値が入っている
                if (this.IsNotNullAllUIElementProperty())
                {
                    // メインウインドウにListBoxItemが読み込まれているか
                    if (this.AssociatedObject.IsLoaded)
                    {
                        // UIElementをセットする
                        SetUIElements();
                    }
                    else
                    {
                        // GridをLoadイベント時にUIElementをセットする
                        this.AssociatedObject.Loaded -= OnAssociateObjectLoaded;
                        this.AssociatedObject.Loaded += OnAssociateObjectLoaded;
                    }
                }

            }
        }

        /// <summary>
        /// ListBoxItemがSelectedされていない
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ルーテッドイベントの引数</param>
        private void OnUnselectedListBoxItem(object sender, RoutedEventArgs e)
        {
            // e.Source is cast straight to ListBoxItem, so the event is expected to come from the
            // subscribed item.
            RemoveUIElements((ListBoxItem)e.Source);
        }

        /// <summary>
        /// ListBoxItemのUnloaded（Viewにより表示されている状態か）
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">ルーテッドイベントの引数</param>
        private void OnUnloadedSelectedListBoxItem(object sender, RoutedEventArgs e)
        {
            // Unloading hides the item, so the IsVisible check in RemoveUIElements lets the
            // removal go ahead even while the item is selected.
            RemoveUIElements((ListBoxItem)e.Source);
            ((ListBoxItem)e.Source).Selected -= OnSelectedListBoxItem;
            ((ListBoxItem)e.Source).Unselected -= OnUnselectedListBoxItem;
            ((ListBoxItem)e.Source).Unloaded -= OnUnloadedSelectedListBoxItem;
            // After this, the behavior holds no elements. A later selection adds nothing until all
            // five element properties are bound again.
            this.ImageElement = null;
            this.ImagesContainCanvas = null;
            this.PrintPageItemsControl = null;
            this.RootGrid = null;
            this.SelectedListBoxItem = null;
            this.UIElementManageList = null;
            this.ViewBoxContainsGrid = null;
        }

        /// <summary>
        /// 編集領域UserControl初期化完了後に呼ばれる
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">ルーテッドイベント引数</param>
        private void OnAssociateObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Registered only when the element was not loaded at selection time. Unsubscribing
            // after the first call keeps a later reload from adding another record.
            SetUIElements();
            this.AssociatedObject.Loaded -= this.OnAssociateObjectLoaded;
        }

        /// <summary>
        /// 読み込んだUIElement情報で、UIElementManegeクラスを初期化し、リストに格納する
        /// </summary>
        private void SetUIElements()
        {
            
            // The record is built from the current property values. Each Selected event adds a new
            // record even if one already exists for the item.
            if (this.UIElementManageList != null)
            {
                // 読み込んだ情報で、UIElement操作クラスを初期化する
                var uiManage = new UIElementManage
                {
                    EditAreaOverallGrid = this.RootGrid,
                    ItemControlGrid = this.ViewBoxContainsGrid,
                    PrintPageBindItemsControl = this.PrintPageItemsControl,
                    ImageInfoBindCanvas = this.ImagesContainCanvas,
                    ObjectImage = this.ImageElement,
                    ListBoxItem = this.SelectedListBoxItem
                };

                // Records for the same item pile up here, and RemoveUIElements removes all of them
                // together.
                this.UIElementManageList.Add(uiManage);
            }
        }

        /// <summary>
        /// UIElement情報で、リストから対象のUIElementManeteクラスを除外する
        /// </summary>
        /// <param name="listBoxItem">ListBoxItem</param>
        private void RemoveUIElements(ListBoxItem listBoxItem)
        {
            // An item that is still selected and visible keeps its records. For example, an
            // Unselected event routed from somewhere else while the item stays selected changes
            // nothing.
            if (listBoxItem.IsSelected == true && listBoxItem.IsVisible == true)
            {
                // 表示されている場合は除外しない
                return;
            }

            if (this.UIElementManageList != null)
            {
                // ListBoxItemが同一なら、リストから除外する
                for (int index = this.UIElementManageList.Count - 1; index >= 0; index--)
                {
                    // ListBoxItem compares by reference here, so only records built for this exact
                    // item instance match. Walking the index downward means RemoveAt never skips
                    // the record after a removed one.
                    if (this.UIElementManageList[index].ListBoxItem.Equals(listBoxItem))
                    {
                        this.UIElementManageList.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// すべてのUIElementが入っているならtrue
        /// </summary>
        /// <returns>いずれかが入っていないならfalse</returns>
        private bool IsNotNullAllUIElementProperty()
        {
            // SelectedListBoxItem and UIElementManageList are not checked here. A null list makes
            // SetUIElements add nothing.
            if (this.RootGrid == null || this.ViewBoxContainsGrid == null ||
                this.PrintPageItemsControl == null || this.ImagesContainCanvas == null ||
                this.ImageElement == null)
            {
                return false;
            }

            return true;
        }
        #endregion

    }
}
