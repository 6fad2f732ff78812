using System.Windows.Media;

namespace Elp.Defines
{
    /// <summary>
    /// ガイド線処理定数
    /// </summary>
    public static class GuideDefine
    {
        /// <summary>
        /// ガイド線間隔限界値
        /// </summary>
        public static readonly double GuideDevideSizeMilli = 200;

        /// <summary>
        /// ガイド線高さ
        /// </summary>
        public static readonly double GuideLineHeihgtMilli = 20;

        /// <summary>
        /// ガイド線最低数
        /// </summary>
        public static readonly int FixedGuideLineCount = 2;

        /// <summary>
        /// ガイドラベル最低数
        /// </summary>
        public static readonly int FixedGuideTextCount = 1;

        /// <summary>
        /// ガイドラベル的フォントサイズ
        /// </summary>
        public static readonly double GuideTextFontSizeMilli = 6;

        /// <summary>
        /// ガイドブラシ
        /// </summary>
        public static readonly SolidColorBrush GuideBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AAAAAA"));

        /// <summary>
        /// ガイドライン　border thickness
        /// </summary>
        public static readonly double GuideLineBorderThicknessMilli = 1;

        /// <summary>
        /// ラベルの中心定位置計算用の分母
        /// </summary>
        public static readonly int CENTERING_CLAC_NUM = 2;
    }
}
