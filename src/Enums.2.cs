namespace PELSALIA.AoK
{
    public enum PaymentOfferType
    {
        Unknown = 0,
        SingleOffer = 1,
        BundledOffer = 2,
        GrowthBasedOffer = 3,
        Subscription = 4,
    }

    public enum ProgressDirection
    {
        LeftToRight = 0,
        RightToLeft = 1,
        BottomToTop = 2,
        TopToBottom = 3,
    }

    public enum ProgressType
    {
        None = 0,
        Number = 1,
        Duration = 2,
        Percentage = 3,
        Task = 4,
    }

    /// <summary>
    /// Identifies which UI entry point opened the shop; the numbers may already be recorded, so
    /// append new sources at the end.
    /// </summary>
    public enum ShopClickSource
    {
        HudOffer = 0,
        AddGoldButton = 1,
        ForcedOffer = 2,
        MissingGold = 3,
        MissingOfferOnlyItem = 4,
        QuestShowMe = 5,
        Store = 6,
        ActionButton = 7,
        LeagueOverview = 8,
        SubscriptionSettings = 9,
    }

    /// <summary>
    /// Member names are lower snake case and serve as step names, so spellings such as
    /// payment_succesful must stay as they are.
    /// </summary>
    public enum ShopStep
    {
        shop_click = 0,
        view_loaded = 1,
        checkout = 2,
        payment_succesful = 3,
        payment_failure = 4,
        loaded_game_package = 5,
        inspected_game_package = 6,
        selected_game_package = 7,
        shop_quit = 8,
        store_payment_successful = 9,
        store_payment_failure = 10,
        offer_refreshed = 11,
        offer_details = 12,
    }

    public enum SortOrderType
    {
        Ascending = 0,
        Descending = 1,
    }

    public enum TutorialType
    {
        None = 0,
        Tutorial = 1,
        Teaching = 2,
    }
}
