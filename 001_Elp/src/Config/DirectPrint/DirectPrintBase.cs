/*
 * Shared base for direct printers, each handling one document type. Subclasses open, print and
 * describe a document, and this base supplies the pieces they share. It finds the local print
 * queue whose driver matches the virtual printer driver name and builds dotted file and document
 * names that carry the application ID and print options. It also clones a print ticket with a
 * custom media size and raises progress events unless the main model reports the open as
 * cancelled.
 */
using Elp.Defines;
using System;
using System.IO;
using System.Printing;
using System.Xml;
using Norrotia.Config.DirectPrint;

namespace Elp.Config.DirectPrint
{
    public abstract class DirectPrintBase : IDirectPrint
    {
        /// <summary>1インチのセンチメートル</summary>
        protected const double CentemeterOfInch = 2.54;
        /// <summary>ミリメートルからマイクロメートルへの倍率</summary>
        protected const int THOUSAND = 1000;

        private string _virtualDriverFriendlyName;

        protected MainModel mainModel;
        protected string filePath;

        public abstract int Initialize();
        public abstract int ShutDown();
        public abstract int Open(string filePath);
        public abstract int Print();
        public abstract void Close();
        public abstract string GetDocumentName();
        public abstract string GetDocumentSize();
        public abstract int GetPageNum();
        public abstract int GetResolution();
        protected abstract string GetApplicationID();

        /// <summary>印刷進捗通知イベント</summary>
        public event EventHandler<PrintProgressEventArgs> PrintProgressEvent;

        protected string VirtualDriverFriendlyName
        {
            get
            {
                // The queue name is looked up once and cached. If no queue uses the virtual
                // driver, the field stays null and the next access scans the queues again.
                if (_virtualDriverFriendlyName == null)
                {
                    using (PrintServer printServer = new PrintServer())
                    using (PrintQueueCollection queues = printServer.GetPrintQueues())
                    {
                        foreach (PrintQueue queue in queues)
                        {
                            using (queue)
                            {
                                if (queue.QueueDriver.Name == PrintDefines.VIRTUAL_PRINTER_DRIVER_NAME)
                                {
                                    _virtualDriverFriendlyName = queue.Name;
                                    break;
                                }
                            }
                        }
                    }
                }
                return _virtualDriverFriendlyName;
            }
        }

        public DirectPrintBase(MainModel mainModel)
        {
            this.mainModel = mainModel;
        }

        protected string GetPrintFileNameOfDirectPrint(bool enableWhiteMarginCut = false
            , int rollWidth = 0
            , int scalingWidth = 0
            , int scalingHeignt = 0
            , bool printGridlines = false)
        {
            // A null application ID yields null instead of a name.
            string appID = GetApplicationID();
            int whiteMarginCutFlg = enableWhiteMarginCut ? 1 : 0;
            int printGridlinesFlg = printGridlines ? 1 : 0;
            if (appID == null)
            {
                return null;
            }
            else
            {
                // Fields are joined by dots in a fixed order. Margin cut on, roll 610, width 100,
                // height 200 and gridlines off give a name ending in .1.610.100.200.0 after the
                // application ID.
                return DirectoryDefine.PROGRAM_DATA_DIRECTORY + "\\" + appID
                    + "." + whiteMarginCutFlg + "." + rollWidth
                    + "." + scalingWidth + "." + scalingHeignt
                    + "." + printGridlinesFlg;
            }
        }

        protected string GetDocumentNameOfDirectPrint(
            bool enableWhiteMarginCut = false
            , int scalingWidth = 0
            , int scalingHeignt = 0
            , string documentName = ""
            )
        {
            string appID = GetApplicationID();
            if (appID == null)
            {
                return null;
            }
            else
            {
                // Dots in the document name become commas so the dot-separated fields stay
                // unambiguous. Width 100, height 200 and report.pdf give ELESET, the ID, 100, 200
                // and report,pdf joined by dots.
                return "ELESET"
                    + "." + appID
                    + "." + scalingWidth
                    + "." + scalingHeignt
                    + "." + documentName.Replace(".", ",");
            }
        }

