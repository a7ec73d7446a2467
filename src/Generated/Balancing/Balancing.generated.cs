/*
 * Defines the value sets of the balancing data. Resources, subscriptions and UI menus have
 * explicit numbers, while the lower-case enums are numbered from zero in declaration order. Some
 * of them share names with the protocol's buff enums but not always numbers, so a plain integer
 * cast between the two can land on a different member.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    /// <summary>
    /// The numbers are explicit, out of declaration order and all distinct, so reordering members
    /// changes nothing but renumbering one changes which resource a stored or sent value means;
    /// default(ResourcesType) is None.
    /// </summary>
    public enum ResourcesType
    {
        None = 0,
        Coins = 1,
        Rubies = 2,
        LoyaltyPoints = 23,
        TournamentCoins = 101,
        LuckyCoins = 239,
        Tickets = 70,
        TicketsPremium = 235,
        Blessing = 18,
        BlessingPremium = 37,
        BlessingInstant = 96,
        Mana = 288,
        Keys = 124,
        Snippets = 125,
        RoyalOrder1day = 202,
        RoyalOrder3day = 203,
        RoyalOrder7day = 204,
        CoopFunds = 74,
        UnitMilitia = 14,
        UnitSpearman = 15,
        UnitKnight = 16,
        UnitPaladin = 17,
        Logs = 135,
        Planks = 136,
        Furniture = 137,
        Boulders = 262,
        Blocks = 263,
        Pillars = 264,
        Flour = 265,
        Bread = 266,
        IronOre = 267,
        IronBars = 268,
        EnchantedLogs = 269,
        MagicLogs = 270,
        InstantLogs = 271,
        EnchantedPlanks = 272,
        MagicPlanks = 273,
        InstantPlanks = 274,
        EnchantedBoulders = 275,
        MagicBoulders = 276,
        InstantBoulders = 277,
        EnchantedBlocks = 278,
        MagicBlocks = 279,
        InstantBlocks = 280,
        EnchantedFlour = 281,
        MagicFlour = 282,
        InstantFlour = 283,
        EnchantedIronOre = 284,
        MagicIronOre = 285,
        InstantIronOre = 286,
        Barrels = 289,
        TradingScale = 290,
        Cartwheel = 291,
        AncientBooks = 292,
        Quills = 293,
        AncientScrolls = 294,
        Hammer = 295,
        IronNails = 296,
        Shingles = 297,
        RoyalCoupons = 57,
        ManaWellBlueprints = 287,
        MarketCertificates = 71,
        RoyalLicense = 205,
        ElvenWood = 3,
        AdamantNails = 4,
        MysticalHammer = 5,
        MysticalArmor = 6,
        HolyRelics = 7,
        Treasure = 8,
        Meat = 9,
        OrcishWeapon = 10,
        OrcishArmor = 11,
        BeerBarrel = 12,
        Jewelry = 13,
        /// <summary>
        /// XPs, Military and Worker form a separate 900 to 902 band, above every other member.
        /// </summary>
        XPs = 900,
        Military = 901,
        Worker = 902,
    }

    public enum SubscriptionTypesType
    {
        None = 0,
        SubscriptionFarmClub = 10,
    }

    public enum UiDefinitionsType
    {
        None = 0,
        FarmManagement = 1,
        ShopMenu = 9,
        /// <summary>
        /// BuildMenu is 2 although it is declared after ShopMenu at 9, so the number identifies the
        /// menu and the position does not.
        /// </summary>
        BuildMenu = 2,
        ChooseProductMenu = 3,
        RankingMenu = 4,
        QuestMenu = 5,
        MarketMenu = 10,
        AcademyMenu = 6,
        NurseryMenu = 7,
        WheelOfFortuneMenu = 8,
        TournamentMenu = 11,
    }

    /// <summary>
    /// Implicit numbering runs from 0 to 9; the protocol's BuffContextType adds CAFE and FISH, so
    /// after CONTRACT the numbers part: PROJECT is 8 here but 9 there, and OFFER is 9 here but 11
    /// there.
    /// </summary>
    public enum buffContextType
    {
        ANY,
        PRODUCTION,
        CONSTRUCTION,
        EXPANSION,
        TRADE,
        MISSION,
        EVENT,
        CONTRACT,
        PROJECT,
        OFFER,
    }

    /// <summary>
    /// Numbers 0 to 5 match the protocol's BuffHierarchyType member for member, the only buff enum
    /// here where they do.
    /// </summary>
    public enum buffHierarchyType
    {
        ALLIANCE,
        PLAYER,
        FARM,
        BUILDING_CATEGORY,
        BUILDING_GROUP,
        BUILDING,
    }

    /// <summary>
    /// Matches the protocol's BuffTargetType only up to MARKET_XP at 7; HAPPINESS is 8 here against
    /// 9 there, and POINTS is 9 against 11.
    /// </summary>
    public enum buffTargetType
    {
        ANY,
        TIME,
        COST,
        PRODUCT,
        REVENUE,
        XP,
        FAME,
        MARKET_XP,
        HAPPINESS,
        POINTS,
    }

    public enum coopPermissionType
    {
        canEditCoopStats,
        canPromoteLeader,
        canPromoteDeputy,
        canPromoteMember,
        canKickLeader,
        canKickDeputy,
        canKickMember,
        canKickCandidate,
        canEditProjects,
        canInvite,
        canSpendFunds,
    }

    /// <summary>
    /// MONDAY is 0 and SUNDAY is 6, while System.DayOfWeek has Sunday as 0, so a direct cast turns
    /// MONDAY into Sunday and SUNDAY into Saturday.
    /// </summary>
    public enum dayOfWeekType
    {
        MONDAY,
        TUESDAY,
        WEDNESDAY,
        THURSDAY,
        FRIDAY,
        SATURDAY,
        SUNDAY,
    }

    public enum eventType
    {
        playerPoints,
        coopPoints,
        playerLeague,
        coopLeague,
        collectLeague,
        expansionDiscount,
        purchasePoints,
        trader,
        coopProjectsBonus,
        outskirtDiscount,
    }

    /// <summary>
    /// none is 0 and the categories run from 1 to 31 in declaration order, so inserting a member
    /// anywhere but the end renumbers every member after it.
    /// </summary>
    public enum shopCategoryType
    {
        none,
        fence,
        facilities,
        residentialBuildings,
        decorations,
        acres,
        chickenCoops,
        pigPens,
        cowBarns,
        goatStables,
        duckCoops,
        appleOrchards,
        cherryOrchards,
        almondOrchards,
        windmills,
        silos,
        composters,
        advResidentials,
        advAcres,
        advDecos,
        woodcutter,
        sawMill,
        carpenter,
        stoneQuarry,
        stonecutter,
        mason,
        farm,
        bakery,
        ironMine,
        forge,
        trainingGround,
        barracks,
    }

    /// <summary>
    /// odd is 0, so default(weekOfYearType) is odd.
    /// </summary>
    public enum weekOfYearType
    {
        odd,
        even,
    }
}
