/*
 * Defines the mode bar shown across the top of a screen: a mode title, a home button whose enabled
 * state is bindable, a separator, a guidance area backed by a list of GuideBarItem entries, and a
 * save button. Each part is driven by a registered dependency property, and each instance property
 * wraps GetValue and SetValue. The defaults give a bar that shows the home title with the guidance
 * area visible, while the home button is disabled and the separator and save button are collapsed,
 * so a screen only sets what differs. No change callbacks exist, so updates reach the view only
 * through bindings in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using EasyLayoutPrint.ViewModels;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// ModeBar.xaml の相互作用ロジック
    /// </summary>
    public partial class ModeBar : UserControl
    {

        /// <summary>
        ///  モードバーのDependencyPropertyを設定
        /// </summary>
        public static readonly DependencyProperty ModeBarContentProperty =
            DependencyProperty.Register("ModeBarContent",
            typeof(string),
            typeof(ModeBar),
            new PropertyMetadata(Properties.Resources.ATLHome));

        /// <summary>
        /// ガイドバー ホームボタン有効状態のDependencyPropertyを設定
        /// </summary>
        public static readonly DependencyProperty IsEnableHomeButtonProperty =
            DependencyProperty.Register("IsEnableHomeButton",
            typeof(bool),
            typeof(ModeBar),
            new PropertyMetadata(false));


        /// <summary>
        /// 区切り線 表示状態のDependencyPropertyを設定
        /// </summary>
        public static readonly DependencyProperty SeparatorVisibilityProperty =
            DependencyProperty.Register("SeparatorVisibility",
            typeof(Visibility),
            typeof(ModeBar),
            new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// ガイド 表示状態のDependencyPropertyを設定
        /// </summary>
        public static readonly DependencyProperty GuideInfoVisibilityProperty =
            DependencyProperty.Register("GuideInfoVisibility",
            typeof(Visibility),
            typeof(ModeBar),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 説明 リストのDependencyPropertyを設定
        /// </summary>
        public static readonly DependencyProperty GuidanceListProperty =
            DependencyProperty.Register("GuidanceList",
            typeof(ObservableCollection<GuideBarItem>),
            typeof(ModeBar),
            new PropertyMetadata(null));
        /// <summary>
        /// 保存ボタン 表示状態のDependencyPropertyを設定
        /// </summary>
        public static readonly DependencyProperty SaveButtonVisibilityProperty =
            DependencyProperty.Register("SaveButtonVisibility",
            typeof(Visibility),
            typeof(ModeBar),
            new PropertyMetadata(Visibility.Collapsed));

        public ModeBar()
        {
            // Loads the bar's markup; the defaults registered in the static fields apply from the
            // moment the instance exists.
            InitializeComponent();
        }

        /// <summary>
        /// モードバーの文字列をバインドするプロパティ
        /// </summary>
        public string ModeBarContent
        {
            // Unset, this returns the home title resource, which is read once when the type's
            // static fields initialise, so every bar that never sets this property shows that same
            // string.
            get { return (string)GetValue(ModeBarContentProperty); }
            set { SetValue(ModeBarContentProperty, value); }
        }

        /// <summary>
        /// ガイドバー ホームボタン有効状態をバインドするプロパティ
        /// </summary>
        public bool IsEnableHomeButton
        {
            // False by default, so the home button starts disabled until a screen enables it.
            get { return (bool)GetValue(IsEnableHomeButtonProperty); }
            set { SetValue(IsEnableHomeButtonProperty, value); }
        }

        /// <summary>
        /// 区切り線 表示状態をバインドするプロパティ
        /// </summary>
        public Visibility SeparatorVisibility
        {
            // Collapsed by default, so the separator takes no layout space until shown.
            get { return (Visibility)GetValue(SeparatorVisibilityProperty); }
            set { SetValue(SeparatorVisibilityProperty, value); }
        }

        /// <summary>
        /// ガイド 表示状態をバインドするプロパティ
        /// </summary>
        public Visibility GuideInfoVisibility
        {
            // The only Visibility property here that defaults to Visible, so the guidance area
            // appears unless a screen hides it.
            get { return (Visibility)GetValue(GuideInfoVisibilityProperty); }
            set { SetValue(GuideInfoVisibilityProperty, value); }
        }

        /// <summary>
        /// 説明リストをバインドするプロパティ
        /// </summary>
        public ObservableCollection<GuideBarItem> GuidanceList
        {
            // Null by default, so no collection instance is shared between bars through the
            // metadata; each screen has to supply its own list.
            get { return (ObservableCollection<GuideBarItem>)GetValue(GuidanceListProperty); }
            set { SetValue(GuidanceListProperty, value); }
        }

        /// <summary>
        /// 保存ボタン 表示状態をバインドするプロパティ設定
        /// </summary>
        public Visibility SaveButtonVisibility
        {
            // Collapsed by default, which both hides the save button and removes it from layout
            // until a screen sets Visible.
            get { return (Visibility)this.GetValue(SaveButtonVisibilityProperty); }
            set { SetValue(SaveButtonVisibilityProperty, value); }
        }
    }
}
