/*
 * Hosts the page navigation area: back, next and print buttons bound to the page view model's
 * PageNavigateAreaViewModel.
 */
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
	/// <summary>
	/// PageNavigateArea.xaml の相互作用ロジック
	/// </summary>
	public partial class PageNavigateArea : UserControl
	{
		public PageNavigateArea()
		{
			this.InitializeComponent();
		}
	}
}
