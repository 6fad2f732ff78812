/*
 * Document list control that accepts file drops and exposes bindable properties for its items,
 * preview index and checkbox command. The ListBox takes its items from FileManageItemsSource
 * through an element binding. Drops are passed to MainViewModel.OnDragAndDrop when that view model
 * is the DataContext, and drag-overs that carry files are marked handled while tunnelling. Touch
 * boundary feedback from the ListBox is swallowed.
 */
using System.Windows;
using System.Windows.Controls;


namespace EasyLayoutPrint.Views.Controls.TopPage
{
    /// <summary>
    /// DocumentSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class DocumentSelect
    {
        #region " 依存プロパティ "

        /// <summary>
        /// 診療情報提供書等の文書一覧のItemsSourceに設定する
        /// </summary>
        public static readonly System.Windows.DependencyProperty FileManageItemsSourceProperty
            = System.Windows.DependencyProperty.Register(
                nameof(FileManageItemsSource),
                typeof(System.Collections.IEnumerable),
                typeof(DocumentSelect),
                new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// 表示中のプレビュー画像のインデックスをセットするプロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty PreviewCurrentIndexProperty
            = System.Windows.DependencyProperty.Register
            (nameof(PreviewCurrentIndex),
            typeof(int),
            typeof(DocumentSelect),
            new System.Windows.FrameworkPropertyMetadata(-1, System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 診療情報提供書等の文書一覧チェックボックスがチェックされた時に実行するコマンド
        /// </summary>
        public static readonly System.Windows.DependencyProperty PreviewCheckBoxCheckedCommandProperty
            = System.Windows.DependencyProperty.Register(
                nameof(PreviewCheckBoxCheckedCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(DocumentSelect),
                new System.Windows.PropertyMetadata(null));
        #endregion

        #region " プロパティ "

        /// <summary>
        /// 診療情報提供書等の文書一覧のItemsSourceに設定する
        /// </summary>
        public System.Collections.IEnumerable FileManageItemsSource
        {
            // Declared as untyped IEnumerable, so any collection can be bound as the list's items.
            get => (System.Collections.IEnumerable)GetValue(FileManageItemsSourceProperty);
            set => SetValue(FileManageItemsSourceProperty, value);
        }

        /// <summary>
        /// 表示中のプレビュー画像のインデックスをセットするプロパティ
        /// </summary>
        public int PreviewCurrentIndex
        {
            // Starts at -1 and binds two-way by default, so a bound source receives changes made
            // through the control.
            get => (int)GetValue(PreviewCurrentIndexProperty);
            set => SetValue(PreviewCurrentIndexProperty, value);
        }

        /// <summary>
        /// 診療情報提供書等の文書一覧チェックボックスがチェックされた時に実行するコマンド
        /// </summary>
        public System.Windows.Input.ICommand PreviewCheckBoxCheckedCommand
        {
            // Holds the command for the list checkboxes; a null command means nothing is run.
            get => (System.Windows.Input.ICommand)GetValue(PreviewCheckBoxCheckedCommandProperty);
            set => SetValue(PreviewCheckBoxCheckedCommandProperty, value);
        }

        #endregion

        #region " コンストラクタ "

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DocumentSelect()
        {
            this.InitializeComponent();

            // 原因不明で落ちることがあるので捕まえる
            this.MyListBox.ManipulationBoundaryFeedback += MyListBox_ManipulationBoundaryFeedback;

        }

        #endregion

        private void WindowDrop(object sender, DragEventArgs e)
        {
            // A drop is ignored unless the DataContext is a MainViewModel.
            if (this.DataContext is ViewModels.MainViewModel viewModel)
            {
                viewModel.OnDragAndDrop(sender, e);
            }
        }

        private void WindowPreviewDragOver(object sender, DragEventArgs e)
        {
            // The true argument also accepts data that can be converted to a file list. Marking
            // the tunnelling event handled stops child elements from receiving DragOver for files,
            // so they cannot change its drag effects; other data passes through.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                e.Handled = true;
            }
        }

        private void MyListBox_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling this event stops WPF from shifting the window when touch panning reaches
            // the edge of the list.
            e.Handled = true;
        }
    }
}
