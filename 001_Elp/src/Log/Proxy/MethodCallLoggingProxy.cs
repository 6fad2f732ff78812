/*
 * Sits between callers and a wrapped object: every call arrives at Invoke as a remoting message.
 * Invoke runs the real constructor for the construction message and forwards every other call to
 * the target while timing it. Unless the method name is in the exclusion list, a pre hook runs
 * before each forwarded call and a post hook runs after it, and the pre hook's notes dictionary is
 * handed on to the post hook. The pre hook reads edit snapshots from the target's non-public
 * properties, and the post hook renders the return value or the exception through
 * ToStringProperties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Services;
using Elp.Command;
using Elp.Log.Extensions;
using Elp.Log.LogginFormat;

namespace Elp.Log.Proxy
{
    /// <summary>
    /// 属性指定した場合に動的に生成されるDynamicProxyクラス
    /// 属性でインスタンス生成時にログを出力するように
    /// DynamicProxyを被せる
    /// </summary>
    public class MethodCallLoggingProxy : RealProxy
    {
        private const string CLASSNAME_FORMAT = "{0}:{1}";
        /// <summary>
        /// The real object created by the proxy attribute; every forwarded call is executed on it.
        /// </summary>
        private readonly MarshalByRefObject target;

        /// <summary>
        /// Method names whose calls are forwarded without the pre and post hooks; both constructors
        /// start it empty, so every method is hooked.
        /// </summary>
        private IEnumerable<string> excludedMethodList;
        private ILoggingFormat loggingFormat;

        /// <summary>
        /// 指定クラスのリフレクションを利用して、プロキシを生成する
        /// </summary>
        /// <param name="target">指定クラスのインスタンス</param>
        /// <param name="t">指定クラスの型</param>
        public MethodCallLoggingProxy(MarshalByRefObject target, Type t)
            : base(t)
        {
            this.target = target;
            this.excludedMethodList = new List<string>();
            this.loggingFormat = new TextLoggingFormat();
        }

        /// <summary>
        /// アセンブリ名を指定してプロキシを生成する
        /// </summary>
        /// <param name="target"></param>
        /// <param name="t"></param>
        /// <param name="assemblyName"></param>
        public MethodCallLoggingProxy(MarshalByRefObject target, Type t, string assemblyName)
            : base(t)
        {
            this.target = target;
            this.excludedMethodList = new List<string>();
            this.loggingFormat = new TextLoggingFormat();
        }

        /// <summary>
        /// 指定クラスのメソッド呼出し前に Invoke メソッドがコールバックされる
        /// このメソッドの中でログ出力が可能
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override IMessage Invoke(IMessage msg)
        {
            // Every message reaching a RealProxy is a method call message, so this cast holds; a
            // construction call is a subtype of it and is checked next.
            var methodCall = (IMethodCallMessage)msg;
            // コンストラクター呼び出し
            IMethodReturnMessage message;
            var constructionCall = methodCall as IConstructionCallMessage;
            if (constructionCall != null)
            {
                // The first message after creation is the construction call; initializing through
                // the target's own proxy runs the real constructor on the target.
                RemotingServices.GetRealProxy(this.target)
                    .InitializeServerObject(constructionCall);
                var transparentProxy = this.GetTransparentProxy() as MarshalByRefObject;
                // The construction return carries this proxy's transparent proxy, so the new
                // expression yields the proxy rather than the bare target, and later calls keep
                // coming through Invoke.
                message = EnterpriseServicesHelper.CreateConstructionReturnMessage(
                    constructionCall, transparentProxy);
            }
            else
            {
                IDictionary<string, string> notes = null;
                // The pre hook always returns null, so the notes reaching the post hook are null
                // and the post hook starts its own dictionary.
                if (!this.excludedMethodList.Contains(methodCall.MethodName))
                {
                    notes = this.OutputLogPreFunction(methodCall);
                }

                // Elapsed time covers only the forwarded call, not the pre hook's snapshot
                // rendering; a call that takes 42 ms is recorded as workTime 42ms.
                var sw = new Stopwatch();
                sw.Start();
                // An exception thrown by the target comes back inside the return message rather
                // than being thrown here, which is why the post hook checks res.Exception.
                message = RemotingServices.ExecuteMessage(this.target, methodCall);
                sw.Stop();

                if (!this.excludedMethodList.Contains(methodCall.MethodName))
                {
                    this.OutputLogPostFunction(message, sw.ElapsedMilliseconds, notes);
                }
            }

            return message;
        }

        /// <summary>
        /// クラスのメソッド呼び出し前に処理させるログ出力
        /// </summary>
        /// <param name="call"></param>
        protected virtual IDictionary<string, string> OutputLogPreFunction(IMethodCallMessage call)
        {
            var logs = new List<string>();
            var format = this.loggingFormat;

            var notes = new Dictionary<string, string>();
            notes.Add("trace", "START");

            // Only non-public instance properties of the target's runtime type are scanned, and
            // each is read as a list of EditSnapShot; every snapshot's EditContainer is rendered
            // between marker lines.
            foreach (var prop in this.target.GetType().GetProperties(BindingFlags.Instance
                | BindingFlags.NonPublic))
            {
                var snapshots = prop.GetValue(this.target) as List<EditSnapShot>;
                foreach (var item in snapshots ?? new List<EditSnapShot>())
                {
                    logs.Add("---EditSnapShot---" + Environment.NewLine);
                    logs.Add(item.EditContainer.ToStringProperties("EditContainer"));
                    logs.Add(Environment.NewLine + "------");
                }
            }

            return null;
        }

        /// <summary>
        /// クラスのメソッド呼び出し後に処理されるログ出力
        /// </summary>
        /// <param name="res"></param>
        /// <param name="time"></param>
        protected virtual void OutputLogPostFunction(IMethodReturnMessage res, long time, IDictionary<string, string> notes)
        {
            var list = new List<string>();
            var format = this.loggingFormat;

            // Add throws on a duplicate key, so any notes passed in must not already contain trace
            // or workTime.
            var result = notes ?? new Dictionary<string, string>();
            result.Add("trace", "END");
            result.Add("workTime", time.ToString() + "ms");

            if (res.Exception == null)
            {
                // ReturnValue is null for void methods and for null results, so only a non-null
                // value adds a Return entry.
                if (res.ReturnValue != null && !res.ReturnValue.GetType().Equals(typeof(void)))
                {
                    list.Add(res.ReturnValue.ToStringProperties("Return"));
                }
            }
            else
            {
                // On failure the exception's properties are rendered under the label Exception in
                // place of a return value.
                list.Add(res.Exception.ToStringProperties("Exception"));
            }

        }
    }
}
