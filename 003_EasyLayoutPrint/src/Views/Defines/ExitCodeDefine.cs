/*
 * Exit codes of the application other than the error codes of ErrorUtil.
 */
namespace EasyLayoutPrint.Views.Defines
{
    public static class ExitCodeDefine
    {
        /// <summary>
        /// 読込キャンセルによる終了(エラーダイアログを出さない)
        /// </summary>
        public const int LoadingCancel = 1;
    }
}
