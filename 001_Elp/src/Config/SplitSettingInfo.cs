using System.Windows;

namespace Elp.Config {
    /// <summary>
    /// 分割印刷設定クラス
    /// </summary>
    public class SplitSettingInfo {
        /// <summary>
        /// 左端印刷可能領域の幅
        /// </summary>
        public double LeftEdgePrintingAreaWidth { get; set; }

        /// <summary>
        /// 右端印刷可能領域の幅
        /// </summary>        
        public double RightEdgePrintingAreaWidth { get; set; }

        /// <summary>
        /// 印刷可能領域の幅
        /// </summary>
        public double EachPrintingAreaWidth { get; set; }

        /// <summary>
        /// 拡大縮小率
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// アウトライン全体の1倍のサイズ
        /// </summary>
        public Size OutlineTotalSize { get; set; }
    }
}
