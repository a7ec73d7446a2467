using System;

namespace Core.Localization
{
    /// <summary>
    /// Version of a translation table, as stored in its file.
    /// </summary>
    public sealed class LanguageVersion
    {
        public LanguageVersion(int version)
        {
            Version = version;
        }

        public int Version { get; }

        public override string ToString()
        {
            return Version.ToString();
        }
    }

    /// <summary>
    /// Decimals shown by Localize.Number and Localize.Percentage; the value is the decimal count,
    /// so a literal 0 means whole numbers.
    /// </summary>
    public enum DecimalPrecision
    {
        Automatic = -1,
        WholeNumbers = 0
    }

    /// <summary>
    /// A text component that shows the translation of one of its text ids.
    /// </summary>
    public interface ILocalize
    {
        string[] TextIds { get; set; }

        string Text { get; set; }
    }

    /// <summary>
    /// The game's own duration and date styles; formatType is whatever the caller passed to
    /// Localize.Duration or Localize.DateTime (null for the default style).
    /// </summary>
    public interface ILocalizeFormatter
    {
        string FormatDuration(double seconds, object formatType);

        string FormatDateTime(DateTime dateTime, object formatType);
    }

    public static class LocalizeIntExtensions
    {
        public static string Number(this int value)
        {
            return Localize.Number(value);
        }

        /// <summary>
        /// With showSign a positive value gets a leading "+", e.g. 5 gives "+5" and -5 gives "-5".
        /// </summary>
        public static string ToLocalizedNumber(int value, bool showSign)
        {
            string number = Localize.Number(value);
            return showSign && value > 0 ? "+" + number : number;
        }
    }

    public static class LocalizeDoubleExtensions
    {
        public static string Number(this double value)
        {
            return Localize.Number(value);
        }
    }

    public static class LocalizeStringExtensions
    {
        /// <summary>
        /// The string is the text key: "free".Localize() is Localize.Text("free").
        /// </summary>
        public static string Localize(this string key, params object[] args)
        {
            return Core.Localization.Localize.Text(key, args);
        }

        public static string Text(this string key, params object[] args)
        {
            return Core.Localization.Localize.Text(key, args);
        }
    }
}
