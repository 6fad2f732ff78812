/*
 * Drives the edit page for cut-sheet photo and document layouts, holding a tree of print page,
 * physical pages (sheets), logical pages and one image per logical page. In 1-in-1 mode each sheet
 * carries one logical page; in N-in-1 mode logical pages are tiled into a grid of cells, and most
 * methods branch on IsNin1Mode. Every edit is packaged as EditSnapShot objects inside a command
 * and run through OperationMgr, so Undo and Redo can revert it and then resynchronise the cached
 * media, orientation, duplex and gutter fields. After structural or setting changes
 * PaperFitChanged recomputes every page's geometry from paper size, printer margin and gutter, and
 * AdjustSelectedItem restores a sensible selection. OnNavigateEditPage must run first, because it
 * builds the pages, hooks change notifications and applies default or stored settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Canon.IJ.PrinterExtensionLibrary;
using static Elp.ALM.ALMManager;
using Elp.Command;
using Elp.Command.EditImageCommands;
using Elp.Command.ImageMove;
using Elp.Config;
using Elp.Config.ELEFile;
using Elp.Defines;
using Elp.Pages;
using Elp.Pages.Interfaces;
using Elp.Util;

namespace Elp.OperationModels.CutSheet
{
    /// <summary>
    /// Page model for the edit page. Clipboard state lives in ClipInfo (a whole sheet),
    /// Nin1ClipInfo (a single logical page) and clipInfoCtnr. Drag state lives in
    /// DragDropSourceList, which HoldDragTarget fills and the move handlers empty.
    /// </summary>
    public class PicDocCutSheetModel : ModeModelBase
    {
        private const int AroundMove = 1;
        /// <summary>
        /// Print page that held the copied sheet or cell at the time of Copy. Paste refuses to run
        /// while this is null or no longer in PrintPageCollection, so a clipboard taken from a
        /// replaced document is ignored.
        /// </summary>
        private PrintPage clipInfoCtnr;

        [CLSCompliant(false)]
        public PicDocCutSheetModel(PrintSettingInfo printSettingInfo, ALM.ALMSettingInfo almSettingInfo,
            ELEFileInfo eleFileInfo, ELEHistoryFileInfo historyFileInfo, ModelSetting modelSetting)
            : base(printSettingInfo, almSettingInfo, eleFileInfo, historyFileInfo, modelSetting)
        {
            // Starts as non-borderless, which makes the cell size and position helpers subtract
            // printer margins. The empty PageInfo lets the first OnNavigateEditPage build the
            // pages.
            IsBorderless = false;
            PageInfo = new PageInfo();
        }

        /// <summary>
        /// Mode in effect before the latest N-in-1 change. Nin1ModeChanged compares against it to
        /// decide whether the orientation flips, and it is resynced after each change and after
        /// Undo or Redo of the mode.
        /// </summary>
        public Nin1Mode SrcNin1Mode { get; set; }

        /// <summary>
        /// Any mode other than CobOff counts as N-in-1; nearly every edit, selection and layout
        /// method branches on this.
        /// </summary>
        public bool IsNin1Mode => ElpSettingInfo.SelectedNin1Mode != Nin1Mode.CobOff;

        /// <summary>
        /// Pass-through to ElpSettingInfo.PixelGutter. The layout helpers read the setting
        /// directly, so assigning here changes page geometry only once PaperFitChanged runs.
        /// </summary>
        public double PixelGutter
        {
            get { return ElpSettingInfo.PixelGutter; }
            set { ElpSettingInfo.PixelGutter = value; }
        }

        /// <summary>
        /// Null when the list is null or empty; otherwise the source element of the first held
        /// entry. The drop handlers cast it to PhysicalPage in 1-in-1 and to LogicalPage in N-in-1.
        /// </summary>
        public IOperationInfo DragElement => DragDropSourceList?.FirstOrDefault()?.SrcElement;

        private bool enableAutoScroll;
        /// <summary>
        /// Raises its change notification on every assignment, even when the value is unchanged.
        /// AddImageInfo sets it true for the duration of an add and false afterwards.
        /// </summary>
        public bool EnableAutoScroll
        {
            get { return this.enableAutoScroll; }
            set
            {
                this.enableAutoScroll = value;
                NotifyPropertyChanged("EnableAutoScroll");
            }
        }

        /// <summary>
        /// Builds usage tags from the current document: the base tags, PRINT_STANDARD, then one STA
        /// tag per feature in use. Example: a landscape duplex 4-in-1 job with the border on and
        /// one rotated image adds STA_PAGELAYOUT, STA_PAGEBORDER, STA_LANDSCAPE, STA_DUPLEX and
        /// STA_ROTATE.
        /// </summary>
        public override List<ALMTag> GetAlmTag(ConfigManagement cfgMgr)
        {
            List<ALMTag> almTags = base.GetAlmTag(cfgMgr);
            almTags.Add(ALMTag.PRINT_STANDARD);

            ELPSettingInfo info = ElpSettingInfo;
            // Counts the selected file entries that own at least one thumbnail whose ImageFileName
            // matches an image's PngFilePath. More than one such entry means the document mixes
            // images from several sources, and STA_MULTIJOB is added.
            var findFfmList = cfgMgr.FileManageCollection.Where(
                mgr => mgr.IsSelected && mgr.ThumbnailCollection.Any(thumbnail =>
                    ImageInfoCollection.Any(ii => ii.PngFilePath.Equals(thumbnail.ImageFileName))))?.ToList();
            if (findFfmList != null && findFfmList.Count > 1)
                almTags.Add(ALMTag.STA_MULTIJOB);

            // The border tag is only considered inside N-in-1, since SetFrameBorder draws a frame
            // only in that mode.
            if (info.SelectedNin1Mode != Nin1Mode.CobOff)
            {
                almTags.Add(ALMTag.STA_PAGELAYOUT);

                if (info.SelectedNin1FrameBorder == Nin1FrameBorder.CobOn)
                    almTags.Add(ALMTag.STA_PAGEBORDER);
            }

            // Compared by option name, not display name, so the check does not depend on the shown
            // label.
            if (CpptOperations.GetCurrentName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE)
                == CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)
                almTags.Add(ALMTag.STA_CUSTOMSIZE);

            if (this.PageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                almTags.Add(ALMTag.STA_LANDSCAPE);

            if (info.SelectedDuplex == Duplex.CobOn)
                almTags.Add(ALMTag.STA_DUPLEX);

            // Exact comparison: any non-zero gutter, however small, adds the binding margin tag.
            if (this.PixelGutter != 0)
                almTags.Add(ALMTag.STA_BINDING_MARGIN);

            if (ImageInfoCollection.Any(ii => ii.RotateAngle != 0))
                almTags.Add(ALMTag.STA_ROTATE);

            // Flag set by WhitePageInsert once an insert has been issued.
            if (ALMSettingInfo.PictureDocumentWhitePageAdded)
                almTags.Add(ALMTag.STA_ADD_WHITEPAGE);

            // At most one preview tag is added; other preview orders add none.
            if (info.SelectedPreviewOrder == PreviewOrderType.OneLine)
                almTags.Add(ALMTag.STA_PREVIEW_1LINE);
            else if (info.SelectedPreviewOrder == PreviewOrderType.TwoLine)
                almTags.Add(ALMTag.STA_PREVIEW_2LINE);

            return almTags;
        }

        /// <summary>
        /// Convertion to Edit Page. 
        /// </summary>
        public override void OnNavigateEditPage(List<ImageInfo> imageInfoList,
            ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            // Runs only on the first visit. Once the first print page has a physical page, the
            // existing layout, undo history and selection are kept as they are.
            if (PageInfo != null && (PrintPageCollection?.FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault() != null))
            {
                return;
            }

            // Order matters: pages must exist before handlers are hooked, and the selection is
            // cleared before ChangeSelectElement picks page 0.
            PageInfo = CreatePageInfo(ref imageInfoList, fileManageCollection, transitionMode);
            SetPhysicalPageChangedAction();
            ClearSelected();

            // In N-in-1 this command moves every cell to the grid position for its slot and sheet
            // under the current page order. The command can only be null when there are no cells.
            if (IsNin1Mode)
            {
                var cmd = CreateCommandToMoveOfNin1LogicalPage(PageOrientation);
                OperationMgr.Do(cmd, true);
            }

            ChangeSelectElement(0);
            SetColor();

            // The first logical page's first object is taken as the reference image. Its width
            // against its height later chooses portrait or landscape when settings are applied.
            var logicalPage = PrintPageCollection.First().PhysicalPageCollection?.FirstOrDefault()
                .PageElementCollection[0] as LogicalPage;
            var imageInfo = logicalPage.ObjectCollection.First() as ImageInfo;

            // The first entry applies defaults derived from the image and marks them loaded. Later
            // entries reapply the stored picture-document settings instead.
            if (ModelSetting.IsDefaultSettingLoaded)
                SetPicDocModelSetting(imageInfo, transitionMode);
            else
            {
                SetDefualtSetting(imageInfo);
                ModelSetting.IsDefaultSettingLoaded = true;
            }
        } // OnNavigateEditPage

        /// <summary>
        /// Execute it in order to pass to Preparation Edit Page.
        /// </summary>
        /// <param name="imageInfoList"></param>
        /// <param name="fileManageCollection"></param>
        /// <param name="transitionMode"></param>
        public override void OnPreparationNavigateEditPage(List<ImageInfo> imageInfoList,
            ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
        } // OnPreparationNavigateEditPage

        /// <summary>
        /// Convertion to Print Page. 
        /// </summary>
        public override void OnNavigatePrintSettingPage()
        {
        } // OnNavigatePrintSettingPage

        /// <summary>
        /// Execute it in order to pass to Preparation Print Setting Page.
        /// </summary>
        public override void OnPreparationNavigatePrintSettingPage()
        {
        } // OnPreparationNavigatePrintSettingPage
        
        /// <summary>
        /// Checks whether the print setting page can be shown.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="obj"></param>
        public override bool CanSwitchPrintSettingPage(ref int errorCode, ref object[] obj)
        {
            // Refuses with error code 64 while a drag is in progress; otherwise returns true with
            // code 0. obj is always an empty array.
            bool can = true;
            errorCode = 0;
            obj = new object[0];

            if (IsDragProcessing == true)
            {
                can = false;
                errorCode = 64;
            } // if

            return can;
        } // CanSwitchPrintSettingPage

        /// <summary>
        /// Store the object elapse.
        /// </summary>
        /// <param name="dragTargetElement">unmanaged.</param>
        public void HoldDragTarget(IOperationInfo dragTargetElement)   // R04
        {
            // Records the drag source for PageMove, Nin1PageMove and the drop-position checks,
            // which read the first entry. Nothing is recorded when the list is null.
            if (DragDropSourceList == null)
            {
                return;
            }

            MoveTargetSource moveTarget = new MoveTargetSource() { SrcElement = dragTargetElement };
            DragDropSourceList.Add(moveTarget);
        } // HoldDragTarget

        /// <summary>
        /// Undo
        /// </summary>
        public override void Undo()
        {
            if (!this.OperationMgr.CanUndo)
            {
                return;
            }

            // The command and the selection index are captured before undoing, because afterwards
            // NextUndoCommand points at an earlier command and the pages have already changed.
            var command = this.OperationMgr.NextUndoCommand;
            int currentIndex = GetCurrentSelectedIndex();
            this.OperationMgr.Undo();

            // Commands only restore their stored objects. The cached fields and the derived
            // geometry are rebuilt here from the command's Src values, so the model matches the
            // state that was undone.
            if (command is CompositeCommands)
            {
                foreach (OperationCommandBase innerCommand in ((CompositeCommands)command).GetListCommand())
                {
                    // Each element of a ticket change is handled by its name. Several elements in
                    // one command are handled in list order.
                    if (innerCommand is CpptChangeCommand)
                    {
                        var cpptElementList = ((CpptChangeCommand)innerCommand).CpptElementList;
                        for (int i = 0; i < cpptElementList.Count; ++i)
                        {
                            var cpptElement = cpptElementList[i];
                            var opName = cpptElement.ElementName;
                            var opValue = cpptElement.SrcOptionValue;

                            // Restoring the media type may in turn require a different media size,
                            // which UpdateMediaTypeChange applies and refits.
                            if (opName.Equals(CPPTDefine.PAGE_MEDIA_TYPE))
                            {
                                this.curMediaType = opValue;
                                NotifyPropertyChanged("MEDIA_TYPE_CHANGE");
                                UpdateMediaTypeChange();
                            } // MEDIA_TYPE_CHANGE
                            else if (opName.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                // Margins depend on orientation, so they are refreshed before
                                // PaperFitChanged resizes pages. The N-in-1 page order then falls
                                // back to the default for the restored orientation.
                                this.curPageOrientation = opValue;

                                UpdateCutDriverMargin();

                                PaperFitChanged();

                                this.ElpSettingInfo.SelectedNin1PageOrder =
                                    GetDefaultPageOrder(this.PageOrientation);
                                NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
                            } // PAGE_ORIENTATION_CHANGE
                            else if (opName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS))
                            {
                                // Duplex affects margins and, through sheet parity, where the
                                // gutter lands. Margins and the cached duplex value are therefore
                                // reread before the refit.
                                UpdateCutDriverMargin();
                                SetCurrentDuplex();

                                PaperFitChanged();

                                NotifyPropertyChanged("DUPLEX_CHANGE");
                            } // DUPLEX_CHANGE
                            else if (opName.Equals(CPPTDefine.BIND_ALL_DOCUMENTS))
                            {
                                // Only the gutter edge changes here; margins stay as they are, so
                                // only the refit follows.
                                SetCurrentGutterEdge();

                                PaperFitChanged();

                                NotifyPropertyChanged("GUTTEREDGE_CHANGE");
                            } // GUTTEREDGE_CHANGE
                        } // foreach - cpptElementList
                    } // if - CpptChangeCommand
                    else if (innerCommand is ElpInfoChangeCommand)
                    {
                        // The three names are tested with separate ifs. Nin1ModeChanged puts both
                        // a SelectedNin1Mode and a SelectedNin1PageOrder change into one
                        // composite, and each reaches its own branch.
                        var elpElementName = ((ElpInfoChangeCommand)innerCommand).ElpElementName;
                        if (elpElementName.Equals("SelectedNin1Mode"))
                        {
                            // Restores the mode and resets SrcNin1Mode to it, so the next
                            // Nin1ModeChanged decides the orientation flip from the restored mode.
                            this.Nin1Mode =
                                (Nin1Mode)((ElpInfoChangeCommand)innerCommand).SrcOption;
                            this.SrcNin1Mode = this.Nin1Mode;
                            NotifyPropertyChanged("IsNin1Mode");

                            this.ElpSettingInfo.SelectedNin1PageOrder =
                                GetDefaultPageOrder(this.PageOrientation);

                            // Margins are reloaded before the refit because a mode change can
                            // bring an orientation change with it.
                            UpdatePrinterMargin();

                            PaperFitChanged();

                            NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
                        } // SelectedNin1Mode

                        if (elpElementName.Equals("SelectedNin1PageOrder"))
                        {
                            this.Nin1ModePageOrder =
                                (Nin1PageOrder)((ElpInfoChangeCommand)innerCommand).SrcOption;
                        } // SelectedNin1PageOrder

                        if (elpElementName.Equals("SelectedNin1FrameBorder"))
                        {
                            this.Nin1ModeFrameBorder =
                                (Nin1FrameBorder)((ElpInfoChangeCommand)innerCommand).SrcOption;
                        } // SelectedNin1FrameBorder
                    } // ElpInfoChangeCommand
                    else if (innerCommand is MediaSizeCommand)
                    {
                        //media Size
                        this.curMediaSize = ((MediaSizeCommand)innerCommand).SrcMediaSize;
                        // The stored size is a display name. Converting it to the option name is
                        // what lets the custom-size check work, and only then are the custom width
                        // and height restored.
                        string medisSizeName = CpptOperations.GetNameFromDispName(CPPT,
                            CPPTDefine.PAGE_MEDIA_SIZE, this.curMediaSize);

                        if (medisSizeName.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            this.CurMicrometerCustomWidth =
                                ((MediaSizeCommand)innerCommand).SrcCustomMediaSizeWidth;
                            this.CurMicrometerCustomHeight =
                                ((MediaSizeCommand)innerCommand).SrcCustomMediaSizeHeight;
                        } // if - MEDIA_SIZE_CHANGE
                        // With automatic duplex, whether duplex can be chosen depends on the media
                        // size. IsDuplexEnabled is therefore recomputed, and the ticket's current
                        // duplex value is passed back through DocumentDuplexChangedProc.
                        if (IsDuplexAutomatic())
                        {
                            this.IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();

                            medisSizeName = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
                            DocumentDuplexChangedProc(
                                (medisSizeName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED))
                                    ? Duplex.CobOff
                                    : Duplex.CobOn, true);
                            NotifyPropertyChanged("DUPLEX_CHANGE");
                        }
                        NotifyPropertyChanged("MEDIA_SIZE_CHANGE");

                        UpdateCutDriverMargin();

                        PaperFitChanged();
                    } // else if - MediaSizeCommand
                } // foreach - innerCommand
            } // if - CompositeCommands

            // GutterChanged issues a bare ElpInfoChangeCommand rather than a composite, so a
            // gutter undo is recognised at this level.
            if (command is ElpInfoChangeCommand)
            {
                if (((ElpInfoChangeCommand)command).ElpElementName.Equals("PixelGutter"))
                {
                    PaperFitChanged();

                    NotifyPropertyChanged("PixelGutter");
                } // PixelGutter
            } // ElpInfoChangeCommand

            // These commands change which sheets exist or their order. Every page is therefore
            // refitted and the sheet list change is announced.
            if (command is MoveParentCommand
                || command is DeleteCommand
                || command is PasteCommand
                || command is PageMoveCommand)
            {
                PaperFitChanged();

                NotifyPropertyChanged("PhysicalPageCollection");
            } // MoveParentCommand, DeleteCommand, PasteCommand, PageMoveCommand

            // isUndo true makes AdjustSelectedItem pick the page the undone command affected. For
            // example, undoing a DeleteCommand selects the index stored in its first snapshot.
            AdjustSelectedItem(command, true, currentIndex);
            SetColor();

            // Always runs: the border, image list and sheet list notifications follow every undo,
            // whatever the command type.
            SetFrameBorder();
            NotifyPropertyChanged("ImageInfoCollection");
            NotifyPropertyChanged("PhysicalPageCollection");
        } // Undo

        /// <summary>
        /// Redo
        /// </summary>
        public override void Redo()
        {
            if (!this.OperationMgr.CanRedo)
            {
                return;
            } // if

            // Mirror of Undo. The same resynchronisation runs, but values come from the Dst side
            // of each command and the selection is adjusted as for a forward execution.
            var command = this.OperationMgr.NextRedoCommand;
            int currentIndex = GetCurrentSelectedIndex();
            this.OperationMgr.Redo();

            if (command is CompositeCommands)
            {
                foreach (OperationCommandBase innerCommand in ((CompositeCommands)command).GetListCommand())
                {
                    if (innerCommand is CpptChangeCommand)
                    {
                        var cpptElementList = ((CpptChangeCommand)innerCommand).CpptElementList;

                        for (int i = 0; i < cpptElementList.Count; ++i)
                        {
                            var cpptElement = cpptElementList[i];
                            var opName = cpptElement.ElementName;
                            // Redo reapplies the value the change moved to, so DstOptionValue is
                            // used where Undo used SrcOptionValue.
                            var opValue = cpptElement.DstOptionValue;

                            if (opName.Equals(CPPTDefine.PAGE_MEDIA_TYPE))
                            {
                                this.curMediaType = opValue;
                                NotifyPropertyChanged("MEDIA_TYPE_CHANGE");
                                UpdateMediaTypeChange();
                            } // MEDIA_TYPE_CHANGE
                            else if (opName.Equals(CPPTDefine.PAGE_ORIENTATION))
                            {
                                this.curPageOrientation = opValue;

                                UpdateCutDriverMargin();

                                PaperFitChanged();

                                this.ElpSettingInfo.SelectedNin1PageOrder =
                                    GetDefaultPageOrder(this.PageOrientation);
                                NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
                            } // PAGE_ORIENTATION_CHANGE
                            else if (opName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS))
                            {
                                UpdateCutDriverMargin();
                                SetCurrentDuplex();

                                PaperFitChanged();

                                NotifyPropertyChanged("DUPLEX_CHANGE");
                            } // DUPLEX_CHANGE
                            else if (opName.Equals(CPPTDefine.BIND_ALL_DOCUMENTS))
                            {
                                SetCurrentGutterEdge();

                                PaperFitChanged();

                                NotifyPropertyChanged("GUTTEREDGE_CHANGE");
                            } // GUTTEREDGE_CHANGE
                        } // foreach - cpptElementList
                    } // if - CpptChangeCommand
                    else if (innerCommand is ElpInfoChangeCommand)
                    {
                        var elpElementName = ((ElpInfoChangeCommand)innerCommand).ElpElementName;
                        if (elpElementName.Equals("SelectedNin1Mode"))
                        {
                            this.Nin1Mode =
                                (Nin1Mode)((ElpInfoChangeCommand)innerCommand).DstOption;
                            this.SrcNin1Mode = this.Nin1Mode;
                            NotifyPropertyChanged("IsNin1Mode");

                            this.ElpSettingInfo.SelectedNin1PageOrder =
                                GetDefaultPageOrder(this.PageOrientation);

                            UpdatePrinterMargin();

                            PaperFitChanged();

                            NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
                        } // SelectedNin1Mode

                        if (elpElementName.Equals("SelectedNin1PageOrder"))
                        {
                            this.Nin1ModePageOrder =
                                (Nin1PageOrder)((ElpInfoChangeCommand)innerCommand).DstOption;
                        } // SelectedNin1PageOrder

                        if (elpElementName.Equals("SelectedNin1FrameBorder"))
                        {
                            this.Nin1ModeFrameBorder =
                                (Nin1FrameBorder)((ElpInfoChangeCommand)innerCommand).DstOption;
                        } // SelectedNin1FrameBorder
                    } // ElpInfoChangeCommand
                    else if (innerCommand is MediaSizeCommand)
                    {
                        //media Size
                        this.curMediaSize = ((MediaSizeCommand)innerCommand).DstMediaSize;
                        string medisSizeName = CpptOperations.GetNameFromDispName(CPPT,
                            CPPTDefine.PAGE_MEDIA_SIZE, this.curMediaSize);

                        if (medisSizeName.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
                        {
                            this.CurMicrometerCustomWidth =
                                ((MediaSizeCommand)innerCommand).DstCustomMediaSizeWidth;
                            this.CurMicrometerCustomHeight =
                                ((MediaSizeCommand)innerCommand).DstCustomMediaSizeHeight;
                        } // if - MEDIA_SIZE_CHANGE
                        if (IsDuplexAutomatic())
                        {
                            this.IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();

                            medisSizeName = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
                            DocumentDuplexChangedProc(
                                (medisSizeName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED))
                                    ? Duplex.CobOff
                                    : Duplex.CobOn, true);
                            NotifyPropertyChanged("DUPLEX_CHANGE");
                        }
                        NotifyPropertyChanged("MEDIA_SIZE_CHANGE");

                        UpdateCutDriverMargin();

                        PaperFitChanged();
                    } // else if - MediaSizeCommand
                } // foreach - innerCommand
            } // if - CompositeCommands

            if (command is ElpInfoChangeCommand)
            {
                if (((ElpInfoChangeCommand)command).ElpElementName.Equals("PixelGutter"))
                {
                    PaperFitChanged();

                    NotifyPropertyChanged("PixelGutter");
                } // PixelGutter
            } // ElpInfoChangeCommand

            if (command is MoveParentCommand
                || command is DeleteCommand
                || command is PasteCommand
                || command is PageMoveCommand)
            {
                PaperFitChanged();

                NotifyPropertyChanged("PhysicalPageCollection");
            } // MoveParentCommand, DeleteCommand, PasteCommand, PageMoveCommand

            AdjustSelectedItem(command, false, currentIndex);
            SetColor();

            SetFrameBorder();
            NotifyPropertyChanged("ImageInfoCollection");
            NotifyPropertyChanged("PhysicalPageCollection");
        } // Redo

        /// <summary>
        /// Copy
        /// </summary>
        public override void Copy()
        {
            // Fills both clipboard slots, so a paste still works after switching modes. N-in-1
            // copies the selected cell into Nin1ClipInfo and wraps its image in a new full-paper
            // sheet for ClipInfo. 1-in-1 copies the selected sheet into ClipInfo and its first
            // logical page into Nin1ClipInfo. Nothing is copied when the selection or the pages
            // are empty.
            if (IsNin1Mode
                && SelectedLogicalPageCollection != null && SelectedLogicalPageCollection.Any())
            {
                if ((PageInfo?.PrintPageCollection != null) && PageInfo.PrintPageCollection.Any())
                {
                    var selectedLogicalPage = SelectedLogicalPageCollection.First();
                    var selectObjcetList = selectedLogicalPage.ObjectCollection.Where(pe => pe is ImageInfo);

                    // A cell without an image leaves the clipboard unchanged.
                    if (!selectObjcetList.Any())
                    {
                        return;
                    }

                    var selectImageInfo = (ImageInfo)selectObjcetList.First();

                    //Copy logical page.
                    double curPaperWidth = this.PaperWidth;
                    double curPaperHeight = this.PaperHeigth;
                    // The wrapping sheet uses the paper size and a logical page inset by margin
                    // plus gutter, the same as a 1-in-1 sheet would get.
                    PhysicalPage clipPPInfo = CreatePhysicalPage(selectImageInfo, curPaperWidth, curPaperHeight);
                    LogicalPage clipLPInfo = CreateLogicalPage(PrintMarginPlusGutter(), curPaperWidth, curPaperHeight);
                    clipLPInfo.Add(new ImageInfo(selectImageInfo));
                    clipPPInfo.Add(clipLPInfo);

                    // Nin1ClipInfo is built from the selected page through the LogicalPage
                    // constructor, and Paste builds a further page from it for each insert.
                    Nin1ClipInfo = new LogicalPage(selectedLogicalPage);

                    ClipInfo = clipPPInfo;

                    // The print page whose sheets contain the selected cell. It is null when no
                    // sheet contains it, and Paste then refuses.
                    clipInfoCtnr =
                        PrintPageCollection.Where(
                            pp =>
                                pp != null &&
                                pp.PhysicalPageCollection.Where(
                                    physical => physical.PageElementCollection.Contains(selectedLogicalPage))
                                    .ToList()
                                    .Count != 0).FirstOrDefault();
                }
            } // nin1 mode
            else if (!IsNin1Mode
                     && SelectedPhysicalPageCollection != null && SelectedPhysicalPageCollection.Any())
            {
                if ((PageInfo?.PrintPageCollection != null) && PageInfo.PrintPageCollection.Any())
                {
                    var selectedPhysicalPage = SelectedPhysicalPageCollection.First();
                    var selectObjcetList = selectedPhysicalPage.PageElementCollection.Where(pe => pe is LogicalPage);

                    if (!selectObjcetList.Any())
                    {
                        return;
                    }
                    var selectLogicalPage = (LogicalPage)selectObjcetList.First();

                    ClipInfo = new PhysicalPage(selectedPhysicalPage);

                    // Print page containing the selected sheet; Paste checks that it still belongs
                    // to the document.
                    clipInfoCtnr =
                        PrintPageCollection.Where(
                            pp => pp != null && pp.PhysicalPageCollection.Contains(selectedPhysicalPage)).FirstOrDefault();

                    Nin1ClipInfo = new LogicalPage(selectLogicalPage);
                }
            } // normal mode
        } // Copy

        /// <summary>
        /// Cut
        /// </summary>
        public override void Cut()
        {
            // Copy runs first, so the clipboard is filled even when Delete then refuses, for
            // example when only one page is left.
            Copy();
            Delete();
        } // Cut

        /// <summary>
        /// Delete
        /// </summary>
        public override void Delete()
        {
            // N-in-1 removes the selected cell and relays out the rest. It refuses when the
            // document has only one logical page or when the cell is not on exactly one sheet.
            // 1-in-1 removes the selected sheet and refuses when it is the only sheet.
            if (IsNin1Mode)
            {
                if (PageInfo == null
                    || SelectedLogicalPageCollection == null
                    || !SelectedLogicalPageCollection.Any()
                    || (LogicalPageCollection.Count == 1)
                    )
                {
                    return;
                } // if

                // Only the first selected cell is deleted, even when several are selected.
                var targetLogicalPage = SelectedLogicalPageCollection.First();
                var ppList = PhysicalPageCollection.Where(pp => pp.PageElementCollection.Contains(targetLogicalPage));
                if (1 != ppList.Count())
                {
                    return;
                } // if

                // The sheet count is taken before the change, and the sheet list is announced only
                // when the count changed. Example: 5 cells in 4-in-1 fill 2 sheets; deleting one
                // leaves 4, the relayout removes the second sheet and the notification fires.
                var pageCount = PhysicalPageCollection.Count;

                ObservableCollection<LogicalPage> deleteLPs = new ObservableCollection<LogicalPage>();
                deleteLPs.Add(targetLogicalPage);

                // The list handed to CreateCommandToChangeOfNin1Mode must hold the surviving pages
                // in their new order. The deleted page is passed separately, so it is disconnected
                // and given no destination.
                ObservableCollection<LogicalPage> logicalPages = LogicalPageCollection;
                logicalPages.Remove(targetLogicalPage);

                var cmd = CreateCommandToChangeOfNin1Mode(logicalPages, PageOrientation, deleteLPs);

                // The index is read before Do, so AdjustSelectedItem reselects the same position
                // afterwards. ChangeSelectElement clamps it to the last page if the deleted page
                // was last.
                int currentIndex = GetCurrentSelectedIndex();
                OperationMgr.Do(cmd);

                // The refit follows the command because cell positions and gutter parity depend on
                // which sheet each page ends up on.
                PaperFitChanged();

                AdjustSelectedItem(cmd, false, currentIndex);
                SetFrameBorder();

                if (pageCount != PhysicalPageCollection.Count)
                {
                    NotifyPropertyChanged("PhysicalPageCollection");
                } // if
            } // if - SelectedLogicalPageCollection
            else
            {
                if (PageInfo == null
                    || SelectedPhysicalPageCollection == null
                    || !SelectedPhysicalPageCollection.Any()
                    || PrintPageCollection == null
                    || (PrintPageCollection.FirstOrDefault()?.PhysicalPageCollection == null)
                    || (PrintPageCollection.First().PhysicalPageCollection.Count == 1)
                    )
                {
                    return;
                } // if

                // The container records the sheet and its index within the first print page.
                // AdjustSelectedItem reads the first snapshot's DoParamIndex when this command is
                // undone.
                var physicalPage = SelectedPhysicalPageCollection.First();
                var container = new EditInfoContainer()
                {
                    Target = physicalPage,
                    Index =
                        PrintPageCollection.First().PhysicalPageCollection.IndexOf(
                            physicalPage)
                };

                var command = new DeleteCommand(new EditSnapShot(PrintPageCollection.First(), container));

                int currentIndex = GetCurrentSelectedIndex();
                OperationMgr.Do(command);

                PaperFitChanged();

                AdjustSelectedItem(command, false, currentIndex);

                NotifyPropertyChanged("PhysicalPageCollection");
            } // else - SelectedPhysicalPageCollection
        } // Delete

        /// <summary>
        /// ProcedureOfPageMove
        /// </summary>
        /// <param name="param">It corresponds to the aim page.</param>
        public override void PageMove(object param)
        {
            // Reorders sheets in 1-in-1 after a drop. param is the sheet dropped on, and the
            // dragged sheet comes from DragDropSourceList. A missing piece, a non-sheet target or
            // an unchanged position clears the drag list and leaves the pages as they are. The
            // selection is not adjusted here.
            var destPhysicalPage = PageInfo?.PrintPageCollection?.FirstOrDefault()?.PhysicalPageCollection?.FirstOrDefault();
            var sourcePhysicalPage = DragDropSourceList?.FirstOrDefault()?.SrcElement as PhysicalPage;
            if (!(param is PhysicalPage) || destPhysicalPage == null || sourcePhysicalPage == null)
            {
                if(DragDropSourceList != null)
                {
                    DragDropSourceList.Clear();
                }
                return;
            }

            PrintPage printPageInfo = PrintPageCollection.First();
            PhysicalPage clipPPInfo = DragDropSourceList.First().SrcElement as PhysicalPage;
            PhysicalPage destPPInfo = param as PhysicalPage;

            EditInfoContainer container = new EditInfoContainer();
            // Both indices are taken within the first print page. A sheet not in it gives -1 and
            // fails the Contains check below.
            container.SrcPage = printPageInfo.PhysicalPageCollection.IndexOf(clipPPInfo);
            container.DstPage = printPageInfo.PhysicalPageCollection.IndexOf(destPPInfo);

            // Example: dragging index 4 onto index 1 builds SrcPage 4 and DstPage 1. Dragging a
            // sheet onto itself issues no command.
            if (container.SrcPage != container.DstPage &&
                printPageInfo.PhysicalPageCollection.Contains(clipPPInfo) && printPageInfo.PhysicalPageCollection.Contains(destPPInfo))
            {
                PageMoveCommand command = new PageMoveCommand(new EditSnapShot(printPageInfo, container));
                OperationMgr.Do(command);

                PaperFitChanged();
            } // if

            DragDropSourceList.Clear();
        } // PageMove

        /// <summary>
        /// Paste
        /// </summary>
        public override void Paste()
        {
            // Paste requires an earlier Copy whose source print page is still part of the
            // document.
            if ((clipInfoCtnr?.PhysicalPageCollection == null) ||
                (PageInfo?.PrintPageCollection == null || !PrintPageCollection.Contains(clipInfoCtnr)))
            {
                return;
            } // if

            // N-in-1 inserts a fresh copy of Nin1ClipInfo before the selected cell and relays out
            // every page. Example: cells A B C with B selected become A X B C. currentIndex is B's
            // old index, so afterwards the new copy X is selected.
            if (IsNin1Mode
                && Nin1ClipInfo != null && SelectedLogicalPageCollection.Count > 0
                )
            {
                LogicalPage selectedLogicalPage = SelectedLogicalPageCollection.First();

                var ppList =
                    PhysicalPageCollection.Where(pp => pp.PageElementCollection.Contains(selectedLogicalPage));
                // The selected cell must sit on exactly one sheet, as in Delete.
                if (1 != ppList.Count())
                {
                    return;
                }

                var pageCount = PhysicalPageCollection.Count;

                int currentIndex = LogicalPageCollection.IndexOf(selectedLogicalPage);
                ObservableCollection<LogicalPage> logicalPages = LogicalPageCollection;
                int index = logicalPages.IndexOf(selectedLogicalPage);
                // A new LogicalPage is built from the clipboard each time, so repeated pastes
                // insert separate pages.
                LogicalPage pasteLP = new LogicalPage(Nin1ClipInfo);
                logicalPages.Insert(index, pasteLP);

                var cmd = CreateCommandToChangeOfNin1Mode(logicalPages, PageOrientation);
                // The relayout composite is wrapped in another composite before it runs.
                var cmdUndoRedo = new CompositeCommands(new List<EditSnapShot>());
                cmdUndoRedo.SetListCommand(cmd);

                OperationMgr.Do(cmdUndoRedo);

                PaperFitChanged();

                AdjustSelectedItem(cmdUndoRedo, false, currentIndex);
                SetFrameBorder();

                if (pageCount != this.PhysicalPageCollection.Count)
                {
                    NotifyPropertyChanged("PhysicalPageCollection");
                } // if
            } // nin1 mode
            else if (!IsNin1Mode
                && ClipInfo != null && SelectedPhysicalPageCollection != null)
            {
                // 1-in-1 inserts a new sheet built from ClipInfo at the selected sheet's index,
                // within the print page recorded by Copy. AdjustSelectedItem then selects the
                // paste location from the command's first snapshot.
                EditInfoContainer container = new EditInfoContainer();
                container.Target = new PhysicalPage(ClipInfo);
                container.Index =
                        PhysicalPageCollection.IndexOf(
                            SelectedPhysicalPageCollection.FirstOrDefault());

                PasteCommand command = new PasteCommand(new EditSnapShot(clipInfoCtnr, container));
                int currentIndex = GetCurrentSelectedIndex();
                OperationMgr.Do(command);

                PaperFitChanged();

                AdjustSelectedItem(command, false, currentIndex);
                NotifyPropertyChanged("PhysicalPageCollection");
            } // normal mode
        } // Paste

        /// <summary>
        /// It rotates it within.
        /// </summary>
        /// <param name="param">The value which revolves.
        ///     -90degree:-90, +90degree:90
        /// </param>
        public override void Rotate(object param)
        {
            // Rotates the image of the selected cell in N-in-1, or the selected sheet's image
            // otherwise, by param degrees through a size command. The container records the
            // image's current angle, position, clip, scale, size and borderless state as the
            // source. It keeps the page rectangle unchanged and sets a new angle and a scale so
            // the turned image fits its area.
            if (IsNin1Mode && PageInfo != null
                && SelectedLogicalPageCollection != null && SelectedLogicalPageCollection.Any() && PageInfo.PrintPageCollection != null && PageInfo.PrintPageCollection.Any())
            {
                LogicalPage selectMultiPageInfo = SelectedLogicalPageCollection.First();
                var imageInfo = selectMultiPageInfo.ObjectCollection.FirstOrDefault() as ImageInfo;
                EditInfoContainer container = new EditInfoContainer();
                container.SrcLogicalPageRect = GetLogicalPageAreaRect(selectMultiPageInfo);
                container.SrcRotateAngle = imageInfo.RotateAngle;             // save rotate angle
                container.SrcPos = new Point(imageInfo.Left, imageInfo.Top);  // save position
                container.SrcClip = imageInfo.Clip;                           // save clip
                container.SrcScale = imageInfo.ScaleRate;                     // save scale
                container.SrcObjectWidth = imageInfo.Width;                   // save object width
                container.SrcObjectHeight = imageInfo.Height;                 // save object height
                container.SrcIsBorderless = IsBorderless;                     // save border less

                container.DstLogicalPageRect = GetLogicalPageAreaRect(selectMultiPageInfo);

                // param is the turn in degrees, for example -90 or 90. It is added to the current
                // angle and normalised by ConvertAngle.
                container.DstRotateAngle =
                    RotateAngleDefine.ConvertAngle(imageInfo.RotateAngle + (int)param);
                // The fit is computed from the image's TrimRect, not from its full size.
                container.PostRect = imageInfo.TrimRect;

                // The scale fits the trim rectangle inside one cell. Example at 0 or 180 degrees:
                // a 1000 x 1500 trim in an 800 x 500 cell gives 0.8 across and 0.333 down, and the
                // smaller value, 0.333, keeps the whole image inside.
                var changedSize = GetNin1LogicalPageSize(this.PageOrientation);
                var w = container.PostRect.Width;
                var h = container.PostRect.Height;
                // For quarter turns the width and height go through Swap before the ratios are
                // taken, since the turned image lies along the other axis.
                if (container.DstRotateAngle == -90
                    || container.DstRotateAngle == -270
                    || container.DstRotateAngle == 90
                    || container.DstRotateAngle == 270)
                {
                    w.Swap(ref h);
                }
                double xScale = changedSize.Width / w;
                double yScale = changedSize.Height / h;
                container.Scale = Math.Min(xScale, yScale);

                // The sheet holding the cell; its original paper size and index go into the
                // container along with the cell's slot within it.
                PhysicalPage physicalPage =
                        PhysicalPageCollection.FirstOrDefault(
                            ppf => ppf.PageElementCollection.Contains(selectMultiPageInfo));
                container.SrcPaperHeight = physicalPage.OrgHeight;
                container.SrcPaperWidth = physicalPage.OrgWidth;
                container.SrcIndexofPP = PhysicalPageCollection.IndexOf(physicalPage);
                container.SrcIndexofLP =
                        physicalPage.PageElementCollection.IndexOf(selectMultiPageInfo);

                container.Target = selectMultiPageInfo;
                // Index is the cell's position in the document-wide logical page list.
                container.Index = LogicalPageCollection.IndexOf(selectMultiPageInfo);

                EditSnapShot snapShot = new EditSnapShot(PageInfo, container);

                var command = new PaperSizeCommandForNin1(new List<EditSnapShot>() { snapShot });
                OperationMgr.Do(command);
            } // 9mode
            else
            {
                // 1-in-1 path: the sheet's single logical page is the target, and the fit uses
                // GetLogicalPageSize, which is the full area inside the margins and gutter.
                PhysicalPage selectedPhysicalPage =
                    SelectedPhysicalPageCollection.FirstOrDefault();
                LogicalPage multiPageInfo = (LogicalPage)selectedPhysicalPage.PageElementCollection[0];
                ImageInfo imageInfo =
                    (ImageInfo)multiPageInfo.ObjectCollection.First();
                EditInfoContainer container = new EditInfoContainer();
                container.SrcLogicalPageRect = GetLogicalPageAreaRect(multiPageInfo);
                container.SrcRotateAngle = imageInfo.RotateAngle;             // save rotate angle
                container.SrcPos = new Point(imageInfo.Left, imageInfo.Top);  // save position
                container.SrcClip = imageInfo.Clip;                           // save clip
                container.SrcScale = imageInfo.ScaleRate;                     // save scale
                container.SrcObjectWidth = imageInfo.Width;                   // save object width
                container.SrcObjectHeight = imageInfo.Height;                 // save object height
                container.SrcIsBorderless = IsBorderless;                     // save border less

                container.DstLogicalPageRect = GetLogicalPageAreaRect(multiPageInfo);

                container.DstRotateAngle =
                    RotateAngleDefine.ConvertAngle(imageInfo.RotateAngle + (int)param);
                container.PostRect = imageInfo.TrimRect;

                var changedSize = GetLogicalPageSize(this.PageOrientation);
                var w = container.PostRect.Width;
                var h = container.PostRect.Height;
                if (container.DstRotateAngle == -90
                    || container.DstRotateAngle == -270
                    || container.DstRotateAngle == 90
                    || container.DstRotateAngle == 270)
                {
                    w.Swap(ref h);
                }
                double xScale = changedSize.Width / w;
                double yScale = changedSize.Height / h;
                container.Scale = Math.Min(xScale, yScale);

                container.SrcPaperHeight = selectedPhysicalPage.OrgHeight;
                container.SrcPaperWidth = selectedPhysicalPage.OrgWidth;
                container.SrcIndexofPP = PhysicalPageCollection.IndexOf(selectedPhysicalPage);
                container.SrcIndexofLP =
                    selectedPhysicalPage.PageElementCollection.IndexOf(multiPageInfo);

                container.Target = multiPageInfo;
                container.Index = LogicalPageCollection.IndexOf(multiPageInfo);

                EditSnapShot snapShot = new EditSnapShot(PageInfo, container);

                PaperSizeCommand command = new PaperSizeCommand(new List<EditSnapShot>() { snapShot });
                OperationMgr.Do(command);
            }
        } // Rotate

        /// <summary>
        /// ClearImageInfo
        /// </summary>
        public ImageInfo ClearImageInfo(ImageInfo ii)
        {
            // Returns a copy built by the ImageInfo copy constructor, with the file path cleared
            // and the original size zeroed. WhitePageInsert places it as the blank content of a
            // new page. The copied bitmap is dropped and the thumbnail, which LoadContent shows
            // for a zero original size, is one transparent pixel, so the page is drawn blank.
            return new ImageInfo(ii)
            {
                ImageFilePath = string.Empty,
                ImageOrgHeight = 0,
                ImageOrgWidth = 0,
                BitmapSource = null,
                ThumbnailBmpSource = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4)
            };
        }

        /// <summary>
        /// Called when the white page button is pressed or while it does it with menus.
        /// </summary>
        /// <param name="param"></param>
        public override void WhitePageInsert(object param)
        {
            // Inserts a blank page before the selection: a cell in N-in-1, a whole sheet
            // otherwise. The blank content is a cleared copy of the selected page's image. The
            // white-page usage flag is set at the end, and it is not set when the N-in-1 branch
            // returns early.
            if (IsNin1Mode)
            {
                // add LogicalPage
                LogicalPage selectedLogicalPage = SelectedLogicalPageCollection.First();

                // The selected cell must sit on exactly one sheet.
                var ppList =
                            PhysicalPageCollection.Where(pp => pp.PageElementCollection.Contains(selectedLogicalPage));
                if (1 != ppList.Count())
                {
                    return;
                }

                var pageCount = PhysicalPageCollection.Count;

                CompositeCommands cmd = new CompositeCommands(new List<EditSnapShot>());

                // The new cell is created at full paper size, inset by margin plus gutter. The
                // relayout below resizes it into its grid cell.
                LogicalPage tmpLP = null;
                //中身がないLPを作る
                tmpLP = CreateLogicalPage(PrintMarginPlusGutter(), this.PaperWidth, this.PaperHeigth);
                // The blank cell takes a cleared copy of the selected cell's first object.
                ImageInfo ii = selectedLogicalPage.ObjectCollection.First() as ImageInfo;
                ImageInfo cleared = ClearImageInfo(ii);
                tmpLP.Add(cleared);

                // Inserting at the selected index pushes the selected cell one place later. The
                // relayout command then assigns sheets and slots from the new order.
                ObservableCollection<LogicalPage> logicalPages = LogicalPageCollection;
                int index = logicalPages.IndexOf(selectedLogicalPage);
                logicalPages.Insert(index, tmpLP);

                var cmdx = CreateCommandToChangeOfNin1Mode(logicalPages, PageOrientation);
                cmd.SetListCommand(cmdx);

                int currentIndex = GetCurrentSelectedIndex();
                OperationMgr.Do(cmd);

                PaperFitChanged();

                AdjustSelectedItem(cmd, false, currentIndex);
                SetFrameBorder();

                if (pageCount != this.PhysicalPageCollection.Count)
                {
                    NotifyPropertyChanged("PhysicalPageCollection");
                } // if
            } // nin1 mode
            else
            {
                // add physical page
                EditInfoContainer container = new EditInfoContainer();
                PhysicalPage phPageInfo =
                    SelectedPhysicalPageCollection.FirstOrDefault();
                PhysicalPage aPhysicalPage = null;        // Physical page.
                LogicalPage aLogicalPage = null;        // Logical page.

                // The new sheet uses the current paper size and the selected sheet's orientation
                // value; for landscape its dimensions are swapped below.
                aPhysicalPage = new PhysicalPage()
                {
                    OrgHeight = this.PaperHeigth,
                    OrgWidth = this.PaperWidth,
                    PageOrientation = phPageInfo.PageOrientation
                };
                aPhysicalPage.InitClip();
                aPhysicalPage.Margin = this.PrinterMargin;
                // The logical page is cloned from the selected sheet's page and its first object
                // removed. It keeps that page's geometry while the blank image replaces the
                // original.
                aLogicalPage = new LogicalPage(phPageInfo.PageElementCollection[0] as LogicalPage);
                aLogicalPage.ObjectCollection.RemoveAt(0); // image等を削除する。

                if (this.PageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                {
                    double orgTemp = aPhysicalPage.OrgHeight;
                    aPhysicalPage.OrgHeight = aPhysicalPage.OrgWidth;
                    aPhysicalPage.OrgWidth = orgTemp;
                }

                ImageInfo ii = (ImageInfo)(phPageInfo.PageElementCollection[0] as LogicalPage)
                    .ObjectCollection.First();
                ImageInfo cleared = ClearImageInfo(ii);
                aLogicalPage.Add(cleared);

                aPhysicalPage.Add(aLogicalPage);

                container.Target = new PhysicalPage(aPhysicalPage);
                // Inserted at the selected sheet's index. AdjustSelectedItem then selects the
                // inserted sheet through the command's first snapshot.
                container.Index = PhysicalPageCollection.IndexOf(phPageInfo);

                PasteCommand theCommand = new PasteCommand(new EditSnapShot(PrintPageCollection.FirstOrDefault(), container));

                int currentIndex = GetCurrentSelectedIndex();
                // When paste is done, select Paste.
                OperationMgr.Do(theCommand);

                PaperFitChanged();

                AdjustSelectedItem(theCommand, false, currentIndex);
                NotifyPropertyChanged("PhysicalPageCollection");
            } // normal mode

            // R09 Start
            // Add white paper. 
            ALMSettingInfo.PictureDocumentWhitePageAdded = true;
            // R09 End
        } // WhitePageImageInsert

        /// <summary>
        /// Called when the left button is pressed.
        /// </summary>
        public void MovePreviousPage()    // R03
        {
            // Moves the selected page one place earlier: a sheet in 1-in-1, a cell in N-in-1.
            // Nothing happens at the first position, because the 1-in-1 branch skips a negative
            // destination and MoveOfNin1LogicalPage rejects index -1.
            if (this.PrintPageCollection == null || this.PrintPageCollection.Count == 0)    // R04
            {
                return;
            } // if

            if (!IsNin1Mode)
            {
                if (SelectedPhysicalPageCollection == null
                || this.SelectedPhysicalPageCollection.Count == 0)     // R04
                {
                    return;
                } // if

                PrintPage printPageInfo = this.PrintPageCollection.FirstOrDefault(); // R04

                EditInfoContainer container = new EditInfoContainer();
                container.SrcPage = printPageInfo.PhysicalPageCollection.IndexOf(
                                                    SelectedPhysicalPageCollection.FirstOrDefault());  // R04
                // Example: a selected sheet at index 2 moves to 1. A sheet at index 0 gives -1,
                // and no command is issued.
                container.DstPage = container.SrcPage - 1;
                if (container.DstPage >= 0)
                {
                    PageMoveCommand command = new PageMoveCommand(new EditSnapShot(printPageInfo, container));
                    int currentIndex = GetCurrentSelectedIndex();
                    OperationMgr.Do(command);

                    PaperFitChanged();

                    // The selection follows the moved sheet to DstPage.
                    AdjustSelectedItem(command, false, currentIndex);
                } // if - DstPage
            }
            else
            {
                if ((this.SelectedLogicalPageCollection == null) || (this.SelectedLogicalPageCollection.Count == 0))
                {
                    return;
                } // if

                var selectedLogicalPage = this.SelectedLogicalPageCollection.FirstOrDefault();

                var currentLogicalPageIndex = this.LogicalPageCollection.IndexOf(selectedLogicalPage);
                this.MoveOfNin1LogicalPage(currentLogicalPageIndex, currentLogicalPageIndex - 1);
            } // else
        } // MovePreviousPage

        /// <summary>
        /// When the left end button is pressed.
        /// </summary>
        public void MoveFirstPage()   // R03
        {
            // Moves the selected page to the front. In 1-in-1 the command is built with DstPage 0
            // whatever the current index is; in N-in-1 MoveOfNin1LogicalPage moves the cell to
            // index 0.
            if (this.PrintPageCollection == null || this.PrintPageCollection.Count == 0)     // R04
            {
                return;
            } // if

            if (!IsNin1Mode)
            {
                if (SelectedPhysicalPageCollection == null
                || this.SelectedPhysicalPageCollection.Count == 0)
                {
                    return;
                } // if

                PrintPage printPageInfo = this.PrintPageCollection.First();    // R04

                EditInfoContainer container = new EditInfoContainer();
                container.SrcPage = printPageInfo.PhysicalPageCollection.IndexOf(
                                                    SelectedPhysicalPageCollection.FirstOrDefault()); // R04
                container.DstPage = 0;
                PageMoveCommand command = new PageMoveCommand(new EditSnapShot(printPageInfo, container));
                int currentIndex = GetCurrentSelectedIndex();
                OperationMgr.Do(command);

                PaperFitChanged();

                AdjustSelectedItem(command, false, currentIndex);
            }
            else
            {
                if ((this.SelectedLogicalPageCollection == null) || (this.SelectedLogicalPageCollection.Count == 0))
                {
                    return;
                } // if

                var selectedLogicalPage = this.SelectedLogicalPageCollection.FirstOrDefault();

                var currentLogicalPageIndex = this.LogicalPageCollection.IndexOf(selectedLogicalPage);
                this.MoveOfNin1LogicalPage(currentLogicalPageIndex, 0);
            } // else
        } // MoveFirstPage

        /// <summary>
        /// When the rightmost button is pressed.
        /// </summary>
        public void MoveLastPage()    // R03
        {
            // Moves the selected page to the end. DstPage is the index of the last sheet, Count -
            // 1, and in N-in-1 the cell goes to the last logical index.
            if (this.PrintPageCollection == null || this.PrintPageCollection.Count == 0)     // R04
            {
                return;
            } // if

            if (!IsNin1Mode)
            {
                if (SelectedPhysicalPageCollection == null
                || this.SelectedPhysicalPageCollection.Count == 0)
                {
                    return;
                } // if

                PrintPage printPageInfo = this.PrintPageCollection.First(); // R04

                EditInfoContainer container = new EditInfoContainer();
                container.SrcPage = printPageInfo.PhysicalPageCollection.IndexOf(
                                                    SelectedPhysicalPageCollection.FirstOrDefault()); // R04
                container.DstPage = printPageInfo.PhysicalPageCollection.IndexOf(
                                                    printPageInfo.PhysicalPageCollection.LastOrDefault());
                PageMoveCommand command = new PageMoveCommand(new EditSnapShot(printPageInfo, container));
                int currentIndex = GetCurrentSelectedIndex();
                OperationMgr.Do(command);

                PaperFitChanged();

                AdjustSelectedItem(command, false, currentIndex);
            }
            else
            {
                if ((this.SelectedLogicalPageCollection == null) || (this.SelectedLogicalPageCollection.Count == 0))
                {
                    return;
                } // if

                var selectedLogicalPage = this.SelectedLogicalPageCollection.FirstOrDefault();

                var currentLogicalPageIndex = this.LogicalPageCollection.IndexOf(selectedLogicalPage);
                this.MoveOfNin1LogicalPage(currentLogicalPageIndex, this.LogicalPageCollection.Count - 1);
            } // else
        } // MoveLastPage

        /// <summary>
        /// When the button at right side is pressed.
        /// </summary>
        public void MoveRearPage()    // R03
        {
            // Moves the selected page one place later. At the last position the destination equals
            // Count, and nothing happens in either mode.
            if (this.PrintPageCollection == null || this.PrintPageCollection.Count == 0)     // R04
            {
                return;
            } // if

            if (!IsNin1Mode)
            {
                if (SelectedPhysicalPageCollection == null
                || this.SelectedPhysicalPageCollection.Count == 0)
                {
                    return;
                } // if

                PrintPage printPageInfo = this.PrintPageCollection.First();   // R04

                EditInfoContainer container = new EditInfoContainer();
                container.SrcPage = printPageInfo.PhysicalPageCollection.IndexOf(
                                                    SelectedPhysicalPageCollection.FirstOrDefault()); // R04
                container.DstPage = container.SrcPage + 1;
                if (container.DstPage < printPageInfo.PhysicalPageCollection.Count)   // R04
                {
                    PageMoveCommand command = new PageMoveCommand(new EditSnapShot(printPageInfo, container));
                    int currentIndex = GetCurrentSelectedIndex();
                    OperationMgr.Do(command);

                    PaperFitChanged();

                    AdjustSelectedItem(command, false, currentIndex);
                } // if - DstPage
            }
            else
            {
                if ((this.SelectedLogicalPageCollection == null) || (this.SelectedLogicalPageCollection.Count == 0))
                {
                    return;
                } // if

                var selectedLogicalPage = this.SelectedLogicalPageCollection.FirstOrDefault();

                var currentLogicalPageIndex = this.LogicalPageCollection.IndexOf(selectedLogicalPage);
                this.MoveOfNin1LogicalPage(currentLogicalPageIndex, currentLogicalPageIndex + 1);
            } // else
        } // MoveRearPage

        /// <summary>
        /// When hitting cursor down.
        /// </summary>
        public void SelectPageMoveDown(object param)
        {
            // Selects the next page, and ChangeSelectElement clamps the index. With 3 pages and
            // index 2 selected, the request for 3 selects the last page. With no sheet selected in
            // 1-in-1 the current index is -1, so index 0 is selected.
            int currentIndex = GetCurrentSelectedIndex();
            ChangeSelectElement(++currentIndex);
        } // SelectPageMoveDown

        /// <summary>
        /// When the up and down cursors are pressed.
        /// </summary>
        public void SelectPageMoveUp(object param)
        {
            // Selects the previous page; from index 0 the request for -1 is clamped to the first
            // page.
            int currentIndex = GetCurrentSelectedIndex();
            ChangeSelectElement(--currentIndex);
        } // SelectPageMoveUp

        /// <summary>
        /// Change the page size.
        /// </summary>
        public void PaperFitChanged()   // R07
        {
            // Refits every page to the current paper, margins, gutter and orientation, and runs
            // the result as one PaperFitCommand. It reads the layout as it stands, so it must run
            // after the change it follows has been executed.
            double curWidth = PaperWidth;

            List<EditSnapShot> paperFitList = new List<EditSnapShot>();
            // if Nin1 mode is set.
            if (IsNin1Mode)
            {
                // N-in-1: one snapshot per sheet that keeps its own paper size, followed by one
                // snapshot per cell that moves and rescales the cell into its grid position.
                var printPage = this.PrintPageCollection.First();  // R03 R04

                //logical page分のスナップショットを取得する処理を追加する。
                int objectNum = 0;
                foreach (PhysicalPage pp in printPage.PhysicalPageCollection) // R03
                {
                    //physical page自体のサイズを先に更新（更新しないと、logical pageの移動・サイズ変更した時にサイズがもとに戻ってしまう）
                    EditInfoContainer editInfo = new EditInfoContainer();
                    editInfo.PaperWidth = pp.OrgWidth;
                    editInfo.DstPaperWidth = pp.OrgWidth;
                    editInfo.DstPaperHeight = pp.OrgHeight;
                    editInfo.SrcPaperWidth = pp.OrgWidth;
                    editInfo.SrcPaperHeight = pp.OrgHeight;
                    editInfo.IndexofPP = printPage.PhysicalPageCollection.IndexOf(pp);
                    var ppSnapShot = new EditSnapShot(printPage, editInfo);
                    paperFitList.Add(ppSnapShot);

                    // objectNum is the 1-based sheet number. It reaches GetLogicalPagePosition as
                    // ppIndex, where its parity decides the duplex gutter placement. Example: with
                    // duplex and a left gutter, sheets 1 and 3 are shifted right and sheet 2 is
                    // not.
                    objectNum++;
                    int index = 0;
                    // index is the cell's slot on its own sheet, so refitting keeps each cell on
                    // its sheet and only recomputes its position and size.
                    foreach (LogicalPage lp in pp.PageElementCollection.Cast<LogicalPage>())
                    {
                        var container = CreateEditInfoToChangeOfNin1LogicalPage(lp, index++, objectNum, PageOrientation);
                        var snapShot = new EditSnapShot(lp, container);
                        paperFitList.Add(snapShot);
                    } // foreach - lp
                } // foreach - pp
            } // if
            else
            {
                // 1-in-1: one snapshot per sheet, indexed from 0. The helper turns the index back
                // into a 1-based sheet number for gutter parity.
                int physicalPageNo = 0;
                var firstPhysicalPage = this.PhysicalPageCollection.First();
                foreach (PhysicalPage ppf in this.PrintPageCollection.First().PhysicalPageCollection)
                {
                    // 1in1
                    ++physicalPageNo;   // R03
                    EditInfoContainer container = CreateEditInfoOfPhysicalPageWhenPaperFitChanged(ppf, physicalPageNo - 1);
                    EditSnapShot snapShot = new EditSnapShot(this.PrintPageCollection.First(), container);
                    paperFitList.Add(snapShot);
                } // foreach

                // The clipboard sheet is refitted too, so a later paste matches the current paper.
                if (ClipInfo != null)
                {
                    // R02
                    EditInfoContainer container = CreateEditInfoOfPhysicalPageWhenPaperFitChanged(ClipInfo, 0);
                    EditSnapShot snapShot = new EditSnapShot(ClipInfo, container);
                    paperFitList.Add(snapShot);
                } // if
            } // else

            var paperSizeCommand = new PaperFitCommand(paperFitList);
            OperationMgr.Do(paperSizeCommand, true);
        } // PaperFitChanged

        /// <summary>
        /// Create CompositeCommands.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="srcOption"></param>
        /// <param name="dstOption"></param>
        /// <returns></returns>
        public CompositeCommands CreateElpCommands(string element, object srcOption, object dstOption)
        {
            // Create command object.
            CompositeCommands compositeCommand = new CompositeCommands(new List<EditSnapShot>());
            // Wraps one ElpInfoChangeCommand in a composite. The container records the
            // ElpSettingInfo, the element name and the old and new values, with no snapshot
            // target. Undo and Redo match on ElpElementName and read SrcOption or DstOption, so
            // callers read the old value before assigning the new one.
            EditInfoContainer container = null;
            ElpInfoChangeCommand sendCommand = null;

            container = new EditInfoContainer();
            container.ElpSettingInfo = ElpSettingInfo;
            container.ElpElementName = element;
            container.SrcOption = srcOption;
            container.DstOption = dstOption;
            sendCommand = new ElpInfoChangeCommand(new EditSnapShot(null, container));

            compositeCommand.SetListCommand(sendCommand);

            return compositeCommand;
        } // CreateElpCommands

        /// <summary>
        /// Rotation is allowed for any angle unless a drag is in progress; the angle itself is not
        /// checked.
        /// </summary>
        public override bool CanExecuteRotate(int rotateAngle)
        {
            return !IsDragProcessing;
        } // CanExecuteRotate

        /// <summary>
        /// Same rule as rotation: blocked only while a drag is in progress.
        /// </summary>
        public override bool CanExecuteWhitePageInsert()
        {
            return !IsDragProcessing;
        } // CanExecuteWhitePageInsert

        public override bool CanExecuteViewLine()
        {
            return !IsDragProcessing;
        }

        /// <summary>
        /// N-in-1 mode version.
        /// </summary>
        /// <param name="param">combo box list.</param>
        public void Nin1ModeChanged(Nin1Mode param, bool isChangePageOrient = true, bool undoredo = false)  // R06
        {
            // Switches the N-in-1 mode as one undoable step. It remembers the selected index and
            // clears the selection, records the mode change and applies the mode. It may flip the
            // orientation, then reloads margins, relays out every cell for the new grid and resets
            // the page order to the orientation default. All of this runs together, followed by
            // the refit, the border and the reselection.
            int currentIndex = 0;
            // Before the change, keep reserve.
            if (SelectedPhysicalPageCollection.Any())
            {
                // A selected sheet's index is reused as a cell index in the new mode, or the
                // reverse. ChangeSelectElement clamps it to the new list.
                var physicalPage = SelectedPhysicalPageCollection.First();

                currentIndex = PhysicalPageCollection.IndexOf(physicalPage);
                Elp.Util.CollectionUtil.CollectionRemoveAll(SelectedPhysicalPageCollection);
            }
            else if (SelectedLogicalPageCollection.Any())
            {
                var logicalPage = SelectedLogicalPageCollection.First();

                currentIndex = LogicalPageCollection.IndexOf(logicalPage);
                Elp.Util.CollectionUtil.CollectionRemoveAll(SelectedLogicalPageCollection);
            } // SelectedLogicalPageCollection

            // 09mode command.
            CompositeCommands cmd = CreateElpCommands("SelectedNin1Mode",
                this.ElpSettingInfo.SelectedNin1Mode, param);

            // Necessary to change N-in-1 mode.
            this.ElpSettingInfo.SelectedNin1Mode = param;

            // N-in-1 mode is determined.
            string dstDispPageOrientation = null;
            // The mode is assigned before this point because the orientation decision and
            // GetNin1PageSetting read ElpSettingInfo.SelectedNin1Mode. CreateElpCommands captured
            // the old mode just before the assignment.
            string pageOrientationName = PageOrientation;
            if (isChangePageOrient)
            {
                // 2-in-1 and 6-in-1 are the modes whose grid shape depends on orientation.
                // Entering that pair from another mode, or leaving it for another mode, flips
                // portrait and landscape. Moving within the pair, or among the other modes, keeps
                // the orientation. Example: portrait 4-in-1 to 2-in-1 becomes landscape, while
                // 2-in-1 to 6-in-1 stays as it is.
                if (ElpSettingInfo.SelectedNin1Mode == Nin1Mode.Cob2in1
                    || ElpSettingInfo.SelectedNin1Mode == Nin1Mode.Cob6in1)
                {
                    if ((SrcNin1Mode != Nin1Mode.Cob2in1)
                        && (SrcNin1Mode != Nin1Mode.Cob6in1))
                    {
                        pageOrientationName = PageOrientation
                            == CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L ?
                                              CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P :
                                              CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L;
                    }
                    dstDispPageOrientation =
                        CpptOperations.GetDispNameFromName(
                            CPPT,
                            CPPTDefine.PAGE_ORIENTATION,
                            pageOrientationName);
                }
                else
                {
                    if ((SrcNin1Mode == Nin1Mode.Cob2in1)
                        || (SrcNin1Mode == Nin1Mode.Cob6in1))
                    {
                        pageOrientationName = PageOrientation
                            == CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L ?
                                              CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P :
                                              CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L;
                    }
                    dstDispPageOrientation =
                        CpptOperations.GetDispNameFromName(
                            CPPT,
                            CPPTDefine.PAGE_ORIENTATION,
                            pageOrientationName);
                }
            }
            else
            {
                // Without the orientation flag the current orientation is kept, and only its
                // display name is looked up.
                dstDispPageOrientation =
                    CpptOperations.GetDispNameFromName(
                        CPPT,
                        CPPTDefine.PAGE_ORIENTATION,
                        pageOrientationName);
            }

            string OrgPageOrientationName = null;
            // Round trip back to the option name, which the layout helpers compare against. It
            // stays null when the display name lookup returned nothing.
            if (!string.IsNullOrEmpty(dstDispPageOrientation))
            {
                OrgPageOrientationName =
                    CpptOperations.GetNameFromDispName(
                        CPPT,
                        CPPTDefine.PAGE_ORIENTATION,
                        dstDispPageOrientation);
            }

            // The orientation command joins the same composite, so one undo reverts both the mode
            // and the orientation.
            if (isChangePageOrient)
            {
                CompositeCommands pageOrientationCmd = GetPageOrientationChangeCommand(dstDispPageOrientation, true);
                cmd.SetListCommand(pageOrientationCmd);
            } // isChangePageOrient

            // Margins are loaded before the relayout because cell sizes are computed from them.
            UpdatePrinterMargin();

            // Change the logical page.
            var structureCommand = CreateCommandToChangeOfNin1Mode(LogicalPageCollection, OrgPageOrientationName);
            // The relayout's inner commands are added one by one rather than as a nested
            // composite.
            structureCommand.GetListCommand().ForEach(
                        c => cmd.SetListCommand(c));

            // PreSnapShot.
            CompositeCommands resetCmd = CreateCommandToResetOfPageOrder(OrgPageOrientationName);
            // Added last so the page order reset belongs to the same undo step. Its target is the
            // default for the orientation that now applies.
            cmd.SetListCommand(resetCmd);

            // After the end of all the change, reflect.
            OperationMgr.Do(cmd, undoredo);

            // The current mode becomes the baseline for the next change.
            this.SrcNin1Mode = Nin1Mode;
            NotifyPropertyChanged("IsNin1Mode");

            PaperFitChanged();

            NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");

            SetFrameBorder();

            AdjustSelectedItem(cmd, false, currentIndex);
        } // Nin1ModeChanged

        /// <summary>
        /// N-in-1 page order changed.
        /// </summary>
        public void Nin1PageOrderChanged(Nin1PageOrder Param, bool undoredo = false)  // R06
        {
            // Ignored while N-in-1 is off. The new order is assigned before the move command is
            // built, because GetLogicalPagePosition reads SelectedNin1PageOrder when it places
            // each cell.
            if (ElpSettingInfo.SelectedNin1Mode == Nin1Mode.CobOff)
            {
                return;
            }

            // Create integration command.
            CompositeCommands cmd = CreateElpCommands("SelectedNin1PageOrder",
                this.ElpSettingInfo.SelectedNin1PageOrder, Param);

            // Necessary to change N-in-1 Page order.
            this.ElpSettingInfo.SelectedNin1PageOrder = Param;

            // Change the logical page.
            var structureCommand = CreateCommandToMoveOfNin1LogicalPage(PageOrientation);
            // Cells keep their sheets and slots; only their positions change.
            cmd.SetListCommand(structureCommand);

            OperationMgr.Do(cmd, undoredo);
        } // Nin1PageOrderChanged

        /// <summary>
        /// N-in-1 frame border changed.
        /// </summary>
        /// <param name="Param"></param>
        public void Nin1FrameBorderChanged(Nin1FrameBorder Param)  // R06
        {
            // Create integration command.
            CompositeCommands cmd = CreateElpCommands("SelectedNin1FrameBorder",
                this.ElpSettingInfo.SelectedNin1FrameBorder, Param);

            // The new border value is not assigned here. SetFrameBorder reads
            // ElpSettingInfo.SelectedNin1FrameBorder after the command has run.
            OperationMgr.Do(cmd);

            SetFrameBorder();
        } // Nin1FrameBorderChanged

        /// <summary>
        /// Execute the PageMove.
        /// Procedure "param" stands for the page move to changed.
        /// </summary>
        public void Nin1PageMove(IList dropTargetItems)  // R06
        {
            // Moves the dragged cell to the index of the cell it was dropped on. A missing source
            // or target leaves the pages as they are, and the drag list is cleared in every case.
            var sourceLogicalPage = DragElement as LogicalPage;
            var destLogicalPage = GetNin1DropTarget(dropTargetItems);

            MoveOfNin1LogicalPage(sourceLogicalPage, destLogicalPage);

            DragDropSourceList.Clear();
        } // Nin1PageMove

        /// <summary>
        /// Decide if the object is dropped on the back side.
        /// </summary>
        public bool IsBackOfDropTarget(IList dropTargetItems)
        {
            // True when the drop target lies after the dragged page, comparing cell indices in
            // N-in-1 and sheet indices otherwise. Example: dragging index 1 onto index 3 gives 1 <
            // 3, so true. A missing target, or the dragged page itself as target, gives false.
            var checkIndex = 0;
            var currentIndex = 0;

            LogicalPage dropTarget = GetNin1DropTarget(dropTargetItems);
            // 1in1 mode.
            if (dropTarget == null)
            {
                PhysicalPage physicalPage = Get1in1DropTarget(dropTargetItems);

                if (physicalPage == null)
                {
                    return false;
                } // if

                PhysicalPage physicalElement =
                    DragElement as PhysicalPage;
                var col = PhysicalPageCollection;
                checkIndex = col.IndexOf(physicalElement);
                currentIndex = col.IndexOf(physicalPage);
            }
            else // 9mode
            {
                var logicalElement = DragElement as LogicalPage;
                var col = LogicalPageCollection;
                checkIndex = col.IndexOf(logicalElement);
                currentIndex = col.IndexOf(dropTarget);
            }

            return (checkIndex < currentIndex);
        } // IsBackOfDropTarget

        /// <summary>
        /// Decide if the object is dropped on the front side.
        /// </summary>
        public bool IsFrontOfDropTarget(IList dropTargetItems)
        {
            // Mirror of IsBackOfDropTarget: true when the target lies before the dragged page.
            var checkIndex = 0;
            var currentIndex = 0;

            LogicalPage dropTarget = GetNin1DropTarget(dropTargetItems);
            // 1in1 mode.
            if (dropTarget == null)
            {
                PhysicalPage physicalPage = Get1in1DropTarget(dropTargetItems);

                if (physicalPage == null)
                {
                    return false;
                } // if

                PhysicalPage physicalElement =
                    DragElement as PhysicalPage;
                var col = PhysicalPageCollection;
                checkIndex = col.IndexOf(physicalElement);
                currentIndex = col.IndexOf(physicalPage);
            }
            else // 9mode
            {
                var logicalElement = DragElement as LogicalPage;
                var col = LogicalPageCollection;
                checkIndex = col.IndexOf(logicalElement);
                currentIndex = col.IndexOf(dropTarget);
            } // else

            return (checkIndex > currentIndex);
        } // IsFrontOfDropTarget

        /// <summary>
        /// 1 page containing images 9 sheets pages, from 2 pages.
        /// Re-create the structure of the page as it is determined and change the object.
        /// </summary>
        /// <param name="logicalPages">The reference destination [LogicalPageCollection]</param>
        /// <param name="pageOrientation">Printing direction.</param>
        /// <param name="deleteLogicalPages">Deleted LogicalPageCollection. Setting before deleted.</param>
        /// <returns>Undo command results</returns>
        public CompositeCommands CreateCommandToChangeOfNin1Mode(ObservableCollection<LogicalPage> logicalPages, string pageOrientation,
            ObservableCollection<LogicalPage> deleteLogicalPages = null)
        {
            // Builds the composite that rearranges every cell onto sheets from the order of
            // logicalPages. It works in five steps: resize and reposition each cell, add missing
            // sheets, disconnect cells from their current sheets, connect them to their
            // destination sheets and slots, and delete surplus sheets. Pages in deleteLogicalPages
            // are disconnected and given no destination.
            if (deleteLogicalPages == null)
            {
                deleteLogicalPages = new ObservableCollection<LogicalPage>();
            }

            // 09 mode seat preferences.
            CompositeCommands cmd = new CompositeCommands(new List<EditSnapShot>());

            int rows = 1;                       // Page settings: Number of lines.
            int column = 1;                     // Page settings: The column number.

            // Rows and columns for the current mode and the given orientation; their product is
            // the number of cells per sheet.
            GetNin1PageSetting(ref rows,       // Page settings: Number of lines.
                ref column,                    // Page settings: The column number.
                pageOrientation);              // Printing direction

            // Wrap up the number.
            int pageAssignee = column * rows;  // For page feasibility.

            var printPage =
                this.PrintPageCollection.FirstOrDefault(); // R04

            // Move the logical page.
            List<EditSnapShot> movePageContainer = new List<EditSnapShot>();
            var pageNumber = 0;     // Page number.
            // The destination of each page follows from its position in the list. Example: in
            // 4-in-1 with 7 pages, positions 0 to 3 go to sheet 0 slots 0 to 3, and positions 4 to
            // 6 go to sheet 1 slots 0 to 2.
            foreach (var logicalPage in logicalPages)
            {
                var lpIndex = logicalPages.IndexOf(logicalPage);
                int index = lpIndex % pageAssignee;

                // pageNumber + 1 is the 1-based sheet number the position helper needs for duplex
                // gutter parity, while DstIndexofPP below stays 0-based.
                EditInfoContainer container = CreateEditInfoToChangeOfNin1LogicalPage(logicalPage, index,
                    pageNumber + 1, pageOrientation);

                var ppInfo = printPage.PhysicalPageCollection.FirstOrDefault(
                    pp => pp.PageElementCollection.Contains(logicalPage)); // R04
                // Pages not yet on any sheet, such as a freshly pasted copy, keep the container's
                // default source indices.
                if (ppInfo != null)
                {
                    container.SrcIndexofPP = printPage.PhysicalPageCollection.IndexOf(ppInfo);
                    container.SrcIndexofLP = ppInfo.PageElementCollection.IndexOf(logicalPage);
                }
                container.DstIndexofPP = pageNumber;
                container.DstIndexofLP = index;

                // The sheet number advances once the last slot of a sheet has been filled.
                if (index + 1 == pageAssignee)
                {
                    // Increment one page of the move destination.
                    pageNumber++;
                } // if

                EditSnapShot snapShot = new EditSnapShot(PageInfo, container);
                movePageContainer.Add(snapShot);
            } // foreach - logicalPages

            if (movePageContainer.Any())
            {
                PaperSizeCommandForNin1 command = new PaperSizeCommandForNin1(movePageContainer);
                cmd.SetListCommand(command);
            } // if

            // Rounds up: 7 pages at 4 per sheet need 2 sheets, 8 need 2, and 9 need 3.
            int expectedPageCount;
            if (logicalPages.Count % pageAssignee == 0)
            {
                expectedPageCount = logicalPages.Count / pageAssignee;
            } // if
            else
            {
                expectedPageCount = logicalPages.Count / pageAssignee + 1;
            } // else

            // [4] Prepare the addition of new page.
            List<EditSnapShot> prepareAddPageSnapShot = new List<EditSnapShot>();
            // Sheets are added from the current count up to the expected count. The i-th page's
            // image only seeds CreatePhysicalPage, and since the expected count never exceeds the
            // number of pages, ElementAt(i) stays in range.
            for (int i = printPage.PhysicalPageCollection.Count; i < expectedPageCount; i++)
            {
                var tmpLp = logicalPages.ElementAt(i);
                var ii = tmpLp.ObjectCollection.Cast<ImageInfo>().First();
                var newPageSize = GetPhysicalPageSize(pageOrientation);
                var newPage = CreatePhysicalPage(ii, newPageSize.Width, newPageSize.Height);
                // [5] Add a page target.
                EditInfoContainer pasteContainer = new EditInfoContainer();
                pasteContainer.Target = new PhysicalPage(newPage);
                EditSnapShot pasteSnapShot = new EditSnapShot(printPage, pasteContainer);
                prepareAddPageSnapShot.Add(pasteSnapShot);
            }

            if (prepareAddPageSnapShot.Any())
            {
                // [6] To add a page, change the target.
                PasteCommand command = new PasteCommand(prepareAddPageSnapShot);
                cmd.SetListCommand(command);
            } // if

            // Prepare changes to the object.
            List<EditSnapShot> addObjectSnapShot = new List<EditSnapShot>();
            foreach (var logicalPage in logicalPages)
            {
                var lpIndex = logicalPages.IndexOf(logicalPage);
                var ppInfo = printPage.PhysicalPageCollection.FirstOrDefault(
                    pp => pp.PageElementCollection.Contains(logicalPage)); // R04
                var srcPhysicalIndex = printPage.PhysicalPageCollection.IndexOf(ppInfo);
                // -1 marks a page that is not on any sheet; such entries sort last in the
                // descending disconnect order below.
                var srcLogicalIndex = ppInfo?.PageElementCollection.IndexOf(logicalPage) ?? -1;
                // Destination sheet and slot come from integer division and remainder, matching
                // the first loop.
                var dstPhysicalIndex = lpIndex / pageAssignee;
                var dstLogicalIndex = logicalPages.IndexOf(logicalPage) % pageAssignee;

                EditInfoContainer container = new EditInfoContainer();
                container.Target = logicalPage;
                container.SrcIndexofLP = (ppInfo?.PageElementCollection.IndexOf(logicalPage)) ?? 0;
                container.SrcPage = srcPhysicalIndex;
                container.DstPage = dstPhysicalIndex;
                container.SrcObjectNum = srcLogicalIndex;
                container.DstObjectNum = dstLogicalIndex;

                EditSnapShot snapShot = new EditSnapShot(PageInfo, container);
                addObjectSnapShot.Add(snapShot);
            } // foreach - logicalPages

            foreach (var logicalPage in deleteLogicalPages)
            {
                var ppInfo = printPage.PhysicalPageCollection.FirstOrDefault(
                    pp => pp.PageElementCollection.Contains(logicalPage)); // R04
                var srcPhysicalIndex = printPage.PhysicalPageCollection.IndexOf(ppInfo);
                var srcLogicalIndex = ppInfo?.PageElementCollection.IndexOf(logicalPage) ?? -1;
                // Deleted pages get -1 as their destination sheet and slot.
                var dstPhysicalIndex = -1;
                var dstLogicalIndex = -1;

                EditInfoContainer container = new EditInfoContainer();
                container.Target = logicalPage;
                container.SrcIndexofLP = (ppInfo?.PageElementCollection.IndexOf(logicalPage)) ?? 0;
                container.SrcPage = srcPhysicalIndex;
                container.DstPage = dstPhysicalIndex;
                container.SrcObjectNum = srcLogicalIndex;
                container.DstObjectNum = dstLogicalIndex;

                EditSnapShot snapShot = new EditSnapShot(PageInfo, container);
                addObjectSnapShot.Add(snapShot);
            }

            // Disconnection runs in descending source-slot order, so removing a higher slot never
            // shifts the index of a lower one still to be removed. Example: slots 3, 1 and 0 are
            // detached in that order.
            if (addObjectSnapShot.Any())
            {
                // Concrete page move of the page elements.
                var deleteElementCommand = new MoveParentCommand(
                    addObjectSnapShot.OrderByDescending(edit => edit.EditContainer.SrcObjectNum),
                    MoveParentCommand.Mode.DISCONNECT);
                cmd.SetListCommand(deleteElementCommand);

                addObjectSnapShot.OrderBy(edit => edit.EditContainer.DstObjectNum);
                // The connect step receives the list in its original page order.
                var addElementCommand = new MoveParentCommand(addObjectSnapShot,
                    MoveParentCommand.Mode.CONNECT);
                cmd.SetListCommand(addElementCommand);
            } // if

            // [2] Prepare to empty the excess page.
            List<EditSnapShot> delPageSnapShot = new List<EditSnapShot>();
            // Surplus sheets are removed from the last one down to the expected count, so earlier
            // indices stay valid. Example: with 5 sheets and 2 expected, indices 4, 3 and 2 are
            // removed.
            for (int j = printPage.PhysicalPageCollection.Count - 1; expectedPageCount <= j; j--)
            {
                var deletePage = printPage.PhysicalPageCollection.ElementAt(j);
                var newPage = new PhysicalPage()
                {
                    OrgHeight = deletePage.OrgHeight,
                    OrgWidth = deletePage.OrgWidth,
                    PageOrientation = deletePage.PageOrientation
                };
                // The replacement recorded in OwnerPhysicalPage takes the removed sheet's
                // dimensions swapped for landscape. It also gets the symmetric margin from
                // GetPrinterMargin and an initialised clip.
                if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                {
                    newPage.OrgHeight = deletePage.OrgWidth;
                    newPage.OrgWidth = deletePage.OrgHeight;
                }
                newPage.InitClip();
                newPage.Margin = GetPrinterMargin(); // R08
                EditInfoContainer container = new EditInfoContainer();
                container.Target = deletePage;
                container.Index = j;
                container.OwnerPhysicalPage = new PhysicalPage(newPage);

                EditSnapShot snapShot = new EditSnapShot(printPage, container);
                delPageSnapShot.Add(snapShot);
            } // for

            if (delPageSnapShot.Any())
            {
                // AddSnapShot the removal of the excess page.
                DeleteCommand command = new DeleteCommand(delPageSnapShot);
                cmd.SetListCommand(command);
            } // if

            return cmd;
        } // CreateCommandToChangeOfNin1Mode

        /// <summary>
        /// Returns false in N-in-1, so whole sheets are printed, and true in 1-in-1.
        /// </summary>
        public override bool UseLogicalPageForPrinting()
        {
            if (IsNin1Mode)
            {
                return false;
            }

            return true;
        } // UseLogicalPageForPrinting

        /// <summary>
        /// Paper size with each dimension raised independently to PrintableSizeMinValue. A height
        /// below the minimum is replaced while a larger width is kept.
        /// </summary>
        public override Size? GetPageSizeForPrinting()
        {
            Size pageSize = new Size(this.PaperWidth, this.PaperHeigth);

            if (pageSize.Height < PrintableSizeMinValue.Height)
            {
                pageSize.Height = PrintableSizeMinValue.Height;
            }

            if (pageSize.Width < PrintableSizeMinValue.Width)
            {
                pageSize.Width = PrintableSizeMinValue.Width;
            }

            return pageSize;
        } // GetPageSizeForPrinting

        /// <summary>
        /// Adds one page per image as one undoable command and selects the first added page.
        /// EnableAutoScroll is true only while this runs. A null list does nothing beyond toggling
        /// that flag.
        /// </summary>
        public override void AddImageInfo(List<ImageInfo> imageInfoList)
        {
            this.EnableAutoScroll = true;

            // Add an object somewhere.
            List<EditSnapShot> snapShotList = new List<EditSnapShot>();
            if (IsNin1Mode
                && imageInfoList != null)
            {
                // The count before adding is the index of the first new page, which
                // AdjustSelectedItem selects in N-in-1.
                int beforeCount = LogicalPageCollection.Count;

                CompositeCommands addImage9ModeCommand =
                    new CompositeCommands(new List<EditSnapShot>());

                // New cells are appended to this list. CreateCommandToAddLPOfNin1Mode turns only
                // the entries at or past LogicalPageCollection.Count into commands.
                ObservableCollection<LogicalPage> logicalPageCollection = LogicalPageCollection;
                imageInfoList.ForEach(
                    (ii) =>
                    {
                        ImageInfo newImageInfo = new ImageInfo(ii);
                        // Each image gets a cell-sized logical page inset by margin plus gutter,
                        // and ImageLocation positions the adjusted copy inside it.
                        var logicalPageSize = GetNin1LogicalPageSize(this.PageOrientation);

                        // The source image is locked while its copy is adjusted and placed. The
                        // copy, not the source, goes into the page.
                        lock (ii)
                        {
                            CutDriverMargin(ref newImageInfo);

                            LogicalPage tmpLP =
                                CreateLogicalPage(PrintMarginPlusGutter(), logicalPageSize.Width,
                                    logicalPageSize.Height);
                            ImageLocation(newImageInfo, tmpLP);

                            tmpLP.Add(newImageInfo);
                            logicalPageCollection.Add(tmpLP);
                        } // lock - ii
                    });

                var tempCmd = CreateCommandToAddLPOfNin1Mode(logicalPageCollection, PageOrientation);
                addImage9ModeCommand.SetListCommand(tempCmd);

                // The refit after the add places each new cell in its grid position on its sheet.
                OperationMgr.Do(addImage9ModeCommand);

                PaperFitChanged();

                AdjustSelectedItem(addImage9ModeCommand, false, beforeCount);    // R03
                SetFrameBorder();
            } // 9mode
            else if (!IsNin1Mode
                     && imageInfoList != null)
            {
                // 1-in-1: each image gets its own sheet and a full-paper logical page. The sheet
                // is created from the source image and the logical page holds the adjusted copy.
                // For landscape, both swap width and height after ImageLocation has placed the
                // copy.
                int beforeCount = LogicalPageCollection.Count;

                imageInfoList.ForEach(
                    (ii) =>
                    {
                        double curWidth = this.PaperWidth;
                        double curHeight = this.PaperHeigth;

                        lock (ii)
                        {
                            ImageInfo newImageInfo = new ImageInfo(ii);

                            CutDriverMargin(ref newImageInfo);

                            var physicalPage = CreatePhysicalPage(ii, curWidth, curHeight);
                            LogicalPage tmpLP =
                                CreateLogicalPage(PrintMarginPlusGutter(), curWidth, curHeight);
                            ImageLocation(newImageInfo, tmpLP);

                            if (this.PageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                            {
                                double orgTemp = tmpLP.OrgHeight;
                                tmpLP.OrgHeight = tmpLP.OrgWidth;
                                tmpLP.OrgWidth = orgTemp;

                                orgTemp = physicalPage.OrgHeight;
                                physicalPage.OrgHeight = physicalPage.OrgWidth;
                                physicalPage.OrgWidth = orgTemp;
                            }

                            tmpLP.Add(newImageInfo);
                            physicalPage.Add(tmpLP);

                            // The snapshot targets the first print page, and the sheet is both the
                            // target and its own owner.
                            EditInfoContainer containerInfo2 = new EditInfoContainer();
                            containerInfo2.Target = physicalPage;
                            containerInfo2.OwnerPhysicalPage = physicalPage;

                            EditSnapShot snapShot = new EditSnapShot(
                                PageInfo.PrintPageCollection.FirstOrDefault(), containerInfo2);
                            snapShotList.Add(snapShot);
                        } // lock - ii
                    });
                AddImageCommand command = new AddImageCommand(snapShotList);

                OperationMgr.Do(command);

                PaperFitChanged();

                // For an AddImageCommand, AdjustSelectedItem selects the first snapshot's
                // DoParamIndex rather than beforeCount.
                AdjustSelectedItem(command, false, beforeCount);
                SetFrameBorder();
            }

            this.EnableAutoScroll = false;
        } // AddImageInfo

        /// <summary>
        /// Create the command to add an object in N-in-1 mode.
        /// </summary>
        /// <param name="logicalPages">LogicalPageCollection</param>
        /// <param name="pageOrientation">Printing direction (horizontal/portrait)</param>
        /// <returns>Command results</returns>
        public AddImageCommand CreateCommandToAddLPOfNin1Mode(ObservableCollection<LogicalPage> logicalPages, string pageOrientation)
        {
            // Turns appended cells into one AddImageCommand. Each cell goes onto the last existing
            // sheet while that sheet has room, and when the running index reaches a full-sheet
            // boundary a new sheet is created around that cell. Example: in 4-in-1 with one sheet
            // of 3 cells, adding 2 sends index 3 to the last sheet, while index 4 equals 1 x 4 and
            // gets a new sheet.
            var printPage =
                this.PrintPageCollection.FirstOrDefault(); // R04

            // Items to print on piece of N-in-1.
            int num = 1;               // The number of pages for pieces of N-in-1.
            int column = 1;            // page settings : The number of columns.
            int high = 1;              // page settings : A number of lines.
            GetNin1PageSetting(ref high,      // page settings : A number of lines.
                ref column,        // page settings : The number of columns.
                pageOrientation);  // printing direction

            num = column * high;       // The number of pages for pieces of N-in-1.

            List<EditSnapShot> snapShotList = new List<EditSnapShot>();
            var pageCount = printPage.PhysicalPageCollection.Count;
            var hasNewPage = true;
            for (int index = LogicalPageCollection.Count; index < logicalPages.Count; index++)
            {
                var logicalPage = logicalPages.ElementAt(index);
                // pageCount * num is the first index that no longer fits on the sheets counted so
                // far.
                if (index == pageCount * num)
                {
                    pageCount++;
                    hasNewPage = false;
                }

                if (hasNewPage)
                {
                    EditInfoContainer container = new EditInfoContainer();
                    container.Target = logicalPage;
                    container.OwnerPhysicalPage = printPage.PhysicalPageCollection.Last();
                    EditSnapShot snapShot = new EditSnapShot(printPage, container);
                    snapShotList.Add(snapShot);
                } // if
                else
                {
                    var newPageSize = this.GetPhysicalPageSize(pageOrientation);
                    var ii = logicalPage.ObjectCollection.Cast<ImageInfo>().First();
                    var newPage = CreatePhysicalPage(ii, newPageSize.Width, newPageSize.Height);
                    newPage.Add(logicalPage);
                    EditInfoContainer container = new EditInfoContainer();
                    container.Target = newPage;
                    container.OwnerPhysicalPage = newPage;

                    EditSnapShot snapShot = new EditSnapShot(printPage, container);
                    snapShotList.Add(snapShot);
                    hasNewPage = true;
                } // else
            } // foreach - logicalPages

            return new AddImageCommand(snapShotList);
        } // CreateCommandToAddLPOfNin1Mode

        /// <summary>
        /// Dispose Procedure
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once. On a managed dispose, the page handlers and the
            // ElpSettingInfo handler are removed before the base class runs.
            if (Disposed)
            {
                return;
            } // if

            if (disposing)
            {
                RemovePhysicalPageChangedAction();
                ElpSettingInfo.PropertyChanged -= OnPropertyChanged;
            } // if

            base.Dispose(disposing);
        } // Dispose

        /// <summary>
        /// Create a PageInfo.
        /// </summary>
        /// <param name="imageInfoList"></param>
        /// <param name="fileManageCollection"></param>
        /// <param name="transitionMode"></param>
        protected sealed override PageInfo CreatePageInfo(
            ref List<ImageInfo> imageInfoList,
            ObservableCollection<XpsFileManagement> fileManageCollection,
            TransitionMode transitionMode)
        {
            // Builds the page tree. File open and history reuse the stored print pages unchanged.
            // A normal transition creates one print page and, for each selected image in order, a
            // sheet holding one logical page with that image. The existing PageInfo is reused, and
            // pages are appended to it.
            var imageInfos = CreateSelectedImageInfoCollection(imageInfoList, fileManageCollection);
            //Create the PrintPage and set the XPS base configuration.
            if (this.PageInfo == null)
            {
                this.PageInfo = new PageInfo();
            }
            var pageInfo = this.PageInfo;

            if (transitionMode == TransitionMode.FileOpen)
            {
                // Stored print pages are added as they are; no sheet or logical page is created
                // here.
                foreach (PrintPage printPage in this.ELEFileInfo?.PrintPageCollection)
                {
                    pageInfo.PrintPageCollection.Add(printPage);
                }
                return pageInfo;
            }
            else if (transitionMode == TransitionMode.History)
            {
                foreach (PrintPage printPage in this.HistoryFileInfo?.PrintPageCollection)
                {
                    pageInfo.PrintPageCollection.Add(printPage);
                }
                return pageInfo;
            }

            //Create the PrintPgae and set the XPS base configuration.
            PrintPage loPrintPage = new PrintPage();
            pageInfo.PrintPageCollection.Add(loPrintPage);
            imageInfos.ToList()
                .ForEach(
                    (ii) =>
                    {
                        // at first paper fit change application.
                        double curPaperWidth = PaperWidth;
                        double curPaperHeight = PaperHeigth;
                        // The orientation is read from the ticket by option name, so every new
                        // sheet follows the printer setting rather than the image shape.
                        string pageOrientStr = CpptOperations.GetCurrentName(CPPT, CPPTDefine.PAGE_ORIENTATION);

                        // R01
                        lock (ii)
                        {
                            // The copy, adjusted by CutDriverMargin and placed by ImageLocation,
                            // goes into the logical page, while the sheet itself is created from
                            // the source image.
                            ImageInfo newII = new ImageInfo(ii);

                            CutDriverMargin(ref newII);

                            // At first, the model creation setting.
                            PhysicalPage phPageInfo = CreatePhysicalPage(ii, curPaperWidth, curPaperHeight);
                            // The logical page is inset by the symmetric printer margin plus the
                            // gutter on its edge.
                            LogicalPage lpPageInfo = CreateLogicalPage(PrintMarginPlusGutter(), curPaperWidth, curPaperHeight);
                            ImageLocation(newII, lpPageInfo);

                            // Sizes are computed in portrait and swapped for landscape after
                            // ImageLocation has run.
                            if (pageOrientStr.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
                            {
                                double orgTemp = lpPageInfo.OrgHeight;
                                lpPageInfo.OrgHeight = lpPageInfo.OrgWidth;
                                lpPageInfo.OrgWidth = orgTemp;

                                orgTemp = phPageInfo.OrgHeight;
                                phPageInfo.OrgHeight = phPageInfo.OrgWidth;
                                phPageInfo.OrgWidth = orgTemp;
                            }

                            lpPageInfo.Add(newII);
                            phPageInfo.Add(lpPageInfo);
                            loPrintPage.Add(phPageInfo);
                            // LoadContent runs once the sheet's page tree is complete.
                            phPageInfo.LoadContent();
                        } // lock - ii
                    });

            return pageInfo;
        } // CreatePageInfo

        /// <summary>
        /// If all the physical pages for image renewal occur, the event.
        /// </summary>
        private void SetPhysicalPageChangedAction()
        {
            // Subscribes OnPropertyChanged to every sheet and logical page, and
            // OnLogicalPageCollectionChanged to each sheet's element list.
            // PhysicalPageCollectionChanged is subscribed to the sheet list, so sheets added later
            // get the same hooks. RemovePhysicalPageChangedAction undoes exactly these
            // subscriptions.
            foreach (var physicalPage in PhysicalPageCollection)
            {
                physicalPage.PropertyChanged += OnPropertyChanged;
                physicalPage.PageElementCollection.CollectionChanged += OnLogicalPageCollectionChanged;

                physicalPage.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>((lp) =>
                {
                    lp.PropertyChanged += OnPropertyChanged;
                });
            } // foreach

            PrintPageCollection.First().PhysicalPageCollection.CollectionChanged
                += PhysicalPageCollectionChanged;
        } // SetPhysicalPageChangedAction

        /// <summary>
        /// It ends the event for image change and physical pages.
        /// </summary>
        private void RemovePhysicalPageChangedAction()
        {
            // Must mirror SetPhysicalPageChangedAction; a subscription left in place keeps the
            // model reachable from the pages.
            foreach (var physicalPage in PhysicalPageCollection)
            {
                physicalPage.PropertyChanged -= OnPropertyChanged;
                physicalPage.PageElementCollection.CollectionChanged -= OnLogicalPageCollectionChanged;

                physicalPage.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>((lp) =>
                {
                    lp.PropertyChanged -= OnPropertyChanged;
                });
            } // foreach

            PrintPageCollection.First().PhysicalPageCollection.CollectionChanged
                -= PhysicalPageCollectionChanged;
        } // RemovePhysicalPageChangedAction

        /// <summary>
        /// A dummy collection instance is rolled over to the physical page.
        /// Being that it has been added to another physical page instance, it will end the event.
        /// </summary>
        private void PhysicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps the subscriptions in step with the sheet list: added sheets and their logical
            // pages are hooked, removed ones are unhooked. Only Add and Remove actions are
            // handled; other actions leave the subscriptions as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (PhysicalPage physicalPage in e.NewItems)
                {
                    physicalPage.PropertyChanged += OnPropertyChanged;
                    physicalPage.PageElementCollection.CollectionChanged += OnLogicalPageCollectionChanged;

                    physicalPage.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>((lp) =>
                    {
                        lp.PropertyChanged += OnPropertyChanged;
                    });
                }
            } // if - Added
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (PhysicalPage physicalPage in e.OldItems)
                {
                    physicalPage.PropertyChanged -= OnPropertyChanged;
                    physicalPage.PageElementCollection.CollectionChanged -= OnLogicalPageCollectionChanged;

                    physicalPage.PageElementCollection.CastedCollectionDoAction<PageElement, LogicalPage>((lp) =>
                    {
                        lp.PropertyChanged -= OnPropertyChanged;
                    });
                }
            } // if - Remove
        } // PhysicalPageCollectionChanged

        /// <summary>
        /// It ends it if the logical page collection has been changed.
        /// </summary>
        private void OnLogicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Same bookkeeping one level down: logical pages added to or removed from a sheet gain
            // or lose the property-changed handler.
            e.NewItemsAction<LogicalPage>((newItem) =>
            {
                newItem.PropertyChanged += OnPropertyChanged;
            });

            e.OldItemsAction<LogicalPage>((oldItem) =>
            {
                oldItem.PropertyChanged -= OnPropertyChanged;
            });
        } // OnLogicalPageCollectionChanged

        /// <summary>
        /// Change the selected element.
        /// </summary>
        /// <param name="selectedIndex"></param>
        private void ChangeSelectElement(int selectedIndex)
        {
            // Clears the selection and selects one page by index, cells in N-in-1 and sheets
            // otherwise. Out-of-range values are clamped: below 0 selects the first page, at or
            // past Count selects the last. Example: with 4 pages, index 7 selects page 3 and index
            // -1 selects page 0. With no pages nothing is selected.
            ClearSelected();

            if (IsNin1Mode)
            {
                ObservableCollection<LogicalPage> logicalPages = LogicalPageCollection;
                if (logicalPages.Any())
                {
                    // Seeking left end and right end return values - standard.
                    if ((0 <= selectedIndex) && (logicalPages.Count > selectedIndex))
                    {
                        SelectedLogicalPageCollection.Add(logicalPages.ElementAt(selectedIndex));
                    } // if
                    else if (0 < selectedIndex)
                    {
                        SelectedLogicalPageCollection.Add(logicalPages.Last());
                    } // else if
                    else
                    {
                        SelectedLogicalPageCollection.Add(logicalPages.First());
                    } // else
                } // if
            }
            else
            {
                ObservableCollection<PhysicalPage> physicalPages = PhysicalPageCollection;
                if (physicalPages.Any())
                {
                    // Seeking left end and right end return values - standard.
                    if ((0 <= selectedIndex) && (physicalPages.Count > selectedIndex))
                    {
                        SelectedPhysicalPageCollection.Add(physicalPages.ElementAt(selectedIndex));
                    } // if
                    else if (0 < selectedIndex)
                    {
                        SelectedPhysicalPageCollection.Add(physicalPages.Last());
                    } // else if
                    else
                    {
                        SelectedPhysicalPageCollection.Add(physicalPages.First());
                    } // else
                } // if
            }
        } // ChangeSelectElement

        /// <summary>
        /// Returns the currently selected index value choice.
        /// </summary>
        /// <returns>Return the selected index.</returns>
        private int GetCurrentSelectedIndex()    // R03
        {
            // Index of the first selected page. N-in-1 returns 0 when nothing is selected. 1-in-1
            // returns 0 when there are no sheets, and -1 when sheets exist but none is selected.
            int currentIndex = 0;

            if (IsNin1Mode)
            {
                ObservableCollection<LogicalPage> logicalPages = LogicalPageCollection;
                ObservableCollection<LogicalPage> selectedLogicalPages = SelectedLogicalPageCollection;

                if (logicalPages.Any()
                    && selectedLogicalPages.Any())
                {
                    LogicalPage selectObj = selectedLogicalPages.First();
                    currentIndex = logicalPages.IndexOf(selectObj);
                } // if
            }
            else
            {
                PhysicalPage selectPage = null;
                ObservableCollection<PhysicalPage> physicalPages = PhysicalPageCollection;
                ObservableCollection<PhysicalPage> selectedPhysicalPages = SelectedPhysicalPageCollection;

                if (physicalPages.Count > 0)
                {
                    if (selectedPhysicalPages.Count > 0)
                    {
                        selectPage = selectedPhysicalPages.ElementAt(0);
                    } // if

                    currentIndex = physicalPages.IndexOf(selectPage);
                } // if
            }

            return currentIndex;
        } // GetCurrentSelectedIndex

        /// <summary>
        /// It adjusts the selected element.
        /// </summary>
        /// <param name="command">Undo / Redo Object Instance</param>
        /// <param name="isUndo">j r Undo.</param>
        /// <param name="beforeSelectedIndex">The selected index value will be applied before.</param>
        private void AdjustSelectedItem(IUndoRedoCommand command, bool isUndo, int beforeSelectedIndex)
        {
            // Chooses the selection after a command. N-in-1 always uses beforeSelectedIndex. In
            // 1-in-1, a forward paste or add, or an undone delete, selects the first snapshot's
            // DoParamIndex; a page move selects SrcPage on undo and DstPage otherwise; anything
            // else uses beforeSelectedIndex. Example: moving sheet 2 to 0 selects 0, and undoing
            // it selects 2.
            if (IsNin1Mode)
            {
                this.ChangeSelectElement(beforeSelectedIndex);
            } // if - 9mode
            else
            {
                var physicalPages = this.PrintPageCollection[0].PhysicalPageCollection;

                if (((command is PasteCommand) && !isUndo)
                    || ((command is DeleteCommand) && isUndo)
                    || ((command is AddImageCommand) && !isUndo)
                    )
                {
                    // Seeking index.
                    EditSnapShot ess = command.GetPerFormer(0);
                    if (ess != null)
                    {
                        int index = ess.DoParamIndex;
                        // Mark only the paste location.
                        this.ChangeSelectElement(index);
                    } // if
                }
                else if (command is PageMoveCommand)
                {
                    EditSnapShot ess = command.GetPerFormer(0);
                    EditInfoContainer container = null;
                    if (ess != null)
                    {
                        container = ess.EditContainer;
                    } // if

                    if ((ess != null) && (container != null))
                    {
                        if (isUndo)
                        {
                            // Only the source that was moved to mark.
                            this.ChangeSelectElement(container.SrcPage);
                        } // if
                        else
                        {
                            // Only the source that was moved to mark.
                            this.ChangeSelectElement(container.DstPage);
                        } // if
                    } // if
                } // else if
                else
                {
                    this.ChangeSelectElement(beforeSelectedIndex);
                } // else
            }
        } // AdjustSelectedItem

        /// <summary>
        /// Place the image object to the logical page.
        /// </summary>
        /// <param name="imageInfo">ImageInfo</param>
        /// <param name="logicalPage">LogicalPage</param>
        private void ImageLocation(ImageInfo imageInfo, LogicalPage logicalPage)
        {
            // Positions an image inside its logical page. Margin-cut images at -90 or 270 degrees
            // are shifted up and left by the symmetric margin, and other margin-cut images stay
            // where they are. Otherwise, turned images are centred horizontally and upright ones
            // vertically. Example: with page height 1000 and image height 600, Top becomes 200.
            if (imageInfo.IsCutDriverMargin)
            {
                if (imageInfo.RotateAngle == -90 || imageInfo.RotateAngle == 270)
                {
                    //ImageInfoを移動させる
                    var margin = GetPrinterMargin();
                    imageInfo.Left = -margin.Left;
                    imageInfo.Top = -margin.Top;
                }
            } // if - margin non fit
            else
            {
                if (imageInfo.RotateAngle == -90 || imageInfo.RotateAngle == 270)
                {
                    //ImageInfoを移動させる
                    imageInfo.Left = (logicalPage.OrgWidth - imageInfo.Width) / 2;
                }
                else
                {
                    imageInfo.Top = (logicalPage.OrgHeight) / 2 - (imageInfo.Height) / 2;
                }
            } // else - margin non fit
        } // ImageLocation

        /// <summary>
        /// To obtain the position of the logical page in the N-in-1.
        /// </summary>
        /// <param name="lp">The logical page</param>
        /// <returns>position</returns>
        private Rect GetLogicalPageAreaRect(LogicalPage lp)
        {
            // Rectangle of the page built from its Left and Top and its original size. Rotate uses
            // it as both source and destination, since the page itself does not move.
            Rect ret = new Rect(
                new Point(lp.Left, lp.Top),
                new Size(lp.OrgWidth, lp.OrgHeight));
            return ret;
        } // GetLogicalPageAreaRect

        /// <summary>
        /// Gets the size of the logical page.
        /// </summary>
        /// <param name="pageOrientation">page directions.</param>
        /// <returns>The size of the logical page.</returns>
        private Size GetLogicalPageSize(string pageOrientation)
        {
            // Area a 1-in-1 logical page gets: the oriented paper minus the symmetric margin on
            // both axes, minus the gutter on the height for top or bottom edges and on the width
            // otherwise. Example: portrait 2480 x 3508 with margin 50 all round and a left gutter
            // of 100 gives 2280 x 3408. Unlike GetNin1LogicalPageSize, it subtracts margins even
            // when borderless.
            Size logicalPageSize = GetPhysicalPageSize(pageOrientation);
            var margin = GetPrinterMargin();
            logicalPageSize = new Size(
                                        logicalPageSize.Width - margin.SumHorizontalThickness(),
                                        logicalPageSize.Height - margin.SumVerticalThickness());

            var gutterEdge = this.ElpSettingInfo.SelectedGutterEdge;
            var pixelGutter = this.ElpSettingInfo.PixelGutter;
            if ((gutterEdge == GutterEdge.CobTop) || (gutterEdge == GutterEdge.CobBottom))
            {
                logicalPageSize.Height = logicalPageSize.Height - pixelGutter;
            }
            else
            {
                logicalPageSize.Width = logicalPageSize.Width - pixelGutter;
            }

            return logicalPageSize;
        } // GetLogicalPageSize


        /// <summary>
        /// Gets the size of physical page.
        /// </summary>
        /// <param name="pageOrientation">page directions.</param>
        /// <returns>The size of physical page.</returns>
        private Size GetPhysicalPageSize(string pageOrientation)
        {
            // Paper size, with width and height swapped when the orientation is landscape.
            var pageSize = new Size();
            pageSize.Width = this.PaperWidth;
            pageSize.Height = this.PaperHeigth;
            if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
            {
                double widthTmp = pageSize.Height;
                pageSize.Height = pageSize.Width;
                pageSize.Width = widthTmp;
            }

            return pageSize;
        } // GetPhysicalPageSize

        /// <summary>
        /// Part of the image used for fitting. Margin-cut images lose the symmetric margin on each
        /// side: a 1000 x 1500 image with margin 40 gives a rectangle from (40, 40) to (960, 1460),
        /// which is 920 x 1420. Otherwise the whole original size is used.
        /// </summary>
        private Rect GetDstTrimRect(ImageInfo imageInfo)
        {
            Rect ret = new Rect();

            if (imageInfo.IsCutDriverMargin)
            {
                var margin = GetPrinterMargin();
                ret = new Rect(new Point(margin.Left, margin.Top),
                    new Point(imageInfo.OrgWidth - margin.Right, imageInfo.OrgHeight - margin.Bottom));
            }
            else
            {
                // In case of margin ignoring
                ret = new Rect(new Point(0, 0), new Point(imageInfo.OrgWidth, imageInfo.OrgHeight));
            }

            return ret;
        } // GetDstTrimRect

        /// <summary>
        /// Create command to restore the sequence of page.
        /// </summary>
        /// <param name="pageOrientation">Printing direction</param>
        /// <returns>Command results</returns>
        private CompositeCommands CreateCommandToResetOfPageOrder(string pageOrientation)
        {
            // Page-order change from the current order to the default for the given orientation,
            // returned as a composite for Nin1ModeChanged to append.
            return CreateElpCommands("SelectedNin1PageOrder",
                this.Nin1ModePageOrder, GetDefaultPageOrder(pageOrientation));
        } // CreateCommandToResetOfPageOrder

        /// <summary>
        /// Get the order of the default N-in-1 pages.
        /// </summary>
        /// <param name="pageOrientation">Printing direction</param>
        /// <returns>N-in 1 order of pages by default</returns>
        private Nin1PageOrder GetDefaultPageOrder(string pageOrientation)
        {
            // 2-in-1 defaults to CobU2D in portrait and CobL2R otherwise. Other modes replace any
            // of the four two-way orders with CobTL2R and keep grid orders as they are.
            var dstNin1PageOrder = this.Nin1ModePageOrder;
            if (this.Nin1Mode.Equals(Nin1Mode.Cob2in1))
            {
                if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                {
                    dstNin1PageOrder = Nin1PageOrder.CobU2D;
                }
                else
                {
                    dstNin1PageOrder = Nin1PageOrder.CobL2R;
                }
            } // if
            else
            {
                if (this.Nin1ModePageOrder.Equals(Nin1PageOrder.CobU2D)
                    || (this.Nin1ModePageOrder.Equals(Nin1PageOrder.CobD2U))
                    || (this.Nin1ModePageOrder.Equals(Nin1PageOrder.CobL2R))
                    || (this.Nin1ModePageOrder.Equals(Nin1PageOrder.CobR2L)))
                {
                    dstNin1PageOrder = Nin1PageOrder.CobTL2R;
                }
            } // else

            return dstNin1PageOrder;
        } // GetDefaultPageOrder

        /// <summary>
        /// Get the row and column number.
        /// </summary>
        /// <param name="row">In line.</param>
        /// <param name="column">In column.</param>
        /// <param name="pageOrientation">Printing direction.</param>
        /// <returns>To return.</returns>
        private bool GetNin1PageSetting(ref int row, ref int column, string pageOrientation)
        {
            // page settings of logical page in 9mode.
            switch (ElpSettingInfo.SelectedNin1Mode)
            {
                // Sets rows and columns for the current mode, and the return value is always true.
                // Example: 6-in-1 portrait is 2 columns by 3 rows and landscape 3 by 2; 2-in-1
                // portrait stacks 2 rows in one column.
                case Nin1Mode.Cob2in1:
                    {
                        if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                        {
                            column = 1;
                            row = 2;
                        } // if
                        else
                        {
                            column = 2;
                            row = 1;
                        } // else
                        break;
                    }

                case Nin1Mode.Cob4in1:
                    column = 2;
                    row = 2;
                    break;

                case Nin1Mode.Cob6in1:
                    if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                    {
                        column = 2;
                        row = 3;
                    } // if
                    else
                    {
                        column = 3;
                        row = 2;
                    } // else
                    break;

                case Nin1Mode.Cob9in1:
                    column = 3;
                    row = 3;
                    break;

                case Nin1Mode.Cob16in1:
                    column = 4;
                    row = 4;
                    break;

                case Nin1Mode.CobOff:
                default:
                    column = 1;
                    row = 1;
                    break;
            } // switch

            return true;
        } // GetNin1PageSetting

        /// <summary>
        /// Create an object to change the structure of it in N-in-1 mode.
        /// </summary>
        /// <param name="lp">LogicalPage</param>
        /// <param name="dstIndex">Logical page index.</param>
        /// <param name="ppIndex">Physical page index</param>
        /// <param name="pageOrientation">Printing direction</param>
        /// <returns>Creates-N-in-1 page information from its mode.</returns>
        private EditInfoContainer CreateEditInfoToChangeOfNin1LogicalPage(LogicalPage lp, int dstIndex, int ppIndex, string pageOrientation)
        {
            // Builds the container that moves and rescales one cell. It holds the source
            // rectangles, the destination cell rectangle from GetLogicalPagePosition, the
            // destination paper size for the orientation and the current paper size of the cell's
            // sheet. It also holds a new scale that fits the image's trim rectangle into the cell.
            // ppIndex is the 1-based sheet number, and the image's angle is only normalised, so
            // the image keeps its rotation through a relayout.
            EditInfoContainer ret = new EditInfoContainer();
            var ii = lp?.ObjectCollection.Cast<ImageInfo>().First();
            var physicalSize = this.GetPhysicalPageSize(pageOrientation);
            var logicalPageSize = GetNin1LogicalPageSize(pageOrientation);
            var angle = ii.RotateAngle;

            // Adjust the angle.
            ret.DstRotateAngle = RotateAngleDefine.ConvertAngle(angle);    // Save rotate angle.

            if (lp != null)
            {
                // Logical page position.
                ret.SrcLogicalPageRect = GetLogicalPageAreaRect(lp);
                ret.SrcLogicalPageFrameRect = new Rect(
                    lp.FrameRect.X, lp.FrameRect.Y, lp.FrameRect.Width, lp.FrameRect.Height);

                var dstPos = GetLogicalPagePosition(logicalPageSize, dstIndex, ppIndex, pageOrientation);
                var dstSize = logicalPageSize;
                ret.DstLogicalPageRect = new Rect(dstPos, dstSize);
                // The frame keeps the page's current X and Y but takes the new cell size.
                ret.DstLogicalPageFrameRect = new Rect(
                    lp.FrameRect.X, lp.FrameRect.Y, logicalPageSize.Width, logicalPageSize.Height);

                // A page not yet on any sheet takes its source paper size from the first sheet.
                PhysicalPage physicalPage =
                    PhysicalPageCollection.FirstOrDefault(pp => pp.PageElementCollection.Contains(lp)) ??
                    PhysicalPageCollection.FirstOrDefault();

                ret.Target = lp;
                ret.Index = LogicalPageCollection.IndexOf(lp);
                ret.DstPaperWidth = physicalSize.Width;
                ret.DstPaperHeight = physicalSize.Height;
                ret.SrcPaperWidth = physicalPage.OrgWidth;
                ret.SrcPaperHeight = physicalPage.OrgHeight;
                ret.SrcIsBorderless = IsBorderless;
            } // if

            if (ii != null)
            {
                // Image position.
                ret.SrcClip = ii.Clip;            // Store clip.
                ret.SrcPos = new Point(ii.Left, ii.Top);    // Store location.
                ret.SrcRotateAngle = ii.RotateAngle; // Rotation angle of storage.

                ret.SrcScale = ii.ScaleRate;      // Save zoom ratio.

                // Example: an upright 920 x 1420 trim in a 1600 x 1100 cell gives ratios of 1.739
                // and 0.775, so 0.775 fits the whole image.
                ret.PostRect = GetDstTrimRect(ii);
                ret.SrcObjectWidth = ii.Width;        // Save the width of the object.
                ret.SrcObjectHeight = ii.Height;       // Save the height of the object.

                var w = ret.PostRect.Width;
                var h = ret.PostRect.Height;
                if (ret.DstRotateAngle == -90
                    || ret.DstRotateAngle == 90
                    || ret.DstRotateAngle == -270
                    || ret.DstRotateAngle == 270)
                {
                    w.Swap(ref h);
                }
                var newScaleX = logicalPageSize.Width / w;
                var newScaleY = logicalPageSize.Height / h;
                ret.Scale = Math.Min(newScaleX, newScaleY);

            } // if

            return ret;
        } // CreateEditInfoToChangeOfNin1LogicalPage

        /// <summary>
        /// Returns the size.
        /// </summary>
        /// <param name="pageOrientation">Printing direction.</param>
        /// <returns>N-in-1 size of the logical page.</returns>
        private Size GetNin1LogicalPageSize(string pageOrientation)
        {
            // Size of one N-in-1 cell. It takes the oriented paper, subtracts the symmetric margin
            // unless borderless, subtracts the gutter on its axis, then splits the rest across the
            // grid with a fixed spacing between neighbouring cells. Example: landscape 3508 x 2480
            // with margin 50 and a top gutter of 100 leaves 3408 x 2280. In a 2 x 2 grid each cell
            // is half of that on each axis, less half of one spacing.
            Size ret = new Size();

            // Acquisition of paper size.
            var margin = GetPrinterMargin();

            Size tmpSize = new Size();
            PhysicalPage physicalPage = this.PageInfo.PrintPageCollection[0].PhysicalPageCollection.First();
            tmpSize.Width = this.PaperWidth;
            tmpSize.Height = this.PaperHeigth;

            if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
            {
                double widthTmp = tmpSize.Height;
                tmpSize.Height = tmpSize.Width;
                tmpSize.Width = widthTmp;
            }

            int column = 1;     // frame of the column number.
            int high = 1;       // Number of lines of frame.

            if (!IsBorderless)
            {
                tmpSize.Width -= margin.SumHorizontalThickness();
                tmpSize.Height -= margin.SumVerticalThickness();
            }

            var gutterEdge = this.ElpSettingInfo.SelectedGutterEdge;
            var pixelGutter = this.ElpSettingInfo.PixelGutter;
            if ((gutterEdge == GutterEdge.CobTop) || (gutterEdge == GutterEdge.CobBottom))
            {
                tmpSize.Height -= pixelGutter;
            }
            else
            {
                tmpSize.Width -= pixelGutter;
            }

            GetNin1PageSetting(ref high,   // Number of lines of frame.
                ref column,  // frame of the column number.
                pageOrientation);       // Printing direction.

            // Calculated using the range in which the feasible number of pages.
            ret.Width = (tmpSize.Width - Nin1Define.NIN1_LOGICALPAGE_OFFSET_HEIGHT * (column - 1)) / column;
            ret.Height = (tmpSize.Height - Nin1Define.NIN1_LOGICALPAGE_OFFSET_WIDTH * (high - 1)) / high;

            return ret;
        } // GetNin1LogicalPageSize

        /// <summary>
        /// It returns a margin according to the printer.
        /// </summary>
        /// <returns>According to the printer margin. (Increase the printer margin)</returns>
        private Thickness GetPrinterMargin()
        {
            // Thickness 4-Sets, which means that you can get, but only in the maximum value of the setting.
            var xWidth = Math.Max(this.PrinterMargin.Left, this.PrinterMargin.Right);
            // The margin is made symmetric: the larger of left and right is used on both sides,
            // and the larger of top and bottom on both. Example: left 30, top 40, right 50, bottom
            // 20 becomes 50, 40, 50, 40.
            var yWidth = Math.Max(this.PrinterMargin.Top, this.PrinterMargin.Bottom);

            return new Thickness(xWidth, yWidth, xWidth, yWidth);
        } // GetPrinterMargin

        /// <summary>
        /// Get the logical page.
        /// </summary>
        /// <param name="logicalPageSize"></param>
        /// <param name="lpIndex"></param>
        /// <param name="ppIndex"></param>
        /// <param name="pageOrientation"></param>
        /// <returns>Position of the logical page.</returns>
        private Point GetLogicalPagePosition(Size logicalPageSize, int lpIndex, int ppIndex, string pageOrientation)
        {
            // Top-left corner of a cell. The grid column and row come from the page order. The
            // origin starts at the margin, is shifted by the gutter where the edge and sheet
            // parity require, and advances by whole cells plus spacing. Outside N-in-1 the column
            // and row stay 0.
            int columnIndex = 0;        // Column number where to print.
            int rowIndex = 0;           // Line number to be printed.

            if (IsNin1Mode)
            {
                // Page settings of logical page in 9mode.
                int newLine = 1;        // Page settings: the number of lines.
                int newColumn = 1;      // Page settings: the number of columns.
                GetNin1PageSetting(ref newLine,       // Page settings: the number of lines.
                    ref newColumn,     // Page settings: the number of columns.
                    pageOrientation);                  // Printing direction.

                switch (ElpSettingInfo.SelectedNin1PageOrder)
                {
                    // Left to right: a row is filled before moving down. Example in 3 x 3: index 5
                    // is column 2, row 1.
                    case Nin1PageOrder.CobL2R:
                        columnIndex = lpIndex % newColumn;    // Horizontal direction.
                        rowIndex = lpIndex / newColumn;       // Vertical direction.
                        break;

                    case Nin1PageOrder.CobR2L:
                        columnIndex = (newColumn - 1) - (lpIndex % newColumn);
                        rowIndex = lpIndex / newColumn;
                        break;

                    case Nin1PageOrder.CobU2D:
                    default:
                        columnIndex = lpIndex % newColumn;
                        rowIndex = lpIndex / newColumn;
                        break;

                    // Columns are filled bottom-up. Example in 3 x 3: index 5 is column 1, row 0.
                    case Nin1PageOrder.CobD2U:
                        columnIndex = lpIndex / newLine;
                        rowIndex = (newLine - 1) - (lpIndex % newLine);
                        break;

                    case Nin1PageOrder.CobTL2R:
                        columnIndex = lpIndex % newColumn;
                        rowIndex = lpIndex / newColumn;
                        break;

                    // From the top left going down. Example in 3 x 3: index 5 is column 1, row 2.
                    case Nin1PageOrder.CobTL2B:
                        columnIndex = lpIndex / newLine;
                        rowIndex = lpIndex % newLine;
                        break;

                    case Nin1PageOrder.CobTR2L:
                        columnIndex = (newColumn - 1) - (lpIndex % newColumn);
                        rowIndex = lpIndex / newColumn;
                        break;

                    // Columns taken from the right, each filled downward. Example in 3 x 3: index
                    // 5 is column 1 (2 minus 1), row 2.
                    case Nin1PageOrder.CobTR2B:
                        columnIndex = (newColumn - 1) - lpIndex / newLine;
                        rowIndex = lpIndex % newLine;
                        break;

                    case Nin1PageOrder.CobBL2R:
                        columnIndex = lpIndex % newColumn;
                        rowIndex = (newLine - 1) - (lpIndex / newColumn);
                        break;

                    case Nin1PageOrder.CobBL2T:
                        columnIndex = lpIndex / newLine;
                        rowIndex = (newLine - 1) - (lpIndex % newLine);
                        break;

                    // From the bottom right going left. Example in 3 x 3: index 5 is column 0, row
                    // 1.
                    case Nin1PageOrder.CobBR2L:
                        columnIndex = (newColumn - 1) - (lpIndex % newColumn);
                        rowIndex = (newLine - 1) - (lpIndex / newColumn);
                        break;

                    case Nin1PageOrder.CobBR2T:
                        columnIndex = (newColumn - 1) - lpIndex / newLine;
                        rowIndex = (newLine - 1) - (lpIndex % newLine);
                        break;
                } // switch
            } // if

            Point point = new Point();

            // Add side offsets on printer margin.
            if (!IsBorderless)
            {
                // Borderless cells start at the paper corner; other cells start inside the
                // symmetric margin.
                var margin = GetPrinterMargin();
                point.X = margin.Left;
                point.Y = margin.Top;
            }

            var gutterEdge = this.ElpSettingInfo.SelectedGutterEdge;
            var duplex = this.ElpSettingInfo.SelectedDuplex;
            var pixelGutter = this.ElpSettingInfo.PixelGutter;
            // Simplex: a left or top gutter moves the origin, and a right or bottom gutter causes
            // no shift here. Duplex: a left or top gutter shifts odd-numbered sheets and a right
            // or bottom gutter shifts even-numbered ones, with sheets counted from 1.
            if ((gutterEdge == GutterEdge.CobLeft) && (duplex == Duplex.CobOff))
            {
                point.X += pixelGutter;
            }
            else if ((gutterEdge == GutterEdge.CobTop) && (duplex == Duplex.CobOff))
            {
                point.Y += pixelGutter;
            }
            else if ((gutterEdge == GutterEdge.CobLeft) && (duplex == Duplex.CobOn) && ((ppIndex % 2) != 0))
            {
                point.X += pixelGutter;
            }
            else if ((gutterEdge == GutterEdge.CobTop) && (duplex == Duplex.CobOn) && ((ppIndex % 2) != 0))
            {
                point.Y += pixelGutter;
            }
            else if ((gutterEdge == GutterEdge.CobRight) && (duplex == Duplex.CobOn) && ((ppIndex % 2) == 0))
            {
                point.X += pixelGutter;
            }
            else if ((gutterEdge == GutterEdge.CobBottom) && (duplex == Duplex.CobOn) && ((ppIndex % 2) == 0))
            {
                point.Y += pixelGutter;
            }

            // Each add the width .
            point.X = point.X + (logicalPageSize.Width * columnIndex);
            // Example: in 3 x 3 with cells 1000 wide, column 2 and origin X 150, X becomes 2150
            // before spacing is added.
            point.Y = point.Y + (logicalPageSize.Height * rowIndex);

            // Adds the offset that was on each screen
            point.X = point.X + (Nin1Define.NIN1_LOGICALPAGE_OFFSET_WIDTH * columnIndex);
            // Spacing is added once for each preceding column and row.
            point.Y = point.Y + (Nin1Define.NIN1_LOGICALPAGE_OFFSET_HEIGHT * rowIndex);

            return point;
        } // GetLogicalPagePosition

        /// <summary>
        /// Frame visibility settings.
        /// </summary>
        private void SetFrameBorder()
        {
            // A solid frame is drawn only in N-in-1 with the border setting on; every other case
            // clears the frame on all logical pages.
            var frameBoder = FrameBorder.CobNo;
            if (IsNin1Mode)
            {
                switch (ElpSettingInfo.SelectedNin1FrameBorder)
                {
                    case Nin1FrameBorder.CobOff:
                        frameBoder = FrameBorder.CobNo;
                        break;

                    case Nin1FrameBorder.CobOn:
                        frameBoder = FrameBorder.CobSobSolidLine;
                        break;
                }
            } // if

            LogicalPageCollection.ForEach(lp => lp.FrameBorder = frameBoder);
        } // SetFrameBorder

        /// <summary>
        /// It retrieves the logical page for the drop target.
        /// </summary>
        /// <param name="dropTargetItems"></param>
        /// <returns></returns>
        private LogicalPage GetNin1DropTarget(IList dropTargetItems)
        {
            // First drop item as a logical page. The result is null when the list is null or
            // empty, when the item is not a logical page, or when it is the dragged page itself.
            if (dropTargetItems == null)
            {
                // Unused
                return null;
            }

            var dragLogicalPage = DragElement as LogicalPage;
            LogicalPage dropTargetLogicalPage = null;

            if (dropTargetItems.Count > 0)
            {
                var dropTargetLP = dropTargetItems[0] as LogicalPage;

                if (dropTargetLP != dragLogicalPage)
                {
                    dropTargetLogicalPage = dropTargetLP;
                }
            }

            return dropTargetLogicalPage;
        } // GetNin1DropTarget

        /// <summary>
        /// It retrieves the physical page for the drop target.
        /// </summary>
        /// <param name="dropTargetItems"></param>
        /// <returns></returns>
        private PhysicalPage Get1in1DropTarget(IList dropTargetItems)
        {
            // Sheet counterpart of GetNin1DropTarget, with the same null rules.
            if (dropTargetItems == null)
            {
                //  Unused.
                return null;
            } // if

            var dragPhysicalPage = DragElement as PhysicalPage;
            PhysicalPage dropTargetPhysicalPage = null;

            if (dropTargetItems.Count > 0)
            {
                var dropTargetLP = dropTargetItems[0] as PhysicalPage;

                if (dropTargetLP != dragPhysicalPage)
                {
                    dropTargetPhysicalPage = dropTargetLP;
                }
            }

            return dropTargetPhysicalPage;
        } // Get1in1DropTarget

        /// <summary>
        /// Execute the PageMove.
        /// </summary>
        /// <param name="srcLogicalPage">Source page objects</param>
        /// <param name="dstLogicalPage">Fixed LogicalPage</param>
        private void MoveOfNin1LogicalPage(LogicalPage srcLogicalPage, LogicalPage dstLogicalPage)
        {
            // Resolves both pages to indices. A null page, or the same page twice, does nothing.
            if ((srcLogicalPage == null) || (dstLogicalPage == null) || (srcLogicalPage == dstLogicalPage))
            {
                return;
            }

            var srcIndex = LogicalPageCollection.IndexOf(srcLogicalPage);
            var dstIndex = LogicalPageCollection.IndexOf(dstLogicalPage);

            MoveOfNin1LogicalPage(srcIndex, dstIndex);
        } // MoveOfNin1LogicalPage

        /// <summary>
        /// Execute the PageMove.
        /// </summary>
        /// <param name="srcIndex">Source index</param>
        /// <param name="dstIndex">Fixed position index</param>
        private void MoveOfNin1LogicalPage(int srcIndex, int dstIndex)
        {
            // Moves one cell within the logical page list and relays out everything from the new
            // order. Example: A B C D with index 0 moved to 2 becomes B C A D. Out-of-range
            // indices do nothing, and the moved cell stays selected at dstIndex.
            if ((srcIndex < 0) || (dstIndex < 0)
                || (LogicalPageCollection.Count <= srcIndex) || (LogicalPageCollection.Count <= dstIndex))
            {
                return;
            }   // if

            var logicalPages = LogicalPageCollection;
            logicalPages.Move(srcIndex, dstIndex);

            var cmd = CreateCommandToChangeOfNin1Mode(logicalPages, PageOrientation);
            OperationMgr.Do(cmd);

            AdjustSelectedItem(cmd, false, dstIndex);
            SetFrameBorder();
        } // MoveOfNin1LogicalPage

        /// <summary>
        /// Creates an object to move the object in the N-in-1.
        /// </summary>
        /// <param name="physicalPageSize">Paper size</param>
        /// <param name="logicalPageSize">Size of the field of N-in-1</param>
        /// <param name="logicalPage">Logical page</param>
        /// <param name="lpIndex">Frame index of N-in-1</param>
        /// <param name="ppIndex">Index of the paper</param>
        /// <param name="pageOrientation">Printing direction</param>
        /// <returns>N-in-1 pages information</returns>
        private EditInfoContainer CreateEditInfoToMoveOfNin1LogicalPage(Size physicalPageSize, Size logicalPageSize,
            LogicalPage logicalPage, int lpIndex, int ppIndex, string pageOrientation)
        {
            // Container for shifting a cell without changing its sheet or slot. ppIndex arrives
            // 1-based for gutter parity and is stored 0-based.
            var position = GetLogicalPagePosition(logicalPageSize, lpIndex, ppIndex, pageOrientation);
            var dstLogicalPageSize = logicalPageSize;

            var container = new EditInfoContainer()
            {
                // Source settings
                SrcLogicalPageRect = new Rect(logicalPage.Left, logicalPage.Top,
                    logicalPage.OrgWidth, logicalPage.OrgHeight),

                // Target setting of logical page
                DstLogicalPageRect = new Rect(position.X, position.Y,
                    dstLogicalPageSize.Width, dstLogicalPageSize.Height),

                SrcIndexofLP = lpIndex,
                SrcIndexofPP = ppIndex - 1
            };

            return container;
        } // CreateEditInfoToMoveOfNin1LogicalPage

        /// <summary>
        /// The command to move the logical page in N-in-1 mode.
        /// </summary>
        /// <param name="pageOriantation">Page orientation</param>
        /// <returns>Command for the movement of the logical page</returns>
        private LogicalPageMoveCommand CreateCommandToMoveOfNin1LogicalPage(string pageOriantation)
        {
            // Repositions every cell at its current sheet and slot for the current order and
            // orientation. Returns null outside N-in-1 or when there are no cells.
            LogicalPageMoveCommand cmd = null;
            if (IsNin1Mode)
            {
                var printablePageSize = GetPhysicalPageSize(pageOriantation);
                var logicalPageSize = GetNin1LogicalPageSize(pageOriantation);

                List<EditSnapShot> containerList = new List<EditSnapShot>();

                //Container for the relocation of logical page.
                foreach (PhysicalPage pp in PhysicalPageCollection)
                {
                    // 1-based sheet number, used for gutter parity.
                    var ppIndex = PhysicalPageCollection.IndexOf(pp) + 1;
                    foreach (LogicalPage lp in pp.PageElementCollection)
                    {
                        var lpIndex = pp.PageElementCollection.IndexOf(lp);

                        var container = CreateEditInfoToMoveOfNin1LogicalPage(printablePageSize, logicalPageSize,
                            lp, lpIndex, ppIndex, pageOriantation);

                        EditSnapShot snapShot = new EditSnapShot(
                                                    PageInfo.PrintPageCollection.First(), container);

                        containerList.Add(snapShot);
                    }
                }

                if (containerList.Any())
                {
                    cmd = new LogicalPageMoveCommand(containerList);
                }
            }

            return cmd;
        } // CreateCommandToMoveOfNin1LogicalPage

        /// <summary>
        /// Update PrinterMargin to PageCollection.
        /// </summary>
        public void UpdatePrinterMarginToPageCollection()    // R08
        {
            // Applies the raw printer margin to every sheet and resets each element to fill the
            // area inside it. Example: a 2480 x 3508 sheet with margin 50, 60, 50, 60 puts the
            // element at (50, 60), sized 2380 x 3388. N-in-1 cell geometry is overwritten, and the
            // callers follow with a relayout or PaperFitChanged.
            foreach (PhysicalPage item in this.PrintPageCollection[0].PhysicalPageCollection)
            {
                item.Margin = this.PrinterMargin;
                foreach (PageElement element in item.PageElementCollection)
                {
                    element.Left = this.PrinterMargin.Left;
                    element.Top = this.PrinterMargin.Top;
                    element.OrgHeight = item.OrgHeight - this.PrinterMargin.SumVerticalThickness();
                    element.OrgWidth = item.OrgWidth - this.PrinterMargin.SumHorizontalThickness();
                }
            }
        } // UpdatePrinterMarginToPageCollection

        /// <summary>
        /// Update PrinterMargin.
        /// </summary>
        public void UpdatePrinterMargin()   // R08
        {
            // Reads the margin for the current ticket and pushes it into every page.
            CanonPrintingPrintTicket printTicket = CPPT;
            this.PrinterMargin = this.PrintSettingInfo.GetCurPrinterMargin(printTicket);
            // Update PrinterMargin to PrintPageCollection
            this.UpdatePrinterMarginToPageCollection();
        } // UpdatePrinterMargin

        /// <summary>
        /// Update margin of image custom. 
        /// </summary>
        public void UpdateCutDriverMargin()  // R10
        {
            // Update printer margin first.
            this.UpdatePrinterMargin();

            // for each image in image basically.                
            foreach (ImageInfo iic in this.ImageInfoCollection)
            {
                // The printer margin has been refreshed first; each image then goes through
                // CutDriverMargin on a new copy.
                var newII = new ImageInfo(iic);
                CutDriverMargin(ref newII);
            }
        } // UpdateCutDriverMargin

        /// <summary>
        /// It performs a media type change.
        /// </summary>
        public void UpdateMediaTypeChange()  // R10
        {
            // Get the name of the dispMediaSize.
            var dispMediaSize = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE);
            // A media type can require a different media size. When the ticket's current size name
            // differs from the cached one, a size command runs, then margins and fit are updated.
            // Duplex availability and the ticket's duplex value are reapplied in every case.
            if (!this.curMediaSize.Equals(dispMediaSize))
            {
                var mediaSizeCommand = GetMediaSizeChangeCommand(dispMediaSize, true);

                if (mediaSizeCommand != null)
                {
                    // change media size setting.
                    // set MediaSize
                    OperationMgr.Do(mediaSizeCommand, true);

                    NotifyPropertyChanged("MEDIA_SIZE_CHANGE");

                    UpdateCutDriverMargin();

                    PaperFitChanged();
                }
            }

            // check whether drivers setting duplex is valid or not
            if (IsDuplexAutomatic())
            {
                IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();
            }
            else
            {
                IsDuplexEnabled = DuplexChangeEnable();
            }

            // ロールバックを行う
            var duplexName = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            DocumentDuplexChangedProc((duplexName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED))
                ? Duplex.CobOff
                : Duplex.CobOn, true);
            NotifyPropertyChanged("DUPLEX_CHANGE");
        } // UpdateMediaTypeChange

        /// <summary>
        /// Media type changed.
        /// </summary>
        /// <param name="dstDispMediaType">It changes the setting of MediaType.</param>
        /// <param name="undoredo">Pass true if Undo / Redo.</param>
        public override bool MediaTypeChange(string dstDispMediaType, bool undoredo = false)
        {
            // Returns true whether or not the base change succeeded; the follow-up updates run
            // only on success.
            if (base.MediaTypeChange(dstDispMediaType, undoredo))
            {
                // Change to run command successful, we will updates the media type.
                UpdateMediaTypeChange();
                PaperFitChanged();
            }

            return true;
        } // MediaTypeChange


        /// <summary>
        /// Media size has been changed.
        /// </summary>
        /// <param name="dstDispMediaSize">Change the media size settings.</param>
        /// <param name="undoredo">False if Undo / Redo.</param>
        public override void MediaSizeChange(string dstDispMediaSize, bool undoredo = false)   // R09
        {
            // Determine the command to change.
            CompositeCommands mediaSizeCommand = GetMediaSizeChangeCommand(dstDispMediaSize, false);
            // A null command means there is nothing to change, and then nothing else happens
            // either.
            if (mediaSizeCommand != null)
            {
                OperationMgr.Do(mediaSizeCommand, undoredo);
                UpdateCutDriverMargin();
                PaperFitChanged();

                // check whether drivers setting duplex is valid or not
                if (IsDuplexAutomatic())
                {
                    this.IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();

                    var duplexName = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
                    DocumentDuplexChangedProc((duplexName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED)) ? Duplex.CobOff : Duplex.CobOn, true);
                    NotifyPropertyChanged("DUPLEX_CHANGE");
                }

                NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
            }
        } // MediaSizeChange

        /// <summary>
        /// Page orientation has been changed.
        /// </summary>
        /// <param name="dstDispPageOrientation">Change the page orientation.</param>
        /// <param name="undoredo">False if Undo / Redo.</param>
        public override void PageOrientationChange(string dstDispPageOrientation, bool undoredo = false)  // R09
        {
            // Determine the command to change.
            CompositeCommands pageOrientationCommand = GetPageOrientationChangeCommand(dstDispPageOrientation, false);
            // After the orientation command, margins are reloaded before the refit. The N-in-1
            // page order then falls back to the default for the new orientation, outside the
            // command.
            if (pageOrientationCommand != null)
            {
                OperationMgr.Do(pageOrientationCommand, undoredo);

                var pageOrientName = CpptOperations.GetNameFromDispName(CPPT,
                    CPPTDefine.PAGE_ORIENTATION, dstDispPageOrientation);

                UpdatePrinterMargin();
                PaperFitChanged();

                this.ElpSettingInfo.SelectedNin1PageOrder = GetDefaultPageOrder(pageOrientName);
                NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
            }
        } // PageOrientationChange

        /// <summary>
        /// Gutter is changed.
        /// </summary>
        /// <param name="pixelGutter">Change gutter.</param>
        public void GutterChanged(double pixelGutter, bool undoredo)
        {
            // A value within 1e-05 of the current gutter is stored directly, without a command or
            // refit, so it adds no undo step. Otherwise a bare ElpInfoChangeCommand carries the
            // change, which Undo and Redo recognise by the name PixelGutter.
            if (this.PixelGutter.SafeEquals(pixelGutter, 1e-05))
            {
                this.PixelGutter = pixelGutter;
                return;
            }

            EditInfoContainer container = new EditInfoContainer();
            container.ElpSettingInfo = ElpSettingInfo;
            container.ElpElementName = "PixelGutter";
            container.SrcOption = ElpSettingInfo.PixelGutter;
            container.DstOption = pixelGutter;
            ElpInfoChangeCommand command = new ElpInfoChangeCommand(new EditSnapShot(PageInfo, container));

            // It is set to change the ELP information.
            OperationMgr.Do(command);

            PaperFitChanged();
            NotifyPropertyChanged("PixelGutter");
        } // GutterChanged

        /// <summary>
        /// Returns the distance in the margins gutter.
        /// </summary>
        /// <returns></returns>
        private Thickness PrintMarginPlusGutter()
        {
            // Symmetric printer margin with the gutter added on its edge only. Example: margin 50
            // all round and a left gutter of 100 give 150, 50, 50, 50.
            Thickness margin = new Thickness();

            // Get printer margin
            margin = GetPrinterMargin();

            // Object setting.
            var gutterEdge = ElpSettingInfo.SelectedGutterEdge; // - R04
            var pixelGutter = ElpSettingInfo.PixelGutter;

            if (gutterEdge == GutterEdge.CobBottom) // - R04
            {
                margin.Bottom += pixelGutter;
            } // if
            else if (gutterEdge == GutterEdge.CobLeft)
            {
                margin.Left += pixelGutter;
            } // else if
            else if (gutterEdge == GutterEdge.CobRight)
            {
                margin.Right += pixelGutter;
            } // else if
            else if (gutterEdge == GutterEdge.CobTop)
            {
                margin.Top += pixelGutter;
            } // else if

            return margin;
        } // PrintMarginPlusGutter

        /// <summary>
        /// Gutter edge position set.
        /// </summary>
        /// <param name="gutterEdge">Change the gutter edge.</param>
        public override void SetGutterEdge(GutterEdge gutterEdge)    // R09
        {
            // The refit and the notification follow only when the edge actually changed.
            if (SetGutterEdgeProc(gutterEdge, false))
            {
                PaperFitChanged();
                NotifyPropertyChanged("GUTTEREDGE_CHANGE");
            }
        } // SetGutterEdge

        /// <summary>
        /// Change the duplex.
        /// </summary>
        /// <param name="duplex">Change Duplex.</param>
        public override void DocumentDuplexChanged(Duplex duplex, bool undoredo = false)
        {
            // Same pattern for duplex: the refit and notification follow only when the change was
            // applied.
            if (DocumentDuplexChangedProc(duplex, undoredo))
            {
                PaperFitChanged();
                NotifyPropertyChanged("DUPLEX_CHANGE");
            }
        } // DocumentDuplexChanged

        /// <summary>
        /// Set the default settings.
        /// </summary>
        /// <param name="imageinfo">Image used to decide the page orientation.</param>
        private void SetDefualtSetting(ImageInfo imageinfo)
        {
            // Set the media size.
            var dispMediaSize = string.Empty;
            // Defaults on first entry. Custom size and cached media names come from the ticket,
            // and orientation comes from the reference image, with the gutter on the left for
            // portrait and on top for landscape. Duplex, margins, the refit and the preview lines
            // follow. Example: a 1200 x 800 image gives landscape with a top gutter, while 800 x
            // 800 counts as portrait.
            this.ElpSettingInfo.MicrometerCustomWidth = CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.ElpSettingInfo.MicrometerCustomLength = CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);

            this.curMediaSize = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE);
            this.curMediaType = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_TYPE);

            // Set the page orientation and gutter edge.
            dispMediaSize = string.Empty;
            var gutterEdge = GutterEdge.CobLeft;
            if (imageinfo.Width.SafeLessThan(imageinfo.Height)
                || imageinfo.Width.SafeEquals(imageinfo.Height, 1e-05))
            {
                // portrait.
                dispMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                gutterEdge = GutterEdge.CobLeft;
            }
            else
            {
                // landscape.
                dispMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                gutterEdge = GutterEdge.CobTop;
            }

            // The orientation change runs with undoredo set, like the other settings applied here.
            PageOrientationChange(dispMediaSize, undoredo: true);
            SetGutterEdgeProc(gutterEdge, true);

            // check whether drivers setting duplex is valid or not
            if (IsDuplexAutomatic())
            {
                this.IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();
            }
            else
            {
                IsDuplexEnabled = DuplexChangeEnable();
            }

            // Will roll back.
            var duplexName = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            DocumentDuplexChangedProc((duplexName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED)) ? Duplex.CobOff : Duplex.CobOn, true);
            NotifyPropertyChanged("DUPLEX_CHANGE");

            UpdatePrinterMargin();

            PaperFitChanged();

            ViewLine(this.ElpSettingInfo.SelectedPreviewOrder);
        } // SetDefualtSetting

        /// <summary>
        /// Set the picture document specific settings.
        /// </summary>
        private void SetPicDocModelSetting(ImageInfo imageinfo, TransitionMode transitionMode)
        {
            // Set the media size.
            var dispMediaSize = string.Empty;
            // Reapplies the stored settings on a later entry. A normal transition derives
            // orientation and gutter edge from the reference image again, adjusting a 2-in-1 order
            // to the new orientation. File open and history keep the ticket's orientation and only
            // cache its display name. Mode, order, border, gutter value and edge are then
            // reapplied in that order, followed by duplex, margins, the refit and the preview
            // lines.
            this.ElpSettingInfo.MicrometerCustomWidth = CpptOperations.GetParameterValue(
                CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.ElpSettingInfo.MicrometerCustomLength = CpptOperations.GetParameterValue(
                CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);

            this.CurMicrometerCustomWidth = CpptOperations.GetParameterValue(
                CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
            this.CurMicrometerCustomHeight = CpptOperations.GetParameterValue(
                CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);

            this.curMediaSize = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE);
            this.curMediaType = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_TYPE);

            dispMediaSize = string.Empty;
            var gutterEdge = this.ElpSettingInfo.SelectedGutterEdge;
            var nin1PageOrder = this.ElpSettingInfo.SelectedNin1PageOrder;

            if (transitionMode == TransitionMode.Normal)
            {
                if (imageinfo.Width.SafeLessThan(imageinfo.Height)
                    || imageinfo.Width.SafeEquals(imageinfo.Height, 1e-05))
                {
                    // portrait.
                    dispMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                    gutterEdge = GutterEdge.CobLeft;
                    nin1PageOrder = Set2in1PageOrder(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                }
                else
                {
                    // landscape.
                    dispMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_ORIENTATION, CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                    nin1PageOrder = Set2in1PageOrder(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                    gutterEdge = GutterEdge.CobTop;
                } // else

                PageOrientationChange(dispMediaSize, undoredo: true);
            } // if
            else
            {
                if (CpptOperations.GetCurrentName(CPPT, CPPTDefine.PAGE_ORIENTATION)
                    .Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                {
                    this.curPageOrientation = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_ORIENTATION,
                        CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P);
                } // if
                else
                {
                    this.curPageOrientation = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_ORIENTATION,
                        CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L);
                } // else
            } // else

            // Only a normal transition lets the orientation logic in Nin1ModeChanged run; the
            // stored mode itself is passed back unchanged.
            var isChangeOrien = (transitionMode == TransitionMode.Normal);
            Nin1ModeChanged(this.ElpSettingInfo.SelectedNin1Mode, isChangeOrien, undoredo: true);
            // The order is applied after the mode because Nin1ModeChanged resets it to the
            // orientation default.
            Nin1PageOrderChanged(nin1PageOrder, undoredo: true);
            SetFrameBorder();
            // Reapplying the same gutter value falls into GutterChanged's equal-value branch and
            // adds no command.
            GutterChanged(this.ElpSettingInfo.PixelGutter, undoredo: true);
            SetGutterEdgeProc(gutterEdge, true);

            // check whether drivers setting duplex is valid or not
            if (IsDuplexAutomatic())
            {
                this.IsDuplexEnabled = IsDuplexAutomaticSupportMediaSize();
            }
            else
            {
                IsDuplexEnabled = DuplexChangeEnable();
            }

            // Roll back.
            var duplexName = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            DocumentDuplexChangedProc((duplexName.Equals(CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED)) ? Duplex.CobOff : Duplex.CobOn, true);
            NotifyPropertyChanged("DUPLEX_CHANGE");
            UpdatePrinterMargin();

            // Fit the pages to the paper after all settings have been applied.
            PaperFitChanged();

            // Apply the preview line display from the settings.
            ViewLine(this.ElpSettingInfo.SelectedPreviewOrder);
        } // SetPicDocModelSetting

        /// <summary>
        /// When you open the files in the same model, set the page arrangement order.
        /// </summary>
        /// <param name="pageOrientation"></param>
        /// <returns></returns>
        private Nin1PageOrder Set2in1PageOrder(string pageOrientation)
        {
            // Translates a 2-in-1 order between orientations. Portrait maps U2D to L2R and D2U to
            // R2L; landscape maps L2R to U2D and R2L to D2U. Other modes and orders return the
            // current order unchanged.
            if (ElpSettingInfo.SelectedNin1Mode.Equals(Nin1Mode.Cob2in1))
            {
                if (pageOrientation.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                {
                    if (ElpSettingInfo.SelectedNin1PageOrder.Equals(Nin1PageOrder.CobU2D))
                    {
                        return Nin1PageOrder.CobL2R;
                    } // if
                    else if (ElpSettingInfo.SelectedNin1PageOrder.Equals(Nin1PageOrder.CobD2U))
                    {
                        return Nin1PageOrder.CobR2L;
                    } // if
                } // if
                else
                {
                    if (ElpSettingInfo.SelectedNin1PageOrder.Equals(Nin1PageOrder.CobL2R))
                    {
                        return Nin1PageOrder.CobU2D;
                    } // if
                    else if (ElpSettingInfo.SelectedNin1PageOrder.Equals(Nin1PageOrder.CobR2L))
                    {
                        return Nin1PageOrder.CobD2U;
                    } // if
                } // else
            } // if

            return ElpSettingInfo.SelectedNin1PageOrder;
        } // Set2in1PageOrder

        // R03 Start
        private EditInfoContainer CreateEditInfoOfPhysicalPageWhenPaperFitChanged(PhysicalPage pp, int index)
        {
            // Refit container for one 1-in-1 sheet. The paper size stays, and the logical page
            // moves to the margin-and-gutter origin with the size from GetLogicalPageSize. The
            // image scale is set from its trim rectangle. index is 0-based and is passed on as
            // index + 1 for gutter parity.
            var lp = pp?.PageElementCollection?.Cast<LogicalPage>()?.First();
            var ii = lp?.ObjectCollection?.Cast<ImageInfo>()?.First();

            EditInfoContainer container = new EditInfoContainer();

            container.SrcPaperWidth = pp.OrgWidth;
            container.SrcPaperHeight = pp.OrgHeight;
            container.Index = index;

            if (lp != null)
            {
                container.SrcLogicalPageRect = GetLogicalPageAreaRect(lp);

                var logicalPageSize = GetLogicalPageSize(this.PageOrientation);
                var logicalPagePos = GetLogicalPagePosition(logicalPageSize, 0, index + 1, this.PageOrientation);

                container.DstLogicalPageRect = new Rect(logicalPagePos, logicalPageSize);
                container.DstPaperWidth = pp.OrgWidth;
                container.DstPaperHeight = pp.OrgHeight;
            }

            if (ii != null)
            {
                container.SrcPos = ii.Points[PointDefine.LEFT_TOP_INDEX];
                container.SrcClip = ii.Clip;
                container.SrcScale = ii.ScaleRate;
                container.SrcRotateAngle = ii.RotateAngle;
                container.SrcObjectWidth = ii.Width;
                container.SrcObjectHeight = ii.Height;

                container.DstRotateAngle = RotateAngleDefine.ConvertAngle(ii.RotateAngle);

                container.PostRect = GetDstTrimRect(ii);

                var width = container.PostRect.Width;
                var height = container.PostRect.Height;
                if (container.DstRotateAngle == -90
                    || container.DstRotateAngle == 90
                    || container.DstRotateAngle == -270
                    || container.DstRotateAngle == 270)
                {
                    width.Swap(ref height);
                }
                // Borderless uses the larger ratio, so the image covers the whole area; otherwise
                // the smaller ratio is used, so the image fits inside. Example: an area of 2280 x
                // 3408 and a trim of 1000 x 1000 give 2.28 and 3.408, so the scale is 3.408 when
                // borderless and 2.28 otherwise.
                var newScaleX = container.DstLogicalPageRect.Width / width;
                var newScaleY = container.DstLogicalPageRect.Height / height;
                if (this.IsBorderless)
                {
                    container.Scale = Math.Max(newScaleX, newScaleY);
                }
                else
                {
                    container.Scale = Math.Min(newScaleX, newScaleY);
                }
            }

            return container;
        } // CreateEditInfoOfPhysicalPageWhenPaperFitChanged
    } // PicDocCutSheetModel
} // Elp.OperationModels.CutSheet
