/*
 * Sizes (device-independent pixels at 100 %) of the edit and print page layout: margins around
 * the pages, gaps between sheets, the page index label, the delete button, scroll bars and the
 * poster segment borders.
 */
using System.Windows;

namespace EasyLayoutPrint.Views.Defines
{
    public static class PageLayoutDefine
    {
        /// <summary>編集ページの余白</summary>
        public static readonly Thickness EDIT_PAGE_MARGIN = new Thickness(20);

        /// <summary>編集ページの余白(1辺)</summary>
        public static readonly double EDIT_PAGE_MARGIN_UNIT = 20;

        /// <summary>印刷設定ページの余白</summary>
        public static readonly Thickness PRINT_PAGE_MARGIN = new Thickness(20);

        /// <summary>スクロール可能領域の余白</summary>
        public static readonly double SCROLLABLE_AREA_MAGIN = 20;

        /// <summary>スクロールコンテンツの補正値</summary>
        public static readonly double FIX_CONTENT_SIZE_VALUE = 1;

        /// <summary>スクロールバーの幅</summary>
        public static readonly double SCROLL_BAR_SIZE = 17;

        /// <summary>非表示のスクロールバーの幅</summary>
        public static readonly double INVISIBLE_SCROLL_BAR_SIZE = 0;

        /// <summary>物理ページ間の間隔(横)</summary>
        public static readonly double PHYSICAL_PAGE_GAPQUANTITY = 20;

        /// <summary>物理ページ間の間隔(縦)</summary>
        public static readonly double PHYSICAL_PAGE_GAPQUANTITY_BOTTOM = 20;

        /// <summary>両面の物理ページ組の間隔</summary>
        public static readonly double PHYSICAL_PAGE_GAPQUANTITY_DUPLEX = 20;

        /// <summary>両面の表と裏の間隔</summary>
        public static readonly double PHYSICAL_PAGE_GAPQUANTITY_DUPLEX_BACK = 4;

        /// <summary>ページ番号ラベルの高さ</summary>
        public static readonly double PHYSICAL_PAGE_INDEX_LABEL_HEIGHT = 20;

        /// <summary>物理ページ削除ボタンの余白(右上)</summary>
        public static readonly Thickness PHYSICAL_PAGE_DELETE_BUTTON_MARGIN = new Thickness(0, 8, 8, 0);

        /// <summary>物理ページ削除ボタンのサイズ</summary>
        public static readonly double PHYSICAL_PAGE_DELETE_BUTTON_SIZE = 24;

        /// <summary>ポスター分割ページの枠線</summary>
        public static readonly Thickness POSTER_BORDER_LINE_THICKNESS = new Thickness(1);

        /// <summary>ポスター分割ページ(間隔あり)の枠線</summary>
        public static readonly Thickness POSTER_SEPERATED_BORDER_LINE_THICKNESS = new Thickness(1);
    }
}