        protected PrintQueue GetVirtualDriverQueue()
        {
            PrintServer printServer = new PrintServer();
            // Relies on VirtualDriverFriendlyName having found a matching queue.
            return printServer.GetPrintQueue(VirtualDriverFriendlyName);
        }

        protected PrintTicket CreatePrintTicketForCustomMediaSize(PrintTicket basePT, int width, int height)
        {
            XmlDocument ptXML = new XmlDocument();
            ptXML.Load(basePT.GetXmlStream());
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(ptXML.NameTable);
            // The XPath queries and the InnerXml fragments below use the psf, xsi and xsd
            // prefixes, so the ticket must declare them and its root must carry the psf prefix.
            // The psk names inside attribute values are compared as plain text.
            nsmgr.AddNamespace(ptXML.DocumentElement.Prefix, ptXML.DocumentElement.NamespaceURI);
            // The base ticket must already contain the PageMediaSize feature and both size
            // parameters. A missing node leaves a null, and the InnerXml assignment below then
            // throws.
            XmlNode PageMediaSizeFeature = ptXML.SelectSingleNode("//psf:Feature[@name=\"psk:PageMediaSize\"]", nsmgr);
            XmlNode PageMediaWidthValue = ptXML.SelectSingleNode("//psf:ParameterInit[@name=\"psk:PageMediaSizeMediaSizeWidth\"]", nsmgr);
            XmlNode PageMediaHeightValue = ptXML.SelectSingleNode("//psf:ParameterInit[@name=\"psk:PageMediaSizeMediaSizeHeight\"]", nsmgr);

            // カスタムMediaSize設定をオプション"CustomMediaSize"として追加
            PageMediaSizeFeature.InnerXml = "<psf:Option name=\"psk:CustomMediaSize\"><psf:ScoredProperty name=\"psk:MediaSizeWidth\"><psf:ParameterRef name=\"psk:PageMediaSizeMediaSizeWidth\"/></psf:ScoredProperty><psf:ScoredProperty name=\"psk:MediaSizeHeight\"><psf:ParameterRef name=\"psk:PageMediaSizeMediaSizeHeight\"/></psf:ScoredProperty></psf:Option>";

            // カスタムMediaSizeのパラメータ設定
            PageMediaWidthValue.InnerXml = string.Format("<psf:Value xsi:type=\"xsd:integer\">{0}</psf:Value>", width);
            // Width and height are written as Print Schema integers, which that schema counts in
            // microns; for example, 210000 by 297000 is an A4 sheet.
            PageMediaHeightValue.InnerXml = string.Format("<psf:Value xsi:type=\"xsd:integer\">{0}</psf:Value>", height);

            // 編集した印刷設定を復元してPrintTicket化する
            PrintTicket createdPT = null;
            using (MemoryStream ms = new MemoryStream())
            {
                ptXML.Save(ms);
                // Save leaves the stream position at the end, and PrintTicket reads from the
                // current position, so the stream is rewound first.
                ms.Position = 0;
                createdPT = new PrintTicket(ms);
            }
            return createdPT;
        }

        protected string GetFileName()
        {
            if (filePath != null)
            {
                return Path.GetFileName(filePath);
            }
            return null;
        }

        /// <summary>
        /// 印刷進捗情報を通知する
        /// </summary>
        /// <param name="processedPageNum">処理済み印刷ページ数</param>
        /// <param name="totalPageNum">印刷ページ総数</param>
        protected void NotifyPrintProgress(int processedPageNum = 0, int totalPageNum = 0)
        {
            // Progress is suppressed while the main model reports the file open as cancelled and
            // when no handler is attached. The event carries the bare file name, which is null
            // while filePath is unset.
            if (!mainModel.IsOpenFileCancel)
            {
                if (this.PrintProgressEvent != null)
                {
                    PrintProgressEvent(this, new PrintProgressEventArgs(GetFileName(), processedPageNum, totalPageNum));
                }
            }
        }
    }
}
