/*
 * START and END are two distinct flags, 0 and 1.
 */
namespace Elp.Defines
{
    public static class DirectReadWaitDefine
    {
        public static readonly int START = 0;
        public static readonly int END = 1;
    }
}
