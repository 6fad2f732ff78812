/*
 * Image that draws its bitmap split into strips separated by gaps, using the gap points, gap
 * length and rotation from an ImageInfo DataContext. With no ImageInfo or no Source it renders
 * normally, and with zero gaps it stretches the whole picture. Rotations of 0 or 180 split the
 * picture into horizontal strips down the height, and 90 or 270 split it into vertical strips
 * across the width. Each strip crops the next run of source pixels, continuing where the last crop
 * ended, so gaps move the pieces apart without skipping any pixels. Layout uses the element's
 * Width and Height properties, not its rendered size.
 */
using Elp.Pages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// フルフレームレイアウト用Image.
    /// </summary>
    class ImageForFLMode : Image
    {
        /// <summary>
        /// コンテンツの描画.
        /// </summary>
        /// <param name="dc">描画コンテキスト</param>
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            ImageInfo info = this.DataContext as ImageInfo;
            if (info == null || this.Source == null)
            {
                base.OnRender(dc);
                return;
            }

            // Zero gaps means one draw of the whole source stretched to Width by Height.
            int gapCount = info.GapCount;
            if (gapCount == 0)
            {
                dc.DrawImage(this.Source, new Rect(0, 0, this.Width, this.Height));
                return;
            }

            Point startPoint = info.GetGapPoint(0);
            // Math.Abs treats -90 like 90. Angles other than 0, 90, 180 and 270 match no case and
            // draw nothing.
            int rAngle = Math.Abs(info.RotateAngle);
            switch (rAngle)
            {
                case 0:
                case 180:
                    double height = startPoint.Y;
                    // Scales layout units to source pixels: with PixelHeight 1000,
                    // ImageOrgHeight 500 and a first gap at Y 100, the first crop is 200 rows
                    // tall.
                    int srcHeight = (int)((((BitmapSource)this.Source).PixelHeight * height) / info.ImageOrgHeight);
                    // Stays empty when the first strip has no height, so the next crop starts at
                    // source row 0.
                    Int32Rect srcRect = new Int32Rect();
                    if (srcHeight > 0)
                    {
                        srcRect = new Int32Rect(0, 0, ((BitmapSource)this.Source).PixelWidth, srcHeight);
                        CroppedBitmap cBitmap = new CroppedBitmap((BitmapSource)this.Source, srcRect);
                        dc.DrawImage(cBitmap, new Rect(0, 0, this.Width, height));
                    }

                    for (int gapIndex = 1; gapIndex <= gapCount; gapIndex++)
                    {
                        Point endPoint = info.GetGapPoint(gapIndex);
                        // Each later strip starts GapLength below the previous gap point, which
                        // leaves the gap itself blank.
                        Point disPoint = new Point(startPoint.X, startPoint.Y + info.GapLength);
                        // Source row just after the last crop; the next crop starts here, so no
                        // source rows are lost in a gap.
                        int lastPos = srcRect.Y + srcRect.Height;
                        // A gap point equal to (0,0) marks the end: this strip fills to the bottom
                        // and takes every remaining source row.
                        if (endPoint == default(Point)) // last
                        {
                            height = this.Height - disPoint.Y;
                            srcHeight = ((BitmapSource)this.Source).PixelHeight - lastPos;
                        }
                        else
                        {
                            height = endPoint.Y - disPoint.Y;
                            srcHeight = (int)(((BitmapSource)this.Source).PixelHeight * height / info.ImageOrgHeight);
                        }

                        // 指定のGap長より小さい場合は設定しない
                        if ((this.Height - (disPoint.Y + height)) < info.GapLength || lastPos + srcHeight > ((BitmapSource)this.Source).PixelHeight)
                        {
                            height = this.Height - disPoint.Y - (gapCount - gapIndex) * info.GapLength;
                            srcHeight = ((BitmapSource)this.Source).PixelHeight - lastPos;
                        }
                        // Skips empty or negative crops; CroppedBitmap needs a positive size
                        // inside the source.
                        if (lastPos >= 0 && srcHeight > 0)
                        {
                            srcRect = new Int32Rect(0, lastPos, ((BitmapSource)this.Source).PixelWidth, srcHeight);
                            CroppedBitmap cBitmap = new CroppedBitmap((BitmapSource)this.Source, srcRect);
                            dc.DrawImage(cBitmap, new Rect(0, disPoint.Y, this.Width, height));
                        }

                        // The next strip's gap starts from this gap point.
                        startPoint = endPoint;
                    }
                    break;

                case 90:
                case 270:
                    double width = startPoint.X;
                    // Same scaling as the vertical case, using widths: with PixelWidth 1000,
                    // ImageOrgWidth 500 and a first gap at X 100, the first crop is 200 columns
                    // wide.
                    int srcWidth = (int)((((BitmapSource)this.Source).PixelWidth * width) / info.ImageOrgWidth);
                    Int32Rect srcRect2 = new Int32Rect();
                    if (srcWidth > 0)
                    {
                        srcRect2 = new Int32Rect(0, 0, srcWidth, ((BitmapSource)this.Source).PixelHeight);
                        CroppedBitmap cBitmap = new CroppedBitmap((BitmapSource)this.Source, srcRect2);
                        dc.DrawImage(cBitmap, new Rect(0, 0, width, this.Height));
                    }

                    for (int gapIndex = 1; gapIndex <= gapCount; gapIndex++)
                    {
                        Point endPoint = info.GetGapPoint(gapIndex);
                        // Strips are laid left to right, each starting GapLength after the
                        // previous gap point.
                        Point disPoint = new Point(startPoint.X + info.GapLength, startPoint.Y);
                        int lastPos = srcRect2.X + srcRect2.Width;
                        if (endPoint == default(Point)) // last
                        {
                            width = this.Width - disPoint.X;
                            srcWidth = ((BitmapSource)this.Source).PixelWidth - lastPos;
                        }
                        else
                        {
                            width = endPoint.X - disPoint.X;
                            srcWidth = (int)(((BitmapSource)this.Source).PixelWidth * width / info.ImageOrgWidth);
                        }

                        // 指定のGap長より小さい場合は設定しない
                        if ((this.Width - (disPoint.X + width)) < info.GapLength || lastPos + srcWidth > ((BitmapSource)this.Source).PixelWidth)
                        {
                            width = this.Width - disPoint.X - (gapCount - gapIndex) * info.GapLength;
                            srcWidth = ((BitmapSource)this.Source).PixelWidth - lastPos;
                        }
                        if (lastPos >= 0 && srcWidth > 0)
                        {
                            srcRect2 = new Int32Rect(lastPos, 0, srcWidth, ((BitmapSource)this.Source).PixelHeight);
                            CroppedBitmap cBitmap = new CroppedBitmap((BitmapSource)this.Source, srcRect2);
                            dc.DrawImage(cBitmap, new Rect(disPoint.X, 0, width, this.Height));
                        }

                        startPoint = endPoint;
                    }
                    break;
            }
        }
    }
}
