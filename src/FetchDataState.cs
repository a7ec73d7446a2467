// Project includes

using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Represents the GameState of the FetchData State
    /// </summary>
    public class FetchDataState : AppStateService.AAppState
    {
        /// <summary>
        /// GoToNextState reaches one of the first two entries. Listing this state itself lets Enter
        /// run again as a retry.
        /// </summary>
        private static readonly Type[] validTransitionStates =
        {
            typeof(BattleIntroGameState),
            typeof(HomeIsoGameState),
            typeof(ConnectState), // Allow fallback task state
            typeof(FetchDataState), // Retry fetching data
        };

        public override Type[] ValidTransitionStates
        {
            get
            {
                return validTransitionStates;
            }
        }

        // --- Constructors ---

        public FetchDataState()
        {

        }

        public override bool IsAccessibleFromAnyState { get { return true; } }

        /// <summary>
        /// This method gets executed every time this gamestate is entered.
        /// </summary>
        /// <param name="previousState">GameState we come from to this one. It is null when the first state is entered.</param>
        public override Promise Enter(AppStateService.AAppState previousState)
        {
            Promise promise = new Promise();
            
            // Defaults to the main farm when no farm is loaded. Otherwise the current farm type is
            // kept, so re-entering this state fetches the same farm again before its data is
            // cleared.
            PELSALIA.AoK.Generated.Balancing.FarmsType farmToRequest = PELSALIA.AoK.Generated.Balancing.FarmsType.MainFarm;
            if(FarmService.CurrentFarm != null)
            {
                farmToRequest = FarmService.CurrentFarmType;
                if(!FarmService.CurrentFarm.IsMyPlayer)
                {
                    // This branch runs only when IsMyPlayer is false, so false is the value passed
                    // here.
                    PlayerService.RemovePlayerData(FarmService.CurrentFarm.IsMyPlayer);
                }
                FarmService.ClearAllFarmData();
            }

            // Initialize systems before fetching data
            LoadingService.SetCurrentState(InitializationStep.InitializeCoopProjects);
            // These initializations run synchronously before any request in the sequence below is
            // sent.
            CoopProjectsService.Initialize();
            BuffService.Initialize();
            FarmProgressInfoService.Initialize();



            // Each step starts only after the previous one resolves, so player info comes first
            // and subscription data last. A rejection skips the remaining steps and goes to
            // HandleFetchDataError.
            Promise.Sequence(
                RequestPlayerInfo,
                TrackPaymentStartStep,
                FarmPaymentService.Initialize,
                TrackPaymentEndStep,
                RequestInventory,
                () => RequestFarmInfo(farmToRequest),
                RequestProductionInfo,
                RequestQuestInfo,
                RequestSubscriptionData
            ).Then(() =>
            {
                GoToNextState(farmToRequest);
                
            }, HandleFetchDataError);

            // Resolves at once, without waiting for the fetch sequence. The sequence goes on by
            // itself and switches state through GoToNextState or ends in HandleFetchDataError.
            promise.Resolve();
            return promise;
        }

        private static void GoToNextState(PELSALIA.AoK.Generated.Balancing.FarmsType farmToRequest)
        {
            var receivedEvent = AbTestService.IsPlayerInAbTestGroup(ABTestType.BattleIntro, PlayerService.MyPlayerId);
            // Counts as played if the stored flag is 1 or the player has reached level 2. Example:
            // a level 1 player in the test group with no flag set gets the battle intro, while at
            // level 2 the iso state follows.
            var playedEvent = PlayerPrefs.GetInt("BattleIntroFinished", 0) == 1 || PlayerService.MyPlayer.Level >= 2;
            if (receivedEvent && !playedEvent)
            {
                AppStateService.GoToBattleIntroState();
            }
            else
            {
                GoToIsoGameState(farmToRequest);
            }
        }

        /// <summary>
        /// Wraps the callback-based request in a promise so it can serve as a sequence step.
        /// </summary>
        private static IPromise RequestSubscriptionData()
        {
            LoadingService.SetCurrentState(InitializationStep.RequestSubscriptionInfo);
            var promise = new Promise();
            // On failure the callback's argument is appended to the message, and that message is
            // logged by HandleFetchDataError.
            SubscriptionInfoServerAction.Send(PlayerService.MyPlayerId, ()  => { promise.Resolve();}, (obj) => { promise.Reject(new Exception("SubscriptionInfo failed - StatusCode:" + obj));});
            return promise;
        }

        public static void GoToIsoGameState(PELSALIA.AoK.Generated.Balancing.FarmsType farmToRequest)
        {
            // Sets the flag before switching, so a later pass through GoToNextState skips the
            // battle intro even at level 1.
            PlayerPrefs.SetInt("BattleIntroFinished", 1);
            
            TutorialService.SetTutorialType(TutorialType.Tutorial);
            AppStateService.GoToIsoGameState(farmToRequest);
            LimitedActionInfoServerAction.Send();
            
            // The coop info requests are sent only when the player has a coop.
            if (CoopService.PlayerHasCoop())
            {
                CoopInfoServerAction.Send(CoopService.MyCoopId);
                CoopHelpInfoServerAction.Send();
            }
            
            PlayerInviteInfoServerAction.Send();
            
            ActionButtonService.Initialize();
            OutskirtsInfoServerAction.Send();
            FarmEventInfoServerAction.Send(PlayerService.MyPlayerId);
            ChatService.Initialize();
            // Stashed requests are queued again just before CheckQueue runs.
            NetworkModel.ReQueueStashedRequests();
            NetworkService.CheckQueue();
            GooglePlayGamesService.Init(null);

            PendingInventoryInfoServerAction.Send();
            OfferTrackerService.Initialize();
            
            IngameBlogService.Initialize();

            // Contracts and balloon info are requested only when their feature is not restricted.
            // The contracts request passes the farm type as its int value.
            if (!FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Contracts))
            {
                ContractsInfoServerAction.Send(PlayerService.MyPlayerId, (int)farmToRequest);
            }

            if (!FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Balloon))
            {
                BalloonInfoServerAction.Send(false);
            }

            FacebookPointInfoServerAction.Send(PlayerService.MyPlayerId);

            // Whether this request succeeds or fails, the offer characteristics request follows,
            // and its success shows the sale offer.
            ShiftLevelInfoServerCommand.Send(OnShiftLevelInfoSuccess, OnShiftLevelInfoFailed);
        }

        private static IPromise RequestQuestInfo()
        {
            LoadingService.SetCurrentState(InitializationStep.RequestQuestInfo);
            var promise = new Promise();
            QuestInfoServerAction.Send(PlayerService.MyPlayerId, () => 
            {
                promise.Resolve();
            },
            ex =>
            {
                promise.Reject(new Exception("QuestInfo failed - StatusCode:" + ex));
            });
            return promise;
        }

        private static IPromise RequestProductionInfo()
        {
            LoadingService.SetCurrentState(InitializationStep.RequestProductionInfo);
            var promise = new Promise();
            ProductionInfoServerAction.Send(PlayerService.MyPlayerId, () => { promise.Resolve(); }, (obj) => { promise.Reject(new Exception("ProductionInfo failed - StatusCode:" + obj)); });
            return promise;
        }

        private static IPromise RequestFarmInfo(PELSALIA.AoK.Generated.Balancing.FarmsType farmToRequest)
        {
            LoadingService.SetCurrentState(InitializationStep.RequestFarmInfo);
            // For a non-main farm, the main farm is requested as well, without callbacks. The step
            // waits only on the response for the requested farm.
            if(farmToRequest != PELSALIA.AoK.Generated.Balancing.FarmsType.MainFarm)
            {
                FarmInfoServerAction.Send(PlayerService.MyPlayerId, PELSALIA.AoK.Generated.Balancing.FarmsType.MainFarm);
            }
            var promise = new Promise();
            FarmInfoServerAction.Send(PlayerService.MyPlayerId, farmToRequest, () => { promise.Resolve(); }, (ex) => { promise.Reject(new Exception("FarmInfo failed - StatusCode:" + ex)); });
            return promise;
        }

        private static IPromise RequestInventory()
        {
            LoadingService.SetCurrentState(InitializationStep.RequestInventory);
            var promise = new Promise();
            InventoryInfoServerAction.Send(PlayerService.MyPlayerId, () => 
            {
                promise.Resolve(); 
            }, 
            (ex) =>
            {
                promise.Reject(new Exception("PlayerInventory failed - StatusCode:" + ex)); 
            });
            return promise;
        }

        private static IPromise TrackPaymentEndStep()
        {
            return Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.PAYMENT_SERVICE);
        }

        private static IPromise TrackPaymentStartStep()
        {
            LoadingService.SetCurrentState(InitializationStep.Payment);
            return Tracking.TrackLoadingProcessStart(LoadingProcessSteps.PAYMENT_SERVICE);
        }

        private static IPromise RequestPlayerInfo()
        {
            LoadingService.SetCurrentState(InitializationStep.RequestPlayerInfo);
            var promise = new Promise();
            PlayerInfoServerAction.Send(PlayerService.MyPlayerId, () => { promise.Resolve(); } , (ex) => { promise.Reject(new Exception("PlayerInfo failed - StatusCode:" + ex)); });
            return promise;
        }
        
        private static void OnShiftLevelInfoSuccess()
        {
            OfferCharacteristicsServerAction.Send(PlayerService.MyPlayerId, OnOfferCharacteristicsSuccessful);
        }
        
        /// <summary>
        /// The status code is ignored and the same request as on success is sent, so offers still
        /// load after a failure.
        /// </summary>
        private static void OnShiftLevelInfoFailed(PELSALIA.AoK.Generated.Protobuf.StatusCode statusCode)
        {
            OfferCharacteristicsServerAction.Send(PlayerService.MyPlayerId, OnOfferCharacteristicsSuccessful);
        }
        
        private static void OnOfferCharacteristicsSuccessful()
        {
            FarmPaymentService.ShowSaleOffer();
        }
        public override Promise Exit(AppStateService.AAppState nextState)
        {
            Promise promise = new Promise();

            // Runs while leaving this state, after the fetched player data is available.
            FacebookService.InitializeFacebookInfo();
            EmailService.Initialize();

            // Example: a level 1 player whose Xp is below firstSessionOfferXpThreshold gets the
            // checker spawned. Reaching level 2, or reaching that Xp, skips it.
            if (PlayerService.MyPlayer.Level < 2 && PlayerService.MyPlayer.Xp < BalancingDataService.Constants.firstSessionOfferXpThreshold)
            {
                FirstSessionPaymentOfferChecker.Spawn();
            }

            //PackagePurchaseInfo Request
            //This is needed on login for the UI to be able to get the correct status (highlighted player packages)
            var packages = BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.packageType>();
            System.Collections.Generic.List<int> queryPackages = new System.Collections.Generic.List<int>();
            // Only packages with maxPurchasesSpecified are queried. If there are none, the request
            // is still sent with an empty list.
            for (int i = 0; i < packages.Length; i++)
            {
                if (packages[i].maxPurchasesSpecified)
                    queryPackages.Add(packages[i].Id);
            }
            PackagePurchaseInfoServerAction.Send(queryPackages);
           
            promise.Resolve();
            return promise;
        }
        
        /// <summary>
        /// Logs code 6003 and ends the connect process as failed. Unlike the connect error handler,
        /// this one opens no dialog.
        /// </summary>
        private static void HandleFetchDataError(Exception exception)
        {
            GGLog.LogWarning(new StartupLogVO(6003, exception.Message), LogMessageType.StartUp);
            NetworkService.EndConnectProcess(false);
        }
    }
}
