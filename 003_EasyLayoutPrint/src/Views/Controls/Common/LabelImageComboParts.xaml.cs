/*
 * Defines the image variant of the caption-plus-drop-down control, exposing the same bindable
 * properties as LabelComboParts except EnableSameItemSelected. The registrations reuse the same
 * property names but name LabelImageComboParts as owner, so the two sets do not collide; a name
 * only has to be unique per owner type. As in the text variant, the instance properties only wrap
 * GetValue and SetValue and no change callbacks exist, so the control's markup and its bindings
 * decide how items are shown and when the command runs.
 */
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// LabelImageComboPartsのイベント・プロパティの実装クラス
    /// </summary>
    public partial class LabelImageComboParts : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// ラベルの名称にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent",
                typeof(string),
                typeof(LabelImageComboParts),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// コンボボックスのアイテムリストにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty ComboBoxSourceProperty =
            DependencyProperty.Register("ComboBoxSource",
                typeof(IEnumerable),
                typeof(LabelImageComboParts),
                new PropertyMetadata(null));


        /// <summary>
        /// ComboBoxの選択されたアイテムにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue",
                typeof(object),
                typeof(LabelImageComboParts),
                new PropertyMetadata(null));

        /// <summary>
        /// ComboBoxの文字列にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName",
                typeof(string),
                typeof(LabelImageComboParts),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// ComboBoxの選択時実行メソッドにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedChangedProperty =
            DependencyProperty.Register("SelectedChanged",
                typeof(ICommand),
                typeof(LabelImageComboParts),
                new PropertyMetadata(null));

        /// <summary>
        /// ComboBoxの選択時実行メソッドの引数にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty CommandParamProperty =
            DependencyProperty.Register("CommandParam",
                typeof(object),
                typeof(LabelImageComboParts),
                new PropertyMetadata(null));

        /// <summary>
        /// ComboBoxの値参照パスにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register("SelectedValuePath",
                typeof(string),
                typeof(LabelImageComboParts),
                new PropertyMetadata(string.Empty));


        #endregion

        public LabelImageComboParts()
        {
            // Loads the control's markup; constructor code that uses named elements from it must
            // follow this call.
            InitializeComponent();
        }

        /// <summary>
        /// 選択変更時に、選択されたアイテムを引数にSelectedChangedコマンドを実行する
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection cleared by a new ComboBoxSource is not a user's pick, so no command runs.
            if (this.MyComboBox.SelectedItem == null) return;
            this.SelectedChanged?.Execute(this.MyComboBox.SelectedItem);
        }

        #region DependencyProperty

        /// <summary>
        /// ラベルの名称のバインドプロパティ
        /// </summary>
        public string LabelContent
        {
            // Returns an empty string until set; a value bound in markup bypasses this setter and
            // goes straight to SetValue.
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        /// <summary>
        /// コンボボックスのアイテムリストのバインドプロパティ
        /// </summary>
        public IEnumerable ComboBoxSource
        {
            // Any enumerable is accepted, with no constraint on what each item holds; null until a
            // source is assigned.
            get { return (IEnumerable)GetValue(ComboBoxSourceProperty); }
            set { SetValue(ComboBoxSourceProperty, value); }
        }

        /// <summary>
        /// ComboBoxの選択されたアイテムのバインドプロパティ
        /// </summary>
        public object SelectedValue
        {
            // Default binding mode is one-way because no two-way flag is set in the metadata, so a
            // parent that needs the picked item back must bind with TwoWay.
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// ComboBoxの文字列のバインドプロパティ
        /// </summary>
        public string DisplayName
        {
            // Defaults to an empty string, so the cast always yields a string unless null is set
            // explicitly.
            get { return (string)this.GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// ComboBoxの選択時実行メソッドのバインドプロパティ
        /// </summary>
        public ICommand SelectedChanged
        {
            // Null until bound, so there may be no command to run when the selection changes.
            get { return (ICommand)this.GetValue(SelectedChangedProperty); }
            set { SetValue(SelectedChangedProperty, value); }
        }

        /// <summary>
        /// ComboBoxの選択時実行メソッドの引数のバインドプロパティ
        /// </summary>
        public object CommandParam
        {
            // Passed alongside SelectedChanged as its argument; null by default and not tied to
            // the current selection unless bound to it.
            get { return GetValue(CommandParamProperty); }
            set { SetValue(CommandParamProperty, value); }
        }

        /// <summary>
        /// ComboBoxの値参照パスのバインドプロパティ
        /// </summary>
        public string SelectedValuePath
        {
            // Empty string by default; it is stored as given and never checked against the items
            // in ComboBoxSource.
            get { return (string)this.GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        #endregion

    }
}
