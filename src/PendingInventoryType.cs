namespace PELSALIA.AoK
{
    /// <summary>
    /// Source of a pending inventory transfer, the TypeId the server sends with it. NONE (0) marks
    /// an entry without a source; the points and ranking rewards come in six tiers each.
    /// </summary>
    public enum PendingInventoryType
    {
        NONE = 0,
        System = 1,
        WelcomeBackPackage = 2,
        SkyLaunchGift = 3,
        CafeCelebrationGift = 4,
        SonyGift = 5,
        BirthdayGift = 6,
        PlayerLeaguePoints1 = 11,
        PlayerLeaguePoints2 = 12,
        PlayerLeaguePoints3 = 13,
        PlayerLeaguePoints4 = 14,
        PlayerLeaguePoints5 = 15,
        PlayerLeaguePoints6 = 16,
        CoopLeaguePoints1 = 21,
        CoopLeaguePoints2 = 22,
        CoopLeaguePoints3 = 23,
        CoopLeaguePoints4 = 24,
        CoopLeaguePoints5 = 25,
        CoopLeaguePoints6 = 26,
        CollectLeaguePoints1 = 31,
        CollectLeaguePoints2 = 32,
        CollectLeaguePoints3 = 33,
        CollectLeaguePoints4 = 34,
        CollectLeaguePoints5 = 35,
        CollectLeaguePoints6 = 36,
        PlayerLeagueRanking = 40,
        CoopLeagueRanking = 41,
        CollectLeagueRanking = 42,
        PurchasePointEventPoints1 = 51,
        PurchasePointEventPoints2 = 52,
        PurchasePointEventPoints3 = 53,
        PurchasePointEventPoints4 = 54,
        PurchasePointEventPoints5 = 55,
        PurchasePointEventPoints6 = 56,
        TraderEveentFulfilled = 60,
    }
}
