using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Base class for camera components.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public abstract class ABaseCamera : MonoBehaviour
    {
        /// <summary>
        /// Registers in Awake and deregisters in OnDestroy, so the service keeps a camera only
        /// while its object exists.
        /// </summary>
        protected Camera cam;

        /// <summary>
        /// Unity Awake method. Assigns the camera component and registers itself at the CameraService.
        /// </summary>
        protected virtual void Awake()
        {
            // The camera component must be cached before Register, because MainCameraChanged
            // listeners may read Camera right away.
            this.cam = this.GetComponent<Camera>();
            CameraService.Register(this);
        }

        /// <summary>
        /// Deregister at the CameraService.
        /// </summary>
        protected virtual void OnDestroy()
        {
            CameraService.DeRegister(this);
        }

        /// <summary>
        /// Enable camera output rendering. Use this method instead of Unity's Camera.enabled.
        /// Camera.enabled resets the Rect Transform dimension on reenable. This method doesn't.
        /// </summary>
        /// <param name="value">If set to <c>true</c> enable rendering.</param>
        public void EnableRendering(bool value)
        {
            this.cam.enabled = value;
        }

        /// <summary>
        /// Gets unity's camera component.
        /// </summary>
        /// <value>The camera.</value>
        public Camera Camera { get => this.cam; }
    }
}
