/*
 * Window holding a single FavoriteContents control in a Grid; the constructor only loads that
 * XAML.
 */
namespace EasyLayoutPrint.Views.Controls.Favorite
{
	using System.Runtime.CompilerServices;

	/// <summary>
	/// FavoriteRecordWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FavoriteRecordWindow
	{

		public FavoriteRecordWindow(  )
		{
			this.InitializeComponent(  );
		}

	}
}
