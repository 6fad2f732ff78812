/*
 * What MainModel.PollingDropFile drives for each dropped file: Initialize, Open, Print with
 * progress events, the document's name, size and resolution, then Close and ShutDown.
 * DirectPrintBase implements it for every reader that DirectPrintFactory creates.
 */
using System;
using Norrotia.Config.DirectPrint;

namespace Elp.Config.DirectPrint
{
    /// <summary>
    /// 直接印刷インターフェース
    /// </summary>
    public interface IDirectPrint
    {
        /// <summary>印刷進捗通知イベント</summary>
        event EventHandler<PrintProgressEventArgs> PrintProgressEvent;

        int Initialize();
        int ShutDown();
        int Open(string filePath);
        int Print();
        void Close();
        string GetDocumentName();
        string GetDocumentSize();
        int GetResolution();
    }
}
