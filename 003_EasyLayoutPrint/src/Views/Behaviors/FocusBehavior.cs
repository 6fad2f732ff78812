/*
 * Lets code move keyboard focus to the attached element by calling SetFocus, which needs the
 * behavior attached first.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// 要素にフォーカスを当てるビヘイビア
    /// </summary>
    public class FocusBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// フォーカスをあてる
        /// </summary>
        public void SetFocus()
        {
            this.AssociatedObject.Focus();
        }
    }
}
