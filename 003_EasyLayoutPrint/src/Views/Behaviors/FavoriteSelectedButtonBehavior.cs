/*
 * Keeps CurrentFavoriteInfo pointing at the FavoriteInfo behind the saved setting button that was
 * last clicked, focused or right-clicked. The second item of the shared context menu is enabled
 * only while such a button is chosen. Right-clicking the surrounding grid, or moving focus off the
 * button, replaces the value with a fresh FavoriteInfo and disables that item. Handlers are added
 * on attach and dropped on Unloaded. Because Loaded stays subscribed, they are added again on the
 * next Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;
using Elp.Config;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// アクションエリアのボタンに機能を追加するビヘイビア
    /// </summary>
    public class FavoriteSelectedButtonBehavior : Behavior<Button>
    {
        /// <summary>
        /// 右クリックメニュー削除項目の位置
        /// </summary>
        private const int ContextMenuDeleteItemNum = 1;

        /// <summary>
        /// サイズ設定登録ボタンが選択したのターゲット
        /// </summary>
        public static readonly DependencyProperty CurrentFavoriteInfoProperty
            = DependencyProperty.Register(nameof(CurrentFavoriteInfo), typeof(FavoriteInfo), typeof(FavoriteSelectedButtonBehavior));

        /// <summary>
        /// お気に入り範囲選択の右クリックメニュー
        /// </summary>
        public static readonly DependencyProperty FavoriteSelectAreaContextMenuProperty
            = DependencyProperty.Register(nameof(FavoriteSelectAreaContextMenu), typeof(ContextMenu), typeof(FavoriteSelectedButtonBehavior));

        /// <summary>
        /// お気に入り範囲選択のGrid
        /// </summary>
        public static readonly DependencyProperty FavoriteSelectAreaGridProperty
            = DependencyProperty.Register(nameof(FavoriteSelectAreaGrid), typeof(Grid), typeof(FavoriteSelectedButtonBehavior));

        /// <summary>
        /// お気に入り範囲選択の右クリックメニュー
        /// </summary>
        public ContextMenu FavoriteSelectAreaContextMenu
        {
            get => (ContextMenu)GetValue(FavoriteSelectAreaContextMenuProperty);
            set => SetValue(FavoriteSelectAreaContextMenuProperty, value);
        }

        /// <summary>
        /// お気に入り範囲選択のGrid
        /// </summary>
        public Grid FavoriteSelectAreaGrid
        {
            get => (Grid)GetValue(FavoriteSelectAreaGridProperty);
            set => SetValue(FavoriteSelectAreaGridProperty, value);
        }

        /// <summary>
        /// サイズ設定登録ボタンが選択したのターゲット
        /// </summary>
        public FavoriteInfo CurrentFavoriteInfo
        {
            get => (FavoriteInfo)GetValue(CurrentFavoriteInfoProperty);
            set => SetValue(CurrentFavoriteInfoProperty, value);
        }

        /// <summary>
        /// FavoriteSelectAreaGrid and FavoriteSelectAreaContextMenu must already be set here, since
        /// AddEventHandler subscribes to the grid at once and the handlers use the menu.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AddEventHandler();
        }

        /// <summary>
        /// Removes every handler, Loaded included; removing a handler that is not subscribed does
        /// nothing, so running this after Unloaded is harmless.
        /// </summary>
        protected override void OnDetaching()
        {
            RemoveEventHandler();
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        /// <summary>
        /// Loaded時の処理
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            //Behaviorが複数回読まれているとイベントが複数回発火するので一度クリアしてから付ける
            RemoveEventHandler();
            // RemoveEventHandler doesn't touch Loaded, so Loaded is removed here before
            // AddEventHandler adds it back, keeping exactly one Loaded subscription.
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AddEventHandler();
        }

        /// <summary>
        /// Unloaded時の処理
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // Everything except Loaded is unsubscribed, so the button's next Loaded restores the
            // handlers.
            RemoveEventHandler();
        }

        /// <summary>
        /// クリックしたときの処理
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                SetFavoriteInfoFromButton(button);
            }
        }

        /// <summary>
        /// お気に入り範囲選択Grid右クリック時イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void FavoriteSelectAreaGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click on the grid itself means no button is targeted, so delete is disabled
            // and the selection becomes an empty FavoriteInfo rather than null.
            ChangeContextMenuItemEnabled(FavoriteSelectAreaContextMenu, ContextMenuDeleteItemNum, false);
            CurrentFavoriteInfo = new FavoriteInfo();
        }

        /// <summary>
        /// 右クリック押下時の処理
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void AssociatedObject_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(sender is Button button)
            {
                // Focusing first lets the GotFocus and LostFocus handlers run before the explicit
                // set below, so this button's info is the value left in CurrentFavoriteInfo.
                button.Focus();
                SetFavoriteInfoFromButton(button);
                ChangeContextMenuItemEnabled(FavoriteSelectAreaContextMenu, ContextMenuDeleteItemNum, true);
                // Marking the preview handled also stops normal handlers of the bubbling
                // MouseRightButtonDown, so when the button sits inside the grid, the grid's
                // handler does not reset what was just chosen.
                e.Handled = true;
            }
        }

        /// <summary>
        /// LostFocus時の処理
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the button clears the choice the same way a right-click on the empty grid
            // does.
            ChangeContextMenuItemEnabled(FavoriteSelectAreaContextMenu, ContextMenuDeleteItemNum, false);
            CurrentFavoriteInfo = new FavoriteInfo();
        }

        /// <summary>
        /// GotFocus時の処理
        /// </summary>
        /// <param name="sender">イベント発火者</param>
        /// <param name="e">イベント発火者</param>
        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                // Keyboard focus alone is enough to choose the button, so tabbing onto it enables
                // delete just as a click would.
                SetFavoriteInfoFromButton(button);
                ChangeContextMenuItemEnabled(FavoriteSelectAreaContextMenu, ContextMenuDeleteItemNum, true);
            }
        }

        /// <summary>
        /// イベントハンドラ付ける集約
        /// </summary>
        private void AddEventHandler()
        {
            this.AssociatedObject.Click += AssociatedObject_Click;
            this.AssociatedObject.PreviewMouseRightButtonDown += AssociatedObject_PreviewMouseRightButtonDown;
            this.AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            this.AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            this.AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            // Throws if FavoriteSelectAreaGrid is still null at this point.
            FavoriteSelectAreaGrid.MouseRightButtonDown += FavoriteSelectAreaGrid_MouseRightButtonDown;
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// イベントハンドラを剥がす集約
        /// </summary>
        private void RemoveEventHandler()
        {
            this.AssociatedObject.Click -= AssociatedObject_Click;
            this.AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObject_PreviewMouseRightButtonDown;
            this.AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            this.AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            this.AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            FavoriteSelectAreaGrid.MouseRightButtonDown -= FavoriteSelectAreaGrid_MouseRightButtonDown;
        }

        /// <summary>
        /// コンテキストメニュー項目の活性を部品制御
        /// </summary>
        /// <param name="contextMenu">変更するコンテキストメニュー</param>
        /// <param name="collectionNum">複数項目の位置(0開始)</param>
        /// <param name="isEnabled">true:活性 false</param>
        private void ChangeContextMenuItemEnabled(ContextMenu contextMenu, int collectionNum, bool isEnabled)
        {
            // Items that are not a MenuItem, such as a separator, are left as they are.
            if (contextMenu.Items[collectionNum] is MenuItem)
            {
                ((MenuItem)contextMenu.Items[collectionNum]).IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// CurrentFavoriteInfoをセットする処理
        /// </summary>
        /// <param name="favoriteButton">サイズ設定登録ボタン</param>
        private void SetFavoriteInfoFromButton(Button favoriteButton)
        {
            // Buttons whose DataContext is not a FavoriteInfo leave CurrentFavoriteInfo unchanged.
            if (favoriteButton.DataContext is FavoriteInfo)
            {
                FavoriteInfo info = (FavoriteInfo)favoriteButton.DataContext;
                CurrentFavoriteInfo = info;
                // Setting the same info again raises no change, though the view model may since
                // hold another favorite (a hovered one), so the value is pushed every time.
                System.Windows.Data.BindingOperations.GetBindingExpression(this, CurrentFavoriteInfoProperty)?.UpdateSource();
            }
        }
    }
}
