/*
 * Page whose XAML contains only an empty Grid; the constructor just loads it through
 * InitializeComponent.
 */
namespace EasyLayoutPrint.Views.Controls.EditPage
{
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// EditPage.xaml の相互作用ロジック
	/// </summary>
	public partial class EditPage
	{
		public EditPage(  )
		{
			this.InitializeComponent(  );
		}

	}
}
