/*
 * Option window over OptionWindowViewModel: display unit, grid and arrange spacing, arrange order,
 * print dialog, update notice and print history settings. OK closes it after the view model has
 * stored the options. Loading runs the view model's LoadedCommand.
 */
using System.Windows;
using EasyLayoutPrint.ViewModels.ModalWindowViewModels;

namespace EasyLayoutPrint.Views.Controls.Option
{
    /// <summary>
    /// OptionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OptionWindow : Window
    {
        public OptionWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as OptionWindowViewModel)?.LoadedCommand.Execute(null);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
