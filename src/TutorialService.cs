using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The public entry point for tutorial state. It forwards model changes as its own events.
    /// </summary>
    public static class TutorialService
    {
        /// <summary>
        /// Call if a click on a spotlight is observed
        /// </summary>
        public static event System.Action SpotlightClicked;

        /// <summary>
        /// Call if a spot light should be update
        /// </summary>
        public static event System.Action<SpotlightPanelProperties> SpotlightUpdate;

        /// <summary>
        /// Notify if the tutorial step changes
        /// </summary>
        public static event System.Action<int> StepChanged;

        /// <summary>
        /// Notify if the tutorial type changes
        /// </summary>
        public static event System.Action<TutorialType> TutorialTypeChanged;

        static TutorialService()
        {
            // The static constructor wires the model events once, before the service's first use.
            TutorialModel.TutorialStepChanged += step => StepChanged.Dispatch(step);
            TutorialModel.TutorialTypeChanged += OnTypeChanged;
        }

        /// <summary>
        /// Set the current tutorial step
        /// It is saved into the player prefs
        /// </summary>
        /// <param name="tutorialStep"></param>
        public static void SetTutorialStep(int tutorialStep)
        {
            TutorialModel.TutorialStep = tutorialStep;
        }

        /// <summary>
        /// Update the dynamic spot lights
        /// </summary>
        /// <param name="properties"></param>
        public static void UpdateSpotlight(SpotlightPanelProperties properties)
        {
            SpotlightUpdate.Dispatch(properties);
        }

        /// <summary>
        /// Set the tutorial type the current running tutorial will stop
        /// </summary>
        /// <param name="type"></param>
        public static void SetTutorialType(TutorialType type)
        {
            // Reaching LevelAfterFinishedTutorial (2) counts as finished even without a finish
            // step. This holds only once a player is loaded.
            if (PlayerService.MyPlayer != null && PlayerService.MyPlayer.Level >= TutorialService.LevelAfterFinishedTutorial)
            {
                TutorialModel.IsTutorialFinished = true;
            }
            // Only Tutorial is blocked after finishing. Teaching and None are still applied.
            if (type == TutorialType.Tutorial && TutorialModel.IsTutorialFinished)
            {
                return;
            }
            TutorialModel.TutorialType = type;
        }

        private static void OnTypeChanged(TutorialType type)
        {
            // The type goes out first so the controller has the matching animator controller
            // before the step is written to it.
            TutorialTypeChanged.Dispatch(type);

            switch (type)
            {
                case TutorialType.Tutorial:
                    // Tutorial resumes from its saved step. Teaching uses its own saved step. None
                    // sends no step.
                    StepChanged.Dispatch(TutorialModel.TutorialStep);
                    break;
                case TutorialType.Teaching:
                    StepChanged.Dispatch(TutorialModel.TeachingStep);
                    break;
            }
        }

        public static void CurrentGameState(string gameState)
        {
            // Empty names are not reported to the funnel.
            if (!string.IsNullOrEmpty(gameState))
            {
                Tracking.ClientFunnel(gameState);
            }
        }

        public static void PreviousGameState(string gameState)
        {
        }

        /// <summary>
        /// Call the Spotlight Click Event to trigger
        /// </summary>
        public static void SpotLightClick()
        {
            SpotlightClicked.Dispatch();
        }

        public static void MarkTutorialAsFinished()
        {
            TutorialModel.IsTutorialFinished = true;
        }

        public static bool AutoPlay
        {
            get => TutorialModel.AutoPlay;
            set => TutorialModel.AutoPlay = value;
        }
        public static int TutorialStep
        {
            get => TutorialModel.TutorialStep;
        }

        public static bool IsTutorialOrTeachingActive => TutorialModel.TutorialType != TutorialType.None;

        /// <summary>
        /// Level at which SetTutorialType treats the tutorial as finished.
        /// </summary>
        public const int LevelAfterFinishedTutorial = 2;
    }
}
