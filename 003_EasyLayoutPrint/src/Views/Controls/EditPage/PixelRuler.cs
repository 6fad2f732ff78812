/*
 * Draws a ruler of ticks and numbers in OnRender for the unit chosen by Unit. RulerDefine supplies
 * the step, its width in pixels, the zoom boundary and the label format. Ticks advance one step at
 * a time, scaled by Zoom, and steps closer than 10 units to the last drawn tick are skipped. Every
 * interval-th drawn tick is long and labelled. Marks chooses whether ticks hang from the top edge
 * or rise from the bottom, and all ticks are collected in one frozen StreamGeometry stroked with a
 * thin black pen.
 */
using Elp;
using Elp.Defines;
using Elp.Util;
using System;
using System.Windows;
using System.Windows.Media;

namespace EasyLayoutPrint.Views.Controls.EditPage
{
    public class PixelRuler : FrameworkElement
    {
        public static class DpiHelper
        {
            const double DpiBase = 96.0;
            const double FontSizeScalingDivisor = 72.0;

            /// <summary>
            /// Converts points to WPF units as pt × 96 / 72, so 6pt gives 8.
            /// </summary>
            public static double PtToDpi(double pt)
            {
                return pt * DpiBase / DpiHelper.FontSizeScalingDivisor;
            }

            /// <summary>
            /// Scales 96 by the diagonal of the main window's TransformFromDevice matrix. This
            /// needs Application.Current.MainWindow to be attached to a presentation source.
            /// </summary>
            public static Point GetSystemDpi()
            {
                Point dpiFactor = DpiHelper.GetSystemDpiFactor();
                return new Point(dpiFactor.X * DpiBase, dpiFactor.Y * DpiBase);
            }

            private static Point GetSystemDpiFactor()
            {
                Matrix transformFromDevice = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice;
                return new Point(transformFromDevice.M11, transformFromDevice.M22);
            }
        }

        /// <summary>
        /// Length is passed through rulerDefine.PixelToType and CeilingValueTypeFormat to give the
        /// drawing loop's upper bound.
        /// </summary>
        public static readonly DependencyProperty LengthProperty;
        public double Length
        {
            get
            {
                return (double)GetValue(LengthProperty);
            }
            set
            {
                SetValue(LengthProperty, value);
            }
        }
        public static readonly DependencyProperty ZoomProperty;
        public double Zoom
        {
            get
            {
                return (double)GetValue(ZoomProperty);
            }
            // Bindings and styles bypass this setter. The AffectsRender flag in the metadata is
            // what re-renders in that case.
            set
            {
                SetValue(ZoomProperty, value);
                InvalidateVisual();
            }
        }
        public static readonly DependencyProperty MarksProperty;
        public enum MarksLocation
        {
            Up,
            Down
        }
        public MarksLocation Marks
        {
            get
            {
                return (MarksLocation)GetValue(MarksProperty);
            }
            set
            {
                SetValue(MarksProperty, value);
            }
        }
        public static readonly DependencyProperty UnitProperty;
        public SizeUnitTypes Unit
        {
            get
            {
                return (SizeUnitTypes)GetValue(UnitProperty);
            }
            set
            {
                SetValue(UnitProperty, value);
                InvalidateVisual();
            }
        }
        /// <summary>
        /// segmentHeight is computed once in the constructor from the default Height of 20, giving
        /// 10. Later Height changes do not alter it.
        /// </summary>
        private readonly Pen blackPen = new Pen(Brushes.Black, 0.5);
        private double segmentHeight;
        private Typeface scaleFont = new Typeface("Arial");

