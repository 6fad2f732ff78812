/*
 * Serves as the abstract base for print-setting pages. It adds a PageNum property and makes every
 * derived page look up its default style under this base type.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.PageViewModels;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage
{
    public abstract class PrintSettingPageBase : Page
    {
        /// <summary>
        /// Defaults to 0 and is not two-way by default.
        /// </summary>
        public static readonly DependencyProperty PageNumProperty = DependencyProperty.Register(
            "PageNum",
            typeof(int),
            typeof(PrintSettingPageBase),
            new PropertyMetadata(0)
        );

        static PrintSettingPageBase()
        {
            // Derived pages inherit this key, so they all share the style keyed by
            // PrintSettingPageBase unless they override the key again.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PrintSettingPageBase),
                new FrameworkPropertyMetadata(typeof(PrintSettingPageBase))
            );
        }

        protected PrintSettingPageBase()
        {
            // ページのロード・アンロードをViewModelのコマンドへ渡す
            this.Loaded += (sender, e) => (this.DataContext as MainPageViewModelBase)?.PageLoadedCommand.Execute(this);
            this.Unloaded += (sender, e) => (this.DataContext as MainPageViewModelBase)?.PageUnloadedCommand.Execute(this);
        }

        public int PageNum
        {
            get { return (int) GetValue(PageNumProperty); }
            set { SetValue(PageNumProperty, value); }
        }
    }
}
