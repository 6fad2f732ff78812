/*
 * Window holding a FavoriteContents control with register and cancel buttons; register closes
 * it after the view model has stored the favourite.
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

		private void OkButton_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			this.DialogResult = true;
		}

	}
}
