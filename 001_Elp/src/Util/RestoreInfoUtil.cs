/*
 * Copies the first page of a page collection by round-tripping it through its restore info.
 * CloneRestorePrintPage takes the page's RestoreInfo and lets CloneRestoreInfoChildCollection
 * replace every nested collection of restorable children with newly restored objects. It then
 * builds a new PrintPage from the result and copies image flags across by position. While the
 * children are replaced, each cloned ImageInfo is linked to the original's image data on the
 * current dispatcher.
 */
using Elp.Config;
using Elp.Pages;
using System.Collections.Generic;

namespace Elp.Util
{
    /// <summary>
    /// 復旧情報に関するユーティリティクラスです。アプリケーション独自の処理も含まれているので注意です。
    /// </summary>
    internal static class RestoreInfoUtil
    {
        /// <summary>
        /// 復旧情報を使って、複製されたPrintPageを提供する。複製時に参照関係が置き換えるための処理も入る。
        /// </summary>
        /// <param name="srcPrintPageCollection">複製元になるPrintPageのコレクション</param>
        /// <returns>復旧情報を使って複製されたPrintPage</returns>
        public static IList<PrintPage> CloneRestorePrintPage(IList<PrintPage> srcPrintPageCollection)
        {
            // 返却用
            IList<PrintPage> printPageCollection = new List<PrintPage>();

            // A null or empty source yields an empty list, never null; otherwise the list holds
            // exactly one page, cloned from index 0, and later pages are not copied.
            if (srcPrintPageCollection != null)
            {
                if (srcPrintPageCollection.Count > 0)
                {
                    // コレクションの1ページ目を複製する
                    PrintPage sourcepage = srcPrintPageCollection[0];

                    // 複製元から復旧情報を作成
                    RestoreInfo restoreInfo = sourcepage.GetRestoreInfo();

                    // 復旧情報内の子要素の複製など
                    CloneRestoreInfoChildCollection(ref restoreInfo);

                    // The page is built after the child pass, so its children are the freshly
                    // restored objects rather than references shared with sourcepage.
                    PrintPage targetpage = new PrintPage(restoreInfo);

                    // The loops walk the clone and the source with the same i, j and k, so they
                    // rely on the clone keeping the source's physical pages, elements and objects
                    // in the same order and count; every page element is expected to be a
                    // LogicalPage.
                    for (int i = 0; i < targetpage.PhysicalPageCollection.Count; i++)
                    {
                        for (int j = 0; j < targetpage.PhysicalPageCollection[i].PageElementCollection.Count; j++)
                        {
                            LogicalPage tgtlogpage = targetpage.PhysicalPageCollection[i].PageElementCollection[j] as LogicalPage;

                            for (int k = 0; k < tgtlogpage.ObjectCollection.Count; k++)
                            {
                                ImageInfo tgtimginfo = tgtlogpage.ObjectCollection[k] as ImageInfo;

                                if (tgtimginfo != null)
                                {
                                    LogicalPage srclogpage = sourcepage.PhysicalPageCollection[i].PageElementCollection[j] as LogicalPage;
                                    ImageInfo srcimginfo = srclogpage.ObjectCollection[k] as ImageInfo;

                                    if (srcimginfo != null)
                                    {
                                        // The IsPart and IsTemp flags are copied from the source
                                        // image at the same position onto the cloned image.
                                        tgtimginfo.IsPart = srcimginfo.IsPart;
                                        tgtimginfo.IsTemp = srcimginfo.IsTemp;
                                    }
                                }
                            }
                        }
                    }

                    printPageCollection.Add(targetpage);
                }
            }

            return printPageCollection;
        }

        /// <summary>
        /// 復旧情報内の子要素も復旧情報だったら新規に複製し置き換える。再帰的に処理を行うので子要素の子要素も処理される。
        /// </summary>
        /// <param name="restoreInfo">処理を行う復旧情報</param>
        private static void CloneRestoreInfoChildCollection(ref RestoreInfo restoreInfo)
        {
            foreach (var keyValue in restoreInfo.GetValuesTable())
            {
                if (keyValue.Value is IEnumerable<IRestorable>)
                {
                    IEnumerable<IRestorable> ec = keyValue.Value as IEnumerable<IRestorable>;

                    // まず、空のリストを作っておく
                    List<IRestorable> repList = new List<IRestorable>();

                    foreach (IRestorable restorable in ec)
                    {
                        // Clone
                        RestoreInfo childInfo = restorable.GetRestoreInfo();

                        // The recursion runs before RestoreObject, so grandchildren are cloned
                        // first and the whole subtree of restorable children ends up new.
                        CloneRestoreInfoChildCollection(ref childInfo);

                        IRestorable clonedchild = ELEXmlUtil.RestoreObject(childInfo);

                        ImageInfo imginfo = clonedchild as ImageInfo;

                        // 子要素がImageInfoの場合は、画像変数を引き継ぐ
                        if (imginfo != null)
                        {
                            // The original is passed as restorable cast to ImageInfo, and the link
                            // runs through DispatcherUtil.InvokeCurrentDispatcher.
                            DispatcherUtil.InvokeCurrentDispatcher(() => {
                                 imginfo.ConnectImageData(restorable as ImageInfo);
                             });
                        }

                        // Values table entries that are not IEnumerable<IRestorable> are left
                        // alone. After every child is cloned, the key is removed and re-added, so
                        // the entry then holds this List<IRestorable> instead of the original
                        // collection.
                        repList.Add(clonedchild);
                    }

                    // キーを削除し
                    restoreInfo.Remove(keyValue.Key);

                    // 新規でAdd
                    restoreInfo.AddValue(keyValue.Key, repList);
                }
            }
        }
    }
}
