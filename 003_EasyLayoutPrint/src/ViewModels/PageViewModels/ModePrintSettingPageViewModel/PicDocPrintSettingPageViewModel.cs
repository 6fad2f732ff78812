/*
 * Runs the print-settings step for photo and document layouts: it reads the copy count from the
 * print ticket, computes fit-to-width and overall zoom rates, and fills the status bar with paper
 * size, borderless mode, media name and printer. Navigating to the page resets the index to the
 * first page and refreshes the status bar. Changes to the current index or the view size unit
 * refresh the status bar, and an index change also reapplies an automatic zoom. The event
 * subscriptions made in the constructor are removed in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Elp;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels;
using Elp.OperationModels.CutSheet;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using EasyLayoutPrint.Views.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModePrintSettingPageViewModel
{
    public class PicDocPrintSettingPageViewModel : PrintSettingPageViewModelBase
    {
        /// <summary>
        /// Keyed by int and holding sizes; it is cleared on navigation and whenever the view size
        /// unit changes.
        /// </summary>
        private IDictionary sizeDictionary = new Dictionary<int, Size>();
        private String selectedSize = String.Empty;

        public PicDocPrintSettingPageViewModel(MainModel model, PageNavigateAreaViewModel pageNavi, PrintSettingAreaViewModel printSettingAreaVM, StatusBarViewModel statusBarVM, ToolBarViewModel toolBarVM)
            : base(model, pageNavi, printSettingAreaVM, statusBarVM, toolBarVM)
        {
            ModeModel = (PicDocCutSheetModel)model.ModeModel;
            // The copy count comes from the print ticket's all-documents copies parameter, so the
            // settings area starts from the ticket's value.
            printSettingAreaVM.CopyCount = CpptOperations.GetParameterValueInt(model.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS);
            // The view model listens to its own PropertyChanged so that a change of CurrentIndex
            // can refresh the status bar and zoom.
            PropertyChanged += OnIndexChanged;
            ToolBarVM.OnViewScaleUpByButton += OnViewScaleUpByButton;
            ToolBarVM.OnViewScaleDownByButton += OnViewScaleDownByButton;
            printSettingAreaVM.IsPrintEditPageModify = false;
        }

        protected PicDocCutSheetModel ModeModel { get; private set; }

        public override void OnNavigatePage()
        {
            base.OnNavigatePage();
            sizeDictionary.Clear();
            selectedSize = String.Empty;
            // Each visit restarts at the first page, and the status bar is then refreshed
            // explicitly.
            CurrentIndex = 0;
            UpdateStatusBar();
        }

        /// <summary>
        /// Fits the first physical page across the preview: the preview width minus the horizontal
        /// print margin on both sides, divided by the page's original width. For example, (1000 -
        /// 50 - 50) / 450 = 2.0.
        /// </summary>
        internal override double CalcFitWidthScalingRate(IList targetCollection)
        {
            double FitWidthScalingRate = 0;

            // With no physical pages the rate is 0.
            if (!ModeModel.PhysicalPageCollection.Any())
            {
                return FitWidthScalingRate;
            }

            double org_width = ModeModel.PhysicalPageCollection.First().OrgWidth;
            double print_width = PageLayoutDefine.PRINT_PAGE_MARGIN.SumHorizontalThickness();

            FitWidthScalingRate = (GetScrollViewerPreviewAreaSize(ScrollViewerSize.Width, IsDisplayScrollBar.YDirValue) - print_width) / org_width;

            return FitWidthScalingRate;
        }

        /// <summary>
        /// Takes the smaller of the height-fit and width-fit rates, so the whole current page fits
        /// in the viewer. CurrentIndex must be a valid index into targetCollection.
        /// </summary>
        internal override double CalcOverallScalingRate(IList targetCollection)
        {
            double FitHeightScalingRate = -1;    // 高さフィット時の表示倍率
            double FitWidthScalingRate = -1;     // 幅フィット時の表示倍率

            { // 高さ計算
                object data = targetCollection[CurrentIndex];
                if (null != data && data is IOperationInfo)
                {
                    double info_height = ((IOperationInfo)data).OrgHeight + PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT;
                    // For a viewer 800 high, a margin unit of 20 and a page 360 high, the rate is
                    // (800 - 40) / (360 + 20) = 2.0.
                    FitHeightScalingRate = (ScrollViewerSize.Height - (PageLayoutDefine.EDIT_PAGE_MARGIN_UNIT * 2)) / info_height;
                }
            }

            { // 幅計算
                FitWidthScalingRate = CalcFitWidthScalingRate(targetCollection);
            }

            // 高さフィットか幅フィットのうち小さいほうの倍率を表示倍率とする
            return Math.Min(Math.Abs(FitHeightScalingRate), Math.Abs(FitWidthScalingRate));
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once, so the handlers are only removed once.
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                ModeModel = null;

                // Removing the handlers stops the toolbar's events from keeping this view model
                // reachable.
                PropertyChanged -= OnIndexChanged;
                ToolBarVM.OnViewScaleUpByButton -= OnViewScaleUpByButton;
                ToolBarVM.OnViewScaleDownByButton -= OnViewScaleDownByButton;
            }

            base.Dispose(disposing);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            string name = e.PropertyName;
            switch (name)
            {
                // A new unit empties the size cache before the status bar is rebuilt.
                case "ViewSizeUnit":
                    sizeDictionary.Clear();
                    UpdateStatusBar();
                    break;
            }
        }

        private void OnIndexChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentIndex"))
            {
                UpdateStatusBar();
                // Only Overall and FitWidth depend on the page being shown, so only they are
                // recalculated when the page changes.
                if (ViewScalingTypes.Overall == CurrentScalingType || ViewScalingTypes.FitWidth == CurrentScalingType)
                {
                    ViewScalingExec(CurrentScalingType);
                }
            }
        }

        private void UpdateStatusBar()
        {
            // Returns early when the status bar or main model is not yet available.
            if (null == StatusBarVM || null == MainModel)
            {
                return;
            }

            StatusBarArgs args = new StatusBarArgs(ViewModels.BarViewModels.StatusTypes.PicDocPrintStep);
            args.PixelWidth = ModeModel.PaperWidth;
            args.PixelHeight = ModeModel.PaperHeigth;
            args.IsBorderless = ModeModel.IsBorderless;

            // The display name is used by default and is replaced by the ticket's option name only
            // when that name is the custom media size.
            args.MediaSizeName = ModeModel.curMediaSize;
            string tmp = CpptOperations.GetNameFromDispName(this.MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, ModeModel.curMediaSize);
            if (tmp.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                args.MediaSizeName = tmp;
            }

            // The printer name is read from the queue in the configuration's print settings.
            args.PrinterName = MainModel.ConfigManagement.PrintSettingInfo.Queue.Name;

            StatusBarVM.StatusArgs = args;
        }
    }
}
