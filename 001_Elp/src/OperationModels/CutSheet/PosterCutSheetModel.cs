/*
 * Keeps one image on the first logical page of the first print page while editing, and lays a grid
 * of SplitRowCount by SplitColumnCount physical pages over it, either spaced apart by a gap or
 * overlapped by glue, cut, overlap and margin widths. Each edit (fit, move, scale, trim, margin
 * cut, split count, glue width, gap, media size, orientation, borderless) becomes an EditSnapShot
 * inside a command run through OperationMgr, and UpdatePhysicalPagesPosition then recomputes page
 * positions and usually refits the image. Undo and Redo look at the composite command they replay
 * and resync cached state such as curMediaSize, the split counts and IsBorderless. Before the
 * print-setting page, ConvertPrintPagesToPrintSettingPage gives every page its own clipped copy of
 * the image, and ConvertBackPrintPagesToPrinSettingPage or GetSavePrintPages folds that back into
 * the edit layout. Guide bitmaps added for printing are flagged IsTemp so CleanupGuideForPrint can
 * strip them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Documents;

using Canon.IJ.PrinterExtensionLibrary;
using Elp.ALM;
using Elp.Command;
using Elp.Command.EditImageCommands;
using Elp.Command.ImageMove;
using Elp.Command.Scaling;
using Elp.Config;
using ELEFile = Elp.Config.ELEFile;
using Elp.Defines;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.OperationModels.CutSheet
{
    /// <summary>
    /// PosterCutSheetModelクラス。
    /// </summary>
    public class PosterCutSheetModel : ModeModelBase
    {
        /// <summary>factory be fixed value :10.</summary>
        private const int FIXED_GLUE_WIDTH_MILLI = 10;

        /// <summary>factory be fixed value :10.</summary>
        private const int FIXED_CUT_WIDTH_MILLI = 10;

        /// <summary>factory be fixed value :3.</summary>
        private const int FIXED_OVETLAP_WIDTH_MILLI = 3;

        /// <summary>factory be fixed value :0.</summary>
        private const int FIXED_CUT_WIDTH_MILLI_GLUEOFF = 0;

        /// <summary>factory MAX Split Count :10.</summary>
        private const int FIXED_MAX_SPLIT_COUNT = 10;
        /// <summary>can rotate image count :1.</summary>
        private const int CanRotateImageCount = 1;
        /// <summary>
        /// z-axis movement amount.
        /// </summary>
        private const int ZIndexMoveAmount = 1;

        /// <summary>編集ページ画像のトリミング領域.</summary>
        private Rect editPageTrimRect = new Rect(0, 0, 0, 0);

        /// <summary>The split row count.</summary>
        private int splitRowCount;

        /// <summary>The split column count.</summary>
        private int splitColumnCount;

        /// <summary>MaxGlue Width.</summary>
        private double maxPixelGlueWidth;

        /// <summary>MinGlue Width.</summary>
        private double minPixelGlueWidth;

        /// <summary>
        /// 印刷設定用UI（ページ見開きガイドライン含む）のオブジェクトならTrue.
        /// </summary>
        private bool isPrintSettingPage = false;

        /// <summary>
        /// どのアプリから来たか.
        /// </summary>
        private StartFromAPP startFromAPP;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PosterCutSheetModel" /> class.
        /// </summary>
        /// <param name="printSettingInfo">印刷設定情報</param>
        /// <param name="almSettingInfo">ALM設定情報</param>
        /// <param name="startFromAPP">どのアプリから来たか</param>
        /// <param name="eleFileInfo">ELEのページ情報</param>
        /// <param name="historyFileInfo">履歴のページ情報</param>
        /// <param name="modelSetting">モデルセッティング情報</param>
        [CLSCompliant(false)]
        public PosterCutSheetModel(
            PrintSettingInfo printSettingInfo,
            ALMSettingInfo almSettingInfo,
            StartFromAPP startFromAPP,
            ELEFile.ELEFileInfo eleFileInfo,
            ELEFile.ELEHistoryFileInfo historyFileInfo,
            ModelSetting modelSetting)
            : base(printSettingInfo, almSettingInfo, eleFileInfo, historyFileInfo, modelSetting)
        {
            // The split counts start from the saved print settings, so a returning session reopens
            // with the grid it had before.
            this.splitColumnCount = printSettingInfo.ELPInfo.PosterSplitColumnCount;
            this.splitRowCount = printSettingInfo.ELPInfo.PosterSplitRowCount;
            // The stored poster totals are zeroed here and rewritten by every read of
            // PrintPageWidth and PrintPageHeight.
            this.ElpSettingInfo.PosterTotalSizeWidth = 0;
            this.ElpSettingInfo.PosterTotalSizeHeight = 0;
            // An empty PageInfo has no print pages, which makes OnPreparationNavigateEditPage take
            // its first-entry branch and build the pages.
            this.PageInfo = new PageInfo();
            this.startFromAPP = startFromAPP;
        }
        #endregion

        #region public property

        /// <summary>
        /// Gets or sets SelectedThumbnail.
        /// </summary>
        public Thumbnail SelectedThumbnail { get; set; }

        /// <summary>
        /// Gets or sets 縦分割数
        /// </summary>
        public int SplitRowCount
        {
            get { return this.splitRowCount; }
            // Assigning the count does not move any page. The split-change paths call
            // UpdatePhysicalPagesPosition after setting it.
            set { this.splitRowCount = value; }
        }

        /// <summary>
        /// Gets or sets 横分割数
        /// </summary>
        public int SplitColumnCount
        {
            get { return this.splitColumnCount; }
            set { this.splitColumnCount = value; }
        }

        /// <summary>
        /// Gets プリントプレビューの横のページ幅.
        /// </summary>
        public double PrintPageWidth
        {
            get
            {
                // The first physical page's OrgWidth is taken as the width of every sheet. When
                // there are no print pages or physical pages, the null-conditional chain yields no
                // value and the width is 0.
                double? original = this.PrintPageCollection.FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault()?.OrgWidth;

                if (!original.HasValue)
                {
                    return 0;
                }

                // In gap mode the sheets sit side by side with a gap between them. With a sheet
                // 200 wide, 3 columns and a gap of 10, the total is 200*3 + 10*2 = 620.
                if (this.UseGapQuantity)
                {
                    this.ElpSettingInfo.PosterTotalSizeWidth = (original.Value * this.SplitColumnCount) + (this.PixelGapQuantity * (this.SplitColumnCount - 1));
                    return this.ElpSettingInfo.PosterTotalSizeWidth;
                }

                // In borderless mode each sheet after the first adds only its width minus glue and
                // overlap. With a sheet 200 wide, glue 20, overlap 10 and 3 columns, the total is
                // (200-30)*2 + 200 = 540.
                if (this.IsBorderless)
                {
                    this.ElpSettingInfo.PosterTotalSizeWidth = ((original.Value - (this.PixelGlueWidth + this.PixelOverlapWidth)) * (this.SplitColumnCount - 1)) + original.Value;
                    return this.ElpSettingInfo.PosterTotalSizeWidth;
                }

                // With margins, each following sheet also loses the cut strip and both side
                // margins. With a sheet 200 wide, glue 20, cut 10, margins 10+10 and 3 columns,
                // the total is (200-50)*2 + 200 = 500. This getter also writes
                // PosterTotalSizeWidth, so every read updates the stored setting.
                this.ElpSettingInfo.PosterTotalSizeWidth = ((original.Value - (this.PixelGlueWidth + this.PixelCutWidth + this.PrinterMargin.SumHorizontalThickness())) * (this.SplitColumnCount - 1)) + original.Value;
                return this.ElpSettingInfo.PosterTotalSizeWidth;
            }
        }

        /// <summary>
        /// Gets プリントプレビューの横のページ高さ.
        /// </summary>
        public double PrintPageHeight
        {
            get
            {
                // Works like PrintPageWidth on the vertical axis, using OrgHeight, SplitRowCount
                // and the vertical margin sum, and it writes PosterTotalSizeHeight on every read.
                double? original = this.PrintPageCollection.FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault()?.OrgHeight;

                if (!original.HasValue)
                {
                    return 0;
                }

                if (this.UseGapQuantity)
                {
                    this.ElpSettingInfo.PosterTotalSizeHeight = (original.Value * this.SplitRowCount) + (this.PixelGapQuantity * (this.SplitRowCount - 1));
                    return this.ElpSettingInfo.PosterTotalSizeHeight;
                }

                if (this.IsBorderless)
                {
                    // With a sheet 300 high, glue 20, overlap 10 and 2 rows, the borderless total
                    // is (300-30)*1 + 300 = 570.
                    this.ElpSettingInfo.PosterTotalSizeHeight = ((original.Value - (this.PixelGlueWidth + this.PixelOverlapWidth)) * (this.SplitRowCount - 1)) + original.Value;
                    return this.ElpSettingInfo.PosterTotalSizeHeight;
                }

                this.ElpSettingInfo.PosterTotalSizeHeight = ((original.Value - (this.PixelGlueWidth + this.PixelCutWidth + this.PrinterMargin.SumVerticalThickness())) * (this.SplitRowCount - 1)) + original.Value;
                return this.ElpSettingInfo.PosterTotalSizeHeight;
            }
        }

        /// <summary>
        /// Gets PixelGapQuantity.
        /// </summary>
        public double PixelGapQuantity
        {
            get { return this.ElpSettingInfo.PixelGapQuantity; }
        }

        /// <summary>
        /// Gets a value indicating whether棒のり.
        /// </summary>
        public bool IsGlueOn
        {
            // PixelCutWidth reads this, so the cut strip exists only while stick glue is on.
            get { return this.ElpSettingInfo.SelectedGlue == Elp.Defines.Glue.CobOn; }
        }

        /// <summary>
        /// Gets or sets PixelGlueWidth.
        /// </summary>
        public double PixelGlueWidth
        {
            get
            {
                if (this.IsBorderless)
                {
                    // Borderless sheets have no printer margin, so the stored glue width is used
                    // as is.
                    return this.ElpSettingInfo.PixelGlueWidth;
                }

                // With margins, the getter returns the stored width minus the left margin, while
                // the setter stores the raw value, so setting X and reading it back gives X minus
                // PrinterMargin.Left. The stored minimum is 10 mm plus the largest margin, and
                // UpdatePrinterMargin makes all sides equal, so the returned width is at least 10
                // mm.
                return this.ElpSettingInfo.PixelGlueWidth - this.PrinterMargin.Left;
            }

            set
            {
                this.ElpSettingInfo.PixelGlueWidth = value;
            }
        }

        /// <summary>
        /// Gets PixelCutWidth.
        /// </summary>
        public override double PixelCutWidth
        {
            get
            {
                if (!this.IsGlueOn)
                {
                    // With glue off, the cut width comes from FIXED_CUT_WIDTH_MILLI_GLUEOFF (0
                    // mm), so neither the page offsets nor the logical page insets in
                    // UpdatePhysicalPagesPosition make room for a cut strip.
                    return SizeUnitConvertUtil.ConvertToPixel(FIXED_CUT_WIDTH_MILLI_GLUEOFF, SizeUnitTypes.Millimeter);
                }

                // With glue on, the cut strip is FIXED_CUT_WIDTH_MILLI (10 mm), converted to
                // pixels on every read.
                return SizeUnitConvertUtil.ConvertToPixel(FIXED_CUT_WIDTH_MILLI, SizeUnitTypes.Millimeter);
            }
        }

        /// <summary>
        /// Gets PixelOverlapWidth.
        /// </summary>
        public double PixelOverlapWidth
        {
            // The overlap is 3 mm in pixels. Only the borderless layout, the borderless total size
            // and the widened borderless trim in CalcImageTrimRectForPrint use it.
            get { return SizeUnitConvertUtil.ConvertToPixel(FIXED_OVETLAP_WIDTH_MILLI, SizeUnitTypes.Millimeter); }
        }

        /// <summary>
        /// Gets ガイドラインを書くことができて、原紙の上下余白を除いた該当エリア.
        /// </summary>
        public double GuideLineAreaHeight
        {
            get
            {
                // In portrait the paper height is the guide strip height. In any other orientation
                // the paper width is used, because the sheet is turned.
                double h = CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION).Equals(Defines.CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P) ? this.PaperHeigth : this.PaperWidth;

                // Guide strips are drawn only inside the printable area, so the top and bottom
                // margins are removed unless printing is borderless.
                if (!this.IsBorderless)
                {
                    h = h - this.PrinterMargin.Top - this.PrinterMargin.Bottom;
                }

                return h;
            }
        }

        /// <summary>
        /// Gets ガイドラインを書くことができて、原紙の左右余白を除いた該当エリア.
        /// </summary>
        public double GuideLineAreaWidth
        {
            get
            {
                // This mirrors GuideLineAreaHeight: portrait takes PaperWidth, other orientations
                // take PaperHeigth, and the side margins are removed when printing is not
                // borderless.
                double w = CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION).Equals(Defines.CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P) ? this.PaperWidth : this.PaperHeigth;

                if (!this.IsBorderless)
                {
                    w = w - this.PrinterMargin.Left - this.PrinterMargin.Right;
                }

                return w;
            }
        }

        /// <summary>
        /// Gets 印刷の回数.
        /// </summary>
        public override int TotalPrintPageCount
        {
            get
            {
                // Only physical pages marked IsSelected count, so unselected sheets of the poster
                // are left out of the print count.
                return this.PhysicalPageCollection.Where(pp => pp.IsSelected).Count();
            }
        }
        #endregion

        #region public method

        /// <summary>
        /// 糊代の幅の値が変わる.
        /// </summary>
        /// <param name="pixelWidth">Selected pixel width</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public void GlueWidthChanged(double pixelWidth, bool undoredo)
        {
            // A null command means the clamped width equals the current one, and then no undo
            // step, repositioning or notification happens.
            ElpInfoChangeCommand command = this.GetGlueWidthCommand(pixelWidth);

            if (command != null)
            {
                CompositeCommands cCommand = new CompositeCommands(new List<EditSnapShot>());
                // UndoObjectPosition builds a command only when undoredo is false. It records the
                // image position before the change so that undoing the glue change also puts the
                // image back after the refit moves it.
                cCommand.SetListCommand(this.UndoObjectPosition(undoredo), command);
                this.OperationMgr.Do(cCommand, undoredo);
                // Pages are moved for the new glue width, and the default refit rescales the image
                // to the new poster size.
                this.UpdatePhysicalPagesPosition();
                this.NotifyPropertyChanged(nameof(this.PixelGlueWidth));
            }
        }

        /// <summary>
        /// 糊代の幅の変更制御を行う.
        /// </summary>
        /// <param name="pixelWidth">Selected pixel width</param>
        /// <returns>Elp.Command.EditImageCommands.ElpInfoChangeCommand command</returns>
        public ElpInfoChangeCommand GetGlueWidthCommand(double pixelWidth)
        {
            // max
            if (pixelWidth < this.minPixelGlueWidth)
            {
                // The requested width is clamped to minPixelGlueWidth..maxPixelGlueWidth. Both
                // fields are 0 until SetDefualtSetting or UpdateGlueWidth sets them, and then any
                // positive width is clamped to 0.
                pixelWidth = this.minPixelGlueWidth;
            }
            else if (this.maxPixelGlueWidth < pixelWidth)
            {
                pixelWidth = this.maxPixelGlueWidth;
            }

            // 同じ場合はNG
            if (DoubleExtensions.SafeEquals(this.PixelGlueWidth, pixelWidth))
            {
                // An equal value is written straight to storage and null is returned, so no undo
                // step is recorded for a change that has no effect.
                this.PixelGlueWidth = pixelWidth;
                return null;
            }

            // The element name recorded here is what Undo and Redo compare against
            // nameof(PixelGlueWidth) to know which views to refresh.
            EditInfoContainer editInfoContainer = new PosterEditInfoContainer();
            editInfoContainer.ElpSettingInfo = this.ElpSettingInfo;
            editInfoContainer.ElpElementName = nameof(this.PixelGlueWidth);
            // The source is the raw stored width, not the margin-adjusted getter value, so undo
            // puts back exactly what was stored.
            editInfoContainer.SrcOption = this.ElpSettingInfo.PixelGlueWidth;
            editInfoContainer.DstOption = pixelWidth;
            EditSnapShot snapshot = new EditSnapShot(this.PageInfo, editInfoContainer);

            return new ElpInfoChangeCommand(snapshot);
        }

        /// <summary>
        /// 該当貼り合わせ間隔が変更する.
        /// </summary>
        /// <param name="pixelGapQuantity">貼り合わせ間隔</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public void GapQuanityChanged(double pixelGapQuantity, bool undoredo)
        {
            // Unlike the glue width, the gap command is built for any value, even an unchanged
            // one, so every call that records undo adds an undo step.
            ElpInfoChangeCommand command = this.GetGapQuanityCommand(pixelGapQuantity);
            if (command != null)
            {
                CompositeCommands cCommand = new CompositeCommands(new List<EditSnapShot>());
                cCommand.SetListCommand(this.UndoObjectPosition(undoredo), command);
                this.OperationMgr.Do(cCommand, undoredo);
                this.UpdatePhysicalPagesPosition();
                this.NotifyPropertyChanged(nameof(this.PixelGapQuantity));
            }
        }

        /// <summary>
        /// 該当貼り合わせ間隔が変更コマンドを実行する.
        /// </summary>
        /// <param name="pixelGapQuantity">貼り合わせ間隔</param>
        /// <returns>Elp.Command.EditImageCommands.ElpInfoChangeCommand command</returns>
        public ElpInfoChangeCommand GetGapQuanityCommand(double pixelGapQuantity)
        {
            EditInfoContainer editInfoContainer = new EditInfoContainer();
            editInfoContainer.ElpSettingInfo = this.ElpSettingInfo;
            // Undo and Redo recognise this command by the element name and then reposition pages
            // and refresh the total size and gap bindings.
            editInfoContainer.ElpElementName = nameof(this.PixelGapQuantity);
            editInfoContainer.SrcOption = this.ElpSettingInfo.PixelGapQuantity;
            editInfoContainer.DstOption = pixelGapQuantity;
            EditSnapShot snapshot = new EditSnapShot(this.PageInfo, editInfoContainer);

            return new ElpInfoChangeCommand(snapshot);
        }

        /// <summary>
        /// Set All Page Selected State
        /// </summary>
        public void DefaultSelectedState()
        {
            // Selects every physical page of the first print page. Nothing happens when there are
            // no print pages or the first entry is null.
            if (this.PrintPageCollection.Count > 0)
            {
                var target = this.PrintPageCollection[0];
                if (target == null)
                {
                    return;
                }

                target.PhysicalPageCollection.ToList().ForEach(c => c.IsSelected = true);
            }
        }

        /// <summary>
        /// Unselect Page
        /// </summary>
        private void UnSelectedState()
        {
            // Indexes the first print page without checking the count, so at least one print page
            // must exist. SelectSegment calls this before reselecting.
            var target = this.PrintPageCollection[0];
            if (target == null)
            {
                return;
            }

            target.PhysicalPageCollection.ToList().ForEach(c => c.IsSelected = false);
        }

        /// <summary>
        /// Select Page by PageNo
        /// </summary>
        /// <param name="pageNo">page number</param>
        private void SelectedStateByPageNo(int pageNo)
        {
            if (this.PrintPageCollection[0] != null)
            {
                // pageNo is 1-based: page 1 is index 0, and a pageNo larger than the page count is
                // out of range.
                this.PrintPageCollection[0].PhysicalPageCollection[pageNo - 1].IsSelected = true;
            }
        }

        /// <summary>
        /// OnPreparationNavigateEditPage
        /// </summary>
        /// <param name="imageInfoList">画像情報のリスト</param>
        /// <param name="fileManageCollection">ファイル管理</param>
        /// <param name="transitionMode">選択から来る時、検証タブとプリントタブから編集に戻る時、履歴から編集に戻る時</param>
        public override void OnPreparationNavigateEditPage(List<ImageInfo> imageInfoList, ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            // 印刷ページのサイズではなく編集ページのサイズチェックでページ追加を行っていて瞬時に印刷ページサイズと一致しない場合があるので
            // ImageCollectionCountで判断するのはやめる。
            if (this.PageInfo == null || this.PageInfo.PrintPageCollection == null || this.PageInfo.PrintPageCollection.Count == 0)
            {
                // Pages are built only on the first entry or after they were cleared. Later
                // entries go to the else branch and only undo the print-setting conversion.
                this.PageInfo = this.CreatePageInfo(ref imageInfoList, fileManageCollection, transitionMode);

                // 検証タブとプリントタブから編集に戻る時及び履歴から編集に戻る時、サムネイルのチェック状態を保持して初期化する
                string orientation = string.Empty;
                if (transitionMode == TransitionMode.FileOpen || transitionMode == TransitionMode.History)
                {
                    // Returning from a file or history: the thumbnail whose file matches the
                    // image's PNG path becomes SelectedThumbnail again. The lookup assumes such a
                    // thumbnail exists, because targetXpsFileManagement is dereferenced without a
                    // null check.
                    Pages.ImageInfo originalImageInfo = this.ImageInfoCollection[0];
                    XpsFileManagement targetXpsFileManagement = fileManageCollection.FirstOrDefault(fm =>
                        fm.ThumbnailCollection.Any(thumbnail => thumbnail.ImageFileName == originalImageInfo.PngFilePath));
                    this.SelectedThumbnail = targetXpsFileManagement.ThumbnailCollection.FirstOrDefault(x => x.ImageFileName == originalImageInfo.PngFilePath);
                }

                // Hooks property and collection change events on the images and logical pages that
                // were just created. Dispose removes them.
                this.SetImageInfoChangedAction();

                orientation = string.Empty;
                ImageInfo info = this.ImageInfoCollection.First();

                // A newly uploaded image chooses the orientation from its shape. 300x400 and
                // 400x400 give portrait, and 500x400 gives landscape. The change is applied
                // without an undo entry.
                if (transitionMode == TransitionMode.FileUpload)
                {
                    if (DoubleExtensions.SafeLessThan(info.Width, info.Height) || DoubleExtensions.SafeEquals(info.Width, info.Height))
                    {
                        // 縦長もしくは正方形
                        orientation = CpptOperations.GetDispNameFromName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION, Defines.CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                    }
                    else
                    {
                        // 横長
                        orientation = CpptOperations.GetDispNameFromName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION, Defines.CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                    }

                    this.PageOrientationChange(orientation, true);
                }
                else
                {
                    // In the other modes the orientation already stored in the CPPT is only
                    // cached, so later undo and redo compare against it.
                    this.curPageOrientation = CpptOperations.GetCurrentDispName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION);
                }

                // Defaults (media size, borderless, split-count search, glue width) are applied
                // once per ModelSetting. Later entries reload the saved poster settings instead.
                if (!this.ModelSetting.IsDefaultSettingLoaded)
                {
                    this.SetDefualtSetting(info);
                    this.ModelSetting.IsDefaultSettingLoaded = true;
                }
                else
                {
                    // 設定読込
                    this.SetPosterModelSetting(info, transitionMode);
                }

                // 差込み印刷では別途PrintRangeを仕様しているため、基本的にPoster設定前でPrintRangeを呼び出さない。
                if (transitionMode != TransitionMode.FileOpen && transitionMode != TransitionMode.History)
                {
                    // Fresh layouts are repositioned with a refit, and the print range is reset to
                    // cover every sheet.
                    this.UpdatePhysicalPagesPosition();
                    this.ResetPrintRange();
                }
                else
                {
                    // Files and history keep their saved image position, so there is no
                    // repositioning here. The range is reset only when it is "all pages" with no
                    // text saved.
                    if (this.ElpSettingInfo.PrintRange == PrintRangeTypes.PrintAll && string.IsNullOrEmpty(this.ElpSettingInfo.PrintRangeText))
                    {
                        this.ResetPrintRange();
                    }

                    // The size bindings are still notified so that the view shows the restored
                    // poster dimensions.
                    this.NotifyPropertyChanged(nameof(this.PrintPageWidth));
                    this.NotifyPropertyChanged(nameof(this.PrintPageHeight));
                }

                // After setup the edit page starts with undo and redo turned off, so setup steps
                // cannot be undone.
                this.IsEditPageCanUndoRedo = false;
            }
            else
            {
                // On re-entry the print-setting flag is cleared first, so that GetSavePrintPages
                // and GetTotalImageTrimRect go back to the edit-layout branches, and then the
                // per-page copies are folded back into the first page.
                this.isPrintSettingPage = false;
                this.ConvertBackPrintPagesToPrinSettingPage(this.PageInfo.PrintPageCollection);
            }
        }

        /// <summary>
        /// 編集モードから各遷移モード(選択、印刷、プレビュー、履歴、切取)に遷移する前の処理をする
        /// </summary>
        /// <param name="imageInfoList">画像情報のリスト</param>
        /// <param name="fileManageCollection">ファイル管理</param>
        /// <param name="transitionMode">選択から来る時、検証タブとプリントタブから編集に戻る時、履歴から編集に戻る時</param>
        public override void OnNavigateEditPage(List<ImageInfo> imageInfoList, ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            this.SetColor();
        }

        /// <summary>
        /// 印刷設定画面へ切り替え可能か判定する
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="obj">The information about error occurs.</param>
        /// <returns>切り替え可能ならtrue</returns>
        public override bool CanSwitchPrintSettingPage(ref int errorCode, ref object[] obj)
        {
            bool result = true;
            errorCode = 0;
            obj = new object[] { };

            if (this.IsTrimmingMode)
            {
                // Trimming mode is ended as a side effect, even when the check below refuses the
                // switch.
                this.IsTrimmingMode = false;
            }

            if (this.IsBorderless)
            {
                // In borderless mode the image's top-left and bottom-right corners are compared
                // with the poster area grown by BorderlessArea on every side. If any comparison
                // holds, the switch is refused with errorCode 67.
                ImageInfo originalImageInfo = this.ImageInfoCollection[0];

                if (DoubleExtensions.SafeLessThan(-this.BorderlessArea.Width, originalImageInfo.Points[PointDefine.LEFT_TOP_INDEX].X) ||
                    DoubleExtensions.SafeLessThan(-this.BorderlessArea.Height, originalImageInfo.Points[PointDefine.LEFT_TOP_INDEX].Y) ||
                    DoubleExtensions.SafeMoreThan(this.PrintPageWidth + this.BorderlessArea.Width, originalImageInfo.Points[PointDefine.RIGHT_BOTTOM_INDEX].X) ||
                    DoubleExtensions.SafeMoreThan(this.PrintPageHeight + this.BorderlessArea.Height, originalImageInfo.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y))
                {
                    errorCode = 67;
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// 印刷１へ遷移したのち印刷設定の画面の高さをセットする。
        /// </summary>
        public override void OnNavigatePrintSettingPage()
        {
            this.PrintPreviewDesignHeight();
        }

        /// <summary>
        /// ページ見開き情報制御のセットを行う
        /// </summary>
        public override void OnPreparationNavigatePrintSettingPage()
        {
            // Clears the selection and trimming so that no handles or trim state carry into the
            // print-setting layout.
            this.SelectedImageInfoCollection.Clear();
            this.IsTrimmingMode = false;
            if (this.UseGapQuantity)
            {
                // In gap mode the sheets do not overlap, so the print guide is forced off.
                this.ElpSettingInfo.SelectedPrintGuide = PrintGuide.CobOff;
            }

            // The edit image's TrimRect is saved first, because the conversion below replaces the
            // first page's TrimRect with only the part on that sheet.
            // ConvertBackPrintPagesToPrinSettingPage and GetTotalImageTrimRect use this saved
            // rectangle.
            LogicalPage targetLogicalPage = this.PageInfo.PrintPageCollection[0].PhysicalPageCollection[0].PageElementCollection[0] as LogicalPage;
            this.editPageTrimRect = targetLogicalPage.ObjectCollection[0].TrimRect;
            // The flag must be set before the conversion. It switches GetSavePrintPages,
            // ClearSavePrintPages and GetTotalImageTrimRect to their print-setting branches.
            this.isPrintSettingPage = true;
            this.ConvertPrintPagesToPrintSettingPage(this.PageInfo.PrintPageCollection);
        }

        /// <summary>
        /// 原稿タブ制御のセットを行う
        /// </summary>
        public void OnPreparationNavigateLayoutSelectPage()
        {
            // The undo history is dropped together with the page collections, so no command is
            // left to replay against emptied pages.
            this.OperationMgr.ClearUnDoReDo();
            if (this.PageInfo != null)
            {
                this.PageInfo.ClearAllCollections();
            }
        }

        /// <summary>
        /// 印刷データ作成の時渡す情報
        /// </summary>
        /// <returns>印刷ページを返す</returns>
        public override IList<PrintPage> GetSavePrintPages()
        {
            if (!this.isPrintSettingPage)
            {
                // Outside the print-setting layout the pages are already in edit form, and the
                // base behaviour applies.
                return base.GetSavePrintPages();
            }

            // The pages returned by CloneRestorePrintPage are converted back to the edit layout
            // and returned, while this.PageInfo keeps its per-sheet copies for the print-setting
            // view.
            IList<PrintPage> copyedPrintPage = RestoreInfoUtil.CloneRestorePrintPage(this.PageInfo.PrintPageCollection);

            this.ConvertBackPrintPagesToPrinSettingPage(copyedPrintPage);

            return copyedPrintPage;
        }

        /// <summary>
        /// ページ情報を開放する
        /// </summary>
        /// <param name="printPageCollection">印刷ページ情報</param>
        public override void ClearSavePrintPages(IList<PrintPage> printPageCollection)
        {
            if (!this.isPrintSettingPage)
            {
                base.ClearSavePrintPages(printPageCollection);
            }
            else
            {
                // Disposes each page returned by GetSavePrintPages, skipping null entries, and
                // then empties the list, so the caller must not use those pages again.
                printPageCollection.ToList().ForEach(i => i?.Dispose());
                printPageCollection.Clear();
            }
        }

        /// <summary>
        /// 画像情報コレクションに含まれている画像情報から最大のトリミング矩形を取得する。
        /// </summary>
        /// <returns>印刷設定用のUIだったら編集ページのトリミング領域を、ポスター設定処理の後だったら論理ページのトリミング領域を返す。</returns>
        public Rect GetTotalImageTrimRect()
        {
            if (this.isPrintSettingPage)
            {
                // In the print-setting layout the first page's TrimRect covers only its own sheet,
                // so the rectangle saved before the conversion is returned.
                return this.editPageTrimRect;
            }
            else
            {
                // 論理ページのトリミング領域だが常に1つだけしか作っていないためClothPageInfoと同じexcludeBlankRectを返却
                return (this.PageInfo.PrintPageCollection[0].PhysicalPageCollection[0].PageElementCollection[0] as LogicalPage).ObjectCollection[0].TrimRect;
            }
        }
        #endregion

        #region #周ーパブリック制御ー

        /// <summary>
        /// fitコマンドに関連した処理を行わせる
        /// </summary>
        /// <param name="param">fitコマンドパラメータ</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public override void Fit(object param, bool undoredo = false)
        {
            // The parameter must be a boxed bool, and anything else is ignored. true fits the
            // image inside the area and false makes it cover the area.
            if (param == null || !(param is bool))
            {
                return;
            }

            bool isInscribed = (bool)param;
            // The fit is recorded for undo unless undoredo is true. UpdatePhysicalPagesPosition
            // and SetDefualtSetting call it with undo turned off.
            OperationCommandBase command = this.CreateFitCommand(isInscribed);
            this.OperationMgr.Do(command, undoredo);
            this.SetGapsInfomation();
            this.NotifyPropertyChanged(nameof(this.CPPT));
        }

        /// <summary>
        /// fitコマンドに関連した処理を行わせる
        /// </summary>
        /// <param name="isInscribed">Fit方式</param>
        /// <returns>fitコマンド</returns>
        private OperationCommandBase CreateFitCommand(bool isInscribed)
        {
            var snapshotList = new List<EditSnapShot>();

            // The target is the whole poster from PrintPageWidth and PrintPageHeight, not one
            // sheet, and those reads also refresh the stored poster totals.
            double targetSizeWidth = this.PrintPageWidth;
            double targetSizeHeight = this.PrintPageHeight;

            if (this.IsBorderless == false)
            {
                // With margins, the margins are removed once from the whole poster size so that
                // the image fits inside the printable area.
                targetSizeWidth -= this.PrinterMargin.SumHorizontalThickness();
                targetSizeHeight -= this.PrinterMargin.SumVerticalThickness();
            }
            else
            {
                // ボーダレスの場合はフィットの計算に糊代無しの原稿範囲内にFitにするため糊代サイズを含める
                targetSizeWidth += this.BorderlessArea.Width * 2;
                // In borderless mode the bleed area is added on both sides, so a covering fit
                // reaches past the paper edge.
                targetSizeHeight += this.BorderlessArea.Height * 2;
            }

            Rect targetRect = new Rect(0, 0, targetSizeWidth, targetSizeHeight);

            ImageInfo originalImageInfo = this.ImageInfoCollection.First();

            // With a target of 540x760 and an image of 1000x1000, the width scale is 0.54 and the
            // height scale 0.76. Inscribed takes 0.54 and gives 540x540. Covering takes 0.76 and
            // gives 760x760.
            double widthScale = targetSizeWidth / originalImageInfo.Width;
            double heightScale = targetSizeHeight / originalImageInfo.Height;
            double scale = isInscribed == true ? Math.Min(widthScale, heightScale) : Math.Max(widthScale, heightScale);

            // Originalサイズ
            Size orgSize = new Size(originalImageInfo.Width, originalImageInfo.Height);

            // Scaleしたサイズ
            Size saledSize = new Size(originalImageInfo.Width * scale, originalImageInfo.Height * scale);

            /*  貼り合わせ間隔、糊代設定が変更時にFitすると
                範囲外へ画像の端が出る不具合 対応
             */
            // 編集ページの幅と高さ－→スケールした画像ウィドとハイトを引く
            double defWidth = targetSizeWidth - saledSize.Width;
            // The leftover space is split evenly later. In the inscribed example above it is 0
            // across and 220 down. In the covering example it is -220 across and 0 down, which
            // becomes a negative offset.
            double defHeight = targetSizeHeight - saledSize.Height;

            // 小数点が出る場合がある。小数点が出ると位置がずれる可能性が有る
            defWidth = defWidth.ToHalfAdjust(5);
            defHeight = defHeight.ToHalfAdjust(5);

            // 差異の中間位置+多い場合の差異
            // 左と上になるので位置調整かける。
            Point difPoint = new Point(0, 0);

            // ボーダレス設定であれば、bordeless分だけかける
            if (this.IsBorderless)
            {
                // Borderless layouts start from minus the bleed, because the target area begins
                // that far outside the paper.
                difPoint.X = -this.BorderlessArea.Width;
                difPoint.Y = -this.BorderlessArea.Height;
            }

            // Half the leftover centres the image. For the inscribed example the offset is (0,
            // 110), and for the covering example it is (-110, 0), so the image overhangs equally
            // on both sides.
            difPoint.X += defWidth / 2;
            difPoint.Y += defHeight / 2;

            EditInfoContainer editInfo = new EditInfoContainer();
            editInfo.Scale = scale;
            // The source scale, position and size are recorded so that FitCommand can restore the
            // image on undo.
            editInfo.SrcScale = originalImageInfo.ScaleRate;
            editInfo.SrcPos = new Point(originalImageInfo.Left, originalImageInfo.Top);
            editInfo.SrcSize = orgSize;
            editInfo.DstSize = saledSize;

            ////  postRectを(fitのRect)+差異にする
            editInfo.PostRect = new Rect(difPoint, saledSize);

            // EditObjectIndex locates the image in ImageInfoCollection when the command is
            // replayed.
            editInfo.EditObjectIndex = this.ImageInfoCollection.IndexOf(originalImageInfo);
            editInfo.PageRect = targetRect;
            editInfo.Target = originalImageInfo;

            EditSnapShot snap = new EditSnapShot(originalImageInfo, editInfo);
            snapshotList.Add(snap);

            // A fit always holds exactly one snapshot, because only the first image in the
            // collection is fitted.
            return new FitCommand(snapshotList);
        }

        /// <summary>
        /// マージンカットを行う
        /// </summary>
        /// <param name="param">param</param>
        /// <param name="generalTranfrom">GeneralTransformのリスト</param>
        public override void MarginCut(object param, List<GeneralTransform> generalTranfrom)
        {
            List<EditSnapShot> sanpShotList = new List<EditSnapShot>();

            // Margin cut measures against the first print page's own size, less the margins when
            // printing is not borderless.
            double pageWidth = this.PageInfo.PrintPageCollection[0].Width;
            double pageHeight = this.PageInfo.PrintPageCollection[0].Height;
            if (this.IsBorderless == false)
            {
                pageWidth -= this.PrinterMargin.SumHorizontalThickness();
                pageHeight -= this.PrinterMargin.SumVerticalThickness();
            }

            Rect pageRect = new Rect(0, 0, pageWidth, pageHeight);

            for (int i = 0; i < this.SelectedImageInfoCollection.Count; i++)
            {
                ImageInfo imgInfo = this.SelectedImageInfoCollection[i];
                // Only images whose trim still covers the whole original and which have blank
                // margins (see ExecuteObjMarginCut) are cut.
                if (this.ExecuteObjMarginCut(imgInfo))
                {
                    // 編集ページが無いので編集ページのマージンカットはすることができない。
                    if (this.GetLogicalPage(imgInfo) == null)
                    {
                        // An image with no logical page has no page to measure against, so it is
                        // skipped.
                        continue;
                    }

                    // The matrix, clip, top-left and size are recorded before the cut, so undo can
                    // put the image back where it was.
                    EditInfoContainer editInfoContainer = new EditInfoContainer()
                    {
                        EditObjectIndex = this.ImageInfoCollection.IndexOf(imgInfo),
                        SrcClip = imgInfo.Clip,
                        Target = imgInfo,
                        SrcTransformMatrix = imgInfo.Matrix,
                        SrcPos = imgInfo.Points[PointDefine.LEFT_TOP_INDEX],
                        SrcObjectWidth = imgInfo.Width,
                        SrcObjectHeight = imgInfo.Height,
                        PageRect = pageRect
                    };

                    // マージンカットのアンドゥを行うとき左上の位置が変わってしまうのでマージンカットの前に左上の位置を保持しておく。
                    EditSnapShot sanpShot = new EditSnapShot(this.SelectedImageInfoCollection[i], editInfoContainer);
                    sanpShotList.Add(sanpShot);
                }
            }

            // All qualifying images go into one MarginCutCommand, so one undo step reverts them
            // together. With no qualifying image, nothing is recorded.
            if (sanpShotList.Any())
            {
                MarginCutCommand marginCutCommand = new MarginCutCommand(sanpShotList);
                this.OperationMgr.Do(marginCutCommand);
                this.SetGapsInfomation();
                this.NotifyPropertyChanged(nameof(this.CPPT));
            }
        }

        /// <summary>
        /// 選択されているオブジェクト（画像）が移動する
        /// </summary>
        /// <param name="param">移動するとき、新規印刷タブのみ利用するパラメータ</param>
        public override void Move(object param)
        {
            // A drag needs at least one source recorded by HoldImageMoveSource and a double scale.
            // Otherwise the call does nothing.
            if (this.DragDropSourceList == null || this.DragDropSourceList.Count == 0 || !(param is double))
            {
                return;
            }

            List<EditSnapShot> sanpShotList = new List<EditSnapShot>();
            double scale = (double)param;
            // The page rectangle comes from the first print page, less the margins when printing
            // is not borderless, and is given to every snapshot.
            double pageWidth = this.PageInfo.PrintPageCollection[0].Width;
            double pageHeight = this.PageInfo.PrintPageCollection[0].Height;

            if (!this.IsBorderless)
            {
                pageWidth -= this.PrinterMargin.SumHorizontalThickness();
                pageHeight -= this.PrinterMargin.SumVerticalThickness();
            }

            // Each drag source, with its destination filled in by HoldImageMoveDestination at the
            // same index, becomes one snapshot in a single move command.
            foreach (MoveTargetSource temp in this.DragDropSourceList)
            {
                var targetObject = (ImageInfo)temp.SrcElement;

                EditInfoContainer editInfoContainer = new EditInfoContainer()
                {
                    SrcContainer = temp.SrcElementContainer,
                    DragStartPos = temp.BeginPos,
                    DstContainer = temp.DstElementContainer,
                    DragEndPos = temp.EndPos,
                    Scale = scale,
                    SrcPos = new Point(temp.SrcElement.Left, temp.SrcElement.Top),
                    Target = targetObject,
                    EditObjectIndex = this.ImageInfoCollection.IndexOf(targetObject),
                    PageRect = new Rect(0, 0, pageWidth, pageHeight)
                };

                EditSnapShot sanpShot = new EditSnapShot(temp.SrcElement, editInfoContainer);
                sanpShotList.Add(sanpShot);
            }

            if (sanpShotList.Any())
            {
                ImageMoveCommand moveCommand = new ImageMoveCommand(sanpShotList);
                this.OperationMgr.Do(moveCommand);
                // The drag list is cleared only after the command ran, so the next drag starts
                // from an empty list.
                this.DragDropSourceList.Clear();
                this.SetGapsInfomation();
                // Marks the poster as moved, which makes GetAlmTag add TILE_MOVED.
                this.ALMSettingInfo.PosterObjectMoved = true;
            }
        }

        /// <summary>
        /// GapsInfomationを設定
        /// </summary>
        private void SetGapsInfomation()
        {
        }

        /// <summary>
        ///  直前にUndoしたコマンドを取り消し（「やり直し」）します。
        /// </summary> 
        public override void Redo()
        {
            // With nothing to redo, the view is not notified either.
            if (!this.OperationMgr.CanRedo)
            {
                return;
            }

            // The command is read before Redo runs, because afterwards it is no longer the next
            // redo command.
            IUndoRedoCommand nextRedoCommand = this.OperationMgr.NextRedoCommand;
            this.OperationMgr.Redo();
            this.SetColor();

            // Only composite commands carry setting changes that need cached state resynced. Other
            // commands just get the view notifications at the end.
            if (nextRedoCommand is CompositeCommands)
            {
                foreach (OperationCommandBase cCommand in ((CompositeCommands)nextRedoCommand).GetListCommand())
                {
                    // CPPT変更
                    if (cCommand is CpptChangeCommand)
                    {
                        List<CpptElement> cpptElement = ((CpptChangeCommand)cCommand).CpptElementList;

                        for (int i = 0; i < cpptElement.Count; i++)
                        {
                            CpptElement cpptElementValue = cpptElement[i];
                            string cpptElementName = cpptElementValue.ElementName;
                            // Redo applies the after-value (DstOptionValue), where Undo reads the
                            // before-value (SrcOptionValue).
                            string srcCpptElement = cpptElementValue.DstOptionValue;

                            // Borderless, media size and orientation all change sheet geometry, so
                            // pages are repositioned and the image is refit.
                            if (cpptElementName.Equals(CPPTDefine.PAGE_BORDERLESS)
                             || cpptElementName.Equals(CPPTDefine.PAGE_MEDIA_SIZE)
                             || cpptElementName.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                this.UpdatePhysicalPagesPosition();
                            }

                            // メディアタイプ
                            if (cpptElementName.Equals(CPPTDefine.PAGE_MEDIA_TYPE))
                            {
                                // The media type cache is updated before the conflict check, which
                                // then compares against the CPPT without forcing or refitting.
                                this.curMediaType = srcCpptElement;
                                this.NotifyPropertyChanged("MEDIA_TYPE_CHANGE");
                                this.UpdateConflictChange(forced: false, executeFit: false);
                            }

                            // 用紙方向
                            if (cpptElementName.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                this.curPageOrientation = srcCpptElement;
                                this.NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
                            }

                            // 周囲のり代なし
                            if (cpptElementName.Equals(CPPTDefine.PAGE_BORDERLESS))
                            {
                                // IsBorderless is flipped rather than set from the element's
                                // value, so it stays in step only while each replayed borderless
                                // command changes the state exactly once.
                                this.IsBorderless = !this.IsBorderless;
                                this.NotifyPropertyChanged("PAGE_BORDERLESS_CHANGE");
                                // Redo refits the image after a borderless change. Undo does not,
                                // because its composite also holds the command that restores the
                                // image position.
                                this.UpdateConflictChange(forced: true, executeFit: true);
                            }
                        }
                    }
                    else if (cCommand is MediaSizeCommand)
                    {
                        // The cached media size becomes the command's destination display name. A
                        // custom size also brings back its micrometre width and height.
                        this.curMediaSize = ((MediaSizeCommand)cCommand).DstMediaSize;

                        // カスタム
                        if (CpptOperations.GetNameFromDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, this.curMediaSize).Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            this.CurMicrometerCustomWidth = ((MediaSizeCommand)cCommand).DstCustomMediaSizeWidth;
                            this.CurMicrometerCustomHeight = ((MediaSizeCommand)cCommand).DstCustomMediaSizeHeight;
                        }

                        this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
                        this.UpdateConflictChange(forced: true, executeFit: true);
                    }
                    else if (cCommand is SplitCountChangeCommand)
                    {
                        // The split counts are set from the command before the range reset and
                        // repositioning, because both read the counts.
                        this.SplitRowCount = ((SplitCountChangeCommand)cCommand).DstSplitRowCount;
                        this.SplitColumnCount = ((SplitCountChangeCommand)cCommand).DstSplitColumnCount;
                        this.ResetPrintRange();
                        this.UpdatePhysicalPagesPosition();
                    }
                    else if (cCommand is ElpInfoChangeCommand)
                    {
                        ElpInfoChangeCommand comm = (ElpInfoChangeCommand)cCommand;
                        // ElpInfoChangeCommand carries either the gap or the glue width, and the
                        // name recorded when it was built decides which bindings are refreshed.
                        if (comm.ElpElementName.Equals(nameof(this.PixelGapQuantity)))
                        {
                            this.UpdatePhysicalPagesPosition();
                            this.NotifyPropertyChanged(nameof(this.PrintPageWidth));
                            this.NotifyPropertyChanged(nameof(this.PrintPageHeight));
                            this.NotifyPropertyChanged(nameof(this.PixelGapQuantity));
                        }

                        if (comm.ElpElementName.Equals(nameof(this.PixelGlueWidth)))
                        {
                            this.UpdatePhysicalPagesPosition();
                            this.NotifyPropertyChanged(nameof(this.PixelGlueWidth));
                        }
                    }
                }
            }

            // ビューをアップデート
            this.NotifyPropertyChanged(nameof(this.ImageInfoCollection));
            // Both image and page collections are notified after every redo, whatever the command
            // was.
            this.NotifyPropertyChanged(nameof(this.PhysicalPageCollection));
        }

        /// <summary>
        /// イメージを拡大縮小
        /// </summary>
        /// <param name="param">scaleのパラメータ</param>
        /// <param name="scalingInfoList">ScalingInfoのリスト</param>
        /// <param name="skipStack">拡大縮小コマンド中にCPPTを拡大縮小した時の処理</param>
        public override void Scaling(object param, IList<ScalingInfo> scalingInfoList, bool skipStack = false)
        {
            // Nothing is done without scaling info or a selected image.
            if (scalingInfoList == null || scalingInfoList.Count == 0 || this.SelectedImageInfoCollection.Count == 0)
            {
                return;
            }

            List<EditSnapShot> snapshotList = new List<EditSnapShot>();
            // Every snapshot gets the same page rectangle: the first print page less margins when
            // printing is not borderless.
            double pageWidth = this.PageInfo.PrintPageCollection[0].Width;
            double pageHeight = this.PageInfo.PrintPageCollection[0].Height;
            if (this.IsBorderless == false)
            {
                pageWidth -= this.PrinterMargin.SumHorizontalThickness();
                pageHeight -= this.PrinterMargin.SumVerticalThickness();
            }

            Rect pageRect = new Rect(0, 0, pageWidth, pageHeight);
            foreach (ScalingInfo si in scalingInfoList)
            {
                // Each ScalingInfo keeps its transform, ratio, new rectangle and whether that
                // rectangle includes the gap, and its source top-left is recorded for undo.
                EditInfoContainer editInfoContainer = new EditInfoContainer()
                {
                    Gt = si.Transform,
                    Scale = si.ScaleRatio,
                    PostRect = si.NewImageInfoRect,
                    IsPostRectIncludeGap = si.IsIncludeGap,
                    Target = si.ImageInfo,
                    EditObjectIndex = this.ImageInfoCollection.IndexOf(si.ImageInfo),
                    SrcPos = si.ImageInfo.Points[PointDefine.LEFT_TOP_INDEX],
                    PageRect = pageRect
                };

                snapshotList.Add(new EditSnapShot(si.ImageInfo, editInfoContainer));
            }

            if (snapshotList.Any())
            {
                IUndoRedoCommand scaleCommand;
                // A size change from the dialog (ObjectsSizeChange) uses the free-layout scale
                // command, flagged as coming from the dialog. Handle scaling uses ScaleCommand.
                if (param is ObjectsSizeChange)
                {
                    scaleCommand = new ScaleCommandForFreelayoutMode(snapshotList);
                    ((ScaleCommandForFreelayoutMode)scaleCommand).DstIsScalChangeByDialog = true;
                }
                else
                {
                    scaleCommand = new ScaleCommand(snapshotList);
                }

                // skipStack is passed as Do's undoredo flag, so true runs the scale without
                // recording an undo step.
                this.OperationMgr.Do(scaleCommand, skipStack);

                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// トリミング矩形が変更された時の処理
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="topLeft">Left top point</param>
        /// <param name="bottomRight">Bottom right point</param>
        /// <param name="gt">expected transform</param>
        public void Trimming(object sender, Point topLeft, Point bottomRight, GeneralTransform gt)
        {
            // Every update while the trim frame is dragged first undoes the previous trimming
            // command, so one trimming session leaves a single undo step. The flag is set after
            // each new command below.
            if (this.IsTrimmingUndoCommandSet)
            {
                ////　最後のトリミングコマンドをアンドゥ
                this.OperationMgr.Undo();
            }

            ImageInfo targetImageInfo = this.SelectedImageInfoCollection.FirstOrDefault();
            // All four trim edges are compared within 0.00001. A rectangle equal to the current
            // trim, or no selected image, records nothing.
            double error = 0.00001d;
            if (targetImageInfo == null || (DoubleExtensions.SafeEquals(targetImageInfo.TrimRect.Left, topLeft.X, error)
                                         && DoubleExtensions.SafeEquals(targetImageInfo.TrimRect.Top, topLeft.Y, error)
                                         && DoubleExtensions.SafeEquals(targetImageInfo.TrimRect.Right, bottomRight.X, error)
                                         && DoubleExtensions.SafeEquals(targetImageInfo.TrimRect.Bottom, bottomRight.Y, error)))
            {
                return;
            }

            EditInfoContainer editInfoContainer = new EditInfoContainer();
            // The clip is the four corners in clockwise order from the top-left. topLeft (10,20)
            // and bottomRight (110,220) give (10,20), (110,20), (110,220), (10,220).
            editInfoContainer.DstClip = new[]
            {
                topLeft,
                new Point(bottomRight.X, topLeft.Y),
                bottomRight,
                new Point(topLeft.X, bottomRight.Y)
            };
            editInfoContainer.EditObjectIndex = this.ImageInfoCollection.IndexOf(targetImageInfo);
            editInfoContainer.SrcClip = this.SelectedImageInfoCollection[0].Clip;
            editInfoContainer.Target = targetImageInfo;
            editInfoContainer.Gt = gt;
            // The printer margin, matrix, top-left and size are stored so that TrimmingCommand can
            // rebuild or revert the image around the new clip.
            editInfoContainer.PrinterMargin = this.PrinterMargin;
            editInfoContainer.SrcTransformMatrix = targetImageInfo.Matrix;
            editInfoContainer.SrcPos = targetImageInfo.Points[PointDefine.LEFT_TOP_INDEX];
            editInfoContainer.SrcObjectWidth = targetImageInfo.Width;
            editInfoContainer.SrcObjectHeight = targetImageInfo.Height;
            // The page rectangle is the first print page less the margins when printing is not
            // borderless, the same rule Move and Scaling use.
            double pageWidth = this.PageInfo.PrintPageCollection[0].Width;
            double pageHeight = this.PageInfo.PrintPageCollection[0].Height;
            if (!this.IsBorderless)
            {
                pageWidth -= this.PrinterMargin.SumHorizontalThickness();
                pageHeight -= this.PrinterMargin.SumVerticalThickness();
            }

            editInfoContainer.PageRect = new Rect(0, 0, pageWidth, pageHeight);
            var snapshot = new EditSnapShot(this.PageInfo, editInfoContainer);

            TrimmingCommand trimmingCommand = new TrimmingCommand(snapshot);                  ////　新トリミングコマンドを実行
            this.OperationMgr.Do(trimmingCommand);
            // Set only after the command has run. The next Trimming call relies on it to undo this
            // command before adding another one.
            this.IsTrimmingUndoCommandSet = true;

            this.SetGapsInfomation();
            this.NotifyPropertyChanged(nameof(this.CPPT));
        }

        /// <summary>
        /// 直前に行なった操作を取り消し（「元に戻す」）、一つ過去の操作を表示します
        /// </summary> 
        public override void Undo()
        {
            if (!this.OperationMgr.CanUndo)
            {
                return;
            }

            // The command is read before Undo runs, because afterwards it is no longer the next
            // undo command.
            IUndoRedoCommand nextUndoCommand = this.OperationMgr.NextUndoCommand;
            this.OperationMgr.Undo();
            this.SetColor();

            if (nextUndoCommand is CompositeCommands)
            {
                foreach (OperationCommandBase cCommand in ((CompositeCommands)nextUndoCommand).GetListCommand())
                {
                    // CPPT変更
                    if (cCommand is CpptChangeCommand)
                    {
                        List<CpptElement> cpptElement = ((CpptChangeCommand)cCommand).CpptElementList;

                        for (int i = 0; i < cpptElement.Count; i++)
                        {
                            CpptElement cpptElementValue = cpptElement[i];
                            string cpptElementName = cpptElementValue.ElementName;
                            string srcCpptElement = cpptElementValue.SrcOptionValue;

                            if (cpptElementName.Equals(CPPTDefine.PAGE_BORDERLESS)
                             || cpptElementName.Equals(CPPTDefine.PAGE_MEDIA_SIZE)
                             || cpptElementName.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                // Pages are repositioned without a refit, because the same
                                // composite holds the position-restore command from
                                // UpdateObjectPosition and a refit would overwrite the restored
                                // position.
                                this.UpdatePhysicalPagesPosition(false);
                            }

                            // メディアタイプ
                            if (cpptElementName.Equals(CPPTDefine.PAGE_MEDIA_TYPE))
                            {
                                this.curMediaType = srcCpptElement;
                                this.NotifyPropertyChanged("MEDIA_TYPE_CHANGE");
                                this.UpdateConflictChange(forced: false, executeFit: false);
                            }

                            // 用紙方向
                            if (cpptElementName.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                this.curPageOrientation = srcCpptElement;
                                this.NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
                            }

                            // 周囲のり代なし
                            if (cpptElementName.Equals(CPPTDefine.PAGE_BORDERLESS))
                            {
                                this.IsBorderless = !this.IsBorderless;
                                this.NotifyPropertyChanged("PAGE_BORDERLESS_CHANGE");
                                // The borderless state is flipped back and margins and bleed are
                                // recomputed with forced true, but without refitting, so the
                                // restored image position stays.
                                this.UpdateConflictChange(forced: true, executeFit: false);
                            }
                        }
                    }
                    else if (cCommand is MediaSizeCommand)
                    {
                        // The cached media size returns to the command's source display name, and
                        // a custom size gets its previous micrometre dimensions back.
                        this.curMediaSize = ((MediaSizeCommand)cCommand).SrcMediaSize;

                        // カスタム
                        if (CpptOperations.GetNameFromDispName(this.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, this.curMediaSize).Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            this.CurMicrometerCustomWidth = ((MediaSizeCommand)cCommand).SrcCustomMediaSizeWidth;
                            this.CurMicrometerCustomHeight = ((MediaSizeCommand)cCommand).SrcCustomMediaSizeHeight;
                        }

                        this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
                        // The previous glue width is written before the conflict update.
                        // UpdateGlueWidth then clamps it to the restored paper's limits instead of
                        // clamping the width chosen for the other paper.
                        this.ElpSettingInfo.PixelGlueWidth = ((MediaSizeCommand)cCommand).SrcPixelGlueWidth;
                        this.UpdateConflictChange(forced: true, executeFit: false);
                    }
                    else if (cCommand is SplitCountChangeCommand)
                    {
                        // The previous split counts come back before the range reset and the
                        // repositioning, which both depend on them.
                        this.SplitRowCount = ((SplitCountChangeCommand)cCommand).SrcSplitRowCount;
                        this.SplitColumnCount = ((SplitCountChangeCommand)cCommand).SrcSplitColumnCount;
                        this.ResetPrintRange();
                        this.UpdatePhysicalPagesPosition(false);
                    }
                    else if (cCommand is ElpInfoChangeCommand)
                    {
                        ElpInfoChangeCommand comm = (ElpInfoChangeCommand)cCommand;
                        if (comm.ElpElementName.Equals(nameof(this.PixelGapQuantity)))
                        {
                            this.UpdatePhysicalPagesPosition(false);
                            this.NotifyPropertyChanged(nameof(this.PrintPageWidth));
                            this.NotifyPropertyChanged(nameof(this.PrintPageHeight));
                            this.NotifyPropertyChanged(nameof(this.PixelGapQuantity));
                        }

                        if (comm.ElpElementName.Equals(nameof(this.PixelGlueWidth)))
                        {
                            this.UpdatePhysicalPagesPosition(false);
                            this.NotifyPropertyChanged(nameof(this.PixelGlueWidth));
                        }
                    }
                }
            }

            // ビューをアップデート
            this.NotifyPropertyChanged(nameof(this.ImageInfoCollection));
            this.NotifyPropertyChanged(nameof(this.PhysicalPageCollection));
        }

        /// <summary>
        /// Move to Right
        /// </summary>
        /// <param name="movingValue">Moving value</param>
        /// <returns>判定結果</returns>
        public bool ObjectMoveRight(double movingValue)
        {
            // The right limit is the first print page's width, less the side margins when printing
            // is not borderless.
            double pageWidth = this.PageInfo.PrintPageCollection[0].Width;

            if (!this.IsBorderless)
            {
                pageWidth -= this.PrinterMargin.SumHorizontalThickness();
            }

            // When all objects are out of range, the keyboard can't move.
            if (!this.HasMovableObject(imageInfo => imageInfo.Left >= pageWidth - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                // Returns false when trimming, when nothing is selected, or when any selected
                // image already has Left at or past pageWidth minus
                // OBJECT_OVERLAP_LOGICALPAGE_MIN.
                return false;
            }

            // The selected image with the largest Left decides the step, and all selected images
            // move together by the same amount so their relative layout is kept.
            ImageInfo comparingImage = this.SelectedImageInfoCollection.ToList().OrderByDescending(item => item.Left).ToList().FirstOrDefault();
            Point afterMovePoint = new Point(comparingImage.Left + movingValue, comparingImage.Top);

            if (this.IsObjectOutPrintPage(comparingImage, afterMovePoint))
            {
                // When that image would leave the page, the step is cut so that its Left lands
                // exactly at pageWidth minus the minimum overlap. With pageWidth 1000 and the
                // minimum written m, an image at Left 900 asked to move 200 moves 100 - m instead.
                double recalculateMovingValue = pageWidth - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN - comparingImage.Left;
                this.SelectedImageInfoCollection.ForEach(item => item.Left += recalculateMovingValue);
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item => item.Left += movingValue);
            }

            // Keyboard moves also set the moved flag read by GetAlmTag. The undo step is recorded
            // later by ArrowKeyUp.
            this.ALMSettingInfo.PosterObjectMoved = true;
            return true;
        }

        /// <summary>
        /// Move to Up
        /// </summary>
        /// <param name="movingValue">Moving value</param>
        /// <returns>判定結果</returns>
        public bool ObjectMoveUp(double movingValue)
        {
            // When all objects are out of range, the keyboard can't move.
            if (!this.HasMovableObject(imageInfo => imageInfo.Top + imageInfo.Height <= EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                // Returns false when trimming, with no selection, or when any selected image's
                // bottom edge is already at or above OBJECT_OVERLAP_LOGICALPAGE_MIN.
                return false;
            }

            // The selected image with the highest bottom edge (smallest Top + Height) decides how
            // far the group may go up.
            ImageInfo comparingImage = this.SelectedImageInfoCollection.ToList().OrderBy(item => item.Top + item.Height).ToList().FirstOrDefault();
            Point afterMovePoint = new Point(comparingImage.Left, comparingImage.Top - movingValue);

            if (this.IsObjectOutPrintPage(comparingImage, afterMovePoint))
            {
                // The cut step leaves exactly the minimum overlap visible at the top. With Top 30
                // and Height 100 the group moves 130 - m, so that image ends with its bottom edge
                // at m.
                double calcurateMovingValue = comparingImage.Top + comparingImage.Height - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN;
                this.SelectedImageInfoCollection.ForEach(item => item.Top -= calcurateMovingValue);
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item => item.Top -= movingValue);
            }

            this.ALMSettingInfo.PosterObjectMoved = true;
            return true;
        }

        /// <summary>
        /// Move to Down
        /// </summary>
        /// <param name="movingValue">Moving value</param>
        /// <returns>判定結果</returns>
        public bool ObjectMoveDown(double movingValue)
        {
            // The bottom limit is the first print page's height, less the vertical margins when
            // printing is not borderless.
            double pageHeight = this.PageInfo.PrintPageCollection[0].Height;

            if (!this.IsBorderless)
            {
                pageHeight -= this.PrinterMargin.SumVerticalThickness();
            }

            // When all objects are out of range, the keyboard can't move.
            if (!this.HasMovableObject(imageInfo => imageInfo.Top >= pageHeight - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                // Returns false when trimming, with no selection, or when any selected image's Top
                // is already at or below pageHeight minus the minimum overlap.
                return false;
            }

            // Confirmation
            ImageInfo comparingImage = this.SelectedImageInfoCollection.ToList().OrderByDescending(item => item.Top).ToList().FirstOrDefault();
            // The selected image with the largest Top decides the step, because it reaches the
            // bottom limit first.
            Point afterMovePoint = new Point(comparingImage.Left, comparingImage.Top + movingValue);

            if (this.IsObjectOutPrintPage(comparingImage, afterMovePoint))
            {
                // The cut step puts that image's Top exactly at pageHeight minus the minimum
                // overlap. With pageHeight 1400 and Top 1300, a requested 200 becomes 100 - m.
                double calcurateMovingValue = pageHeight - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN - comparingImage.Top;
                this.SelectedImageInfoCollection.ForEach(item => item.Top += calcurateMovingValue);
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item => item.Top += movingValue);
            }

            this.ALMSettingInfo.PosterObjectMoved = true;
            return true;
        }

        /// <summary>
        /// Move to Left
        /// </summary>
        /// <param name="movingValue">Moving value</param>
        /// <returns>判定結果</returns>
        public bool ObjectMoveLeft(double movingValue)
        {
            // When all objects are out of range, the keyboard can't move.
            if (!this.HasMovableObject(imageInfo => imageInfo.Left + imageInfo.Width <= EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                // Returns false when trimming, with no selection, or when any selected image's
                // right edge is already at or left of the minimum overlap.
                return false;
            }

            // The selected image with the leftmost right edge (smallest Left + Width) decides the
            // step.
            ImageInfo comparingImage = this.SelectedImageInfoCollection.ToList().OrderBy(item => item.Left + item.Width).ToList().FirstOrDefault();
            Point afterMovePoint = new Point(comparingImage.Left - movingValue, comparingImage.Top);

            if (this.IsObjectOutPrintPage(comparingImage, afterMovePoint))
            {
                // The cut step leaves that image's right edge exactly at the minimum overlap. With
                // Left 40 and Width 100, the group moves 140 - m to the left.
                double calcurateMovingValue = comparingImage.Left - EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN + comparingImage.Width;
                this.SelectedImageInfoCollection.ForEach(item => item.Left -= calcurateMovingValue);
            }
            else
            {
                this.SelectedImageInfoCollection.ForEach(item => item.Left -= movingValue);
            }

            this.ALMSettingInfo.PosterObjectMoved = true;
            return true;
        }

        /// <summary>
        /// オブジェクトカーソル移動キーを離した時
        /// </summary>
        public void ArrowKeyUp()
        {
            // Key moves change Left and Top directly in ObjectMove*. Here each entry in
            // KeyMoveSourceList, holding its begin and end positions, becomes one snapshot, so a
            // whole key press becomes a single undo step.
            List<EditSnapShot> sanpShotList = new List<EditSnapShot>();
            foreach (MoveTargetSource temp in this.KeyMoveSourceList)
            {
                ImageInfo targetObject = (ImageInfo)temp.SrcElement;
                EditInfoContainer editInfoContainer = new EditInfoContainer()
                {
                    SrcContainer = temp.SrcElementContainer,
                    DstContainer = temp.DstElementContainer,
                    Target = targetObject,
                    EditObjectIndex = this.ImageInfoCollection.IndexOf(targetObject),
                    SrcPos = temp.BeginPos,
                    DstPos = temp.EndPos
                };

                EditSnapShot sanpShot = new EditSnapShot(temp.SrcElement, editInfoContainer);
                sanpShotList.Add(sanpShot);
            }

            if (sanpShotList.Any())
            {
                // The command is built only when entries exist, and the list is cleared after it
                // runs so that the next key press starts fresh.
                ArrowKeyMoveCommands moveCommand = new ArrowKeyMoveCommands(sanpShotList);
                this.OperationMgr.Do(moveCommand);
                this.NotifyPropertyChanged(nameof(this.SelectedImageInfoCollection));
                this.KeyMoveSourceList.Clear();
                this.SetGapsInfomation();
            }
        }

        /// <summary>
        /// 「すべて選択」など一括で対象を選択状態とする場合は、
        /// Click1,Click2＋Shift Clickにより、機能が異なる。
        /// </summary>
        public void SelectAllObject()
        {
            // Select-all is ignored in trimming mode, where the selection must stay on the image
            // being trimmed.
            if (this.SelectedImageInfoCollection == null || this.IsTrimmingMode)
            {
                return;
            }

            // The selection is rebuilt from ImageInfoCollection rather than added to, so no image
            // appears in it twice.
            this.SelectedImageInfoCollection.Clear();

            foreach (ImageInfo imageInfo in this.ImageInfoCollection)
            {
                this.SelectedImageInfoCollection.Add(imageInfo);
            }
        }

        /// <summary>
        /// almのタグ情報を設定します
        /// </summary>
        /// <param name="cfgMgr">ConfigManager</param>
        /// <returns>タグコレクション</returns>
        public override List<ALMManager.ALMTag> GetAlmTag(ConfigManagement cfgMgr)
        {
            List<ALMManager.ALMTag> almTag = base.GetAlmTag(cfgMgr);
            almTag.Add(ALMManager.ALMTag.PRINT_TILE);
            // Tags are read from the first image on the first logical page, which is the poster
            // image in the edit layout.
            ImageInfo targetImage = (this.PageInfo.PrintPageCollection[0].PhysicalPageCollection[0].PageElementCollection[0] as LogicalPage).ObjectCollection[0] as ImageInfo;

            ELPSettingInfo settingInfo = this.ElpSettingInfo;
            ObservableCollection<Config.XpsFileManagement> fileMngCol = cfgMgr.FileManageCollection;

            if (this.IsBorderless)
            {
                // Borderless printing adds TILE_NOMARGIN.
                almTag.Add(ALMManager.ALMTag.TILE_NOMARGIN);
            }

            var selectFiles = fileMngCol.Where(mgr => mgr.IsSelected == true && mgr.ThumbnailCollection.Any(thumbnail =>
                                              this.ImageInfoCollection.Any(ii => ii.PngFilePath.Equals(thumbnail.ImageFileName))));

            if (selectFiles != null)
            {
                List<Config.XpsFileManagement> target = selectFiles.ToList();
            }

            // 注意！印刷ページの横幅と一致していないことを確認するのをやめた。編集ページのトリミング矩形が空でなければタグを設定する。
            // (理由) 印刷ページの横幅の計算はマージンを差し引いたりしているが、マージンカットボタンの場合はマージンのサイズを半分ぐらい保持している場合があるので問題が起きる。
            Thickness skippedPrinterMargin = targetImage.IsCutDriverMargin ? this.PrinterMargin : new Thickness();
            // TILE_TRIMMING is added when the saved edit trim, plus the driver margins when the
            // image has IsCutDriverMargin, differs from the original size in width or height. With
            // OrgWidth 1000, margins 10+10 and a trim width of 980, the widths match.
            if (!DoubleExtensions.SafeEquals(this.editPageTrimRect.Width + skippedPrinterMargin.SumHorizontalThickness(), targetImage.OrgWidth) ||
                !DoubleExtensions.SafeEquals(this.editPageTrimRect.Height + skippedPrinterMargin.SumVerticalThickness(), targetImage.OrgHeight))
            {
                almTag.Add(ALMManager.ALMTag.TILE_TRIMMING);
            }

            // TrimRectの計算は補正近くと同様。
            if (targetImage.MarginThickness != new Thickness(0) && this.editPageTrimRect.Equals(targetImage.ExcludeBlankRect))
            {
                // TILE_CUTMARGIN is added when the image has a non-zero margin thickness and the
                // saved trim equals ExcludeBlankRect.
                almTag.Add(ALMManager.ALMTag.TILE_CUTMARGIN);
            }

            // Reading these also rewrites the stored poster totals. They are then adjusted in the
            // same way CreateFitCommand adjusts its target, so that TILE_FIT can be checked
            // against the fit size.
            double printPageWidth = this.PrintPageWidth;
            double printPageHeight = this.PrintPageHeight;
            if (!this.IsBorderless)
            {
                printPageWidth -= this.PrinterMargin.SumHorizontalThickness();
                printPageHeight -= this.PrinterMargin.SumVerticalThickness();
            }
            else
            {
                printPageWidth += this.BorderlessArea.Width * 2;
                printPageHeight += this.BorderlessArea.Height * 2;
            }

            // TILE_FIT is added when one image dimension equals the target and the other does not
            // exceed it, which covers an inscribed fit that fills either width or height.
            if ((DoubleExtensions.SafeEquals(targetImage.Width, printPageWidth) && !DoubleExtensions.SafeMoreThan(targetImage.Height, printPageHeight)) ||
                (!DoubleExtensions.SafeMoreThan(targetImage.Width, printPageWidth) && DoubleExtensions.SafeEquals(targetImage.Height, printPageHeight)))
            {
                almTag.Add(ALMManager.ALMTag.TILE_FIT);
            }

            // A custom media size in the CPPT adds TILE_CUSTOMSIZE.
            if (CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE) == Defines.CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)
            {
                almTag.Add(ALMManager.ALMTag.TILE_CUSTOMSIZE);
            }

            // Overlapped and separated are exclusive: the gap mode always adds one of
            // TILE_OVERLAPPED or TILE_SEPERATED.
            if (!this.UseGapQuantity)
            {
                almTag.Add(ALMManager.ALMTag.TILE_OVERLAPPED);
            }
            else
            {
                almTag.Add(ALMManager.ALMTag.TILE_SEPERATED);
            }

            // Six or more rows or columns add TILE_DIV_6TO10. The counts are read from
            // ElpSettingInfo, not from the model fields.
            if (settingInfo.PosterSplitRowCount >= 6 || settingInfo.PosterSplitColumnCount >= 6)
            {
                almTag.Add(ALMManager.ALMTag.TILE_DIV_6TO10);
            }

            // TILE_PASTEPRINT is added when the print guide is on.
            if (settingInfo.SelectedPrintGuide == PrintGuide.CobOn)
            {
                almTag.Add(ALMManager.ALMTag.TILE_PASTEPRINT);
            }

            // Any unselected sheet on the first print page adds TILE_SELECTED.
            if (this.PrintPageCollection[0].PhysicalPageCollection.Any(pp => !pp.IsSelected))
            {
                almTag.Add(ALMManager.ALMTag.TILE_SELECTED);
            }

            if (this.ALMSettingInfo.PosterObjectMoved)
            {
                almTag.Add(ALMManager.ALMTag.TILE_MOVED);
            }

            return almTag;
        }

        /// <summary>
        /// Hold Image Destination (MoveInfo)
        /// </summary>
        /// <param name="targetElement">target element</param>
        /// <param name="dragPos">Drag position</param>
        public void HoldImageMoveSource(IOperationInfo targetElement, Point dragPos)
        {
            // Records where a drag starts. HoldImageMoveDestination later fills in the destination
            // of the entry at the same index, and Move turns the list into one command.
            MoveTargetSource info = new MoveTargetSource()
            {
                SrcElementContainer = this.GetLogicalPage((ImageInfo)targetElement),
                SrcElement = targetElement,
                BeginPos = dragPos
            };

            this.DragDropSourceList.Add(info);
        }

        /// <summary>
        /// Hold Image Destination (MoveInfo)
        /// </summary>
        /// <param name="elementDroppedContainer">SrcElementContainer</param>
        /// <param name="dropPos">drag end position</param>
        /// <param name="index">index of image (shift multi select)</param>
        public void HoldImageMoveDestination(IPageElementContainer elementDroppedContainer, Point dropPos, int index)
        {
            // An index past the end of the recorded sources is ignored, so a drop never creates an
            // entry of its own.
            if (this.DragDropSourceList == null || this.DragDropSourceList.Count == 0 || this.DragDropSourceList.Count <= index)
            {
                return;
            }

            this.DragDropSourceList[index].DstElementContainer = elementDroppedContainer;
            this.DragDropSourceList[index].EndPos = dropPos;
        }

        /// <summary>
        /// Hold Image ArrowKeyMoveSource (MoveInfo)
        /// </summary>
        /// <param name="targetItem">target item</param>
        public void HoldImageKeyMoveSource(IOperationInfo targetItem)
        {
            // The begin position is the image's current Left and Top, taken before ObjectMove*
            // changes them.
            MoveTargetSource info = new MoveTargetSource()
            {
                SrcElementContainer = this.GetLogicalPage((ImageInfo)targetItem),
                SrcElement = targetItem,
                BeginPos = new Point(targetItem.Left, targetItem.Top)
            };

            this.KeyMoveSourceList.Add(info);
        }

        /// <summary>
        /// Hold Image ArrowKeyMoveDestination(MoveInfo)
        /// </summary>
        /// <param name="index">index of image (shift multi select)</param>
        public void HoldImageKeyMoveDestination(int index)
        {
            // The index is checked only against KeyMoveSourceList, so SelectedImageInfoCollection
            // must have at least as many entries in the same order.
            if (this.KeyMoveSourceList == null || this.KeyMoveSourceList.Count <= index || index < 0)
            {
                return;
            }

            // The end container and position are read from the selection after the key move,
            // pairing by index with the source recorded earlier.
            this.KeyMoveSourceList[index].DstElementContainer = this.GetLogicalPage(this.SelectedImageInfoCollection[index]);
            this.KeyMoveSourceList[index].EndPos = new Point(this.SelectedImageInfoCollection[index].Left, this.SelectedImageInfoCollection[index].Top);
        }

        /// <summary>
        /// 印刷プレビューの高さを計算して、viewmodeにセットする
        /// </summary>
        public void PrintPreviewDesignHeight()
        {
        }

        #endregion

        #region #共通制御#

        /// <summary>
        /// 周囲のり代なし設定を変更する
        /// </summary>
        /// <param name="cppt">CanonPrintingPrintTicket</param>
        /// <param name="dstBorderless">dstBorderlessの値</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        [CLSCompliant(false)]
        public override void PageBorderlessChanged(CanonPrintingPrintTicket cppt, Borderless dstBorderless, bool undoredo = false)
        {
            // An empty composite means the borderless value did not change, and then nothing is
            // recorded or recomputed.
            CompositeCommands compositeCommand = this.GetPageBorderlessCommand(cppt, dstBorderless);

            if (compositeCommand != null && compositeCommand.GetListCommand().Any())
            {
                // The position-restore command is appended so that undoing the borderless change
                // also puts the image back after the refit.
                compositeCommand.SetListCommand(this.UndoObjectPosition(undoredo));
                this.OperationMgr.Do(compositeCommand, undoredo);
                // forced true recomputes margins, glue limits, bleed and page positions with a
                // refit, even when the CPPT check finds no further conflict.
                this.UpdateConflictChange(forced: true);
                this.NotifyPropertyChanged("PAGE_BORDERLESS_CHANGE");
            }
        }

        /// <summary>
        /// Whether the margin cut can be executed or not.
        /// </summary>
        /// <returns>判定結果</returns> 
        public override bool CanExecuteMarginCut()
        {
            if (this.SelectedImageInfoCollection != null && !this.IsResizeProcessing && !this.IsDragProcessing && !this.IsTrimmingMode)
            {
                // Checks the first image in the collection, not the selection, so the button state
                // does not depend on which image is selected.
                ImageInfo targetImageInfo = this.ImageInfoCollection.FirstOrDefault();
                if (targetImageInfo == null)
                {
                    return false;
                }

                return this.ExecuteObjMarginCut(targetImageInfo);
            }

            return false;
        }

        /// <summary>
        /// Whether the image can be rotated or not.
        /// </summary>
        /// <param name="rotateAngle">回転方向</param>
        /// <returns>判定結果</returns>
        public override bool CanExecuteRotate(int rotateAngle)
        {
            // Rotation is offered only while exactly one image is selected and no resize, drag or
            // trimming is in progress.
            if (this.SelectedImageInfoCollection != null && this.SelectedImageInfoCollection.Count == CanRotateImageCount && !this.IsResizeProcessing && !this.IsDragProcessing && !this.IsTrimmingMode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Whether the trimming can be executed or not.
        /// </summary>
        /// <returns>Execute sucess or not</returns>
        public override bool CanExecuteTrimming()
        {
            return !this.IsDragProcessing && !this.IsResizeProcessing;
        }
        #endregion

        #region #ポスター専用制御

        /// <summary>
        /// 貼り合せ行数変更処理を行う。
        /// </summary>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public void SplitRawCountChange(bool undoredo)
        {
            // Without print pages there is nothing to resize.
            if (this.PageInfo.PrintPageCollection.Any() == false)
            {
                return;
            }

            // An unchanged count does nothing in a normal call. With undoredo true the change
            // always runs, which SetDefualtSetting needs after writing the count itself.
            if (this.ElpSettingInfo.PosterSplitRowCount == this.SplitRowCount && undoredo == false)
            {
                return;
            }

            // The old count is kept before the field is overwritten, because SplitCountChange
            // records it as the undo source.
            int splitRawCountBefore = this.SplitRowCount;
            this.SplitRowCount = this.ElpSettingInfo.PosterSplitRowCount;
            this.SplitCountChange(splitRawCountBefore, this.SplitColumnCount, undoredo);
            // Repositioning with the default refit makes the image cover the new poster size.
            this.UpdatePhysicalPagesPosition();
        }

        /// <summary>
        /// 貼り合せ列数変更処理を行う。
        /// </summary>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public void SplitColmunCountChange(bool undoredo)
        {
            if (this.PageInfo.PrintPageCollection.Any() == false)
            {
                return;
            }

            if (this.ElpSettingInfo.PosterSplitColumnCount == this.SplitColumnCount && undoredo == false)
            {
                return;
            }

            // Same as the row path: the old column count becomes the undo source, and the field
            // takes the new value before repositioning.
            int splitColumnCountBefore = this.SplitColumnCount;
            this.SplitColumnCount = this.ElpSettingInfo.PosterSplitColumnCount;
            this.SplitCountChange(this.SplitRowCount, splitColumnCountBefore, undoredo);
            this.UpdatePhysicalPagesPosition();
        }

        /// <summary>
        /// Change SplitCount.
        /// </summary>
        /// <param name="SplitRowCount">Vertical Split count</param>
        /// <param name="SplitColumnCount">Horizon Split count</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public void SplitCountChange(int SplitRowCount, int SplitColumnCount, bool undoredo)
        {
            // The destination counts are always read from ElpSettingInfo. The parameters carry
            // only the counts before the change.
            int dstSplitRowCount = this.ElpSettingInfo.PosterSplitRowCount;
            int dstSplitColumnCount = this.ElpSettingInfo.PosterSplitColumnCount;

            string orientation = Config.CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION);

            PosterEditInfoContainer editInfoContainer = new PosterEditInfoContainer();
            editInfoContainer.SrcSplitRowCount = SplitRowCount;
            editInfoContainer.SrcSplitColumnCount = SplitColumnCount;
            editInfoContainer.DstSplitRowCount = dstSplitRowCount;
            editInfoContainer.DstSplitColumnCount = dstSplitColumnCount;
            editInfoContainer.PaperWidth = this.PaperWidth;
            editInfoContainer.PaperLength = this.PaperHeigth;
            editInfoContainer.SrcOrientation = orientation;
            editInfoContainer.SrcIsBorderless = this.IsBorderless;
            editInfoContainer.EditObjectCollention = this.ImageInfoCollection;
            editInfoContainer.PrinterMargin = this.PrinterMargin;
            // The first image's position, scale and size are stored so that undo can restore the
            // image along with the grid.
            editInfoContainer.SrcPos = new Point(this.ImageInfoCollection[0].Left, this.ImageInfoCollection[0].Top);
            editInfoContainer.SrcScale = this.ImageInfoCollection[0].ScaleRate;
            editInfoContainer.SrcObjectHeight = this.ImageInfoCollection[0].Height;
            editInfoContainer.SrcObjectWidth = this.ImageInfoCollection[0].Width;

            var snapshot = new EditSnapShot(this.PageInfo, editInfoContainer);
            SplitCountChangeCommand command = new SplitCountChangeCommand(snapshot);

            List<EditSnapShot> snapList = new List<EditSnapShot>();
            snapList.Add(snapshot);

            // The single command goes into a composite so that Undo and Redo, which only inspect
            // composites, resync the split counts.
            CompositeCommands cCommand = new CompositeCommands(snapList);
            cCommand.SetListCommand(command);
            this.OperationMgr.Do(cCommand, undoredo);
            // The print range is reset to cover every sheet after the count change.
            this.ResetPrintRange();
        }

        /// <summary>
        /// 競合設定による変更処理を行います。
        /// </summary>
        /// <param name="forced">falseの場合、競合による変更があった時だけ行う。</param>
        /// <param name="executeFit">fit処理を実行するかどうか</param>
        public void UpdateConflictChange(bool forced = true, bool executeFit = true)
        {
            bool isChanged = false;

            // メディア名
            string mediaSize = CpptOperations.GetCurrentDispName(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE);
            // When the CPPT media size differs from the cached one, the media change is applied
            // without an undo step.
            if (!this.curMediaSize.Equals(mediaSize))
            {
                CompositeCommands commands = this.GetMediaSizeChangeCommand(mediaSize, true);
                if (commands != null)
                {
                    this.OperationMgr.Do(commands, true);

                    this.NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
                    isChanged = true;
                }
            }

            // ボーダレス設定基準
            bool isBorderless = CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_BORDERLESS).Equals(Defines.CPPTDefine.OPTION_NAME_BORDERLESS_ON) ? true : false;
            // The borderless state from the CPPT wins over the model's flag, and any difference
            // counts as a conflict.
            if (!isBorderless.Equals(this.IsBorderless))
            {
                this.IsBorderless = isBorderless;
                this.NotifyPropertyChanged("PAGE_BORDERLESS_CHANGE");
                isChanged = true;
            }

            // The order matters: margins first, then glue limits (which add the largest margin),
            // then bleed, and finally page positions, which use all three.
            if (isChanged || forced)
            {
                this.UpdatePrinterMargin();
                this.UpdateGlueWidth();
                this.UpdateBorderlessArea();
                this.UpdatePhysicalPagesPosition(executeFit);
            }
        }

        /// <summary>
        /// Change Media Type
        /// </summary>
        /// <param name="dstDispMediaType">dstDisp MediaType</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        /// <returns>メディアタイプが変更されたのならtrueを返します。</returns>
        public override bool MediaTypeChange(string dstDispMediaType, bool undoredo = false)
        {
            if (base.MediaTypeChange(dstDispMediaType, undoredo))
            {
                // Only a real media type change triggers the conflict check, without forcing and
                // without refitting.
                this.UpdateConflictChange(forced: false, executeFit: false);
            }

            return true;
        }

        /// <summary>
        /// オブジェクトの位置を直前の位置へ戻すコマンドを作成する。
        /// </summary>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        /// <returns>オブジェクトの位置を直前の位置へ戻すコマンド</returns>
        public ScaleCommandForPosterMode UndoObjectPosition(bool undoredo)
        {
            ScaleCommandForPosterMode cCommand = null;
            // Built only when undo is being recorded. It captures the image's current position,
            // size and scale so that undoing the composite restores the image after a refit moved
            // it.
            if (undoredo == false)
            {
                // Assumes the first physical page's first logical page holds at least one image,
                // and that this image is the poster image.
                ImageInfo image = (ImageInfo)((LogicalPage)this.PhysicalPageCollection[0].PageElementCollection.First()).ObjectCollection.First();
                EditInfoContainer editInfo = new EditInfoContainer();
                var pos = new Point(image.Left, image.Top);
                var size = new Size(image.Width, image.Height);

                editInfo.Scale = image.ScaleRate;
                editInfo.PostRect = new Rect(pos, size);
                editInfo.Target = image;
                cCommand = new ScaleCommandForPosterMode(new EditSnapShot(this.PageInfo, editInfo));
            }

            return cCommand;
        }

        /// <summary>
        /// 媒体名を変更する
        /// </summary>
        /// <param name="dstDispMediaSize">DispMediaSize</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public override void MediaSizeChange(string dstDispMediaSize, bool undoredo = false)
        {
            CompositeCommands nodeComposite = this.GetMediaSizeChangeCommand(dstDispMediaSize, false);
            if (nodeComposite != null)
            {
                // The restore command is appended to the media change so that one undo puts back
                // both the media size and the image position.
                nodeComposite.SetListCommand(this.UndoObjectPosition(undoredo));
                this.OperationMgr.Do(nodeComposite, undoredo);
                // Margins are updated before the glue width, because the glue limits depend on the
                // largest margin.
                this.UpdatePrinterMargin();
                this.UpdateGlueWidth();
                this.UpdatePhysicalPagesPosition();
            }
        }

        /// <summary>
        /// 用紙方向を変更する
        /// </summary>
        /// <param name="dstDispPageOrientation">DstDispName</param>
        /// <param name="undoredo">コマンド制御.true:Undo/Redoを行わない false:Undo/Redoを行う</param>
        public override void PageOrientationChange(string dstDispPageOrientation, bool undoredo = false)
        {
            CompositeCommands nodeComposite = this.GetPageOrientationChangeCommand(dstDispPageOrientation, false);
            if (nodeComposite != null)
            {
                // The orientation change is paired with the restore command. The glue width is not
                // recomputed here, unlike MediaSizeChange.
                nodeComposite.SetListCommand(this.UndoObjectPosition(undoredo));
                this.OperationMgr.Do(nodeComposite, undoredo);
                this.UpdatePrinterMargin();
                this.UpdatePhysicalPagesPosition();
            }
        }

        /// <summary>
        /// Select All
        /// </summary>
        public void SelectAllSegment()
        {
            this.DefaultSelectedState();
        }

        /// <summary>
        /// Select bool List
        /// </summary>
        /// <param name="selectedPages">Selected Pages</param>
        public void SelectSegment(bool[] selectedPages)
        {
            // Every sheet is cleared first, so only the true entries stay selected afterwards.
            this.UnSelectedState();

            int pageNo = 1;
            foreach (bool item in selectedPages)
            {
                if (item)
                {
                    // Entry i of selectedPages maps to page number i+1, which is index i in the
                    // first print page's physical pages.
                    this.SelectedStateByPageNo(pageNo);
                }

                pageNo++;
            }
        }

        /// <summary>
        /// Get selected page status.
        /// </summary>
        /// <returns>Selecting page</returns>
        public bool[] GetSelectSegment()
        {
            if (this.PrintPageCollection[0] != null)
            {
                // The array follows physical page order, so index i is sheet i in row-major order.
                bool[] result = new bool[this.PrintPageCollection[0].PhysicalPageCollection.Count];
                int count = 0;
                foreach (PhysicalPage item in this.PrintPageCollection[0].PhysicalPageCollection)
                {
                    result[count] = item.IsSelected;

                    count++;
                }

                return result;
            }

            return new bool[0];
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Disposeメソッドの実装
        /// </summary>
        /// <param name="disposing">フラグ</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns at once, so the handlers are removed only once.
            if (this.Disposed)
            {
                return;
            }

            // Unhooking the image and collection events lets the images stop holding a reference
            // to this model.
            if (disposing)
            {
                // 不要なメモリを解放するなら
                this.RemoveImageInfoChangedAction();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// プログラムで使われるデータを作成する
        /// </summary>
        /// <param name="imageInfoList">画像情報のリスト</param>
        /// <param name="fileManageCollection">ファイル管理</param>
        /// <param name="transitionMode">選択から来る時、検証タブとプリントタブから編集に戻る時、履歴から編集に戻る時</param>
        /// <returns>プログラムで使われるデータ</returns>
        protected sealed override PageInfo CreatePageInfo(ref List<ImageInfo> imageInfoList, ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            // The query is lazy and compares every image with SelectedThumbnail.ImageFileName, so
            // SelectedThumbnail must be set before the query runs.
            var targetImageInfo = imageInfoList.Where(i => i.PngFilePath.Equals(this.SelectedThumbnail.ImageFileName));

            if (this.PageInfo == null)
            {
                this.PageInfo = new PageInfo();
            }

            PageInfo pageinfo = this.PageInfo;

            // A file open or a history entry reuses its saved print pages as they are, without
            // building a grid.
            if (transitionMode == TransitionMode.FileOpen)
            {
                foreach (PrintPage printPage in this.ELEFileInfo.PrintPageCollection)
                {
                    pageinfo.PrintPageCollection.Add(printPage);
                }

                return pageinfo;
            }
            else if (transitionMode == TransitionMode.History)
            {
                foreach (PrintPage printPage in this.HistoryFileInfo.PrintPageCollection)
                {
                    pageinfo.PrintPageCollection.Add(printPage);
                }

                return pageinfo;
            }

            PrintPage page = new PrintPage();
            // One physical page is built per sheet: 2 rows and 3 columns give 6 pages.
            var pageCount = this.SplitRowCount * this.SplitColumnCount;

            if (targetImageInfo != null && targetImageInfo.Count() > 0)
            {
                ImageInfo info = targetImageInfo.First();
                double tmpPaperWidth = this.PaperWidth;
                double tmpPapeHeight = this.PaperHeigth;

                PhysicalPage physicalPage = null;
                LogicalPage logicalpage = null;

                string orientation = CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_ORIENTATION);

                // ページ枚数分だけ繰り返す。
                for (int i = 0; i < pageCount; i++)
                {
                    if (this.IsBorderless)
                    {
                        // Borderless logical pages fill the whole physical page at its origin.
                        physicalPage = this.CreatePhysicalPage(info, tmpPaperWidth, tmpPapeHeight);

                        logicalpage = new LogicalPage()
                        {
                            Left = 0,
                            Top = 0,
                            OrgWidth = physicalPage.OrgWidth,
                            OrgHeight = physicalPage.OrgHeight
                        };
                    }
                    else
                    {
                        physicalPage = this.CreatePhysicalPage(info, tmpPaperWidth, tmpPapeHeight);

                        // With margins, the logical page starts at the top-left margin and loses
                        // both margins in each direction.
                        logicalpage = new LogicalPage()
                        {
                            Left = this.PrinterMargin.Left,
                            Top = this.PrinterMargin.Top,
                            OrgWidth = physicalPage.OrgWidth - this.PrinterMargin.SumHorizontalThickness(),
                            OrgHeight = physicalPage.OrgHeight - this.PrinterMargin.SumVerticalThickness()
                        };
                    }

                    // ZOrderIndex counts down: with 4 pages they get 4, 3, 2, 1, so the first page
                    // has the highest index.
                    physicalPage.ZOrderIndex = pageCount - i;

                    // In landscape, width and height of both the logical and the physical page are
                    // swapped after the margins are subtracted.
                    if (orientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                    {
                        double h = logicalpage.OrgHeight;
                        logicalpage.OrgHeight = logicalpage.OrgWidth;
                        logicalpage.OrgWidth = h;

                        h = physicalPage.OrgHeight;
                        physicalPage.OrgHeight = physicalPage.OrgWidth;
                        physicalPage.OrgWidth = h;
                    }

                    physicalPage.Add(logicalpage);
                    page.Add(physicalPage);
                }
            }

            // A copy of the image is placed only on the first page's logical page. The other
            // sheets receive their own copies later in ConvertPrintPagesToPrintSettingPage.
            targetImageInfo.ToList().ForEach(ii =>
            {
                // 処理中に画像の拡大縮小をすると変更が画像に影響を与えるので画像はコピーして保持する。
                ImageInfo src = new ImageInfo(ii);

                ((LogicalPage)page.PhysicalPageCollection[0].PageElementCollection[0]).Add(src);
            });

            // Only the first physical page loads its content, because only it holds the image.
            page.PhysicalPageCollection[0].LoadContent(false);

            pageinfo.PrintPageCollection.Add(page);

            return pageinfo;
        }

        /// <summary>
        /// Set Default Setting.
        /// </summary>
        /// <param name="imageinfo">Selected Image info</param>
        private void SetDefualtSetting(ImageInfo imageinfo)
        {
            string mediaSize = string.Empty;

            // カスタムサイズの初期値は、楽譜印刷の場合の値
            this.ElpSettingInfo.MicrometerCustomWidth = Config.CpptOperations.GetParameterValue(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            // The custom size fields start from the CPPT's current width and height parameters.
            this.ElpSettingInfo.MicrometerCustomLength = Config.CpptOperations.GetParameterValue(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            this.curMediaType = Config.CpptOperations.GetCurrentDispName(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_TYPE);

            // When started from EPPE, the media size comes from the image. Otherwise the default
            // media name is looked up in the CPPT.
            if (this.startFromAPP == Defines.StartFromAPP.EPPE)
            {
                mediaSize = this.GetDefaultMediaSize(imageinfo);
            }
            else
            {
                mediaSize = Config.CpptOperations.GetDispNameFromName(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE, this.defaultMediaSize);
            }

            // Each default is applied without an undo step, so the initial setup cannot be undone.
            this.MediaSizeChange(mediaSize, true);

            this.DocumentDuplexChangedProc(Defines.Duplex.CobOff, true);

            this.SetInitializeBorderless(this.curMediaType, true);

            // ページ見開き仕様を再現するために余白黒よりの画像であればそこまで縮尺する。
            this.ElpSettingInfo.PosterSplitRowCount = 2;
            // The search for a split count always starts from a 2x2 grid.
            this.ElpSettingInfo.PosterSplitColumnCount = 2;

            // 少しでも見れる可能性に賭ける・・
            double before = 0;
            // Portrait or square images grow the row count and landscape images grow the column
            // count. Each pass refits the image to cover the poster, and PrintPageWidth and
            // PrintPageHeight read the current counts.
            if (imageinfo.Width < imageinfo.Height || DoubleExtensions.SafeEquals(imageinfo.Width, imageinfo.Height))
            {
                // 縦長
                // 行位置改変
                do
                {
                    this.Fit(false, true);

                    var image = this.ImageInfoCollection.First();
                    double pWidth = this.PrintPageWidth;
                    double pHeight = this.PrintPageHeight;

                    if (this.IsBorderless)
                    {
                        pWidth += this.BorderlessArea.Width * 2;
                        pHeight += this.BorderlessArea.Height * 2;
                    }
                    else
                    {
                        pWidth -= this.PrinterMargin.SumHorizontalThickness();
                        pHeight -= this.PrinterMargin.SumVerticalThickness();
                    }

                    /* 画縦の場合は幅を基準に分割数を増やし、高さが少ない値も探して最小値を使う
                       なお貼り合わせ設定の場合は満値も見て、そちらが最小の場合は採用するようにする。
                     */
                    if ((DoubleExtensions.SafeMoreThan(image.Height, pHeight) || DoubleExtensions.SafeEquals(image.Height, pHeight)) && DoubleExtensions.SafeEquals(pWidth, image.Width))
                    {
                        // While the covering image is at least as tall as the printable height and
                        // exactly as wide, the overshoot area is kept and a row is added. Ignoring
                        // overlaps, a 1000x2000 image on rows of 450 passes at 2, 3 and 4 rows,
                        // with the last kept overshoot 200*1000 at 4 rows.
                        before = (image.Height < pHeight ? pHeight - image.Height : image.Height - pHeight) * image.Width;
                        this.splitRowCount = this.splitRowCount + 1;
                    }
                    else
                    {
                        // 余りが保留していた値より小さい場合は分割数を一つ戻す
                        if (DoubleExtensions.SafeLessThan((image.Height < pHeight ? pHeight - image.Height : image.Height - pHeight) * image.Width, before))
                        {
                            // Once the test fails, one row is taken back if the new overshoot is
                            // smaller than the kept one. In the example, 5 rows give 2250 high,
                            // the covering image becomes 1125 wide, its overshoot is 0, and the
                            // count returns to 4.
                            this.splitRowCount = this.splitRowCount - 1;
                        }

                        break;
                    }
                }
                while (this.splitRowCount < FIXED_MAX_SPLIT_COUNT);

                // The search writes the field directly, so the result is copied to the settings
                // and applied with undoredo true, which skips the unchanged-count check.
                this.ElpSettingInfo.PosterSplitRowCount = this.splitRowCount;
                this.SplitRawCountChange(undoredo: true);
            }
            else
            {
                // 横長
                // 列位置改変
                do
                {
                    // Same search on the horizontal axis: while the covering image is at least as
                    // wide as the printable width and exactly as tall, the width overshoot is kept
                    // and a column is added, up to FIXED_MAX_SPLIT_COUNT.
                    this.Fit(false, true);

                    var image = this.ImageInfoCollection.First();
                    double pWidth = this.PrintPageWidth;
                    double pHeight = this.PrintPageHeight;

                    if (this.IsBorderless)
                    {
                        pWidth += this.BorderlessArea.Width * 2;
                        pHeight += this.BorderlessArea.Height * 2;
                    }
                    else
                    {
                        pWidth -= this.PrinterMargin.SumHorizontalThickness();
                        pHeight -= this.PrinterMargin.SumVerticalThickness();
                    }

                    /* 画横の場合は高さを基準に分割数を増やし、幅が少ない値も探して最小値を使う
                       なお貼り合わせ設定の場合は満値も見て、そちらが最小の場合は採用するようにする。
                     */
                    if ((DoubleExtensions.SafeMoreThan(image.Width, pWidth) || DoubleExtensions.SafeEquals(image.Width, pWidth)) && DoubleExtensions.SafeEquals(pHeight, image.Height))
                    {
                        before = (image.Width < pWidth ? pWidth - image.Width : image.Width - pWidth) * image.Height;
                        this.splitColumnCount = this.splitColumnCount + 1;
                    }
                    else
                    {
                        // 余りが保留していた値より小さい場合は分割数を一つ戻す
                        if (DoubleExtensions.SafeLessThan((image.Width < pWidth ? pWidth - image.Width : image.Width - pWidth) * image.Height, before))
                        {
                            // As for rows, one column is taken back when the final overshoot is
                            // smaller than the one kept before.
                            this.splitColumnCount = this.splitColumnCount - 1;
                        }

                        break;
                    }
                }
                while (this.splitColumnCount < FIXED_MAX_SPLIT_COUNT);

                this.ElpSettingInfo.PosterSplitColumnCount = this.splitColumnCount;
                this.SplitColmunCountChange(undoredo: true);
            }

            // プリンタ余白に関わるので先に指定
            var maxMargin = this.GetMaxValue(new double[] { this.PrinterMargin.Top, this.PrinterMargin.Bottom, this.PrinterMargin.Left, this.PrinterMargin.Right });

            // 0.1 + 余白値というラインになっているので、これ以下にならないようにつくる。 
            double fixedGlueWidthToPixel = SizeUnitConvertUtil.ConvertToPixel(FIXED_GLUE_WIDTH_MILLI, SizeUnitTypes.Millimeter) + maxMargin;
            // The minimum glue width is 10 mm plus the largest printer margin. Since the glue
            // getter subtracts the left margin, the visible width is never below 10 mm.
            this.minPixelGlueWidth = fixedGlueWidthToPixel;

            // 貼り合せ位置の最大値として、用紙の短辺の半分を求める
            double targetSizeWidth = this.PaperWidth;
            double targetSizeHeight = this.PaperHeigth;
            double targetSizeSmallerRate = DoubleExtensions.SafeLessThan(targetSizeWidth, targetSizeHeight) ? targetSizeWidth : targetSizeHeight;
            // The maximum glue width is half the shorter paper side. Paper of 2480x3508 pixels
            // gives 1240.
            this.maxPixelGlueWidth = targetSizeSmallerRate / 2;

            // The default glue width goes through the clamp in GetGlueWidthCommand and is applied
            // without an undo step.
            this.GlueWidthChanged(fixedGlueWidthToPixel, true);
        }

        /// <summary>
        /// 保存されているポスター設定を読み込みます。
        /// </summary>
        /// <param name="imageinfo">Selected Image info</param>
        /// <param name="transitionMode">選択から来る時、検証タブとプリントタブから編集に戻る時、履歴から編集に戻る時</param>
        private void SetPosterModelSetting(ImageInfo imageinfo, TransitionMode transitionMode)
        {
            this.ElpSettingInfo.MicrometerCustomWidth = Config.CpptOperations.GetParameterValue(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.ElpSettingInfo.MicrometerCustomLength = Config.CpptOperations.GetParameterValue(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            // The current custom dimensions and the cached media names are reloaded from the CPPT,
            // so that the later conflict checks compare against what the driver holds now.
            this.CurMicrometerCustomWidth = Config.CpptOperations.GetParameterValue(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.CurMicrometerCustomHeight = Config.CpptOperations.GetParameterValue(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            this.curMediaSize = Config.CpptOperations.GetCurrentDispName(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_SIZE);
            this.curMediaType = Config.CpptOperations.GetCurrentDispName(this.CPPT, Defines.CPPTDefine.PAGE_MEDIA_TYPE);

            // ファイルや履歴から戻る時は保存された設定を優先する
            bool forced = true;
            // When coming back from a file or history, the saved settings win: borderless and
            // conflict updates run only where the CPPT actually differs.
            if (transitionMode == TransitionMode.FileOpen || transitionMode == TransitionMode.History)
            {
                forced = false;
            }

            this.SetInitializeBorderless(this.curMediaType, false, forced);
            // The conflict update refits the image, and the glue and gap bindings are then
            // refreshed for the view.
            this.UpdateConflictChange(forced, true);
            this.NotifyPropertyChanged(nameof(this.PixelGlueWidth));
            this.NotifyPropertyChanged(nameof(this.PixelGapQuantity));
        }

        /// <summary>
        /// 周囲のり代なしをセットします
        /// </summary>
        /// <param name="mediaType">Media Type</param>
        /// <param name="isDefaultSetting">默认设定</param>
        /// <param name="forced">falseの場合、前回DBから読み込んだ時の設定が反映される。（基本的に強制指定モードを使用するのが速度的に有利）</param>
        private void SetInitializeBorderless(string mediaType, bool isDefaultSetting = true, bool forced = true)
        {
            // 1. まず、対象用紙、媒体状態の場合のみに現在選択されているポスター用紙で周囲のり代なし機能を使用できるか。を処理し、
            //    現在選択されているポスター用紙がメディアタイプptモードで使用可能でない場合は、CPPTの内容を周りマージンコマンドモードとする。
            Borderless borderlessState = Borderless.CobOff;
            // Borderless is turned on only when the printer allows it and the media type supports
            // it. Otherwise the state stays off.
            this.IsBorderlessEnabled = this.GetBorderlessEnabled();

            if (this.IsBorderlessEnabled && this.IsBorderlessSupportedMedia(mediaType))
            {
                // For defaults borderless is turned on. Otherwise the CPPT's current choice is
                // kept.
                if (isDefaultSetting)
                {
                    borderlessState = Borderless.CobOn;
                }
                else if (CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_BORDERLESS).Equals(Defines.CPPTDefine.OPTION_NAME_BORDERLESS_ON))
                {
                    borderlessState = Borderless.CobOn;
                }
            }

            // 数値が違う時のみ実施２
            bool iscpptChanged = forced;
            // When not forced, the change is applied only if the computed state differs from the
            // CPPT, which avoids needless recomputation.
            if (!iscpptChanged)
            {
                Borderless cpptBorderlessName = CpptOperations.GetCurrentName(this.CPPT, Defines.CPPTDefine.PAGE_BORDERLESS).Equals(Defines.CPPTDefine.OPTION_NAME_BORDERLESS_ON) ? Borderless.CobOn : Borderless.CobOff;
                if (borderlessState != cpptBorderlessName)
                {
                    iscpptChanged = true;
                }
            }

            if (iscpptChanged)
            {
                // The borderless change is applied without an undo step, because it is part of
                // setup.
                this.PageBorderlessChanged(this.CPPT, borderlessState, true);
            }
        }

        /// <summary>
        /// 画像情報コレクションから操作可能な画像があるか判定します。
        /// </summary>
        /// <param name="canMoveObject">移動先オブジェクト</param>
        /// <returns>boolean yes/no</returns>
        private bool HasMovableObject(Func<ImageInfo, bool> canMoveObject)
        {
            // Returns false when trimming, with no selection, or when any selected image already
            // satisfies the limit predicate. The ObjectMove* methods then refuse to move.
            bool hasMovable = true;

            // Trimmingはトリムを操作するため、物がないときは何もしないのが好ましいと思われるので抜ける。 
            if (this.IsTrimmingMode || this.SelectedImageInfoCollection == null || !this.SelectedImageInfoCollection.Any() || this.SelectedImageInfoCollection.Any(imageInfo => canMoveObject.Invoke(imageInfo)))
            {
                hasMovable = false;
            }

            return hasMovable;
        }

        /// <summary>
        /// 画像情報コレクションから画像情報post/collection changed イベント関連付けを行います
        /// </summary>
        private void SetImageInfoChangedAction()
        {
            // Without logical pages there is nothing to hook, so no handler is added.
            if (this.LogicalPageCollection == null || !this.LogicalPageCollection.Any())
            {
                return;
            }

            foreach (ImageInfo imageInfo in this.ImageInfoCollection)
            {
                imageInfo.PropertyChanged += this.OnPropertyChanged;
            }

            // Watching each logical page's object list lets ImageInfoCollectionChanged hook images
            // added later and unhook removed ones.
            this.LogicalPageCollection.ForEach(lp => lp.ObjectCollection.CollectionChanged += this.ImageInfoCollectionChanged);
        }

        /// <summary>
        /// 画像情報コレクションから画像情報post/collection changed イベント関連付けを解除します
        /// </summary>
        private void RemoveImageInfoChangedAction()
        {
            foreach (ImageInfo imageInfo in this.ImageInfoCollection)
            {
                imageInfo.PropertyChanged -= this.OnPropertyChanged;
            }

            // The collection handlers are removed only when the first logical page still has an
            // object list.
            if (this.LogicalPageCollection?.FirstOrDefault()?.ObjectCollection != null)
            {
                this.LogicalPageCollection.ForEach(lp => lp.ObjectCollection.CollectionChanged -= this.ImageInfoCollectionChanged);
            }
        }

        /// <summary>
        /// 画像情報コレクションのイベント
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">eventargs</param>
        private void ImageInfoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 画像の追加を行った時の処理
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Added images get the property handler so that their edits reach
                // OnPropertyChanged.
                foreach (object addItem in e.NewItems)
                {
                    ((ImageInfo)addItem).PropertyChanged += this.OnPropertyChanged;
                }

                return;
            }

            // 画像の削除を行った時の処理
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removed images lose the handler. Only Add and Remove actions are handled.
                foreach (object removeItem in e.OldItems)
                {
                    ((ImageInfo)removeItem).PropertyChanged -= this.OnPropertyChanged;
                }

                return;
            }
        }

        /// <summary>
        /// マージンカット可能かどうか
        /// </summary>
        /// <param name="obj">判定対象</param>
        /// <returns>判定結果</returns>
        private bool ExecuteObjMarginCut(ImageInfo obj)
        {
            // When the image already has the driver margins cut away, those margins are added back
            // before comparing with the original size.
            Thickness skippedPrinterMargin = obj.IsCutDriverMargin ? this.PrinterMargin : new Thickness();

            // The trim must still span the whole original. With OrgWidth 1000, IsCutDriverMargin
            // and margins of 10+10, a trim width of 980 counts as full.
            if (DoubleExtensions.SafeEquals(obj.TrimRect.Width, obj.OrgWidth - skippedPrinterMargin.SumHorizontalThickness())
                && DoubleExtensions.SafeEquals(obj.TrimRect.Height, obj.OrgHeight - skippedPrinterMargin.SumVerticalThickness()))
            {
                // Even a full trim can be margin-cut only when it differs from ExcludeBlankRect,
                // that is, when there is blank space left to remove.
                return !obj.TrimRect.Equals(obj.ExcludeBlankRect);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the object is out of print page.
        /// </summary>
        /// <param name="imageInfo">The image information.</param>
        /// <param name="afterMovePoint">The after move point.</param>
        /// <returns>
        ///   <c>true</c> if [is object out print page] [the specified image information]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsObjectOutPrintPage(ImageInfo imageInfo, Point afterMovePoint)
        {
            // The limits come from the first print page, less the margins when printing is not
            // borderless.
            double printPageHeight = this.PageInfo.PrintPageCollection[0].Height;
            double printPageWidth = this.PageInfo.PrintPageCollection[0].Width;

            if (!this.IsBorderless)
            {
                printPageHeight -= this.PrinterMargin.SumVerticalThickness();
                printPageWidth -= this.PrinterMargin.SumHorizontalThickness();
            }

            // The objects were out of range.
            if (DoubleExtensions.SafeLessThan(afterMovePoint.Y + imageInfo.Height, EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                return true;
            }

            if (DoubleExtensions.SafeMoreThan((afterMovePoint.Y - printPageHeight + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN), 0))
            {
                return true;
            }

            if (DoubleExtensions.SafeLessThan(afterMovePoint.X + imageInfo.Width, EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN))
            {
                return true;
            }

            if (DoubleExtensions.SafeMoreThan((afterMovePoint.X - printPageWidth + EditLimitationDefine.OBJECT_OVERLAP_LOGICALPAGE_MIN), 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Update Physical Pages
        /// </summary>
        /// <param name="executeFit">Execute Fit or not</param>
        private void UpdatePhysicalPagesPosition(bool executeFit = true)
        {
            // Every sheet is placed in row-major order and its printable logical page is
            // recomputed from the current gap, glue, cut, overlap and margin values.
            var physicalPages = this.PhysicalPageCollection;

            for (int i = 0; i < physicalPages.Count; i++)
            {
                PhysicalPage physicalPage = physicalPages[i];
                LogicalPage logicalPage = (LogicalPage)physicalPage.PageElementCollection.First();
                // With 3 columns, index 4 gives column 1 and row 1.
                int column = i % this.SplitColumnCount;
                int row = i / this.SplitColumnCount;
                // This is the position in a plain grid. The branches below spread the sheets apart
                // for the gap or pull them together for the overlap.
                double originalPositionLeft = physicalPage.OrgWidth * column;
                double originalPositionTop = physicalPage.OrgHeight * row;

                if (this.UseGapQuantity)
                {
                    if (this.IsBorderless)
                    {
                        // In gap mode each column adds one gap. OrgWidth 200, gap 10 and column 2
                        // give Left 420.
                        physicalPage.Left = originalPositionLeft + (this.PixelGapQuantity * column);
                        physicalPage.Top = originalPositionTop + (this.PixelGapQuantity * row);

                        // Borderless sheets in gap mode print across the whole sheet.
                        logicalPage.Top = logicalPage.Left = 0;
                        logicalPage.OrgWidth = physicalPage.OrgWidth;
                        logicalPage.OrgHeight = physicalPage.OrgHeight;
                    }
                    else
                    {
                        physicalPage.Left = originalPositionLeft + (this.PixelGapQuantity * column);
                        physicalPage.Top = originalPositionTop + (this.PixelGapQuantity * row);

                        // With margins in gap mode, every sheet gets the same inset, because there
                        // is no glue or cut strip.
                        logicalPage.Top = this.PrinterMargin.Top;
                        logicalPage.Left = this.PrinterMargin.Left;
                        logicalPage.OrgWidth = physicalPage.OrgWidth - this.PrinterMargin.SumHorizontalThickness();
                        logicalPage.OrgHeight = physicalPage.OrgHeight - this.PrinterMargin.SumVerticalThickness();
                    }
                }
                else
                {
                    if (this.IsBorderless)
                    {
                        // Borderless sheets overlap by glue plus overlap per column. OrgWidth 200,
                        // glue 20, overlap 10 and column 2 give Left 400 - 60 = 340.
                        physicalPage.Left = originalPositionLeft - ((this.PixelGlueWidth + this.PixelOverlapWidth) * column);
                        physicalPage.Top = originalPositionTop - ((this.PixelGlueWidth + this.PixelOverlapWidth) * row);

                        logicalPage.Top = logicalPage.Left = 0;

                        // The last column keeps the whole sheet. Every other column gives up its
                        // glue, overlap and bleed strip on the right, because the next sheet
                        // covers it.
                        if (column + 1 == this.SplitColumnCount)
                        {
                            logicalPage.OrgWidth = physicalPage.OrgWidth;
                        }
                        else
                        {
                            logicalPage.OrgWidth = physicalPage.OrgWidth - this.PixelGlueWidth - this.PixelOverlapWidth - this.BorderlessArea.Width;
                        }

                        if (row + 1 == this.SplitRowCount)
                        {
                            logicalPage.OrgHeight = physicalPage.OrgHeight;
                        }
                        else
                        {
                            logicalPage.OrgHeight = physicalPage.OrgHeight - this.PixelGlueWidth - this.PixelOverlapWidth - this.BorderlessArea.Height;
                        }
                    }
                    else
                    {
                        // 位置調整
                        physicalPage.Left = originalPositionLeft - ((this.PixelGlueWidth + this.PixelCutWidth + this.PrinterMargin.SumHorizontalThickness()) * column);
                        // Sheets with margins overlap by glue, cut and both margins per step.
                        // OrgHeight 300, glue 20, cut 10, margins 10+10 and row 1 give Top 300 -
                        // 50 = 250.
                        physicalPage.Top = originalPositionTop - ((this.PixelGlueWidth + this.PixelCutWidth + this.PrinterMargin.SumVerticalThickness()) * row);

                        // 周囲のり代ありの場合
                        if (column == 0)
                        {
                            // The first column starts at the margin and loses the glue strip on
                            // its right, unless it is the only column.
                            logicalPage.Left = this.PrinterMargin.Left;
                            if (this.SplitColumnCount == 1)
                            {
                                logicalPage.OrgWidth = physicalPage.OrgWidth - this.PrinterMargin.SumHorizontalThickness();
                            }
                            else
                            {
                                logicalPage.OrgWidth = physicalPage.OrgWidth - (this.PixelGlueWidth + this.PrinterMargin.SumHorizontalThickness());
                            }
                        }
                        else if (column + 1 == this.SplitColumnCount)
                        {
                            // The last column has no glue strip, but skips the cut strip on its
                            // left, where it lies on the previous sheet.
                            logicalPage.Left = this.PrinterMargin.Left + this.PixelCutWidth;
                            logicalPage.OrgWidth = physicalPage.OrgWidth - (this.PixelCutWidth + this.PrinterMargin.SumHorizontalThickness());
                        }
                        else
                        {
                            // Middle columns lose the cut strip on the left and the glue strip on
                            // the right.
                            logicalPage.Left = this.PrinterMargin.Left + this.PixelCutWidth;
                            logicalPage.OrgWidth = physicalPage.OrgWidth - (this.PixelGlueWidth + this.PixelCutWidth + this.PrinterMargin.SumHorizontalThickness());
                        }

                        if (row == 0)
                        {
                            // Rows follow the same rules as columns: the first row has glue at the
                            // bottom, the last has a cut at the top, and middle rows have both.
                            logicalPage.Top = this.PrinterMargin.Top;
                            if (this.SplitRowCount == 1)
                            {
                                logicalPage.OrgHeight = physicalPage.OrgHeight - this.PrinterMargin.SumVerticalThickness();
                            }
                            else
                            {
                                logicalPage.OrgHeight = physicalPage.OrgHeight - (this.PixelGlueWidth + this.PrinterMargin.SumVerticalThickness());
                            }
                        }
                        else if (row + 1 == this.SplitRowCount)
                        {
                            logicalPage.Top = this.PrinterMargin.Top + this.PixelCutWidth;
                            logicalPage.OrgHeight = physicalPage.OrgHeight - (this.PixelCutWidth + this.PrinterMargin.SumVerticalThickness());
                        }
                        else
                        {
                            logicalPage.Top = this.PrinterMargin.Top + this.PixelCutWidth;
                            logicalPage.OrgHeight = physicalPage.OrgHeight - (this.PixelGlueWidth + this.PixelCutWidth + this.PrinterMargin.SumVerticalThickness());
                        }
                    }
                }

                // プリンタの余白調整
                if (this.IsBorderless)
                {
                    // Borderless sheets have no printer margin. Otherwise every sheet takes the
                    // equal-sided margin from UpdatePrinterMargin.
                    physicalPage.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    physicalPage.Margin = this.PrinterMargin;
                }
            }

            if (executeFit)
            {
                // Refitting puts the image back at the first logical page's origin and then makes
                // it cover the new poster size, without an undo step.
                var image = (ImageInfo)((LogicalPage)physicalPages[0].PageElementCollection.First()).ObjectCollection.First();

                if (this.IsBorderless)
                {
                    image.Top = 0;
                    image.Left = 0;
                }
                else
                {
                    image.Top = this.PrinterMargin.Top;
                    image.Left = this.PrinterMargin.Left;
                }

                OperationCommandBase command = this.CreateFitCommand(false);
                this.OperationMgr.Do(command, true);
            }

            // The size bindings are always notified, and reading them rewrites the stored poster
            // totals.
            this.NotifyPropertyChanged(nameof(this.PrintPageWidth));
            this.NotifyPropertyChanged(nameof(this.PrintPageHeight));
        }

        /// <summary>
        /// Update Printer Margin
        /// </summary>
        private void UpdatePrinterMargin()
        {
            var cppt = this.CPPT;
            // All four sides are set to the largest margin, so Top 3, Bottom 5, Left 3 and Right 3
            // become 5 on every side. The layout formulas rely on this when they subtract margins
            // on either axis.
            var margin = this.PrintSettingInfo.GetCurPrinterMargin(cppt);
            var maxMargin = this.GetMaxValue(new double[] { margin.Top, margin.Bottom, margin.Left, margin.Right });
            margin.Left = margin.Right = margin.Bottom = margin.Top = maxMargin;

            this.PrinterMargin = margin;
        }

        /// <summary>
        /// Update BorderlessArea
        /// </summary>
        private void UpdateBorderlessArea()
        {
            if (this.IsBorderless == true)
            {
                // Bleed is refreshed only while borderless. Otherwise the last BorderlessArea
                // stays as it is.
                this.SetBorderlessState();
            }
        }

        /// <summary>
        /// 貼り合わせ間隔を使わない場合、糊代幅の最小値・最大値を更新し、糊代幅を補正する
        /// </summary>
        private void UpdateGlueWidth()
        {
            // In gap mode there is no glue strip, so the limits and the width are left unchanged.
            if (!this.UseGapQuantity)
            {
                var compositeCommand = new CompositeCommands(new List<EditSnapShot>());

                // 下記はUpdatePrinterMarginと類似しているができたばかりの処理のため
                // マージンの更新とは別の関数に
                var maxMargin = this.GetMaxValue(new double[] { this.PrinterMargin.Top, this.PrinterMargin.Bottom, this.PrinterMargin.Left, this.PrinterMargin.Right });

                // 0.1 + 余白値というラインになっているので、これ以下にならないようにつくる。 
                double fixedGlueWidthToPixel = SizeUnitConvertUtil.ConvertToPixel(FIXED_GLUE_WIDTH_MILLI, SizeUnitTypes.Millimeter) + maxMargin;
                // Same limits as in SetDefualtSetting, rebuilt after a margin or paper change: the
                // minimum is 10 mm plus the largest margin, and the maximum is half the shorter
                // paper side.
                this.minPixelGlueWidth = fixedGlueWidthToPixel;

                // 貼り合せ位置の最大値として、用紙の短辺の半分を求める
                double targetSizeWidth = this.PaperWidth;
                double targetSizeHeight = this.PaperHeigth;
                double targetSizeSmallerRate = DoubleExtensions.SafeLessThan(targetSizeWidth, targetSizeHeight) ? targetSizeWidth : targetSizeHeight;
                this.maxPixelGlueWidth = targetSizeSmallerRate / 2;

                // ユーザーの余白設定により、糊代を等倍、最大化、最小化という風に設定することになる
                // 最低値/最大値より、最大>CPPTの値>最小　になる場合がある。
                // CPPTの値を優先しなければならないはずなので、糊代幅を現時点のCPPTの値を利用するように設定する
                ElpInfoChangeCommand editCommand = this.GetGlueWidthCommand(this.ElpSettingInfo.PixelGlueWidth);

                if (editCommand != null)
                {
                    compositeCommand.SetListCommand(editCommand);
                    this.OperationMgr.Do(compositeCommand, true);
                    this.NotifyPropertyChanged(nameof(this.PixelGlueWidth));
                }
            }
        }

        /// <summary>
        /// Reset PrintRange
        /// </summary>
        private void ResetPrintRange()
        {
            this.ElpSettingInfo.PrintRange = PrintRangeTypes.PrintAll;
            // The range text covers every sheet: "1" for a single sheet, "1-6" for six.
            this.ElpSettingInfo.PrintRangeText = this.PhysicalPageCollection.Count() == 1 ? string.Format("{0}", 1) : string.Format("{0}-{1}", 1, this.PhysicalPageCollection.Count());
            // Only the first sheet is marked selected here, and other selection states are left as
            // they are.
            this.PageInfo.PrintPageCollection[0].PhysicalPageCollection[0].IsSelected = true;
        }

        /// <summary>
        /// ガイド描画メソッド
        /// </summary>
        /// <param name="guideElementCollection">Collection guide element</param>
        /// <param name="guideWidth">每个糊代/裁切线宽度(住glueWidth的宽度)</param>
        /// <param name="guidePosition">がいで位置</param>
        /// <param name="pos">ガイド画像埋め込み開始位置</param>
        public void DrowingGuideForPrint(ObservableCollection<GuideElement> guideElementCollection, double guideWidth, GuideElement.GuidePosition guidePosition, Point pos)
        {
            // Without pages or guide elements there is nothing to draw.
            if (this.PhysicalPageCollection == null || !this.PhysicalPageCollection.Any() || guideElementCollection == null || !guideElementCollection.Any())
            {
                return;
            }

            this.PhysicalPageCollection.ToList().ForEach(pp =>
            {
                LogicalPage logicalPage = pp.PageElementCollection[0] as LogicalPage;
                // The strip side follows the flags set by SetGlueCutPrintStatus: Left and Top for
                // cut strips, Right and Bottom for glue strips.
                if (guidePosition == GuideElement.GuidePosition.Left && logicalPage.IsVisibleCut ||
                    guidePosition == GuideElement.GuidePosition.Right && logicalPage.IsVisibleGlue ||
                    guidePosition == GuideElement.GuidePosition.Top && logicalPage.IsVisibleCutTop ||
                    guidePosition == GuideElement.GuidePosition.Bottom && logicalPage.IsVisibleGlueBottom)
                {
                    Point leftTop = new Point(0, 0);
                    Size gWSize = new Size(0, 0);
                    // The guide line thickness is converted from millimetres so that the strip can
                    // be offset by part of it.
                    double lineBorderThicknessMilli = SizeUnitConvertUtil.ConvertToPixel(GuideDefine.GuideLineBorderThicknessMilli, SizeUnitTypes.Millimeter);
                    if (guidePosition == GuideElement.GuidePosition.Left)
                    {
                        // Left and Top strips start their elements one guide width in, less the
                        // line thickness divided by CENTERING_CLAC_NUM. Right and Bottom strips
                        // start at that fraction alone.
                        leftTop.X = guideWidth - (lineBorderThicknessMilli / GuideDefine.CENTERING_CLAC_NUM);
                        leftTop.Y = 0;
                        gWSize.Width = guideWidth;
                        // Vertical strips are one guide width wide and as tall as the printable
                        // area. Horizontal strips swap the two.
                        gWSize.Height = this.GuideLineAreaHeight;
                    }
                    else if (guidePosition == GuideElement.GuidePosition.Right)
                    {
                        leftTop.X = lineBorderThicknessMilli / GuideDefine.CENTERING_CLAC_NUM;
                        leftTop.Y = 0;
                        gWSize.Width = guideWidth;
                        gWSize.Height = this.GuideLineAreaHeight;
                    }
                    else if (guidePosition == GuideElement.GuidePosition.Top)
                    {
                        leftTop.X = 0;
                        leftTop.Y = guideWidth - (lineBorderThicknessMilli / GuideDefine.CENTERING_CLAC_NUM);

                        gWSize.Width = this.GuideLineAreaWidth;
                        gWSize.Height = guideWidth;
                    }
                    else if (guidePosition == GuideElement.GuidePosition.Bottom)
                    {
                        leftTop.X = 0;
                        leftTop.Y = lineBorderThicknessMilli / GuideDefine.CENTERING_CLAC_NUM;

                        gWSize.Width = this.GuideLineAreaWidth;
                        gWSize.Height = guideWidth;
                    }

                    // コラージュ処理と同じでCanvasにガイド描画してCanvasに対して位置調整かけてから埋め込む。
                    Canvas guides = new Canvas();
                    // The canvas is measured and arranged once before children are added so that
                    // it has a real layout size.
                    guides.Width = gWSize.Width;
                    guides.Height = gWSize.Height;
                    Size sizeThis = new Size(guides.Width, guides.Height);
                    guides.Measure(sizeThis);
                    guides.Arrange(new Rect(sizeThis));

                    // 放置すると余白は透明黒になる。
                    guides.Background = new SolidColorBrush(Colors.Transparent);

                    guideElementCollection.ToList().ForEach((guide) =>
                    {
                        // Each element is created at the running position. Line elements are
                        // dropped in borderless mode, and all other elements are always added.
                        UIElement uiElement = guide.CreateUIElementDelegate(leftTop, guidePosition);
                        if (uiElement != null)
                        {
                            if (!(uiElement is Line) || !this.IsBorderless)
                            {
                                // 裁線はボーダレス意外は描画されない。
                                guides.Children.Add(uiElement);
                            }
                        }

                        // Elements are stacked along the strip: vertical strips advance Y and
                        // horizontal strips advance X by each guide's Height.
                        if (guidePosition == GuideElement.GuidePosition.Left || guidePosition == GuideElement.GuidePosition.Right)
                        {
                            leftTop.Y += guide.Height;
                        }
                        else
                        {
                            leftTop.X += guide.Height;
                        }
                    });

                    // 要素を正しく動作させるうえで認識するさせる必要があるちゃんと            
                    Size size = new Size(guides.Width, guides.Height);
                    // A second layout pass places the newly added children before rendering.
                    guides.Measure(size);
                    guides.Arrange(new Rect(size));

                    // The canvas is rendered at 96 dpi, so one pixel equals one unit. The size is
                    // truncated to whole pixels.
                    var guideImage = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
                    guideImage.Render(guides);

                    // Right and Bottom strips are shifted by the width or height lost to
                    // truncation. A height of 37.8 renders 37 pixels high, so the strip moves down
                    // by 0.8.
                    double lostTopHeight = guidePosition == GuideElement.GuidePosition.Bottom ? size.Height - guideImage.Height : 0;
                    double lostLeftWidth = guidePosition == GuideElement.GuidePosition.Right ? size.Width - guideImage.Width : 0;

                    // IsTemp marks the bitmap as a print-only guide, so that CleanupGuideForPrint
                    // and ConvertBackPrintPagesToPrinSettingPage skip it.
                    ImageInfo imageInfo = new ImageInfo()
                    {
                        BitmapSource = guideImage,
                        Height = guideImage.Height,
                        Width = guideImage.Width,
                        PixelHeight = guideImage.PixelHeight,
                        PixelWidth = guideImage.PixelWidth,
                        OrgHeight = SizeUnitConvertUtil.CalcBasedResolutionValue(96, guideImage.PixelHeight),
                        OrgWidth = SizeUnitConvertUtil.CalcBasedResolutionValue(96, guideImage.PixelWidth),
                        Left = pos.X + lostLeftWidth, // ガイドを配置する基準位置を中心に配置するため。
                        Top = pos.Y + lostTopHeight, // ガイドを配置する基準位置を中心に配置するため。
                        IsTemp = true
                    };

                    // クリップを初期化する。(生成してもリーク元になるためだけ)
                    imageInfo.InitClip();

                    // The same guide bitmap is added at the same position on every page whose flag
                    // matches.
                    logicalPage.ObjectCollection.Add(imageInfo);
                }
            });
        }

        /// <summary>
        /// Print Terminated Event
        /// </summary>
        /// <param name="sender">terminated object</param>
        /// <param name="e">event args</param>
        public override void OnTerminatedPrint(object sender, EventArgs e)
        {
            // Guides added for printing are removed once printing ends.
            this.CleanupGuideForPrint();
        }

        /// <summary>
        /// Cleanup guides for print.
        /// </summary>
        public void CleanupGuideForPrint()
        {
            // Each logical page's objects are copied out, the list is cleared, and only ImageInfo
            // items without IsTemp are put back. Any other element type is dropped too.
            var physicalPages = this.PageInfo.PrintPageCollection[0].PhysicalPageCollection;

            for (int i = 0; i < physicalPages.Count; i++)
            {
                LogicalPage lp = physicalPages[i].PageElementCollection[0] as LogicalPage;
                ObservableCollection<PageElement> SaveObjectCollection = new ObservableCollection<PageElement>();
                foreach (PageElement info in lp.ObjectCollection)
                {
                    SaveObjectCollection.Add(info);
                }

                lp.ObjectCollection.Clear();
                foreach (PageElement info in SaveObjectCollection)
                {
                    ImageInfo ii = info as ImageInfo;
                    if (ii != null && ii.IsTemp == false)
                    {
                        lp.ObjectCollection.Add(ii);
                    }
                }
            }
        }

        /// <summary>
        /// ページ見開きを印刷レイアウトに対応した形式に変換します。
        /// </summary>
        /// <param name="printPageCollection">ページ見開きコレクション</param>
        private void ConvertPrintPagesToPrintSettingPage(IList<PrintPage> printPageCollection)
        {
            var physicalPages = printPageCollection[0].PhysicalPageCollection;
            var firstPhysicalPage = physicalPages[0];
            var firstLogicalPage = firstPhysicalPage.PageElementCollection[0] as LogicalPage;

            foreach (ImageInfo imageInfo in this.ImageInfoCollection)
            {
                // The image rectangle is relative to the first logical page, and that is where the
                // poster image lives in the edit layout.
                Rect imageInfoRect = PosterPrintPositionConverter.ConvertToRect(imageInfo);
                Rect orginalImageInfoTrimRect = imageInfo.TrimRect;

                for (int i = 0; i < physicalPages.Count; i++)
                {
                    // Pages are in row-major order, the same order UpdatePhysicalPagesPosition
                    // uses.
                    int row = i / this.SplitColumnCount;
                    int column = i % this.SplitColumnCount;

                    // Each sheet gets its own copy marked IsPart, so that folding back can tell
                    // the copies from the original.
                    ImageInfo printBufferImageInfo = new ImageInfo(imageInfo);
                    printBufferImageInfo.IsPart = true;
                    PhysicalPage currentPhysicalPage = physicalPages[i];
                    LogicalPage currentLogicalPage = currentPhysicalPage?.PageElementCollection[0] as LogicalPage;

                    if (currentPhysicalPage != null && currentLogicalPage != null)
                    {
                        printBufferImageInfo.ZOrderIndex = imageInfo.ZOrderIndex;
                        printBufferImageInfo.FrameBorder = imageInfo.FrameBorder;

                        // The glue and cut flags are set first, because the trim calculation reads
                        // IsVisibleGlue and IsVisibleGlueBottom.
                        this.SetGlueCutPrintStatus(row, column, ref currentLogicalPage);
                        this.CalcImageLeftTopForPrint(imageInfoRect, firstPhysicalPage, firstLogicalPage, imageInfo, currentPhysicalPage, currentLogicalPage, ref printBufferImageInfo);
                        this.CalcImageTrimRectForPrint(imageInfoRect, orginalImageInfoTrimRect, firstPhysicalPage, firstLogicalPage, imageInfo, currentPhysicalPage, currentLogicalPage, ref printBufferImageInfo);

                        // The first sheet keeps the original image and only narrows its TrimRect.
                        // The other sheets receive the copies.
                        if (i != 0)
                        {
                            currentLogicalPage.ObjectCollection.Add(printBufferImageInfo);
                        }
                        else
                        {
                            currentLogicalPage.ObjectCollection[0].TrimRect = printBufferImageInfo.TrimRect;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 印刷レイアウトの形式を編集レイアウトの形式にもどします。
        /// </summary>
        /// <param name="printPageCollection">ページ見開きコレクション</param>
        private void ConvertBackPrintPagesToPrinSettingPage(IList<PrintPage> printPageCollection)
        {
            var physicalPages = printPageCollection[0].PhysicalPageCollection;
            var firstLogicalPage = physicalPages[0].PageElementCollection[0] as LogicalPage;

            // Page 0 is skipped because it holds the original. Other pages give back only images
            // that are neither part copies nor temporary guides.
            for (int i = 1; i < physicalPages.Count; i++)
            {
                int row = i / this.SplitColumnCount;
                int column = i % this.SplitColumnCount;

                LogicalPage logicalPage = physicalPages[i].PageElementCollection[0] as LogicalPage;

                foreach (PageElement pageElement in logicalPage.ObjectCollection)
                {
                    ImageInfo imageInfo = pageElement as ImageInfo;
                    if (imageInfo != null && !imageInfo.IsPart && !imageInfo.IsTemp)
                    {
                        // Positions are shifted by the plain grid offset, plus one gap per row and
                        // column in gap mode, to move them into first-page coordinates.
                        imageInfo.Top += (row * physicalPages[0].OrgHeight);
                        imageInfo.Left += (column * physicalPages[0].OrgWidth);

                        if (this.UseGapQuantity)
                        {
                            imageInfo.Top += (this.PixelGapQuantity * row);
                            imageInfo.Left += (this.PixelGapQuantity * column);
                        }

                        // 画像情報を論理ページへ戻します。
                        firstLogicalPage.ObjectCollection.Add(imageInfo);
                    }
                }

                // 論理ページを初期化します。
                logicalPage.ObjectCollection.Clear();
            }

            // 最初の画像を保存
            foreach (PhysicalPage physicalPage in physicalPages)
            {
                LogicalPage logicalPage = physicalPage.PageElementCollection[0] as LogicalPage;

                // The saved edit trim replaces the trim the first page got during conversion.
                // After the clear above, only the first page still holds objects.
                if (logicalPage.ObjectCollection.Count() != 0)
                {
                    logicalPage.ObjectCollection[0].TrimRect = this.editPageTrimRect;
                }
            }
        }

        /// <summary>
        /// 論理ページ見開き矩形情報を算出します。
        /// </summary>
        /// <param name="row">何行目の情報かを表す値</param>
        /// <param name="column">何列目の情報かを表す値</param>
        /// <param name="logicalPage">ロジカルページ情報</param>
        private void SetGlueCutPrintStatus(int row, int column, ref LogicalPage logicalPage)
        {
            // 貼り合わせ間隔設定がオンの場合は処理を行わない。
            if (!this.UseGapQuantity)
            {
                // In gap mode the sheets do not overlap, so the glue and cut flags are left as
                // they are.
                if (column == 0)
                {
                    // The first column has glue on its right unless it is the only column, and
                    // never a cut strip. With 3 columns, column 0 has glue only, column 1 both,
                    // and column 2 a cut only when not borderless.
                    logicalPage.IsVisibleGlue = this.SplitColumnCount == 1 ? false : true;
                    logicalPage.IsVisibleCut = false;
                }
                else if (column == this.SplitColumnCount - 1)
                {
                    logicalPage.IsVisibleGlue = false;
                    logicalPage.IsVisibleCut = !this.IsBorderless;
                }
                else
                {
                    logicalPage.IsVisibleGlue = true;
                    logicalPage.IsVisibleCut = !this.IsBorderless;
                }

                if (row == 0)
                {
                    // Rows repeat the column rules: the first row has glue at the bottom unless it
                    // is the only row, and later rows have a cut at the top only when not
                    // borderless.
                    logicalPage.IsVisibleGlueBottom = this.SplitRowCount == 1 ? false : true;
                    logicalPage.IsVisibleCutTop = false;
                }
                else if (row == this.SplitRowCount - 1)
                {
                    logicalPage.IsVisibleGlueBottom = false;
                    logicalPage.IsVisibleCutTop = !this.IsBorderless;
                }
                else
                {
                    logicalPage.IsVisibleGlueBottom = true;
                    logicalPage.IsVisibleCutTop = !this.IsBorderless;
                }
            }
        }

        /// <summary>
        /// 論理ページ見開き矩形情報を算出します。
        /// </summary>
        /// <param name="originalImageRect">元の画像の矩形情報</param>
        /// <param name="firstPhysicalPage">物理ページ情報</param>
        /// <param name="firstLogicalPage">ロジカルページ情報</param>
        /// <param name="firstImageInfo">元の画像情報</param>
        /// <param name="currentPhysicalPage">物理ページ情報</param>
        /// <param name="currentLogicalPage">ロジカルページ情報</param>
        /// <param name="currentImageInfo">印刷用画像情報</param>
        private void CalcImageLeftTopForPrint(Rect originalImageRect, PhysicalPage firstPhysicalPage, LogicalPage firstLogicalPage, ImageInfo firstImageInfo, PhysicalPage currentPhysicalPage, LogicalPage currentLogicalPage, ref ImageInfo currentImageInfo)
        {
            // The image is moved to absolute poster coordinates through the first sheet's offsets
            // and then made relative to the current sheet. An image at (50,60) with first offsets
            // (0,0) and (10,10) is at (60,70), which becomes (-110,60) for a sheet at (150,0) with
            // logical offset (20,10).
            Rect absPos = PosterPrintPositionConverter.ConvertToAbsolutePosition(originalImageRect, firstPhysicalPage, firstLogicalPage);

            absPos = PosterPrintPositionConverter.ConvertToRelativePosition(absPos, currentPhysicalPage, currentLogicalPage);

            currentImageInfo.Left = absPos.X;
            currentImageInfo.Top = absPos.Y;
            currentImageInfo.Width = absPos.Width;
            currentImageInfo.Height = absPos.Height;
        }

        /// <summary>
        /// 論理ページ見開き矩形情報を算出します。
        /// </summary>
        /// <param name="originalImageRect">元の画像の矩形情報</param>
        /// <param name="originalImageTrimRect">元の画像のトリミング矩形情報</param>
        /// <param name="firstPhysicalPage">物理ページ情報</param>
        /// <param name="firstLogicalPage">ロジカルページ情報</param>
        /// <param name="firstImageInfo">元の画像情報</param>
        /// <param name="currentPhysicalPage">物理ページ情報</param>
        /// <param name="currentLogicalPage">ロジカルページ情報</param>
        /// <param name="currentImageInfo">印刷用画像情報</param>
        private void CalcImageTrimRectForPrint(Rect originalImageRect, Rect originalImageTrimRect, PhysicalPage firstPhysicalPage, LogicalPage firstLogicalPage, ImageInfo firstImageInfo, PhysicalPage currentPhysicalPage, LogicalPage currentLogicalPage, ref ImageInfo currentImageInfo)
        {
            // The image's absolute rectangle is intersected with the current sheet's printable
            // area, also in absolute coordinates.
            Rect absPos = PosterPrintPositionConverter.ConvertToAbsolutePosition(originalImageRect, firstPhysicalPage, firstLogicalPage);

            Rect absTrimRect = PosterPrintPositionConverter.ConvertToRect(currentLogicalPage);
            absTrimRect = PosterPrintPositionConverter.ConvertToAbsolutePosition(absTrimRect, currentPhysicalPage);

            if (this.IsBorderless)
            {
                // Borderless sheets print past the paper edge, so their area grows by the bleed,
                // and sides carrying glue gain the overlap width.
                absTrimRect.Inflate(this.BorderlessArea);

                if (!this.UseGapQuantity)
                {
                    if (currentLogicalPage.IsVisibleGlue)
                    {
                        absTrimRect.Width += this.PixelOverlapWidth;
                    }

                    if (currentLogicalPage.IsVisibleGlueBottom)
                    {
                        absTrimRect.Height += this.PixelOverlapWidth;
                    }
                }
            }

            Rect currentPageTrimRect = Rect.Intersect(absPos, absTrimRect);
            // Rect.Intersect gives Rect.Empty when the image misses this sheet, and then the copy
            // gets a zero trim.
            if (currentPageTrimRect != Rect.Empty)
            {
                // The overlap is moved into image coordinates, divided by the scale and moved by
                // the original trim origin. Image (60,70,800,600) and area (150,0,200,300) give
                // (150,70,200,230), then (90,0,200,230), then (180,0,400,460) at scale 0.5, then
                // (185,5,400,460) with trim origin (5,5).
                currentPageTrimRect.Offset(-absPos.Left, -absPos.Top);
                currentPageTrimRect = PosterPrintPositionConverter.TranslateInvertScale(currentPageTrimRect, currentImageInfo.ScaleRate);
                currentPageTrimRect.Offset(originalImageTrimRect.Left, originalImageTrimRect.Top);
                currentImageInfo.TrimRect = currentPageTrimRect;
            }
            else
            {
                currentImageInfo.TrimRect = new Rect(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// プリントとプレビュー表示のポスター処理内容です。
        /// </summary>
        private static class PosterPrintPositionConverter
        {
            /// <summary>
            /// 画像情報で論理ページ情報へ変換。
            /// </summary>
            /// <param name="imageInfo">画像情報</param>
            /// <returns>論理ページ情報</returns>
            public static Rect ConvertToRect(ImageInfo imageInfo)
            {
                return new Rect(imageInfo.Left, imageInfo.Top, imageInfo.Width, imageInfo.Height);
            }

            /// <summary>
            /// 論理ページで矩形情報へ変換。
            /// </summary>
            /// <param name="logicalPage">論理ページ情報</param>
            /// <returns>矩形情報</returns>
            public static Rect ConvertToRect(LogicalPage logicalPage)
            {
                // The logical page's original size is used, not its rendered size, so the
                // rectangle matches what UpdatePhysicalPagesPosition computed.
                return new Rect(logicalPage.Left, logicalPage.Top, logicalPage.OrgWidth, logicalPage.OrgHeight);
            }

            /// <summary>
            /// 論理ページと物理ページからから画像情報の絶対座標へ変換。
            /// </summary>
            /// <param name="imageInfoPosition">画像情報相対位置</param>
            /// <param name="physicalPage">物理ページ情報</param>
            /// <param name="logicalPage">論理ページ情報</param>
            /// <returns>画像情報の絶対位置</returns>
            public static Rect ConvertToAbsolutePosition(Rect imageInfoPosition, PhysicalPage physicalPage, LogicalPage logicalPage)
            {
                // The physical and logical offsets are added to the position, and the size is
                // unchanged.
                return new Rect()
                {
                    X = imageInfoPosition.X + physicalPage.Left + logicalPage.Left,
                    Y = imageInfoPosition.Y + physicalPage.Top + logicalPage.Top,
                    Width = imageInfoPosition.Width,
                    Height = imageInfoPosition.Height
                };
            }

            /// <summary>
            /// 相対位置から絶対位置へ変換。
            /// </summary>
            /// <param name="logicalPagePosition">論理情報情報相対位置</param>
            /// <param name="physicalPage">物理ページ情報</param>
            /// <returns>論理情報情報の絶対位置</returns>
            public static Rect ConvertToAbsolutePosition(Rect logicalPagePosition, PhysicalPage physicalPage)
            {
                return new Rect()
                {
                    X = logicalPagePosition.X + physicalPage.Left,
                    Y = logicalPagePosition.Y + physicalPage.Top,
                    Width = logicalPagePosition.Width,
                    Height = logicalPagePosition.Height
                };
            }

            /// <summary>
            /// 画像情報の絶対位置座標から論理ページと物理ページの座標に変換
            /// </summary>
            /// <param name="imageInfoPosition">画像情報の絶対位置</param>
            /// <param name="physicalPage">物理ページ情報</param>
            /// <param name="logicalPage">論理ページ情報</param>
            /// <returns>画像情報相対位置</returns>
            public static Rect ConvertToRelativePosition(Rect imageInfoPosition, PhysicalPage physicalPage, LogicalPage logicalPage)
            {
                // This undoes ConvertToAbsolutePosition for another page by subtracting its
                // offsets.
                return new Rect()
                {
                    X = imageInfoPosition.X - physicalPage.Left - logicalPage.Left,
                    Y = imageInfoPosition.Y - physicalPage.Top - logicalPage.Top,
                    Width = imageInfoPosition.Width,
                    Height = imageInfoPosition.Height
                };
            }

            /// <summary>
            /// Scale値で除算した結果を矩形で返します。
            /// </summary>
            /// <param name="imageInfoPosition">画像情報の絶対位置</param>
            /// <param name="scale">除数</param>
            /// <returns>画像情報相対位置</returns>
            public static Rect TranslateInvertScale(Rect imageInfoPosition, double scale)
            {
                // A scale of 0 returns the rectangle unchanged, so there is no division by zero.
                if (scale == 0)
                {
                    return imageInfoPosition;
                }

                return new Rect()
                {
                    X = imageInfoPosition.X / scale,
                    Y = imageInfoPosition.Y / scale,
                    Width = imageInfoPosition.Width / scale,
                    Height = imageInfoPosition.Height / scale
                };
            }
        }
        #endregion
    }
}
