/*
 * Changes how many tiles a poster is split into, as an undoable step. Do and Undo both pass the
 * page info to SplitPage with a wanted tile count and a current one, each rows times columns. Do
 * moves to the destination counts and Undo back to the source counts. SplitPage deletes every
 * physical page but the first, disposing their logical pages and objects, then builds fresh blank
 * pages up to the wanted count and renumbers their Z order. Undo also restores the poster image's
 * scale, position and size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// ページ分割数の変更コマンド
    /// </summary>
    public class SplitCountChangeCommand : OperationCommandBase
    {
        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShot"></param>
        public SplitCountChangeCommand(EditSnapShot snapShot) : base(snapShot) { }

        /// <summary>
        /// Margin of the current split. SplitPage copies it from the edit container at its start,
        /// and CreatePhysicalPage gives it to each new physical page, so new pages use the margin
        /// of the most recent split.
        /// </summary>
        private Thickness PrinterMargin;

        /// <summary>
        /// 変更前の分割数（行）
        /// </summary>
        public int SrcSplitRowCount { get; private set; }

        /// <summary>
        /// 変更前の分割数（列）
        /// </summary>
        public int SrcSplitColumnCount { get; private set; }

        /// <summary>
        /// 変更後の分割数（行）
        /// </summary>
        public int DstSplitRowCount { get; private set; }

        /// <summary>
        /// 変更後の分割数（列）
        /// </summary>
        public int DstSplitColumnCount { get; private set; }

        /// <summary>
        /// Do実処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer as PosterEditInfoContainer;

            if (doParam == null || editinfo == null)
            {
                return;
            }

            // Going from 2 by 2 to 3 by 2 tiles gives nextPageCount 6 and curPageCount 4, and the
            // split leaves 6 physical pages.
            var nextPageCount = editinfo.DstSplitRowCount * editinfo.DstSplitColumnCount;
            var curPageCount = editinfo.SrcSplitRowCount * editinfo.SrcSplitColumnCount;

            var pageInfo = (PageInfo)doParam;
            SplitPage(pageInfo, editinfo, nextPageCount, curPageCount);

            // These counts are stored after the split, so the properties show the counts last
            // applied by Do.
            DstSplitRowCount = editinfo.DstSplitRowCount;
            DstSplitColumnCount = editinfo.DstSplitColumnCount;
        }

        /// <summary>
        /// Undo実処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer as PosterEditInfoContainer;

            if (doParam == null || editinfo == null)
            {
                return;
            }

            var nextPageCount = editinfo.SrcSplitRowCount * editinfo.SrcSplitColumnCount;
            var curPageCount = editinfo.DstSplitRowCount * editinfo.DstSplitColumnCount;

            var pageInfo = (PageInfo)doParam;
            SplitPage(pageInfo, editinfo, nextPageCount, curPageCount);

            SrcSplitRowCount = editinfo.SrcSplitRowCount;
            SrcSplitColumnCount = editinfo.SrcSplitColumnCount;
            // The first edit object is taken as the image. Its scale is set back to SrcScale, its
            // content is reloaded and its base is fitted. The saved position and size are set only
            // after the fit, so they are the values that remain.
            var imageInfo = editinfo.EditObjectCollention[0];
            imageInfo.ScaleRate = editinfo.SrcScale;
            imageInfo.LoadContent(false, true, 0);
            this.ImageBaseFitToImage(imageInfo, null);
            imageInfo.Top = editinfo.SrcPos.Y;
            imageInfo.Left = editinfo.SrcPos.X;
            imageInfo.Height = editinfo.SrcObjectHeight;
            imageInfo.Width = editinfo.SrcObjectWidth;

        }

        /// <summary>
        /// ページを分割する
        /// </summary>
        protected void SplitPage(PageInfo pageInfo, PosterEditInfoContainer edit, int nextPageCount, int curPageCount)
        {
            var physicalPageCollection = pageInfo.PrintPageCollection[0].PhysicalPageCollection;

            PrinterMargin = edit.PrinterMargin;

            // 現在の向きで取得
            var pageOrientation = 0;
            // pageOrientation is 1 when SrcOrientation equals
            // CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P and 0 otherwise. It is read from
            // SrcOrientation in both Do and Undo.
            if (edit.SrcOrientation.Equals(Defines.CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                pageOrientation = 1;

            // 現在のページ以外を削除
            RemovePhysicalPages(physicalPageCollection, 1);
            
            // At this point only the first physical page remains, with its content untouched, and
            // every other tile is rebuilt from scratch. With no pages at all, nothing was removed.
            var printOrgWidth = edit.PaperWidth;
            var printOrgHeigh = edit.PaperLength;
            
            // The loop starts at 1 because the kept first page counts as a tile: nextPageCount 6
            // adds five pages, and nextPageCount 1 adds none.
            for (var ind = 1; ind < nextPageCount; ind++)
            {
                PhysicalPage physicalPage = null;
                LogicalPage logicalPage = null;

                if (edit.SrcIsBorderless)
                {
                    // 縁無し
                    physicalPage = CreatePhysicalPage(printOrgWidth, printOrgHeigh, pageOrientation);
                    logicalPage = new LogicalPage()
                    {
                        Left = 0.0,
                        Top = 0.0,
                        OrgWidth = physicalPage.OrgWidth,
                        OrgHeight = physicalPage.OrgHeight,
                    };
                }
                else
                {
                    // 余白あり
                    physicalPage = CreatePhysicalPage(printOrgWidth, printOrgHeigh, pageOrientation);
                    // With margins, the logical page starts at the margin's left and top, and its
                    // size is reduced by PrinterMargin.SumHorizontalThickness() in width and
                    // SumVerticalThickness() in height.
                    logicalPage = new LogicalPage()
                    {
                        Left = (Double)PrinterMargin.Left,
                        Top = (Double)PrinterMargin.Top,
                        OrgWidth = printOrgWidth - PrinterMargin.SumHorizontalThickness(),
                        OrgHeight = physicalPage.OrgHeight - PrinterMargin.SumVerticalThickness(),
                    };
                }

                // 縦向きの場合は、orgWidthとorgHeightを逆転
                if (pageOrientation == 0)
                {
                    // With orientation 0, both the logical and the physical sizes are swapped
                    // after creation. Paper 210 wide and 297 long becomes a page 297 wide and 210
                    // high.
                    var tmp = logicalPage.OrgHeight;
                    logicalPage.OrgHeight = logicalPage.OrgWidth;
                    logicalPage.OrgWidth = tmp;

                    tmp = physicalPage.OrgHeight;
                    physicalPage.OrgHeight = physicalPage.OrgWidth;
                    physicalPage.OrgWidth = tmp;
                }

                physicalPage.Add(logicalPage);
                physicalPageCollection.Add(physicalPage);
            }

            // Z order counts down from the first page: with 6 pages the values are 6, 5, 4, 3, 2,
            // 1, so page 0 gets the highest.
            for (var ind = 0; ind < nextPageCount; ind++)
            {
                physicalPageCollection[ind].ZOrderIndex = nextPageCount - ind;
            }
        }

        /// <summary>
        /// 物理ページ削除
        /// </summary>
        private void RemovePhysicalPages(IList<PhysicalPage> physicalPages, int lastCount)
        {
            // Pages are taken from the end until lastCount remain, and each is removed from the
            // list before Dispose. The loop stops only on an exact match, so lastCount must be at
            // most the current count.
            if (physicalPages == null || physicalPages.Count == 0)
            {
                return;
            }

            while (physicalPages.Count != lastCount)
            {
                var lastPhysicalPage = physicalPages[physicalPages.Count - 1];
                // Each page's logical pages and their objects are emptied and disposed before the
                // page itself.
                RemoveLogicalPages(lastPhysicalPage.PageElementCollection, 0);
                physicalPages.RemoveAt(physicalPages.Count - 1);
                lastPhysicalPage.Dispose();
            }
        }

        /// <summary>
        /// 論理ページ削除
        /// </summary>
        private void RemoveLogicalPages(IList<PageElement> logicalPages, int lastCount)
        {
            if (logicalPages == null || logicalPages.Count == 0)
            {
                return;
            }

            while (logicalPages.Count != lastCount)
            {
                // For an element that is not a LogicalPage, the null-conditional passes null to
                // RemoveObjectCollection, which then returns at once.
                var lastElement = logicalPages[logicalPages.Count - 1];
                var lastLogicalPage = lastElement as LogicalPage;
                RemoveObjectCollection(lastLogicalPage?.ObjectCollection, 0);
                logicalPages.RemoveAt(logicalPages.Count - 1);
                lastElement.Dispose();
            }
        }

        /// <summary>
        /// オブジェクト削除
        /// </summary>
        private void RemoveObjectCollection(IList<PageElement> objectCollection, int lastCount)
        {
            if (objectCollection == null || objectCollection.Count == 0)
            {
                return;
            }

            while (objectCollection.Count != lastCount)
            {
                var lastObj = objectCollection[objectCollection.Count - 1];
                objectCollection.RemoveAt(objectCollection.Count - 1);
                lastObj.Dispose();
            }
        }

        /// <summary>
        /// 物理レイアウトオブジェクト 作成
        /// </summary>
        /// <returns></returns>
        protected PhysicalPage CreatePhysicalPage(double width, double height, int pageOrientation)
        {
            // InitClip runs after the sizes and orientation are set. The margin comes from the
            // PrinterMargin field, so this call must come after SplitPage has assigned it.
            var physicalPage = new PhysicalPage()
            {
                OrgHeight = height,
                OrgWidth = width,
                PageOrientation = pageOrientation,
            };
            physicalPage.InitClip();
            physicalPage.Margin = PrinterMargin;
            return physicalPage;
        }
    }

}
