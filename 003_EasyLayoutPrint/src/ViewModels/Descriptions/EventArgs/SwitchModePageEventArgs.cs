/*
 * Event data for moving to another page. It carries the callback that performs the switch and a
 * favorite-settings object.
 */
using System;

namespace EasyLayoutPrint.ViewModels.Descriptions.EventArgs {
    /// <summary>
    /// default printer/favoriteの値を格納するイベントアーギュメンツクラス
    /// </summary>
    public class SwitchModePageEventArgs : System.EventArgs {
        /// <summary>
        /// The callback cannot change after construction. FavoriteInfo has a public setter, so one
        /// handler can replace it before another handler reads it.
        /// </summary>
        public SwitchModePageEventArgs(SwitchModePageCallback switchModePageCallback, Elp.Config.FavoriteInfo favoriteInfo) {
            SwitchModePage = switchModePageCallback;
            FavoriteInfo = favoriteInfo;
        }

        /// <summary>
        /// 次ページ遷移Callback
        /// </summary>
        public SwitchModePageCallback SwitchModePage { get; private set; }

        /// <summary>
        /// Elp.Config.FavoriteInfoのインスタンス
        /// </summary>
        public Elp.Config.FavoriteInfo FavoriteInfo { get; set; }
    }
}
