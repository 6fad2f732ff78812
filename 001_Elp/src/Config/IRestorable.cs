/*
 * An object that can be saved as a RestoreInfo. Each one also has a constructor taking the
 * RestoreInfo back (ELEXmlUtil.RestoreObject).
 */
namespace Elp.Config
{
    public interface IRestorable
    {
        /// <summary>
        /// 保存情報を取得する
        /// </summary>
        RestoreInfo GetRestoreInfo();
    }
}
