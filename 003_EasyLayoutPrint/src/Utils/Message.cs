/*
 * Message numbers of ErrorUtil's table that are named in code.
 */
namespace EasyLayoutPrint.Utils
{
    public static class Message
    {
        /// <summary>以前の互換性のないバージョンで作られた印刷履歴(変更されている可能性)</summary>
        public const int R_CNELE_PDL_4011_MsgErrIncompatibleLowerVersion = 107;
    }
}
