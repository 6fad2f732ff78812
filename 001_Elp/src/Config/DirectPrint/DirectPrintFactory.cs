/*
 * Maps an extension group number to a new direct printer bound to the given main model.
 */
using Norrotia.Config.DirectPrint;

namespace Elp.Config.DirectPrint
{
    /// <summary>
    /// 直接印刷オブジェクト生成.
    /// </summary>
    internal static class DirectPrintFactory
    {
        /// <summary>
        /// 直接印刷オブジェクトを生成する.
        /// </summary>
        /// <param name="extGroup">拡張子分類.</param>
        /// <param name="model">モデル.</param>
        /// <returns>直接印刷オブジェクト.</returns>
        public static IDirectPrint Create(int extGroup, MainModel model)
        {
            IDirectPrint direPrint = null;

            // Groups 0 to 4 select ImagePrint, WordPrint, PPTPrint, ExcelPrint and PDFPrint, in
            // that order. Any other value returns null, so callers must check the result before
            // using it.
            switch (extGroup)
            {
                case 0:
                    direPrint = new ImagePrint(model);
                    break;
                case 1:
                    direPrint = new WordPrint(model);
                    break;
                case 2:
                    direPrint = new PPTPrint(model);
                    break;
                case 3:
                    direPrint = new ExcelPrint(model);
                    break;
                case 4:
                    direPrint = new PDFPrint(model);
                    break;
                default:
                    break;
            }

            return direPrint;
        }
    }
}
