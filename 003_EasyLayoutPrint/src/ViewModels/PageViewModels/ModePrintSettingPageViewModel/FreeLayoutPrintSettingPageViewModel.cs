/*
 * Free layout print setting step: previews the layout pages of the free layout cut sheet model and
 * works out the zoom that fits them. Only plain PhysicalPage instances are counted, and empty
 * pages only when the model says empty pages are printed. The constructor reads the copy count
 * from the print ticket and hooks the tool bar zoom buttons. Unlike the poster step it does not
 * hook print preparation, and it keeps the base preview members. Each page load switches to
 * overall zoom and refreshes the status bar with free layout details.
 */
using System;
using System.Collections.Generic;
using Elp.Pages;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Defines;
using System.Collections;
using System.Linq;
using Elp;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels;
using Elp.OperationModels.CutSheet;
using Elp.Util;
using Converter = Elp.Util.SizeUnitConvertUtil;
using SizeUnitTypes = Elp.Util.SizeUnitTypes;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModePrintSettingPageViewModel
{
    public class FreeLayoutPrintSettingPageViewModel : PrintSettingPageViewModelBase
    {
        /// <summary>
        /// Cast from the main model's mode model in the constructor, so this view model must only
        /// be built in free layout mode; cleared on Dispose.
        /// </summary>
        protected FreeLayoutCutSheetModel ModeModel { get; private set; }

        //--------------------------------------------------
        // プロパティ
        //--------------------------------------------------
        /// <summary>
        /// 物理ページ情報
        /// </summary>
        public List<PhysicalPage> PhysicalPageCollection
        {
            get
            {
                // Keeps pages whose type is exactly PhysicalPage, excluding subclasses, and whose
                // first element, a LogicalPage, holds at least one object, unless IsPrintEmptyPage
                // lets empty pages through. Example: three pages with the middle one empty give
                // two pages, or all three with IsPrintEmptyPage on. Each page needs at least one
                // element.
                return this.ModeModel.PhysicalPageCollection.Where(pp =>
                        pp.GetType() == typeof(PhysicalPage) &&
                        ((((LogicalPage)pp.PageElementCollection[0]).ObjectCollection.Count >= 1) ||
                         (ModeModel.IsPrintEmptyPage))).ToList<PhysicalPage>();
            }
        }

        /// <summary>
        /// 総物理ページ数を取得する
        /// </summary>
        public override int PhysicalPageCount
        {
            get
            {
                // Counts the filtered list, so the total can be smaller than the model's page
                // count.
                return this.PhysicalPageCollection.Count;
            }
        }
        
        //--------------------------------------------------
        // コンストラクタ
        //--------------------------------------------------
        public FreeLayoutPrintSettingPageViewModel(MainModel model,
                                                    PageNavigateAreaViewModel pageNavi,
                                                    PrintSettingAreaViewModel printSettingAreaVM,
                                                    StatusBarViewModel statusBarVM,
                                                    ToolBarViewModel toolBarVM)
            : base(model, pageNavi, printSettingAreaVM, statusBarVM, toolBarVM)
        {
            ModeModel = (FreeLayoutCutSheetModel)model.ModeModel;
            printSettingAreaVM.CopyCount = CpptOperations.GetParameterValueInt(model.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS);
            this.ToolBarVM.OnViewScaleUpByButton += OnViewScaleUpByButton;
            this.ToolBarVM.OnViewScaleDownByButton += OnViewScaleDownByButton;
            // Clears the print edit page modification flag on the settings area each time this
            // step is built.
            printSettingAreaVM.IsPrintEditPageModify = false;
        }

        //--------------------------------------------------
        // パブリックメソッド
        //--------------------------------------------------
        /// <summary>
        /// 印刷設定ページのロード時のイベント（遷移する度にイベント発生）
        /// </summary>
        internal override void OnPageLoaded(object param)
        {
            // As in the poster step, zoom goes back to Overall on every load before the status bar
            // is rebuilt.
            base.OnPageLoaded(param);

            // 全体表示
            this.CurrentScalingType = ViewScalingTypes.Overall;

            this.UpdateStatusBar();
        }

        internal override double CalcOverallScalingRate(IList targetCollection)
        {
            double scalingRate = 1;
            // Sizes come from the model's first page before filtering, and an empty model leaves
            // the rate at 1.
            if (ModeModel.PhysicalPageCollection.Any() == false) return scalingRate;

            double pageHeight = ModeModel.PhysicalPageCollection.First().OrgHeight;
            double otherControlHeight = 0; // ページのヘッダ、フッタ等の領域
            otherControlHeight = PageLayoutDefine.PRINT_PAGE_MARGIN.SumVerticalThickness();
            var viewerHeight = GetScrollViewerPreviewAreaSize(ScrollViewerSize.Height, IsDisplayScrollBar.XDirValue);

            // The smaller of the width and height fit wins, so the whole page fits in both
            // directions.
            scalingRate = Math.Min(CalcFitWidthScalingRate(targetCollection), (viewerHeight - otherControlHeight) / (pageHeight + otherControlHeight));

            return scalingRate;
        }
        internal override double CalcFitWidthScalingRate(IList targetCollection)
        {
            double scalingRate = 1;
            if (ModeModel.PhysicalPageCollection.Any() == false) return scalingRate;

            double pageWidth = ModeModel.PhysicalPageCollection.First().OrgWidth;
            double otherControlWidth = 0; // ページのヘッダ、フッタ等の領域
            otherControlWidth = Views.Defines.PageLayoutDefine.PRINT_PAGE_MARGIN.SumHorizontalThickness();
            var viewerWidth = GetScrollViewerPreviewAreaSize(ScrollViewerSize.Width, IsDisplayScrollBar.YDirValue);

            // Subtracts the horizontal page margin from the viewer width and adds it to the page
            // width before dividing.
            scalingRate = (viewerWidth - otherControlWidth) / (pageWidth + otherControlWidth);

            return scalingRate;
        }

        /// <summary>
        /// 印刷設定ページが遷移した時のイベント
        /// </summary>
        public override void OnNavigatePage()
        {
            base.OnNavigatePage();
            // Each navigation starts at the first page.
            CurrentIndex = 0;
        }

        /// <summary>
        /// 編集画面に戻ったときのイベント
        /// </summary>
        public override void OnPreparationBackPage()
        {
            base.OnPreparationBackPage();

            if (this.MainModel == null || this.ModeModel == null)
            {
                return;
            }

            // Returns the image list, file sources and transition mode to the model to prepare the
            // edit page.
            ModeModel.OnPreparationNavigateEditPage(MainModel.ImageInfoList,
                                                    MainModel.FileManageItemsSource,
                                                    MainModel.TransitionMode);
        }

        /// <summary>
        /// リソースを破棄する
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (this.Disposed) return;

            if (disposing)
            {
                // Only the zoom handlers are detached here, matching the two subscriptions made in
                // the constructor.
                ModeModel = null;
                this.ToolBarVM.OnViewScaleUpByButton -= OnViewScaleUpByButton;
                this.ToolBarVM.OnViewScaleDownByButton -= OnViewScaleDownByButton;
            }

            base.Dispose(disposing);
        }

        private void UpdateStatusBar()
        {
            if (this.StatusBarVM == null) return;

            var sba = new StatusBarArgs(StatusTypes.FLPrintStep);
            sba.PixelWidth = ModeModel.PaperWidth;
            sba.PixelHeight = ModeModel.PaperHeigth;
            sba.IsBorderless = ModeModel.IsBorderless;
            sba.MediaSizeName = ModeModel.curMediaSize;
            //用紙サイズ印刷名が取得できない場合は片出し
            var mediaSizeName = CpptOperations.GetNameFromDispName(MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, ModeModel.curMediaSize);
            if (mediaSizeName.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                sba.MediaSizeName = mediaSizeName;
            }
            sba.PrinterName = this.MainModel.ConfigManagement.PrintSettingInfo.Queue.Name;

            this.StatusBarVM.StatusArgs = sba;
        }
    }
}
