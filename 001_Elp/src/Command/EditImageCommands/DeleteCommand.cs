/*
 * Deletes a physical page, a logical page or an image from a print page and puts it back on undo.
 * The snapshot's DoParam gives the PrintPage, either directly or as the first PrintPage of a
 * PageInfo, and its EditInfoContainer gives the indexes. The runtime type of container.Target
 * chooses which case runs. Do and Redo remove the same element, but only Do renumbers the
 * remaining images' ZOrderIndex. For this class the base Redo first orders the snapshots by
 * descending EditObjectIndex. Undo relies on the indexes and on the physical page that Do stored
 * in the container.
 */
using Elp.Pages;
using Elp.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Elp.Command.EditImageCommands
{

    /// <summary>
    /// オブジェクト削除のクラス
    /// </summary>
    public class DeleteCommand : OperationCommandBase
    {

        public DeleteCommand(EditSnapShot snapShot) : base(snapShot) { }
        public DeleteCommand(IEnumerable<EditSnapShot> snapShot) : base(snapShot) { }


        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            object obj = snapShot.DoParam;
            EditInfoContainer container = snapShot.EditContainer;
            int physicalPageCount = container.Index;
            var dstElement = container.Target;
            // A null DoParam or Target ends the step with no change.
            if (obj == null || container == null || dstElement == null)
                return;

            // Page deletion: container.Index is the page's position in PhysicalPageCollection.
            if (obj is PrintPage && dstElement is PhysicalPage)
            {
                PrintPage page = (PrintPage)obj;
                PhysicalPage physicalPage = page.PhysicalPageCollection[physicalPageCount];
                // Stores the page being removed so Undo can insert that same instance back at
                // container.Index.
                container.OwnerPhysicalPage = physicalPage;

                if (physicalPage.PageElementCollection.Count != 0)
                {
                    // Only the first page element is taken, and it is cast to LogicalPage, so a
                    // page whose first element is not a LogicalPage throws here.
                    LogicalPage logicalPage = (LogicalPage)physicalPage.PageElementCollection[0];

                    List<PageElement> objectCollection = new List<PageElement>();
                    objectCollection.AddRange(logicalPage.ObjectCollection);
                    // Do removes the page by reference, while Redo removes it by position.
                    page.PhysicalPageCollection.Remove(physicalPage);
                    // A view listening to the removal empties the page; only what it took out is
                    // put back, so Undo restores the page whole and never doubled.
                    objectCollection.ForEach(element => { if (!logicalPage.ObjectCollection.Contains(element)) logicalPage.ObjectCollection.Add(element); });

                    if (!container.OwnerPhysicalPage.PageElementCollection.Contains(logicalPage))
                        container.OwnerPhysicalPage.PageElementCollection.Add(logicalPage);
                }
                else
                {
                    page.PhysicalPageCollection.Remove(physicalPage);
                }
            }
            else if (dstElement is ImageInfo)
            {
                PrintPage page;

                // Any other DoParam type leaves the image case without change.
                if (obj is PrintPage)
                    page = (PrintPage)obj;
                else if (obj is PageInfo)
                    page = ((PageInfo)obj).PrintPageCollection.First();
                else
                    return;

                IList<PageElement> elementCollection = null;
                ImageInfo targetImage = null;

                // The image's list is found in priority order: the snapshot's own
                // EditObjectCollention, then the owner logical page's objects, then the logical
                // page of the physical page whose ZOrderIndex equals container.Index.
                if (container.EditObjectCollention != null)
                {
                    elementCollection = container.EditObjectCollention.Cast<PageElement>().ToList();
                    //登録済みの場合
                    targetImage = (ImageInfo)elementCollection.ElementAtOrDefault(container.EditObjectIndex);
                }
                else if (container.OwnerLogicalPage != null)
                {
                    //論理ページからもってくる
                    elementCollection = container.OwnerLogicalPage.ObjectCollection;
                    targetImage = (ImageInfo)elementCollection.ElementAtOrDefault(container.EditObjectIndex);
                }
                else if (container.Target != null)
                {
                    // First throws if no physical page has that ZOrderIndex or the page has no
                    // elements. The first element is taken as the logical page.
                    elementCollection = ((LogicalPage)page.PhysicalPageCollection
                                                            .Where(pp => pp.ZOrderIndex == container.Index).First().PageElementCollection.First()
                                                            ).ObjectCollection;
                    targetImage = (ImageInfo)container.Target;

                }


                // An index past the end skips the removal. For example, with Count 3 and
                // EditObjectIndex 3, 2 < 3 and the step returns.
                if (elementCollection.Count - 1 < container.EditObjectIndex)
                    return;

                elementCollection.Remove(targetImage);
                page.PhysicalPageCollection.SelectMany(pp => pp.PageElementCollection.OfType<LogicalPage>())
                    .FirstOrDefault(lp => lp.ObjectCollection.Contains(targetImage))?.ObjectCollection.Remove(targetImage);

                // After removal the remaining images are sorted by ZOrderIndex and renumbered from
                // zero, so z values 0, 2, 3 become 0, 1, 2. Undo depends on this gapless
                // numbering.
                IEnumerable<ImageInfo> zSortedObjCollection = elementCollection.Select(element => element as ImageInfo).OrderBy(image => image.ZOrderIndex).ToList();
                ZOrderSort(zSortedObjCollection);


            }
            else if (obj is PrintPage && dstElement is LogicalPage)
            {
                LogicalPage logical = null;
                // Logical-page deletion: Index picks the physical page and SrcPage the logical
                // page inside it. ElementAt throws if either is out of range.
                PhysicalPage physicalPage = ((PrintPage)obj).PhysicalPageCollection.ElementAt(container.Index);

                logical = (LogicalPage)physicalPage.PageElementCollection?.ElementAt(container.SrcPage);

                //削除処理
                physicalPage.PageElementCollection?.Remove(logical);
            }
        }

        /// <summary>
        /// Redo処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void RedoDetail(EditSnapShot snapShot)
        {
            // Repeats Do, with two differences: pages are removed by position, and ZOrderIndex is
            // not renumbered after an image is removed. Because the base Redo runs the snapshots
            // by descending EditObjectIndex, index 3 is removed before index 1, so the earlier
            // removal does not shift the later index.
            EditInfoContainer container = snapShot.EditContainer;
            object obj = snapShot.DoParam;
            var dstElement = container.Target;
            int physicalPageCount = container.Index;
            if (obj == null || container == null || dstElement == null)
                return;

            if (obj is PrintPage && dstElement is PhysicalPage)
            {
                PrintPage page = (PrintPage)obj;
                PhysicalPage physicalPage = page.PhysicalPageCollection[physicalPageCount];
                container.OwnerPhysicalPage = physicalPage;

                if (physicalPage.PageElementCollection.Count != 0)
                {
                    LogicalPage logicalPage = (LogicalPage)physicalPage.PageElementCollection[0];

                    List<PageElement> objectCollection = new List<PageElement>();
                    objectCollection.AddRange(logicalPage.ObjectCollection);
                    // Removal by position assumes the page list matches its state at Do time.
                    page.PhysicalPageCollection.RemoveAt(physicalPageCount);
                    objectCollection.ForEach(element => { if (!logicalPage.ObjectCollection.Contains(element)) logicalPage.ObjectCollection.Add(element); });

                    if (!container.OwnerPhysicalPage.PageElementCollection.Contains(logicalPage))
                        container.OwnerPhysicalPage.PageElementCollection.Add(logicalPage);
                }
                else
                {
                    page.PhysicalPageCollection.RemoveAt(physicalPageCount);
                }
            }
            else if (dstElement is ImageInfo)
            {
                PrintPage page;

                if (obj is PrintPage)
                    page = (PrintPage)obj;
                else if (obj is PageInfo)
                    page = ((PageInfo)obj).PrintPageCollection.First();
                else
                    return;

                IList<PageElement> elementCollection = null;
                ImageInfo targetImage = null;

                if (container.EditObjectCollention != null)
                {
                    elementCollection = container.EditObjectCollention.Cast<PageElement>().ToList();
                    //登録済みの場合
                    targetImage = (ImageInfo)elementCollection.ElementAtOrDefault(container.EditObjectIndex);
                }
                else if (container.OwnerLogicalPage != null)
                {
                    //論理ページからもってくる
                    elementCollection = container.OwnerLogicalPage.ObjectCollection;
                    targetImage = (ImageInfo)elementCollection.ElementAtOrDefault(container.EditObjectIndex);
                }
                else if (container.Target != null)
                {
                    elementCollection = ((LogicalPage)page.PhysicalPageCollection
                                                            .Where(pp => pp.ZOrderIndex == container.Index).First().PageElementCollection.First()
                                                            ).ObjectCollection;
                    targetImage = (ImageInfo)container.Target;

                }


                if (elementCollection.Count - 1 < container.EditObjectIndex)
                    return;

                // No renumbering here, unlike Do.
                elementCollection.Remove(targetImage);
                page.PhysicalPageCollection.SelectMany(pp => pp.PageElementCollection.OfType<LogicalPage>())
                    .FirstOrDefault(lp => lp.ObjectCollection.Contains(targetImage))?.ObjectCollection.Remove(targetImage);

            }
            else if (obj is PrintPage && dstElement is LogicalPage)
            {
                LogicalPage logical = null;
                PhysicalPage physicalPage = ((PrintPage)obj).PhysicalPageCollection.ElementAt(container.Index);

                // Unlike Do, there is no null-conditional access on PageElementCollection here.
                logical = (LogicalPage)physicalPage.PageElementCollection.ElementAt(container.SrcPage);
                physicalPage.PageElementCollection.Remove(logical);

            }
        }

        /// <summary>
        ///  Undo処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            // Reverses one deletion. The base Undo calls it for the snapshots in reverse order, so
            // the element removed last is restored first.
            EditInfoContainer container = snapShot.EditContainer;
            object obj = snapShot.DoParam;
            var dstElement = container.Target;
            int index = container.Index;
            if (obj == null || container == null || dstElement == null)
                return;

            if (dstElement is ImageInfo)
            {

                PrintPage page;

                if (obj is PrintPage)
                    page = (PrintPage)obj;
                else if (obj is PageInfo)
                    page = ((PageInfo)obj).PrintPageCollection.First();
                else
                    return;

                // The logical page is found in the same way as the third lookup in Do: the first
                // element of the physical page whose ZOrderIndex equals container.Index.
                LogicalPage srcLogical = (LogicalPage)page.PhysicalPageCollection
                                                        .Where(pp => pp.ZOrderIndex == container.Index).First().PageElementCollection.First();

                ((ImageInfo)dstElement).ZOrderIndex = container.ZOrderIndex;

                // Opens a slot at the restored image's old z value. With remaining z 0, 1, 2 and a
                // saved ZOrderIndex of 1, the others become 0, 2, 3.
                IEnumerable<ImageInfo> zSortedObjCollection = srcLogical.ObjectCollection.Select(element => element as ImageInfo).OrderBy(image => image.ZOrderIndex).ToList();
                UndoZOrderSort(zSortedObjCollection, container.ZOrderIndex);
                // The image goes back at its old list position. That position is valid only while
                // the earlier elements are as they were when the image was deleted.
                srcLogical.ObjectCollection.Insert(container.EditObjectIndex, (PageElement)dstElement);
            }
            else if (obj is PrintPage && dstElement is PhysicalPage)
            {
                ((PrintPage)obj).PhysicalPageCollection.Insert(index, container.OwnerPhysicalPage);
            }
            else if (obj is PrintPage && dstElement is LogicalPage)
            {
                // Restores a logical page at SrcPage in the physical page at Index.
                LogicalPage logical = null;
                PhysicalPage physicalPage = ((PrintPage)obj).PhysicalPageCollection.ElementAt(container.Index);
                // A new LogicalPage is built from OwnerLogicalPage, and Target is pointed at it so
                // the snapshot stays in the logical-page case for a later Redo.
                logical = new LogicalPage(container.OwnerLogicalPage);
                container.Target = logical;
                physicalPage.PageElementCollection.Insert(container.SrcPage, logical);
            }
        }

        /// <summary>
        /// Z軸に並び替え
        /// </summary>
        /// <param name="objectCollection"></param>
        private void ZOrderSort(IEnumerable<ImageInfo> objectCollection)
        {
            // Gives the images 0, 1, 2 … in the given enumeration order.
            int index = 0;
            objectCollection.ForEach(imageInfo => imageInfo.ZOrderIndex = index++);
        }

        private void UndoZOrderSort(IEnumerable<ImageInfo> objectCollection, int zOrderIndex)
        {
            // Walks the images in ascending ZOrderIndex. Images below the freed value are numbered
            // 0, 1, …. Each image at or above it gets one more than the last value, so the freed
            // value stays unused. Tracing 0, 1, 2 with 1 gives 0, then 2 and 3.
            int i = 0;
            foreach (var img in objectCollection)
            {
                if (img.ZOrderIndex >= zOrderIndex)
                {
                    zOrderIndex++;
                    img.ZOrderIndex = zOrderIndex;
                }
                else
                {
                    img.ZOrderIndex = i;
                    i++;
                }
            }
        }
    }
}
