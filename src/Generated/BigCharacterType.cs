/*
 * String identifiers for the eight big character types; each value is the member name prefixed
 * with BigCharacter_. AllTypes lists the same literals in declaration order for iteration.
 */
namespace PELSALIA.AoK.Generated
{
    public class BigCharacterType
    {
        public const string Helias = "BigCharacter_Helias";
        public const string Guardsman = "BigCharacter_Guardsman";
        public const string Stompa = "BigCharacter_Stompa";
        public const string Annabelle = "BigCharacter_Annabelle";
        public const string Loki = "BigCharacter_Loki";
        public const string Paladin = "BigCharacter_Paladin";
        public const string Gladius = "BigCharacter_Gladius";
        public const string Esmeralda = "BigCharacter_Esmeralda";

        /// <summary>
        /// These literals repeat the constants' values, so change both together.
        /// </summary>
        public static string[] AllTypes = new string[] { "BigCharacter_Helias", "BigCharacter_Guardsman", "BigCharacter_Stompa", "BigCharacter_Annabelle", "BigCharacter_Loki", "BigCharacter_Paladin", "BigCharacter_Gladius", "BigCharacter_Esmeralda" };
    }
}
