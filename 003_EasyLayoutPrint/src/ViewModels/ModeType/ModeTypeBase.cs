/*
 * Holds the current page and the table from view model types to view types that the mode types
 * share; both stay null until a derived constructor sets them. ChangeCurrentPage moves along the
 * links between page types for Next and Prev.
 */
using System;
using System.Collections.Generic;
using Elp.Defines;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;
using EasyLayoutPrint.ViewModels.ModeType.Interfaces;
using EasyLayoutPrint.ViewModels.PageType;

namespace EasyLayoutPrint.ViewModels.ModeType
{
    /// <summary>モードタイプの基底クラス</summary>
    public abstract class ModeTypeBase : IEditModeType
    {
        /// <summary>現在表示中のページ情報取得</summary>
        /// <value>現在表示中のページ情報</value>
        public IPageType CurretPage { get; protected set; } = null;

        /// <summary>モードごとのVMとCtrlの対応表取得</summary>
        /// <value>VMとCtrlの対応表</value>
        public Dictionary<Type, Type> VMDictionary { get; protected set; } = null;

        /// <summary>現在表示中のページ情報を取得</summary>
        /// <returns>現在表示中のページ情報</returns>
        public IPageType GetCurrentPageType()
        {
            return this.CurretPage;
        }

        /// <summary>モードごとのVMとCtrlの対応表を取得</summary>
        /// <returns>VMとCtrlの対応表</returns>
        public Dictionary<Type, Type> GetVMDictionary()
        {
            return this.VMDictionary;
        }

        /// <summary>遷移するページ情報を変更</summary>
        /// <param name="order">遷移先</param>
        public void ChangeCurrentPage(StructureOrder order)
        {
            // Next and Prev replace the current page with whatever the current page's link
            // returns; any order other than these and Reset changes nothing.
            if (order == StructureOrder.Next)
            {
                this.CurretPage = this.CurretPage.GetNextPage();
            }
            else if (order == StructureOrder.Prev)
            {
                this.CurretPage = this.CurretPage.GetPrevPage();
            }
            else if (order == StructureOrder.Reset)
            {
                // Reset does not return to the linked top page; it creates a new TopPageType with
                // no view models and no neighbour links set here.
                this.CurretPage = new TopPageType(null, null);
            }
            else
            {
                // 何もしない
            }
        }
    }
}
