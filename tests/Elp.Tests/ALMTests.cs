/*
 * Tests ALMManager's usage counts, which reach the count module only when the ALMModulePath
 * registry value points at it. The first two tests copy the module into a fresh temp folder,
 * register it and remove the registry value, the record file and the folder afterwards. Counts are
 * made with CountUp and written with Save. A second manager is then built to read the saved record
 * back. The last test leaves the value unset and checks that nothing is counted or written.
 */
using System;
using System.IO;
using Elp.ALM;
using Elp.Util;
using Microsoft.Win32;
using Xunit;

namespace Elp.Tests
{
    public class ALMTests
    {
        private const string KEY = "Software\\Selnevel\\Easy-Layout Editor";

        /// <summary>
        /// A null path deletes the value, and false keeps DeleteValue from throwing when it is
        /// already missing.
        /// </summary>
        private static void SetModulePath(string path)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KEY))
            {
                if (path == null) key.DeleteValue("ALMModulePath", false);
                else key.SetValue("ALMModulePath", path);
            }
        }

        /// <summary>Copies the count module into a new folder, points the registry at it and returns the folder.</summary>
        private static string UseCopyOfTheModule()
        {
            // A random folder per test keeps the module copy and the files it writes apart from
            // other runs.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string module = Path.Combine(dir, "libAlmCount.so");
            // The module is taken from the test assembly's own folder.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(ALMTests).Assembly.Location), "libAlmCount.so"), module);
            SetModulePath(module);
            return dir;
        }

        [Fact]
        public void Counts_AreSavedReadBackAndHandedToTheModule()
        {
            string dir = UseCopyOfTheModule();
            // Removing the record left by an earlier run makes the count start from zero.
            File.Delete(ALMManager.ALM_TMP_FILE_PATH);
            // The user directory must exist before the manager saves its record there.
            FilePathUtil.SafeCreateUserDirectory();
            try
            {
                using (var alm = new ALMManager())
                {
                    // The first manager counts once and saves, so the second one starts by reading
                    // 1.
                    Assert.True(alm.CountUp(ALMManager.ALMTag.PRINT_FL));
                    Assert.True(alm.Save(true));
                }
                // 1 read back plus 17 counts gives 18.
                using (var alm = new ALMManager())
                {
                    // 17 more counts: the file holds hex "12" and reads back as 18.
                    for (int i = 0; i < 17; i++) alm.CountUp(ALMManager.ALMTag.PRINT_FL);
                    alm.Save(true);
                    Assert.Equal("18", alm.GetPropertiesValue(ALMManager.ALMTag.PRINT_FL));
                }
                // The module's output is expected in its own folder, named with the app name and
                // today's two-digit year and month.
                string sent = File.ReadAllText(Path.Combine(dir, "Easy-LayoutEditor" + DateTime.Today.ToString("yyMM")));
                Assert.Contains("<PRINT_FL>12</PRINT_FL>", sent);
                Assert.StartsWith("<Application Name=\"Easy-Layout Editor\">", sent);
            }
            finally
            {
                // Clearing the value keeps the module from reaching later tests.
                SetModulePath(null);
                File.Delete(ALMManager.ALM_TMP_FILE_PATH);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ADamagedRecordFile_IsReadAsEmptyAndWrittenAgain()
        {
            string dir = UseCopyOfTheModule();
            FilePathUtil.SafeCreateUserDirectory();
            // Content that cannot be read as a record.
            File.WriteAllText(ALMManager.ALM_TMP_FILE_PATH, "not a record");
            try
            {
                using (var alm = new ALMManager())
                {
                    // The damaged file reads as no counts.
                    Assert.Equal("0", alm.GetPropertiesValue(ALMManager.ALMTag.PRINT_FL));
                    alm.CountUp(ALMManager.ALMTag.PRINT_FL);
                    Assert.True(alm.Save(true));
                    // One count after the damaged read gives 1, and Save succeeded in writing a
                    // fresh record.
                    Assert.Equal("1", alm.GetPropertiesValue(ALMManager.ALMTag.PRINT_FL));
                }
            }
            finally
            {
                SetModulePath(null);
                File.Delete(ALMManager.ALM_TMP_FILE_PATH);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WithoutTheModule_NothingIsCountedOrSaved()
        {
            // No module path: CountUp and Save are both expected to refuse.
            SetModulePath(null);
            File.Delete(ALMManager.ALM_TMP_FILE_PATH);
            using (var alm = new ALMManager())
            {
                Assert.False(alm.CountUp(ALMManager.ALMTag.SAVE));
                Assert.False(alm.Save(true));
            }
            // A refused Save leaves no record file behind.
            Assert.False(File.Exists(ALMManager.ALM_TMP_FILE_PATH));
        }
    }
}
