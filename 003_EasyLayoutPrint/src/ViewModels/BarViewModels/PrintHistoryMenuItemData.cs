using Elp.Common;
using System.Collections.ObjectModel;

namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    /// <summary>
    /// 印刷履歴に表示する内容
    /// </summary>
    public class PrintHistoryMenuItemData : ViewModelBase
    {
        /// <summary>
        /// メニュー名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// プリンター名
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// サムネイル画像
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// リストの印刷日時(親階層が、持つ印刷日時子階層の一番印刷日時が新しいもののの印刷日時)
        /// </summary>
        public System.DateTime PrintDate { get; set; }

        /// <summary>
        /// プリンター名かどうか
        /// </summary>
        public bool IsPrinter { get; set; }

        /// <summary>
        /// 履歴名かどうか
        /// </summary>
        public bool IsHistoryName { get; set; }

        /// <summary>
        /// サブメニュー
        /// </summary>
        public ObservableCollection<PrintHistoryMenuItemData> Children { get; set; } =
            new ObservableCollection<PrintHistoryMenuItemData>();
    }
}
