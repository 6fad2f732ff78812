using EasyLayoutPrint.Properties;
using System.Collections.Generic;

namespace EasyLayoutPrint.ViewModels.Defines {
    /// <summary>
    /// 単位拡大レートを定義
    /// ・レートは期待した画像サイズを作るための単位
    /// </summary>
    public class ScaleUnitDefines {
        /// <summary>
        /// 単位拡大レートLarge
        /// </summary>
        public static readonly double LargeRatio = 150.0d;

        /// <summary>
        /// 単位拡大レートMedium
        /// </summary>
        public static readonly double MediumRatio = 100.0d;

        /// <summary>
        /// 単位拡大レートSmall
        /// </summary>
        public static readonly double SmallRatio = 66.0d;

        /// <summary>
        /// ViewScalingで使用する【自動】を除いた文字列と、ScaleUnitTypes列挙型の対訳を定義
        /// </summary>
        public static readonly Dictionary<ScaleUnitTypes, string> ViewScalingDic
            = new Dictionary<ScaleUnitTypes, string>() {
                {ScaleUnitTypes.Large, Resources.COBLarge},
                {ScaleUnitTypes.Medium, Resources.COBMedium},
                {ScaleUnitTypes.Small, Resources.COBSmall}
            };
    }
}
