/*
 * Builds the view model for the dialog that saves the current layout and printer settings as a
 * favourite. Each Selected… property reads live state from MainModel when it is accessed: ELPInfo
 * for layout options, the print ticket for printer options. It turns that state into display text
 * and caches nothing. UpdateVisibiity proposes a default name numbered per mode before the dialog
 * shows. The OK command copies all of those strings, together with the print ticket XML and a new
 * ELPSettingInfo, into a FavoriteInfo. It appends that entry to the shared FavoriteCollection and
 * then writes the collection to storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elp;
using Elp.ALM;
using Elp.Config;
using Elp.Defines;
using Elp.Util;
using Elp.ContentsVisibilities.Interfaces;
using Elp.OperationModels.CutSheet;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Defines;

namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels
{
    public class FavoriteWindowViewModel : FavoriteContentsViewModelBase
    {
        public FavoriteWindowViewModel(MainModel mainModel) : base()
        {
            // The model is stored before any property is read, because every getter below
            // dereferences MainModel and would throw if it were still null.
            MainModel = mainModel;
            OkCommand = new DelegateCommand(ClickedOkButton);
        }

        #region プロパティ

        public override string SelectedPageBorderless
        {
            // Print-ticket-backed values come from GetSelectedElementString with a CPPTDefine
            // feature key, so they show whatever is currently selected in
            // MainModel.PrintSettingInfo.
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_BORDERLESS); }
        }

        public override string SelectedFrameBorder
        {
            // Layout-backed values index an ElpItemDictionary table with the enum stored in
            // ELPInfo; an index missing from the table would throw when the property is read.
            get { return ElpItemDictionary.COB_FRAMEBORDER[ELPInfo.SelectedFrameBorder]; }
        }

        public override string SelectedGutterEdge
        {
            get { return ElpItemDictionary.COB_GUTTEREDGE[ELPInfo.SelectedGutterEdge]; }
        }

        public override string SelectedDuplex
        {
            get { return ElpItemDictionary.COB_DUPLEX[ELPInfo.SelectedDuplex]; }
        }

        public override string PosterSplitRowCount
        {
            // Integer counts are formatted with no padding or separators, so a row count of 3
            // becomes "3".
            get { return string.Format("{0}", ELPInfo.PosterSplitRowCount); }
        }

        public override string PosterSplitColumnCount
        {
            get { return string.Format("{0}", ELPInfo.PosterSplitColumnCount); }
        }

        public override string SelectedGlueWidth
        {
            get
            {
                // For modes other than PosterCutSheetModel the numeric part stays empty, and the
                // property returns only the unit suffix.
                var sizeString = string.Empty;

                // The pixel value is converted into the unit chosen in the options dialog and
                // formatted for that unit, so the stored text matches what the user saw on screen.
                if (MainModel.ModeModel is PosterCutSheetModel)
                {
                    sizeString = SizeTextCreateUtil.ConvertViewStringFormatUnit(
                        SizeUnitConvertUtil.ConvertFromPixel(ELPInfo.PixelGlueWidth, MainModel.ConfigManagement.OptionInfo.ViewSizeUnit),
                        MainModel.ConfigManagement.OptionInfo.ViewSizeUnit);
                }

                // The number is followed directly by the unit suffix from SIZE_UNIT_DIC, keyed by
                // the same ViewSizeUnit used for the conversion.
                return string.Format("{0}{1}", sizeString, EasyLayoutPrint.ViewModels.Defines.SizeUnitDefines.SIZE_UNIT_DIC[MainModel.ConfigManagement.OptionInfo.ViewSizeUnit]);
            }
        }

        public override string SelectedGapQuantity
        {
            get
            {
                var sizeString = string.Empty;

                if (MainModel.ModeModel is PosterCutSheetModel)
                {
                    sizeString = SizeTextCreateUtil.ConvertViewStringFormatUnit(
                        SizeUnitConvertUtil.ConvertFromPixel(ELPInfo.PixelGapQuantity, MainModel.ConfigManagement.OptionInfo.ViewSizeUnit),
                        MainModel.ConfigManagement.OptionInfo.ViewSizeUnit);
                }

                return string.Format("{0}{1}", sizeString, EasyLayoutPrint.ViewModels.Defines.SizeUnitDefines.SIZE_UNIT_DIC[MainModel.ConfigManagement.OptionInfo.ViewSizeUnit]);
            }
        }

        public override string Gutter
        {
            get
            {
                var sizeString = string.Empty;

                // Unlike glue width and gap, the gutter is only filled in for PicDocCutSheetModel;
                // every other mode yields just the unit suffix.
                if (MainModel.ModeModel is PicDocCutSheetModel)
                {
                    sizeString = SizeTextCreateUtil.ConvertViewStringFormatUnit(
                        SizeUnitConvertUtil.ConvertFromPixel(ELPInfo.PixelGutter, MainModel.ConfigManagement.OptionInfo.ViewSizeUnit),
                        MainModel.ConfigManagement.OptionInfo.ViewSizeUnit);
                }

                return string.Format("{0}{1}", sizeString, EasyLayoutPrint.ViewModels.Defines.SizeUnitDefines.SIZE_UNIT_DIC[MainModel.ConfigManagement.OptionInfo.ViewSizeUnit]);
            }
        }

        public override string SelectedNin1Mode
        {
            get { return ElpItemDictionary.COB_NIN1MODE[ELPInfo.SelectedNin1Mode]; }
        }

        public override string SelectedNin1FrameBorder
        {
            get { return ElpItemDictionary.COB_NIN1FRAMEBORDER[ELPInfo.SelectedNin1FrameBorder]; }
        }

        public override string SelectedPageMediaType
        {
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_MEDIA_TYPE); }
        }

        public override string SelectedColorMode
        {
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_OUTPUT_COLOR); }
        }

        public override string SelectedQuality
        {
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_OUTPUT_QUALITY); }
        }

        public override string SelectedJobInputBin
        {
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.JOB_INPUT_BIN); }
        }

        public override string SelectedPrintGuide
        {
            get { return ElpItemDictionary.COB_PRINTGUIDE[ELPInfo.SelectedPrintGuide]; }
        }

        public override string SelectedNin1PageOrder
        {
            get
            {
                // In Simple Nin1 mode the label table depends on orientation: the 2in1P table when
                // the page orientation equals PAGE_ORIENTATION_OPTION_NAME_P, otherwise the 2in1L
                // table. Any other Nin1 mode uses the general COB_PAGEORDER table. In every case
                // SelectedNin1PageOrder is the index.
                return ELPInfo.SelectedNin1Mode == Nin1Mode.Simple
                    ? MainModel.ModeModel.PageOrientation == CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P ? ElpItemDictionary.COB_PAGEORDER2in1P[ELPInfo.SelectedNin1PageOrder].Label : ElpItemDictionary.COB_PAGEORDER2in1L[ELPInfo.SelectedNin1PageOrder].Label
                    : ElpItemDictionary.COB_PAGEORDER[ELPInfo.SelectedNin1PageOrder].Label;
            }
        }

        public override string SelectedPageSize
        {
            get
            {
                var prop = MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_MEDIA_SIZE);
                // The current media size display name is mapped back to its option name. If that
                // name is the custom media size option, the resource text TXBCustomSize replaces
                // the print ticket's string.
                if (CpptOperations.GetNameFromDispName(MainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, MainModel.ModeModel.curMediaSize) == CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)
                {
                    prop = Properties.Resources.TXBCustomSize;
                }
                return prop;
            }
        }

        public override string SelectedOrientation
        {
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_ORIENTATION); }
        }

        public override string SelectedCollate
        {
            get { return MainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.DOCUMENT_COLLATE); }
        }

        public override string SelectedCopyCount
        {
            get
            {
                // The copy count is read as an integer parameter from the print ticket and not
                // from the selected-element text used by the other properties.
                var count = CpptOperations.GetParameterValueInt(MainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS);
                return string.Format("{0}", count);
            }
        }

        public System.Windows.Input.ICommand OkCommand { get; private set; }

        public override string PrinterName
        {
            // The getter and setter use ConfigManagement.PrintSettingInfo.Queue, and the setter
            // writes the new name directly to that queue object.
            get { return MainModel.ConfigManagement.PrintSettingInfo.Queue.Name; }
            set { MainModel.ConfigManagement.PrintSettingInfo.Queue.Name = value; }
        }

        /// <summary>
        /// Shortcut to MainModel.PrintSettingInfo.ELPInfo, resolved on every access, so a replaced
        /// settings object is picked up automatically.
        /// </summary>
        protected ELPSettingInfo ELPInfo { get { return MainModel.PrintSettingInfo.ELPInfo; } }

        #endregion

        #region メソッド

        public override void UpdateVisibiity(IContentsVisibility currentModeType)
        {
            //現在のモード別ファボ名をつける
            FavoriteName = ConnectFavoriteIndex(ModeName);

            // The cursor is restored before the base class updates visibility, so any wait cursor
            // set earlier does not stay over the dialog.
            CursorChangeUtil.RestoreCursor();

            base.UpdateVisibiity(currentModeType);
        }

        /// <summary>
        /// ファボ名にモードに応じたインデックスをつける
        /// </summary>
        /// <param name="modename">モード名</param>
        /// <returns>ファボ名 + 数字</returns>
        private string ConnectFavoriteIndex(string modename)
        {
            // The ModeName property is followed by a two-digit count of existing favourites whose
            // EnumModeType equals the current mode, plus one. For example, with ModeName "Mode"
            // and two such favourites the result is "Mode03"; with none it is "Mode01".
            return string.Format("{0}{1:D2}", ModeName, MainModel.ConfigManagement.FavoriteCollection.Count(f => f.EnumModeType == MainModel.EnumModeType) + 1);
        }

        /// <summary>
        /// 「OK」ボタン押下時
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedOkButton(object sender)
        {
            // Each display property is evaluated once here, so the favourite keeps the text as it
            // stood when OK was pressed. ELPSettingInfo gets a new object built from the current
            // one instead of a reference to the live instance.
            var fav = new FavoriteInfo
            {
                EnumModeType = MainModel.EnumModeType,                                                          //現在のモードタイプ
                FavoriteSettingName = FavoriteName,                                                             //画面上に表示するファボ設定名
                ModeName = ModeName,                                                                            //モード名称
                PrinterName = PrinterName,
                PrinterModelName = MainModel.PrinterModelName,
                ELPSettingInfo = new ELPSettingInfo(ELPInfo),                                                   //ELP設定
                CpptXml = MainModel.PrintSettingInfo.CPPT.CurrentPrintTicketXml,                                //環境設定情報
                PageMediaType = SelectedPageMediaType,                                                          //用紙タイプ
                PageSize = SelectedPageSize,                                                                    //サイズ
                Orientation = SelectedOrientation,                                                              //配置方向
                PageBorderless = SelectedPageBorderless,                                                        //フチなし印刷
                PosterSplitRowCount = PosterSplitRowCount,                                                      //行数
                PosterSplitColumnCount = PosterSplitColumnCount,                                                //列数
                GlueWidth = SelectedGlueWidth,                                                                  //のり代
                GapQuantity = SelectedGapQuantity,                                                              //間隔幅
                Duplex = SelectedDuplex,                                                                        //両面印刷
                GutterEdge = SelectedGutterEdge,                                                                //とじ方向
                Gutter = Gutter,                                                                                //とじしろ
                FrameBorder = SelectedFrameBorder,                                                              //枠線
                Nin1Mode = SelectedNin1Mode,                                                                    //Nin1モード
                Nin1PageOrder = SelectedNin1PageOrder,                                                          //ページ順
                Nin1FrameBorder = SelectedNin1FrameBorder,                                                      //Nin1時の枠線
                ColorMode = SelectedColorMode,                                                                  //カラーモード
                Quality = SelectedQuality,                                                                      //品質
                JobInputBin = SelectedJobInputBin,                                                              //給紙口
                PrintGuide = SelectedPrintGuide,                                                                //プリントガイド印刷
                Collate = SelectedCollate,                                                                      //部単位で印刷
                CopyCount = SelectedCopyCount                                                                   //部数
            };

            // TryChangeCppt runs with the printer name before the entry enters the collection, so
            // the entry is adjusted for that printer before it is stored.
            fav.TryChangeCppt(this.PrinterName);

            // The entry is added before saving because SaveFavorite persists the collection. If
            // the save fails, the entry added here is removed from FavoriteCollection again.
            MainModel.ConfigManagement.FavoriteCollection.Add(fav);
            // The add_favorite event is sent once the entry has been added and before the save
            // runs, so it is sent whether or not the save succeeds.
            MainModel.OnAPSendEvent("add_favorite");
            try
            {
                // Writes the whole favourite collection to storage; FLPException is the only
                // failure caught here.
                MainModel.ConfigManagement.SaveFavorite();
            }
            catch (FLPException exception)
            {
                MainModel.ConfigManagement.FavoriteCollection.Remove(fav);
                // The error code is sent as an event and shown in an error dialog. The early
                // return then skips the ALM notification below.
                MainModel.OnAPSendEvent("error_message", "Error", exception.ErrorCode.ToString());
                ErrorUtil.ShowSTAErrorDialog(exception.ErrorCode, exception.Params);
                return;
            }

            // Reached only after a successful save.
            MainModel.OnAlmTargetExecuted(ALMManager.ALMTag.PUSH_FAVORITES);
        }

        #endregion
    }
}
