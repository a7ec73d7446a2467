/*
 * Displays the balloon in the scene and moves it along a jittered path. OnEnable registers with
 * SceneInfoService, subscribes to BalloonService's spawn and destroy events and applies the
 * current state once through BalloonShouldBeSpawned; OnDisable undoes this and hides the balloon.
 * ShowBalloon fades the balloon in, builds a path in a random direction and starts part way along
 * it. Each completed path starts a new one in the opposite direction, beginning at the balloon's
 * current position. Pointer events go through IsoInputHandler, whose tap action plays a sound and
 * reports the click to BalloonService.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
    public class BalloonController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        #region Texture variables

        [SerializeField] private Transform ballonTransform;
        [SerializeField] private SpriteRenderer balloonSpriteRenderer;
        [SerializeField] private SpriteRenderer shadowSpriteRenderer;
        [SerializeField] private Collider2D collider;
        [SerializeField] private SortingGroup sortingGroup;

        #endregion

        #region Tween variables

        /// <summary>
        /// Base path in waypoint order. Each new path copies it and jitters every point, so this
        /// array itself is never changed.
        /// </summary>
        [SerializeField] private Vector3[] waypoints;
        /// <summary>
        /// Waypoints at or after this index have the random x offset added, and earlier ones have
        /// it subtracted.
        /// </summary>
        [SerializeField] private int firstWaypointIndexOnRightSide;
        /// <summary>
        /// Half-widths of the random offset: each waypoint's x and y offsets are drawn from minus
        /// to plus these values.
        /// </summary>
        [SerializeField] private Vector2 randomRangePositionOffset;
        [SerializeField] private float tweenTime;
        [SerializeField] private float fadeInDurationTime;
        [SerializeField] private float fadeOutDurationTime;

        private Tween fadeTweenBalloon;
        private Tween fadeTweenShadow;
        private Tween activeMovementTween;
        /// <summary>
        /// Direction of the last path built, read by OnTweenCompleted so the next path runs the
        /// other way.
        /// </summary>
        private bool lastWaypointsWereReversed;

        #endregion

        private IsoInputHandler inputHandler;

        /// <summary>
        /// Lets ShowBalloon and HideBalloon ignore repeated requests, so duplicate spawn or destroy
        /// events do not restart the tweens.
        /// </summary>
        private bool isCurrentlyShown;

        #region Unity Functions

        private void Awake()
        {
            // The handler is given this MonoBehaviour's coroutine methods, and its tap action is
            // wired to OnBalloonClicked.
            inputHandler = new IsoInputHandler(this.StartCoroutine, this.StopCoroutine)
            {
                TapAction = OnBalloonClicked
            };

            sortingGroup.sortingOrder = 100;
        }


        private void OnEnable()
        {
            SceneInfoService.Register(this);
            BalloonService.SpawnBalloonRequested += ShowBalloon;
            BalloonService.DestroyBalloonRequested += HideBalloon;

            // Service events that fired while this component was disabled were not received, so
            // the current state is applied once here.
            if (BalloonService.BalloonShouldBeSpawned())
            {
                ShowBalloon();
            }
            else
            {
                HideBalloon();
            }
        }

        private void OnDisable()
        {
            BalloonService.SpawnBalloonRequested -= ShowBalloon;
            BalloonService.DestroyBalloonRequested -= HideBalloon;
            
            SceneInfoService.Remove<BalloonController>();
            // Hiding on disable resets isCurrentlyShown, so ShowBalloon in a later OnEnable is not
            // blocked by a stale true.
            HideBalloon();
        }

        #endregion

        private void ShowBalloon()
        {
            if (isCurrentlyShown) return;
            
            isCurrentlyShown = true;
            
            // The collider is enabled only while the balloon is shown, so a balloon that is fading
            // out cannot be tapped.
            collider.enabled = true;
            fadeTweenBalloon = balloonSpriteRenderer.DOFade(1, fadeInDurationTime);
            // The shadow renderer is optional; without it only the balloon sprite fades.
            if (shadowSpriteRenderer != null)
            {
                fadeTweenShadow = shadowSpriteRenderer.DOFade(1, fadeInDurationTime);
            }
            
            // The integer Random.Range excludes its maximum, so this yields 0 or 1 and each
            // direction has even odds.
            CreateTween(UnityEngine.Random.Range(0,2) == 1);
            // Jumps to a random point between 20% and 80% of the path so the balloon appears
            // mid-route; with a tweenTime of 10, the start lies between 2 and 8 seconds in.
            activeMovementTween.Goto(UnityEngine.Random.Range(tweenTime * 0.2f, tweenTime * 0.8f));
            activeMovementTween.Play();
        }

        private void HideBalloon()
        {
            if (!isCurrentlyShown) return;

            collider.enabled = false;
            
            // All running tweens are killed before the fade-out starts, so an unfinished fade-in
            // does not fight it and the movement loop stops.
            if (activeMovementTween != null)
            {
                activeMovementTween.Kill();
                activeMovementTween = null;
            }
            if (fadeTweenBalloon != null)
            {
                fadeTweenBalloon.Kill();
                fadeTweenBalloon = null;
            }

            if (fadeTweenShadow != null)
            {
                fadeTweenShadow.Kill();
                fadeTweenShadow = null;
            }
            
            fadeTweenBalloon = balloonSpriteRenderer.DOFade(0, fadeOutDurationTime);
            if (shadowSpriteRenderer != null)
            {
                fadeTweenShadow = shadowSpriteRenderer.DOFade(0, fadeOutDurationTime);
            }

            isCurrentlyShown = false;
        }

        #region TweenFunctions

        /// <summary>
        /// Replaces the movement tween with a CatmullRom path through freshly jittered waypoints
        /// that lasts tweenTime. OnTweenCompleted is attached so the paths chain.
        /// </summary>
        private void CreateTween(bool reverse, bool firstPositonShouldBeCurrentPosition = false)
        {
            Vector3[] tweenWaypoints = CreateNewWaypoints(reverse, firstPositonShouldBeCurrentPosition);
            if (activeMovementTween == null)
            {
            }
            else
            {
                activeMovementTween.Kill();
            }

            // The arguments after the path mode are the path resolution and the gizmo colour.
            activeMovementTween = ballonTransform.DOPath(tweenWaypoints, tweenTime, PathType.CatmullRom, PathMode.Ignore, 5, Color.magenta);

            activeMovementTween.OnComplete(OnTweenCompleted);
        }

        private void OnTweenCompleted()
        {
            // HideBalloon clears this reference, so once the balloon is hidden no further path is
            // started.
            if (activeMovementTween == null) return;
            
            // Reverses direction and starts from the current position, so the balloon turns around
            // without jumping.
            CreateTween(!lastWaypointsWereReversed, true);
            activeMovementTween.Play();
        }

        private Vector3[] CreateNewWaypoints(bool flipped, bool firstPositonShouldBeCurrentPosition = false)
        {
            // Recorded here so that OnTweenCompleted can build the following path in the opposite
            // direction.
            lastWaypointsWereReversed = flipped;
            Vector3[] result = new Vector3[waypoints.Length];
            for (int index = 0; index < waypoints.Length; index++)
            {
                Vector3 waypoint = waypoints[index];
                if (index >= firstWaypointIndexOnRightSide)
                {
                    waypoint.x += UnityEngine.Random.Range(-randomRangePositionOffset.x, randomRangePositionOffset.x);
                }
                else
                {
                    waypoint.x -= UnityEngine.Random.Range(-randomRangePositionOffset.x, randomRangePositionOffset.x);
                }

                waypoint.y += UnityEngine.Random.Range(-randomRangePositionOffset.y, randomRangePositionOffset.y);
                // A flipped path writes point i to the mirrored slot; with 5 waypoints, index 0
                // lands at 4 and index 4 at 0.
                result[flipped ? waypoints.Length - 1 - index : index] = waypoint;
            }

            // The first point is replaced after reordering, so on a flipped path the current
            // position replaces what was the last base waypoint.
            if (firstPositonShouldBeCurrentPosition)
            {
                // Uses ballonTransform's current position as the new first point.
                result[0] = ballonTransform.position;
            }

            return result;
        }

        #endregion

        #region Pointer Functions

        public void OnPointerDown(PointerEventData eventData)
        {
            // The main camera's position is passed to the handler along with the event data.
            inputHandler.HandlePointerDown(eventData, CameraService.MainCamera.CameraPosition);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            inputHandler.HandlePointerUp();
        }

        /// <summary>
        /// Static because it only calls services; it plays the tap sound before forwarding the
        /// click.
        /// </summary>
        private static void OnBalloonClicked()
        {
            AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);
            BalloonService.BalloonClicked();
        }
        
        #endregion
    }
}
