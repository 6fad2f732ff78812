using System;
using System.Runtime.Serialization;

namespace Elp.Util
{
    /// <summary>
    /// FLP出力時のエラー画面表示と終了コード判定用例外
    /// </summary>
    [Serializable]
    public class FLPException : Exception, ISerializable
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
        public FLPException(int errorCode)
        {
            this.ErrorCode = errorCode;
            this.Params = new object[] { string.Empty };
        }

        /// <summary>
        /// コンストラクタ
        /// 発生したエラーコードとパラメータを設定する
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <param name="parameters">パラメータの配列</param>
        public FLPException(int errorCode, params object[] parameters) : this(errorCode)
        {
            this.Params = parameters;
        }

        /// <summary>
        /// コンストラクタ
        /// シリアライズをサポートする
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public FLPException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.ErrorCode = info.GetInt32("ErrorCode");
            this.Params = (object[])info.GetValue("Params", typeof(object));
        }

        /// <summary>
        /// 例外情報をSerializationInfoにセットする
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                return;
            }
            info.AddValue("ErrorCode", this.ErrorCode);
            info.AddValue("Params", this.Params);
            base.GetObjectData(info, context);
        }
    }
}
