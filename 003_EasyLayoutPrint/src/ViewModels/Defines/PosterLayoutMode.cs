/*
 * How the poster's segments are joined: with a glue margin, or with a gap between them.
 */
namespace EasyLayoutPrint.ViewModels.Defines
{
    /// <summary>
    /// ポスターのレイアウト選択モード
    /// </summary>
    public enum PosterLayoutMode
    {
        /// <summary>のりしろ</summary>
        GlueWidth,
        /// <summary>間隔</summary>
        GapQuantity,
    }
}
