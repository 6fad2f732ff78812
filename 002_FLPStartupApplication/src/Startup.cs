/*
 * Creates the print job monitor, subscribes a handler that starts the target program for each
 * reported job, and runs the monitor on its own thread. Program calls Start, then Wait, then
 * Dispose, in that order; Dispose depends on the monitor that Start created.
 */
using System;
using System.Threading;

namespace FLPStartupApplication
{
    class Startup : IDisposable
    {
        //=================================================================================
        // メンバ変数
        //=================================================================================
        //-----------------------
        // 印刷ジョブ監視
        //-----------------------
        PrintJobMonitor pjMonitor; // 印刷ジョブ監視
        /// <summary>
        /// A foreground thread by default, so the process stays alive while MonitoringOfPrinters
        /// runs.
        /// </summary>
        Thread monitoringOfPrinterThread; // 印刷ジョブ監視スレッド

        //=================================================================================
        // 関数
        //=================================================================================

        //=================================================================================
        // 機能   ：非管理リソースの解放
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Dispose()
        {
            // スレッドの終了を待つ
            if( monitoringOfPrinterThread != null )
            {
                // Joining again after Wait does no harm, because Join on a finished thread returns
                // at once.
                monitoringOfPrinterThread.Join();
            }

            // 印刷ジョブ監視の解放
            pjMonitor.AddJobEventHandler -= new EventHandler<AddJobEventArgs>( addPrinterJob );
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            pjMonitor.Dispose();
        }


        //=================================================================================
        // 機能   ：プロセスの待ち合わせ
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Wait()
        {
            // プロセスを待ち合わせる
            if(monitoringOfPrinterThread != null)
            {
                // Returns only when MonitoringOfPrinters returns: when no matching printer
                // remains, when a server handle cannot be opened, or after an error dialog.
                monitoringOfPrinterThread.Join();
            }
        }


        //=================================================================================
        // 機能   ：プリンタアイコン別の印刷ジョブ監視開始
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Start()
        {
            //-----------------------
            // 印刷ジョブ監視生成
            //-----------------------
            pjMonitor = new PrintJobMonitor();
            // Subscribed before the thread starts, so every job event from the first pass reaches
            // the handler.
            pjMonitor.AddJobEventHandler += new EventHandler<AddJobEventArgs>( addPrinterJob );

            //-----------------------
            // プリンタアイコン別の印刷ジョブ監視開始
            //-----------------------
            startMonitoringOfPrinter();
        }


        //=================================================================================
        // 機能   ：プリンタアイコン別の印刷ジョブ監視の開始
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        private void startMonitoringOfPrinter()
        {
            // スレッドの生成
            monitoringOfPrinterThread = new Thread(new ThreadStart( pjMonitor.MonitoringOfPrinters ));
            monitoringOfPrinterThread.Start();
        }


        //=================================================================================
        // 機能   ：プリンタアイコン別の印刷ジョブ監視のジョブ追加イベントハンドラ
        // 戻り値 : 無し
        // 引数   :  送信者
        //      [I/O]e - 引数
        //=================================================================================
        private void addPrinterJob( object sender, AddJobEventArgs e )
        {
            // Runs on the monitor thread; a null argument launches nothing.
            if( e == null )
            {
                return;
            }

            // Starts one new process per accepted job; Executor shows its own dialog if the start
            // fails, and the monitor thread is held up only until Process.Start returns.
            Executor  exctr = new Executor();
            exctr.ProcessStart();
        }
    }

}
