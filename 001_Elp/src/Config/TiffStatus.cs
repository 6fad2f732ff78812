/*
 * Per-page record kept by TiffCreateEvent: the image file's full path, empty until set, and a
 * finished flag, false until NotifyTiffCreate marks the page.
 */
namespace Elp.Config
{
    /// <summary>
    /// TIFF作成状況
    /// </summary>
    internal class TiffStatus
    {
        /// <summary>
        /// ファイルパス（フルパス）
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// TIFF作成が完了しているか
        /// </summary>
        public bool IsCreated { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TiffStatus()
        {
            FilePath = "";
            IsCreated = false;
        }
    }
}
