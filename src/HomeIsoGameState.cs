using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Represents the GameState of the IsoGame running the main farm.
    /// This is the scene that the player sees the most (by orders of magnitude) in the game, and therefore the one with settings specific to it.
    /// </summary>
    public class HomeIsoGameState : AIsoGameState
    {
        // --- Constructors ---

        /// <summary>
        /// Constructor for the state machine. 
        /// </summary>
        /// <param name="firstSetup">
        /// A value indicating whether this is the first or otherwise important opening of this scene.
        /// This will cause extra initializations such as tracking the game join and moving the farm to its default state.
        ///
        /// Important flows are:
        /// * First Start of the application per session
        /// * Loading a save
        /// * Unloading a save
        /// </param>
        /// <param name="hasFading">Indicating whether this state has to fading views. If the last state has fading views too, skip opening fading views.</param>

        public HomeIsoGameState(Promise stateChangePromise, bool firstSetup, bool hasFading) : base(stateChangePromise)
        {
            this.firstSetup = firstSetup;
            this.hasFading = hasFading;
        }

        protected override SceneType Scene => SceneType.MainFarm;
        public override System.Type[] ValidTransitionStates => new[] { typeof(ExplorationMapGameState) };

        // --- Private Properties ---

        private readonly bool firstSetup;
        private readonly bool hasFading;

        // --- Methods ---

        protected override IPromise PreloadingScene()
        {
            if (firstSetup)
            {
                var result = new Promise();
                
                LoadingService.SetCurrentState(InitializationStep.LoadScene);
                result.Resolve();

                // With fading, the base preloading runs; without it, only the loading step is set
                // and an already resolved promise is returned.
                return hasFading ? base.PreloadingScene() : result;
            }

            return base.PreloadingScene();
        }

        protected override IPromise PostloadingScene()
        {
            if (firstSetup)
            {
                var result = new Promise();
                
                // Moves the farm to its default state before the loading step is marked Done.
                FarmStateService.GoToDefaultState();
                
                LoadingService.SetCurrentState(InitializationStep.Done);
                result.Resolve();

                // Like preloading, the base step runs only when hasFading is set.
                return hasFading ? base.PostloadingScene() : result;
            }

            return base.PostloadingScene();
        }

        protected override IPromise LoadingContent()
        {
            return base.LoadingContent().Then(() =>
            {
                if (firstSetup)
                {
                    Tracking.TrackLoadingProcessStart(LoadingProcessSteps.GAME_LOADED);
                }
                
                // Shows a visited player's farm when the visit flag is set, otherwise the player's
                // own main farm.
                FarmService.SetCurrentFarmData(FarmService.GetLoadVisitDataFlag() ? FarmService.OtherPlayerFarmData : FarmService.GetFarmData(Generated.Balancing.FarmsType.MainFarm));
                AudioService.SetCollection("MainMusicCollection", "InteractionSoundsConfiguration");
                
            }, exception =>
            {
                NetworkService.EndConnectProcess(false);
                GGLog.LogError(exception.ToString(), LogMessageType.States);
            });
        }

        protected override IPromise UnloadingContent()
        {
            return base.UnloadingContent().Then(() =>
            {
                AudioService.StopMusic();
            }, exception => GGLog.LogError(exception.ToString(), LogMessageType.States));
        }

        protected override IPromise LoadingScene()
        {
            return base.LoadingScene().Then(() =>
            {
                if (firstSetup)
                {
                    Tracking.TrackLoadingProcessEnds(LoadingProcessSteps.GAME_LOADED);
                    Tracking.EnableTrackingPlayTime();
                    Tracking.TrackLoadingProcess(LoadingProcessSteps.GAME_JOINED);
                    Tracking.TriggerPerformanceMeasurement(PerformanceMeasureTriggers.GAME_JOINED);
                    // The connect process counts as successful only on the first setup, once the
                    // scene has loaded.
                    NetworkService.EndConnectProcess(true);
                }
                
            }, exception =>
            {
                NetworkService.EndConnectProcess(false);
                GGLog.LogError(exception.ToString(), LogMessageType.States);
            });
        }

        protected override void LoadingComplete()
        {
            Tracking.TrackLoadingProcess(LoadingProcessSteps.SCENE_LOADED);
            
            // The building controller is initialised before the base completion logic runs and
            // before the music starts.
            SceneInfoService.Get<BuildingController>().Init();

            base.LoadingComplete();
            AudioService.StartMusic();
        }
    }
}
