/*
 * Plain data entry for a guide bar that pairs an image path and a label with an optional scale
 * unit.
 */
namespace EasyLayoutPrint.ViewModels
{
    /// <summary>
    /// ガイドバーアイテム
    /// </summary>
    public class GuideBarItem
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="imagePath">画像パス</param>
        /// <param name="label">ラベル</param>
        public GuideBarItem(string imagePath, string label)
        {
            // This constructor leaves ScaleUnit at its type's default value.
            this.ImagePath = imagePath;
            this.Label = label;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="imagePath">画像パス</param>
        /// <param name="label">ラベル</param>
        /// <param name="scaleUnit">拡大率単位</param>
        public GuideBarItem(string imagePath, string label, Defines.ScaleUnitTypes scaleUnit)
        {
            // Setters are public but raise no change notification, so a bound view will not show
            // edits made after binding.
            this.ImagePath = imagePath;
            this.Label = label;
            this.ScaleUnit = scaleUnit;
        }

        /// <summary>
        /// 画像パス
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// ラベル
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 拡大率単位
        /// </summary>
        public Defines.ScaleUnitTypes ScaleUnit { get; set; }
    }
}
