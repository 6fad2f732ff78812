/*
 * Provides a labelled printer picker whose combo box is filled and read through bound dependency
 * properties. It has no logic of its own; the XAML binds to these four properties.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace EasyLayoutPrint.Views.Controls.TopPage
{
    public partial class PrinterSelect : UserControl
    {
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register(
            "LabelContent",
            typeof(string),
            typeof(PrinterSelect),
            new PropertyMetadata(string.Empty)
        );

        /// <summary>
        /// The default is null, so the list stays empty until a source is bound.
        /// </summary>
        public static readonly DependencyProperty ComboBoxSourceProperty = DependencyProperty.Register(
            "ComboBoxSource",
            typeof(IEnumerable),
            typeof(PrinterSelect),
            new PropertyMetadata(null)
        );

        /// <summary>
        /// It is typed as object so that any item type from ComboBoxSource fits. It binds two-way
        /// by default, so a pick flows back to the bound property without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedElementProperty = DependencyProperty.Register(
            "SelectedElement",
            typeof(object),
            typeof(PrinterSelect),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

        /// <summary>
        /// Defaults to an empty string; this class never reads it.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName",
            typeof(string),
            typeof(PrinterSelect),
            new PropertyMetadata(string.Empty)
        );

        public PrinterSelect()
        {
            InitializeComponent();
        }

        public string LabelContent
        {
            get { return (string) GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        public IEnumerable ComboBoxSource
        {
            get { return (IEnumerable) GetValue(ComboBoxSourceProperty); }
            set { SetValue(ComboBoxSourceProperty, value); }
        }

        public object SelectedElement
        {
            get { return GetValue(SelectedElementProperty); }
            set { SetValue(SelectedElementProperty, value); }
        }

        public string DisplayName
        {
            get { return (string) GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }
    }
}
