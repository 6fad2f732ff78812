/*
 * Gathers the editor's stored settings into one bindable object. The constructor reads each
 * setting from its own file: the printer queue name, the favourites (binary), and the options,
 * update-notice state, recent folders and consent state (XML). Most of them fall back to new
 * defaults when the file is missing or the read gives null. Every Save method skips when it has
 * nothing to write, then checks free disk space and throws FLPException before writing anything.
 * Dispose releases the file entries, print settings and print model that this object created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Printing;

using Elp.Common;
using Elp.Config.FileIO;
using Elp.Defines;
using Elp.Util;
using Elp.Log;
using Elp.ALM;

namespace Elp.Config
{
    /// <summary>
    /// 集約された各種設定情報を保有したクラスです。
    /// </summary>
    public class ConfigManagement : BindableBase
    {
        #region フィールド
        private PrintModel printModel;
        private PrintSettingInfo printSettingInfo;
        private OptionInfo optionInfo;
        private UpdateNotifInfo updateNotifInfo;
        /// <summary>
        /// Full queue name read from the printer settings file. It stays null when that file is
        /// absent, and its only use is building PrintSettingInfo.
        /// </summary>
        private string savedQueueName;
        private ObservableCollection<FavoriteInfo> favoriteCollection;
        private string recentSelectDirectory;
        private string recentSelectProjectFileDirectory;
        private AgreementInfo agInfo;
        private Elp.Defines.StartFromAPP startFromAPP;
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        private string startProjectFile = string.Empty;
        #endregion // フィールド

        #region コンストラクタ

        /// <summary>
        /// ConfigManagementクラスインスタンスを初期化します。
        /// </summary>
        public ConfigManagement()
        {
            Logger.WriteLineFunctionStart("G:\\FLP\\ELEV131_FC_01\\src\\App\\ZENRERIO\\Config\\ConfigManagement.cs", "Constructor");

            // プリンターの初期化
            LoadPreSelectPrinter();
            // LoadPreSelectPrinter must run before this point, because savedQueueName is handed to
            // PrintSettingInfo on the next line. Moving that call later would always pass null.
            printModel = new PrintModel();
            printSettingInfo = new PrintSettingInfo(savedQueueName);
            // ファイル管理コレクションの初期化
            FileManageCollection = new ObservableCollection<XpsFileManagement>();
            // Attached here and detached again in Dispose.
            FileManageCollection.CollectionChanged += FileManageCollectionChanged;
            // お気に入り情報の初期化は設定ファイルから読み込み、読み込めない場合は新規作成します
            LoadFavorite();
            // オプション情報の初期化
            OptionInfo = new OptionInfo();
            // LoadOptionInfo replaces the instance created above with the file's contents, or with
            // another new default when the read gives null.
            LoadOptionInfo();
            // 更新通知情報の初期化
            UpdateNotifInfo = new UpdateNotifInfo();
            LoadUpdateNotifInfo();
            // 選んだディレクトリを記憶
            LoadRecentSelectDirectory();
            // 最後に選択したプロジェクトファイルのディレクトリを記憶
            LoadRecentSelectProjectFileDirectory();
            // Ap情報の初期化
            AgInfo = new AgreementInfo();
            // LoadAPConfig writes into the existing AgInfo rather than replacing it, so the
            // instance must be created on the line above.
            LoadAPConfig();
            ALMSettingInfo = new ALMSettingInfo();

            printSettingInfo.PropertyChanged += OnPropertyChanged;

            Logger.WriteLineFunctionEnd("G:\\FLP\\ELEV131_FC_01\\src\\App\\ZENRERIO\\Config\\ConfigManagement.cs", "Constructor");
        }
        #endregion // コンストラクタ

        #region プロパティ
        /// <summary>
        /// 印刷モデルを取得します。
        /// </summary>
        public PrintModel PrintModel
        {
            get { return printModel; }
        }
        /// <summary>
        /// 印刷前設定情報を取得または設定します。
        /// </summary>
        public PrintSettingInfo PrintSettingInfo
        {
            get { return printSettingInfo; }
            set
            {
                if (printSettingInfo != value)
                {
                    if (printSettingInfo != null)
                    {
                        printSettingInfo.PropertyChanged -= OnPropertyChanged;
                        printSettingInfo.Dispose();
                    }
                    printSettingInfo = value;
                    if (printSettingInfo != null)
                    {
                        printSettingInfo.PropertyChanged += OnPropertyChanged;
                    }
                }
                NotifyPropertyChanged("PrintSettingInfo");
            }
        }

        /// <summary>
        /// ファイル情報を追加・削除操作します。
        /// </summary>
        public ObservableCollection<XpsFileManagement> FileManageCollection { get; private set; }
        /// <summary>
        /// ファイル情報リストを取得または設定します。
        /// </summary>
        public ObservableCollection<FavoriteInfo> FavoriteCollection
        {
            get { return favoriteCollection; }
            set
            {
                favoriteCollection = value;
                NotifyPropertyChanged("FavoriteCollection");
            }
        }
        /// <summary>
        /// Option情報を取得または設定します。
        /// </summary>
        public OptionInfo OptionInfo
        {
            get { return optionInfo; }
            private set
            {
                optionInfo = value;
                NotifyPropertyChanged("OptionInfo");
            }
        }
        /// <summary>
        /// UpdateNotif情報を取得または設定します。
        /// </summary>
        public UpdateNotifInfo UpdateNotifInfo
        {
            get { return updateNotifInfo; }
            private set
            {
                updateNotifInfo = value;
                NotifyPropertyChanged("UpdateNotifInfo");
            }
        }
        
        /// <summary>
        /// ファイル選択ダイアログで選んだ最新のディレクトリ情報を取得または設定します。
        /// </summary>
        public string RecentSelectDirectory
        {
            get { return recentSelectDirectory; }
            set
            {
                recentSelectDirectory = value;
                NotifyPropertyChanged("RecentSelectDirectory");
            }
        }

        /// <summary>
        /// 最後に選択したプロジェクトファイルのディレクトリを取得または設定します。
        /// </summary>
        public string RecentSelectProjectFileDirectory
        {
            get { return recentSelectProjectFileDirectory; }
            set
            {
                recentSelectProjectFileDirectory = value;
                NotifyPropertyChanged("RecentSelectProjectFileDirectory");
            }
        }
        /// <summary>
        /// Ap情報を取得または設定します。
        /// </summary>
        public AgreementInfo AgInfo
        {
            get { return agInfo; }
            set
            {
                agInfo = value;
                NotifyPropertyChanged("AgInfo");
            }
        }
        /// <summary>
        /// 起動情報を取得または設定します。
        /// </summary>
        public Elp.Defines.StartFromAPP StartFromAPP
        {
            get { return startFromAPP; }
            set { startFromAPP = value; }
        }

        /// <summary>
        /// プロジェクト情報起動情報を取得または設定します。
        /// </summary>
        public string StartProjectFile
        {
            get { return startProjectFile; }
            set { startProjectFile = value; }
        }

        /// <summary>
        /// ALM設定情報を取得または設定します。
        /// </summary>
        public ALMSettingInfo ALMSettingInfo { get; set; }

        #endregion // プロパティ

        #region publicメソッド
        /// <summary>
        /// お気に入り情報を保存します。
        /// </summary>
        public void SaveFavorite()
        {
            // An empty favourites list is stored by deleting the file. LoadFavorite then builds a
            // new empty collection, so an empty list survives a save and reload.
            if (!FavoriteCollection.Any())
            {
                if (File.Exists(FavoriteDefine.FAVORITE_FILE_PATH))
                {
                    File.Delete(FavoriteDefine.FAVORITE_FILE_PATH);
                }
                return;
            }
            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                // When space is short, the in-memory favourites are reloaded from the file,
                // discarding unsaved edits. Memory therefore matches disk again before the
                // exception reaches the caller.
                LoadFavorite();
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            BinaryFileWriter<ObservableCollection<FavoriteInfo>> writer =
                new BinaryFileWriter<ObservableCollection<FavoriteInfo>>(FavoriteDefine.FAVORITE_FILE_PATH);
            writer.WriteData(FavoriteCollection);
        }

        /// <summary>
        /// オプション情報を保存します。
        /// </summary>
        /// <param name="optionInfo">保存対象のオプション情報</param>
        public void SaveOptionInfo(OptionInfo optionInfo, bool withCopy = true)
        {
            // Returns quietly when either the held instance or the passed instance is null. The
            // passed instance is what gets written, not the held one.
            if (OptionInfo == null || optionInfo == null)
            {
                return;
            }
            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            XmlFileWriter<OptionInfo> writer = new XmlFileWriter<OptionInfo>(OptionDefine.OPTION_CONFIG_FILE_PATH);
            // The held OptionInfo takes the new values only when the write reports success and
            // withCopy is true. With withCopy false, the file changes but the in-memory options
            // stay as they were.
            if (writer.WriteData(optionInfo))
            {
                if (withCopy)
                {
                    OptionInfo.CopyInstance(optionInfo);
                }
            }
        }

        /// <summary>
        /// 現在選択しているプリンタを保存します。
        /// </summary>
        public void SaveCurrentSelectPrinter()
        {
            // With no queue selected nothing is written, so the printer saved earlier stays in the
            // file. Only the queue's full name is stored, and LoadPreSelectPrinter reads it back
            // as a string.
            if (PrintSettingInfo.Queue == null)
            {
                return;
            }
            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            XmlFileWriter<string> writer = new XmlFileWriter<string>(PrinterOptionDefine.PRINTER_CONFIG_FILE_PATH);
            writer.WriteData(PrintSettingInfo.Queue.FullName);
        }
        /// <summary>
        /// 最後に選んだディレクトリ情報を保存します。
        /// </summary>
        public void SaveRecentSelectDirectory()
        {
            // A null directory is skipped, but an empty string would still be written.
            if (RecentSelectDirectory == null)
            {
                return;
            }

            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            XmlFileWriter<string> writer = new XmlFileWriter<string>(RecentSelectDirectoryDefine.RECENT_DIRECTORY_CONFIG_FILE_PATH);
            writer.WriteData(RecentSelectDirectory);
        }

        /// <summary>
        /// 最後に選んだプロジェクトファイルのディレクトリ情報を保存します。
        /// </summary>
        public void SaveRecentSelectProjectFileDirectory()
        {
            // Same pattern as SaveRecentSelectDirectory, writing to its own file.
            if (RecentSelectProjectFileDirectory == null)
            {
                return;
            }

            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            XmlFileWriter<string> writer = new XmlFileWriter<string>(RecentSelectProjectFileDirectoryDefine.CONFIG_FILE_PATH);
            writer.WriteData(RecentSelectProjectFileDirectory);
        }

        /// <summary>
        /// AP設定情報を保存します。
        /// </summary>
        public void WriteAPConfig()
        {
            // Skips when AgInfo or either of its values is null. LoadAPConfig always fills both
            // values, so nulls can only come from later assignments through the public setters.
            if (AgInfo == null || AgInfo.APAgreement == null || AgInfo.APAgreementVer == null)
            {
                return;
            }

            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            XmlFileWriter<AgreementInfo> writer = new XmlFileWriter<AgreementInfo>(Elp.AP.AppAnalyzeDefine.APConfigDefine.AP_CONFIG_FILE_PATH);
            writer.WriteData(AgInfo);
        }
        /// <summary>
        /// 更新通知情報を保存します。
        /// </summary>
        public void SaveUpdateNotifInfo()
        {
            // Nothing is written until a last notification date has been set.
            if (UpdateNotifInfo == null || UpdateNotifInfo.LastNotifDate == null)
            {
                return;
            }
            if (!CheckDiskSpaceUtil.CheckDiskSpace())
            {
                throw new FLPException(ErrMsgID.I_MSG_CheckDiskSpace);
            }
            XmlFileWriter<UpdateNotifInfo> writer = new XmlFileWriter<UpdateNotifInfo>(NotificationDefines.NOTIF_CONFIG_FILE_PATH);
            writer.WriteData(UpdateNotifInfo);
        }
        #endregion // publicメソッド

        #region protectedメソッド
        /// <summary>
        /// リソースを解放します。
        /// </summary>
        /// <param name="disposing">Disposeメソッドが直接または間接に呼ばれた場合にtrue</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here without touching anything.
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                // Detach the handler the constructor attached, then dispose every file entry,
                // since this object owns the collection's contents.
                FileManageCollection.CollectionChanged -= FileManageCollectionChanged;
                FileManageCollection.ForEach(fm => { fm.Dispose(); });
                
                printSettingInfo.Dispose();
                printModel.Dispose();
            }
            
            base.Dispose(disposing);
            
        }
        #endregion // protectedメソッド

        #region privateメソッド
        /// <summary>
        /// FileManageCollectionのアイテムが追加されたときのイベントハンドラです。
        /// </summary>
        /// <param name="sender">イベントの送信元オブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void FileManageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions raise the FileManageCollection notification. Remove, Replace, Move
            // and Reset raise none.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                NotifyPropertyChanged("FileManageCollection");
            }
        }

        /// <summary>
        /// お気に入りファイルを設定ファイル情報から読み込みます。
        /// </summary>
        private void LoadFavorite()
        {
            BinaryFileReader<ObservableCollection<FavoriteInfo>> reader = new BinaryFileReader<ObservableCollection<FavoriteInfo>>();
            // A missing file leaves FavoriteCollection as it is. At startup it is still null and
            // becomes empty below; when called from SaveFavorite, the current collection is kept.
            if (File.Exists(FavoriteDefine.FAVORITE_FILE_PATH))
            {
                FavoriteCollection = reader.ReadData(FavoriteDefine.FAVORITE_FILE_PATH);
            }
            // Covers both a missing file at startup and a null result from the reader.
            if (FavoriteCollection == null)
            {
                FavoriteCollection = new ObservableCollection<FavoriteInfo>();
            }
        }

        /// <summary>
        /// オプション情報を設定ファイル情報から読み込みます。
        /// </summary>
        private void LoadOptionInfo()
        {
            XmlFileReader<OptionInfo> reader = new XmlFileReader<OptionInfo>();
            // Reads without checking that the file exists. A null result is replaced by defaults
            // below.
            OptionInfo = reader.ReadData(OptionDefine.OPTION_CONFIG_FILE_PATH);
            if (OptionInfo == null)
            {
                OptionInfo = new OptionInfo();
            }
        }

        /// <summary>
        /// 更新通知情報を設定ファイル情報から読み込みます。
        /// </summary>
        private void LoadUpdateNotifInfo()
        {
            XmlFileReader<UpdateNotifInfo> reader = new XmlFileReader<UpdateNotifInfo>();
            UpdateNotifInfo = reader.ReadData(NotificationDefines.NOTIF_CONFIG_FILE_PATH);
            if (UpdateNotifInfo == null)
            {
                UpdateNotifInfo = new UpdateNotifInfo();
            }
        }

        /// <summary>
        /// 選択プリンタを設定ファイル情報から読み込みます。
        /// </summary>
        private void LoadPreSelectPrinter()
        {
            XmlFileReader<string> reader = new XmlFileReader<string>();
            // Without the file, savedQueueName stays null and PrintSettingInfo receives null.
            if (File.Exists(PrinterOptionDefine.PRINTER_CONFIG_FILE_PATH))
            {
                savedQueueName = reader.ReadData(PrinterOptionDefine.PRINTER_CONFIG_FILE_PATH);
            }
        }

        /// <summary>
        /// 最後に選択したディレクトリを設定ファイル情報から読み込みます。
        /// </summary>
        private void LoadRecentSelectDirectory()
        {
            XmlFileReader<string> reader = new XmlFileReader<string>();
            // Without the file, the directory stays null, and SaveRecentSelectDirectory then skips
            // writing.
            if (File.Exists(RecentSelectDirectoryDefine.RECENT_DIRECTORY_CONFIG_FILE_PATH))
            {
                RecentSelectDirectory = reader.ReadData(RecentSelectDirectoryDefine.RECENT_DIRECTORY_CONFIG_FILE_PATH);
            }
        }

        /// <summary>
        /// 最後に選択したプロジェクトファイルのディレクトリを設定ファイル情報から読み込みます。
        /// </summary>
        private void LoadRecentSelectProjectFileDirectory()
        {
            XmlFileReader<string> reader = new XmlFileReader<string>();
            if (File.Exists(RecentSelectProjectFileDirectoryDefine.CONFIG_FILE_PATH))
            {
                RecentSelectProjectFileDirectory =
                    reader.ReadData(RecentSelectProjectFileDirectoryDefine.CONFIG_FILE_PATH);
            }
        }

        /// <summary>
        /// Normalises the stored consent state into AgInfo. A missing file, a null read, null
        /// values or a version other than AGREEMENT_VER all reset to AGREEMENT_NONE with the
        /// current version. Otherwise only AGREEMENT_AGREE or AGREEMENT_DISAGREE is carried over,
        /// and any other stored value becomes AGREEMENT_NONE.
        /// </summary>
        private void LoadAPConfig()
        {
            XmlFileReader<AgreementInfo> reader = new XmlFileReader<AgreementInfo>();
            if (File.Exists(Elp.AP.AppAnalyzeDefine.APConfigDefine.AP_CONFIG_FILE_PATH))
            {
                AgreementInfo info = reader.ReadData(Elp.AP.AppAnalyzeDefine.APConfigDefine.AP_CONFIG_FILE_PATH);
                
                // Agreementの読み込みに失敗した場合は初期化する
                if (info == null || info.APAgreement == null || info.APAgreementVer == null || info.APAgreementVer != Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_VER)
                {
                    AgInfo.APAgreement = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_NONE;
                    AgInfo.APAgreementVer = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_VER;
                    return;
                }

                // 情報の更新
                if (info.APAgreement == Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_AGREE)
                    AgInfo.APAgreement = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_AGREE;
                else if (info.APAgreement == Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_DISAGREE)
                    AgInfo.APAgreement = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_DISAGREE;
                else
                    AgInfo.APAgreement = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_NONE;

                // Reaching this line means the stored version equals AGREEMENT_VER, so this
                // assigns the same value as the constant.
                AgInfo.APAgreementVer = info.APAgreementVer;
            }
            else
            {
                AgInfo.APAgreement = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_NONE;
                AgInfo.APAgreementVer = Elp.AP.AppAnalyzeDefine.APConfigDefine.AGREEMENT_VER;
            }
        }
        #endregion // privateメソッド

    }
}
