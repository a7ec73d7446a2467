using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Core.Localization
{
    /// <summary>
    /// Static access to the active translation table and to number, percentage, duration and date
    /// formatting in the active language. Until Init runs, texts fall back to their keys and
    /// numbers use the invariant culture.
    /// </summary>
    public static class Localize
    {
        private static IDictionary<string, string> translations = new Dictionary<string, string>();
        private static CultureInfo culture = CultureInfo.InvariantCulture;
        private static ILocalizeFormatter formatter;

        public static bool IsInitialized { get; private set; }

        public static string Language { get; private set; }

        public static LanguageVersion Version { get; private set; }

        /// <summary>
        /// Replaces the whole table, so a later call (the full table after the mini one, or a
        /// language switch) drops every text of the previous one.
        /// </summary>
        public static void Init(IDictionary<string, string> texts, string language, LanguageVersion version, ILocalizeFormatter localizeFormatter)
        {
            translations = texts ?? new Dictionary<string, string>();
            Language = language;
            Version = version;
            formatter = localizeFormatter;
            culture = GetCulture(language);
            IsInitialized = true;
        }

        /// <summary>
        /// Returns the translation of id, with {0}, {1}... filled from args. A missing id returns
        /// the id itself; a translation whose placeholders do not fit args is returned unfilled.
        /// </summary>
        public static string Text(string id, params object[] args)
        {
            string text = Lookup(id);
            if (args == null || args.Length == 0)
            {
                return text;
            }

            try
            {
                return string.Format(culture, text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        /// <summary>
        /// Named placeholders: each key of the table (e.g. "{amount}") is replaced by its value.
        /// </summary>
        public static string Text(string id, Hashtable replacements)
        {
            string text = Lookup(id);
            if (replacements == null)
            {
                return text;
            }

            foreach (DictionaryEntry entry in replacements)
            {
                text = text.Replace(Convert.ToString(entry.Key, culture), Convert.ToString(entry.Value, culture));
            }

            return text;
        }

        /// <summary>
        /// A URL kept in the table per language; a key that is not in the table is taken as the URL.
        /// </summary>
        public static string Url(string key)
        {
            return Lookup(key);
        }

        public static string Number(int number)
        {
            return number.ToString("#,0", culture);
        }

        /// <summary>
        /// Automatic shows up to two decimals and none for whole values; WholeNumbers rounds.
        /// </summary>
        public static string Number(double number, DecimalPrecision precision = DecimalPrecision.Automatic)
        {
            return number.ToString(NumberFormat(precision), culture);
        }

        /// <summary>
        /// The value is a fraction: 0.25 gives "25%".
        /// </summary>
        public static string Percentage(double value, DecimalPrecision precision = DecimalPrecision.Automatic)
        {
            return value.ToString(NumberFormat(precision) + "%", culture);
        }

        /// <summary>
        /// formatType is handed to the formatter given to Init (the game's own duration styles);
        /// before Init, or without formatter, the duration reads d:hh:mm:ss.
        /// </summary>
        public static string Duration(double seconds, object formatType = null)
        {
            if (formatter != null)
            {
                return formatter.FormatDuration(seconds, formatType);
            }

            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, Math.Round(seconds)));
            return span.Days > 0 ? span.ToString(@"d\:hh\:mm\:ss") : span.ToString(@"hh\:mm\:ss");
        }

        public static string DateTime(DateTime dateTime, object formatType = null)
        {
            if (formatter != null)
            {
                return formatter.FormatDateTime(dateTime, formatType);
            }

            return dateTime.ToString(culture);
        }

        /// <summary>
        /// A Unix timestamp in seconds, shown in local time.
        /// </summary>
        public static string DateTime(long unixSeconds, object formatType = null)
        {
            return DateTime(DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime, formatType);
        }

        private static string Lookup(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }

            return translations.TryGetValue(key, out string text) && text != null ? text : key;
        }

        private static string NumberFormat(DecimalPrecision precision)
        {
            return precision == DecimalPrecision.WholeNumbers ? "#,0" : "#,0.##";
        }

        /// <summary>
        /// Language codes come as "en" or "en_US"; an unknown one formats like the invariant
        /// culture.
        /// </summary>
        private static CultureInfo GetCulture(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return CultureInfo.InvariantCulture;
            }

            try
            {
                return CultureInfo.GetCultureInfo(language.Replace('_', '-'));
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
