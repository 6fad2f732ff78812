/*
 * Finds local printers whose driver name equals Define.targetDriverName and keeps a job
 * notification handle for each one. It waits on all of them together with a print-server handle
 * that reports printers being added, changed or deleted. MonitoringOfPrinters runs an outer loop
 * that rebuilds the printer list and the wait array, and an inner loop that waits. A new job from
 * the signed-in user raises AddJobEventHandler, while a printer change ends the inner wait so that
 * the list is rebuilt. SpoolerMonitor's restart event arrives on another thread and shares
 * resetFlag and changeObjects with the waiting thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing.Printing;
using System.Printing;

using FLPStartupApplication.Properties;

namespace FLPStartupApplication
{
    sealed class PrintJobMonitor : IDisposable
    {
        //=================================================================================
        // フィールド
        //=================================================================================
        //-----------------------
        // 監視
        //-----------------------
        SpoolerMonitor spoolerMonitor; // スプーラ監視
        /// <summary>
        /// spoolerMonitor is created in the constructor but started only by MonitoringOfPrinters;
        /// isDisposed makes a second Dispose call return at once.
        /// </summary>
        bool    isDisposed = false; // Disposeが呼ばれたかどうか
        /// <summary>
        /// Set only by checkDeletePrinterIcon when a scan finds no matching printer and never
        /// cleared, so once it is true both wait loops end and MonitoringOfPrinters returns.
        /// </summary>
        bool    stopJobMonitor = false; // 印刷ジョブ監視を停止するかどうか
        //-----------------------
        // イベント
        //-----------------------
        public EventHandler<AddJobEventArgs> AddJobEventHandler; // プリンタのジョブ追加イベント
        //-----------------------
        // 待機
        //-----------------------
        IntPtr[] changeObjects;  // 通知オブジェクト
        /// <summary>
        /// Starts true so the first pass opens the print-server handles, and spoolerRestarted sets
        /// it again. changeObjects, declared above, holds each printer's notification at that
        /// printer's index in the current list, with the server handle in the last slot.
        /// </summary>
        bool    resetFlag = true;

        //=================================================================================
        // 関数
        //=================================================================================

        //=================================================================================
        // 機能     ：コンストラクタ
        // 戻り値   ：無し
        // 引数     ：無し
        //=================================================================================
        public PrintJobMonitor()
        {
            // スプーラ監視開始イベントハンドラの作成
            spoolerMonitor = new SpoolerMonitor();
            // The handler runs on the spooler monitor's thread, not on the thread that runs
            // MonitoringOfPrinters.
            spoolerMonitor.SpoolerRestartEvent += new SpoolerMonitor.SpoolerRestartEventHandler( spoolerRestarted );
        }


        //=================================================================================
        // 機能     ：インストールされているプリンタを検出して、管理対象プリンタかどうかを判定し、監視対象の監視情報を作成する
        // 戻り値   ：無し
        // 引数     ：監視情報リスト
        //     [I/O]printerIconInfoList - 監視対象プリンタの監視情報リスト
        //=================================================================================
        private void getPrinterIconInformationList( ref List<PrinterIconInformation> printerIconInfoList )
        {
            // 監視対象プリンタの監視情報リストクリア
            if( printerIconInfoList != null ) printerIconInfoList.Clear();

            // インストールされているプリンタを列挙する
            printerIconInfoList = new List<PrinterIconInformation>();
            // The caller's list is emptied and the ref then points at a new list. On return, null
            // means the enumeration failed, while an empty list means it succeeded but no printer
            // matched.
            PrinterSettings.StringCollection installedPrinters;
            try
            {
                // プリンタ名をすべて取得
                installedPrinters = PrinterSettings.InstalledPrinters;
            }
            catch( System.ComponentModel.Win32Exception )
            {
                // A Win32Exception from listing the printers is reported as null; the caller then
                // sleeps one second and scans again.
                printerIconInfoList = null;
                return;
            }

            // Printers that OpenPrinter cannot open are skipped without notice.
            foreach( string printerIconName in installedPrinters )
            {
                IntPtr hPrinter = IntPtr.Zero;
                // プリンタを開く
                // 印刷ジョブ検出のためにハンドルを取得する
                if( NativeMethods.OpenPrinter( printerIconName, out hPrinter, IntPtr.Zero ) )
                {
                    // プリンタが取得できた
                    bool flag = false;
                    // The entry is built before any check and takes ownership of hPrinter, so the
                    // finally block can dispose it, and close the handle, on every path that
                    // rejects the printer.
                    PrinterIconInformation printerIconInfo = new PrinterIconInformation( printerIconName, Define.targetDriverName, hPrinter );
                    IntPtr fData = IntPtr.Zero;
                    try
                    {
                        // The first GetPrinter call passes no buffer; it only fills bufferSize
                        // with the number of bytes that level 2 needs.
                        int bufferSize = 0;
                        // 必要なバッファ長を取得
                        NativeMethods.GetPrinter( hPrinter, 2, IntPtr.Zero, 0 , out bufferSize );
                        // A size of zero means no printer record was returned, so the printer is
                        // skipped.
                        if( bufferSize <= 0 )
                        {
                            // 取得長が0はプリンタインストールで登録されているプリンタではない
                            continue;
                        }

                        // プリンタに関する情報を取得
                        fData = Marshal.AllocHGlobal( bufferSize );
                        // The second call fills the buffer, and bufferSize is reused to receive
                        // the returned size.
                        if( NativeMethods.GetPrinter( hPrinter, 2, fData, bufferSize, out bufferSize ) == false )
                        {
                            // プリンタが取得出来なかった
                            continue;
                        }

                        // 取得した構造体を取り出す
                        NativeMethods.PRINTER_INFO_2 printerInfo = (NativeMethods.PRINTER_INFO_2)Marshal.PtrToStructure( fData, typeof( NativeMethods.PRINTER_INFO_2 ) );

                        // ローカルプリンタか
                        if( ( printerInfo.Attributes & NativeMethods.PRINTER_ATTRIBUTE_LOCAL ) == 0 )
                        {
                            // ローカルプリンタではない
                            continue;
                        }

                        // CompareOrdinal makes this an exact, case-sensitive match, so a driver
                        // name that differs only in letter case is rejected.
                        if( String.CompareOrdinal( printerInfo.pDriverName, Define.targetDriverName ) != 0 )
                        {
                            // ドライバ名が違う
                            continue;
                        }

                        // Accepted entries keep their open printer handle, and flag tells the
                        // finally block not to dispose them.
                        if( printerIconInfoList != null ) printerIconInfoList.Add( printerIconInfo );
                        flag = true;
                        // A continue inside try still runs the finally block before the next
                        // printer is handled.
                        continue;
                    }
                    catch( System.Exception )
                    {
                        // 列挙途中で問題発生
                        printerIconInfoList = null;
                        // Any exception drops the whole result; the caller treats the scan as
                        // failed and retries after one second.
                        return;
                    }
                    finally
                    {
                        // Runs on every exit from the try block: for each rejected printer, each
                        // accepted printer, and the exception return.
                        if( !flag )
                        {
                            if( printerIconInfo != null )
                            {
                                printerIconInfo.Dispose();
                            }
                        }
                        // fData is still IntPtr.Zero when the loop left before allocating, and
                        // FreeHGlobal does nothing for IntPtr.Zero.
                        Marshal.FreeHGlobal( fData );
                    }
                }
            }
        }

        //=================================================================================
        // 機能     ：スプーラサービスの監視イベントハンドラ
        //           システムでプリンタドライバを追加した場合、スプーラサービスの再起動を検出する
        // 戻り値   ：無し
        // 引数     ：送信者, イベント
        //=================================================================================
        private void spoolerRestarted( object sender, EventArgs e )
        {
            // Runs on the spooler thread while the monitor thread may be blocked in
            // WaitForMultipleObjects on changeObjects.
            if( changeObjects != null && 0 != changeObjects.Length )
            {
                // 再起動したら、新規でプリンタを検出しなおす
                resetFlag = true;

                // Closes the notification in the first slot of the current wait array; resetFlag
                // takes effect only when the outer loop runs again.
                NativeMethods.FindClosePrinterChangeNotification( changeObjects[0] );
            }
        }


        //=================================================================================
        // 機能     ：プリンタアイコン別の印刷ジョブ監視
        // 戻り値   ：無し
        // 引数     ：無し
        //=================================================================================
        public void MonitoringOfPrinters()
        {
            // Any exception thrown in either loop, including one from AddJobEventHandler, lands in
            // the catch below, which shows the dialog and ends MonitoringOfPrinters.
            try
            {
                // スプーラ監視を開始する
                spoolerMonitor.Start();

                // printerIconInfoList holds this pass's matching printers and
                // lastPrinterIconInfoList holds the previous pass's, so that printers found again
                // keep their open notification handles.
                List<PrinterIconInformation> printerIconInfoList = new List<PrinterIconInformation>();
                List<PrinterIconInformation> lastPrinterIconInfoList = new List<PrinterIconInformation>();
                PrinterIconInformation printerIconInfo = null;

                // Handle to the local print server and its printer-change notification; both are
                // rebuilt whenever resetFlag is set.
                IntPtr hPrintServer = IntPtr.Zero;
                IntPtr printServerNotification = IntPtr.Zero;

                while( !stopJobMonitor )
                {
                    // The previous list is cleared on reset, so every printer found afterwards
                    // counts as new and registers a fresh notification.
                    if( resetFlag )
                    {

                        // プリンタ情報リストリセット
                        if( lastPrinterIconInfoList != null ) lastPrinterIconInfoList.Clear();

                        // プリンタ通知のクローズ
                        if( printServerNotification != IntPtr.Zero )
                        {
                            NativeMethods.FindClosePrinterChangeNotification( printServerNotification );
                            printServerNotification = IntPtr.Zero;
                        }

                        // プリンタサーバハンドルクローズ
                        if( hPrintServer != IntPtr.Zero )
                        {
                            NativeMethods.ClosePrinter( hPrintServer );
                            hPrintServer = IntPtr.Zero;
                        }

                        // A PrintServer built with no arguments refers to the local print server,
                        // and its Name is used to open a server handle for printer-level changes.
                        PrintServer printServer = new PrintServer();

                        // 新規でプリンタを検出して判定して監視対象を作成する
                        if( !NativeMethods.OpenPrinter( printServer.Name, out hPrintServer, IntPtr.Zero ) )
                        {
                            // If the server cannot be opened, the outer loop ends; the cleanup
                            // after it runs and monitoring stops for good.
                            break;
                        }

                        // プリンタの通知を監視
                        printServerNotification = NativeMethods.FindFirstPrinterChangeNotification( hPrintServer, NativeMethods.PRINTER_CHANGE_PRINTER, 0, IntPtr.Zero );
                        // The server handle is registered for PRINTER_CHANGE_PRINTER with no
                        // options, so it reports the printer add, set and delete bits but carries
                        // no per-field data.
                        if( printServerNotification == NativeMethods.INVALID_HANDLE_VALUE )
                        {
                            break;
                        }

                        // Cleared only once both server handles are open.
                        resetFlag = false;
                    }

                    // 新規プリンタアイコン情報リストのクリア
                    if( printerIconInfoList != null ) printerIconInfoList.Clear();
                    
                    // 管理対象プリンタの抽出
                    getPrinterIconInformationList( ref printerIconInfoList );

                    // 管理対象プリンタが1つもない場合
                    if( printerIconInfoList == null )
                    {
                        // null here comes only from a failed enumeration; an empty result instead
                        // reaches checkDeletePrinterIcon, which stops monitoring.
                        Thread.Sleep( 1000 );
                        continue;
                    }

                    // One slot per matching printer plus one for the server; for example, two
                    // printers give slots 0 and 1 for their job notifications and slot 2 for the
                    // server. checkDeletePrinterIcon runs first, moving known printers' entries
                    // and open handles into their new slots, so that checkAddPrinterIcon opens
                    // handles only for names the previous scan lacked.
                    changeObjects = new IntPtr[printerIconInfoList.Count + 1];
                    // 削除プリンタを検出
                    checkDeletePrinterIcon( lastPrinterIconInfoList, printerIconInfoList, ref changeObjects );
                    // 追加プリンタを検出
                    checkAddPrinterIcon( lastPrinterIconInfoList, printerIconInfoList, ref changeObjects );

                    // 通知オブジェクトの設定
                    changeObjects[changeObjects.Length -1] = printServerNotification;

                    // プリンタ情報を更新する
                    if( lastPrinterIconInfoList != null ) lastPrinterIconInfoList.Clear();
                    // The entries are copied rather than the list being shared, so clearing
                    // printerIconInfoList at the top of the next pass leaves this snapshot intact.
                    if( lastPrinterIconInfoList != null ) lastPrinterIconInfoList.AddRange( printerIconInfoList );

                    // 監視対象プリンタが1つもない場合
                    if( 0 == changeObjects.Length)
                    {
                        continue;
                    }

                    // オブジェクトの信号状態監視ループ
                    while( !stopJobMonitor )
                    {
                        // オブジェクトの信号状態監視
                        UInt32 result = NativeMethods.WaitForMultipleObjects( (uint)changeObjects.Length, changeObjects, false, uint.MaxValue );
                        // The wait above returns when any one handle is signaled and has no
                        // timeout; uint.MaxValue equals WAIT_FAILED, which ends the inner loop so
                        // that the lists are rebuilt.
                        if( uint.MaxValue == result )
                        {
                            // 通知エラー不明
                            break;
                        }

                        // A result in this range is WAIT_OBJECT_0 plus the index of the signaled
                        // handle. That index is also its printer's index in printerIconInfoList,
                        // or the server slot when it is the last index.
                        if( 0 <= result && result <= changeObjects.Length - 1 )
                        {
                            // 印刷ジョブ通知
                            int idx = (int)result;
                            UInt32 change;
                            IntPtr pPrinterNotifyInfo;
                            // Reading the change also resets the handle, so the next wait blocks
                            // until a new change arrives; if the read fails, the inner loop ends
                            // and the lists are rebuilt.
                            if( !NativeMethods.FindNextPrinterChangeNotification( changeObjects[idx], out change, IntPtr.Zero, out pPrinterNotifyInfo ) )
                            {
                                // 通知失敗
                                break;
                            }

                            // ジョブ追加通知か
                            if( ( change & NativeMethods.PRINTER_CHANGE_ADD_JOB ) != 0 )
                            {
                                // ジョブのユーザ名チェック
                                bool eventFlag = true;
                                // Only printer handles carry notify info. The event is suppressed
                                // only when the block holds exactly one job user-name entry and
                                // that name differs from Environment.UserName. For example, a job
                                // sent by another account launches nothing, while a missing or
                                // differently shaped block still launches.
                                if( pPrinterNotifyInfo != IntPtr.Zero )
                                {
                                    NativeMethods.PRINTER_NOTIFY_INFO info = (NativeMethods.PRINTER_NOTIFY_INFO)Marshal.PtrToStructure( pPrinterNotifyInfo, typeof( NativeMethods.PRINTER_NOTIFY_INFO ) );
                                    if( info.Count == 1
                                       && info.aData.Type == NativeMethods.JOB_NOTIFY_TYPE
                                       && info.aData.Field == NativeMethods.JOB_NOTIFY_FIELD_USER_NAME
                                       && Marshal.PtrToStringAuto( info.aData.Data.pBuf ) != Environment.UserName )
                                    {
                                        eventFlag = false;
                                    }
                                }

                                // UIアプリ起動のイベント発生
                                if( eventFlag && AddJobEventHandler != null )
                                {
                                    // idx is a printer slot here, because the add-job bit comes
                                    // only from printer handles registered with
                                    // PRINTER_CHANGE_JOB. The handler runs synchronously on this
                                    // thread, so the next wait starts only after it returns.
                                    AddJobEventArgs e = new AddJobEventArgs( printerIconInfoList[idx].PrinterIconName );
                                    AddJobEventHandler( this, e );
                                }

                            }
                            // プリンタ追加削除通知
                            if( ( ( change & NativeMethods.PRINTER_CHANGE_ADD_PRINTER ) != 0
                                 || ( change & NativeMethods.PRINTER_CHANGE_DELETE_PRINTER ) != 0
                                 || ( change & NativeMethods.PRINTER_CHANGE_SET_PRINTER ) != 0 ) )
                            {
                                // Adding, changing or deleting a printer ends the inner wait; the
                                // outer loop then rescans, so new printers are registered and
                                // removed ones are dropped.
                                break;
                            }

                        }

                        // WAIT_ABANDONED plus an index also ends the inner wait.
                        if( NativeMethods.WAIT_ABANDONED <= result &&
                            result <= NativeMethods.WAIT_ABANDONED + changeObjects.Length - 1 )
                        {
                            // 致命的なエラー発生
                            break;
                        }
                    }
                }

                // プリンタアイコン情報リストクリア
                if( printerIconInfoList != null ) printerIconInfoList.Clear();
                // プリンタ情報リストリセット
                if( lastPrinterIconInfoList != null ) lastPrinterIconInfoList.Clear();

                // プリンタ通知のクローズ
                if( printServerNotification != IntPtr.Zero )
                {
                    NativeMethods.FindClosePrinterChangeNotification( printServerNotification );
                    printServerNotification = IntPtr.Zero;
                }

                // プリンタサーバハンドルクローズ
                if( hPrintServer != IntPtr.Zero )
                {
                    NativeMethods.ClosePrinter( hPrintServer );
                    hPrintServer = IntPtr.Zero;
                }
            }
            catch( System.Exception )
            {
                // エラーメッセージ表示
                ErrorMessage.Show();
            }
        }


        //=================================================================================
        // 機能      ：削除プリンタを検出する
        // 戻り値    ：無し
        // 引数      ：監視情報リスト
        //      [I/O]lastPrinterIconInfoList - 前回のプリンタアイコン情報リスト
        //      [I/O]newPrinterIconInfoList - 新規のプリンタアイコン情報リスト
        //     [OUT]newChangeObjects - 新規の監視オブジェクトリスト
        //=================================================================================
        private void checkDeletePrinterIcon( List<PrinterIconInformation> lastPrinterIconInfoList
                                            , List<PrinterIconInformation> newPrinterIconInfoList
                                            , ref IntPtr[] newChangeObjects )
        {
            // For each printer of the previous scan that is still present by name, the new entry
            // is disposed and replaced by the previous one, and its open handle goes into the same
            // slot, so it is not registered twice. string.Equals compares ordinally and is case-sensitive, and
            // previous printers missing from the new scan are not carried over.
            for( int i = 0; i < lastPrinterIconInfoList.Count; i++ )
            {
                for( int j = 0; j < newPrinterIconInfoList.Count; j++ )
                {
                    if( lastPrinterIconInfoList[i].PrinterIconName.Equals( newPrinterIconInfoList[j].PrinterIconName ) )
                    {
                        // 以前に検出したプリンタが新規でも検出された
                        newPrinterIconInfoList[j].Dispose();
                        newPrinterIconInfoList[j] = lastPrinterIconInfoList[i];
                        newChangeObjects[j] = lastPrinterIconInfoList[i].ChangeNotification;
                        break;
                    }
                }
            }

            // プリンタが新規で1つも検出できない場合、監視を停止する
            if( 0 == newPrinterIconInfoList.Count )
            {
                // An empty scan stops monitoring entirely. For example, deleting the last matching
                // printer signals the server handle, the rescan finds none, both loops end,
                // Program's wait returns, and the process exits.
                stopJobMonitor = true;
            }
        }


        //=================================================================================
        // 機能       ：追加プリンタを検出する
        // 戻り値     ：無し
        // 引数       ：無し
        //=================================================================================
        private void checkAddPrinterIcon( List<PrinterIconInformation> lastPrinterIconInfoList
                                         , List<PrinterIconInformation> newPrinterIconInfoList
                                         , ref IntPtr[] newChangeObjects )
        {
            // Names absent from the previous scan are new; ChangeNotification opens their job
            // notification on first access, and the handle is stored at the printer's own index.
            for( int i = 0; i < newPrinterIconInfoList.Count; i++ )
            {
                bool flag = false;
                for( int j = 0; j < lastPrinterIconInfoList.Count; j++ )
                {
                    if( newPrinterIconInfoList[i].PrinterIconName.Equals( lastPrinterIconInfoList[j].PrinterIconName ) )
                    {
                        flag = true;
                        break;
                    }
                }

                if( !flag )
                {
                    // 管理対象プリンタを検出したので、登録する。
                    IntPtr changeNotification = newPrinterIconInfoList[i].ChangeNotification;
                    if( changeNotification == IntPtr.Zero )
                    {
                        // A printer whose notification cannot be opened leaves this pass, entry and
                        // slot, so no zero handle reaches the wait; the next rescan tries it again.
                        newPrinterIconInfoList[i].Dispose();
                        newPrinterIconInfoList.RemoveAt( i );
                        List<IntPtr> slots = new List<IntPtr>( newChangeObjects );
                        slots.RemoveAt( i );
                        newChangeObjects = slots.ToArray();
                        i--;
                        continue;
                    }
                    newChangeObjects[i] = changeNotification;
                }
            }
        }


        //=================================================================================
        // 機能   ：非管理リソースの解放
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Dispose()
        {
            // Repeated calls return at once.
            if( isDisposed )
            {
                return;
            }

            if( spoolerMonitor != null )
            {
                // スプーラ監視イベントハンドラの解放
                spoolerMonitor.SpoolerRestartEvent -= new SpoolerMonitor.SpoolerRestartEventHandler( spoolerRestarted );
                spoolerMonitor.Dispose();
            }

            isDisposed = true;
        }


        //=================================================================================
        // 機能      ：破棄フラグ
        // 戻り値    ：無し
        // 引数      ：無し
        //=================================================================================
        public bool IsDisposed { get { return isDisposed; } }
    }

    
    /// <summary>
    /// Carries the name of the printer that received the job; the constructor sets only that name,
    /// so the port and driver folder keep their empty initial values.
    /// </summary>
    public class AddJobEventArgs : EventArgs
    {
        //=================================================================================
        // フィールド
        //=================================================================================
        string printerIconName = String.Empty; // プリンタアイコン名
        string portName = String.Empty; // ポート
        string driverFolderPath = String.Empty; // ドライバフォルダパス名


        //=================================================================================
        // プロパティ
        //=================================================================================
        /// <summary>プリンタアイコン名</summary>
        public string PrinterIconName { get { return printerIconName; } }

        //=================================================================================
        // 関数
        //=================================================================================
        //=================================================================================
        // 機能   ：コンストラクタ
        //=================================================================================
        public AddJobEventArgs( string printerIconName )
        {
            this.printerIconName = printerIconName;
        }
    }

}
