/*
 * Declares the Win32 spooler, wait and session calls, their flag values, and the sequential struct
 * layouts the monitors write to or read from unmanaged memory. Field order in each struct must
 * match the native layout exactly, because Marshal.StructureToPtr and PtrToStructure copy the
 * fields in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace FLPStartupApplication
{
    static class NativeMethods
    {
        //------------------------------------------
        // スプーラ監視用
        //------------------------------------------
        public const UInt16 JOB_NOTIFY_TYPE = 1;
        /// <summary>
        /// These two codes are written into the options when a printer is registered and compared
        /// again against each incoming notification entry, so both sides must use the same pair.
        /// </summary>
        public const UInt16 JOB_NOTIFY_FIELD_USER_NAME = 3;

        /// <summary>
        /// A wait returns WAIT_OBJECT_0 or WAIT_ABANDONED plus the index of the handle, or
        /// WAIT_FAILED, which equals uint.MaxValue; PrintJobMonitor tests these ranges directly.
        /// </summary>
        internal const uint WAIT_ABANDONED = 0x00000080;
        internal const uint WAIT_OBJECT_0 = 0x00000000;
        internal const uint WAIT_TIMEOUT = 0x00000102;
        internal const uint WAIT_FAILED = 0xFFFFFFFF;

        /// <summary>
        /// With bWaitAll false the call returns as soon as any one handle is signaled,
        /// uint.MaxValue as dwMilliseconds means no timeout, and the array may hold at most 64
        /// handles.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern UInt32 WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, uint dwMilliseconds);

        [DllImport("Wtsapi32.dll", SetLastError = true)]
        internal static extern bool WTSQueryUserToken(UInt32 sessionId, out IntPtr Token);


        //------------------------------------------
        // ジョブ監視用
        //------------------------------------------
        internal static uint PRINTER_CHANGE_ADD_PRINTER = 0x00000001;
        /// <summary>
        /// These values are bit masks: PRINTER_CHANGE_PRINTER covers the add, set and delete
        /// printer bits, and PRINTER_CHANGE_JOB covers the add-job bit, so one filter can be tested
        /// against single flags.
        /// </summary>
        internal static uint PRINTER_CHANGE_SET_PRINTER = 0x00000002;
        internal static uint PRINTER_CHANGE_DELETE_PRINTER = 0x00000004;
        internal static uint PRINTER_CHANGE_PRINTER = 0x000000FF;
        internal static uint PRINTER_CHANGE_ADD_JOB = 0x00000100;
        internal static uint PRINTER_CHANGE_JOB = 0x0000FF00;

        /// <summary>
        /// Tested against PRINTER_INFO_2.Attributes to keep only printers attached to this machine.
        /// </summary>
        internal static uint PRINTER_ATTRIBUTE_LOCAL = 0x00000040;

        /// <summary>
        /// FindFirstPrinterChangeNotification reports failure with this value, whereas the callers
        /// record IntPtr.Zero when no handle has been obtained.
        /// </summary>
        internal static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// The returned handle becomes signaled on a matching change and stays signaled until
        /// FindNextPrinterChangeNotification is called on it; pPrinterNotifyOptions may be
        /// IntPtr.Zero when no per-field data is wanted.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern IntPtr FindFirstPrinterChangeNotification(IntPtr hPrinter, uint fdwFilter, uint fdwOptions, IntPtr pPrinterNotifyOptions);

        /// <summary>
        /// Returns the change bits that fired and, for handles registered with options, a
        /// PRINTER_NOTIFY_INFO block in ppPrinterNotifyInfo.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool FindNextPrinterChangeNotification(IntPtr hChange, out uint pdwChange, IntPtr pvReserved, out IntPtr ppPrinterNotifyInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool FindClosePrinterChangeNotification(IntPtr hChange);
        
        /// <summary>
        /// Opens a single printer or, when given a server name, the print server itself.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern bool OpenPrinter(string pPrinterName, out IntPtr hPrinter, IntPtr pDefault);
        
        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int GetPrinterDriver(IntPtr hPrinter, string pEnvironment, uint Level, IntPtr pDriverInfo, uint cbBuf, out uint pcbNeeded);

        /// <summary>
        /// First called with no buffer to learn pcbNeeded, then again with a buffer of that size;
        /// level 2 fills a PRINTER_INFO_2 followed by the strings it points to.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern bool EnumPrinterDrivers(string pName, string pEnvironment, uint level, IntPtr pDriverInfo, uint cdBuf, ref uint pcbNeeded, ref uint pcRetruned);


        /// <summary>
        /// Version must be 2, and pTypes points to Count consecutive PRINTER_NOTIFY_OPTIONS_TYPE
        /// entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct PRINTER_NOTIFY_OPTIONS
        {
            public UInt32 Version;
            public UInt32 Flags;
            public UInt32 Count;
            public IntPtr pTypes;
        }

        /// <summary>
        /// pFields points to Count UInt16 field codes, and the reserved members keep pFields at its
        /// native offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct PRINTER_NOTIFY_OPTIONS_TYPE
        {
            public UInt16 Type;
            public UInt16 Reserved0;
            public UInt32 Reserved1;
            public UInt32 Reserved2;
            public UInt32 Count;
            public IntPtr pFields;
        }

        /// <summary>
        /// Only the first entry of the native variable-length array is declared, so readers check
        /// Count before relying on aData alone.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct PRINTER_NOTIFY_INFO
        {
            public UInt32 Version;
            public UInt32 Flags;
            public UInt32 Count;
            public PRINTER_NOTIFY_INFO_DATA aData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct PRINTER_NOTIFY_INFO_DATA
        {
            public UInt16 Type;
            public UInt16 Field;
            public UInt32 Reserved;
            public UInt32 Id;
            public PRINTER_NOTIFY_INFO_DATA_DATA Data;
        }

        /// <summary>
        /// A native union read as a length and a pointer; for the user-name field, pBuf points to a
        /// null-terminated string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_NOTIFY_INFO_DATA_DATA
        {
            public UInt32 cbBuf;
            public IntPtr pBuf;
        }

        /// <summary>
        /// Matches the native level-2 printer record; the string members are copied into managed
        /// strings when read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPTStr)] public String pServerName;
            [MarshalAs(UnmanagedType.LPTStr)] public String pPrinterName;
            [MarshalAs(UnmanagedType.LPTStr)] public String pShareName;
            [MarshalAs(UnmanagedType.LPTStr)] public String pPortName;
            [MarshalAs(UnmanagedType.LPTStr)] public String pDriverName;
            [MarshalAs(UnmanagedType.LPTStr)] public String pComment;
            [MarshalAs(UnmanagedType.LPTStr)] public String pLocation;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPTStr)] public String pSepFile;
            [MarshalAs(UnmanagedType.LPTStr)] public String pPrintProcessor;
            [MarshalAs(UnmanagedType.LPTStr)] public String pDatatype;
            [MarshalAs(UnmanagedType.LPTStr)] public String pParameters;
            public IntPtr pSecurityDescriptor;
            public UInt32 Attributes;
            public UInt32 Priority;
            public UInt32 DefaultPriority;
            public UInt32 StartTime;
            public UInt32 UntilTime;
            public UInt32 Status;
            public UInt32 cJobs;
            public UInt32 AveragePPM;
        }

        /// <summary>
        /// cVersion is never read, but it still takes the first native slot so that pName lands at
        /// the right offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DRIVER_INFO_2
        {
            readonly uint cVersion;
            [MarshalAs(UnmanagedType.LPTStr)] public String pName;
            [MarshalAs(UnmanagedType.LPTStr)] public String pEnvironment;
            [MarshalAs(UnmanagedType.LPTStr)] public String pDriverPath;
            [MarshalAs(UnmanagedType.LPTStr)] public String pDataFile;
            [MarshalAs(UnmanagedType.LPTStr)] public String pConfigFile;
        }
    }
}
