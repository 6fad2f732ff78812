/*
 * Starts the program named in Define from the launcher's own folder with the fixed argument, and
 * reports any failure through ErrorMessage; Startup creates one Executor for each accepted print
 * job.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;

namespace FLPStartupApplication
{
    internal sealed class Executor
    {
        //=================================================================================
        // 機能   ：コンストラクタ
        //=================================================================================
        public Executor()
        {
        }


        //=================================================================================
        // 機能   ：起動アプリの起動
        //=================================================================================
        public bool ProcessStart()
        {
            try
            {
                //アセンブリをロードした実行可能ファイルのパス名を取得する
                string appPath = Assembly.GetExecutingAssembly().Location;
                // The target is looked up next to this assembly, so it must sit in the same
                // folder; the current directory and PATH are not searched.
                string appDir = Path.GetDirectoryName(appPath);

                // 起動アプリのフルパス名組み合わせ
                string executablePath = appDir + "\\" + Define.targetAppName;

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = executablePath;
                    process.StartInfo.Arguments = Define.targetAppArgument;
                    // Start returns once the process has been launched and does not wait for it to
                    // exit.
                    process.Start();
                }

                return true;
            }
            catch (System.Exception)
            {
                // エラーメッセージ表示
                ErrorMessage.Show();

                // Any exception, such as a missing file, shows the dialog and yields false.
                return false;
            }
        }
    }
}
