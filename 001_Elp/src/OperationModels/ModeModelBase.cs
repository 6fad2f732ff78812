/*
 * Keeps the page tree, the selection and the print-ticket-backed settings that every editing mode
 * shares, and turns setting changes into undoable commands. Pages are reached through PageInfo,
 * whose print pages are flattened on every access into fresh physical page, logical page and image
 * collections, so those views are copies rebuilt on each call. Changes to paper size, media type,
 * orientation, binding edge, duplex and borderless are built as CompositeCommands whose ticket
 * part comes from SetCpptChangeCommand, which applies the requested option to CPPT while taking a
 * snapshot of every listed ticket element before and after. Each command is then handed to
 * OperationMgr.Do, and a named property-changed notification tells the view to refresh. Subclasses
 * override the editing verbs, which throw NotImplementedException here, and the abstract
 * navigation hooks.
 */
using Canon.IJ.PrinterExtensionLibrary;
using Elp.ALM;
using static Elp.ALM.ALMManager;
using Elp.Command;
using Elp.Command.EditImageCommands;
using Elp.Command.Scaling;
using ImageMove = Elp.Command.ImageMove;
using Elp.Common;
using Elp.Config;
using Elp.Config.ELEFile;
using Elp.Config.IO;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using static Elp.Util.DatFileReadUtil;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Media;

namespace Elp.OperationModels
{
    //
    // 概要:
    //     モードに共通する機能を持つクラス
    public abstract class ModeModelBase : BindableBase
    {
        /// <summary>表示サイズ係数</summary>
        private const double VIEW_SIZE_COEF = 1.0;

        /// <summary>プリント設定ファイル読み込みオブジェクト</summary>
        private DatFileReader datFileReader;

        /// <summary>なぞりUNDOREDOの連続実行を防ぐフラグ
        /// 画面UNDOボタン押下、なぞりで描かれたオブジェクトが実際の表示に反映されていない場合を考慮</summary>
        private bool isUndoRedo;

        /// <summary>オブジェクト領域のレジストレーションマークから外側をクリッピングしているが、編集画面を表示していない場合は
        /// プロパティの初期化が実施されない場合があるので事前にフラグへ設定しておき初回遷移時のみ作成した値を使用する</summary>
        private bool isTrimmingMode;

        /// <summary>
        /// Backing field for IsResizeProcessing, whose setter raises a notification on every
        /// assignment, even when the value does not change.
        /// </summary>
        private bool isResizeProcessing;

        /// <summary>
        /// Backing field for IsDragProcessing; it follows the same pattern as the resize flag and
        /// notifies on every assignment.
        /// </summary>
        private bool isDragProcessing;

        /// <summary>Clip Collection</summary>
        private List<ImageInfo> clipInfoList;

        /// <summary>Clip</summary>
        private PhysicalPage clipInfo;

        /// <summary>page margin</summary>
        private Thickness printerMargin;

        /// <summary>是否縁なしON</summary>
        private bool isBorderless;

        /// <summary>Borderless area size</summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "CS00010")]
        private Size? borderlessArea;

        /// <summary>ページ回りの編集が行われたかのフラグ(UNDO実行時は初期化しない、残りは初期化)</summary>
        private bool isEditModify;

        /// <summary>自動配置実行済みであるかの情報を保持するフラグ</summary>
        public bool IsAutoArrangeExec;

        /// <summary>レイアウトモードのメモリ情報ボタンを表示するかの設定</summary>
        public bool IsShowAddJobMessage { get; private set; } = true;

        /// <summary>
        /// Starts true and is never changed by this class, so its value is whatever callers assign.
        /// </summary>
        public bool IsDuplexEnabled { get; set; } = true;

        /// <summary>
        /// Starts true and is never changed by this class, like IsDuplexEnabled above.
        /// </summary>
        public bool IsBorderlessEnabled { get; set; } = true;

        public string ProjectFilePath { get; set; }

        /// <summary>PrintPage Obserbable Collection</summary>
        public ObservableCollection<PrintPage> PrintPageCollection { get { return PageInfo?.PrintPageCollection; } }

        /// <summary>
        /// プレビューに表示する印刷するページの枚数
        /// </summary>
        public virtual int TotalPrintPageCount { get { return PhysicalPageCount; } }

        /// <summary>Selected PhysicalPage</summary>
        public ObservableCollection<PhysicalPage> SelectedPhysicalPageCollection { get { return PageInfo.SelectedPhysicalPageCollection; } }

        /// <summary>Selected LogicalPage</summary>
        public ObservableCollection<LogicalPage> SelectedLogicalPageCollection { get { return PageInfo.SelectedLogicalPageCollection; } }

        /// <summary>Selected ImageInfo</summary>
        public ObservableCollection<ImageInfo> SelectedImageInfoCollection { get { return PageInfo.SelectedImageInfoCollection; } }

        /// <summary>PhysicalPage Obserbable Collection</summary>
        public ObservableCollection<PhysicalPage> PhysicalPageCollection { get { return GetPhysicalPageCollection(); } }

        /// <summary>
        /// Each read rebuilds the whole physical page list through GetPhysicalPageCollection, so
        /// cache the count rather than reading it inside a loop. While PageInfo is unset the
        /// rebuilt list is empty and the count is 0.
        /// </summary>
        public int PhysicalPageCount { get { return PhysicalPageCollection.Count; } }

        /// <summary>LogicalPage Obserbable Collection</summary>
        public ObservableCollection<LogicalPage> LogicalPageCollection { get { return GetLogicalPageCollection(); } }

        /// <summary>ImageInfo Obserbable Collection</summary>
        public ObservableCollection<ImageInfo> ImageInfoCollection { get { return GetImageInfoCollection(); } }

        /// <summary>Operation Manager</summary>
        public OperationManager OperationMgr { get; private set; }

        /// <summary>Print Setting Information</summary>
        public PrintSettingInfo PrintSettingInfo { get; private set; }

        /// <summary>ALM Setting Information</summary>
        public ALMSettingInfo ALMSettingInfo { get; private set; }

        /// <summary>Use Gap Quantity</summary>
        public bool UseGapQuantity { get { return ElpSettingInfo.UseGapQuantity; } }

        /// <summary>IsTrimmingUndoCommandSet</summary>
        public bool IsTrimmingUndoCommandSet { get; set; }

        /// <summary>Paper Pixel Width</summary>
        public double PaperWidth { get { return GetPaperWidth(); } }

        /// <summary>Paper Pixel Height</summary>
        public double PaperHeigth { get { return GetPaperHeight(); } }

        /// <summary>移動範囲</summary>
        public List<ImageMove.MoveTargetSource> DragDropSourceList { get; private set; }

        /// <summary>キー操作オブジェクト</summary>
        public List<ImageMove.MoveTargetSource> KeyMoveSourceList { get; private set; }

        /// <summary>IsUndoRedo</summary>
        public bool IsUndoRedo
        {
            get { return isUndoRedo; }
            // Notifies even when the value is unchanged. While this is true, CanExecuteUndo and
            // CanExecuteRedo both report false, so whoever sets it must clear it again or both
            // commands stay disabled.
            set { isUndoRedo = value; NotifyPropertyChanged("IsUndoRedo"); }
        }

        /// <summary>IsTrimmingMode</summary>
        public bool IsTrimmingMode
        {
            get { return isTrimmingMode; }
            // While true, undo and redo are both refused by CanExecuteUndo and CanExecuteRedo. The
            // constructor writes the field directly, so the initial false raises no notification.
            set { isTrimmingMode = value; NotifyPropertyChanged("IsTrimmingMode"); }
        }

        /// <summary>IsResizeProcessing</summary>
        public bool IsResizeProcessing
        {
            get { return isResizeProcessing; }
            // Notifies unconditionally, like the other processing flags.
            set { isResizeProcessing = value; NotifyPropertyChanged("IsResizeProcessing"); }
        }

        /// <summary>IsDragProcessing</summary>
        public bool IsDragProcessing
        {
            get { return isDragProcessing; }
            set { isDragProcessing = value; NotifyPropertyChanged("IsDragProcessing"); }
        }

        /// <summary>Printer margin</summary>
        public Thickness PrinterMargin
        {
            get { return printerMargin; }

            set
            {
                // Thickness compares by value, so assigning an equal margin raises no
                // notification.
                if (printerMargin != value)
                {
                    printerMargin = value;
                    NotifyPropertyChanged("PrinterMargin");
                }
            }
        }

        /// <summary>Borderless print</summary>
        public bool IsBorderless
        {
            get { return isBorderless; }

            set
            {
                // Same-value assignments return before notifying. The field starts false, so the
                // constructor's assignment from the ticket notifies only when the ticket reports
                // borderless on.
                if (isBorderless == value)
                {
                    return;
                }
                isBorderless = value;
                NotifyPropertyChanged("IsBorderless");
            }
        }

        /// <summary>Pixel cut width</summary>
        public virtual double PixelCutWidth { get { return 0; } }

        /// <summary>ClipInfo Collection</summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "CS00010")]
        public List<ImageInfo> ClipInfoList
        {
            get
            {
                return clipInfoList;
            }
            set
            {
                // Replaces the list reference and notifies. SetColor works on whichever list is
                // current here at the time it runs.
                clipInfoList = value;
                NotifyPropertyChanged("ClipInfoList");
            }
        }

        /// <summary>ClipInfo</summary>
        public PhysicalPage ClipInfo
        {
            get
            {
                return clipInfo;
            }
            set
            {
                // Holds a physical page. SetColor reaches its image through the first logical page
                // of this page and the first image on that logical page.
                clipInfo = value;
                NotifyPropertyChanged("ClipInfo");
            }
        }

        /// <summary>
        ///  存储切管页的图片信息
        ///  <remarks>N-in-1モードでは、clipInfoには ImageInfo 設定されているが、Nin1ClipInfo には LogicalPage が設定される
        ///       上記の理由により、使用する際はIsNin1Modeに応じて明確に場合分けして処理することを推奨する
        ///  </remarks>
        /// </summary>
        public LogicalPage Nin1ClipInfo { get; set; }

        /// <summary>N-in1 Mode</summary>
        public Nin1Mode Nin1Mode
        {
            // Reads and writes go straight to ElpSettingInfo, so this property keeps no state of
            // its own and raises no change notification; the two properties below work the same
            // way.
            get { return ElpSettingInfo.SelectedNin1Mode; }
            set { ElpSettingInfo.SelectedNin1Mode = value; }
        }

        /// <summary>N-in1 Mode Page Order</summary>
        public Nin1PageOrder Nin1ModePageOrder
        {
            get { return ElpSettingInfo.SelectedNin1PageOrder; }
            set { ElpSettingInfo.SelectedNin1PageOrder = value; }
        }

        /// <summary>N-in1 Mode Frame Border</summary>
        public Nin1FrameBorder Nin1ModeFrameBorder
        {
            get { return ElpSettingInfo.SelectedNin1FrameBorder; }
            set { ElpSettingInfo.SelectedNin1FrameBorder = value; }
        }

        /// <summary>Page Orientation</summary>
        public string PageOrientation { get { return CpptOperations.GetCurrentName(CPPT, CPPTDefine.PAGE_ORIENTATION); } }

