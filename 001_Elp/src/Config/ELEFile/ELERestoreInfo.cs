/*
 * Wraps the ELE file reader and writer for print history. RestoreHistory opens a reader, forwards
 * its file-list and loaded-file events, and copies the restored history info and application
 * version out on success; SaveHistory runs a history-mode writer. The active reader is held in a
 * field only during a restore, so CopyingDataFiles and ClearCurrentDataFiles can reach it.
 * PrintHistorySaveInfo carries the snapshots the writer saves. ELEHistoryFileInfo converts the
 * history header to and from a RestoreInfo record and checks record versions against 1.0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using Elp.ALM;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using static Elp.Defines.ELEFileDefine;

namespace Elp.Config.ELEFile
{
    /// <summary>ELE履歴ファイル</summary>
    public class ELEHistoryFileModel
    {
        /// <summary>ＥＬＥファイルリーダー</summary>
        private ELEFileReader fileReader;

        #region Public Properties

        /// <summary>ＥＬＥ履歴ファイル情報</summary>
        public ELEHistoryFileInfo HistoryFileInfo { get; private set; }

        /// <summary>ELEより取得したファイルリスト or 復元用(復元前のファイル情報リスト)</summary>
        public ArrayList XpsFromProjectFileOrRollback { get; } = ArrayList.Synchronized(new ArrayList());

        /// <summary>復元中にファイルをコピーしているかどうか</summary>
        public bool CopyingDataFiles => this.fileReader?.CopyingDataFiles == true;
        #endregion Public Properties

        #region Custom Event

        /// <summary>XPSファイルロード後イベント</summary>
        public event EventHandler<EventArgs> OnLoadedXpsFile;

        #endregion Custom Event

        #region Public Method

        /// <summary>
        /// ELE履歴ファイルの復元実行
        /// </summary>
        /// <param name="filePath">ELEファイルのパス</param>
        /// <param name="managementFilesClearDelegate">動作モードが処理中の時の処理をする現在のデータを削除するデリゲート</param>
        /// <param name="confirmCallback">復元問い合わせに応答するコールバック</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <param name="configMng">復元データの格納先コンフィグ管理</param>
        /// <param name="historyFileAppVersion">復元するELEファイルに記載されているアプリバージョン</param>
        public ReadELEFileResult RestoreHistory(string filePath, ManagementFilesClearDelegate managementFilesClearDelegate, ReadConfirmCallback confirmCallback, CancellationToken cancellationToken, ref ConfigManagement configMng, out string historyFileAppVersion)
        {
            // The output and the shared list are reset first, so a failed restore does not leave
            // values from a previous one.
            historyFileAppVersion = string.Empty;

            XpsFromProjectFileOrRollback.Clear();

            using (ELEFileReader fileReader = new ELEFileReader(filePath))
            {
                try
                {
                    // Publishing the reader lets CopyingDataFiles and ClearCurrentDataFiles act on
                    // it while ExecuteRestoreHistory runs. The list it fills is a synchronized
                    // ArrayList wrapper, so its individual calls are serialized.
                    this.fileReader = fileReader;

                    fileReader.OnPreAddXpsFiles += this.ReaderOnPreAddXpsFiles;
                    fileReader.OnLoadedXpsFile += this.ReaderOnLoadedXpsFile;

                    // configMng is passed by reference, so the reader may replace the caller's
                    // instance.
                    var result = fileReader.ExecuteRestoreHistory(managementFilesClearDelegate, confirmCallback, cancellationToken, ref configMng, filePath);
                    if (result == ReadELEFileResult.Success)
                    {
                        // HistoryFileInfo is replaced only on full success. Success_DataOnly still
                        // yields the version but keeps the previous HistoryFileInfo.
                        this.HistoryFileInfo = fileReader.HistoryFileInfo;
                    }

                    if (result == ReadELEFileResult.Success || result == ReadELEFileResult.Success_DataOnly)
                    {
                        // The null-conditional gives a null version, replacing the empty default,
                        // when the reader holds no history info.
                        historyFileAppVersion = fileReader.HistoryFileInfo?.ApplicationVersion;
                    }

                    return result;
                }
                finally
                {
                    // Handlers are detached and the field is cleared before using disposes the
                    // reader. After return, CopyingDataFiles is false and ClearCurrentDataFiles
                    // does nothing.
                    fileReader.OnPreAddXpsFiles -= this.ReaderOnPreAddXpsFiles;
                    fileReader.OnLoadedXpsFile -= this.ReaderOnLoadedXpsFile;
                    this.fileReader = null;
                }
            }
        }

        /// <summary>
        /// ELEファイルを保存を実行
        /// </summary>
        /// <param name="dateHistory">保存日時</param>
        /// <param name="modeType">モード種別</param>
        /// <param name="printHistorySaveHistoryInfo">印刷履歴保存情報</param>
        public WriteELEFileResult SaveHistory(DateTime dateHistory, EnumModeType modeType, PrintHistorySaveInfo printHistorySaveHistoryInfo)
        {
            // The writer is disposed as soon as the save returns, which runs its folder cleanup.
            using (ELEFileWriter fileWriter = new ELEFileWriter(dateHistory, modeType))
            {
                return fileWriter.ExecuteSaveHistory(printHistorySaveHistoryInfo);
            }
        }

        /// <summary>
        /// 処理中の時に処理をする現在のデータを削除する(バックグラウンドからUIを呼び出さない)
        /// </summary>
        public void ClearCurrentDataFiles(ref ConfigManagement configMng)
        {
            // Outside a restore the field is null, so the call does nothing.
            this.fileReader?.ClearCurrentDataFiles(ref configMng);
        }

        /// <summary>
        /// ファイル情報クリア
        /// </summary>
        public void ClearFileInfo()
        {
            this.HistoryFileInfo = null;
        }

        #endregion Public Method

        private void ReaderOnPreAddXpsFiles(object sender, ELEFileAddEventArgs e)
        {
            // Files the reader announces before adding them are appended to the shared list.
            this.XpsFromProjectFileOrRollback.AddRange(e.AddFileList);
        }

        private void ReaderOnLoadedXpsFile(object sender, EventArgs e)
        {
            this.OnLoadedXpsFile?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// Bundle handed to SaveHistory. Each record is a snapshot taken by the caller, so the save
    /// does not read live configuration.
    /// </summary>
    public class PrintHistorySaveInfo
    {
        /// <summary>印刷履歴ファイル情報</summary>
        public ELEHistoryFileInfo HistoryInfo { get; set; }

        /// <summary>ELP設定情報</summary>
        public RestoreInfo ELPSettingInfo { get; set; }

        /// <summary>ALM設定情報</summary>
        public RestoreInfo ALMSettingInfo { get; set; }

        /// <summary>PrintTicket拡張情報</summary>
        public RestoreInfo CpptInfo { get; set; }

        /// <summary>印刷対象ページ情報リスト</summary>
        public IList<PrintPage> PrintPageCollection { get; set; }

        /// <summary>ポスター全体の大きさ</summary>
        public Size PosterTotalSize { get; set; }

        /// <summary>ファイル管理情報リスト</summary>
        public ObservableCollection<XpsFileManagement> FileManageCollection { get; set; }

        /// <summary>Size</summary>
        public double PixelCutWidth { get; set; }

        /// <summary>トリミング領域</summary>
        public Rect TotalImageTrimRect { get; set; }

        /// <summary>縁なし印刷が有効かどうか</summary>
        public bool Borderless { get; set; }

        /// <summary>縁なし印刷の印刷可能領域（単位：0.01 mm）</summary>
        public Size BorderlessPrintArea { get; set; }
    }

    /// <summary>
    /// 復元に使用されるEleファイルに記載されているELEのアプリケーション情報
    /// </summary>
    public class ELEHistoryFileInfo : IRestorable
    {
        /// <summary>下位(今後は検討対象)</summary>
        public bool IsIncompatibleLowerVersion { get; set; }

        public string FileNames { get; set; }

        public DateTime PrintDate { get; set; }

        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        public string ApplicationVersion { get; set; }

        public string PrinterName { get; set; }

        public string PrinterModelName { get; set; }

        public Thickness PrinterMargin { get; set; }

        public EnumModeType EnumModeType { get; set; }

        public IList<XPSFile> FileCollection { get; set; }

        public IList<PrintPage> PrintPageCollection { get; set; }

        public ELEHistoryFileInfo()
        {
            // Both collections start empty, so a header read without pages or files still yields
            // usable lists.
            this.PrintPageCollection = new List<PrintPage>();
            this.FileCollection = new List<XPSFile>();
        }

        public ELEHistoryFileInfo(RestoreInfo info) : this()
        {
            // The major and minor versions come from the record itself, which GetRestoreInfo
            // writes as 1.0.
            this.MajorVersion = info.MajorVersion;
            this.MinorVersion = info.MinorVersion;

            this.ApplicationVersion = info.GetValue<string>("ApplicationVersion");
            this.PrinterName = info.GetValue<string>("PrinterName");
            this.PrintDate = info.GetValue<DateTime>("PrintDate");
            this.FileNames = info.GetValue<string>("FileNames");
            this.PrinterModelName = info.GetValue<string>("PrinterModelName");
            this.PrinterMargin = info.GetValue<Thickness>("PrinterMargin");
            // A record without EnumModeType falls back to EnumModeType.Nothing; the other keys are
            // read with no default given.
            this.EnumModeType = info.GetValue<EnumModeType>("EnumModeType", EnumModeType.Nothing);
            // OfType keeps only XPSFile entries and drops any other restorable in the stored list.
            this.FileCollection = info.GetValue<IEnumerable<IRestorable>>("FileCollection").OfType<XPSFile>().ToList();
        }

        public RestoreInfo GetRestoreInfo()
        {
            // The key names written here must match those the RestoreInfo constructor reads, since
            // every value round-trips by name.
            RestoreInfo info = new RestoreInfo("ELEHistoryFileInfo", 1, 0);

            info.AddValue("ApplicationVersion", this.ApplicationVersion);
            info.AddValue("FileNames", this.FileNames);
            info.AddValue("PrintDate", this.PrintDate);
            info.AddValue("PrinterName", this.PrinterName);
            info.AddValue("PrinterModelName", this.PrinterModelName);
            info.AddValue("PrinterMargin", this.PrinterMargin);
            info.AddValue("EnumModeType", this.EnumModeType);
            info.AddValue("FileCollection", this.FileCollection.ToList<IRestorable>());

            return info;
        }

        /// <summary>
        /// A record is newer than this reader when its major version exceeds 1, or when it is 1.x
        /// with x above 0. So 1.0 gives false, while 1.1 and 2.0 give true.
        /// </summary>
        public static bool CheckIncompatibleUpperVersion(int majorVersion, int minorVersion)
        {
            if (majorVersion > 1)
            {
                return true;
            }

            if ((majorVersion == 1) &&
                (minorVersion > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the major version matters here: 0.5 gives true, while 1.0 and 1.7 give false.
        /// </summary>
        public static bool CheckIncompatibleLowerVersion(int majorVersion, int minorVersion)
        {
            if (majorVersion < 1)
            {
                return true;
            }

            return false;
        }
    }
}
