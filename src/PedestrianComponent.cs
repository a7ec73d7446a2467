/*
 * Shows one pedestrian as two Spine skeletons, a front view and a back view, of which only one is
 * visible at a time, and moves it along its waypoints. Init either parks it statically at a random
 * waypoint or builds a DOTween sequence in which each waypoint gets a move and a scale tween
 * placed back to back, with an optional fade-in, ping-pong return and fade-out. Tween callbacks
 * derive the facing from the movement vector, which picks the visible skeleton, its mirroring, the
 * idle or walk animation and the sorting order. Init kills the previous tween, so it can be called
 * again on a pooled or updated instance.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// This component represents a pedestrian inside the world. It displays and animates given pedestrian data.
    /// </summary>
    public class PedestrianComponent : AGameObjectPoolable
    {
        /// <summary>
        /// Front and back skeletons with their renderers; SetActive shows one side and hides the
        /// other through alpha, and the animation names below are always set on both at once.
        /// </summary>
        [SerializeField] private SkeletonAnimation frontSkeleton;
        [SerializeField] private SkeletonAnimation backSkeleton;
        [SerializeField] private MeshRenderer frontRenderer;
        [SerializeField] private MeshRenderer backRenderer;
        [SerializeField] private string frontIdleAnimation;
        [SerializeField] private string frontWalkAnimation;
        [SerializeField] private string backIdleAnimation;
        [SerializeField] private string backWalkAnimation;
        
        public Pedestrian Pedestrian { get; private set; }
        
        /// <summary>
        /// Last facing applied; SetDirection compares against it to skip repeated work and to
        /// decide whether the visible side changes, and CurrentSkeleton and SetCurrentAlpha read
        /// it.
        /// </summary>
        private PedestrianDirectionType currentDirection;
        /// <summary>
        /// Sequence built by the latest animated Init, kept so a later Init can kill it before
        /// building a new one.
        /// </summary>
        private Tween tween;
        private readonly Quaternion resetRotation = Quaternion.identity;

        /// <summary>
        /// Sets up the animation and fields to start the tween of the given pedestrian.
        /// </summary>
        /// <param name="pedestrian"></param>
        public void Init(Pedestrian pedestrian, bool withAnimation)
        {
            Pedestrian = pedestrian;

            // Only a playing tween is killed; without this a re-init would leave the old sequence
            // moving the same transform alongside the new one.
            if (tween != null && tween.IsPlaying())
            {
                tween.Kill();
            }
            
            PedestrianWaypoint[] waypoints = pedestrian.Waypoints;
            int waypointCount = waypoints.Length;

            // Assign initial start position and scale.
            PedestrianWaypoint waypoint = waypoints[0];
            Vector3 scale = transform.localScale;

            // A random initial facing, which also makes that side's skeleton visible through
            // SetActive.
            SetDirection(PedestrianService.GetRandomDirection());
            
            Transform t = transform;

            // With animations off the pedestrian is parked at a random waypoint with its animation
            // state cleared and no tween is built, so no movement completion is reported to the
            // service.
            if (!withAnimation)
            {
                waypoint = waypoints[Random.Range(0, waypoints.Length)];
                scale.x = scale.y = waypoint.Scale;
                t.localPosition = waypoint.Position;
                t.localScale = scale;
                SetAnimation(PedestrianAnimationType.None);
                SetSortingOrder(waypoint.SortingOrder);
                return;
            }

            // Animated start: placed at the first waypoint with its scale and sorting order before
            // any tween runs.
            SetAnimation(PedestrianAnimationType.Idle);
            scale.x = scale.y = waypoint.Scale;
            t.localPosition = waypoint.Position;
            t.localScale = scale;
            SetSortingOrder(waypoint.SortingOrder);

            // Create a sequence that has all waypoints as it's movements and a delay before starting.
            Sequence sequence = DOTween.Sequence();

            // Running end time of the sequence in seconds; Movement advances it, and the fade-out
            // below is placed relative to its final value.
            float spawnDelay = 0;
            // The spawn delay is set as a delay of the whole sequence, not inserted as time, so
            // positions inside the sequence still start at zero.
            if (pedestrian.SpawnDelay > 0)
            {
                sequence.SetDelay(pedestrian.SpawnDelay);
            }

            if (pedestrian.FadeDuration > 0)
            {
                // Both skeletons are set to alpha zero, which also disables their skeletons and
                // renderers, then the facing side is faded up to full alpha over FadeDuration from
                // the sequence start; SetCurrentAlpha writes to whichever side faces at each
                // update.
                SetActive(0, 0);
                sequence.Insert(spawnDelay, DOTween.ToAlpha(() => CurrentSkeleton.GetColor(), c => SetCurrentAlpha(c.a), 1, pedestrian.FadeDuration));
            }

            // Create a tween for every waypoint.
            for (int i = 0; i < waypointCount; i++)
            {
                Movement(waypoints[i], sequence, ref spawnDelay);
            }

            // For ping pong we should reverse the waypoint list and also create a tween for every waypoint.
            if (pedestrian.Mode == PedestrianWrapMode.PingPong)
            {
                // The reverse pass begins with the last waypoint again, so a path A, B, C becomes
                // A, B, C, C, B, A and the final slot ends back at A.
                for (int i = waypointCount - 1; i >= 0; i--)
                {
                    Movement(waypoints[i], sequence, ref spawnDelay);
                }
            }

            // The fade-out ends exactly at the sequence end: with a total of 10 seconds and a fade
            // of 2 it is inserted at 8. Clamp pedestrians stay visible at their last waypoint.
            if (pedestrian.FadeDuration > 0 && pedestrian.Mode != PedestrianWrapMode.Clamp)
            {
                sequence.Insert(spawnDelay - pedestrian.FadeDuration, DOTween.ToAlpha(() => CurrentSkeleton.GetColor(), c => CurrentSkeleton.SetColor(c), 0, pedestrian.FadeDuration));
            }

            // Add an initial delay.
            sequence.SetDelay(pedestrian.SpawnDelay);

            // Notify the PedestrianService that the movement is completed.
            sequence.OnComplete(() => PedestrianService.PedestrianCompleteMovement(pedestrian));

            tween = sequence;
        }

        #region Movement

        /// <summary>
        /// Adds one waypoint slot at animationTime: after Delay the position tweens linearly to the
        /// waypoint over Duration, while the scale tween is inserted at the same start time with no
        /// delay. With Duration 3, Delay 1 and animationTime 5 the move runs from 6 to 9 and
        /// animationTime becomes 9. A waypoint with zero Duration and Delay adds nothing, not even
        /// its callbacks.
        /// </summary>
        private void Movement(PedestrianWaypoint waypoint, Sequence sequence, ref float animationTime)
        {
            // Apply the given delay even if the move duration is 0.
            // This can be used to wait for a certain period of time without having to create a waypoint.

            float duration = waypoint.Duration + waypoint.Delay;

            if (duration > 0)
            {
                Transform t = transform;
                Tweener movement = t.DOLocalMove(waypoint.Position, waypoint.Duration);
                movement.SetEase(Ease.Linear);
                Vector3 scale = t.localScale;
                scale.x = scale.y = waypoint.Scale;

                // When the move starts the transform still sits at the previous point, so the
                // facing is derived from the vector toward this waypoint.
                movement.OnStart(() => OnMovementStart(waypoint));
                movement.OnComplete(() => OnMovementComplete(waypoint));
                movement.SetDelay(waypoint.Delay);

                sequence.Insert(animationTime, movement);
                sequence.Insert(animationTime, transform.DOScale(scale, waypoint.Duration));
                animationTime += duration;
            }
        }

        /// <summary>
        /// Both renderers get the same order so switching sides keeps the same depth.
        /// </summary>
        private void SetSortingOrder(int sortingOrder)
        {
            frontRenderer.sortingOrder = sortingOrder;
            backRenderer.sortingOrder = sortingOrder;
        }

        /// <summary>
        /// Clears any rotation, then faces and starts walking toward the target waypoint and
        /// applies its sorting order.
        /// </summary>
        private void OnMovementStart(PedestrianWaypoint waypoint)
        {
            transform.localRotation = resetRotation;
            SetDirection(waypoint.Position);
            SetSortingOrder(waypoint.SortingOrder);
        }

        /// <summary>
        /// At completion the transform stands on the waypoint, so the distance is under the
        /// threshold and SetDirection plays idle without changing the facing.
        /// </summary>
        private void OnMovementComplete(PedestrianWaypoint waypoint)
        {
           SetDirection(waypoint.Position);
           SetSortingOrder(waypoint.SortingOrder);
        }

        /// <summary>
        /// Chooses the facing from the vector between the current local position and endPosition:
        /// positive x gives right, positive y gives back, zero gives left or front. A move from
        /// (0,0) to (2,1) gives BackRight and the walk animation; a distance of 0.1 or less keeps
        /// the facing and plays idle.
        /// </summary>
        private void SetDirection(Vector3 endPosition)
        {
            Vector3 localPosition = transform.localPosition;
            Vector3 direction = endPosition - localPosition;
            float magnitude = direction.magnitude;

            if (magnitude > 0.1f)
            {
                if (direction.x > 0)
                {
                    SetDirection(direction.y > 0 ? PedestrianDirectionType.BackRight : PedestrianDirectionType.FrontRight);
                }
                else
                {
                    SetDirection(direction.y > 0 ? PedestrianDirectionType.BackLeft : PedestrianDirectionType.FrontLeft);
                }
                SetAnimation(PedestrianAnimationType.Movement);
            }
            else
            {
                SetAnimation(PedestrianAnimationType.Idle);
            }
        }
        #endregion

        #region Direction

        /// <summary>
        /// Changing only left or right on the same side just mirrors that skeleton; changing
        /// between front and back also makes the new side fully opaque and hides the other.
        /// Repeating the current direction does nothing.
        /// </summary>
        private void SetDirection(PedestrianDirectionType direction)
        {
            if (direction == currentDirection)
            {
                return;
            }

            switch (direction)
            {
                case PedestrianDirectionType.FrontLeft:
                    SetMirror(frontSkeleton, true);
                    if (currentDirection != PedestrianDirectionType.FrontRight)
                    {
                        SetActive(1, 0);
                    }
                    break;
                case PedestrianDirectionType.FrontRight:
                    SetMirror(frontSkeleton, false);
                    if (currentDirection != PedestrianDirectionType.FrontLeft)
                    {
                        SetActive(1, 0);
                    }
                    break;
                case PedestrianDirectionType.BackLeft:
                    SetMirror(backSkeleton, true);
                    if (currentDirection != PedestrianDirectionType.BackRight)
                    {
                        SetActive(0, 1);
                    }
                    break;
                case PedestrianDirectionType.BackRight:
                    SetMirror(backSkeleton, false);
                    if (currentDirection != PedestrianDirectionType.BackLeft)
                    {
                        SetActive(0, 1);
                    }
                    break;
            }

            currentDirection = direction;
        }

        /// <summary>
        /// Writes the alpha to the side currently facing and zero to the other, so a running fade
        /// follows direction changes made during it.
        /// </summary>
        private void SetCurrentAlpha(float alpha)
        {
            bool back = currentDirection == PedestrianDirectionType.BackLeft || currentDirection == PedestrianDirectionType.BackRight;
            SetActive(back ? 0 : alpha, back ? alpha : 0);
        }

        private void SetActive(float front, float back)
        {
            SetColor(frontSkeleton, frontRenderer, front);
            SetColor(backSkeleton, backRenderer, back);
        }

        /// <summary>
        /// Alpha at or below float.Epsilon disables the skeleton component and its renderer, a
        /// larger value enables them again, and the alpha is written in both cases. A missing
        /// skeleton or skeleton data makes this a no-op.
        /// </summary>
        private static void SetColor(SkeletonRenderer skeleton, Renderer meshRenderer, float value)
        {
            if (skeleton == null || skeleton.skeleton == null)
            {
                return;
            }

            if (skeleton.enabled && value <= float.Epsilon)
            {
                skeleton.enabled = false;
                meshRenderer.enabled = false;
            }
            else if (!skeleton.enabled && value > float.Epsilon)
            {
                skeleton.enabled = true;
                meshRenderer.enabled = true;
            }

            skeleton.skeleton.A = value;
        }

        /// <summary>
        /// Skeleton data of the side matching currentDirection, used as the color getter of the
        /// fade tweens; null for any other direction value.
        /// </summary>
        private Skeleton CurrentSkeleton
        {
            get
            {
                switch (currentDirection)
                {
                    case PedestrianDirectionType.FrontLeft:
                    case PedestrianDirectionType.FrontRight:
                    {
                        return frontSkeleton.skeleton;
                    }
                    case PedestrianDirectionType.BackLeft:
                    case PedestrianDirectionType.BackRight:
                    {
                        return backSkeleton.skeleton;
                    }
                    default:
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// A negative ScaleX draws the skeleton mirrored horizontally; a missing skeleton or
        /// skeleton data is ignored.
        /// </summary>
        private static void SetMirror(SkeletonRenderer skeleton, bool flip)
        {
            if (skeleton != null && skeleton.skeleton != null)
            {
                skeleton.skeleton.ScaleX = flip ? -1 : 1;
            }
        } 
        #endregion

        #region Animation

        /// <summary>
        /// Sets the looping idle or walk animation on track 0 of both skeletons, so the hidden side
        /// stays in step; None clears both animation states.
        /// </summary>
        private void SetAnimation(PedestrianAnimationType type)
        {
            switch (type)
            {
                case PedestrianAnimationType.None:
                {
                    frontSkeleton.ClearState();
                    backSkeleton.ClearState();
                    break;
                }
                case PedestrianAnimationType.Idle:
                {
                    frontSkeleton.state.SetAnimation(0, frontIdleAnimation, true);
                    backSkeleton.state.SetAnimation(0, backIdleAnimation, true);
                    break;
                }
                case PedestrianAnimationType.Movement:
                {
                    frontSkeleton.state.SetAnimation(0, frontWalkAnimation, true);
                    backSkeleton.state.SetAnimation(0, backWalkAnimation, true);
                    break;
                }
            }
        } 
        #endregion
    }
}
