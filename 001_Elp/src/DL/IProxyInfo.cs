namespace Elp.DL
{
    /// <summary>
    /// ユーザー端末のプロキシサーバーに関する情報のインターフェース
    /// </summary>
    public interface IProxyInfo
    {
    }
}
