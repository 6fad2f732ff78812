namespace Elp.Defines
{
    /// <summary>
    /// PDFヘッダー定義セット
    /// </summary>
    public static class PDFHeaderDefine
    {

        /// <summary>PDFマジック情報の数</summary>
        public static readonly int PDF_HEADER_MAGIC_NUMBER_SIZE = 5;

        /// <summary>PDFマジックナンバー</summary>
        public static readonly string PDF_HEADER_MAGIC_NUMBER = "25-50-44-46-2D";


    }
}
