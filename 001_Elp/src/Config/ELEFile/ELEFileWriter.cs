/*
 * Writes a print project or a print history record to disk as XML settings plus copied page files.
 * Execute clears the work save folder and builds a timestamped folder holding a project root with
 * Settings and Datas subfolders. It then writes the file info, the ELP, ALM and ticket settings,
 * the page info and the data files, zips the project root into a temporary archive beside it, and
 * copies that archive to the target path. ExecuteSaveHistory writes the same kinds of records from
 * caller-supplied snapshots into a history folder, without zipping. Every write step returns early
 * once cancellation is requested, and Dispose or the finalizer removes the work save folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Threading;
using System.Windows;
using Canon.IJ.PrinterExtensionLibrary;
using Elp.ALM;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using static Elp.Defines.ELEFileDefine;

namespace Elp.Config.ELEFile
{
    /// <summary>
    /// ELEファイルの保存
    /// </summary>
    internal class ELEFileWriter : IDisposable
    {
        /// <summary>共有ロックによるエラーのマスク</summary>
        private const int SYSTEM_ERROR_CODE_MASK = 0xFFFF;

        /// <summary>復元中のエラー(ディスクスペース不足)</summary>
        private const int ERROR_HANDLE_DISK_FULL = 0x27;

        /// <summary>書き込み中のエラー(ディスクスペース不足)</summary>
        private const int ERROR_DISK_FULL = 0x70;

        /// <summary>保存ファイルの圧縮ファイル名</summary>
        private const string SAVE_FILE_TEMP_NAME = "tmp";

        /// <summary>保存フォルダパス</summary>
        public string SaveUniqueFolderPath { get; set; }

        /// <summary>ELEファイルパス</summary>
        private string EleFilePath { get; }

        /// <summary>モード種別</summary>
        private EnumModeType ModeType { get; }

        /// <summary>コンフィグ管理クラス</summary>
        private ConfigManagement ConfigManagement { get; }

        /// <summary>印刷対象のページ情報リスト</summary>
        private IList<PrintPage> PrintPageCollection { get; }

        /// <summary>印刷設定情報</summary>
        private PrintSettingInfo PrintSettingInfo => this.ConfigManagement.PrintSettingInfo;

        /// <summary>ELP設定情報</summary>
        private ELPSettingInfo ElpSettingInfo => this.ConfigManagement.PrintSettingInfo.ELPInfo;

        /// <summary>ALM設定情報</summary>
        private ALMSettingInfo ALMSettingInfo => this.ConfigManagement.ALMSettingInfo;

        /// <summary>プリンタドライバキュー</summary>
        private PrintQueue CurrentPrinter => this.ConfigManagement.PrintSettingInfo.Queue;

        /// <summary>PrintTicket拡張情報</summary>
        private CanonPrintingPrintTicket CPPT => this.ConfigManagement.PrintSettingInfo.CPPT;

        #region COMコードによる2重解放防止

        /// <summary>破棄済みフラグ</summary>
        protected bool Disposed { get; private set; }

        #endregion COMコードによる2重解放防止

        #region Public Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dateHistory">保存日時</param>
        /// <param name="modeType">モード種別</param>
        public ELEFileWriter(DateTime dateHistory, EnumModeType modeType)
        {
            // Used for history saves. Only the mode and folder path are set here, so
            // ConfigManagement, PrintPageCollection and EleFilePath stay null. Execute and the
            // parameterless write branches must not run on an instance built this way.
            this.ModeType = modeType;
            // The folder name is HISTORY_FOLDER_PATH plus the save time formatted with
            // DirectoryDefine.FORMAT_DATETIME under the invariant culture, so the name does not
            // vary with the user's regional settings.
            this.SaveUniqueFolderPath = string.Format("{0}\\{1}", HISTORY_FOLDER_PATH, dateHistory.ToString(DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">保存するファイルパス</param>
        /// <param name="modeType">モード種別</param>
        /// <param name="configMng">コンフィグ管理クラス</param>
        /// <param name="printPages">印刷対象のページ情報リスト</param>
        public ELEFileWriter(string filePath, EnumModeType modeType, ConfigManagement configMng, IList<PrintPage> printPages)
        {
            // Used for project saves. ConfigManagement supplies the printer, ticket, settings and
            // file list that the write steps read when they are given no snapshot.
            this.EleFilePath = filePath;
            this.ModeType = modeType;
            this.ConfigManagement = configMng;
            this.PrintPageCollection = printPages;

            var now = DateTime.Now;
            // The 14-digit, second-resolution stamp under WORK_SAVE_FOLDER_PATH gives this save
            // its own subfolder. Execute deletes WORK_SAVE_FOLDER_PATH before recreating it, so
            // subfolders from earlier saves do not survive a new save.
            this.SaveUniqueFolderPath = $"{WORK_SAVE_FOLDER_PATH}\\{now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}";
        }

        /// <summary>デストラクタ</summary>
        ~ELEFileWriter()
        {
            // Finalization still removes the work save folder when Dispose was never called.
            // Dispose suppresses the finalizer, so the deletion runs once.
            this.Dispose(false);
        }

        /// <summary>
        /// 保存した印刷履歴ファイル名取得
        /// </summary>
        /// <param name="xpsFiles">ファイル管理ビューリスト</param>
        /// <returns>保存した印刷履歴ファイル名文字列</returns>
        public static string ConvertToPrintHistoryFileNames(IList<XpsFileManagement> xpsFiles)
        {
            // Builds a display string of the selected entries' file names joined by a comma and a
            // space. Null or empty input yields an empty string.
            string printHistoryFileNames = string.Empty;
            if ((xpsFiles != null) && (xpsFiles.Count > 0))
            {
                // For three selected entries a, b and c the loop yields "a, b, c": the separator
                // is appended only when a selected entry follows.
                for (var i = 0; i < xpsFiles.Count(); i++)
                {
                    XpsFileManagement xpsFile = xpsFiles[i];
                    if (xpsFile != null)
                    {
                        // Null and unselected entries are skipped without adding any text.
                        if (xpsFile.IsSelected)
                        {
                            printHistoryFileNames += string.Format("{0}", xpsFile.XpsFileName);
                            if (xpsFiles.Skip(i + 1).Any(x => x != null && x.IsSelected))
                            {
                                printHistoryFileNames += ", ";
                                // The length check runs only after a separator, so the string can
                                // pass 120 characters by one file name plus the ellipsis. Once it
                                // reaches 120, the ellipsis is added and the remaining entries are
                                // ignored.
                                if (printHistoryFileNames.Length >= 120)
                                {
                                    printHistoryFileNames += "...";
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return (printHistoryFileNames);
        }

        /// <summary>
        /// 印刷履歴ファイル保存
        /// </summary>
        /// <param name="printHistorySaveHistoryInfo">印刷履歴保存情報</param>
        /// <returns>処理結果</returns>
        public WriteELEFileResult ExecuteSaveHistory(PrintHistorySaveInfo printHistorySaveHistoryInfo)
        {
            // Every record comes from the supplied snapshot rather than from live configuration.
            // Each write method switches to the history layout, directly under
            // SaveUniqueFolderPath, when it is given a non-null argument.
            WriteELEFileResult result = WriteELEFileResult.Success;
            try
            {
                // The user directory and the unique folder must exist before the Settings and
                // Datas subfolders. The write steps below only create files, and WriteXPSFiles
                // throws if Datas is missing.
                FilePathUtil.SafeCreateUserDirectory();
                FilePathUtil.CreateDirectoryWithSecurity(this.SaveUniqueFolderPath, false);
                FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(this.SaveUniqueFolderPath, HISTORY_FOLDER_PATH), false);
                FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(this.SaveUniqueFolderPath, "Settings"), false);
                FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(this.SaveUniqueFolderPath, "Datas"), false);

                // A default token is never cancelled, so every step runs to completion and the
                // only outcomes are Success or an error result.
                CancellationToken cancellationToken = default;

                // HistoryInfo must be non-null, because WriteHistoryFileInfo calls GetRestoreInfo
                // on it unchecked. The resulting exception would end in the general error branch.
                this.WriteHistoryFileInfo(cancellationToken, printHistorySaveHistoryInfo.HistoryInfo);
                this.WriteSettingInfo(cancellationToken, printHistorySaveHistoryInfo.ELPSettingInfo);
                this.WriteALMSettingInfo(cancellationToken, printHistorySaveHistoryInfo.ALMSettingInfo);
                this.WriteCpptInfo(cancellationToken, printHistorySaveHistoryInfo.CpptInfo);
                this.WritePageInfo(cancellationToken, printHistorySaveHistoryInfo.PrintPageCollection);
                this.WriteXPSFiles(cancellationToken, printHistorySaveHistoryInfo.FileManageCollection);
            }
            catch (IOException ex) when ((ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_HANDLE_DISK_FULL || (ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_DISK_FULL)
            {
                // ファイル書き込みの過程で何らかのエラー
                // 保存時専用フォルダを消す
                FilePathUtil.DeleteFolder(this.SaveUniqueFolderPath);
                // The filter keeps the low 16 bits of HResult, the Win32 error code, and matches
                // them against the two disk-full codes. The partly written history folder is then
                // removed so that no incomplete record remains.
                result = WriteELEFileResult.DiskFullError;
            }
            catch (Exception)
            {
                // 保存時専用フォルダを消す
                FilePathUtil.DeleteFolder(this.SaveUniqueFolderPath);
                // Any other failure, such as a missing Datas folder or a missing source page file,
                // also removes the partial history folder and reports a general error.
                result = WriteELEFileResult.GeneralError;
            }

            return result;
        }

        /// <summary>
        /// 保存を実行
        /// </summary>
        /// <param name="cancellationToken">キャンセレーショントークン</param>
        /// <returns>処理結果</returns>
        public WriteELEFileResult Execute(CancellationToken cancellationToken)
        {
            // A token that is already cancelled returns Cancel without touching the disk.
            if (cancellationToken.IsCancellationRequested)
            {
                return WriteELEFileResult.Cancel;
            }

            WriteELEFileResult result = WriteELEFileResult.Success;
            try
            {
                // Clearing the whole work save folder first leaves only this save's subfolder
                // under it.
                if (Directory.Exists(WORK_SAVE_FOLDER_PATH))
                {
                    // 初回起動時などではフォルダが存在しないため、存在するときのみ削除
                    FilePathUtil.DeleteFolder(WORK_SAVE_FOLDER_PATH);
                }

                FilePathUtil.SafeCreateUserDirectory();
                FilePathUtil.CreateDirectoryWithSecurity(this.SaveUniqueFolderPath, true);
                FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH), true);
                FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Settings"), true);
                FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Datas"), true);

                // The steps run in this order so that all XML and data files are inside the
                // project root before Compress archives it. Each step returns at once after a
                // cancel request, so a cancel part way through turns the later steps into no-ops
                // and Deliver reports Cancel.
                this.WriteFileInfo(cancellationToken);
                this.WriteSettingInfo(cancellationToken);
                this.WriteALMSettingInfo(cancellationToken);
                this.WriteCpptInfo(cancellationToken);
                this.WritePageInfo(cancellationToken);
                this.WriteXPSFiles(cancellationToken);

                // 圧縮
                this.Compress(cancellationToken);
                // Deliver is the only step that writes EleFilePath. A failure or cancel before it
                // leaves any existing file at the target unchanged.
                result = this.Deliver(cancellationToken);
            }
            catch (IOException ex) when ((ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_HANDLE_DISK_FULL || (ex.HResult & SYSTEM_ERROR_CODE_MASK) == ERROR_DISK_FULL)
            {
                // ファイル書き込みの過程で何らかのエラー
                // ファイルが書き込めるはずもないので削除処理をおこなわない
                result = WriteELEFileResult.DiskFullError;
            }
            catch (Exception)
            {
                // Other failures, such as a deleted working folder or a missing page file, map to
                // a general error. The partly written folder is left for Dispose to remove.
                result = WriteELEFileResult.GeneralError;
            }

            return result;
        }

        /// <summary>格納フォルダを削除(IDisposable拡張)</summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is suppressed because the folder has just been removed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 格納フォルダを削除(protected Dispose)
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The Disposed flag makes repeated Dispose calls, or a finalizer run after Dispose, do
            // nothing.
            if (this.Disposed)
            {
                return;
            }

            // The whole WORK_SAVE_FOLDER_PATH is deleted, not only SaveUniqueFolderPath, so every
            // save subfolder under it goes too.
            FilePathUtil.DeleteFolder(WORK_SAVE_FOLDER_PATH);

            this.Disposed = true;
        }

        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Writes ELEHistoryFileInfo.xml directly under SaveUniqueFolderPath. The record is built
        /// inside the dispatcher call and written after it returns, so the code relies on that call
        /// having completed before historyFileInfo is read.
        /// </summary>
        private void WriteHistoryFileInfo(CancellationToken cancellationToken, ELEHistoryFileInfo eleHistoryFileInfo = null)
        {
            string path = Path.Combine(this.SaveUniqueFolderPath, "ELEHistoryFileInfo.xml");
            RestoreInfo historyFileInfo = null;
            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                historyFileInfo = eleHistoryFileInfo.GetRestoreInfo();
            });
            ELEXmlUtil.WriteXmlFile(historyFileInfo, cancellationToken, path);
        }

        private void WriteFileInfo(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // ELEFileInfo.xmlを作成
            string path = Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "ELEFileInfo.xml");
            RestoreInfo eleFileInfoRestoreInfo = null;
            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                ELEFileInfo eleFileInfo = new ELEFileInfo();
                var productVersion = Assembly.GetExecutingAssembly().GetName().Version; // ex: 1.0.0.0;
                eleFileInfo.ApplicationVersion = $"{productVersion.Major}.{productVersion.Minor}.{productVersion.Build}";
                eleFileInfo.PrinterName = this.CurrentPrinter.Name;
                eleFileInfo.PrinterModelName = this.CurrentPrinter.QueueDriver.Name;
                eleFileInfo.PrinterMargin = this.PrintSettingInfo.CPPT.GetPrinterMargin();
                eleFileInfo.EnumModeType = this.ModeType;
                // Printer, ticket and FileManageCollection are read only inside the dispatcher
                // call; the XML file is written outside it.
                eleFileInfo.FileCollection = this.ConfigManagement.FileManageCollection.Select(f => new XPSFile(f)).ToList();
                eleFileInfoRestoreInfo = eleFileInfo.GetRestoreInfo();
            });
            ELEXmlUtil.WriteXmlFile(eleFileInfoRestoreInfo, cancellationToken, path);
        }

        private void WriteSettingInfo(CancellationToken cancellationToken, RestoreInfo elpSettingStoreInfo = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // ELESettingInfo.xmlを作成
            RestoreInfo eleSettingInfoRestoreInfo = null;
            string path;
            // A non-null snapshot selects the history layout, with Settings directly under
            // SaveUniqueFolderPath. Null converts the live ELP settings and writes into the
            // project root, which is the folder Compress archives.
            if (elpSettingStoreInfo != null)
            {
                path = Path.Combine(this.SaveUniqueFolderPath, "Settings", "ELESettingInfo.xml");
                eleSettingInfoRestoreInfo = elpSettingStoreInfo;
            }
            else
            {
                path = Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Settings", "ELESettingInfo.xml");
                eleSettingInfoRestoreInfo = ELEXmlUtil.ELPSettingInfoToRestoreInfo(this.ElpSettingInfo);
            }
            ELEXmlUtil.WriteXmlFile(eleSettingInfoRestoreInfo, cancellationToken, path);
        }

        private void WriteALMSettingInfo(CancellationToken cancellationToken, RestoreInfo almSettingStoreInfo = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // ELEALMSettingInfo.xmlを作成
            RestoreInfo eleALMSettingInfoRestoreInfo = null;
            string path;
            // Same layout choice as WriteSettingInfo, applied to the ALM settings.
            if (almSettingStoreInfo != null)
            {
                path = Path.Combine(this.SaveUniqueFolderPath, "Settings", "ELEALMSettingInfo.xml");
                eleALMSettingInfoRestoreInfo = almSettingStoreInfo;
            }
            else
            {
                path = Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Settings", "ELEALMSettingInfo.xml");
                eleALMSettingInfoRestoreInfo = ELEXmlUtil.ALMSettingInfoToRestoreInfo(this.ALMSettingInfo);
            }
            ELEXmlUtil.WriteXmlFile(eleALMSettingInfoRestoreInfo, cancellationToken, path);
        }

        private void WriteCpptInfo(CancellationToken cancellationToken, RestoreInfo cpptStoreInfo = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // ELECpptInfo.xmlを作成
            RestoreInfo eleCpptInfoRestoreInfo = new RestoreInfo(string.Empty, 1, 0);
            string path = string.Empty;
            // Both branches overwrite the initial empty record. Only the conversion of the live
            // ticket goes through the dispatcher.
            if (cpptStoreInfo != null)
            {
                path = Path.Combine(this.SaveUniqueFolderPath, "Settings", "ELECpptInfo.xml");
                eleCpptInfoRestoreInfo = cpptStoreInfo;
            }
            else
            {
                path = Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Settings", "ELECpptInfo.xml");
                DispatcherUtil.InvokeCurrentDispatcher(() =>
                {
                    eleCpptInfoRestoreInfo = ELEXmlUtil.CpptToRestoreInfo(this.CPPT);
                });
            }
            ELEXmlUtil.WriteXmlFile(eleCpptInfoRestoreInfo, cancellationToken, path);
        }

        private void WritePageInfo(CancellationToken cancellationToken, IList<PrintPage> pageStoreInfo = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // PageInfo.xmlを作成
            RestoreInfo pageInfoRestoreInfo = null;
            string path;
            if (pageStoreInfo != null)
            {
                path = Path.Combine(this.SaveUniqueFolderPath, "Settings", "PageInfo.xml");
                // The page list is wrapped in a PageInfo record, version 1.0, under the key
                // PrintPageCollection, with each PrintPage stored as an IRestorable.
                pageInfoRestoreInfo = new RestoreInfo("PageInfo", 1, 0);
                pageInfoRestoreInfo.AddValue("PrintPageCollection", pageStoreInfo.ToList<IRestorable>());
            }
            else
            {
                path = Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Settings", "PageInfo.xml");
                pageInfoRestoreInfo = new RestoreInfo("PageInfo", 1, 0);
                pageInfoRestoreInfo.AddValue("PrintPageCollection", this.PrintPageCollection.ToList<IRestorable>());
            }
            ELEXmlUtil.WriteXmlFile(pageInfoRestoreInfo, cancellationToken, path);
        }

        private void WriteXPSFiles(CancellationToken cancellationToken, ObservableCollection<XpsFileManagement> fileManageCollection = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            List<XpsFileManagement> xpsFiles = null;
            string targetDataFolder;
            // ToList copies the collection inside the dispatcher call. The copy loop below
            // therefore iterates a fixed snapshot even if the observable collection changes
            // meanwhile.
            if (fileManageCollection != null)
            {
                targetDataFolder = Path.Combine(this.SaveUniqueFolderPath, "Datas");
                DispatcherUtil.InvokeCurrentDispatcher(() =>
                {
                    xpsFiles = fileManageCollection.ToList();
                });
            }
            else
            {
                targetDataFolder = Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH, "Datas");
                DispatcherUtil.InvokeCurrentDispatcher(() =>
                {
                    xpsFiles = this.ConfigManagement.FileManageCollection.ToList();
                });
            }

            // A missing Datas folder throws here, which the callers report as a general error
            // instead of letting each File.Copy fail in turn.
            if (!Directory.Exists(targetDataFolder))
            {
                throw new DirectoryNotFoundException("Working folder(Datas) deleted");
            }

            foreach (XpsFileManagement xpsFile in xpsFiles)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Each file contributes its XPS, the dat file for page 0, then a PNG and a dat
                // file for each page from 1 to PageCount. For PageCount 3 that is 2 + 6 = 8
                // copies, each overwriting any file of the same name.
                string xpsFilePath = xpsFile.XpsFilePath;
                string xpsDatPath = FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, 0);

                File.Copy(xpsFilePath, Path.Combine(targetDataFolder, Path.GetFileName(xpsFilePath)), true);
                File.Copy(xpsDatPath, Path.Combine(targetDataFolder, Path.GetFileName(xpsDatPath)), true);

                // PNG, XPSのdatファイルをコピー
                for (int pageNum = 1; pageNum <= xpsFile.PageCount; pageNum++)
                {
                    // A cancel inside the page loop only breaks that loop; the outer loop's check
                    // then returns before the next file.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    string pngPath = FilePathUtil.GetPngFilePath(xpsFilePath, pageNum);
                    string datPath = FilePathUtil.GetDatFilePath(xpsFilePath, pageNum);

                    File.Copy(pngPath, Path.Combine(targetDataFolder, Path.GetFileName(pngPath)), true);
                    File.Copy(datPath, Path.Combine(targetDataFolder, Path.GetFileName(datPath)), true);
                }
            }
        }

        private void Compress(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Compress requires the project root to still exist and throws otherwise.
            if (!Directory.Exists(Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH)))
            {
                throw new DirectoryNotFoundException("Working folder(Save) deleted");
            }

            // 圧縮
            string tmpPath = Path.Combine(this.SaveUniqueFolderPath, SAVE_FILE_TEMP_NAME);
            // The archive goes to the tmp file beside the project root rather than inside it, so
            // the zip does not include itself. Passing false for the base directory makes entry
            // names relative to the root, such as Settings/PageInfo.xml.
            ZipFile.CreateFromDirectory(Path.Combine(this.SaveUniqueFolderPath, WORK_SAVE_PROJECT_ROOT_FOLDER_PATH), tmpPath, CompressionLevel.Optimal, false);
        }

        private WriteELEFileResult Deliver(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return WriteELEFileResult.Cancel;
            }

            // Overwrites EleFilePath with the archive. The cancellation check just before the copy
            // is the last point at which the target is left as it was.
            File.Copy(Path.Combine(this.SaveUniqueFolderPath, SAVE_FILE_TEMP_NAME), this.EleFilePath, true);
            return WriteELEFileResult.Success;
        }
        #endregion Private Method
    }
}
