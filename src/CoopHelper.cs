using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Display helpers for coop settings.
    /// </summary>
    public static class CoopHelper
    {
        /// <summary>
        /// Localized name of a join policy, key "coopJoinPolicy_" plus the policy in lower case.
        /// </summary>
        public static string GetJoinPolicyString(CoopJoinPolicyType joinPolicy)
        {
            return Localize.Text("coopJoinPolicy_" + joinPolicy.ToString().ToLower());
        }

        /// <summary>
        /// The coop language matching the player's language, else the first listed one, in lower
        /// case; empty when none is listed.
        /// </summary>
        public static string GetDefaultLanguageCode(coopLanguageType[] languages)
        {
            if (languages == null || languages.Length == 0)
            {
                return string.Empty;
            }

            string playerLanguage = LocaleModel.CurrentLanguageCode;
            foreach (coopLanguageType language in languages)
            {
                if (string.Equals(language.languageCode, playerLanguage, System.StringComparison.OrdinalIgnoreCase))
                {
                    return language.languageCode.ToLower();
                }
            }

            return languages[0].languageCode.ToLower();
        }
    }
}
