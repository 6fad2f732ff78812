/*
 * Builds the page sequence for poster printing. It creates page types for the top, image-select,
 * layout-select, edit and print-setting screens, links each one to its next and previous page with
 * SetNextPrevPageType, and picks the page the wizard opens on. The chain depends on two inputs
 * read once in the constructor: whether the job is one file of one page, and the transition mode.
 * Afterwards it fills VMDictionary, which pairs each poster view model type with the view type
 * that displays it.
 */
using Elp.Defines;
using System.Collections.Generic;
using System.Linq;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;
using EasyLayoutPrint.ViewModels.ModeImageSelectPageViewModels.PageViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeLayoutSelectPageViewModels;
using EasyLayoutPrint.ViewModels.PageType;
using EasyLayoutPrint.Views.Controls.ImageSelectPage;
using EasyLayoutPrint.Views.Controls.LayoutSelectPage;
using EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet;
using EasyLayoutPrint.Views.Controls.TopPage;
using EasyLayoutPrint.Views.Controls.PrintSettingPage.PrintPages;
using EasyLayoutPrint.ViewModels.PageViewModels.ModePrintSettingPageViewModel;

namespace EasyLayoutPrint.ViewModels.ModeType
{
    public class PosterModeType : ModeTypeBase
    {
        /// <summary>
        /// Together with SkippablePageCount this defines the single-page case: exactly one selected
        /// file whose page count is one. Any other selection, such as one file of three pages or
        /// two files of one page each, takes the multi-page branch.
        /// </summary>
        private const int SkippableJobCount = 1;
        private const int SkippablePageCount = 1;

