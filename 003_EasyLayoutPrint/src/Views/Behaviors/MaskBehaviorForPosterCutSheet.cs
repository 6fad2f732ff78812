/*
 * Extends MaskBehavior for the poster layout screen. Whenever the edit page's selected item
 * collection changes, it sets the inherited Opacity to 0.5 if anything is selected and to 1
 * otherwise, then calls UpdateMask. The collection subscription depends only on the EditPage
 * property and moves from the old page to the new one when that property changes.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Controls.EditPage;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ポスター割り付け画面におけるマスクのBehavior
    /// </summary>
    public class MaskBehaviorForPosterCutSheet : MaskBehavior
    {
        #region プロパティ

        /// <summary>
        /// EditPageプロパティ
        /// </summary>
        public static readonly DependencyProperty EditPageProperty = DependencyProperty.Register(
            nameof(EditPage),
            typeof(EditPageBase),
            typeof(MaskBehaviorForPosterCutSheet),
            new PropertyMetadata(null, OnEditPageChanged));

        /// <summary>
        /// EditPageプロパティ
        /// </summary>
        public EditPageBase EditPage
        {
            get { return (EditPageBase)GetValue(EditPageProperty); }
            set { SetValue(EditPageProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }

        private static void OnEditPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback receives the behavior only as d, so it must cast before
            // subscribing its instance handler.
            if (!(d is MaskBehaviorForPosterCutSheet behavior)) { return; }

            EditPageBase newPage = e.NewValue as EditPageBase;
            EditPageBase oldPage = e.OldValue as EditPageBase;

            if (newPage != null)
            {
                // The handler reads EditPage rather than sender, and EditPage is already the new
                // page when any later change arrives.
                newPage.SelectedListBoxItemCollection.CollectionChanged += behavior.OnSelectedElementsCollectionChanged;
            }
            if (oldPage != null)
            {
                // Unsubscribing stops the old page's changes from driving the mask; setting
                // EditPage to null leaves no page subscribed.
                oldPage.SelectedListBoxItemCollection.CollectionChanged -= behavior.OnSelectedElementsCollectionChanged;
            }
        }

        /// <summary>
        /// ページ編集画面の選択中アイテムコレクション変更時に呼ばれる処理
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">コレクションイベント引数</param>
        private void OnSelectedElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any() looks at the collection as it stands after the change, whatever kind of change
            // it was.
            if (this.AssociatedObject == null) { return; }
            if (EditPage.SelectedListBoxItemCollection.Any())
            {
                this.Opacity = 0.5;
            }
            else
            {
                this.Opacity = 1;
            }
            UpdateMask();
        }
    }
}