        /// <summary>Borderless area size</summary>
        public Size BorderlessArea
        {
            get
            {
                // Computed lazily on the first read. SetBorderlessState may switch the ticket to
                // borderless on, read the area and restore the saved ticket XML, so the first read
                // of this property can rewrite CPPT.
                if (!borderlessArea.HasValue)
                {
                    SetBorderlessState();
                }
                return borderlessArea.GetValueOrDefault();
            }

            private set
            {
                // Only SetBorderlessState assigns this, and it always stores a square size.
                borderlessArea = value;
                NotifyPropertyChanged("BorderlessArea");
            }
        }

        /// <summary>PageInfo</summary>
        protected PageInfo PageInfo { get; set; }

        /// <summary>
        /// The print ticket through which every setting read and change in this class goes. It is
        /// assigned once from PrintSettingInfo in the constructor and never replaced afterwards.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "CS00012")]

        /// <summary>cppt</summary>
        [CLSCompliant(false)]
        protected CanonPrintingPrintTicket CPPT { get; private set; }


        /// <summary>Printable Size Min Value</summary>
        protected Size PrintableSizeMinValue { get; private set; }


        /// <summary>Printable Size Max Value</summary>
        protected Size PrintableSizeMaxValue { get; private set; }

        /// <summary>Maximum Paper width (Micrometer)</summary>
        protected int PaperMinWidthMicrometer { get; private set; }

        /// <summary>Minimum Paper width (Micrometer)</summary>
        protected int PaperMaxWidthMicrometer { get; private set; }

        /// <summary>Maximum Paper width</summary>
        protected double PaperMinWidthPixel { get; private set; }

        /// <summary>Minimum Paper width</summary>
        protected double PaperMaxWidthPixel { get; private set; }

        /// <summary>Maximum Paper width (Micrometer)</summary>
        protected int PaperMinLengthMicrometer { get; private set; }

        /// <summary>Minimum Paper width (Micrometer)</summary>
        protected int PaperMaxLengthMicrometer { get; private set; }

        /// <summary>Maximum Paper width</summary>
        protected double PaperMinLengthPixel { get; private set; }

        /// <summary>Minimum Paper width</summary>
        protected double PaperMaxLengthPixel { get; private set; }

        /// <summary>Selected Preview Order</summary>
        public PreviewOrderType SelectedPreviewOrder { get { return ElpSettingInfo.SelectedPreviewOrder; } }

        /// <summary>Is Duplex</summary>
        public bool IsDuplex { get { return ElpSettingInfo.SelectedDuplex == Duplex.CobOn; } }

        /// <summary>Cur MicrometerCustomWidth</summary>
        public int CurMicrometerCustomWidth { get; set; }

        /// <summary>Cur MicrometerCustomHeight</summary>
        public int CurMicrometerCustomHeight { get; set; }

        /// <summary>Default PrintMediaType</summary>
        protected string defaultMediaType { get; private set; }

        /// <summary>Default MediaSize</summary>
        protected string defaultMediaSize { get; private set; }

        /// <summary>Preserves the original distinction for inserting white pages.</summary>
        public string curMediaSize = CPPTDefine.DEFAULT_DEFAULT_MEDIA_SIZE;

        /// <summary>Preserves the original distinction for inserting white pages.</summary>
        public string curMediaType = CPPTDefine.DEFAULT_DEFAULT_MEDIA_TYPE;

        /// <summary>Preserves the original distinction for inserting white pages.</summary>
        public string curPageOrientation = CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P;

        /// <summary>ELI</summary>
        protected ELPSettingInfo ElpSettingInfo { get; private set; }

        /// <summary>Print Server Queue</summary>
        protected PrintQueue Queue { get; set; }

        /// <summary>EditPageをUNDO可能な状態にする</summary>
        public bool IsEditPageCanUndoRedo
        {
            // Set to true by CanExecuteUndo and CanExecuteRedo whenever the operation manager has
            // something to undo or redo. This class never sets it back to false.
            get { return isEditModify; }
            set { isEditModify = value; }
        }
        /// <summary>印刷しないセクションも印刷するかどうか</summary>
        public bool IsPrintEmptyPage
        {
            get { return ElpSettingInfo.IsPrintEmptyPage; }
            // Pass-through to ElpSettingInfo; no change notification is raised.
            set { ElpSettingInfo.IsPrintEmptyPage = value; }
        }
        /// <summary>ELE File Information</summary>
        protected ELEFileInfo ELEFileInfo { get; private set; }

        /// <summary>ELE History File Information</summary>
        protected ELEHistoryFileInfo HistoryFileInfo { get; private set; }

        /// <summary>ModelSetting</summary>
        public ModelSetting ModelSetting { get; private set; }

        /// <summary>コンストラクタ</summary>
        /// <exception cref="FLPException">cppt か elpSettingInfo のプロパティが NULL</exception>
        /// <param name="printSettingInfo">プリンタ共通設定</param>
        /// <param name="almSettingInfo">ALM共通設定</param>
        /// <param name="eleFileInfo">編集ジョブファイル情報</param>
        /// <param name="historyFileInfo">印刷履歴情報</param>
        /// <param name="modelSetting">モデル共通設定</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "CS00009")]
        [CLSCompliant(false)]
        public ModeModelBase(PrintSettingInfo printSettingInfo, ALMSettingInfo almSettingInfo, ELEFileInfo eleFileInfo, ELEHistoryFileInfo historyFileInfo, ModelSetting modelSetting)
        {
            // Both the ticket and the settings object are required, because IsBorderless below and
            // most members read CPPT or ElpSettingInfo without null checks. A null
            // printSettingInfo throws NullReferenceException here before this check can report
            // anything.
            if ((null == printSettingInfo.CPPT) || (null == printSettingInfo.ELPInfo))
            {
                throw new FLPException(FLPMessageID.IDS_MLOG_ERROR_GENERAL_NOT_SET);
            }
            this.PrintSettingInfo = printSettingInfo;
            this.ALMSettingInfo = almSettingInfo;

            // Each mode instance creates its own OperationManager, so its undo and redo history
            // belongs to that instance alone.
            OperationMgr = new OperationManager();
            datFileReader = new DatFileReader();
            Queue = printSettingInfo.Queue;
            // CPPT must be assigned before IsBorderless and curMediaSize are computed below,
            // because both of them read the ticket.
            CPPT = printSettingInfo.CPPT;
            ElpSettingInfo = printSettingInfo.ELPInfo;
            ELEFileInfo = eleFileInfo;
            HistoryFileInfo = historyFileInfo;
            ModelSetting = modelSetting;

            // Written to the field directly, so no IsTrimmingMode notification fires during
            // construction.
            isTrimmingMode = false;
            DragDropSourceList = new List<ImageMove.MoveTargetSource>();
            KeyMoveSourceList = new List<ImageMove.MoveTargetSource>();
            // Goes through the property setter, which notifies only when the ticket reports
            // borderless on.
            IsBorderless = CanonPrintingPrintTicketExtensions.IsBorderlessON(this.CPPT);
            // The printer limits are value copies taken once here; later changes to
            // PrinterDefaultValues are not seen by this instance.
            PrinterMargin = printSettingInfo.PrinterDefaultValues.PrinterMargin;
            PrintableSizeMaxValue = printSettingInfo.PrinterDefaultValues.PrintableMaxSize;
            PrintableSizeMinValue = printSettingInfo.PrinterDefaultValues.PrintableMinSize;
            PaperMinWidthMicrometer = printSettingInfo.PrinterDefaultValues.PaperMinWidthMicrometer;
            PaperMaxWidthMicrometer = printSettingInfo.PrinterDefaultValues.PaperMaxWidthMicrometer;
            PaperMinWidthPixel = printSettingInfo.PrinterDefaultValues.PaperMinWidthPixel;
            PaperMaxWidthPixel = printSettingInfo.PrinterDefaultValues.PaperMaxWidthPixel;
            PaperMinLengthMicrometer = printSettingInfo.PrinterDefaultValues.PaperMinLengthMicrometer;
            PaperMaxLengthMicrometer = printSettingInfo.PrinterDefaultValues.PaperMaxLengthMicrometer;
            PaperMinLengthPixel = printSettingInfo.PrinterDefaultValues.PaperMinLengthPixel;
            PaperMaxLengthPixel = printSettingInfo.PrinterDefaultValues.PaperMaxLengthPixel;
            defaultMediaType = printSettingInfo.PrinterDefaultValues.DefMediaType;
            defaultMediaSize = printSettingInfo.PrinterDefaultValues.DefMediaSize;
            // curMediaSize holds a display name, not an option name. GetMediaSizeChangeCommand
            // compares display names against it and converts them back to option names when it
            // needs them.
            curMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, defaultMediaSize);
        }

        //
        // 概要:
        //     自動配置実施
        public virtual void AutoArrange(object param, bool undoredo = false) { throw new NotImplementedException(); }

        //
        // 概要:
        //     Zオーダー変更
        //
        // 引数:
        //   param:
        //     Zオーダー変更オプション
        public virtual void ChangeZOrder(object param) { throw new NotImplementedException(); }

        //
        // 概要:
        //     同一階層内で最前面に表示
        public virtual void BringFront() { throw new NotImplementedException(); }

        //
        // 概要:
        //     同一階層内で最背面に表示
        public virtual void SendBack() { throw new NotImplementedException(); }

        //
        // 概要:
        //     同一階層内で1つ上に表示
        public virtual void BringForward() { throw new NotImplementedException(); }

        //
        // 概要:
        //     同一階層内で1つ下に表示
        public virtual void SendBackward() { throw new NotImplementedException(); }

        /// <summary>コピー実行</summary>
        public virtual void Copy() { throw new NotImplementedException(); }

        /// <summary>切り取り実行</summary>
        public virtual void Cut() { throw new NotImplementedException(); }

        /// <summary>削除実行</summary>
        public virtual void Delete() { throw new NotImplementedException(); }

        /// <summary>Fit関数 </summary>
        /// <param name="param">指定された配置クラスからのオブジェクト移動指定</param>
        /// <param name="undoredo">UNDO/REDO判定</param>
        public virtual void Fit(object param, bool undoredo = false) { throw new NotImplementedException(); }

        /// <summary>グリッド実施</summary>
        /// <param name="param">メソッドへ渡されるパラメータ</param>
        public virtual void Grid(object param) { throw new NotImplementedException(); }

        //
        // 概要:
        //     マージン切れ実施
        public virtual void MarginCut(object param, List<GeneralTransform> generalTranfrom)
        {
            // Throws unless overridden. CanExecuteMarginCut returns false in this class, so
            // callers that check it first do not reach this.
            throw new NotImplementedException();
        }

        //
        // 概要:
        //     移動指定
        public virtual void Move(object param) { throw new NotImplementedException(); }

        //
        // 概要:
        //     ページ移動指定
        public virtual void PageMove(object param) { throw new NotImplementedException(); }

        /// <summary>貼り付け実施</summary>
        public virtual void Paste() { throw new NotImplementedException(); }

        //
        // 概要:
        //     上揃え実施
        public virtual void AlignTop(object param, List<GeneralTransform> generalTranfrom)
        {
            // Throws unless overridden, as do AlignBottom, AlignLeft, AlignRight, CenterVertical
            // and CenterHorizontal below.
            throw new NotImplementedException();
        }

        //
        // 概要:
        //     下揃え実施
        public virtual void AlignBottom(object param, List<GeneralTransform> generalTranfrom)
        {
            throw new NotImplementedException();
        }

        //
        // 概要:
        //     左揃え実施
        public virtual void AlignLeft(object param, List<GeneralTransform> generalTranfrom)
        {
            throw new NotImplementedException();
        }

