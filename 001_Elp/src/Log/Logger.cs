/*
 * Writes timestamped trace lines through the Default trace listener into a per-day log file, but
 * only after Initialize finds the log directory under the config directory. Until then every write
 * method still formats its text yet emits nothing. All public methods share the one static format
 * object and the enable flag, so Initialize must run before any write for output to reach the
 * file. Each helper only adds a fixed marker around the caller's text and hands it to
 * LayoutFormat, which prefixes the current time.
 */
using Elp.Defines;
using Elp.Log.LogginFormat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Elp.Log
{
    /// <summary>
    /// ログ出力機能クラス
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// ログファイル名の日付部分のフォーマット
        /// </summary>
        private const string DAY_FORMAT_FOR_LOG_FILENAME = "yyyyMMdd";

        /// <summary>
        /// ログファイル名のフォーマット
        /// </summary>
        private const string LOG_FILENAME = "{0}.log";

        /// <summary>
        /// ログ出力有効
        /// </summary>
        private static bool enableTraceLog = false;

        /// <summary>
        /// ログ出力先
        /// </summary>
        private static readonly string LOGOUTPUT_DIRECTORY_PATH = Path.Combine(DirectoryDefine.CONFIG_DIRECTORY_PATH, "ELELog");

        /// <summary>
        /// ログ出力フォーマットの作成クラス
        /// </summary>
        private static ILoggingFormat format = new TextLoggingFormat();

        /// <summary>
        /// 行頭に付ける文字列
        /// </summary>
        public static string InitLine { get; set; }

        /// <summary>
        /// ログ出力有効
        /// </summary>
        public static bool EnableTraceLog
        {
            // Read-only outside this class; only Initialize can turn it on, and nothing here turns
            // it off again.
            get { return enableTraceLog; }
        }

        /// <summary>
        /// ログ出力初期化
        /// </summary>
        public static void Initialize()
        {
            // The existence of the log directory is the switch: if it is absent, logging stays off
            // for the whole session and no file is created.
            if (Directory.Exists(LOGOUTPUT_DIRECTORY_PATH))
            {
                enableTraceLog = true;

                // Pointing the Default listener's LogFileName at a file makes every Trace write,
                // including writes from other code, also append to that file.
                var defaultListener = (DefaultTraceListener)Trace.Listeners["Default"];
                // The day is fixed once, at this moment, so a session that runs past midnight
                // keeps writing to the file named for the day it started.
                var logFilename = string.Format(LOG_FILENAME, DateTime.Now.ToString(DAY_FORMAT_FOR_LOG_FILENAME));
                defaultListener.LogFileName = Path.Combine(LOGOUTPUT_DIRECTORY_PATH, logFilename);
            }
        }

        /// <summary>
        /// 1行のログの出力
        /// </summary>
        /// <param name="message">追加インフォメーションとしての文字列</param>
        public static void WriteLine(string message)
        {
            // WriteLineIf still evaluates its message argument, so the timestamped text is built
            // even when logging is off; only the write itself is skipped.
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat(message, null, null));
        }
        
        /// <summary>
        /// ＝＝＝＝＝＝＝＝＝処理名＝＝＝＝＝＝＝＝＝＝ で囲まれた文字列を出力
        /// </summary>
        /// <param name="message">処理名の文字列</param>
        public static void WriteLineBeginEnd(string message)
        {
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat($"============={message}=============", null, null));
        }

        /// <summary>
        /// ##Move page----->処理名 の文字列を出力
        /// </summary>
        /// <param name="message">処理名の文字列</param>
        public static void WriteLinePageMove(string message)
        {
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat($"##Move page----->{message}", null, null));
        }

        /// <summary>
        /// ##処理名----->の文字列を出力
        /// </summary>
        /// <param name="message">処理名の文字列</param>
        public static void WriteLineProcessStart(string message)
        {
            // Start and end markers differ only in their last character, '>' for start and '<' for
            // end, so a search on '----->' finds every process start line.
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat($"##{message}----->", null, null));
        }

        /// <summary>
        /// ##処理名-----<の文字列を出力
        /// </summary>
        /// <param name="message">処理名の文字列</param>
        public static void WriteLineProcessEnd(string message)
        {
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat($"##{message}-----<", null, null));
        }

        /// <summary>
        /// 例外Eの詳細情報を出力する
        /// </summary>
        /// <param name="e">例外E</param>
        public static void WriteException(Exception e)
        {
            // A null exception is ignored rather than logged.
            if (e != null)
            {
                var details = new List<string>();
                // TargetSite can be null, for example for an exception that was created but never
                // thrown; the conditional access then adds a null entry, which string.Join renders
                // as an empty field.
                details.Add(e.TargetSite?.Name);
                details.Add(e.Message);
                details.Add(e.Source);
                details.Add(e.StackTrace);
                // The four details are joined with '|' onto one line below the exception type
                // name.
                Trace.WriteLineIf(enableTraceLog, format.LayoutFormat(e.GetType().Name, null, details));
            }
        }

        /// <summary>
        /// {クラス名.メソッド名}-----> 出力
        /// </summary>
        public static void WriteLineFunctionStart([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            // When called with no arguments, the caller's source path and member name are filled
            // in at the call site, so a call from method Save in Page.cs writes
            // '##{Page.Save}----->'; the doubled braces produce the literal braces.
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat($"##{{{Path.GetFileNameWithoutExtension(sourceFilePath)}.{methodName}}}----->", null, null));
        }

        /// <summary>
        /// {クラス名.メソッド名}-----< 出力
        /// </summary>
        public static void WriteLineFunctionEnd([CallerFilePath] string sourceFilePath = "", [CallerMemberName] string methodName = "")
        {
            Trace.WriteLineIf(enableTraceLog, format.LayoutFormat($"##{{{Path.GetFileNameWithoutExtension(sourceFilePath)}.{methodName}}}-----<", null, null));
        }
    }
}
