/*
 * Defines a caption-plus-drop-down control whose whole setup arrives through registered dependency
 * properties, so a parent view can bind the caption, the items, the selection and a selection
 * command from outside. Each static field registers one property with its default value, and each
 * instance property is a thin GetValue/SetValue wrapper over that registration. No change
 * callbacks are registered, so nothing in this class reacts when a value changes; any reaction
 * happens in the control's markup or in whatever is bound to these properties. A selection in
 * the drop-down runs SelectedChanged with the chosen item.
 */
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// LabelComboPartsのイベント・プロパティの実装クラス
    /// </summary>
    public partial class LabelComboParts : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// ラベルの名称にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent",
                typeof(string),
                typeof(LabelComboParts),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// コンボボックスのアイテムリストにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty ComboBoxSourceProperty =
            DependencyProperty.Register("ComboBoxSource",
                typeof(IEnumerable),
                typeof(LabelComboParts),
                new PropertyMetadata(null));


        /// <summary>
        /// ComboBoxの選択されたアイテムにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue",
                typeof(object),
                typeof(LabelComboParts),
                new PropertyMetadata(null));

        /// <summary>
        /// ComboBoxの文字列にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName",
                typeof(string),
                typeof(LabelComboParts),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// ComboBoxの選択時実行メソッドにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedChangedProperty =
            DependencyProperty.Register("SelectedChanged",
                typeof(ICommand),
                typeof(LabelComboParts),
                new PropertyMetadata(null));

        /// <summary>
        /// ComboBoxの選択時実行メソッドの引数にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty CommandParamProperty =
            DependencyProperty.Register("CommandParam",
                typeof(object),
                typeof(LabelComboParts),
                new PropertyMetadata(null));

        /// <summary>
        /// ComboBoxの値参照パスにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register("SelectedValuePath",
                typeof(string),
                typeof(LabelComboParts),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// ComboBoxの同一アイテムを選択時に例外発生回避にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty EnableSameItemSelectedProperty =
            DependencyProperty.Register("EnableSameItemSelected",
            typeof(bool),
            typeof(LabelComboParts),
            new PropertyMetadata(false));


        #endregion

        public LabelComboParts()
        {
            // Loads the control's markup; any constructor code that touches elements named in that
            // markup has to come after this call.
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
            // Bindings and styles write through SetValue directly and never call this wrapper, so
            // logic added to the setter would not run for bound values; unset, it returns the
            // registered default, an empty string.
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        /// <summary>
        /// コンボボックスのアイテムリストのバインドプロパティ
        /// </summary>
        public IEnumerable ComboBoxSource
        {
            // Typed as the non-generic IEnumerable, so any array, list or collection view can be
            // supplied; it is null until something sets it.
            get { return (IEnumerable)GetValue(ComboBoxSourceProperty); }
            set { SetValue(ComboBoxSourceProperty, value); }
        }

        /// <summary>
        /// ComboBoxの選択されたアイテムのバインドプロパティ
        /// </summary>
        public object SelectedValue
        {
            // Registered without two-way metadata, so a parent binding that must receive the
            // user's choice has to request TwoWay mode explicitly; null until set.
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// ComboBoxの文字列のバインドプロパティ
        /// </summary>
        public string DisplayName
        {
            // The cast cannot fail because the property is registered as string; the default is an
            // empty string, not null.
            get { return (string)this.GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        /// <summary>
        /// ComboBoxの選択時実行メソッドのバインドプロパティ
        /// </summary>
        public ICommand SelectedChanged
        {
            // Null by default, meaning no command is attached, so anything reading this must allow
            // for a missing command.
            get { return (ICommand)this.GetValue(SelectedChangedProperty); }
            set { SetValue(SelectedChangedProperty, value); }
        }

        /// <summary>
        /// ComboBoxの選択時実行メソッドの引数のバインドプロパティ
        /// </summary>
        public object CommandParam
        {
            // Holds the argument meant for SelectedChanged; it is independent of SelectedValue and
            // does not follow the selection unless it is bound to it.
            get { return GetValue(CommandParamProperty); }
            set { SetValue(CommandParamProperty, value); }
        }

        /// <summary>
        /// ComboBoxの値参照パスのバインドプロパティ
        /// </summary>
        public string SelectedValuePath
        {
            // Empty string by default rather than null.
            get { return (string)this.GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }


        /// <summary>
        /// ComboBoxの同一アイテムを選択時に例外発生回避にバインドするプロパティ
        /// </summary>

        public bool EnableSameItemSelected
        {
            // Unboxing to bool is safe here because the property is registered as bool with a
            // default of false, and SetValue rejects values of any other type.
            get { return (bool)GetValue(EnableSameItemSelectedProperty); }
            set { SetValue(EnableSameItemSelectedProperty, value); }
        }

        #endregion

    }
}
