/*
 * Drives reading and writing of ELE files. Open runs an ELEFileReader, forwards its events and
 * keeps the file info and application version it reports, while Save passes the mode,
 * configuration and pages to an ELEFileWriter. The active reader is held in a field only while
 * Open runs, so CopyingDataFiles and ClearCurrentDataFiles reach a reader only during a read.
 * Paths reported before XPS conversion are collected in a synchronized list that Open clears at
 * its start.
 */
namespace Elp.Config.ELEFile
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Elp.Defines;
    using Elp.Pages;
    using ELEFileDefine = Elp.Defines.ELEFileDefine;
    using ELEFileResult = Elp.Defines.ELEFileDefine.ReadELEFileResult;
    using ELEFileWriteResult = Elp.Defines.ELEFileDefine.WriteELEFileResult;

    /// <summary>
    /// ELEファイルの入出力制御クラス
    /// </summary>
    public class ELEFileModel
    {
        /// <summary>読込中のリーダ</summary>
        private ELEFileReader fileReader;

        /// <summary>XPSファイル読込</summary>
        public event EventHandler<EventArgs> OnLoadedXpsFile;

        /// <summary>ELEファイルのファイル情報</summary>
        public ELEFileInfo ELEFileInfo { get; private set; }

        /// <summary>最新のELEファイルから取得したXPSファイル、またはロールバックのXPSファイルを含むリスト</summary>
        public ArrayList XpsFromProjectFileOrRollback { get; } = ArrayList.Synchronized(new ArrayList());

        /// <summary>リーダの状態がコピー中/非コピー中か</summary>
        public bool CopyingDataFiles
        {
            // Returns false whenever no Open call is in progress.
            get { return this.fileReader?.CopyingDataFiles ?? false; }
        }

        #region ELEファイル開く・保存
        /// <summary>
        /// ELEファイル開く
        /// </summary>
        public ELEFileResult Open(
            string filePath,
            ELEFileDefine.ManagementFilesClearDelegate managementFilesClearDelegate,
            ELEFileDefine.ReadConfirmCallback confirmCallback,
            CancellationToken cancellationToken,
            ref ConfigManagement configMng,
            out string projectFileAppVersion)
        {
            projectFileAppVersion = string.Empty;
            // Paths from any earlier Open are discarded, so the list holds only what this read
            // reports.
            this.XpsFromProjectFileOrRollback.Clear();

            using (ELEFileReader reader = new ELEFileReader(filePath))
            {
                try
                {
                    // The reader is published before Execute so that CopyingDataFiles and
                    // ClearCurrentDataFiles can reach it while the read is running.
                    this.fileReader = reader;
                    reader.OnPreAddXpsFiles += this.ReaderOnPreAddXpsFiles;
                    reader.OnLoadedXpsFile += this.ReaderOnLoadedXpsFile;

                    var result = reader.Execute(managementFilesClearDelegate, confirmCallback, cancellationToken, ref configMng);
                    if (result == ELEFileResult.Success)
                    {
                        // ELEFileInfo is replaced only on full success. Any other result keeps the
                        // previous value, which ClearFileInfo can reset.
                        this.ELEFileInfo = reader.FileInfo;
                    }

                    if (result == ELEFileResult.Success || result == ELEFileResult.Success_DataOnly || result == ELEFileResult.UpperVersionError)
                    {
                        // The version is also reported for data-only loads and upper-version
                        // errors, so a caller can show which application wrote the file. It stays
                        // empty for other results.
                        projectFileAppVersion = reader.FileInfo?.ApplicationVersion;
                    }


                    return result;
                }
                finally
                {
                    // The handlers are detached and the field is cleared even when Execute throws,
                    // so no later call reaches a disposed reader.
                    reader.OnPreAddXpsFiles -= this.ReaderOnPreAddXpsFiles;
                    reader.OnLoadedXpsFile -= this.ReaderOnLoadedXpsFile;
                    this.fileReader = null;
                }
            }
        }

        /// <summary>
        /// ELEファイル保存
        /// </summary>
        public ELEFileWriteResult Save(
            string filePath,
            EnumModeType modeType,
            ConfigManagement configMng,
            IList<PrintPage> printPages,
            CancellationToken cancellationToken)
        {
            using (ELEFileWriter writer = new ELEFileWriter(filePath, modeType, configMng, printPages))
            {
                return writer.Execute(cancellationToken);
            }
        }
        #endregion

        /// <summary>
        /// フェール復帰用データファイルを削除する
        /// </summary>
        public void ClearCurrentDataFiles(ref ConfigManagement configMng)
        {
            // Does nothing unless called while Open is running.
            this.fileReader?.ClearCurrentDataFiles(ref configMng);
        }

        /// <summary>
        /// ロード対象ファイル情報をクリア
        /// </summary>
        public void ClearFileInfo()
        {
            this.ELEFileInfo = null;
        }

        /// <summary>
        /// Xpsファイル変換前のイベント応答（プロジェクトファイル上のファイルパス、またはロールバック上のファイルパスを保持する。）
        /// </summary>
        private void ReaderOnPreAddXpsFiles(object sender, ELEFileAddEventArgs e)
        {
            // Adds to, rather than replaces, the list, so several reader notifications during one
            // Open accumulate.
            this.XpsFromProjectFileOrRollback.AddRange(e.AddFileList);
        }

        /// <summary>
        /// Xpsファイル読み込み後のイベント
        /// </summary>
        private void ReaderOnLoadedXpsFile(object sender, EventArgs e)
        {
            // Re-raises the reader's event with the reader as sender.
            this.OnLoadedXpsFile?.Invoke(sender, e);
        }


    }
}
