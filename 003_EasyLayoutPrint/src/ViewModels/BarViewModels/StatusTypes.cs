/*
 * What the status bar shows: the page or step the user is on, or what is selected.
 */
namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    /// <summary>
    /// ステータスバーの表示種別
    /// </summary>
    public enum StatusTypes
    {
        Empty,
        TopPage,
        EditPage,
        PrintSettingPage,
        PicDocEditStep,
        PicDocPrintStep,
        FLEditStep,
        FLPrintStep,
        PosterEditStep,
        PosterPrintStep,
        ObjectSelected,
        MaskObjectSelected,
        SelectingMedia,
        SelectingPrinter,
    }
}
