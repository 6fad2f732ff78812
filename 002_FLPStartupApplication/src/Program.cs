/*
 * Lets only one process run the launcher at a time by means of a named mutex. The process that
 * takes the mutex starts monitoring and blocks until the monitor thread ends, while any later
 * process exits at once.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Printing;

using FLPStartupApplication.Properties;

namespace FLPStartupApplication
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                string mutexName = Application.ProductName;
                Mutex hMutexInstance = null;
                bool isAlreadyRunning = false;

                // The mutex is named after Application.ProductName and created unowned, and
                // WaitOne(0) tries to take it without waiting. An AbandonedMutexException still
                // grants ownership, so isAlreadyRunning stays false and this process runs.
                hMutexInstance = new Mutex( false, mutexName );
                try
                {
                    // ミューテックスが取得できているかどうか?
                    if( hMutexInstance.WaitOne( 0, false ) == false)
                    {
                        isAlreadyRunning = true;  
                    }
                }
                catch( System.Threading.AbandonedMutexException )
                {
                }

                // ミューテックスが取得できているかどうか?
                if( isAlreadyRunning == false )
                {
                    //  スプーラ監視起動
                    Startup startup = new Startup();
                    // Start launches the monitor thread, Wait blocks Main until it ends, and only
                    // then is Dispose called.
                    startup.Start();

                    // 印刷ジョブ監視プロセスを待つ
                    startup.Wait();

                    // リソース開放
                    startup.Dispose();

                    // Released only by the process that owns the mutex, after monitoring and
                    // cleanup have finished.
                    hMutexInstance.ReleaseMutex();
                }

                if( hMutexInstance != null )
                    hMutexInstance.Close();
            }
            catch( System.Exception )
            {
                // エラーメッセージ表示
                ErrorMessage.Show();
            }
        }
    }
}
