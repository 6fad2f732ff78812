/*
 * Records one print job: its time, the printed file list, the printer model and the printer
 * display name. It is saved to and rebuilt from a RestoreInfo key-value container.
 */
using System;

namespace Elp.Config {
    /// <summary>
    /// 프린트 이력 정보
    /// </summary>
    public class PrintHistory : IRestorable {

        /// <summary>
        /// 프린트 시간을 가져오거나 설정합니다
        /// </summary>
        public DateTime PrintDate { get; set; }

        /// <summary>
        /// 인쇄 파일 목록을 가져오거나 설정합니다
        /// </summary>
        public string FileNames { get; set; }

        /// <summary>
        /// 프린터 모델 명칭를 가져오거나 설정합니다
        /// </summary>
        public string PrinterModelName { get; set; }

        /// <summary>
        /// 프린터 Display 이름을 가져오거나 설정합니다
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// PrintHistory의 새로운 인스턴스를 생성한다
        /// </summary>
        public PrintHistory () {
        }

        /// <summary>
        /// PrintHistory의 새로운 인스턴스를 생성한다
        /// </summary>
        public PrintHistory (RestoreInfo info) {
            // Rebuilds an entry from stored values. The keys must match those written by
            // GetRestoreInfo, and the read order does not matter because each value is looked up
            // by key.
            this.FileNames = info.GetValue<String> ("FileNames");
            this.PrintDate = info.GetValue<DateTime> ("PrintDate");
            this.PrinterModelName = info.GetValue<String> ("PrinterModelName");
            this.PrinterName = info.GetValue<String> ("PrinterName");
        }

        /// <summary>
        /// RestoreInfo 개체를 반환한다.
        /// </summary>
        /// <returns></returns>
        public RestoreInfo GetRestoreInfo () {
            // The container is labelled with the type name and holds the four properties under
            // keys equal to their names.
            RestoreInfo info = new RestoreInfo ("PrintHistory");
            info.AddValue ("FileNames", this.FileNames);
            info.AddValue ("PrintDate", this.PrintDate);
            info.AddValue ("PrinterModelName", this.PrinterModelName);
            info.AddValue ("PrinterName", this.PrinterName);

            return info;
        }
    }
}
