/*
 * Backs the print settings panel by reading and writing the print ticket held in
 * mainModel.PrintSettingInfo and its ELPInfo, rather than keeping its own copy of most settings.
 * Option lists come from the printer capabilities, and most list getters also raise a change for
 * the matching selected value, so the view reads the selection again after the list reloads. Each
 * change command writes the chosen option into the ticket, calls UpdatePrintList, waits for layout
 * and then sets IsPrintEditPageModify, which marks the operation manager unsaved. The page range
 * text is parsed by PrintPagesRange into one flag per physical page, and the flags are handed to
 * the poster model's segment selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Input;
using Elp;
using Elp.Config;
using Elp.ContentsVisibilities.Interfaces;
using Elp.Defines;
using Elp.OperationModels.CutSheet;
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.Utils.MessageDialog;

namespace EasyLayoutPrint.ViewModels.OperationAreaViewModels
{
    public class PrintSettingAreaViewModel : ViewModelBase
    {
        #region Defines
        /// <summary>
        /// Only sets the starting copy count; later values are checked against the printer-reported
        /// range from GetCopyCountRange, not against this constant.
        /// </summary>
        private const int CopyCountMinValue = 1;
        #endregion

        #region Fields

        /// <summary>コピー数</summary>
        private int copyCount = CopyCountMinValue;

        /// <summary>メインモデル</summary>
        private MainModel mainModel;

        /// <summary>メッセンジャー(ダイヤログ)</summary>
        private Messenger dialogMessenger = new Messenger();

        /// <summary>
        /// Set while OnPrintRangeTextCommand runs so that a nested call made during it returns at
        /// once; its finally block clears it.
        /// </summary>
        private bool isPrintRangeTextChanging = false;

        private DelegateCommand colorModeChangeCommand;

        private DelegateCommand qualityChangeCommand;

        private DelegateCommand inputBinChangeCommand;

        private DelegateCommand printGuideChangeCommand;

        private DelegateCommand favoriteRecordCommand;

        private DelegateCommand collateChangeCommand;

        private DelegateCommand printRangeTextCommand;

        private bool isPrintEditPageModify = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Only the favourite and page range commands are created here; the change commands are
        /// created lazily by their property getters. The page range command can run only while the
        /// range type is Some.
        /// </summary>
        public PrintSettingAreaViewModel(MainModel mainModel)
        {
            this.mainModel = mainModel;

            this.favoriteRecordCommand = new DelegateCommand(new Action<object>(this.ClickedFavoriteRecordBtn));
            this.printRangeTextCommand = new DelegateCommand(this.OnPrintRangeTextCommand, this.OnIsSelectPrintPageText);
        }
        #endregion

        #region Events

        /// <summary>
        /// お気に入りに登録ボタンが押された時に発生するイベント
        /// </summary>
        public event EventHandler OnFavoriteRecord;

        #endregion

        #region Properties

        /// <summary>メッセンジャー(ダイヤログ)取得</summary>
        /// <value>メッセンジャー(ダイヤログ)</value>
        public Messenger DialogMessenger
        {
            get { return this.dialogMessenger; }
        }
        /// <summary>用紙選択するかどうか取得</summary>
        /// <value>用紙選択するかどうか</value>
        public Visibility MediaVisibility { get; private set; }

        /// <summary>カラーを制御するボタンを表示するかどうか取得</summary>
        /// <value>カラーを制御するボタンを表示するかどうか</value>
        public Visibility ColorVisibility { get; private set; }

        /// <summary>印刷品質選択するかどうか取得</summary>
        /// <value>印刷品質選択するかどうか</value>
        public Visibility QualityVisibility { get; private set; }

        /// <summary>給紙選択するかどうか取得</summary>
        /// <value>給紙選択するかどうか</value>
        public Visibility PaperFeedVisibility { get; private set; }

        /// <summary>部単位で印刷するかを制御するボタンを表示するかどうか取得</summary>
        /// <value>部単位で印刷するかを制御するボタンを表示するかどうか</value>
        public Visibility CollateVisibility { get; private set; }

        /// <summary>ガイド印刷するかどうか取得</summary>
        /// <value>ガイド印刷するかどうか</value>
        public Visibility GuidePrintVisibility
        {
            get
            {
                // Guide printing is hidden when the current mode has no visibility entry or when
                // the mode model uses a gap quantity; otherwise the mode's own setting decides.
                if (this.mainModel.ModeTypeVisibilities.TryGetValue(this.mainModel.EnumModeType
                                                            , out IContentsVisibility currentModeType))
                {
                    return (this.mainModel.ModeModel.UseGapQuantity == true) ?
                                    Visibility.Collapsed :
                                    currentModeType.GetGuidePrintVisibility();
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>コピー数入力欄に制御するかどうか取得</summary>
        /// <value>コピー数入力欄に制御するかどうか</value>
        public Visibility CopyCountVisibility { get; private set; }

        /// <summary>ページ印刷範囲入力欄に制御するかどうか取得</summary>
        /// <value>ページ印刷範囲入力欄に制御するかどうか</value>
        public Visibility PrintRangeVisibility { get; private set; }

        /// <summary>印刷情報を制御するかどうか取得</summary>
        /// <value>印刷情報を制御するかどうか</value>
        public Visibility PrintingInfoVisibility { get; private set; }

        /// <summary>
        /// Setting true also clears OperationMgr.IsSaved, so any change made through this panel
        /// flags the document as unsaved; setting false resets only this flag and leaves IsSaved as
        /// it is.
        /// </summary>
        public bool IsPrintEditPageModify
        {
            get
            {
                return this.isPrintEditPageModify;
            }
            set
            {
                if (value == true)
                {
                    this.mainModel.ModeModel.OperationMgr.IsSaved = false;
                }
                this.isPrintEditPageModify = value;
            }
        }

        #region 選択中の印刷設定

        /// <summary>選択中の用紙種類</summary>
        /// <value>選択中の用紙種類</value>
        public string SelectedPageMediaType
        {
            get
            {
                return this.mainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_MEDIA_TYPE);
            }
        }

        /// <summary>選択中のカラーモード</summary>
        /// <value>選択中のカラーモード</value>
        public string SelectedColorMode
        {
            get
            {
                return this.mainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_OUTPUT_COLOR);
            }
        }

        /// <summary>選択中の印刷品質</summary>
        /// <value>選択中の印刷品質</value>
        public string SelectedQuality
        {
            get
            {
                // 品質モードのカスタムの場合
                if (CpptOperations.GetCurrentName(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY).Contains(CPPTDefine.QUALITY_USER_SETTING))
                {
                    // When the ticket's current quality name contains the user-setting marker, the
                    // getter re-selects an option using the value from GetIsQualityMode. It passes
                    // that value as the fourth argument, where the change handlers pass a display
                    // name as the third, so reading this property can change the ticket.
                    // QualityDic leaves the user-setting entries out of its list.
                    string quality = CpptOperations.GetIsQualityMode(this.mainModel.PrintSettingInfo.CPPT);
                    CpptOperations.SetElementSelectOption(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY, null, quality, true);
                }

                return this.mainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.PAGE_OUTPUT_QUALITY);
            }
        }

        /// <summary>選択中の給紙</summary>
        /// <value>選択中の給紙</value>
        public string SelectedJobInputBin
        {
            get
            {
                return this.mainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.JOB_INPUT_BIN);
            }
        }

        /// <summary>選択中の部単位で印刷</summary>
        /// <value>選択中の部単位で印刷</value>
        public string SelectedCollate
        {
            get
            {
                return this.mainModel.PrintSettingInfo.GetSelectedElementString(CPPTDefine.DOCUMENT_COLLATE);
            }
        }

        /// <summary>選択中のガイド印刷</summary>
        /// <value>選択中のガイド印刷</value>
        public PrintGuide SelectedPrintGuide
        {
            get
            {
                // The guide choice is kept in ELPInfo; this setter writes nothing to the print
                // ticket.
                return this.ELPInfo.SelectedPrintGuide;
            }
            set
            {
                this.ELPInfo.SelectedPrintGuide = value;
                this.NotifyPropertyChanged("SelectedPrintGuide");
            }
        }

        #endregion

        /// <summary>印刷対象</summary>
        /// <value>印刷対象</value>
        public PrintRangeTypes PrintRangeByPrt
        {
            get
            {
                return this.ELPInfo.PrintRange;
            }
            set
            {
                // Segments are recomputed only when the range type actually changes, but the edit
                // is flagged as modified even when the same value is set again.
                if (this.ELPInfo.PrintRange != value)
                {
                    // Both branches use ModeModel as a PosterCutSheetModel, so this setter expects
                    // the poster mode model.
                    using (new WaitCursor())
                    {
                        // ポスター印刷の場合
                        if (value == PrintRangeTypes.All)
                        {
                            (this.mainModel.ModeModel as PosterCutSheetModel).SelectAllSegment();
                        }
                        else
                        {
                            // Any type other than All reparses the stored PrintRangeText over
                            // pages 1 to PhysicalPageCount, giving one flag per page, and selects
                            // those segments when the text is valid.
                            bool[] selectedSegment = this.PrintPagesRange(this.PrintRangeText, 1, this.mainModel.ModeModel.PhysicalPageCount);
                            if (selectedSegment != null)
                            {
                                (this.mainModel.ModeModel as PosterCutSheetModel).SelectSegment(selectedSegment);
                            }
                        }

                        // The range type is stored only after the segments are selected; the
                        // change is then raised and layout is awaited while the wait cursor is
                        // still shown.
                        this.ELPInfo.PrintRange = value;

                        this.NotifyPropertyChanged("PrintRangeByPrt");
                        WindowUtility.WaitForUpdateLayout();
                    }
                }
                this.IsPrintEditPageModify = true;

            }
        }

        /// <summary>印刷範囲テキスト</summary>
        /// <value>印刷範囲テキスト</value>
        public string PrintRangeText
        {
            get
            {
                return this.ELPInfo.PrintRangeText;
            }
            set
            {
                // Stores the text as given, without parsing it or updating segments;
                // OnPrintRangeTextCommand is what validates the text and applies it.
                this.ELPInfo.PrintRangeText = value;
            }
        }

        /// <summary>印刷情報</summary>
        /// <value>印刷情報</value>
        public string PrintingInfo
        {
            get
            {
                string printsheetString = (this.ELPInfo.SelectedDuplex == Duplex.SingleSide) ? Resources.TXBPrintInfoSigle : Resources.TXBPrintInfoDuplex;
                // For single-sided output the sheet count is pages times copies; for any other
                // duplex setting it is half the pages rounded up, times copies. For example, 5
                // pages and 2 copies give 10 sheets single-sided, or (5 / 2 + 5 % 2) × 2 = (2 + 1)
                // × 2 = 6 otherwise.
                string paperString = string.Format(Resources.TXBPrintInfoPaperNum, (this.ELPInfo.SelectedDuplex == Duplex.SingleSide) ? (this.mainModel.ModeModel.TotalPrintPageCount * this.CopyCount).ToString() : (((this.mainModel.ModeModel.TotalPrintPageCount / 2) + this.mainModel.ModeModel.TotalPrintPageCount % 2) * this.CopyCount).ToString());
                return printsheetString + "\n" + paperString;
            }
        }

        /// <summary>印刷設定の印刷関連設定を取得</summary>
        /// <value>印刷設定の印刷関連設定</value>
        public ELPSettingInfo ELPInfo
        {
            get { return this.mainModel.PrintSettingInfo.ELPInfo; }
        }

        /// <summary>印刷機から取得した用紙種類の辞書</summary>
        /// <value>印刷機から取得した用紙種類の辞書</value>
        public List<string> PageMediaTypeDic
        {
            // Media types come straight from the printer capabilities; unlike the colour,
            // collation and input bin lists, reading this raises no change for its selected value.
            get { return this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(CPPTDefine.PAGE_MEDIA_TYPE); }
        }

        /// <summary>印刷機から取得したカラーモードの辞書</summary>
        /// <value>印刷機から取得したカラーモードの辞書</value>
        public List<string> ColorModeDic
        {
            get
            {
                // Reading the list also raises a change for SelectedColorMode, so after
                // UpdatePrintList reloads the items the bound selection is read again against the
                // new list. CollateDic and JobInputBinDic do the same for their own selections.
                var dic = this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(CPPTDefine.PAGE_OUTPUT_COLOR);
                this.NotifyPropertyChanged("SelectedColorMode");
                return dic;
            }
        }

        /// <summary>印刷機から取得した印刷品質の辞書</summary>
        /// <value>印刷機から取得した印刷品質の辞書</value>
        public List<string> QualityDic
        {
            get
            {
                // Each display name is mapped back to its internal name, and options whose name
                // contains the user-setting marker are dropped. Reading this raises no selection
                // change; UpdatePrintList raises SelectedQuality itself right after it.
                return this.mainModel.PrintSettingInfo
                                     .GetCapabilitiesCollectionString(CPPTDefine.PAGE_OUTPUT_QUALITY)
                                     .Where(dispname => !CpptOperations.GetNameFromDispName(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY, dispname).Contains(CPPTDefine.QUALITY_USER_SETTING))
                                     .ToList();
            }
        }

        /// <summary>印刷機から取得した部単位で印刷の辞書</summary>
        /// <value>印刷機から取得した部単位で印刷の辞書</value>
        public List<string> CollateDic
        {
            get
            {
                var dic = this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(CPPTDefine.DOCUMENT_COLLATE).ToList();
                this.NotifyPropertyChanged("SelectedCollate");
                return dic;
            }
        }

        /// <summary>印刷機から取得した給紙の辞書</summary>
        /// <value>印刷機から取得した給紙の辞書</value>
        public List<string> JobInputBinDic
        {
            get
            {
                var dic = this.mainModel.PrintSettingInfo.GetCapabilitiesCollectionString(CPPTDefine.JOB_INPUT_BIN);
                this.NotifyPropertyChanged("SelectedJobInputBin");
                return dic;
            }
        }

        /// <summary>印刷.cobからガイド印刷のボタン情報を取得</summary>
        /// <value>印刷.cobからガイド印刷のボタン情報</value>
        public Dictionary<PrintGuide, string> CobPrintGuide
        {
            get { return ElpItemDictionary.COB_PRINTGUIDE; }
        }

        /// <summary>ガイド印刷のボタンを制御するかどうか取得</summary>
        /// <value>ガイド印刷のボタンを制御するかどうか</value>
        public bool IsPrintGuideControlEnabled
        {
            get
            {
                // The guide buttons are enabled only for the Normal glue setting.
                return (this.ELPInfo.SelectedGlue == Elp.Defines.Glue.Normal) ? true : false;
            }
        }

        /// <summary>コピー数</summary>
        /// <value>コピー数</value>
        public int CopyCount
        {
            get
            {
                return this.copyCount;
            }
            set
            {
                // Values outside the printer's minimum and maximum are ignored and raise no
                // notification. An accepted value also refreshes PrintingInfo, because the sheet
                // count depends on it.
                if (this.CopyCountRange.IsInRange(value))
                {
                    this.copyCount = value;
                    this.NotifyPropertyChanged("CopyCount");
                    this.NotifyPropertyChanged("PrintingInfo");
                    this.IsPrintEditPageModify = true;
                }
            }
        }

        /// <summary>コピー数の有効範囲</summary>
        /// <value>コピー数の有効範囲</value>
        public EffectiveRange<int> CopyCountRange
        {
            // Built anew from the ticket's copies parameter on every read, so the range follows
            // the current printer without any caching.
            get { return this.GetCopyCountRange(); }
        }

        /// <summary>色を切り替えるコマンド取得</summary>
        /// <value>色を切り替えるコマンド</value>
        public ICommand ColorModeChangeCommand
        {
            get
            {
                // Created on the first read and reused afterwards; the other change commands
                // follow the same pattern.
                if (this.colorModeChangeCommand == null)
                {
                    this.colorModeChangeCommand = new DelegateCommand(this.OnColorModeChanged);
                }
                return this.colorModeChangeCommand;
            }
        }

        /// <summary>印刷品質を切り替えるコマンド取得</summary>
        /// <value>印刷品質を切り替えるコマンド</value>
        public ICommand QualityChangeCommand
        {
            get
            {
                if (this.qualityChangeCommand == null)
                {
                    this.qualityChangeCommand = new DelegateCommand(this.OnQualityChanged);
                }
                return this.qualityChangeCommand;
            }
        }

        /// <summary>給紙を切り替えるコマンド取得</summary>
        /// <value>給紙を切り替えるコマンド</value>
        public ICommand InputBinChangeCommand
        {
            get
            {
                if (this.inputBinChangeCommand == null)
                {
                    this.inputBinChangeCommand = new DelegateCommand(this.OnInputBinChanged);
                }
                return this.inputBinChangeCommand;
            }
        }

        /// <summary>ガイド印刷を切り替えるコマンド取得</summary>
        /// <value>ガイド印刷を切り替えるコマンド</value>
        public ICommand PrintGuideChangeCommand
        {
            get
            {
                if (this.printGuideChangeCommand == null)
                {
                    this.printGuideChangeCommand = new DelegateCommand(this.OnPrintGuideChanged);
                }
                return this.printGuideChangeCommand;
            }
        }

        /// <summary>部単位で印刷を切り替えるコマンド取得</summary>
        /// <value>部単位で印刷を切り替えるコマンド</value>
        public ICommand CollateChangeCommand
        {
            get
            {
                if (this.collateChangeCommand == null)
                {
                    this.collateChangeCommand = new DelegateCommand(this.OnCollateChanged);
                }
                return this.collateChangeCommand;
            }
        }

        /// <summary>印刷範囲テキストを変更するコマンド取得</summary>
        /// <value>印刷範囲テキストを変更するコマンド</value>
        public ICommand PrintRangeTextCommand
        {
            get { return this.printRangeTextCommand; }
        }

        /// <summary>お気に入りの登録ボタンを押したコマンド取得</summary>
        /// <value>お気に入りの登録ボタンを押したコマンド</value>
        public ICommand FavoriteRecordCommand
        {
            get { return this.favoriteRecordCommand; }
        }

        #endregion

        #region Methods

        /// <summary>選択中の印刷設定内容取得</summary>
        /// <returns>選択中の印刷設定</returns>
        public IEnumerable<string> CreateCurrentSettings()
        {
            // Each entry is a resource label followed by the current value; collation and the page
            // range are not part of this summary.
            var createCurrentSettings = new List<string>();
            createCurrentSettings.Add(Resources.STFMedia + this.SelectedPageMediaType);
            createCurrentSettings.Add(Resources.STFColor + this.SelectedColorMode);
            createCurrentSettings.Add(Resources.STFQuality + this.SelectedQuality);
            createCurrentSettings.Add(Resources.STFPaperFeed + this.SelectedJobInputBin);
            createCurrentSettings.Add(Resources.STFPrintGuide + this.SelectedPrintGuide);
            createCurrentSettings.Add(Resources.STFCopies + this.CopyCount);

            return createCurrentSettings;
        }

        /// <summary>編集操作エリアが制御するViewModelを切り替え</summary>
        /// <param name="currentModeType">モードタイプの表示を制御する情報が入っているインターフェース</param>
        public void UpdatePrintSettingItemsVisibility(IContentsVisibility currentModeType)
        {
            // A null mode leaves every visibility unchanged. Each of the first five controls is
            // shown only when the ticket has its feature or parameter, and then the mode decides;
            // the print range and printing info depend on the mode alone. These setters raise no
            // change notification, so bindings see the new values only when they read them again.
            if (currentModeType != null)
            {
                this.MediaVisibility = (CpptOperations.IsExistFeature(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_MEDIA_TYPE)) ?
                                            currentModeType.GetMediaVisibility() :
                                            Visibility.Collapsed;
                this.ColorVisibility = (CpptOperations.IsExistFeature(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_COLOR)) ?
                                            currentModeType.GetColorVisibility() :
                                            Visibility.Collapsed;
                this.QualityVisibility = (CpptOperations.IsExistFeature(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY)) ?
                                            currentModeType.GetQualityVisibility() :
                                            Visibility.Collapsed;
                this.PaperFeedVisibility = (CpptOperations.IsExistFeature(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_INPUT_BIN)) ?
                                            currentModeType.GetPaperFeedVisibility() :
                                            Visibility.Collapsed;
                this.CopyCountVisibility = (CpptOperations.IsExistParameter(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS)) ?
                                            currentModeType.GetCopyCountVisibility() :
                                            Visibility.Collapsed;
                this.PrintRangeVisibility = currentModeType.GetPrintRangeVisibility();
                this.PrintingInfoVisibility = currentModeType.GetPrintingInfoVisibility();
            }
        }

        /// <summary>すべての印刷プロパティを再取得してNotifyPropertyChanged</summary>
        public void UpdatePrintList()
        {
            // Raising the list names makes the bound views read them again, and the colour,
            // collation and input bin getters then raise their selected-value changes.
            // SelectedQuality is raised here directly because QualityDic does not raise it.
            this.NotifyPropertyChanged("PageMediaTypeDic");
            this.NotifyPropertyChanged("ColorModeDic");
            this.NotifyPropertyChanged("QualityDic");
            this.NotifyPropertyChanged("SelectedQuality");
            this.NotifyPropertyChanged("JobInputBinDic");
            this.NotifyPropertyChanged("CollateDic");
        }

        #endregion

        #region Handlers

        /// <summary>カラーモードを切り替え時に実行する処理</summary>
        /// <param name="param">設定する値</param>
        private void OnColorModeChanged(object param)
        {
            if (param is string)
            {
                using (new WaitCursor())
                {
                    string dispNameColor = param as string;

                    // Choosing the option that is already current returns at once and leaves the
                    // ticket, the lists and the modified flag untouched; returning still disposes
                    // the wait cursor.
                    if (CpptOperations.GetCurrentDispName(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_COLOR).Equals(dispNameColor))
                    {
                        return;
                    }

                    // 印刷機に設定
                    CpptOperations.SetElementSelectOption(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_COLOR, dispNameColor, null, true);

                    // The internal name is read back after the write. Only an exact match with the
                    // colour option name gives Color; every other option is recorded as
                    // Monochrome.
                    if (CpptOperations.GetCurrentName(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_COLOR).Equals(CPPTDefine.PAGE_COLORMODE_OPTION_NAME_COLOR))
                    {
                        this.mainModel.PrintSettingInfo.ColorMode = OutputColor.Color;
                    }
                    else
                    {
                        this.mainModel.PrintSettingInfo.ColorMode = OutputColor.Monochrome;
                    }

                    // モデル情報を更新
                    this.UpdatePrintList();

                    // 印刷機に書き込こまれるのを待つ
                    WindowUtility.WaitForUpdateLayout();
                    this.IsPrintEditPageModify = true;
                }
            }
        }

        /// <summary>部単位で印刷を切り替え時に実行する処理</summary>
        /// <param name="param">設定する値</param>
        private void OnCollateChanged(object param)
        {
            if (param is string)
            {
                using (new WaitCursor())
                {
                    // Unlike the colour and quality handlers, this one does not compare with the
                    // current option, so picking the same entry still rewrites the ticket and
                    // flags the edit as modified.
                    string dispNameCollate = param as string;

                    // 印刷機に設定
                    CpptOperations.SetElementSelectOption(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.DOCUMENT_COLLATE, dispNameCollate, null, true);

                    // モデル情報を更新
                    this.UpdatePrintList();

                    // 印刷機に書き込こまれるのを待つ
                    WindowUtility.WaitForUpdateLayout();
                    this.IsPrintEditPageModify = true;
                }
            }
        }

        /// <summary>印刷品質を切り替え時に実行する処理</summary>
        /// <param name="param">設定する値</param>
        private void OnQualityChanged(object param)
        {
            if (param is string)
            {
                using (new WaitCursor())
                {
                    string dispNameQuality = param as string;

                    // Returns early in the same way as the colour handler when the display name is
                    // already current.
                    if (CpptOperations.GetCurrentDispName(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY).Equals(dispNameQuality))
                    {
                        return;
                    }

                    // 印刷機に設定
                    CpptOperations.SetElementSelectOption(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY, dispNameQuality, null, true);

                    // モデル情報を更新
                    this.UpdatePrintList();

                    // 印刷機に書き込こまれるのを待つ
                    WindowUtility.WaitForUpdateLayout();
                    this.IsPrintEditPageModify = true;
                }
            }
        }

        /// <summary>給紙を切り替え時に実行する処理</summary>
        /// <param name="param">設定する値</param>
        private void OnInputBinChanged(object param)
        {
            if (param is string)
            {
                using (new WaitCursor())
                {
                    // As with collation, the option is written even when it is already selected.
                    string inputBin = param as string;

                    // 印刷機に設定
                    CpptOperations.SetElementSelectOption(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_INPUT_BIN, inputBin, null, true);

                    // モデル情報を更新
                    this.UpdatePrintList();

                    // 印刷機に書き込こまれるのを待つ
                    WindowUtility.WaitForUpdateLayout();
                    this.IsPrintEditPageModify = true;
                }
            }
        }

        /// <summary>ガイド印刷を切り替え時に実行する処理</summary>
        /// <param name="param">設定する値</param>
        private void OnPrintGuideChanged(object param)
        {
            // The parameter must be one of the key-value pairs from CobPrintGuide; only its key is
            // used, and parameters of any other type are ignored.
            if (param is KeyValuePair<PrintGuide, string>)
            {
                using (new WaitCursor())
                {
                    // パラメータにPrintGuideを持つKeyValuePairが渡されている
                    KeyValuePair<PrintGuide, string> keyValue = (KeyValuePair<PrintGuide, string>)param;

                    // Going through the property raises the SelectedPrintGuide change before the
                    // layout wait.
                    this.SelectedPrintGuide = keyValue.Key;

                    // 印刷機に書き込こまれるのを待つ
                    WindowUtility.WaitForUpdateLayout();
                    this.IsPrintEditPageModify = true;
                }
            }
        }

        /// <summary>お気に入りに登録ボタンを押した時に実行する処理</summary>
        /// <param name="sender">設定する値</param>
        private void ClickedFavoriteRecordBtn(object sender)
        {
            // The command parameter is passed on as the sender with null event arguments; nothing
            // happens when no handler is attached.
            this.OnFavoriteRecord?.Invoke(sender, null);
        }

        /// <summary>コピー数の有効範囲取得</summary>
        /// <returns>コピー数の有効範囲</returns>
        private EffectiveRange<int> GetCopyCountRange()
        {
            // Both bounds are read from the ticket's copies parameter on each call, and the
            // CopyCount setter uses the resulting EffectiveRange to test new values.
            var minCopy = CpptOperations.GetPropertyValue(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS, CPPTDefine.PROP_MIN_VALUE);
            var maxCopy = CpptOperations.GetPropertyValue(this.mainModel.PrintSettingInfo.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS, CPPTDefine.PROP_MAX_VALUE);

            return new EffectiveRange<int>(minCopy, maxCopy);
        }

        /// <summary>印刷範囲テキストの有効化可否</summary>
        private bool OnIsSelectPrintPageText(object parameter)
        {
            return (this.PrintRangeByPrt == PrintRangeTypes.Some);
        }

        /// <summary>印刷範囲テキストの情報を反映</summary>
        private void OnPrintRangeTextCommand(object parameter)
        {
            // A null parameter, or a nested call made while one is already running, is ignored.
            if (parameter == null || this.isPrintRangeTextChanging)
            {
                return;
            }

            try
            {
                // The flag is set inside the try, so the finally block always clears it, even if
                // parsing or segment selection throws.
                this.isPrintRangeTextChanging = true;

                // Text sent while the range type is not Some is dropped without any message.
                if (this.PrintRangeByPrt == PrintRangeTypes.Some)
                {
                    bool[] selectedSegment = this.PrintPagesRange(parameter as string, 1, this.mainModel.ModeModel.PhysicalPageCount);
                    if (selectedSegment == null)
                    {
                        // Invalid text shows a message dialog; the callback passed with it sends
                        // an error_message event to the main model with the strings Warning and
                        // 98.
                        this.DialogMessenger.Raise(new DialogMessage(Resources.WTLTitleName, DialogType.Message, Resources.MEBInvalidPrintRange, IconType.None), (m) =>
                        {
                            this.mainModel.OnAPSendEvent("error_message",
                                                  new string[] { "Warning", 98.ToString() });
                        });
                        // The stored PrintRangeText was not changed, so raising it makes the view
                        // show the last accepted text again.
                        this.NotifyPropertyChanged("PrintRangeText");
                        return;
                    }

                    using (new WaitCursor())
                    {
                        // ポスター印刷の場合
                        if (!(this.mainModel.ModeModel as PosterCutSheetModel).GetSelectSegment().SequenceEqual(selectedSegment))
                        {
                            (this.mainModel.ModeModel as PosterCutSheetModel).SelectSegment(selectedSegment);

                            // The text is stored only when it selects a different set of segments
                            // from the current one. Text that parses to the same pages leaves the
                            // stored string as it was, though the edit is still flagged as
                            // modified.
                            this.PrintRangeText = parameter as string;

                            this.NotifyPropertyChanged("PrintRangeText");
                        }
                        // 印刷機に書き込こまれるのを待つ
                        WindowUtility.WaitForUpdateLayout();
                        this.IsPrintEditPageModify = true;
                    }
                }
            }
            finally
            {
                // Runs on every exit path, including the early return for invalid text.
                this.isPrintRangeTextChanging = false; 
            }
        }

        /// <summary>
        /// Inclusive page bounds of one comma-separated entry; a single page has equal start and
        /// end.
        /// </summary>
        private class PrintPageRange
        {
            public int iStart;

            public int iEnd;

            public PrintPageRange(int s, int e)
            {
                this.iStart = s;
                this.iEnd = e;
            }
        }

        /// <summary>指定範囲のPrint</summary>
        /// <remarks>カンマ区切りで</remarks>
        /// <param name="printPagesSetting">印刷範囲の文字列</param>
        /// <param name="iMin">range最小値</param>
        /// <param name="iMax">range最大値</param>
        /// <returns>印刷範囲のリスト、 印刷範囲が不正の場合はnull</returns>
        private bool[] PrintPagesRange(string printPagesSetting, int iMin, int iMax)
        {
            List<PrintPageRange> printPageRange = new List<PrintPageRange>();
            // A page span whose minimum is above its maximum, or an empty string, gives null.
            if (iMin > iMax)
            {
                return null;
            }

            if (printPagesSetting.Count() == 0)
            {
                return null;
            }

            // The text is split on commas and then each part on hyphens: one piece is a single
            // page, two pieces are a range, and three or more make the whole text invalid. Because
            // the hyphen is a separator, negative numbers cannot appear.
            var splittingPagePoint = printPagesSetting.Split(",".ToCharArray());
            foreach (var splitingPoint in splittingPagePoint)
            {
                var piecePart = splitingPoint.Split("-".ToCharArray());
                if (piecePart.Count() == 1)
                {
                    int value;
                    // A single page must parse as an integer from iMin to iMax. int.TryParse
                    // accepts surrounding spaces, so ' 4' is valid, while the empty piece that
                    // '1,,2' produces fails and rejects the text.
                    if (int.TryParse(piecePart[0], out value) && (iMin <= value && value <= iMax))
                    {
                        printPageRange.Add(new PrintPageRange(value, value));
                    }
                    else
                    {
                        // Any bad entry rejects the whole text; no partial result is returned.
                        return null;
                    }
                }
                else if (piecePart.Count() == 2)
                {
                    piecePart[0] = piecePart[0].Trim();
                    piecePart[1] = piecePart[1].Trim();

                    // An empty side takes the nearest bound, so with pages 1 to 10, '-3' means
                    // 1-3, '7-' means 7-10 and '-' alone means 1-10.
                    if (piecePart[0].Count() == 0)
                    {
                        piecePart[0] = iMin.ToString();
                    }
                    if (piecePart[1].Count() == 0)
                    {
                        piecePart[1] = iMax.ToString();
                    }

                    int start, end;
                    // Both ends must lie in range and start must be strictly below end, so '3-3'
                    // is rejected; a single page has to be written as '3'.
                    if (int.TryParse(piecePart[0], out start) && int.TryParse(piecePart[1], out end) && (iMin <= start && start <= iMax) && (iMin <= end && end <= iMax) && (start < end))
                    {
                        printPageRange.Add(new PrintPageRange(start, end));
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            if (printPageRange.Count() == 0)
            {
                return null;
            }

            for (int i = 0; i < printPageRange.Count(); i++)
            {
                var printPageRange_a = printPageRange[i];
                // Each entry is compared with every later one. Because start never exceeds end,
                // the test amounts to this.start ≤ other.end and this.end ≥ other.start, so any
                // shared page, even one where ranges only touch, rejects the text. For example,
                // '1-3,3' and '2,2' both give null, while '1-2,3-4' is accepted.
                if (printPageRange.Skip(i + 1).Any(a => ((printPageRange_a.iStart <= a.iStart || printPageRange_a.iStart <= a.iEnd) && (printPageRange_a.iEnd >= a.iStart || printPageRange_a.iEnd >= a.iEnd))))
                {
                    return null;
                }
            }

            // The result holds one flag per page at index page minus iMin; with iMin 1, iMax 6 and
            // '1-2,5' it is true, true, false, false, true, false.
            bool[] printPages = new bool[iMax - iMin + 1];
            for (int i = iMin; i <= iMax; i++)
            {
                printPages[i - iMin] = printPageRange
                                        .Any(a => a.iStart <= i && !(i > a.iEnd));
            }
            return printPages;
        }

        #endregion
    }
}
