/*
 * Holds the fixed drawing values for border lines, namely dash lengths, colour and thickness, and
 * builds one WPF Line for a single border edge. CreateBorderLine takes the edge length, stroke
 * thickness, orientation and dash pattern and returns a new Line on each call, sharing only the
 * static brush and the caller's dash collection.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elp.Defines
{
    public static class BorderLineDefines
    {
        /// <summary>
        /// 点線枠の実線部分長さ
        /// </summary>
        public static readonly int DottedBorderLineSolidLength = 5;

        /// <summary>
        /// 点線枠の空白部分長さ
        /// </summary>
        public static readonly int DottedBorderLineSpaceLength = 10;

        /// <summary>
        /// 中・両端近接線の実線部の長さ(単位：ミリ)
        /// </summary>
        public static readonly double CenterAndBothEndsSolidLengthMilli = 30.0;

        /// <summary>
        /// 中・両端近接線の実線部の数
        /// </summary>
        public static readonly double CenterAndBothEndsSolidCount = 3;

        /// <summary>
        /// 中・両端近接線の空白部の数
        /// </summary>
        public static readonly double CenterAndBothEndsSpaceCount = 2;

        /// <summary>
        /// 枠線の線色。
        /// </summary>
        public static readonly SolidColorBrush BorderLineBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF000000"));

        /// <summary>
        /// 枠線の線幅(ミリメートル)。
        /// </summary>
        public static readonly double BorderLineThicknessMilli = 0.5;

        /// <summary>
        /// 座標から線の中央位置になるための計算。
        /// </summary>
        public static readonly int CenteringClacNum = 2;

        /// <summary>
        /// 枠線の部品を作成して返す。
        /// </summary>
        /// <param name="width">外枠線の Width。横書きでは外枠線の本来の辺の長さを、縦書き時は <see cref="isRotate"/> を使用のこと。</param>
        /// <param name="borderThickness">外枠線の Strokethickness。</param>
        /// <param name="isRotate">縦書き。</param>
        /// <param name="dashArray">線枠の印刷パターン</param>
        /// <returns>罫線。</returns>
        public static Line CreateBorderLine(double width, double borderThickness, bool isRotate, DoubleCollection dashArray)
        {
            // WPF centres a stroke on its geometry, so placing the line half a thickness in keeps
            // the whole stroke inside the element; with thickness 2 and width 100, it runs from
            // (0,1) to (100,1) and paints y from 0 to 2.
            Point pointX1 = new Point(0, borderThickness / 2);
            Point pointX2 = new Point(width, borderThickness / 2);

            // For a vertical edge, x and y swap: the same inputs give a line from (1,0) to (1,100)
            // that paints x from 0 to 2.
            if (isRotate)
            {
                pointX1 = new Point(borderThickness / 2, 0);
                pointX2 = new Point(borderThickness / 2, width);
            }

            // WPF scales the entries in StrokeDashArray by StrokeThickness, so the same pattern
            // grows longer as the border gets thicker.
            var borderLine = new Line()
            {
                X1 = pointX1.X,
                X2 = pointX2.X,
                Y1 = pointX1.Y,
                Y2 = pointX2.Y,
                Stroke = BorderLineBrush,
                Fill = BorderLineBrush,
                StrokeThickness = borderThickness,
                Margin = new Thickness(0),
                StrokeDashArray = dashArray
            };

            return borderLine;
        }
    }
}
