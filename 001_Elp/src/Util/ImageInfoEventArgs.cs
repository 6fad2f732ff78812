using Elp.Pages;
using System;

namespace Elp.Util
{
    /// <summary>
    /// ImageInfoのコレクションにイベントが発生したイベントに使われるイベント引数
    /// </summary>
    public class ImageInfoEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のオブジェクトを取得する
        /// </summary>
        public ImageInfo Param { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="param">操作対象のオブジェクト</param>
        public ImageInfoEventArgs(ImageInfo param)
        {
            this.Param = param;
        }
    }
}
