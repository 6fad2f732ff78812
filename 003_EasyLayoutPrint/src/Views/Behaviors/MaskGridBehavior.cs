/*
 * Dims the Grid it is attached to while the edit page has selected items. Each change of the
 * page's selected item collection sets the Grid's Opacity to 0.5 when something is selected and
 * back to 1 when the selection empties. Changing EditPage moves the collection subscription from
 * the old page to the new one, while attaching and detaching leave the subscription as it is.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Controls.EditPage;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ポスター割り付けタブでのマスクのビヘイビア
    /// </summary>
    public class MaskGridBehavior : Behavior<Grid>
    {
        /// <summary>
        /// EditPageプロパティ
        /// </summary>
        public static readonly DependencyProperty EditPageProperty = DependencyProperty.Register(
            nameof(EditPage),
            typeof(EditPageBase),
            typeof(MaskGridBehavior),
            new PropertyMetadata(null, OnEditPageChanged));

        /// <summary>
        /// EditPageプロパティ
        /// </summary>
        public EditPageBase EditPage
        {
            get { return (EditPageBase)GetValue(EditPageProperty); }
            set { SetValue(EditPageProperty, value); }
        }   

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
            if (!(d is MaskGridBehavior behavior)) { return; }

            EditPageBase newPage = e.NewValue as EditPageBase;
            EditPageBase oldPage = e.OldValue as EditPageBase;

            if (newPage != null)
            {
                newPage.SelectedListBoxItemCollection.CollectionChanged += behavior.OnSelectedElementsCollectionChanged;
            }
            if (oldPage != null)
            {
                // Passing null as the new page only removes the old subscription.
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
            // The state after the change decides, so removing the last selected item restores full
            // opacity.
            if (this.AssociatedObject == null) { return; }
            if (EditPage.SelectedListBoxItemCollection.Any())
            {
                this.AssociatedObject.Opacity = 0.5;
            }
            else
            {
                this.AssociatedObject.Opacity = 1;
            }
        }
    }
}
