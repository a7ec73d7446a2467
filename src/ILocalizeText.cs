using Core.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Defines methods and properties required to find and display 
    /// a localized text in a releated UI text component
    /// </summary>
    public interface ILocalizeText : ILocalize
    {
        /// <summary>
        /// This gives access to the Unity object behind the text so callers can use it as a
        /// component.
        /// </summary>
        UnityEngine.Object Object { get; }
        int fontSize { get; set; }
    }

    public static class HashtableConsts
    {
        public const string
            Amount = "{amount}",
            Target = "{target}",
            Level = "{level}",
            Good = "{good}";
        private const string Player = "{player}";
        public const string Value0 = "{0}";
        /// <summary>
        /// This is the list of placeholders the fallback text searches for; Value0 is not in it.
        /// </summary>
        public static readonly string[] All =
            new [] { HashtableConsts.Amount, HashtableConsts.Target, HashtableConsts.Level, HashtableConsts.Player };
    }
}
