/*
 * Shows the reward from a dog search and lets the player collect it, send the dog again, double
 * the reward through an ad, or go to the treat shop. PropertiesUpdated sets up each new reward: it
 * works out whether a free treat is available and tracks the cooldown, and it decides whether the
 * ad button is shown. UpdateCall runs every frame while the dialog is shown. It switches to the
 * free state when the cooldown ends and shows the ad button once a video is ready. The reward is
 * paid out on the client through CollectRewards, and RewardCollected guards against paying it
 * twice. The next search goes out through BuyDogPackageServerAction.
 */
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    using Protobuf = PELSALIA.AoK.Generated.Protobuf;

    public class DoghouseRewardDialog : ADialogView<DoghouseRewardDialogProperties>, IUpdate
    {
        private const string PermanentPelletIdentifier = "PermanentPellet";

        [SerializeField]
        private Button collectButton;

        [SerializeField]
        private Button collectAndSendButton;

        [SerializeField]
        private Button doubleRewardButton;

        [SerializeField]
        private Image[] doubleRewardCollectedImage;

        [SerializeField]
        private Button addTreatButton;

        [SerializeField]
        private TMPro.TMP_Text treatCostText;

        [SerializeField]
        private UnityEngine.UI.Image singleRewardImage;

        [SerializeField]
        private TMPro.TMP_Text singleRewardText;

        [SerializeField]
        private ParticleSystem[] particles;

        [SerializeField]
        private Canvas localCanvas;

        [SerializeField]
        private PreviewImageWidget treatImage;

        /// <summary>
        /// The ad button waits for both conditions: the reward can be doubled, and a video is ready
        /// to play.
        /// </summary>
        private bool IsWaitingForAdAndReadyToShow => WaitingForAd && AdvertisementService.IsVideoReadyToShow();

        private bool IsFreeTreatAvailable;

        /// <summary>
        /// Progress object for the free-treat cooldown; it is null while a free treat is available
        /// or for packages other than 34.
        /// </summary>
        private ProgressTime CurrentTreatTimer;

        private packageType CurrentPackage;

        private bool RewardCollected;

        private bool WaitingForAd;

        /// <summary>
        /// Pool entry with id 1, found once in DialogLoad; HandleDoubleReward looks up whether a
        /// reward can be doubled there.
        /// </summary>
        private randomPoolType RandomPoolBalancingData;

        protected override void DialogLoad()
        {
            collectButton.onClick.AddListener(OnCollect);
            collectAndSendButton.onClick.AddListener(OnCollectAndSend);
            addTreatButton.onClick.AddListener(OnAddTreat);
            doubleRewardButton.onClick.AddListener(OnDoubleRewardClicked);

            var data = BalancingDataService.GetBalancingData<randomPoolType>();
            foreach (var item in data)
            {
                if (item.id == 1)
                {
                    RandomPoolBalancingData = item;
                    break;
                }
            }
        }

        protected override void DialogUnload()
        {
            collectButton.onClick.RemoveListener(OnCollect);
            collectAndSendButton.onClick.RemoveListener(OnCollectAndSend);
            addTreatButton.onClick.RemoveListener(OnAddTreat);
            doubleRewardButton.onClick.RemoveListener(OnDoubleRewardClicked);
        }

        protected override void PropertiesUpdated(DoghouseRewardDialogProperties newProperties)
        {
            // An empty reward list leaves nothing to show, so the dialog closes before any field
            // is reset.
            if (newProperties.rewardList.Count == 0)
            {
                CloseDialog();
                return;
            }

            // Each new reward starts uncollected, and any ad waiting from the last reward is
            // dropped.
            RewardCollected = false;
            WaitingForAd = false;

            CurrentPackage = BalancingDataService.GetBalancingData<packageType>(newProperties.PackageId);

            var firstReward = newProperties.rewardList[0];
            SpriteService.ApplySprite(((ResourcesType)firstReward.Key).GetSpriteName(), ref singleRewardImage);
            if (newProperties.isBonusReward)
            {
                // A bonus reward shows the base amount followed by a localized addition of the
                // same size, matching the doubled payout in CollectRewards.
                singleRewardText.text = $"{Localize.Number(firstReward.Value, 0)}{Localize.Text("value_nominal_add", Localize.Number(firstReward.Value, 0))}";
                singleRewardText.fontSharedMaterial = Configurations.FarmAssetConfiguration.PositiveArialMaterial;
            }
            else
            {
                singleRewardText.text = $"{Localize.Number(firstReward.Value, 0)}";
                singleRewardText.fontSharedMaterial = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial;
            }

            // The first cost entry of the package is taken as the treat this package uses.
            treatImage.Setup(FarmAssetConfiguration.GetResourceNameFromId(CurrentPackage.cost[0].resourceId));

            if (CurrentPackage.Id == 34)
            {
                if (PlayerService.IsActionLimitReached(Protobuf.LimitedActionType.Doghouse))
                {
                    IsFreeTreatAvailable = false;
                    PlayerService.GetLimitedActionResetTimes(Protobuf.LimitedActionType.Doghouse, out var remainingTime, out var totalTime);
                    // If the cooldown length is the same, the existing timer object only gets a
                    // new remaining time; a new one is built when there is no timer yet or the
                    // length differs.
                    if (CurrentTreatTimer != null && Mathf.Approximately(CurrentTreatTimer.TotalTime, totalTime))
                    {
                        CurrentTreatTimer.UpdateRemainingTime(remainingTime);
                    }
                    else
                    {
                        CurrentTreatTimer = new ProgressTime(remainingTime, totalTime);
                    }
                }
                else
                {
                    IsFreeTreatAvailable = true;
                    CurrentTreatTimer = null;
                }

                HandleDoubleReward(newProperties, firstReward.Key);
            }
            else
            {
                // Other packages never get the free treat or the double-reward button.
                IsFreeTreatAvailable = false;
                doubleRewardButton.gameObject.Enable(false);
            }

            SetTreatText();

            localCanvas.overrideSorting = true;
        }

        private void CollectRewards()
        {
            if (RewardCollected)
            {
                return;
            }

            // Reads oldProperties, meaning the properties last applied. With isBonusReward set, a
            // reward of 5 pays out 10.
            for (int i = 0; i < oldProperties.rewardList.Count; i++)
            {
                var reward = oldProperties.rewardList[i];
                var value = oldProperties.isBonusReward ? reward.Value * 2 : reward.Value;
                RewardPelletsService.DropPellet(((ResourcesType)reward.Key).GetSpriteName(), value, PermanentPelletIdentifier);
                PlayerInventoryService.IncreaseValue((ResourcesType)reward.Key, value);
            }

            RewardCollected = true;
        }

        private void OnCollect()
        {
            CollectRewards();
            CloseDialog();
        }

        /// <summary>
        /// The button stays disabled until the buy request succeeds or fails, or treats are found
        /// missing, which blocks duplicate sends.
        /// </summary>
        private void OnCollectAndSend()
        {
            collectAndSendButton.interactable = false;
            CollectRewards();
            OnSendDog(1);
        }

        private void OnAddTreat()
        {
            // Collects and closes before the shop opens, so rewards are never left unclaimed.
            OnCollect();
            UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.ShopDialogIdentifier, new ShopMenuDialogProperties { Tab = FarmManagementTabType.TreatShop }, DialogPriority.Foreground));
        }

        private static void OnDoubleRewardClicked()
        {
            // Only a watched video leads to a server call; OnVideoFailed does nothing, so the
            // button stays as it is.
            AdvertisementService.ShowRewardedVideo(OnVideoWatched, OnVideoFailed);
        }

        private static void OnVideoWatched()
        {
            ConsumeDogPackageBonusServerAction.Send();
        }

        private static void OnVideoFailed()
        {

        }

        protected override void DialogShow()
        {
            UIService.DialogOpened += OnDialogOpen;

            localCanvas.enabled = true;
            EnableCelebrationParticles(true);
            // Hooks this dialog into per-frame updates; DialogHide removes the hook, so UpdateCall
            // runs only while the dialog is shown.
            TimeService.AddUpdateCall(this, UpdateIntervall.EveryUpdate);
        }

        private void EnableCelebrationParticles(bool enable)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                if (enable)
                {
                    particles[i].Play();
                }
                else
                {
                    particles[i].Stop();
                }
            }
        }

        protected override void DialogHide()
        {
            UIService.DialogOpened -= OnDialogOpen;

            localCanvas.enabled = false;
            EnableCelebrationParticles(false);
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryUpdate);
        }

        private void OnDialogOpen(ScreenIdentifier id)
        {
            // When a different dialog opens, this canvas stops overriding sorting and the
            // particles stop. The other dialog is then no longer covered by this one.
            if (id != ScreenId)
            {
                localCanvas.overrideSorting = false;
                EnableCelebrationParticles(false);
            }
        }

        private void SetTreatText()
        {
            if (IsFreeTreatAvailable)
            {
                treatCostText.text = Localize.Text("free");
                treatCostText.fontSharedMaterial = Configurations.FarmAssetConfiguration.PositiveArialMaterial;
            }
            else
            {
                // Shows how many treats the player owns against a cost of 1, in the negative
                // material when none are owned.
                var hasTreats = PlayerInventoryService.GetValue((ResourcesType)CurrentPackage.cost[0].resourceId);
                treatCostText.text = Localize.Text("value_proportional_value", hasTreats, 1);
                treatCostText.fontSharedMaterial = hasTreats == 0 ? Configurations.FarmAssetConfiguration.NegativeArialMaterial : Configurations.FarmAssetConfiguration.PositiveArialMaterial;
            }
        }

        public void UpdateCall()
        {
            var wasReady = !IsFreeTreatAvailable;
            // Once the cooldown finishes while the dialog is open, the cost label switches to free
            // without new properties.
            if (wasReady && CurrentTreatTimer != null && CurrentTreatTimer.IsComplete)
            {
                IsFreeTreatAvailable = true;
                SetTreatText();
            }

            // The button is shown once and WaitingForAd is then cleared, so this runs once per
            // reward.
            if (IsWaitingForAdAndReadyToShow)
            {
                WaitingForAd = false;
                doubleRewardButton.gameObject.Enable(true);
                doubleRewardButton.Enable(true);
            }
        }

        private void HandleDoubleReward(DoghouseRewardDialogProperties newProperties, int reward)
        {
            // The collected markers show exactly when this reward is already the doubled bonus.
            for (int i = 0; i < doubleRewardCollectedImage.Length; i++)
            {
                doubleRewardCollectedImage[i].Enable(newProperties.isBonusReward);
            }

            if (newProperties.isBonusReward)
            {
                doubleRewardButton.gameObject.Enable(false);
            }
            else if (PlayerService.IsActionLimitReached(Protobuf.LimitedActionType.DoghouseAd))
            {
                doubleRewardButton.gameObject.Enable(false);
            }
            else
            {
                // Only the first pool entry whose first resource reward matches this reward is
                // checked; its canBeDoubled flag decides whether an ad is awaited.
                for (int i = 0; i < RandomPoolBalancingData.poolContent.Length; i++)
                {
                    var content = RandomPoolBalancingData.poolContent[i];
                    if (content.resourceReward.Length > 0 && content.resourceReward[0].resourceId == (int)reward)
                    {
                        if (!WaitingForAd)
                        {
                            WaitingForAd = content.resourceReward[0].canBeDoubled;
                            // If no video is ready yet, the button stays hidden, and UpdateCall
                            // shows it later.
                            doubleRewardButton.gameObject.Enable(IsWaitingForAdAndReadyToShow);
                        }
                        break;
                    }
                }
            }
        }

        private void OnSendDog(int treats)
        {
            // A free treat skips the resource check completely.
            if (IsFreeTreatAvailable)
            {
                SendDogForSearch();
            }
            else if (ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(new costType
                {
                    resourceId = CurrentPackage.cost[0].resourceId,
                    resourceIdSpecified = true,
                    amount = treats,
                    amountSpecified = true,
                }, PlayerInventoryService.InventoryProvider).WithSuccessCallback(SendDogForSearch)) != null)
            {
                // Missing treats send nothing, so the button is enabled again at once.
                collectAndSendButton.interactable = true;
            }
        }

        private void SendDogForSearch()
        {
            // Uses oldProperties.PackageId, so the send always targets the package of the reward
            // on screen.
            BuyDogPackageServerAction.Send(oldProperties.PackageId, OnSendSuccess, OnSendFail);
        }

        /// <summary>
        /// Both outcomes re-enable the button; RewardCollected stays set after a failure, as the
        /// rewards shown were paid out already.
        /// </summary>
        private void OnSendFail(Protobuf.StatusCode obj)
        {
            collectAndSendButton.interactable = true;
        }

        private void OnSendSuccess()
        {
            collectAndSendButton.interactable = true;
            // Clearing the flag lets the rewards of the next search be collected.
            RewardCollected = false;

            PlayCelebrationSound();
            EnableCelebrationParticles(true);
        }

        private static void PlayCelebrationSound()
        {
            AudioService.PlayInteractionSound(InteractionSoundType.WheelOfFortuneWin);
        }
    }
}
