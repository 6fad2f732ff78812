/*
 * Carries the state shown in the status bar: selection size, selection count, media, printer and a
 * borderless flag. NeedUpdate is derived from StatusType each time the status type is set. The
 * other properties are plain values that never change NeedUpdate.
 */
using System.IO.MemoryMappedFiles;

namespace EasyLayoutPrint.ViewModels.BarViewModels
{
    public class StatusBarArgs
    {
        private StatusTypes statusType;

        public StatusBarArgs(StatusTypes statusType)
        {
            // The constructor goes through the property setter, so NeedUpdate is already set when
            // construction finishes.
            this.StatusType = statusType;
        }

        /// <summary>
        /// ステータスバーの表示情報
        /// </summary>
        public StatusTypes StatusType
        {
            get
            {
                return statusType;
            }

            set
            {
                statusType = value;
                // NeedUpdate is recomputed on every assignment, even when the same status type is
                // assigned again.
                SetNeedUpdate();
            }
        }

        /// <summary>
        /// 選択している要素のピクセル単位での幅
        /// </summary>
        public double PixelWidth { get; set; }

        /// <summary>
        /// 選択している要素のピクセル単位での高さ
        /// </summary>
        public double PixelHeight { get; set; }

        /// <summary>
        /// 選択している要素数
        /// </summary>
        public int SelectedDocument { get; set; }

        /// <summary>
        /// 印刷に使用する用紙サイズ
        /// </summary>
        public string MediaSizeName { get; set; }

        /// <summary>
        /// 使用するプリンタ名
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// ステータスバーの情報が、更新する必要があるかどうか
        /// </summary>
        public bool NeedUpdate { get; private set; }

        /// <summary>
        /// 用紙サイズが縁なし印刷可能かどうか
        /// </summary>
        public bool IsBorderless { get; set; }

        /// <summary>
        /// 更新必要かを設定する
        /// </summary>
        private void SetNeedUpdate()
        {
            // Six status types mark the bar for refresh: edit page, object selected, mask object
            // selected, selecting printer, selecting media and print-setting page.
            switch (StatusType)
            {
                case StatusTypes.EditPage:
                case StatusTypes.ObjectSelected:
                case StatusTypes.MaskObjectSelected:
                case StatusTypes.SelectingPrinter:
                case StatusTypes.SelectingMedia:
                case StatusTypes.PrintSettingPage:
                    NeedUpdate = true;
                    break;

                default:
                    // Every other status type clears the flag, so a refresh requested earlier is
                    // dropped when the type changes.
                    NeedUpdate = false;
                    break;
            }
        }
    }
}
