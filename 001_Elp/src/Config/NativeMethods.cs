/*
 * P/Invoke declarations of the library: kernel32 (disk space, locale, module loading), the usage
 * statistics module (GAAPI_*) and the download module (DLLCNWHDL_*). The printing declarations are
 * the other part of this partial class (NativeMethods.Print.cs).
 * Module file names: AppAnalyze.dll (statistics), NetDownload.dll (download).
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Elp.Config
{
    public static partial class NativeMethods
    {
        /// <summary>
        /// Constants so the DllImport attributes can use them; AppAnalyze.dll and NetDownload.dll
        /// are each loaded at the first call into them.
        /// </summary>
        private const string KERNEL32 = "kernel32.dll";
        private const string APP_ANALYZE = "AppAnalyze.dll";
        private const string NET_DOWNLOAD = "NetDownload.dll";

        #region kernel32
        /// <summary>
        /// lpFreeBytesAvailable is what the calling user may use, and quotas can make it smaller
        /// than lpTotalNumberOfFreeBytes. Any directory on the volume works; false means failure,
        /// with the reason in Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport(KERNEL32, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

        /// <summary>
        /// cchData counts characters including the terminating null, and the StringBuilder needs at
        /// least that capacity. With cchData = 0 the function returns the size needed; 0 means
        /// failure.
        /// </summary>
        [DllImport(KERNEL32, CharSet = CharSet.Unicode)]
        public static extern int GetLocaleInfo(uint Locale, uint LCType, StringBuilder lpLCData, int cchData);

        /// <summary>
        /// IntPtr.Zero means failure; each successful load adds a reference that one FreeLibrary
        /// call removes, and IJPLMLIBDLL pairs them this way.
        /// </summary>
        [DllImport(KERNEL32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Export names are ANSI only, so this entry is Ansi. With BestFitMapping off, characters
        /// that have no ANSI form are not swapped for look-alikes. IntPtr.Zero means the export was
        /// not found.
        /// </summary>
        [DllImport(KERNEL32, CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = false)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        /// <summary>
        /// After the last reference is released, nothing obtained through GetProcAddress may be
        /// called; IJPLMLIBDLL.Dispose clears its delegate before calling this.
        /// </summary>
        [DllImport(KERNEL32, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr hModule);
        #endregion

        #region 統計モジュール
        /// <summary>
        /// The handle returned here is the first argument of every GAAPI_Isvm call. A bool with no
        /// MarshalAs attribute is marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(APP_ANALYZE)]
        public static extern IntPtr GAAPI_GetIServiceManager();

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern void GAAPI_IsvmInitialize(IntPtr serviceManager, string localStoragePath, string appName, string installerId, string appVersion, string reserved);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern IntPtr GAAPI_IsvmNewTracker(IntPtr serviceManager, string apiSecret, string measurementId, string userId, bool debugMode);

        [DllImport(APP_ANALYZE)]
        public static extern void GAAPI_IsvmSetDispatchInterval(IntPtr serviceManager, int interval);

        [DllImport(APP_ANALYZE)]
        public static extern bool GAAPI_IsvmGetOptOut(IntPtr serviceManager);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern void GAAPI_IsvmSetOptOutSpecifyTracker(IntPtr serviceManager, bool optOut, string measurementId);

        [DllImport(APP_ANALYZE)]
        public static extern bool GAAPI_IsvmGetLicenseAgreement(IntPtr serviceManager);

        [DllImport(APP_ANALYZE)]
        public static extern void GAAPI_IsvmSetLicenseAgreement(IntPtr serviceManager, bool agreement);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern bool GAAPI_IsvmGetRegion(IntPtr serviceManager, StringBuilder region);

        [DllImport(APP_ANALYZE)]
        public static extern void GAAPI_IsvmSetUserproperties(IntPtr serviceManager, IntPtr node);

        [DllImport(APP_ANALYZE)]
        public static extern void GAAPI_IsvmDispatch(IntPtr serviceManager);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern void GAAPI_IsvmRemoveTracker(IntPtr serviceManager, string measurementId);

        [DllImport(APP_ANALYZE)]
        public static extern bool GAAPI_TrackerSend(IntPtr tracker, IntPtr node, IntPtr reserved);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern IntPtr GAAPI_CreateScreenViewBuilder(string screenName, string screenClass);

        [DllImport(APP_ANALYZE)]
        public static extern void GAAPI_DeleteScreenViewBuilder(IntPtr builder);

        [DllImport(APP_ANALYZE)]
        public static extern IntPtr GAAPI_CreateParameterBuilder();

        [DllImport(APP_ANALYZE)]
        public static extern void GAAPI_DeleteParameterBuilder(IntPtr builder);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern void GAAPI_PbSetParamString(IntPtr builder, string key, string value);

        /// <summary>
        /// ref passes the address of a 64-bit value; ref bool in the next declaration passes the
        /// address of a 4-byte BOOL.
        /// </summary>
        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern void GAAPI_PbSetParamNumber(IntPtr builder, string key, ref ulong value);

        [DllImport(APP_ANALYZE, CharSet = CharSet.Unicode)]
        public static extern void GAAPI_PbSetParamBoolean(IntPtr builder, string key, ref bool value);

        [DllImport(APP_ANALYZE)]
        public static extern IntPtr GAAPI_DbBuild(IntPtr builder);
        #endregion

        #region ダウンロードモジュール
        /// <summary>ダウンロード状態</summary>
        public enum CNWHDL_DOWNLOAD_STATE
        {
            /// <summary>
            /// Implicit values continue from 0: SUCCESS is 1, ERR_PROXY 2, ERR_FAILED 3 and
            /// CANCELED 4.
            /// </summary>
            CNWHDL_DOWNLOAD_STATE_PROCESSING = 0,
            CNWHDL_DOWNLOAD_STATE_SUCCESS,
            CNWHDL_DOWNLOAD_STATE_ERR_PROXY,
            CNWHDL_DOWNLOAD_STATE_ERR_FAILED,
            CNWHDL_DOWNLOAD_STATE_CANCELED,
        }

        /// <summary>関数の戻り値</summary>
        public enum CNWHDL_ERROR_CODE
        {
            /// <summary>
            /// SUCCESS is 0, INVALID_PARAMETER 1 and FAILED 2, as returned by StartDownload and
            /// CancelDownload.
            /// </summary>
            CNWHDL_ERROR_CODE_SUCCESS = 0,
            CNWHDL_ERROR_CODE_INVALID_PARAMETER,
            CNWHDL_ERROR_CODE_FAILED,
        }

        /// <summary>状態通知コールバックに渡す情報</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DOWNLOADSTATEINFO
        {
            public CNWHDL_DOWNLOAD_STATE downloadState;
        }

        /// <summary>
        /// The caller must keep a delegate passed to DLLCNWHDL_StartDownload referenced for as long
        /// as the module may call it, or the garbage collector may free it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void cbDlStateInfo(DOWNLOADSTATEINFO DLStateInfo);

        /// <summary>
        /// The returned instance is the first argument of the start and cancel calls and is
        /// released with DLLCNWHDL_DestroyInstance.
        /// </summary>
        [DllImport(NET_DOWNLOAD)]
        public static extern IntPtr DLLCNWHDL_CreateInstance();

        [DllImport(NET_DOWNLOAD, CharSet = CharSet.Unicode)]
        public static extern CNWHDL_ERROR_CODE DLLCNWHDL_StartDownload(IntPtr instance, IntPtr proxyInfo, string appName, string url, string saveFilePath, cbDlStateInfo callback);

        [DllImport(NET_DOWNLOAD)]
        public static extern CNWHDL_ERROR_CODE DLLCNWHDL_CancelDownload(IntPtr instance);

        [DllImport(NET_DOWNLOAD)]
        public static extern void DLLCNWHDL_DestroyInstance(IntPtr instance);
        #endregion
    }
}
