/*
 * Moves one image to another page in free layout and moves it back on undo. DoDetail takes the
 * image from the edit container and, if it is changing page, moves it to the first logical page of
 * the target physical page. It then shifts the image by the drag distance divided by the scale and
 * clamps it to the print rectangle or to the logical page. UndoDetail puts the image back on its
 * source page at its stored stacking index and restores its saved position. The page collections
 * are rebuilt from PageInfo on every read, so PageInfo must be set from the snapshot before any
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Elp.Pages;
using Elp.Util;
using Elp.Defines;
using System.Drawing;

namespace Elp.Command.EditImageCommands
{
    public class ImageMoveCommandForFreelayoutMode : OperationCommandBase
    {
        public ImageMoveCommandForFreelayoutMode(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList)
        {
        }

        override protected void DoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;

            // PageInfo must be set first, because PhysicalPageCollection and GetLogicalPage both
            // read through it.
            PageInfo = (PageInfo)snapShot.DoParam;

            // The image comes from the indexed collection when there is one, otherwise from
            // Target, and EditObjectIndex must be within that collection.
            ImageInfo imageInfo = null;
            if (edit.EditObjectCollention != null)
            {
                imageInfo = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                imageInfo = (ImageInfo)edit.Target;
            }
            if (imageInfo == null || edit == null)
            {
                return;
            }

            System.Windows.Point srcPos = edit.DragStartPos;
            System.Windows.Point dstPos = edit.DragEndPos;

            LogicalPage srcLogicalPage = GetLogicalPage(imageInfo);
            int pageNum = edit.DstPage;
            // DstPage indexes the flattened physical pages of all print pages, and only the first
            // element of that page is taken as its logical page.
            LogicalPage dstLogicalPage = (PhysicalPageCollection[pageNum].PageElementCollection[0] as LogicalPage);

            // The drag end point is shifted into the destination logical page's coordinates by
            // subtracting its left-top clip corner, so an end X of 500 with a clip left of 100
            // becomes 400.
            dstPos.X -= dstLogicalPage.Clip[PointDefine.LEFT_TOP_INDEX].X;
            dstPos.Y -= dstLogicalPage.Clip[PointDefine.LEFT_TOP_INDEX].Y;

            // Adding to the destination first makes the image's ZOrderIndex the top of that stack
            // (the count minus one after the add). Removing it from the source afterwards leaves a
            // gap at its old index, which is then closed.
            if (!srcLogicalPage.Equals(dstLogicalPage))
            {
                dstLogicalPage.Add(imageInfo);
                imageInfo.ZOrderIndex = dstLogicalPage.ObjectCollection.Count - 1;
                srcLogicalPage.Remove(imageInfo);
                IEnumerable<ImageInfo> objectCollection =
                    srcLogicalPage.ObjectCollection
                        .Select(page => { return page as ImageInfo; })
                        .OrderBy(obj => obj.ZOrderIndex).ToList();
                // edit.ZOrderIndex is the image's stacking index on the source page, so the images
                // above it move down by one.
                ZOrderSortRemove(objectCollection, edit.ZOrderIndex);
            }

            // The screen distance divided by the editor scale gives the model distance, so a 60
            // pixel drag at scale 2 moves the image by 30.
            double moveDistanceY = (dstPos.Y - srcPos.Y) / edit.Scale;
            double moveDistanceX = (dstPos.X - srcPos.X) / edit.Scale;

            imageInfo.Top = imageInfo.Top + moveDistanceY;
            imageInfo.Left = imageInfo.Left + moveDistanceX;

            // A PageRect with both sides non-zero selects clamping to the print page; if either
            // side is zero, the destination logical page bounds are used.
            if(edit.PageRect.Width != 0 
                && edit.PageRect.Height != 0)
            {
                EditLimitation.KeepObjectInPrintPage(edit.PageRect, imageInfo);
            }
            else
            {
                EditLimitation.KeepObjectInLogicalPage(dstLogicalPage, imageInfo);
            }
        }

        override protected void UndoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;

            PageInfo = (PageInfo)snapShot.DoParam;

            ImageInfo imageInfo = null;
            if (edit.EditObjectCollention != null)
            {
                imageInfo = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                imageInfo = (ImageInfo)edit.Target;
            }
            if (imageInfo == null || edit == null)
            {
                return;
            }
            // Undo restores the absolute position SrcPos rather than reversing the drag delta, so
            // any clamping done in DoDetail does not carry over.
            System.Windows.Point srcPos = edit.SrcPos;
            // The image's current page is found by search, because DoDetail may have moved it.
            LogicalPage logicalPage = GetLogicalPage(imageInfo);
            int pageNum = edit.SrcPage;
            LogicalPage srcLogicalPage = (PhysicalPageCollection[pageNum].PageElementCollection[0] as LogicalPage);

            if (!srcLogicalPage.Equals(logicalPage))
            {
                // The stored index is set before reinsertion so that the image re-enters at its
                // old stacking level.
                imageInfo.ZOrderIndex = edit.ZOrderIndex;
                logicalPage.Remove(imageInfo);
                
                // With images at 0, 1 and 2 and the image inserted at 1 ahead of the old 1, the
                // stable sort keeps it first, so the image gets 1 and the others become 2 and 3.
                // An index beyond the count appends the image instead.
                if (edit.ZOrderIndex <= srcLogicalPage.ObjectCollection.Count)
                {
                    srcLogicalPage.InsertAt(imageInfo, edit.ZOrderIndex);
                    IEnumerable<ImageInfo> objectCollection =
                        srcLogicalPage.ObjectCollection
                        .Select(page => { return page as ImageInfo; })
                        .OrderBy(obj => obj.ZOrderIndex).ToList();
                    ZOrderSortAdd(objectCollection, imageInfo.ZOrderIndex);
                }
                else
                {
                    srcLogicalPage.Add(imageInfo);
                }
            }

            imageInfo.Top = srcPos.Y;
            imageInfo.Left = srcPos.X;

            if (edit.PageRect.Width != 0
                && edit.PageRect.Height != 0)
            {
                EditLimitation.KeepObjectInPrintPage(edit.PageRect, imageInfo);
            }
            else
            {
                EditLimitation.KeepObjectInLogicalPage(srcLogicalPage, imageInfo);
            }
        }

        /// <summary>
        /// Closes a gap at index by renumbering every image above it consecutively from index, in
        /// the order given. For example, after index 1 is removed from 0, 1, 2 and 3, the images at
        /// 2 and 3 become 1 and 2. The collection must be ordered by ZOrderIndex.
        /// </summary>
        public void ZOrderSortRemove(IEnumerable<ImageInfo> objectCollection, int index)
        {
            int immutableIndex = index;

            foreach (ImageInfo imageinfo in objectCollection)
            {
                if (imageinfo.ZOrderIndex >= index + 1)
                {
                    imageinfo.ZOrderIndex = immutableIndex;
                    immutableIndex++;
                }
            }
        }

        /// <summary>
        /// Renumbers every image at or above index consecutively from index, in collection order,
        /// which pushes the images at and after an insertion up by one. The inserted image must
        /// come before any other image with the same index.
        /// </summary>
        public void ZOrderSortAdd(IEnumerable<ImageInfo> objectCollection, int index)
        {
            int immutableIndex = index;

            foreach (ImageInfo imageinfo in objectCollection)
            {
                if (imageinfo.ZOrderIndex >= index)
                {
                    imageinfo.ZOrderIndex = immutableIndex;
                    immutableIndex++;
                }
            }
        }

        /// <summary>
        /// Copies the first physical page's size and orientation and its logical page's position
        /// and size into a new page. The new page is inserted at Count minus one, so the final page
        /// stays last; with 3 pages it goes in at index 2. The insert goes into the print page
        /// that holds the final page, just before that page. Nothing is added and null is
        /// returned when there are no pages or the first page has no logical page.
        /// </summary>
        public PhysicalPage AddEmptyPhysicalPage(System.Windows.Thickness printerMargin)
        {
            PhysicalPage srcPage = PhysicalPageCollection.FirstOrDefault();
            PageElement srcLogicalPage = srcPage?.PageElementCollection.Where(pe => pe is LogicalPage)
                .FirstOrDefault();
            int pageNum = PhysicalPageCollection.Count - 1; // 物理ページ数−1は、現在の最終ページ番号
            PhysicalPage addPage = null;

            if (srcPage != null && srcLogicalPage != null && pageNum >= 0)
            {
                addPage = new PhysicalPage
                {
                    OrgHeight = srcPage.OrgHeight,
                    OrgWidth = srcPage.OrgWidth,
                    PageOrientation = srcPage.PageOrientation
                };
                var dstLogicalPage = new LogicalPage
                {
                    Left = srcLogicalPage.Left,
                    Top = srcLogicalPage.Top,
                    OrgWidth = srcLogicalPage.OrgWidth,
                    OrgHeight = srcLogicalPage.OrgHeight
                };
                addPage.InitClip(); // Clipを初期化しないと表示される論理ページの大きさが0になってしまいページが表示されない
                addPage.Margin = printerMargin;
                addPage.Add(dstLogicalPage);

                PhysicalPage lastPage = PhysicalPageCollection[pageNum];
                PrintPage lastPrintPage = PrintPageCollection?
                    .LastOrDefault(pp => pp?.PhysicalPageCollection != null && pp.PhysicalPageCollection.Contains(lastPage));
                lastPrintPage?.PhysicalPageCollection.Insert(lastPrintPage.PhysicalPageCollection.IndexOf(lastPage), addPage);
                // Page z-order is renumbered after every insertion so that it still follows list
                // position.
                SetPhysicalPageZOrderIndex();
            }

            return addPage;
        }

        /// <summary>
        /// Gives pages a descending z-order so the first page is on top; with 3 pages the values
        /// are 3, 2 and 1. The flattened list is new, but it holds the same page objects, so the
        /// writes reach the model.
        /// </summary>
        private void SetPhysicalPageZOrderIndex()
        {
            int pageNum = PhysicalPageCollection.Count;
            for (int i = 0; i < PhysicalPageCollection.Count; i++)
            {
                PhysicalPageCollection[i].ZOrderIndex = pageNum - i;
            }
        }

        /// <summary>
        /// ページ情報
        /// </summary>
        protected PageInfo PageInfo { get; set; }

        /// <summary>
        /// プリントページコレクション
        /// </summary>
        public ObservableCollection<PrintPage> PrintPageCollection
        {
            get
            {
                // This is null until PageInfo is set, and the collection getters below then return
                // empty results.
                return PageInfo?.PrintPageCollection;
            }
        }

        /// <summary>
        /// 物理ページコレクション
        /// </summary>
        public ObservableCollection<PhysicalPage> GetPhysicalPageCollection()
        {
            // Concatenates the physical pages of every print page, in order, into a fresh
            // collection. Adding to or removing from the result does not change any print page.
            var pageCollection = new ObservableCollection<PhysicalPage>();

            if (PrintPageCollection != null && PrintPageCollection.Count > 0)
            {
                PrintPageCollection
                    .Where(i => i?.PhysicalPageCollection != null)
                    .Select(i => i.PhysicalPageCollection)
                    .Aggregate(pageCollection, (coll, i) =>
                    {
                        i?.ToList()
                            .ForEach(j => coll.Add(j));
                        return coll;
                    });
            }

            return pageCollection;
        }

        /// <summary>
        /// 物理ページコレクション
        /// </summary>
        public ObservableCollection<PhysicalPage> PhysicalPageCollection
        {
            get
            {
                return GetPhysicalPageCollection();
            }
        }

        /// <summary>
        /// 論理ページコレクション
        /// </summary>
        private ObservableCollection<LogicalPage> GetLogicalPageCollection()
        {
            // Collects every LogicalPage element of every physical page, in page order, and skips
            // any other element types.
            var pageCollection = new ObservableCollection<LogicalPage>();

            PhysicalPageCollection
                .Where(i => i?.PageElementCollection != null)
                .Select(i => i.PageElementCollection)
                .Aggregate(pageCollection, (coll, i) =>
                {
                    i.ToList()
                        .ForEach(j =>
                        {
                            if (j is LogicalPage)
                            {
                                var page = (LogicalPage)j;
                                coll.Add(page);
                            }
                        });
                    return coll;
                });

            return pageCollection;
        }

        /// <summary>
        /// Rebuilt on each read, so repeated reads inside a loop rescan all pages.
        /// </summary>
        public ObservableCollection<LogicalPage> LogicalPageCollection
        {
            get
            {
                return GetLogicalPageCollection();
            }
        }

        /// <summary>
        /// 編集対象オブジェクトがどの論理ページに所属しているかを調べます。
        /// けっこうな数のCommandで使用している処理のため、Commandクラスの派生クラスに切り分けておく。
        /// </summary>
        /// <param name="imageInfo">編集対象</param>
        /// <returns></returns>
        protected LogicalPage GetLogicalPage(ImageInfo imageInfo)
        {
            // Returns the first logical page whose objects contain the image, or null when no page
            // holds it.
            return LogicalPageCollection
                .Where(lp => lp.ObjectCollection.Contains(imageInfo))
                .FirstOrDefault();
        }
    }
}
