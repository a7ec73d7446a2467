/*
 * Keeps a priority-ordered set of pending action-button entries, fed by game-service events, and
 * reports the front entry to the UI through ShowActionButton and HideActionButton. Initialize
 * subscribes the handlers once and runs InitialChecks. Each handler then decides whether its entry
 * should exist and calls AddActionElement, RemoveActionElement or RemoveAllElementsOfType.
 * openList holds the active entries, sorted by configured priority, and its first item becomes
 * shownElement. secondaryList parks clicked entries that are not removed on click until openList
 * empties. A click may first switch to the entry's farm before that entry's OnClick runs.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK {
    public static class ActionButtonService {
        /// <summary>
        /// Active entries, sorted by priority once the service is initialized; index 0 is the one
        /// displayed. The capacity of 12 is only an initial size.
        /// </summary>
        private static readonly List<IActionButtonElement> openList = new List<IActionButtonElement>(12);
        /// <summary>
        /// Entries already clicked but kept because RemoveOnClick is false. They return to openList
        /// only when openList is empty, through CheckForSecondaryListPromotion.
        /// </summary>
        private static readonly List<IActionButtonElement> secondaryList = new List<IActionButtonElement>(12);
        private static readonly ActionElementComparer actionElementComparer = new ActionElementComparer();
        /// <summary>
        /// Decides whether AddActionElement sorts and refreshes the icon at once. Initialize holds
        /// it false during InitialChecks so the bulk of adds is sorted a single time.
        /// </summary>
        private static bool isInitialized;

        /// <summary>
        /// The entry last reported to the UI. UpdateCurrentIcon compares it by reference with the
        /// new front entry to decide which event to raise.
        /// </summary>
        private static IActionButtonElement shownElement;
        /// <summary>
        /// Cached single instances, so a later removal matches the object the list holds. For the
        /// expansion entry, EventId can also be updated in place.
        /// </summary>
        private static ExpansionDiscountActionButtonElement expansionDiscountElement;
        private static PremiumBarnDiscountActionButtonElement premiumBarnDiscountElement;

        /// <summary>
        /// Orders by ascending configured priority value and puts null entries last. Example:
        /// priorities 2 and 7 give a negative result, so the priority-2 entry sorts first and is
        /// shown.
        /// </summary>
        private class ActionElementComparer : IComparer<IActionButtonElement>{
            public int Compare(IActionButtonElement first, IActionButtonElement second) {
                if (first == null || second == null) {
                    if (first == second) {
                        return 0;
                    }

                    // Exactly one side is null here, and the non-null element sorts before it.
                    return first != null ? -1 : 1;
                }

                int right = Configurations.ActionButtonDefinition.GetPriority(second.ActionType);
                return Configurations.ActionButtonDefinition.GetPriority(first.ActionType).CompareTo(right);
            }
        }

        public static event Action<string> ShowActionButton;
        public static event Action HideActionButton;

        /// <summary>
        /// Returns null when nothing is shown, and the widget treats null as hide.
        /// </summary>
        public static string GetCurrentActionIcon() {
            return shownElement?.GetActionIcon();
        }

        #region Listeners [] eventListener
        private static readonly GoldGrowthPackageAvailableActionButtonElement
            goldGrowthActionButtonElement = new GoldGrowthPackageAvailableActionButtonElement();

        /// <summary>
        /// Called only on Initialize's first run, because subscribing again would make every
        /// handler fire twice per event.
        /// </summary>
        private static void AddListener() {
            PlayerService.LimitedActionDataUpdated += OnLimitedActionUpdate;
            DogService.DoghouseReady += OnDoghouseReady;
            WaterTowerService.WaterTowerReady += OnWaterTowerReady;
            IngameBlogService.OnBlogUpdated += OnBlogUpdated;
            PendingInventoryService.PendingInventoryItemAdded += OnPendingInventoryItemAdded;
            PendingInventoryService.PendingInventoryItemRemoved += OnPendingInventoryItemRemoved;
            PendingInventoryService.PendingInventoryCleared += OnPendingInventoryCleared;
            CoopService.NewCoopLevelReached += OnNewCoopLevel;
            CoopProjectsService.ProjectFinishInformation += OnProjectFinishInfo;
            FacebookService.OnFacebookInitialized += OnFacebookInitialized;
            FacebookService.FacebookConnectStatusChanged += OnFacebookConnectStatusChanged;
            FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
            LeagueService.AllLeagueEventsUpdated += CheckLeagues;
            LeagueService.SeenLeagueEventChanged += OnSeenLeagueEventChanged;
            PlayerService.LeagueLevelChanged += OnPlayerLeagueLevelChanged;
            CoopService.LeagueLevelChanged += OnCoopLeagueLevelChanged;
            PlayerService.CollectionLeagueLevelChanged += OnCollectionLeagueLevelChanged;
            CoopService.CoopJoined += OnCoopJoined;
            ExpansionService.DiscountEventStarted += OnExpansionSaleStarted;
            ExpansionService.DiscountEventEnded += OnExpansionSaleEnded;
            FacebookService.FacebookGiftPending += OnGiftAvailable;
            FacebookService.FacebookGiftCollected += OnGiftCollected;
            CoopService.PendingCoopInvitationAdded += OnPendingCoopInvitationAdded;
            PlayerService.MyPlayerLevelChanged += OnMyPlayerLevelChanged;
            PackageService.PackageWasPurchased += OnPackageWasPurchased;
            PackageService.PackagesUpdated += OnPackagesUpdated;
            OfferTrackerService.OnOfferOwnedChanged += OnOfferOwnedChanged;
            OutskirtDiscountService.DiscountEventsUpdated += OnPremiumBarnUpdated;
            OutskirtsService.OutskirtUpdated += OnOutskirtUpdated;
        }
        #endregion
        
        private static void OnOutskirtUpdated(OutskirtData outskirtData) {
            CheckPremiumBarn();
        }

        private static void OnOfferOwnedChanged() {
            CheckPlayerHasPendingPackageForGoldGrowth();
        }

        private static void OnPackagesUpdated() {
            CheckPlayerHasPendingPackageForGoldGrowth();
        }

        private static void OnPackageWasPurchased(int obj) {
            CheckPlayerHasPendingPackageForGoldGrowth();
        }

        private static void OnMyPlayerLevelChanged(int newLevel) {
            CheckPlayerHasPendingPackageForGoldGrowth();
        }

        private static void OnPendingCoopInvitationAdded(CoopInvitationData obj) {
            CheckPendingCoopInvitation();
        }

        /// <summary>
        /// Re-runs the matching check when a restriction toggles, so the entry appears or vanishes
        /// accordingly. Features not listed are ignored.
        /// </summary>
        private static void OnFeatureRestrictionChanged(RestrictedFeature restrictedFeature, bool restricted) {
            switch (restrictedFeature) {
                case RestrictedFeature.SaveAccountReminder:
                    FacebookActionButtonCheck();
                    break;
                case RestrictedFeature.PlayerLeague:
                case RestrictedFeature.CoopLeague:
                    CheckLeagues();
                    break;
                case RestrictedFeature.Blog:
                    OnBlogUpdated();
                    break;
                case RestrictedFeature.WaterTower:
                    OnLimitedActionUpdate(Generated.Protobuf.LimitedActionType.WaterTower);
                    break;
                case RestrictedFeature.Doghouse:
                    OnLimitedActionUpdate(Generated.Protobuf.LimitedActionType.Doghouse);
                    break;
            }
        }

        /// <summary>
        /// Runs every presence check once against the current state, since the events only report
        /// later changes. The order of adds here does not matter because Initialize sorts
        /// afterwards.
        /// </summary>
        private static void InitialChecks() {
            OnBlogUpdated();
            InitialCheckPendingInventory();
            CoopService.RefreshSeenCoopLevel();
            InitialFacebookCheck();
            CheckLeagues();
            OnPlayerLeagueLevelChanged(PlayerService.LeagueLevel);
            OnCoopLeagueLevelChanged(CoopService.LeagueLevel);
            OnCollectionLeagueLevelChanged(PlayerService.CollectLeagueLevel);
            CheckFriendGift();
            CheckPendingCoopInvitation();
            ExpansionDiscountEventData eventData = ExpansionService.GetActiveEventData();

            if (eventData != null) {
                OnExpansionSaleStarted(eventData);
            }
            CheckPlayerHasPendingPackageForGoldGrowth();
        }

        /// <summary>
        /// OfferPurchaseAvailability is tested as a bit flag, and without the OwnsOffer bit the
        /// entry is removed. When the offer is owned, the entry is added as soon as any package in
        /// the offer group is ReadyToCollect, otherwise removed. A missing balancing group also
        /// removes it.
        /// </summary>
        private static void CheckPlayerHasPendingPackageForGoldGrowth() {
            int offerId = BalancingDataService.Constants.growingGoldOfferId;
            OfferTrackerService.OfferPurchaseAvailability availability = OfferTrackerService.GetOfferPurchaseAvailability(offerId);

            if ((availability & OfferTrackerService.OfferPurchaseAvailability.OwnsOffer) == 0) {
                RemoveActionElement(goldGrowthActionButtonElement);
            } else {
                purchaseOfferGroupType groupType = BalancingDataService.GetBalancingData<purchaseOfferGroupType>(offerId);
                if (groupType == null) {
                    RemoveActionElement(goldGrowthActionButtonElement);
                    return;
                }
                List<packageType> packageTypes = GoldGrowthUtils.GetPackagesForGroupType(groupType);

                foreach (packageType currentPackageType in packageTypes) {
                    GoldGrowthCollectPackageVO.CollectedStatus packageCollectedStatus =
                        GoldGrowthUtils.GetStatusForPackage(currentPackageType);
                    if (packageCollectedStatus == GoldGrowthCollectPackageVO.CollectedStatus.ReadyToCollect) {
                        AddActionElement(goldGrowthActionButtonElement);
                        return;
                    }
                }
                RemoveActionElement(goldGrowthActionButtonElement);
            }
        }

        /// <summary>
        /// The new element instances only serve as match keys. Add and Remove locate a stored entry
        /// through IsBasedOnSameData.
        /// </summary>
        private static void CheckPendingCoopInvitation() {
            
            if (CoopService.GetPendingCoopInvitation() != null) {
                AddActionElement(new CoopInvitationActionButtonElement());
            } else {
                RemoveActionElement(new CoopInvitationActionButtonElement());
            }
        }
        
        private static void CheckFriendGift() {
            if (FacebookService.GetPendingGift() == null) {
                RemoveActionElement(new FriendGiftActionButtonElement());
            } else {
                AddActionElement(new FriendGiftActionButtonElement());
            }
        }

        /// <summary>
        /// Only adds entries, for events that are active, unrestricted and not yet seen; removal
        /// happens in OnSeenLeagueEventChanged. A coop-points event is skipped while the player has
        /// no coop, and OnCoopJoined re-evaluates it.
        /// </summary>
        private static void CheckLeagues() {
            List<LeagueEventData> leagueList = LeagueService.GetAllLeagueEvents();

            for (var i = 0; i < leagueList.Count; i++) {
                LeagueEventData leagueEventData = leagueList[i];
                if (leagueEventData.IsActive && !LeagueService.IsRestricted(leagueEventData) &&
                    !leagueEventData.HasPlayerSeenThisEvent) {
                    if (leagueEventData.Type == FarmEventsType.CoopPoints) {
                        if (CoopService.PlayerHasCoop()) {
                            AddActionElement(new CoopLeagueStartedActionButtonElement());
                        }
                    } else if (leagueEventData.Type == FarmEventsType.PlayerPoints) {
                        AddActionElement(new PlayerLeagueStartedActionButtonElement());
                    }
                }
            }
        }

        private static void OnSeenLeagueEventChanged(FarmEventsType farmEventsType) {
            if (farmEventsType == FarmEventsType.CoopPoints) {
                RemoveAllElementsOfType<CoopLeagueStartedActionButtonElement>();
            } else if (farmEventsType == FarmEventsType.PlayerPoints) {
                RemoveAllElementsOfType<PlayerLeagueStartedActionButtonElement>();
            }
        }

        private static void OnCoopJoined(CoopData coopData) {
            CheckLeagues();
        }

        /// <summary>
        /// Removing every entry of this type first keeps only the latest title and body. Otherwise
        /// an earlier entry could make AddActionElement reject the new one as a duplicate.
        /// </summary>
        private static void OnProjectFinishInfo(string titleText, string bodyText) {
            RemoveAllElementsOfType<ProjectFinishedActionButtonElement>();
            AddActionElement(new ProjectFinishedActionButtonElement(titleText, bodyText));
        }

        /// <summary>
        /// Uses the same replace pattern, so at most one coop level-up entry exists and it carries
        /// the newest level.
        /// </summary>
        private static void OnNewCoopLevel(int level) {
            RemoveAllElementsOfType<CoopLevelUpButtonElement>();
            AddActionElement(new CoopLevelUpButtonElement(level));
        }

        /// <summary>
        /// The entry is present only while the blog is unread and the Blog feature is not
        /// restricted.
        /// </summary>
        private static void OnBlogUpdated() {
            BlogActionButtonElement actionElement = new BlogActionButtonElement();
            
            bool disableBlogButton =
                FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Blog);
            
            if (IngameBlogService.IsBlogUnread() && disableBlogButton == false ) {
                AddActionElement(actionElement);
            } else {
                RemoveActionElement(actionElement);
            }
        }

        private static void InitialCheckPendingInventory() {
            List<PendingInventoryItem> pendingItems = PendingInventoryService.GetAllPendingItems();

            // Each pending item becomes an entry keyed by its type and transfer id, the same key
            // the removal handler rebuilds.
            for (var i = 0; i < pendingItems.Count; i++) {
                PendingInventoryItem item = pendingItems[i];
                if (item.Type == PendingInventoryType.NONE) {
                    return;
                }

                AddActionElement(new PendingInventoryActionButtonElement(item.Type, item.TransferId));
            }
        }

        private static void InitialFacebookCheck() {
            if (FacebookService.IsInitialized) {
                FacebookActionButtonCheck();
            }
        }

        private static void OnFacebookInitialized() {
            FacebookActionButtonCheck();
        }

        /// <summary>
        /// Adds the entry only when the player is not connected to Facebook, PlayerPrefs has no
        /// SaveAccountReminder key, and the reminder feature is not restricted. Nothing here
        /// removes the entry.
        /// </summary>
        private static void FacebookActionButtonCheck() {
            if (!FacebookService.PlayerIsConnectedToFacebook() && !PlayerPrefs.HasKey("SaveAccountReminder") &&
                !FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.SaveAccountReminder)) {
                AddSaveAccountButton();
            }
        }

        /// <summary>
        /// Only a connect removes the entry; a disconnect does not add it back here.
        /// </summary>
        private static void OnFacebookConnectStatusChanged(bool connected) {
            if (connected) {
                RemoveActionElement(new SaveAccountActionButtonElement());
            }
        }

        private static void AddSaveAccountButton() {
            AddActionElement(new SaveAccountActionButtonElement());
        }

        private static void OnPendingInventoryItemAdded(PendingInventoryItem pendingItem) {
            if (pendingItem.Type == PendingInventoryType.NONE) {
                return;
            }

            AddActionElement(new PendingInventoryActionButtonElement(pendingItem.Type, pendingItem.TransferId));
        }

        private static void OnPendingInventoryItemRemoved(PendingInventoryItem pendingItem) {
            if (pendingItem.Type == PendingInventoryType.NONE) {
                return;
            }

            // Rebuilds an element from the same type and transfer id so RemoveActionElement can
            // match the stored entry.
            RemoveActionElement(new PendingInventoryActionButtonElement(pendingItem.Type, pendingItem.TransferId));
        }

        /// <summary>
        /// Drops every pending-inventory entry from both lists at once.
        /// </summary>
        private static void OnPendingInventoryCleared() {
            RemoveAllElementsOfType<PendingInventoryActionButtonElement>();
        }

        /// <summary>
        /// For the dog house and the water tower, a restricted feature returns without touching the
        /// lists. Otherwise the entry exists only while the action limit is not reached.
        /// </summary>
        private static void OnLimitedActionUpdate(Generated.Protobuf.LimitedActionType type) {
            switch (type) {
                case Generated.Protobuf.LimitedActionType.Doghouse:
                {
                    if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Doghouse)) {
                        return;
                    }
                
                    if (PlayerService.IsActionLimitReached(type)) {
                        RemoveActionElement(new DogActionButtonElement());
                    } else {
                        AddActionElement(new DogActionButtonElement());
                    }
                    break;
                }

                case Generated.Protobuf.LimitedActionType.WaterTower:
                {
                    if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.WaterTower)) {
                        return;
                    }
                    
                    if (PlayerService.IsActionLimitReached(type)) {
                        RemoveActionElement(new WaterTowerActionButton());
                    } else {
                        AddActionElement(new WaterTowerActionButton());
                    }
                    break;
                }
            }
        }

        private static void OnDoghouseReady() {

        }

        /// <summary>
        /// Follows the readiness flag directly, with no restriction check, unlike
        /// OnLimitedActionUpdate.
        /// </summary>
        private static void OnWaterTowerReady(bool isReady) {

            if (isReady) {
                AddActionElement(new WaterTowerActionButton());
            } else {
                RemoveActionElement(new WaterTowerActionButton());
            }
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so a stored 0 means no level was
        /// recorded yet; the current level is stored and no entry is added. Example: stored 3 and
        /// new 4 adds a promote entry, stored 5 and new 4 adds a demote entry, and equal levels add
        /// nothing. A new level of 0 is ignored.
        /// </summary>
        private static void OnCoopLeagueLevelChanged(int leagueLevel) {
            if (leagueLevel == 0) {
                return;
            }
            int oldLeagueLevel = PlayerPrefs.GetInt("LastCoopLeagueLevel");

            if (oldLeagueLevel != leagueLevel) {
                if (oldLeagueLevel == 0) {
                    CoopService.SetLastSeenCoopLeagueLevel(leagueLevel);
                } else if (oldLeagueLevel < leagueLevel) {
                    AddActionElement(new PromoteLeagueLevelActionButtonElement(eventType.coopLeague));
                } else {
                    AddActionElement(new DemoteLeagueLevelActionButtonElement(eventType.coopLeague));
                }
            }
        }

        /// <summary>
        /// Uses the same comparison as the coop league, with the player league key and setter.
        /// </summary>
        private static void OnPlayerLeagueLevelChanged(int leagueLevel) {
            if (leagueLevel == 0) {
                return;
            }
            int oldLeagueLevel = PlayerPrefs.GetInt("LastPlayerLeagueLevel");

            if (oldLeagueLevel != leagueLevel) {
                if (oldLeagueLevel == 0) {
                    PlayerService.SetLastSeenPlayerLeagueLevel(leagueLevel);
                } else if (oldLeagueLevel < leagueLevel) {
                    AddActionElement(new PromoteLeagueLevelActionButtonElement(eventType.playerLeague));
                } else {
                    AddActionElement(new DemoteLeagueLevelActionButtonElement(eventType.playerLeague));
                }
            }
        }

        private static void OnCollectionLeagueLevelChanged(int leagueLevel) {
            
        }

        private static void OnPremiumBarnUpdated() {
            CheckPremiumBarn();
        }

        /// <summary>
        /// The entry stays only while all four conditions hold: an active discount event exists,
        /// its id differs from the last seen id in PlayerPrefs (default 0), the event is not
        /// restricted, and the target outskirt is below max level. The instance is created lazily
        /// and reused, so before its first creation the else branch has nothing to remove.
        /// </summary>
        private static void CheckPremiumBarn() {
            int seenEventId = PlayerPrefs.GetInt("LastSeenPremiumBarnDiscountEventId", 0);
            if (OutskirtDiscountService.TryGetActiveEvent(out OutskirtDiscountEventData outskirtsDiscountEvent) &&
                seenEventId != outskirtsDiscountEvent.Id &&
                !OutskirtDiscountService.IsRestricted(outskirtsDiscountEvent) &&
                !OutskirtsService.HasMaxLevelReached((OutskirtsType)outskirtsDiscountEvent.TargetID)) {

                if (premiumBarnDiscountElement == null) {
                    premiumBarnDiscountElement = new PremiumBarnDiscountActionButtonElement();    
                }
                AddActionElement(premiumBarnDiscountElement);
                
            } else {
                if (premiumBarnDiscountElement != null) {
                    RemoveActionElement(premiumBarnDiscountElement);    
                }
            }
        }
        
        /// <summary>
        /// Shows the sale entry only for a running event not yet seen. The cached element's EventId
        /// is overwritten with the current event before the add.
        /// </summary>
        private static void OnExpansionSaleStarted(ExpansionDiscountEventData eventData) {
            int seenEventId = PlayerPrefs.GetInt("LastSeenExpansionSaleEventId", 0);

            if (eventData.IsRunning && seenEventId != eventData.EventId) {
                if (expansionDiscountElement == null) {
                    expansionDiscountElement = new ExpansionDiscountActionButtonElement();
                }

                expansionDiscountElement.EventId = eventData.EventId;
                AddActionElement(expansionDiscountElement);
            }
        }

        private static void OnExpansionSaleEnded() {
            if (expansionDiscountElement != null) {
                RemoveActionElement(expansionDiscountElement);
            }
        }

        private static void OnGiftAvailable(FacebookGiftData giftData) {
            AddActionElement(new FriendGiftActionButtonElement());
        }

        private static void OnGiftCollected() {
            RemoveActionElement(new FriendGiftActionButtonElement());
        }

        /// <summary>
        /// Linear search by IsBasedOnSameData rather than reference equality. It returns the stored
        /// instance so callers can remove that exact object.
        /// </summary>
        private static IActionButtonElement GetElementInList(IActionButtonElement element,
                                                             IList<IActionButtonElement> list) {
            for (var i = 0; i < list.Count; i++) {
                if (list[i].IsBasedOnSameData(element)) {
                    return list[i];
                }
            }

            return null;
        }

        /// <summary>
        /// An element already present in either list is ignored. This keeps a clicked entry parked
        /// in secondaryList from being reactivated by a repeat event.
        /// </summary>
        private static void AddActionElement(IActionButtonElement element) {
            // Already exists check.
            IActionButtonElement existElement = GetElementInList(element, openList);

            if (existElement != null) {
                return;
            }

            IActionButtonElement secondaryElement = GetElementInList(element, secondaryList);

            if (secondaryElement != null) {
                return;
            }

            // No duplicate was found.
            openList.Add(element);

            // The initial setup will be sorted and check the icon later. Only if the service is initialized, we'll do it here for performance.
            if (isInitialized) {
                openList.Sort(actionElementComparer);
                UpdateCurrentIcon();
            }
        }

        /// <summary>
        /// Removal keeps the remaining order, so openList needs no re-sort. If openList empties,
        /// parked entries are promoted before the icon refresh, and the secondary match is dropped
        /// too so it cannot return later.
        /// </summary>
        private static void RemoveActionElement(IActionButtonElement element) {
            IActionButtonElement existElement = GetElementInList(element, openList);

            if (existElement != null && openList.Remove(existElement)) {
                CheckForSecondaryListPromotion();
                UpdateCurrentIcon();
            }

            IActionButtonElement secondaryElement = GetElementInList(element, secondaryList);

            if (secondaryElement != null) {
                secondaryList.Remove(secondaryElement);
            }
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not shift unvisited items. The optional actionType
        /// narrows matches further, and the default All removes every T.
        /// </summary>
        private static void RemoveAllElementsOfType<T>(ActionButtonType actionType = ActionButtonType.All) {
            for (int i = openList.Count - 1; i >= 0; i--) {
                if (openList[i] is T) {
                    if (actionType == ActionButtonType.All || actionType == openList[i].ActionType) {
                        openList.RemoveAt(i);
                    }
                }
            }

            for (int i = secondaryList.Count - 1; i >= 0; i--) {
                if (secondaryList[i] is T) {
                    if (actionType == ActionButtonType.All || actionType == secondaryList[i].ActionType) {
                        secondaryList.RemoveAt(i);
                    }
                }
            }

            CheckForSecondaryListPromotion();

            UpdateCurrentIcon();
        }

        /// <summary>
        /// Acts only when openList is empty. All parked entries then move back at once and are
        /// re-sorted, so they show again in priority order.
        /// </summary>
        private static void CheckForSecondaryListPromotion() {
            if (openList.Count == 0 && secondaryList.Count > 0) {
                for (var i = 0; i < secondaryList.Count; i++) {
                    openList.Add(secondaryList[i]);
                }

                secondaryList.Clear();
                openList.Sort(actionElementComparer);
            }
        }

        /// <summary>
        /// Raises HideActionButton only on the change from some entry to none. ShowActionButton
        /// fires only when a different instance reaches the front, and an unchanged front raises
        /// nothing.
        /// </summary>
        private static void UpdateCurrentIcon() {
            IActionButtonElement previousElement = shownElement;
            shownElement = openList.Count > 0 ? openList[0] : null;

            if (shownElement == null && previousElement != null) {
                HideActionButton.Dispatch();
            } else if (shownElement != null && shownElement != previousElement) {
                ShowActionButton.Dispatch(GetCurrentActionIcon());
            }
        }

        /// <summary>
        /// If the entry belongs to another farm, the app switches farm first and the click resumes
        /// in ContinueWithClickEvent once the new state is entered. Otherwise the click continues
        /// at once.
        /// </summary>
        public static void OnActionButtonClicked() {
            if (shownElement == null) {
                return;
            }
            
            if (shownElement.FarmsType != FarmsType.None && shownElement.FarmsType != FarmService.CurrentFarmType) {
                AppStateService.AddListenerToEnterState(ContinueWithClickEvent);
                AppStateService.GoToIsoGameState(shownElement.FarmsType);
            } else {
                ContinueWithClickEvent(null, null);
            }
        }

        private static void ContinueWithClickEvent(AppStateService.AAppState oldState,
                                                   AppStateService.AAppState newState) {
            // Unsubscribes first so this listener runs once per click.
            AppStateService.RemoveListenerToEnterState(ContinueWithClickEvent);

            // OnClick can raise events that change the lists. The captured reference lets the code
            // skip further handling if the shown entry changed meanwhile.
            IActionButtonElement clickedElement = shownElement;
            shownElement.OnClick();

            if (shownElement != null && shownElement == clickedElement) {
                if (shownElement.RemoveOnClick) {
                    RemoveActionElement(shownElement);
                } else {
                    // An entry kept on click is parked instead of removed. The next-priority entry
                    // then shows, and this one returns once openList empties.
                    openList.Remove(shownElement);
                    secondaryList.Add(shownElement);
                    CheckForSecondaryListPromotion();
                    UpdateCurrentIcon();
                }
            }
        }

        /// <summary>
        /// Listeners are added only on the first call, and later calls just rerun the checks.
        /// isInitialized is held false during InitialChecks so adds skip per-item sorting, then one
        /// sort and one icon update follow.
        /// </summary>
        public static void Initialize() {
            if (!isInitialized) {
                AddListener();
            }

            isInitialized = false;

            InitialChecks();
            isInitialized = true;
            openList.Sort(actionElementComparer);
            UpdateCurrentIcon();
        }
    }
}
