/*
 * Pairs one matching printer's name and open printer handle with a job notification handle that is
 * created on first request and then cached. PrintJobMonitor keeps these objects across rescans, so
 * a printer that is found again reuses its registration. The instance owns the printer handle
 * passed to its constructor, and Dispose or the finalizer closes both handles.
 */
using System;
using System.Runtime.InteropServices;
using FLPStartupApplication;

namespace FLPStartupApplication
{
    sealed class PrinterIconInformation : IDisposable
    {
        //=================================================================================
        // フィールド
        //=================================================================================
        //-----------------------
        // プリンタアイコン情報
        //-----------------------
        string  iconName; // プリンタアイコン名
        /// <summary>
        /// Holds whatever the caller passes; PrintJobMonitor passes the name from Define before it
        /// has checked the printer's actual driver.
        /// </summary>
        string  driverName; // ドライバ名
        /// <summary>
        /// Owned by this object once passed in, used to register the notification, and closed in
        /// Dispose.
        /// </summary>
        IntPtr  hPrinter = IntPtr.Zero; // プリンタ情報のハンドル
        /// <summary>
        /// Stays IntPtr.Zero until ChangeNotification succeeds, and never holds
        /// INVALID_HANDLE_VALUE.
        /// </summary>
        IntPtr  changeNotification = IntPtr.Zero; // 印刷ジョブ通知のハンドル
        //-----------------------
        // 破棄
        //-----------------------
        bool    disposedValue = false; // 重複呼び出しを検出するには


        //=================================================================================
        // プロパティ
        //=================================================================================
        /// <summary>プリンタアイコン名 </summary>
        public string PrinterIconName { get { return iconName; } }
        /// <summary>ドライバ名 </summary>
        public string DriverName { get { return driverName; } }
        /// <summary>プリンタ情報のハンドル</summary>
        public IntPtr PrinterHandle { get { return hPrinter; } }
        /// <summary>
        /// The first successful get registers for job changes on hPrinter, asking for the
        /// submitting user's name with each notification, and caches the handle; later gets return
        /// the cached handle. If registration fails, IntPtr.Zero is returned and the next get tries
        /// again.
        /// </summary>
        public IntPtr ChangeNotification
        {
            get
            {
                if( changeNotification == IntPtr.Zero )
                {
                    // 印刷ジョブを監視する
                    NativeMethods.PRINTER_NOTIFY_OPTIONS_TYPE typeFilter;
                    NativeMethods.PRINTER_NOTIFY_OPTIONS optionsFit;
                    typeFilter = new NativeMethods.PRINTER_NOTIFY_OPTIONS_TYPE();
                    optionsFit = new NativeMethods.PRINTER_NOTIFY_OPTIONS();
                    typeFilter.Type = NativeMethods.JOB_NOTIFY_TYPE;
                    typeFilter.Count = 1;
                    // Room for exactly one UInt16 field code, matching typeFilter.Count = 1.
                    typeFilter.pFields = Marshal.AllocHGlobal( Marshal.SizeOf( typeof( UInt16 )));
                    Marshal.WriteInt16( typeFilter.pFields, (Int16)NativeMethods.JOB_NOTIFY_FIELD_USER_NAME );
                    optionsFit.Count = 1;
                    optionsFit.Version = 2;
                    optionsFit.Flags = 0;
                    optionsFit.pTypes = Marshal.AllocHGlobal( System.Runtime.InteropServices.Marshal.SizeOf( typeof( NativeMethods.PRINTER_NOTIFY_OPTIONS_TYPE ) ) );
                    // The options form a nested chain in unmanaged memory: optionsPtr holds the
                    // options struct, its pTypes holds the type filter, and that filter's pFields
                    // holds the field code.
                    Marshal.StructureToPtr( typeFilter, optionsFit.pTypes, false );
                    IntPtr optionsPtr = Marshal.AllocHGlobal( System.Runtime.InteropServices.Marshal.SizeOf( typeof( NativeMethods.PRINTER_NOTIFY_OPTIONS ) ) );
                    Marshal.StructureToPtr( optionsFit, optionsPtr, false );

                    System.IntPtr printerchange = NativeMethods.FindFirstPrinterChangeNotification( hPrinter, NativeMethods.PRINTER_CHANGE_JOB, 0, optionsPtr );

                    // All three buffers are freed as soon as the call returns, whether it
                    // succeeded or not.
                    Marshal.FreeHGlobal( typeFilter.pFields );
                    Marshal.FreeHGlobal( optionsFit.pTypes );
                    Marshal.FreeHGlobal( optionsPtr );

                    // Leaving the field at Zero after a failure keeps Dispose from closing an
                    // invalid handle and lets the next get retry.
                    if( printerchange != NativeMethods.INVALID_HANDLE_VALUE )
                    {
                        changeNotification = printerchange;
                    }
                }
                return changeNotification;
            }
        }
        

        //=================================================================================
        // 関数
        //=================================================================================
        //=================================================================================
        // 機能   ：コンストラクタ
        //=================================================================================
        public PrinterIconInformation( string printerIconName, string driverName, IntPtr hPrinter )
        {
            iconName = printerIconName;
            this.driverName = driverName;
            this.hPrinter = hPrinter;
        }


        //=================================================================================
        // 機能   ：デストラクタ
        //=================================================================================
        ~PrinterIconInformation()
        {
            // On the finalizer path only the native handles are released.
            Dispose( false );
        }


        //=================================================================================
        // 機能   ：非管理リソースの解放
        //=================================================================================
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Dispose(true) also drops the name strings; both paths close the printer handle and then
        /// the notification handle, and disposedValue makes repeated calls do nothing.
        /// </summary>
        private void Dispose( bool disposing )
        {
            if( !disposedValue )
            {
                if( disposing )
                {
                    iconName = null;
                    driverName = null;
                }

                if( hPrinter != IntPtr.Zero )
                {
                    NativeMethods.ClosePrinter( hPrinter );
                    hPrinter = IntPtr.Zero;
                }
                if( changeNotification != IntPtr.Zero )
                {
                    NativeMethods.FindClosePrinterChangeNotification( changeNotification );
                    changeNotification = IntPtr.Zero;
                }
            }
            disposedValue = true;
        }
    }
}
