/*
 * Keeps one MainCamera and one UICamera in CameraModel, filled by cameras that register themselves
 * by type. Registering or deregistering a MainCamera raises MainCameraChanged with the new camera
 * or with null, while UI cameras raise nothing. Any other camera type only logs a warning on
 * Register and is ignored on DeRegister. Zoom level and the initial zoom-in flag pass straight
 * through to CameraModel.
 */
using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Camera service. Responsbile for all camera control methods in the game.
    /// </summary>
    public static class CameraService
    {
        /// <summary>
        /// Main camera has changed event.
        /// </summary>
        public static event Action<MainCamera> MainCameraChanged;

        /// <summary>
        /// Registers the instance of the camera.
        /// </summary>
        /// <param name="camera">The camera instance to set.</param>
        public static void Register(ABaseCamera camera)
        {
            var mainCamera = camera as MainCamera;
            if (mainCamera != null)
            {
                CameraService.MainCamera = mainCamera;
                CameraService.MainCameraChanged.Dispatch(mainCamera);
                return;
            }

            var uiCamera = camera as UICamera;
            if (uiCamera != null)
            {
                CameraService.UICamera = uiCamera;
                return;
            }

            GGLog.LogWarning("Registration of an unknown camera detected", LogMessageType.Camera);
        }

        /// <summary>
        /// Deregister the current camera.
        /// </summary>
        /// <param name="camera">The camera instance to clear.</param>
        public static void DeRegister(ABaseCamera camera)
        {
            var mainCamera = camera as MainCamera;
            if (mainCamera != null)
            {
                // The slot is cleared without checking which MainCamera instance it currently
                // holds.
                CameraService.MainCamera = null;
                CameraService.MainCameraChanged.Dispatch(CameraService.MainCamera);
                return;
            }

            var uiCamera = camera as UICamera;
            if (uiCamera != null)
            {
                CameraService.UICamera = null;
            }
        }

        public static UICamera UICamera
        {
            get { return CameraModel.UICamera; }
            private set
            {
                // Only replacing a camera that is already set with another non-null one warns.
                // Clearing the slot, or filling an empty one, is silent.
                if (CameraModel.UICamera != null && value != null)
                {
                    GGLog.LogWarning("Overwriting existing UICamera. Please unregister before registering a new one.", LogMessageType.Camera);
                }

                CameraModel.UICamera = value;
            }
        }

        public static MainCamera MainCamera
        {
            get { return CameraModel.MainCamera; }
            private set
            {
                if (CameraModel.MainCamera != null && value != null)
                {
                    GGLog.LogWarning("Overwriting existing MainCamera. Please unregister before registering a new one.", LogMessageType.Camera);
                }

                CameraModel.MainCamera = value;
            }
        }

        /// <summary>
        /// Needs a registered MainCamera, since with none the call throws on the null reference.
        /// After focusing, it turns off that camera's input handling.
        /// </summary>
        public static void FocusPosition(UnityEngine.Vector3 position)
        {
            MainCamera.Focus(position);
            MainCamera.IsHandlingInput = false;
        }

        public static float ZoomLevel
        {
            get { return CameraModel.ZoomLevel; }
            set { CameraModel.ZoomLevel = value; }
        }

        public static bool HasInitialZoomInBeenDisplayed
        {
            get { return CameraModel.HasInitialZoomInBeenDisplayed; }
            set { CameraModel.HasInitialZoomInBeenDisplayed = value; }
        }
    }
}
