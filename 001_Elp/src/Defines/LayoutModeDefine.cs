using System.Collections.Generic;
namespace Elp.Defines
{
    //レイアウトメニュー選択内容
    public static class LayoutModeDefine
    {
        /// <summary>
        /// レイアウトモード名称
        /// </summary>
        public static readonly Dictionary<LayoutModeTypes, string> LAYOUT_MODE_NAME_DIC = new Dictionary<LayoutModeTypes, string>
        {
            { LayoutModeTypes.FreeLayoutCutPaper, "カット紙" },
            { LayoutModeTypes.FreeLayoutRollPaper, "ロール紙" },
        };
    }
}
