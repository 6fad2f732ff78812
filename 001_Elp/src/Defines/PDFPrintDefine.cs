/*
 * Groups values for PDF preview and direct printing: per-architecture memory caps, render and
 * print resolutions, a size threshold, and the CPRapiErrorDefine result codes.
 */
namespace Elp.Defines
{
    /// <summary>
    /// PDF固有定義セット
    /// </summary>
    public static class PDFPrintDefine
    {
        #region プレビュー向け
        /// <summary>プレビューのメモリ使用量閾値</summary>
        public static readonly int THRESHOLD_PDF_AREA_64ARCH = 4997;
        /// <summary>プレビューのメモリ使用量閾値</summary>
        public static readonly int THRESHOLD_PDF_AREA_86ARCH = 600;
        /// <summary>プレビューのデフォルトの解像度</summary>
        public static readonly int RENDER_RESOLUTION600 = 600;
        public static readonly int RENDER_RESOLUTION300 = 300;
        /// <summary>コントロール内処理のメインメモリの限界</summary>
        public static readonly long MAX_RENDER_BYTES_64ARCH = 2100000000;
        /// <summary>
        /// At RENDER_BYTES_PER_PIXEL of 4 bytes, the 64-bit cap of 2100000000 bytes allows
        /// 525000000 pixels. This 32-bit cap allows about 107 million pixels, roughly a 10000 ×
        /// 10700 image.
        /// </summary>
        public static readonly long MAX_RENDER_BYTES_86ARCH = 429496729;
        /// <summary>レンダリング 1ピクセルあたりに必要なメモリ数</summary>
        public static readonly long RENDER_BYTES_PER_PIXEL = 4;
        /// <summary>
        /// These are the lowest resolutions for each architecture, below the 300 and 600 choices.
        /// </summary>
        public static readonly int MIN_RESOLUTION_64ARCH = 260;
        public static readonly int MIN_RESOLUTION_86ARCH = 200;
        #endregion
    }

    public static class DirectThresholdDefine
    {
        /// <summary>
        /// プレビューの「寸法を合わせて印刷」チェックボックスチェック時のサイズ閾値
        /// </summary>
        public static readonly double THRESHOLD_FOR_CHANGE_PRINT_METHOD = 10.0;
    }

    public static class DirectPrintResolutionDefine
    {
        /// <summary>
        /// デフォルト印刷解像度
        /// </summary>
        public static readonly int RESOLUTION600 = 600;
        public static readonly int RESOLUTION300 = 300;
    }

    /// <summary>
    /// Success is 1 and every failure is negative, from -1 to -5, so a result above zero is the
    /// only success; 0 matches no code.
    /// </summary>
    public static class CPRapiErrorDefine
    {
        /// <summary>
        /// エラーコード
        /// </summary>
        public static readonly int SUCCESS = 1;
        public static readonly int FILE_OPEN_ERROR = -1;
        public static readonly int INVAILED_DATA_ERROR = -2;
        public static readonly int PRINT_PASSWORD_ERROR = -3;
        public static readonly int READ_PASSWORD_ERROR = -4;
        public static readonly int OTHER_ERROR = -5;
    }
}
