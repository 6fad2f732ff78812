/*
 * Contract for downloading a URL into a directory, with a usage-statistics handler.
 */
using Elp.AP;

namespace Elp.DL
{
    /// <summary>
    /// ダウンロード処理のインターフェース
    /// </summary>
    public interface IDownloadLibrary
    {
        AppAnalyzeHandler AppAnalyzeHandler { get; }

        bool DownloadFile(string url, string saveDirPath, out string saveFileName, ref bool needProxyInfo, bool canGA);
    }
}
