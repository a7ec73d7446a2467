/*
 * Runs the battle intro scene as an iso game state. The constructor picks the battle intro music
 * collection, preloading resolves at once and postloading removes the loading screen. Music starts
 * after the base completion step, and unloading stops the music and sets its volume back to 1f.
 * HomeIsoGameState is the only listed transition target.
 */
using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Represents the GameState of the Battle Intro
    /// </summary>
    public class BattleIntroGameState : AIsoGameState
    {
        // --- Constructors ---

        /// <summary>
        /// Constructor for the state machine. 
        /// </summary>
        public BattleIntroGameState(Promise promise) : base(promise)
        {
            AudioService.SetCollection("BattleIntroMusicCollection", "InteractionSoundsConfiguration");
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
        protected override SceneType Scene => SceneType.BattleIntro;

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
            // The stop and the volume reset run only if the base unload resolves; on rejection the
            // exception is only logged.
            return base.UnloadingContent().Then(() =>
            {
                AudioService.StopMusic();
                AudioService.SetMusicVolume(1f);
            }, exception => GGLog.LogError(exception.ToString(), LogMessageType.States));
        }

        protected override void LoadingComplete()
        {
            base.LoadingComplete();
            AudioService.StartMusic();
        }
    }
}
