/*
 * Defines a caption with two option buttons, called upper and under, as a reusable control
 * configured through dependency properties for the caption, each button's text, each button's
 * checked state and a selection command. The static fields register the properties with their
 * defaults, and the instance properties wrap GetValue and SetValue. No change callbacks are
 * registered, so this class does nothing to keep the two checked states opposite each other; any
 * such pairing is left to the markup or to the bound source.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// LabelRadioPartsのイベント・プロパティの実装クラス
    /// </summary>
    public partial class LabelRadioParts : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// ラベルの名称にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty =
           DependencyProperty.Register("LabelContent",
               typeof(string),
               typeof(LabelRadioParts),
               new PropertyMetadata(string.Empty));

        /// <summary>
        /// 上側用ラジオボタンの名称にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty RadioUpperContentProperty =
           DependencyProperty.Register("RadioUpperContent",
               typeof(string),
               typeof(LabelRadioParts),
               new PropertyMetadata(string.Empty));

        /// <summary>
        /// 下側用ラジオボタンの名称にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty RadioUnderContentProperty =
           DependencyProperty.Register("RadioUnderContent",
               typeof(string),
               typeof(LabelRadioParts),
               new PropertyMetadata(string.Empty));

        /// <summary>
        /// 上側用ラジオボタンのチェック状態にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty RadioUpperIsCheckedProperty =
            DependencyProperty.Register("RadioUpperIsChecked",
            typeof(bool),
            typeof(LabelRadioParts),
            new PropertyMetadata(false));

        /// <summary>
        /// 下側用ラジオボタンのチェック状態にバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty RadioUnderIsCheckedProperty =
            DependencyProperty.Register("RadioUnderIsChecked",
            typeof(bool),
            typeof(LabelRadioParts),
            new PropertyMetadata(false));

        /// <summary>
        /// ラジオボタンの選択時実行メソッドにバインドするプロパティの設定
        /// </summary>
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected",
                typeof(ICommand),
                typeof(LabelRadioParts),
                new PropertyMetadata(null));

        #endregion

        public LabelRadioParts()
        {
            // Loads the markup that holds the caption and both buttons; code touching those
            // elements must run after it.
            InitializeComponent();
        }

        #region DependencyProperty

        /// <summary>
        /// ラベルの名称のバインドプロパティ
        /// </summary>
        public string LabelContent
        {
            // Empty string until set; bindings skip this wrapper and call SetValue directly.
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        /// <summary>
        /// 上側用ラジオボタンの名称のバインドプロパティ
        /// </summary>
        public string RadioUpperContent
        {
            // Text for the upper button, stored as given with an empty default.
            get { return (string)GetValue(RadioUpperContentProperty); }
            set { SetValue(RadioUpperContentProperty, value); }
        }

        /// <summary>
        /// 下側用ラジオボタンの名称のバインドプロパティ
        /// </summary>
        public string RadioUnderContent
        {
            // Text for the under button, stored as given with an empty default; nothing ties its
            // value to RadioUpperContent.
            get { return (string)GetValue(RadioUnderContentProperty); }
            set { SetValue(RadioUnderContentProperty, value); }
        }

        /// <summary>
        /// 上側用ラジオボタンのチェック状態のバインドプロパティ
        /// </summary>
        public object RadioUpperIsChecked
        {
            get { return (bool)GetValue(RadioUpperIsCheckedProperty); }
            set { SetValue(RadioUpperIsCheckedProperty, value); }
        }

        /// <summary>
        /// 下側用ラジオボタンのチェック状態のバインドプロパティ
        /// </summary>
        public object RadioUnderIsChecked
        {
            get { return (bool)GetValue(RadioUnderIsCheckedProperty); }
            set { SetValue(RadioUnderIsCheckedProperty, value); }
        }

        /// <summary>
        /// ラジオボタンの選択時実行メソッドのバインドプロパティ
        /// </summary>
        public ICommand Selected
        {
            // A single command shared by both buttons; null until bound, so a selection may have
            // no command to run.
            get { return (ICommand)this.GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        #endregion
    }
}
