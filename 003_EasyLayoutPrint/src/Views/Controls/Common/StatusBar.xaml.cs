/*
 * Shows two strings in one row: StatusBarContentLeft fills the stretching left column and
 * StatusBarContentRight the auto-sized right column, both bound by element name in the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.Common
{
	/// <summary>
	/// StatusBar.xaml の相互作用ロジック
	/// </summary>
	public partial class StatusBar : UserControl
	{
		/// <summary>
		/// Defaults to an empty string, so the left side shows nothing until a value is set.
		/// </summary>
		public static readonly DependencyProperty StatusBarContentLeftProperty
			= DependencyProperty.Register(nameof(StatusBarContentLeft), typeof(string), typeof(StatusBar),
			new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty StatusBarContentRightProperty
			= DependencyProperty.Register(nameof(StatusBarContentRight), typeof(string), typeof(StatusBar),
			new PropertyMetadata(string.Empty));

		public StatusBar()
		{
			this.InitializeComponent();
		}

		public string StatusBarContentLeft
		{
			get { return (string)GetValue(StatusBarContentLeftProperty); }
			set { SetValue(StatusBarContentLeftProperty, value); }
		}

		public string StatusBarContentRight
		{
			get { return (string)GetValue(StatusBarContentRightProperty); }
			set { SetValue(StatusBarContentRightProperty, value); }
		}
	}
}
