/*
 * The language IDs the application is localized for (the registry's Language value, in hex).
 */
namespace EasyLayoutPrint.Utils
{
    /// <summary>
    /// 対応言語のLCID
    /// </summary>
    public enum LCID
    {
        jaJP = 0x0411,
        enUS = 0x0409,
        deDE = 0x0407,
        frFR = 0x040C,
        itIT = 0x0410,
        esES = 0x0C0A,
        ptBR = 0x0416,
        ruRU = 0x0419,
        koKR = 0x0412,
        zhHans = 0x0804,
    }
}
