namespace Elp.DL
{
    /// <summary>
    /// ユーザー端末のプロキシサーバーに関する情報を格納しているクラス
    /// </summary>
    public class ProxyInfo : Elp.DL.IProxyInfo
    {
    }
}
