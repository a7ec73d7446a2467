/*
 * Drives the tab where the player sends and collects points with Facebook friends. When properties
 * arrive, it keeps the full friend list, shows the player's loyalty point balance and asks the
 * server for per-friend point info. The reply comes through a FacebookService event subscribed in
 * Show, and it fills the list, the total and the cap label. The send-and-collect button swaps
 * places with a cooldown bar; while a cooldown runs, a once-per-second update call redraws the bar
 * and removes itself once the remaining time drops below zero. Load and Unload manage the button
 * listeners, while Show and Hide manage the service subscriptions.
 */
using Core.Localization;
using Facebook.Unity;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

#pragma warning disable 649

namespace PELSALIA.AoK
{
    public class FriendGiftContent : ADialogContent<FriendMenuDialogProperties>, IUpdate
    {
        /// <summary>
        /// Shows the player's current loyalty point balance, refreshed on every properties update
        /// and on every change of that resource while the content is shown.
        /// </summary>
        [Header("Left Space"), SerializeField] private TMP_Text lpTextfield;
        [SerializeField] private Button goToShopButton;

        [Header("Right Space"), SerializeField] private FriendGiftListController listController;
        [SerializeField] private TMP_Text loadingTextfield;
        [SerializeField] private TMP_Text pointsToCollectTextfield;
        [SerializeField] private Button sendAndCollectButton;
        [SerializeField] private GameObject cooldownTimerContainer;
        [SerializeField] private Progressbar cooldownTimerProgressbar;
        [SerializeField] private TMP_Text totalPointsLabelTextfield;
        [SerializeField,LocalizedString] private string totalPointsLabelTextId;

        [SerializeField, LocalizedString] private string noFriendsFloatingText;
        [SerializeField, LocalizedString] private string sendAndCollectTextID;
        [SerializeField, LocalizedString] private string maxLimitReachedTextID;

        [SerializeField] private Button helpButton;
        [SerializeField, LocalizedString] private string helpDialogTitleTextID;
        [SerializeField, LocalizedString] private string helpDialogBodyTextID;

        /// <summary>
        /// Holds the last per-friend point data received from the server, used only to build the
        /// list and the total.
        /// </summary>
        private FriendServerData[] friendPointServerData;
        /// <summary>
        /// Every friend's server record taken from the dialog properties; send-and-collect sends
        /// all of their Facebook ids, not only those with points.
        /// </summary>
        private FriendServerData[] allFriendsServerData;

        /// <summary>
        /// Read from the balancing constants in Load: maxCooldown is the full cooldown length given
        /// to the progress bar, and maxCollectibleAmount caps the total shown.
        /// </summary>
        private int maxCooldown;
        private int maxCollectibleAmount;

        /// <summary>
        /// Captured in Load so the total text can return to its normal look after it was switched
        /// to the warning material at the cap.
        /// </summary>
        private Material defaultMaterial;

        /// <summary>
        /// Runs the list setup, the listeners and the balancing lookups once; Unload removes the
        /// same three button listeners.
        /// </summary>
        public override void Load()
        {
            listController.Init();
            goToShopButton.onClick.AddListener(OnGoToShopButtonClicked);
            sendAndCollectButton.onClick.AddListener(OnSendAndCollectClicked);

            maxCooldown = BalancingDataService.Constants.facebook_sendingLpCooldown;
            maxCollectibleAmount = BalancingDataService.Constants.facebook_maxLpPerCollect;

            helpButton.onClick.AddListener(OnHelpButtonClicked);

            defaultMaterial = pointsToCollectTextfield.fontSharedMaterial;
        }

        /// <summary>
        /// Each subscription here is removed in Hide, so point data, cooldown changes and balance
        /// changes reach this content only while it is shown.
        /// </summary>
        public override void Show()
        {
            FacebookService.FriendPointDataReceived += OnFriendPointInfoReceived;
            FacebookService.PointSendCooldownTimestampChanged += OnSendAndCollectCooldownChanged;

            PlayerInventoryService.AddResourceChangeListener(ResourcesType.LoyaltyPoints, OnLoyaltyPointsChanged);
        }

        public override void Hide()
        {
            FacebookService.FriendPointDataReceived -= OnFriendPointInfoReceived;
            FacebookService.PointSendCooldownTimestampChanged -= OnSendAndCollectCooldownChanged;
            
            PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.LoyaltyPoints, OnLoyaltyPointsChanged);
        }

        public override void Unload()
        {
            goToShopButton.onClick.RemoveListener(OnGoToShopButtonClicked);
            sendAndCollectButton.onClick.RemoveListener(OnSendAndCollectClicked);
            helpButton.onClick.RemoveListener(OnHelpButtonClicked);
        }

        /// <summary>
        /// Runs only after OnSendAndCollectCooldownChanged registered it for a positive time. Once
        /// the remaining time is negative it unregisters, but it still redraws one last time, which
        /// brings the button back.
        /// </summary>
        public void UpdateCall()
        {
            if (FacebookService.GetRemainingPointSendCooldownTime() < 0)
            {
                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            }
            
            ShowCooldownState();
        }
        
        /// <summary>
        /// Stores the full friend list for later send-and-collect requests, then refreshes the
        /// balance and fires a request; the list itself fills only when OnFriendPointInfoReceived
        /// runs.
        /// </summary>
        protected override void PropertiesUpdated(FriendMenuDialogProperties newProperties)
        {
            allFriendsServerData = newProperties.FriendServerData;
            ShowLoyaltyPoints();
            ShowFriends();
        }

