/*
 * Maps each LCID enum value to a .NET culture name and to the short language code used in web
 * links. Both switches send enUS, and any value not listed, to English.
 */
namespace EasyLayoutPrint.Utils
{
	public static class LCIDExtension
	{
		public static string ToCultureName(this LCID value)
		{
			switch (value) {
			case LCID.jaJP:
				return "ja-JP";
			case LCID.deDE:
				return "de-DE";
			case LCID.frFR:
				return "fr-FR";
			case LCID.itIT:
				return "it-IT";
			case LCID.esES:
				return "es-ES";
			case LCID.ptBR:
				return "pt-BR";
			case LCID.ruRU:
				return "ru-RU";
			case LCID.koKR:
				return "ko-KR";
			// zhHans is the one case with a neutral culture name, "zh-Hans", and its code is "SC"
			// rather than a country code.
			case LCID.zhHans:
				return "zh-Hans";
			case LCID.enUS:
			default:
				return "en-US";
			}
		}

		public static string ToLNG(this LCID value)
		{
			switch (value) {
			case LCID.jaJP:
				return "JP";
			case LCID.deDE:
				return "DE";
			case LCID.frFR:
				return "FR";
			case LCID.itIT:
				return "IT";
			case LCID.esES:
				return "ES";
			case LCID.ptBR:
				return "PT";
			case LCID.ruRU:
				return "RU";
			case LCID.koKR:
				return "KO";
			case LCID.zhHans:
				return "SC";
			case LCID.enUS:
			default:
				return "EN";
			}
		}
	}
}
