/*
 * Gives, for each size unit, the text shown after a value and the smallest step used for that
 * unit.
 */
using Elp.Util;
using EasyLayoutPrint.Properties;
using System.Collections.Generic;

namespace EasyLayoutPrint.ViewModels.Defines {
    public static class SizeUnitDefines {
        /// <summary>
        /// 表示単位文字列と、SizeUnitTypes列挙型の対訳を定義
        /// </summary>
        public static readonly Dictionary<SizeUnitTypes, string> SIZE_UNIT_DIC
            = new Dictionary<SizeUnitTypes, string>() {
                {SizeUnitTypes.INCH, Resources.STFUnitInch},
                {SizeUnitTypes.MILLIMETER, Resources.STFUnitMillimeter},
                {SizeUnitTypes.PX, string.Empty},
                {SizeUnitTypes.POINT, string.Empty}
            };

        /// <summary>
        /// The values are steps, not digit counts: 0.01 means hundredths for inch, 0.1 means tenths
        /// for millimeter, and 1 means whole units for pixel and point. Pixel and point also have
        /// an empty unit label in the table above.
        /// </summary>
        public static readonly Dictionary<SizeUnitTypes, double> SIZE_UNIT_DECIMAL_DIGIT
            = new Dictionary<SizeUnitTypes, double>() {
                {SizeUnitTypes.INCH, 0.01},
                {SizeUnitTypes.MILLIMETER, 0.1},
                {SizeUnitTypes.PX, 1},
                {SizeUnitTypes.POINT, 1}
            };
    }
}
