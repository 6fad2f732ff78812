/*
 * Describes one piece of the cutting and joining guide drawn on the preview: a text label or a
 * line, with its value and size. The constructor picks a factory once from the element type.
 * Callers invoke CreateUIElementDelegate with a top-left point and the edge the guide sits on, and
 * get back a WPF element positioned for a Canvas. Lines run along that edge. Text is turned 90
 * degrees for side edges, and its Canvas offsets are corrected for that turn.
 */
using Elp.Defines;
using Elp.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elp.Config
{
    public class GuideElement
    {
        public enum GuidePosition
        {
            Top,
            Bottom,
            Left,
            Right
        }

        /// <summary>
        /// Returns null when the element value is not of the type the chosen factory expects.
        /// </summary>
        public delegate UIElement CreateUIElement(Point leftTop, GuidePosition guidePosition);

        public GuideElement(
            int index,
            GuideElementTypes guideObjectTypes,
            object value,
            double height,
            double width)
        {
            this.Index = index;
            this.ObjectTypes = guideObjectTypes;
            this.ElementValue = value;
            this.Height = height;
            this.Width = width;

            // The factory is chosen once here; element types other than Text and Line leave it
            // null, so callers must check before invoking it.
            this.CreateUIElementDelegate = GetCreateUIElementDelegate();
        }

        public int Index { get; private set; }

        public GuideElementTypes ObjectTypes { get; private set; }
        /// <summary>
        /// Holds a double length for lines and a string for text; any other type makes the factory
        /// return null.
        /// </summary>
        public object ElementValue { get; private set; }
        public double Height { get; private set; }
        public double Width { get; private set; }

        public CreateUIElement CreateUIElementDelegate { get; private set; }

        private CreateUIElement GetCreateUIElementDelegate()
        {
            CreateUIElement createDelegate = null;

            switch (this.ObjectTypes)
            {
                case GuideElementTypes.Text:
                    createDelegate = new CreateUIElement(this.CreateText);
                    break;
                case GuideElementTypes.Line:
                    createDelegate = new CreateUIElement(this.CreateLine);
                    break;
                default:
                    createDelegate = null;
                    break;
            }

            return createDelegate;
        }

        /// <summary>
        /// Top and Bottom give a horizontal line and Left and Right a vertical one. From (10,20)
        /// with length 50, Top ends at (60,20) and Left ends at (10,70).
        /// </summary>
        private Line CreateLine(Point leftTop, GuidePosition guidePosition)
        {
            Line line = null;

            if (this.ElementValue is double)
            {
                double length = (double)this.ElementValue;
                line = new Line();
                line.X1 = leftTop.X;
                line.Y1 = leftTop.Y;
                line.X2 = leftTop.X;
                line.Y2 = leftTop.Y;
                line.X2 += (guidePosition == GuidePosition.Top ||
                                 guidePosition == GuidePosition.Bottom ? length : 0.0);
                line.Y2 += (guidePosition == GuidePosition.Left ||
                                 guidePosition == GuidePosition.Right ? length : 0.0);
                line.Stroke = GuideDefine.GuideBrush;
                line.Fill = GuideDefine.GuideBrush;
                // Thickness is a millimetre constant converted to pixels, so it follows the same
                // unit conversion as the rest of the guide.
                line.StrokeThickness = SizeUnitConvertUtil.ConvertToPixel(
                    GuideDefine.GuideLineBorderThicknessMilli, SizeUnitTypes.Millimeter);
                line.Margin = new Thickness(0.0);
            }

            return line;
        }

        private TextBlock CreateText(Point leftTop, GuidePosition guidePosition)
        {
            // Canvas上で文字列表示ができない事に対し、下記コードにてTextBlockを使用し解決策を創作
            TextBlock textBlock = null;
            if (ElementValue is string)
            {
                string text = (string)ElementValue;

                double fontSize = SizeUnitConvertUtil.ConvertToPixel(
                    GuideDefine.GuideTextFontSizeMilli, SizeUnitTypes.Millimeter);

                double width = this.Width;

                textBlock = new TextBlock();
                // Width and height are swapped: Height becomes the text's run length along the
                // guide edge and Width its depth across it, which still holds after the 90 degree
                // turn for side edges.
                textBlock.Width = this.Height;
                textBlock.Height = width;
                textBlock.Text = text;
                textBlock.FontSize = fontSize;
                textBlock.TextAlignment = TextAlignment.Center;
                textBlock.Foreground = GuideDefine.GuideBrush;
                // 文字列を横並びにしたい場合
                // 幅と上下位置をずらす
                textBlock.RenderTransform = new RotateTransform(90);  // 回転角度の設定

                // The rotation set above is always replaced in one of these branches. A
                // RenderTransform does not affect layout, so the offsets below make up for where
                // the rotated text actually appears.
                if (guidePosition == GuidePosition.Left || guidePosition == GuidePosition.Right)
                {
                    //回転による位置ずれを補正する
                    double left = width - (width - fontSize) / GuideDefine.CENTERING_CLAC_NUM +
                        SizeUnitConvertUtil.ConvertToPixel(GuideDefine.GuideLineBorderThicknessMilli, SizeUnitTypes.Millimeter);

                    // For side edges, the horizontal position comes from the element width alone,
                    // not from leftTop.X. A 90 degree turn about the default top-left origin
                    // swings the box to the left of its anchor, so the offset starts from width to
                    // bring it back.
                    Canvas.SetLeft(textBlock, left);
                    Canvas.SetTop(textBlock, leftTop.Y);
                    textBlock.RenderTransform = new RotateTransform(90);
                }
                else
                {
                    //回転による位置ずれを補正する
                    double top = (width - fontSize) / GuideDefine.CENTERING_CLAC_NUM -
                        SizeUnitConvertUtil.ConvertToPixel(GuideDefine.GuideLineBorderThicknessMilli, SizeUnitTypes.Millimeter);

                    Canvas.SetLeft(textBlock, leftTop.X);
                    // For top and bottom edges, the vertical position likewise ignores leftTop.Y
                    // and is computed only from width and font size.
                    Canvas.SetTop(textBlock, top);
                    textBlock.RenderTransform = new RotateTransform(0);
                }
            }

            return textBlock;
        }
    }
}
