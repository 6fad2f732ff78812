/*
 * Wraps the list of print-history entries in an observable, bindable collection and saves or
 * restores the whole list as one RestoreInfo value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Elp.Common;

namespace Elp.Config {
    public class PrintHistoryInfo : BindableBase, IRestorable {

        /// <summary>
        /// This field stays null after the parameterless constructor until a collection is
        /// assigned.
        /// </summary>
        private ObservableCollection<PrintHistory> printHistoryCollection;

        /// <summary>
        /// 프린트 이력를 가져오거나 설정합니다
        /// </summary>
        public ObservableCollection<PrintHistory> PrintHistoryCollection {
            get { return this.printHistoryCollection; }
            set { this.printHistoryCollection = value; this.NotifyPropertyChanged ("PrintHistoryCollection"); }
        }

        /// <summary>
        /// PrintHistoryInfo의 새로운 인스턴스를 생성한다
        /// </summary>
        public PrintHistoryInfo () {
        }

        /// <summary>
        /// PrintHistoryInfo의 새로운 인스턴스를 생성한다
        /// </summary>
        public PrintHistoryInfo (ObservableCollection<PrintHistory> collection) {
            this.PrintHistoryCollection = collection;
        }

        /// <summary>
        /// PrintHistoryInfo의 새로운 인스턴스를 생성한다
        /// </summary>
        public PrintHistoryInfo (RestoreInfo info) : this () {
            // The stored value is read as a sequence of restorable items. OfType keeps only
            // PrintHistory entries, so items of other types are dropped, and the result is copied
            // into a new ObservableCollection.
            this.PrintHistoryCollection = new ObservableCollection<PrintHistory> (info.GetValue<IEnumerable<IRestorable>> ("PrintHistoryCollection").OfType<PrintHistory> ());
        }

        /// <summary>
        /// RestoreInfo 개체를 반환한다.
        /// </summary>
        /// <returns></returns>
        public RestoreInfo GetRestoreInfo () {
            RestoreInfo info = new RestoreInfo ("PrintHistoryInfo");
            // The whole collection is added under one key, the same key the restoring constructor
            // reads.
            info.AddValue ("PrintHistoryCollection", this.PrintHistoryCollection);

            return info;
        }
    }
}
