/*
 * Drives the top HUD panel: currency counters, player name and picture, level and xp bar,
 * happiness and free workers, a sale-offer button with a countdown, and icons for purchase-point
 * and trader events. Load and Unload attach the long-lived xp, happiness and workers button
 * listeners and the feature-restriction handler. Show subscribes to the services' events and fills
 * the widgets from current state, and Hide removes those subscriptions again. Each event handler
 * re-reads service state and refreshes only its own widget. A once-per-second UpdateCall
 * registered with TimeService counts down the shown offer and looks the offer up again once it
 * expires. Offer sprites and event icon prefabs load asynchronously through AssetBundleService, so
 * their callbacks compare against fields set at request time and drop stale or duplicate results.
 */
using System;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace PELSALIA.AoK
{
    public class HudTopPanel : APanelView, IUpdate
    {
        /// <summary>
        /// Value stored in previousOfferCharacteristicId while no offer exists;
        /// TryDisplayNewOfferHint shows no hint when the previous id equals it, so the first offer
        /// after an empty state never triggers the hint.
        /// </summary>
        private const int kNoOfferCharacteristicId = 0;

        /// <summary>
        /// Passed as the last argument of TooltipService.DropTooltip when the xp button is tapped.
        /// </summary>
        [SerializeField] private int xpTooltipOffset = -200;

        [Header("IPhoneX Indent")]
        [SerializeField] private float notchOffset = 0;
        [SerializeField] private Transform leftSidePanel = null;
        /// <summary>
        /// Parent under which the purchase-point and trader icon prefabs are instantiated.
        /// </summary>
        [SerializeField] private Transform rightSidePanel = null;

        [Header("Player Resources")]
        [SerializeField] protected TMP_Text goldText = null;
        [SerializeField] protected TMP_Text dollarText = null;
        [SerializeField] private Button buyGoldButton = null;
        [SerializeField] private Button buyFarmDollarsButton = null;

        [Header("Player Profile")]
        [SerializeField] private PreviewImageWidget playerProfileImage = null;
        [SerializeField] private TMP_Text playerNameText = null;
        [SerializeField] private Button playerProfileButton = null;
        [SerializeField] private TMP_Text levelText = null;
        [SerializeField] private Progressbar xpSlider = null;
        [SerializeField] private Image xpIcon = null;
        [SerializeField] private Image xpFillImage = null;
        [SerializeField] private Button xpInteractableButton = null;

        [Header("Happiness & Workers")]
        [SerializeField] private TMP_Text happinessText = null;
        [SerializeField] private Image[] positives = null;
        [SerializeField] private Image[] negatives = null;
        [SerializeField] protected TMP_Text workersText = null;
        [SerializeField] private Button happinessInteractableButton = null;
        [SerializeField] private Button workersInteractableButton = null;

        [Header("Purchase buttons")]
        [SerializeField] private GameObject saleButtonGameObject = null;
        [SerializeField] private Button saleButton = null;
        [SerializeField] private Image saleImage = null;
        [SerializeField] private Image saleOverlayImage = null;
        [SerializeField] private TMP_Text saleTime = null;
        [SerializeField] private Transform saleButtonTransform = null;
        /// <summary>
        /// Appended to the offer group's image name to form the sale sprite's asset name;
        /// defaultSaleImage is used when that composed name isn't defined in the asset bundles.
        /// </summary>
        [SerializeField] private string saleImageSuffix = string.Empty;
        [SerializeField] private string overlayImageSuffix = string.Empty;
        [SerializeField] private string defaultSaleImage = "ShopOfferBtn";

        [SerializeField] private ParticleSystem saleButtonParticleSystem = null;
        [SerializeField] private GameObject newOfferHintObject = null;

        [Header("Action Buttons")]
        // left bottom buttons
        [SerializeField] private ActionButtonWidget actionButton = null;
        [SerializeField] private Button rateButton = null;
        [SerializeField] private Button collectionLeagueButton = null;
        /// <summary>
        /// Asset names of the icon prefabs loaded by CheckPurchasePointEvent and CheckTraderEvent.
        /// </summary>
        [SerializeField, AssetName] private string purchasePointAssetName = null;
        [SerializeField, AssetName] private string traderAssetName = null;

        /// <summary>
        /// Null while no icon exists. A non-null icon has a click listener and is registered with
        /// TimeService, and both are undone before it is destroyed.
        /// </summary>
        private HudIconComponent purchasePointHud;
        private HudIconComponent traderHud;

        /// <summary>
        /// Localization key; the localized text receives the formatted remaining xp as its
        /// argument.
        /// </summary>
        private const string xpToNextLevel = "floatingText_xplevelup";
        /// <summary>
        /// Captured once in Load, so the tooltip appears where the xp button was at load time, even
        /// if the layout later moves it.
        /// </summary>
        private Vector3 xpTooltipPos;
        private int xpTabbedCount;

        /// <summary>
        /// Offer the sale button currently represents. Its group id decides whether sprites reload,
        /// and its expiration timestamp drives the countdown in UpdateCall.
        /// </summary>
        private PaymentOffer currentShownOffer;
        /// <summary>
        /// Names of the most recently requested icon and overlay sprites. The load callbacks apply
        /// a sprite only when its name equals these, so a sprite from an earlier request that
        /// arrives late is ignored.
        /// </summary>
        private string requestedOfferIcon;
        private string requestedOfferOverlay;

        private ScreenOrientation lastScreenOrientation;

        private Vector3 originalPositionLeftSidePanel;
        private Vector3 originalPositionRightSidePanel;

        //utility
        private int previousOfferCharacteristicId = 0;
        /// <summary>
        /// True while an offer is shown. UiServiceOnFullScreenVisibleChanged reads it to decide
        /// whether the sale button and its particles come back when full-screen UI closes.
        /// </summary>
        private bool isPaymentAvailable = false;

        /// <summary>
        /// Runs once per load, unlike Show and Hide. The listeners added here stay attached across
        /// hide/show cycles until Unload removes them.
        /// </summary>
        public override void Load()
        {
            xpInteractableButton.onClick.AddListener(TapXpAction);
            happinessInteractableButton.onClick.AddListener(OnTapHappinessAction);
            workersInteractableButton.onClick.AddListener(OnTapWorkersAction);
            xpTooltipPos = xpInteractableButton.transform.position;

            FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
        }

        /// <summary>
        /// Every event subscribed here has a matching removal in Hide. After subscribing, the code
        /// calls the relevant handler or update method directly, so the widgets show current state
        /// without waiting for the first event.
        /// </summary>
        public override void Show()
        {
            CollectionLeagueService.AllLeagueEventsUpdated += OnAllCollectionLeagueEventsUpdated;
            PlayerService.MyPlayerLevelChanged += OnPlayerLevelChanged;
            PlayerInventoryService.ResourceValueChanged += OnResourceUpdated;

            // The new-offer hint starts hidden on every Show; within this class only
            // DisplayNewShopOfferHint turns it on.
            this.newOfferHintObject.gameObject.SetActive(false);

            this.dollarText.text = Core.Localization.Localize.Number(PlayerInventoryService.GetValue(ResourcesType.Coins));
            this.goldText.text = Core.Localization.Localize.Number(PlayerInventoryService.GetValue(ResourcesType.Rubies));

            ShowPlayerName();
            ShowPlayerProfilePic();
            this.playerProfileButton.onClick.AddListener(OnPlayerProfileButtonClicked);

            this.buyGoldButton.onClick.AddListener(OnBuyGoldClicked);
            this.buyFarmDollarsButton.onClick.AddListener(OnBuyFarmDollarsClicked);
            this.saleButton.onClick.AddListener(OnBuyGoldClicked);

            PlayerService.MyPlayerInfoChanged += OnMyPlayerInfoChanged;
            // Called directly once so xp, picture and name are filled now; later changes arrive
            // through the event.
            OnMyPlayerInfoChanged();

            FarmService.HappinessUpdated += OnHappinessChanged;
            BuffService.BuffChanged += OnBuffChanged;
            int happiness = FarmService.CurrentFarm.Happiness;
            UpdateHappiness(happiness);

            FarmService.WorkersUpdatedUpdated += OnWorkersChanged;
            UpdateWorkers(FarmService.CurrentFarm.FreeWorkers);

            UpdatePlayerXp();

            bool isMainFarm = FarmService.CurrentFarmType == FarmsType.MainFarm;
            UpdatePlayerXpIcon(isMainFarm);

            FarmPaymentService.PurchaseOffersUpdated += OnOffersUpdated;
            // Fills the sale button from the current teased offer immediately.
            OnOffersUpdated();

            collectionLeagueButton.onClick.AddListener(OnCollectionLeagueClicked);

            rateButton.onClick.AddListener(OnRateButtonClick);

            actionButton.Activate();

            PlayerService.PlayerProfilePictureUpdated += OnPlayerProfilePictureUpdated;
            PlayerService.PlayerNameChanged += OnPlayerNameChanged;

            FarmService.CurrentFarmSwitched += OnFarmSwitched;

            this.saleButton.gameObject.SetActive(true);

            // Starts the per-second UpdateCall for the offer countdown. The full-screen handler
            // later removes and re-adds this registration.
            TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
            // Two handlers listen to this event: this one toggles the sale button and the update
            // registration, and the one added at the end of Show controls the trader icon's
            // animation.
            UIService.FullScreenVisibleChanged += UiServiceOnFullScreenVisibleChanged;
            UpdateLeftBottomButtonsVisibility();

            PurchasePointEventService.PurchasePointEventUpdated += OnPurchasePointEventUpdated;
            PurchasePointEventService.AllPurchasePointEventsUpdated += OnAllPurchasePointEventsUpdated;
            PurchasePointEventService.PurchasePointEventEnd += OnPurchasePointEventEnded;
            // Creates the purchase-point icon right away if an unrestricted event is already
            // active; the trader check below does the same before subscribing to trader updates.
            CheckPurchasePointEvent();

            CheckTraderEvent();
            TraderEventService.TraderEventsUpdated += OnTraderEventUpdated;

            UIService.FullScreenVisibleChanged += OnFullScreenVisibleChanged;
        }

        /// <summary>
        /// Order matters: the rate button's visibility reads collectionLeagueButton.activeSelf, so
        /// the league button must be updated first. The rate button is hidden while a league button
        /// is showing.
        /// </summary>
        private void UpdateLeftBottomButtonsVisibility()
        {
            collectionLeagueButton.gameObject.SetActive(CollectionLeagueService.GetRunningLeagueForPlayer() != null);
            UpdateRateMeButtonVisibility();
        }

        private void UpdateRateMeButtonVisibility()
        {
            // Passes the current restriction state; UpdateRateMeButtonVisible combines it with the
            // rating and league conditions.
            UpdateRateMeButtonVisible(FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.RateMe));
        }

        /// <summary>
        /// Reads happiness and workers from the event's farm data instead of
        /// FarmService.CurrentFarm. UpdateHappiness still takes the buff lookup from
        /// FarmService.CurrentFarmType.
        /// </summary>
        private void OnFarmSwitched(FarmData farmData)
        {
            UpdateHappiness(farmData.Happiness);
            UpdateWorkers(farmData.FreeWorkers);

            bool isMainFarm = farmData.FarmType == FarmsType.MainFarm;
            UpdatePlayerXpIcon(isMainFarm);

            UpdatePlayerXp();
        }

        /// <summary>
        /// Undoes Show's event subscriptions and button listeners so a hidden panel doesn't react
        /// to service events. The listeners added in Load remain.
        /// </summary>
        public override void Hide()
        {
            CollectionLeagueService.AllLeagueEventsUpdated -= OnAllCollectionLeagueEventsUpdated;

            PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
            PlayerInventoryService.ResourceValueChanged -= OnResourceUpdated;
            PlayerService.MyPlayerInfoChanged -= OnMyPlayerInfoChanged;

            FarmService.HappinessUpdated -= OnHappinessChanged;
            FarmService.WorkersUpdatedUpdated -= OnWorkersChanged;

            buyGoldButton.onClick.RemoveListener(OnBuyGoldClicked);
            buyFarmDollarsButton.onClick.RemoveListener(OnBuyFarmDollarsClicked);
            saleButton.onClick.RemoveListener(OnBuyGoldClicked);

            FarmPaymentService.PurchaseOffersUpdated -= OnOffersUpdated;
            actionButton.Deactivate();
            rateButton.onClick.RemoveListener(OnRateButtonClick);

            PlayerService.PlayerProfilePictureUpdated -= OnPlayerProfilePictureUpdated;
            PlayerService.PlayerNameChanged -= OnPlayerNameChanged;
            this.playerProfileButton.onClick.RemoveListener(OnPlayerProfileButtonClicked);

            FarmService.CurrentFarmSwitched -= OnFarmSwitched;
            BuffService.BuffChanged -= OnBuffChanged;
            collectionLeagueButton.onClick.RemoveListener(OnCollectionLeagueClicked);
            saleButton.gameObject.Enable(false);

            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            UIService.FullScreenVisibleChanged -= UiServiceOnFullScreenVisibleChanged;

            PurchasePointEventService.PurchasePointEventUpdated -= OnPurchasePointEventUpdated;
            PurchasePointEventService.AllPurchasePointEventsUpdated -= OnAllPurchasePointEventsUpdated;
            PurchasePointEventService.PurchasePointEventEnd -= OnPurchasePointEventEnded;

            TraderEventService.TraderEventsUpdated -= OnTraderEventUpdated;

            UIService.FullScreenVisibleChanged -= OnFullScreenVisibleChanged;
        }

        /// <summary>
        /// Counterpart of Load; removes the listeners that survive Hide.
        /// </summary>
        public override void Unload()
        {
            xpInteractableButton.onClick.RemoveListener(TapXpAction);
            happinessInteractableButton.onClick.RemoveListener(OnTapHappinessAction);
            workersInteractableButton.onClick.RemoveListener(OnTapWorkersAction);

            FeatureRestrictionService.FeatureRestrictionChanged -= OnFeatureRestrictionChanged;
        }

        /// <summary>
        /// Pauses the trader icon's animation while full-screen UI is visible and resumes it
        /// afterwards; the purchase-point icon isn't touched.
        /// </summary>
        private void OnFullScreenVisibleChanged(bool isFullScreenVisible)
        {
            if (traderHud != null)
            {
                traderHud.EnableAnimation(!isFullScreenVisible);
            }
        }

        /// <summary>
        /// Only coin and ruby changes update text; other resource types are ignored. Entries are
        /// handled in order, so if one type appears twice, e.g. coins 100 then coins 120, the text
        /// ends at 120.
        /// </summary>
        private void OnResourceUpdated(ResourceChangeVO[] changes)
        {
            for (int i = 0; i < changes.Length; ++i)
            {
                ResourceChangeVO change = changes[i];

                if (change.ResourceType == ResourcesType.Coins)
                {
                    dollarText.text = Core.Localization.Localize.Number(change.NewValue);
                }
                else if (change.ResourceType == ResourcesType.Rubies)
                {
                    goldText.text = Core.Localization.Localize.Number(change.NewValue);
                }
            }
        }

        /// <summary>
        /// Also bound to the sale button, so both buttons open the payment dialog with the HudOffer
        /// click source.
        /// </summary>
        private static void OnBuyGoldClicked()
        {
            FarmPaymentService.OpenPaymentDialog(ShopClickSource.HudOffer);
        }

        /// <summary>
        /// Opens the shop dialog with the dollar-packages tab preselected.
        /// </summary>
        private static void OnBuyFarmDollarsClicked()
        {
            ScreenIdentifier shopDialogIdentifier = ScreenIdentifierType.ShopDialogIdentifier;
            ShopMenuDialogProperties shopDialogProperties = new ShopMenuDialogProperties();
            shopDialogProperties.Tab = FarmManagementTabType.DollarPackages;
            OpenDialogVO shopDialog = new OpenDialogVO(shopDialogIdentifier, shopDialogProperties);

            UIService.OpenDialog(shopDialog);
        }

        private void ShowPlayerName()
        {
            this.playerNameText.text = PlayerService.MyPlayer.PlayerName;
        }

        private void ShowPlayerProfilePic()
        {
            this.playerProfileImage.Setup(PlayerInventoryService.GetProfilePictureAssetName(PlayerService.MyPlayer.PlayerProfilePictureId));
        }

        private static void OnPlayerProfileButtonClicked()
        {
            OpenDialogVO profileDialogVO = new OpenDialogVO(
                ScreenIdentifierType.PlayerProfileDialogIdentifier,
                new PlayerProfileDialogProperties(PlayerService.MyPlayerId)
            );
            UIService.OpenDialog(profileDialogVO);
        }

        /// <summary>
        /// Both the success and the failure callbacks open the dialog, so it opens whether or not
        /// the info request succeeds, using whatever event data the service holds at that moment.
        /// </summary>
        private static void OnPurchasePointEventButtonClicked()
        {
            PurchasePointInfoServerAction.Send(OpenPurchasePointEventDialog, OnPurchasePointInfoFailed);
        }

        /// <summary>
        /// Re-checks the event after the server round trip, because it may have ended or become
        /// restricted meanwhile; in that case no dialog opens.
        /// </summary>
        private static void OpenPurchasePointEventDialog()
        {
            if (PurchasePointEventService.TryGetActiveEvent(out PurchasePointEventData activeEvent)
                && !PurchasePointEventService.IsRestricted(activeEvent))
            {
                OpenDialogVO profileDialogVO = new OpenDialogVO(
                    ScreenIdentifierType.PurchasePointEventDialogIdentifier,
                    new PurchasePointEventDialogProperties(activeEvent)
                );
                UIService.OpenDialog(profileDialogVO);
            }
        }

        private static void OnPurchasePointInfoFailed(StatusCode failCode)
        {
            OpenPurchasePointEventDialog();
        }

        private void OnPlayerProfilePictureUpdated(int newProfilePic)
        {
            ShowPlayerProfilePic();
        }

        private void OnPlayerNameChanged(string newName)
        {
            ShowPlayerName();
        }

        private void OnPlayerLevelChanged(int playerLevel)
        {
            UpdateLeftBottomButtonsVisibility();
        }

        private void OnMyPlayerInfoChanged()
        {
            UpdatePlayerXp();
            ShowPlayerProfilePic();
            ShowPlayerName();
        }

        /// <summary>
        /// Passes the player's total xp together with the xp thresholds for the next level and the
        /// current level to the progress bar.
        /// </summary>
        private void UpdatePlayerXp()
        {
            int playerLevel = PlayerService.MyPlayer.Level;
            long playerXp = PlayerService.MyPlayer.Xp;

            this.levelText.text = Core.Localization.Localize.Number(playerLevel);
            this.xpSlider.SetProgress(playerXp, PlayerService.GetRequiredPlayerXp(playerLevel + 1),
                PlayerService.GetRequiredPlayerXp(playerLevel));
        }

        /// <summary>
        /// Chooses sprites by farm type: the main farm gets the regular xp sprites, and any other
        /// farm type gets the adventure variants.
        /// </summary>
        private void UpdatePlayerXpIcon(bool isMainFarm)
        {
            //Set Main SPrite
            if (isMainFarm)
            {
                SpriteService.ApplySprite("XpIcn", ref xpIcon);
                SpriteService.ApplySprite("XpFillGfx", ref xpFillImage);
            }
            else
            {
                SpriteService.ApplySprite("XpAdventureIcn", ref xpIcon);
                SpriteService.ApplySprite("XpAdventureFillGfx", ref xpFillImage);
            }
        }

        private static void OnTapWorkersAction()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.WorkersDialogIdentifier));
        }

        private static void OnTapHappinessAction()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.HappinessDialogIdentifier));
        }

        /// <summary>
        /// The local named level holds the remaining xp, not a level. For example, if the next
        /// level needs 1000 and the player has 800, the tooltip shows 200.
        /// </summary>
        private void TapXpAction()
        {
            long level = PlayerService.GetRequiredPlayerXp(PlayerService.MyPlayer.Level + 1);
            level -= PlayerService.MyPlayer.Xp;

            TooltipService.DropTooltip(
                Core.Localization.Localize.Text(xpToNextLevel, Core.Localization.Localize.Number(level)), xpTooltipPos, FarmSpaceType.Screenspace, xpTooltipOffset);
        }

        /// <summary>
        /// Updates for a farm other than the current one are ignored; the workers handler below
        /// uses the same check.
        /// </summary>
        private void OnHappinessChanged(FarmData farmData)
        {
            if (FarmService.CurrentFarmType == farmData.FarmType)
            {
                UpdateHappiness(farmData.Happiness);
            }
        }

        /// <summary>
        /// Only buffs that affect happiness cause a refresh, which recomputes from the current
        /// farm's base happiness.
        /// </summary>
        private void OnBuffChanged(int buffType)
        {
            if (BuffService.IsBuffAffectingHappiness(buffType))
            {
                UpdateHappiness(FarmService.CurrentFarm.Happiness);
            }
        }

        /// <summary>
        /// Shows base happiness plus the buff's contribution, taken as ApplyTo(0). For example,
        /// base 5 with ApplyTo(0) returning -8 displays -3 and shows the negative icons; a total of
        /// zero counts as positive.
        /// </summary>
        private void UpdateHappiness(int happiness)
        {
            GameBuff buffHappiness = BuffService.GetGameBuff(BuffContextType.Production, BuffHierarchyType.Farm, FarmService.CurrentFarmType, BuffTargetType.Happiness, 0);
            happiness = buffHappiness.ApplyTo(0) + happiness;
            happinessText.text = Core.Localization.Localize.Number(happiness);

            bool isPositive = happiness >= 0;
            bool isNegative = happiness < 0;
            foreach (Image imageComponent in this.positives)
            {
                imageComponent.gameObject.SetActive(isPositive);
            }

            foreach (Image imageComponent in this.negatives)
            {
                imageComponent.gameObject.SetActive(isNegative);
            }
        }

        private void OnWorkersChanged(FarmData farmData)
        {
            if (FarmService.CurrentFarmType == farmData.FarmType)
            {
                UpdateWorkers(farmData.FreeWorkers);
            }
        }

        private void UpdateWorkers(int freeWorkers)
        {
            this.workersText.text = Core.Localization.Localize.Number(freeWorkers);
        }

        /// <summary>
        /// Three outcomes: no offer clears the button state; an offer from a new group hides the
        /// old graphics and requests new sprites; an offer from the same group only replaces
        /// currentShownOffer. With group 7 shown, another group-7 offer just swaps the reference,
        /// while a group-9 offer reloads the sprites.
        /// </summary>
        private void OnOffersUpdated()
        {
            PaymentOffer firstOffer = GetFirstOffer();
            if (firstOffer == null)
            {
                // Resetting to the sentinel means the next offer that appears records its group
                // without showing the new-offer hint.
                previousOfferCharacteristicId = kNoOfferCharacteristicId;
                currentShownOffer = null;
                this.saleButtonGameObject.SetActive(false);
                isPaymentAvailable = false;
                return;
            }

            purchaseOfferGroupType group = firstOffer.GroupType;
            int offerCharacteristicId = group.Id;
            // Sprites are reloaded only when the offer group changes; a new offer of the same
            // group keeps the images and only replaces currentShownOffer.
            if (currentShownOffer == null || currentShownOffer.GroupType.Id != offerCharacteristicId)
            {
                // Image, overlay and timer stay hidden until the matching sprite arrives, so the
                // previous group's graphics never appear with the new offer; a failed load leaves
                // them hidden.
                this.saleImage.enabled = false;
                this.saleImage.sprite = null;
                this.saleOverlayImage.enabled = false;
                this.saleOverlayImage.sprite = null;
                this.saleTime.enabled = false;

                // Main offer button can display full-sized sales offers now.
                requestedOfferIcon = string.Format("{0}{1}", group.imageName, saleImageSuffix);
                // Falls back to defaultSaleImage when the group-specific sprite isn't defined in
                // the asset bundles.
                if (!AssetBundleService.IsDefined(requestedOfferIcon))
                {
                    requestedOfferIcon = defaultSaleImage;
                }
                AssetBundleService.Get<Sprite>(requestedOfferIcon).Then(OnSaleSpriteLoaded, OnSaleImageLoadFailed);

                // An overlay is requested only when the group has a badge name and the composed
                // asset is defined; otherwise the overlay stays disabled from the reset above.
                requestedOfferOverlay = string.IsNullOrEmpty(group.badgeName)
                    ? (null)
                    : string.Format("{0}{1}", group.badgeName, overlayImageSuffix);
                if (requestedOfferOverlay != null && !AssetBundleService.IsDefined(requestedOfferOverlay))
                {
                    requestedOfferOverlay = null;
                }
                if (requestedOfferOverlay != null)
                {
                    AssetBundleService.Get<Sprite>(requestedOfferOverlay)
                        .Then(OnSaleOverlayLoaded, OnSaleOverlayLoadFailed);
                }

                currentShownOffer = firstOffer;
                this.saleButtonGameObject.SetActive(true);
                isPaymentAvailable = true;

                // The hint is only considered when the group changes, never for a same-group
                // replacement.
                TryDisplayNewOfferHint(firstOffer);
            }
            else
            {
                currentShownOffer = firstOffer;
            }
        }

        private static PaymentOffer GetFirstOffer()
        {
            return FarmPaymentService.GetTeasedPaymentOffer();
        }

        /// <summary>
        /// Shows the hint only when the group differs from the last recorded one, the offer isn't
        /// mandatory, and the previous id isn't the sentinel. Previous 3 and new 5 shows the hint
        /// and records 5; previous 0 and new 5 records 5 silently. A mandatory offer leaves the
        /// recorded id unchanged.
        /// </summary>
        private void TryDisplayNewOfferHint(PaymentOffer firstOffer)
        {
            int offerCharacteristicId = firstOffer.GroupType.Id;
            if (previousOfferCharacteristicId != offerCharacteristicId && !FarmPaymentService.IsOfferMandatory(firstOffer))
            {
                if (!previousOfferCharacteristicId.Equals(kNoOfferCharacteristicId))
                {
                    DisplayNewShopOfferHint();
                }
                previousOfferCharacteristicId = offerCharacteristicId;
            }
        }

        private void DisplayNewShopOfferHint()
        {
            newOfferHintObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// Applies the overlay only if it matches the latest request; the icon callback below does
        /// the same and also enables the countdown text.
        /// </summary>
        private void OnSaleOverlayLoaded(Sprite sprite)
        {
            if (sprite.name == this.requestedOfferOverlay)
            {
                this.saleOverlayImage.sprite = sprite;
                this.saleOverlayImage.enabled = true;
            }
        }

        private void OnSaleSpriteLoaded(Sprite sprite)
        {
            if (sprite.name == this.requestedOfferIcon)
            {
                this.saleImage.sprite = sprite;
                this.saleImage.enabled = true;
                this.saleTime.enabled = true;
            }
        }

        /// <summary>
        /// Nothing needs to happen on failure: the image was disabled before the request and stays
        /// hidden.
        /// </summary>
        private static void OnSaleImageLoadFailed(Exception e)
        {
            //don't do anything
        }

        private static void OnSaleOverlayLoadFailed(Exception e)
        {
            //don't do anything
        }

        /// <summary>
        /// Hides the button as soon as the dialog opens. It can reappear the next time
        /// UpdateRateMeButtonVisibility runs, unless FeedbackService.HasAppRated has become true.
        /// </summary>
        private void OnRateButtonClick()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.RateMeDialogIdentifier));
            rateButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs once per second while registered. ExpirationTimestamp is compared with
        /// TimeUtil.RealTimeSinceStartup, so both must use that time base. The displayed duration
        /// is clamped at zero.
        /// </summary>
        public void UpdateCall()
        {
            float currentTime = TimeUtil.RealTimeSinceStartup;
            if (currentShownOffer != null)
            {
                // Once the shown offer expires the offer is looked up again; if it returns an
                // offer of the same group, currentShownOffer is replaced without reloading sprites.
                if (currentShownOffer.ExpirationTimestamp <= currentTime)
                {
                    // Re-queries the offers; an offer from the same group replaces
                    // currentShownOffer without reloading sprites.
                    OnOffersUpdated();
                }

                this.saleTime.text = Core.Localization.Localize.Duration(Mathf.Max(0, currentShownOffer.ExpirationTimestamp - currentTime));
            }

            //Unity 2019.1 (upcoming next patches) : Observe screen orientation
            if (Screen.orientation != lastScreenOrientation)
            {
                lastScreenOrientation = Screen.orientation;
            }
        }

        /// <summary>
        /// Routes each restricted feature to its own refresher; other features are ignored.
        /// </summary>
        private void OnFeatureRestrictionChanged(RestrictedFeature feature, bool isRestricted)
        {
            if (feature == RestrictedFeature.RateMe)
            {
                UpdateRateMeButtonVisible(isRestricted);
            }

            if (feature == RestrictedFeature.PurchasePointEvent)
            {
                CheckPurchasePointEvent();
            }

            if (feature == RestrictedFeature.TraderEvent)
            {
                CheckTraderEvent();
            }
        }

        /// <summary>
        /// While full-screen UI is visible, the sale button's rotation is reset and the per-second
        /// updates stop. When it closes, the updates are removed and then re-added, and UpdateCall
        /// runs at once so the countdown is current right away.
        /// </summary>
        private void UiServiceOnFullScreenVisibleChanged(bool fullscreenIsVisible)
        {
            if (fullscreenIsVisible)
            {
                saleButtonTransform.rotation = Quaternion.identity;
                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            }
            else
            {
                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);

                UpdateCall();
            }

            // The sale button and its particle emission are shown only when an offer exists and no
            // full-screen UI covers the HUD.
            bool isActive = isPaymentAvailable && !fullscreenIsVisible;
            ParticleSystem.EmissionModule emm = saleButtonParticleSystem.emission;
            emm.enabled = isActive;
            saleButtonGameObject.SetActive(isActive);
        }

        private void UpdateRateMeButtonVisible(bool isRestricted)
        {
            // Visible only if RateMe isn't restricted, the app hasn't been rated and no collection
            // league button is showing.
            rateButton.gameObject.SetActive(!isRestricted && !FeedbackService.HasAppRated && !collectionLeagueButton.gameObject.activeSelf);
        }

        /// <summary>
        /// Calls to these two methods are compiled only when the UNITY_IOS symbol is defined; both
        /// bodies are empty.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_IOS")]
        private void OnScreenOrientationChanged() { }

        [System.Diagnostics.Conditional("UNITY_IOS")]
        private void IPhoneXAdjustments() { }

        private void OnCollectionLeagueClicked()
        {
            // Looks the league up again at click time, since it may have ended after the button
            // was shown; if none is found, a warning is logged and the button is hidden.
            LeagueEventData collectionLeague = CollectionLeagueService.GetRunningLeagueForPlayer();

            if (collectionLeague != null)
            {
                OpenDialogVO leagueEventsDialogVo = new OpenDialogVO(
                    new ScreenIdentifier("CollectionLeagueDialog", "Default"),
                    new LeagueDialogProperties(collectionLeague)
                );
                UIService.OpenDialog(leagueEventsDialogVo);
            }
            else
            {
                GGLog.LogWarning("Attempting to open collection league while no league is running", LogMessageType.League);
                collectionLeagueButton.gameObject.Enable(false);
            }
        }

        private void OnAllCollectionLeagueEventsUpdated()
        {
            UpdateLeftBottomButtonsVisibility();
        }

        /// <summary>
        /// Three cases: an active, unrestricted event with an existing icon only refreshes the
        /// timer; without an icon, the prefab is loaded asynchronously; otherwise any existing icon
        /// is torn down. The check inside the callback covers two loads started before the first
        /// finishes, so only one icon is created. The callback uses the event captured at request
        /// time.
        /// </summary>
        private void CheckPurchasePointEvent()
        {
            if (PurchasePointEventService.TryGetActiveEvent(out PurchasePointEventData currentPurchasePointEvent)
                && !PurchasePointEventService.IsRestricted(currentPurchasePointEvent))
            {
                if (purchasePointHud != null)
                {
                    purchasePointHud.SetTimer(currentPurchasePointEvent.RemainingRunningTime);
                }
                else
                {
                    AssetBundleService.Get<GameObject>(purchasePointAssetName).Then(
                        delegate (GameObject prefab)
                        {
                            //Load might take 1 frame
                            if (purchasePointHud != null)
                            {
                                return;
                            }

                            GameObject purchasePointPrefab = Instantiate(prefab, rightSidePanel, false);
                            purchasePointHud = purchasePointPrefab.GetComponent<HudIconComponent>();
                            purchasePointHud.AddListener(OnPurchasePointEventButtonClicked);
                            purchasePointHud.SetTimer(currentPurchasePointEvent.RemainingRunningTime);
                            purchasePointHud.PlayAnimation();
                            TimeService.AddUpdateCall(purchasePointHud, UpdateIntervall.EverySecond);
                        },
                        delegate (Exception ex)
                        {
                            GGLog.LogWarning("Could not load purchase point hud asset!", LogMessageType.Assets);
                        });
                }
            }
            else
            {
                // Teardown reverses creation: remove the click listener, unregister from
                // TimeService, destroy the object, then clear the field so a later check can
                // create a new icon.
                if (purchasePointHud != null)
                {
                    purchasePointHud.RemoveListener(OnPurchasePointEventButtonClicked);
                    TimeService.RemoveUpdateCall(purchasePointHud, UpdateIntervall.EverySecond);
                    Destroy(purchasePointHud.gameObject);
                    purchasePointHud = null;
                }
            }
        }

        /// <summary>
        /// The purchase-point event handlers all re-run the full check instead of using the event
        /// argument.
        /// </summary>
        private void OnPurchasePointEventUpdated(PurchasePointEventData eventData)
        {
            CheckPurchasePointEvent();
        }

        private void OnPurchasePointEventEnded(PurchasePointEventData eventData)
        {
            CheckPurchasePointEvent();
        }

        private void OnAllPurchasePointEventsUpdated()
        {
            CheckPurchasePointEvent();
        }

        private void OnTraderEventUpdated()
        {
            CheckTraderEvent();
        }

        /// <summary>
        /// Same create, refresh or destroy pattern as CheckPurchasePointEvent, applied to the
        /// trader icon.
        /// </summary>
        private void CheckTraderEvent()
        {
            if (TraderEventService.TryGetActiveEvent(out TraderEventData currentTrader)
                && !TraderEventService.IsRestricted(currentTrader))
            {
                if (traderHud != null)
                {
                    traderHud.SetTimer(currentTrader.RemainingRunningTime);
                }
                else
                {
                    AssetBundleService.Get<GameObject>(traderAssetName).Then(
                        delegate (GameObject prefab)
                        {
                            //Load might take 1 frame
                            if (traderHud != null)
                            {
                                return;
                            }

                            GameObject traderPrefab = Instantiate(prefab, rightSidePanel, false);
                            traderHud = traderPrefab.GetComponent<HudIconComponent>();
                            traderHud.AddListener(OnTraderClicked);
                            traderHud.SetTimer(currentTrader.RemainingRunningTime);
                            traderHud.PlayAnimation();
                            TimeService.AddUpdateCall(traderHud, UpdateIntervall.EverySecond);
                        },
                        delegate (Exception ex)
                        {
                            GGLog.LogWarning("Could not load trader hud asset!", LogMessageType.Assets);
                        });
                }
            }
            else
            {
                if (traderHud != null)
                {
                    traderHud.RemoveListener(OnTraderClicked);
                    TimeService.RemoveUpdateCall(traderHud, UpdateIntervall.EverySecond);
                    Destroy(traderHud.gameObject);
                    traderHud = null;
                }
            }
        }

        private static void OnTraderClicked()
        {
            // Opens the trader dialog with foreground priority.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.TraderDialogIdentifier, DialogPriority.Foreground));
        }
    }
}
