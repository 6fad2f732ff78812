/*
 * Fixed values for reading XPS documents: file extensions and search patterns, name formats for
 * per-page data and image files, and sizes for the loading image and roll paper.
 */
namespace Elp.Defines
{
    public static class ReadXpsDefine
    {
        public static readonly double ERROR_RANGE = 0.01;
        public static readonly string IMAGE_EXTENSION = ".png";
        public static readonly string DAT_EXTENSION = ".dat";
        public static readonly string XPS_EXTENSION = ".xps";
        public static readonly string XPS_SEARCH_PATTERN = "*.xps";
        public static readonly string ALL_FILES_SEARCH_PATTERN = "*.*";
        /// <summary>
        /// Initialised from another class's static field when this class is first used.
        /// </summary>
        public static readonly string POLLING_DIRECTORY = DirectoryDefine.PROGRAM_DATA_DIRECTORY;
        /// <summary>
        /// Static fields initialise in the order they are written, so XPS_EXTENSION must stay above
        /// this line. The result is ".xps_", which is five characters long, so the last index below
        /// is 4.
        /// </summary>
        public static readonly string XPS_SPLIT_STR = XPS_EXTENSION + "_";
        public static readonly int XPS_SPLIT_STR_LAST_INDEX = XPS_SPLIT_STR.Length - 1;
        /// <summary>
        /// Adds a three-digit zero-padded number to a base name: ("doc", 7) gives "doc_007.dat".
        /// Numbers above 999 keep all their digits.
        /// </summary>
        public static readonly string DAT_FILE_FORMAT = "{0}_{1:D3}" + DAT_EXTENSION;
        public static readonly string PNG_FILE_FORMAT = "{0}_{1:D3}" + IMAGE_EXTENSION;
        public static readonly string LOADING_IMAGE_URI = "pack://application:,,,/Elp;component/Resources/Loading.png";
        public static readonly int LOADING_IMAGE_WIDTH = 1122;
        public static readonly int LOADING_IMAGE_HEIGHT = 793;
        public static readonly double ROLLPAPER_PHYSICAL_PAGE_LENGTH = 2304;

        public static readonly int DAT_PAGE_ORIENT_LANDSCAPE = 0;
    }
}
