/*
 * Error numbers that the view models report without an exception of the model.
 */
namespace EasyLayoutPrint.ViewModels.Defines
{
    public enum CommonErrorCode
    {
        /// <summary>ディスク容量不足</summary>
        ERR_DISK_FULL_NG = 94,
        /// <summary>プリンタが見つからない</summary>
        ERR_PRINTER_UNCONNECTED = 97,
    }
}
