/*
 * Picks a local print queue, wraps its default print ticket in a CanonPrintingPrintTicket, and
 * exposes the driver's capability lists, margins and default paper limits through change-notifying
 * properties. The constructor and the Queue setter run the same chain: they take a queue, build
 * the CPPT from its default ticket, commit factory defaults and collect PrinterDefaultValues. The
 * setter also swaps in a fresh ELPSettingInfo and empties the per-mode store. Each per-mode
 * ModelSetting holds ELP settings plus ticket XML; SaveModelSetting fills it and GetModelSetting
 * returns it, and ModelSetting disposes its ELP settings along with itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using Canon.IJ.PrinterExtensionLibrary;
using Elp.Common;
using Elp.Defines;
using Elp.Log;
using Elp.Util;
using Microsoft.Win32;
using Drawing = System.Drawing;

namespace Elp.Config {
    /// <summary>
    /// 印刷設定クラス
    /// </summary>
    public class PrintSettingInfo : BindableBase {
        /// <summary>
        /// ELP 印刷設定クラス
        /// </summary>
        private ELPSettingInfo elpInfo;

        /// <summary>
        /// プリントキュー
        /// </summary>
        private PrintQueue queue;

        /// <summary>
        /// CPPT拡張クラス
        /// </summary>
        private CanonPrintingPrintTicket cppt;

        /// <summary>
        /// プリンターキュー一覧
        /// </summary>
        private ObservableCollection<PrintQueue> printQueueCollection;

        /// <summary>
        /// Color Mode
        /// </summary>
        private OutputColor colorMode;

        /// <summary>
        /// モデルごとの印刷設定
        /// </summary>
        /// <value>印刷設定</value>
        public Dictionary<EnumModeType, ModelSetting> modelSetting { get; protected set; }

        /// <summary>
        /// 印刷可能な余白
        /// </summary>
        /// <value>余白情報</value>
        public Thickness PrinterMargin { get; set; }

        /// <summary>
        /// 印刷設定クラスの
        /// ELP設定、CPPT拡張クラスを構築します。
        /// </summary>
        /// <param name="savedQueueName">保存されたキュー名</param>
        public PrintSettingInfo(string savedQueueName) {
            Logger.WriteLineFunctionStart();
            this.SavedQueueName = savedQueueName;

            // When no queue survives the filtering in GetPrintQueues, queue and CPPT stay null and
            // PrinterDefaultValues is never set, so anything reading them must cope with that
            // state.
            printQueueCollection = GetPrintQueues();
            if (printQueueCollection.Any()) {
                // The queue has to be chosen first, because CreateCppt builds the CPPT from this
                // queue's default ticket and SetPrinterDefaultValues then reads that CPPT.
                queue = GetPrintQueue();
                CreateCppt();
                SetPrinterDefaultValues();
            }

            colorMode = OutputColor.Color;
            elpInfo = new ELPSettingInfo();

            // There is exactly one slot per layout mode; SaveModelSetting and GetModelSetting act
            // only on these three keys, and any other mode finds nothing.
            modelSetting = new Dictionary<EnumModeType, ModelSetting>();
            modelSetting.Add(EnumModeType.PictureDocument, new ModelSetting());
            modelSetting.Add(EnumModeType.FreeLayout, new ModelSetting());
            modelSetting.Add(EnumModeType.Poster, new ModelSetting());
            Logger.WriteLineFunctionEnd();
        }

        /// <summary>
        /// 保存されたプリントキュー名を取得、設定
        /// </summary>
        /// <value>プリントキュー名</value>
        public string SavedQueueName { get; set; }

        /// <summary>
        /// プリントキューを取得、設定
        /// </summary>
        public PrintQueue Queue {
            get { return queue; }
            set {
                // Refresh reloads the queue's properties before the CPPT is rebuilt from its
                // DefaultPrintTicket; with a null value the refresh is skipped and CreateCppt
                // keeps the previous CPPT.
                queue = value;
                queue?.Refresh();
                CreateCppt();
                if (CPPT != null) {
                    SetPrinterDefaultValues();
                }
                // Switching printer discards the current ELP settings, and the ELPInfo setter
                // disposes the old instance.
                ResetElpInfo();
                // Listeners of this notification run before the per-mode slots below are replaced,
                // so during the event they still see the entries saved for the previous printer.
                NotifyPropertyChanged("Queue");
                // A snapshot belongs to one printer, so all three slots are replaced with empty
                // ModelSetting objects.
                foreach (var oldSetting in modelSetting.Values) {
                    oldSetting.Dispose();
                }
                modelSetting.Clear();
                modelSetting.Add(EnumModeType.PictureDocument, new ModelSetting());
                modelSetting.Add(EnumModeType.FreeLayout, new ModelSetting());
                modelSetting.Add(EnumModeType.Poster, new ModelSetting());
            }
        }

        /// <summary>
        /// Canon PrintingPrintTicketクラスを取得、設定
        /// </summary>
        [CLSCompliant(false)]
        public CanonPrintingPrintTicket CPPT {
            get { return cppt; }
            set {
                cppt = value;
                NotifyPropertyChanged("CPPT");
            }
        }

        /// <summary>
        /// ELP印刷設定情報を取得、設定
        /// </summary>
        public ELPSettingInfo ELPInfo {
            get { return elpInfo; }
            set {
                // The outgoing instance is disposed here, so nothing may keep using an
                // ELPSettingInfo after it has been replaced; SaveModelSetting stores a new
                // instance built from the live one, so a snapshot is not this instance.
                if (elpInfo != null) {
                    elpInfo.Dispose();
                }

                elpInfo = value;
                NotifyPropertyChanged("ELPInfo");
            }
        }

        /// <summary>
        /// Stores into the slot for modeType a new ELPSettingInfo built from ELPInfo plus the
        /// CPPT's current ticket XML, overwriting what was there. A mode without a slot is ignored,
        /// and a null CPPT throws NullReferenceException.
        /// </summary>
        public void SaveModelSetting(EnumModeType modeType) {
            ModelSetting modelSetting = null;
            this.modelSetting.TryGetValue(modeType, out modelSetting);
            if (modelSetting != null) {
                modelSetting.ElpInfo?.Dispose();
                modelSetting.ElpInfo = new ELPSettingInfo(this.ELPInfo); ;
                modelSetting.CpptXml = this.CPPT.CurrentPrintTicketXml;
            }
        }

        /// <summary>
        /// Returns the stored snapshot object itself, so changes to it change the stored entry; a
        /// mode without a slot gives null.
        /// </summary>
        public ModelSetting GetModelSetting(EnumModeType modeType) {
            ModelSetting modelSetting = null;
            this.modelSetting.TryGetValue(modeType, out modelSetting);
            return modelSetting;
        }

        /// <summary>
        /// プリンターキュー一覧を取得、設定
        /// </summary>
        public ObservableCollection<PrintQueue> PrintQueueCollection {
            get { return printQueueCollection; }
            set {
                printQueueCollection = value;
                NotifyPropertyChanged("PrintQueueCollection");
            }
        }

        /// <summary>
        /// Color Modeを取得、設定
        /// </summary>
        public OutputColor ColorMode {
            get { return colorMode; }
            set {
                colorMode = value;
                NotifyPropertyChanged("ColorMode");
            }
        }

        /// <summary>
        /// isPrintEmptyPageを取得、設定
        /// </summary>
        public bool IsPrintEmptyPage {
            // Reads and writes straight through to the current ELPInfo, so the value is lost when
            // a queue change replaces that instance.
            get { return ELPInfo.IsPrintEmptyPage; }
            set { ELPInfo.IsPrintEmptyPage = value; }
        }

        /// <summary>
        /// Size情報を取得します
        /// </summary>
        public List<string> SizeDictionary {
            // These lists are fetched from the CPPT on every get and nothing is cached, so after a
            // queue change they report the new printer's capabilities.
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_MEDIA_SIZE); }
        }

        /// <summary>
        /// Media情報を取得します
        /// </summary>
        public List<string> MediaDictionary {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_MEDIA_TYPE); }
        }

        /// <summary>
        /// Color情報を取得します
        /// </summary>
        public List<string> ColorModeDictionary {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_OUTPUT_COLOR); }
        }

        /// <summary>
        /// Quality情報を取得します
        /// </summary>
        public List<string> QualityDic {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_OUTPUT_QUALITY); }
        }

        /// <summary>
        /// JobInputBin情報を取得します
        /// </summary>
        public List<string> JobInputBinDic {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.JOB_INPUT_BIN); }
        }

        /// <summary>
        /// JobCollate情報を取得します
        /// </summary>
        public List<string> JobCollateDic {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.DOCUMENT_COLLATE); }
        }

        /// <summary>
        /// JobRollWidth情報を取得します
        /// </summary>
        public List<string> JobRollWidthDic {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_MEDIA_SIZE); }
        }

        /// <summary>
        /// Page Output Orientation Dictionary情報を取得します
        /// </summary>
        public List<string> PageOrientationDic {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_ORIENTATION); }
        }

        /// <summary>
        /// Page Borderless情報を取得します
        /// </summary>
        public List<string> PageBorderlessDic {
            get { return CpptOperations.GetCapabilitiesCollectionString(CPPT, CPPTDefine.PAGE_BORDERLESS); }
        }

        /// <summary>
        /// Rebuilt by SetPrinterDefaultValues each time factory defaults are committed to the CPPT;
        /// stays null until a queue exists.
        /// </summary>
        public PrinterDefaultSettings PrinterDefaultValues { get; set; }

        /// <summary>
        /// プリンターキュー一覧を取得します
        /// </summary>
        /// <returns>プリンターキュー一覧</returns>
        public static ObservableCollection<PrintQueue> GetPrintQueues() {
            // 指定したサーバーから取得するプリンターキューの種類を指定する
            LocalPrintServer lps = new LocalPrintServer();
            // Terminal-server queues are enumerated here only to collect their full names, which
            // the filter below removes from the full local list.
            var flags = new[] {
                EnumeratedPrintQueueTypes.TerminalServer
            };
            var queues = lps.GetPrintQueues(flags);
            // フル機能の主要プリンタで印刷できないプリンタをチェックする
            // Passthrouge
            var redirectedPrinterNames = queues.Select(t => t.FullName);
            var src = Encoding.GetEncoding("utf-16");
            var dest = Encoding.Unicode;

            // Starts from all local queues, drops the terminal-server ones, then keeps a queue
            // unless its driver has a registry subkey whose support-version value is newer than
            // this assembly's version.
            return lps.GetPrintQueues()
                .Where(queue => !redirectedPrinterNames.Contains(queue.FullName))
                .Where(queue => {
                    StringBuilder sb = new StringBuilder();
                    if (Environment.Is64BitOperatingSystem) {
                        // The subkey path is a PrintDefines format string filled with the driver
                        // name; the 64-bit or 32-bit form is chosen by the OS bitness.
                        sb.AppendFormat(PrintDefines.REGKEY_LM_SUBLEY_X64, queue.QueueDriver.Name);
                    } else {
                        sb.AppendFormat(PrintDefines.REGKEY_LM_SUBLEY_X86, queue.QueueDriver.Name);
                    }

                    RegistryKey subKey = Registry.LocalMachine.OpenSubKey(sb.ToString(), false);
                    // A driver without the subkey, or whose version value is missing or empty, is
                    // not restricted and stays in the list.
                    if (subKey == null) {
                        return true;
                    }

                    var inumVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    var regVersion = subKey.GetValue(PrintDefines.REGVALUE_SUPPORTVERSION_NAME, "").ToString();
                    subKey.Close();
                    if (regVersion.Equals("")) {
                        return true;
                    }

                    try {
                        // レジストリに設定されている値がAssemblyVersionのフォーマットに従っていない可能性に備えてエラー処理
                        Version chkVersion = new Version(regVersion.ToString());
                        if (inumVersion.CompareTo(chkVersion) >= 0) {
                            return true;
                        }
                    } catch {
                        return true;
                    }

                    return false;
                })
                .Select(t => lps.GetPrintQueue(t.FullName))
                .Aggregate(new ObservableCollection<PrintQueue>(), (dstCollection, item) => {
                    dstCollection.Add(lps.GetPrintQueue(item.FullName));
                    return dstCollection;
                });
        }

        /// <summary>
        /// 現在のキューの指定位置の文字列情報を取得します。
        /// </summary>
        /// <param name="elementName">項目名</param>
        /// <returns>指定要素の文字列</returns>
        public string GetSelectedElementString(string elementName) {
            return CpptOperations.GetCurrentDispName(CPPT, elementName);
        }

        public List<string> GetCapabilitiesCollectionString(string elementName) {
            return CpptOperations.GetCapabilitiesCollectionString(CPPT, elementName);
        }

        /// <summary>
        /// ユーザドライバの余白を取得
        /// </summary>
        /// <param name="CPPT">CanonPrintingPrintTicketCPPTオブジェクト</param>
        /// <returns>IN/Outへの設定値</returns>
        [CLSCompliant(false)]
        public Thickness GetCurPrinterMargin(CanonPrintingPrintTicket CPPT) {
            // Besides returning it, overwrites PrinterMargin with the margin reported by the given
            // CPPT, which may differ from the one this object holds.
            PrinterMargin = CPPT.GetPrinterMargin();
            return PrinterMargin;
        }

        /// <summary>
        /// CPPTから印刷可能なサイズを取得
        /// </summary>
        /// <param name="CPPT"></param>
        /// <returns>サイズ情報</returns>
        [CLSCompliant(false)]
        public Size GetCurPaperSize(CanonPrintingPrintTicket CPPT) {
            // Reads the default width and height, in pixels, from this object's CPPT through
            // GetPrintableSize.
            return GetPrintableSize(CPPTDefine.PROP_DEF_VALUE);
        }

        /// <summary>
        /// プリンターの初期値を設定
        /// </summary>
        private void SetPrinterDefaultValues() {
            // cpptをプリンタのデフォルト設定に設定する。
            CPPT.Commit(CPPT.GetFactoryDefaultPrintTicket());

            // プリンタのデフォルト設定から値を取得する。
            PrinterMargin = CPPT.GetPrinterMargin();

            // 印刷可能サイズ情報を取得する
            Size printableSizeMin = GetPrintableSize(CPPTDefine.PROP_MIN_VALUE);
            // Min and max sizes come from the same page-media width and height properties and
            // differ only in the attribute read. They reflect the factory-default ticket committed
            // just above.
            Size printableSizeMax = GetPrintableSize(CPPTDefine.PROP_MAX_VALUE);

            // 巻取り幅/長さの最小値、最大値を取得する
            int rollWidthMin = CPPT.GetPaperMinWidth(89000); // in micro
            int rollWidthMax = CPPT.GetPaperMaxWidth(432000);
            int rollLengthMin = CPPT.GetPaperMinLength(89000);
            int rollLengthMax = CPPT.GetPaperMaxLength(1200000);

            // 用紙幅/長さのデフォルト値を取得する。
            int rollWidthDef = CPPT.GetPaperDefWidth(210000);
            int rollLengthDef = CPPT.GetPaperDefLength(297000);

            // メディア名のデフォルト値を取得する。
            string rollMediatype = CPPT.GetDefMediaType();
            string rollMediaSize = CPPT.GetDefMediaSize();

            // Everything gathered here replaces the previous PrinterDefaultSettings, so after a
            // queue change the limits come from the newly committed factory ticket.
            PrinterDefaultValues = new PrinterDefaultSettings(PrinterMargin,
                printableSizeMin,
                printableSizeMax,
                rollWidthMin,
                rollWidthMax,
                rollLengthMin,
                rollLengthMax,
                rollWidthDef,
                rollLengthDef,
                rollMediatype,
                rollMediaSize);
        }

        /// <summary>
        /// ユーザー設定のVivid Document Modeを取得します
        /// </summary>
        /// <returns>Vivid Document Modeの設定名</returns>
        public string GetUserDefVividDocumentMode() {
            // Builds a temporary CPPT from the queue's UserPrintTicket rather than the
            // DefaultPrintTicket behind CPPT, so it reports the per-user driver setting, not the
            // value being edited; a null queue throws.
            return CpptOperations.GetCurrentName(new CanonPrintingPrintTicket(queue.UserPrintTicket, queue), CPPTDefine.PAGE_VIVID_DOCUMENT_MODE);
        }

        /// <summary>
        /// 指定された属性の印刷可能サイズを取得
        /// </summary>
        /// <returns>サイズ情報</returns>
        /// <param name="propertyName">属性の指定</param>
        private Size GetPrintableSize(string propertyName) {
            // Both dimensions use the same propertyName attribute, so a min width pairs with a min
            // height and a max with a max.
            double width = CpptOperations.GetPropertyValueByPixel(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, propertyName, null);
            double height = CpptOperations.GetPropertyValueByPixel(CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, propertyName, null);
            return new Size(width, height);
        }

        /// <summary>
        /// プリントキューを取得します
        /// </summary>
        /// <returns>プリントキュー</returns>
        private PrintQueue GetPrintQueue() {
            // Picks the queue with the saved name first, then the system default printer, then the
            // first queue; null comes back only if the list is still empty after re-enumeration.
            PrintQueue targetQueue = null;
            if (!printQueueCollection.Any()) {
                printQueueCollection = GetPrintQueues();
            }

            if (SavedQueueName != null) {
                // Matching is exact, case-sensitive string equality against FullName.
                targetQueue = printQueueCollection.Where(queue => queue.FullName.Equals(SavedQueueName)).FirstOrDefault();
            }

            if (targetQueue == null) {
                string defaultPrinterName = GetDafaultPrinterName();
                if (!string.IsNullOrEmpty(defaultPrinterName)) {
                    targetQueue = printQueueCollection.Where(queue => queue.FullName.Equals(defaultPrinterName)).FirstOrDefault();
                }
            }

            if (targetQueue == null) {
                targetQueue = printQueueCollection.FirstOrDefault();
            }

            return targetQueue;
        }

        /// <summary>
        /// CPPT拡張クラスを生成します
        /// </summary>
        private void CreateCppt() {
            if (queue != null) {
                // キュー情報から CPPT拡張クラスを作成する
                this.CPPT = new CanonPrintingPrintTicket(queue.DefaultPrintTicket, queue);
            }
        }

        /// <summary>
        /// ELP情報をクリアします
        /// </summary>
        private void ResetElpInfo() {
            // Does nothing while ELPInfo is null; otherwise the setter disposes the old instance
            // before the new one is stored.
            if (ELPInfo != null) {
                // ELP情報をクリアする
                ELPInfo = new ELPSettingInfo();
            }
        }

        /// <summary>
        /// デフォルトプリンタ名を取得
        /// </summary>
        /// <returns>デフォルトプリンタ名</returns>
        private static string GetDafaultPrinterName() {
            try {
                // System.Drawing's PrinterSettings starts out naming the default printer; any
                // failure gives an empty string, which GetPrintQueue treats as having no default.
                Drawing.Printing.PrinterSettings settings = new Drawing.Printing.PrinterSettings();
                return settings.PrinterName;
            } catch {
                return string.Empty;
            }
        }

    }

    /// <summary>
    /// Snapshot for one layout mode: ELP settings, print ticket XML and a loaded flag.
    /// </summary>
    public class ModelSetting : IDisposable {
        public bool IsDefaultSettingLoaded = false;
        public ELPSettingInfo ElpInfo;
        public string CpptXml;

        protected bool Disposed { get; private set; }

        public ModelSetting() {
            Disposed = false;
        }

        ~ModelSetting() {
            Dispose(false);
        }

        /// <summary>
        /// Builds a new ELPSettingInfo from the source's, so disposing either snapshot leaves the
        /// other's ElpInfo alone; CpptXml is an immutable string and is shared.
        /// </summary>
        public ModelSetting(ModelSetting source) : this() {
            IsDefaultSettingLoaded = source.IsDefaultSettingLoaded;
            ElpInfo = (source.ElpInfo != null) ? new ELPSettingInfo(source.ElpInfo) : null;
            CpptXml = source.CpptXml;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes ElpInfo on both the Dispose and finalizer paths, then sets the flag so repeated
        /// calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (Disposed) {
                return;
            }

            if (ElpInfo != null) {
                ElpInfo.Dispose();
            }

            ElpInfo = null;

            Disposed = true;
        }

    }
}
