/*
 * Watches the print spooler service on its own thread and raises SpoolerRestartEvent each time the
 * service reaches Running after having stopped. Handlers run on that thread, so any state they
 * touch is shared with other threads. Dispose or Stop releases the service controller, and the
 * loop ends on the first exception it catches.
 */
using System;
using System.Threading;
using FLPStartupApplication.Properties;
using System.ServiceProcess;

namespace FLPStartupApplication
{
    sealed class SpoolerMonitor : IDisposable
    {
        // デリゲート設定（スプーラ監視開始)
        public delegate void SpoolerRestartEventHandler( Object sender, EventArgs e );
        // イベント登録
        public event SpoolerRestartEventHandler SpoolerRestartEvent;


        //=================================================================================
        // メンバー変数
        //=================================================================================
        ServiceController sc; // スプーラサービスの監視
        Thread spoolerMonitorThread; // スプーラ監視スレッド
        /// <summary>
        /// Checked only at the top of each pass, so a thread blocked in WaitForStatus does not see
        /// it until that call returns or throws.
        /// </summary>
        bool stopSpoolerMonitor = false; // スプーラ再起動監視を停止するフラグ


        //=================================================================================
        // 機能   ：コンストラクタ
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public SpoolerMonitor()
        {
            // スプーラを監視する
            sc = new ServiceController( "Spooler" );
        }


        //=================================================================================
        // 機能   ：スプーラ監視開始
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Start()
        {
            // スレッドの生成
            spoolerMonitorThread = new Thread( new ThreadStart( monitoringSpooler ) );
            spoolerMonitorThread.Start();
        }


        //=================================================================================
        // 機能   ：スプーラ監視
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        private void monitoringSpooler()
        {
            // 監視ループ
            while( !stopSpoolerMonitor )
            {
                try
                {
                    // ServiceController caches Status, so Refresh is needed to read the current
                    // state.
                    sc.Refresh();

                    if( sc.Status == ServiceControllerStatus.Running )
                    {
                        // Waiting for Stopped first means the event fires only after a full
                        // stop-and-start cycle, not just because the service is running when
                        // monitoring begins; if the service was already stopped, its next start
                        // raises the event.
                        sc.WaitForStatus( ServiceControllerStatus.Stopped );
                    }

                    // With no timeout, WaitForStatus polls until the state is reached.
                    sc.WaitForStatus( ServiceControllerStatus.Running );
                    // Raised on this thread; the null check skips the call when there are no
                    // subscribers.
                    if( SpoolerRestartEvent != null )
                    {
                        // イベントを起こす
                        SpoolerRestartEvent.Invoke( this, new EventArgs() );
                    }
                }
                catch( System.ObjectDisposedException )
                {
                    // 監視終了
                    break;
                }
                catch( System.Exception )
                {
                    // スプーラの起動と停止が来なかった以外のエラーが発生
                    break;
                }
            }
        }


        //=================================================================================
        // 機能   ：スプーラ監視停止
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Stop()
        {
            // Sets the flag and releases the controller; the loop ends at its next check, or on
            // the first exception, which the catch blocks turn into a break.
            stopSpoolerMonitor = true;
            if( sc != null )
            {
                sc.Close();
                sc.Dispose();
                sc = null;
            }
        }


        //=================================================================================
        // 機能   ：プロセスの待ち合わせ
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Wait()
        {
            // プロセスを待ち合わせる
            if( spoolerMonitorThread != null )
            {
                spoolerMonitorThread.Join();
            }
        }


        //=================================================================================
        // 機能   ：非管理リソースの解放
        // 戻り値 : 無し
        // 引数   : 無し
        //=================================================================================
        public void Dispose()
        {
            // Releases the controller without setting the stop flag; any later use of sc by the
            // loop throws, and the catch ends the loop.
            if( sc != null )
            {
                sc.Close();
                sc.Dispose();
                sc = null;
            }
        }
    }
}