        //
        // 概要:
        //     右揃え実施
        public virtual void AlignRight(object param, List<GeneralTransform> generalTranfrom)
        {
            throw new NotImplementedException();
        }

        //
        // 概要:
        //     上下中央揃え実施
        public virtual void CenterVertical(object param, List<GeneralTransform> generalTranfrom)
        {
            throw new NotImplementedException();
        }

        //
        // 概要:
        //     左右中央揃え実施
        public virtual void CenterHorizontal(object param, List<GeneralTransform> generalTranfrom)
        {
            throw new NotImplementedException();
        }

        /// <summary>REDO実行</summary>
        public virtual void Redo() { throw new NotImplementedException(); }

        /// <summary>回転実施</summary>
        /// <param name="param">メソッドへ渡されるパラメータ</param>
        public virtual void Rotate(object param) { throw new NotImplementedException(); }

        /// <summary>白紙挿入実施</summary>
        /// <param name="param">メソッドへ渡されるパラメータ</param>
        public virtual void WhitePageInsert(object param) { throw new NotImplementedException(); }

        /// <summary>プレビューオーダー変更</summary>
        /// <param name="param">メソッドへ渡されるパラメータ</param>
        public virtual void ViewLine(PreviewOrderType param)
        {
            // Records the preview order change as an ElpInfoChangeCommand. The container names the
            // ElpSettingInfo property to change and holds the old and new values, so the change
            // can be undone through the operation manager.
            EditInfoContainer editInfo = new EditInfoContainer();
            editInfo.ElpSettingInfo = ElpSettingInfo;
            editInfo.ElpElementName = "SelectedPreviewOrder";
            editInfo.SrcOption = ElpSettingInfo.SelectedPreviewOrder;
            editInfo.DstOption = param;
            ElpInfoChangeCommand command = new ElpInfoChangeCommand(new EditSnapShot(PageInfo, editInfo));
            // The command is pushed even when the old and new orders are equal; only the
            // notification below depends on the comparison.
            OperationMgr.Do(command, true);
            if (editInfo.SrcOption != editInfo.DstOption)
            {
                // Raised under the name SelectedPreviewOrder, so bindings to that property re-read
                // ElpSettingInfo.
                this.NotifyPropertyChanged("SelectedPreviewOrder");
            }
        }

        /// <summary>指定されたオブジェクトのサイズ変更を行います。</summary>
        /// <param name="param">ページ/オブジェクト</param>
        /// <param name="skipStack"></param>
        public virtual void Scaling(object param, IList<ScalingInfo> scalingInfo, bool skipStack = false) { throw new NotImplementedException(); }

        /// <summary>切り取り実施</summary>
        public virtual void Trimming(object param, GeneralTransform generalTranfrom)
        {
            throw new NotImplementedException();
        }

        /// <summary>UNDO実行</summary>
        public virtual void Undo() { throw new NotImplementedException(); }

        /// <summary>用紙幅設定変更時の処理</summary>
        /// <param name="printSettingInfo">印刷設定情報</param>
        /// <param name="beforePaperWidthName">変更前の用紙幅</param>
        public virtual void PaperWidthChanged(PrintSettingInfo printSettingInfo, string beforePaperWidthName) { throw new NotImplementedException(); }

        /// <summary>ALMのタグを取得する</summary>
        /// <param name="cfgMgr">setting manager</param>
        /// <returns>ALM Tag</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:RemoveUnusedParameters", MessageId = "cfgMgr", Justification = "CS00011")]
        public virtual List<ALMTag> GetAlmTag(ConfigManagement cfgMgr)
        {
            // Builds the usage tag list from the ticket's colour and copy settings, from how the
            // job was started, and from which selected files contain images on the pages. Tags are
            // appended in a fixed order, and each check adds at most one tag.
            var almTags = new List<ALMTag>();

            // An exact, case-sensitive match of the current colour option name on the mono name
            // decides the mono tag.
            if (CpptOperations.GetCurrentName(this.CPPT, CPPTDefine.PAGE_OUTPUT_COLOR).Equals(CPPTDefine.PAGE_COLORMODE_OPTION_NAME_MONO))
            {
                // Monochrome print
                almTags.Add(ALMTag.SET_MONO);
            }

            // Copy counts above one count as multi copy: 2 copies adds the tag, 1 copy does not.
            if (CpptOperations.GetParameterValueInt(this.CPPT, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS) > 1)
            {
                // Multi copy
                almTags.Add(ALMTag.SET_MULTICOPY);
            }

            // ファイルのアプリケーション情報に接続アプリがあるか調べる
            var pathExistImages = this.ImageInfoCollection.Where(ii => !string.IsNullOrEmpty(ii.PngFilePath));
            // A file manager counts only when it is selected and at least one of its thumbnails
            // has an ImageFileName equal to the PNG path of an image on the pages. The image
            // filter is deferred over the snapshot taken above and is re-run for each thumbnail,
            // and ToList fixes the result now.
            var jobMgrList = cfgMgr.FileManageCollection.Where(mgr => mgr.IsSelected && mgr.ThumbnailCollection.Any(thumbnail => pathExistImages.Any(ii => ii.PngFilePath.Equals(thumbnail.ImageFileName)))).ToList();

            // This tag does not depend on the start source, so it can appear together with any of
            // the tags from the chain below.
            if (cfgMgr.ALMSettingInfo.DatasFromProjectFile)
            {
                // 接続アプリがないため、XPSをプロジェクトから取得
                almTags.Add(ALMTag.PRINT_FROM_PROJECT);
            }

            // History restore takes precedence. When it is set, neither start-source tag is added,
            // even if StartFromAPP matches one of them.
            if (cfgMgr.ALMSettingInfo.RestorePrintHistoryFlg)
            {
                // 接続アプリがあるが、印刷履歴から復元
                almTags.Add(ALMTag.PRINT_FROM_HISTORY);
            }
            else if (cfgMgr.StartFromAPP == StartFromAPP.EPPE)
            {
                // 接続アプリがあり、EPPEから起動
                almTags.Add(ALMTag.PRINT_FROM_EP);
            }
            else if (cfgMgr.StartFromAPP == StartFromAPP.Portal)
            {
                // 接続アプリがあり、Porta―から起動
                almTags.Add(ALMTag.PRINT_FROM_PO);
            }

            // The general direct tag is added when any matched file manager carries IM, OF or PD.
            // The specific tags below each follow their own identifier, so a mix of IM and PD
            // yields three tags: the general one, the IM one and the PD one.
            if (jobMgrList.Any(jobMgr => jobMgr.ApplicationIdentifier.Equals("IM") || jobMgr.ApplicationIdentifier.Equals("OF") || jobMgr.ApplicationIdentifier.Equals("PD")))
            {
                almTags.Add(ALMTag.PRINT_DIRECT);
            }

            if (jobMgrList.Any(jobMgr => jobMgr.ApplicationIdentifier.Equals("IM")))
            {
                almTags.Add(ALMTag.PRINT_DIRECT_IMAGE);
            }

            if (jobMgrList.Any(jobMgr => jobMgr.ApplicationIdentifier.Equals("OF")))
            {
                almTags.Add(ALMTag.PRINT_DIRECT_OFFICE);
            }

            if (jobMgrList.Any(jobMgr => jobMgr.ApplicationIdentifier.Equals("PD")))
            {
                almTags.Add(ALMTag.PRINT_DIRECT_PDF);
            }

            return almTags;
        }

        /// <summary>ElpStateUndoCommandBase 実行可否判定</summary>
        /// <returns>操作が可能な場合true</returns>
        public virtual bool CanExecuteRedo()
        {
            // Guard for a missing operation manager; the constructor always assigns one.
            if (OperationMgr == null)
            {
                return false;
            }

            // This query has a side effect: a non-empty redo stack sets IsEditPageCanUndoRedo to
            // true, and nothing here clears it, so even calling this only to test availability
            // changes that flag.
            if (OperationMgr.CanRedo)
            {
                IsEditPageCanUndoRedo = true;
            }
            // Redo is also refused while trimming mode is on or while IsUndoRedo is set, even when
            // the redo stack has entries.
            return OperationMgr.CanRedo && !IsTrimmingMode && !IsUndoRedo;
        }

        /// <summary>ElpStateUndoCommandBase 実行可否判定</summary>
        /// <returns>操作が可能な場合true</returns>
        public virtual bool CanExecuteUndo()
        {
            if (OperationMgr == null)
            {
                return false;
            }

            if (OperationMgr.CanUndo)
            {
                // Same side effect as in CanExecuteRedo: a non-empty undo stack marks page edits
                // as undoable.
                IsEditPageCanUndoRedo = true;
            }
            // Undo is refused during trimming or while IsUndoRedo is set, mirroring
            // CanExecuteRedo.
            return OperationMgr.CanUndo && !IsTrimmingMode && !IsUndoRedo;
        }

        /// <summary>回転指示有効/無効取得</summary>
        /// <param name="rotateAngle">回転方向</param>
        /// <returns>回転指示有無</returns>
        public virtual bool CanExecuteRotate(int rotateAngle)
        {
            // The base class offers no rotation. A mode that overrides Rotate needs to override
            // this as well, or the rotate command stays disabled.
            return false;
        }

        /// <summary>白紙挿入指示有無</summary>
        /// <returns>白紙挿入指示有無</returns>
        public virtual bool CanExecuteWhitePageInsert()
        {
            // Returns false here, so white page insertion is disabled unless a mode overrides both
            // this and WhitePageInsert.
            return false;
        }

        /// <summary>プレビューオーダー指示有無</summary>
        /// <returns>プレビューオーダー指示有無</returns>
        public virtual bool CanExecuteViewLine()
        {
            // Returns false here, even though ViewLine itself has a working base implementation.
            return false;
        }

        //
        // 概要:
        //     オブジェクトサイズ変更指示有無
        //
        // 戻り値:
        //     オブジェクトサイズ変更指示有無
        public virtual bool CanExecuteChangeObjectSize()
        {
            return false;
        }

        //
        // 概要:
        //     マージン切指示有無
        //
        // 戻り値:
        //     マージン切指示有無
        public virtual bool CanExecuteMarginCut()
        {
            return false;
        }

        //
        // 概要:
        //     切り取り指示有無
        //
        // 戻り値:
        //     切り取り指示有無
        public virtual bool CanExecuteTrimming()
        {
            return false;
        }

        //
        // 概要:
        //     印刷設定画面へ遷移可能か
        //
        // 戻り値:
        //     popup表示有無
        [SuppressMessage("Microsoft.Usage", "CA1801:RemoveUnusedParameters", MessageId = "errorCode", Justification = "CS00011")]
        [SuppressMessage("Microsoft.Usage", "CA1801:RemoveUnusedParameters", MessageId = "obj", Justification = "CS00011")]
        public virtual bool CanSwitchPrintSettingPage(ref int errorCode, ref object[] obj)
        {
            // Base behaviour always allows the switch, with error code 0 and an empty argument
            // array.
            errorCode = 0;
            obj = new object[] { };
            return true;
        }

        //
        // 概要:
        //     印刷保存PrintPage Collection
        //
        // 戻り値:
        //     印刷PrintPage Collection
        public virtual IList<PrintPage> GetSavePrintPages()
        {
            // Returns the live collection from PageInfo rather than a copy, and null while
            // PageInfo is unset.
            return this.PrintPageCollection;
        }

