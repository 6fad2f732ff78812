/*
 * Poster print setting step: shows the tiled poster pages, previews the tiles the user selected
 * and lays out the cut and glue guides. Page lists and all guide geometry come from the poster cut
 * sheet model, already in pixels, except the guide line height and spacing, which are converted
 * here from millimetre constants. The constructor reads the copy count from the print ticket,
 * hooks the tool bar zoom buttons and hooks the print preparation event. When printing starts,
 * ConfirmPrintingStatus fills the guide collections if guides are on and then creates the print
 * data. Each page load switches to overall zoom and refreshes the status bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Elp;
using Elp.Common;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels;
using Elp.OperationModels.CutSheet;
using Elp.Pages;
using Elp.Util;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using Converter = Elp.Util.SizeUnitConvertUtil;
using SizeUnitTypes = Elp.Util.SizeUnitTypes;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModePrintSettingPageViewModel
{
    public class PosterPrintSettingPageViewModel : PrintSettingPageViewModelBase
    {
        /// <summary>
        /// Set by casting the main model's mode model in the constructor, so this view model can
        /// only be built while poster mode is active; cleared on Dispose.
        /// </summary>
        protected PosterCutSheetModel ModeModel { get; private set; }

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
                // Each read copies the model's pages into a new list, so changes to the list do
                // not reach the model, and every count rebuilds it.
                return this.ModeModel.PhysicalPageCollection.ToList<PhysicalPage>();
            }
        }

        /// <summary>
        /// 総物理ページ数を取得する
        /// </summary>
        public override int PhysicalPageCount
        {
            get
            {
                return this.PhysicalPageCollection.Count;
            }
        }

        /// <summary>
        /// プレビュー用の物理ページを取得する
        /// </summary>
        public override List<PhysicalPage> PreviewPhysicalPageCollection
        {
            get
            {
                // Only tiles marked IsSelected are previewed; with six tiles and two selected, the
                // preview holds two pages in model order.
                return PhysicalPageCollection.Where(pp => pp.IsSelected).ToList<PhysicalPage>();
            }
        }

        /// <summary>
        /// プレビュー用の物理ページ数を取得する
        /// </summary>
        public override int PreviewPhysicalPageCount
        {
            get
            {
                return this.PreviewPhysicalPageCollection.Count;
            }
        }

        /// <summary>
        /// 貼り合せ領域の幅を取得する（ピクセル単位）
        /// </summary>
        public double PixelGlueWidth
        {
            get { return this.ModeModel.PixelGlueWidth; }
        }

        /// <summary>
        /// ボーダレスモードかを取得する
        /// </summary>
        public bool IsBorderless
        {
            get { return this.ModeModel.IsBorderless; }
        }

        /// <summary>
        /// ボーダレスエリア（ピクセル単位）を取得する
        /// </summary>
        public Size BorderlessArea
        {
            get { return this.ModeModel.BorderlessArea; }
        }

        /// <summary>
        /// 印刷の重ね合わせ幅を取得する（ピクセル単位）
        /// </summary>
        public double PixelOverlapWidth
        {
            get { return this.ModeModel.PixelOverlapWidth; }
        }

        /// <summary>
        /// プリンタのマージンを取得する（ピクセル単位）
        /// </summary>
        public Thickness PrinterMargin
        {
            get { return this.ModeModel.PrinterMargin; }
        }

        /// <summary>
        /// カット幅を取得する（ピクセル単位）
        /// </summary>
        public double PixelCutWidth
        {
            get { return this.ModeModel.PixelCutWidth; }
        }

        /// <summary>
        /// 「張り合せができますか？」を取得する
        /// </summary>
        public bool IsGlueOn
        {
            get { return this.ModeModel.IsGlueOn; }
        }

        /// <summary>
        /// ガイド線エリアの幅
        /// </summary>
        public double GuideLineAreaWidth
        {
            get { return this.ModeModel.GuideLineAreaWidth; }
        }

        /// <summary>
        /// ガイド線エリアの高さ
        /// </summary>
        public double GuideLineAreaHeight
        {
            get { return this.ModeModel.GuideLineAreaHeight; }
        }

        /// <summary>
        /// ガイド間隔を取得する
        /// </summary>
        public double GuideDevideSize
        {
            get { return this.GetGuideDevideSize(); }
        }

        /// <summary>
        /// ガイド線の高さを取得する
        /// </summary>
        public double GuideLineHeight
        {
            get { return this.GetGuideLineHeight(); }
        }

        /// <summary>
        /// ボーダレス用ガイドの高さを取得する
        /// </summary>
        public double BorderGuideHeight
        {
            get { return this.GetBorderGuideHeight(); }
        }

        //------------------------------------------------------------
        // カットガイド
        //------------------------------------------------------------
        /// <summary>
        /// 印刷ガイド・カットガイド
        /// </summary>
        public ObservableCollection<GuideElement> CutGuideElementCollectionTop { get; set; }

        /// <summary>
        /// Left-edge cut guides, filled together with the top ones only when the poster is not
        /// borderless.
        /// </summary>
        public ObservableCollection<GuideElement> CutGuideElementCollectionLeft { get; set; }

        //------------------------------------------------------------
        // 貼り合せガイド
        //------------------------------------------------------------
        /// <summary>
        /// 印刷ガイド・右側の貼り合せガイド
        /// </summary>
        public ObservableCollection<GuideElement> GlueGuideElementCollectionRight { get; set; }

        /// <summary>
        /// 印刷ガイド・下側の貼り合せガイド
        /// </summary>
        public ObservableCollection<GuideElement> GlueGuideElementCollectionBottom { get; set; }

        //------------------------------------------------------------
        // コンストラクタ
        //------------------------------------------------------------
        public PosterPrintSettingPageViewModel(MainModel model,
                                                PageNavigateAreaViewModel pageNavi,
                                                PrintSettingAreaViewModel printSettingAreaVM,
                                                StatusBarViewModel statusBarVM,
                                                ToolBarViewModel toolBarVM)
            : base(model, pageNavi, printSettingAreaVM, statusBarVM, toolBarVM)
        {
            // Throws InvalidCastException if the mode model is not a poster cut sheet.
            ModeModel = (PosterCutSheetModel)model.ModeModel;
            // Reads back the copy count that OnPageUnloaded in the base wrote into the print
            // ticket.
            printSettingAreaVM.CopyCount = CpptOperations.GetParameterValueInt(model.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS);
            this.ToolBarVM.OnViewScaleUpByButton += OnViewScaleUpByButton;
            this.ToolBarVM.OnViewScaleDownByButton += OnViewScaleDownByButton;
            // Printing preparation runs ConfirmPrintingStatus, which builds the guides and the
            // print data; unhooked in Dispose.
            this.PageNavigateVM.OnPreparationPrinting += ConfirmPrintingStatus;
            printSettingAreaVM.IsPrintEditPageModify = false; // ポスター印刷で編集ページから戻る場合は部割り設定をクリア
        }

        //--------------------------------------------------
        // パブリックメソッド
        //--------------------------------------------------
        /// <summary>
        /// 印刷設定ページのロード時のイベント（遷移する度にイベント発生）
        /// </summary>
        internal override void OnPageLoaded(object param)
        {
            // The zoom type goes back to Overall on every load, and the status bar is rebuilt for
            // the current paper.
            base.OnPageLoaded(param);

            // 全体表示
            this.CurrentScalingType = ViewScalingTypes.Overall;

            this.UpdateStatusBar();
        }

        /// <summary>
        /// Fits one whole page in the viewer by taking the smaller of the fit-to-width and
        /// fit-to-height rates, both computed from the first page only, so all pages are taken to
        /// be that size.
        /// </summary>
        internal override double CalcOverallScalingRate(IList targetCollection)
        {
            double scalingRate = 1;
            // With no pages there is no size to fit, so the rate stays 1.
            if (ModeModel.PhysicalPageCollection.Any() == false) return scalingRate;

            double pageHeight = ModeModel.PhysicalPageCollection.First().OrgHeight;
            double otherControlHeight = 0; // ページのヘッダ、フッタ等の領域
            otherControlHeight = Views.Defines.PageLayoutDefine.PRINT_PAGE_MARGIN.SumVerticalThickness();
            var viewerHeight = GetScrollViewerPreviewAreaSize(ScrollViewerSize.Height, IsDisplayScrollBar.XDirValue);

            // Example: viewer height 800, vertical margin 40 and page height 1100 give (800 - 40)
            // / (1100 + 40) ≈ 0.67; if fit-to-width gives 1.08, the result is 0.67.
            scalingRate = Math.Min(CalcFitWidthScalingRate(targetCollection), (viewerHeight - otherControlHeight) / (pageHeight + otherControlHeight));
            
            return scalingRate;
        }
        /// <summary>
        /// Scales the first page's width plus the page margin into the viewer width, passing the
        /// vertical scroll bar flag when measuring the viewer.
        /// </summary>
        internal override double CalcFitWidthScalingRate(IList targetCollection)
        {
            double scalingRate = 1;
            if (ModeModel.PhysicalPageCollection.Any() == false) return scalingRate;

            double pageWidth = ModeModel.PhysicalPageCollection.First().OrgWidth;
            double otherControlWidth = 0; // ページのヘッダ、フッタ等の領域
            otherControlWidth = Views.Defines.PageLayoutDefine.PRINT_PAGE_MARGIN.SumHorizontalThickness();
            var viewerWidth = GetScrollViewerPreviewAreaSize(ScrollViewerSize.Width, IsDisplayScrollBar.YDirValue);

            // Example: viewer width 1000, horizontal margin 40 and page width 850 give (1000 - 40)
            // / (850 + 40) ≈ 1.08, so narrow pages can be enlarged beyond 1.
            scalingRate = (viewerWidth - otherControlWidth) / (pageWidth + otherControlWidth);
            
            return scalingRate;
        }

        /// <summary>
        /// 印刷設定ページが遷移した時のイベント
        /// </summary>
        public override void OnNavigatePage()
        {
            base.OnNavigatePage();
            // Every navigation to this step starts the preview at the first page.
            CurrentIndex = 0;
        }

        /// <summary>
        /// 編集画面に戻ったときのイベント
        /// </summary>
        public override void OnPreparationBackPage()
        {
            base.OnPreparationBackPage();

            // Without a model there is nothing to hand back, so the edit page preparation is
            // skipped.
            if (this.MainModel == null || this.ModeModel == null)
            {
                return;
            }

            // Hands the image list, file sources and transition mode to the model so it can
            // prepare the edit page.
            ModeModel.OnPreparationNavigateEditPage(this.MainModel.ImageInfoList,
                                                    this.MainModel.FileManageItemsSource,
                                                    MainModel.TransitionMode);
        }

        /// <summary>
        /// リソースを破棄する
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Once disposed, later calls return at once.
            if (this.Disposed) return;

            if (disposing)
            {
                // The tool bar and navigation handlers added in the constructor are removed here,
                // so those view models no longer hold this one.
                ModeModel = null;
                this.ToolBarVM.OnViewScaleUpByButton -= OnViewScaleUpByButton;
                this.ToolBarVM.OnViewScaleDownByButton -= OnViewScaleDownByButton;
                this.PageNavigateVM.OnPreparationPrinting -= ConfirmPrintingStatus;
            }

            base.Dispose(disposing);
        }

        private void UpdateStatusBar()
        {
            // Without a status bar there is nothing to update.
            if (this.StatusBarVM == null) return;

            var sba = new StatusBarArgs(StatusTypes.PosterPrintStep);
            sba.PixelWidth = ModeModel.PaperWidth;
            sba.PixelHeight = ModeModel.PaperHeigth;
            sba.IsBorderless = ModeModel.IsBorderless;
            // The display name is the default; it is replaced only when the print ticket maps it
            // to the custom media size option name.
            sba.MediaSizeName = ModeModel.curMediaSize;
            //用紙サイズキーが取得できない場合は片出し
            var mediaSizeName = CpptOperations.GetNameFromDispName(MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, ModeModel.curMediaSize);
            if (mediaSizeName.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                sba.MediaSizeName = mediaSizeName;
            }
            // The printer name comes from the queue of the configured print settings.
            sba.PrinterName = this.MainModel.ConfigManagement.PrintSettingInfo.Queue.Name;

            this.StatusBarVM.StatusArgs = sba;
        }

        #region Privateメソッド
        private double GetGuideLineHeight()
        {
            // Converts the millimetre guide line height constant to pixels; the spacing below is
            // converted the same way.
            return Converter.ConvertToPixel(GuideDefine.GuideLineHeihgtMilli, SizeUnitTypes.Milimeter);
        }

        private double GetGuideDevideSize()
        {
            return Converter.ConvertToPixel(GuideDefine.GuideDevideSizeMilli, SizeUnitTypes.Milimeter);
        }

        private double GetBorderGuideHeight()
        {
            // Always 0 for poster mode.
            return 0;
        }

        /// <summary>
        /// 印刷ガイドの有無を確認する。
        /// プレビューとダイレクトで、ガイドの描画処理が同じかを確認する。
        /// </summary>
        /// <param name=“sender”></param>
        /// <param name=“e”></param>
        private void ConfirmPrintingStatus(object sender, System.EventArgs e)
        {
            // Guides are built only when the user chose to print them; the print data below is
            // created either way.
            if (IsPrintGuide == true)
            {
                // Borderless posters get no cut guides, only the glue guides.
                if (!ModeModel.IsBorderless)
                {
                    //上から一段目の切り取り線描画 
                    ModeModel.DrowingGuideForPrint(CutGuideElementCollectionTop, PixelCutWidth, GuideElement.GuidePosition.Top, new Point(0, 0));

                    //左から一列目の切り取り線描画 
                    ModeModel.DrowingGuideForPrint(CutGuideElementCollectionLeft, PixelCutWidth, GuideElement.GuidePosition.Left, new Point(0, 0));
                }
                // The glue guides sit against the far edges: with an area width of 2000 and a glue
                // width of 50, the right guide starts at x = 1950.
                double width = ModeModel.GuideLineAreaWidth;
                double height = ModeModel.GuideLineAreaHeight;
                //右から一列目の貼り合わせしろ用の線描画 
                ModeModel.DrowingGuideForPrint(GlueGuideElementCollectionRight, PixelGlueWidth, GuideElement.GuidePosition.Right, new Point(width - PixelGlueWidth, 0));
                //下から一段目の貼り合わせしろ用の線描画 
                ModeModel.DrowingGuideForPrint(GlueGuideElementCollectionBottom, PixelGlueWidth, GuideElement.GuidePosition.Bottom, new Point(0, height - PixelGlueWidth));

            }

            // Runs after any guides have been added, on every print preparation.
            ModeModel.CreatePrintData();
        }
        #endregion
    }
}
