/*
 * Base for the screens in the sequence. Each one holds its neighbouring view models, which are
 * fixed when it is constructed, and its neighbouring page types, which are linked afterwards
 * through SetNextPrevPageType. Subclasses decide only which navigation buttons are visible.
 * Because a page type cannot refer to one that does not exist yet, all page types have to be
 * created before they are linked.
 */
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using System.Windows;
using EasyLayoutPrint.Properties;

namespace EasyLayoutPrint.ViewModels.PageType
{
    /// <summary>
    /// レイアウト出力画面制御インターフェース
    /// </summary>
    public abstract class PageTypeBase : IPageType
    {
        // フィールド
        private ViewModelBase nextVM;
        /// <summary>
        /// The view models are set once in the constructor, while nextPage and prevPage stay null
        /// until SetNextPrevPageType is called.
        /// </summary>
        private ViewModelBase prevVM;
        private IPageType nextPage;
        private IPageType prevPage;
        #region 抽象メソッド
        /// <summary>
        /// 次ページ項目の表示、非表示を取得
        /// </summary>
        /// <returns>visible:表示、collapsed:非表示</returns>
        public abstract Visibility GetNextBtnVisibility();

        /// <summary>
        /// 前ページ項目の表示、非表示を取得
        /// </summary>
        /// <returns>visible:表示、collapsed:非表示</returns>
        public abstract Visibility GetPrevBtnVisibility();

        /// <summary>
        /// 印刷ページ項目の表示、非表示を取得
        /// </summary>
        /// <returns>visible:表示、collapsed:非表示</returns>
        public abstract Visibility GetPrintBtnVisibility();

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="next">次ページのViewModel</param>
        /// <param name="prev">前ページのViewModel</param>
        public PageTypeBase(ViewModelBase next, ViewModelBase prev)
        {
            // Either neighbour can be null, for example at the first or last screen. The getters
            // then return null.
            this.nextVM = next;
            this.prevVM = prev;
        }

        /// <summary>
        /// 次ページのViewModelを返す
        /// </summary>
        /// <returns>次ページの画面情報</returns>
        public ViewModelBase GetNextPageVM()
        {
            return this.nextVM;
        }

        /// <summary>
        /// 前ページのViewModelを返す
        /// </summary>
        /// <returns>前ページの画面情報</returns>
        public ViewModelBase GetPrevPageVM()
        {
            return this.prevVM;
        }

        // 次画面、前画面の画面タイプを設定
        public void SetNextPrevPageType(IPageType next, IPageType prev)
        {
            // Calling this again replaces both links; passing null for one of them clears it.
            this.nextPage = next;
            this.prevPage = prev;
        }

        /// <summary>
        /// 次画面の画面タイプを取得
        /// </summary>
        /// <returns>次画面の画面タイプ</returns>
        public IPageType GetNextPage()
        {
            // Returns null if SetNextPrevPageType has not been called yet.
            return this.nextPage;
        }

        /// <summary>
        /// 前画面の画面タイプを取得
        /// </summary>
        /// <returns>前画面の画面タイプ</returns>
        public IPageType GetPrevPage()
        {
            return this.prevPage;
        }
    }
}
