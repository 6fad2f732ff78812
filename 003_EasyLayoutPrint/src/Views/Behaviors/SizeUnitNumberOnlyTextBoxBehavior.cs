/*
 * Keeps a TextBox holding a number formatted for the chosen size unit. Typed text and pastes are
 * filtered to digits and the current culture's decimal separator. On lost focus, unannounced text
 * changes, wheel, Up/Down and some deletions, ForcedConversionOfText parses, reformats through
 * SizeTextCreateUtil and writes back. The isTextChanged flag is shared across handlers: one that
 * allows or makes a change clears it so the next TextChanged skips reformatting, and that handler
 * sets it again. Listeners get the reformatted text through OnEnterKeyEvent and the raw key and
 * wheel events to step values.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Elp.Util;
using EasyLayoutPrint.Utils;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// サイズ入力制御クラス
    /// </summary>
    public class SizeUnitNumberOnlyTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Each piece of typed text must be only digits and periods, so "1.5" passes and "1a" does
        /// not; used when the culture's separator is a period.
        /// </summary>
        private static readonly string PeriodRegexPattern = "^[0-9.]+$";
        private static readonly string CommaRegexPattern = "^[0-9,]+$";
        private static readonly string Period = ".";
        private static readonly string Comma = ",";

        /// <summary>
        /// IMEを有効にするかを判定するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsInputMethodEnabledProperty =
            DependencyProperty.RegisterAttached("IsInputMethodEnabled"
                                                , typeof(bool)
                                                , typeof(SizeUnitNumberOnlyTextBoxBehavior)
                                                , new UIPropertyMetadata(true, OnIsInputMethodEnabledChanged));

        /// <summary>
        /// 入力可能な文字列の長さを制限するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.RegisterAttached("MaxLength"
                                                , typeof(int)
                                                , typeof(SizeUnitNumberOnlyTextBoxBehavior)
                                                , new UIPropertyMetadata(0, OnMaxLengthChanged));

        /// <summary>
        /// 文字列のフォーマットを判定するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty SizeUnitTypeProperty =
            DependencyProperty.Register("SizeUnitType"
                                                , typeof(SizeUnitTypes)
                                                , typeof(SizeUnitNumberOnlyTextBoxBehavior)
                                                , new FrameworkPropertyMetadata(SizeUnitTypes.MM, OnSizeUnitTypeChanged));

        /// <summary>
        /// 文字列のカウントを保管するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty CountValueProperty =
            DependencyProperty.Register("CountValue"
                                                , typeof(double)
                                                , typeof(SizeUnitNumberOnlyTextBoxBehavior)
                                                , new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// 文字が入力されていない時、0の場合、空白にするかを判定するDependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsZeroSetsBlankProperty =
            DependencyProperty.Register("IsZeroSetsBlank"
                                                , typeof(bool)
                                                , typeof(SizeUnitNumberOnlyTextBoxBehavior)
                                                , new FrameworkPropertyMetadata(false, OnIsZeroSetsBlankChanged));

        /// <summary>
        /// KeyDownイベント
        /// </summary>
        public event KeyEventHandler OnUpDownKeyDownEvent;

        /// <summary>
        /// Enterキーを押下したイベント
        /// </summary>
        public event EventHandler OnEnterKeyEvent;

        /// <summary>
        /// MouseWheelイベント
        /// </summary>
        public event MouseWheelEventHandler OnMouseWheelEvent;

        /// <summary>
        /// Both patterns are compiled once and shared by every instance; Reg picks one per call.
        /// </summary>
        private static Regex periodReg = new Regex(PeriodRegexPattern);
        private static Regex commaReg = new Regex(CommaRegexPattern);

        /// <summary>
        /// 単位のプロパティ
        /// </summary>
        public SizeUnitTypes SizeUnitType
        {
            get { return (SizeUnitTypes)this.GetValue(SizeUnitTypeProperty); }
            set { this.SetValue(SizeUnitTypeProperty, value); }
        }

        /// <summary>
        /// 値のプロパティ
        /// </summary>
        public double CountValue
        {
            get { return (double)this.GetValue(CountValueProperty); }
            set { this.SetValue(CountValueProperty, value); }
        }

        /// <summary>
        /// 値のプロパティ
        /// </summary>
        public bool IsZeroSetsBlank
        {
            get { return (bool)this.GetValue(IsZeroSetsBlankProperty); }
            set { this.SetValue(IsZeroSetsBlankProperty, value); }
        }

        private static Regex Reg
        {
            get
            {
                // The culture is read on every access, so a culture change applies from the next
                // keystroke; any separator other than a period falls back to the comma pattern.
                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(Period))
                {
                    return periodReg;
                }
                else
                {
                    return commaReg;
                }
            }
        }

        private static string Separator
        {
            get
            {
                // Uses the same test as Reg, so the separator checked in typed text always agrees
                // with the pattern in use.
                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(Period))
                {
                    return Period;
                }
                else
                {
                    return Comma;
                }
            }
        }

        /// <summary>
        /// attachされた場合に発生するイベント
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += this.AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewTextInput += this.AssociatedObject_PreviewTextInput;
            this.AssociatedObject.LostFocus += this.AssociatedObject_LostFocus;
            // TextChanged fires after the change is in the box, so its handler reformats text that
            // is already shown.
            this.AssociatedObject.TextChanged += this.AssociatedObject_PreviewTextChanged;
            this.AssociatedObject.MouseWheel += this.AssociatedObject_MouseWheel;
            this.AssociatedObject.GotFocus+= this.AssociatedObject_GotFocus;

            // Pastes bypass PreviewTextInput and go through the DataObject pasting event, so they
            // need their own check.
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
            this.AssociatedObject.LostFocus -= this.AssociatedObject_LostFocus;
            this.AssociatedObject.TextChanged -= this.AssociatedObject_PreviewTextChanged;
            this.AssociatedObject.GotFocus -= this.AssociatedObject_GotFocus;
            this.AssociatedObject.MouseWheel -= this.AssociatedObject_MouseWheel;

            DataObject.RemovePastingHandler(this.AssociatedObject, PastingHandler);
        }

        /// <summary>
        /// True means the next TextChanged should reformat; handlers clear it before a change they
        /// make or allow, and the TextChanged handler re-arms it after skipping one change.
        /// </summary>
        private bool isTextChanged = true;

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

        /// <summary>IsInputMethodEnabledの値が変更された時にコールバックされます。</summary>
        /// <param name="obj">依存プロパティが所属するオブジェクト</param>
        /// <param name="args">変更に関するパラメータ</param>
        private static void OnIsInputMethodEnabledChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var txtBox = obj as TextBox;
            if (txtBox == null)
            {
                return;
            }

            // Forwards the value to InputMethod.IsInputMethodEnabled, so false keeps the IME off;
            // objects that are not a TextBox are ignored.
            txtBox.SetValue(InputMethod.IsInputMethodEnabledProperty, args.NewValue);
        }

        /// <summary>MaxLengthの値が変更された時にコールバックされます。</summary>
        /// <param name="obj">依存プロパティが所属するオブジェクト</param>
        /// <param name="args">変更に関するパラメータ</param>
        private static void OnMaxLengthChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var txtBox = obj as TextBox;
            if (txtBox == null)
            {
                return;
            }

            // The callback runs only when the value differs from the default of 0, so a box where
            // it is never set keeps TextBox's own MaxLength.
            txtBox.MaxLength = (int)args.NewValue;
        }

        /// <summary>SizeFormatの値が変更された時にコールバックされます。</summary>
        /// <param name="obj">依存プロパティが所属するオブジェクト</param>
        /// <param name="args">変更に関するパラメータ</param>
        private static void OnSizeUnitTypeChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            // This property belongs to the behavior, so obj is the behavior and the TextBox is its
            // AssociatedObject; before attaching that is null and nothing is redrawn.
            var obj2 = obj as SizeUnitNumberOnlyTextBoxBehavior;
            if (obj2 == null)
            {
                return;
            }

            var txtBox = obj2.AssociatedObject;
            if (txtBox == null)
            {
                return;
            }

            var value = 0D;
            // Parsing uses the current culture, and unparsable or empty text counts as 0, so a
            // unit change on such a box shows the zero value in the new unit, or blank.
            if (!double.TryParse(txtBox.Text, out value))
            {
                value = 0D;
            }

            // Clearing the flag makes the TextChanged from the assignment below skip
            // ForcedConversionOfText, since the text is already formatted.
            obj2.isTextChanged = false;
            if (obj2.IsZeroSetsBlank && value == 0)
            {
                txtBox.Text = "";
            }
            else
            {
                txtBox.Text = string.Format(SizeTextCreateUtil.ConvertViewStringFormatUnit(value, obj2.SizeUnitType));
            }
            obj2.isTextChanged = true;
        }

        /// <summary>
        /// Only blanks a box whose value is zero; turning the option off does not refill it, and
        /// nonzero text is left as it is.
        /// </summary>
        private static void OnIsZeroSetsBlankChanged(
            DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var obj2 = obj as SizeUnitNumberOnlyTextBoxBehavior;
            if (obj2 == null)
            {
                return;
            }

            var txtBox = obj2.AssociatedObject;
            if (txtBox == null)
            {
                return;
            }

            var value = 0D;
            if (!double.TryParse(txtBox.Text, out value))
            {
                value = 0D;
            }

            obj2.isTextChanged = false;
            if (obj2.IsZeroSetsBlank && value == 0)
            {
                txtBox.Text = "";
            }
            obj2.isTextChanged = true;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // e.Text holds only the newly typed text, not the whole box, so "5" or "." passes
            // while "a" goes to the rejection branch.
            if (Reg.IsMatch(e.Text))
            {
                if (sender is TextBox)
                {
                    // The change from this keystroke skips reformatting on TextChanged, which
                    // would otherwise rewrite partial input such as "1." while it is being typed.
                    this.isTextChanged = false;
                    var textBox = (TextBox)sender;

                    // ドットが既に入力されているなら、入力させない
                    if (e.Text.Equals(Separator))
                    {
                        var selectionNum = textBox.SelectionStart;
                        var sepNum = textBox.Text.IndexOf(Separator);
                        // A second separator is refused when the existing one is not inside the
                        // selection, and also when the caret is just after or just before it; in
                        // "12.5" the separator is at index 2, so caret 2 or 3 rejects it.
                        if (sepNum == selectionNum - 1 || sepNum == selectionNum || (sepNum != -1 && (sepNum < selectionNum || sepNum >= selectionNum + textBox.SelectionLength)))
                        {
                            // The keystroke is swallowed, the box normalised and selected, and the
                            // flag restored because this keystroke adds no text.
                            e.Handled = true;
                            this.ForcedConversionOfText(textBox);
                            textBox.SelectAll();
                            this.isTextChanged = true;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Rejected input is swallowed and the box normalised; the selection is replaced
                // only when the text actually changed.
                e.Handled = true;
                if (sender is TextBox)
                {
                    var textBox = (TextBox)sender;
                    if (this.ForcedConversionOfText(textBox))
                    {
                        textBox.SelectAll();
                    }
                }
            }
        }

        private void AssociatedObject_PreviewTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // With the flag set, a change no handler announced, such as a binding update or paste,
            // is reformatted, selected and reported, with the text as sender.
            if (this.isTextChanged)
            {
                if (this.ForcedConversionOfText(textBox))
                {
                    e.Handled = true;
                    textBox.SelectAll();
                    this.OnEnterKeyEvent?.Invoke(textBox.Text, e);
                }
            }
            else
            {
                // An announced change passes once and the flag is re-armed for the next one.
                this.isTextChanged = true;
            }
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space判定
            if (e.Key == Key.Space || !(sender is TextBox))
            {
                // Space is always swallowed, and so is every key when the sender is not a TextBox.
                e.Handled = true;
                return;
            }

            var textBox = (TextBox)sender;

            //Delete,BackSpace時の制御
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                // Deleting the only character, or leaving only the separator, is cancelled and the
                // current text reformatted instead; Backspace in "5" keeps the value 5.
                if (textBox.Text.Length == 1 || this.CheckIsSeparatorOnly(textBox, e))
                {
                    e.Handled = true;
                    this.ForcedConversionOfText(textBox);
                }
                else if (!this.IsZeroSetsBlank && textBox.SelectionLength == textBox.Text.Length)
                {
                    // With everything selected and a blank zero not allowed, deletion is refused
                    // so the box keeps its value.
                    e.Handled = true;
                }
                else
                {
                    // Other deletions go through, and their text change skips reformatting so
                    // editing can continue.
                    this.isTextChanged = false;
                }
            }

            //Return時の制御
            if (e.Key == Key.Return)
            {
                UIElement tb = sender as UIElement;

                if (tb != null)
                {
                    FocusNavigationDirection focusDirection = FocusNavigationDirection.Down;
                    // Moving focus down and then back to the box raises LostFocus when focus
                    // actually moves, which reformats and reports the value; the box ends focused
                    // with all text selected.
                    tb.MoveFocus(new TraversalRequest(focusDirection));
                    tb.Focus();
                    textBox.SelectAll();
                }
            }

            //上下キー押下時の制可
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // Up/Down first commit the typed text, so listeners stepping the value start from
                // the normalised number; the key is forwarded even when nothing changed.
                if (this.ForcedConversionOfText(textBox))
                {
                    this.OnEnterKeyEvent?.Invoke(textBox.Text, e);
                }
                this.OnUpDownKeyDownEvent?.Invoke(sender, e);
            }

            //Ctrl+Aのすべて選択時は、Ctrl+Xさせないように対応
            if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down)
            {
                // With Ctrl held, cutting the entire text is refused so Ctrl+X cannot empty the
                // box; a partial cut goes through.
                if (e.Key == Key.X && textBox.SelectionLength == textBox.Text.Length)
                {
                    e.Handled = true;
                }
            }
        }

        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes without Unicode text are left to default handling.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                return;
            }

            string text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            // The whole pasted string must match, so "12.5" pastes in a period culture while "12
            // mm" is cancelled.
            if (!Reg.IsMatch(text))
            {
                e.CancelCommand();
                e.Handled = true;
            }
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                var text = (TextBox)sender;
                // Leaving the box normalises the text; listeners hear of it only when the text or
                // CountValue differed.
                if (this.ForcedConversionOfText(text))
                {
                    this.OnEnterKeyEvent?.Invoke(text.Text, e);
                }
            }
        }

        private void AssociatedObject_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is TextBox)
            {
                var txt = (TextBox)sender;
                if (this.ForcedConversionOfText(txt))
                {
                    this.OnEnterKeyEvent?.Invoke(txt.Text, e);
                }
                // The wheel first commits the typed text, then is forwarded so listeners can step
                // the value; this class never changes the number itself.
                this.OnMouseWheelEvent?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Parses the text, with failure meaning 0, and builds the display string for SizeUnitType,
        /// blank for zero when IsZeroSetsBlank. It writes the string only when the text differs or
        /// the parsed number differs from CountValue, and returns true when it wrote. CountValue is
        /// never set here: text "10" already formatted with CountValue 5 is still rewritten and
        /// returns true, so callers report it.
        /// </summary>
        private bool ForcedConversionOfText(TextBox textBox)
        {
            var result = false;

            var count = 0D;
            string stringCount = string.Empty;
            if (!double.TryParse(textBox.Text, out count))
            {
                count = 0D;
            }

            if (this.IsZeroSetsBlank && count == 0)
            {
                stringCount = "";
            }else
            {
                stringCount = SizeTextCreateUtil.ConvertViewStringFormatUnit(count, this.SizeUnitType);
            }

            if (!textBox.Text.Equals(stringCount) || this.CountValue != count)
            {
                textBox.Text = stringCount;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Predicts whether Backspace or Delete would leave only the separator. With a selection,
        /// it removes the selected range from the text; "5." with "5" selected leaves ".", so
        /// true. With no selection and two
        /// characters, the deleted character is at the caret for Delete or before it for Backspace.
        /// In ".5", Backspace at caret 2 deletes index 1 rather than separator index 0, so true.
        /// </summary>
        private bool CheckIsSeparatorOnly(TextBox textBox, KeyEventArgs e)
        {
            bool result = false;

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                if (textBox.Text.IndexOf(Separator) != -1)
                {
                    if (textBox.SelectedText.Length != 0)
                    {
                        string copyText = string.Copy(textBox.Text);
                        string convertText = copyText.Remove(textBox.SelectionStart, textBox.SelectionLength);
                        if (convertText.Equals(copyText))
                        {
                            convertText = copyText.TrimEnd(textBox.SelectedText.ToCharArray());
                        }

                        if (convertText.Length == 1 && convertText.IndexOf(Separator) != -1)
                        {
                            result = true;
                        }
                    }
                    else if (textBox.Text.Length == 2)
                    {
                        var selectionNum = textBox.SelectionStart;
                        var sepNum = textBox.Text.IndexOf(Separator);
                        if (selectionNum != 0 && e.Key == Key.Back)
                        {
                            selectionNum--;
                        }
                        if (sepNum != selectionNum)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets a new number replace the old one in a single keystroke.
            if (sender is TextBox)
            {
                ((TextBox)sender).SelectAll();
            }
        }
    }
}
