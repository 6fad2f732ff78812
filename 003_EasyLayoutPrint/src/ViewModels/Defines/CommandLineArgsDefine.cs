/*
 * Holds the switch strings used for the application's command-line arguments, each a slash
 * followed by one letter. It also holds the smallest page number allowed for printing to the
 * poster layout.
 */
namespace EasyLayoutPrint.ViewModels.Defines {
    /// <summary>
    /// The switches are const, so their values are copied into any other assembly that uses them
    /// when that assembly is compiled. Changing a value means rebuilding those callers.
    /// </summary>
    public static class CommandLineArgsDefine {
        /// <summary>
        /// Launched-by-kicker mode.
        /// </summary>
        public const string LunchedByKicker = "/A";

        /// <summary>
        /// Layout mode.
        /// </summary>
        public const string LayoutMode = "/M";

        /// <summary>
        /// Driver name for change path.
        /// </summary>
        public const string DriverName = "/D";

        /// <summary>
        /// Print pageまた数。
        /// </summary>
        public const string InputNum = "/N";

        /// <summary>
        /// Edit kind mode.
        /// </summary>
        public const string APPName = "/F";

        /// <summary>
        /// file name for load.
        /// </summary>
        public const string ProjectFile = "/P";

        /// <summary>
        /// The minimum page number of print to PosterLayout.
        /// </summary>
        public static readonly int MIN_PAGE_NUM = 1;
    }
}
