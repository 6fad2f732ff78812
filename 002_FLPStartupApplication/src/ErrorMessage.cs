/*
 * Shows a single error dialog in a language chosen from the local-machine registry. Program,
 * Executor and PrintJobMonitor all use it as their failure path, and it catches every exception
 * itself, so it never throws back to them.
 */
using System;
using System.Text;

using FLPStartupApplication.Properties;

using System.Windows.Forms;
using Microsoft.Win32;


namespace FLPStartupApplication
{
    class ErrorMessage
    {
        //=================================================================================
        // 機能   ：エラーメッセージのダイアログを表示する
        //=================================================================================
        public static void Show()
        {
            try
            {
                // エラーダイアログ表示
                RegistryKey hKey;
                hKey = Registry.LocalMachine;
                hKey = hKey.OpenSubKey(Define.regFlpSubKey);
                string keyId = Define.errMsgNamePrefix;
                // A missing subkey or Language value gives Define.defLangID, and the value must be a string
                // or the cast throws; with the default ID the key becomes errorMessage_0409.
                keyId += ( hKey == null ) ? Define.defLangID : (string)hKey.GetValue(Define.regLangValue, Define.defLangID);

                // 対象言語のカスタマイズエラーメッセージを取り出す
                string errMsg = Resources.ResourceManager.GetString(keyId);
                // GetString returns null for an ID that has no resource, so any unlisted ID falls
                // back to the default-language text.
                if (errMsg == null)
                {
                    // 取り出せなかった場合はデフォルトメッセージを表示する
                    errMsg = Resources.errorMessage_0409;
                }

                // The dialog is modal, so it blocks the calling thread until OK is pressed; when
                // this runs on the monitor thread, waiting on printers pauses too.
                System.Windows.Forms.MessageBox.Show(errMsg, // メッセージ
                                        Resources.errorMessage_title, // タイトル
                                        System.Windows.Forms.MessageBoxButtons.OK); // ボタン：OK のみの表示
 
            }
            catch (System.Exception)
            {
            }
        }
    }
}
