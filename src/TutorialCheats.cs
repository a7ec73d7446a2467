/*
 * Registers debug console commands that end the tutorial, skip only the battle intro, or turn on
 * auto play. From the battle intro, ending the tutorial is split in two steps. The command asks to
 * enter the iso game state and leaves FinishGameTutorial as an enter-state listener, which removes
 * itself and does the clean-up once the new state is entered. From any other state the clean-up
 * runs at once.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public static class TutorialCheats
    {
        static TutorialCheats()
        {

        }

        public static void Register()
        {
            // Register must run before any of the private command handlers below can be called
            // from the console.
            CommandHandlers.RegisterCommandHandlers(typeof(TutorialCheats));
        }

        private static void FinishGameTutorial(AppStateService.AAppState previousState, AppStateService.AAppState newState)
        {
            // Removing itself first keeps the clean-up from running again on later state changes.
            AppStateService.RemoveListenerToEnterState(FinishGameTutorial);
            AddXpCheatServerAction.Send(PlayerService.MyPlayerId, 1, 0);
            // Setting the type to None disables the tutorial animator and hides the spotlight
            // through TutorialController, and the finished flag then blocks any later request for
            // TutorialType.Tutorial.
            TutorialService.SetTutorialType(TutorialType.None);
            TutorialService.MarkTutorialAsFinished();
            UIService.ClosePanel(new ScreenIdentifier(PanelType.TutorialArrowPanel, "Default"));
            UIService.ClosePanel(new ScreenIdentifier(PanelType.AdvisorPanel, "Default"));
            // Camera input and long press on buildings are switched back on, and the camera's
            // tutorial flag is cleared.
            CameraService.MainCamera.IsHandlingInput = true;
            CameraService.MainCamera.IsRunningTutorial = false;
            var buildingController = SceneInfoService.Get<BuildingController>();

            if (buildingController != null)
            {
                buildingController.IsLongPressEnable = true;
            }

            FarmStateService.GoToDefaultState();
        }

        /// <summary>
        /// Finish Tutorial Cheat
        /// </summary>
        [CheatCategory(CheatCategory.Tutorial)]
        [CommandHandler(Description = "Disable the tutorial")]
        private static void FinishTutorial()
        {
            var currentState = AppStateService.CurrentState();

            // After the introduction we play the tutorial
            if (currentState is BattleIntroGameState)
            {
                AppStateService.AddListenerToEnterState(FinishGameTutorial);
                FetchDataState.GoToIsoGameState(FarmsType.MainFarm);
            }
            else 
            {
                // Passing the current state as both arguments is enough because the handler does
                // not read them.
                FinishGameTutorial(currentState, currentState);
            }
        }

        /// <summary>
        /// Finishes the battle intro, but not the tutorial. FinishTutorial does both.
        /// </summary>
        [CheatCategory(CheatCategory.Tutorial)]
        [CommandHandler(Description = "Finishes the battle intro, but not the tutorial. FinishTutorial does both")]
        private static void FinishBattleIntroOnly()
        {
            var currentState = AppStateService.CurrentState();

            // After the introduction we play the tutorial
            if (currentState is BattleIntroGameState)
            {
                FetchDataState.GoToIsoGameState(FarmsType.MainFarm);
            }
        }

        /// <summary>
        /// Enables the tutorial auto play.
        /// </summary>
        [CheatCategory(CheatCategory.Tutorial)]
        [CommandHandler(Description = "Enable Auto Play")]
        private static void TutorialAutoPlay()
        {
            TutorialService.AutoPlay = true;
        }
    }
}
