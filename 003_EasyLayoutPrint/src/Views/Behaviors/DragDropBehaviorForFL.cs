/*
 * Lets the whole current selection of ImageInfo elements be dragged as one ghost that snaps to
 * edges. A left press builds an AdsorptionModel from the edge lines of every LogicalPage element
 * and every unselected ImageInfo element. While dragging, UpdateDragGhost passes the ghost's
 * offsets through that model. On drop, CreateDragAcceptEventArgs shifts the pointer position by
 * the same snap correction, and GetDropTarget tests each item of the combined ghost canvas against
 * the union of the page rectangles. Losing mouse capture releases and clears the model, so
 * snapping works only between a press and the end of that capture.
 */
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using Elp.OperationModels;
using Elp.Pages;
using Elp.Defines;
using EasyLayoutPrint.ViewModels.PageViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// ドラッグアンドドロップ可能なオブジェクトのBehavior(FirstLayout用 Behaviorの複数選択対応)
    /// </summary>
    /// <remarks>
    /// ドラッグアンドドロップのイベントを中継するため、ビュー側からは
    /// イベントをハンドルするより、ビヘイビア(DragDropBehavior)を添付する方がよい。
    /// </remarks>
    internal class DragDropBehaviorForFL : DragDropBehavior
    {
        /// <summary>
        /// アダプタ
        /// </summary>
        protected AdsorptionModel adsorptionModel;

        #region オーバーライド：System.Windows.Interactivity.Behavior<T>

        /// <summary>
        /// ビヘイビアがオブジェクトにアタッチされたときに呼び出されます。
        /// </summary>
        protected override void OnAttached()
        {
            // Base setup runs before these handlers are added; the press handler builds the snap
            // model that UpdateDragGhost and CreateDragAcceptEventArgs rely on, and the
            // capture-loss handler discards it.
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.LostMouseCapture += AssociatedObject_LostMouseCapture;
        }

        /// <summary>
        /// ビヘイビアがオブジェクトからデタッチされようとしている直前に呼び出されます。
        /// </summary>
        protected override void OnDetaching()
        {
            // Unhooking both handlers stops a detached behavior from building or holding an
            // AdsorptionModel; base teardown runs last, the reverse of OnAttached.
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.LostMouseCapture -= AssociatedObject_LostMouseCapture;

            base.OnDetaching();
        }

        #endregion

        #region オーバーライド：DragDropBehavior

        /// <summary>
        /// ドラッグソースのゴーストを生成します。
        /// </summary>
        /// <returns>ゴースト。</returns>
        protected override Adorners.DragAdorner CreateGhost()
        {
            // ドラッグメモ
            var likeDragObject = (from aeDic in AdornerElementDic
                                  where (aeDic.Key is ImageInfo) && DragDropData.Contains(aeDic.Key)  // キーがImageInfoかつ選択されたキーであること
                                  select aeDic.Value).ToList();                                       // キー値から見つけた要素のリスト

            // minLeftは見つけた中の座標で最小値
            var adornerLeft = (from canvas in likeDragObject
                               select ((canvas.DataContext as ImageInfo) as PageElement).Left).Min();
            // minTopは見つけた中の座標で最小値
            var adornerTop = (from canvas in likeDragObject
                              select ((canvas.DataContext as ImageInfo) as PageElement).Top).Min();
            // maxRightは見つけた中の座標で最大値
            var adornerRight = (from canvas in likeDragObject
                                select ((canvas.DataContext as ImageInfo).PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].X)).Max();
            // maxBottomは見つけた中の座標で最大値
            var adornerBottom = (from canvas in likeDragObject
                                 select ((canvas.DataContext as ImageInfo).PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].Y)).Max();

            // 選択した仮想Canvasの外枠を算出
            var adornerSize = new Size((adornerRight - adornerLeft), (adornerBottom - adornerTop));

            // minLeftを持つビジュアルを見つける（複数ある場合はfirst）
            var minLeftVisual = (from ii in likeDragObject
                                 where ((ii.DataContext as ImageInfo).PointsWithGaps[PointDefine.LEFT_TOP_INDEX].X) == adornerLeft
                                 select ii).FirstOrDefault();
            // maxRightを持つビジュアルを見つける
            var maxRightVisual = (from ii in likeDragObject
                                  where ((ii.DataContext as ImageInfo).PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].X) == adornerRight
                                  select ii).FirstOrDefault();
            // minTopを持つビジュアルを見つける
            var minTopVisual = (from ii in likeDragObject
                                where (ii.DataContext as ImageInfo).PointsWithGaps[PointDefine.LEFT_TOP_INDEX].Y == adornerTop
                                select ii).FirstOrDefault();
            // maxBottomを持つビジュアルを見つける
            var maxBottomVisual = (from ii in likeDragObject
                                   where (ii.DataContext as ImageInfo).PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].Y == adornerBottom
                                   select ii).FirstOrDefault();

            // 仮想Canvasの相対座標
            var adornerOffset = new Vector((AssociatedObject.DataContext as PageElement).Left - adornerLeft,
                                            (AssociatedObject.DataContext as PageElement).Top - adornerTop);

            // アイテムを結合したVisual
            VisualSourceCanvas = CreateAdornerCanvas(likeDragObject, adornerSize);

            // 見た目のサイズ
            var apparentSize = GetApparentSize(minLeftVisual, minTopVisual, maxRightVisual, maxBottomVisual);

            // 見た目の起点位置
            var apparentDragtOffset = OrgPos + adornerOffset;

            // Adorner生成
            return new Adorners.DragAdorner(AdornerGrid, VisualSourceCanvas, 0.5, apparentDragtOffset, apparentSize, IsViewRotate);
        }

        /// <summary>
        /// マウスポインタ下のドロップ先ターゲットを取得します。
        /// </summary>
        /// <param name="axisBaseElement">座標系の基底要素。</param>
        /// <param name="e">マウスイベント引数。</param>
        /// <returns>ドロップ先ターゲット。見つからなければnull。</returns>
        protected override List<FrameworkElement> GetDropTarget(UIElement axisBaseElement, MouseEventArgs e, bool clearVisualSourceCanvas = true)
        {
            // ドロップ先の要素リスト
            var ret = new List<FrameworkElement>();

            // Returns an empty list unless a ghost exists and the combined canvas holds exactly
            // one child per dragged item, e.g. three selected photos need three children; a canvas
            // already cleared by an earlier call also ends here.
            if (VisualSourceCanvas == null || VisualSourceCanvas.Children.Count != DragDropData.Count || DragGhost == null)
            {
                return ret;
            }

            var tl = DragGhost.TranslatePoint(new Point(0, 0), axisBaseElement);
            var br = DragGhost.TranslatePoint(new Point(DragGhost.ActualWidth, DragGhost.ActualHeight), axisBaseElement);

            // printAreaElem ends as the last LogicalPage in iteration order whose ObjectCollection
            // is non-empty, and it stays null if every page is empty; that one element is what
            // gets added on each hit.
            FrameworkElement printAreaElem = null; // 印刷可能エリア
            Rect printArea = new Rect();           // 印刷可能エリア
            // Only LogicalPage keys count here; other droppable entries add nothing to the print
            // area.
            foreach (var dic in DroppableElementDic)
            {
                if (dic.Key is LogicalPage)
                {
                    var logicalPage = dic.Key as LogicalPage;
                    if (logicalPage.ObjectCollection.Count > 0)
                    {
                        printAreaElem = dic.Value;  // 印刷可能エリアを取得
                    }

                    var stl = dic.Value.TranslatePoint(new Point(0, 0), axisBaseElement);
                    var sbr = dic.Value.TranslatePoint(new Point(dic.Value.ActualWidth, dic.Value.ActualHeight), axisBaseElement);

                    // 1ページ単位で印刷可能範囲を探す
                    if (printArea.Width == 0)
                    {
                        // A zero Width marks the empty starting Rect, so the first page sets
                        // printArea and later pages grow it with Union; e.g. pages spanning x
                        // 0–100 and 120–220 give a printArea from 0 to 220, gap included.
                        printArea = new Rect(stl, sbr); // 初回分
                    }
                    else
                    {
                        printArea.Union(new Rect(stl, sbr));
                    }
                }
            }

            // ここから実際のILI(マルチ)
            foreach (FrameworkElement selectedItems in VisualSourceCanvas.Children)
            {
                // 各アイテムの外形を算出
                double left = Canvas.GetLeft(selectedItems); // 現在の左上座標
                double top = Canvas.GetTop(selectedItems);
                // バーチャルCanvas原点からのオフセットを算出
                Point tlDropPoint = new Point((left * ViewScalingRate), (top * ViewScalingRate));
                // Canvas position and size are multiplied by ViewScalingRate to get the item's box
                // in the ghost's own coordinates; e.g. left 40 and width 100 at a rate of 0.5 give
                // x from 20 to 70.
                Vector vector = new Vector((selectedItems.Width * ViewScalingRate), (selectedItems.Height * ViewScalingRate));
                Point brDropPoint = tlDropPoint + vector;
                Rect dropBounds = new Rect(tlDropPoint, brDropPoint);

                // ILI1アイテム座標の座標系を取得し、座標を変換する
                tl = DragGhost.TranslatePoint(dropBounds.TopLeft, axisBaseElement);
                // Mapping through DragGhost puts each item's box into the same axisBaseElement
                // space as printArea, so the two can be compared.
                br = DragGhost.TranslatePoint(dropBounds.BottomRight, axisBaseElement);
                Rect draggingItemBounds = new Rect(tl, br);

                // ドロップ先判定を行う
                var viewMdl = RootElement.DataContext as EditPageViewModelBase;
                // Hit testing needs RootElement's DataContext to be an EditPageViewModelBase;
                // otherwise no item is tested and the list stays empty.
                if (viewMdl != null)
                {
                    // 当たり判定
                    if (viewMdl.IsIntersect(printArea, draggingItemBounds, e.GetPosition(axisBaseElement)))
                    {
                        // One entry is added per intersecting item, so the same page element can
                        // appear several times, once for each selected photo that hits.
                        ret.Add(printAreaElem); // 当たりならリストに追加
                    }
                }
            }

            // With the default true the combined canvas is dropped after one call, so a second
            // call returns empty from the guard above until CreateGhost builds a new one; passing
            // false keeps it for repeated checks.
            if (clearVisualSourceCanvas)
            {
                VisualSourceCanvas = null;
            }
            return ret;
        }

        /// <summary>
        /// ドラッグ移動時のカーソル表示を変更するか判定する処理
        /// </summary>
        protected override bool ChangeMoveCursor()
        {
            // The move cursor is shown only when trimming mode is off.
            return !IsTrimmingMode;
        }

        /// <summary>
        /// ドラッグ用のゴーストを動かします。
        /// </summary>
        /// <param name="e">マウスイベント引数。</param>
        protected override void UpdateDragGhost(MouseEventArgs e)
        {
            // Nothing moves until the press handler has created adsorptionModel and the ghost and
            // adorner grid exist; after capture loss adsorptionModel is null and the ghost stays
            // where it is.
            if (DragGhost != null && AdornerGrid != null && adsorptionModel != null)
            {
                Transform gt = null;
                // With a rotated view, the adorner grid's LayoutTransform takes the offset into
                // unrotated space before snapping and brings it back afterwards.
                if (IsViewRotate)
                {
                    gt = AdornerGrid.LayoutTransform;   // 2020.8.15 Add
                }

                var mouseOffset = GetMouseOffset(e, AdornerGrid);
                // The ghost converts the pointer offset into its own left and top offsets, which
                // are what gets snapped.
                var left = DragGhost.CalcLeftOffset(mouseOffset.X);
                var top = DragGhost.CalcTopOffset(mouseOffset.Y);

                // 回転
                if (gt != null)
                {
                    var p = new Point(left, top);
                    // Inverse undoes the rotation so the offsets are compared in the same space as
                    // the lines built by the press handler.
                    p = gt.Inverse.Transform(p);
                    left = p.X;
                    top = p.Y;
                }

                // Snapping uses the ghost's laid-out rectangle from CreateRect, so it runs only
                // once the ghost is loaded; before that the raw offsets are applied.
                if (DragGhost.IsLoaded)
                {
                    // 読み込み上映時にleftやrightを切り替え無いといけない場合のみ切り替え
                    var draggingItemBounds = CreateRect(DragGhost);

                    // 横方向
                    left = adsorptionModel.CalcLeftOffset(draggingItemBounds, left);
                    // 縦方向
                    top = adsorptionModel.CalcTopOffset(draggingItemBounds, top);
                }

                // 回転
                if (gt != null)
                {
                    var p = new Point(left, top);
                    // Reapplying the transform returns the snapped offsets to the rotated space
                    // the ghost is placed in.
                    p = gt.Transform(p);
                    left = p.X;
                    top = p.Y;
                }

                DragGhost.SetLeftOffset(left);
                DragGhost.SetTopOffset(top);
                // Both offsets are set before the adorner layout is refreshed, so the new position
                // is drawn in one update.
                DragGhost.UpdateAdornerLayout();
            }
        }

        /// <summary>
        /// ドラッグ受入時のイベント引数を作成します。
        /// </summary>
        /// <param name="e">マウスイベント引数。</param>
        /// <param name="dragDstItem">ドロップ先ターゲット。</param>
        /// <returns>ドラッグ受入時のイベント引数。</returns>
        protected override DragAcceptEventArgs CreateDragAcceptEventArgs(MouseButtonEventArgs e, object dragDstItem)
        {
            // Positions here are measured against AdornerGrid, the same element that the snap
            // lines and CreateRect use.
            var axisBaseElement = AdornerGrid;  // 座標系の基底要素を取得。
            Transform gt = null;

            if (IsViewRotate)
            {
                gt = AdornerGrid.LayoutTransform; // 2020.8.15 Add
            }

            //----------------------------------------------------------------
            //
            //  【考え方】
            //
            // ドロップ時はマウスの座標とゴーストの座標がピッタリ一致していないため
            // アダプタで補正する。
            //
            //  【その手順】
            //
            //  1.ゴーストの矩形を生成する
            //  2.アダプタで垂直水平のスナップ処理とマウスポインタの座標補正を行う
            //    ・垂直方向はアダプタから垂直mgの位置情報
            //    ・水平方向はアダプタから水平mgの位置情報
            //    ・マウスポインタは（垂直mg-ゴーストのtop）（水平mg-ゴーストのleft）の分を加算
            //
            //----------------------------------------------------------------
            var mouseOffset = GetMouseOffset(e, axisBaseElement);
            // These are the same steps as in UpdateDragGhost, relying on the press handler having
            // created adsorptionModel and on DragGhost existing.
            var left = DragGhost.CalcLeftOffset(mouseOffset.X);
            var top = DragGhost.CalcTopOffset(mouseOffset.Y);
            // 回転
            if (gt != null)
            {
                var p = new Point(left, top);
                p = gt.Inverse.Transform(p);
                left = p.X;
                top = p.Y;
            }

            // ゴーストの矩形
            var draggingItemBounds = CreateRect(DragGhost);

            // Here snapping is applied whether or not the ghost is loaded, unlike in
            // UpdateDragGhost.
            var newLeft = adsorptionModel.CalcLeftOffset(draggingItemBounds, left);   // 水平方向にスナップした座標
            var newTop = adsorptionModel.CalcTopOffset(draggingItemBounds, top);      // 垂直方向にスナップした座標
            // Only the snap correction is kept, not the snapped offsets; e.g. a left of 103
            // snapped to 100 gives offsetLeft -3.
            var offsetLeft = newLeft - left;
            var offsetTop = newTop - top;
            // The drop position is the raw pointer on AdornerGrid moved by that correction, so the
            // receiver gets where the snapped ghost sits; e.g. pointer x 250 with offsetLeft -3
            // gives 247.
            var dragDropPosition = e.GetPosition(axisBaseElement);
            dragDropPosition.X += offsetLeft;
            dragDropPosition.Y += offsetTop;
            return new DragAcceptEventArgs(e, dragDstItem, dragDropPosition);
        }

        /// <summary>
        /// XAMLのほうのPreviewMouseLeftButtonDownイベントハンドラ
        /// </summary>
        protected virtual void AssociatedObject_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // クリック元のクリック対象が何か調べる!まずは印刷可能エリア一覧をFrameworkElementで取得する
            var printAreaElmList = (from dic in DroppableElementDic
                                    where dic.Key is LogicalPage
                                    select dic.Value).ToList();
            // 各アイテム一覧をFrameworkElementで取得する
            var editAreaElmList = (from aeDic in AdornerElementDic
                                  where (aeDic.Key is ImageInfo) && !DragDropData.Contains(aeDic.Key) // キーがImageInfoかつ「選択」されていないキーであること
                                  select aeDic.Value).ToList();  // キー値から見つけた要素のリスト

            // 当たり判定用にRectにまとめたリスト
            var hitTestRectList = (from elem in (printAreaElmList.Concat(editAreaElmList))
                              select CreateRect(elem)).ToList();

            // Each obstacle rectangle becomes four zero-thickness lines across AdornerGrid,
            // horizontal at its top and bottom and vertical at its left and right; e.g. a photo at
            // (10,20)-(60,80) yields lines at y 20 and 80 and at x 10 and 60. Selected photos are
            // left out, so they never snap to each other.
            var axisList = new List<Rect>();
            foreach (var rect in hitTestRectList)
            {
                axisList.Add(new Rect(0, rect.Top, AdornerGrid.Width, 0.0D));       // 上端
                axisList.Add(new Rect(0, rect.Bottom, AdornerGrid.Width, 0.0D));    // 下端
                axisList.Add(new Rect(rect.Left, 0, 0.0D, AdornerGrid.Height));     // 左端
                axisList.Add(new Rect(rect.Right, 0, 0.0D, AdornerGrid.Height));    // 右端
            }
            // A new model is built on every left press and replaces any earlier one; it gets the
            // line list and 5 as its second argument.
            adsorptionModel = new AdsorptionModel();
            adsorptionModel.Initialize(axisList, 5);  // 5は適当

            return;
        }

        /// <summary>
        /// マウスキャプチャがなくなったときに通知されます
        /// </summary>
        private void AssociatedObject_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Release is called before the reference is dropped; the null-conditional call skips
            // it when capture is lost without a preceding press.
            adsorptionModel?.Release();
            adsorptionModel = null;
        }

        #endregion

        #region ヘルパーメソッド

        /// <summary>
        /// 引数のFameworkElementがあるべき矩形を算出する
        /// </summary>
        /// <param name="targetElem">対象のFrameworkElement</param>
        /// <returns>矩形の外形を持つ構造体</returns>
        //----------------------------------------------------------
        /// <remarks>
        /// 過去のソースより矩形取得処理を流用
        /// </remarks>
        //----------------------------------------------------------
        protected System.Windows.Rect CreateRect(FrameworkElement targetElem)
        {
            // アダプタの座標軸で座標を算出
            var tlAdorn = targetElem.TranslatePoint(new Point(0, 0), AdornerGrid); // 左・上
            // Both corners are first expressed in AdornerGrid coordinates.
            var brAdorn = targetElem.TranslatePoint(new Point(targetElem.ActualWidth, targetElem.ActualHeight), AdornerGrid); // 右・下

            // アダプタの座標軸 → windowの座標軸で座標変換
            var parentWindow = Window.GetWindow(AdornerGrid);
            // The window-space corners are used only to measure width and height; Math.Abs keeps
            // the size positive when the mapping reverses direction.
            var tlWind = AdornerGrid.TranslatePoint(tlAdorn, parentWindow);
            var brWind = AdornerGrid.TranslatePoint(brAdorn, parentWindow);

            // windowの座標軸に対してあるべき矩形を算出
            var targetElmsWidth = Math.Abs(brWind.X - tlWind.X);
            var targetElmsHeight = Math.Abs(brWind.Y - tlWind.Y);
            // 矩形の外形
            var size = !IsViewRotate ? new Size(targetElmsWidth, targetElmsHeight) : new Size(targetElmsHeight, targetElmsWidth);

            // The result pairs the AdornerGrid top-left with that size, which is swapped when the
            // view is rotated; e.g. a window extent of 100 wide and 50 high becomes a 50 by 100
            // rectangle.
            return new Rect(tlAdorn, size);
        }
        #endregion
    }
}
