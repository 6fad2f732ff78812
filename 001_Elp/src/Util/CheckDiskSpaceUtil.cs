/*
 * Reports whether the drive holding the common application data folder has at least 10 MiB
 * (10,485,760 bytes) free.
 */
using System;
using System.Linq;

namespace Elp.Util {
    public static class CheckDiskSpaceUtil {

        private const ulong MinHDDSpace = 1024 * 1024 * 10;
        private const char FolderPathDelimiter = '\\';

        public static bool CheckDiskSpace() {
            ulong freeBytes, totalBytes, totalFreeBytes;

            // The folder path is cut at the first backslash, e.g. C:\ProgramData gives C:. A
            // failing API call also returns false.
            var ret = Config.NativeMethods.GetDiskFreeSpaceEx(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Split(FolderPathDelimiter).First(),
                out freeBytes, out totalBytes, out totalFreeBytes);

            if (ret) {
                if (freeBytes < MinHDDSpace) {
                    ret = false;
                }
            }

            return ret;
        }
    }
}
