/*
 * Builds the list of league tiers shown in the league overview dialog for one category at a time
 * and hands it to the scroller along with the index of the player's current league.
 * PropertiesUpdated picks the category whose event type matches the incoming event data. The arrow
 * buttons step through the categories with wraparound. League-level, offer and package events
 * rebuild the list for the same category. Per-category data providers are created once from the
 * balancing categories and cached. currentDisplayedCategory indexes the providers, the balancing
 * categories and the medal prefixes alike, so all of them must have the same order. Load registers
 * the scroller's click handlers, Show subscribes to buttons and services, and Hide undoes every
 * subscription and empties the list.
 */
using System.Collections.Generic;
using Core;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class LeagueOverviewContent : ADialogContent<LeagueDialogContentProperties>
    {
        /// <summary>
        /// Matched case-sensitively against balancing category names in CreateCategoryDataProviders
        /// to decide where a category reads its league level from.
        /// </summary>
        private const string kPlayerLeagueSubstring = "player";
        private const string kCoopLeagueSubstring = "coop";
        /// <summary>
        /// A category matching only this substring gets a default provider with no level getter and
        /// zero leagues, so GenerateData shows no cells for it.
        /// </summary>
        private const string kCollectLeagueSubstring = "collect";

        [SerializeField]
        [UnityEngine.HeaderAttribute("References")]
        private LeagueOverviewScroller scrollController;

        [SerializeField]
        private Button helpButton;
        [SerializeField]
        private TMP_Text leagueTitle;
        [SerializeField]
        private Button leftArrowButton;
        [SerializeField]
        private Button rightArrowButton;

        // Asset names
        [SerializeField]
        [UnityEngine.HeaderAttribute("Asset names")]
        private string[] leagueCategoryMedalAssetNamePrefix;

        /// <summary>
        /// Indexed by tier (zero-based league index divided by subLeaguesAmount) and clamped to the
        /// last sprite, so tiers beyond the array reuse the final background.
        /// </summary>
        [SerializeField]
        private Sprite[] LeagueCategoryBackgrounds;

        // Text Ids
        [SerializeField]
        [LocalizedString]
        [UnityEngine.HeaderAttribute("Text Ids")]
        private string helpTextTitleId;
        [SerializeField]
        [LocalizedString]
        private string helpTextBodyId;
        [SerializeField]
        [LocalizedString]
        private string coopFundsPackageDescTextId;
        /// <summary>
        /// The zero-based tier index is appended to this prefix to form league-name text ids, both
        /// for the cells and for the required-league text of blocked rewards.
        /// </summary>
        [SerializeField]
        private string prefixLeagueNameTextIds;

        // Blocker
        [SerializeField]
        [UnityEngine.HeaderAttribute("Blocker")]
        private CoopProjectsBlockController blockController;

        /// <summary>
        /// Compared with the balancing id of the displayed category; on a match the blocker is
        /// started, otherwise it is stopped.
        /// </summary>
        [SerializeField]
        private int coopId = 53;

        /// <summary>
        /// Reused between rebuilds: allocated on the first GenerateData with room for that
        /// category's displayed leagues, then cleared and refilled each time.
        /// </summary>
        private List<LeagueOverviewCellVO> data;
        /// <summary>
        /// Can temporarily go one step out of range after an arrow press; GenerateData wraps it
        /// back before any array is indexed. OnGoldItemClicked also casts it to LeagueCategoryType.
        /// </summary>
        private int currentDisplayedCategory;
        /// <summary>
        /// Stays null until the first PropertiesUpdated or RefreshData, then is built once and
        /// never rebuilt.
        /// </summary>
        private LeagueCategoryDataProvider[] cachedCategoryDataProviders;

        public override void Load()
        {
            // Passes the three cell click handlers to the scroller; they are stored there and
            // handed to each cell view.
            scrollController.Init(OnFreeItemClicked, OnGoldItemClicked, OnPremiumItemClicked);
        }

        public override void Show()
        {
            // Every listener and event added here is removed in Hide, so refreshes and clicks stop
            // while the dialog is hidden.
            helpButton.onClick.AddListener(OnHelpClicked);
            leftArrowButton.onClick.AddListener(OnPressLeftArrow);
            rightArrowButton.onClick.AddListener(OnPressRightArrow);

            // All three level-change events share one handler that ignores the level it receives
            // and rebuilds the whole list.
            CoopService.LeagueLevelChanged += OnAnyLeagueLevelChanged;
            PlayerService.CollectionLeagueLevelChanged += OnAnyLeagueLevelChanged;
            PlayerService.LeagueLevelChanged += OnAnyLeagueLevelChanged;

            OfferTrackerService.OnOfferOwnedChanged += OnOfferOwnedCountChanged;
            PackageService.PackageWasPurchased += OnPackageWasPurchased;
        }

        public override void Hide()
        {
            helpButton.onClick.RemoveListener(OnHelpClicked);
            leftArrowButton.onClick.RemoveListener(OnPressLeftArrow);
            rightArrowButton.onClick.RemoveListener(OnPressRightArrow);

            CoopService.LeagueLevelChanged -= OnAnyLeagueLevelChanged;
            PlayerService.CollectionLeagueLevelChanged -= OnAnyLeagueLevelChanged;
            PlayerService.LeagueLevelChanged -= OnAnyLeagueLevelChanged;
            OfferTrackerService.OnOfferOwnedChanged -= OnOfferOwnedCountChanged;
            PackageService.PackageWasPurchased -= OnPackageWasPurchased;

            // After unsubscribing, the list is emptied and pushed to the scroller with -1 in place
            // of a selected index, and the coop blocker is stopped.
            data.Clear();
            scrollController.SetData(data, -1);
            blockController.Stop();
        }

        public override void Unload()
        { }

        protected override void PropertiesUpdated(LeagueDialogContentProperties newProperties)
        {
            // Both this method and RefreshData reload the tournament menu definition on each call,
            // and its category order determines what currentDisplayedCategory refers to.
            uiElementType uiDef = BalancingDataService.GetBalancingData<uiElementType>((int)UiDefinitionsType.TournamentMenu);
            CheckAndCreateCategoryDataProviders(uiDef);

            // Missing event data is treated as FarmEventsType.None.
            FarmEventsType type = newProperties.LeagueEventData?.Type ?? FarmEventsType.None;

            // Selects the last provider whose event type matches. If none matches,
            // currentDisplayedCategory keeps its previous value.
            for (int i = 0; i < cachedCategoryDataProviders.Length; i++)
            {
                if (cachedCategoryDataProviders[i].EventType == type)
                {
                    currentDisplayedCategory = i;
                }
            }

            // Opening with new properties always passes the player's league index so the scroller
            // can jump to it.
            int selectedLeagueIndex = GenerateData(uiDef);

            scrollController.SetData(data, selectedLeagueIndex);
            UpdateBlockController(uiDef);
        }

        /// <summary>
        /// Arrow navigation passes true so the scroller gets the selected league index. Data events
        /// pass false, which sends -1 instead.
        /// </summary>
        private void RefreshData(bool jumpToSelectedItem = false)
        {
            uiElementType uiDef = BalancingDataService.GetBalancingData<uiElementType>((int)UiDefinitionsType.TournamentMenu);
            CheckAndCreateCategoryDataProviders(uiDef);

            int selectedLeagueIndex = GenerateData(uiDef);
            if (jumpToSelectedItem)
            {
                scrollController.SetData(data, selectedLeagueIndex);
            }
            else
            {
                scrollController.SetData(data, -1);
            }

            UpdateBlockController(uiDef);
        }

        /// <summary>
        /// Does nothing when the definition is null or has no categories. It relies on GenerateData
        /// having already wrapped currentDisplayedCategory.
        /// </summary>
        private void UpdateBlockController(uiElementType uiDef)
        {
            if (uiDef == null || uiDef.category.Length <= 0)
            {
                return;
            }

            if (uiDef.category[currentDisplayedCategory].id == coopId)
            {
                blockController.Init();
            }
            else
            {
                blockController.Stop();
            }
        }

        private void CheckAndCreateCategoryDataProviders(uiElementType uiDef)
        {
            // Providers are created only on the first call, so uiDef must be non-null at that
            // point.
            if (cachedCategoryDataProviders == null)
            {
                CreateCategoryDataProviders(uiDef.category);
            }
        }

        private int GenerateData(uiElementType uiDef)
        {
            // loop around stuff
            currentDisplayedCategory = (currentDisplayedCategory + uiDef.category.Length) % uiDef.category.Length;

            leagueTitle.text = Localize.Text(uiDef.category[currentDisplayedCategory].locaKey);
            leagueRewardsType[] leagueRewardsTypes = uiDef.category[currentDisplayedCategory].leagueReward;
            LeagueCategoryDataProvider dataProvider = cachedCategoryDataProviders[currentDisplayedCategory];

            if (data == null)
            {
                data = new List<LeagueOverviewCellVO>(dataProvider.DisplayedLeagues);
            }

            data.Clear();

            // A category without a level getter keeps level 0 and never requests it. A getter that
            // returns 0 triggers that category's server request, and no cell is selected until the
            // level is known.
            int leagueLevel = 0;
            if (dataProvider.MethodToGetLeagueLevel != null)
            {
                leagueLevel = dataProvider.MethodToGetLeagueLevel();
                if (leagueLevel == 0)
                {
                    dataProvider.MethodToRequestLeagueLevel();
                }
            }

            int subLeaguesAmount = BalancingDataService.Constants.subLeaguesAmount;
            bool isShopAvailable = FarmPaymentService.IsShopAvailable;

            int selectedLeagueIndex = 0;
            // Cell i represents league level i+1. Reward entries past the end of
            // leagueRewardsTypes become null, which yields id 0 for all three rewards. With
            // subLeaguesAmount 3, i=4 is level 5, tier 4/3=1 (medal prefix + "1") and 5%3 = 2
            // stars.
            for (int i = 0; i < dataProvider.DisplayedLeagues; i++)
            {
                int leagueLevelOffset = i + 1;
                leagueRewardsType rewardsType = i < leagueRewardsTypes.Length ? leagueRewardsTypes[i] : null;

                // Locked cells (level above ActiveLeagues) are the same ones GetStarAmount gives 0
                // stars, since index >= ActiveLeagues exactly when index+1 > ActiveLeagues. Reward
                // ids use 0 for none and -1 for limit reached. The premium offer is also 0
                // whenever the shop is unavailable.
                LeagueOverviewCellVO vo = new LeagueOverviewCellVO()
                {
                    LeagueLevel = leagueLevelOffset,
                    IsSelected = leagueLevelOffset == leagueLevel,
                    StarAmount = GetStarAmount(i, leagueLevelOffset, dataProvider.ActiveLeagues, subLeaguesAmount),
                    IsLeagueLevelLocked = leagueLevelOffset > dataProvider.ActiveLeagues,
                    PremiumOfferId = (rewardsType == null || !rewardsType.purchaseOfferIdSpecified || !isShopAvailable) ? 0 : GetOfferId(rewardsType.purchaseOfferId),
                    FreePackageId = (rewardsType == null || !rewardsType.freePackageIdSpecified) ? 0 : GetPackageId(rewardsType.freePackageId),
                    GoldPackageId = (rewardsType == null || !rewardsType.goldPackageIdSpecified) ? 0 : GetPackageId(rewardsType.goldPackageId),
                    MedalAssetName = $"{leagueCategoryMedalAssetNamePrefix[currentDisplayedCategory]}{i / subLeaguesAmount}",
                    BackgroundAssetName = LeagueCategoryBackgrounds[Mathf.Min(i / subLeaguesAmount, LeagueCategoryBackgrounds.Length - 1)].name,
                    LeagueNameTextId = $"{prefixLeagueNameTextIds}{i / subLeaguesAmount}",
                    WasUpdated = true
                };

                // Levels are unique, so at most one cell is selected. If none is selected, the
                // method returns index 0.
                if (vo.IsSelected)
                {
                    selectedLeagueIndex = i;
                }

                data.Add(vo);
            }

            return selectedLeagueIndex;
        }

        private static int GetPackageId(int packageId)
        {
            // Returns -1 once the package's limit is reached so the cell can tell an exhausted
            // package apart from none (0).
            return PackageService.LimitReached(packageId) ? -1 : packageId;
        }

        private static int GetOfferId(int offerId)
        {
            OfferTrackerService.OfferPurchaseAvailability purchaseAvailability =
                OfferTrackerService.GetOfferPurchaseAvailability(offerId);

            // display offer only if there is no limit or it hasn't been reached yet, otherwise hide it
            if ((purchaseAvailability & OfferTrackerService.OfferPurchaseAvailability.IsKnown) != 0 &&
                (purchaseAvailability & OfferTrackerService.OfferPurchaseAvailability.LimitReached) == 0)
            {
                return offerId;
            }

            // A reached limit yields -1 whether or not the offer is known. An offer that is not
            // known and not limited yields 0, the same as having no offer.
            return (purchaseAvailability & OfferTrackerService.OfferPurchaseAvailability.LimitReached) != 0 ? -1 : 0;
        }

        // 0 stars is used for lock state
        private static int GetStarAmount(int index, int leagueLevel, int availableLeagues, int subLeagueAmounts)
        {
            // Cells at or past availableLeagues get 0 stars; this matches IsLeagueLevelLocked in
            // GenerateData.
            if (index >= availableLeagues)
            {
                return 0;
            }

            // Gives the position within the tier, from 1 to subLeagueAmounts. With 3 sub-leagues,
            // levels 4, 5 and 6 give 1, 2 and 3, because 6%3 = 0 maps to 3.
            int result = leagueLevel % subLeagueAmounts;
            return result == 0 ? subLeagueAmounts : result;
        }

        #region Callbacks

        private void OnHelpClicked()
        {
            // An information-only dialog: left-aligned help text with the confirm button hidden.
            ConfirmationDialogProperties props = new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text(helpTextTitleId),
                BodyText = Localize.Text(helpTextBodyId),
                BodyTextAlignment = TextAlignmentOptions.Left,
                IsConfirmButtonVisible = false
            };

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, props, DialogPriority.Foreground));
        }

        private void OnFreeItemClicked(int packageId, int packageLeagueLevel)
        {
            LeagueOverviewRewardDialogProperties props = CreateRewardDialogPropertiesForPackages(packageId, packageLeagueLevel);
            props.Mode = LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.FreePackage;

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueOverviewRewardDialogIdentifier, props, DialogPriority.Foreground));
        }

        private void OnGoldItemClicked(int packageId, int packageLeagueLevel)
        {
            LeagueOverviewRewardDialogProperties props = CreateRewardDialogPropertiesForPackages(packageId, packageLeagueLevel);
            // The package title text is set only while the coop category is displayed. The
            // category index is also cast to LeagueCategoryType, which assumes the balancing
            // category order matches that enum.
            props.PackageRewardTitleTextId = currentDisplayedCategory == (int)LeagueCategoryType.CoopLeague ? coopFundsPackageDescTextId : string.Empty;
            props.Mode = LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.GoldPackage;
            props.LeagueCategoryType = (LeagueCategoryType)currentDisplayedCategory;

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueOverviewRewardDialogIdentifier, props, DialogPriority.Foreground));
        }

        private void OnPremiumItemClicked(int offerId, int packageLeagueLevel)
        {
            // The shop-open tracking call happens before the dialog opens. The offer id travels in
            // the same Id field that the package dialogs use.
            Tracking.TrackShopOpen(ShopClickSource.LeagueOverview);

            LeagueOverviewRewardDialogProperties props = CreateRewardDialogPropertiesForPackages(offerId, packageLeagueLevel);
            props.Mode = LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.Offer;

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueOverviewRewardDialogIdentifier, props, DialogPriority.Foreground));
        }

        private LeagueOverviewRewardDialogProperties CreateRewardDialogPropertiesForPackages(int packageId, int packageLeagueLevel)
        {
            LeagueCategoryDataProvider dataProvider = cachedCategoryDataProviders[currentDisplayedCategory];
            LeagueOverviewRewardDialogProperties props = new LeagueOverviewRewardDialogProperties();

            props.Id = packageId;

            // Calls the displayed category's level getter directly, so this expects a category
            // whose provider sets one.
            int currentLeagueLevel = dataProvider.MethodToGetLeagueLevel();
            // A reward above the player's current level is marked blocked, together with the
            // league and sub-level needed to unlock it.
            if (packageLeagueLevel > currentLeagueLevel)
            {
                int subLeaguesAmount = BalancingDataService.Constants.subLeaguesAmount;

                props.BlockedByLeagueLevel = true;
                // packageLeagueLevel is 1-based, so (level-1)/subLeaguesAmount gives the same tier
                // index that GenerateData builds from i/subLeaguesAmount. With 3 sub-leagues,
                // level 6 gives tier 5/3 = 1 and sub-level 6%3 = 0, which becomes 3.
                props.RequiredLeagueTextId = $"{prefixLeagueNameTextIds}{(packageLeagueLevel - 1) / subLeaguesAmount}";

                int requiredLevelInSubLeage = packageLeagueLevel % subLeaguesAmount;
                requiredLevelInSubLeage = requiredLevelInSubLeage != 0 ? requiredLevelInSubLeage : subLeaguesAmount;

                props.RequiredLeagueSubLevel = requiredLevelInSubLeage;
            }

            return props;
        }

        private void OnPressLeftArrow()
        {
            // The index may drop to -1 here; RefreshData, through GenerateData, wraps it before
            // use.
            currentDisplayedCategory--;
            RefreshData(true);
        }

        private void OnPressRightArrow()
        {
            currentDisplayedCategory++;
            RefreshData(true);
        }

        private void OnAnyLeagueLevelChanged(int leagueLevel)
        {
            // Rebuilds the cells without asking the scroller to jump, so a background update
            // doesn't pass the selected index.
            RefreshData(false);
        }

        private void OnOfferOwnedCountChanged()
        {
            RefreshData(false);
        }

        private void OnPackageWasPurchased(int packageId)
        {
            RefreshData(false);
        }

        #endregion

        #region Category data presetup

        /// <summary>
        /// Describes how one category gets its data. Fields left at their defaults mean no level
        /// getter, no request action and zero displayed or active leagues.
        /// </summary>
        private struct LeagueCategoryDataProvider
        {
            public System.Func<int> MethodToGetLeagueLevel;
            public int DisplayedLeagues;
            public int ActiveLeagues;
            public System.Action MethodToRequestLeagueLevel;
            public FarmEventsType EventType;
        }

        private void CreateCategoryDataProviders(IReadOnlyList<categoryType> categories)
        {
            // One provider per balancing category, in the same order, so category and provider
            // indices line up.
            cachedCategoryDataProviders = new LeagueCategoryDataProvider[categories.Count];

            for (int i = 0; i < categories.Count; i++)
            {
                categoryType categoryType = categories[i];
                LeagueCategoryDataProvider dataProvider = new LeagueCategoryDataProvider();

                // Checked in order player, coop, collect. A name containing several substrings
                // takes the first branch, and string.Contains is an ordinal, case-sensitive match.
                if (categoryType.name.Contains(kPlayerLeagueSubstring))
                {
                    dataProvider.EventType = FarmEventsType.PlayerPoints;
                    dataProvider.MethodToGetLeagueLevel = () => PlayerService.LeagueLevel;
                    dataProvider.ActiveLeagues = BalancingDataService.Constants.playerLeaguesMaxAmount;
                    dataProvider.DisplayedLeagues = BalancingDataService.Constants.playerLeaguesDisplayAmount;
                    // Asks the server for the player league level only when the player league
                    // feature is not restricted.
                    dataProvider.MethodToRequestLeagueLevel = () =>
                    {
                        if (!FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.PlayerLeague))
                        {
                            PlayerLeagueInfoServerAction.Send();
                        }
                    };
                }
                else if (categoryType.name.Contains(kCoopLeagueSubstring))
                {
                    dataProvider.EventType = FarmEventsType.CoopPoints;
                    dataProvider.MethodToGetLeagueLevel = () => CoopService.LeagueLevel;
                    dataProvider.ActiveLeagues = BalancingDataService.Constants.coopLeaguesMaxAmount;
                    dataProvider.DisplayedLeagues = BalancingDataService.Constants.coopLeaguesDisplayAmount;
                    dataProvider.MethodToRequestLeagueLevel = () =>
                        {
                            // The coop level is requested only for players in a coop and when the
                            // coop league feature is not restricted.
                            if (CoopService.PlayerHasCoop() && !FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.CoopLeague))
                            {
                                CoopLeagueInfoServerAction.Send();
                            }
                        };
                }
                else if (categoryType.name.Contains(kCollectLeagueSubstring))
                {
                }
                
                cachedCategoryDataProviders[i] = dataProvider;
            }
        }

        #endregion
    }
}
