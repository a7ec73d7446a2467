/*
 * Drives the main orthographic camera from touch input. One finger drags the view and leaves
 * momentum after release, and two fingers pinch the shared CameraService.ZoomLevel. Each
 * LateUpdate eases the real size toward that level and clamps the position into the bounds
 * component. Size changes are broadcast through OrtographicSizeChanged, which the bounds subscribe
 * to in Awake. A nested update object plays a one-time intro zoom from a start size down to a
 * target, and a drag or pinch stops it. Focus tweens the camera to a point, and the input flags
 * can suspend touch handling.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PELSALIA.AoK;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PELSALIA.AoK
{

	public class MainCamera : ABaseCamera
	{
		/// <summary>
		/// A negative override means the serialized value is used, so these defaults start from
		/// MaxSize with the inspector delay and target.
		/// </summary>
		private static readonly ZoomingOptions defaultZoomingOptions
			= new ZoomingOptions()
			  {
				  ShouldStartZoomFromCurrentZoomLevel = false,
				  OverrideInitialDelaySeconds         = -1,
				  OverrideFinalZoomLevel              = -1,
			  };

		/// <summary>
		/// Reused by RaycastCheckForUi and cleared on each call, so no list is allocated per touch.
		/// </summary>
		private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();

		[SerializeField]
		protected CameraBoundsComponent bounds;
		[SerializeField]
		public float MinSize = 10;
		[SerializeField]
		public float MaxSize = 50;
		[SerializeField]
		public float ZoomIntensity = 0.5f;
		/// <summary>
		/// Fraction of the remaining distance to ZoomLevel that the size covers each frame in Move.
		/// </summary>
		[SerializeField]
		public float SwaaagIntensity = 0.25f;
		/// <summary>
		/// Rate at which dampingTime grows; at 1.2 the drag momentum reaches zero after about 0.83
		/// seconds.
		/// </summary>
		[SerializeField]
		public float DampFactor = 1.2f;

		[SerializeField]
		private TweenAnimation focusAnimation;

		[Header("Initial zoom in")]
		[SerializeField]
		private float initialZoomStartDelaySeconds = 2;
		[SerializeField]
		private float initialZoomAnimationSeconds = 2;
		[SerializeField]
		private AnimationCurve initialZoomInAnimationCurve;
		[SerializeField]
		private float initialZoomInToLevel = 15;

		[SerializeField]
		private Transform perspectiveCameraTransform; // for adjusting the Z position to zoom level if using it in a perspective camera
		/// <summary>
		/// Z offset per unit of size change. For example, initial size 15, initial z -10, factor 2
		/// and size 20 give z = -10 + (15 - 20) * 2 = -20.
		/// </summary>
		[SerializeField]
		private float orthogonalSizeToPerspectiveMovementTransferFactor;


		private Transform cameraTransform;
		private FarmUI2dRaycaster raycaster;
		private bool isTwoFingerMode;
		private bool wasInTwoFingerMode;
		private float twoFingerDistance;
		private float perspectiveCameraInitialZValue;
		private float orthogonalCameraInitialZValue;
		/// <summary>
		/// World point under the dragging finger, pinned again every frame so the view follows the
		/// finger.
		/// </summary>
		private Vector3 pinnedWorldSpace;
		private Vector3 lastDeltaPos;
		private Vector3 lastVelocity;
		/// <summary>
		/// Input to SmoothStep for the momentum decay, grown by DampFactor per second and reset to
		/// 0 at each release.
		/// </summary>
		private float dampingTime;
		private bool dragStarted;

		private bool isHandlingInput;
		private InitialZoomInUpdate initialUpdateZoomIn;
		private bool isBlockingMovement;
		private bool isRunningTutorial;

		public event Action<float> OrtographicSizeChanged;
		public event Action Focused;

		/// <summary>
		/// Disabling input also disables the raycaster and blocks movement. Enabling it clears
		/// leftover momentum through IsBlockingMovement.
		/// </summary>
		public bool IsHandlingInput
		{
		    set
		    {
			    isHandlingInput = value;
				if (raycaster != null)
				{
					raycaster.enabled = value;
				}
				IsBlockingMovement = !value;
			}
		}

		// Temporarily disabled while displaying set-related windows
		private bool IsBlockingMovement
		{
		    // Clearing the block wipes the last drag delta and the velocity, so the camera does
		    // not coast on stale momentum.
		    set
		    {
			    isBlockingMovement = value;
			    if (!value)
			    {
				    lastDeltaPos = Vector3.zero;
				    lastVelocity = Vector3.zero;
			    }
			}
		}

		// Used to prevent bad camera movements caused by touch/scroll
		// being mistaken for actual camera movement prompts
		public bool IsRunningTutorial
		{
		    set
		    {
			    isRunningTutorial = value;
		    }
		}

		// Set to true to prevent camera movements triggerd by touch/scroll
		public bool IsCameraLocked { get; set; }

		public Vector3 CameraPosition
		{
			get { return cameraTransform.position; }
		}

		private bool CanPlayerHandleInput
		{
			get
			{
				return isHandlingInput && !isBlockingMovement && !IsCameraLocked;
			}
		}

		/// <summary>
		/// The size is set from ZoomLevel before the bounds are initialized, so the bounds start
		/// with the real size and Move has nothing to ease on the first frame. The perspective
		/// baseline z and size are captured here for the offset in Move.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			IsHandlingInput     = true;
			IsBlockingMovement  = false;
			cam.orthographicSize = CameraService.ZoomLevel;
			cameraTransform = cam.transform;
			bounds.Init(cam);
			bounds.OnOrthoSizeAdjusted(cam.orthographicSize);
			OrtographicSizeChanged += bounds.OnOrthoSizeAdjusted;
			raycaster               = GetComponent<FarmUI2dRaycaster>();

			if (perspectiveCameraTransform != null)
			{
				perspectiveCameraInitialZValue = perspectiveCameraTransform.position.z;
				orthogonalCameraInitialZValue = cam.orthographicSize;
			}
		}

		/// <summary>
		/// A zoom created before Start is stopped here, which also marks the intro as displayed, so
		/// the default intro below is then skipped.
		/// </summary>
		void Start()
		{
			if (initialUpdateZoomIn != null)
			{
				initialUpdateZoomIn.Stop();
			}

			if (!CameraService.HasInitialZoomInBeenDisplayed)
			{
				CreateInitialZoom(defaultZoomingOptions);
			}
		}

		/// <summary>
		/// Ignored while an intro zoom already exists; the new one registers itself for per-frame
		/// updates when constructed.
		/// </summary>
		public void CreateInitialZoom(ZoomingOptions zoomingOptions)
		{
			if (initialUpdateZoomIn == null)
			{
				initialUpdateZoomIn = new InitialZoomInUpdate(this, zoomingOptions);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			TryStopInitialZoom();
			OrtographicSizeChanged -= bounds.OnOrthoSizeAdjusted;
		}

		/// <summary>
		/// Runs input, then zoom easing and momentum, then the bounds clamp. On a clamp, velocity
		/// is zeroed on each axis that hit a bound so momentum stops pushing into it, and only x
		/// and y are replaced.
		/// </summary>
		void LateUpdate()
		{
			if (CanPlayerHandleInput && !isRunningTutorial)
			{
				HandleInput();
			}

			Move();

			var localPos = cameraTransform.localPosition;

			if (!bounds.ClampPosition(cam, cameraTransform.position))
			{
				if (bounds.Collisions.x != 0)
				{
					lastVelocity.x = 0;
				}

				if (bounds.Collisions.y != 0)
				{
					lastVelocity.y = 0;
				}

				localPos.x = bounds.ValidPosition.x;
				localPos.y = bounds.ValidPosition.y;
				cameraTransform.position = localPos;
			}
		}

		private void TryStopInitialZoom()
		{
			if (initialUpdateZoomIn != null)
			{
				initialUpdateZoomIn.Stop();
				initialUpdateZoomIn = null;
			}
		}

		/// <summary>
		/// Touch counts other than one or two fall through to the reset at the end, which ends
		/// two-finger mode.
		/// </summary>
		private void HandleInput()
		{
			var touchCount = Input.touchCount;

			if (touchCount == 2)
			{
				var distance = (Input.touches[0].position - Input.touches[1].position).magnitude;

				// The first two-finger frame only records the distance and cancels drag and
				// momentum, so the pinch starts from a baseline.
				if (!isTwoFingerMode)
				{
					twoFingerDistance = distance;
					isTwoFingerMode = true;
					dragStarted = false;

					lastVelocity.x = 0;
					lastVelocity.y = 0;
				}
				else 
				{
					// is in two finger mode, do zooming!
					float delta = (twoFingerDistance - distance);
					// Fingers moving closer give a positive delta and a larger size, which zooms
					// out. For example, 200 to 180 px with intensity 0.5 at 0.02 s adds 20 * 0.5 *
					// 0.02 = 0.2.
					twoFingerDistance = distance;

					float newZoomLevel = CameraService.ZoomLevel + (delta * ZoomIntensity) * Time.deltaTime;
					CameraService.ZoomLevel = Mathf.Clamp(newZoomLevel, MinSize, MaxSize); 
				}

				TryStopInitialZoom();
				// Returning here keeps isTwoFingerMode true for the next frame.
				return;
			}
			else if (touchCount == 1)
			{
				var touches = Input.touches;
				var touch = touches[0];
				var pos = touch.position;

				// Right after a pinch, the remaining finger is pinned without a UI check so the
				// drag carries on. A new touch starts a drag only when the topmost hit is not UI.
				if ( (touch.phase == TouchPhase.Began) || isTwoFingerMode )
				{
					if (isTwoFingerMode || !RaycastCheckForUi(touch.fingerId, pos) ) 
					{
						TryStopInitialZoom();
						pinnedWorldSpace = cam.ScreenToWorldPoint(pos);
						lastVelocity.x = 0;
						lastVelocity.y = 0;
						lastDeltaPos = Vector3.zero;

						dragStarted = true;
					}
				}
				else 
				{
					if ( dragStarted )  // otherwise we risk to move when we shouldn't
					{
						TryStopInitialZoom();

						// On release, the last per-frame delta becomes a velocity, for example 0.1
						// units over 0.02 s is 5 units per second, which Move then decays.
						if (touch.phase == TouchPhase.Ended)
						{
							lastVelocity = lastDeltaPos / Time.deltaTime;
							dampingTime = 0;
							dragStarted = false;
						}
						else
						{
							// Moving by the pinned point minus the current one keeps the same
							// world point under the finger. The pin is read again after
							// translating because the conversion depends on the camera position.
							lastDeltaPos = pinnedWorldSpace - cam.ScreenToWorldPoint(pos);
							cameraTransform.Translate(lastDeltaPos);

							pinnedWorldSpace = cam.ScreenToWorldPoint(pos);
						}
					}
				}
			}

			isTwoFingerMode = false;

			// In case something went wrong or we set this variable false
			// because we saved a touch with the raycast, reset ignored touch to false
			if (touchCount == 0)
			{
				dragStarted = false;
			}
		}

		/// <summary>
		/// The size eases toward ZoomLevel, for example 20 toward 15 with 0.25 gives 18.75, and
		/// snaps once within 0.0001 so the lerp ends.
		/// </summary>
		private void Move()
		{
			var previousOrthographicSize = cam.orthographicSize;
			var orthographicSize = previousOrthographicSize;

			cam.orthographicSize = Math.Abs(CameraService.ZoomLevel - previousOrthographicSize) > 0.0001f ? Mathf.Lerp(cam.orthographicSize, CameraService.ZoomLevel, SwaaagIntensity) : CameraService.ZoomLevel;

			if (perspectiveCameraTransform != null)
			{
				// if we have a perspective camera (for 3d!), we will adjust Z position based on changed size
				Vector3 pos = perspectiveCameraTransform.position;
				pos.z = perspectiveCameraInitialZValue + ( orthogonalCameraInitialZValue - cam.orthographicSize ) * orthogonalSizeToPerspectiveMovementTransferFactor;
				perspectiveCameraTransform.position = pos;
			}

			// The event is raised only when the size actually moved this frame.
			if (Math.Abs(cam.orthographicSize - orthographicSize) > float.Epsilon)
			{
				OrtographicSizeChanged?.Invoke(cam.orthographicSize);
			}

		    // SmoothStep from the current velocity to 0 returns 0 once dampingTime reaches 1,
		    // which ends the coasting.
		    if (!Mathf.Approximately(lastVelocity.sqrMagnitude, 0))
			{
				dampingTime += Time.deltaTime * DampFactor;

				lastVelocity.x = Mathf.SmoothStep(lastVelocity.x, 0, dampingTime);
				lastVelocity.y = Mathf.SmoothStep(lastVelocity.y, 0, dampingTime);

				var pos = cameraTransform.position;
				pos.x += lastVelocity.x * Time.deltaTime;
				pos.y += lastVelocity.y * Time.deltaTime;

				cameraTransform.position = pos;
			}
			else
			{
				// We don't want to have leftover velocity interferring
				// with touch parsing
				lastVelocity.x = 0.0f;
				lastVelocity.y = 0.0f;
				lastVelocity.z = 0.0f;
			}
		}

		/// <summary>
		/// A running focus tween is killed so that only one runs. Z is kept so only x and y move,
		/// and completion snaps to the exact target before raising Focused.
		/// </summary>
		public void Focus(Vector3 position)
		{
			if (focusAnimation.IsPlaying)
			{
				focusAnimation.Tween.Kill();
			}

			position.z = cameraTransform.position.z;

			focusAnimation.Tween = cameraTransform.transform.DOMove(position, focusAnimation.Duration, false)
												  .SetEase(focusAnimation.Ease)
												  .OnComplete(() =>
																  {
																	  cameraTransform.position = position;
																	  Focused.Dispatch();
																  });
		}

		public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
		{
			return cam.ScreenToWorldPoint(screenPoint);
		}

		public Vector3 WorldToScreenPoint(Vector3 worldPoint)
		{
			return cam.WorldToScreenPoint(worldPoint);
		}

		/// <summary>
		/// Moves without clamping; LateUpdate pulls the camera back inside the bounds.
		/// </summary>
		public void Translate(float x, float y)
		{
			var pos = cameraTransform.position;
			pos.x += x;
			pos.y += y;

			cameraTransform.position = pos;
		}

		/// <summary>
		/// Sets only the target level, clamped to MinSize..MaxSize; Move eases the camera toward
		/// it.
		/// </summary>
		public float Zoom
		{
			set { CameraService.ZoomLevel = Mathf.Clamp(value, MinSize, MaxSize); }
		}

		/// <summary>
		/// True only when the topmost raycast hit is on the UI layer and has a RectTransform. With
		/// no EventSystem or no hit, the touch may drag the camera.
		/// </summary>
		private bool RaycastCheckForUi(int pointerId, Vector2 positon)
		{
			raycastResults.Clear();

			var eventData = new PointerEventData(EventSystem.current)
							{
								pointerId = pointerId,
								position = positon,
							};

			if (EventSystem.current == null)
			{
				return false;
			}

			EventSystem.current.RaycastAll(eventData, raycastResults);

			// Check if first result is from the UI layer
			if (raycastResults.Count > 0)
			{
				return raycastResults[0].gameObject.layer == LayerMask.NameToLayer("UI") &&
					   raycastResults[0].gameObject.transform is RectTransform;


			}

			return false;
		}

		/// <summary>
		/// Plays the intro zoom: it waits out the delay, then, while input is allowed, moves the
		/// target level along the curve from start to target over secondsToZoomIn, and unregisters
		/// itself when done.
		/// </summary>
		private class InitialZoomInUpdate : IUpdate
		{
			private readonly MainCamera mainCamera;

			private float waitInitialSeconds;
			private float cummulativeAnimationSeconds;
			private readonly float minMaxDifference;
			private readonly float secondsToZoomIn;
			private readonly float startingZoomLevel;
			

			public InitialZoomInUpdate(MainCamera mainCamera, ZoomingOptions zoomingOptions)
			{
				this.mainCamera = mainCamera;

				waitInitialSeconds = zoomingOptions.OverrideInitialDelaySeconds < 0
										 ? mainCamera.initialZoomStartDelaySeconds
										 : zoomingOptions.OverrideInitialDelaySeconds;

				secondsToZoomIn = mainCamera.initialZoomAnimationSeconds;

				TimeService.AddUpdateCall(this, UpdateIntervall.EveryUpdate);

				// Unless the zoom starts from the current level, both the camera size and the
				// target snap to MaxSize, so Move does not ease into the start.
				if (zoomingOptions.ShouldStartZoomFromCurrentZoomLevel)
				{
					startingZoomLevel = CameraService.ZoomLevel;
				}
				else
				{
					startingZoomLevel = mainCamera.MaxSize;
					mainCamera.cam.orthographicSize = mainCamera.MaxSize;
					mainCamera.Zoom = mainCamera.MaxSize;
				}

				var targetZoomLevel = zoomingOptions.OverrideFinalZoomLevel < 0
										  ? mainCamera.initialZoomInToLevel
										  : zoomingOptions.OverrideFinalZoomLevel;

				// Tells listeners such as the bounds about the size set above.
				mainCamera.OrtographicSizeChanged.Invoke(mainCamera.cam.orthographicSize);

				minMaxDifference = startingZoomLevel - targetZoomLevel;
			}

			public void UpdateCall()
			{
				if (waitInitialSeconds > 0)
				{
					waitInitialSeconds -= Time.deltaTime;
					return;
				}

				// Pauses the animation, not the delay, while input is blocked or the camera is
				// locked.
				if (!mainCamera.CanPlayerHandleInput)
				{
					return;
				}

				cummulativeAnimationSeconds += Time.deltaTime;
				// Progress is clamped to 1. For example, start 50, target 15 and a curve value of
				// 0.5 give 50 - 0.5 * 35 = 32.5.
				var animationProgressedTime = Math.Min(cummulativeAnimationSeconds / secondsToZoomIn, 1);
				mainCamera.Zoom             = startingZoomLevel - (mainCamera.initialZoomInAnimationCurve.Evaluate(animationProgressedTime) * minMaxDifference);

				if (animationProgressedTime >= 1)
				{
					Destroy();
				}
			}

			/// <summary>
			/// Marks the intro as displayed even when it is interrupted, so a later Start does not
			/// replay it.
			/// </summary>
			public void Stop()
			{
				TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryUpdate);
				
				CameraService.HasInitialZoomInBeenDisplayed = true;
			}

			/// <summary>
			/// Clearing the owner's reference lets CreateInitialZoom start another zoom.
			/// </summary>
			private void Destroy()
			{
				Stop();
				mainCamera.initialUpdateZoomIn = null;
			}
		}

		/// <summary>
		/// A default instance is not neutral: zeros are valid overrides, giving no delay and a
		/// final level of 0, which Zoom clamps to MinSize.
		/// </summary>
		public struct ZoomingOptions
		{
			public float OverrideInitialDelaySeconds;
			public bool ShouldStartZoomFromCurrentZoomLevel;
			public float OverrideFinalZoomLevel;
		}
	}
}
