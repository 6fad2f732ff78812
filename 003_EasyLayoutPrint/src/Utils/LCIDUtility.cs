/*
 * Parses a hexadecimal LCID string into the LCID enum, then maps it to a CultureInfo or a language
 * code through LCIDExtension.
 */
using System;
using System.Globalization;

namespace EasyLayoutPrint.Utils
{
    public static class LCIDUtility
    {
        public static CultureInfo GetCultureInfo(string lcid)
        {
            return CultureInfo.GetCultureInfo(CnvLCID(lcid).ToCultureName());
        }

        public static string GetLNG(string lcid)
        {
            return CnvLCID(lcid).ToLNG();
        }

        private static LCID CnvLCID(string lcidStr)
        {
            // Null, empty, or a value not defined in LCID gives enUS. For example, "0c0a" parses
            // as 0xC0A (3082) and is kept only if the enum defines it. Non-hex text makes
            // int.Parse throw.
            LCID result = LCID.enUS;

            if (!String.IsNullOrEmpty(lcidStr))
            {
                int parse = int.Parse(lcidStr, NumberStyles.AllowHexSpecifier);
                if (Enum.IsDefined(typeof(LCID), parse))
                {
                    result = (LCID)Enum.ToObject(typeof(LCID),parse);
                }
            }

            return result;
        }
    }
}
