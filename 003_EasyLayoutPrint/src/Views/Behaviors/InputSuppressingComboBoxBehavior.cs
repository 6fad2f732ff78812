/*
 * Restricts an editable ComboBox to letters, digits and the symbols in its pattern for typed text
 * and pastes. It hands the entered text to CallbackOnEnterKey on Enter and on lost focus. After
 * Enter, or a list choice made while it holds keyboard focus, focus moves to the next control when
 * IsEditPage is true and is cleared otherwise. The IME and MaxLength settings are attached to the
 * ComboBox and reach its inner PART_EditableTextBox once the ComboBox has loaded.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using EasyLayoutPrint.Views.Controls.Common;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// 入力制限クラス
    /// </summary>
    public class InputSuppressingComboBoxBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// IMEを有効にするかを判定するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsInputMethodEnabledProperty =
            DependencyProperty.RegisterAttached("IsInputMethodEnabled"
                                                , typeof(bool)
                                                , typeof(InputSuppressingComboBoxBehavior)
                                                , new UIPropertyMetadata(true, OnIsInputMethodEnabledChanged));

        /// <summary>
        /// Enterキーを押したときのコールバックのデリゲート
        /// </summary>
        public static readonly DependencyProperty CallbackOnEnterKeyProperty =
            DependencyProperty.Register("CallbackOnEnterKey"
                                                , typeof(Action<string>)
                                                , typeof(InputSuppressingComboBoxBehavior)
                                                , new PropertyMetadata(null));

        /// <summary>
        /// 入力可能な文字列の長さを制限するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.RegisterAttached("MaxLength"
                                                , typeof(int)
                                                , typeof(InputSuppressingComboBoxBehavior)
                                                , new UIPropertyMetadata(0, OnMaxLengthChanged));

        /// <summary>
        /// Enter時に前後のコントロールにフォーカスするのか判定するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsEditPageProperty =
            DependencyProperty.RegisterAttached("IsEditPage"
                                                , typeof(bool)
                                                , typeof(InputSuppressingComboBoxBehavior)
                                                , new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// 正規表現パターンの定義
        /// </summary>
        private static readonly string RegexPattern = "^[a-zA-Z0-9!-/:-@¥[-`{-~]+$";

        /// <summary>
        /// The whole input must match the letter, digit and symbol ranges, so "ab1" passes while
        /// "あ" or a space does not; one instance per behavior.
        /// </summary>
        private Regex reg = new Regex(RegexPattern);

        /// <summary>
        /// Enter時に発行するコールバック
        /// </summary>
        public Action<string> CallbackOnEnterKey
        {
            // Receives the ComboBox text on Enter and again on lost focus, so it may run twice for
            // one entry.
            get { return (Action<string>)this.GetValue(CallbackOnEnterKeyProperty); }
            set { this.SetValue(CallbackOnEnterKeyProperty, value); }
        }

        public bool IsEditPage
        {
            // Read on every Enter and selection change, so it can be switched at any time; it
            // defaults to false, which clears focus.
            get { return (bool)this.GetValue(IsEditPageProperty); }
            set { this.SetValue(IsEditPageProperty, value); }
        }

        /// <summary>
        /// IMEを有効にするかを判定するDependencyPropertyのGetter
        /// </summary>
        /// <param name="obj">DependencyProperty情報</param>
        /// <returns>判定結果</returns>
        public static bool GetIsInputMethodEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsInputMethodEnabledProperty);
        }

        /// <summary>
        /// IMEを有効にするかを判定するDependencyPropertyのSetter
        /// </summary>
        /// <param name="obj">DependencyProperty情報</param>
        /// <param name="value">判定結果</param>
        public static void SetIsInputMethodEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsInputMethodEnabledProperty, value);
        }

        /// <summary>
        /// 入力可能な文字列の長さを制限するDependencyPropertyのGetter
        /// </summary>
        /// <param name="obj">DependencyProperty情報</param>
        /// <returns>判定結果</returns>
        public static int GetMaxLength(DependencyObject obj)
        {
            return (int)obj.GetValue(MaxLengthProperty);
        }

        /// <summary>
        /// 入力可能な文字列の長さを制限するDependencyPropertyのSetter
        /// </summary>
        /// <param name="obj">DependencyProperty情報</param>
        /// <param name="value">判定結果</param>
        public static void SetMaxLength(DependencyObject obj, int value)
        {
            obj.SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// attachされた場合に発生するイベント
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += this.AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewTextInput += this.AssociatedObject_PreviewTextInput;
            this.AssociatedObject.SelectionChanged += this.AssociatedObject_SelectionChanged;
            // Up is handled on key release, after the ComboBox has processed the key press.
            this.AssociatedObject.PreviewKeyUp += this.AssociatedObject_PreviewKeyUp;
            this.AssociatedObject.LostFocus += this.AssociatedObject_LostFocus;

            DataObject.AddPastingHandler(this.AssociatedObject, PastingHandler);
        }

        /// <summary>
        /// detachされた場合に発生するイベント
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewKeyDown -= this.AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewTextInput -= this.AssociatedObject_PreviewTextInput;
            this.AssociatedObject.SelectionChanged -= this.AssociatedObject_SelectionChanged;
            this.AssociatedObject.PreviewKeyUp -= this.AssociatedObject_PreviewKeyUp;
            this.AssociatedObject.LostFocus -= this.AssociatedObject_LostFocus;

            DataObject.RemovePastingHandler(this.AssociatedObject, PastingHandler);
        }

        /// <summary>IsInputMethodEnabledの値が変更された時にコールバックされます。</summary>
        /// <param name="obj">依存プロパティが所属するオブジェクト</param>
        /// <param name="args">変更に関するパラメータ</param>
        private static void OnIsInputMethodEnabledChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ComboBox comboBox = obj as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            // The inner text box exists only after the template is applied, so the value is set
            // when Loaded fires; a change made after load applies at the next Loaded.
            comboBox.Loaded += (s, e) =>
            {
                // Looks up the inner text box by its template part name; if none is found nothing
                // is set.
                var textBox = comboBox.FindChild(typeof(TextBox), "PART_EditableTextBox");
                if (textBox == null)
                {
                    return;
                }
                textBox.SetValue(InputMethod.IsInputMethodEnabledProperty, args.NewValue);
            };
        }

        /// <summary>MaxLengthの値が変更された時にコールバックされます。</summary>
        /// <param name="obj">依存プロパティが所属するオブジェクト</param>
        /// <param name="args">変更に関するパラメータ</param>
        private static void OnMaxLengthChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            ComboBox comboBox = obj as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            comboBox.Loaded += (s, e) =>
            {
                var textBox = comboBox.FindChild(typeof(TextBox), "PART_EditableTextBox") as TextBox;
                if (textBox == null)
                {
                    return;
                }

                // Limits typing in the inner text box, not the ComboBox itself.
                textBox.MaxLength = (int)args.NewValue;
            };
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 正規表現を満たしているか判定
            if (!this.reg.IsMatch(e.Text))
            {
                // A rejected keystroke is swallowed and the whole ComboBox text is cleared, not
                // just the rejected character; typing "あ" into "abc" leaves it empty.
                e.Handled = true;
                if (sender is ComboBox)
                {
                    ((ComboBox)sender).Text = null;
                }
            }
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space判定
            if (e.Key == Key.Space)
            {
                // Space is swallowed, but handling continues to the Enter check.
                e.Handled = true;
            }
            if (e.Key == Key.Return && sender is ComboBox)
            {
                // The text is reported before focus moves, so the callback sees what was typed.
                this.CallbackOnEnterKey?.Invoke(((ComboBox)sender).Text);
                var focusElement = (UIElement)Keyboard.FocusedElement;
                if (focusElement == null)
                {
                    return;
                }

                if (this.IsEditPage)
                {
                    // On edit pages Enter moves focus down from the element holding keyboard focus
                    // and is marked handled; elsewhere focus is cleared and the key stays
                    // unhandled.
                    focusElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    e.Handled = true;
                }
                else
                {
                    Keyboard.ClearFocus();
                }
            }
        }
        
        private void AssociatedObject_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (sender is ComboBox)
                {
                    ComboBox cmb = sender as ComboBox;
                    // Up with nothing selected picks the first item; with a selection, normal Up
                    // handling applies.
                    if (cmb.SelectedIndex == -1)
                    {
                        cmb.SelectedIndex = 0;
                        e.Handled = true;
                    }
                }
            }
        }
        
        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                return;
            }

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            // The whole pasted string must match, so "abc-1" pastes while "ab c" is cancelled.
            if (!this.reg.IsMatch(text))
            {
                e.CancelCommand();
                e.Handled = true;
            }
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only selection changes made while the ComboBox holds keyboard focus move focus, so
            // bindings or code setting the selection do not take focus away.
            if (sender is ComboBox && ((ComboBox)sender).IsKeyboardFocusWithin)
            {
                var focusElement = (UIElement)Keyboard.FocusedElement;
                if (focusElement == null)
                {
                    return;
                }

                if (this.IsEditPage)
                {
                    FocusNavigationDirection focusDirection = FocusNavigationDirection.Down;
                    focusElement.MoveFocus(new TraversalRequest(focusDirection));
                }
                else
                {
                    Keyboard.ClearFocus();
                }
            }
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBox)
            {
                // Losing focus reports the text the same way Enter does, so a value left by Tab or
                // a click is still delivered.
                this.CallbackOnEnterKey?.Invoke(((ComboBox)sender).Text);
            }
        }
    }
}