        public PosterModeType(ViewModelBase top,
            ViewModelBase image, ViewModelBase layout, ViewModelBase edit, ViewModelBase print,
            TransitionMode transitionMode)
        {
            #region  ページの初期設定
            IPageType topPage = null;
            IPageType imageSelectPage = null;
            IPageType layoutSelectPage = null;
            IPageType editPage = null;
            IPageType printPage = null;

            // The print-setting page ends every chain, so it is built before the branches and
            // linked back to editPage after them.
            printPage = new PrintSettingPageType(null, edit);

            // These are direct casts, so the image and layout arguments must be the poster view
            // models; otherwise an InvalidCastException is thrown before any page is linked.
            PosterImageSelectPageViewModel pageImageSelect = (PosterImageSelectPageViewModel)image;
            PosterLayoutSelectPageViewModel pageLayutSelect = (PosterLayoutSelectPageViewModel)layout;

            // ジョブのページ数が1ページの場合は、画像選択ページをスキップする
            if (pageImageSelect.SelectedFileManageCollection.Count() == SkippableJobCount &&
                pageImageSelect.SelectedFileManageCollection.First().PageCount == SkippablePageCount)
            {
                // In the single-page case the layout page is always built and always links back to
                // the top page, so going back from it never passes the image page. In PrintJob
                // mode the top page leads straight to the edit page.
                if (transitionMode == TransitionMode.PrintJob)
                {
                    topPage = new TopPageType(edit, null);
                    layoutSelectPage = new LayoutSelectPageType(edit, top);
                    editPage = new EditPageType(print, layout);

                    topPage.SetNextPrevPageType(editPage, null);
                    layoutSelectPage.SetNextPrevPageType(editPage, topPage);
                    editPage.SetNextPrevPageType(printPage, layoutSelectPage);

                    pageImageSelect.SkipImageSelectPage();
                    pageLayutSelect.SkipLayoutSelectPage();
                }
                else if (transitionMode == TransitionMode.EasyLayout)
                {
                    // In EasyLayout mode the top page leads straight to the print page, and both
                    // skip methods are called.
                    topPage = new TopPageType(print, null);
                    layoutSelectPage = new LayoutSelectPageType(edit, top);
                    editPage = new EditPageType(print, layout);

                    topPage.SetNextPrevPageType(printPage, null);
                    layoutSelectPage.SetNextPrevPageType(editPage, topPage);
                    editPage.SetNextPrevPageType(printPage, layoutSelectPage);

                    pageImageSelect.SkipImageSelectPage();
                    pageLayutSelect.SkipLayoutSelectPage();
                }
                else
                {
                    // Only the image page is marked skipped here, so in the default mode the
                    // layout page follows the top page: top, layout select, edit, print.
                    topPage = new TopPageType(layout, null);
                    layoutSelectPage = new LayoutSelectPageType(edit, top);
                    editPage = new EditPageType(print, layout);

                    topPage.SetNextPrevPageType(layoutSelectPage, null);
                    layoutSelectPage.SetNextPrevPageType(editPage, topPage);
                    editPage.SetNextPrevPageType(printPage, layoutSelectPage);

                    pageImageSelect.SkipImageSelectPage();
                }
            }
            else
            {
                // In the multi-page case the image page sits between the top and layout pages. In
                // PrintJob and EasyLayout mode, however, the top page still links straight on to
                // the edit or print page, and both skip methods are called as in the single-page
                // branch.
                if (transitionMode == TransitionMode.PrintJob)
                {
                    topPage = new TopPageType(edit, null);
                    imageSelectPage = new ImageSelectPageType(layout, top);
                    layoutSelectPage = new LayoutSelectPageType(edit, image);
                    editPage = new EditPageType(print, layout);

                    topPage.SetNextPrevPageType(editPage, null);
                    imageSelectPage.SetNextPrevPageType(layoutSelectPage, topPage);
                    layoutSelectPage.SetNextPrevPageType(editPage, imageSelectPage);
                    editPage.SetNextPrevPageType(printPage, layoutSelectPage);

                    pageImageSelect.SkipImageSelectPage();
                    pageLayutSelect.SkipLayoutSelectPage();
                }
                else if (transitionMode == TransitionMode.EasyLayout)
                {
                    topPage = new TopPageType(print, null);
                    imageSelectPage = new ImageSelectPageType(layout, top);
                    layoutSelectPage = new LayoutSelectPageType(edit, image);
                    editPage = new EditPageType(print, layout);

                    topPage.SetNextPrevPageType(printPage, null);
                    imageSelectPage.SetNextPrevPageType(layoutSelectPage, topPage);
                    layoutSelectPage.SetNextPrevPageType(editPage, imageSelectPage);
                    editPage.SetNextPrevPageType(printPage, layoutSelectPage);

                    pageImageSelect.SkipImageSelectPage();
                    pageLayutSelect.SkipLayoutSelectPage();
                }
                else
                {
                    // The default mode with more than one page or file is the only path through
                    // every page, for example one file of three pages: top, image select, layout
                    // select, edit, print. No skip method is called.
                    topPage = new TopPageType(image, null);
                    imageSelectPage = new ImageSelectPageType(layout, top);
                    layoutSelectPage = new LayoutSelectPageType(edit, image);
                    editPage = new EditPageType(print, layout);

                    topPage.SetNextPrevPageType(imageSelectPage, null);
                    imageSelectPage.SetNextPrevPageType(layoutSelectPage, topPage);
                    layoutSelectPage.SetNextPrevPageType(editPage, imageSelectPage);
                    editPage.SetNextPrevPageType(printPage, layoutSelectPage);
                }
            }

            // Closes the chain: the print page has no next page and goes back to whichever
            // editPage the branch above built.
            printPage.SetNextPrevPageType(null, editPage);
            #endregion

            // Dictionary.Add throws on a repeated key, so each view model type may appear only
            // once. A poster page view model that has no entry here has no view paired with it.
            VMDictionary = new Dictionary<System.Type, System.Type>();
            VMDictionary.Add(typeof(TopPageViewModel), typeof(TopPage));
            VMDictionary.Add(typeof(PosterImageSelectPageViewModel), typeof(ImageSelectPage));
            VMDictionary.Add(typeof(PosterLayoutSelectPageViewModel), typeof(LayoutSelectPage));
            VMDictionary.Add(typeof(PosterCutSheetEditPageViewModel), typeof(PosterCutSheetEditPage));
            VMDictionary.Add(typeof(PosterPrintSettingPageViewModel), typeof(PosterPrintPage));

            // In EasyLayout mode the wizard opens on the edit page instead of the top page. The
            // edit view model is therefore prepared with OnNavigateEditPage and then
            // OnPreparationNavigatePage before CurretPage is set. Here edit must be a
            // PosterCutSheetEditPageViewModel, or the cast throws.
            if (transitionMode == TransitionMode.EasyLayout)
            {
                PosterCutSheetEditPageViewModel cutSheetModel = (PosterCutSheetEditPageViewModel)edit;
                cutSheetModel.OnNavigateEditPage();
                cutSheetModel.OnPreparationNavigatePage();

                this.CurretPage = editPage;
            }
            else
            {
                // Every other mode starts at the top page.
                this.CurretPage = topPage;
            }
        }
    }
}
