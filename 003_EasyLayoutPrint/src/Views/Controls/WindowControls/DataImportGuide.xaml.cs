/*
 * Data import guide window: the guide's explanation and a close button.
 */
using System.Windows;

namespace EasyLayoutPrint.Views.Controls.WindowControls
{
    /// <summary>
    /// DataImportGuide.xaml の相互作用ロジック
    /// </summary>
    public partial class DataImportGuide : Window
    {
        public DataImportGuide()
        {
            InitializeComponent();
        }
    }
}
