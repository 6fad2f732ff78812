/*
 * Item-list control that exposes a collection of GuideBarItem and a page index as dependency
 * properties for binding. It adds no logic of its own beyond InitializeComponent. The default list
 * in the metadata is one instance shared by every GuideItemList that leaves the property unset,
 * and PageIndex defaults to -1.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using EasyLayoutPrint.ViewModels;

namespace EasyLayoutPrint.Views.Controls.Common
{
    public partial class GuideItemList : UserControl
    {
        /// <summary>
        /// ガイドアイテムリスト.
        /// </summary>
        public static readonly DependencyProperty GuideBarItemListProperty =
             DependencyProperty.Register(nameof(GuideBarItemList), typeof(IEnumerable<GuideBarItem>), typeof(GuideItemList),
                                         new PropertyMetadata(new List<GuideBarItem>()));

        /// <summary>
        /// ページインデックス.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register(nameof(PageIndex), typeof(int), typeof(GuideItemList),
                                        new PropertyMetadata(-1));

        /// <summary>
        /// ガイドアイテムリスト.
        /// </summary>
        public IEnumerable<GuideBarItem> GuideBarItemList
        {
            get => (IEnumerable<GuideBarItem>)GetValue(GuideBarItemListProperty);
            set => SetValue(GuideBarItemListProperty, value);
        }

        /// <summary>
        /// ページインデックス.
        /// </summary>
        public int PageIndex
        {
            get => (int)GetValue(PageIndexProperty);
            set => SetValue(PageIndexProperty, value);
        }

        /// <summary>
        /// constructor.
        /// </summary>
        public GuideItemList()
        {
            InitializeComponent();
        }
    }
}
