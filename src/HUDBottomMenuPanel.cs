/*
 * Runs the bottom HUD bar. Load wires each button widget to a handler that opens a dialog, and
 * subscribes to quest, market, coop, chat, feature-restriction, player and FacebookService events
 * so the indicators stay current; Unload removes those handlers again. Show and Hide switch the
 * quest widget, register or remove the per-frame UpdateCall with TimeService, and start or stop
 * the quest-book hint timer. Chat events are queued as actions and applied in the next UpdateCall.
 * CheckFriendIndicatorConditions sets two flags that decide which tab the friends dialog opens on.
 * Load must run before Show, because Show uses the timer that Load creates.
 */
using PELSALIA.AoK.Generated;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public sealed class HUDBottomMenuPanel : APanelView, IUpdate
    {

        //*************************************************************************
        // Fields
        //*************************************************************************

        #region Fields

        //this is used to fix the iPhone X layout (safe area)

        [Header("IPhoneX Indent")]
        [SerializeField]
        private RectTransform footerTransform;
        [SerializeField]
        private RectTransform maskTransform;
        /// <summary>
        /// Vertical inset used by IPhoneXAdjustments: the footer's height grows by this amount, the
        /// footer moves up by half of it and the mask moves up by all of it.
        /// </summary>
        [SerializeField]
        private float homeBarOffest;
        /// <summary>
        /// Horizontal inset used by OnScreenOrientationChanged: it is added to the quest
        /// container's x in LandscapeLeft and subtracted from the right panel container's x in
        /// LandscapeRight.
        /// </summary>
        [SerializeField]
        private float notchOffest;

        [Header("References")]
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Image leftDivider;
        [SerializeField]
        private Image rightDivider;
        [SerializeField]
        private QuestIndicatorWidget questWidget;
        [SerializeField]
        private RectTransform RightPanelContainer;
        [SerializeField]
        private LockableInteractableWidget farmManagement;
        [SerializeField]
        private LockableInteractableWidget buildMenu;
        [SerializeField]
        private LockableInteractableWidget ranking;
        [SerializeField]
        private LockableInteractableWidget booster;
        [SerializeField]
        private LockableInteractableWidget settings;
        [SerializeField]
        private LockableInteractableWidget friends;
        [SerializeField]
        private LockableInteractableWidget shopMenu;
        [SerializeField]
        private LockableInteractableWidget watchTower;
        [SerializeField]
        private CoopHudWidget coop;
        [SerializeField]
        private HudCoopProjectButton coopProjectButton;
        [SerializeField]
        private ContractHudWidget contracts;
        [SerializeField]
        private Image friendIndicatorImage;
        /// <summary>
        /// Inclusive player level band for the quest-book hint, x as the lowest level and y as the
        /// highest; e.g. (2,5) arms the timer at levels 2 to 5, waits for a level-up below 2 and
        /// does nothing above 5.
        /// </summary>
        [SerializeField]
        private Vector2Int questBookHintLevelRange;
        /// <summary>
        /// Delay after StartQuestBookHint before the timer fires and the quest widget starts its
        /// hint.
        /// </summary>
        [SerializeField]
        private int questBookHintWaitingTimeInSeconds;


        /// <summary>
        /// Deferred chat indicator changes; the chat handlers fill it, UpdateCall drains it in
        /// order and OnMyCoopUpdated clears it when the player has no coop.
        /// </summary>
        private readonly Queue<Action> updatesCoopChat = new Queue<Action>();

        private ScreenOrientation lastScreenOrientation;

        /// <summary>
        /// Positions captured in Load before any offset, so the orientation handler can always
        /// restore or offset from the unshifted layout.
        /// </summary>
        private Vector3 originalPositionQuestButton;
        private Vector3 originalPositionFriendsButton;

        /// <summary>
        /// True while the FacebookService point cooldown is still counting down; it makes
        /// UpdateCall re-run CheckFriendIndicatorConditions every frame until the cooldown reaches
        /// zero.
        /// </summary>
        private bool updateFriendIndicator;
        /// <summary>
        /// Set by CheckFriendIndicatorConditions and read by OnFriendsClicked to choose tab 1.
        /// </summary>
        private bool facebookPointCooldownIndicatorActive;
        /// <summary>
        /// Set by CheckFriendIndicatorConditions and read by OnFriendsClicked to choose tab 0; it
        /// wins over the cooldown flag.
        /// </summary>
        private bool introduceFriendDialogIndicatorActive;

        /// <summary>
        /// Created in Load with an end time of 0; StartQuestBookHint sets the real end time and
        /// Cancel in StopQuestBookHint stops it.
        /// </summary>
        private DefaultTimer questBookHintTimer;

        #endregion

        //*************************************************************************
        // APanelView
        //*************************************************************************

        #region APanelView

        public HUDBottomMenuPanel()
        {
        }

        public override void Load()
        {
            // Must exist before Show, since Show calls StartQuestBookHint, which sets this timer's
            // end time.
            questBookHintTimer = new DefaultTimer("QuestBookHintTimer", 0, OnQuestBookHintTimer);

            lastScreenOrientation = Screen.orientation;
            // Stored before any notch offset is applied, so later shifts are always measured from
            // these base positions.
            originalPositionFriendsButton = RightPanelContainer.localPosition;
            originalPositionQuestButton = questWidget.QuestContainer.localPosition;

            questWidget.Button.onClick.AddListener(OnQuestMenuClicked);
            questWidget.UpdateGlobalQuestIcon();

            farmManagement.Initialize();
            farmManagement.AddButtonClickedListener(OnFarmManagementClicked);

            buildMenu.Initialize();
            buildMenu.AddButtonClickedListener(OnBuildMenuClicked);

            ranking.Initialize();
            ranking.AddButtonClickedListener(OnRankingClicked);

            booster.Initialize();
            booster.AddButtonClickedListener(OnBoosterClicked);

            settings.Initialize();
            settings.AddButtonClickedListener(OnSettingsClicked);

            friends.Initialize();
            friends.AddButtonClickedListener(OnFriendsClicked);

            coop.Initialize();
            coop.AddButtonClickedListener(OnCoopClicked);

            coopProjectButton.Initialize();

            shopMenu.Initialize();
            shopMenu.AddButtonClickedListener(OnShopMenuClicked);

            contracts.Initialize();
            contracts.AddButtonClickedListener(OnContractsClicked);
            // Seeds the contracts indicator with the current state; later changes arrive through
            // ContractsCanBeFulfilled.
            contracts.UpdateFullfilledContracts(MarketService.CanFulfilContract());

            watchTower.Initialize();
            watchTower.AddButtonClickedListener(OnWatchTowerClicked);

            // Sets the coop indicators from the current coop state before the coop events start
            // arriving.
            InitialCoopCheck();

            QuestService.QuestUpdated += OnQuestUpdated;
            QuestService.QuestAdded += OnQuestUpdated;
            QuestService.QuestIntialized += OnQuestsUpdated;
            QuestService.UpdateIndicatorStateUpdated += OnQuestIndicatorStatusUpdated;
            MarketService.ContractsCanBeFulfilled += OnContractsCanBeFullfilled;
            MarketService.NewContractAfterDismiss += OnNewContractAfterDismiss;
            CoopService.CooldownTimestampChanged += OnCoopSendCooldownUpdated;
            CoopService.HelpPointsUpdated += OnCoopHelpPointsUpdated;
            CoopService.MyCoopUpdated += OnMyCoopUpdated;
            FeatureRestrictionService.FeatureRestrictionChanged += OnFeaturueRestrictionChanged;
            ChatService.MessageReceived += OnChatMessageReceived;
            ChatService.PollingModeChanged += OnMessagePollingModeChanged;
            FacebookService.PointSendCooldownTimestampChanged += OnFacebookPointSendCooldownChanged;
            FacebookService.FacebookConnectStatusChanged += OnFacebookConnectionStatusChanged;

            scrollRect.onValueChanged.AddListener(OnScrollRectChanged);
            // Called once by hand; the handler ignores its argument and reads
            // scrollRect.normalizedPosition itself, so the dividers match the starting scroll
            // position.
            OnScrollRectChanged(Vector2.zero);

            // Watches dialog openings only until the friend menu has been opened once;
            // OnDialogOpened then stores the key and unsubscribes, so later Loads skip this.
            if (!PlayerPrefs.HasKey("FriendDialogChecked"))
            {
                UIService.DialogOpened += OnDialogOpened;
            }

            // Listens for level changes only while the player is below the friend indicator level;
            // OnMyLevelChanged removes itself once that level is reached.
            if (PlayerService.MyPlayer.Level < Configurations.GameRuntimeConfiguration.ShowFriendIndicatorAtLevel)
            {
                PlayerService.MyPlayerLevelChanged += OnMyLevelChanged;
            }

            CheckFriendIndicatorConditions();
        }

        public override void Unload()
        {
            questWidget.Button.onClick.RemoveListener(OnQuestMenuClicked);
            farmManagement.RemoveButtonClickedListener(OnFarmManagementClicked);
            buildMenu.RemoveButtonClickedListener(OnBuildMenuClicked);
            ranking.RemoveButtonClickedListener(OnRankingClicked);
            booster.RemoveButtonClickedListener(OnBoosterClicked);
            settings.RemoveButtonClickedListener(OnSettingsClicked);
            friends.RemoveButtonClickedListener(OnFriendsClicked);
            coop.RemoveButtonClickedListener(OnCoopClicked);
            contracts.RemoveButtonClickedListener(OnContractsClicked);
            watchTower.RemoveButtonClickedListener(OnWatchTowerClicked);
            // The project button has its own subscriptions, which its Unload releases.
            coopProjectButton.Unload();

            QuestService.QuestUpdated -= OnQuestUpdated;
            QuestService.QuestAdded -= OnQuestUpdated;
            QuestService.QuestIntialized -= OnQuestsUpdated;
            QuestService.UpdateIndicatorStateUpdated -= OnQuestIndicatorStatusUpdated;
            MarketService.ContractsCanBeFulfilled -= OnContractsCanBeFullfilled;
            MarketService.NewContractAfterDismiss -= OnNewContractAfterDismiss;
            CoopService.CooldownTimestampChanged -= OnCoopSendCooldownUpdated;
            CoopService.HelpPointsUpdated -= OnCoopHelpPointsUpdated;
            CoopService.MyCoopUpdated -= OnMyCoopUpdated;
            FeatureRestrictionService.FeatureRestrictionChanged -= OnFeaturueRestrictionChanged;
            ChatService.MessageReceived -= OnChatMessageReceived;
            ChatService.PollingModeChanged -= OnMessagePollingModeChanged;
            // These two handlers were added in Load only under conditions and may already have
            // removed themselves, but they are removed here regardless.
            UIService.DialogOpened -= OnDialogOpened;
            PlayerService.MyPlayerLevelChanged -= OnMyLevelChanged;
            FacebookService.PointSendCooldownTimestampChanged -= OnFacebookPointSendCooldownChanged;
            FacebookService.FacebookConnectStatusChanged -= OnFacebookConnectionStatusChanged;
            // Subscriptions made by StartQuestBookHint and StopQuestBookHint rather than by Load.
            PlayerService.MyPlayerLevelChanged -= CheckQuestBookHintOnLevelUp;
            UIService.DialogOpened -= StopQuestBookHint;
            UIService.AllDialogClosed -= StartQuestBookHint;
        }

        public override void Show()
        {
            questWidget.IsEnabled = true;
            // Registers this panel so TimeService calls UpdateCall every update while the panel is
            // shown.
            TimeService.AddUpdateCall(this);

            StartQuestBookHint();
        }

        public override void Hide()
        {
            questWidget.IsEnabled = false;
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryUpdate);
            // Passes a default screen identifier; StopQuestBookHint does not read its argument.
            StopQuestBookHint(default);
        }

        #endregion

        //*************************************************************************
        // Logic
        //*************************************************************************

        #region Logic

        private void OnScrollRectChanged(Vector2 position)
        {
            Vector2 scrollPosition = scrollRect.normalizedPosition;

            // The left divider shows once the content is scrolled away from its left end, and the
            // right divider shows until it reaches its right end; e.g. x = 0 shows only the right
            // one, x = 1 only the left one, and 0.5 shows both.
            leftDivider.enabled = scrollPosition.x > 0f;
            rightDivider.enabled = scrollPosition.x < 1f;
        }

        private static void OnShopMenuClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ShopDialogIdentifier, new ShopMenuDialogProperties() { Tab = FarmManagementTabType.DollarPackages }, DialogPriority.Foreground));
        }

        private static void OnQuestMenuClicked()
        {
            // Opens tab 0 on the main farm and tab 1 on any other farm type.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.QuestDialogIdentifier, new QuestDialogProperties() { TabIndex = FarmService.CurrentFarmType == PELSALIA.AoK.Generated.Balancing.FarmsType.MainFarm ? 0 : 1 }, DialogPriority.Foreground));
        }

        private static void OnFarmManagementClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FarmManagementDialogIdentifier, new FarmManagementDialogProperties() { Tab = FarmManagementTabType.Goods }, DialogPriority.Foreground));
        }

        private static void OnBuildMenuClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, new BuildMenuProperties() { Tab = BuildMenuCategoryType.Buildings }, DialogPriority.Foreground));
        }

        private static void OnRankingClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.RankingListDialogIdentifier, new RankingListDialogProperties() { }, DialogPriority.Foreground));
        }

        private static void OnBoosterClicked()
        {
            // Opens the library dialog with no priority argument, unlike the other buttons.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LibraryDialogIdentifier, new LibraryMenuProperties() { }));
        }

        private static void OnSettingsClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.SettingsDialogIdentifier, new SettingsDialog.Properties() { OpenBlog = false }, DialogPriority.Foreground));
        }

        private void OnFriendsClicked()
        {
            // Tab choice follows the indicator that CheckFriendIndicatorConditions last turned on:
            // the introduce-friends state opens tab 0 first, the cooldown state opens tab 1, and
            // with neither the properties stay at their defaults.
            if (introduceFriendDialogIndicatorActive)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FriendMenuDialogIdentifier, new FriendMenuDialogProperties { PreselectedTabId = 0 },
                    DialogPriority.Foreground));
            }
            else if (facebookPointCooldownIndicatorActive)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FriendMenuDialogIdentifier, new FriendMenuDialogProperties { PreselectedTabId = 1 },
                    DialogPriority.Foreground));
            }
            else
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FriendMenuDialogIdentifier, new FriendMenuDialogProperties(), DialogPriority.Foreground));
            }
        }

        private void OnCoopClicked()
        {
            CoopMenuDialogProperties properties = new CoopMenuDialogProperties();
            // A shown coop indicator opens the Help tab; otherwise chat maintenance opens no
            // preselected tab; otherwise the Chat tab opens and its indicator is cleared.
            if (coop.IsIndicatorShown())
            {
                properties.PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Help;
            }
            else if (Configurations.GameRuntimeConfiguration.ChatUnderMaintenance)
            {
                properties.PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.None;
            }
            else
            {
                properties.PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Chat;
                coop.ShowChatIndicator = false;
            }

            // Both coop indicators are hidden on every click, whichever tab was chosen.
            coop.HideIndicatorForCollecting();
            coop.HideIndicatorForSending();

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, properties));
        }

        private static void OnContractsClicked()
        {
            // The contracts dialog is opened through MarketService rather than directly through
            // UIService.
            MarketService.OpenContractsDialog();
        }

        private static void OnWatchTowerClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.WatchtowerDialogIdentifier, new WatchtowerDialogProperties { PreselectedTab = WatchtowerDialogTabType.Watchtower }, DialogPriority.Foreground));
        }

        private void OnContractsCanBeFullfilled(bool value)
        {
            contracts.UpdateFullfilledContracts(value);
        }

        private void OnNewContractAfterDismiss(bool newContract)
        {
            contracts.NewContractAfterDismiss(newContract);
        }

        private void OnQuestUpdated(QuestData questData)
        {
            questWidget.UpdateGlobalQuestIcon();
        }

        private void OnQuestsUpdated()
        {
            questWidget.UpdateGlobalQuestIcon();
        }

        private void OnQuestIndicatorStatusUpdated()
        {
            questWidget.UpdateGlobalQuestIcon();
        }

        private void InitialCoopCheck()
        {
            // A restricted feature or a player without a coop hides both indicators and skips the
            // remaining checks, including the help list refresh.
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Cooperative)
                || !CoopService.PlayerHasCoop())
            {
                coop.HideIndicatorForCollecting();
                coop.HideIndicatorForSending();
                return;
            }

            // Only shows the collecting indicator and never hides it here; a non-null, non-empty
            // record array is needed, and the records are fetched twice.
            if (CoopService.GetPointsRecords() != null && CoopService.GetPointsRecords().Length > 0)
            {
                coop.ShowIndicatorForCollecting();
            }

            // Shows the sending indicator once the cooldown timestamp has passed; e.g. time 100
            // with timestamp 90 gives 10, so it shows, while timestamp 120 gives -20 and leaves
            // the indicator as it is.
            if (TimeUtil.RealTimeSinceStartup - CoopService.GetCooldownTimestamp() >= 0)
            {
                coop.ShowIndicatorForSending();
            }

            if (!CoopService.HelpListUpToDate)
            {
                // Asks the server for fresh help data when the cached list is stale; the answer is
                // expected to come back through the coop events.
                CoopHelpInfoServerAction.Send();
            }
        }

        private void OnCoopHelpPointsUpdated()
        {
            // While coop is restricted, the indicators are left untouched; InitialCoopCheck hid
            // them when the restriction changed.
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Cooperative))
            {
                return;
            }

            CoopPointsRecord[] records = CoopService.GetPointsRecords();
            if (records != null && records.Length > 0)
            {
                coop.ShowIndicatorForCollecting();
            }
            else
            {
                coop.HideIndicatorForCollecting();
            }
        }

        private void OnCoopSendCooldownUpdated(float newTimestamp)
        {
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Cooperative))
            {
                return;
            }

            // Same rule as InitialCoopCheck, but it also hides the indicator while the cooldown is
            // still running; e.g. time 50 with timestamp 60 gives -10, so it hides.
            if (TimeUtil.RealTimeSinceStartup - newTimestamp >= 0)
            {
                coop.ShowIndicatorForSending();
            }
            else
            {
                coop.HideIndicatorForSending();
            }
        }

        private void OnMyCoopUpdated(CoopData coopData)
        {
            // A null coop means the player has no coop; queued chat actions are dropped as well,
            // so a pending show cannot bring the chat indicator back.
            if (coopData == null)
            {
                coop.HideIndicatorForCollecting();
                coop.HideIndicatorForSending();
                updatesCoopChat.Clear();
                coop.ShowChatIndicator = false;
            }
        }

        private void OnFeaturueRestrictionChanged(RestrictedFeature restrictedFeature, bool restricted)
        {
            if (restrictedFeature != RestrictedFeature.Cooperative)
            {
                return;
            }

            // Runs on both restriction and lifting it, so the indicators are either hidden or
            // rebuilt from the current coop state.
            InitialCoopCheck();
        }

        private void OnChatMessageReceived(CoopChatEntry message)
        {
            if (ChatService.PollingModeEnabled
                && ChatService.UnreadMessageCount > 0)
            {
                // The indicator change is queued and applied in the next UpdateCall rather than
                // set here.
                updatesCoopChat.Enqueue(() =>
                {
                    coop.ShowChatIndicator = true;
                });
            }
        }

        private void OnMessagePollingModeChanged(bool pollingMode)
        {
            if (!pollingMode)
            {
                // Leaving polling mode queues a hide; since the queue runs in order, it overrides
                // any show queued before it.
                updatesCoopChat.Enqueue(() =>
                {
                    coop.ShowChatIndicator = false;
                });
            }
        }

        public void UpdateCall()
        {
            if (Screen.orientation != lastScreenOrientation)
            {
                lastScreenOrientation = Screen.orientation;
            }

            // Polls every frame only while the cooldown is counting down;
            // CheckFriendIndicatorConditions clears the flag once the cooldown reaches zero.
            if (updateFriendIndicator)
            {
                CheckFriendIndicatorConditions();
            }

            lock(updatesCoopChat)
            {
                // Drains the whole queue in first-in, first-out order during this call and skips
                // null entries.
                while(updatesCoopChat.Count > 0)
                {
                    Action newUpdate = updatesCoopChat.Dequeue();
                    if(newUpdate != null)
                    {
                        newUpdate.Invoke();
                    }
                }
            }
        }

        private void CheckFriendIndicatorConditions()
        {
            bool isFriendIndicatorShown = false;
            // Both flags are reset on every call, so each check rebuilds the indicator state from
            // scratch instead of keeping stale values.
            facebookPointCooldownIndicatorActive = false;
            introduceFriendDialogIndicatorActive = false;

            // check conditions for introduce friends dialog
            if (!PlayerPrefs.HasKey("FriendDialogChecked") &&
                PlayerService.MyPlayer.Level >= Configurations.GameRuntimeConfiguration.ShowFriendIndicatorAtLevel)
            {
                isFriendIndicatorShown = true;
                introduceFriendDialogIndicatorActive = true;
            }

            // check conditions for facebook dailog
            if (FacebookService.PlayerIsConnectedToFacebook())
            {
                // When the service is not initialized, the cooldown counts as 0, so a connected
                // player sees the indicator at once.
                float seconds = FacebookService.IsInitialized ? FacebookService.GetRemainingPointSendCooldownTime() : 0f;

                // Update earlier if time is counting down.
                if (seconds > 0f)
                {
                    // No indicator while cooling down; the flag makes UpdateCall check again every
                    // frame until the remaining time is 0.
                    updateFriendIndicator = true;
                }
                else
                {
                    isFriendIndicatorShown = true;
                    facebookPointCooldownIndicatorActive = true;
                    updateFriendIndicator = false;
                }
            }

            // The image is shown if either condition holds and hidden if neither holds.
            friendIndicatorImage.gameObject.SetActive(isFriendIndicatorShown);
        }

        private void OnMyLevelChanged(int newLevel)
        {
            // Reads the player's current level instead of the newLevel argument.
            if (PlayerService.MyPlayer.Level >= Configurations.GameRuntimeConfiguration.ShowFriendIndicatorAtLevel)
            {
                PlayerService.MyPlayerLevelChanged -= OnMyLevelChanged;
                CheckFriendIndicatorConditions();
            }
        }

        private void OnDialogOpened(ScreenIdentifier screenIdentifier)
        {
            // Matches the friend menu by its asset id, whatever way the dialog was opened.
            if (screenIdentifier.AssetId == "FriendMenuDialog")
            {
                UIService.DialogOpened -= OnDialogOpened;
                // Stored in PlayerPrefs, so later checks and later Loads see the introduce-friends
                // step as done.
                PlayerPrefs.SetString("FriendDialogChecked", "True");
                CheckFriendIndicatorConditions();
            }
        }

        private void OnFacebookPointSendCooldownChanged(float cooldown)
        {
            CheckFriendIndicatorConditions();
        }

        private void OnFacebookConnectionStatusChanged(bool isConnected)
        {
            CheckFriendIndicatorConditions();
        }

        private void StartQuestBookHint()
        {
            // Removed first so that repeated starts never leave more than one StopQuestBookHint
            // subscription.
            UIService.DialogOpened -= StopQuestBookHint;

            PlayerData playerData = PlayerService.MyPlayer;
            if (playerData != null)
            {
                // Both ends of the band are inclusive; e.g. with range (2,5), levels 2 and 5 both
                // arm the timer.
                if (playerData.Level <= questBookHintLevelRange.y && playerData.Level >= questBookHintLevelRange.x)
                {
                    UIService.DialogOpened += StopQuestBookHint;
                    // The end time is now plus the wait; e.g. time 100 with a wait of 30 fires
                    // OnQuestBookHintTimer at 130, unless a dialog opens first.
                    questBookHintTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + questBookHintWaitingTimeInSeconds);
                }
                else if (playerData.Level < questBookHintLevelRange.x)
                {
                    // Below the band, it waits for a level-up; above the band, nothing is
                    // subscribed and no hint is shown.
                    PlayerService.MyPlayerLevelChanged += CheckQuestBookHintOnLevelUp;
                }
            }
        }

        private void CheckQuestBookHintOnLevelUp(int newLevel)
        {
            // Only the lower bound is checked here; StartQuestBookHint checks the upper bound
            // again, so skipping past the band shows no hint.
            if (newLevel >= questBookHintLevelRange.x)
            {
                PlayerService.MyPlayerLevelChanged -= CheckQuestBookHintOnLevelUp;
                StartQuestBookHint();
            }
        }

        private void OnQuestBookHintTimer()
        {
            questWidget.StartQuestHint();
        }

        private void StopQuestBookHint(ScreenIdentifier screenIdentifier)
        {
            // Removed and then re-added so that exactly one subscription exists; closing all
            // dialogs restarts the hint countdown from the full wait.
            UIService.AllDialogClosed -= StartQuestBookHint;
            UIService.AllDialogClosed += StartQuestBookHint;
            questWidget.StopQuestHint();
            questBookHintTimer.Cancel();
        }

        /// <summary>
        /// Conditional means calls to this method are compiled only when UNITY_IOS is defined; the
        /// Odin attributes expose it as an inspector button in play mode only.
        /// </summary>
        [Conditional("UNITY_IOS")]
        [Sirenix.OdinInspector.HideInEditorMode, Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Large)]
        private void OnScreenOrientationChanged(ScreenOrientation orientation, bool hasNotch)
        {
            if (!hasNotch)
            {
                return;
            }

            // LandscapeLeft shifts the quest container right by notchOffest and restores the right
            // panel; LandscapeRight restores the quest container and shifts the right panel left.
            // E.g. with an offset of 30, x 0 becomes 30 or -30, and other orientations leave both
            // positions unchanged.
            if (orientation == ScreenOrientation.LandscapeLeft)
            {
                questWidget.QuestContainer.localPosition = new Vector3(originalPositionQuestButton.x + notchOffest, originalPositionQuestButton.y, originalPositionQuestButton.z);
                RightPanelContainer.localPosition = originalPositionFriendsButton;
            }

            if (orientation == ScreenOrientation.LandscapeRight)
            {
                questWidget.QuestContainer.localPosition = originalPositionQuestButton;
                RightPanelContainer.localPosition = new Vector3(originalPositionFriendsButton.x - notchOffest, originalPositionFriendsButton.y, originalPositionFriendsButton.z);
            }
        }

        [Conditional("UNITY_IOS")]
        private void IPhoneXAdjustments(bool hasNotch)
        {
            // Conditional tag dosent work with expressions (like deviceData.HasNotch)
            if (!hasNotch)
            {
                return;
            }

            // Move Footer up
            Vector2 footerTransformVector = footerTransform.sizeDelta;
            // E.g. homeBarOffest 40 grows the footer height by 40, moves the footer up by 20 and
            // moves the mask up by 40.
            footerTransformVector.y += homeBarOffest;
            footerTransform.sizeDelta = footerTransformVector;
            Vector3 pos = footerTransform.localPosition;
            pos.y += 0.5F * homeBarOffest;
            footerTransform.localPosition = pos;
            pos = maskTransform.localPosition;
            pos.y += homeBarOffest;
            maskTransform.localPosition = pos;
        }
#endregion
    }
}
