/*
 * Changes an image's stacking index on its logical page by swapping it with whichever objects hold
 * the wanted index, and swaps back on undo. Both directions pick the image from the edit container
 * and find its logical page from the page info in the do parameter. Each gives the objects at the
 * wanted index the image's current index, and only then gives the image the wanted index.
 */
using Elp.Command.PageCollectionInfo;
using Elp.Pages;
using System.Collections.Generic;
using System.Linq;

namespace Elp.Command.EditImageCommands
{
    public class ZOrderCommand : OperationCommandBase
    {
        /// <summary>
        /// コンストラクタ。引数で情報が取得できたので実装。（２）
        /// </summary>
        /// <param name="snapShotList">編集情報</param>
        public ZOrderCommand(IEnumerable<EditSnapShot> snapShotList) : base(snapShotList) { }

        protected override void DoDetail(EditSnapShot snapShot)
        {
            //コマンド情報から、PageInfoを取得
            object param = snapShot.DoParam;

            //コマンド情報から、EditInfoContainerを取得
            EditInfoContainer edit = snapShot.EditContainer;

            //画像加工情報を取得
            ImageInfo image = null;

            if (edit.EditObjectCollention != null)
            {
                image = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                image = (ImageInfo)edit.Target;
            }
            PageCollectionInfo.PageCollectionInfo getInfo = new PageCollectionInfo.PageCollectionInfo();
            getInfo.PageInfo = param as PageInfo;
            edit.OwnerLogicalPage = getInfo.GetLogicalPageFromImageInfo(image);
            // When no logical page is found, only the image's own index is changed.
            if (edit.OwnerLogicalPage != null)
            {
                // The matches are listed before any index changes. The lambda reads
                // image.ZOrderIndex before the image's own index is overwritten below, and that
                // order makes this a swap. Example: with the image at 2 and AfterZOrderIndex 5,
                // the object at 5 becomes 2 and the image becomes 5. Objects at 3 and 4 are
                // untouched.
                edit.OwnerLogicalPage.ObjectCollection
                    .Select(page => page as ImageInfo)
                    .Where(obj => obj.ZOrderIndex == edit.AfterZOrderIndex)
                    .ToList()
                    .ForEach(obj =>
                    {
                        obj.ZOrderIndex = image.ZOrderIndex;
                    });
            }
            image.ZOrderIndex = edit.AfterZOrderIndex;
        }

        protected override void UndoDetail(EditSnapShot snapShot)
        {
            //コマンド情報から、PageInfoを取得
            object param = snapShot.DoParam;

            //コマンド情報から、EditInfoContainerを取得
            EditInfoContainer edit = snapShot.EditContainer;

            //画像加工情報を取得
            ImageInfo image = null;

            if (edit.EditObjectCollention != null)
            {
                image = edit.EditObjectCollention[edit.EditObjectIndex];
            }
            else if (edit.Target != null)
            {
                image = (ImageInfo)edit.Target;
            }

            PageCollectionInfo.PageCollectionInfo getInfo = new PageCollectionInfo.PageCollectionInfo();
            getInfo.PageInfo = param as PageInfo;
            edit.OwnerLogicalPage = getInfo.GetLogicalPageFromImageInfo(image);

            if (edit.OwnerLogicalPage != null)
            {
                // Reverses the swap using the saved index. Continuing the example, the object now
                // at 2 returns to 5 and the image returns to 2. This restores the old order only
                // if no other index moved in between.
                edit.OwnerLogicalPage.ObjectCollection
                    .Select(page => page as ImageInfo)
                    .Where(obj => obj.ZOrderIndex == edit.ZOrderIndex)
                    .ToList()
                    .ForEach(obj =>
                    {
                        obj.ZOrderIndex = image.ZOrderIndex;
                    });
            }
            image.ZOrderIndex = edit.ZOrderIndex;
        }

    }
}
