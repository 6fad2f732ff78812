/*
 * Loads the usage-count module from the path given to the constructor and calls its WriteAppInfo
 * export. CanCallFunc is true only when the module loaded and the export was found; Dispose frees
 * the module.
 */
using System;
using System.Runtime.InteropServices;
using Elp.Config;

namespace Elp.ALM
{
    /// <summary>
    /// ALMモジュール呼び出しクラス
    /// </summary>
    public class IJPLMLIBDLL : IDisposable
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int WriteAppInfoProc(string fileName, string header, string appInfo);

        /// <summary>モジュールハンドル</summary>
        private IntPtr module = IntPtr.Zero;

        /// <summary>WriteAppInfo関数</summary>
        private WriteAppInfoProc writeAppInfo;

        /// <param name="path">ALMモジュールのパス</param>
        public IJPLMLIBDLL(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            this.module = NativeMethods.LoadLibrary(path);
            if (this.module == IntPtr.Zero)
            {
                return;
            }
            IntPtr proc = NativeMethods.GetProcAddress(this.module, "WriteAppInfo");
            if (proc != IntPtr.Zero)
            {
                this.writeAppInfo = (WriteAppInfoProc)Marshal.GetDelegateForFunctionPointer(proc, typeof(WriteAppInfoProc));
            }
        }

        /// <summary>関数呼び出し可能ならtrue</summary>
        public bool CanCallFunc
        {
            get { return this.writeAppInfo != null; }
        }

        /// <summary>アプリ情報を書き込む</summary>
        public int WriteAppInfo(string fileName, string header, string appInfo)
        {
            return this.CanCallFunc ? this.writeAppInfo(fileName, header, appInfo) : -1;
        }

        public void Dispose()
        {
            this.writeAppInfo = null;
            if (this.module != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(this.module);
                this.module = IntPtr.Zero;
            }
        }
    }
}
