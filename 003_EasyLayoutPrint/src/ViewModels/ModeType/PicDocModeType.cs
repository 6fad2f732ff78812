/*
 * Sets up navigation for the photo document mode by creating the top, edit and print setting page
 * types, linking them in both directions and registering which control shows each page view model.
 * The transition mode decides both the top page's forward link and whether the chain starts on the
 * top page or on an edit page that has already been prepared.
 */
using System;
using System.Collections.Generic;
using Elp.Defines;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using EasyLayoutPrint.ViewModels.PageType;

namespace EasyLayoutPrint.ViewModels.ModeType
{
    /// <summary>各モードページ遷移処理クラス(フォトドキュメント)</summary>
    public class PicDocModeType : ModeTypeBase
    {
        /// <summary>インスタンス化の際にしておくべき初期処理</summary>
        /// <param name="top">コントロールのデータコンテキストにするViewModel(TOPページ用)</param>
        /// <param name="edit">コントロールのデータコンテキストにするViewModel(編集操作ページ用)</param>
        /// <param name="print">コントロールのデータコンテキストにするViewModel(印刷設定ページ用)</param>
        /// <param name="transitionMode">遷移モード情報</param>
        /// <remarks>
        ///     [遷移情報]'TOPページ'<==>'編集操作ページ'<==>'印刷設定ページ'。 遷移モードがTransitionMode.ManualLayoutEditModeの時は、編集操作ページから開始する。
        /// </remarks>
        public PicDocModeType(ViewModelBase top, ViewModelBase edit, ViewModelBase print, TransitionMode transitionMode)
        {
            IPageType topPage = null;
            IPageType editPage = null;
            IPageType printPage = null;

            // For manual layout editing, the top page leads straight to the print setting page and
            // takes the print view model as its first argument, instead of leading to the edit
            // page.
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
            // Shared by both branches: the print setting page has no next page and goes back to
            // the edit page.
            printPage.SetNextPrevPageType(null, editPage);

            // Holds one entry per page view model type of this mode, giving the control type that
            // displays it.
            this.VMDictionary = new Dictionary<Type, Type>();
            this.VMDictionary.Add(typeof(ViewModels.PageViewModels.TopPageViewModel), typeof(Views.Controls.TopPage.TopPage));
            this.VMDictionary.Add(typeof(ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.PicDocCutSheetEditPageViewModel), typeof(Views.Controls.EditPage.EditPages.CutSheet.PicDocCutSheetEditPage));
            this.VMDictionary.Add(typeof(ViewModels.PageViewModels.ModePrintSettingPageViewModel.PicDocPrintSettingPageViewModel), typeof(Views.Controls.PrintSettingPage.PrintPages.PicDocPrintPage));

            if (transitionMode == TransitionMode.ManualLayoutEditMode)
            {
                // 編集操作ページへの遷移処理を実行
                ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.PicDocCutSheetEditPageViewModel vm = (ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.PicDocCutSheetEditPageViewModel)edit;
                // edit must be a PicDocCutSheetEditPageViewModel for this cast to succeed; its
                // three navigation steps run in this order before the edit page becomes current.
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
