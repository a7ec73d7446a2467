using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Holds the tutorial state. Steps and the finished flag live in PlayerPrefs, so they are per
    /// device.
    /// </summary>
    public static class TutorialModel
    {
        private static TutorialType tutorialType = TutorialType.None;

        public static bool AutoPlay { get; set; }

        /// <summary>
        /// The current tutorial type
        /// </summary>
        public static TutorialType TutorialType
        {
            get => tutorialType;
            set
            {
                // An equal value returns early, so listeners hear only real changes.
                if (tutorialType == value)
                {
                    return;
                }

                tutorialType = value;
                TutorialTypeChanged.Dispatch(value);
            }
        }

        /// <summary>
        /// The current tutorial step
        /// We use the player prefs because this must save by the device
        /// </summary>
        public static int TutorialStep
        {
            // Read from PlayerPrefs on every access. The default is 0 when nothing is saved.
            get => PlayerPrefs.GetInt("Tutorial", 0);
            set
            {
                // Saving the same step again sends no StepChanged.
                if (TutorialStep == value)
                {
                    return;
                }

                PlayerPrefs.SetInt("Tutorial", value);
                TutorialStepChanged.Dispatch(value);
            }
        }

        /// <summary>
        /// The current teaching step
        /// We use the player prefs because this must save by the device
        /// </summary>
        public static int TeachingStep => PlayerPrefs.GetInt("Teaching", 0);

        /// <summary>
        /// Only notify once that the tutorial is finished
        /// </summary>
        public static bool IsTutorialFinished
        {
            // Stored as 1/0. Any value other than 1 reads as not finished.
            get => PlayerPrefs.GetInt("TutorialFinished", 0) == 1;
            set
            {
                if (IsTutorialFinished == value)
                {
                    return;
                }

                PlayerPrefs.SetInt("TutorialFinished", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Notify if the tutorial step changes
        /// </summary>
        public static event System.Action<int> TutorialStepChanged;

        /// <summary>
        /// Notify if we switch the tutorial type
        /// </summary>
        public static event System.Action<TutorialType> TutorialTypeChanged;
    }
}
