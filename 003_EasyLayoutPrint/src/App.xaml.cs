/*
 * The application: keeps the start arguments and the system culture for the view models, shows
 * its texts in the language of the installer's Language registry value, opens MainWindow, and
 * raises ShutdownEvent before it shuts down with an exit code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using EasyLayoutPrint.Utils;
using EasyLayoutPrint.ViewModels.Descriptions.EventArgs;

namespace EasyLayoutPrint
{
    public partial class App : Application
    {
        /// <summary>起動引数</summary>
        public static List<string> CommandLineArgs { get; private set; } = new List<string>();

        /// <summary>起動時のシステムカルチャ</summary>
        public static CultureInfo SystemCultureInfo { get; private set; }

        /// <summary>終了通知(終了コード)</summary>
        public event EventHandler<IntEventArgs> ShutdownEvent;

        protected override void OnStartup(StartupEventArgs e)
        {
            // ログ出力フォルダがあればログ出力を有効にする
            Elp.Log.Logger.Initialize();
            SystemCultureInfo = CultureInfo.CurrentCulture;
            EasyLayoutPrint.Properties.Resources.Culture = LCIDUtility.GetCultureInfo(RegistryUtility.GetLanguage());
            CommandLineArgs.AddRange(e.Args);
            base.OnStartup(e);
        }

        /// <summary>終了通知を出してからアプリを終了する</summary>
        public void Applicaton_Shutdown(int exitCode = 0)
        {
            ShutdownEvent?.Invoke(this, new IntEventArgs(exitCode));
            Shutdown(exitCode);
        }
    }
}
