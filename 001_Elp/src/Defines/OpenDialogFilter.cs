namespace Elp.Defines
{
    /// <summary>
    /// OpenDialogのFilterオプションに設定する内容を記載した定義クラス。
    /// </summary>
    public static class OpenDialogFilter
    {
        /// <summary> すべてのファイル </summary>
        public static readonly string ALL = "*.*";
        /// <summary> bmp|jpg|jpeg|gif|tif|tiff|png </summary>
        public static readonly string IMAGE = "*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff;*.png";
        /// <summary> doc|docx </summary>
        public static readonly string WORD = "*.docx;*.doc";
        /// <summary> ppt|pptx </summary>
        public static readonly string POWERPOINT = "*.pptx;*.ppt";
        /// <summary> xls|xlsx|xlsm </summary>
        public static readonly string EXCEL = "*.xlsx;*.xls;*.xlsm";
        /// <summary> pdf </summary>
        public static readonly string PDF = "*.pdf";
        /// <summary> elep </summary>
        public static readonly string ELEPRJ = "*.elep";

        /// <summary> | 表示バー </summary>
        public static readonly string BAR = "|";
    }
}
