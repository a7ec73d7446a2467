/*
 * Drives the contracts cart back and forth between its scene position and an end transform: a
 * Forward leg ends in IdleBackward at the far end, and a Backward leg ends in IdleForward at home.
 * SetState is the single entry point. It shows the right cart skeleton and the dust, and when the
 * animations setting is on it records the state, tweens the transform, sets the Spine tracks and
 * plays audio. Each finished tween calls SetState again with the next idle state. Update scales
 * the run animation from a curve over the time elapsed in the leg. After the app resumes, the real
 * time that has passed decides which leg the cart is on and how far along it is.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Threading.Tasks;
using Spine;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ContractsCartController : MonoBehaviour
    {
        /// <summary>
        /// Settings for one travel direction; the forward and backward carts are separate
        /// skeletons, each with its own timing.
        /// </summary>
        [Serializable]
        private class CartAnimationProperties
        {
            public SkeletonAnimation Animation;
            public Ease MoveEase = Ease.InOutQuad;
            [SpineAnimation(dataField = "Animation")] public string IdleAnimationName;
            [SpineAnimation(dataField = "Animation")] public string RunAnimationName;
            /// <summary>
            /// Duration and Delay are in seconds; TotalDuration (delay plus move) is the span used
            /// by the speed curve and by the resume calculation.
            /// </summary>
            public float Duration = 8f;
            public float Delay = 1f;
            public float TotalDuration => Delay + Duration;
            public AnimationCurve AnimationSpeed;
            /// <summary>
            /// Divides all times when the market truck buff is active; with 2, an 8 second move
            /// takes 4 seconds.
            /// </summary>
            public float MoveSpeedBuffRatio = 2f;
        }
    
        [Serializable]
        private class DustAnimationProperties
        {
            public SkeletonAnimation Animation;
            [SpineAnimation(dataField = "Animation")] public string ForwardAnimationName;
            [SpineAnimation(dataField = "Animation")] public string BackwardAnimationName;
        }

        private const int TrackIndex = 0;
        /// <summary>
        /// When the animations setting is off, SetState only fixes which objects are visible and
        /// clears every track.
        /// </summary>
        private static bool ShouldPlayAnimations => SettingsService.GetSetting(GameSettings.SettingsAnimations);

        [SerializeField] private CartAnimationProperties CartForward;
        [SerializeField] private CartAnimationProperties CartBackward;
        [SerializeField] private DustAnimationProperties Dust;
        [SerializeField] private Transform _EndPosition;
        [SerializeField] private float AudioLoopBackwardDelay = 3f;
        [SerializeField] private float AudioLoopForwardDelay;
        [SerializeField] private float AudioLoopStopDelay = 5f;

        private Vector3 StartPosition { get; set; }
        private Vector3 EndPosition => _EndPosition.position;
        private TrackEntry TrackEntry;
        private ContractsCartState CurrentState;
        private float LastStateChangeTime;

        /// <summary>
        /// Example: value 8, ratio 2, buff active gives (1/2)*8 = 4; without the buff the value is
        /// returned unchanged.
        /// </summary>
        private static float ApplySpeedBuff(float value, float ratio) => HasSpeedBuff() ? (1f / ratio) * value : value;
        /// <summary>
        /// Asks the buff provider to adjust int.MaxValue as a base duration; any change from that
        /// value means a truck duration buff applies.
        /// </summary>
        private static bool HasSpeedBuff() => BuffProvider.GetMarketTruckDuration(int.MaxValue, Generated.Balancing.FarmsType.MainFarm) != int.MaxValue;
        
        private void Start()
        {
            // The position in the scene at start becomes home; every leg later moves between it
            // and the end transform.
            StartPosition = transform.position;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// resumeProgression is the number of seconds already spent in the leg, delay included;
        /// zero means the leg starts fresh.
        /// </summary>
        public void SetState(ContractsCartState state, float resumeProgression = 0f)
        {
            var isForward = state == ContractsCartState.Forward || state == ContractsCartState.IdleForward;
            var isMoving = state == ContractsCartState.Forward || state == ContractsCartState.Backward;
            // Idle states reuse the properties of the direction they face, so IdleForward plays
            // the forward cart's idle animation.
            var cartMove = isForward ? CartForward : CartBackward;
        
            // Visibility is set before the settings check, so the correct cart faces the right way
            // even with animations turned off.
            SetAnimationActive(isForward, isMoving);
        
            if (!ShouldPlayAnimations)
            {
                ClearAllAnimations();
                return;
            }

            SetCurrentState(state, resumeProgression);

            if (isMoving)
            {
                MoveCart(isForward, cartMove, resumeProgression);
            }
            
            SetAnimations(isForward, isMoving, cartMove);
            PlaySounds(isForward, isMoving, cartMove, resumeProgression);
        }

        /// <summary>
        /// Only the cart parked at the far end is switched; SetState with an idle state changes the
        /// animation but does not move the transform.
        /// </summary>
        public void FlipCartIfIdle()
        {
            if (CurrentState == ContractsCartState.IdleBackward)
            {
                SetState(ContractsCartState.IdleForward);
            }
        }

        private void SetAnimationActive(bool isForward, bool isMoving)
        {
            CartForward.Animation.gameObject.SetActive(isForward);
            CartBackward.Animation.gameObject.SetActive(!isForward);
            Dust.Animation.gameObject.SetActive(isMoving);
        }

        private void ClearAllAnimations()
        {
            Dust.Animation.state.ClearTracks();
            CartForward.Animation.state.ClearTracks();
            CartBackward.Animation.state?.ClearTracks();
        }

        private void SetCurrentState(ContractsCartState state, float resumeProgression)
        {
            CurrentState = state;
            // Only a fresh state restarts the clock; a resume keeps the earlier timestamp, so the
            // speed curve and later resumes measure from the real start.
            if (Math.Abs(resumeProgression) < Mathf.Epsilon)
            {
                LastStateChangeTime = TimeUtil.RealTimeSinceStartup;
            }
        }

        private void MoveCart(bool isForward, CartAnimationProperties cartMove, float resumeProgression)
        {
            var startPos = StartPosition;
            var endPos = EndPosition;
            var startingPos = isForward ? startPos : endPos;
            var targetPos = isForward ? endPos : startPos;

            var onCompleteNextState = isForward ? ContractsCartState.IdleBackward : ContractsCartState.IdleForward;
            var duration = ApplySpeedBuff(cartMove.Duration, cartMove.MoveSpeedBuffRatio);
            var delay = ApplySpeedBuff(cartMove.Delay, cartMove.MoveSpeedBuffRatio);

            var t = transform;
            // Killing tweens already on the transform keeps two legs from driving it at once; the
            // cart then snaps to the start of this leg.
            t.DOKill();
            t.position = startingPos;
        
            var tween = transform.DOMove(targetPos, duration)
                .SetEase(cartMove.MoveEase)
                .SetDelay(delay)
                .OnComplete(() => SetState(onCompleteNextState));

            if (resumeProgression > 0f)
            {
                // Goto positions exclude the delay, so it is taken off; for example, 5 seconds
                // into a leg with a 1 second delay jumps 4 seconds into the move and keeps
                // playing.
                tween.Goto(resumeProgression - delay, true);
            }
        }
        
        private void SetAnimations(bool isForward, bool isMoving, CartAnimationProperties cartMove) {

            if (isForward)
            {
                // The track of the hidden cart is cleared so that only the visible skeleton
                // animates.
                CartBackward.Animation.state?.ClearTracks();
            }
            else
            {
                CartForward.Animation.state.ClearTracks();
            }

            var animName = isMoving ? cartMove.RunAnimationName : cartMove.IdleAnimationName;
            // The entry is kept so Update can change the playback speed of the cart animation; the
            // dust track is not scaled.
            TrackEntry = cartMove.Animation.AnimationState.SetAnimation(TrackIndex, animName, true);
        
            // Dust is cleared on every call and started again only for a moving state, in the dust
            // animation for that direction.
            Dust.Animation.state.ClearTracks();

            if (!isMoving)
            {
                return;
            }

            var dustAnimName = isForward ? Dust.ForwardAnimationName : Dust.BackwardAnimationName;
            Dust.Animation.AnimationState.SetAnimation(TrackIndex, dustAnimName, true);
        }

        /// <summary>
        /// The method is async void, so SetState returns at the await; the loop stop for a forward
        /// leg runs later on its own.
        /// </summary>
        private async void PlaySounds(bool isForward, bool isMoving, CartAnimationProperties cartMove, float resumeProgression)
        {
            if (isMoving)
            {
                var delay = 0f;
                // A resumed leg skips the start sound and starts the loop with no delay; only a
                // fresh leg waits the configured, buff-scaled delay.
                if (Mathf.Approximately(resumeProgression, 0f))
                {
                    if (isForward)
                    {
                        AudioService.PlayInteractionSound(InteractionSoundType.ContractsCartStart);
                        delay = ApplySpeedBuff(AudioLoopForwardDelay, cartMove.MoveSpeedBuffRatio);
                    }
                    else
                    {
                        delay = ApplySpeedBuff(AudioLoopBackwardDelay, cartMove.MoveSpeedBuffRatio);
                    }
                }
                AudioService.PlayLoopSfx(InteractionSoundType.ContractsCartLoop, delay, true);

                // Only the outbound trip stops the loop on a timer; otherwise the loop is stopped
                // when the cart goes idle.
                if (isForward)
                {
                    var timeout = ApplySpeedBuff(AudioLoopStopDelay, cartMove.MoveSpeedBuffRatio);
                    // Task.Delay takes milliseconds; a 5 second stop delay with the buff at ratio
                    // 2 becomes 2.5 seconds, which is 2500 ms.
                    await Task.Delay((int)(timeout * 1000));
                    AudioService.StopLoopSfx(false);
                }
            }
            else
            {
                // Going idle at either end stops the loop; reaching the far end (idle backward)
                // plays the return sound.
                AudioService.StopLoopSfx();
                if (!isForward)
                {
                    AudioService.PlayInteractionSound(InteractionSoundType.ContractsCartReturn);
                }
            }
        }

        private void Update()
        {
            UpdateAnimationSpeed();
        }
    
        private void UpdateAnimationSpeed()
        {
            // Idle states leave the time scale as it is.
            var isMoving = CurrentState == ContractsCartState.Forward || CurrentState == ContractsCartState.Backward;
            if (!isMoving)
            {
                return;
            }
            
            var cartMove = CurrentState == ContractsCartState.Forward ? CartForward : CartBackward;
            var duration = ApplySpeedBuff(cartMove.TotalDuration, cartMove.MoveSpeedBuffRatio);
            var timeSinceLastState = TimeUtil.RealTimeSinceStartup - LastStateChangeTime;
            // The curve is sampled at normalized leg time; with a delay of 1 and a duration of 8
            // and no buff, 4.5 seconds after the state change samples the curve at 0.5.
            var newSpeed = cartMove.AnimationSpeed.Evaluate(timeSinceLastState / duration);
            SetSpeed(newSpeed);
        }

        private void SetSpeed(float newSpeed)
        {
            TrackEntry.TimeScale = newSpeed;
        }

        /// <summary>
        /// Unity calls this with false when the app returns to the foreground, which is when the
        /// cart catches up.
        /// </summary>
        private void OnApplicationPause(bool isPausing)
        {
            // Don't do anything if game is pausing
            if (isPausing)
            {
                return;
            }
            ResumeAnimations();
        }

        private void ResumeAnimations()
        {
            // Idle states have nothing to resume.
            if (CurrentState == ContractsCartState.IdleForward || CurrentState == ContractsCartState.IdleBackward)
            {
                return;
            }
        
            var forwardDuration = ApplySpeedBuff(CartForward.TotalDuration, CartForward.MoveSpeedBuffRatio);
            var backwardDuration = ApplySpeedBuff(CartBackward.TotalDuration, CartBackward.MoveSpeedBuffRatio);
            // start is always when the forward leg began; during Backward the stored time marks
            // the backward start, so one forward span is subtracted.
            var start = LastStateChangeTime - (CurrentState == ContractsCartState.Backward ? forwardDuration : 0f);
            var now = TimeUtil.RealTimeSinceStartup;

            ContractsCartState newState;
            float newProgress;
            // Past the full round trip the cart ends idle at home, as a finished backward leg
            // leaves it; otherwise the remaining leg resumes with its elapsed time as progression.
            if (now > start + forwardDuration + backwardDuration)
            {
                newState = ContractsCartState.IdleForward;
                newProgress = 0f;
            }
            else if (now > start + forwardDuration)
            {
                newState = ContractsCartState.Backward;
                newProgress = now - (start + forwardDuration);
            }
            else
            {
                newState = ContractsCartState.Forward;
                newProgress = now - start;
            }
        
            // The idle case passes 0, which restarts the state clock; the moving cases pass their
            // elapsed seconds, which MoveCart feeds to Goto.
            SetState(newState, newProgress);
        }

        /// <summary>
        /// Editor-only helper that draws a translucent red line from the cart to its end point.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(1, 0, 0, 0.25f);
            Gizmos.DrawLine(transform.position, _EndPosition.position);
        }
    }
}
