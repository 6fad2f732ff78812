/*
 * Drives the poster mode image selection screen and keeps the chosen thumbnail on the shared
 * PosterCutSheetModel taken from the main model. The constructor clears any earlier choice. On
 * arrival, the saved thumbnail is copied to the page and trimming is switched off. When the page
 * is ready, the first checked thumbnail becomes the selection. When selection is skipped, the
 * first thumbnail of the first selected folder is used instead.
 */
using Elp.Config;
using Elp.OperationModels.CutSheet;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.ModeImageSelectPageViewModels.PageViewModels
{
    /// <summary>
    /// ポスターモードの画像選択画面ビューモデルクラス
    /// </summary>
    public class PosterImageSelectPageViewModel : ImageSelectPageViewModelBase
    {
        #region 定数

        /// <summary>ポスターモードの選択画面のページインデックス</summary>
        private static readonly int POSTER_IMAGE_SELECT_PAGE_INDEX;

        #endregion 定数

        #region メンバ

        /// <summary>ポスターモデル情報</summary>
        private PosterCutSheetModel posterModel;

        #endregion メンバ
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PosterImageSelectPageViewModel(Elp.MainModel model, PageNavigateAreaViewModel pageNavi, StatusBarViewModel statusBarVM)
            : base(model, pageNavi, statusBarVM)
        {
            // The cast throws InvalidCastException if the main model's mode model is not a
            // PosterCutSheetModel.
            this.posterModel = (PosterCutSheetModel)model.ModeModel;
            this.posterModel.SelectedThumbnail = null;
        }

        #endregion コンストラクタ

        #region プロパティ

        public override List<GuideBarItem> GuideBarItemList
        {
            get { return GuideBarDefine.PosterGuide; }
        }

        public override int ImageSelectPageIndex
        {
            // Nothing assigns this static field, so it keeps the int default of 0.
            get { return POSTER_IMAGE_SELECT_PAGE_INDEX; }
        }

        #endregion プロパティ

        #region public関数

        /// <summary>
        /// 画像選択画面表示時イベント
        /// </summary>
        public override void OnNavigatePage()
        {
            // 選択されたサムネイルを退避
            this.SelectedThumbnail = posterModel.SelectedThumbnail;

            posterModel.IsTrimmingMode = false; // トリミングモードは常にoff

            // The thumbnail is copied before the base handler is called, so the page's
            // SelectedThumbnail is already set while that handler runs.
            base.OnNavigatePage();
        }

        /// <summary>
        /// 画像選択画面表示準備完了時イベント
        /// </summary>
        public override void OnPreparationNavigatePage()
        {
            // Picks the first folder that holds any checked thumbnail, and the first checked
            // thumbnail in it is taken below. For example, with folders [A, B] and [C, D checked,
            // E checked], the result is D.
            var img = SelectedFileManageCollection.FirstOrDefault(fm => fm.ThumbnailCollection.Any(thumbnail => thumbnail.IsChecked)); ;

            // Returning here leaves the model's earlier selection in place.
            if (img == null) return;
            if (MainModel == null) return;

            // 選択されたサムネイルを退避
            posterModel.SelectedThumbnail = img.ThumbnailCollection.FirstOrDefault(th => th.IsChecked);
        }

        /// <summary>
        /// デフォルト画像を選択
        /// </summary>
        public override void SkipImageSelectPage()
        {
            // デフォルト画像の取得（選択フォルダ先頭の先頭）
            Thumbnail thumbnail = SelectedFileManageCollection?.FirstOrDefault()?.ThumbnailCollection?.FirstOrDefault();

            // The null-conditional chain yields null when a collection is missing or empty, and in
            // that case the selection stays unchanged.
            if (MainModel == null || posterModel == null || thumbnail == null) return;

            posterModel.SelectedThumbnail = thumbnail;
        }

        #endregion public関数

        #region IDisposable

        /// <summary>
        /// 解放処理
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Disposed) return;

            if (disposing)
            {
                // Only this reference is dropped; the shared model itself is not disposed here.
                this.posterModel = null;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable
    }
}
