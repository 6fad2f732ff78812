/*
 * Holds the usage-analysis consent state and its version as strings, raising a change notification
 * on each assignment. Both start as "0" until LoadAPConfig in ConfigManagement overwrites them,
 * which it does on every path.
 */
using System;
using System.Xml.Serialization;

using Elp.Common;

namespace Elp.Config
{
    /// <summary>
    /// ConfigManagement reads and writes this type as XML through XmlFileReader and XmlFileWriter.
    /// </summary>
    public class AgreementInfo : BindableBase
    {
        private string apAgreement = "0";
        private string apAgreementVer = "0";

        public AgreementInfo() : base()
        {
        }

        /// <summary>
        /// Agreementの状態を取得または設定します。
        /// </summary>
        public String APAgreement
        {
            get { return this.apAgreement; }
            set
            {
                // Notifies even when the assigned value equals the current one.
                this.apAgreement = value;
                this.NotifyPropertyChanged("APAgreement");
            }
        }

        /// <summary>
        /// Agreementのバージョンを取得または設定します。
        /// </summary>
        public String APAgreementVer
        {
            get { return this.apAgreementVer; }
            set
            {
                this.apAgreementVer = value;
                this.NotifyPropertyChanged("APAgreementVer");
            }
        }

    }
}
