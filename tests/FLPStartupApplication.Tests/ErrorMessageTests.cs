/*
 * Checks the language of the error message box shown by ErrorMessage.Show. The language is set in
 * a Mono registry kept under the temp folder. A background task waits for the box, records its
 * title and text and closes it, so Show can return. Unknown languages and a missing key both fall
 * back to the 0409 text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FLPStartupApplication.Properties;
using Microsoft.Win32;
using Xunit;

namespace FLPStartupApplication.Tests
{
    public class ErrorMessageTests
    {
        static ErrorMessageTests()
        {
            // Mono keeps its registry in files under MONO_REGISTRY_PATH. Setting it in the static
            // constructor, before any registry use, keeps the tests off the real one.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "flptest-registry"));
        }

        /// <summary>Shows the error and closes its message box through the window system; returns "title|text", or null when none was shown.</summary>
        static string ShowAndClose()
        {
            // Shared with the closer task: shown carries the result out, and done tells the task
            // Show has returned.
            string shown = null;
            bool done = false;
            Task closer = Task.Run(() =>
            {
                // Polls every 100 ms until a box is found or Show has returned without one.
                while (!done && shown == null)
                {
                    Thread.Sleep(100);
                    // The box is found by its form class name, over a snapshot of the open forms.
                    Form box = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box == null) continue;
                    // The text lives in a private field, read by reflection.
                    shown = box.Text + "|" + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    // BeginInvoke closes the box on its own UI thread, which ends Show.
                    box.BeginInvoke((Action)box.Close);
                }
            });
            ErrorMessage.Show();
            done = true;
            // Waiting for the task makes shown final before it is returned.
            closer.Wait();
            return shown;
        }

        static void SetLanguage(string language)
        {
            // Deleting the whole key first means a null language leaves no key at all. False keeps
            // a missing key from throwing.
            Registry.LocalMachine.DeleteSubKeyTree(Define.regFlpSubKey, false);
            if (language == null) return;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Define.regFlpSubKey))
            {
                key.SetValue(Define.regLangValue, language);
            }
        }

        [Fact]
        public void Show_UsesTheLanguageOfTheRegistry()
        {
            SetLanguage("0411");
            // 0411 has its own message.
            Assert.Equal(Resources.errorMessage_title + "|" + Resources.errorMessage_0411, ShowAndClose());
        }

        [Fact]
        public void Show_FallsBackTo0409_ForAnUnknownLanguageOrAMissingKey()
        {
            SetLanguage("0413");
            Assert.Equal(Resources.errorMessage_title + "|" + Resources.errorMessage_0409, ShowAndClose());
            SetLanguage(null);
            Assert.Equal(Resources.errorMessage_title + "|" + Resources.errorMessage_0409, ShowAndClose());
        }
    }
}
