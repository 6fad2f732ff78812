/*
 * Code-behind for a user control that shows one favourite record as a horizontal row: an item
 * label, a value label and a name text box, each bound by element name to the dependency
 * properties declared here. Setting FavoriteItem, FavoriteValue or FavoriteName from outside
 * updates the row. The two boolean properties switch the value label and the text box on or off.
 */
namespace EasyLayoutPrint.Views.Controls.Favorite
{
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;


	/// <summary>
	/// FavoriteRecordContents.xaml の相互作用ロジック
	/// </summary>
	public partial class FavoriteRecordContents : UserControl
	{
		/// <summary>
		/// No default is given, so the three string properties start as null, and the bound labels
		/// and text box show nothing until a value is set.
		/// </summary>
		public static readonly DependencyProperty FavoriteItemProperty = DependencyProperty.Register( "FavoriteItem", typeof( string ), typeof( FavoriteRecordContents ), new PropertyMetadata(  ) );

		public static readonly DependencyProperty FavoriteValueProperty = DependencyProperty.Register( "FavoriteValue", typeof( string ), typeof( FavoriteRecordContents ), new PropertyMetadata(  ) );

		public static readonly DependencyProperty FavoriteNameProperty = DependencyProperty.Register( "FavoriteName", typeof( string ), typeof( FavoriteRecordContents ), new PropertyMetadata(  ) );

		/// <summary>
		/// Starts false, so the name text box is disabled unless a caller turns it on; the value
		/// label's flag below starts true instead.
		/// </summary>
		public static readonly DependencyProperty IsEnableFavoriteNameProperty = DependencyProperty.Register( "IsEnableFavoriteName", typeof( bool ), typeof( FavoriteRecordContents ), new FrameworkPropertyMetadata( false ) );

		public static readonly DependencyProperty IsEnableFavoriteValueLabelProperty = DependencyProperty.Register( "IsEnableFavoriteValueLabel", typeof( bool ), typeof( FavoriteRecordContents ), new FrameworkPropertyMetadata( true ) );

		/// <summary>
		/// With an empty PropertyMetadata this int property starts at 0, and the double one below
		/// starts at 0.0.
		/// </summary>
		public static readonly DependencyProperty FavoriteValueSizeProperty = DependencyProperty.Register( "FavoriteValueSize", typeof( int ), typeof( FavoriteRecordContents ), new PropertyMetadata(  ) );

		public static readonly DependencyProperty ContentNameSizeProperty = DependencyProperty.Register( "ContentNameSize", typeof( double ), typeof( FavoriteRecordContents ), new PropertyMetadata(  ) );


		public FavoriteRecordContents(  )
		{
			this.InitializeComponent(  );
		}


		public string FavoriteItem
		{
			get
			{
				return ( string ) this.GetValue( FavoriteItemProperty );
			}
			set
			{
				this.SetValue( FavoriteItemProperty, value );
			}
		}

		public string FavoriteValue
		{
			get
			{
				return ( string ) this.GetValue( FavoriteValueProperty );
			}
			set
			{
				this.SetValue( FavoriteValueProperty, value );
			}
		}

		public string FavoriteName
		{
			get
			{
				return ( string ) this.GetValue( FavoriteNameProperty );
			}
			set
			{
				// The text box binds Text without a mode, which in WPF is two-way, so typing into
				// it writes back into this property when the box loses focus.
				this.SetValue( FavoriteNameProperty, value );
			}
		}

		public bool IsEnableFavoriteName
		{
			get
			{
				return ( bool ) this.GetValue( IsEnableFavoriteNameProperty );
			}
			set
			{
				this.SetValue( IsEnableFavoriteNameProperty, value );
			}
		}

		public int FavoriteValueSize
		{
			get
			{
				return ( int ) this.GetValue( FavoriteValueSizeProperty );
			}
			set
			{
				this.SetValue( FavoriteValueSizeProperty, value );
			}
		}

		public double ContentNameSize
		{
			get
			{
				return ( double ) this.GetValue( ContentNameSizeProperty );
			}
			set
			{
				this.SetValue( ContentNameSizeProperty, value );
			}
		}

		public bool IsEnableFavoriteValueLabel
		{
			get
			{
				return ( bool ) this.GetValue( IsEnableFavoriteValueLabelProperty );
			}
			set
			{
				this.SetValue( IsEnableFavoriteValueLabelProperty, value );
			}
		}

	}
}
