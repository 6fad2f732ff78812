/*
 * Read-only snapshot of an XpsFileManagement entry that can be written to a RestoreInfo and
 * rebuilt from one. Only the file name is stored, and restoring joins it with
 * PROGRAM_DATA_DIRECTORY, so the restored path points there whatever folder held the file.
 */
using System.IO;
using Elp.Defines;

namespace Elp.Config {
    public class XPSFile : IRestorable {
        public string XpsFilePath { get; }
        public int PageCount { get; }
        public bool IsSelected { get; }

        public XPSFile(XpsFileManagement xpsFileManagement) {
            XpsFilePath = xpsFileManagement.XpsFilePath;
            PageCount = xpsFileManagement.PageCount;
            IsSelected = xpsFileManagement.IsSelected;
        }

        public XPSFile(RestoreInfo info) {
            // A missing XpsFilePath key makes GetValue return null and Path.Combine throw; a
            // missing PageCount or IsSelected becomes 0 or false.
            XpsFilePath = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY,
                info.GetValue<string>("XpsFilePath"));
            PageCount = info.GetValue<int>("PageCount");
            IsSelected = info.GetValue<bool>("IsSelected");
        }

        public RestoreInfo GetRestoreInfo() {
            var info = new RestoreInfo(
                nameof(XPSFile),
                majorVersion: 1,
                minorVersion: 0
            );

            info.AddValue("XpsFilePath", Path.GetFileName(XpsFilePath));
            info.AddValue("PageCount", PageCount);
            info.AddValue("IsSelected", IsSelected);

            return info;
        }
    }
}
