/*
 * Supplies the guide-bar contents: a single line of guide text for each poster screen, and the
 * items of the zoom dropdown. Each item pairs an icon path with a label, and each zoom item also
 * carries a ScaleUnitTypes value.
 */
using EasyLayoutPrint.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EasyLayoutPrint.ViewModels.Defines {
    /// <summary>
    /// GuideBarで使用する各種定義
    /// </summary>
    public static class GuideBarDefine {

        /// <summary>
        /// These paths start with a slash, so they resolve from the application root.
        /// ViewScalingList below reads them, and static fields initialize in declaration order, so
        /// these must stay declared above it.
        /// </summary>
        public static readonly string ZoomLargeImagePath = "/Resources/ic_common_ZoomL.png";
        public static readonly string ZoomMediumImagePath = "/Resources/ic_common_ZoomM.png";
        public static readonly string ZoomSmallImagePath = "/Resources/ic_common_ZoomS.png";

        /// <summary>
        /// GuideBarのガイド文文字列リスト ガイド文は一つのみ
        /// </summary>
        public static readonly List<GuideBarItem> PosterGuide = new List<GuideBarItem>()
        {
            new GuideBarItem(string.Empty, Resources.STFGuidePrintPageSelect)
        };

        public static readonly List<GuideBarItem> PosterLayoutSelectGuide = new List<GuideBarItem>()
        {
            new GuideBarItem(string.Empty, Resources.STFGuideLayoutSelect)
        };

        /// <summary>
        /// GuideBarのScalingドロップダウンリスト
        /// </summary>
        public static readonly ObservableCollection<GuideBarItem> ViewScalingList = new ObservableCollection<GuideBarItem>(){
            new GuideBarItem(ZoomLargeImagePath, Resources.COBLarge, ScaleUnitTypes.Large),
            new GuideBarItem(ZoomMediumImagePath, Resources.COBMedium, ScaleUnitTypes.Medium),
            new GuideBarItem(ZoomSmallImagePath, Resources.COBSmall, ScaleUnitTypes.Small)
        };
    }
}
