/*
 * Restores a packed print-layout project, or an already-unpacked print-history folder, into the
 * live ConfigManagement. Execute unpacks the archive into a folder unique to this reader;
 * ExecuteRestoreHistory reads straight from the history folder. Both then run Read to load the
 * file info, settings, CPPT and page XML, and Apply to switch printer and settings and copy
 * document data into place. Apply first saves the current printer, settings and data files so that
 * Rollback can restore them whenever the final status is neither Success nor Success_DataOnly.
 * Dispose deletes the shared work folder, so it must run only after any rollback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Threading;
using Elp.ALM;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using Canon.IJ.PrinterExtensionLibrary;

namespace Elp.Config.ELEFile
{
    /// <summary>
    /// Holds the state of one open or restore operation: the parsed RestoreInfo objects, the
    /// rollback backups and the unique extraction folder, all filled in and used by Execute or
    /// ExecuteRestoreHistory.
    /// </summary>
    internal class ELEFileReader : IDisposable
    {
        // ファイルロード確認時間
        const int FILE_LOAD_CHECK_INTERVAL = 500;

        /// <summary>
        /// Name of the copy of the source file placed inside the unique folder; the archive is
        /// extracted from this copy, not from EleFilePath.
        /// </summary>
        const string OPEN_FILE_TEMP_NAME = "tmp";

        /// <summary>
        /// EleFileOpenで開くときは一意に開くようにする
        /// </summary>
        public string OpenUniqueFolderPath { get; set; }
        /// <summary>
        /// Source archive path given to the constructor; only Extract reads it, so
        /// ExecuteRestoreHistory never touches it.
        /// </summary>
        private string EleFilePath { get; }
        /// <summary>
        /// Set by ReadFileInfo; on an upper-version error it holds only the version numbers, so
        /// callers can report them.
        /// </summary>
        public ELEFileInfo FileInfo { get; private set; }
        /// <summary>
        /// 履歴から戻す場合、現在の設定情報は残してぃくため
        /// </summary>
        public ELEHistoryFileInfo HistoryFileInfo { get; set; }

        /// <summary>
        /// Raised once for each data file that WaitForXpsLoadingAndApplyXpsSelect finds loaded
        /// while applying, and never while rolling back.
        /// </summary>
        public event EventHandler<EventArgs> OnLoadedXpsFile;

        /// <summary>
        /// Raised with the target XPS paths just before data files are copied in, both when
        /// applying and when rolling back.
        /// </summary>
        public event EventHandler<ELEFileAddEventArgs> OnPreAddXpsFiles;

        // ロールバック用のバックアップ
        private string RollbackPrinterName { get; set; }
        /// <summary>
        /// Print ticket XML captured before the switch; an empty value makes RollbackToCPPT skip.
        /// </summary>
        private string RollbackCpptXml { get; set; }
        /// <summary>
        /// Cloned model settings, stored only when ApplyToPrinter actually changed the printer
        /// queue; null means RollbackToModelSetting leaves settings alone.
        /// </summary>
        private Dictionary<EnumModeType, ModelSetting> RollbackModelSetting { get; set; }
        /// <summary>
        /// Each remaining backup stays null until ApplyToPrinter or EscapeCurrentXpsFile fills it,
        /// and each rollback step returns early when its backup is null.
        /// </summary>
        private ELPSettingInfo RollbackSettingInfo { get; set; } = null;
        private ALMSettingInfo RollbackALMSettingInfo { get; set; } = null;
        private IList<XPSFile> RollbackXPSFiles { get; set; } = null;

        /// <summary>
        /// True only while data files are being copied into the data directory, reset in a finally
        /// block even when a copy throws.
        /// </summary>
        public bool CopyingDataFiles { get; private set; } = false;


        /// <summary>
        /// エディタ設定情報
        /// </summary>
        private RestoreInfo CpptInfo { get; set; }

        /// <summary>
        /// エディタ設定情報
        /// </summary>
        private RestoreInfo SettingInfo { get; set; }

        /// <summary>
        /// 印刷履歴設定情報
        /// </summary>
        private RestoreInfo ALMSettingInfo { get; set; }

        /// <summary>
        /// Guards Dispose so repeated calls, or the finalizer after an explicit Dispose, do
        /// nothing.
        /// </summary>
        protected bool Disposed { get; private set; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="filePath">パス</param>
        public ELEFileReader(string filePath)
        {
            // No file access happens here; the path is read only by Extract.
            EleFilePath = filePath;

            // The unique folder name is the current local time formatted to the second as 14
            // digits, year through second, under the shared open work folder.
            var timeStamp = DateTime.Now;

            // The invariant culture keeps the digits in Gregorian form whatever the user's locale;
            // two readers built in the same second get the same folder name.
            OpenUniqueFolderPath = string.Format("{0}\\{1}", ELEFileDefine.WORK_OPEN_FOLDER_PATH, timeStamp.ToString(@"yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// デストラクター
        /// </summary>
        ~ELEFileReader()
        {
            // Runs the same cleanup as Dispose, deleting the work folder and disposing the
            // RestoreInfo objects, if Dispose was never called.
            this.Dispose(false);
        }

        /// <summary>
        /// .eleファイルの読み込みを実行
        /// </summary>
        /// <param name="managementFilesClearDelegate">Xpsファイル選択状態設定用デリゲート</param>
        /// <param name="confirmCallback">Print設定確認応答デリゲート</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="configMng">設定情報（全体）</param>
        /// <returns></returns>
        public ELEFileDefine.ReadELEFileResult Execute(
            ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate, ELEFileDefine.ReadConfirmCallback confirmCallback, CancellationToken cancellationToken, ref ConfigManagement configMng)
        {
            // A token cancelled before start returns at once, so no rollback runs and nothing on
            // disk changes.
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }
            // Status moves through three stages, extract, read and apply, and each stage runs only
            // while status is still Success.
            var status = ELEFileDefine.ReadELEFileResult.Success;
            // A corrupt archive makes ZipFile raise InvalidDataException, reported as
            // InvalidFileError; any other failure, such as a copy or folder error, becomes
            // GeneralError.
            try
            {
                // ファイルを展開
                Extract(cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    // キャンセルされました
                    status = ELEFileDefine.ReadELEFileResult.Cancel;
                }
            }
            catch (InvalidDataException)
            {
                status = ELEFileDefine.ReadELEFileResult.InvalidFileError;
            }
            catch (Exception)
            {
                status = ELEFileDefine.ReadELEFileResult.GeneralError;
            }

            // 必要なファイルがすべてあるかチェック。
            if (ELEFileDefine.ReadELEFileResult.Success == status)
            {
                try
                {
                    // An empty path tells Read to look in the extracted folder rather than a
                    // history folder.
                    status = Read(string.Empty, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // キャンセルされました
                        status = ELEFileDefine.ReadELEFileResult.Cancel;
                    }
                }
                catch (Exception)
                {
                    // Any exception in Read, including FileNotFoundException for a missing XML
                    // part, is reported as InvalidFileError.
                    status = ELEFileDefine.ReadELEFileResult.InvalidFileError;
                }
            }

            // すべてコンバート、その後適用
            if (ELEFileDefine.ReadELEFileResult.Success == status)
            {
                try
                {
                    // Apply can return Success_DataOnly when the user agrees to continue despite a
                    // printer or margin problem; that status skips rollback below.
                    status = Apply(managementFilesClearDelegate, confirmCallback, cancellationToken, ref configMng, string.Empty);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        status = ELEFileDefine.ReadELEFileResult.Cancel;
                    }
                }
                catch (Exception)
                {
                    // A failure while switching the printer or copying data becomes GeneralError
                    // and leads to rollback of whatever backups were taken.
                    status = ELEFileDefine.ReadELEFileResult.GeneralError;
                }
            }

            // ロールバック
            if (ELEFileDefine.ReadELEFileResult.Success != status &&
                ELEFileDefine.ReadELEFileResult.Success_DataOnly != status)
            {
                // 作りかけのデータを削除
                try
                {
                    // Runs for Cancel, UpperVersionError and every error status; steps whose
                    // backup was never taken do nothing, and rollback exceptions are swallowed so
                    // the original status is still returned.
                    Rollback(managementFilesClearDelegate, ref configMng);
                }
                catch (Exception)
                {
                }
            }

            // Example: cancelling during data copy makes Apply return normally, the token check
            // turns status into Cancel, and Rollback restores the previous files from the Rollback
            // folder.
            return status;
        }

        /// <summary>
        /// .eleファイルの復元履歴を展開する
        /// </summary>
        /// <param name="managementFilesClearDelegate">Xpsファイル選択状態設定用デリゲート</param>
        /// <param name="confirmCallback">Print設定確認応答デリゲート</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="configMng">設定情報（全体）</param>
        /// <returns></returns>
        public ELEFileDefine.ReadELEFileResult ExecuteRestoreHistory(
            ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate, ELEFileDefine.ReadConfirmCallback confirmCallback, CancellationToken cancellationToken, ref ConfigManagement configMng, string pathRestore)
        {
            // Same flow as Execute but without extraction: pathRestore points at an unpacked
            // history folder and is passed through Read and Apply to pick history files instead of
            // the unique folder.
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }
            var status = ELEFileDefine.ReadELEFileResult.Success;
            // 必要なファイルがすべてあるかチェック。
            if (ELEFileDefine.ReadELEFileResult.Success == status)
            {
                try
                {
                    // A non-empty pathRestore makes Read load ELEHistoryFileInfo.xml and fill
                    // HistoryFileInfo, not FileInfo.
                    status = Read(pathRestore, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // キャンセルされました
                        status = ELEFileDefine.ReadELEFileResult.Cancel;
                    }
                }
                catch (Exception)
                {
                    status = ELEFileDefine.ReadELEFileResult.InvalidFileError;
                }
            }

            // すべてコンバート、その後適用
            if (ELEFileDefine.ReadELEFileResult.Success == status)
            {
                try
                {
                    // Passing pathRestore makes Apply take printer, margin and file lists from
                    // HistoryFileInfo and mark the ALM settings as restored from history.
                    status = Apply(managementFilesClearDelegate, confirmCallback, cancellationToken, ref configMng, pathRestore);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        status = ELEFileDefine.ReadELEFileResult.Cancel;
                    }
                }
                catch (Exception)
                {
                    status = ELEFileDefine.ReadELEFileResult.GeneralError;
                }
            }

            // ロールバック
            if (ELEFileDefine.ReadELEFileResult.Success != status &&
                ELEFileDefine.ReadELEFileResult.Success_DataOnly != status)
            {
                // 作りかけのデータを削除
                try
                {
                    // Rollback runs under the same conditions as in Execute, with exceptions
                    // swallowed.
                    Rollback(managementFilesClearDelegate, ref configMng);
                }
                catch (Exception)
                {
                }
            }

            return status;
        }

        /// <summary>
        /// Removes every current document: takes a snapshot of the collection and clears it on the
        /// dispatcher, then deletes each file's thumbnails, position files and XPS file off the
        /// dispatcher.
        /// </summary>
        public void ClearCurrentDataFiles(ref ConfigManagement configMng)
        {
            // Anonymous methods cannot capture a ref parameter, so the reference is copied to a
            // local before use in the lambda.
            var configManagement = configMng;
            List<XpsFileManagement> deleteFiles = new List<XpsFileManagement>();
            // Snapshot and clear happen in one dispatcher call, so the UI collection is empty
            // before any file is deleted.
            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                deleteFiles = configManagement.FileManageCollection.ToList();
                configManagement.FileManageCollection.Clear();
            });

            // 削除
            foreach (var xpsFile in deleteFiles)
            {
                // Each file's semaphore is held during deletion so no other user of that
                // XpsFileManagement works on its files at the same time.
                xpsFile.Semaphore.Wait();
                try
                {
                    // For each thumbnail the matching page position file is deleted too, using the
                    // page number taken from the thumbnail name.
                    CollectionUtil.ForEach(xpsFile.ThumbnailCollection, t =>
                    {
                        // The page number is read as the three characters just before the last
                        // four, e.g. a name ending "005.png" gives "005", parsed to 5.
                        string path = t.ImageFileName;

                        File.Delete(path);

                        // パス名から名前部分を取り出して数値に変換（3DigitNumberのため区切りを決め打ち）
                        int pageNo = int.Parse(path.Substring(path.Length - 7, 3));
                        // 対応する位置情報ファイルも削除
                        File.Delete(FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, pageNo));
                    });

                    // 0ページ目の位置情報ファイル削除
                    File.Delete(FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, 0));

                    // Xpsファイル削除
                    File.Delete(xpsFile.XpsFilePath);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Release and Dispose run even when a deletion threw; the first failing delete
                    // skips the rest of that file's deletions.
                    xpsFile.Semaphore.Release();
                    xpsFile.Dispose();
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: cleanup once, then suppress the finalizer since nothing is
        /// left for it.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted, so both the explicit and finalizer paths delete the
        /// folder and dispose the parsed settings.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }
            // Deletes the whole open work folder, which holds this reader's unique folder and its
            // Rollback copies, so any rollback must finish first.
            FilePathUtil.DeleteFolder(ELEFileDefine.WORK_OPEN_FOLDER_PATH);
            CpptInfo?.Dispose();
            CpptInfo = null;

            SettingInfo?.Dispose();
            SettingInfo = null;

            ALMSettingInfo?.Dispose();
            ALMSettingInfo = null;

            // Set last, after all cleanup steps have run.
            this.Disposed = true;
        }

        /// <summary>
        /// .eleファイルを指定フォルダに展開する
        /// </summary>
        private void Extract(CancellationToken cancellationToken)
        {
            // Extraction steps run in a fixed order: clear leftovers, ensure the user directory,
            // create the unique folder, copy, then unpack.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // 以前作成したフォルダがのこってしまった場合を消す
            if (Directory.Exists(ELEFileDefine.WORK_OPEN_FOLDER_PATH))
            {
                // このフォルダの下につくられるはずなのでそれだけ消す
                FilePathUtil.DeleteFolder(ELEFileDefine.WORK_OPEN_FOLDER_PATH);
            }
            // 作業用フォルダがちゃんとあるか
            FilePathUtil.SafeCreateUserDirectory();
            // Openするときは一意のパスに解凍するようにする
            FilePathUtil.CreateDirectoryWithSecurity(OpenUniqueFolderPath, true);

            // The copy sits inside the unique folder, so it is deleted together with the extracted
            // content when the work folder is removed.
            var tmpPath = Path.Combine(OpenUniqueFolderPath, OPEN_FILE_TEMP_NAME);
            File.Copy(EleFilePath, tmpPath);
            // Throws if the archive is not a valid zip, which Execute maps to InvalidFileError.
            ZipFile.ExtractToDirectory(tmpPath, OpenUniqueFolderPath);
        }

        /// <summary>
        /// .eleに含まれるデータの読み取り
        /// </summary>
        private ELEFileDefine.ReadELEFileResult Read(string pathRestore, CancellationToken cancellationToken)
        {
            // Loads the file info first; the settings, ALM, CPPT and page XML are read only when
            // it returns Success, otherwise its status, such as UpperVersionError, is returned.
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }
            // 入力読み取り情報取得
            var result = ELEFileDefine.ReadELEFileResult.Success;
            // A non-empty pathRestore selects the history info file in that folder; otherwise the
            // extracted ELEFileInfo.xml is used.
            if (!string.IsNullOrEmpty(pathRestore))
            {
                result = ReadHistoryFileInfo(pathRestore, cancellationToken);
            }
            else
            {
                result = ReadFileInfo(cancellationToken);
            }
            if (ELEFileDefine.ReadELEFileResult.Success == result)
            {
                // 印刷設定
                ReadSettingInfo(pathRestore, cancellationToken);                
                // Each of these readers throws FileNotFoundException when its XML part is missing;
                // the exception propagates to the caller's catch.
                ReadALMSettingInfo(pathRestore, cancellationToken);
                ReadCpptInfo(pathRestore, cancellationToken);
                // Must run after the info read above, because it stores the page collection into
                // FileInfo or HistoryFileInfo.
                ReadPageInfo(pathRestore, cancellationToken);
            }
            else
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// 復元履歴ファイルからデータを読み取り
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public ELEFileDefine.ReadELEFileResult ReadHistoryFileInfo(string filePath, CancellationToken cancellationToken)
        {
            // Reads ELEHistoryFileInfo.xml directly from filePath with no extraction and fills
            // HistoryFileInfo; unlike ReadFileInfo it applies no upper-version check.
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }

            // The info file must sit at the top of the given folder; a missing file throws rather
            // than returning a status.
            var eleRestoreFilePath = Path.Combine(filePath, "ELEHistoryFileInfo.xml");
            if (!File.Exists(eleRestoreFilePath))
            {
                throw new FileNotFoundException(string.Format("{0} is not found", "ELEHistoryFileInfo.xml"));
            }
            // A file whose version cannot be read is rejected before its contents are parsed.
            var version = ELEXmlUtil.ReadFileVersion(eleRestoreFilePath);
            if (version == null)
            {
                return ELEFileDefine.ReadELEFileResult.InvalidFileError;
            }

            // The version-correction callback lets ReadXmlFile adjust the parsed data according to
            // its major version.
            var info = ELEXmlUtil.ReadXmlFile(eleRestoreFilePath, cancellationToken, CorrectRestoreInfoForVersionDiff);
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }
            if (info != null)
            {
                // A null parse result leaves HistoryFileInfo unchanged while still returning
                // Success.
                HistoryFileInfo = new ELEHistoryFileInfo(info);
                if (version == null)
                {
                    return ELEFileDefine.ReadELEFileResult.InvalidFileError;
                }

                // Older, incompatible file versions are still accepted; the flag is left for later
                // code to act on.
                if (ELEFileInfo.CheckIncompatibleLowerVersion(info.MajorVersion, info.MinorVersion))
                {
                    HistoryFileInfo.IsIncompatibleLowerVersion = true;
                }
            }

            return ELEFileDefine.ReadELEFileResult.Success;
        }

        /// <summary>
        /// ELEファイル情報取得
        /// </summary>
        private ELEFileDefine.ReadELEFileResult ReadFileInfo(CancellationToken cancellationToken)
        {
            // Reads ELEFileInfo.xml from the extracted folder; files newer than this application
            // stop the read before the full XML is parsed.
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }
            var eleFileInfo = Path.Combine(OpenUniqueFolderPath, "ELEFileInfo.xml");
            if (!File.Exists(eleFileInfo))
            {
                throw new FileNotFoundException(string.Format("{0} is not found", "ELEFileInfo.xml"));
            }
            // Only the version header is read first, so a newer file is recognised without parsing
            // data it may not understand.
            var version = ELEXmlUtil.ReadFileVersion(eleFileInfo);
            if (version == null)
            {
                return ELEFileDefine.ReadELEFileResult.InvalidFileError;
            }
            else if (ELEFileInfo.CheckIncompatibleUpperVersion(version.Major, version.Minor))
            {
                // A minimal FileInfo carrying only the file's version numbers and application
                // version is built so the caller can report them.
                FileInfo = new ELEFileInfo();
                FileInfo.MajorVersion = version.Major;
                FileInfo.MinorVersion = version.Minor;
                FileInfo.ApplicationVersion = ELEXmlUtil.ReadApplicationVersion(eleFileInfo);
                // Execute treats this like any non-success status: Apply is skipped and Rollback
                // runs, with no backups to restore yet.
                return ELEFileDefine.ReadELEFileResult.UpperVersionError;
            }

            // Full parse only for versions that passed the upper-version check.
            var info = ELEXmlUtil.ReadXmlFile(eleFileInfo, cancellationToken, CorrectRestoreInfoForVersionDiff);
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }
            if (info != null)
            {
                FileInfo = new ELEFileInfo(info);
                // Incompatible lower versions are flagged, not rejected.
                if (ELEFileInfo.CheckIncompatibleLowerVersion(info.MajorVersion, info.MinorVersion))
                {
                    FileInfo.IsIncompatibleLowerVersion = true;
                }
            }

            return ELEFileDefine.ReadELEFileResult.Success;
        }

        /// <summary>
        /// 印刷設定取得
        /// </summary>
        /// <param name="cancellationToken"></param>
        private void ReadSettingInfo(string pathRestore, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // Path comes from the history folder when pathRestore is set, else from the Settings
            // folder of the extracted archive.
            var eleSettingInfo = string.Empty;
            if (!string.IsNullOrEmpty(pathRestore))
            {
                eleSettingInfo = Path.Combine(pathRestore, "Settings", "ELESettingInfo.xml");
            }
            else
            {
                eleSettingInfo = Path.Combine(OpenUniqueFolderPath, "Settings", "ELESettingInfo.xml");
            }
            if (!File.Exists(eleSettingInfo))
            {
                throw new FileNotFoundException(string.Format("{0} is not found", "ELESettingInfo.xml"));
            }
            // The parsed settings are kept until Apply writes them into the live ELP settings, and
            // disposed in Dispose.
            SettingInfo = ELEXmlUtil.ReadXmlFile(eleSettingInfo, cancellationToken, this.CorrectRestoreInfoForVersionDiff);
        }

        private void ReadALMSettingInfo(string pathRestore, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            var eleALMSettingInfo = string.Empty;
            if (!string.IsNullOrEmpty(pathRestore))
            {
                eleALMSettingInfo = Path.Combine(pathRestore, "Settings", "ELEALMSettingInfo.xml");
            }
            else
            {
                eleALMSettingInfo = Path.Combine(OpenUniqueFolderPath, "Settings", "ELEALMSettingInfo.xml");
            }
            if (!File.Exists(eleALMSettingInfo))
            {
                throw new FileNotFoundException(string.Format("{0} is not found", "ELEALMSettingInfo.xml"));
            }
            // Kept for ApplyToALMSettingInfo; like the other settings it is read from Settings in
            // the chosen source folder.
            ALMSettingInfo = ELEXmlUtil.ReadXmlFile(eleALMSettingInfo, cancellationToken, this.CorrectRestoreInfoForVersionDiff);
        }

        /// <summary>
        /// CPPT設定取得
        /// </summary>
        private void ReadCpptInfo(string pathRestore, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            string eleCpptInfo = string.Empty;
            if (!string.IsNullOrEmpty(pathRestore))
            {
                eleCpptInfo = Path.Combine(pathRestore, "Settings", "ELECpptInfo.xml");
            }
            else
            {
                eleCpptInfo = Path.Combine(OpenUniqueFolderPath, "Settings", "ELECpptInfo.xml");
            }
            
            if (!File.Exists(eleCpptInfo))
            {
                throw new FileNotFoundException(string.Format("{0} is not found", "ELECpptInfo.xml"));
            }
            // Used twice later: on a scratch ticket for the margin check and on the live ticket
            // when the printer is applied.
            CpptInfo = ELEXmlUtil.ReadXmlFile(eleCpptInfo, cancellationToken, this.CorrectRestoreInfoForVersionDiff);
        }

        private void ReadPageInfo(string pathRestore, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            string elePageInfoPath = string.Empty;

            // History restores store the pages into HistoryFileInfo and return; project files
            // store them into FileInfo below.
            if (!string.IsNullOrEmpty(pathRestore))
            {
                elePageInfoPath = Path.Combine(pathRestore, "Settings", "PageInfo.xml");

                if (!File.Exists(elePageInfoPath))
                {
                    throw new FileNotFoundException(string.Format("{0} is not found", "PageInfo.xml"));
                }
                var info = ELEXmlUtil.ReadXmlFile(elePageInfoPath, cancellationToken, this.CorrectRestoreInfoForVersionDiff);
                // Only PrintPage entries are kept; a missing key or a null parse yields a null
                // collection, which CheckBeforeApply then rejects for having no images.
                HistoryFileInfo.PrintPageCollection = info?.GetValue<IEnumerable<IRestorable>>("PrintPageCollection", null)?.OfType<PrintPage>()?.ToList();
                return;
            }

            var elePageInfo = Path.Combine(OpenUniqueFolderPath, "Settings", "PageInfo.xml");
            if (!File.Exists(elePageInfo))
            {
                throw new FileNotFoundException(string.Format("{0} is not found", "PageInfo.xml"));
            }
            var tempInfo = ELEXmlUtil.ReadXmlFile(elePageInfo, cancellationToken, this.CorrectRestoreInfoForVersionDiff);
            // FileInfo must already be set by ReadFileInfo, since the page collection is written
            // into it.
            FileInfo.PrintPageCollection = tempInfo?.GetValue<IEnumerable<IRestorable>>("PrintPageCollection", null)?.OfType<PrintPage>()?.ToList();
        }

        /// <summary>
        /// 取得したデータを反映
        /// </summary>
        private ELEFileDefine.ReadELEFileResult Apply(
            ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate, ELEFileDefine.ReadConfirmCallback confirmCallback, CancellationToken cancellationToken, ref ConfigManagement configMng, string pathRestore)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }

            // Validation happens before any live state changes, so a rejected file returns
            // InvalidFileError with nothing to roll back.
            if (CheckBeforeApply(pathRestore))
            {
                // Local copy of the reference so it can be passed by ref to ApplyToXpsFiles after
                // configMng has been passed to ApplyToPrinter.
                var clonedConfigMng = configMng;

                // Switches printer and CPPT and takes the settings backups; it returns
                // Success_DataOnly or Cancel when the printer is missing or margins differ.
                var applyStatus = ApplyToPrinter(confirmCallback, ref configMng, !string.IsNullOrEmpty(pathRestore));
                if (ELEFileDefine.ReadELEFileResult.Success == applyStatus)
                {
                    ALMSettingInfo almSettingInfo = configMng.ALMSettingInfo;
                    ELPSettingInfo elpSettingInfo = configMng.PrintSettingInfo.ELPInfo;
                    // ELP and ALM settings are overwritten in place on the dispatcher, only after
                    // a full Success, when their backups already exist.
                    DispatcherUtil.InvokeCurrentDispatcher(() =>
                    {
                        ApplyToElpSettingInfo(ref elpSettingInfo);
                        ApplyToALMSettingInfo(ref almSettingInfo, !string.IsNullOrEmpty(pathRestore));

                    });
                }

                // Data files are copied for both success statuses, so a file can be opened for its
                // content even when its printer settings cannot be used.
                if (ELEFileDefine.ReadELEFileResult.Success == applyStatus || 
                    ELEFileDefine.ReadELEFileResult.Success_DataOnly == applyStatus)
                {
                    // プリンタのエラーがあっても、データだけでも使えるので同じ扱い
                    ApplyToXpsFiles(managementFilesClearDelegate, cancellationToken, ref clonedConfigMng, pathRestore);
                }
                return applyStatus;
            }
            // Reached when CheckBeforeApply rejects the file list or the page content.
            return ELEFileDefine.ReadELEFileResult.InvalidFileError;
        }

        /// <summary>
        /// データの適用前チェック
        /// </summary>
        private bool CheckBeforeApply(string pathRestore)
        {
            // Checks that every data file named in the info is inside the program data directory
            // and present in the Datas folder, and that the pages hold at least one image.
            string filePath = Path.Combine(OpenUniqueFolderPath, "Datas");
            IList<PrintPage> printPageCollection = FileInfo?.PrintPageCollection;
            if (!string.IsNullOrEmpty(pathRestore))
            {
                filePath = Path.Combine(pathRestore, "Datas");
                printPageCollection = HistoryFileInfo?.PrintPageCollection;
            }
            // Only file names are compared, so the bundle check ignores where the info says each
            // file lives; a missing Datas folder throws.
            IEnumerable<string> bundleFiles = Directory.EnumerateFiles(filePath).Select(path => Path.GetFileName(path));

            // xpsファイルが存在
            IList<string> applyFilePaths = GetApplyFilePathList(!string.IsNullOrEmpty(pathRestore));
            // Any target path outside the data directory rejects the whole file before anything is
            // copied.
            if (applyFilePaths.Any((p) => !IsInDataDirectory(p)))
            {
                // 展開先がデータフォルダ外
                return false;
            }
            IEnumerable<string> applyFiles = applyFilePaths.Select(path => Path.GetFileName(path));
            // Fails when the list is empty or any expected name is absent from the bundle, e.g. an
            // XPS with PageCount 2 needs six names, and one missing png fails.
            if (0 >= applyFiles.Count() || applyFiles.Any((f) => !bundleFiles.Contains(f)))
            {
                // 適用できるファイルが存在しない
                return false;
            }

            // 差し込み用オブジェクトが１つ以上保存されていること
            var imageCount = printPageCollection?.SelectMany((printPage) => printPage.PhysicalPageCollection).SelectMany((physicalPage) => physicalPage.PageElementCollection).OfType<LogicalPage>().SelectMany((logicalPage) => logicalPage.ObjectCollection)?.OfType<ImageInfo>()?.Count();
            // Example: two print pages, each with one physical page holding a logical page with
            // one ImageInfo, give 2 and pass; a null page collection gives null, treated as 0, and
            // fails.
            if (0 >= (imageCount ?? 0))
            {
                // 差し込みオブジェクトがない場合はエラー
                return false;
            }

            return true;
        }

        /// <summary>
        /// パスがデータフォルダ内にあるか
        /// </summary>
        private static bool IsInDataDirectory(string path)
        {
            // Tests whether a path resolves to a location under the program data directory.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // A trailing separator is forced so a sibling folder sharing the prefix, such as
            // "Data2" beside "Data", does not match.
            var baseDir = Path.GetFullPath(DirectoryDefine.PROGRAM_DATA_DIRECTORY)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves relative segments such as "..", so a path climbing out of the
            // directory fails the prefix test; case is ignored as on Windows paths.
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// プリンタのチェック
        /// </summary>
        /// <returns></returns>
        private ELEFileDefine.ReadELEFileResult CheckPrinterAndMargin(ELEFileDefine.ReadConfirmCallback confirmCallback, bool isRestore = false)
        {
            // Finds a usable printer and compares its margins, after applying the saved print
            // settings, with the margins recorded in the file.
            ObservableCollection<PrintQueue> printQueues = PrintSettingInfo.GetPrintQueues();
            // Null when no queue has the recorded driver; the user is then asked whether to
            // continue with data only.
            PrintQueue printQueue = GetRestorePrinter(printQueues, isRestore);
            if (null == printQueue)
            {
                if (confirmCallback != null && confirmCallback(ELEFileDefine.ReadELEFileConfirm.PrinterNotFound))
                {
                    // プリンタが見つからないが続ける
                    return ELEFileDefine.ReadELEFileResult.Success_DataOnly;
                }

                // 処理中止
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }

            // A scratch ticket built from the found queue is reset to factory defaults and given
            // the saved CPPT, so the margin check sees the file's settings, not the printer's
            // current ones.
            var cppt = new CanonPrintingPrintTicket(printQueue.DefaultPrintTicket, printQueue);
            cppt.Commit(cppt.GetFactoryDefaultPrintTicket());           
            ApplyToCPPT(ref cppt);

            // Margins of the scratch ticket are compared side by side with the recorded ones; any
            // difference asks the user.
            var printerMargin = cppt.GetPrinterMargin();
            double left, top, right, bottom;
            // History restores take the recorded margins from HistoryFileInfo, project files from
            // FileInfo.
            if (isRestore)
            {
                left = HistoryFileInfo.PrinterMargin.Left;
                top = HistoryFileInfo.PrinterMargin.Top;
                right = HistoryFileInfo.PrinterMargin.Right;
                bottom = HistoryFileInfo.PrinterMargin.Bottom;
            }
            else
            {
                left = FileInfo.PrinterMargin.Left;
                top = FileInfo.PrinterMargin.Top;
                right = FileInfo.PrinterMargin.Right;
                bottom = FileInfo.PrinterMargin.Bottom;
            }
            // マージンの比較
            if (!printerMargin.Left.SafeEquals(left) ||
                !printerMargin.Top.SafeEquals(top) ||
                !printerMargin.Right.SafeEquals(right) ||
                !printerMargin.Bottom.SafeEquals(bottom))
            {
                // Agreeing continues with data only; declining, or having no callback, cancels,
                // which triggers rollback.
                if (confirmCallback != null && confirmCallback(ELEFileDefine.ReadELEFileConfirm.PrinterMarginMismatch))
                {
                    // マージンが違うが続ける
                    return ELEFileDefine.ReadELEFileResult.Success_DataOnly;
                }

                // 処理中止
                return ELEFileDefine.ReadELEFileResult.Cancel;
            }

            return ELEFileDefine.ReadELEFileResult.Success;
        }

        /// <summary>
        /// プリンタを復元する
        /// </summary>
        /// <param name="printQueues"></param>
        /// <returns></returns>
        private PrintQueue GetRestorePrinter(IEnumerable<PrintQueue> printQueues, bool isRestore = false)
        {
            string queueName = FileInfo?.PrinterName;
            string queueDriverName = FileInfo?.PrinterModelName;
            if (isRestore)
            {
                queueName = HistoryFileInfo.PrinterName;
                queueDriverName = HistoryFileInfo.PrinterModelName;
            }
            // Prefers a queue matching both name and driver, e.g. the same printer installed under
            // its original name.
            var printQueue = printQueues.FirstOrDefault((q) => q.Name == queueName && q.QueueDriver.Name == queueDriverName);
            if (null == printQueue)
            {
                // Falls back to the first queue with the same driver when the named queue is
                // absent; null when none matches.
                printQueue = printQueues.FirstOrDefault((q) => q.QueueDriver.Name == queueDriverName);
            }
            return printQueue;
        }

        /// <summary>
        /// プリンタ設定をプリンタに適用する
        /// </summary>
        private ELEFileDefine.ReadELEFileResult ApplyToPrinter(ELEFileDefine.ReadConfirmCallback confirmCallback, ref ConfigManagement configMng, bool isRestore = false)
        {
            // プリンタの存在チェックとマージンチェック
            var applyStatus = CheckPrinterAndMargin(confirmCallback, isRestore);
            // Backups and the printer switch happen only on full Success; on Success_DataOnly or
            // Cancel the live printer settings stay untouched.
            if (ELEFileDefine.ReadELEFileResult.Success == applyStatus)
            {
                // 変更前のプリンタ設定をバックアップ
                RollbackSettingInfo = new ELPSettingInfo(configMng.PrintSettingInfo.ELPInfo);
                RollbackALMSettingInfo = new ALMSettingInfo(configMng.ALMSettingInfo);

                // Each model setting is cloned so later changes to the live dictionary do not
                // alter the backup.
                Dictionary<EnumModeType, ModelSetting> modelSetting = new Dictionary<EnumModeType, ModelSetting>();
                foreach (KeyValuePair<EnumModeType, ModelSetting> pair in configMng.PrintSettingInfo.modelSetting)
                {
                    modelSetting.Add(pair.Key, new ModelSetting(pair.Value));
                }

                var printSetting = configMng.PrintSettingInfo;

                // Printer selection and ticket changes run on the dispatcher; the current queue
                // name and ticket XML are recorded there before anything changes.
                DispatcherUtil.InvokeCurrentDispatcher(() =>
                {
                    // ロールバック用のプリンタ情報
                    RollbackPrinterName = printSetting.Queue.Name;
                    RollbackCpptXml = printSetting.CPPT.CurrentPrintTicketXml;

                    string printerName = FileInfo?.PrinterName;
                    string printerModelName = FileInfo?.PrinterModelName;
                    if (isRestore)
                    {
                        printerName = HistoryFileInfo.PrinterName;
                        printerModelName = HistoryFileInfo.PrinterModelName;
                    }
                    var printQueues = printSetting.PrintQueueCollection;
                    bool isFound = printQueues.Any((x) => x.FullName == printSetting.Queue.FullName);
                    // The queue is replaced when its name or driver differs from the recorded one,
                    // or when the current queue is no longer in the queue list.
                    if ((printSetting.Queue.Name != printerName || printSetting.Queue.QueueDriver.Name != printerModelName) || !isFound)
                    {
                        // プリンタが異なる場合は変える
                        printSetting.Queue = GetRestorePrinter(printQueues, isRestore);
                        // ロールバック用情報
                        RollbackModelSetting = modelSetting;
                    }

                    // The saved CPPT is applied to the live ticket after any queue switch, so it
                    // lands on the selected printer.
                    var cppt = printSetting.CPPT;
                    ApplyToCPPT(ref cppt);
                });
            }

            return applyStatus;
        }

        /// <summary>
        /// CPPT設定をプリンタに適用する
        /// </summary>
        /// <param name="cppt"></param>
        private void ApplyToCPPT(ref CanonPrintingPrintTicket cppt)
        {
            // CPPT情報を復元する
            ELEXmlUtil.RestoreCppt(CpptInfo, ref cppt);
        }

        /// <summary>
        /// エディタ設定
        /// </summary>
        /// <param name="elpSettingInfo"></param>
        private void ApplyToElpSettingInfo(ref ELPSettingInfo elpSettingInfo)
        {
            // EditorSettingInfoの設定を、プリンタの設定に上書きする
            ELEXmlUtil.RestoreELPSettingInfo(SettingInfo, ref elpSettingInfo);
        }

        /// <summary>
        /// 印刷履歴設定
        /// </summary>
        /// <param name="almSettingInfo"></param>
        private void ApplyToALMSettingInfo(ref ALMSettingInfo almSettingInfo, bool isRestore = false)
        {
            // 印刷履歴設定を復元する
            ELEXmlUtil.RestoreALMSettingInfo(ALMSettingInfo, ref almSettingInfo);
            // Marks the restored ALM settings with where they came from: a print-history restore
            // or a project file.
            if (isRestore)
            {
                almSettingInfo.RestorePrintHistoryFlg = true;
            }
            else
            {
                almSettingInfo.DatasFromProjectFile = true;
            }
        }

        /// <summary>
        /// 変更前Xpsファイルを退避
        /// </summary>
        /// <param name="configMng"></param>
        private void EscapeCurrentXpsFile(CancellationToken cancellationToken, ref ConfigManagement configMng)
        {
            // Copies the current data files into a Rollback folder and records clones of their
            // XPSFile entries, so RollbackToXpsFiles can put them back.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // 切り替えに失敗したときに戻すための作業用
            FilePathUtil.CreateDirectoryWithSecurity(Path.Combine(OpenUniqueFolderPath, "Rollback"), true);

            // The Rollback folder lives inside the unique folder and is deleted with it in
            // Dispose.
            var rollbackFolderPath = Path.Combine(OpenUniqueFolderPath, "Rollback");
            // Local copy because the lambda below cannot capture the ref parameter.
            var configManagement = configMng;
            List<XpsFileManagement> xpsFiles = new List<XpsFileManagement>();
            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                xpsFiles = configManagement.FileManageCollection.ToList();
            });
            // Only files whose copies all succeeded are added; a failing copy stops the backup and
            // the exception propagates.
            List<XPSFile> clonedXpsFiles = new List<XPSFile>();
            foreach (var xpsFile in xpsFiles)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Copies the XPS, its page-0 position file, then a thumbnail and position file for
                // each page from 1 to PageCount.
                try
                {
                    // Xpsファイル
                    var path = xpsFile.XpsFilePath;
                    File.Copy(path, Path.Combine(rollbackFolderPath, Path.GetFileName(path)));
                    // 0ページ目の位置情報ファイル
                    path = FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, 0);
                    File.Copy(path, Path.Combine(rollbackFolderPath, Path.GetFileName(path)));

                    // [1, ページ数] のサムネイル、位置情報ファイルの保存
                    for (int i = 1; i <= xpsFile.PageCount; ++i)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                        path = FilePathUtil.GetPngFilePath(xpsFile.XpsFilePath, i);
                        File.Copy(path, Path.Combine(rollbackFolderPath, Path.GetFileName(path)));
                        path = FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, i);
                        File.Copy(path, Path.Combine(rollbackFolderPath, Path.GetFileName(path)));
                    }
                    clonedXpsFiles.Add(new XPSFile(xpsFile));
                }
                catch
                {
                    throw;
                }
            }

            // Assigned even when empty, which still makes RollbackToXpsFiles clear the current
            // files on rollback.
            RollbackXPSFiles = clonedXpsFiles;
        }

        /// <summary>
        /// XPSファイル（サムネイルファイルも含む）を保存する
        /// </summary>
        /// <param name="managementFilesClearDelegate">Xpsファイル選択状態設定用デリゲート</param> 
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="configMng">設定情報</param>
        private void ApplyToXpsFiles(ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate, CancellationToken cancellationToken, ref ConfigManagement configMng, string pathRestore)
        {
            // Current files are backed up before anything is cleared, so rollback always has
            // copies to restore.
            EscapeCurrentXpsFile(cancellationToken, ref configMng);
            if (cancellationToken.IsCancellationRequested)
            {
                // Cancelled before clearing: the current files are still in place, so the backup
                // is dropped and rollback leaves the files alone.
                RollbackXPSFiles = null;
                return;
            }

            // The caller's delegate clears the current document files before the new ones are
            // copied in.
            if (managementFilesClearDelegate != null)
            {
                managementFilesClearDelegate();
            }

            // Source folder and file list come from the history folder when pathRestore is set,
            // otherwise from the extracted archive.
            IList<XPSFile> printingFile = FileInfo?.FileCollection;
            var filepath = Path.Combine(OpenUniqueFolderPath, "Datas");
            if (!string.IsNullOrEmpty(pathRestore))
            {
                printingFile = HistoryFileInfo?.FileCollection;
                filepath = Path.Combine(pathRestore, "Datas");
            }
            // Listeners are told the target paths before any file appears in the data directory.
            if (OnPreAddXpsFiles != null)
            {
                OnPreAddXpsFiles(this, new ELEFileAddEventArgs(printingFile.Select((f) => f.XpsFilePath).ToList()));
            }

            List<XPSFile> addedFiles= new List<XPSFile>();
            try
            {
                // Files are copied from Datas by name onto the paths recorded in the info,
                // overwriting any existing file; those paths were checked in CheckBeforeApply.
                CopyingDataFiles = true;
                 foreach (var xpsFile in printingFile)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    // Xpsファイルをコピー
                    var path = xpsFile.XpsFilePath;
                    // The same order as the backup is used: XPS, page-0 position file, then a
                    // thumbnail and position file per page.
                    File.Copy(Path.Combine(filepath, Path.GetFileName(path)), path, true);
                    // 0ページ目の位置情報ファイルをコピー
                    path = FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, 0);
                    File.Copy(Path.Combine(filepath, Path.GetFileName(path)), path, true);

                    // [1, ページ数] のサムネイル、位置情報ファイルの保存
                    for (int i = 1; i <= xpsFile.PageCount; ++i)
                    {
                        // サムネイルファイルをコピー
                        path = FilePathUtil.GetPngFilePath(xpsFile.XpsFilePath, i);
                        File.Copy(Path.Combine(filepath, Path.GetFileName(path)), path, true);
                        // 位置情報ファイルをコピー
                        path = FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, i);
                        File.Copy(Path.Combine(filepath, Path.GetFileName(path)), path, true);
                    }
                    // Only fully copied files are waited on; cancelling stops the loop and Execute
                    // then reports Cancel and rolls back.
                    addedFiles.Add(xpsFile);
                }   
            }
            finally
            {
                CopyingDataFiles = false;
            }

            // Blocks until each copied file appears in the live collection and applies its saved
            // selection state.
            WaitForXpsLoadingAndApplyXpsSelect(addedFiles, false, ref configMng);
        }

        /// <summary>
        /// 変更前の情報に戻す
        /// </summary>
        /// <param name="managementFilesClearDelegate"></param>
        /// <param name="configMng"></param>
        private void Rollback(ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate, ref ConfigManagement configMng)
        {
            // Restores in a fixed order: printer first, so model settings and the CPPT are
            // restored onto the original queue, then ELP and ALM settings, then data files.
            PrintSettingInfo printSettingInfo = configMng.PrintSettingInfo;
            RollbackToPrinter(ref printSettingInfo);
            RollbackToModelSetting(ref printSettingInfo);
            // The ticket is taken after RollbackToPrinter, so it belongs to the restored queue.
            CanonPrintingPrintTicket cppt = printSettingInfo.CPPT;
            RollbackToCPPT(ref cppt);
            RollbackToSettingInfo(ref printSettingInfo);
            // Local copy so the ALM step gets its own ref argument while configMng is passed to
            // the file step.
            ConfigManagement clonedConfigMng = configMng;
            RollbackToALMSettingInfo(ref clonedConfigMng);
            // Files go last so the restored settings are in place before documents reload.
            RollbackToXpsFiles(managementFilesClearDelegate, ref configMng);
        }

        /// <summary>
        /// 選択プリンタを変更前に戻す
        /// </summary>
        private void RollbackToPrinter(ref PrintSettingInfo printSettingInfo)
        {
            // Nothing to do when ApplyToPrinter never recorded a printer, e.g. after a read error
            // or a data-only continue.
            if (string.IsNullOrEmpty(RollbackPrinterName))
            {
                return;
            }
            PrintSettingInfo printSetting = printSettingInfo;
            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                // The queue is looked up by name only, and only when the current queue differs.
                if (printSetting.Queue.Name != RollbackPrinterName)
                {
                    printSetting.Queue = printSetting.PrintQueueCollection.ToList().FirstOrDefault((q) => q.Name == RollbackPrinterName);
                }
            });
        }

        /// <summary>
        /// モデル設定を変更前に戻す
        /// </summary>
        /// <param name="printSettingInfo"></param>
        private void RollbackToModelSetting(ref PrintSettingInfo printSettingInfo)
        {
            // Set only when the printer was switched, so model settings are rebuilt only in that
            // case.
            if (null == RollbackModelSetting)
            {
                return;
            }
            // Clearing first keeps no keys that were added after the backup was taken.
            printSettingInfo.modelSetting.Clear();
            foreach (KeyValuePair<EnumModeType, ModelSetting> pair in RollbackModelSetting)
            {
                printSettingInfo.modelSetting.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// CPPTの値を変更前に戻す
        /// </summary>
        private void RollbackToCPPT(ref CanonPrintingPrintTicket canonPrintingPrintTicket)
        {
            // An empty value means no ticket was recorded, so the current ticket is kept.
            if (string.IsNullOrEmpty(RollbackCpptXml))
            {
                return;
            }
            CanonPrintingPrintTicket cppt = canonPrintingPrintTicket;
            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                cppt.CurrentPrintTicketXml = RollbackCpptXml;
                // The restored XML is committed only when validation returns a ticket.
                var printTicket = cppt.Validate();
                if (printTicket != null)
                {
                    cppt.Commit(printTicket);
                }
            });
        }

        /// <summary>
        /// ELPSettingInfoを変更前に戻す
        /// </summary>
        private void RollbackToSettingInfo(ref PrintSettingInfo printSettingInfo)
        {
            // The backup object itself replaces the live settings, since ApplyToElpSettingInfo
            // changed the live object in place.
            if (null == RollbackSettingInfo)
            {
                return;
            }

            printSettingInfo.ELPInfo = RollbackSettingInfo;
        }

        /// <summary>
        /// ALMSettingInfoを変更前に戻す
        /// </summary>
        private void RollbackToALMSettingInfo(ref ConfigManagement configMng)
        {
            // Same pattern for ALM settings: the pre-apply copy replaces the live one.
            if (null == RollbackALMSettingInfo)
            {
                return;
            }

            configMng.ALMSettingInfo = RollbackALMSettingInfo;
        }

        /// <summary>
        /// xpsファイルを退避していた情報を変更前に戻す
        /// </summary>
        private void RollbackToXpsFiles(ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate, ref ConfigManagement configMng)
        {
            // Null when no backup was taken or the apply was cancelled before clearing, so the
            // current files are left as they are.
            if (null == RollbackXPSFiles)
            {
                return;
            }

            if (managementFilesClearDelegate != null)
            {
                managementFilesClearDelegate();
            }
            if (OnPreAddXpsFiles != null)
            {
                OnPreAddXpsFiles(this, new ELEFileAddEventArgs(RollbackXPSFiles.Select((f) => f.XpsFilePath).ToList()));
            }

            // Every file in the Rollback folder is copied back, overwriting, into the program data
            // directory.
            var rollbackFolderPath = Path.Combine(OpenUniqueFolderPath, "Rollback");
            var dataDirPath = DirectoryDefine.PROGRAM_DATA_DIRECTORY;
            // データファイルはあるので、datから先にするとファイル監視でデータが取れなかった場合にエラーが出てしまう。
            // この関数を抜けるのは、RollbackXPSFilesからファイルが読み込み終わったら。
            // そのため、先にPngデータを読んで、その後位置情報データを読むようにしている。
            var rollbackFiles = Directory.EnumerateFiles(rollbackFolderPath);
            // CopyingDataFiles stays true across both copy passes and is reset even if a copy
            // throws.
            try
            {
                CopyingDataFiles = true;

                foreach (var f in rollbackFiles.Where((f) => !f.EndsWith(ReadXpsDefine.DAT_EXTENSION, StringComparison.OrdinalIgnoreCase)))
                {
                    File.Copy(f, Path.Combine(dataDirPath, Path.GetFileName(f)), true);
                }
                foreach (var f in rollbackFiles.Where((f) => f.EndsWith(ReadXpsDefine.DAT_EXTENSION, StringComparison.OrdinalIgnoreCase)))
                {
                    File.Copy(f, Path.Combine(dataDirPath, Path.GetFileName(f)), true);
                }
            }
            finally
            {
                CopyingDataFiles = false;
            }

            // Waits for each restored file to reload and reapplies its selection state, without
            // raising OnLoadedXpsFile.
            WaitForXpsLoadingAndApplyXpsSelect(RollbackXPSFiles, true, ref configMng);
        }

        /// <summary>
        /// 必要なファイルのパスリストを取得する
        /// </summary>
        /// <returns></returns>
        private IList<string> GetApplyFilePathList(bool isRestore = false)
        {
            // Builds the full list of data paths the info expects, taken from HistoryFileInfo for
            // restores and FileInfo otherwise.
            IList<XPSFile> printingFile = FileInfo?.FileCollection;
            if (isRestore)
            {
                printingFile = HistoryFileInfo.FileCollection;
            }

            List<string> list = new List<string>();
            // Example: one XPS with PageCount 2 yields the XPS, dat 0, dat 1, png 1, dat 2 and png
            // 2, six paths.
            foreach (var xpsFile in printingFile)
            {
                list.Add(xpsFile.XpsFilePath);
                list.Add(FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, 0));

                // [1, ページ数] のサムネイル、位置情報ファイルの保存
                for (int i = 1; i <= xpsFile.PageCount; ++i)
                {
                    list.Add(FilePathUtil.GetDatFilePath(xpsFile.XpsFilePath, i));
                    list.Add(FilePathUtil.GetPngFilePath(xpsFile.XpsFilePath, i));
                }
            }
            return list;
        }

        /// <summary>
        /// xps読み込みが遅い場合を考慮して、すべて読み込まれるまで
        /// 一定間隔でチェックし、選択状態を反映する
        /// </summary>        
        /// <param name="xpsFiles">適用するためのxpsファイル情報</param>
        private void WaitForXpsLoadingAndApplyXpsSelect(IList<XPSFile> xpsFiles, bool isRollback, ref ConfigManagement configMng)
        {
            // Local copy because the dispatcher lambda cannot capture the ref parameter.
            var clonedConfigurMng = configMng;
            // 読み込み待ち一覧
            List<XPSFile> waitList = new List<XPSFile>(xpsFiles);
            // Found files are collected here and removed after the dispatcher call, since waitList
            // cannot change while it is being iterated.
            List<XPSFile> findList = new List<XPSFile>();
            // Returns only once every listed file has been found in the live collection; an empty
            // list returns at once.
            while (0 < waitList.Count)
            {
                findList.Clear();
                DispatcherUtil.InvokeCurrentDispatcher(() =>
                {
                    foreach (var file in waitList)
                    {
                        // Matching is by exact XpsFilePath, so files are found only under the
                        // paths they were copied to.
                        var findFile = clonedConfigurMng.FileManageCollection.FirstOrDefault((f) => f.XpsFilePath == file.XpsFilePath);
                        if (findFile != null)
                        {
                            // 存在する
                            findFile.IsSelected = file.IsSelected;
                            // OnLoadedXpsFile fires once per file, on the call where it is first
                            // found, and never during rollback.
                            if (!isRollback)
                            {
                                OnLoadedXpsFile?.Invoke(this, EventArgs.Empty);
                            }
                            findList.Add(file);
                        }
                    }
                });
                foreach (var file in findList)
                {
                    // 見つかったものはリストから削除し、次は残ったやつだけ探す                            
                    waitList.Remove(file);
                }

                // Sleeps 500 milliseconds between checks, off the dispatcher, so the UI can keep
                // loading files.
                if (0 < waitList.Count)
                {
                    System.Threading.Thread.Sleep(FILE_LOAD_CHECK_INTERVAL);
                }
            }
        }


        /// <summary>
        /// eleファイルの情報をアプリケーションで使用する
        /// </summary>
        /// <param name="minorVersin">Minorバージョン</param>
        /// <param name="info">Info</param>
        private void CorrectRestoreInfoForVersion1(int minorVersin, ref RestoreInfo info)
        {
            var name = info.Name;
        }

        /// <summary>
        /// eleファイルの情報をアプリケーションで使用する
        /// </summary>
        /// <param name="info">Info</param>
        public void CorrectRestoreInfoForVersionDiff(ref RestoreInfo info)
        {
            // Passed as the correction callback to every ReadXmlFile call; only major version 1
            // has a branch, and other majors are left as parsed.
            var major = info.MajorVersion;
            if (major == 1)
            {
                CorrectRestoreInfoForVersion1(info.MinorVersion, ref info);
            }
            // 以下将来のアプリの拡張に備えたコネクタ。
        }
    }
}
