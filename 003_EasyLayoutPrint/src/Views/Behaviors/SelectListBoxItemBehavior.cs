/*
 * Pushes list selection one way into the editing area. When the bound SelectedItem becomes a
 * non-null value equal to the attached ListBoxItem's DataContext, and that item is not already
 * selected, the item is passed to EditAreaControl.AddSelectedListBoxItem. Nothing flows back from
 * the editing area to the list.
 */
using EasyLayoutPrint.Views.Controls.EditPage;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using Elp.Pages;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ListBoxItemとEditPageBaseクラスをBindする一方向Behavior
    /// </summary>
    public class SelectListBoxItemBehavior : Behavior<ListBoxItem>
    {
        #region 依存プロパティ
        /// <summary>
        /// 印刷プレビュー画面ビュー
        /// </summary>
        public static readonly DependencyProperty EditAreaControlProperty
            = DependencyProperty.Register("EditAreaControl", typeof(EditPageBase), typeof(SelectListBoxItemBehavior),
            new FrameworkPropertyMetadata((EditPageBase)null));
        /// <summary>
        /// 印刷プレビュー画面ビュー
        /// </summary>
        public EditPageBase EditAreaControl
        {
            // Must be set before SelectedItem changes, or the change callback ignores the new
            // value.
            get { return (EditPageBase)GetValue(EditAreaControlProperty); }
            set { SetValue(EditAreaControlProperty, value); }
        }

        /// <summary>
        /// ListBoxItem
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty
            = DependencyProperty.Register("SelectedItem", typeof(object), typeof(SelectListBoxItemBehavior),
            new FrameworkPropertyMetadata((object)null, OnSelectedItemPropertyChanged));

        /// <summary>
        /// ListBoxItem
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        #endregion
        /// <summary>
        /// 選択状態の設定
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectListBoxItemBehavior)
            {
                SelectListBoxItemBehavior b = (SelectListBoxItemBehavior)d;

                // Both a missing editing area and a null new value are ignored, so clearing
                // SelectedItem never removes anything from the editing area.
                if (b.EditAreaControl != null && e.NewValue != null)
                {
                    // Every attached behavior gets the same SelectedItem change, and only the one
                    // whose item's DataContext matches acts on it.
                    ListBoxItem item = b.AssociatedObject;                    
                    // The IsSelected check stops the editing area from receiving an item the list
                    // already shows as selected.
                    if (item.DataContext.Equals(e.NewValue) && !(item.IsSelected))
                    {
                        b.EditAreaControl.AddSelectedListBoxItem(item);
                    }
                }
            }
        }
    }
}
