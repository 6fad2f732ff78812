/*
 * Derives sidecar file paths from an XPS file path using the format strings in ReadXpsDefine,
 * recovers the XPS path from such an image path, and manages on-disk folders.
 * CreateDirectoryWithSecurity creates a folder with the access list built by
 * CreateDirectorySecurity and can mark it hidden; SafeCreateUserDirectory uses it to make sure the
 * root folder and then the program data folder exist on every call. IsFileLocked tests a file by
 * trying to open it exclusively. DeleteFolder removes a tree on a best-effort basis and ignores
 * any failure.
 */
using Elp.Defines;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Elp.Util
{
    /// <summary>
    /// ファイル、フォルダに関わるユーティリティ
    /// </summary>
    public static class FilePathUtil
    {
        /// <summary>
        /// 対応するdatファイルのパスを返す
        /// </summary>
        /// <param name="xpsFilePath">xpsファイルのパス</param>
        /// <param name="suffix">拡張子</param>
        /// <returns>対応するdatファイルのパス</returns>
        public static string GetDatFilePath(string xpsFilePath, int suffix = 0)
        {
            // xpsFilePath and suffix become format arguments {0} and {1}, so where each one
            // appears in the result depends only on DAT_FILE_FORMAT.
            return string.Format(ReadXpsDefine.DAT_FILE_FORMAT, xpsFilePath, suffix);
        }

        /// <summary>
        /// 対応するpngファイルのパスを返す
        /// </summary>
        /// <param name="xpsFilePath"></param>
        /// <param name="suffix">拡張子</param>
        /// <returns>対応するpngファイルのパス</returns>
        public static string GetPngFilePath(string xpsFilePath, int suffix = 0)
        {
            // Same scheme as GetDatFilePath, with PNG_FILE_FORMAT; a given xpsFilePath and suffix
            // therefore give matching dat and png names.
            return string.Format(ReadXpsDefine.PNG_FILE_FORMAT, xpsFilePath, suffix);
        }

        /// <summary>
        /// 対応するxpsファイルのパスを返す
        /// </summary>
        /// <param name="imgFilePath"></param>
        /// <returns></returns>
        public static string GetXpsFilePath(string imgFilePath)
        {
            // Only the last occurrence of XPS_SPLIT_STR counts, so earlier occurrences inside
            // folder names do not cut the path short.
            int index = imgFilePath.LastIndexOf(ReadXpsDefine.XPS_SPLIT_STR);
            // If the split string starts at position p, the result keeps the first p +
            // XPS_SPLIT_STR_LAST_INDEX characters; when the string is absent, p is -1, and a
            // negative total makes Substring throw ArgumentOutOfRangeException.
            index += ReadXpsDefine.XPS_SPLIT_STR_LAST_INDEX;
            return imgFilePath.Substring(0, index);
        }

        /// <summary>
        /// 指定したフォルダに対して全ユーザがフルコントールできるフォルダを作成する
        /// </summary>
        /// <param name="path">作成するフォルダのパス</param>
        /// <param name="isHidden">trueの場合、隠しファイル属性を付ける</param>
        /// <returns>新規にフォルダが作成された時のフォルダのDirectoryInfo</returns>
        public static DirectoryInfo CreateDirectoryWithSecurity(string path, bool isHidden = true)
        {
            // The access list is built before the folder exists so it can be handed to
            // CreateDirectory and applied when the folder is created.
            DirectorySecurity sec = CreateDirectorySecurity();
            // No new folder is created if the path already exists; the existing folder's
            // DirectoryInfo is returned.
            DirectoryInfo newDirInfo = Directory.CreateDirectory(path, sec);

            // 標準の直接指定 CreateDirectory (path) ではセキュリティの設定ができないため、
            // Create Directory をして新規作成されたフォルダを隠し属性にしておく。
            if (isHidden) {
                // SetAttributes replaces the whole attribute set with Hidden instead of adding
                // Hidden to the existing attributes.
                File.SetAttributes(path, FileAttributes.Hidden);
            }

            return newDirInfo;
        }

        /// <summary>
        /// ProgramData配下にMittoフォルダ/ELP2フォルダを安全に作成
        /// </summary>
        public static void SafeCreateUserDirectory()
        {
            // ProgramDataフォルダ配下は存在している前提だが、
            // ProgramData配下にMittoフォルダが無い場合はこのタイミングで作成。

            // ※ProgramDataフォルダはOS環境によってパスが違う、
            //   ProgramDataフォルダ自体が削除される可能性もあるため、
            //   以下２つのフォルダは起動の度に毎回チェックを行う。
            if (!Directory.Exists(DirectoryDefine.ROOT_DIRECTORY)) {
                // The root is checked before the program data folder, and both are checked on
                // every call because the folders can be removed between runs.
                CreateDirectoryWithSecurity(DirectoryDefine.ROOT_DIRECTORY, true);
            }
            if (!Directory.Exists(DirectoryDefine.PROGRAM_DATA_DIRECTORY)) {
                CreateDirectoryWithSecurity(DirectoryDefine.PROGRAM_DATA_DIRECTORY, true);
            }
        }

        /// <summary>
        /// Fileオブジェクトのロックチェック
        /// </summary>
        /// <param name="path">Fileパス</param>
        /// <returns>true:ロック false:ロック無し</returns>
        public static bool IsFileLocked(string path)
        {
            // The probe asks for read/write access with FileShare.None, so any other open handle
            // makes the open fail.
            try {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { };
                return false;
            } catch {
                // Every exception counts as locked, including a missing file, a bad path or denied
                // access.
                return true;
            }
        }

        /// <summary>
        /// フォルダを削除する。
        /// 配下のフォルダのファイルも同時に削除する。
        /// 配下の削除に失敗した場合は、次に続けて処理する。
        /// </summary>
        /// <param name="path">フォルダのパス</param>
        public static void DeleteFolder(string path)
        {
            if (Directory.Exists(path)) {
                // Subfolders are emptied first (depth first) because Directory.Delete below
                // removes only empty folders.
                List<string> dirList = Directory.GetDirectories(path, ReadXpsDefine.ALL_FILES_SEARCH_PATTERN, SearchOption.TopDirectoryOnly).ToList<string>();
                foreach (string d in dirList) {
                    try {
                        // A failure in one subtree is swallowed so that the siblings and files are
                        // still tried.
                        DeleteFolder(d);
                    } catch {
                        //何もしない
                    }
                }

                // Files are listed only after the subfolders are handled, and each file is checked
                // again just before deletion.
                List<string> fileList = Directory.GetFiles(path, ReadXpsDefine.ALL_FILES_SEARCH_PATTERN, SearchOption.TopDirectoryOnly).ToList<string>();
                foreach (string f in fileList) {
                    if (File.Exists(f)) {
                        try {
                            File.Delete(f);
                        } catch {
                            //何もしない
                        }
                    }
                }
                try {
                    // This succeeds only when every child was removed; otherwise the folder stays
                    // and the error is ignored.
                    Directory.Delete(path);
                } catch {
                    //何もしない
                }
            }
        }

        /// <summary>
        /// フォルダに設定するアクセス権限を作成する。
        /// Everyone:読み取り
        /// Local System, Administrators, Users, Guests, Creator Owner, Power Users, Local Service:フルコントロール
        /// </summary>
        /// <returns></returns>
        private static DirectorySecurity CreateDirectorySecurity()
        {
            // Returns a new, unapplied descriptor; CreateDirectoryWithSecurity applies it at
            // creation.
            DirectorySecurity sec = new DirectorySecurity();

            // 権限割当対象ユーザを作成
            SecurityIdentifier everyoneSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null);             // Everyone
            // Each identifier is one of the well-known SIDs, so no account-name lookup is needed.
            SecurityIdentifier anuSID = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);          // Local System
            SecurityIdentifier administratorsSID = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null); // Administrators  
            SecurityIdentifier usersSID = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);  // users
            SecurityIdentifier guestssSID = new SecurityIdentifier(WellKnownSidType.BuiltinGuestsSid, null);  // Guests
            SecurityIdentifier creatorOwnerSID = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null);     // CreateOwners
            SecurityIdentifier powerUsersSID = new SecurityIdentifier(WellKnownSidType.BuiltinPowerUsersSid, null);     // PowerUsers
            SecurityIdentifier serviceSID = new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null);   // Service

            // フォルダに対する権限(ユーザによってルールを少し変更）
            sec.AddAccessRule(new FileSystemAccessRule(
                everyoneSID, FileSystemRights.Read,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            // Every rule uses ContainerInherit | ObjectInherit with PropagationFlags.None, so it
            // covers the folder itself and is inherited by all subfolders and files.
            sec.AddAccessRule(new FileSystemAccessRule(
                anuSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            sec.AddAccessRule(new FileSystemAccessRule(
                administratorsSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            sec.AddAccessRule(new FileSystemAccessRule(
                usersSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            sec.AddAccessRule(new FileSystemAccessRule(
                guestssSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            sec.AddAccessRule(new FileSystemAccessRule(
                creatorOwnerSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            sec.AddAccessRule(new FileSystemAccessRule(
                powerUsersSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            sec.AddAccessRule(new FileSystemAccessRule(
                serviceSID, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            // The result has one read rule and seven full-control rules, all of them Allow.
            return sec;
        }
    }
}
