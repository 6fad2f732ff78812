/*
 * Sets a custom paper size. The constructor reads the stored custom width and length from
 * micrometres into the display unit and builds the range labels. OK clamps each value into its
 * range and writes both back to the mode model as whole micrometres. IsOkClicked tells the caller
 * whether the dialog ended with OK.
 */
using Elp;
using Elp.Util;

using System;
using System.Linq;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    public class CustomPaperWindowViewModel : ViewModelBase
    {
        public CustomPaperWindowViewModel(MainModel model, EffectiveRange<double> customWidthRange, EffectiveRange<double> customLengthRange)
        {
            // The model must be set first, because SizeUnitType reads the unit through it.
            this.MainModel = model;
            OkCommand = new DelegateCommand(ClickedOkButton);
            int acc = SizeUnitConvertUtil.GetAccuracy(this.SizeUnitType);

            // 入力値有効範囲表示
            if(SizeUnitType == SizeUnitTypes.MILLIMETER)
            {
                // Millimetre ranges show two decimals and other units show one, matching the
                // object size dialog.
                this.CustomSizeWidth = String.Format("({0:0.00}-{1:0.00})", customWidthRange.Min, customWidthRange.Max);
                this.CustomSizeLength = String.Format("({0:0.00}-{1:0.00})", customLengthRange.Min, customLengthRange.Max);
            }
            else
            {
                this.CustomSizeWidth = String.Format("({0:0.0}-{1:0.0})", customWidthRange.Min, customWidthRange.Max);
                this.CustomSizeLength = String.Format("({0:0.0}-{1:0.0})", customLengthRange.Min, customLengthRange.Max);
            }

            this.CustomWidthRange = customWidthRange;
            this.CustomLengthRange = customLengthRange;

            // The starting values come from the print settings, but ClickedOkButton writes the
            // result to ModeModel instead.
            this.CustomWidth = SizeUnitConvertUtil.ConvertFromMicrometer(this.MainModel.PrintSettingInfo.ELPInfo.MicrometerCustomWidth, this.SizeUnitType);
            this.CustomLength = SizeUnitConvertUtil.ConvertFromMicrometer(this.MainModel.PrintSettingInfo.ELPInfo.MicrometerCustomLength, this.SizeUnitType);
        }


        /// <summary>
        /// データモデル
        /// </summary>
        protected MainModel MainModel { get; private set; }

        /// <summary>
        /// OKボタンをClickしたときのコマンド
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// 用紙のサイズ幅
        /// </summary>
        public double CustomWidth { set; get; }

        /// <summary>
        /// 用紙のサイズ長さ
        /// </summary>
        public double CustomLength { set; get; }

        /// <summary>
        /// 用紙のサイズ幅の有効な範囲
        /// </summary>
        public EffectiveRange<double> CustomWidthRange { get; private set; }

        /// <summary>
        /// 用紙のサイズ長さの有効な範囲
        /// </summary>
        public EffectiveRange<double> CustomLengthRange { private set; get; }

        /// <summary>
        /// 入力値有効範囲を表示するための文字列（幅）
        /// </summary>
        public string CustomSizeWidth { set; get; }

        /// <summary>
        /// 入力値有効範囲を表示するための文字列（長さ）
        /// </summary>
        public string CustomSizeLength { set; get; }

        /// <summary>
        /// サイズ単位
        /// </summary>
        public SizeUnitTypes SizeUnitType
        {
            // The unit is read from the configuration on every access instead of being cached.
            get { return this.MainModel.ConfigManagement.OptionInfo.ViewSizeUnit; }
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
        /// OKボタンで閉じたかどうか
        /// </summary>
        public bool IsOkClicked { get; private set; }

        /// <summary>
        /// OKボタンをクリックした時の処理
        /// </summary>
        /// <param name="sender">ボタン</param>
        private void ClickedOkButton(object sender)
        {
            // 閉じたフラグを立てる
            this.IsOkClicked = true;

            // The values are clamped in place, so the bound fields hold the stored values
            // afterwards; for example, with a range of 100 to 300, an entry of 350 becomes 300.
            if (CustomWidth.SafeMoreThan(CustomWidthRange.Max))
            {
                CustomWidth = CustomWidthRange.Max;
            }
            else if (CustomWidth.SafeLessThan(CustomWidthRange.Min))
            {
                CustomWidth = CustomWidthRange.Min;
            }

            if (CustomLength.SafeMoreThan(CustomLengthRange.Max))
            {
                CustomLength = CustomLengthRange.Max;
            }
            else if (CustomLength.SafeLessThan(CustomLengthRange.Min))
            {
                CustomLength = CustomLengthRange.Min;
            }

            // データモデルのカスタム用紙サイズを更新する
            this.MainModel.ModeModel.CurMicrometerCustomWidth = (int)SizeUnitConvertUtil.ConvertToMicrometer(CustomWidth, SizeUnitType);
            // The (int) casts truncate toward zero and drop any fractional micrometre. The length
            // is stored as the custom height.
            this.MainModel.ModeModel.CurMicrometerCustomHeight = (int)SizeUnitConvertUtil.ConvertToMicrometer(CustomLength, SizeUnitType);
        }
    }
}
