/*
 * Keeps a preview control's displayed thumbnail in step with a bound thumbnail collection and a
 * current index. Changes to ThumbnailSource and to DisplayThumbnailIndex both go through
 * SetDisplayThumbnailPath, which copies the item at the index into read-only DisplayThumbnailInfo
 * only when the index is in range. Replacing the collection also updates PageCount and
 * HasThumbnailSource, resets the index to 0, and moves the CollectionChanged subscription from the
 * old collection to the new one. PageCount's change callback derives HasElements, and the
 * subscription is released when the control is unloaded.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;


namespace EasyLayoutPrint.Views.Controls.TopPage
{
    /// <summary>
    /// DocumentPreview.xaml の相互作用ロジック
    /// </summary>
    public partial class DocumentPreview
    {
        #region " 依存プロパティ "

        /// <summary>
        /// プレビューサムネイルのリスト
        /// </summary>
        public static readonly System.Windows.DependencyProperty ThumbnailSourceProperty
            = System.Windows.DependencyProperty.Register(
                nameof(ThumbnailSource),
                typeof(ObservableCollection<Elp.Config.Thumbnail>),
                typeof(DocumentPreview),
                new System.Windows.PropertyMetadata(null, OnThumbnailSourceChanged));

        /// <summary>
        /// 現在のページ番号プロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty DisplayThumbnailIndexProperty
            = System.Windows.DependencyProperty.Register
            (nameof(DisplayThumbnailIndex),
            typeof(int),
            typeof(DocumentPreview),
            new System.Windows.PropertyMetadata(0, OnDisplayThumbnailIndexChanged));

        /// <summary>表示しているサムネイル情報の依存プロパティキー</summary>
        public static readonly System.Windows.DependencyPropertyKey DisplayThumbnailInfoPropertyKey =
            System.Windows.DependencyProperty.RegisterReadOnly(
                nameof(DisplayThumbnailInfo),
                typeof(Elp.Config.Thumbnail),
                typeof(DocumentPreview),
                new System.Windows.FrameworkPropertyMetadata(new Elp.Config.Thumbnail(null, null, false), System.Windows.FrameworkPropertyMetadataOptions.None));

        /// <summary>表示しているサムネイル情報の依存プロパティ</summary>
        public static readonly System.Windows.DependencyProperty DisplayThumbnailInfoProperty =
            DisplayThumbnailInfoPropertyKey.DependencyProperty;

        /// <summary>選択中のファイルのページ数の依存プロパティキー</summary>
        public static readonly System.Windows.DependencyPropertyKey PageCountPropertyKey =
            System.Windows.DependencyProperty.RegisterReadOnly(
                nameof(PageCount),
                typeof(int),
                typeof(DocumentPreview),
                new System.Windows.FrameworkPropertyMetadata(0, System.Windows.FrameworkPropertyMetadataOptions.None, OnPageCountChanged));

        /// <summary>選択中のファイルのページ数の依存プロパティ</summary>
        public static readonly System.Windows.DependencyProperty PageCountProperty
            = PageCountPropertyKey.DependencyProperty;

        /// <summary>
        /// 文書内に要素があるかどうかのプロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty HasElementsProperty
            = System.Windows.DependencyProperty.Register(
                nameof(HasElements),
                typeof(bool),
                typeof(DocumentPreview),
                new System.Windows.PropertyMetadata(true));

        /// <summary>
        /// サムネイルのリストがあるかどうかのプロパティ
        /// </summary>
        public static readonly System.Windows.DependencyProperty HasThumbnailSourceProperty
            = System.Windows.DependencyProperty.Register(
                nameof(HasThumbnailSource),
                typeof(bool),
                typeof(DocumentPreview),
                new System.Windows.PropertyMetadata(false));

        #endregion

        #region " プロパティ "

        /// <summary>表示しているサムネイル情報</summary>
        public Elp.Config.Thumbnail DisplayThumbnailInfo
        {
            // The default is one Thumbnail instance held in static metadata, so every control
            // shares it until a real item is shown.
            get => (Elp.Config.Thumbnail)GetValue(DisplayThumbnailInfoProperty);
            private set => SetValue(DisplayThumbnailInfoPropertyKey, value);
        }

        /// <summary>
        /// サムネイル表示中のページ番号（0からカウント）
        /// </summary>
        public int DisplayThumbnailIndex
        {
            // Only values from 0 to Count - 1 change the displayed thumbnail; any other value
            // leaves the previous DisplayThumbnailInfo in place.
            get => (int)GetValue(DisplayThumbnailIndexProperty);
            set => SetValue(DisplayThumbnailIndexProperty, value);
        }

        /// <summary>
        /// プレビューサムネイルのリスト
        /// </summary>
        public ObservableCollection<Elp.Config.Thumbnail> ThumbnailSource
        {
            get => (ObservableCollection<Elp.Config.Thumbnail>)GetValue(ThumbnailSourceProperty);
            set => SetValue(ThumbnailSourceProperty, value);
        }

        /// <summary>
        /// 印刷物のページ数。
        /// </summary>
        public int PageCount
        {
            // Written only from OnThumbnailSourceChanged, as the item count of the collection at
            // the moment it is assigned.
            get { return (int)GetValue(PageCountProperty); }
            private set { SetValue(PageCountPropertyKey, value); }
        }

        /// <summary>
        /// 文書内に要素があるかどうかのプロパティ
        /// </summary>
        public bool HasElements
        {
            // Starts as true and becomes false once PageCount changes to 0 or 1, through
            // OnPageCountChanged.
            get => (bool)GetValue(HasElementsProperty);
            set => SetValue(HasElementsProperty, value);
        }

        /// <summary>
        /// サムネイルのリストがあるかどうかのプロパティ
        /// </summary>
        public bool HasThumbnailSource
        {
            get => (bool)GetValue(HasThumbnailSourceProperty);
            set => SetValue(HasThumbnailSourceProperty, value);
        }

        #endregion


        #region " コンストラクタ "

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DocumentPreview()
        {
            this.InitializeComponent();

            // Unloaded時に解除したいのでここでイベント登録
            this.Unloaded += OnUnloaded;
        }

        #endregion

        #region " ハンドラ "

        /// <summary>
        /// 文書プレビュー依存プロパティ DisplayThumbnailIndexの変更ハンドラ
        /// </summary>
        /// <param name="d">変更された依存プロパティのオブジェクト</param>
        /// <param name="e">変更された依存プロパティの情報</param>
        private static void OnDisplayThumbnailIndexChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (d is DocumentPreview && e.NewValue is int)
            {
                DocumentPreview self = (DocumentPreview)d;
                int newValue = (int)e.NewValue;
                // Reads the current ThumbnailSource; a null collection or an out-of-range index
                // leaves the display unchanged.
                self.SetDisplayThumbnailPath(self.ThumbnailSource, newValue);
            }
        }

        /// <summary>
        /// 文書プレビュー依存プロパティ ThumbnailSourceの変更ハンドラ
        /// </summary>
        /// <param name="d">変更された依存プロパティのオブジェクト</param>
        /// <param name="e">変更された依存プロパティの情報</param>
        private static void OnThumbnailSourceChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A null new value fails the type test and is handled by the branch after this one.
            if (d is DocumentPreview && e.NewValue is ObservableCollection<Elp.Config.Thumbnail>)
            {
                DocumentPreview self = (DocumentPreview)d;
                var newValue = (ObservableCollection<Elp.Config.Thumbnail>)e.NewValue;
                // Shows the item at the old index first; setting the index to 0 then raises the
                // index callback and shows item 0 if the index changed. Example: index 3 and a new
                // list of 2 items gives an out-of-range first call, then index 0 shows item 0. An
                // empty list shows nothing, keeps the previous info and sets HasThumbnailSource
                // false.
                self.SetDisplayThumbnailPath(newValue, self.DisplayThumbnailIndex);
                self.PageCount = newValue.Count();
                self.DisplayThumbnailIndex = 0;
                self.HasThumbnailSource = (newValue.Count() > 0);
                // Stops the control from reacting to a collection it is no longer bound to.
                if (e.OldValue != null)
                {
                    ((ObservableCollection<Elp.Config.Thumbnail>)e.OldValue).CollectionChanged -= self.ThumbnailSource_CollectionChanged;
                }
                // ThumbnailSource already holds newValue here, so the new collection is the one
                // subscribed.
                self.ThumbnailSource.CollectionChanged += self.ThumbnailSource_CollectionChanged;
            }
            else if (d is DocumentPreview && e.NewValue == null)
            {
                DocumentPreview self = (DocumentPreview)d;
                if (e.OldValue is ObservableCollection<Elp.Config.Thumbnail> oldValue)
                {
                    oldValue.CollectionChanged -= self.ThumbnailSource_CollectionChanged;
                }
                self.PageCount = 0;
                self.HasThumbnailSource = false;
            }
        }

        /// <summary>
        /// 文書プレビュー依存プロパティ PageCountの変更ハンドラ（読み取り専用の依存プロパティ）
        /// </summary>
        /// <param name="d">変更された依存プロパティのオブジェクト</param>
        /// <param name="e">変更された依存プロパティの情報</param>
        private static void OnPageCountChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (d is DocumentPreview && e.NewValue is int)
            {
                DocumentPreview self = (DocumentPreview)d;
                int newValue = (int)e.NewValue;
                // Example: a PageCount of 1 gives false and 2 gives true, so the flag means there
                // is more than one page.
                self.HasElements = (newValue > 1);
            }
        }

        /// <summary>
        /// Unloaded時にイベント解除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // オブジェクトが破棄されるときにイベント解除
            if (this.ThumbnailSource != null)
            {
                // Drops the collection's reference to this control through the handler.
                this.ThumbnailSource.CollectionChanged -= this.ThumbnailSource_CollectionChanged;
            }
            // Detaches itself, so this cleanup runs once per control instance.
            this.Unloaded -= OnUnloaded;
        }

        /// <summary>
        /// サムネイルのリスト変更時に表示中のサムネイル情報を更新するハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThumbnailSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewStartingIndex is the position of added or replaced items and -1 for removals and
            // resets. Example: with index 2 shown, replacing item 2 refreshes the display;
            // removing an item does not.
            if (DisplayThumbnailIndex == e.NewStartingIndex)
            {
                SetDisplayThumbnailPath(ThumbnailSource, DisplayThumbnailIndex);
            }
        }

        #endregion

        #region " Private メソッド "

        /// <summary>
        /// インデックスで指定されたパスをDisplayThumbnailInfoに格納するメソッド
        /// </summary>
        private void SetDisplayThumbnailPath(ObservableCollection<Elp.Config.Thumbnail> thumbnailCollection, int index)
        {
            // The bounds check makes out-of-range and null inputs do nothing instead of throwing.
            if (thumbnailCollection != null && index >= 0 && index < thumbnailCollection.Count())
            {
                var info = thumbnailCollection[index];
                DisplayThumbnailInfo = info;
            }
        }

        #endregion
    }
}
