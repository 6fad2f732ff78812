/*
 * Moves the selected images across layout pages with the mouse and works out the page each one
 * lands on. A left-button press collects the edges of every page and of every image not being
 * dragged into an AdsorptionModel. The same press records which LogicalPages own the dragged data
 * and chooses SingleParent or MultiParent mode. In MultiParent mode, each mouse move checks
 * whether the item under the mouse is still over its own page, and the ghost is rebuilt when that
 * changes. The ghost builders fill VisualSourceCanvas and dragItemIndex, which GetDropTarget later
 * reads to pair dragged items with pages, while UpdateDragGhost and CreateDragAcceptEventArgs both
 * pass the ghost offset through the snap model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Elp.Defines;
using Elp.Log;
using Elp.OperationModels;
using Elp.Pages;
using Elp.Pages.Interfaces;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;
using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.Views.Adorners;
using Logger = Elp.Log.Logger;

namespace EasyLayoutPrint.Views.Behaviors
{
    /// <summary>
    /// Handles pages that hold ImageInfo items; the fields below are reset on every left-button
    /// press and then change as the drag goes on.
    /// </summary>
    internal class DragDropBehaviorForFLConsumer : DragDropBehavior
    {
        /// <summary>
        /// Snap lines built on each press; null before the first press and after mouse capture is
        /// lost, and while it is null UpdateDragGhost does nothing.
        /// </summary>
        private AdsorptionModel? adsorptionModel;
        /// <summary>
        /// SingleParent when every dragged item with an owner sits on one LogicalPage; any other
        /// count of owning pages, including zero, gives MultiParent.
        /// </summary>
        private DragMode dragMode;
        /// <summary>
        /// True while the item under the mouse is over its own parent page, and set to true on each
        /// press. In MultiParent mode it switches between the laid-out ghost and the stacked ghost,
        /// and it decides the parent-change flag of the accept event.
        /// </summary>
        private bool isNotChangeParent;
        /// <summary>
        /// Page that owns the item under the mouse, looked up on the first MultiParent mouse move
        /// after a press and kept for the rest of that drag.
        /// </summary>
        private LogicalPage? dragItemParent;
        /// <summary>
        /// Position of the item under the mouse in the selected item canvas list, and so also in
        /// VisualSourceCanvas.Children; it is -1 until a ghost has been built.
        /// </summary>
        private int dragItemIndex;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview events tunnel, so these handlers see the input before bubbling handlers on
            // the same element do.
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseMove += this.AssociatedObject_PreviewMouseMove;
            this.AssociatedObject.LostMouseCapture += this.AssociatedObject_LostMouseCapture;
        }

        protected override void OnDetaching()
        {
            // Removes exactly the handlers added in OnAttached before the base class detaches.
            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseMove -= this.AssociatedObject_PreviewMouseMove;
            this.AssociatedObject.LostMouseCapture -= this.AssociatedObject_LostMouseCapture;
            base.OnDetaching();
        }

        /// <summary>
        /// Picks the ghost layout from dragMode, which the press handler set; every mode other than
        /// MultiParent uses the single-page layout.
        /// </summary>
        protected override DragAdorner CreateGhost()
            => this.dragMode switch
            {
                DragMode.MultiParent => this.CreateGhostMultiParent(),
                _ => this.CreateGhostSingleParent(),
            };

        /// <summary>
        /// Returns page elements for the dragged items in VisualSourceCanvas order. Each item
        /// rectangle is built from its Canvas position scaled by ViewScalingRate, mapped through
        /// the ghost into axisBaseElement coordinates, and tested against every droppable element.
        /// How many entries come back depends on dragMode and on the item under the mouse.
        /// </summary>
        protected override List<FrameworkElement> GetDropTarget(UIElement axisBaseElement, MouseEventArgs e, bool clearVisualSourceCanvas = true)
        {
            List<FrameworkElement> dropTargetList = new List<FrameworkElement>();
            var containsDropTargetList = new List<FrameworkElement>();
            var intersectsDropTargetList = new Dictionary<FrameworkElement, Rect>();
            // Child count must equal DragDropData because later code pairs ghost children with
            // dragged items by position; any mismatch or a missing ghost gives an empty list.
            if (this.VisualSourceCanvas == null ||
                this.VisualSourceCanvas.Children.Count != this.DragDropData.Count ||
                this.DragGhost == null)
            {
                return dropTargetList;
            }

            var ghostTopLeft = this.DragGhost.TranslatePoint(new Point(0.0d, 0.0d), axisBaseElement);
            var ghostBottomRight = this.DragGhost.TranslatePoint(
                new Point(this.DragGhost.ActualWidth, this.DragGhost.ActualHeight),
                axisBaseElement);

            foreach (FrameworkElement itemCanvas in this.VisualSourceCanvas.Children)
            {
                foreach (var pair in this.DroppableElementDic)
                {
                    FrameworkElement droppableElem = pair.Value;

                    var droppableTopLeft = droppableElem.TranslatePoint(new Point(0.0d, 0.0d), axisBaseElement);
                    var droppableBottomRight = droppableElem.TranslatePoint(
                        new Point(droppableElem.ActualWidth, droppableElem.ActualHeight),
                        axisBaseElement);
                    Rect droppableRect = new Rect(droppableTopLeft, droppableBottomRight);

                    var itemLeft = Canvas.GetLeft(itemCanvas);
                    var itemTop = Canvas.GetTop(itemCanvas);
                    // Canvas offsets and sizes are scaled by ViewScalingRate before being mapped
                    // through the ghost. For example, Left 100 and Width 40 at rate 0.5 give a
                    // ghost-local x of 50 and a width of 20.
                    var itemTopLeftInLFCanvas = new Point(itemLeft * this.ViewScalingRate, itemTop * this.ViewScalingRate);
                    Vector itemSizeInLFCanvas = new Vector(itemCanvas.Width * this.ViewScalingRate, itemCanvas.Height * this.ViewScalingRate);
                    Point itemBottomRightInLFCanvas = itemTopLeftInLFCanvas + itemSizeInLFCanvas;
                    Rect itemRectInLFCanvas = new Rect(itemTopLeftInLFCanvas, itemBottomRightInLFCanvas);
                    var itemTopLeft = this.DragGhost.TranslatePoint(itemRectInLFCanvas.TopLeft, axisBaseElement);
                    var itemBottomRight = this.DragGhost.TranslatePoint(itemRectInLFCanvas.BottomRight, axisBaseElement);
                    Rect itemRect = new Rect(itemTopLeft, itemBottomRight);

                    // Pages are tested only when the root DataContext is an EditPageViewModelBase;
                    // otherwise both candidate collections stay empty and no page can be chosen
                    // from geometry.
                    if (this.RootElement.DataContext is EditPageViewModelBase)
                    {
                        Point mousePosition = e.GetPosition(axisBaseElement);
                        // A page that contains the mouse pointer is recorded apart from pages that
                        // the item only overlaps, and it is preferred later.
                        if (droppableRect.Contains(mousePosition))
                        {
                            containsDropTargetList.Add(pair.Value);
                        }

                        // The stored Rect is the overlap area: the whole item when it lies fully
                        // inside the page, otherwise only the intersection. This area ranks the
                        // pages later.
                        if (droppableRect.Contains(itemRect))
                        {
                            // Each page key is visited once per item, and the outer loop either
                            // clears these collections or exits after each item, so Add never
                            // meets a duplicate key.
                            intersectsDropTargetList.Add(pair.Value, itemRect);
                        }
                        else if (droppableRect.IntersectsWith(itemRect))
                        {
                            // Intersect changes droppableRect itself into the overlap; it is
                            // rebuilt for the next page, so nothing carries over.
                            droppableRect.Intersect(itemRect);
                            intersectsDropTargetList.Add(pair.Value, droppableRect);
                        }
                    }
                }

                // Multi-page drag still over its own page: each dragged item maps to the page
                // element of the page that currently owns it in parentList, so the geometric
                // results are not used. The loop ends after the first ghost child. Items that have
                // no owner, or whose owner has no element, are skipped, so the list can be shorter
                // than DragDropData.
                if (this.dragMode == DragMode.MultiParent &&
                    this.isNotChangeParent)
                {
                    //複数ページ跨ぎトリミング
                    //CreateGhostMultiParent()で事前に作ったVisualSourceCanvasの中身
                    //itemCanvasはトリミングimage

                    foreach (var ii in this.DragDropData)
                    {
                        LogicalPage? parentLP = this.parentList
                            .Where(lp => lp.ObjectCollection.Contains(ii))
                            .FirstOrDefault();

                        if (parentLP != null)
                        {
                            FrameworkElement? dropTarget = this.DroppableElementDic
                                .Where(pair => pair.Key == parentLP)
                                .Select(pair => pair.Value)
                                .FirstOrDefault();
                            if (dropTarget != null)
                            {
                                dropTargetList.Add(dropTarget);
                            }
                        }
                    }
                    break;
                }
                else
                {
                    //図形ドラッグ中

                    if (this.VisualSourceCanvas.Children.IndexOf(itemCanvas) == this.dragItemIndex)
                    {
                        // Only the item under the mouse chooses the target: the page containing
                        // the pointer comes first, and otherwise the page with the largest
                        // overlap. For example, overlaps of 40x30 and 20x50 choose the first,
                        // because 1200 beats 1000.
                        if (containsDropTargetList.Count > 0)
                        {
                            dropTargetList.Add(containsDropTargetList.First());
                        }
                        else if (intersectsDropTargetList.Count > 0)
                        {
                            //intersectsしている用紙が複数ある場合は面積で判定する
                            var dropTargets = intersectsDropTargetList
                                .OrderByDescending(kvp => kvp.Value.Width * kvp.Value.Height)
                                .Select(kvp => kvp.Key);
                            dropTargetList.Add(dropTargets.First());
                        }

                        // The single target is repeated until the list length equals the child
                        // count. For example, three items and one target page give that page three
                        // times. An empty list stays empty.
                        int maxCount = this.VisualSourceCanvas.Children.Count;
                        while (dropTargetList.Count != maxCount)
                        {
                            if (dropTargetList.Count == 0)
                            {//initial Point in ImagePrintSizeChange mode
                                break;
                            }

                            //GetDropTargetForCheckの折、dropTargetListの要素数がVisualSourceCanvas.Children.Countと一致しなくなることがある
                            //用紙の上に画像がない場合に起こる様子
                            //暫定対策として、要素数が合っていなかった場合は先頭要素をセットし要素数をVisualSourceCanvas.Children.Countに合わせる
                            dropTargetList.Add(dropTargetList[0]);
                        }
                        // Stops after the item under the mouse. If dragItemIndex matches no child,
                        // every pass clears the candidates and the result stays empty.
                        break;
                    }
                    else
                    {
                        //暫定対策で先頭要素で上書きしてしまうので、新たにドロップ先が見つからなかった時点で一旦クリアしておく
                        containsDropTargetList.Clear();
                        intersectsDropTargetList.Clear();
                    }
                }
            }

            // By default the ghost canvas is dropped after use, so a later call returns empty
            // until a ghost is built again.
            if (clearVisualSourceCanvas)
            {
                this.VisualSourceCanvas = null;
            }
            return dropTargetList;
        }

        /// <summary>
        /// Uses the same geometry as GetDropTarget but chooses a page for every item on its own and
        /// never clears VisualSourceCanvas, so it can run on every mouse move. Items that hit no
        /// page add nothing, so list positions match child positions only when every item hits a
        /// page.
        /// </summary>
        protected List<FrameworkElement> GetDropTargetForCheck(UIElement axisBaseElement, MouseEventArgs e)
        {
            List<FrameworkElement> dropTargetList = new List<FrameworkElement>();
            var containsDropTargetList = new List<FrameworkElement>();
            var intersectsDropTargetList = new Dictionary<FrameworkElement, Rect>();
            if (this.VisualSourceCanvas == null ||
                this.VisualSourceCanvas.Children.Count != this.DragDropData.Count ||
                this.DragGhost == null)
            {
                return dropTargetList;
            }

            var ghostTopLeft = this.DragGhost.TranslatePoint(new Point(0.0d, 0.0d), axisBaseElement);
            var ghostBottomRight = this.DragGhost.TranslatePoint(
                new Point(this.DragGhost.ActualWidth, this.DragGhost.ActualHeight),
                axisBaseElement);

            foreach (FrameworkElement itemCanvas in this.VisualSourceCanvas.Children)
            {
                foreach (var pair in this.DroppableElementDic)
                {
                    FrameworkElement droppableElem = pair.Value;

                    var droppableTopLeft = droppableElem.TranslatePoint(new Point(0.0d, 0.0d), axisBaseElement);
                    var droppableBottomRight = droppableElem.TranslatePoint(
                        new Point(droppableElem.ActualWidth, droppableElem.ActualHeight),
                        axisBaseElement);
                    Rect droppableRect = new Rect(droppableTopLeft, droppableBottomRight);

                    var itemLeft = Canvas.GetLeft(itemCanvas);
                    var itemTop = Canvas.GetTop(itemCanvas);
                    var itemTopLeftInLFCanvas = new Point(itemLeft * this.ViewScalingRate, itemTop * this.ViewScalingRate);
                    Vector itemSizeInLFCanvas = new Vector(itemCanvas.Width * this.ViewScalingRate, itemCanvas.Height * this.ViewScalingRate);
                    Point itemBottomRightInLFCanvas = itemTopLeftInLFCanvas + itemSizeInLFCanvas;
                    Rect itemRectInLFCanvas = new Rect(itemTopLeftInLFCanvas, itemBottomRightInLFCanvas);
                    var itemTopLeft = this.DragGhost.TranslatePoint(itemRectInLFCanvas.TopLeft, axisBaseElement);
                    var itemBottomRight = this.DragGhost.TranslatePoint(itemRectInLFCanvas.BottomRight, axisBaseElement);
                    Rect itemRect = new Rect(itemTopLeft, itemBottomRight);

                    if (this.RootElement.DataContext is EditPageViewModelBase)
                    {
                        Point mousePosition = e.GetPosition(axisBaseElement);
                        if (droppableRect.Contains(mousePosition))
                        {
                            containsDropTargetList.Add(pair.Value);
                        }

                        if (droppableRect.Contains(itemRect))
                        {
                            intersectsDropTargetList.Add(pair.Value, itemRect);
                        }
                        else if (droppableRect.IntersectsWith(itemRect))
                        {
                            droppableRect.Intersect(itemRect);
                            intersectsDropTargetList.Add(pair.Value, droppableRect);
                        }
                    }
                }

                //図形ドラッグ中

                if (containsDropTargetList.Count > 0)
                {
                    // The pointer test does not depend on the item, so whenever the pointer is
                    // over a page, every item gets that same page.
                    dropTargetList.Add(containsDropTargetList.First());
                }
                else if (intersectsDropTargetList.Count > 0)
                {
                    //intersectsしている用紙が複数ある場合は面積で判定する
                    var dropTargets = intersectsDropTargetList
                        .OrderByDescending(kvp => kvp.Value.Width * kvp.Value.Height)
                        .Select(kvp => kvp.Key);
                    dropTargetList.Add(dropTargets.First());
                }

                // Cleared for each item so the next item starts from empty candidates and the
                // dictionary never gets a duplicate key.
                containsDropTargetList.Clear();
                intersectsDropTargetList.Clear();
            }

            return dropTargetList;
        }

        /// <summary>
        /// A move cursor is asked for only outside trimming mode.
        /// </summary>
        protected override bool ChangeMoveCursor()
            => !this.IsTrimmingMode;

        /// <summary>
        /// ゴースト位置変更
        /// </summary>
        protected override void UpdateDragGhost(MouseEventArgs e)
        {
            // Does nothing until the press handler has built adsorptionModel and both the ghost
            // and the adorner grid exist.
            if (this.DragGhost != null && this.AdornerGrid != null && this.adsorptionModel != null)
            {
                //回転判定
                Transform? adornerGridTransform = null;
                // With a rotated view, the grid's LayoutTransform moves the proposed offset into
                // the grid's unrotated space for snapping and back again afterwards.
                if (this.IsViewRotate)
                {
                    adornerGridTransform = this.AdornerGrid.LayoutTransform;
                }
                var dragItemOffset = this.GetMouseOffset(e, this.AdornerGrid);
                var newLeftOffset = this.DragGhost.CalcLeftOffset(dragItemOffset.X);
                var newTopOffset = this.DragGhost.CalcTopOffset(dragItemOffset.Y);

                //回転補正
                if (adornerGridTransform != null)
                {
                    Point point = new Point(newLeftOffset, newTopOffset);
                    // Inverse undoes the rotation so the offset is compared on the same axes as
                    // the snap lines, which CreateRect measured in AdornerGrid coordinates.
                    point = adornerGridTransform.Inverse.Transform(point);
                    newLeftOffset = point.X;
                    newTopOffset = point.Y;
                }

                // Snapping needs the ghost's laid-out size, so until the ghost is loaded the
                // offset is used without snapping.
                if (this.DragGhost.IsLoaded)
                {
                    var ghostRect = this.CreateRect(this.DragGhost);
                    newLeftOffset = this.adsorptionModel.CalcLeftOffset(ghostRect, newLeftOffset);
                    newTopOffset = this.adsorptionModel.CalcTopOffset(ghostRect, newTopOffset);
                }

                //回転補正
                if (adornerGridTransform != null)
                {
                    Point point = new Point(newLeftOffset, newTopOffset);
                    // Applies the rotation again so the snapped offset is given in the same space
                    // the ghost offsets were computed in.
                    point = adornerGridTransform.Transform(point);
                    newLeftOffset = point.X;
                    newTopOffset = point.Y;
                }

                this.DragGhost.SetLeftOffset(newLeftOffset);
                this.DragGhost.SetTopOffset(newTopOffset);

                // A new layout pass is requested after both offsets are set, so the ghost redraws
                // at the snapped place.
                this.DragGhost.UpdateAdornerLayout();
            }
        }

        /// <summary>
        /// Builds one click point per dragged item in DragDropData order: the mouse position
        /// relative to the page element that owns the item, scaled by ViewScalingRate. For example,
        /// a click 200,120 from a page corner at rate 2 gives 400,240. First throws when an item
        /// belongs to no LogicalPage in DroppableElementDic.
        /// </summary>
        protected override DragStartEventArgs CreateDragStartEventArgs(MouseButtonEventArgs e)
        {
            IList<Point> clickPoints = new List<Point>();
            for (int i = 0; i < this.DragDropData.Count; i++)
            {
                var ii = this.DragDropData[i];
                var droppableElement = this.DroppableElementDic
                    .Where(pair => pair.Key is LogicalPage lp && lp.ObjectCollection.Contains(ii))
                    .First();
                var clickPoint = e.GetPosition(droppableElement.Value);
                var clickPointInLF = new Point(
                    clickPoint.X * this.ViewScalingRate,
                    clickPoint.Y * this.ViewScalingRate);
                clickPoints.Add(clickPointInLF);
            }

            return new DragStartForFLConsumerEventArgs(
                e,
                this.DragDropData,
                clickPoints);
        }

        /// <summary>
        /// Recomputes the drop offset the same way UpdateDragGhost does and measures how far
        /// snapping moved it. Every accept point is then shifted by that amount so the drop matches
        /// the snapped ghost. Here adsorptionModel and DragGhost must both be set.
        /// </summary>
        protected override DragAcceptEventArgs CreateDragAcceptEventArgs(MouseButtonEventArgs e, object dragDstItem)
        {
            var adornerGrid = this.AdornerGrid;

            //回転判定
            Transform? adornerGridTransform = null;
            if (this.IsViewRotate)
            {
                adornerGridTransform = this.AdornerGrid.LayoutTransform;
            }
            var mouseOffset = this.GetMouseOffset(e, adornerGrid);
            var newLeftOffset = this.DragGhost.CalcLeftOffset(mouseOffset.X);
            var newTopOffset = this.DragGhost.CalcTopOffset(mouseOffset.Y);

            //回転補正
            if (adornerGridTransform != null)
            {
                Point point = new Point(newLeftOffset, newTopOffset);
                point = adornerGridTransform.Inverse.Transform(point);
                newLeftOffset = point.X;
                newTopOffset = point.Y;
            }

            var ghostRect = this.CreateRect(this.DragGhost);
            var adjustedLeftOffset = this.adsorptionModel!.CalcLeftOffset(ghostRect, newLeftOffset);
            var adjustedTopOffset = this.adsorptionModel.CalcTopOffset(ghostRect, newTopOffset);

            // Snap shift on each axis. For example, a raw left of 103 snapped to a line at 100
            // gives diff.X = -3.
            var diff = new Vector(adjustedLeftOffset - newLeftOffset, adjustedTopOffset - newTopOffset);

            IList<Point> acceptPoints = this.GetAcceptPoints(e, dragDstItem, new Point(diff.X, diff.Y));

            // The flag is true only for a multi-page drag that has left its parent page, which is
            // when the stacked ghost is showing.
            return new DragAcceptForFLConsumerEventArgs(
                e,
                dragDstItem,
                acceptPoints,
                this.dragMode == DragMode.MultiParent && !this.isNotChangeParent,
                this.DragItem as UIElement);
        }

        /// <summary>
        /// Returns an empty list unless dragDstItem is a list holding one destination per dragged
        /// item. Each point is the mouse position relative to that item's destination page, scaled
        /// by ViewScalingRate and then moved by the snap difference. First throws when a
        /// destination is not a key of DroppableElementDic.
        /// </summary>
        private IList<Point> GetAcceptPoints(MouseButtonEventArgs e, object dragDstItem, Point diff)
        {
            IList<Point> acceptPoints = new List<Point>();

            //画像がドラッグ操作の場合
            if (dragDstItem is IList destList && destList.Count == this.DragDropData.Count)
            {
                for (int i = 0; i < this.DragDropData.Count; i++)
                {
                    var dstItem = destList[i];
                    var droppableElement = this.DroppableElementDic
                        .Where(pair => pair.Key == dstItem)
                        .First();
                    var clickPoint = e.GetPosition(droppableElement.Value);
                    var clickPointInLF = new Point(
                        clickPoint.X * this.ViewScalingRate,
                        clickPoint.Y * this.ViewScalingRate);
                    clickPointInLF.X += diff.X;
                    clickPointInLF.Y += diff.Y;
                    acceptPoints.Add(clickPointInLF);
                }
            }

            return acceptPoints;
        }

        /// <summary>
        /// Returns the adorner elements of the dragged ImageInfo items; other item types are left
        /// out. After a multi-page drag leaves its parent page, they follow GetSortedDragDropData,
        /// which sets the order of the stacked ghost; otherwise they follow DragDropData order.
        /// dragItemIndex refers to positions in this list.
        /// </summary>
        protected override List<FrameworkElement> CreateSelectedItemCanvasList()
        {
            if (this.dragMode == DragMode.MultiParent &&
                !this.isNotChangeParent &&
                this.RootElement.DataContext is EditPageViewModelBase)
            {
                var sortedDragDropData = this.GetSortedDragDropData();
                return this.AdornerElementDic
                    .Where(aeDic => aeDic.Key is ImageInfo &&
                                    sortedDragDropData.Contains(aeDic.Key as ImageInfo))
                    .OrderBy(aeDic => sortedDragDropData.IndexOf((ImageInfo)aeDic.Key))
                    .Select(aeDic => aeDic.Value)
                    .ToList();
            }

            // Dragged items whose data has no entry in AdornerElementDic get no element, so the
            // list can be shorter than DragDropData, and the ghost then fails the child-count
            // guard in GetDropTarget.
            return this.AdornerElementDic
                    .Where(aeDic => aeDic.Key is ImageInfo &&
                                    this.DragDropData.Contains(aeDic.Key as ImageInfo))
                    .OrderBy(aeDic => this.DragDropData.IndexOf(aeDic.Key))
                    .Select(aeDic => aeDic.Value)
                    .ToList();
        }

        /// <summary>
        /// Runs on every left-button press and rebuilds all per-drag state: snap lines, owning
        /// pages, mode and the tracking fields.
        /// </summary>
        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Snap sources are every page element plus the adorner elements of images not being
            // dragged, so a dragged image never snaps to itself or to another dragged image.
            var oldInstancePos = this.DroppableElementDic
                .Where(dic => dic.Key is LogicalPage)
                .Select(dic => dic.Value)
                .ToList();
            var oldAdornerPos = this.AdornerElementDic
                .Where(aeDic => aeDic.Key is ImageInfo && !this.DragDropData.Contains(aeDic.Key as ImageInfo))
                .Select(aeDic => aeDic.Value)
                .ToList();
            var elements = oldInstancePos.Concat(oldAdornerPos);
            var rect = elements.Select(elem => this.CreateRect(elem)).ToList();
            var rectLines = new List<Rect>();

            //上下左右
            foreach (var r in rect)
            {
                // Each rectangle gives four zero-thickness lines that span the whole grid:
                // horizontal at its top and bottom, and vertical at its left and right. For
                // example, a rect at 10,20 sized 50x30 gives lines at y=20, y=50, x=10 and x=60.
                rectLines.Add(new Rect(0, r.Top, this.AdornerGrid.Width, 0));
                rectLines.Add(new Rect(0, r.Bottom, this.AdornerGrid.Width, 0));
                rectLines.Add(new Rect(r.Left, 0, 0, this.AdornerGrid.Height));
                rectLines.Add(new Rect(r.Right, 0, 0, this.AdornerGrid.Height));
            }

            // A new model replaces the previous one on each press, and LostMouseCapture releases
            // it.
            this.adsorptionModel = new AdsorptionModel();
            this.adsorptionModel.Initialize(rectLines, 5);

            IEnumerable<LogicalPage> logicalPages = this.DroppableElementDic
                .Where(dic => dic.Key is LogicalPage)
                .Select(dic => dic.Key as LogicalPage);
            // parentList gets each owning page once, in the order the pages first appear through
            // DragDropData; data on no page adds nothing.
            this.parentList.Clear();
            foreach (var data in this.DragDropData)
            {
                LogicalPage? parentLP = logicalPages
                    .Where(lp => lp!.ObjectCollection.Contains(data))
                    .FirstOrDefault();

                if (parentLP != null && this.parentList.Contains(parentLP) == false)
                {
                    this.parentList.Add(parentLP);
                }
            }

            //ドラッグ時の親子関係により分岐するため判定しておく
            if (this.parentList.Count == 1)
            {
                // Exactly one owning page gives SingleParent.
                this.dragMode = DragMode.SingleParent;
            }
            else
            {
                this.dragMode = DragMode.MultiParent;
            }

            //複数ページ跨ぎドラッグ操作の初期化。ドラッグ制御のため親ページ判定が必要になるので予め作成する
            this.isNotChangeParent = true;
            // Cleared so that the next mouse move and the next ghost build look both values up
            // again for this drag.
            this.dragItemParent = null;
            this.dragItemIndex = -1;
        }

        /// <summary>
        /// Acts only in MultiParent mode while a drag is running with the left button held down,
        /// outside trimming mode. It tracks whether the item under the mouse is over its own page
        /// and rebuilds the ghost when that changes.
        /// </summary>
        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.IsTrimmingMode ||
                e.LeftButton != MouseButtonState.Pressed ||
                !this.IsDragProcessing)
            {
                return;
            }

            //複数ページ跨ぎドラッグ操作判定
            if (this.dragMode == DragMode.MultiParent)
            {
                // The per-item targets are used only once IsMoved reports movement from OrgPos, so
                // a press without movement never changes isNotChangeParent.
                var dropTargetElemList = this.GetDropTargetForCheck(this.ScrollViewer, e);
                var dropTargets = this.IsMoved(this.OrgPos, e.GetPosition(this.AssociatedObject))
                    ? dropTargetElemList?.Select(c => c.DataContext).ToList()
                    : null;

                // Found once per drag from parentList through DragItem's data context; it stays
                // null if DragItem is not a FrameworkElement or its data is on no recorded page.
                if (this.dragItemParent == null)
                {
                    object? dragItemDataContext = null;
                    if (this.DragItem is FrameworkElement)
                    {
                        dragItemDataContext = ((FrameworkElement)this.DragItem).DataContext;
                    }
                    this.dragItemParent = this.parentList
                        .Where(lp => lp.ObjectCollection.Contains(dragItemDataContext))
                        .FirstOrDefault();
                }

                bool refesh = false;
                // Compares the target page's data context at dragItemIndex with the parent page by
                // reference. Nothing changes while dragItemIndex is -1 or beyond the list.
                if (this.dragItemIndex >= 0 &&
                    dropTargets != null &&
                    this.dragItemIndex < dropTargets.Count)
                {
                    if (dropTargets[this.dragItemIndex] == this.dragItemParent)
                    {
                        if (!this.isNotChangeParent)
                        {
                            refesh = true;
                            Logger.WriteLine($"isNotChangeParent(false -> true)");
                        }
                        this.isNotChangeParent = true;
                    }
                    else
                    {
                        if (this.isNotChangeParent)
                        {
                            refesh = true;
                            Logger.WriteLine($"isNotChangeParent(true -> false)");
                        }
                        this.isNotChangeParent = false;
                    }
                }

                // ShowDragGhost is called only when isNotChangeParent actually flips, so the ghost
                // switches between the laid-out form and the stacked form once per crossing.
                if (refesh)
                {
                    Logger.WriteLine($"RecreateDragGhost");
                    this.ShowDragGhost(e);
                }
            }
        }

        /// <summary>
        /// Releases and drops the snap model whenever capture is lost; UpdateDragGhost then stops
        /// snapping until the next press.
        /// </summary>
        private void AssociatedObject_LostMouseCapture(object sender, MouseEventArgs e)
        {
            this.adsorptionModel?.Release();
            this.adsorptionModel = null;
        }

        /// <summary>
        /// Rectangle of an element in AdornerGrid coordinates. The position is taken from the grid,
        /// while the size is measured in window coordinates, where a view rotation shows, and is
        /// swapped back when IsViewRotate is set. For example, a 100x60 element shown rotated
        /// measures 60 by 100 in the window, and the swap restores 100x60; Math.Abs keeps the size
        /// positive when the corners swap order.
        /// </summary>
        private Rect CreateRect(FrameworkElement targetElem)
        {
            // 対象のRootVisualCanvasから座標を取得
            var point = targetElem.TranslatePoint(new Point(0, 0), this.AdornerGrid);
            var point2 = targetElem.TranslatePoint(new Point(targetElem.ActualWidth, targetElem.ActualHeight), this.AdornerGrid);

            var window = Window.GetWindow(this.AdornerGrid);
            Point p = this.AdornerGrid.TranslatePoint(point, window);
            Point p2 = this.AdornerGrid.TranslatePoint(point2, window);
            var w = Math.Abs(p2.X - p.X);
            var h = Math.Abs(p2.Y - p.Y);
            var size = this.IsViewRotate == false
                ? new Size(w, h)
                : new Size(h, w);

            return new Rect(point, size);
        }

        /// <summary>
        /// Builds the ghost for images on one page: their bounding box in ImageInfo coordinates
        /// (smallest Left and Top, largest right-bottom point) sizes the adorner canvas, and the
        /// images on its edges go to GetApparentSize.
        /// </summary>
        private DragAdorner CreateGhostSingleParent()
        {
            Logger.WriteLine($"CreateGhostSingleParent");

            var selectedItemCanvasList = this.CreateSelectedItemCanvasList();

            var adornerLeft = selectedItemCanvasList.Min(canvas => (canvas.DataContext as ImageInfo)!.Left);
            var adornerTop = selectedItemCanvasList.Min(canvas => (canvas.DataContext as ImageInfo)!.Top);
            var adornerRight = selectedItemCanvasList.Max(canvas => (canvas.DataContext as ImageInfo)!.PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].X);
            var adornerBottom = selectedItemCanvasList.Max(canvas => (canvas.DataContext as ImageInfo)!.PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].Y);
            // For example, images with Left 10 and 50 whose right-bottom points reach x 110 and
            // 200 give a canvas width of 190.
            var adornerCanvasSize = new Size(adornerRight - adornerLeft, adornerBottom - adornerTop);
            // Edge objects are the first images whose corner exactly equals the extreme; when none
            // matches exactly, FirstOrDefault gives null.
            var leftEdgeObj = selectedItemCanvasList.Where(ii => (ii.DataContext as ImageInfo)!.PointsWithGaps[PointDefine.LEFT_TOP_INDEX].X == adornerLeft).FirstOrDefault();
            var rightEdgeObj = selectedItemCanvasList.Where(ii => (ii.DataContext as ImageInfo)!.PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].X == adornerRight).FirstOrDefault();
            var topEdgeObj = selectedItemCanvasList.Where(ii => (ii.DataContext as ImageInfo)!.PointsWithGaps[PointDefine.LEFT_TOP_INDEX].Y == adornerTop).FirstOrDefault();
            var bottomEdgeObj = selectedItemCanvasList.Where(ii => (ii.DataContext as ImageInfo)!.PointsWithGaps[PointDefine.RIGHT_BOTTOM_INDEX].Y == adornerBottom).FirstOrDefault();

            // Distance from the box corner to the pressed image. For example, a pressed image at
            // 80,40 inside a box whose corner is 10,20 gives 70,20, which is added to OrgPos for
            // the ghost position.
            var adornerOffset = new Vector(((ImageInfo)this.AssociatedObject.DataContext).Left - adornerLeft, ((ImageInfo)this.AssociatedObject.DataContext).Top - adornerTop);

            //アドーナー
            this.VisualSourceCanvas = this.CreateAdornerCanvas(selectedItemCanvasList, adornerCanvasSize);

            //ドラッグ対象が画像１つ（複数ページ跨ぎ画像トリミング）かそれ以外か判別
            this.KeepDragItemIndex(selectedItemCanvasList);

            var apparentSize = this.GetApparentSize(leftEdgeObj, topEdgeObj, rightEdgeObj, bottomEdgeObj);
            var ghostPos = this.OrgPos + adornerOffset; //ゴーストではなく、アドーナー（＝不透明なゴースト）
            return new DragAdorner(this.AdornerGrid, this.VisualSourceCanvas!, 0.5, ghostPos, apparentSize, this.IsViewRotate);
        }

        /// <summary>
        /// While over the parent page, the ghost mirrors the real layout, with bounds measured by
        /// translating each adorner element into AssociatedObject space. After it leaves that page,
        /// the selection is drawn as a diagonal stack in which each item sits 30 further right and
        /// down than the one before.
        /// </summary>
        private DragAdorner CreateGhostMultiParent()
        {
            Logger.WriteLine($"CreateGhostMultiParent");

            var selectedItemCanvasList = this.CreateSelectedItemCanvasList();

            Size adornerCanvasSize = new Size();
            FrameworkElement? leftEdgeObj = null;
            FrameworkElement? topEdgeObj = null;
            FrameworkElement? rightEdgeObj = null;
            FrameworkElement? bottomEdgeObj = null;

            Vector adornerOffset;

            if (this.isNotChangeParent)
            {
                var adornerLeft = selectedItemCanvasList.Min(canvas => canvas.TranslatePoint(new Point(), this.AssociatedObject).X);
                var adornerTop = selectedItemCanvasList.Min(canvas => canvas.TranslatePoint(new Point(), this.AssociatedObject).Y);
                var adornerRight = selectedItemCanvasList.Max(canvas => canvas.TranslatePoint(new Point(canvas.Width, canvas.Height), this.AssociatedObject).X);
                var adornerBottom = selectedItemCanvasList.Max(canvas => canvas.TranslatePoint(new Point(canvas.Width, canvas.Height), this.AssociatedObject).Y);
                adornerCanvasSize = new Size(adornerRight - adornerLeft, adornerBottom - adornerTop);
                leftEdgeObj = selectedItemCanvasList.Where(canvas => canvas.TranslatePoint(new Point(), this.AssociatedObject).X == adornerLeft).FirstOrDefault();
                rightEdgeObj = selectedItemCanvasList.Where(canvas => canvas.TranslatePoint(new Point(canvas.Width, canvas.Height), this.AssociatedObject).X == adornerRight).FirstOrDefault();
                topEdgeObj = selectedItemCanvasList.Where(canvas => canvas.TranslatePoint(new Point(), this.AssociatedObject).Y == adornerTop).FirstOrDefault();
                bottomEdgeObj = selectedItemCanvasList.Where(canvas => canvas.TranslatePoint(new Point(canvas.Width, canvas.Height), this.AssociatedObject).Y == adornerBottom).FirstOrDefault();

                // Translating AssociatedObject to itself gives the origin, so this offset is the
                // negated bounding-box corner relative to the pressed element.
                adornerOffset = new Vector(this.AssociatedObject.TranslatePoint(new Point(), this.AssociatedObject).X - adornerLeft, this.AssociatedObject.TranslatePoint(new Point(), this.AssociatedObject).Y - adornerTop);
            }
            else
            {
                // Stack size is the largest item extent plus 30 for each earlier item. For
                // example, three 100x80 items give 160x140.
                double w = 0;
                double h = 0;
                for (int i = 0; i < selectedItemCanvasList.Count; i++)
                {
                    w = Math.Max(w, selectedItemCanvasList[i].Width + EditLimitationDefine.DROP_STACK_OBJECT_OFFSET * i);
                    h = Math.Max(h, selectedItemCanvasList[i].Height + EditLimitationDefine.DROP_STACK_OBJECT_OFFSET * i);
                }

                adornerCanvasSize = new Size(w, h);
                // A zero offset puts the stack's corner at OrgPos.
                adornerOffset = new Vector();
            }

            this.VisualSourceCanvas = this.CreateAdornerCanvasForMultiParent(selectedItemCanvasList, adornerCanvasSize);

            //ドラッグ対象が画像１つ（複数ページ跨ぎ画像トリミング）かそれ以外か判別
            this.KeepDragItemIndex(selectedItemCanvasList);

            // Uses the local GetApparentSize overload, which calls the base version only while
            // over the parent page; the edge objects are null in stacked mode.
            var apparentSize = this.GetApparentSize(leftEdgeObj, topEdgeObj, rightEdgeObj, bottomEdgeObj, adornerCanvasSize);
            var ghostPos = this.OrgPos + adornerOffset; //ゴーストではなく、アドーナー（＝不透明なゴースト）
            return new DragAdorner(this.AdornerGrid, this.VisualSourceCanvas!, 0.5, ghostPos, apparentSize, this.IsViewRotate);
        }

        /// <summary>
        /// Keeps an index that is already valid for this list across ghost rebuilds, and looks it
        /// up only when it is -1, out of range, or points at an element of another item. It stays
        /// -1 when DragItem's data has no adorner element in the list.
        /// </summary>
        private void KeepDragItemIndex(List<FrameworkElement> selectedItemCanvasList)
        {//ドラッグ対象が画像１つ（複数ページ跨ぎ画像トリミング）かそれ以外か判別
            if (this.dragItemIndex < 0 ||
                this.dragItemIndex > selectedItemCanvasList.Count - 1 ||
                selectedItemCanvasList[this.dragItemIndex].DataContext != (this.DragItem as FrameworkElement)?.DataContext)
            {
                object? dragItemDataContext = null;
                if (this.DragItem is FrameworkElement)
                {
                    dragItemDataContext = ((FrameworkElement)this.DragItem).DataContext;
                }

                var dragItem = this.AdornerElementDic
                    .Where(aeDic => aeDic.Key is ImageInfo && aeDic.Key == dragItemDataContext)
                    .Select(aeDic => aeDic.Value)
                    .FirstOrDefault();
                this.dragItemIndex = selectedItemCanvasList.IndexOf(dragItem!);
            }
        }

        /// <summary>
        /// Fills a canvas with one half-transparent rectangle in the ghost color for each item
        /// whose data is IOperationInfo. Each rectangle is sized by translating the item's corners
        /// into AssociatedObject space.
        /// </summary>
        private Canvas CreateAdornerCanvasForMultiParent(List<FrameworkElement> selectedItemCanvasList, Size canvasSize)
        {
            Canvas adornerCanvas = new Canvas() { Width = canvasSize.Width, Height = canvasSize.Height };
            var adornerLeft = selectedItemCanvasList.Min(canvas => canvas.TranslatePoint(new Point(), this.AssociatedObject).X);
            var adornerTop = selectedItemCanvasList.Min(canvas => canvas.TranslatePoint(new Point(), this.AssociatedObject).Y);

            Point dstPos = new Point();
            foreach (FrameworkElement canvas in selectedItemCanvasList)
            {
                if (canvas.DataContext is IOperationInfo ii)
                {
                    SolidColorBrush brush = new SolidColorBrush { Opacity = 0.5, Color = DragDropBehavior.GHOST_COLOR };
                    Rectangle rect = new Rectangle();
                    var rectTopLeft = canvas.TranslatePoint(new Point(), this.AssociatedObject);
                    var rectBottomRight = canvas.TranslatePoint(new Point(canvas.Width, canvas.Height), this.AssociatedObject);
                    rect.Width = rectBottomRight.X - rectTopLeft.X;
                    rect.Height = rectBottomRight.Y - rectTopLeft.Y;
                    rect.Fill = brush;

                    // Over the parent page, each rectangle keeps its position relative to the
                    // bounding-box corner, so the ghost matches the real layout.
                    if (this.isNotChangeParent)
                    {
                        Canvas.SetLeft(rect, rectTopLeft.X - adornerLeft);
                        Canvas.SetTop(rect, rectTopLeft.Y - adornerTop);
                    }
                    else
                    {//adornerCanvasの中に、trimingImageをずらして重ねて表示する
                        // Only the first item's relative position is kept; it anchors the stack.
                        if (canvas == selectedItemCanvasList[0])
                        {
                            dstPos = new Point(rectTopLeft.X - adornerLeft, rectTopLeft.Y - adornerTop);
                        }
                    }

                    adornerCanvas.Children.Add(rect);
                }
            }

            // Each child is placed 30 further right and down than the previous one, starting at
            // the anchor. For example, anchor 5,10 gives 5,10, then 35,40, then 65,70.
            if (!this.isNotChangeParent)
            {
                double x = 0;
                foreach (UIElement child in adornerCanvas.Children.Cast<UIElement>())
                {
                    Canvas.SetLeft(child, dstPos.X + x);
                    Canvas.SetTop(child, dstPos.Y + x);
                    x += EditLimitationDefine.DROP_STACK_OBJECT_OFFSET;
                }
            }
            return adornerCanvas;
        }

        /// <summary>
        /// Over the parent page the base edge-based size is used; otherwise it is the stack canvas
        /// size scaled by ViewScalingRate. For example, 160x140 at rate 0.5 gives 80x70.
        /// </summary>
        private Size GetApparentSize(
            FrameworkElement? leftEdgeObj,
            FrameworkElement? topEdgeObj,
            FrameworkElement? rightEdgeObj,
            FrameworkElement? bottomEdgeObj,
            Size canvasSize
        )
            => this.isNotChangeParent
                    ? base.GetApparentSize(leftEdgeObj, topEdgeObj, rightEdgeObj, bottomEdgeObj)
                    : new Size(canvasSize.Width * this.ViewScalingRate, canvasSize.Height * this.ViewScalingRate);

        /// <summary>
        /// Flattens every PhysicalPage of every print page into one list: print pages in collection
        /// order, and within each print page the highest ZOrderIndex first. Null print pages and
        /// null collections are skipped, and the list is empty when the root DataContext is not an
        /// EditPageViewModelBase.
        /// </summary>
        private IList<PhysicalPage> GetSortedPhysicalPage()
        {
            var list = new List<PhysicalPage>();

            if (this.RootElement.DataContext is EditPageViewModelBase viewModel)
            {
                //全PrintPageにある全PhysicalPageを対象とする
                viewModel.PrintPageCollection
                    .Where(i => (i is not null) && (i.PhysicalPageCollection is not null))
                    .Select(i => i.PhysicalPageCollection)
                    .Aggregate(list, (coll, i) =>
                    {
                        // Aggregate is seeded with list and adds into it, so the returned value is
                        // that same list.
                        if (i is not null)
                        {
                            //前面表示順でother配列に格納する
                            i.OrderByDescending(j => j.ZOrderIndex)
                                .ToList()
                                .ForEach(j => coll.Add(j));
                        }
                        return coll;
                    });
            }

            return list;
        }

        /// <summary>
        /// Keeps the physical-page order and, inside each page, the order of PageElementCollection,
        /// taking only the elements that are LogicalPage.
        /// </summary>
        private IList<LogicalPage> GetSortedLogicalPage()
        {
            var list = new List<LogicalPage>();

            //前面表示順のPhysicalPageを対象とする
            this.GetSortedPhysicalPage()
                .Where(i => (i is not null) && (i.PageElementCollection is not null))
                .Select(i => i.PageElementCollection)
                .Aggregate(list, (coll, i) =>
                {
                    if (i is not null)
                    {
                        i.ToList()
                            .ForEach(j =>
                            {
                                if (j is LogicalPage lp)
                                {
                                    coll.Add(lp);
                                }
                            });
                    }
                    return coll;
                });

            return list;
        }

        /// <summary>
        /// Visits logical pages in that order and, inside each one, its ImageInfo objects by
        /// ascending ZOrderIndex, keeping only the dragged ones. Dragged images found on none of
        /// these pages are missing from the result, so CreateSelectedItemCanvasList leaves them out
        /// of the stacked ghost.
        /// </summary>
        private IList<ImageInfo> GetSortedDragDropData()
        {
            var list = new List<ImageInfo>();

            //前面表示順のLogicalPageを対象とする
            this.GetSortedLogicalPage()
                .Where(i => (i is not null) && (i.ObjectCollection is not null))
                .Select(i => i.ObjectCollection)
                .Aggregate(list, (coll, i) =>
                {
                    if (i is not null)
                    {
                        i.Where(ii => ii is ImageInfo)
                        //前面表示順で格納する
                        .OrderBy(ii => ii.ZOrderIndex)
                        .ToList()
                        .ForEach(j =>
                        {
                            //ドラッグ中の画像が対象
                            if (this.DragDropData.Contains(j))
                            {
                                coll.Add((ImageInfo)j);
                            }
                        });
                    }
                    return coll;
                });

            return list;
        }

        /// <summary>
        /// Distinct owning pages of the dragged data, refilled on each press. Its count sets
        /// dragMode, and the move handler and GetDropTarget look up owners in it.
        /// </summary>
        private List<LogicalPage> parentList = new List<LogicalPage>();
        /// <summary>
        /// Tells whether the dragged data has one owning page or not; CreateGhost, GetDropTarget,
        /// the move handler and the accept event branch on it.
        /// </summary>
        internal enum DragMode
        {
            SingleParent,
            MultiParent,
        }
    }
}
