/*
 * Position and size of something the user drags or moves: a page element or a physical page.
 */
using System.Windows;

namespace Elp.Pages.Interfaces
{
    public interface IOperationInfo
    {
        /// <summary>
        /// 左端（X座標）
        /// </summary>
        double Left { get; set; }

        /// <summary>
        /// 上端（Y座標）
        /// </summary>
        double Top { get; set; }

        /// <summary>
        /// 元の幅
        /// </summary>
        double OrgWidth { get; set; }

        /// <summary>
        /// 元の高さ
        /// </summary>
        double OrgHeight { get; set; }

        /// <summary>
        /// 配置座標
        /// </summary>
        Point[] Points { get; set; }
    }
}
