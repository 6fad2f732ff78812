/*
 * Holds the width, height and scale shown for a selection of images and turns edits to them into
 * per-image scaling. The constructor copies the list, seeds the values from the first item,
 * computes size bounds over all items, and then compares every item in the display unit. Any
 * dimension that differs is cleared to 0 and its IsAllSame flag is set false. The setters keep
 * width and height linked through the base aspect ratio only while both are shared, and they clear
 * the values that are not. GetScalingInfoList then gives scale priority over width and height,
 * fills a zero side from each image's outline, and emits one ScalingInfo per image.
 */
using Elp.Command.Scaling;
using Elp.Defines;
using Elp.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Elp.Util
{
    /// <summary>
    /// 高さ、幅、縮尺率プロパティの従属（値の一致～不一致によって）、独立変更に対応するユーティリティクラスです。
    /// </summary>
    public class ObjectsSizeChange
    {
        private double height;       //画像（生の高さ）
        private double startHeight;  //画像（開始時の高さ）
        private double width;        //画像（生の幅）
        private double startWidth;   //画像（開始時の幅）
        private double startScale;   //縮尺（開始時の縮尺）
        /// <summary>
        /// baseWidth and baseHeight are set only in the constructor, from the first item, and give
        /// the aspect ratio that the Width and Height setters use.
        /// </summary>
        private double baseWidth;    //基準幅
        private double baseHeight;   //基準高さ
        /// <summary>
        /// Held as a percentage, that is ImageInfo.ScaleRate × 100.
        /// </summary>
        private double scaleRate;    //画像（生の縮尺）

        /// <summary>
        /// imageInfoList用
        /// </summary>
        private ObservableCollection<ImageInfo> imageInfoCollection = new ObservableCollection<ImageInfo>();

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }

            set
            {
                // Width is derived from the new value, not from the old height. With base 200×100
                // and both sizes shared, setting 50 gives width 200*50/100 = 100; otherwise width
                // becomes 0, meaning mixed. Scale survives only if both scale and height are
                // shared.
                this.PreviousHeight = this.height; //変更前の値を保持。
                // 幅プロパティの変更と高さプロパティの変更が同じ値の場合従属して変更::等しくない場合は独立して変更
                this.width = (this.IsAllSameWidth && this.IsAllSameHeight) ? ((this.baseWidth * value) / this.baseHeight) : 0;
                this.scaleRate = (this.IsAllSameScale && this.IsAllSameHeight) ? this.scaleRate : 0;
                this.height = value;
            }
        }

        /// <summary>
        /// 幅
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }

            set
            {
                // Mirror of the Height setter: with base 200×100, setting width 100 gives height
                // 100*100/200 = 50 when both are shared, and 0 otherwise.
                this.PreviousWidth = this.width; //変更前の値を保持。
                // 高さプロパティの変更と幅プロパティの変更が同じ値の場合従属して変更::等しくない場合は独立して変更
                this.height = (this.IsAllSameHeight && this.IsAllSameWidth) ? ((this.baseHeight * value) / this.baseWidth) : 0;
                this.scaleRate = (this.IsAllSameScale && this.IsAllSameWidth) ? this.scaleRate : 0;
                this.width = value;
            }
        }

        /// <summary>
        /// 画像元サイズ
        /// </summary>
        public Size ImageOrgSize { get; private set; }

        /// <summary>
        /// 画像元サイズ最小値
        /// </summary>
        public Size ImageOrgMinSize { get; private set; }

        /// <summary>
        /// 画像元サイズ最大値
        /// </summary>
        public Size ImageOrgMaxSize { get; private set; }

        /// <summary>
        /// 縮尺率
        /// </summary>
        public double ImageOrgScale
        {
            get
            {
                return this.scaleRate;
            }

            set
            {
                // A new scale keeps width and height only where they and the scale are all shared;
                // otherwise they become 0 so GetScalingInfoList sizes from the scale alone.
                this.PreviousScale = this.scaleRate;  //変更前の値を保持。
                // 幅プロパティと高さプロパティの変更が同じ値の場合従属して変更::等しくない場合は独立して変更
                // 縮尺プロパティの変更が同じ値の場合従属して変更::等しくない場合は独立して変更
                this.width = (this.IsAllSameWidth && this.IsAllSameScale) ? this.width : 0;
                this.height = (this.IsAllSameHeight && this.IsAllSameScale) ? this.height : 0;
                this.scaleRate = value;
            }
        }

        /// <summary>
        /// 画像オリジナルサイズ最大値
        /// </summary>
        public Size ObjectMaxSize { get; private set; }

        /// <summary>
        /// 画像オリジナルサイズ最小値
        /// </summary>
        public Size ObjectMinSize { get; private set; }

        /// <summary>
        /// 複数オブジェクト時の幅が全部同じか
        /// </summary>
        public bool IsAllSameWidth { get; private set; }

        /// <summary>
        /// 複数オブジェクト時の高さが全部同じか
        /// </summary>
        public bool IsAllSameHeight { get; private set; }

        /// <summary>
        /// 複数オブジェクト時の縮尺率が全部同じか
        /// </summary>
        public bool IsAllSameScale { get; private set; }

        /// <summary>
        /// 幅と高さ共に開始時の値が0かどうか
        /// </summary>
        public bool IsStartSizeZero
        {
            // Width and height are zeroed independently when they differ, so this is true only
            // when the items differ in both (or the list was empty).
            get { return this.startWidth == 0 && this.startHeight == 0; }
        }

        /// <summary>
        /// 縮尺率(開始時の縮尺)が0かどうか
        /// </summary>
        public bool IsStartScaleZero
        {
            get { return this.startScale == 0; }
        }

        /// <summary>
        /// 変更前の幅
        /// </summary>
        public double PreviousWidth { get; private set; }
        /// <summary>
        /// 変更前の高さ
        /// </summary>
        public double PreviousHeight { get; private set; }
        /// <summary>
        /// 変更前の縮尺
        /// </summary>
        public double PreviousScale { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="iiList">対象ImageInfoリスト</param>
        /// <param name="unitType">単位</param>
        public ObjectsSizeChange(ObservableCollection<ImageInfo> iiList, SizeUnitTypes unitType)
        {

            // For a null or empty list every value stays 0, every flag stays false, and
            // GetScalingInfoList returns an empty list.
            if (iiList != null && iiList.Count != 0) {
                CollectionUtil.ForEach(iiList, (ii) => {
                    imageInfoCollection.Add(ii);
                });
                // The first item seeds the current, start and base values; for example, a
                // ScaleRate of 0.5 becomes a scale of 50.
                this.width = this.startWidth = this.baseWidth = iiList[0].Width;
                this.height = this.startHeight = this.baseHeight = iiList[0].Height;
                this.scaleRate = this.startScale = iiList[0].ScaleRate * 100;
                double maxHeight = 0;
                double maxWidth = 0;
                double minHeight = 0;
                double minWidth = 0;

                foreach (ImageInfo ii in iiList) {
                    double imgWidth = ii.ImageOrgWidth;
                    double imgHeight = ii.ImageOrgHeight;

                    // A trimmed image is measured by its trim rectangle rather than its original
                    // pixel size.
                    if (ii.DefaultTrimRect != ii.TrimRect) {
                        imgWidth = ii.TrimRect.Width;
                        imgHeight = ii.TrimRect.Height;
                    }

                    // 角度が0度か180度の場合
                    if (ii.RotateAngle % RotateAngleDefine.ANGLE_180 == 0) {
                        this.ImageOrgSize = new Size(imgWidth, imgHeight);
                    }
                    else { // 90度と270度の場合
                        this.ImageOrgSize = new Size(imgHeight, imgWidth);
                    }

                    // 画像元サイズ最小値設定
                    if ((this.ImageOrgMinSize.Width == 0) || (this.ImageOrgMinSize.Width > this.ImageOrgSize.Width)) {
                        this.ImageOrgMinSize = new Size(this.ImageOrgSize.Width, this.ImageOrgMinSize.Height);
                    }
                    if ((this.ImageOrgMinSize.Height == 0) || (this.ImageOrgMinSize.Height > this.ImageOrgSize.Height)) {
                        this.ImageOrgMinSize = new Size(this.ImageOrgMinSize.Width, this.ImageOrgSize.Height);
                    }
                    // 画像元サイズ最大値設定
                    if (this.ImageOrgMaxSize.Width < this.ImageOrgSize.Width) {
                        this.ImageOrgMaxSize = new Size(this.ImageOrgSize.Width, this.ImageOrgMaxSize.Height);
                    }
                    if (this.ImageOrgMaxSize.Height < this.ImageOrgSize.Height) {
                        this.ImageOrgMaxSize = new Size(this.ImageOrgMaxSize.Width, this.ImageOrgSize.Height);
                    }

                    // 画像オブジェクト情報から一時的にデータ取得
                    this.width = ii.Width;
                    this.height = ii.Height;

                    // オリジナルサイズ最小値計算用
                    double orgMinWidth = 0;
                    double orgMinHeight = 0;
                    double orgMaxWidth = 0;
                    double orgMaxHeight = 0;
                    // 横幅が高さ以下の場合
                    if (this.width.SafeLessThan(this.height) || this.width.SafeEquals(this.height)) {
                        orgMinHeight = SizeUnitConvertUtil.ConvertToPixel(10, SizeUnitTypes.Millimeter);
                        orgMaxHeight = SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Millimeter);
                        orgMaxWidth = orgMaxHeight / (this.height / this.width);
                        orgMinWidth = (this.height / this.width) * orgMinHeight;
                    }
                    // 高さが横幅以下の場合
                    else {
                        orgMinWidth = SizeUnitConvertUtil.ConvertToPixel(10, SizeUnitTypes.Millimeter);
                        orgMaxWidth = SizeUnitConvertUtil.ConvertToPixel(3000, SizeUnitTypes.Millimeter);
                        orgMinHeight = (this.width / this.height) * orgMinWidth;
                        orgMaxHeight = orgMaxWidth / (this.width / this.height);
                    }

                    // オリジナル最小値設定
                    if ((minHeight == 0) || (minHeight < orgMinWidth)) {
                        minHeight = orgMinWidth;
                    }

                    if ((minWidth == 0) || (minWidth < orgMinHeight)) {
                        minWidth = orgMinHeight;
                    }

                    // オリジナル最大値設定
                    if ((maxHeight == 0) || (maxHeight > orgMaxHeight)) {
                        maxHeight = orgMaxHeight;
                    }

                    if ((maxWidth == 0) || (maxWidth > orgMaxWidth)) {
                        maxWidth = orgMaxWidth;
                    }

                }

                // オリジナルサイズ最大値設定
                this.ObjectMaxSize = new Size(maxWidth, maxHeight);

                // オリジナルサイズ最小値設定
                this.ObjectMinSize = new Size(minWidth, minHeight);

                // All three flags start true, and any single mismatch below clears one of them for
                // the whole selection.
                this.IsAllSameScale = this.IsAllSameWidth = this.IsAllSameHeight = true;
                // Gives the number of decimal places for the unit, so equality is tested at the
                // precision the view displays.
                int accuracy = SizeUnitConvertUtil.GetAccuracy(unitType);
                foreach (ImageInfo ii in iiList) {
                    // ビューの表示単位が mm, 0.1mm 以外の場合 6 桁に丸めるとサイズ一致判定が上手く出来ないため単位に合わせた桁で丸める
                    double startWidth = SizeUnitConvertUtil.ConvertFromPixel(this.width, unitType).ToHalfAdjust(accuracy);
                    double startHeight = SizeUnitConvertUtil.ConvertFromPixel(this.height, unitType).ToHalfAdjust(accuracy);
                    double imWidth = SizeUnitConvertUtil.ConvertFromPixel(ii.Width, unitType).ToHalfAdjust(accuracy);
                    double imHeight = SizeUnitConvertUtil.ConvertFromPixel(ii.Height, unitType).ToHalfAdjust(accuracy);

                    //等しくない場合は独立して変更
                    if (!imWidth.SafeEquals(startWidth)) {
                        // Clearing startWidth as well makes IsStartSizeZero reflect the mixed
                        // state.
                        this.IsAllSameWidth = false;
                        this.width = this.startWidth = 0;
                    }
                    //等しくない場合は独立して変更
                    if (!imHeight.SafeEquals(startHeight)) {
                        this.IsAllSameHeight = false;
                        this.height = this.startHeight = 0;
                    }
                    //縮尺プロパティの変更が同じ値の場合従属して変更::等しくない場合は独立して変更
                    if (!(ii.ScaleRate * 100).SafeEquals(this.scaleRate)) {
                        this.IsAllSameScale = false;
                        this.scaleRate = this.startScale = 0;
                    }
                }
                // The Previous values start equal to the current ones, so an unedited property
                // shows no change.
                PreviousWidth = this.width;
                PreviousHeight = this.height;
                PreviousScale = this.scaleRate;
            }
        }

        /// <summary>
        /// オブジェクトごとの拡縮量を ScalingInfo クラスのインスタンスとしてリストで返す
        /// </summary>
        /// <returns>ScalingInfo クラスのインスタンスのリスト</returns>
        public List<ScalingInfo> GetScalingInfoList()
        {
            // When all three values are 0 there is nothing to apply, and the empty list is
            // returned.
            List<ScalingInfo> tempScalingInfoList = new List<ScalingInfo>();
            if (this.width == 0 && this.height == 0 && this.ImageOrgScale == 0) {
                return tempScalingInfoList;
            }

            foreach (ImageInfo ii in imageInfoCollection) {

                double w = 0;
                double h = 0;

                // A non-zero scale takes priority; for example, a 400 px original at scale 50
                // gives 400 / 100 * 50 = 200.
                if (this.ImageOrgScale != 0) {
                    if (ii.DefaultTrimRect != ii.TrimRect) {
                        w = ii.TrimRect.Width / 100 * this.ImageOrgScale;
                        h = ii.TrimRect.Height / 100 * this.ImageOrgScale;
                    } else {
                        w = ii.ImageOrgWidth / 100 * this.ImageOrgScale;
                        h = ii.ImageOrgHeight / 100 * this.ImageOrgScale;
                    }
                    // For quarter turns the computed width and height are swapped to match the
                    // displayed orientation.
                    if (ii.RotateAngle % RotateAngleDefine.ANGLE_180 != 0) {
                        double temp = w;
                        w = h;
                        h = temp;
                    }
                }
                else {
                    // Without a scale, every image gets the same shared width and height, and
                    // either may be 0.
                    w = this.width;
                    h = this.height;
                }
                // 要求サイズが (0 ,  0) になっていることがあるので、要求サイズの幅ないし高さのいずれかが
                // 0 の場合は、もう一方の要素から、アスペクト比を保持して算出する。

                Size sz = ii.GetOutlineSize();

                // A zero side is filled from the outline's aspect ratio; an outline of 300×150
                // with h = 50 gives w = 300 / 150 * 50 = 100.
                if (w <= 0) {
                    w = sz.Width / sz.Height * h;
                }
                else if (h <= 0) {
                    h = sz.Height / sz.Width * w;
                }

                Rect afterSize = new Rect(new Point(0, 0), new Size(w, h));
                Rect beforeSize = new Rect(new Point(0, 0), new Size(sz.Width, sz.Height));

                // 拡縮率が大きい方（縦横比率歪み防止）
                if (beforeSize.Width > 0 && beforeSize.Height > 0) {
                    double wPar = afterSize.Width / beforeSize.Width;
                    double hPar = afterSize.Height / beforeSize.Height;
                    // The larger ratio is used for both axes; going from 300×150 to 120×50 gives
                    // 0.4 and 0.333…, so par = 0.4.
                    double par = Math.Max(wPar, hPar);
                    tempScalingInfoList.Add(new ScalingInfo(par, afterSize, null, ii, false));
                }
            }
            // Entries keep the order of imageInfoCollection, which is the order of the list passed
            // to the constructor.
            return tempScalingInfoList;
        }
    }
}