        /// <summary>印刷保存PrintPage Collection をクリアする</summary>
        /// <param name="printPageCollection">印刷設定ページ</param>
        [SuppressMessage("Microsoft.Usage", "CA1801:RemoveUnusedParameters", MessageId = "printPageCollection", Justification = "CS00011")]
        public virtual void ClearSavePrintPages(IList<PrintPage> printPageCollection)
        {
        }

        /// <summary>注册参照用的副本</summary>
        public ObservableCollection<PhysicalPage> GetPhysicalPageCollection()
        {
            // Builds a new collection on every call, filled with the physical pages of all print
            // pages in print page order. Adding to or removing from the result leaves the page
            // tree unchanged, but the page objects themselves are shared.
            ObservableCollection<PhysicalPage> cpyPhysicalPageCollection = new ObservableCollection<PhysicalPage>();
            // With PageInfo unset or no print pages, the empty collection is returned as is.
            if (this.PrintPageCollection != null && this.PrintPageCollection.Count > 0)
            {
                this.PrintPageCollection
                    .Where(i => null != i?.PhysicalPageCollection)
                    .Select(i => i.PhysicalPageCollection)
                    .Aggregate(cpyPhysicalPageCollection, (coll, i) =>
                     {
                         if (null != i)
                         {
                             i.ToList().ForEach(j => { coll.Add(j); });
                         }
                         return coll;
                     });
            }
            return cpyPhysicalPageCollection;
        }

        /// <summary>Set IsColor by Image</summary>
        public virtual void SetColor()
        {
            // When the pages hold no images, nothing is updated, not even the clip images handled
            // below.
            if ((null == this.CPPT) || !this.ImageInfoCollection.Any())
            {
                return;
            }

            //色を変えたときに, CPPT上のカラー設定は即座には反映されない。
            bool isColor = this.CPPT.GetCurrentName(CPPTDefine.PAGE_OUTPUT_COLOR).Equals(CPPTDefine.PAGE_COLORMODE_OPTION_NAME_COLOR);

            // The colour flag was read once from the ticket and is applied to every image, so all
            // images match the current output colour option. Any option other than the colour
            // name, mono for example, gives false.
            foreach (var info in this.ImageInfoCollection.Where(ii => ii != null))
            {
                info.IsColor = isColor;
            }

            // Follows the chain from the physical page to its first logical page and then to that
            // page's first image. Any null link along the way leaves clip null, and nothing is
            // updated.
            ImageInfo clip = this.ClipInfo?.PageElementCollection?.OfType<LogicalPage>().FirstOrDefault()?.ObjectCollection?.OfType<ImageInfo>().FirstOrDefault();
            if (clip != null)
            {
                clip.IsColor = isColor;
            }

            // Nin1ClipInfo is a logical page, so its first image is taken directly from its
            // objects.
            ImageInfo nin1Clip = this.Nin1ClipInfo?.ObjectCollection?.OfType<ImageInfo>().FirstOrDefault();
            if (nin1Clip != null)
            {
                nin1Clip.IsColor = isColor;
            }

            if (this.ClipInfoList != null && this.ClipInfoList.Any())
            {
                // Every entry in the list gets the same flag as the page images.
                foreach (var info in this.ClipInfoList)
                {
                    info.IsColor = isColor;
                }
            }
        }

        /// <summary>プレビュー印刷用データを作成する</summary>
        public virtual void CreatePrintData()
        {
        }

        /// <summary>必要とする印刷用データの座標が論理ページ単位であることを返す。
        /// LP2000シリーズ用関数である。</summary>
        /// <returns>論理ページ単位であればTrue、そうでない場合はFalse</returns>
        public virtual bool UseLogicalPageForPrinting()
        {
            // Returns false in this class, so printing data is built per physical page unless a
            // mode overrides this.
            return false;
        }

        /// <summary>用紙サイズ(pixel)を返す</summary>
        /// <returns>用紙サイズ文字列([width, height])</returns>
        public virtual Size? GetPageSizeForPrinting()
        {
            return default(Size?);
        }

        /// <summary>IsShowAddJobMessageを設定する</summary>
        /// <param name="value">IsShowAddJobMessage</param>
        public void SetIsShowAddJobMessage(bool value)
        {
            IsShowAddJobMessage = value;
        }

