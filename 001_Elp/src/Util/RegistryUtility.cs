/*
 * Reads the editor's values from the local-machine registry key that the installer writes (the
 * launcher reads the same Language value): the language ID and the usage-count module's path.
 */
using Microsoft.Win32;

namespace EasyLayoutPrint.Utils
{
    public static class RegistryUtility
    {
        /// <summary>アプリのレジストリサブキー</summary>
        private const string REG_SUB_KEY = "Software\\Selnevel\\Easy-Layout Editor";
        /// <summary>言語のクエリ名</summary>
        private const string REG_LANGUAGE = "Language";
        /// <summary>既定言語ID(ランチャーと同じ)</summary>
        private const string DEFAULT_LANGUAGE = "0409";
        /// <summary>ALMモジュールパスのクエリ名</summary>
        private const string REG_ALM_MODULE_PATH = "ALMModulePath";

        /// <summary>
        /// 言語ID(16進の文字列、例 "0411")を取得する。取得できない場合は"0409"
        /// </summary>
        public static string GetLanguage()
        {
            return GetValue(REG_LANGUAGE) ?? DEFAULT_LANGUAGE;
        }

        /// <summary>
        /// ALMモジュールのパスを取得する。取得できない場合はnull
        /// </summary>
        public static string GetALMModulePath()
        {
            return GetValue(REG_ALM_MODULE_PATH);
        }

        private static string GetValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_SUB_KEY))
            {
                return key?.GetValue(name) as string;
            }
        }
    }
}
