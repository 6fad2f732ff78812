/*
 * Holds the time of the last update notification as a string, empty until set. Unlike the other
 * bindable settings, its setter raises no change notification, so bound views are not refreshed
 * when it changes.
 */
using Elp.Common;

namespace Elp.Config
{
    public class UpdateNotifInfo : BindableBase
    {
        private string lastNotifDate;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public UpdateNotifInfo()
            : base()
        {
            this.lastNotifDate = string.Empty;
        }

        /// <summary>
        /// 最終アップデートに取得日付を取得または設定します。
        /// </summary>
        /// <value>[yyyy-MM-ddThh:mm:ssZ]</value>
        public string LastNotifDate
        {
            get
            {
                return this.lastNotifDate;
            }

            set
            {
                this.lastNotifDate = value;
            }
        }
    }
}
