/*
 * Drives a pager made of a left and a right button that step a zero-based NowIndex between 0 and
 * MaxValue - 1. A one-based, read-only DisplayIndex is kept in step with it by the change
 * callback. NowIndex binds two-way by default, so every click is written back to the bound source.
 * Both buttons share one click handler, which tells them apart by element name, and when a step
 * reaches either end keyboard focus moves to the opposite button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EasyLayoutPrint.Views.Controls.TopPage
{
    public partial class IndexChangeControl : UserControl
    {
        /// <summary>
        /// Every change runs OnNowIndexChanged, whether it comes from a binding or from a button
        /// click, so DisplayIndex never lags behind.
        /// </summary>
        public static readonly DependencyProperty NowIndexProperty = DependencyProperty.Register(
            "NowIndex",
            typeof(int),
            typeof(IndexChangeControl),
            new FrameworkPropertyMetadata(default(int), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnNowIndexChanged)
        );

        /// <summary>
        /// Only this class holds the key, so outside code can read DisplayIndex but not set it. The
        /// default of 1 matters because the change callback does not run for NowIndex's default of
        /// 0, so the two defaults must already agree.
        /// </summary>
        public static readonly DependencyPropertyKey DisplayIndexPropertyKey = DependencyProperty.RegisterReadOnly(
            "DisplayIndex",
            typeof(int),
            typeof(IndexChangeControl),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.None)
            );

        public static readonly DependencyProperty DisplayIndexProperty = DisplayIndexPropertyKey.DependencyProperty;

        /// <summary>
        /// With the default of 1 only index 0 is reachable, and the right button does nothing.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue",
            typeof(int),
            typeof(IndexChangeControl),
            new PropertyMetadata(1)
        );

        public static readonly DependencyProperty HasElementsProperty = DependencyProperty.Register(
            "HasElements",
            typeof(bool),
            typeof(IndexChangeControl),
            new PropertyMetadata(true)
        );

        /// <summary>
        /// These must match the x:Name values in the XAML; if a button is renamed, its clicks fall
        /// through the switch and do nothing.
        /// </summary>
        private const string LEFT_TRIANGLE_BUTTON_NAME = "LeftTriangleButton";

        private const string RIGHT_TRIANGLE_BUTTON_NAME = "RightTriangleButton";

        public IndexChangeControl()
        {
            InitializeComponent();
        }

        public int NowIndex
        {
            get { return (int) GetValue(NowIndexProperty); }
            set { SetValue(NowIndexProperty, value); }
        }

        public int DisplayIndex
        {
            get { return (int) GetValue(DisplayIndexProperty); }
            private set { SetValue(DisplayIndexPropertyKey, value); }
        }

        public int MaxValue
        {
            get { return (int) GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public bool HasElements
        {
            get { return (bool) GetValue(HasElementsProperty); }
            set { SetValue(HasElementsProperty, value); }
        }

        private static void OnNowIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IndexChangeControl && e.NewValue is int)
            {
                var indexChangeControl = (IndexChangeControl) d;
                var nowIndex = (int) e.NewValue;
                // For example, NowIndex 2 gives DisplayIndex 3.
                indexChangeControl.DisplayIndex = nowIndex + 1;
            }
        }

        private void TriangleButtonClick(object sender, RoutedEventArgs e)
        {
            // The name switch below needs a FrameworkElement; any other sender is ignored.
            if (!(sender is FrameworkElement))
            {
                return;
            }

            switch (((FrameworkElement) sender).Name)
            {
                case LEFT_TRIANGLE_BUTTON_NAME:
                    // Keeps NowIndex from dropping below 0.
                    if (NowIndex <= 0)
                    {
                        return;
                    }

                    NowIndex--;
                    // Focus moves only if the right button is visible; otherwise focus is left
                    // where it is.
                    if (NowIndex == 0 && RightTriangleButton.IsVisible)
                    {
                        Keyboard.Focus(RightTriangleButton);
                    }

                    break;

                case RIGHT_TRIANGLE_BUTTON_NAME:
                    // For example, with MaxValue 3 the valid indices are 0 to 2, so a click at 2
                    // returns. With MaxValue 0 or less, index 0 already passes this test and the
                    // right button never moves.
                    if (NowIndex >= MaxValue - 1)
                    {
                        return;
                    }

                    NowIndex++;
                    // This mirrors the left case: on reaching the last index, focus moves to the
                    // left button if it is visible.
                    if (NowIndex == MaxValue - 1 && LeftTriangleButton.IsVisible)
                    {
                        Keyboard.Focus(LeftTriangleButton);
                    }

                    break;
            }
        }
    }
}
