/*
 * Handles selection on the free-layout cut-sheet edit page and keeps its state in the page view
 * model that OnDataContextChanged stores. Clicking a placed image selects it, and Ctrl or Shift
 * toggles it into or out of a multi-selection. A left press on the edit area clears the selection
 * and starts a box selection. The press records the start point in ScalingGrid coordinates for the
 * visible border, and also in each placed item's own coordinates. Mouse moves redraw the border
 * and scroll near the view's edges, and the release selects every image lying wholly inside the
 * box.
 */
#region Using

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Elp.Pages;

using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.Views.Controls.Common;
using EasyLayoutPrint.Views.Defines;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

#endregion

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
    public partial class FreelayoutCutSheetEditPage : FreeLayoutEditPageBase
    {
        /// <summary>
        /// Null until OnDataContextChanged runs; the selection and clear handlers return early
        /// while it is null.
        /// </summary>
        private EditPageViewModelBase editPageViewModel;


        public FreelayoutCutSheetEditPage()
        {
            InitializeComponent();
        }


        /// <summary>
        ///   リスト内のアイテム選択（マウスダウン）時のイベント処理
        /// </summary>
        public override void OnSelectedObject(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached through Preview events on the image ListBoxItem, so it runs
            // before the item's content sees the click.
            if (!(sender is ListBoxItem) || this.editPageViewModel == null)
            {
                return;
            }

            ListBoxItem selectedListBoxItem = (ListBoxItem)sender;

            // トリミング中は、アイテムを選択しようとした時にトリミングを終了する（トリミング中はアイテムが選択できず、トリミングを終了できないため）
            if (this.editPageViewModel.IsTrimmingMode && !selectedListBoxItem.IsSelected)
            {
                this.editPageViewModel.IsTrimmingMode = false;
            }

            // An unselected item is added, and a plain click first drops every other selection. An
            // already selected item is removed only when Ctrl or Shift is held, so a plain click
            // on it keeps the whole multi-selection.
            if (!selectedListBoxItem.IsSelected)
            {
                // ctrlキー、shiftキーが押下されていない場合は、すべての選択を解除
                if (!IsCtrlKeyDown() && !IsShiftKeyDown())
                {
                    this.ClearSelectedListBoxItem();
                }
                this.AddSelectedListBoxItem(selectedListBoxItem, SelectedItemTypes.ImageInfo);
            }
            else
            {
                // ctrlキー、shiftキーが押下されている場合は、選択を解除
                if (IsCtrlKeyDown() || IsShiftKeyDown())
                {
                    this.RemoveSelectedListBoxItem(selectedListBoxItem);
                }
            }

            // フォーカスを移す（移さないとキーボードでのアイテムの削除などが効かなくなるため）
            Keyboard.Focus(this.PrintPageItemsControl);
        }


        /// <summary>Handles the MouseLeftButtonDown event of the MyGrid control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        public void OnEditAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the edit area first clears the selection, except with Shift held, on a
            // right button or in trimming mode (see OnUnselectedItems).
            this.OnUnselectedItems(sender, e);
            this.editPageViewModel.SelectedRangeBorderVisibility = Visibility.Visible;
            // Start point for the visible border, in ScalingGrid coordinates; OnEditAreaMouseMove
            // measures against the same element so both corners share one space.
            this.editPageViewModel.SelectedRangeDragStartPoint = e.GetPosition(this.ScalingGrid);
            this.editPageViewModel.SelectedRangeBorderRect = new Rect(
                this.editPageViewModel.SelectedRangeDragStartPoint.X,
                this.editPageViewModel.SelectedRangeDragStartPoint.Y,
                0.0,
                0.0);

            // 個々の配置画像の左上を基準として、選択開始位置を格納する
            this.editPageViewModel.SelectedRangeDragStartPointEachImageDic.Clear();
            foreach (var imageInfoListBoxItemPair in this.editPageViewModel.ImageInfoListBoxItemDic)
            {
                // Each item gets its own start point because OnEditAreaMouseLeftButtonUp tests
                // containment in each item's coordinates; the Clear above keeps Add from meeting a
                // key left from an earlier drag.
                this.editPageViewModel.SelectedRangeDragStartPointEachImageDic.Add(
                    imageInfoListBoxItemPair.Key,
                    e.GetPosition(imageInfoListBoxItemPair.Value));
            }

            // マウスをキャプチャする
            ((UIElement)sender).CaptureMouse();
        }


        /// <summary>Handles the MouseLeftButtonUp event of the MyGrid control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        public void OnEditAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // キャプチャを解放する
            ((UIElement)sender).ReleaseMouseCapture();

            // The same rectangle is rebuilt per item from its stored start and the current
            // position. Rect.Contains(Rect) needs full containment, so an image only partly inside
            // the box is not selected.
            foreach (var imageInfoListBoxItemPair in this.editPageViewModel.ImageInfoListBoxItemDic)
            {
                // 個々の配置画像の左上を基準として、選択終了位置を取得する
                var dragEndPoint = e.GetPosition(imageInfoListBoxItemPair.Value);
                Point selectedStartPoint;
                // Items with no recorded start point, such as ones added after the press, are
                // skipped.
                if (this.editPageViewModel.SelectedRangeDragStartPointEachImageDic.TryGetValue(
                    imageInfoListBoxItemPair.Key,
                    out selectedStartPoint))
                {
                    var selectedRectLeft = Math.Min(selectedStartPoint.X, dragEndPoint.X);
                    var selectedRectTop = Math.Min(selectedStartPoint.Y, dragEndPoint.Y);
                    var selectedRectWidth = Math.Abs(selectedStartPoint.X - dragEndPoint.X);
                    var selectedRectHeight = Math.Abs(selectedStartPoint.Y - dragEndPoint.Y);
                    var selectedRect = new Rect(selectedRectLeft, selectedRectTop, selectedRectWidth, selectedRectHeight);
                    var imageInfo = (ImageInfo)imageInfoListBoxItemPair.Key;
                    var imageRect = new Rect(
                        imageInfo.Left,
                        imageInfo.Top,
                        imageInfo.Width,
                        imageInfo.Height);

                    // The image's own Left, Top, Width and Height give the rectangle that must fit
                    // inside the box; nothing is added in trimming mode.
                    if (selectedRect.Contains(imageRect) && !this.editPageViewModel.IsTrimmingMode)
                    {
                        this.AddSelectedListBoxItem(
                            (ListBoxItem)this.editPageViewModel.ImageInfoListBoxItemDic[imageInfo],
                            SelectedItemTypes.ImageInfo);
                    }
                }
            }

            // Hiding the border also ends the drag for OnEditAreaMouseMove, which acts only while
            // the border is visible.
            this.editPageViewModel.SelectedRangeBorderVisibility = Visibility.Hidden;
        }


        /// <summary>Handles the MouseMove event of the MyGrid control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void OnEditAreaMouseMove(object sender, MouseEventArgs e)
        {
            // The border is visible only between a left press and its release, so plain hovering
            // does nothing here.
            if (this.editPageViewModel.SelectedRangeBorderVisibility == Visibility.Visible)
            {
                // If trimming starts during a drag, the box selection is abandoned: capture is
                // released and the border hidden.
                if (this.editPageViewModel.IsTrimmingMode)
                {
                    ((UIElement)sender).ReleaseMouseCapture();
                    this.editPageViewModel.SelectedRangeBorderVisibility = Visibility.Hidden;
                    return;
                }

                // スクロール処理
                this.DragScroll(e, this.MyScrollViewer);

                // Example: start (100, 50) and current (40, 80) give left 40, top 50, width 60,
                // height 30, so dragging in any direction gives a positive size.
                var dragEndPoint = e.GetPosition(this.ScalingGrid);
                var selectedRectLeft = Math.Min(this.editPageViewModel.SelectedRangeDragStartPoint.X, dragEndPoint.X);
                var selectedRectTop = Math.Min(this.editPageViewModel.SelectedRangeDragStartPoint.Y, dragEndPoint.Y);
                var selectedRectWidth = Math.Abs(this.editPageViewModel.SelectedRangeDragStartPoint.X - dragEndPoint.X);
                var selectedRectHeight = Math.Abs(this.editPageViewModel.SelectedRangeDragStartPoint.Y - dragEndPoint.Y);
                this.editPageViewModel.SelectedRangeBorderRect = new Rect(selectedRectLeft, selectedRectTop, selectedRectWidth, selectedRectHeight);
            }
        }


        /// <summary>選択解除処理（マウスダウン）を行います。</summary>
        public override void OnUnselectedItems(object sender, MouseButtonEventArgs e)
        {
            // Trimming mode ends on any such press and also drops the selection; nothing else
            // happens on that click.
            if (this.editPageViewModel == null)
            {
                return;
            }

            // トリミング中は、トリミング終了
            if (this.editPageViewModel.IsTrimmingMode)
            {
                this.editPageViewModel.IsTrimmingMode = false;
                this.ClearSelectedListBoxItem();
                return;
            }

            // Shiftキー押下されている場合は「Shiftキー＋重なり順調整」のため選択解除しない
            // ShiftキーのKeyDown/KeyUpイベントだと、ShiftキーUP時にフォーカスが消失して、
            // 押している間しかShiftキー入力ができないため、ここでキー判定を行う
            if (!IsShiftKeyDown())
            {
                // 右クリックは、Ctrlキーを保持したまま項目を解除するための動作なので、
                // 右クリックの場合は解除しない
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Only a left press clears, so a right click keeps the selection as it is.
                    this.ClearSelectedListBoxItem();
                }
            }
        }


        /// <summary>
        /// The base handler runs first, then the view model is cached for every handler in this
        /// page.
        /// </summary>
        protected override void OnDataContextChanged(EditPageViewModelBase editPageViewModel)
        {
            base.OnDataContextChanged(editPageViewModel);

            this.editPageViewModel = editPageViewModel;
        }


        /// <summary>Ctrl キーが押下されているかをチェックします。</summary>
        /// <returns>Ctrlキーが押下されていたら true</returns>
        private static bool IsCtrlKeyDown()
        {
            // KeyStates can carry the Toggled bit as well, so only the Down bit is tested, for the
            // left and the right key.
            return ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down)
                || ((Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down);
        }


        /// <summary>Shift キーが押下されているかをチェックします。</summary>
        /// <returns>Shiftキーが押下されていたら true</returns>
        private static bool IsShiftKeyDown()
        {
            return ((Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) == KeyStates.Down)
                || ((Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) == KeyStates.Down);
        }


        /// <summary>配置領域でのドラッグ処理時にスクロールを行います。</summary>
        private void DragScroll(MouseEventArgs e, ScrollViewer scrollView)
        {
            // Mouse capture during the drag keeps move events coming when the pointer leaves the
            // viewer, so positions can fall outside 0..ActualWidth and 0..ActualHeight.
            var dragEndPoint = e.GetPosition(scrollView);
            // The offset changes by a fixed 3 per move event, and only while the pointer is
            // moving. Example: X = -5 lowers HorizontalOffset by 3, and X = ActualWidth + 1 raises
            // it by 3.
            double dScroll = 3;
            int minX = 0, minY = 0;
            double maxX = scrollView.ActualWidth, maxY = scrollView.ActualHeight;

            // 横方向のスクロール
            if (minX > dragEndPoint.X)
            {
                scrollView.ScrollToHorizontalOffset(scrollView.HorizontalOffset - dScroll);
            }
            else if (maxX < dragEndPoint.X)
            {
                scrollView.ScrollToHorizontalOffset(scrollView.HorizontalOffset + dScroll);
            }

            // 縦方向のスクロール
            if (minY > dragEndPoint.Y)
            {
                scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset - dScroll);
            }
            else if (maxY < dragEndPoint.Y)
            {
                scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset + dScroll);
            }
        }

        private void PhysicalPageItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(sender is ItemsControl))
            {
                return;
            }

            // The first size change, while ScrollViewerSize still holds its default empty size,
            // records the viewer's current size. The viewport height is that height less
            // PageLayoutDefine.SCROLL_BAR_SIZE, and IsDisplayScrollBar is set from two fixed
            // flags; later size changes leave these values untouched.
            if (this.editPageViewModel.ScrollViewerSize == default(Size))
            {
                var width = this.MyScrollViewer.ActualWidth;
                var height = this.MyScrollViewer.ActualHeight;
                this.editPageViewModel.ScrollViewerSize = new Size(width, height);
                this.editPageViewModel.IsDisplayScrollBar = new DirectionValue<bool>(false, true);
                this.editPageViewModel.ScrollViewerViewportSize = new Size(width, height - PageLayoutDefine.SCROLL_BAR_SIZE);
            }

            // Every size change is passed on to the page index grid, including the first one.
            this.PageIndexGridPanel.TargetUIElement_SizeChanged(sender, e);
        }

        /// <summary>
        /// A sheet added or removed without changing the panel size raises no SizeChanged or
        /// ScrollChanged, so its label position coming or going redraws the page numbers.
        /// </summary>
        private void PageIndexLabelPosition_LoadedOrUnloaded(object sender, RoutedEventArgs e)
        {
            this.PageIndexGridPanel.TargetUIElement_SizeChanged(sender, null);
        }
    }
}
