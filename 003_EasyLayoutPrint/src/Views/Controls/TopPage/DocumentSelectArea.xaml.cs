/*
 * Declares bindable properties for a document selection area: the document list, the current
 * preview index, the thumbnail path list and the checkbox command. It has no logic of its own; its
 * XAML hands the values on to the DocumentSelect list it holds.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.TopPage
{
    /// <summary>
    /// DocumentSelectArea.xaml の相互作用ロジック
    /// </summary>
    public partial class DocumentSelectArea
    {
        #region " 依存プロパティ "

        /// <summary>
        /// 診療情報提供書等の文書一覧のItemsSourceに設定する
        /// </summary>
        public static readonly System.Windows.DependencyProperty FileManageItemsSourceProperty
            = System.Windows.DependencyProperty.Register(
                nameof(FileManageItemsSource),
                typeof(System.Collections.IEnumerable),
                typeof(DocumentSelectArea),
                new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// 表示中のプレビュー画像のインデックスをセットするプロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty PreviewCurrentIndexProperty
            = System.Windows.DependencyProperty.Register
            (nameof(PreviewCurrentIndex),
            typeof(int),
            typeof(DocumentSelectArea),
            new System.Windows.FrameworkPropertyMetadata(0, System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 選択した文書の添付文書のサムネイルのリストのItemsSourceのプロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty ThumbnailSourceProperty
            = System.Windows.DependencyProperty.Register(
                nameof(ThumbnailSource),
                typeof(System.Collections.Generic.IEnumerable<string>),
                typeof(DocumentSelectArea),
                new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// 診療情報提供書等の文書一覧チェックボックスがチェックされた時に実行するコマンド
        /// </summary>
        public static readonly System.Windows.DependencyProperty PreviewCheckBoxCheckedCommandProperty
            = System.Windows.DependencyProperty.Register(
                nameof(PreviewCheckBoxCheckedCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(DocumentSelectArea),
                new System.Windows.PropertyMetadata(null));
        #endregion

        #region " プロパティ "

        /// <summary>
        /// 診療情報提供書等の文書一覧のItemsSourceに設定する
        /// </summary>
        public System.Collections.IEnumerable FileManageItemsSource
        {
            // Declared as untyped IEnumerable, so any collection can be bound as the document
            // list.
            get => (System.Collections.IEnumerable)GetValue(FileManageItemsSourceProperty);
            set => SetValue(FileManageItemsSourceProperty, value);
        }

        /// <summary>
        /// 表示中のプレビュー画像のインデックスをセットするプロパティ
        /// </summary>
        public int PreviewCurrentIndex
        {
            // Starts at 0, unlike DocumentSelect's -1, and binds two-way by default, so changes
            // flow back to the bound source.
            get => (int)GetValue(PreviewCurrentIndexProperty);
            set => SetValue(PreviewCurrentIndexProperty, value);
        }

        /// <summary>
        /// 選択した文書の添付文書のサムネイルのリストのItemsSourceのプロパティ
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> ThumbnailSource
        {
            // Typed as a sequence of strings, so a bound source must supply string items, not
            // Thumbnail objects.
            get => (System.Collections.Generic.IEnumerable<string>)GetValue(ThumbnailSourceProperty);
            set => SetValue(ThumbnailSourceProperty, value);
        }

        /// <summary>
        /// 診療情報提供書等の文書一覧チェックボックスがチェックされた時に実行するコマンド
        /// </summary>
        public System.Windows.Input.ICommand PreviewCheckBoxCheckedCommand
        {
            // Stored for binding only; nothing in this class calls it.
            get => (System.Windows.Input.ICommand)GetValue(PreviewCheckBoxCheckedCommandProperty);
            set => SetValue(PreviewCheckBoxCheckedCommandProperty, value);
        }

        #endregion

        #region " コンストラクタ "

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DocumentSelectArea()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
