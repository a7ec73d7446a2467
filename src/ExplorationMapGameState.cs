/*
 * Runs the exploration map scene as an iso game state. The constructor picks the exploration map
 * music collection, preloading resolves at once and postloading removes the loading screen. Music
 * starts after the base completion step, and unloading stops the music without touching its
 * volume. HomeIsoGameState is the only listed transition target.
 */
using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Represents the GameState of an exploration in the exploration map 
    /// </summary>
    public class ExplorationMapGameState : AIsoGameState
    {
        // --- Constructors ---

        /// <summary>
        /// Constructor for the state machine. 
        /// </summary>
        public ExplorationMapGameState(Promise promise) : base(promise)
        {
	        AudioService.SetCollection("ExplorationMapMusicCollection", "InteractionSoundsConfiguration");
        }

        // --- Properties ---

        public override Type[] ValidTransitionStates
        {
            get
            {
                return new[] { typeof(HomeIsoGameState) }; // Allow going to Town Hall Scene
            }
        }

        /// <summary>
        /// Has no setter or initializer, so it always reads false.
        /// </summary>
        public override bool IsAccessibleFromAnyState { get; }
        protected override SceneType Scene => SceneType.ExplorationMap;

        // --- Methods ---

        protected override IPromise PreloadingScene()
        {
	        return Promise.Resolved();
        }

        protected override IPromise PostloadingScene()
        {
	        LoadingService.DestroyLoadingScreen();
	        return Promise.Resolved();
        }

        protected override IPromise UnloadingContent()
        {
            // StopMusic runs only when the base unload resolves; a rejection is logged instead.
            return base.UnloadingContent().Then(() =>
            {
                AudioService.StopMusic();
            }, exception => GGLog.LogError(exception.ToString(), LogMessageType.States));
        }

        protected override void LoadingComplete()
        {
            base.LoadingComplete();
            AudioService.StartMusic();
        }
    }
}
