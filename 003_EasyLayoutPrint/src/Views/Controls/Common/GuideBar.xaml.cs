/*
 * Guide bar control that exposes a guide item list, a page index, a unit combo-box source and a
 * two-way selected element for binding. Its image button steps SelectedElement through the units
 * in ComboBoxSource in order, wrapping from the last entry to the first. It takes the current
 * position from ComboBoxSelectIndex, a plain property that the click handler only reads.
 */
using EasyLayoutPrint.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// GuideBar.xaml の相互作用ロジック
    /// </summary>
    public partial class GuideBar : UserControl
    {
        /// <summary>
        /// ガイドアイテムリスト.
        /// </summary>
        public static readonly DependencyProperty GuideBarItemListProperty =
             DependencyProperty.Register("GuideBarItemList", typeof(IEnumerable<GuideBarItem>), typeof(GuideBar),
                                         new PropertyMetadata(new List<GuideBarItem>()));

        /// <summary>
        /// ページインデックス.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(GuideBar),
                                        new PropertyMetadata(-1));

        /// <summary>
        /// ComboBoxItemのソース.
        /// </summary>
        public static readonly DependencyProperty ComboBoxSourceProperty =
            DependencyProperty.Register("ComboBoxSource", typeof(ObservableCollection<GuideBarItem>), typeof(GuideBar),
                                        new PropertyMetadata(null));

        /// <summary>
        /// 選択要素のプロパティ.
        /// </summary>
        public static readonly DependencyProperty SelectedElementProperty =
             DependencyProperty.Register("SelectedElement", typeof(object), typeof(GuideBar),
                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        /// <summary>
        /// ガイドアイテムリスト.
        /// </summary>
        public IEnumerable<GuideBarItem> GuideBarItemList
        {
            get => (IEnumerable<GuideBarItem>)GetValue(GuideBarItemListProperty);
            set => SetValue(GuideBarItemListProperty, value);
        }

        public int PageIndex
        {
            get => (int)GetValue(PageIndexProperty);
            set => SetValue(PageIndexProperty, value);
        }

        /// <summary>
        /// ComboBoxのItemのソース.
        /// </summary>
        public ObservableCollection<GuideBarItem> ComboBoxSource
        {
            get => (ObservableCollection<GuideBarItem>)GetValue(ComboBoxSourceProperty);
            set => SetValue(ComboBoxSourceProperty, value);
        }

        /// <summary>
        /// 選択要素.
        /// </summary>
        public object SelectedElement
        {
            get => GetValue(SelectedElementProperty);
            set => SetValue(SelectedElementProperty, value);
        }
        
        /// <summary>
        /// ComboBoxの選択Indexを一時保存.
        /// </summary>
        public int ComboBoxSelectIndex { get; set; }

        /// <summary>
        /// constructor.
        /// </summary>
        public GuideBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SizeUnitイメージボタンクリック.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSizeUnitImageButtonClicked(object sender, RoutedEventArgs e)
        {
            // A negative index means nothing is selected, so the click does nothing.
            if (ComboBoxSelectIndex < 0) return;

            // Wraps around: with three sources, index 2 selects ComboBoxSource[0].ScaleUnit and
            // index 0 selects [1].
            if (ComboBoxSelectIndex == ComboBoxSource.Count - 1)
                SelectedElement = ComboBoxSource[0].ScaleUnit;
            else
                SelectedElement = ComboBoxSource[ComboBoxSelectIndex + 1].ScaleUnit;
        }
    }
}
