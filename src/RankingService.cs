/*
 * Exposes RankingModel's ranking languages. Setting an unknown code is ignored after a logged
 * warning.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class RankingService
    {
	    public static string CurrentLanguageCode
	    {
		    get => RankingModel.CurrentLocale.languageCode;
			set => RankingModel.SetCurrentLocale(value);
	    }

	    public static IList<languageType> GetAllLanguageTypes()
	    {
		    return RankingModel.GetRankingLanguageTypes();
	    }
	}
}
