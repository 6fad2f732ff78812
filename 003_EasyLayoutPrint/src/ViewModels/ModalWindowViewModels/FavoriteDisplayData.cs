/*
 * Holds one row of the favourite detail display: a label, its value, the visibility that decides
 * whether the row is kept, and the shared-size group name that places it in a column.
 */
using System.Windows;

namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels
{
    public class FavoriteDisplayData
    {
        /// <summary>
        /// 表示項目名
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 表示項目値
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// グループ化名称
        /// </summary>
        public string SharedSizeGroupName { get; set; }

        /// <summary>
        /// コンテントの可視性
        /// </summary>
        public Visibility Visibility { get; set; }
    }
}
