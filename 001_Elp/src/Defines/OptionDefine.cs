/*
 * Holds the grid and auto-arrange spacing limits in both units and the option config path, and
 * reads the user's measurement system from the locale. Each inch value is the millimetre value
 * divided by 25.4 and rounded to two places, e.g. 30 mm gives 1.18 in and 200 mm gives 7.87 in.
 */
using Elp.Config;
using Elp.Util;
using System;
using System.IO;
using System.Text;

namespace Elp.Defines
{
    public static class OptionDefine
    {
        /// <summary> ガイド線のデフォルト値(ミリ) </summary>
        public const double GridSpacingMilliDefault = 30.0;

        /// <summary> ガイド線の最小値(ミリ) </summary>
        public const double GridSpacingMilliMinValue = 10.0;

        /// <summary> ガイド線の最大値(ミリ) </summary>
        public const double GridSpacingMilliMaxValue = 200.0;

        /// <summary> ガイド線のデフォルト値(インチ) </summary>
        public const double GridSpacingInchDefault = 1.18;

        /// <summary> ガイド線の最小値(インチ) </summary>
        public const double GridSpacingInchMinValue = 0.39;

        /// <summary> ガイド線の最大値(インチ) </summary>
        public const double GridSpacingInchMaxValue = 7.87;


        /// <summary> オートアレンジスペースのデフォルト値 </summary>
        public const double AutoArrangeSpacingDefault = 0;

        /// <summary> オートアレンジスペースの最大値(ミリ) </summary>
        public const double AutoArrangeSpacingMilliMaxValue = 100;

        /// <summary> オートアレンジスペースの最大値(インチ) </summary>
        public const double AutoArrangeSpacingInchMaxValue = 3.94;


        /// <summary> 設定オプション設定ファイル名 </summary>
        public const string OPTION_CONFIG_FILE_NAME = @"OptionConfig.xml";

        public static readonly string OPTION_CONFIG_FILE_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, OPTION_CONFIG_FILE_NAME);

        /// <summary>
        /// ユーザーロケールの単位系を取得する
        /// </summary>
        /// <returns></returns>
        public static SizeUnitTypes GetLocaleUserSizeUnit()
        {
            // A null buffer with length zero asks only for the needed size in characters. This is
            // the two-call pattern of the Win32 GetLocaleInfo, and it lets the buffer below be
            // sized to fit the answer.
            int bufferSize = NativeMethods.GetLocaleInfo(LOCALE_USER_DEFAULT, LOCALE_IMEASURE, null, 0);

            StringBuilder str = new StringBuilder(bufferSize);
            int retInt = NativeMethods.GetLocaleInfo(LOCALE_USER_DEFAULT, LOCALE_IMEASURE, str, bufferSize);
            SizeUnitTypes unit = SizeUnitTypes.Millimeter;
            // GetLocaleInfo returns 0 on failure, in which case millimetres stand; only a nonzero
            // result lets the returned string decide the unit.
            if (retInt != 0)
            {
                //数値が0の場合はメートル法=ミリメートル、1の場合はヤード・ポンド法=インチ
                unit = (str.ToString().Equals("0")) ? SizeUnitTypes.Millimeter : SizeUnitTypes.Inch;
            }

            return unit;
        }

        /// <summary>ユーザー既定ロケール</summary>
        private const uint LOCALE_USER_DEFAULT = 0x0400;
        //単位系取得用
        private const uint LOCALE_IMEASURE = 0x0000000D;     // measurement system

    }
}
