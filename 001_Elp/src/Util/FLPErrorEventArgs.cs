using System;

namespace Elp.Util
{
    /// <summary>
    /// FLP出力時にエラーが発生したときのイベント用
    /// </summary>
    public class FLPErrorEventArgs : EventArgs
    {
        /// <summary>
        /// エラーコード取得
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// 引数取得
        /// </summary>
        public object[] Params { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// 発生したエラーコードを設定する
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        public FLPErrorEventArgs(int errorCode)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// コンストラクタ
        /// 発生したエラーコードとパラメータを設定する
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="parameters">パラメータの配列</param>
        public FLPErrorEventArgs(int errorCode, params object[] parameters) : this(errorCode)
        {
            this.Params = parameters;
        }
    }
}
