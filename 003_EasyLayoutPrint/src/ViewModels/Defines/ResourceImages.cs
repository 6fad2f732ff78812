/*
 * Item texts that stand for images in the combo boxes.
 */
namespace EasyLayoutPrint.ViewModels.Defines
{
    public static class ResourceImages
    {
        /// <summary>区切り線の項目</summary>
        public static readonly string SPLIT = "SPLIT";
    }
}
