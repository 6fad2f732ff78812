/*
 * Event data that carries a list of file paths. The constructor copies the given paths into its
 * own list, and a null argument leaves the list empty.
 */
namespace Elp.Config.ELEFile
{
    using System;
    using System.Collections.Generic;

    /// <summary>ファイル追加イベントデータ</summary>
    internal class ELEFileAddEventArgs : EventArgs
    {
        /// <summary>ファイルパスリスト</summary>
        public List<string> AddFileList { get; } = new List<string>();

        /// <summary>コンストラクタ</summary>
        public ELEFileAddEventArgs(IList<string> addFileList)
        {
            if (addFileList != null) {
                this.AddFileList.AddRange(addFileList);
            }
        }
    }
}
