/*
 * The three guide icon sizes of ScaleUnitDefines.
 */
namespace EasyLayoutPrint.ViewModels.Defines
{
    /// <summary>
    /// 表示サイズ(大・中・小)
    /// </summary>
    public enum ScaleUnitTypes
    {
        Large,
        Medium,
        Small,
    }
}
