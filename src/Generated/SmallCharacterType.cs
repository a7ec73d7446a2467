/*
 * Ninety-seven string constants, each valued "profilePicture_" followed by the constant's name
 * with its first letter lowered; for example, Duck1 is "profilePicture_duck1". The AllTypes array
 * at the end holds all 97 in declaration order. Because the 15-character prefix is shared by every
 * value, removing it and capitalising the first letter gives back the constant name. The order is
 * neither alphabetical nor numeric, so positions in AllTypes come only from where a constant sits
 * in this list.
 */
using UnityEngine;
namespace PELSALIA.AoK.Generated
{
    /// <summary>
    /// AllTypes is a hand-written copy of the constant list. A constant declared without being
    /// appended there is invisible to any code that walks AllTypes.
    /// </summary>
    public class SmallCharacterType
    {
        public const string WinterTessa = @"profilePicture_winterTessa";
        /// <summary>
        /// The four PlayerLeague constants are not adjacent. In AllTypes, Gold is at index 1,
        /// Emerald at 29, Silver at 55 and Bronze at 86.
        /// </summary>
        public const string PlayerLeagueGold = @"profilePicture_playerLeagueGold";
        public const string Gladius = @"profilePicture_gladius";
        public const string Lester = @"profilePicture_lester";
        public const string Duck1 = @"profilePicture_duck1";
        public const string Dog1 = @"profilePicture_dog1";
        public const string Flowers4 = @"profilePicture_flowers4";
        public const string Male3 = @"profilePicture_male3";
        public const string George = @"profilePicture_george";
        public const string Dog4 = @"profilePicture_dog4";
        public const string Barnacle = @"profilePicture_barnacle";
        public const string Duck2 = @"profilePicture_duck2";
        public const string Jack = @"profilePicture_jack";
        /// <summary>
        /// Roster2 is declared before Roster1, so in AllTypes Roster2 is at index 13 and Roster1 at
        /// index 16.
        /// </summary>
        public const string Roster2 = @"profilePicture_roster2";
        public const string TessaFairytale = @"profilePicture_tessaFairytale";
        public const string Birthday1 = @"profilePicture_birthday1";
        public const string Roster1 = @"profilePicture_roster1";
        public const string WinterMatilda = @"profilePicture_winterMatilda";
        public const string Paladin = @"profilePicture_paladin";
        public const string GeorgeFairytale = @"profilePicture_georgeFairytale";
        public const string Johnny = @"profilePicture_johnny";
        public const string Loki = @"profilePicture_loki";
        public const string Female6 = @"profilePicture_female6";
        public const string Flowers5 = @"profilePicture_flowers5";
        public const string Fishing1 = @"profilePicture_fishing1";
        /// <summary>
        /// HalloweenJack and JackHalloween (further down) are two constants with different values,
        /// "profilePicture_halloweenJack" and "profilePicture_jackHalloween". Both appear in
        /// AllTypes.
        /// </summary>
        public const string HalloweenJack = @"profilePicture_halloweenJack";
        public const string TessaValentinesDay = @"profilePicture_tessaValentinesDay";
        public const string JackUfo = @"profilePicture_jackUfo";
        public const string Dog3 = @"profilePicture_dog3";
        public const string PlayerLeagueEmerald = @"profilePicture_playerLeagueEmerald";
        public const string Yarnacle = @"profilePicture_yarnacle";
        public const string Eva = @"profilePicture_eva";
        public const string Rod = @"profilePicture_rod";
        public const string Rose = @"profilePicture_rose";
        public const string HalloweenGhost = @"profilePicture_halloweenGhost";
        public const string BennyValentinesDay = @"profilePicture_bennyValentinesDay";
        public const string Daniel = @"profilePicture_daniel";
        public const string MonicaAsia = @"profilePicture_monicaAsia";
        public const string GeorgeHalloween = @"profilePicture_georgeHalloween";
        public const string Helias = @"profilePicture_helias";
        /// <summary>
        /// LanaWinter and WinterLana (further down) are also two distinct values,
        /// "profilePicture_lanaWinter" and "profilePicture_winterLana". The other winter constants
        /// (WinterTessa, WinterMatilda, WinterNils) all use the Winter-first form.
        /// </summary>
        public const string LanaWinter = @"profilePicture_lanaWinter";
        public const string Benny = @"profilePicture_benny";
        public const string Matilda = @"profilePicture_matilda";
        public const string RitaFairytale = @"profilePicture_ritaFairytale";
        public const string JimUfo = @"profilePicture_jimUfo";
        public const string JimHalloween = @"profilePicture_jimHalloween";
        public const string Owl3 = @"profilePicture_owl3";
        public const string Girl1 = @"profilePicture_girl1";
        public const string Monica = @"profilePicture_monica";
        public const string JackHalloween = @"profilePicture_jackHalloween";
        public const string Nils = @"profilePicture_nils";
        public const string Stompa = @"profilePicture_stompa";
        public const string Lamb1 = @"profilePicture_lamb1";
        public const string Squirrel = @"profilePicture_squirrel";
        public const string Owl1 = @"profilePicture_owl1";
        public const string PlayerLeagueSilver = @"profilePicture_playerLeagueSilver";
        public const string Vicky = @"profilePicture_vicky";
        public const string Male2 = @"profilePicture_male2";
        /// <summary>
        /// Emerald3 is a separate constant from PlayerLeagueEmerald, and no Emerald1 or Emerald2 is
        /// declared here.
        /// </summary>
        public const string Emerald3 = @"profilePicture_emerald3";
        public const string Female5 = @"profilePicture_female5";
        /// <summary>
        /// Default is not at the front of AllTypes. It is the 61st entry, at index 60, while index
        /// 0 is WinterTessa.
        /// </summary>
        public const string Default = @"profilePicture_default";
        public const string Jim = @"profilePicture_jim";
        public const string HalloweenCat = @"profilePicture_halloweenCat";
        public const string MontgomeryCandy = @"profilePicture_montgomeryCandy";
        public const string Dog2 = @"profilePicture_dog2";
        public const string WinterLana = @"profilePicture_winterLana";
        public const string Lilly = @"profilePicture_lilly";
        public const string Rita = @"profilePicture_rita";
        public const string Lamb2 = @"profilePicture_lamb2";
        public const string TessaCamping = @"profilePicture_tessaCamping";
        public const string Lana = @"profilePicture_lana";
        public const string WinterNils = @"profilePicture_winterNils";
        public const string LesterFairytale = @"profilePicture_lesterFairytale";
        public const string Annabelle = @"profilePicture_annabelle";
        public const string Female3 = @"profilePicture_female3";
        public const string Female2 = @"profilePicture_female2";
        public const string Owl2 = @"profilePicture_owl2";
        public const string Cow1 = @"profilePicture_cow1";
        public const string Female4 = @"profilePicture_female4";
        public const string Flowers3 = @"profilePicture_flowers3";
        public const string Flowers2 = @"profilePicture_flowers2";
        public const string Owl4 = @"profilePicture_owl4";
        public const string Female1 = @"profilePicture_female1";
        public const string Male1 = @"profilePicture_male1";
        public const string Claire = @"profilePicture_claire";
        public const string Deers = @"profilePicture_deers";
        public const string PlayerLeagueBronze = @"profilePicture_playerLeagueBronze";
        public const string LesterUfo = @"profilePicture_lesterUfo";
        public const string James = @"profilePicture_james";
        public const string Bird1 = @"profilePicture_bird1";
        public const string Flowers1 = @"profilePicture_flowers1";
        public const string Rabbit1 = @"profilePicture_rabbit1";
        public const string Esmeralda = @"profilePicture_esmeralda";
        public const string Cat1 = @"profilePicture_cat1";
        public const string Pig1 = @"profilePicture_pig1";
        public const string Guardsman = @"profilePicture_guardsman";
        public const string Tessa = @"profilePicture_tessa";
        /// <summary>
        /// Entries follow declaration order, so inserting a constant above shifts the index of
        /// every later entry. AllTypes.Length is 97.
        /// </summary>
        public static string[] AllTypes = { WinterTessa, PlayerLeagueGold, Gladius, Lester, Duck1, Dog1, Flowers4, Male3, George, Dog4, Barnacle, Duck2, Jack, Roster2, TessaFairytale, Birthday1, Roster1, WinterMatilda, Paladin, GeorgeFairytale, Johnny, Loki, Female6, Flowers5, Fishing1, HalloweenJack, TessaValentinesDay, JackUfo, Dog3, PlayerLeagueEmerald, Yarnacle, Eva, Rod, Rose, HalloweenGhost, BennyValentinesDay, Daniel, MonicaAsia, GeorgeHalloween, Helias, LanaWinter, Benny, Matilda, RitaFairytale, JimUfo, JimHalloween, Owl3, Girl1, Monica, JackHalloween, Nils, Stompa, Lamb1, Squirrel, Owl1, PlayerLeagueSilver, Vicky, Male2, Emerald3, Female5, Default, Jim, HalloweenCat, MontgomeryCandy, Dog2, WinterLana, Lilly, Rita, Lamb2, TessaCamping, Lana, WinterNils, LesterFairytale, Annabelle, Female3, Female2, Owl2, Cow1, Female4, Flowers3, Flowers2, Owl4, Female1, Male1, Claire, Deers, PlayerLeagueBronze, LesterUfo, James, Bird1, Flowers1, Rabbit1, Esmeralda, Cat1, Pig1, Guardsman, Tessa };
    }
}
