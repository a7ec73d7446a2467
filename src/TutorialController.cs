/*
 * Drives the tutorial and teaching state machines by reacting to TutorialService events while
 * enabled. A type change either picks the animator controller or disables the animator.
 * TutorialService sends the saved step right after the type, so the new controller gets its Step
 * integer at once. Spotlight updates are passed on to the SpotlightController.
 */
using UnityEngine;
using UnityEngine.UI;
using Animator = UnityEngine.Animator;

namespace PELSALIA.AoK
{
    public class TutorialController : MonoBehaviour
    {
        [SerializeField, Tooltip("The state machine controller for the teaching")]
        private RuntimeAnimatorController teaching;
        [SerializeField, Tooltip("The state machine controller for the tutorial")]
        private RuntimeAnimatorController tutorial;
        [SerializeField] private SpotlightController spotlightController;

        private Animator animator;
        /// <summary>
        /// Adds an Animator to this GameObject on first access and caches it; an Animator already
        /// on the object is not looked up.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (animator == null)
                {
                    animator = this.gameObject.AddComponent<Animator>();
                }

                return animator;
            }
        }

        void Awake()
        {
            // Match the canvas height on screens wider than 16:9 (e.g. iPhone X)
            var scaler = GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                // Example: a 2436 x 1125 screen has a ratio of about 2.17, above 16:9 (about
                // 1.78), so the scaler matches height (1); a 1920 x 1080 screen is exactly 16:9
                // and matches width (0).
                scaler.matchWidthOrHeight = ((float)Screen.width / Screen.height > 16f / 9f) ? 1 : 0;
            }
        }

        /// <summary>
        /// Events raised while this object is disabled are missed, including a type change.
        /// </summary>
        protected void OnEnable()
        {
            TutorialService.StepChanged += OnStepChanged;
            TutorialService.TutorialTypeChanged += OnTypeChanged;
            TutorialService.SpotlightUpdate += OnSpotlightUpdated;
        }

        protected void OnDisable()
        {
            TutorialService.StepChanged -= OnStepChanged;
            TutorialService.TutorialTypeChanged -= OnTypeChanged;
            TutorialService.SpotlightUpdate -= OnSpotlightUpdated;
        }

        private void OnStepChanged(int tutorialStep)
        {
            // When ATutorialStep enters a state whose ID equals this value, it resets the value to
            // 0 and does not save the step.
            Animator.SetInteger(TutorialConstant.Step, tutorialStep);
        }

        private void OnTypeChanged(TutorialType type)
        {
            switch (type)
            {
                case TutorialType.Tutorial:
                    Animator.runtimeAnimatorController = tutorial;
                    Animator.enabled = true;
                    spotlightController.gameObject.SetActive(true);
                    break;
                // Teaching leaves the spotlight object in whatever state it was in.
                case TutorialType.Teaching:
                    Animator.runtimeAnimatorController = teaching;
                    Animator.enabled = true;
                    break;
                case TutorialType.None:
                    Animator.enabled = false;
                    spotlightController.gameObject.SetActive(false);
                    break;
            }
        }

        private void OnSpotlightUpdated(SpotlightPanelProperties properties)
        {
            spotlightController.PropertiesUpdate(properties);
        }
    }
}
