/*
 * Drives one world-map unit drawn by two Spine skeletons, a front-facing one and a back-facing
 * one, of which one is meant to be shown at a time. Movement actions set TargetPosition and call
 * UpdateDirection, which compares it with the position captured in Start to choose a facing,
 * mirror the matching skeleton and switch visibility. The play methods start animations on track 0
 * and keep the track entries so ApplyAnimationSpeed can freeze or resume them when the animations
 * setting changes. Show and hide fade both skeletons' alpha around toggling the GameObject.
 */
using JetBrains.Annotations;
using Spine.Unity;
using System;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class WorldMapUnitComponent : MonoBehaviour
    {
        [Header("References")]
        [SerializeField][NotNull] private SkeletonAnimation FrontSkeleton;
        [SerializeField][NotNull] private SkeletonAnimation BackSkeleton;
        [SerializeField][NotNull] private MeshRenderer FrontRenderer;
        [SerializeField][NotNull] private MeshRenderer BackRenderer;
        [Header("Animations")]
        [SerializeField][SpineAnimation(dataField: nameof(FrontSkeleton))] private string FrontWalkAnimation;
        [SerializeField][SpineAnimation(dataField: nameof(FrontSkeleton))] private string FrontIdleAnimation;
        [SerializeField][SpineAnimation(dataField: nameof(FrontSkeleton))] private string AttackAnimation;
        [SerializeField][SpineAnimation(dataField: nameof(BackSkeleton))] private string BackWalkAnimation;
        [SerializeField][SpineAnimation(dataField: nameof(BackSkeleton))] private string BackIdleAnimation;
        [Header("Animation Parameters")]
        [SerializeField] private float AnimationOffsetMin;
        [SerializeField] private float AnimationOffsetMax;
        [SerializeField] private bool ShowFrontOnStart;
        
        private CitizenDirectionType CurrentDirection;
        public Vector3 TargetPosition { private get; set; }
        private Vector3 StartingPosition;
        /// <summary>
        /// Each read draws a new random value between the min and max fields, so each unit gets its
        /// own start delay and idle loops fall out of step.
        /// </summary>
        public float RandomAnimationOffset => UnityEngine.Random.Range(this.AnimationOffsetMin, this.AnimationOffsetMax);
        private Spine.TrackEntry TrackEntryFront;
        private Spine.TrackEntry TrackEntryBack;
        
        private void Start()
        {
            // Direction is always measured from this spawn position, not the current one, so it is
            // captured once here.
            this.StartingPosition = this.transform.position;

            this.SetFrontBackStatus(this.ShowFrontOnStart);
            this.PlayIdleAnimation(shouldLoop: true, animationStartOffset: this.RandomAnimationOffset);

            // Subscribed after the idle animation has set both track entries, so a setting change
            // can reapply speed; OnDestroy removes the handler.
            SettingsService.SettingChanged += this.OnSettingChanged;
        }

        private void OnDestroy()
        {
            SettingsService.SettingChanged -= this.OnSettingChanged;
        }


        private void SetDirection(CitizenDirectionType direction)
        {
            // Repeating the current direction does nothing, so mirroring and visibility are
            // touched only on a change.
            if (direction == this.CurrentDirection) return;

            switch (direction)
            {
                // None and any unhandled value deactivate the whole GameObject instead of choosing
                // a skeleton.
                case CitizenDirectionType.None:
                    this.gameObject.SetActive(false);
                    break;
                    
                case CitizenDirectionType.FrontLeft:
                    SetMirror(FrontSkeleton, flip: true);
                    // Turning between left and right on the same side needs only the mirror;
                    // visibility is switched when coming from the other side or from any other
                    // state.
                    if (this.CurrentDirection != CitizenDirectionType.FrontRight)
                        this.SetFrontBackStatus(showFront: true);
                    break;
                    
                case CitizenDirectionType.FrontRight:
                    SetMirror(FrontSkeleton, flip: false);
                    if (this.CurrentDirection != CitizenDirectionType.FrontLeft)
                        this.SetFrontBackStatus(showFront: true);
                    break;
                    
                case CitizenDirectionType.BackLeft:
                   SetMirror(BackSkeleton, flip: true);
                   if (this.CurrentDirection != CitizenDirectionType.BackRight)
                       this.SetFrontBackStatus(showFront: false);
                   break;
                    
                case CitizenDirectionType.BackRight:
                    SetMirror(BackSkeleton, flip: false);
                    if (this.CurrentDirection != CitizenDirectionType.BackLeft)
                        this.SetFrontBackStatus(showFront: false);
                    break;
                    
                default:
                    GGLog.LogWarning($"CitizenDirectionType {direction} not handled, hiding citizen", LogMessageType.GamePlay);
                    this.gameObject.SetActive(false);
                    break;
            }

            this.CurrentDirection = direction;
        }

        private static void SetMirror(SkeletonRenderer skeleton, bool flip)
        {
            if (skeleton != null && skeleton.skeleton != null)
            {
                // A negative X scale mirrors the skeleton horizontally; the null checks leave a
                // skeleton without data untouched.
                skeleton.Skeleton.ScaleX = flip ? -1 : 1;
            }
        }
        
        public void SetFrontBackStatus(bool showFront)
        {
            // Front and back are always requested in opposite states.
            SetSkeletonVisibility(FrontSkeleton, FrontRenderer, showFront);
            SetSkeletonVisibility(BackSkeleton, BackRenderer, !showFront);
        }

        private Task SetAlphaAsync(float alpha, float duration)
        {
            // Both alpha tweens share one duration, and the task completes when the front tween
            // finishes.
            var tcs = new TaskCompletionSource<bool>();

            // Animate "from" (current) to "to" (alpha), over duration seconds
            DOTween.ToAlpha(
                    () => BackSkeleton.Skeleton.GetColor(),
                    c => BackSkeleton.Skeleton.SetColor(c),
                    alpha,
                    duration
                );

            DOTween.ToAlpha(
                () => FrontSkeleton.Skeleton.GetColor(),
                c => FrontSkeleton.Skeleton.SetColor(c),
                alpha,
                duration
            ).OnComplete(() => tcs.TrySetResult(true));

            return tcs.Task;
        }

        public async Task HideUnitAsync(float durationSeconds)
        {
            // The object is deactivated only after the fade completes.
            await SetAlphaAsync(0, durationSeconds);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Fire-and-forget wrapper for callers that cannot await the task.
        /// </summary>
        public async void HideUnit(float durationSeconds) => await HideUnitAsync(durationSeconds);

        public async Task ShowUnitAsync(float durationSeconds)
        {
            // Activated first so the fade-in can be seen while it runs.
            gameObject.SetActive(true);
            await SetAlphaAsync(1, durationSeconds);
        }
        
        public async void ShowUnit(float durationSeconds) => await ShowUnitAsync(durationSeconds);

        private static void SetSkeletonVisibility(Behaviour skeleton, Renderer meshRenderer, bool shouldBeVisible)
        {
            // The renderer follows the skeleton's enabled flag, and both change only when that
            // flag differs from the wanted state.
            if (skeleton.enabled && !shouldBeVisible)
            {
                skeleton.enabled = false;
                meshRenderer.enabled = false;
            }
            else if (!skeleton.enabled && shouldBeVisible)
            {
                skeleton.enabled = true;
                meshRenderer.enabled = true;
            }
        }

        public void PlayIdleAnimation(bool shouldLoop, float animationStartOffset = 0)
        {
            this.TrackEntryFront = this.FrontSkeleton.state.SetAnimation(0, this.FrontIdleAnimation, shouldLoop);
            this.TrackEntryBack = this.BackSkeleton.state.SetAnimation(0, this.BackIdleAnimation, shouldLoop);
            // Both tracks share one start delay so front and back stay in step when visibility
            // switches.
            this.TrackEntryFront.Delay = animationStartOffset;
            this.TrackEntryBack.Delay = animationStartOffset;
            this.ApplyAnimationSpeed();
        }

        public void PlayWalkAnimation()
        {
            // Walk cycles start after a random delay of up to 0.3 seconds so a moving group does
            // not step in unison.
            var animationStartOffset = UnityEngine.Random.Range(0f, 0.3f);
            this.TrackEntryFront = this.FrontSkeleton.state.SetAnimation(0, this.FrontWalkAnimation, loop: true);
            this.TrackEntryBack = this.BackSkeleton.state.SetAnimation(0, this.BackWalkAnimation, loop: true);
            this.TrackEntryFront.Delay = animationStartOffset;
            this.TrackEntryBack.Delay = animationStartOffset;
            this.ApplyAnimationSpeed();
        }

        public void PlayAttackAnimation()
        {
            // Only the front skeleton attacks; ApplyAnimationSpeed still rescales the back
            // skeleton's last track entry.
            this.TrackEntryFront = this.FrontSkeleton.state.SetAnimation(0, this.AttackAnimation, loop: false);
            this.ApplyAnimationSpeed();
        }

        public void ApplyAnimationSpeed()
        {
            // A disabled animations setting gives a time scale of 0, which freezes animations in
            // place. This needs track entries already set by a play method.
            float timeScale = SettingsService.GetSetting(GameSettings.SettingsAnimations) ? 1 : 0;
            this.TrackEntryFront.TimeScale = timeScale;
            this.TrackEntryBack.TimeScale = timeScale;
        }

        public void UpdateDirection()
        {
            // Only the signs of the offset matter. From a start of (0,0), a target of (-3,-2)
            // chooses FrontRight and (2,5) chooses BackRight. An offset with a zero component, or
            // one going down-right, falls through to FrontLeft.
            float dirX = this.TargetPosition.x - this.StartingPosition.x;
            float dirY = this.TargetPosition.y - this.StartingPosition.y; 
            if(dirX < 0 && dirY < 0) // move to bottom left
            {
                this.SetDirection(CitizenDirectionType.FrontRight);
            }
            else if(dirX < 0 && dirY > 0)
            {
                this.SetDirection(CitizenDirectionType.BackLeft);
            }
            else if(dirX > 0 && dirY > 0)
            {
                this.SetDirection(CitizenDirectionType.BackRight);
            }
            else
            {
                this.SetDirection(CitizenDirectionType.FrontLeft);
            }
        }

        private void OnSettingChanged(GameSettings setting, bool value)
        {
            // Only the animations setting is handled; other setting changes are ignored.
            if(setting == GameSettings.SettingsAnimations)
            {
                this.ApplyAnimationSpeed();
            }
        }
    }
}
