/*
 * A layout mode's page sequence: its current page, the view that shows each page view model,
 * and moving through the pages.
 */
using System;
using System.Collections.Generic;
using EasyLayoutPrint.ViewModels.Interfaces.PageType;

namespace EasyLayoutPrint.ViewModels.ModeType.Interfaces
{
    /// <summary>
    /// 編集モードのページ遷移インターフェース
    /// </summary>
    public interface IEditModeType
    {
        IPageType GetCurrentPageType();

        Dictionary<Type, Type> GetVMDictionary();

        void ChangeCurrentPage(StructureOrder order);
    }
}
