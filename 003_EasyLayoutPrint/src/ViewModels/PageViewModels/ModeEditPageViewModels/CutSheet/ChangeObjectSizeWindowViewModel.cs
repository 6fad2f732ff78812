/*
 * Edits the size of the selected objects in the display unit, on top of an ObjectsSizeChange that
 * holds the sizes in pixels. The height and width setters convert the entered value to pixels.
 * When all objects share a scale, they rebuild the scale from the larger of the two ratios against
 * the original image size. The scale setter works the other way: it derives width and height from
 * the original size, applies the range and paper limits, and commits only when both sizes fall
 * inside their ranges. Change notifications keep the three fields in step, and the lost-focus
 * commands restore earlier values when a field is left at zero.
 */
using System;
using System.Linq;
using System.Windows.Input;

using Elp.Util;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    /// <summary>
    /// オブジェクトサイズ変更設定ウィンドウのViewModel
    /// </summary>
    class ChangeObjectSizeWindowViewModel : ViewModelBase
    {
        // オブジェクトサイズ情報
        private ObjectsSizeChange objSizeChange;

        // サイズの単位の種類
        private SizeUnitTypes sizeUnitType;

        // オブジェクトの高さフォーカスが外れたら呼び出されるコマンド
        private DelegateCommand objectHeightLostFocusCommand;

        // オブジェクトの幅フォーカスが外れたら呼び出されるコマンド
        private DelegateCommand objectWidthLostFocusCommand;

        // オブジェクトの拡大・縮小比のフォーカスが外れたら呼び出されるコマンド
        private DelegateCommand objectScaleLostFocusCommand;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="osc">対象オブジェクト</param>
        /// <param name="sizeUnitType">サイズの単位の種類</param>
        public ChangeObjectSizeWindowViewModel(ObjectsSizeChange osc, SizeUnitTypes sizeUnitType)
        {
            // プロパティ初期化
            this.objSizeChange = osc;
            // The unit must be stored before the range labels below are built, because
            // ObjectHeightRange and ObjectWidthRange convert through SizeUnitType.
            this.sizeUnitType = sizeUnitType;

            // 変更範囲単位表示
            if (sizeUnitType == SizeUnitTypes.MILLIMETER)
            {
                // Millimetres show two decimals and other units show one; for example, a height
                // range of 10 to 297 is shown as "(10.00-297.00)" in millimetres.
                this.ChangeHeight = string.Format("({0:0.00}-{1:0.00})", this.ObjectHeightRange.Min, this.ObjectHeightRange.Max);
                this.ChangeWidth = string.Format("({0:0.00}-{1:0.00})", this.ObjectWidthRange.Min, this.ObjectWidthRange.Max);
            }
            else
            {
                this.ChangeHeight = string.Format("({0:0.0}-{1:0.0})", this.ObjectHeightRange.Min, this.ObjectHeightRange.Max);
                this.ChangeWidth = string.Format("({0:0.0}-{1:0.0})", this.ObjectWidthRange.Min, this.ObjectWidthRange.Max);
            }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public string ChangeHeight { get; set; }

        /// <summary>
        /// 幅
        /// </summary>
        public string ChangeWidth { get; set; }


        /// <summary>
        /// オブジェクトの高さ（指定した単位で四捨五入し、小数点以下の桁数を整える）
        /// </summary>
        public double ObjectHeight
        {
            get
            {
                // Converts the stored pixel height into the display unit and rounds it to the
                // digit count GetAccuracy gives for that unit, so the field never shows more
                // digits than the unit allows.
                int accuracy = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);
                return SizeUnitConvertUtil.ConvertFromPixel(this.objSizeChange.Height, this.SizeUnitType).ToHalfAdjust(accuracy);
            }

            set
            {
                int accuracy = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);
                // The pixel value is rounded with the display unit's digit count, so a height that
                // is read back matches what was typed.
                this.objSizeChange.Height = SizeUnitConvertUtil.ConvertToPixel(value, this.SizeUnitType).ToHalfAdjust(accuracy);

                // The scale is rebuilt only when all selected objects share both a scale and a
                // height. The larger ratio wins: with an original size of 200x100 px, width 200
                // and a new height of 150, scaleW is 100 and scaleH is 150, so the scale becomes
                // 150.
                if (this.objSizeChange.IsAllSameScale && this.objSizeChange.IsAllSameHeight)
                {
                    double scaleH = (this.objSizeChange.Height / this.objSizeChange.ImageOrgSize.Height) * 100;
                    double scaleW = (this.objSizeChange.Width / this.objSizeChange.ImageOrgSize.Width) * 100;
                    this.objSizeChange.ImageOrgScale = Math.Max(scaleW, scaleH);
                }

                // Width is notified too, even though only height and scale change here, so that
                // every bound field is read again after the edit.
                NotifyPropertyChanged("ObjectWidth");
                NotifyPropertyChanged("ObjectScale");
            }
        }

        /// <summary>
        /// オブジェクトの幅（指定した単位で四捨五入し、小数点以下の桁数を整える）
        /// </summary>
        public double ObjectWidth
        {
            get
            {
                int accuracy = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);
                return SizeUnitConvertUtil.ConvertFromPixel(this.objSizeChange.Width, this.SizeUnitType).ToHalfAdjust(accuracy);
            }

            set
            {
                int accuracy = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);
                this.objSizeChange.Width = SizeUnitConvertUtil.ConvertToPixel(value, this.SizeUnitType).ToHalfAdjust(accuracy);

                // This mirrors the height setter, but it is gated on a shared width instead of a
                // shared height.
                if (this.objSizeChange.IsAllSameScale && this.objSizeChange.IsAllSameWidth)
                {
                    double scaleH = (this.objSizeChange.Height / this.objSizeChange.ImageOrgSize.Height) * 100;
                    double scaleW = (this.objSizeChange.Width / this.objSizeChange.ImageOrgSize.Width) * 100;
                    this.objSizeChange.ImageOrgScale = Math.Max(scaleW, scaleH);
                }

                NotifyPropertyChanged("ObjectHeight");
                NotifyPropertyChanged("ObjectScale");
            }
        }

        /// <summary>
        /// オブジェクトの拡大・縮小比
        /// </summary>
        public double ObjectScale
        {
            get
            {
                return this.objSizeChange.ImageOrgScale;
            }

            set
            {
                // ゼロ設定は除外
                if (value.Equals(0))
                {
                    this.objSizeChange.ImageOrgScale = value;
                    return;
                }

                int acc = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);
                // These are the smallest and largest original sizes scaled by the entered
                // percentage, in pixels. They are compared with the object size limits below to
                // find the paper-limited ratio.
                double valueMinW = (this.objSizeChange.ImageOrgMinSize.Width * value) / 100;
                double valueMinH = (this.objSizeChange.ImageOrgMinSize.Height * value) / 100;
                double valueMaxW = (this.objSizeChange.ImageOrgMaxSize.Width * value) / 100;
                double valueMaxH = (this.objSizeChange.ImageOrgMaxSize.Height * value) / 100;

                // These are the pixel sizes the objects would have at the entered scale. They are
                // converted to the display unit and rounded before they are range-checked.
                double objectScaleW = (this.objSizeChange.ImageOrgSize.Width * value) / 100;
                double objectScaleH = (this.objSizeChange.ImageOrgSize.Height * value) / 100;

                double objectH = SizeUnitConvertUtil.ConvertFromPixel(objectScaleH, this.SizeUnitType).ToHalfAdjust(acc);
                double objectW = SizeUnitConvertUtil.ConvertFromPixel(objectScaleW, this.SizeUnitType).ToHalfAdjust(acc);

                // The entered scale is kept unless both width and height hit the same kind of
                // paper limit below.
                double newScale = value;

                // エフェクティブ範囲適用
                double objectWRangeMin = this.ObjectWidthRange.Min;
                double objectWRangeMax = this.ObjectWidthRange.Max;
                double objectHRangeMin = this.ObjectHeightRange.Min;
                double objectHRangeMax = this.ObjectHeightRange.Max;
                // Clamps each derived size into its allowed range; for example, with a width range
                // of 10 to 200, a derived width of 250 becomes 200.
                if (objectW.SafeLessThan(objectWRangeMin))
                {
                    objectW = objectWRangeMin;
                }
                else if (objectW.SafeMoreThan(objectWRangeMax))
                {
                    objectW = objectWRangeMax;
                }
                if (objectH.SafeLessThan(objectHRangeMin))
                {
                    objectH = objectHRangeMin;
                }
                else if (objectH.SafeMoreThan(objectHRangeMax))
                {
                    objectH = objectHRangeMax;
                }

                // 用紙サイズ適用
                double paperWRangeMin = this.objSizeChange.ObjectMinSize.Width;
                double paperWRangeMax = this.objSizeChange.ObjectMaxSize.Width;
                double paperHRangeMin = this.objSizeChange.ObjectMinSize.Height;
                double paperHRangeMax = this.objSizeChange.ObjectMaxSize.Height;

                // Zero means that no limit was hit. The tests below skip a ratio that is still
                // zero.
                double rangeValueMinW = 0;
                double rangeValueMaxW = 0;
                double rangeValueMinH = 0;
                double rangeValueMaxH = 0;

                // 幅の適用後の比率
                if (valueMinW.SafeLessThan(paperWRangeMin))
                {
                    rangeValueMinW = (paperWRangeMin / this.objSizeChange.ImageOrgMinSize.Width) * 100;
                }
                else if (valueMaxW.SafeMoreThan(paperWRangeMax))
                {
                    rangeValueMaxW = (paperWRangeMax / this.objSizeChange.ImageOrgMaxSize.Width) * 100;
                }

                // 高さの適用後の比率
                if (valueMinH.SafeLessThan(paperHRangeMin))
                {
                    rangeValueMinH = (paperHRangeMin / this.objSizeChange.ImageOrgMinSize.Height) * 100;
                }
                else if (valueMaxH.SafeMoreThan(paperHRangeMax))
                {
                    rangeValueMaxH = (paperHRangeMax / this.objSizeChange.ImageOrgMaxSize.Height) * 100;
                }

                // 幅か高さのどちらかの最小
                if (!rangeValueMinW.Equals(0) && !rangeValueMinH.Equals(0))
                {
                    newScale = Math.Min(rangeValueMinW, rangeValueMinH);
                }
                else if (!rangeValueMaxW.Equals(0) && !rangeValueMaxH.Equals(0))
                {
                    newScale = Math.Min(rangeValueMaxW, rangeValueMaxH);
                }

                // Sizes are committed only when both lie inside their ranges, bounds included. The
                // SafeEquals checks let a value clamped onto a bound pass.
                if (objectW.SafeMoreThan(objectWRangeMin) || objectW.SafeEquals(objectWRangeMin))
                {
                    if (objectW.SafeLessThan(objectWRangeMax) || objectW.SafeEquals(objectWRangeMax))
                    {
                        if (objectH.SafeMoreThan(objectHRangeMin) || objectH.SafeEquals(objectHRangeMin))
                        {
                            if (objectH.SafeLessThan(objectHRangeMax) || objectH.SafeEquals(objectHRangeMax))
                            {
                                // Which sizes are written depends on what all the objects share.
                                // Both are written when width and height are shared. Otherwise
                                // only width or only height is written, and only when the scale is
                                // also shared.
                                if (this.objSizeChange.IsAllSameWidth && this.objSizeChange.IsAllSameHeight)
                                {
                                    this.objSizeChange.Width = SizeUnitConvertUtil.ConvertToPixel(objectW, this.SizeUnitType).ToHalfAdjust(acc);
                                    this.objSizeChange.Height = SizeUnitConvertUtil.ConvertToPixel(objectH, this.SizeUnitType).ToHalfAdjust(acc);
                                }
                                else if (this.objSizeChange.IsAllSameWidth && this.objSizeChange.IsAllSameScale)
                                {
                                    this.objSizeChange.Width = SizeUnitConvertUtil.ConvertToPixel(objectW, this.SizeUnitType).ToHalfAdjust(acc);
                                }
                                else if (this.objSizeChange.IsAllSameHeight && this.objSizeChange.IsAllSameScale)
                                {
                                    this.objSizeChange.Height = SizeUnitConvertUtil.ConvertToPixel(objectH, this.SizeUnitType).ToHalfAdjust(acc);
                                }

                                // The scale is stored even when neither branch above wrote a size.
                                this.objSizeChange.ImageOrgScale = newScale;

                                NotifyPropertyChanged("ObjectWidth");
                                NotifyPropertyChanged("ObjectHeight");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// オブジェクトの高さの有効な範囲
        /// </summary>
        public EffectiveRange<double> ObjectHeightRange
        {
            get
            {
                // The limits are converted from the pixel sizes in ObjectMinSize and ObjectMaxSize
                // on every read, so they always follow the current unit and rounding.
                int acc = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);

                double min = SizeUnitConvertUtil.ConvertFromPixel(this.objSizeChange.ObjectMinSize.Height, this.SizeUnitType);
                double max = SizeUnitConvertUtil.ConvertFromPixel(this.objSizeChange.ObjectMaxSize.Height, this.SizeUnitType);
                return new EffectiveRange<double>(min.ToHalfAdjust(acc), max.ToHalfAdjust(acc));
            }
        }

        /// <summary>
        /// オブジェクトの幅の有効な範囲
        /// </summary>
        public EffectiveRange<double> ObjectWidthRange
        {
            get
            {
                int acc = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);

                double min = SizeUnitConvertUtil.ConvertFromPixel(this.objSizeChange.ObjectMinSize.Width, this.SizeUnitType);
                double max = SizeUnitConvertUtil.ConvertFromPixel(this.objSizeChange.ObjectMaxSize.Width, this.SizeUnitType);
                return new EffectiveRange<double>(min.ToHalfAdjust(acc), max.ToHalfAdjust(acc));
            }
        }

        /// <summary>
        /// オブジェクトの拡大・縮小比の有効な範囲
        /// </summary>
        public EffectiveRange<double> ObjectScaleRange
        {
            get
            {
                // The scale range is a fixed 0 to 10000 percent and does not depend on the
                // selected objects.
                return new EffectiveRange<double>(0, 10000);
            }
        }

        /// <summary>
        /// サイズの単位の種類
        /// </summary>
        public SizeUnitTypes SizeUnitType
        {
            get
            {
                return this.sizeUnitType;
            }
        }

        /// <summary>
        /// サイズの単位文字列表示
        /// </summary>
        public string SizeUnitTypeStr
        {
            get
            {
                return EasyLayoutPrint.ViewModels.Defines.SizeUnitDefines.SIZE_UNIT_DIC[SizeUnitType];
            }
        }

        /// <summary>
        /// オブジェクトの高さフォーカスが外れたら呼び出されるコマンド
        /// </summary>
        public ICommand ObjectHeightLostFocusCommand
        {
            get
            {
                // The command is created on first access and then cached, so every binding gets
                // the same instance.
                if (this.objectHeightLostFocusCommand == null)
                {
                    this.objectHeightLostFocusCommand = new DelegateCommand(this.ObjectHeightLostFocus);
                }
                return this.objectHeightLostFocusCommand;
            }
        }

        /// <summary>
        /// オブジェクトの幅フォーカスが外れたら呼び出されるコマンド
        /// </summary>
        public ICommand ObjectWidthLostFocusCommand
        {
            get
            {
                if (this.objectWidthLostFocusCommand == null)
                {
                    this.objectWidthLostFocusCommand = new DelegateCommand(this.ObjectWidthLostFocus);
                }
                return this.objectWidthLostFocusCommand;
            }
        }

        /// <summary>
        /// オブジェクトの拡大・縮小比のフォーカスが外れたら呼び出されるコマンド
        /// </summary>
        public ICommand ObjectScaleLostFocusCommand
        {
            get
            {
                if (this.objectScaleLostFocusCommand == null)
                {
                    this.objectScaleLostFocusCommand = new DelegateCommand(this.ObjectScaleLostFocus);
                }
                return this.objectScaleLostFocusCommand;
            }
        }


        /// <summary>
        /// オブジェクトの高さフォーカスが外れたら呼び出される処理
        /// </summary>
        /// <param name="param">パラメータ</param>
        public void ObjectHeightLostFocus(object param)
        {
            // Acts only when the shown height and width are both zero and all objects share width
            // and height. A dialog that started at zero size with no earlier height keeps its
            // zero; any other case restores PreviousHeight.
            if(this.ObjectHeight == 0 && this.ObjectWidth == 0 && this.objSizeChange.IsAllSameWidth && this.objSizeChange.IsAllSameHeight)
            {
                if(!this.objSizeChange.IsStartSizeZero || (this.objSizeChange.IsStartSizeZero && !this.objSizeChange.PreviousHeight.Equals(0)) )
                {
                    // After the height is restored, the scale is rebuilt as the larger of the two
                    // ratios, using the restored height and the current width.
                    this.objSizeChange.Height = this.objSizeChange.PreviousHeight;

                    double scaleW = (this.objSizeChange.Width / this.objSizeChange.ImageOrgSize.Width) * 100;
                    double scaleH = (this.objSizeChange.Height / this.objSizeChange.ImageOrgSize.Height) * 100;
                    this.objSizeChange.ImageOrgScale = Math.Max(scaleW, scaleH);

                    NotifyPropertyChanged("ObjectWidth");
                    NotifyPropertyChanged("ObjectHeight");
                    NotifyPropertyChanged("ObjectScale");
                }
            }
        }

        /// <summary>
        /// オブジェクトの幅フォーカスが外れたら呼び出される処理
        /// </summary>
        /// <param name="param">パラメータ</param>
        public void ObjectWidthLostFocus(object param)
        {
            if (this.ObjectHeight == 0 && this.ObjectWidth == 0 && this.objSizeChange.IsAllSameWidth && this.objSizeChange.IsAllSameHeight)
            {
                // This uses the same restore rule as for height, applied to PreviousWidth.
                if (!this.objSizeChange.IsStartSizeZero || (this.objSizeChange.IsStartSizeZero && !this.objSizeChange.PreviousWidth.Equals(0)))
                {
                    this.objSizeChange.Width = this.objSizeChange.PreviousWidth;
                    double scaleW = (this.objSizeChange.Width / this.objSizeChange.ImageOrgSize.Width) * 100;
                    double scaleH = (this.objSizeChange.Height / this.objSizeChange.ImageOrgSize.Height) * 100;
                    this.objSizeChange.ImageOrgScale = Math.Max(scaleW, scaleH);

                    NotifyPropertyChanged("ObjectWidth");
                    NotifyPropertyChanged("ObjectHeight");
                    NotifyPropertyChanged("ObjectScale");
                }
            }
        }

        /// <summary>
        /// オブジェクトの拡大・縮小比フォーカスが外れたら呼び出される処理
        /// </summary>
        /// <param name="param">パラメータ</param>
        public void ObjectScaleLostFocus(object param)
        {
            // When the scale was left at zero, it is rebuilt from the current width and height,
            // not from PreviousScale. PreviousScale only decides whether to restore. For example,
            // 300x100 px against an original of 200x100 gives scaleW 150 and scaleH 100, so the
            // scale becomes 150.
            if (this.ObjectScale == 0 && this.objSizeChange.IsAllSameWidth && this.objSizeChange.IsAllSameHeight)
            {
                if (!this.objSizeChange.IsStartScaleZero || (this.objSizeChange.IsStartScaleZero && !this.objSizeChange.PreviousScale.Equals(0)))
                {
                    double scaleW = (this.objSizeChange.Width / this.objSizeChange.ImageOrgSize.Width) * 100;
                    double scaleH = (this.objSizeChange.Height / this.objSizeChange.ImageOrgSize.Height) * 100;
                    this.objSizeChange.ImageOrgScale = Math.Max(scaleW, scaleH);

                    NotifyPropertyChanged("ObjectWidth");
                    NotifyPropertyChanged("ObjectHeight");
                    NotifyPropertyChanged("ObjectScale");
                }
            }
        }
    }
}
