/*
 * Static coordinator between BalloonModel, the balloon server actions and the scene balloon. The
 * static constructor creates a phase timer, subscribes to model, farm and feature restriction
 * changes, and restores the persisted ad collect state. On each model change it re-checks whether
 * the balloon should be shown, dispatching the spawn or destroy event, then points the timer at
 * the phase end and rebroadcasts PhaseChanged. When the timer ends, it either asks the server for
 * fresh info or advances the model phase locally. Clicks and consumption go out through the pop
 * and consume actions, whose responses return through SetBalloon.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class BalloonService
    {
        /// <summary>
        /// Fires at the end of the current phase. Its end is reset on every model change that still
        /// has time left.
        /// </summary>
        private static readonly DefaultTimer phaseEndTimer;
        public static event System.Action<BalloonPhase, float> PhaseChanged;

        public static event System.Action SpawnBalloonRequested;

        public static event System.Action DestroyBalloonRequested;

        public static BalloonAdCollectType HasAdToCollect { get; private set; }
        /// <summary>
        /// PlayerPrefs is written only when the value changes, under the key the static constructor
        /// reads, so the state survives restarts.
        /// </summary>
        public static void SetAdCollect(BalloonAdCollectType value)
        {
            if (value != HasAdToCollect)
            {
                HasAdToCollect = value;
                PlayerPrefs.SetInt("LastBalloonAdToCollect", (int)value);
            }
        }
        
        static BalloonService()
        {
            // create timer
            phaseEndTimer = new DefaultTimer("Balloon Phase Timer", 0f, OnBallonPhaseTimerEnded);
        
            // register callbacks
            BalloonModel.PhaseChanged += OnModelBalloonChanged;
            FarmService.CurrentFarmSwitched += OnCurrentFarmSwitched;
            FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
            
            // If the key is missing, the value falls back to None.
            SetAdCollect((BalloonAdCollectType)PlayerPrefs.GetInt("LastBalloonAdToCollect", (int)BalloonAdCollectType.None));
        }

        private static void OnCurrentFarmSwitched(FarmData farmData)
        {
            CheckBalloonSpawning();
        }

        private static void OnFeatureRestrictionChanged(RestrictedFeature restrictedFeature, bool restricted)
        {
            // Reacts only when the balloon feature becomes unrestricted. It then unsubscribes, so
            // only the first unlock in a session requests fresh info.
            if (restricted || restrictedFeature != RestrictedFeature.Balloon) return;

            FeatureRestrictionService.FeatureRestrictionChanged -= OnFeatureRestrictionChanged;
            BalloonInfoServerAction.Send();
        }

        private static void CheckBalloonSpawning()
        {
            // One of the two events fires on every check, even if nothing changed; the controller
            // ignores repeats through its shown flag.
            if (BalloonShouldBeSpawned())
            {
                SpawnBalloonRequested.Dispatch();
            }
            else
            {
                DestroyBalloonRequested.Dispatch();
            }
        }
        
        private static void OnModelBalloonChanged(BalloonPhase phase, float remainingTime)
        {   
            // Spawning is checked before the restriction test, so a restricted feature still hides
            // the balloon.
            CheckBalloonSpawning();
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Balloon)) return;
                    
            // When no time is left, the timer is cancelled, and in the purchase buffer fresh
            // balloon info is requested from the server.
            if (remainingTime <= 0)
            {
                phaseEndTimer.Cancel();
        
                if (phase == BalloonPhase.PurchaseBuffer)
                {
                    BalloonInfoServerAction.Send();
                }
            }
            else
            {
                // Converts the remaining seconds into an absolute end time; 30 seconds left at 100
                // seconds since startup gives an end of 130.
                phaseEndTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + remainingTime);
            }

            PhaseChanged.Dispatch(phase, remainingTime);
        }

        /// <summary>
        /// The balloon is shown only outside Cooldown and PurchaseBuffer, while the feature is
        /// unrestricted, and on the player's own main farm. A null current farm means it is hidden.
        /// </summary>
        public static bool BalloonShouldBeSpawned()
        {
            BalloonPhase phase = BalloonModel.Phase;
            
            // Cooldown and PurchaseBuffer are the only phases with no visible balloon here.
            if (phase == BalloonPhase.Cooldown || phase == BalloonPhase.PurchaseBuffer) return false;
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Balloon)) return false;
            
            FarmData farmData = FarmService.CurrentFarm;
            var shouldBalloonBeSpawned = farmData != null &&
                                         farmData.IsMyPlayer &&
                                         farmData.FarmType == FarmsType.MainFarm;
            return shouldBalloonBeSpawned;
        }
        
        /// <summary>
        /// The purchase buffer ends only when the server answers; every other phase advances
        /// locally.
        /// </summary>
        private static void OnBallonPhaseTimerEnded()
        {
            if (BalloonModel.Phase == BalloonPhase.PurchaseBuffer)
            {
                BalloonInfoServerAction.Send();
            }
            else
            {
                BalloonModel.UpdatePhase();
            }
        }
        
        public static void SetBalloon(int id, int level, int remainingTime, int bufferDuration)
        {
            // At level 0 with the feature restricted, the value passed on becomes the lowest int,
            // far below zero.
            if (level == 0 && FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Balloon))
            {
                remainingTime = int.MinValue;
            }
            
            BalloonModel.SetBalloon(id, level, remainingTime, bufferDuration);
        }

        /// <summary>
        /// Blocks repeated pop requests while one is pending. Both pop callbacks clear it, on
        /// success or failure.
        /// </summary>
        private static bool isWaitingForServer = false;
        
        public static void BalloonClicked()
        {
            // In Idle, a tap sends one pop request and the dialog opens only on success. In
            // Purchase, the dialog opens directly. Taps in every other phase are ignored.
            if (BalloonModel.Phase == BalloonPhase.Idle)
            {
                if (!isWaitingForServer)
                {
                    PopBalloonServerAction.Send(OnPopSuccess, OnPopFailed);
                    isWaitingForServer = true;
                }

                return;
            }

            if (BalloonModel.Phase == BalloonPhase.Purchase)
            {
                OpenBalloonDialog();
            }
            else
            {
                // Nothing to do
            }
        }

        private static void OnPopFailed(StatusCode statusCode)
        {
            isWaitingForServer = false;
        }

        private static void OnPopSuccess()
        {
            isWaitingForServer = false;
            OpenBalloonDialog();
        }

        private static void OpenBalloonDialog()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BalloonOfferDialogIdentifier, null, DialogPriority.Foreground));
        }
        
        /// <summary>
        /// Settles the current offer according to its type. Pay checks resources first and sends
        /// the consume request from the success callback. Ad and unknown types send it at once.
        /// DoubleFree sets the double flag when the collected ad is Double.
        /// </summary>
        public static void ConsumeBalloon()
        {
            int id = BalloonModel.Id;
            int level = BalloonModel.Level;
            balloonOfferContentType balloonType =
                BalancingDataService.GetBalancingData<balloonOfferContentType>(id);
            // Returns without sending anything if the balancing data is missing or has no levels.
            if (balloonType == null || balloonType.level.Length == 0) return;

            switch ((BalloonTypes)balloonType.balloonOfferTypeId)
            {
                case BalloonTypes.Pay:
                    balloonOfferContentLevelType balloonLevel =
                        balloonType.level[Mathf.Max(0, Mathf.Min(balloonType.level.Length, level))-1];
                    ResourceRequirementsParameters parameters =
                        new ResourceRequirementsParameters(balloonLevel.cost, PlayerInventoryService.InventoryProvider);
                    ResourceCheckerService.CheckResourceRequirements(parameters.WithSuccessCallback(OnResourceCheckerOk));
                    break;
                case BalloonTypes.Ad:
                    ConsumeBalloonServerAction.Send(id, level);
                    break;
                case BalloonTypes.DoubleFree:
                    ConsumeBalloonServerAction.Send(id, level, HasAdToCollect == BalloonAdCollectType.Double);
                    break;
                default:
                    ConsumeBalloonServerAction.Send(id, level);
                    break;
            }

            // The collected ad state is reset for every offer type, Pay included.
            SetAdCollect(BalloonAdCollectType.None);
        }

        /// <summary>
        /// For Ad offers with no collected ad, requests balloon info with the cooldown flag set;
        /// other offer types do nothing.
        /// </summary>
        public static void NonBalloonInteraction()
        {
            var id = BalloonModel.Id;
            balloonOfferContentType balloonType =
                BalancingDataService.GetBalancingData<balloonOfferContentType>(id);
            if (balloonType == null || balloonType.level.Length == 0) return;

            switch ((BalloonTypes)balloonType.balloonOfferTypeId)
            {
                case BalloonTypes.Ad:
                    if (HasAdToCollect == BalloonAdCollectType.None)
                    {
                        BalloonInfoServerAction.Send(true);
                    }
                    break;
                default:
                    break;
            }
        }
        
        private static void OnResourceCheckerOk()
        {
            ConsumeBalloonServerAction.Send(BalloonModel.Id, BalloonModel.Level);
        }

        #region Helper Functions

        /// <summary>
        /// Turns reward data into display entries, resources first and then pictures, each in input
        /// order. Resource entries get a localized amount, an icon name from the resource id, the
        /// resource description as a tooltip and the positive material. Picture entries have empty
        /// text and the default material.
        /// </summary>
        public static System.Collections.Generic.List<RewardVO> DoubleResourceRewards(resourceRewardType[] resourceData,
            pictureRewardType[] pictureData)
        {
            System.Collections.Generic.List<RewardVO> rewardVOList =
                new System.Collections.Generic.List<RewardVO>(
                    resourceData.Length + pictureData.Length);

            // add resource rewards to reward vo list
            for (int i = 0; i < resourceData.Length; i++)
            {
                resourceRewardType resourceReward = resourceData[i];
                rewardVOList.Add(new RewardVO
                {
                    Description =
                        $"{Localize.Number(resourceReward.amount, 0)}" +
                        $"{Localize.Text("value_nominal_add", Localize.Number(resourceReward.amount, 0))}",
                    PicName =
                        FarmAssetConfiguration.GetResourceNameFromId(resourceReward.resourceId),
                    TooltipText =
                        Localize.Text(
                            BalancingDataService.GetBalancingData<resourceType>(resourceReward.resourceId).descLocakey),
                    Material = Configurations.FarmAssetConfiguration.PositiveArialMaterial
                });
            }

            // add picture rewards to reward vo list
            for (int i = 0; i < pictureData.Length; i++)
            {
                pictureRewardType pictureReward = pictureData[i];
                rewardVOList.Add(new RewardVO
                {
                    Description = string.Empty,
                    PicName = PlayerInventoryService.GetProfilePictureAssetName(pictureReward.pictureId),
                    Material = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial
                });
            }

            return rewardVOList;
        }

        /// <summary>
        /// Both outputs start as null, and an id or level of 0 logs a warning and returns false.
        /// Otherwise the level is clamped and made zero-based, so level 1 gives index 0, and level
        /// 4 with 3 levels gives index 2.
        /// </summary>
        public static bool TryGetBalloonData(out balloonOfferContentType balloonType, out balloonOfferContentLevelType balloonLevelType)
        {
            balloonType = null;
            balloonLevelType = null;
            
            var id = Id;
            if (id == 0)
            {
                GGLog.LogWarning("BalloonDialog - BalloonService.Id is 0!", LogMessageType.GamePlay);
                return false;
            }
                
            var level = Level;
            if (level == 0)
            {
                GGLog.LogWarning("BalloonDialog - BalloonService.Level is 0!", LogMessageType.GamePlay);
                return false;
            }
            
            balloonType = BalancingDataService.GetBalancingData<balloonOfferContentType>(id);
            balloonLevelType = balloonType.level[Mathf.Max(0, Mathf.Min(level, balloonType.level.Length) - 1)];

            return true;
        }
        
        #endregion
        
        // Data model properties
        private static int Id => BalloonModel.Id;
        private static int Level => BalloonModel.Level;
        public static BalloonPhase Phase => BalloonModel.Phase;
        public static float RemainingTime => BalloonModel.RemainingTime;

        // Additional properties to synchronize timer and UI
        public static float VisualRemainingTime => BalloonModel.Phase == BalloonPhase.Purchase ? BalloonModel.RemainingTime : 0f;
    }
}
