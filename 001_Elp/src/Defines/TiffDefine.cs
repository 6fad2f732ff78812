/*
 * Gives the result codes of a TIFF wait (0 for success, then cancel, timeout and creation failure)
 * and the per-user folder for TIFF input images.
 */
using System.IO;

namespace Elp.Defines
{
    public static class TiffWaitDefine
    {
        public static readonly int SUCCESS = 0;
        public static readonly int CANCELED = 1;
        public static readonly int TIMEOUT  = 2;
        public static readonly int TIFF_CREATE_FAILURE = 3;
    }
    
    public static class TiffDirectoryDifine
    {
        /// <summary>TIFF入力画像ディレクトリ</summary>
        public static readonly string TIFF_INPUT_IMAGE_DIRECTORY = Path.Combine(DirectoryDefine.PROGRAM_DATA_DIRECTORY, "InputImage");
    }
}
