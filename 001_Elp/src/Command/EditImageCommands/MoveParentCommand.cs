/*
 * Moves a logical page between physical pages, or an image between the logical pages of two
 * physical pages, and reverses the move on undo. Mode flags let one command run only the removal
 * half, only the insertion half, or both, and undo runs the halves in reverse order. For images,
 * DoDetail first pads the page list with empty pages up to the destination and afterwards trims
 * empty pages that sit before the last one. UndoDetail instead restores the page count stored in
 * the container and renumbers page z-order. Every branch sets PageInfo from the snapshot and works
 * only on the first print page.
 */
using Elp.Defines;
using Elp.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    public class MoveParentCommand : OperationCommandBase
    {
        /// <summary>
        /// DISCONNECT removes the target from the source, CONNECT inserts it at the destination,
        /// and ALL does both.
        /// </summary>
        [Flags]
        public enum Mode { DISCONNECT = (1 << 0), CONNECT = (1 << 1), ALL = DISCONNECT | CONNECT }
        private Mode mode;

        public MoveParentCommand(EditSnapShot snapShot, Mode mode = Mode.ALL) : base(snapShot)
        {
            this.mode = mode;
        }

        public MoveParentCommand(IEnumerable<EditSnapShot> snapShotList, Mode mode = Mode.ALL) : base(snapShotList)
        {
            this.mode = mode;
        }


        /// <summary>
        /// Copied from the container after an image move in DoDetail; logical page moves and
        /// UndoDetail leave it unchanged.
        /// </summary>
        public bool IsUserObjectChanged
        {
            get;
            set;
        }

        override protected void DoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;
            if (edit?.Target == null || snapShot.DoParam == null)
            {
                return;
            }

            if (edit.Target is LogicalPage)
            {
                PageInfo = (PageInfo)snapShot.DoParam;
                ObservableCollection<PhysicalPage> physicalPageCollection = PrintPageCollection[0].PhysicalPageCollection;

                LogicalPage target = (LogicalPage)edit.Target;

                if (mode.HasFlag(Mode.DISCONNECT))
                {
                    PhysicalPage disconnectPage = null;
                    int srcpageNum = edit.SrcPage;
                    if (srcpageNum != -1 && physicalPageCollection.Count > srcpageNum)
                    {
                        disconnectPage = physicalPageCollection[srcpageNum];
                    }
                    if (disconnectPage != null)
                    {
                        // The target is re-read from the source page at SrcIndexofLP and written
                        // back into the container, so the later steps and undo work on the
                        // instance that was actually attached there.
                        edit.Target = (LogicalPage)disconnectPage.PageElementCollection[edit.SrcIndexofLP];
                        target = (LogicalPage)edit.Target;

                        // The object list is captured before the physical page's Remove and
                        // appended to the target afterwards, so the target carries those objects
                        // into the insertion step.
                        var removelist = new List<PageElement>();
                        removelist.AddRange(target.ObjectCollection);
                        disconnectPage.Remove(target);

                        removelist.ForEach(obj => { target.ObjectCollection.Add(obj); });
                    }
                }

                if (mode.HasFlag(Mode.CONNECT))
                {
                    PhysicalPage connectPage = null;
                    int dstpageNum = edit.DstPage;
                    if (dstpageNum != -1 && physicalPageCollection.Count > dstpageNum)
                    {
                        connectPage = physicalPageCollection[dstpageNum];
                    }
                    // A missing destination page, an index of -1 or a negative DstObjectNum skips
                    // the insertion.
                    if (connectPage != null && edit.DstObjectNum >= 0)
                    {
                        connectPage.InsertAt(target, edit.DstObjectNum);
                    }
                }

            }
            else if (edit.Target is ImageInfo)
            {
                PageInfo = (PageInfo)snapShot.DoParam;
                ObservableCollection<PhysicalPage> physicalPageCollection = PrintPageCollection[0].PhysicalPageCollection;

                // Pads the list until its last index is beyond DstPage. With 3 pages and a DstPage
                // of 3, the loop runs for 2 and 3, adds two pages and leaves 5; with enough pages
                // already, nothing is added.
                for (int pageIndex = physicalPageCollection.Count - 1; pageIndex < edit.DstPage + 1; pageIndex++)
                {
                    AddEmptyPhysicalPage(edit.PrinterMargin);
                }


                ImageInfo target = (ImageInfo)edit.Target;

                if (mode.HasFlag(Mode.DISCONNECT))
                {
                    LogicalPage logicalPage = null;
                    int srcpageNum = edit.SrcPage;
                    if (srcpageNum != -1 && physicalPageCollection.Count > srcpageNum)
                    {
                        // The image is removed from the first element of the source page, which
                        // must be a logical page for the removal to happen.
                        logicalPage = physicalPageCollection[srcpageNum].PageElementCollection[0] as LogicalPage;
                    }
                    logicalPage?.Remove(target);
                }

                if (mode.HasFlag(Mode.CONNECT))
                {
                    LogicalPage logicalPage = null;
                    int dstpageNum = edit.DstPage;
                    // The destination must come before the last page; the padding above makes this
                    // hold whenever pages could be added, so the final page stays free of images.
                    if (dstpageNum != -1 && (physicalPageCollection.Count - 1) > dstpageNum)
                    {
                        logicalPage = physicalPageCollection[dstpageNum].PageElementCollection[0] as LogicalPage;
                    }
                    logicalPage?.Add(target);
                }

                // Empty pages are trimmed only after the move, so a source page left empty by the
                // move can be removed.
                DeleteEmptyPhysicalPage();
                IsUserObjectChanged = edit.IsUserObjectChanged;
            }
        }

        override protected void UndoDetail(EditSnapShot snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;
            if (edit?.Target == null || snapShot.DoParam == null)
            {
                return;
            }

            if (edit.Target is LogicalPage)
            {
                PageInfo = (PageInfo)snapShot.DoParam;
                ObservableCollection<PhysicalPage> physicalPageCollection = PrintPageCollection[0].PhysicalPageCollection;

                LogicalPage target = (LogicalPage)edit.Target;

                // Undo mirrors Do in reverse: the CONNECT half detaches the target from the
                // destination, then the DISCONNECT half reinserts it on the source at
                // SrcObjectNum.
                if (mode.HasFlag(Mode.CONNECT))
                {
                    PhysicalPage disconnectPage = null;
                    int dstpageNum = edit.DstPage;
                    if (dstpageNum != -1 && physicalPageCollection.Count > dstpageNum)
                    {
                        disconnectPage = physicalPageCollection[dstpageNum];
                    }
                    if (disconnectPage != null)
                    {
                        var removelist = new List<PageElement>();
                        removelist.AddRange(target.ObjectCollection);
                        disconnectPage.Remove(target);

                        removelist.ForEach(obj => { target.ObjectCollection.Add(obj); });
                    }
                }

                if (mode.HasFlag(Mode.DISCONNECT))
                {
                    PhysicalPage connectPage = null;
                    int srcpageNum = edit.SrcPage;
                    if (srcpageNum != -1 && physicalPageCollection.Count > srcpageNum)
                    {
                        connectPage = physicalPageCollection[srcpageNum];
                    }
                    if (connectPage != null && edit.SrcObjectNum >= 0)
                    {
                        connectPage.InsertAt(target, edit.SrcObjectNum);
                    }
                }

            }
            else if (edit.Target is ImageInfo)
            {
                PageInfo = (PageInfo)snapShot.DoParam;
                ObservableCollection<PhysicalPage> physicalPageCollection = PrintPageCollection[0].PhysicalPageCollection;

                // Both paths end with PageCount plus one pages, with the last index equal to
                // PageCount. Removals always take the page before the current last so that the
                // final page survives; for example, 6 pages with a PageCount of 3 removes index 4
                // and then index 3, leaving 4 pages.
                if (physicalPageCollection.Count - 1 < edit.PageCount)
                {
                    for (int pageIndex = physicalPageCollection.Count - 1; pageIndex < edit.PageCount; pageIndex++)
                    {
                        AddEmptyPhysicalPage(edit.PrinterMargin);
                    }
                }
                else
                {
                    for (int pageIndex = physicalPageCollection.Count - 1; pageIndex > edit.PageCount; pageIndex--)
                    {
                        physicalPageCollection.RemoveAt(pageIndex - 1);
                    }
                }

                ImageInfo target = (ImageInfo)edit.Target;

                if (mode.HasFlag(Mode.CONNECT))
                {
                    LogicalPage logicalPage = null;
                    int dstpageNum = edit.DstPage;
                    if (dstpageNum != -1 && physicalPageCollection.Count > dstpageNum)
                    {
                        logicalPage = physicalPageCollection[dstpageNum].PageElementCollection[0] as LogicalPage;
                    }
                    logicalPage?.Remove(target);
                }

                if (mode.HasFlag(Mode.DISCONNECT))
                {
                    LogicalPage logicalPage = null;
                    int srcpageNum = edit.SrcPage;
                    // As in DoDetail, the image is re-added only to a page that comes before the
                    // last one.
                    if (srcpageNum != -1 && (physicalPageCollection.Count - 1) > srcpageNum)
                    {
                        logicalPage = physicalPageCollection[srcpageNum].PageElementCollection[0] as LogicalPage;
                    }
                    // The stored stacking index is restored before the image is re-added, and the
                    // page's other images are not renumbered here.
                    target.ZOrderIndex = edit.ZOrderIndex;

                    logicalPage?.Add(target);
                }
                // Pages were added or removed above, so page z-order is renumbered to follow list
                // position.
                SetPhysicalPageZOrderIndex();
            }
        }

        /// <summary>
        /// ページの数を実情に合わせる(余剰ページの削除)
        /// </summary>
        public void DeleteEmptyPhysicalPage()
        {
            IEnumerable<PrintPage> printPageCollection = PrintPageCollection.Where(i => i?.PhysicalPageCollection != null);
            ObservableCollection<PhysicalPage> physicalPageCollection = PrintPageCollection[0].PhysicalPageCollection;
            // Walks from the page before the last down to index 1, so the first and last pages are
            // never removed. The walk stops at the first page that holds objects. For example,
            // with pages 0 to 4 where 2 and 3 are empty and 1 holds an image, pages 3 and 2 are
            // removed, leaving 3 pages.
            for (int pageIndex = physicalPageCollection.Count - 2; pageIndex > 0; pageIndex--)
            {
                PhysicalPage physicalPage = physicalPageCollection.ElementAt(pageIndex);
                LogicalPage logicalPage = physicalPage.PageElementCollection.First() as LogicalPage;
                if (logicalPage.ObjectCollection.Count != 0)
                {
                    break;
                }

                // The page is removed from every print page that lists it, not only from the
                // first.
                foreach (PrintPage printPage in printPageCollection)
                {
                    printPage.PhysicalPageCollection.Remove(physicalPage);
                }
            }
            SetPhysicalPageZOrderIndex();
        }

        /// <summary>
        /// Builds the new page the same way as the free-layout command does, but counts and inserts
        /// within the first print page only, before its last page.
        /// </summary>
        public PhysicalPage AddEmptyPhysicalPage(Thickness printerMargin)
        {
            PhysicalPage srcPage = PrintPageCollection[0].PhysicalPageCollection.FirstOrDefault();
            PageElement srcLogicalPage = srcPage?.PageElementCollection.Where(pe => pe is LogicalPage)
                .FirstOrDefault();
            int pageNum = PrintPageCollection[0].PhysicalPageCollection.Count - 1; // 物理ページ数−1は、現在の最終ページ番号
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

                // The insert index is the old last index, so with 3 pages the new page lands at 2
                // and the former last page moves to 3.
                PrintPageCollection?.FirstOrDefault()?.PhysicalPageCollection?.Insert(pageNum, addPage);
                SetPhysicalPageZOrderIndex();
            }


            return addPage;
        }

        /// <summary>
        /// Gives a descending z-order over the first print page's pages, so with 4 pages the values
        /// are 4, 3, 2 and 1.
        /// </summary>
        private void SetPhysicalPageZOrderIndex()
        {
            ObservableCollection<PhysicalPage> physicalPageCollection = PrintPageCollection[0].PhysicalPageCollection;
            int pageNum = physicalPageCollection.Count;
            for (int i = 0; i < physicalPageCollection.Count; i++)
            {
                physicalPageCollection[i].ZOrderIndex = pageNum - i;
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
                // This is null until a DoDetail or UndoDetail branch sets PageInfo from its
                // snapshot.
                return PageInfo?.PrintPageCollection;
            }
        }

    }
}
