/*
 * Keeps keyboard focus on the document-selection CheckBox in each row of a document list box and
 * scrolls that list to newly added documents. Each row's CheckBox has its own behaviour instance.
 * On Loaded it finds its ListBoxItem and hooks that item's mouse-down, the list box's keyboard
 * focus and the list box's Items changes, and Unloaded removes all of these again. Focus goes to
 * the CheckBox only when its XpsFileManagement data reports IsFocused. Giving a CheckBox focus
 * writes its document's index into PreviewCurrentIndex, and any change to that index tries to
 * refocus the CheckBox.
 */
namespace EasyLayoutPrint.Views.Behaviors
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using Elp.Config;

    /// <summary>
    /// ドキュメント選択用のチェックボックスの制御を拡張
    /// </summary>
    public class DocumentSelectCheckBoxBehavior : Behavior<CheckBox>
    {
        #region 変数
        /// <summary>
        /// チェックボックスがクリックされたアイテム
        /// </summary>
        private System.Windows.Controls.ListBoxItem item;
        #endregion

        #region 添付プロパティ
        #region PreviewCurrentIndex 依存関係プロパティ
        /// <summary>
        /// PreviewCurrentIndex 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty PreviewCurrentIndexProperty = DependencyProperty.RegisterAttached(
            nameof(PreviewCurrentIndex),
            typeof(int),
            typeof(DocumentSelectCheckBoxBehavior),
            new PropertyMetadata(0, OnPropertyChanged));
        #endregion

        #region FileManageItemsSource  依存関係プロパティ
        /// <summary>
        /// FileManageItemsSource 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty FileManageItemsSourceProperty = DependencyProperty.Register(
            nameof(FileManageItemsSource),
            typeof(IEnumerable),
            typeof(DocumentSelectCheckBoxBehavior),
            new PropertyMetadata(null));
        #region DocumentSelectListbox 依存関係プロパティ
        /// <summary>
        /// DocumentSelectListbox 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty DocumentSelectListboxProperty = DependencyProperty.Register(
            nameof(DocumentSelectListbox),
            typeof(ListBox),
            typeof(DocumentSelectCheckBoxBehavior),
            new PropertyMetadata(null));
        #endregion
        #endregion
        #endregion
        #region プロパティ
        /// <summary>
        /// 作業中のドキュメントのプレビュー画像のインデックスを取得または設定する
        /// </summary>
        public int PreviewCurrentIndex
        {
            get { return (int)GetValue(PreviewCurrentIndexProperty); }
            set { SetValue(PreviewCurrentIndexProperty, value); }
        }

        /// <summary>
        /// 作業中のドキュメントの情報
        /// </summary>
        public IEnumerable FileManageItemsSource
        {
            get { return (IEnumerable)this.GetValue(FileManageItemsSourceProperty); }
            set { base.SetValue(FileManageItemsSourceProperty, value); }
        }

        /// <summary>
        /// 作業中のドキュメント
        /// </summary>
        public ListBox DocumentSelectListbox
        {
            get { return (ListBox)GetValue(DocumentSelectListboxProperty); }
            set { SetValue(DocumentSelectListboxProperty, value); }
        }
        #endregion
        #region アタッチ・デタッチ
        /// <summary>
        /// アタッチ時の処理
        /// </summary>
        protected override void OnAttached()
        {
            // Only the CheckBox's own events are hooked here; the item and list box are hooked on
            // Loaded because the template has not produced them yet.
            base.OnAttached();

            // ロード後に生成されるため、ロード時に取得する
            this.AssociatedObject.GotFocus += this.AssociatedObject_GotFocus;
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;

            // ListView仮想化のためロード・アンロードイベントに変更
            this.AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
        }

        /// <summary>
        /// デタッチ時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            // Also runs from Unloaded, so it must undo everything Loaded added; the item and list
            // box are unhooked only when they were found.
            this.AssociatedObject.GotFocus -= this.AssociatedObject_GotFocus;
            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;

            // ロード時に追加した分を削除
            if (this.item != null)
            {
                this.item.PreviewMouseDown -= this.Item_PreviewMouseDown;
            }

            if (this.DocumentSelectListbox != null)
            {
                // Removes this row's handlers from the list box that all rows share, so an
                // unloaded row no longer refocuses or scrolls it.
                this.DocumentSelectListbox.GotKeyboardFocus -= this.DocumentSelectListbox_GotKeyboardFocus;
                ((INotifyCollectionChanged)this.DocumentSelectListbox.Items).CollectionChanged -= this.DocumentSelectCheckBoxBehavior_CollectionChanged;
            }

            base.OnDetaching();
        }
        #endregion
        #region イベントハンドラ
        /// <summary>
        /// 値が変更時に呼ばれる
        /// チェックボックスにフォーカスを再設定する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when PreviewCurrentIndex actually changes, whether from a binding or from
            // the GotFocus handler below.
            var behavior = (DocumentSelectCheckBoxBehavior)sender;
            behavior?.SetCheckBoxFocus();
        }

        /// <summary>
        /// 非表示時
        /// 仮想化のためアンロードでデタッチ
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // Rows recycled by virtualization unload, and this removes their handlers from the
            // shared list box and item.
            this.OnDetaching();

            // 再ロード時に再度フックするため、ロードイベントのみ戻す
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
        }

        /// <summary>
        /// 画面表示時
        /// ListBoxItemを取得し、ダブルクリック時のイベントを追加する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // アンロードで外したチェックボックス自身のイベントを戻す（重複登録を避ける）
            this.AssociatedObject.GotFocus -= this.AssociatedObject_GotFocus;
            this.AssociatedObject.GotFocus += this.AssociatedObject_GotFocus;
            this.AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;
            this.AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;

            // CheckBox→ContentPresenter→ListBoxItem
            var frameworkElement = this.AssociatedObject.TemplatedParent as FrameworkElement;
            // The CheckBox sits in a ContentPresenter inside the ListBoxItem, so two
            // TemplatedParent steps reach the item; any other layout leaves item null and skips
            // the mouse hook.
            this.item = frameworkElement?.TemplatedParent as System.Windows.Controls.ListBoxItem;

            if (this.item != null)
            {
                // PreviewMouseDown tunnels, so the handler selects the item and refocuses the
                // CheckBox before the ListBoxItem handles the press itself.
                this.item.PreviewMouseDown += this.Item_PreviewMouseDown;
            }

            if (this.DocumentSelectListbox != null)
            {
                // Every loaded row subscribes separately, so one focus change or one added
                // document runs these handlers once per loaded row.
                this.DocumentSelectListbox.GotKeyboardFocus += this.DocumentSelectListbox_GotKeyboardFocus;
                ((INotifyCollectionChanged)this.DocumentSelectListbox.Items).CollectionChanged += this.DocumentSelectCheckBoxBehavior_CollectionChanged;
            }

            // Applies focus as soon as the row appears, for the row whose document is marked
            // IsFocused.
            this.SetCheckBoxFocus();
        }

        /// <summary>
        /// フォーカス変更時、改めてチェックボックスにフォーカスを当てる
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void DocumentSelectListbox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // 前回のフォーカスグループ内であればnameは同じ
            // チェックボックスのみ再度フォーカスを設定
            var oldFocusName = (e?.OldFocus as CheckBox)?.Name;
            // Rows from the same template share the CheckBox Name, so focus moving between row
            // CheckBoxes is left alone; focus coming from any other element, or no element, is
            // pulled back to the CheckBox.
            if (!this.AssociatedObject.Name.Equals(oldFocusName, System.StringComparison.Ordinal))
            {
                SetCheckBoxFocus();
            }
        }

        /// <summary>
        /// リストアイテムのマウス押下時の処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void Item_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 選択の切り替え前にアイテムを選択状態としておく
            this.item.IsSelected = true;

            // カーソルキーによるページの切り替え時にフォーカスが外れるのを阻止
            this.SetCheckBoxFocus();
        }

        /// <summary>
        /// CollectionChanged時の動作
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void DocumentSelectCheckBoxBehavior_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // 追加時だけスクロールする
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                // Removals, moves, replacements and resets do not scroll the list.
                return;
            }

            // Only the first added item is scrolled into view when several arrive in one
            // notification.
            this.DocumentSelectListbox.ScrollIntoView(e.NewItems[0]);
        }
        #endregion

        #region 画面フォーカス制御
        /// <summary>
        /// 下部プレビュー画像からチェックボックスにフォーカス
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            // Any other collection type leaves PreviewCurrentIndex unchanged.
            var fileManageItemsSource = this.FileManageItemsSource as ObservableCollection<XpsFileManagement>;

            if (!(this.AssociatedObject.DataContext is XpsFileManagement xpsFileManagement))
            {
                return;
            }

            if (fileManageItemsSource != null)
            {
                // IndexOf returns -1 when the document is not in the collection; setting the same
                // index again does not fire the change callback.
                this.PreviewCurrentIndex = fileManageItemsSource.IndexOf(xpsFileManagement);
            }
        }

        /// <summary>
        /// チェックボックスにフォーカスを再設定する
        /// </summary>
        private void SetCheckBoxFocus()
        {
            // AssociatedObject is null once the behaviour is detached, so late property changes do
            // nothing.
            if (this.AssociatedObject == null)
            {
                return;
            }

            if (!(this.AssociatedObject.DataContext is XpsFileManagement xpsFileManagement))
            {
                return;
            }

            // Only the row whose document is marked IsFocused takes focus; other rows do nothing.
            if (xpsFileManagement.IsFocused)
            {
                this.AssociatedObject.Focus();
            }
        }
        #endregion
    }
}
