/*
 * Checks a radio button whenever it gets keyboard focus. When the button is checked some other way
 * and lacks focus, it becomes its scope's focused element while keyboard focus stays where it was.
 * The two handlers feed each other: focusing checks and checking focuses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// RadioButton用の合成属性
    /// </summary>
    public class RadioButtonBehavior : Behavior<RadioButton>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.GotFocus += this.AssociatedObjectGotFocus;
            this.AssociatedObject.Checked += this.AssociatedObjectChecked;
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        protected override void OnDetaching()
        {
            this.AssociatedObject.GotFocus -= this.AssociatedObjectGotFocus;
            this.AssociatedObject.Checked -= this.AssociatedObjectChecked;

            base.OnDetaching();
        }

        /// <summary>
        /// 選択状態が変更された場合に発生するイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメータ</param>
        private void AssociatedObjectChecked(object sender, RoutedEventArgs e)
        {
            var rb = (RadioButton)sender;

            if (rb != null)
            {
                // Only a checked button without keyboard focus is handled, which ends the loop for
                // a button that was checked by getting focus.
                if (rb.IsChecked.GetValueOrDefault() && rb.IsChecked.HasValue && rb.IsKeyboardFocused == false)
                {

                    IInputElement e2 = Keyboard.FocusedElement;
                    if (e2 != null)
                    {
                        // Focusing the button and then the old element again records the button as
                        // logical focus. Its GotFocus sets IsChecked to true, which is unchanged,
                        // so Checked does not fire again.
                        rb.Focus();
                        e2.Focus();
                    }
                    else
                    {
                        // With no keyboard focus anywhere, the button becomes the focused element
                        // of its parent's focus scope; the parent is cast to FrameworkElement.
                        FocusManager.SetFocusedElement((FrameworkElement)rb.Parent, rb);
                    }
                }
            }
        }

        /// <summary>
        /// フォーカスを受け取った際に発生するイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">パラメータ</param>
        private void AssociatedObjectGotFocus(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;

            if (rb != null)
            {
                rb.IsChecked = true;
            }
        }
    }
}
