/*
 * Language settings kinds; RankingLanguages is the only member besides None.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum LanguageSettingsType
    {
        None = 0,
        RankingLanguages = 1,
    }
}
