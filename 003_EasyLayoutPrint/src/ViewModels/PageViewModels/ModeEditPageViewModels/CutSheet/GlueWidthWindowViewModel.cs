/*
 * Lets the user edit the glue width, or the gap between sheets when the mode model uses a gap
 * quantity, in the chosen display unit, and writes the result back in pixels. The constructor
 * reads the stored pixel value and converts it to the view unit. The OK command converts it back
 * and hands it to the poster cut-sheet mode model. Both directions check the same UseGapQuantity
 * flag, so the value always returns to the field it was read from, and the two branches must be
 * changed together.
 */
using EasyLayoutPrint.Utils;
using Elp;
using Elp.OperationModels.CutSheet;
using Elp.Util;
using System.Linq;
using System.Windows.Input;

namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet
{
    /// <summary>
    /// 糊代設定のビューモデルクラスです。
    /// </summary>
    public class GlueWidthWindowViewModel : ViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// メインモデルオブジェクトを取得します。
        /// </summary>
        protected MainModel MainModel { get; private set; }

        /// <summary>
        /// 更新実行コマンドを取得します。
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// 糊代のサイズを取得、設定します
        /// </summary>
        public double GlueWidth { get; set; }

        /// <summary>
        /// 糊代の有効範囲の表示文字列を取得、設定します。
        /// </summary>
        public string GlueSize { get; set; }

        /// <summary>
        /// 糊代の有効範囲を取得します。
        /// </summary>
        public EffectiveRange<double> GlueWidthRange { get; private set; }

        /// <summary>
        /// サイズ単位を取得します。
        /// </summary>
        public SizeUnitTypes SizeUnitType { get { return MainModel.ConfigManagement.OptionInfo.ViewSizeUnit; } }

        /// <summary>
        /// サイズ単位の文字列を取得します。
        /// </summary>
        public string SizeUnitTypeStr { get { return ViewModels.Defines.SizeUnitDefines.SIZE_UNIT_DIC[SizeUnitType]; } }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">モデルクラスオブジェクト</param>
        /// <param name="glueWidthRange">糊代有効範囲</param>
        public GlueWidthWindowViewModel(MainModel model, EffectiveRange<double> glueWidthRange)
        {
            // The model must be set before anything else, because SizeUnitType below reads it
            // through MainModel.
            this.MainModel = model;
            this.OkCommand = new DelegateCommand(this.ClickedOkButton);
            //単位を変換して糊代を設定する
            if (MainModel.ModeModel.UseGapQuantity)
            {
                // In gap mode the dialog shows the gap quantity instead of the glue width.
                // ClickedOkButton checks the same flag, so the edited value is written back to the
                // gap.
                this.GlueWidth = SizeUnitConvertUtil.ConvertFromPixel(
                    MainModel.PrintSettingInfo.ELPInfo.PixelGapQuantity, this.SizeUnitType);
            }
            else
            {
                this.GlueWidth = SizeUnitConvertUtil.ConvertFromPixel(
                    MainModel.PrintSettingInfo.ELPInfo.PixelGlueWidth, this.SizeUnitType);
            }
            // The range is only kept for display and binding. Nothing in this class clamps
            // GlueWidth to it.
            this.GlueWidthRange = glueWidthRange;

            // The range limits are formatted as given, without unit conversion, so the caller must
            // pass them in the display unit. For example, in millimetres a range of 5 to 20 shows
            // "(5.00-20.00)"; in any other unit it shows "(5.0-20.0)".
            if (this.SizeUnitType == SizeUnitTypes.Millimeter) this.GlueSize = string.Format("({0:0.00}-{1:0.00})", glueWidthRange.Min, glueWidthRange.Max);
            else this.GlueSize = string.Format("({0:0.0}-{1:0.0})", glueWidthRange.Min, glueWidthRange.Max);
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Okボタンを押下したときの処理です。
        /// </summary>
        /// <param name="sender">押下オブジェクト</param>
        private void ClickedOkButton(object sender)
        {
            // The wait cursor stays up until the model update and the layout wait below have
            // finished, and is restored when the using block ends.
            using (new WaitCursor())
            {
                //糊代を設定する
                if (this.MainModel.ModeModel.UseGapQuantity)
                {
                    // If the mode model is not a PosterCutSheetModel, the null-conditional call
                    // does nothing and the edited value is dropped.
                    var pixel = SizeUnitConvertUtil.ConvertToPixel(this.GlueWidth, this.SizeUnitType);
                    (this.MainModel.ModeModel as PosterCutSheetModel)?.GapQuanityChanged(pixel, false);
                }
                else
                {
                    var pixel = SizeUnitConvertUtil.ConvertToPixel(this.GlueWidth, this.SizeUnitType);
                    (this.MainModel.ModeModel as PosterCutSheetModel)?.GlueWidthChanged(pixel, false);
                }
                // Blocks until WPF has applied the layout that the model change caused, so the
                // cursor is not restored while the view is still redrawing.
                WindowUtility.WaitForUpdateLayout();
            }
        }

        #endregion
    }
}