        private static void OnGoToShopButtonClicked()
        {
            // Opens the shop on its loyalty packages tab and closes the friend menu behind it.
            UIService.OpenDialog(
                new OpenDialogVO(ScreenIdentifierType.ShopDialogIdentifier, new ShopMenuDialogProperties { Tab = FarmManagementTabType.LoyaltyPackages }));
            UIService.CloseDialog(ScreenIdentifierType.FriendMenuDialogIdentifier);
        }

        /// <summary>
        /// The bar is only updated while time remains; exactly one of the button and the timer
        /// container is active, and at zero or below it is the button.
        /// </summary>
        private void ShowCooldownState()
        {
            float cooldownTimeRemaining = FacebookService.GetRemainingPointSendCooldownTime();

            if (cooldownTimeRemaining > 0)
            {
                cooldownTimerProgressbar.SetProgress(cooldownTimeRemaining, maxCooldown);
            }

            sendAndCollectButton.gameObject.SetActive(cooldownTimeRemaining <= 0);
            cooldownTimerContainer.gameObject.SetActive(cooldownTimeRemaining > 0);
        }

        private void OnSendAndCollectCooldownChanged(float f)
        {
            ShowCooldownState();

            if(f > 0)
            {
                // Only a positive cooldown starts the per-second redraw that UpdateCall later
                // stops.
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
            }
        }
        
        private void ShowLoyaltyPoints()
        {
            lpTextfield.text = Core.Localization.Localize
                 .Number(PlayerInventoryService.GetValue(ResourcesType.LoyaltyPoints));
        }
        
        private static void ShowFriends()
        {
            // The reply arrives through FriendPointDataReceived and is handled by
            // OnFriendPointInfoReceived.
            FacebookPointInfoServerAction.Send(PlayerService.MyPlayerId);
        }

        /// <summary>
        /// Builds one record per friend, with ListIndex equal to its array position, and sums the
        /// points each friend sent. Null data gives an empty list and a total of zero.
        /// </summary>
        private void OnFriendPointInfoReceived(FriendServerData[] friendData)
        {
            friendPointServerData = friendData;

            var viewData = new List<CoopPointsRecord>();
            long totalPoints = 0;

            if (friendPointServerData != null)
            {
                for (var i = 0; i < friendPointServerData.Length; i++)
                {
                    var data = friendPointServerData[i];
                    viewData.Add(new CoopPointsRecord { Lp = data.SentPoints, Name = data.PlayerName, PlayerId = data.PlayerId, WasUpdated = true, ListIndex = i });
                    totalPoints += (long) data.SentPoints;
                }
            } 

            // Only the displayed number is clamped; the check below uses the raw total. With a cap
            // of 100 and friends sending 60 and 70, the total is 130 and the text reads 100/100.
            pointsToCollectTextfield.text = Localize.Number(Mathf.Clamp(totalPoints, 0, maxCollectibleAmount)) + "/" + Localize.Number(maxCollectibleAmount);

            listController.SetData(viewData, -1);

            // The loading text is hidden once the first reply arrives.
            loadingTextfield.enabled = false;
            ShowCooldownState();

            // Uses >= so that reaching the cap exactly also switches to the limit text and the
            // warning material; a total of 40 with a cap of 100 keeps the normal label.
            if (totalPoints >= maxCollectibleAmount)
            {
                totalPointsLabelTextfield.text = Localize.Text(maxLimitReachedTextID);
                pointsToCollectTextfield.fontSharedMaterial = Configurations.FarmAssetConfiguration.NegativeArialMaterial;
            }
            else
            {
                totalPointsLabelTextfield.text = Localize.Text(totalPointsLabelTextId, Localize.Number(maxCollectibleAmount));
                pointsToCollectTextfield.fontSharedMaterial = defaultMaterial;
            }
        }

        private void OnHelpButtonClicked()
        {
            UIService.OpenDialog(
                new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
                {
                    BodyText = Localize.Text(helpDialogBodyTextID),
                    HeaderText = Localize.Text(helpDialogTitleTextID),
                    IsCloseButtonVisible = true,
                    IsConfirmButtonVisible = false,
                    BodyTextAlignment = TextAlignmentOptions.MidlineLeft
                }));
        }

        /// <summary>
        /// Sends the Facebook id of every friend in allFriendsServerData and drops the confirmation
        /// tooltip at once, without waiting for the server reply. A null or empty list sends
        /// nothing and shows the no-friends tooltip instead.
        /// </summary>
        private void OnSendAndCollectClicked()
        {
            if (allFriendsServerData != null && allFriendsServerData.Length > 0)
            {
                List<string> friendIds = new List<string>(allFriendsServerData.Length);

                foreach (var friend in allFriendsServerData)
                {
                    friendIds.Add(friend.FacebookId);
                }

                SendAndCollectFacebookPointsServerAction.Send(friendIds.ToArray(),
                    PlayerService.MyPlayerId);

                TooltipService.DropTooltip(Localize.Text(sendAndCollectTextID),
                    sendAndCollectButton.transform.position, FarmSpaceType.Screenspace);
            }
            else
            {
                TooltipService.DropTooltip(Localize.Text(noFriendsFloatingText),
                    sendAndCollectButton.transform.position, FarmSpaceType.Screenspace);
            }
        }

        private void OnLoyaltyPointsChanged(long l)
        {
            // The passed value is ignored; the balance is read again from the inventory.
            ShowLoyaltyPoints();
        }
    }
}
