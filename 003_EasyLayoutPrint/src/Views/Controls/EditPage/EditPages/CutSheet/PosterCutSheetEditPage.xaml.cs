/*
 * Drives selection on a poster cut-sheet page. A click on an item selects it, adds it, removes it
 * or extends the selection over a range. A left-button drag on the edit area draws a band that
 * selects every image it fully covers. The view model passed to OnDataContextChanged holds the
 * shared state: the trimming flag, the image-to-ListBoxItem map, and the band's visibility, start
 * point and rectangle, plus a start point per image. A drag must run in order: button-down records
 * the start points and captures the mouse, each move redraws the band and auto-scrolls, and
 * button-up releases the capture and selects. Trimming mode ends on a click outside the trimmed
 * image, and it cancels a drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Elp.Pages;
using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Properties;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
    /// <summary>
    /// PosterCutSheetEditPage.xaml の相互作用ロジック
    /// </summary>
    public partial class PosterCutSheetEditPage : PosterEditPageBase
    {
        /// <summary>
        /// Set only in OnDataContextChanged; the handlers that test it for null do nothing until a
        /// view model has arrived.
        /// </summary>
        private EditPageViewModelBase editPageViewModel;

        public PosterCutSheetEditPage() => this.InitializeComponent();

        /// <summary>
        /// オブジェクトを選択した際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        public override void OnSelectedObject(object sender, MouseButtonEventArgs e)
        {
            // Only ListBoxItem senders are handled; the pattern variable lbi carries the clicked
            // item through the rest of the method.
            if (!(sender is ListBoxItem lbi) || editPageViewModel == null) return;
            //トリミングモードがON、かつ、クリック対象がトリミング中の画像以外の場合は
            //トリミングを終了する
            if (editPageViewModel.IsTrimmingMode && lbi.IsSelected == false)
            {
                editPageViewModel.IsTrimmingMode = false;
            }
            
            //クリック時の処理
            //Shiftキーが押されているなら範囲選択を行う
            if (IsShiftKeyDown() == true && SelectedImageInfoCollection.Count > 0)
            {
                //今選択している一番最初の要素
                ImageInfo selectedItem = SelectedImageInfoCollection[0];
                ImageInfo clickedItem = (ImageInfo)lbi.DataContext;
                // The Shift range is the bounding box of the first selected image and the clicked
                // image, in page coordinates; e.g. first at (10,10) size 20x20 and clicked at
                // (50,40) size 10x10 give left 10, top 10, width max(20,50)=50, height
                // max(20,40)=40.
                double left = Math.Min(selectedItem.Left, clickedItem.Left);
                double top = Math.Min(selectedItem.Top, clickedItem.Top);
                double width = Math.Max((selectedItem.Left + selectedItem.Width) - left,
                                        (clickedItem.Left + clickedItem.Width) - left);
                double height = Math.Max(selectedItem.Top + selectedItem.Height - top,
                                         clickedItem.Top + clickedItem.Height - top);
                Rect borderResult = new Rect(left, top, width, height);
                // Every image whose rectangle lies wholly inside the box is added, and a partly
                // covered image is not; images already selected are skipped so none is added
                // twice, and the earlier selection is kept, so Shift only extends it.
                foreach (ImageInfo tmpImageInfo in editPageViewModel.ImageInfoListBoxItemDic.Keys)
                {
                    Rect imageInfoRect = new Rect(tmpImageInfo.Left, tmpImageInfo.Top, tmpImageInfo.Width, tmpImageInfo.Height);
                    if (SelectedImageInfoCollection.Contains(tmpImageInfo) == false && borderResult.Contains(imageInfoRect) == true)
                    {
                        AddSelectedListBoxItem((ListBoxItem)editPageViewModel.ImageInfoListBoxItemDic[tmpImageInfo],
                                               SelectedItemTypes.ImageInfo);
                    }
                }
            }
            //未選択だったアイテムをクリックした場合、アイテムを選択する
            else if (lbi.IsSelected == false)
            {
                //Ctrlキーを押していない場合、それまでのアイテムの選択状態を解除する
                if (IsCtrlKeyDown() == false)
                {
                    ClearSelectedListBoxItem();
                }

                // The item is added after any clearing, so a plain click leaves the clicked item
                // selected while Ctrl-click adds it to the earlier ones.
                AddSelectedListBoxItem(lbi, SelectedItemTypes.ImageInfo);
            }
            //選択済みの時はCtrlキーが押されているかどうか。
            //Ctrlキーを押しているときだけ、選択を解除する
            else if (IsCtrlKeyDown() == true)
            {
                // Clicking an item that is already selected without Ctrl changes nothing, so a
                // selected group can be clicked without losing it.
                RemoveSelectedListBoxItem(lbi);
            }
            //印刷用紙の単位IndexがListBoxの設定に直接紐づいていたので、↑で選択中のPhysicalPageが変更される場合があったので
            //キーボードフォーカスをItemsControlに移動させることで、選択中のPhysicalPageをマウスで変更しないようにしている
            Keyboard.Focus(PrintPageItemsControl);
            return;
        }

        /// <summary>
        /// マウスを押下した際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        public void OnEditAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs the empty-area click logic first, so the drag normally starts from a cleared
            // selection unless Shift is held.
            OnUnselectedItems(sender, e);
            //範囲選択用矩形を画面表示させる
            editPageViewModel.SelectedRangeBorderVisibility = Visibility.Visible;
            // The start point is kept in ScalingGrid coordinates, the same space
            // OnEditAreaMouseMove measures the end point in, and the band starts there with zero
            // size.
            editPageViewModel.SelectedRangeDragStartPoint = e.GetPosition(ScalingGrid);
            editPageViewModel.SelectedRangeBorderRect = new Rect(editPageViewModel.SelectedRangeDragStartPoint.X,
                                                                 editPageViewModel.SelectedRangeDragStartPoint.Y,
                                                                 0.0, 0.0);

            // Start points are also recorded in each item's own coordinates; the map is emptied
            // first so that no entries from the previous drag remain.
            editPageViewModel.SelectedRangeDragStartPointEachImageDic.Clear();
            foreach (KeyValuePair<object, FrameworkElement> tmpContent in editPageViewModel.ImageInfoListBoxItemDic)
            {
                // Storing the point per item lets button-up test each image in its own local
                // space, with no conversion from page positions.
                editPageViewModel.SelectedRangeDragStartPointEachImageDic.Add(tmpContent.Key,
                                                                              e.GetPosition(tmpContent.Value));
            }
            ((UIElement)sender).CaptureMouse();
        }

        /// <summary>
        /// マウスを放した際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        public void OnEditAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
            //ドラッグ選択が終わったときに画像が選択範囲内に入っていれば
            //その画像を選択状態にする
            foreach (KeyValuePair<object, FrameworkElement> tmpContent in editPageViewModel.ImageInfoListBoxItemDic)
            {
                // The end point is taken in the same item coordinates as the stored start point,
                // so both corners share one space.
                Point dragEndPoint = e.GetPosition(tmpContent.Value);
                Point startPoint;
                // Items with no start point from button-down are skipped.
                if (editPageViewModel.SelectedRangeDragStartPointEachImageDic.TryGetValue(tmpContent.Key, out startPoint))
                {
                    // Min and Abs normalise the band so a drag in any direction gives a positive
                    // size; e.g. start (30,40) and end (-5,10) give left -5, top 10, width 35,
                    // height 30.
                    double left = Math.Min(startPoint.X, dragEndPoint.X);
                    double top = Math.Min(startPoint.Y, dragEndPoint.Y);
                    double width = Math.Abs(startPoint.X - dragEndPoint.X);
                    double height = Math.Abs(startPoint.Y - dragEndPoint.Y);
                    Rect borderRect = new Rect(left, top, width, height);

                    ImageInfo tmpImageInfo = (ImageInfo)tmpContent.Key;
                    // In its own coordinates an image spans from (0,0) to its width and height, so
                    // it is selected only when the band covers its whole area.
                    Rect imageInfoRect = new Rect(0, 0, tmpImageInfo.Width, tmpImageInfo.Height);

                    //マウスでドラッグしていた範囲内に画像の領域が収まっていたら
                    //ListBoxの選択状態にする
                    if (borderRect.Contains(imageInfoRect) == true && editPageViewModel.IsTrimmingMode == false)
                    {
                        // Nothing is cleared here, so the drag adds to whatever selection is left
                        // after button-down.
                        AddSelectedListBoxItem((ListBoxItem)editPageViewModel.ImageInfoListBoxItemDic[tmpImageInfo],
                                               SelectedItemTypes.ImageInfo);
                    }
                }
            }

            //範囲選択用矩形を画面に表示させないようにする
            editPageViewModel.SelectedRangeBorderVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// マウスを移動した際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        public void OnEditAreaMouseMove(object sender, MouseEventArgs e)
        {
            // Visibility is set to Visible on button-down and to Hidden on button-up, so it marks
            // a drag in progress.
            if (editPageViewModel.SelectedRangeBorderVisibility == Visibility.Visible)
            {
                // If trimming mode is on during a drag, the drag is dropped: the mouse capture is
                // released and the band is hidden, so later moves stop updating it.
                if (editPageViewModel.IsTrimmingMode == true)
                {
                    ((UIElement)sender).ReleaseMouseCapture();
                    editPageViewModel.SelectedRangeBorderVisibility = Visibility.Hidden;
                    return;
                }
                // Because the mouse is captured, moves keep arriving after the pointer leaves the
                // viewer, and DragScroll uses those outside positions.
                DragScroll(e, MyScrollViewer);

                Point endPoint = e.GetPosition(ScalingGrid);
                double left = Math.Min(editPageViewModel.SelectedRangeDragStartPoint.X, endPoint.X);
                double top = Math.Min(editPageViewModel.SelectedRangeDragStartPoint.Y, endPoint.Y);
                double width = Math.Abs(editPageViewModel.SelectedRangeDragStartPoint.X - endPoint.X);
                double height = Math.Abs(editPageViewModel.SelectedRangeDragStartPoint.Y - endPoint.Y);
                Rect result = new Rect(left, top, width, height);

                editPageViewModel.SelectedRangeBorderRect = result;
            }
        }

        /// <summary>
        /// オブジェクト以外の領域をクリックした際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        public override void OnUnselectedItems(object sender, MouseButtonEventArgs e)
        {
            if (editPageViewModel == null) return;
            //トリミング中にスケールバック等をクリックしたときは
            //トリミングを終了する
            //そして、対象のオブジェクトを全て編集トリミング前の状態にする
            if (editPageViewModel.IsTrimmingMode == true)
            {
                // Ending trimming also clears the selection and returns, so the click has no other
                // effect.
                editPageViewModel.IsTrimmingMode = false;
                ClearSelectedListBoxItem();
                return;
            }
            //左クリックのみに対応する
            if (IsShiftKeyDown() == false && e.LeftButton == MouseButtonState.Pressed)
            {
                // With Shift held, a click on empty space keeps the selection.
                ClearSelectedListBoxItem();
            }
        }

        /// <summary>
        /// PhysicalPageItemsControlのDataContext変更時の処理
        /// </summary>
        /// <param name="editPageViewModel">ViewModel</param>
        protected override void OnDataContextChanged(EditPageViewModelBase editPageViewModel)
        {
            base.OnDataContextChanged(editPageViewModel);
            // Keeps the view model for the mouse handlers after the base class has handled it.
            this.editPageViewModel = editPageViewModel;
        }

        /// <summary>
        /// Ctrlキーを押しているか取得する
        /// </summary>
        /// <returns>Ctrlキーを押しているかどうか</returns>
        private static bool IsCtrlKeyDown()
        {
            // Either Ctrl key counts; only the Down flag is tested, because the key state can also
            // carry Toggled.
            return (Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down ||
                   (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down;
        }

        /// <summary>
        /// Shiftキーを押しているか取得する
        /// </summary>
        /// <returns>Shiftキーを押しているかどうか</returns>
        private static bool IsShiftKeyDown()
        {
            return (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) == KeyStates.Down ||
                   (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) == KeyStates.Down;
        }

        /// <summary>
        /// マウスがドラッグされたときに自動でスクロールしてくれるようにする
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="scrollView">スクロールさせるScrollViewerオブジェクト</param>
        private void DragScroll(MouseEventArgs e, ScrollViewer scrollView)
        {
            // The pointer is measured against the viewer itself, so a position outside
            // 0..ActualWidth or 0..ActualHeight means it has left the view on that side.
            Point point = e.GetPosition(scrollView);
            // Each move event beyond an edge scrolls a fixed 3 units toward it; e.g. X of -12
            // takes the horizontal offset from 100 to 97, while a position inside the view scrolls
            // nothing.
            double scrollCount = 3.0;//スクロールさせる値
            int minX = 0;
            int minY = 0;
            double maxX = scrollView.ActualWidth;
            double maxY = scrollView.ActualHeight;

            //X方向
            if (minX > point.X)
            {
                scrollView.ScrollToHorizontalOffset(scrollView.HorizontalOffset - scrollCount);
            }
            else if (maxX < point.X)
            {
                scrollView.ScrollToHorizontalOffset(scrollView.HorizontalOffset + scrollCount);
            }

            //Y方向
            if (minY > point.Y)
            {
                scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset - scrollCount);
            }
            else if (maxY < point.Y)
            {
                scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset + scrollCount);
            }
        }

        /// <summary>
        /// サイズが変更された際のイベント
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void PhysicalPageItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only ItemsControl senders are handled.
            if (!(sender is ItemsControl ic)) return;
            //印刷用紙ItemsControlのサイズをItemsControlのプロパティへ反映させる
            if (ic.DataContext is PrintPage printPage)
            {
                // The page's rendered size is copied back into its PrintPage data whenever the
                // control resizes.
                printPage.Width = e.NewSize.Width;
                printPage.Height = e.NewSize.Height;
            }
            //スクロールビューワーのサイズを初期化する
            if (editPageViewModel.ScrollViewerSize == new Size())
            {
                // ScrollViewerSize is filled only while it still equals an empty Size, so later
                // resizes do not overwrite the first size.
                double width = MyScrollViewer.ActualWidth;
                double height = MyScrollViewer.ActualHeight;
                editPageViewModel.ScrollViewerSize = new Size(width, height);
            }
        }
    }
}
