/*
 * Scrolls the ScrollViewer this behaviour is attached to so that the page elements the user
 * selects come into view. Setting EditPage subscribes the behaviour to that page's
 * SelectedListBoxItemCollection and unsubscribes it from the page it replaces. Each time the
 * selection changes, and only while EnableAutoScroll is true, every selected element is searched
 * for its first RelativeCanvas. That canvas's size, plus its image position when
 * SetScrollPositionMode is true, becomes the rectangle passed to BringIntoView.
 */
namespace EasyLayoutPrint.Views.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    using Elp.Config;
    using Elp.Pages;
    using Elp.Util;
    using Views.Controls.EditPage;

    /// <summary>
    /// 要素選択状態の変化に連動してスクロール位置を自動変更する機能を提供します。
    /// </summary>
    public class AutoScrollToSelectedElementsBehaviorForFL : Behavior<ScrollViewer>
    {
        #region 添付プロパティ

        /// <summary>
        /// EnableAutoScroll 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty EnableAutoScrollProperty = DependencyProperty.Register(
            nameof(EnableAutoScroll),
            typeof(bool),
            typeof(AutoScrollToSelectedElementsBehaviorForFL),
            new PropertyMetadata(false));

        /// <summary>
        /// EditPage 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty EditPageProperty = DependencyProperty.Register(
            nameof(EditPage),
            typeof(EditPageBase),
            typeof(AutoScrollToSelectedElementsBehaviorForFL),
            new PropertyMetadata(null, OnEditPageChanged));

        /// <summary>
        /// ViewScalingRate 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty ViewScalingRateProperty = DependencyProperty.Register(
            nameof(ViewScalingRate),
            typeof(double),
            typeof(AutoScrollToSelectedElementsBehaviorForFL),
            new PropertyMetadata(1.0));

        /// <summary>
        /// SetScrollPositionMode 依存関係プロパティを表します。
        /// </summary>
        public static readonly DependencyProperty SetScrollPositionModeProperty = DependencyProperty.Register(
            nameof(SetScrollPositionMode),
            typeof(bool),
            typeof(AutoScrollToSelectedElementsBehaviorForFL),
            new PropertyMetadata(false));
        #endregion

        #region プロパティ
        /// <summary>
        /// 自動スクロール機能を有効にするかを取得または設定します。
        /// </summary>
        public bool EnableAutoScroll
        {
            get { return (bool)GetValue(EnableAutoScrollProperty); }
            set { SetValue(EnableAutoScrollProperty, value); }
        }

        /// <summary>
        /// 編集用のページを取得または設定します。
        /// </summary>
        public EditPageBase EditPage
        {
            get { return (EditPageBase)GetValue(EditPageProperty); }
            set { SetValue(EditPageProperty, value); }
        }

        /// <summary>
        /// 表示倍率を取得または設定します。
        /// </summary>
        public double ViewScalingRate
        {
            get { return (double)GetValue(ViewScalingRateProperty); }
            set { SetValue(ViewScalingRateProperty, value); }
        }

        /// <summary>
        /// スクロール位置を設定するモードにするかの設定
        /// false:スクロールが必要かを判定し必要な場合は、画面内に全体が表示されるように自動スクロールする
        /// true:要素の表示先頭位置にスクロール
        /// </summary>
        public bool SetScrollPositionMode
        {
            // Read for each element every time the selection changes, so switching modes takes
            // effect at the next selection change.
            get { return (bool)GetValue(SetScrollPositionModeProperty); }
            set { SetValue(SetScrollPositionModeProperty, value); }
        }
        #endregion

        #region オーバーライド
        /// <summary>
        /// アタッチ時の処理
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (this.EditPage != null)
            {
                this.EditPage.SelectedListBoxItemCollection.CollectionChanged -= this.OnSelectedElementsCollectionChanged;
                this.EditPage.SelectedListBoxItemCollection.CollectionChanged += this.OnSelectedElementsCollectionChanged;
            }
        }

        /// <summary>
        /// デタッチ時の処理
        /// </summary>
        protected override void OnDetaching()
        {
            if (this.EditPage != null)
            {
                this.EditPage.SelectedListBoxItemCollection.CollectionChanged -= this.OnSelectedElementsCollectionChanged;
            }

            base.OnDetaching();
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// EditPageが変更された際に呼ばれる
        /// </summary>
        /// <param name="d">依存関係オブジェクト</param>
        /// <param name="e">引数</param>
        private static void OnEditPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Registered as a property-changed callback, so d is normally this type; any other
            // object is ignored.
            if (!(d is AutoScrollToSelectedElementsBehaviorForFL behavior))
            {
                return;
            }

            EditPageBase newValue = e.NewValue as EditPageBase;
            EditPageBase oldValue = e.OldValue as EditPageBase;

            // EditPageが変更された際は、コレクションのイベント発生をハンドルする。
            if (newValue != null)
            {
                // The handler is an instance method, so the page's collection holds a reference to
                // this behaviour until it is removed below.
                newValue.SelectedListBoxItemCollection.CollectionChanged += behavior.OnSelectedElementsCollectionChanged;
            }

            if (oldValue != null)
            {
                // Removing the handler from the replaced page stops its selection changes from
                // scrolling this view and releases its reference to the behaviour.
                oldValue.SelectedListBoxItemCollection.CollectionChanged -= behavior.OnSelectedElementsCollectionChanged;
            }
        }

        /// <summary>
        /// 選択ページ要素のコレクション変更時の処理
        /// 選択要素に連動して、スクロール位置を変更する
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">送信引数</param>
        private void OnSelectedElementsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection, including an element being removed, rescrolls to every
            // element still selected; an empty selection does nothing.
            if (this.EnableAutoScroll && this.EditPage.SelectedListBoxItemCollection.Any())
            {
                this.EditPage.SelectedListBoxItemCollection.ForEach(
                    element =>
                    {
                        // Searches depth-first through the element's visual subtree, so only the
                        // first RelativeCanvas found is used.
                        RelativeCanvas relativeCanvas = SearchView<RelativeCanvas>(element);
                        // Without a canvas the rectangle is 1 by 1 at the element's origin, which
                        // brings just its top-left corner into view.
                        double width = relativeCanvas?.ActualWidth ?? 1;
                        double height = relativeCanvas?.ActualHeight ?? 1;
                        double left = 0;
                        double top = 0;

                        // In this mode the rectangle starts at the image's Left and Top instead of
                        // the element's origin, for example (120, 40) with the canvas's width and
                        // height.
                        if (SetScrollPositionMode && relativeCanvas != null && relativeCanvas.DataContext is ImageInfo image)
                        {
                            left = image.Left;
                            top = image.Top;
                        }

                        // The rectangle is in the element's own coordinates; when several elements
                        // are selected each is requested in turn, so the last one decides where
                        // the view ends up.
                        element.BringIntoView(new Rect(left, top, width, height));
                    });
            }
        }

        /// <summary>
        /// Visualの特定型のオブジェクトを検索する
        /// </summary>
        /// <typeparam name="T">Visualの型</typeparam>
        /// <param name="view">検索対象</param>
        /// <param name="filter">検索条件(指定すると、器状条件に一致したもののみが検索対象になる)。条件は複数指定可能で、全てに一致したものが検索対象となる(AND条件)</param>
        /// <returns>
        /// 引数の型で見つかったオブジェクト
        /// </returns>
        private static T SearchView<T>(Visual view, Dictionary<DependencyProperty, object> filter = null)
            where T : Visual
        {
            // Stays null when nothing in the subtree matches, which callers treat as not found.
            T find = default(T);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(view); i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(view, i);

                // Viewが検索対象の場合
                if (child is T)
                {
                    // キャストして格納
                    T traget = (T)child;

                    // 条件が指定されていない場合は即リターン
                    if (filter == null)
                    {
                        find = traget;
                        break;
                    }

                    // 条件が指定されている場合、全ての条件が一致した時だけ検索対象とする
                    if (!filter.All(p => p.Value.Equals(traget.GetValue(p.Key))))
                    {
                        // A child of type T that fails the filter is skipped along with its whole
                        // subtree; the search does not look inside it.
                        continue;
                    }

                    find = traget;
                    break;
                }

                // Children that are not of type T are searched recursively, so a match deeper
                // under an earlier child wins over a shallower one under a later child.
                find = SearchView<T>(child, filter);

                // 見つかったらループを抜ける
                if (find != null)
                {
                    break;
                }
            }

            return find;
        }

        #endregion
    }
}
