/*
 * Intercepts creation of each class marked with this attribute and hands back a logging proxy in
 * place of the plain object.
 */
using System;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Proxies;

namespace Elp.Log.Proxy
{
    /// <summary>
    /// 利用するクラスごとにこの属性を付与する
    /// 属性でインスタンス生成時にDynamicProxyを被せる処理を挿入する
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MethodCallLoggingAttribute : ProxyAttribute
    {
        /// <summary>
        /// プロキシ作成処理
        /// </summary>
        /// <param name="serverType"></param>
        /// <returns></returns>
        public override MarshalByRefObject CreateInstance(Type serverType)
        {
            // The unwrapped object from base.CreateInstance becomes the proxy's target, and
            // callers only ever hold the transparent proxy.
            return new MethodCallLoggingProxy(
                base.CreateInstance(serverType),
                serverType).GetTransparentProxy() as MarshalByRefObject;
        }
    }
}
