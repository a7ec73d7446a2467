/*
 * Keeps the language used to filter rankings, chosen from the balancing setting named
 * rankinglanguages. Codes and names are compared ordinal and case-insensitive.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public static class RankingModel
	{
		private const string kLanguageSettingListName = "rankinglanguages";
		
		private static languageType currentLocale;

		/// <summary>
		/// On first read this resolves to the entry with an empty language code. While no such
		/// entry exists it stays null, and the search repeats on every read.
		/// </summary>
		public static languageType CurrentLocale => currentLocale ?? (currentLocale = FindLanguageSettingForLocale(string.Empty));

		public static void SetCurrentLocale(string locale)
		{
			languageType localeLanguageType = FindLanguageSettingForLocale(locale);
			// An unknown code leaves the current language unchanged.
			if (localeLanguageType != null) {
				currentLocale = localeLanguageType;
			} else {
				GGLog.LogWarning($"Language type not found for language code {locale}", LogMessageType.Localization);
			}
		}

		private static languageType FindLanguageSettingForLocale(string locale)
		{
			foreach (var languageType in GetRankingLanguageTypes())
			{
				if (string.Equals(languageType.languageCode, locale, System.StringComparison.OrdinalIgnoreCase))
				{
					return languageType;
				}
			}

			return null;
		}

		public static languageType[] GetRankingLanguageTypes()
		{
			foreach (var rankingLanguageSettings in BalancingDataService.GetBalancingData<languageSettingType>())
			{
				if (!string.Equals(rankingLanguageSettings.name, kLanguageSettingListName, System.StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				
				// The first setting with a matching name wins. Without one an empty array is
				// returned, so callers iterate nothing.
				return rankingLanguageSettings.language;
			}
			
			return new languageType[] { };
		}
	}
}
