/*
 * Hosts the page navigation area, which only loads its markup.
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
