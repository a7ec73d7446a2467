/*
 * Turns pointer down and pointer up on a building into tap or long-tap callbacks, using coroutine
 * delegates supplied by the owning MonoBehaviour. On pointer down it records the camera position.
 * Whether a gesture counts is decided by how far the camera moved, divided by the screen DPI. A
 * static multi-touch flag, shared by every handler, suppresses gestures until all fingers lift. A
 * long tap waits briefly, shows a progress indicator, waits the full detection time and then
 * fires. The indicator comes from SceneInfoService, either immediately or when it registers later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PELSALIA.AoK
{
    public class IsoInputHandler
    {
        private readonly Func<IEnumerator, Coroutine> startCoroutineFunc;
        private readonly Action<Coroutine> endCoroutineFunc;

        private Vector3 pointerDownCamPosition;
        private Coroutine longTapDetectionCoroutine;
        /// <summary>
        /// Falls back to 300 when Screen.dpi reports 0 or less, which keeps the movement division
        /// finite.
        /// </summary>
        private readonly float dpiValue;
        private LongTapIndicatorComponent indicator;

        /// <summary>
        /// Static, so it is shared by all handlers: a second finger on any building suppresses
        /// gestures everywhere until touches end.
        /// </summary>
        private static bool multipleFingerDetected = false;

        /// <summary>
        /// Compared against camera movement divided by DPI, in both directions on x and y.
        /// </summary>
        private const float kTapMovementThreshold = 0.002f;
        private const float kLongTapMovementThreshold = 0.002f;
        private const float kLongTapDetectionTime = 0.6f;
        private const float kLongTapDetectionDelay = 0.1f;

        public IsoInputHandler(Func<IEnumerator, Coroutine> startCoroutineFunction, Action<Coroutine> endCoroutineFunction)
        {
            startCoroutineFunc = startCoroutineFunction;
            endCoroutineFunc = endCoroutineFunction;
            this.dpiValue = Screen.dpi;
            if (this.dpiValue <= 0)
            {
                this.dpiValue = 300;
            }
            // When the indicator is not registered yet, the handler listens for its registration
            // and picks it up later.
            indicator = SceneInfoService.Get<LongTapIndicatorComponent>();
            if (indicator == null)
            {
                SceneInfoService.ComponentRegistered += OnComponentRegistered;
            }
        }

        /// <summary>
        /// Occurs when the referenced object has a single tap.
        /// </summary>
        public Action TapAction
        {
            // Only a setter is public; the handler invokes the callbacks itself.
            private get;
            set;
        }

        /// <summary>
        /// Occurs when the referenced object has a long tap.
        /// </summary>
        public Action LongTapAction
        {
            private get; set;
        }

        private void OnComponentRegistered(Type componentType)
        {
            if (componentType == typeof(LongTapIndicatorComponent))
            {
                indicator = SceneInfoService.Get<LongTapIndicatorComponent>();
                if (indicator != null)
                {
                    // Stops listening once the indicator has been found, so later registrations
                    // are ignored.
                    SceneInfoService.ComponentRegistered -= OnComponentRegistered;
                }
            }
        }

        public void HandlePointerDown(PointerEventData eventData, Vector3 cameraPosition)
        {
            // hotfix for Heyzap intercepting EventSystem events
            if (CameraService.MainCamera != null && CameraService.MainCamera.IsCameraLocked)
            {
                return;
            }

            // Recomputed on every press. Example: touching with a second finger while one is down
            // sets the flag, cancels any long-tap detection and hides the indicator.
            multipleFingerDetected = Input.touchCount > 1;
            if (multipleFingerDetected || !IsValidStateForLongTap())
            {
                if (longTapDetectionCoroutine != null)
                {
                    this.endCoroutineFunc(this.longTapDetectionCoroutine);
                    longTapDetectionCoroutine = null;
                }

                if (indicator != null)
                {
                    indicator.gameObject.SetActive(false);
                }

                return;
            }

            // Saved so pointer up and long-tap detection can tell whether the camera panned during
            // the press.
            this.pointerDownCamPosition = cameraPosition;

            // Long-tap detection runs only when a long-tap callback is set.
            if (this.LongTapAction != null)
            {
                this.longTapDetectionCoroutine = this.startCoroutineFunc(this.DetectLongTap());
            }

            if (this.indicator != null)
            {
                // Moves the indicator to the press point in world space, with z flattened to 0.
                var worldPos = CameraService.MainCamera.ScreenToWorldPoint(eventData.position);
                worldPos.z = 0;
                indicator.Position = worldPos;
            }
        }

        public void HandlePointerUp()
        {
            // player is still using multi touch
            if (multipleFingerDetected || Input.touchCount > 1)
            {
                // The flag is cleared only once no touches remain, so lifting one finger of two
                // does not produce a tap.
                if (Input.touchCount == 0)
                {
                    multipleFingerDetected = false;
                }
                return;
            }

            if (this.longTapDetectionCoroutine != null)
            {
                this.endCoroutineFunc(this.longTapDetectionCoroutine);
                this.longTapDetectionCoroutine = null;
            }

            // Example at 300 DPI: a camera move of 1 unit on x gives 1/300 ≈ 0.0033, which is
            // beyond 0.002, so no tap. A move of 0.5 gives about 0.0017, so the tap fires.
            var camDiff = CameraService.MainCamera.CameraPosition;
            camDiff.x -= this.pointerDownCamPosition.x;
            camDiff.y -= this.pointerDownCamPosition.y;
            camDiff.x /= this.dpiValue;
            camDiff.y /= this.dpiValue;

            if (camDiff.x > kTapMovementThreshold || camDiff.y > kTapMovementThreshold || camDiff.x < -kTapMovementThreshold || camDiff.y < -kTapMovementThreshold)
                return;

            if (this.indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }

            this.TapAction.Dispatch();
        }

        private IEnumerator DetectLongTap()
        {
            // A short delay before the indicator appears, so quick taps never show it.
            var pressTime = 0f;
            while (pressTime < kLongTapDetectionDelay)
            {
                pressTime += Time.deltaTime;
                yield return null;
            }

            pressTime = 0f;

            if (this.indicator != null)
            {
                // Starts the indicator's progress at the full detection time.
                indicator.SetProgress(kLongTapDetectionTime, kLongTapDetectionTime);
                indicator.gameObject.SetActive(true);
            }

            // Checked every frame: a second finger, or camera movement beyond the threshold, hides
            // the indicator and asks the owner to stop this coroutine.
            while (pressTime < kLongTapDetectionTime)
            {
                pressTime += Time.deltaTime;
                var camDiff = CameraService.MainCamera.CameraPosition;

                camDiff.x -= this.pointerDownCamPosition.x;
                camDiff.y -= this.pointerDownCamPosition.y;
                camDiff.x /= this.dpiValue;
                camDiff.y /= this.dpiValue;

                if (Input.touchCount > 1)
                {
                    multipleFingerDetected = true;
                }

                if (multipleFingerDetected || camDiff.x > kLongTapMovementThreshold || camDiff.y > kLongTapMovementThreshold || camDiff.x < -kLongTapMovementThreshold || camDiff.y < -kLongTapMovementThreshold)
                {
                    if (this.indicator != null)
                    {
                        indicator.gameObject.SetActive(false);
                    }

                    if (longTapDetectionCoroutine != null)
                    {
                        this.endCoroutineFunc(this.longTapDetectionCoroutine);
                    }
                }

                yield return null;
            }

            if (this.indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }

            this.LongTapAction.Dispatch();
            longTapDetectionCoroutine = null;
        }

        /// <summary>
        /// The current farm state decides whether long taps apply; when they do not, pointer down
        /// ends early and no tap follows either.
        /// </summary>
        private static bool IsValidStateForLongTap()
        {
            return FarmStateService.GetCurrentState().HasLongTapBehavior;
        }

        /// <summary>
        /// Fires the tap callback directly, without any of the touch or camera checks.
        /// </summary>
        public void TriggerTapAction()
        {
            this.TapAction.Dispatch();
        }
    }
}
