/*
 * Code-behind for a user control that exposes a size and the unit to show it in as dependency
 * properties, so both can be bound from the editing screen.
 */
using System.Windows;
using System.Windows.Controls;
using Util = Elp.Util;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// OutlineSize.xaml の相互作用ロジック
    /// </summary>
    public partial class OutlineSize : UserControl
    {
        public OutlineSize()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No default is given in the metadata, so WPF uses default(Size), which is 0 by 0.
        /// </summary>
        public static readonly DependencyProperty OutlineSizeValueProperty =
            DependencyProperty.Register("OutlineSizeValue", typeof(Size), typeof(OutlineSize), new PropertyMetadata());
        public Size OutlineSizeValue
        {
            get { return (Size)GetValue(OutlineSizeValueProperty); }
            set { SetValue(OutlineSizeValueProperty, value); }
        }

        /// <summary>
        /// Defaults to centimetres until a binding or setter supplies another unit.
        /// </summary>
        public static readonly DependencyProperty ViewSizeUnitProperty =
            DependencyProperty.Register("ViewSizeUnit", typeof(Util.SizeUnitTypes), typeof(OutlineSize),
                new PropertyMetadata(Util.SizeUnitTypes.Centimeter));
        public Util.SizeUnitTypes ViewSizeUnit
        {
            get { return (Util.SizeUnitTypes)GetValue(ViewSizeUnitProperty); }
            set { SetValue(ViewSizeUnitProperty, value); }
        }
    }
}
