/*
 * Works out the zoom rates that fit the edit page's sheets into the viewer.
 */
namespace EasyLayoutPrint.ViewModels.PageViewModels.ModeEditPageViewModels.CutSheet.Calculators
{
    interface IScalingRateCalculator
    {
        double CalcOverallScalingRate();

        double CalcOverallHeightScalingRate();

        double CalcOverallWidthScalingRate();

        double CalcWidthScalingRate(int column, bool isDuplex);
    }
}
