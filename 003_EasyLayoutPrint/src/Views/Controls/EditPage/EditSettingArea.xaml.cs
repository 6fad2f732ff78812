/*
 * User control that stacks the edit settings of the current mode vertically: the drop-down
 * settings, two ChangeButtonWithLabelControl and two CountUpDownWithLabelControl instances; the
 * constructor only loads that XAML.
 */
namespace EasyLayoutPrint.Views.Controls.EditPage
{
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// EditSettingArea.xaml の相互作用ロジック
	/// </summary>
	public partial class EditSettingArea
		: UserControl
	{
		public EditSettingArea(  )
		{
			this.InitializeComponent(  );
		}
	}
}
