/*
 * Moves a ruler's inner grid so that the ruler's zero mark stays lined up with the leftmost page
 * canvas as the view scrolls or changes layout. Setting ScrollViewer hooks its LayoutUpdated
 * event. On every layout pass the behavior picks the leftmost canvas from PhysicalPageCanvasDic.
 * It translates that canvas's corner into the ruler's coordinates and writes the result into
 * RulerGrid's margin. The element named "VerticalRuler" shifts its grid by the top margin, and any
 * other ruler shifts it by the left margin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Elp.Common;
using Elp.Util;

namespace EasyLayoutPrint.Views.Behaviors
{
  public class RulerFixBehavior : Behavior<FrameworkElement>
  {
    public static readonly DependencyProperty ScrollViewerProperty
      = DependencyProperty.Register(nameof(ScrollViewer), typeof(ScrollViewer), typeof(RulerFixBehavior),
        new PropertyMetadata(null, OnScrollViewerAttached));

    public ScrollViewer ScrollViewer
    {
      get => (ScrollViewer) GetValue(ScrollViewerProperty);
      set => SetValue(ScrollViewerProperty, value);
    }

    public static readonly DependencyProperty PhysicalPageCanvasDicProperty =
      DependencyProperty.Register(nameof(PhysicalPageCanvasDic), typeof(ObservableDictionary<object, FrameworkElement>), typeof(RulerFixBehavior),
        new PropertyMetadata(null));


    public ObservableDictionary<object, FrameworkElement> PhysicalPageCanvasDic
    {
      get => (ObservableDictionary<object, FrameworkElement>) GetValue(PhysicalPageCanvasDicProperty);
      set => SetValue(PhysicalPageCanvasDicProperty, value);
    }




    public static readonly DependencyProperty IsViewRotateProperty =
      DependencyProperty.Register(nameof(IsViewRotate), typeof(bool), typeof(RulerFixBehavior),
        new PropertyMetadata(false));

    public bool IsViewRotate
    {
      get => (bool) GetValue(IsViewRotateProperty);
      set => SetValue(IsViewRotateProperty, value);
    }




    public static readonly DependencyProperty RulerGridProperty
      = DependencyProperty.Register(nameof(RulerGrid), typeof(Grid), typeof(RulerFixBehavior),
        new PropertyMetadata(null));


    public Grid RulerGrid
    {
      get => (Grid) GetValue(RulerGridProperty);
      set => SetValue(RulerGridProperty, value);
    }


    protected override void OnDetaching()
    {
      // ScrollViewer must still be set at detach time, or this line throws.
      ScrollViewer.LayoutUpdated -= OnLayoutUpdate;
      base.OnDetaching();
    }



    private static void OnScrollViewerAttached(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is RulerFixBehavior behavior)
      {
        if (e.OldValue is ScrollViewer oldViewer)
          oldViewer.LayoutUpdated -= behavior.OnLayoutUpdate;
        if (e.NewValue is ScrollViewer newViewer)
          newViewer.LayoutUpdated += behavior.OnLayoutUpdate;
      }
    }


    private void OnLayoutUpdate(object sender, EventArgs e)
    {
      // An empty or unset dictionary leaves the ruler where it is, and it also keeps
      // GetLeftMostPhysicalPageCanvas from running on no entries.
      if(PhysicalPageCanvasDic == null || !PhysicalPageCanvasDic.Any())
        return;

      FrameworkElement physicalPageCanvas = GetLeftMostPhysicalPageCanvas();

      // When the view is rotated, the canvas's top-right corner marks where the ruler starts, not
      // its top-left corner.
      Point point = this.IsViewRotate ? new Point(physicalPageCanvas.Width, 0)  : new Point(0, 0);

      Point pointRelativeTo = physicalPageCanvas.TranslatePoint(point, this.AssociatedObject);

      if (this.AssociatedObject.Name == "VerticalRuler")
      {
        // The translated position is added to the margin already applied, and the sum is truncated
        // to whole units. For example, a top margin of 30 and a translated X of 12.7 give a new
        // top margin of 42.
        pointRelativeTo.X = pointRelativeTo.X + this.RulerGrid.Margin.Top;
        this.RulerGrid.Margin = new Thickness(0, Math.Truncate(pointRelativeTo.X), 0, 0);
      }

      else
      {
        pointRelativeTo.X = pointRelativeTo.X + this.RulerGrid.Margin.Left;
        this.RulerGrid.Margin = new Thickness(Math.Truncate(pointRelativeTo.X), 0, 0, 0);
      }
    }

    private FrameworkElement GetLeftMostPhysicalPageCanvas()
    {
      // Starts from the first canvas and replaces the candidate with any canvas whose origin lies
      // to its left. For example, canvases at screen X 100, 40 and 70 end with the one at 40.
      FrameworkElement frameworkElement = this.PhysicalPageCanvasDic.FirstOrDefault().Value;

      foreach (KeyValuePair<object, FrameworkElement> pair in this.PhysicalPageCanvasDic)
      {
        var point = pair.Value.TranslatePoint(new Point(0, 0), frameworkElement).X;
        if (point.SafeLessThan( 0))
          frameworkElement = pair.Value;

      }

      return frameworkElement;
    }
  }
}
