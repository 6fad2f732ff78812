/*
 * Handles page-selection clicks and preview resizing for the cut-sheet edit page. The
 * physical-page handler acts only outside Nin1 mode and the logical-page handler only inside it,
 * so a click selects only one kind of page. Both handlers replace the current selection with the
 * clicked item. OnDataContextChanged stores the view model, which the size handler later uses to
 * record the scroll viewer size once before passing the event on to PageIndexGridPanel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using EasyLayoutPrint.ViewModels.PageViewModels;
using EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages.CutSheet
{
    /// <summary>
    /// [EasyLayoutPrint]拡縮印刷の編集ページ(カット紙印刷)：エディットページ
    /// </summary>
    public partial class PicDocCutSheetEditPage : PicDocEditPageBase
    {

        /// <summary>
        /// Set only in OnDataContextChanged and read by the SizeChanged handler, which dereferences
        /// it, so a DataContext change must happen before the first resize.
        /// </summary>
        private EditPageViewModelBase editPageViewModel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PicDocCutSheetEditPage() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 対応する物理ページ要素の選択時動作（コールバック関数）
        /// </summary>
        /// <param name="sender">動作トリガとなったコントロール</param>
        /// <param name="e">マウスボタンイベント（マウスボタンの状態含む）</param>
        public override void OnSelectedPhysicalPage(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a ListBoxItem is ignored, as is a DataContext of any other view
            // model type.
            var item = (sender as ListBoxItem);
            if (item == null) return;

            var vm = this.DataContext as PicDocCutSheetEditPageViewModel;
            if (vm == null) return;

            // Clicking a page that is already selected leaves the selection as it is instead of
            // clearing it and adding the page again.
            if (!vm.IsNin1Mode && !item.IsSelected)
            {
                //１面ドキュメントではない場合・ページ選択済みでない場合
                ClearSelectedListBoxItem();
                AddSelectedListBoxItem(item, SelectedItemTypes.PhyscialPage);
            }

            // Focus moves to PrintPageItemsControl even when the click changed no selection,
            // including in Nin1 mode.
            Keyboard.Focus(this.PrintPageItemsControl);
        }

        /// <summary>
        /// 対応する論理ページ要素の選択時動作（コールバック関数）
        /// </summary>
        /// <param name="sender">動作トリガとなったコントロール</param>
        /// <param name="e">マウスボタンイベント（マウスボタンの状態含む）</param>
        public override void OnSelectedLogicalPage(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as ListBoxItem);
            if (item == null) return;

            var vm = this.DataContext as PicDocCutSheetEditPageViewModel;
            if (vm == null) return;

            // Unlike the physical-page handler, this one clears and re-adds the item even if it is
            // already selected, and it does not move keyboard focus.
            if (vm.IsNin1Mode)
            {
                //１面ドキュメントの場合
                ClearSelectedListBoxItem();
                AddSelectedListBoxItem(item, SelectedItemTypes.LogicalPage);
            }
        }
        
        /// <summary>
        /// DataContext変更時コールバック
        /// </summary>
        /// <param name="editPageViewModel">EditPage共通機能提供クラス</param>
        protected override void OnDataContextChanged(EditPageViewModelBase editPageViewModel)
        {
            base.OnDataContextChanged(editPageViewModel);
            // Kept so the size handler can store the scroll viewer size on this view model.
            this.editPageViewModel = editPageViewModel;
        }

        /// <summary>
        /// 縮小印刷PreviewのサイズがUserControlの大きさと合わない場合のリサイズ用コールバック関数
        /// </summary>
        /// <param name="sender">イベントのトリガとなるコントロール</param>
        /// <param name="e">サイズ変更イベント</param>
        private void PhysicalPageItemsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(sender is ItemsControl))
            {
                return;
            }

            // default(Size) is 0 by 0, so the size is captured only while still unset, and later
            // resizes keep the first stored value.
            if (editPageViewModel.ScrollViewerSize == default(Size))
            {
                // ScrollViewerのサイズが未保持の場合は現在の実サイズを保持する
                var ScrollViewerKitWidth = MyScrollViewer.ActualWidth;
                var ScrollViewerKitHeight = MyScrollViewer.ActualHeight;
                editPageViewModel.ScrollViewerSize = new Size(ScrollViewerKitWidth, ScrollViewerKitHeight);
            }
            // The event is forwarded on every resize, whether or not a size was stored above.
            PageIndexGridPanel.TargetUIElement_SizeChanged(sender, e);
        }

        /// <summary>
        /// A sheet added or removed without changing the panel size raises no SizeChanged or
        /// ScrollChanged, so its label position coming or going redraws the page numbers.
        /// </summary>
        private void PageIndexLabelPosition_LoadedOrUnloaded(object sender, RoutedEventArgs e)
        {
            PageIndexGridPanel.TargetUIElement_SizeChanged(sender, null);
        }
        
    }
}
