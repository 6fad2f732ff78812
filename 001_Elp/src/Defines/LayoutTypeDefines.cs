/*
 * Kinds used by free layout: arrange order, guide element and layout (paper) mode.
 */
namespace Elp.Defines
{
    /// <summary>
    /// 整列順
    /// </summary>
    public enum ArrangeOrderTypes
    {
        OrderZ,
        OrderInverseZ,
    }

    /// <summary>
    /// ガイド要素の種類
    /// </summary>
    public enum GuideElementTypes
    {
        Text,
        Line,
    }

    /// <summary>
    /// レイアウトモード（用紙）
    /// </summary>
    public enum LayoutModeTypes
    {
        FreeLayoutCutPaper,
        FreeLayoutRollPaper,
    }
}
