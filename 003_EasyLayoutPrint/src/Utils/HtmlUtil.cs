/*
 * Builds help and download page URLs as a query string on a fixed redirect address. Both carry a
 * function code, an OS marker, the executing assembly's version, a content type and a language
 * code derived from the registry language setting. Only the help URL also names the top page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EasyLayoutPrint.Utils
{
    public static class HtmlUtil
    {
        private const string WEBM_REDIRECTURL  = "http://redirect.example/rd2.cgi?";
        private const string WEBM_AND        = "&";

        private const string WEBM_FNC        = "FNC=ELE";
        private const string WEBM_FNC_DL     = "FNC=ELE_DL";
        private const string WEBM_OSV        = "OSV={0}";
        private const string WEBM_LNG        = "LNG={0}";
        private const string WEBM_SFV        = "SFV={0}";
        private const string WEBM_CTV        = "CTV=CO";
        /// <summary>
        /// Already percent-encoded, "%2F" being "/", so it is appended without further escaping.
        /// </summary>
        private const string WEBM_CTN_TOP    = "CTN=ELE%2FTop.html";

        private const string WEBM_SFV_FOR = "{0}.{1}.{2}";

        public static string GetHtmlHelpUrl()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WEBM_REDIRECTURL);
            sb.Append(WEBM_FNC);
            sb.Append(WEBM_AND);
            sb.AppendFormat(WEBM_OSV, "W");
            sb.Append(WEBM_AND);
            sb.AppendFormat(WEBM_SFV, GetSFVParam());
            sb.Append(WEBM_AND);
            sb.Append(WEBM_CTV);
            sb.Append(WEBM_AND);
            // Parameter order is fixed: FNC, OSV, SFV, CTV, LNG, then CTN. For language "0411" the
            // URL ends "&CTV=CO&LNG=JP&CTN=ELE%2FTop.html".
            sb.AppendFormat(WEBM_LNG, CnvLCID2LNG(RegistryUtility.GetLanguage()));
            sb.Append(WEBM_AND);
            sb.Append(WEBM_CTN_TOP);
            return sb.ToString();
        }

        public static string GetHtmlDLPageUrl()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(WEBM_REDIRECTURL);
            // Same parameters as the help URL, except FNC=ELE_DL and no trailing CTN.
            sb.Append(WEBM_FNC_DL);
            sb.Append(WEBM_AND);
            sb.AppendFormat(WEBM_OSV, "W");
            sb.Append(WEBM_AND);
            sb.AppendFormat(WEBM_SFV, GetSFVParam());
            sb.Append(WEBM_AND);
            sb.Append(WEBM_CTV);
            sb.Append(WEBM_AND);
            sb.AppendFormat(WEBM_LNG, CnvLCID2LNG(RegistryUtility.GetLanguage()));
            return sb.ToString();
        }

        /// <summary>
        /// Returns the builder itself; AppendFormat in the callers turns it into text through
        /// ToString.
        /// </summary>
        private static StringBuilder GetSFVParam()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat(WEBM_SFV_FOR, version.Major, version.Minor, version.Build);
            return stringBuilder;
        }
        
        /// <summary>
        /// Matches the exact string after lowercasing, so "040C" finds "040c". A form such as "411"
        /// without the leading zero finds nothing and, like any unmatched value, gives "EN".
        /// </summary>
        private static string CnvLCID2LNG(string lcid)
        {
            string lng = "EN";

            KeyValuePair<string, string>[] dict =
            {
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

            lcid = lcid.ToLower();

            foreach (KeyValuePair<string, string> entry in dict)
            {
                if (entry.Key.Equals(lcid))
                {
                    return entry.Value;
                }
            }

            return lng;
        }
    }
}
