/*
 * Makes a target scroll viewer follow the attached scroll viewer along one axis, and stops
 * mouse-wheel scrolling on the target so it moves only through the source. Each ScrollChanged
 * event on the source copies either the horizontal or the vertical offset, depending on
 * Orientation. Replacing the target moves the wheel blocker from the old viewer to the new one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
  public class ScrollSyncBehavior : Behavior<ScrollViewer>
  {
    public static readonly DependencyProperty TargetScrollViewerProperty =
        DependencyProperty.Register(nameof(TargetScrollViewer), typeof(ScrollViewer), typeof(ScrollSyncBehavior),
        new PropertyMetadata(null, OnSyncTargetChanged));


    public ScrollViewer TargetScrollViewer
    {
      get => (ScrollViewer)GetValue(TargetScrollViewerProperty);
      set => SetValue(TargetScrollViewerProperty, value);
    }


    /// <summary>
    /// No default is given, so Orientation starts as Horizontal, the enum's zero value.
    /// </summary>
    private static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(ScrollSyncBehavior),
        new FrameworkPropertyMetadata());



    public Orientation Orientation
    {
      get => (Orientation)GetValue(OrientationProperty);
      set => SetValue(OrientationProperty, value);
    }





    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.ScrollChanged += AssociatedObject_ScrollChanged;
    }

    protected override void OnDetaching()
    {
      this.AssociatedObject.ScrollChanged -= AssociatedObject_ScrollChanged;
      base.OnDetaching();
    }


    private static void OnSyncTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is ScrollSyncBehavior behavior)
      {
        // Unhooking the old target first means a replaced viewer scrolls normally by wheel again.
        if (e.OldValue is ScrollViewer oldTargetScrollViewer)
          oldTargetScrollViewer.PreviewMouseWheel -= behavior.OnSyncTarget_PreviewMouseWheel;

        if (e.NewValue != null && behavior.TargetScrollViewer != null)
          behavior.TargetScrollViewer.PreviewMouseWheel += behavior.OnSyncTarget_PreviewMouseWheel;
      }
    }






    /// <summary>
    /// TargetScrollViewer must be set before the source raises its first scroll event, or the copy
    /// throws.
    /// </summary>
    private void AssociatedObject_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      switch (this.Orientation)
      {
        case Orientation.Horizontal:
          this.TargetScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
          break;
        case Orientation.Vertical:
          this.TargetScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
          break;
        default:
          break;
      }
    }


    private void OnSyncTarget_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Because the event is handled in the preview phase, the target never scrolls itself from
      // the wheel, so its offset always comes from the source.
      e.Handled = true;
    }



  }
}
