/*
 * Pastes either a whole physical page into a print page or an image onto a logical page, and
 * removes it again on Undo. The kind of paste is chosen from the type of DoParam together with the
 * type of the container's Target; any other pairing does nothing. The firstDo flag is shared by
 * all snapshots of one command, so the selection is cleared once per Do pass and then filled with
 * each pasted image in turn. Image Undo sets the flag back, so a later Do clears the selection
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Elp.Command.PageCollectionInfo;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// 貼り付けコマンドの実装
    /// </summary>
    public class PasteCommand : OperationCommandBase
    {
        /// <summary>
        /// Stays true until the first image snapshot of a Do pass has cleared the selection; every
        /// image Undo sets it back to true.
        /// </summary>
        public bool firstDo = true;

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShot"></param>
        public PasteCommand(EditSnapShot snapShot): base(snapShot){}

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="snapShotList"></param>
        public PasteCommand(IEnumerable<EditSnapShot> snapShotList): base(snapShotList){}

        /// <summary>
        /// Do実処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer;

            if (doParam == null || editinfo == null)
            {
                return;
            }

            var target = editinfo.Target;

            if (doParam is PrintPage && target is PhysicalPage)
            {
                var printpage = (PrintPage)doParam;
                PhysicalPage physicalPage;

                // An Index of -1 appends the target object itself and records where it landed in
                // IndexofPP. Any other Index inserts a copy built from the target at that
                // position, which moves every later page up by one. In both cases Undo removes the
                // page at IndexofPP.
                if (editinfo.Index == -1)
                {
                    // 関数の呼び出し側にアイテムのインデックスがないとき
                    physicalPage = (PhysicalPage)editinfo.Target;
                    printpage.PhysicalPageCollection.Add(physicalPage);
                    editinfo.IndexofPP = printpage.PhysicalPageCollection.IndexOf(physicalPage);
                }
                else
                {
                    // 関数の呼び出し側にアイテムのインデックスがあるとき
                    var tmp = new PhysicalPage((PhysicalPage)editinfo.Target);
                    printpage.PhysicalPageCollection.Insert(editinfo.Index, tmp);
                    editinfo.IndexofPP = editinfo.Index;
                }
            }
            else if (doParam is PageInfo && target is ImageInfo)    // PageInfo と ImageInfo
            {
                // The image always goes onto the first element of the physical page at IndexofPP,
                // read through a PageCollectionInfo built over the page info.
                var collectionInfo = new PageCollectionInfo.PageCollectionInfo();
                collectionInfo.PageInfo = doParam as PageInfo;
                var imageInfo = (ImageInfo)editinfo.Target;
                var lp = collectionInfo.PhysicalPageCollection[editinfo.IndexofPP].PageElementCollection[0] as LogicalPage;

                if (firstDo == true)
                {
                    collectionInfo.PageInfo.SelectedImageInfoCollection.Clear();
                    firstDo = false;
                }

                // If that first element is not a LogicalPage, the image is neither placed nor
                // selected, even though the selection may already have been cleared.
                if (lp != null)
                {
                    imageInfo.Left = editinfo.DstPos.X;
                    imageInfo.Top = editinfo.DstPos.Y;
                    imageInfo.ZOrderIndex = editinfo.ZOrderIndex;
                    lp.ObjectCollection.Add(imageInfo);

                    collectionInfo.PageInfo.SelectedImageInfoCollection.Add(imageInfo);
                } 
            }
        }
        

        /// <summary>
        /// Undo実処理
        /// </summary>
        /// <param name="snapShot"></param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            var doParam = snapShot.DoParam;
            var editinfo = snapShot.EditContainer;

            if (doParam == null || editinfo == null)
            {
                return;
            }

            var target = editinfo.Target;

            // Removal uses the index saved by Do, so Do must have run on this snapshot first. An
            // empty collection is left unchanged.
            if (doParam is PrintPage && target is PhysicalPage)
            {
                var printPage = (PrintPage)doParam;
                if (!printPage.PhysicalPageCollection.Count.Equals(0))
                {
                    printPage.PhysicalPageCollection.RemoveAt(editinfo.IndexofPP);
                }
            }
            else if (doParam is PageInfo && target is ImageInfo)
            {
                var collectionInfo = new PageCollectionInfo.PageCollectionInfo();
                collectionInfo.PageInfo = doParam as PageInfo;
                var imageInfo = (ImageInfo)editinfo.Target;
                var lp = collectionInfo.PhysicalPageCollection[editinfo.IndexofPP].PageElementCollection[0] as LogicalPage;
                
                if (lp != null)
                {
                    lp.ObjectCollection.Remove(imageInfo);
                }
                // Resetting the flag lets the next Do clear the selection before it adds the
                // images again.
                firstDo = true;
            }
            
        }
    }

}
