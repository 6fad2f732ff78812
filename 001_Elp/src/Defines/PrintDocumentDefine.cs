/*
 * Adding an index to the 256 offset keeps the result apart: 3 becomes 259.
 */
namespace Elp.Defines
{
    public static class PrintDocumentDefine
    {
        /// <summary>OEMDMPAPERからMAXのサイズを区別するための値　256をスタートに加算する。</summary>
        public static readonly int DMPAPER_USER = 256;
    }
}
