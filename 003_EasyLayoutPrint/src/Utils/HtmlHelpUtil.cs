/*
 * Builds the online help address from fixed query parameters, the version of the assembly
 * containing this class, and the display language read from the registry. GetHtmlHelpUrl appends
 * the parameters after the redirect base in a fixed order, joined by the separator constant.
 * GetSFVParam supplies the formatted version, and CnvLCID2LNG maps the language code to a short
 * language value.
 */
using System;
using EasyLayoutPrint.Utils;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

namespace EasyLayoutPrint.Utils
{
    /// <summary>
    /// HTMLヘルプを取り扱う際に使用するユーティリティクラス
    /// </summary>
    public static class HtmlHelpUtil
    {
        /// <summary>
        /// リダイレクトURL
        /// </summary>
        private const string WEBM_REDIRECTURL = "http://help-redirect.example/rd2.cgi?";

        /// <summary>
        /// パラメータ区切り
        /// </summary>
        private const string WEBM_AND = "&";

        /// <summary>
        /// FNCパラメータ
        /// </summary>
        private const string WEBM_FNC = "FNC=ELE";

        /// <summary>
        /// OSVパラメータ
        /// </summary>
        private const string WEBM_OSV = "OSV={0}";

        /// <summary>
        /// SFVパラメータ
        /// </summary>
        private const string WEBM_SFV = "SFV={0}";

        /// <summary>
        /// LNGパラメータ
        /// </summary>
        private const string WEBM_LNG = "LNG={0}";

        /// <summary>
        /// CTVパラメータ
        /// </summary>
        private const string WEBM_CTV = "CTV=1.0";

        /// <summary>
        /// CTNパラメータ(トップページ)
        /// </summary>
        private const string WEBM_CTN_TOP = "CTN=ELE%2FTop.html";

        /// <summary>
        /// SFVの書式
        /// </summary>
        private const string WEBM_SFV_FOR = "{0}.{1}{2}";

        /// <summary>
        /// WEB問い合わせURL取得
        /// </summary>
        /// <returns>WEB問い合わせURL</returns>
        public static string GetHtmlHelpUrl()
        {
            // Parameters appear in the order FNC, OSV, SFV, CTV, LNG, CTN; OSV always carries W,
            // and only SFV and LNG vary between runs.
            StringBuilder urlStr = new StringBuilder();
            urlStr.Append(WEBM_REDIRECTURL);
            urlStr.Append(WEBM_FNC);
            urlStr.Append(WEBM_AND);
            urlStr.AppendFormat(WEBM_OSV, "W");
            urlStr.Append(WEBM_AND);
            urlStr.AppendFormat(WEBM_SFV, GetSFVParam());
            urlStr.Append(WEBM_AND);
            urlStr.Append(WEBM_CTV);
            urlStr.Append(WEBM_AND);
            // The registry language string goes through CnvLCID2LNG, so an unlisted language still
            // produces an LNG value of EN.
            urlStr.AppendFormat(WEBM_LNG, CnvLCID2LNG(RegistryUtility.GetLanguage()));
            urlStr.Append(WEBM_AND);
            urlStr.Append(WEBM_CTN_TOP);

            return urlStr.ToString();
        }

        /// <summary>
        /// SFVに使用する値を取得します。
        /// </summary>
        /// <returns>SFVに使用する値</returns>
        private static StringBuilder GetSFVParam()
        {
            // GetExecutingAssembly yields the assembly that contains this class.
            Version appVer = Assembly.GetExecutingAssembly().GetName().Version;

            StringBuilder buf = new StringBuilder();
            // majorバージョン + minorバージョン + ビルド番号
            buf.AppendFormat(WEBM_SFV_FOR, appVer.Major, appVer.Minor, appVer.Build);
            // Minor and build are joined without a separator, e.g. version 2.1.5 gives 2.15 and
            // 3.10.2 gives 3.102; AppendFormat in the caller writes the builder through its
            // ToString.
            return buf;
        }

        /// <summary>
        /// LCIDをLNG値に変換
        /// </summary>
        /// <param name="lcid">OSで使用しているLCID値</param>
        /// <returns>LCIDに対応しているLNG値</returns>
        private static string CnvLCID2LNG(string lcid)
        {
            // EN is returned for any code that is not in the table.
            string lng = "EN";
            KeyValuePair<string, string>[] lngArray = {
                new KeyValuePair<string, string>("0411", "JP"),
                new KeyValuePair<string, string>("0409", "EN"),
                new KeyValuePair<string, string>("0407", "DE"),
                new KeyValuePair<string, string>("040c", "FR"),
                new KeyValuePair<string, string>("0410", "IT"),
                new KeyValuePair<string, string>("0c0a", "ES"),
                new KeyValuePair<string, string>("0416", "PT"),
                new KeyValuePair<string, string>("0419", "RU"),
                new KeyValuePair<string, string>("0412", "KO"),
                new KeyValuePair<string, string>("0804", "SC")
            };

            // Keys contain lower-case letters and are matched with case-sensitive Equals, so input
            // is lower-cased first, e.g. 040C becomes 040c and maps to FR; a null argument throws
            // here.
            lcid = lcid.ToLower();
            // Linear search that returns on the first matching key; no key appears twice in the
            // table.
            foreach (KeyValuePair<string, string> item in lngArray)
            {
                if (item.Key.Equals(lcid))
                {
                    return item.Value;
                }
            }
            return lng;
        }
    }
}
