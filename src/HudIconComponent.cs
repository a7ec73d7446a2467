/*
 * Drives one HUD icon: it plays Spine animations on track 0 from a list of names, forwards click
 * listeners to its button, and writes a localized remaining time from a ProgressTime on each
 * UpdateCall. PlayAnimation clears the track, picks the next name either at random or in
 * round-robin order, and subscribes to the completion event. When an animation completes, the
 * handler unsubscribes and, if loopAnimation is set, starts the next one. A chain of one-shot
 * animations therefore forms the loop, rather than Spine's own looping.
 */
using DG.Tweening;
using PELSALIA.AoK.Generated;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PELSALIA.AoK
{
    public class HudIconComponent : MonoBehaviour, IUpdate
    {
        [SerializeField] TMP_Text timerText;
        [SerializeField] SkeletonGraphic skeletonGraphic;
        [SerializeField] Button button;
        
        [SerializeField, SpineAnimation] string[] animationsNames;
        [SerializeField] bool randomAnimation;
        [SerializeField] bool loopAnimation;

        /// <summary>
        /// Index of the last animation started. It begins at 0, so in sequential mode with three
        /// names the calls play 1, 2, 0, 1, and with one name they always play 0.
        /// </summary>
        int currentAnimationIndex;

        ProgressTime ProgressTime;

        public void SetTimer(ProgressTime progressTime)
        {
            ProgressTime = progressTime;
        }

        public void EnableAnimation(bool value)
        {
            if (value)
            {
                PlayAnimation();
            }
            else
            {
                StopAnimation();
            }
        }
        
        public void PlayAnimation()
        {
            StopAnimation();

            if (randomAnimation)
            {
                // The integer Random.Range excludes its upper bound, so the result is a valid
                // index. animationsNames must hold at least one name for the lookup below.
                currentAnimationIndex = Random.Range(0, animationsNames.Length);
            }
            else
            {
                currentAnimationIndex++;
                if (currentAnimationIndex >= animationsNames.Length)
                {
                    currentAnimationIndex = 0;
                }
            }
            PlayAnimation(animationsNames[currentAnimationIndex], false);
        }
        
        void PlayAnimation(string animationName, bool loop)
        {
            if (skeletonGraphic != null)
            {
                // Removing before adding keeps a single subscription, so repeated plays don't run
                // the completion handler several times.
                skeletonGraphic.AnimationState.Complete -= OnAnimationCompleted;
                skeletonGraphic.AnimationState.Complete += OnAnimationCompleted;

                skeletonGraphic.AnimationState.SetAnimation(0, animationName, loop);
            }
        }

        void StopAnimation()
        {
            if (skeletonGraphic != null)
            {
                skeletonGraphic.AnimationState.ClearTrack(0);
            }
        }

        public void AddListener(UnityAction action)
        {
            if (button != null)
            {
                button.onClick.AddListener(action);
            }
        }
        
        public void RemoveListener(UnityAction action)
        {
            if (button != null)
            {
                button.onClick.RemoveListener(action);
            }
        }
        
        public void UpdateCall()
        {
            // Nothing is written until SetTimer has supplied a ProgressTime and a text field is
            // assigned.
            if (ProgressTime != null && timerText != null)
            {
                timerText.text = Core.Localization.Localize.Duration(ProgressTime.RemainingTime, FarmFormatterDurationType.LongTimeExact);
            }
        }
        
        #region Callbacks

        private void OnAnimationCompleted(TrackEntry entry)
        {
            if (skeletonGraphic != null)
            {
                skeletonGraphic.AnimationState.Complete -= OnAnimationCompleted;
                if (loopAnimation)
                {
                    PlayAnimation();
                }
            }
        }

        #endregion
    }
}