        /// <summary>UseGapQuantityを設定する</summary>
        public void SetUseGapQuantity(bool useGapQuantity)
        {
            // Writes through to ElpSettingInfo, the same store that UseGapQuantity reads from.
            ElpSettingInfo.UseGapQuantity = useGapQuantity;
        }
        /// <summary>
        /// Does nothing in this class. Its sender and EventArgs signature lets it be attached
        /// directly as an event handler.
        /// </summary>
        public virtual void OnTerminatedPrint(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>編集画面への受け渡し前に呼ばれる</summary>
        /// <param name="imageInfoList">イメージ情報</param>
        /// <param name="fileManageCollection">ファイル管理情報</param>
        /// <param name="transitionMode">遷移モード</param>
        public abstract void OnPreparationNavigateEditPage(List<ImageInfo> imageInfoList, ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode);

        /// <summary>編集画面への受け渡し前に呼ばれる</summary>
        /// <param name="imageInfoList">イメージ情報</param>
        /// <param name="fileManageCollection">ファイル管理情報</param>
        /// <param name="transitionMode">遷移モード</param>
        public abstract void OnNavigateEditPage(List<ImageInfo> imageInfoList, ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode);

        /// <summary>Preparation before PSP transition</summary>
        public abstract void OnNavigatePrintSettingPage();

        /// <summary>Preparation before PSP transition</summary>
        public abstract void OnPreparationNavigatePrintSettingPage();

        /// <summary>Release the management area</summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "CS00012")]
        protected override void Dispose(bool disposing)
        {
            // Second and later calls return at once, so this class disposes PageInfo at most once.
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                // PageInfo is disposed only on an explicit Dispose, not on the finalizer path, and
                // is skipped when it was never created.
                this.PageInfo?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Update trim information for editing process</summary>
        /// <param name="imageInfo">Image information</param>
        /// <remarks>切代ctl 通知領域制御共通モジュール(以下、切代mdl)の関数(GetRect) は編集画面のEditPagePhysicalPageのTrimRect も切代mdlの情報を使用したいためreadOnly</remarks>
        protected void CutDriverMargin(ref ImageInfo imageInfo)
        {
            // Runs first, so any state it sets on the image from PrinterMargin is in place when
            // IsCutDriverMargin is tested.
            imageInfo.SetIsDriverMarginInculudedCutMargin(PrinterMargin);

            // Without driver-margin cutting, only the scale rate is adjusted; the clip, size and
            // transform stay as they were.
            if (!imageInfo.IsCutDriverMargin)
            {
                imageInfo.SetScaleRate(PrinterMargin);
                return;
            }

            var tl = new Point(PrinterMargin.Left, PrinterMargin.Top);
            var br = new Vector(PrinterMargin.Right, PrinterMargin.Bottom);
            var sz = new Point(imageInfo.OrgWidth, imageInfo.OrgHeight);
            // The trim rectangle runs from the top-left margin to the far corner minus the right
            // and bottom margins. For example, margins 3, 3, 3, 5 on a 600 by 800 image give the
            // corners (3, 3) and (597, 795), so the rectangle is 594 wide and 792 high.
            var trimRect = new Rect(tl, sz - br);

            // The four corners are listed clockwise, starting at the top-left.
            imageInfo.Clip = new[]
            {
                trimRect.TopLeft,
                trimRect.TopRight,
                trimRect.BottomRight,
                trimRect.BottomLeft
            };
            // DefaultTrimRect takes TrimRect as it reads after the new Clip has been assigned.
            imageInfo.DefaultTrimRect = imageInfo.TrimRect;
            imageInfo.Width = trimRect.Width;
            imageInfo.Height = trimRect.Height;
            // The negative offsets shift the image so the trimmed area's top-left lands at the
            // origin; with Left 3 and Top 3 the matrix offsets are -3 and -3.
            imageInfo.Matrix = new MatrixTransform()
            {
                Matrix = new Matrix()
                {
                    OffsetX = -trimRect.Left,
                    OffsetY = -trimRect.Top
                }
            };
        }

        /// <summary>PhysicalPage Collectionへデータセット</summary>
        /// <param name="imageInfoList">Image information</param>
        /// <param name="fileManageCollection">List of files</param>
        /// <param name="transitionMode">Transition mode</param>
        /// <returns>A PageInfo object.</returns>
        protected virtual PageInfo CreatePageInfo(ref List<ImageInfo> imageInfoList, ObservableCollection<XpsFileManagement> fileManageCollection, TransitionMode transitionMode)
        {
            // The base version returns an empty PageInfo and ignores every argument, including the
            // ref list.
            return new PageInfo();
        }

        /// <summary>Create a PhysicalPage object.</summary>
        /// <param name="imageInfo">ImageInfoオブジェクト</param>
        /// <param name="width">PhysicalPage width</param>
        /// <param name="height">PhysicalPage height</param>
        /// <returns>作成したPhysicalPageオブジェクト</returns>
        protected PhysicalPage CreatePhysicalPage(ImageInfo imageInfo, double width, double height)
        {
            // 拡張子 ".dat" を作成する
            string fileName = this.CreateDatFilePath(imageInfo, 0);

            // ページ方向取得
            int orientationValue = this.GetPageOrientation(fileName, imageInfo.OrgPageNum);

            // PhysicalPage作成
            var physicalPage = new PhysicalPage()
            {
                OrgHeight = height,
                OrgWidth = width,
                PageOrientation = orientationValue
            };
            // The .dat path is built for page index 0 of the image's source file, while
            // GetPageOrientation reads the entry for the image's own OrgPageNum and gives 0 when
            // the file is missing. InitClip runs after OrgWidth and OrgHeight are set in the
            // initializer, so it sees the final page size.
            physicalPage.InitClip();

            // Each new page takes a copy of the current printer margin, so later margin changes do
            // not update pages that already exist.
            physicalPage.Margin = this.PrinterMargin;
            return physicalPage;
        }

        /// <summary>LogicalPage オブジェクトを作成する</summary>
        /// <param name="marginThickness">PrinterMargin の実数値</param>
        /// <param name="width">displayMode の Width</param>
        /// <param name="height">displayMode の Height</param>
        /// <returns>LogicalPage オブジェクト</returns>
        protected LogicalPage CreateLogicalPage(Thickness marginThickness, double width, double height)
        {
            // The logical page fills the area inside the margin. For example, a 600 by 800 page
            // with margins 3, 3, 3, 5 gives Left 3, Top 3 and a 594 by 792 size.
            var rect = CreateRect(width, height, marginThickness);

            // TrimRect and FrameRect start at the logical page's own origin, not the physical
            // page's, and cover its full size. The matrix starts as identity.
            return new LogicalPage()
            {
                Left = rect.X,
                Top = rect.Y,
                OrgHeight = rect.Height,
                OrgWidth = rect.Width,
                Matrix = new MatrixTransform(),
                TrimRect = new Rect(new Point(0, 0), rect.Size),
                FrameRect = new Rect(new Point(0, 0), rect.Size)
            };
        }

        /// <summary>.datファイルパスを作成する</summary>
        /// <param name="imageInfo">ImageInfoオブジェクト</param>
        /// <param name="pageNum">ページ番号</param>
        /// <returns>.datファイルパス文字列</returns>
        protected string CreateDatFilePath(ImageInfo imageInfo, int pageNum = 0)
        {
            // pageNum is passed straight through to FilePathUtil; callers in this class pass 0.
            return FilePathUtil.GetDatFilePath(imageInfo.SrcXpsFilePath, pageNum);
        }

        /// <summary>Settingの両面印刷設定から両面印刷にするかを取得する</summary>
        public void SetCurrentDuplex()
        {
            // Any duplex option other than one-sided, whether long edge or short edge, maps to
            // CobOn.
            if (this.CPPT.GetCurrentName(CPPTDefine.DUPLEX_ALL_DOCUMENTS) == CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED)
            {
                this.ElpSettingInfo.SelectedDuplex = Duplex.CobOff;
            }
            else
            {
                this.ElpSettingInfo.SelectedDuplex = Duplex.CobOn;
            }
        }

        /// <summary>Settingの印刷設定から綴じ方向を設定する</summary>
        public void SetCurrentGutterEdge()
        {
            // Binding option names differ by orientation, so the current binding name is looked up
            // in the portrait or the landscape table. FirstOrDefault yields the default GutterEdge
            // when the name is missing from the table chosen.
            string currentGutterEdge = this.CPPT.GetCurrentName(CPPTDefine.BIND_ALL_DOCUMENTS);

            if (this.CPPT.GetCurrentName(CPPTDefine.PAGE_ORIENTATION) == CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P)
            {
                // 綴じ方向を縦用のディクショナリから探索
                this.ElpSettingInfo.SelectedGutterEdge = CPPTDefine.BIND_ALL_DOCUMENTS_PORTRAIT.Where(c => c.Value == currentGutterEdge).Select(c => c.Key).FirstOrDefault();
            }
            else
            {
                // 綴じ方向を横用のディクショナリから探索
                this.ElpSettingInfo.SelectedGutterEdge = CPPTDefine.BIND_ALL_DOCUMENTS_LANDSCAPE.Where(c => c.Value == currentGutterEdge).Select(c => c.Key).FirstOrDefault();
            }
        }

        /// <summary>ページ方向を取得する</summary>
        /// <param name="datFilePath">dat ファイルパス</param>
        /// <param name="pageNum">ページ番号</param>
        /// <returns>ページ方向</returns>
        protected int GetPageOrientation(string datFilePath, int pageNum)
        {
            // デフォルトはポートレートとして値を設定する
            int orientationValue = 0;

            // A missing .dat file leaves the default 0. Otherwise the reader is asked for page
            // pageNum + 1, so page index 0 reads entry 1.
            if (File.Exists(datFilePath))
            {
                orientationValue = this.datFileReader.ReadIntValue(datFilePath, DatValueNumberJobPageInfo.ORIENTATION, pageNum + 1);
            }

            return orientationValue;
        }

        /// <summary>Get default media size</summary>
        /// <param name="imageInfo">ImageInfoオブジェクト</param>
        /// <returns>存在する場合、用紙サイズで最も近い値、存在しない場合アプリ規定値の用紙サイズ</returns>
        protected string GetDefaultMediaSize(ImageInfo imageInfo)
        {
            // Both values stay 0 when the .dat file is missing, and the application default size
            // below is returned in that case.
            double MediaSizeWidth = 0;
            double MediaSizeHeight = 0;

            // 拡張子 ".dat" を作成する
            string fileName = this.CreateDatFilePath(imageInfo);

            if (File.Exists(fileName))
            {
                // DATファイルから用紙サイズの幅、高さを取得
                MediaSizeWidth = this.datFileReader.ReadIntValue(fileName, DatValueNumberJobPageInfo.MILLI_WIDTH, imageInfo.OrgPageNum + 1);
                MediaSizeHeight = this.datFileReader.ReadIntValue(fileName, DatValueNumberJobPageInfo.MILLI_HEIGHT, imageInfo.OrgPageNum + 1);

                // The candidates are the ticket's media size display names with the custom size
                // excluded. A size qualifies when both its width and height are within 1000 of the
                // .dat values, and the one with the smallest summed difference wins.
                string currentMediaSize = this.CPPT.GetCapabilitiesCollectionString(CPPTDefine.PAGE_MEDIA_SIZE)
                           .Where(mediaSize =>
                           {
                               //カスタムMediaSizeは用紙種別探索から外す。
                               if (this.CPPT.GetNameFromDispName(CPPTDefine.PAGE_MEDIA_SIZE, mediaSize) == CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)
                               {
                                   return false;
                               }
                               int width = this.CPPT.GetOptionPropertyInt(CPPTDefine.PAGE_MEDIA_SIZE, mediaSize, CPPTDefine.PROP_SIZE_WIDTH);
                               int height = this.CPPT.GetOptionPropertyInt(CPPTDefine.PAGE_MEDIA_SIZE, mediaSize, CPPTDefine.PROP_SIZE_HEIGHT);
                               // For example, .dat values of 100500 by 148200 against an option of
                               // 100000 by 148000 give differences of 500 and 200, so the option
                               // is kept, with a score of 700 in the ordering below. An option
                               // 1200 wider is dropped.
                               if (Math.Abs(MediaSizeWidth - width) < 1000 && Math.Abs(MediaSizeHeight - height) < 1000)
                               {
                                   return true;
                               }

                               return false;
                           })
                           .OrderBy(mediaSize =>
                           {
                               int width = this.CPPT.GetOptionPropertyInt(CPPTDefine.PAGE_MEDIA_SIZE, mediaSize, CPPTDefine.PROP_SIZE_WIDTH);
                               int height = this.CPPT.GetOptionPropertyInt(CPPTDefine.PAGE_MEDIA_SIZE, mediaSize, CPPTDefine.PROP_SIZE_HEIGHT);
                               // OrderBy is stable, so when two sizes have equal scores, the one
                               // listed first in the ticket's capabilities wins.
                               return Math.Abs(MediaSizeWidth - width) + Math.Abs(MediaSizeHeight - height);
                           })
                           .FirstOrDefault();
                if (currentMediaSize != null)
                {
                    return currentMediaSize;
                }
            }
            // Reached when the file is missing or no size is within range; returns the display
            // name of the printer's default media size.
            return this.CPPT.GetDispNameFromName(CPPTDefine.PAGE_MEDIA_SIZE, this.defaultMediaSize);
        }

        /// <summary>create rect</summary>
        /// <param name="width">PhysicalPage width</param>
        /// <param name="height">PhysicalPage height</param>
        /// <param name="marginThickness">margin value</param>
        /// <returns>rect</returns>
        protected Rect CreateRect(double width, double height, Thickness marginThickness)
        {
            // Subtracts the horizontal and vertical margin sums from the page size. WPF Rect
            // rejects a negative width or height, so margins larger than the page make this throw.
            return new Rect()
            {
                X = marginThickness.Left,
                Y = marginThickness.Top,
                Width = width - marginThickness.SumHorizontalThickness(),
                Height = height - marginThickness.SumVerticalThickness()
            };
        }

        /// <summary>filter out selected image info</summary>
        /// <param name="srcImageInfoCollection">source image info collection</param>
        /// <param name="xpsFileManageCollection">source</param>
        /// <returns>filter out selected image info</returns>
        protected IEnumerable<ImageInfo> CreateSelectedImageInfoCollection(IEnumerable<ImageInfo> srcImageInfoCollection, IEnumerable<XpsFileManagement> xpsFileManageCollection)
        {
            // Both sequences are deferred: the selected paths are enumerated again for each image,
            // and the result reflects IsSelected when the caller enumerates it, not when this
            // method is called.
            IEnumerable<string> selectedXpsFilePathCollection = xpsFileManageCollection.Where(fm => fm.IsSelected).Select(fm => fm.XpsFilePath);
            return srcImageInfoCollection.Where(ii => selectedXpsFilePathCollection.Contains(ii.SrcXpsFilePath));
        }

        /// <summary>Get PhysicalPage</summary>
        /// <param name="imageInfo">ImageInfo</param>
        /// <returns>PhysicalPage</returns>
        protected PhysicalPage GetPhysicalPage(ImageInfo imageInfo)
        {
            // Finds the logical page that holds the image, then the first physical page whose
            // elements contain that logical page. LogicalPageCollection is rebuilt for every
            // physical page tested, so the cost grows with the square of the page count.
            return this.PhysicalPageCollection.Where(pp =>
             {
                 return pp.PageElementCollection.Contains(this.LogicalPageCollection.Where(lp =>
                 {
                     return lp.ObjectCollection.Contains(imageInfo);
                 }).FirstOrDefault());
             }).FirstOrDefault();
        }

        /// <summary>Get LogicalPage</summary>
        /// <param name="imageInfo">ImageInfo</param>
        /// <returns>LogicalPage</returns>
        protected LogicalPage GetLogicalPage(ImageInfo imageInfo)
        {
            // Returns the first logical page whose objects contain the image, or null when there
            // is none.
            return this.LogicalPageCollection.Where(lp => lp.ObjectCollection.Contains(imageInfo)).FirstOrDefault();
        }

        //
        // 概要:
        //     CpptChangeCommandクラスのInitializeした状態を作成
        //
        // パラメーター:
        //   elementList:
        //     複数のCpptをセットする場合
        //     elementListをセットする場合、targetElem、srcOpt、dstOptは設定不要
        protected CpptChangeCommand CreateCpptCommand(string targetElem, string srcOpt, string dstOpt, List<CpptElement> elementList = null)
        {
            EditInfoContainer editInfo = new EditInfoContainer();
            // A supplied list wins, and the three single-element arguments are then ignored;
            // otherwise a one-element list is built from those three arguments.
            if (elementList != null)
            {
                editInfo.CpptElementList = elementList;
            }
            else
            {
                editInfo.CpptElementList = new List<CpptElement>();
                CpptElement element = new CpptElement();
                element.ElementName = targetElem;
                element.SrcOptionValue = srcOpt;
                element.DstOptionValue = dstOpt;
                editInfo.CpptElementList.Add(element);
            }
            editInfo.CPPT = CPPT;
            // The snapshot and the container both refer to the same element list object.
            return new CpptChangeCommand(new EditSnapShot(editInfo.CpptElementList, editInfo));

        }

        /// <summary>Clear selection state</summary>
        protected void ClearSelected()
        {
            // Clears all three selection levels. PageInfo must already be set, because these
            // properties read it without a null check.
            this.SelectedPhysicalPageCollection.Clear();
            this.SelectedLogicalPageCollection.Clear();
            this.SelectedImageInfoCollection.Clear();
        }

        /// <summary>縁無し印刷サポート用紙判定</summary>
        /// <param name="mediaType">用紙種別</param>
        /// <returns>Whether or not supports Borderless print</returns>
        protected bool IsBorderlessSupportedMedia(string mediaType)
        {
            // Looks for the borderless property among the media type's option properties. A media
            // type without that property counts as supported; only an explicit value other than
            // the supported one returns false.
            CanonPrintSchemaOption settingsList = CpptOperations.GetAllOption(CPPT, CPPTDefine.PAGE_MEDIA_TYPE, mediaType);
            for (int i = 0; i < settingsList.Properties.Count; i++)
            {
                if (settingsList.Properties[i].Name == CPPTDefine.OPTION_NAME_BORDERLESS)
                {
                    if (settingsList.Properties[i].Value != CPPTDefine.BORDERLESS_SUPPORTED)
                    {
                        return false;
                    }

                    return true;
                }
            }
            return true;
        }

        private ObservableCollection<LogicalPage> GetLogicalPageCollection()
        {
            // Flattens the element lists of all physical pages into a new collection on each call,
            // keeping only LogicalPage entries. Because PhysicalPageCollection is itself rebuilt
            // here, one read makes two full passes.
            ObservableCollection<LogicalPage> cpyLogicalPageCollection = new ObservableCollection<LogicalPage>();
            this.PhysicalPageCollection
                .Where(i => null != i?.PageElementCollection)
                .Select(i => i.PageElementCollection)
                .Aggregate(cpyLogicalPageCollection, (coll, i) =>
                 {
                     i.ToList().ForEach(j =>
                     {
                         if (j is LogicalPage)
                         {
                             LogicalPage logicalPage = (LogicalPage)j;
                             coll.Add(logicalPage);
                         }
                     });
                     return coll;
                 });

            return cpyLogicalPageCollection;
        }

        private ObservableCollection<ImageInfo> GetImageInfoCollection()
        {
            // Built from LogicalPageCollection, so one call rebuilds all three levels. Images
            // whose ImageFilePath is null or empty are left out, so SetColor and GetAlmTag never
            // see them.
            ObservableCollection<ImageInfo> cpyImageInfoCollection = new ObservableCollection<ImageInfo>();
            this.LogicalPageCollection
                .Where(i => null != i?.ObjectCollection)
                .Select(i => i.ObjectCollection)
                .Aggregate(cpyImageInfoCollection, (coll, i) =>
                 {
                     i.ToList().ForEach(j =>
                     {
                         if (j is ImageInfo)
                         {
                             ImageInfo imageInfo = (ImageInfo)j;
                             if (!string.IsNullOrEmpty(imageInfo.ImageFilePath))
                             {
                                 coll.Add(imageInfo);
                             }
                         }
                     });
                     return coll;
                 });

            return cpyImageInfoCollection;
        }

        /// <summary>PaperWidth値を取得する</summary>
        /// <returns>PaperWidth値</returns>
        protected virtual double GetPaperWidth()
        {
            // A custom size reads the width parameter, which is stored in micrometres, and
            // converts it to pixels. A named size reads the option's width property, which is
            // already given in pixels.
            string sizeDispName = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE);
            if (CpptOperations.GetNameFromDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, sizeDispName).Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                return SizeUnitConvertUtil.ConvertToPixel(CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH), SizeUnitTypes.Micrometer);
            }

