/*
 * Builds the page chain and the view lookup table for the free layout mode. The top, edit and
 * print setting pages are linked both ways with SetNextPrevPageType, and the transition mode
 * chooses the starting page. In manual layout edit mode the edit view model is taken through its
 * navigation steps first, and the chain starts on the edit page.
 */
using System;
using System.Collections.Generic;
using Elp.Defines;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using EasyLayoutPrint.ViewModels.PageType;


namespace EasyLayoutPrint.ViewModels.ModeType
{
    /// <summary>各モードページ遷移処理クラス(レイアウトモード)</summary>
    public class FreeLayoutModeType : ModeTypeBase
    {
        /// <summary>インスタンス化の際にしておくべき初期処理</summary>
        /// <param name="top">コントロールのデータコンテキストにするViewModel(TOPページ用)</param>
        /// <param name="edit">コントロールのデータコンテキストにするViewModel(編集操作ページ用)</param>
        /// <param name="print">コントロールのデータコンテキストにするViewModel(印刷設定ページ用)</param>
        /// <param name="transitionMode">遷移モード情報</param>
        /// <remarks>
        ///     [遷移情報]'TOPページ'<==>'編集操作ページ'<==>'印刷設定ページ'。 遷移モードがTransitionMode.ManualLayoutEditModeの時は、編集操作ページから開始する。
        /// </remarks>
        public FreeLayoutModeType(ViewModelBase top, ViewModelBase edit, ViewModelBase print, TransitionMode transitionMode)
        {
            IPageType topPage = null;
            IPageType editPage = null;
            IPageType printPage = null;

            // In manual layout edit mode, the top page's forward link and its first view model
            // argument both point to the print setting page, so moving forward from the top page
            // skips the edit page.
            if (transitionMode == TransitionMode.ManualLayoutEditMode)
            {
                topPage = new TopPageType(print, null);
                editPage = new EditPageType(print, top);
                printPage = new PrintSettingPageType(null, edit);

                topPage.SetNextPrevPageType(printPage, null);
                editPage.SetNextPrevPageType(printPage, topPage);
            }
            else
            {
                topPage = new TopPageType(edit, null);
                editPage = new EditPageType(print, top);
                printPage = new PrintSettingPageType(null, edit);

                topPage.SetNextPrevPageType(editPage, null);
                editPage.SetNextPrevPageType(printPage, topPage);
            }
            // In both modes the print setting page ends the chain, with no next page and the edit
            // page behind it.
            printPage.SetNextPrevPageType(null, editPage);

            // Maps each page view model type of this mode to the control type used to show it.
            this.VMDictionary = new Dictionary<Type, Type>();
            this.VMDictionary.Add(typeof(ViewModels.PageViewModels.TopPageViewModel), typeof(Views.Controls.TopPage.TopPage));
            this.VMDictionary.Add(typeof(ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.FreeLayoutCutSheetEditPageViewModel), typeof(Views.Controls.EditPage.EditPages.CutSheet.FreelayoutCutSheetEditPage));
            this.VMDictionary.Add(typeof(ViewModels.PageViewModels.ModePrintSettingPageViewModel.FreeLayoutPrintSettingPageViewModel), typeof(Views.Controls.PrintSettingPage.PrintPages.FreelayoutPrintPage));

            if (transitionMode == TransitionMode.ManualLayoutEditMode)
            {
                // 編集操作ページへの遷移処理を実行
                ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.FreeLayoutCutSheetEditPageViewModel vm = (ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.FreeLayoutCutSheetEditPageViewModel)edit;
                // The cast requires edit to be a FreeLayoutCutSheetEditPageViewModel in this mode,
                // and the three navigation calls run in this order before the current page is set.
                vm.OnPreparationNavigateEditPage();
                vm.OnNavigateEditPage();
                vm.OnPreparationNavigatePage();

                // 現在のページを編集操作ページから初期化
                this.CurretPage = editPage;
            }
            else
            {
                // 現在のページをTOPページから初期化
                this.CurretPage = topPage;
            }
        }
    }
}
