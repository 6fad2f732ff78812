/*
 * Code-behind that loads the XAML combining the print settings, print-range and copy-count
 * controls; leaving the print range hands its text to the view model's PrintRangeTextCommand.
 */
using System.Windows;
using System.Windows.Controls;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;

namespace EasyLayoutPrint.Views.Controls.PrintSettingPage
{
    /// <summary>
    /// Interaction logic for PrintSetting.xaml
    /// </summary>
    public partial class PrintSetting : UserControl
    {
        public PrintSetting()
        {
            InitializeComponent();
        }

        private void PrintRangeText_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as PrintSettingAreaViewModel)?.PrintRangeTextCommand.Execute(this.PrintRangeText.PrintRangeTextBox);
        }
    }
}
