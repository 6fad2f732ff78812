/*
 * Describes one file dropped onto the layout: its path, lower-cased extension, extension group
 * number and job name, all fixed at construction.
 */
namespace Elp.Config {

    public class DropFileInfo {

        private string extension;

        /// <summary>
        /// DropFileInfo의 새로운 인스턴스를 생성한다
        /// </summary>
        public DropFileInfo (string filePath, string extension, int extGroup, string jobName) {
            this.FilePath = filePath;
            this.Extension = extension;
            this.ExtGroup = extGroup;
            this.JobName = jobName;
        }

        /// <summary>
        /// 드랍된 파일의 경로를 가져오거나 설정합니다
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// 드랍된 파일의 확장자를 가져오거나 설정합니다
        /// </summary>
        public string Extension {
            get { return this.extension; }
            // The extension is lower-cased with the current culture, so ".JPG" is stored as
            // ".jpg". A null extension throws here, inside the constructor.
            private set { this.extension = value.ToLower (); }
        }

        /// <summary>
        /// 드랍된 파일의 확장자 그룹을 가져오거나 설정합니다
        /// </summary>
        public int ExtGroup { get; private set; }

        /// <summary>
        /// 드랍된 파일 명칭
        /// </summary>
        public string JobName { get; private set; }
    }
}
