/*
 * Both prefixes end in a space, a hyphen and a space, so removing one from the start of a title
 * leaves only the text after it.
 */
namespace Elp.Defines
{
    public static class OfficeFileNamePrefix
    {
        /// <summary>WORDファイル名プレフィックス</summary>
        public static readonly string WORD_PREFIX = "Microsoft Word - ";
        /// <summary>POWERPOINTファイル名プレフィックス</summary>
        public static readonly string POWERPOINT_PREFIX = "Microsoft PowerPoint - ";
    }
}
