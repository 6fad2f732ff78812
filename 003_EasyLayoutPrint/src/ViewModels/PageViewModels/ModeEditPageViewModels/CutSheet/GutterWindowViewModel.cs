/*
 * Lets the user edit the cut-sheet layout's gutter in the configured display unit. The constructor
 * reads the layout's pixel gutter, converts it to mm or inches for binding and preformats the
 * range text. The OK command converts the edited value back to pixels and hands it to the
 * cut-sheet model. The unit is read from the options on each access.
 */
using System.Windows.Input;

using Elp;
using Elp.OperationModels;
using Elp.OperationModels.CutSheet;
using Elp.Util;
using EasyLayoutPrint;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Defines;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    /// <summary>
    /// 余白ウィンドウのビューモデル
    /// </summary>
    public class GutterWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">アプリケーションモデル</param>
        /// <param name="gutterRange">余白の範囲</param>
        public GutterWindowViewModel(MainModel model, EffectiveRange<double> gutterRange)
        {
            // Must be set first, because SizeUnitType, used just below, reads through MainModel.
            this.MainModel = model;

            this.OkCommand = new DelegateCommand(this.ClickedOkButton);

            // The as-cast gives null when the mode model is not a cut-sheet model, so this line
            // would then throw.
            this.Gutter = SizeUnitConvertUtil
                .ConvertFromPixel((this.MainModel.ModeModel as PicDocCutSheetModel).PixelGutter, this.SizeUnitType);

            this.GutterRange = gutterRange;
            // mm shows two decimals and inches one, so Min 1 and Max 10 give "(1.00-10.00)" or
            // "(1.0-10.0)".
            if (this.SizeUnitType == SizeUnitTypes.mm)
            {
                this.GutterSize = string.Format(
                                        "({0:0.00}-{1:0.00})",
                                        gutterRange.Min,
                                        gutterRange.Max);
            }
            else
            {
                this.GutterSize = string.Format(
                                        "({0:0.0}-{1:0.0})",
                                        gutterRange.Min,
                                        gutterRange.Max);
            }
        }

        /// <summary>
        /// アプリケーションのモデル
        /// </summary>
        protected MainModel MainModel { get; private set; }

        /// <summary>
        /// OKボタンのクリック処理イベント
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// 余白
        /// </summary>
        public double Gutter { get; set; }

        /// <summary>
        /// サイズ表示
        /// </summary>
        public string GutterSize { get; set; }

        /// <summary>
        /// 余白の範囲
        /// </summary>
        public EffectiveRange<double> GutterRange { get; private set; }

        /// <summary>
        /// サイズ単位
        /// </summary>
        public SizeUnitTypes SizeUnitType
        {
            // Not cached, so a changed option setting shows on the next access.
            get { return this.MainModel.ConfigManagement.OptionInfo.ViewSizeUnit; }
        }

        /// <summary>
        /// サイズ単位の文字列
        /// </summary>
        public string SizeUnitTypeStr
        {
            get { return SizeUnitDefines.SIZE_UNIT_DIC[this.SizeUnitType]; }
        }

        /// <summary>
        /// OKボタンのクリック処理
        /// </summary>
        /// <param name="sender">センダ</param>
        private void ClickedOkButton(object sender)
        {
            using (new WaitCursor())
            {
                // Converts back with the unit read now, which matches the display only if the
                // setting has not changed.
                double GutterPixel = SizeUnitConvertUtil.ConvertToPixel(this.Gutter, this.SizeUnitType);
                ((PicDocCutSheetModel)this.MainModel.ModeModel).GutterChanged(GutterPixel, false);

                // Inside the using block, so the wait cursor stays until the layout has updated.
                WindowUtility.WaitForUpdateLayout();
            }
        }
    }
}
