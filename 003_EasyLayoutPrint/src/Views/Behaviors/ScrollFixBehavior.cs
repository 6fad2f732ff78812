/*
 * Keeps an element inside the visible height of a parent scroll viewer by lifting it with a
 * negative top margin whenever its bottom would fall below the viewport. On each layout pass it
 * takes the element's position in the parent, using X as the vertical axis when the view is
 * rotated. It removes the margin it applied earlier, scaled by ScalingRate, and computes the
 * margin that leaves the element ending BottomMargin above the viewport's bottom edge. The margin
 * is never positive, so the element is only ever pulled up, never pushed down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Elp.Util;

namespace EasyLayoutPrint.Views.Behaviors
{
  public class ScrollFixBehavior : Behavior<FrameworkElement>
  {
    public static readonly DependencyProperty ParentScrollViewerProperty =
        DependencyProperty.Register(nameof(ParentScrollViewer), typeof(ScrollViewer), typeof(ScrollFixBehavior),
        new PropertyMetadata(null));

    public ScrollViewer ParentScrollViewer
    {
      get => (ScrollViewer)GetValue(ParentScrollViewerProperty);
      set => SetValue(ParentScrollViewerProperty, value);
    }



    public static readonly DependencyProperty ScalingRateProperty =
        DependencyProperty.Register(nameof(ScalingRate), typeof(double), typeof(ScrollFixBehavior),
        new PropertyMetadata(0.0));

    public double ScalingRate
    {
      get => (double)GetValue(ScalingRateProperty);
      set => SetValue(ScalingRateProperty, value);
    }



    public static readonly DependencyProperty ElementHeightProperty =
        DependencyProperty.Register(nameof(ElementHeight), typeof(double), typeof(ScrollFixBehavior),
        new PropertyMetadata(0.0));

    public double ElementHeight
    {
      get => (double)GetValue(ElementHeightProperty);
      set => SetValue(ElementHeightProperty, value);
    }


    public static readonly DependencyProperty BottomMarginProperty =
      DependencyProperty.Register(nameof(BottomMargin), typeof(double), typeof(ScrollFixBehavior),
        new PropertyMetadata(0.0));

    public double BottomMargin
    {
      get => (double)GetValue(BottomMarginProperty);
      set => SetValue(BottomMarginProperty, value);
    }



    public static readonly DependencyProperty IsViewRotateProperty =
      DependencyProperty.Register(nameof(IsViewRotate), typeof(bool), typeof(ScrollFixBehavior),
        new PropertyMetadata(false));

    public bool IsViewRotate
    {
      get => (bool) GetValue(IsViewRotateProperty);
      set => SetValue(IsViewRotateProperty, value);
    }


    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
    }


    protected override void OnDetaching()
    {
      this.AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;
      base.OnDetaching();
    }


    private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
    {
      // A zero rate is rejected before it reaches the division below.
      if (this.ScalingRate == 0) { return; }
      Point point = this.AssociatedObject.TranslatePoint(new Point(0, 0), this.ParentScrollViewer);

      double posY = this.IsViewRotate ? point.X : point.Y;

      double parentViewportHeight = this.IsViewRotate ? this.ParentScrollViewer.ViewportWidth : this.ParentScrollViewer.ViewportHeight;

      // Subtracts the margin applied earlier, converted to parent units, so the position is the
      // element's unshifted one and successive passes do not compound.
      posY -= this.AssociatedObject.Margin.Top * this.ScalingRate;

      // With a viewport of 600, an ElementHeight of 100, a BottomMargin of 20, an unshifted
      // position of 550 and a scale of 1, the result is 600-100-20-550 = -70. At a scale of 2 the
      // same numbers give -35 in element units.
      double nextMarginTop = parentViewportHeight - this.ElementHeight - this.BottomMargin - posY;
      nextMarginTop = nextMarginTop * (1 / this.ScalingRate);

      // When the element already fits, the clamp gives 0, which removes any earlier lift.
      nextMarginTop = Math.Min(nextMarginTop, 0);

      // Changing Margin causes another layout pass, so writing only on a real change lets the
      // cycle settle.
      if (!nextMarginTop.SafeEquals(this.AssociatedObject.Margin.Top))
      {
        // The new thickness replaces the left, right and bottom margins with 0.
        this.AssociatedObject.Margin = new Thickness(0, nextMarginTop, 0, 0);
      }
    }
  }
}
