/*
 * Draws an isometric walking character with two Spine skeletons, one for front-facing and one for
 * back-facing movement. Only one renderer is enabled at a time, and left versus right is done by
 * mirroring the skeleton's X scale. The character starts fully transparent. Show fades it in, and
 * Hide fades it out before deactivating it. When a WorldMapUnitComponent is assigned, it is told
 * whether the front or the back view is active.
 */
using JetBrains.Annotations;
using System.Threading.Tasks;
using DG.Tweening;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
    public class IsoCharacterComponent : IsoTools.IsoObject
    {
        /// <summary>
        /// Collapses the four facing directions into the skeleton that should be drawn. None draws
        /// neither.
        /// </summary>
        private enum Direction
        {
            None = 0,
            Front,
            Back
        }

        private const float Visible = 1f;
        private const float Invisible = 0f;

        [SerializeField]
        [BoxGroup("Components")]
        [NotNull]
        private SkeletonAnimation frontSkeleton;

        [SerializeField]
        [BoxGroup("Components")]
        [NotNull]
        private SkeletonAnimation backSkeleton;

        [SerializeField]
        [BoxGroup("Components")]
        [NotNull]
        private MeshRenderer frontRenderer;

        [SerializeField]
        [BoxGroup("Components")]
        [NotNull]
        private MeshRenderer backRenderer;

        [SerializeField]
        [BoxGroup("Components")]
        [NotNull]
        private SortingGroup sortingGroup;

        [SerializeField]
        private string frontWalkAnimation;

        [SerializeField]
        private string backWalkAnimation;

        [SerializeField] private WorldMapUnitComponent WorldMapUnitComponent;

        private CitizenDirectionType _currentDirection;

        protected override void Awake()
        {
            base.Awake();
            // A zero-length fade makes the character invisible from its first frame, until Show
            // fades it in.
            SetAlphaAsync(Invisible, 0.0f);
            sortingGroup.sortingOrder = 30;
        }

        private void Start()
        {
            // Both skeletons loop their walk animation on track 0 from the start, so switching
            // direction only swaps which renderer is visible.
            frontSkeleton.state.SetAnimation(0, frontWalkAnimation, true);
            backSkeleton.state.SetAnimation(0, backWalkAnimation, true);
        }

        public void Show()
        {
            // The 0.25 second fade-in is not awaited, so the object is activated while the fade
            // runs.
            SetAlphaAsync(Visible, 0.25f);
            gameObject.SetActive(true);
        }

        public async Task Hide(float durationSeconds)
        {
            // The object is deactivated only after the fade has finished, so the fade-out stays
            // visible.
            await SetAlphaAsync(Invisible, durationSeconds);
            gameObject.SetActive(false);
        }

        public void SetDirection(CitizenDirectionType direction)
        {
            // Repeated calls with the same direction do nothing, which avoids resetting the
            // renderers and mirroring every frame.
            if (direction == _currentDirection)
            {
                return;
            }
            
            switch (direction)
            {
                case CitizenDirectionType.None:
                    SetDirection(Direction.None);
                    break;
                case CitizenDirectionType.FrontLeft:
                    SetDirection(Direction.Front);
                    SetMirror(frontSkeleton, true);
                    break;
                case CitizenDirectionType.FrontRight:
                    SetDirection(Direction.Front);
                    SetMirror(frontSkeleton, false);
                    break;
                case CitizenDirectionType.BackLeft:
                    SetDirection(Direction.Back);
                    SetMirror(backSkeleton, true);
                    break;
                case CitizenDirectionType.BackRight:
                    SetDirection(Direction.Back);
                    SetMirror(backSkeleton, false);
                    break;
            }
            _currentDirection = direction;
        }

        private static void SetMirror(SkeletonRenderer skeleton, bool flip)
        {
            if (skeleton != null && skeleton.skeleton != null)
            {
                // A ScaleX of -1 mirrors the skeleton horizontally, so the left-facing cases reuse
                // the right-facing artwork.
                skeleton.skeleton.ScaleX = flip ? -1 : 1;
            }
        }

        private Task SetAlphaAsync(float alpha, float duration)
        {
            // Both skeletons fade with the same target and duration. The task completes only when
            // the front fade completes.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            DOTween.ToAlpha(() => backSkeleton.skeleton.GetColor(), c => backSkeleton.skeleton.SetColor(c), alpha, duration);
            DOTween.ToAlpha(() => frontSkeleton.skeleton.GetColor(), c => frontSkeleton.skeleton.SetColor(c), alpha, duration).OnComplete(()=>{tcs.TrySetResult(true);});
            return tcs.Task;
        }

        private void SetDirection(Direction direction)
        {
            // Both renderers are switched off first, so Direction.None leaves the character hidden
            // and does not notify the WorldMapUnitComponent.
            SetEnabled(frontRenderer, false);
            SetEnabled(backRenderer, false);

            if (direction == Direction.Back)
            {
                SetEnabled(frontRenderer, false);
                SetEnabled(backRenderer, true);
                if (WorldMapUnitComponent != null)
                {
                    WorldMapUnitComponent.SetFrontBackStatus(false);    
                }
            }
            else if (direction == Direction.Front)
            {
                SetEnabled(frontRenderer, true);
                SetEnabled(backRenderer, false);
                if (WorldMapUnitComponent != null)
                {
                    WorldMapUnitComponent.SetFrontBackStatus(true);    
                }
            }
        }

        private static void SetEnabled(Renderer renderer, bool active)
        {
            // The enabled state is written only when it actually changes.
            if (renderer.enabled != active)
            {
                renderer.enabled = active;
            }
        }
    }
}
