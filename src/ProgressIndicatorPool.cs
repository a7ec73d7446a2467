using UnityEngine;

namespace PELSALIA.AoK
{
    public class ProgressIndicatorPool : AAsyncGenericPool<AProgressIndicatorComponent>
    {
        [SerializeField]
        private Canvas canvas;

        protected override void Awake()
        {
            base.Awake();
            // Sort order 40 sets where markers draw against other canvases.
            canvas.sortingOrder = 40;
            // The camera is set here and again on each change, since the main camera can be
            // replaced at runtime.
            SetCanvasCamera(CameraService.MainCamera);
        }

        /// <summary>
        /// Subscribes <see cref="OnMainCameraChanged"/> to main camera changes.
        /// </summary>
        public void OnEnable()
        {
            CameraService.MainCameraChanged += OnMainCameraChanged;
        }

        /// <summary>
        /// Unsubscribes <see cref="OnMainCameraChanged"/> from main camera changes.
        /// </summary>
        public void OnDisable()
        {
            CameraService.MainCameraChanged -= OnMainCameraChanged;
        }

        /// <summary>
        /// Sets the container game object camera to be the main camera in the 
        /// <see cref="CameraService"/>
        /// </summary>
        /// <param name="mainCamera">
        /// Sets the camera used by the scene in the <see cref="CameraService"/>.
        /// </param>
        private void OnMainCameraChanged(MainCamera mainCamera)
        {
            SetCanvasCamera(mainCamera);
        }

        /// <summary>
        /// Sets the Base Camera of the game object canvas component.
        /// </summary>
        private void SetCanvasCamera(ABaseCamera baseCamera)
        {
            // A null camera clears worldCamera rather than keeping an old one.
            canvas.worldCamera = baseCamera != null ? baseCamera.Camera : null;
        }
    }
}
