/*
 * Decides whether analysis data may be sent. It fetches a config XML through the injected
 * IDownloadLibrary and checks it against the PC's region and the running assembly version. The
 * constructor reads the region (upper-cased) and the version once. GASendCheck creates the config
 * folder, downloads the file, parses it with the nested ConfigXmlRecordData, and then applies its
 * rules in order. A global stop, a blocked region or an unknown locale gives false; a listed app
 * version gives false; a NonTargetLocale list overrides a TargetLocale list. A missing config
 * file, or any exception, gives true.
 */
using Elp.DL;
using Elp.Defines;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Elp.Util
{
    /// <summary>
    /// 解析データ送信のサーバ側でのチェック
    /// </summary>
    class GASendServerCheck
    {
        /// <summary>
        /// 判定ファイルのURL
        /// </summary>
        private static readonly string RMDS_URL = "http://config.example/win/appconfig/app_config.xml";
        /// <summary>
        /// Compared for exact text equality with the AllStops element's value.
        /// </summary>
        private static readonly string ALLSTOP = "1";
        /// <summary>
        /// All rule elements are read from the child with this tag under the document root.
        /// </summary>
        private static readonly string XML_TAG_ANALYZE = "Analyze";
        private static readonly string XML_TAG_TARGETLOCALE = "TargetLocale";
        private static readonly string XML_TAG_NONTARGETLOCALE = "NonTargetLocale";
        private static readonly string XML_TAG_NONTARGETAPPVER = "NonTargetAppVer";
        private static readonly string XML_TAG_LOCALE = "Locale";
        private static readonly string XML_TAG_VER = "Ver";
        private static readonly string XML_TAG_ALLSTOPS = "AllStops";

        /// <summary>
        /// URL管理DLコンポーネント
        /// </summary>
        private IDownloadLibrary downloadLibrary;

        /// <summary>
        /// コンフィグXMLのパス
        /// </summary>
        private string configXmlPath;

        /// <summary>
        /// ダウンロード成功ならTrue
        /// </summary>
        private bool isSuccessfulDL;


        /// <summary>
        /// APPバージョン
        /// </summary>
        private Version CurrentVersion { get; set; }

        /// <summary>
        /// パソコンのロケール(大文字に変換)
        /// </summary>
        private string MySysLocaleStr { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GASendServerCheck(IDownloadLibrary dl)
        {
            // If getRegion or the version read below throws, the catch leaves MySysLocaleStr and
            // CurrentVersion null; the exceptions this causes later in GASendCheck end in its
            // catch, which returns true.
            this.downloadLibrary = dl;

            try {
                //ロケールの取得
                StringBuilder loc = new StringBuilder();
                if (this.downloadLibrary.AppAnalyzeHandler.getRegion(loc)) {
                    // Upper-casing keeps the stored region in one case before RegionInfo and
                    // CultureInfo use it.
                    MySysLocaleStr = loc.ToString().ToUpper();
                } else {
                    MySysLocaleStr = LocaleDefine.GET_LOCALE_FAILED;
                }

                //APPバージョンの取得
                CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            } catch {
                //何もしない
            }
        }

        /// <summary>
        /// サーバ側でのコンフィグXMLを解析して送信確認を行う
        /// </summary>
        /// <returns>送信してよければTrue 送信しなければFalse</returns>
        public bool GASendCheck()
        {
            // Both values are handed to DownloadFile by out and ref; localPath stays null unless
            // the call sets it.
            string localPath = null;
            bool qkey = false; // Quick Check

            try {
                // The user folders are made first, and then the config folder, each with the
                // shared access list.
                if (!Directory.Exists(DirectoryDefine.CONFIG_DIRECTORY_PATH)) {
                    FilePathUtil.SafeCreateUserDirectory();
                    FilePathUtil.CreateDirectoryWithSecurity(DirectoryDefine.CONFIG_DIRECTORY_PATH, true);
                }

                isSuccessfulDL = this.downloadLibrary.DownloadFile(RMDS_URL, DirectoryDefine.CONFIG_DIRECTORY_PATH, out localPath, ref qkey, false);
                                
                //パスをプロパティに設定
                if (localPath != null) {
                    // localPath is treated as a name relative to the config folder; if it is null,
                    // configXmlPath keeps whatever it held before.
                    this.configXmlPath = DirectoryDefine.CONFIG_DIRECTORY_PATH + @"\" + localPath;
                }

                ConfigXmlRecordData record = new ConfigXmlRecordData();
                // File.Exists returns false for a null or missing path, so LoadDataFromXML returns
                // false and the method falls through to return true.
                if (record.LoadDataFromXML(this.configXmlPath)) {

                    // Stays empty when the locale is unknown, so none of the region comparisons
                    // below can match.
                    string isoLocStr = string.Empty;

                    if (!MySysLocaleStr.Equals(LocaleDefine.GET_LOCALE_FAILED)) {
                        // An empty region is turned into the failure marker, which forces the stop
                        // condition below.
                        if (string.IsNullOrEmpty(MySysLocaleStr)) {
                            MySysLocaleStr = LocaleDefine.GET_LOCALE_FAILED;
                        } else {
                            try {
                                // RegionInfo throws ArgumentException for a name it does not
                                // recognise, and that also becomes the failure marker.
                                isoLocStr = (new RegionInfo(MySysLocaleStr)).TwoLetterISORegionName;
                            } catch (Exception) {
                                MySysLocaleStr = LocaleDefine.GET_LOCALE_FAILED;
                            }
                        }
                    }

                    //すべて送信停止としていれば、送信旗を折る
                    //中国、イラン、北朝鮮、シリアは地域に関係なく送信停止
                    //もう一度ロケールを確認
                    if (record.IsAllStop
                        || isoLocStr.Equals(LocaleDefine.REGION_CN_STR, StringComparison.OrdinalIgnoreCase)
                        || isoLocStr.Equals(LocaleDefine.REGION_IR_STR, StringComparison.OrdinalIgnoreCase)
                        || isoLocStr.Equals(LocaleDefine.REGION_KP_STR, StringComparison.OrdinalIgnoreCase)
                        || isoLocStr.Equals(LocaleDefine.REGION_SY_STR, StringComparison.OrdinalIgnoreCase)
                        || MySysLocaleStr.Equals(LocaleDefine.GET_LOCALE_FAILED)) {
                        // A global stop, one of the four listed regions, or an undetermined locale
                        // always blocks sending, before version and locale lists are consulted.
                        return false;
                    }

                    //NonTargetAppVerの中にAPPバージョンが存在するか確認
                    foreach (string ver in record.NonTargetAppVerList) {
                        // Any exact match between the running version and a listed version blocks
                        // sending.
                        if (CurrentVersion.Equals(AppVerCheck.StrToVersion(ver))) {
                            return false;
                        }
                    }

                    //パソコンのロケールIDを取得
                    int myLoc = new CultureInfo(MySysLocaleStr).LCID;

                    // When NonTargetLocale has entries, TargetLocale is ignored completely.
                    if (record.NonTargetLocaleList.Count > 0) {
                        //NonTargetLocaleがあれば、ロケールIDを比較して、該当したらfalse
                        foreach (string loc in record.NonTargetLocaleList) {
                            // Entries are parsed as hexadecimal, so "0411" becomes 1041; a
                            // malformed entry throws FormatException, which the outer catch turns
                            // into true.
                            if (myLoc == int.Parse(loc, NumberStyles.HexNumber)) {
                                return false;
                            }
                        }
                    } else if (record.TargetLocaleList.Count > 0) {
                        //TargetLocaleがあれば、該当しなければfalseになる。
                        foreach (string loc in record.TargetLocaleList) {
                            if (myLoc == int.Parse(loc, NumberStyles.HexNumber)) {
                                return true;
                            }
                        }
                        // With a target list present, a locale that is not in it is blocked.
                        return false;
                    }
                    // Neither locale list applies, so sending is allowed.
                    return true;
                }
                return true;
            } catch {
                // Any download, parse or lookup failure ends here, and sending is allowed.
                return true;
            }
        }

        /// <summary>
        /// コンフィグXMLデータの中身クラス
        /// </summary>
        private class ConfigXmlRecordData
        {
            /// <summary>
            /// すべて送信を停止するか否かのフラグ
            /// </summary>
            public bool IsAllStop { get; set; }

            /// <summary>
            /// 適応ロケールList
            /// </summary>
            public List<string> TargetLocaleList { get; set; }

            /// <summary>
            /// 除外ロケールList
            /// </summary>
            public List<string> NonTargetLocaleList { get; set; }

            /// <summary>
            /// 除外APPバージョンList
            /// </summary>
            public List<string> NonTargetAppVerList { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ConfigXmlRecordData()
            {
                // The lists start empty, so the Count checks in GASendCheck are valid even when
                // the XML omits a section.
                this.IsAllStop = false;
                this.TargetLocaleList = new List<string>();
                this.NonTargetLocaleList = new List<string>();
                this.NonTargetAppVerList = new List<string>();
            }

            /// <summary>
            /// 適応ロケールを追加
            /// </summary>
            /// <param name="locale">適応ロケール(16進数)</param>
            public void AddTargetLocale(string locale)
            {
                this.TargetLocaleList.Add(locale);
            }

            /// <summary>
            /// 除外ロケールを追加
            /// </summary>
            /// <param name="locale">除外ロケール(16進数)</param>
            public void AddNonTargetLocale(string locale)
            {
                this.NonTargetLocaleList.Add(locale);
            }

            /// <summary>
            /// 除外APPバージョンを追加
            /// </summary>
            /// <param name="ver">除外APPバージョン(◯◯◯◯形式)</param>
            public void AddNonTargetAppVer(string ver)
            {
                this.NonTargetAppVerList.Add(ver);
            }


            /// <summary>
            /// パラメーターだけ格納したXMLからレコードの取得
            /// </summary>
            /// <param name="configXmlPath">コンフィグXMLのパス</param>
            /// <returns>成功すれば true。失敗すれば、false。</returns>
            public bool LoadDataFromXML(string configXmlPath)
            {
                if (File.Exists(configXmlPath)) {
                    // XElement.Load throws on malformed XML; if the root lacks the child named by
                    // XML_TAG_ANALYZE, rootElm is null and the next line throws. Either error
                    // reaches GASendCheck's catch.
                    XElement rootElm = XElement.Load(configXmlPath).Element(XML_TAG_ANALYZE);

                    XElement allStopElm = rootElm.Element(XML_TAG_ALLSTOPS);
                    if (allStopElm != null) {
                        // Only the exact text in ALLSTOP sets the flag; any other value, including
                        // padded text, leaves it false.
                        if (allStopElm.Value == ALLSTOP) {
                            this.IsAllStop = true;
                        }
                    }

                    XElement targetLocaleElm = rootElm.Element(XML_TAG_TARGETLOCALE);
                    if (targetLocaleElm != null) {
                        IEnumerable<XElement> items = targetLocaleElm.Elements(XML_TAG_LOCALE);
                        if (items.Count() > 0) {
                            foreach (XElement item in items) {
                                // Values are stored as raw text; they are parsed as hexadecimal
                                // only later, in GASendCheck.
                                this.AddTargetLocale(item.Value);
                            }
                        }
                    }

                    XElement nonTargetLocaleElm = rootElm.Element(XML_TAG_NONTARGETLOCALE);
                    if (nonTargetLocaleElm != null) {
                        IEnumerable<XElement> items = nonTargetLocaleElm.Elements(XML_TAG_LOCALE);
                        if (items.Count() > 0) {
                            foreach (XElement item in items) {
                                this.AddNonTargetLocale(item.Value);
                            }
                        }
                    }

                    XElement nonTargetAppVerElm = rootElm.Element(XML_TAG_NONTARGETAPPVER);
                    if (nonTargetAppVerElm != null) {
                        // Version entries use their own child tag, distinct from the locale
                        // entries.
                        IEnumerable<XElement> items = nonTargetAppVerElm.Elements(XML_TAG_VER);
                        if (items.Count() > 0) {
                            foreach (XElement item in items) {
                                this.AddNonTargetAppVer(item.Value);
                            }
                        }
                    }
                    // True means only that the file was read; a file with no recognised sections
                    // still returns true and allows sending.
                    return true;
                }
                // A missing file is not an error here; the caller treats it as permission to send.
                return false;
            }
        }
    }
}
