/*
 * Holds the game's language setup as an editor-created asset: the locale codes players can pick, a
 * fallback locale, default font names and material lists, per-locale font overrides and currency
 * symbol substitutions. Each lookup method scans its serialized array from the start and returns
 * the first match, so entry order in the asset decides ties. Callers read everything through these
 * methods and the public fields, and nothing here changes the data at runtime.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(fileName = "AvailableLanguages", menuName = "Configurations/Language")]
    public sealed class AvailableLanguagesConfiguration : ScriptableObject
    {
        /// <summary>
        /// Returned by GetAlternativeLocaleCode whenever no available code starts with the
        /// requested language code.
        /// </summary>
        [SerializeField]
        private string defaultLocaleCode;
        /// <summary>
        /// Compared by exact string equality in IsLanguageAvailable and by prefix in
        /// GetAlternativeLocaleCode; both index it without a null check, so the asset must have
        /// this array assigned.
        /// </summary>
        [SerializeField]
        private string[] availableLocaleCodes;

        #region NewFonts

        // Default State
        // These don't changes based on the language we we're running. 
        // We need this for regular symbols like ?, !, @ and others to use the current Font or must be the fallback font 
        [Header("Font Default Names")]
        [SerializeField]
        public string CoreSansFontName;
        [SerializeField]
        public string FrutigerFontName;
        [SerializeField]
        public string RockFontName;
        [SerializeField]
        public string CurrencyFontName;

        [Header("Font Default Materials")]
        [SerializeField]
        public string[] CoreSans_Materials;
        [SerializeField]
        public string[] Frutiger_Materials;
        [SerializeField]
        public string[] Rock_Materials;

        /// <summary>
        /// Per-locale overrides found by GetReplacementSettings; if two entries share a LocaleCode
        /// only the first is ever returned.
        /// </summary>
        [Header("Replacements")]
        [SerializeField]
        private FontReplacementSettings[] replacementRules;

        [Header("Currency Symbols")]
        [SerializeField]
        private CurrencySymbolReplacement[] currencyReplacements; // To replace the currency Symbol. For example, the all Arabic languages have a $ ar R.S so the currency Symbol $ has to be normal size 

        /// <summary>
        /// One locale's override of the three default font names and their material lists, matched
        /// to a locale by LocaleCode equality.
        /// </summary>
        [Serializable]
        public sealed class FontReplacementSettings
        {
            [SerializeField]
            public string LocaleCode;

            [Header("CoreSans Replacement")]
            [SerializeField]
            public string CoreSans_FontName;
            [SerializeField]
            public string[] CoreSans_Materials;

            [Header("FrutigerSDF_Latin Replacement")]
            [SerializeField]
            public string Frutiger_FontName;
            [SerializeField]
            public string[] Frutiger_Materials;

            [Header("PELSALIATheRockBlackSDF_Latin Replacement")]
            [SerializeField]
            public string Rock_FontName;
            [SerializeField]
            public string[] Rock_Materials;
        }

        /// <summary>
        /// Pairs a numeric currency code with the text shown in its place; the whole array is
        /// handed out through CurrencyReplacements, so matching a code happens in the caller.
        /// </summary>
        [Serializable]
        public sealed class CurrencySymbolReplacement
        {
            [SerializeField]
            public int IsoCode;
            [SerializeField]
            public string Replacement;
        }
        #endregion

        public bool IsLanguageAvailable(string code)
        {
            for (int i = 0; i < availableLocaleCodes.Length; ++i)
            {
                if (availableLocaleCodes[i] == code)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves a bare language code to the first available locale that starts with it, e.g.
        /// "pt" against ["en-US", "pt-BR"] gives "pt-BR", while "xx" falls back to
        /// defaultLocaleCode.
        /// </summary>
        public string GetAlternativeLocaleCode(string languageCode)
        {
            for (int i = 0; i < availableLocaleCodes.Length; ++i)
            {
                if (availableLocaleCodes[i].StartsWith(languageCode))
                {
                    return availableLocaleCodes[i];
                }
            }
            return defaultLocaleCode;
        }

        /// <summary>
        /// Returns the serialized array itself, so a caller that writes into it changes the asset's
        /// list.
        /// </summary>
        public string[] AllAvailableLanguages()
        {
            return availableLocaleCodes;
        }

        /// <summary>
        /// Gives null both when no rules are set and when no rule matches, so callers must fall
        /// back to the default font fields in either case.
        /// </summary>
        public FontReplacementSettings GetReplacementSettings(string localeCode)
        {
            if (replacementRules == null)
            {
                return null;
            }

            for (int i = 0; i < replacementRules.Length; i++)
            {
                if (replacementRules[i].LocaleCode == localeCode)
                {
                    return replacementRules[i];
                }
            }
            return null;
        }

        public CurrencySymbolReplacement[] CurrencyReplacements
        {
            get
            {
                return currencyReplacements;
            }
        }
    }
}
