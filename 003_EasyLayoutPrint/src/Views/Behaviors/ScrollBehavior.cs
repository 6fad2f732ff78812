/*
 * Mirrors a ScrollViewer's state into two-way bindable properties and applies offsets that are
 * pushed back in through ScrollViewerOffset. Every ScrollChanged event refreshes, in order, the
 * offset, the scroll bar visibility, the actual size, the viewport size and the viewer's position
 * relative to ObservedElement. A value written to ScrollViewerOffset scrolls the viewer, and the
 * property is then reset to (-1,-1), which the callback treats as "no request". This reset also
 * lets the same offset be requested again. A change to ScrollableWidth copies the viewer's
 * scrollable extent into the page view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.ViewModels.PageViewModels;

namespace EasyLayoutPrint.Views.Behaviors
{
  public class ScrollBehavior : Behavior<ScrollViewer>
  {
    private const int MARGIN_SIZE_PRINTPAGE = 10;

    /// <summary>
    /// Holds the viewer's ActualWidth and ActualHeight, which are refreshed on every scroll change.
    /// </summary>
    public static readonly DependencyProperty ScrollViewerSizeProperty =
        DependencyProperty.Register(nameof(ScrollViewerSize), typeof(Size), typeof(ScrollBehavior),
        new FrameworkPropertyMetadata(default(Size), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));



    public Size ScrollViewerSize
    {
      get => (Size)GetValue(ScrollViewerSizeProperty);
      set => SetValue(ScrollViewerSizeProperty, value);
    }



    /// <summary>
    /// Carries both directions: scroll changes write the current offset here, and a value bound in
    /// from outside scrolls the viewer to that offset.
    /// </summary>
    public static readonly DependencyProperty ScrollViewerOffsetProperty =
      DependencyProperty.Register(nameof(ScrollViewerOffset), typeof(Point), typeof(ScrollBehavior),
        new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScrollViewerOffsetChanged));


    public Point ScrollViewerOffset
    {
      get => (Point)GetValue(ScrollViewerOffsetProperty);
      set => SetValue(ScrollViewerOffsetProperty, value);
    }



    public static readonly DependencyProperty ObservedElementProperty =
    DependencyProperty.Register(nameof(ObservedElement), typeof(UIElement), typeof(ScrollBehavior),
        new PropertyMetadata(null));

    public UIElement ObservedElement
    {
      get => (UIElement)GetValue(ObservedElementProperty);
      set => SetValue(ObservedElementProperty, value);
    }



    /// <summary>
    /// Holds the viewer's top-left corner expressed in ObservedElement's coordinates. It is never
    /// updated while ObservedElement is null.
    /// </summary>
    public static readonly DependencyProperty ScrollViewerContentPosProperty =
        DependencyProperty.Register(nameof(ScrollViewerContentPos), typeof(Point), typeof(ScrollBehavior),
        new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


    public Point ScrollViewerContentPos
    {
      get => (Point)GetValue(ScrollViewerContentPosProperty);
      set => SetValue(ScrollViewerContentPosProperty, value);
    }



    public static readonly DependencyProperty ScrollViewerViewportSizeProperty =
        DependencyProperty.Register(nameof(ScrollViewerViewportSize), typeof(Size), typeof(ScrollBehavior),
        new FrameworkPropertyMetadata(new Size(0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


    public Size ScrollViewerViewportSize
    {
      get => (Size)GetValue(ScrollViewerViewportSizeProperty);
      set => SetValue(ScrollViewerViewportSizeProperty, value);
    }



    /// <summary>
    /// XDirValue and YDirValue are given in page axes, so when the view is rotated they are swapped
    /// relative to the screen's scroll bars.
    /// </summary>
    public static readonly DependencyProperty IsDisplayScrollBarProperty =
    DependencyProperty.Register(nameof(IsDisplayScrollBar), typeof(DirectionValue<bool>), typeof(ScrollBehavior),
        new FrameworkPropertyMetadata(new DirectionValue<bool>(false,false), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


    public DirectionValue<bool> IsDisplayScrollBar
    {
      get => (DirectionValue<bool>)GetValue(IsDisplayScrollBarProperty);
      set
      {
        // Skips the write when both directions are unchanged. Bindings set the value through the
        // dependency property and do not pass through this check; it applies to calls such as the
        // one in SetScrollBarDisplayInfo.
        if (this.IsDisplayScrollBar.XDirValue == value.XDirValue && this.IsDisplayScrollBar.YDirValue == value.YDirValue)
          return;

        this.SetValue(IsDisplayScrollBarProperty, value);
      }
    }



    public static readonly DependencyProperty IsViewRotateProperty =
      DependencyProperty.Register(nameof(IsViewRotate), typeof(bool), typeof(ScrollBehavior),
        new PropertyMetadata(false));

    public bool IsViewRotate
    {
      get => (bool) GetValue(IsViewRotateProperty);
      set => SetValue(IsViewRotateProperty, value);
    }



    /// <summary>
    /// The value itself is never read here; a change only triggers a copy of the viewer's current
    /// scrollable extent to the view model.
    /// </summary>
    public static readonly DependencyProperty ScrollableWidthProperty =
      DependencyProperty.Register(nameof(ScrollableWidth), typeof(double), typeof(ScrollBehavior),
        new PropertyMetadata((double)0,OnScrollableWidthChanged));

    public double ScrollableWidth
    {
      get => (double)GetValue(ScrollableWidthProperty);
      set => SetValue(ScrollableWidthProperty, value);
    }



    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.ScrollChanged += this.OnScrollChanged;
    }


    protected override void OnDetaching()
    {
      this.AssociatedObject.ScrollChanged -= this.OnScrollChanged;
      base.OnDetaching();
    }


    private static void OnScrollableWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is ScrollBehavior behavior)) return;

      var sv = behavior.AssociatedObject;

      // Only a MainPageViewModelBase data context receives the value. In a rotated view the page's
      // horizontal axis runs down the screen, so the viewer's ScrollableHeight is reported
      // instead.
      if (!(sv.DataContext is MainPageViewModelBase pageViewModelBase)) return;

      if (behavior.IsViewRotate)
        pageViewModelBase.ScrollableWidth = sv.ScrollableHeight;
      else
        pageViewModelBase.ScrollableWidth = sv.ScrollableWidth;
    }




    private static void OnScrollViewerOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is ScrollBehavior behavior && e.NewValue is Point)
      {
        Point offset = (Point)e.NewValue;

        // On image-select pages, an axis with no visible scroll bar is forced to 0, so a stored
        // offset cannot leave content shifted on an axis the user cannot scroll.
        if (behavior.AssociatedObject.DataContext is ImageSelectPageViewModelBase)
        {
          if ((behavior.IsViewRotate ? behavior.IsDisplayScrollBar.YDirValue : behavior.IsDisplayScrollBar.XDirValue) == false)
            offset.X = 0;
          if ((behavior.IsViewRotate ? behavior.IsDisplayScrollBar.XDirValue : behavior.IsDisplayScrollBar.YDirValue) == false)
            offset.Y = 0;
        }

        // A -1 on either axis marks a request that has already been applied. Resetting to (-1,-1)
        // afterwards re-enters this callback, which then does nothing.
        if (offset.X != -1 && offset.Y != -1)
        {
          behavior.AssociatedObject.ScrollToVerticalOffset(offset.Y);
          behavior.AssociatedObject.ScrollToHorizontalOffset(offset.X);
          behavior.ScrollViewerOffset = new Point(-1, -1);
        }
      }
    }


    private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // Writing the offset first re-enters OnScrollViewerOffsetChanged. That call scrolls to the
      // same position and resets the property to (-1,-1) before the other values are refreshed.
      this.SetScrollViewerOffset();
      this.SetScrollBarDisplayInfo();
      this.SetScrollViewerSize();
      this.SetScrollViewerViewportSize();
      this.SetScrollViewerContentPos();
    }



    private void SetScrollViewerOffset()
    {
      ScrollViewer sv = this.AssociatedObject;

      double horizontalOffset = sv.ContentHorizontalOffset;
      double verticalOffset = sv.ContentVerticalOffset;

      this.ScrollViewerOffset = new Point(horizontalOffset, verticalOffset);
    }


    private void SetScrollViewerSize()
    {
      ScrollViewer sv = this.AssociatedObject;

      double width = sv.ActualWidth;
      double height = sv.ActualHeight;

      //現在のスクロールビュアーの幅と高さを保存
      this.ScrollViewerSize = new Size(width, height);
    }


    private void SetScrollViewerViewportSize()
    {
      ScrollViewer sv = this.AssociatedObject;
      Size size = new Size { Width = sv.ViewportWidth, Height = sv.ViewportHeight };

      // A change smaller than 0.00001 on both axes is treated as no change, so bound sources are
      // written only when the viewport really resizes.
      if ((this.ScrollViewerViewportSize.Width.SafeEquals(size.Width, 0.00001) &&
           this.ScrollViewerViewportSize.Height.SafeEquals(size.Height, 0.00001))) { return; }

      this.ScrollViewerViewportSize = size;
    }


    private void SetScrollViewerContentPos()
    {
      ScrollViewer sv = this.AssociatedObject;

      if (this.ObservedElement != null)
      {
        // If the element's top-left corner lies 40 units above and 10 units left of the viewer's
        // corner, the result is (10, 40).
        Point point = sv.TranslatePoint(new Point(0, 0), this.ObservedElement);
        if (this.ScrollViewerContentPos != point)
          this.ScrollViewerContentPos = point;
      }
    }


    private void SetScrollBarDisplayInfo()
    {
      ScrollViewer sv = this.AssociatedObject;
      bool horizontalScrollBarVisible = sv.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
      bool verticalScrollBarVisible = sv.ComputedVerticalScrollBarVisibility == Visibility.Visible;


      DirectionValue<bool> isDisplayScrollBar = new DirectionValue<bool>(horizontalScrollBarVisible, verticalScrollBarVisible);

      // In a rotated view the screen's vertical bar scrolls along the page's horizontal axis, so
      // the two flags trade places.
      if (this.IsViewRotate)
        isDisplayScrollBar = new DirectionValue<bool>(verticalScrollBarVisible, horizontalScrollBarVisible);

      this.IsDisplayScrollBar = isDisplayScrollBar;
    }


  }
}
