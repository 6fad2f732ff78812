using System;

namespace Elp.Util
{
    /// <summary>
    /// ImageInfoの現在読み込み中のファイル名や進捗状況を格納したイベント引数
    /// </summary>
    public class OpenFileProgressArgs : System.EventArgs
    {
        /// <summary>
        /// ファイル名を取得する
        /// </summary>
        public string FileName { get; }
        /// <summary>
        /// 読み込んだページ数を取得する
        /// </summary>
        public int ReadPageNum { get; }
        /// <summary>
        /// 総ページ数を取得する
        /// </summary>
        public int TotalPageNum { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="readPageNum">読み込んだページ数</param>
        /// <param name="totalPageNum">総ページ数</param>
        public OpenFileProgressArgs(string fileName, int readPageNum, int totalPageNum)
        {
            FileName = fileName;
            ReadPageNum = readPageNum;
            TotalPageNum = totalPageNum;
        }
    }
}
