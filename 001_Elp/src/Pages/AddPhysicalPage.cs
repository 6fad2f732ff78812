/*
 * Physical page type that adds no members and only calls the base PhysicalPage constructor.
 */
using Elp.Common;
using Elp.Config;

namespace Elp.Pages
{
    /// <summary>
    /// 物理ページ追加のクラスです。
    /// </summary>
    public class AddPhysicalPage : PhysicalPage
    {
        public AddPhysicalPage() : base() { }
    }
}