        static PixelRuler()
        {
            LengthProperty = DependencyProperty.Register("Length", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(500.0, FrameworkPropertyMetadataOptions.AffectsRender));
            ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(PixelRuler), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));
            MarksProperty = DependencyProperty.Register("Marks", typeof(MarksLocation), typeof(PixelRuler),
                new FrameworkPropertyMetadata(MarksLocation.Up, FrameworkPropertyMetadataOptions.AffectsRender));
            UnitProperty = DependencyProperty.Register("Unit", typeof(SizeUnitTypes), typeof(PixelRuler),
                new FrameworkPropertyMetadata(SizeUnitTypes.Centimeter, FrameworkPropertyMetadataOptions.AffectsRender));
            PixelRuler.HeightProperty.OverrideMetadata(typeof(PixelRuler), new FrameworkPropertyMetadata(20.0));
        }
        public PixelRuler()
        {
            // Height already returns the overridden default here, so segmentHeight is 10 unless
            // the default changes.
            segmentHeight = Height - 10;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var rulerDefine = RulerDefine.GetRulerDefineInstance(Unit);
            if (rulerDefine == null)
                return;

            double step = rulerDefine.SMALL_STEP_DEFAULT;
            double stepInPixels = rulerDefine.StepToPixel(rulerDefine.SMALL_STEP_DEFAULT);
            double interval = 5;
            // When one small step is wider than STEP_ZOOM_BOUNDARY at the current zoom, the ruler
            // gets finer. For pixels every drawn tick is labelled instead of every fifth. For
            // centimetres the step and its pixel width are halved.
            if (stepInPixels * Zoom > rulerDefine.STEP_ZOOM_BOUNDARY)
            {
                switch (Unit)
                {
                    case SizeUnitTypes.Pixel:
                        interval = 1;
                        break;
                    case SizeUnitTypes.Centimeter:
                        stepInPixels = stepInPixels / 2;
                        step = step / 2;
                        break;
                    default:
                        break;
                }
            }

            // Skips drawing when Length is infinite or NaN, for example when it is bound to a size
            // that has not been measured.
            double LengthTmp = Math.Ceiling(Length);
            if(double.IsInfinity(LengthTmp) || double.IsNaN(LengthTmp))
                return;

            double scale = 1;
            double scaleCount = 0;

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                double value = 0;
                double LENGTH = rulerDefine.PixelToType(Length);
                double length = rulerDefine.CeilingValueTypeFormat(LENGTH);
                double pixelPos = 0; // ルーラーを描画する位置。実寸とは一致しません
                double startX = 0;
                double startY = 0;
                double endY = 0;
                double drawPosX = 0;

                // Each pass advances value by step and pixelPos by stepInPixels, and scale counts
                // the steps since the last drawn tick. A tick is drawn when stepInPixels × scale ×
                // Zoom reaches 10, or at position 0. Example: stepInPixels 4 and Zoom 1 give 4, 8,
                // 12, so a tick falls on every third step.
                while (value <= length)
                {
                    // Tested before scaleCount is incremented, so drawn ticks 0, 5, 10 (with
                    // interval 5) are long and labelled.
                    bool isInterval = scaleCount % interval == 0;
                    if (((stepInPixels * scale * Zoom) >= 10) || pixelPos == 0)
                    {
                        scaleCount++;
                        scale = 1;
                        drawPosX = value;

                        startX = pixelPos * Zoom;
                        // With Height 20 and segmentHeight 10: Up draws long ticks from 0 to 10
                        // and short ones from 0 to 5. Down draws long ticks from 20 to 10 and
                        // short ones from 20 to 15.
                        if (Marks == MarksLocation.Up)
                        {
                            startY = 0;
                            endY = (isInterval) ? segmentHeight : (segmentHeight / 2);
                        }
                        else
                        {
                            startY = Height;
                            endY = (isInterval) ? segmentHeight : (segmentHeight * 1.5);
                        }

                        ctx.BeginFigure(new Point(startX, startY), true/* is filled */, false/* is closed */);
                        ctx.LineTo(new Point(startX, endY), true /* is stroked */, false /* is smooth join */);

                        if (isInterval)
                            DrawScaleText(drawingContext, rulerDefine, value, startX);
                    }
                    else
                    {
                        scale++;
                    }
                    pixelPos += stepInPixels;
                    value += step;
                }

                // Uses drawPosX and startX as the loop left them, which are the value and position
                // of the most recently drawn tick.
                if (scaleCount <= interval)
                {
                    // ヘッダが表示されないので、一番左のを書く座標を指定
                    DrawScaleText(drawingContext, rulerDefine, drawPosX, startX);
                }

            }
            // Freezing makes the geometry immutable, so WPF renders it without tracking changes.
            geometry.Freeze();
            drawingContext.DrawGeometry(null, blackPen, geometry);
        }
        /// <summary>
        /// With Up, the text sits on the bottom edge below the tick ends. With Down, it sits just
        /// above the tick tops at segmentHeight.
        /// </summary>
        private void DrawScaleText(DrawingContext drawingContext, RulerDefine rulerDefine, double scaleCount, double drawStartX)
        {
            FormattedText sText = ScaleText(scaleCount, rulerDefine.SCALE_FORMAT);
            if (Marks == MarksLocation.Up)
            {
                drawingContext.DrawText(sText, new Point(drawStartX, Height - sText.Height));
            }
            else
            {
                drawingContext.DrawText(sText, new Point(drawStartX, Height - segmentHeight - sText.Height));
            }

        }
        private FormattedText ScaleText(double scale, string format)
        {
            // Formats the value with rulerDefine's format string in the current culture at 6pt,
            // which is 8 units. Center alignment without MaxTextWidth centres the text on the draw
            // point, so each number sits over its tick.
            FormattedText s = new FormattedText(scale.ToString(format),
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                scaleFont,
                DpiHelper.PtToDpi(6.0),
                    Brushes.DimGray);
            s.SetFontWeight(FontWeights.Regular);
            s.TextAlignment = TextAlignment.Center;
            return s;
        }
    }
}