            return CPPT.GetOptionPropertyByPixel(CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_WIDTH, sizeDispName);
        }

        /// <summary>PageHeight値を取得する</summary>
        /// <returns>PageHeight値</returns>
        protected virtual double GetPaperHeight()
        {
            // Same as GetPaperWidth, using the height parameter and the height property.
            string sizeDispName = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE);
            if (CpptOperations.GetNameFromDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, sizeDispName).Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                return SizeUnitConvertUtil.ConvertToPixel(CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT), SizeUnitTypes.Micrometer);
            }

            return CPPT.GetOptionPropertyByPixel(CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.PROP_SIZE_HEIGHT, sizeDispName);
        }

        /// <summary>Borderless印刷地帯を設定定する</summary>
        public void SetBorderlessState()
        {
            CanonPrintingPrintTicket cppt = this.CPPT;

            string ticketString = string.Empty;
            // Whether the ticket currently has borderless on decides whether it must be switched
            // temporarily below.
            bool isBorderless = cppt.GetCurrentName(CPPTDefine.PAGE_BORDERLESS).Equals(CPPTDefine.OPTION_NAME_BORDERLESS_ON);

            bool needRestore = false;

            // Changes border less on so that Borderless area can be got.
            if (!isBorderless)
            {
                // The whole ticket XML is saved before borderless is forced on, so the area can be
                // read in that state and everything restored afterwards.
                ticketString = this.CPPT.CurrentPrintTicketXml;
                cppt.SetElementSelectOption(CPPTDefine.PAGE_BORDERLESS, null, CPPTDefine.OPTION_NAME_BORDERLESS_ON);
                needRestore = true;
            }

            double offsetX = cppt.GetPropertyValueByPixel(CPPTDefine.BORDERLESS_PRINT_AREA, CPPTDefine.PROP_OFFSET_X);
            double offsetY = cppt.GetPropertyValueByPixel(CPPTDefine.BORDERLESS_PRINT_AREA, CPPTDefine.PROP_OFFSET_Y);
            // Negative offsets become positive, and the larger side is used for both. For example,
            // offsets of -3.2 and -4.0 pixels become 3.2 and 4.0, and the stored area is 4.0 by
            // 4.0.
            Size borderlessArea = new Size(Math.Abs(offsetX), Math.Abs(offsetY));
            double cur = Math.Max(borderlessArea.Width, borderlessArea.Height);
            borderlessArea.Width = borderlessArea.Height = cur;
            this.BorderlessArea = borderlessArea;

            if (needRestore)
            {
                // Restoring puts back the saved XML and then commits the result of Validate, so
                // the options return to how they were before borderless was forced on.
                this.CPPT.CurrentPrintTicketXml = ticketString;
                this.CPPT.Commit(this.CPPT.Validate());
            }
        }

        /// <summary>最大値を取得する</summary>
        /// <param name="values">The values.</param>
        /// <returns>最大値</returns>
        public double GetMaxValue(params double[] values)
        {
            // No arguments gives 0, not a minimum value. With (2, 7, 5) the running maximum goes
            // 2, then 7, then stays 7.
            if (values.Length == 0)
            {
                return 0;
            }

            double maxValue = values[0];
            for (int i = 1; i < values.Length; ++i)
            {
                maxValue = Math.Max(maxValue, values[i]);
            }

            return maxValue;
        }

        /// <summary>用紙サイズを変更する</summary>
        /// <param name="dstDispMediaSize">変更後用紙サイズ表示名</param>
        /// <param name="undoredo">変更前のMediaSizeに戻すかどうか</param>
        public virtual void MediaSizeChange(string dstDispMediaSize, bool undoredo = false)
        {
            // A null command means nothing changed, and then neither Do nor the MEDIA_SIZE_CHANGE
            // notification runs. The undoredo flag is passed on to Do.
            var command = GetMediaSizeChangeCommand(dstDispMediaSize);
            if (command != null)
            {
                OperationMgr.Do(command, undoredo);
                NotifyPropertyChanged("MEDIA_SIZE_CHANGE");
            }
        }

        /// <summary>用紙サイズ変更コマンド取得</summary>
        /// <param name="dstDispMediaSize">変更後用紙サイズ表示名</param>
        /// <param name="force">変更前と変更後のサイズが同じであっても、ここで処理を終了させない</param>
        /// <returns>コマンド</returns>
        protected CompositeCommands GetMediaSizeChangeCommand(string dstDispMediaSize, bool force = false)
        {
            // curMediaSize is the last requested display name, so the source comes from it rather
            // than from the ticket. Both names are converted to option names for the custom check.
            string srcMediaSize = CpptOperations.GetNameFromDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, curMediaSize);
            string dstMediaSize = CpptOperations.GetNameFromDispName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, dstDispMediaSize);

            // サイズ変更前後に変更がなければ実行しない。
            if (dstMediaSize.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                // 用紙サイズカスタムの場合、プレビュー幅が異なれば変更
                if (curMediaSize.Equals(dstDispMediaSize) && CurMicrometerCustomWidth == this.ElpSettingInfo.MicrometerCustomWidth && CurMicrometerCustomHeight == this.ElpSettingInfo.MicrometerCustomLength)
                {
                    curMediaSize = dstDispMediaSize;
                    return null;
                }
            }
            else if (curMediaSize.Equals(dstDispMediaSize) && !force)
            {
                // 用紙サイズカスタム以外の場合、プレビュー幅が異なれば変更
                curMediaSize = dstDispMediaSize;
                return null;
            }

            // Undoデータ作成
            EditInfoContainer editInfo = new EditInfoContainer();
            // For a custom source, the undo data also keeps the ticket's current width and height
            // parameters, so the custom dimensions can be put back.
            if (srcMediaSize == CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)
            {
                // カスタム用紙サイズの場合（変更前）
                editInfo.SrcMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE);
                editInfo.SrcCustomMediaSizeWidth = CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
                editInfo.SrcCustomMediaSizeLength = CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
            }
            else
            {
                // カスタム用紙サイズ以外の場合（変更前）
                editInfo.SrcMediaSize = curMediaSize;
            }

            // Redoデータ作成
            if (dstMediaSize == CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE)
            {
                // カスタム用紙サイズの場合（変更後）
                editInfo.DstMediaSize = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.PAGE_MEDIA_SIZE, CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE);
                editInfo.DstCustomMediaSizeLength = this.CurMicrometerCustomHeight;
                editInfo.DstCustomMediaSizeWidth = this.CurMicrometerCustomWidth;

                // The custom dimensions are written to the ticket directly here, before
                // SetCpptChangeCommand runs, so the ticket already holds the new width and height
                // while the command is being built.
                int orgWidth = CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
                int orgHeight = CpptOperations.GetParameterValue(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);

                // カスタム用紙サイズの場合、プレビュー幅が異なれば変更
                if (orgWidth != this.CurMicrometerCustomWidth)
                {
                    CpptOperations.SetElementProperty(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, this.CurMicrometerCustomWidth);
                }

                if (orgHeight != this.CurMicrometerCustomHeight)
                {
                    CpptOperations.SetElementProperty(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, this.CurMicrometerCustomHeight);
                }
            }
            else
            {
                // カスタム用紙サイズ以外の場合（変更後）
                editInfo.DstMediaSize = dstDispMediaSize;
            }
            editInfo.CPPT = CPPT;
            editInfo.SrcIsBorderless = IsBorderless;
            editInfo.PrinterMargin = this.PrinterMargin;
            editInfo.ElpSettingInfo = this.ElpSettingInfo;

            // Updated before the command is returned, so a caller that builds the command without
            // executing it still moves curMediaSize to the new name.
            curMediaSize = dstDispMediaSize;

            // UNDO情報の下に、
            // MediaSize関連の操作情報を入れていく。
            EditSnapShot mainCommand = new EditSnapShot(this.PageInfo, editInfo);
            CompositeCommands compositeCommand = new CompositeCommands(new List<EditSnapShot>());

            // The composite starts empty. The MediaSizeCommand is added first and the ticket
            // change command second.
            MediaSizeCommand pageCommand = new MediaSizeCommand(mainCommand);
            compositeCommand.SetListCommand(pageCommand);

            // Uses editInfo.DstMediaSize, which for a custom target is the custom display name
            // rather than dstDispMediaSize.
            SetCpptChangeCommand(compositeCommand, CPPTDefine.PAGE_MEDIA_SIZE, editInfo.DstMediaSize);
            return compositeCommand;
        }

        /// <summary>用紙種別を変更する</summary>
        /// <param name="dstDispMediaType">変更後用紙種別表示名</param>
        /// <param name="undoredo">変更前のMediaTypeに戻すかどうか</param>
        /// <returns>変更したかどうか</returns>
        public virtual bool MediaTypeChange(string dstDispMediaType, bool undoredo = false)
        {
            // Compares with the ticket's current display name, not with curMediaType. With
            // undoredo set, the command is built even when the media type is unchanged.
            if (CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.PAGE_MEDIA_TYPE).Equals(dstDispMediaType) && !undoredo)
            {
                // プレビュー操作と同じ種別の用紙サイズを連続で設定を行おうとした場合、
                // コマンドを作らず、IsModifyのマーキングも行わない
                curMediaType = dstDispMediaType;
                return false;
            }

            // The composite's only content is the ticket change added below. Building that change
            // already applies the new media type to CPPT, before Do runs.
            CompositeCommands cmd = new CompositeCommands(new List<EditSnapShot>());
            curMediaType = dstDispMediaType;

            SetCpptChangeCommand(cmd, CPPTDefine.PAGE_MEDIA_TYPE, dstDispMediaType);
            OperationMgr.Do(cmd, undoredo);
            NotifyPropertyChanged("MEDIA_TYPE_CHANGE");
            return true;
        }

        /// <summary>縁なし印刷切替を行う</summary>
        /// <param name="cppt">印刷設定情報</param>
        /// <param name="dstBorderless">変更する縁なし印刷情報</param>
        /// <param name="undoredo">変更前の縁なし印刷情報に戻すかどうか</param>
        [CLSCompliant(false)]
        public virtual void PageBorderlessChanged(CanonPrintingPrintTicket cppt, Borderless dstBorderless, bool undoredo = false)
        {
            // No property-changed name is raised here, unlike the other setters; IsBorderless
            // already notified while the command was being built.
            CompositeCommands compositeCommands = GetPageBorderlessCommand(cppt, dstBorderless);

            if (compositeCommands != null)
            {
                this.OperationMgr.Do(compositeCommands, undoredo);
            }
        }

        /// <summary>縁なし印刷切替コマンドを取得する</summary>
        /// <param name="cppt">印刷設定情報</param>
        /// <param name="dstBorderless">変更する縁なし印刷情報</param>
        /// <returns>複合コマンド</returns>
        [CLSCompliant(false)]
        public virtual CompositeCommands GetPageBorderlessCommand(CanonPrintingPrintTicket cppt, Borderless dstBorderless)
        {
            string dstBorderlessDispName = null;
            // Any value other than CobOn maps to the off option.
            if (dstBorderless == Borderless.CobOn)
            {
                dstBorderlessDispName = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.PAGE_BORDERLESS, CPPTDefine.OPTION_NAME_BORDERLESS_ON);
            }
            else
            {
                dstBorderlessDispName = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.PAGE_BORDERLESS, CPPTDefine.OPTION_NAME_BORDERLESS_OFF);
            }

            string curBorderlessDispName = CpptOperations.GetCurrentDispName(this.CPPT, CPPTDefine.PAGE_BORDERLESS);

            //変更前と同じ場合は処理を行わない
            if (dstBorderlessDispName.Equals(curBorderlessDispName))
            {
                // Compared as display names. An unchanged state returns null and leaves
                // IsBorderless as it is.
                return null;
            }

            //変更先の設定値を名称で取得
            var isBorderless = CpptOperations.GetNameFromDispName(this.CPPT, CPPTDefine.PAGE_BORDERLESS, dstBorderlessDispName);

            // IsBorderless is updated when the command is built rather than when it runs, so it
            // already reports the new state before Do is called.
            this.IsBorderless = isBorderless.Equals(CPPTDefine.OPTION_NAME_BORDERLESS_ON);

            CompositeCommands compositeCommands = new CompositeCommands(new List<EditSnapShot>());
            SetCpptChangeCommand(compositeCommands, CPPTDefine.PAGE_BORDERLESS, dstBorderlessDispName);

            return compositeCommands;
        }

        /// <summary>綴じ方向を設定する</summary>
        /// <param name="gutterEdge">綴じ方向</param>
        public virtual void SetGutterEdge(GutterEdge gutterEdge)
        {
            // This entry point always passes undoredo false, and notifies only when a command was
            // recorded.
            if (SetGutterEdgeProc(gutterEdge, false))
            {
                NotifyPropertyChanged("GUTTEREDGE_CHANGE");
            }
        }

        /// <summary>
        /// 綴じ方向を設定する
        /// </summary>
        /// <param name="gutterEdge">綴じ方向</param>
        /// <param name="undoredo">変更前の綴じ方向に戻すかどうか</param>
        protected bool SetGutterEdgeProc(GutterEdge gutterEdge, bool undoredo)
        {
            // The binding option name depends on the orientation, so the same GutterEdge can map
            // to different ticket names in portrait and in landscape.
            string orientation = this.CPPT.GetCurrentName(CPPTDefine.PAGE_ORIENTATION);
            var gutterEdgeOptName = this.CPPT.GetGutterEdgeOptName(orientation, gutterEdge);

            string srcGutterEdgeName = CpptOperations.GetCurrentDispName(CPPT, CPPTDefine.BIND_ALL_DOCUMENTS);
            string curGutterEdgeDispName = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.BIND_ALL_DOCUMENTS, gutterEdgeOptName);

            // Compared as display names. No change returns false, and no command is recorded.
            if (srcGutterEdgeName.Equals(curGutterEdgeDispName))
            {
                return false;
            }

            // 綴じ方向PrintPageにアタッチするため、
            // 複数ページにAttachできるようにここだけcompositeを使用する。
            CompositeCommands compositeCommand = new CompositeCommands(new List<EditSnapShot>());

            // UNDO情報の下に、
            // 綴じ方向関連の操作情報を入れていく。
            EditInfoContainer elpEditInfo = new EditInfoContainer();
            elpEditInfo.ElpSettingInfo = ElpSettingInfo;
            elpEditInfo.ElpElementName = "SelectedGutterEdge";
            elpEditInfo.SrcOption = this.ElpSettingInfo.SelectedGutterEdge;
            elpEditInfo.DstOption = gutterEdge;
            EditSnapShot elpMainCommand = new EditSnapShot(this.PageInfo, elpEditInfo);
            ElpInfoChangeCommand elpPageCommand = new ElpInfoChangeCommand(elpMainCommand);
            compositeCommand.SetListCommand(elpPageCommand);
            // The ElpSettingInfo change is added before the ticket change, and
            // SetCpptChangeCommand applies the new binding to CPPT while it builds its command.
            SetCpptChangeCommand(compositeCommand, CPPTDefine.BIND_ALL_DOCUMENTS, curGutterEdgeDispName);

            // Read after the binding option has been set on the ticket, so it reflects the
            // ticket's duplex value at that point.
            string srcDuplex = this.CPPT.GetCurrentName(CPPTDefine.DUPLEX_ALL_DOCUMENTS);

            // Only for two-sided printing: a duplex command and a second binding command are
            // appended when the binding requires a different duplex edge than the current one.
            if (srcDuplex != CPPTDefine.DUPLEX_ALL_DOCUMENTS_ONESIDED)
            {
                CpptChangeCommand gutterEdgeCommand = this.CreateCpptCommand(CPPTDefine.BIND_ALL_DOCUMENTS, srcGutterEdgeName, curGutterEdgeDispName);
                CpptChangeCommand duplexCommand = this.getCpptDuplexCommand(srcDuplex, gutterEdgeOptName);
                if (duplexCommand != null)
                {
                    compositeCommand.SetListCommand(duplexCommand, gutterEdgeCommand);
                }
            }
            // The composite is pushed even when it holds only the ElpSettingInfo and ticket
            // commands added above.
            this.OperationMgr.Do(compositeCommand, undoredo);
            return true;
        }

        /// <summary>両面設定を行う</summary>
        /// <param name="duplex">両面設定情報</param>
        /// <param name="undoredo">変更前の両面設定情報に戻すかどうか</param>
        public virtual void DocumentDuplexChanged(Duplex duplex, bool undoredo = false)
        {
            if (DocumentDuplexChangedProc(duplex, undoredo))
            {
                NotifyPropertyChanged("DUPLEX_CHANGE");
            }
        }

        /// <summary>両面設定を行うのが</summary>
        /// <param name="duplex">両面設定情報</param>
        /// <param name="undoredo">変更前の両面設定情報に戻すかどうか</param>
        protected bool DocumentDuplexChangedProc(Duplex duplex, bool undoredo)
        {
            // Returns true on every path, so DocumentDuplexChanged raises DUPLEX_CHANGE after
            // every call, whether or not a command was recorded.
            CompositeCommands compositeCommand = new CompositeCommands(new List<EditSnapShot>());

            var duplexOptName = this.CPPT.GetDuplexOptName(duplex);
            string srcDuplex = CpptOperations.GetCurrentName(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS);
            string srcDuplexDispName = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS, srcDuplex);
            string curDuplexDispName = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS, duplexOptName);

            /***********************************
            * Set DUPLEX_ALL_DOCUMENTS option.
            * *********************************/
            SetCpptChangeCommand(compositeCommand, CPPTDefine.DUPLEX_ALL_DOCUMENTS, curDuplexDispName);

            // The command is recorded only when the ticket part holds entries or undoredo is set,
            // and only when ElpSettingInfo.SelectedDuplex differs from the requested value.
            if (compositeCommand.GetListCommand().Count != 0 || undoredo == true)
            {
                if (!this.ElpSettingInfo.SelectedDuplex.Equals(duplex))
                {
                    EditInfoContainer elpEditInfo = new EditInfoContainer();
                    elpEditInfo.ElpSettingInfo = ElpSettingInfo;
                    elpEditInfo.ElpElementName = "SelectedDuplex";
                    elpEditInfo.SrcOption = this.ElpSettingInfo.SelectedDuplex;
                    elpEditInfo.DstOption = duplex;
                    EditSnapShot elpMainCommand = new EditSnapShot(this.PageInfo, elpEditInfo);
                    ElpInfoChangeCommand elpPageCommand = new ElpInfoChangeCommand(elpMainCommand);
                    compositeCommand.SetListCommand(elpPageCommand);

                    this.OperationMgr.Do(compositeCommand, undoredo);
                }
            }
            return true;
        }

        /// <summary>ページ方向を切り替える</summary>
        /// <param name="dstDispPageOrientation">変更後のページ方向表示名</param>
        /// <param name="undoredo">変更前のページ方向に戻すかどうか</param>
        public virtual void PageOrientationChange(string dstDispPageOrientation, bool undoredo = false)
        {
            // Same pattern as MediaSizeChange: a null command skips both Do and the
            // PAGE_ORIENTATION_CHANGE notification.
            var command = GetPageOrientationChangeCommand(dstDispPageOrientation);
            if (command != null)
            {
                OperationMgr.Do(command, undoredo);
                NotifyPropertyChanged("PAGE_ORIENTATION_CHANGE");
            }
        }

        /// <summary>ページ方向設定コマンド取得</summary>
        /// <param name="dstDispPageOrientation">変更後ページ方向表示名</param>
        /// <param name="disable">変更前をUndo、変更後をRedoのコマンドとして保持していない、コマンドのみ</param>
        /// <returns>コマンド</returns>
        protected CompositeCommands GetPageOrientationChangeCommand(string dstDispPageOrientation, bool disable = false)
        {
            var dstOrientationOptName = CpptOperations.GetNameFromDispName(CPPT, CPPTDefine.PAGE_ORIENTATION, dstDispPageOrientation);
            // Compares option names against the ticket. With disable set, a command is built even
            // for the current orientation.
            if (CpptOperations.GetCurrentName(CPPT, CPPTDefine.PAGE_ORIENTATION).Equals(dstOrientationOptName) && !disable)
            {
                curPageOrientation = dstDispPageOrientation;
                return null;
            }

            // CompositeCommand
            var allComposCmds = new List<EditSnapShot>();

            // UNDO情報の下に、
            // ページ方向イベントの操作情報を入れていく。
            EditInfoContainer editContainer = new EditInfoContainer();
            // At least one physical page must exist, or the indexer throws, and its first element
            // must be a LogicalPage, or OwnerLogicalPage ends up null.
            editContainer.OwnerLogicalPage = PhysicalPageCollection[0].PageElementCollection[0] as LogicalPage;
            // This snapshot carries no PageInfo and seeds the composite's list.
            EditSnapShot orientationMainCommand = new EditSnapShot(null, editContainer);
            allComposCmds.Add(orientationMainCommand);

            // 括りクラス(Command全部の個数分)
            CompositeCommands compositeCommand = new CompositeCommands(allComposCmds);

            // Pageイベントが必要な場合にのみ格納
            var pageComposCmds = new List<EditSnapShot>();
            EditInfoContainer editInfo = new EditInfoContainer();
            editInfo.SrcOrientation = curPageOrientation;
            editInfo.DstOrientation = dstDispPageOrientation;
            // With disable set, no PaperOrientationCommand is added and curPageOrientation stays
            // as it was, so the composite carries only the ticket and binding changes.
            if (!disable)
            {
                curPageOrientation = dstDispPageOrientation;
                EditSnapShot mainCommand = new EditSnapShot(this.PageInfo, editInfo);
                pageComposCmds.Add(mainCommand);
                PaperOrientationCommand pageCommand = new PaperOrientationCommand(pageComposCmds);

                compositeCommand.SetListCommand(pageCommand);
            }

            // Applies the orientation to CPPT and records the before and after values of every
            // listed ticket element that changed as a result.
            SetCpptChangeCommand(compositeCommand, CPPTDefine.PAGE_ORIENTATION, dstDispPageOrientation);

            // 綴じ方向を自前でセットしてからCPPに問い合わせた方が確実
            dstOrientationOptName = CpptOperations.GetNameFromDispName(CPPT, CPPTDefine.PAGE_ORIENTATION, dstDispPageOrientation);

            // 綴じ方向の変更
            string srcGutterEdge = CpptOperations.GetCurrentName(CPPT, CPPTDefine.BIND_ALL_DOCUMENTS);
            // The binding is read after the new orientation has been set. First throws when that
            // name is missing from the table for the new orientation, and an empty binding skips
            // the ElpSettingInfo update.
            if (!string.IsNullOrEmpty(srcGutterEdge))
            {
                GutterEdge curGutterEdge = GutterEdge.CobTop;

                if (dstOrientationOptName.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_P))
                {
                    curGutterEdge = CPPTDefine.BIND_ALL_DOCUMENTS_PORTRAIT.First(key => key.Value == srcGutterEdge).Key;
                }
                else
                {
                    curGutterEdge = CPPTDefine.BIND_ALL_DOCUMENTS_LANDSCAPE.First(key => key.Value == srcGutterEdge).Key;
                }

                var elpEditInfo = new EditInfoContainer();
                elpEditInfo.ElpSettingInfo = ElpSettingInfo;
                elpEditInfo.ElpElementName = "SelectedGutterEdge";
                elpEditInfo.SrcOption = this.ElpSettingInfo.SelectedGutterEdge;
                elpEditInfo.DstOption = curGutterEdge;
                var elpMainCommand = new EditSnapShot(this.PageInfo, elpEditInfo);
                var elpPageCommand = new ElpInfoChangeCommand(elpMainCommand);
                compositeCommand.SetListCommand(elpPageCommand);
            }
            return compositeCommand;
        }

        /// <summary>CPPTで綴じ方向名称に変更がある場合は影響する項目を取得</summary>
        /// <param name="changeOptionName">変更項目名</param>
        /// <param name="changeOptionValue">変更後オプション設定値</param>
        /// <returns>競合する設定一覧</returns>
        public List<CpptElement> GetConflictedValueList(string changeOptionName, string changeOptionValue)
        {
            // This method changes the ticket: when the requested display value differs from the
            // current one, the option is set on CPPT here, so the returned list describes a change
            // that has already been applied.
            CanonPrintingPrintTicket key = this.CPPT;
            List<CpptElement> oldCpptStatus = new List<CpptElement>();
            List<CpptElement> newCpptStatus;

            // 印刷設定取得 Src
            foreach (string cppt in CPPTDefine.SETTINGCPPTLIST)
            {
                CpptElement cpptElem = new CpptElement();
                cpptElem.ElementName = cppt;
                // Takes a snapshot of the display name of every element in SETTINGCPPTLIST before
                // the change.
                cpptElem.SrcOptionValue = this.CPPT.GetCurrentDispName(cppt);
                oldCpptStatus.Add(cpptElem);
            }

            // CPPT 印刷設定取得 Current
            // 変更予定の名称が異なるかを確認
            if (!CpptOperations.GetCurrentDispName(key, changeOptionName).Equals(changeOptionValue))
            {
                // Skipped when the value already matches, and then the list returned below is
                // empty.
                CpptOperations.SetElementSelectOption(key, changeOptionName, changeOptionValue);
            }

            // 印刷設定取得 Dist
            newCpptStatus = new List<CpptElement>();
            // The second pass walks the same list by index and reuses the element objects from the
            // first pass, so SETTINGCPPTLIST must not change between the two loops.
            for (int i = 0; i < CPPTDefine.SETTINGCPPTLIST.Count; ++i)
            {
                string settingCppt = CPPTDefine.SETTINGCPPTLIST[i];
                var cpptElement = oldCpptStatus[i];
                cpptElement.ElementName = settingCppt;
                cpptElement.DstOptionValue = CpptOperations.GetCurrentDispName(key, settingCppt);
                // Only elements whose display value moved are returned. For example, if setting
                // one option makes the ticket change another listed option as well, two entries
                // come back.
                if (cpptElement.SrcOptionValue != cpptElement.DstOptionValue)
                {
                    newCpptStatus.Add(cpptElement);
                }
            }
            return newCpptStatus;
        }

        /// <summary>CPPT印刷設定変更に関するコマンドを追加</summary>
        /// <param name="cmd">対象編集コマンド</param>
        /// <param name="changeOptionName">変更項目名</param>
        /// <param name="changeOptionValue">変更後オプション設定値</param>
        public void SetCpptChangeCommand(CompositeCommands cmd, string changeOptionName, string changeOptionValue)
        {
            List<CpptElement> cpptElementList = new List<CpptElement>();

            //変更前バックアップと変更後の印刷設定をセット
            cpptElementList = GetConflictedValueList(changeOptionName, changeOptionValue);

            //印刷設定変更コマンドを追加
            CpptChangeCommand printChangeCommand = CreateCpptCommand(null, null, null, cpptElementList);
            // A CpptChangeCommand is appended even when the element list is empty.
            cmd.SetListCommand(printChangeCommand);
        }

        /// <summary>CPPT値を書き換えるコマンドを返す</summary>
        /// <param name="srcDuplex">src duplex</param>
        /// <param name="dstGutterName">Gutter name.</param>
        /// <returns>コマンド</returns>
        public CpptChangeCommand getCpptDuplexCommand(string srcDuplex, string dstGutterName)
        {
            // 綴じ方向値を元に有効な両面設定値を計算
            string dstDuplex = null;
            // Decided by a substring test on the binding option name: a name containing the
            // long-edge option name maps to two-sided long edge, and anything else maps to
            // two-sided short edge.
            if (dstGutterName.Contains(CPPTDefine.OPTION_NAME_LONGEDGE))
            {
                dstDuplex = CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG;
            }
            else
            {
                // 短辺とじの場合
                dstDuplex = CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_SHORT;
            }

            // 変更前両面設定と判定値が等しければ処理終了 Undo/Redo一覧には追加しない
            if (srcDuplex.Equals(dstDuplex))
            {
                // Returns null when the duplex already matches, so callers add nothing.
                return null;
            }

            // 綴じ方向のコンボボックスを更新するために変更前と変更後のインスタンスを作成
            CpptChangeCommand duplexCommand;
            string srcDuplexDispName = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS, srcDuplex);
            string dstDuplexDispName = CpptOperations.GetDispNameFromName(this.CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS, dstDuplex);
            // Source and destination are passed as display names, converted from the option names
            // above.
            duplexCommand = this.CreateCpptCommand(CPPTDefine.DUPLEX_ALL_DOCUMENTS, srcDuplexDispName, dstDuplexDispName, null);

            return duplexCommand;
        }

        /// <summary>両面印刷に変更可能か</summary>
        /// <returns>true/false</returns>
        public bool DuplexChangeEnable()
        {
            // Result of GetConstrainedValue for the two-sided long-edge option only; short edge is
            // not consulted.
            return CpptOperations.GetConstrainedValue(CPPT, CPPTDefine.DUPLEX_ALL_DOCUMENTS, CPPTDefine.DUPLEX_ALL_DOCUMENTS_TWOSIDED_LONG);
        }

        /// <summary>両面自動が設定可能かの判断</summary>
        /// <returns>Return true if this instance can change to duplex; otherwise, false.</returns>
        public bool IsDuplexAutomatic()
        {
            // Decided only by whether the ticket returns an option for the automatic duplex mode
            // display name; any non-null result gives true.
            string duplexAutomaticDispName = CpptOperations.GetDispNameFromName(CPPT, CPPTDefine.DUPLEX_MODE, CPPTDefine.DUPLEX_MODE_AUTOMATIC);
            var resource = CpptOperations.GetAllOption(CPPT, CPPTDefine.DUPLEX_MODE, duplexAutomaticDispName);
            if (resource == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>両面自動で設定する用紙サイズに対応しているかの判断</summary>
        /// <returns>Return true if this instance can change to duplex; otherwise, false.</returns>
        public bool IsDuplexAutomaticSupportMediaSize()
        {
            bool isDuplex = true;
            // A disabled duplex mode state gives false without a constraint check; otherwise
            // DuplexChangeEnable decides.
            if (CpptOperations.GetPropertyValueString(CPPT, CPPTDefine.DUPLEX_MODE, CPPTDefine.DUPLEX_MODE_PROPERTY_STATE).Equals(CPPTDefine.DUPLEX_MODE_PROPERTY_STATE_DISABLE))
            {
                isDuplex = false;
            }
            else
            {
                isDuplex = this.DuplexChangeEnable();
            }

            return isDuplex;
        }


        /// <summary>GetBorderlessEnabled</summary>
        /// <returns>/true/false/</returns>
        public bool GetBorderlessEnabled()
        {
            CanonPrintingPrintTicket cppt = this.CPPT;
            // Converts the borderless-on option name to its display name and back again. The
            // result is true when the round trip yields the on option name once more.
            string defaultBorderless = CpptOperations.GetDispNameFromName(cppt, CPPTDefine.PAGE_BORDERLESS, CPPTDefine.OPTION_NAME_BORDERLESS_ON);
            if (CpptOperations.GetNameFromDispName(cppt, CPPTDefine.PAGE_BORDERLESS, defaultBorderless).Equals(CPPTDefine.OPTION_NAME_BORDERLESS_ON))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing in this class, so adding images has no effect unless a subclass overrides
        /// it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "CS00016")]
        public virtual void AddImageInfo(List<ImageInfo> imageInfoList)
        {
        }
    }
}
