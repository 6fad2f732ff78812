/*
 * Kinds of item that an edit page selects; AddSelectedListBoxItem picks the typed selection
 * collection by this value.
 */
namespace EasyLayoutPrint.Views.Controls.EditPage
{
    /// <summary>
    /// 選択アイテムの種類
    /// </summary>
    public enum SelectedItemTypes
    {
        /// <summary>
        /// 画像
        /// </summary>
        ImageInfo,

        /// <summary>
        /// 論理ページ
        /// </summary>
        LogicalPage,

        /// <summary>
        /// 物理ページ
        /// </summary>
        PhyscialPage,
    }
}
