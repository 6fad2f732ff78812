/*
 * The zoom choices of the edit pages: fixed percentages (the value is the percentage), fit to
 * width, whole page, the mode's own rate, any typed value, and the default.
 */
namespace EasyLayoutPrint.ViewModels
{
    /// <summary>
    /// 表示倍率の種別
    /// </summary>
    public enum ViewScalingTypes
    {
        Ten = 10,
        TwentyFive = 25,
        Fifty = 50,
        SeventyFive = 75,
        OneHundred = 100,
        OnHundredFifty = 150,
        TwoHundred = 200,
        FourHundred = 400,
        FitWidth,
        Overall,
        ModeOriginalValue,
        AnyValue,
        DefaultValue,
    }
}
