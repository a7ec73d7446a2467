using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Scene-wide fill ring for long taps, found through SceneInfoService; it starts hidden and
    /// callers show it and set its progress.
    /// </summary>
    [RequireComponent(typeof(WorldSpaceCanvasScaler))]
    public class LongTapIndicatorComponent : MonoBehaviour
    {
        [SerializeField]
        private Image fillImage;

        private ProgressTime progressTime;
        private WorldSpaceCanvasScaler canvasScaler;

        /// <summary>
        /// Sets the position of the indicator component in world space.
        /// </summary>
        public Vector3 Position
        {
            set => transform.position = value;
        }

        /// <summary>
        /// Initializes an empty progress time, caches the scaler, registers with the 
        /// service and disables the game object.
        /// </summary>
        protected void Awake()
        {
            // A zero progress keeps Update from dividing before SetProgress is first called.
            progressTime = new ProgressTime(0, 0);
            canvasScaler = GetComponent<WorldSpaceCanvasScaler>();
            SceneInfoService.Register(this);
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            SceneInfoService.Remove<LongTapIndicatorComponent>();
        }

        /// <summary>
        /// The code initializes the Camera variable in the canvasScaler object with the Camera 
        /// variable from the MainCamera instance.
        /// </summary>
        protected void Start()
        {
            canvasScaler.Camera = CameraService.MainCamera.Camera;
        }

        /// <summary>
        /// This method updates the UI filling based on the remaining time, causing it to Update its 
        /// value every frame.
        /// </summary>
        public void Update()
        {
            // The RemainingTime > 0 check also skips the division when nothing is running; once
            // time runs out, the last fill amount stays.
            if (fillImage != null && progressTime != null && progressTime.RemainingTime > 0)
            {
                // Fill grows as time passes: 3 of 4 seconds remaining gives 1 - 0.75 = 0.25.
                fillImage.fillAmount = 1 - progressTime.RemainingTime / progressTime.TotalTime;
            }
        }

        /// <summary>
        /// This method sets the progress of a progress bar based on the remaining time and total time.
        /// </summary>
        /// <param name="remainingTime">
        /// Receives the amount of time left to complete whatever task the progress bar represents.
        /// </param>
        /// <param name="totalTime">
        /// Sets the total time of the progress indicator.
        /// </param>
        public void SetProgress(float remainingTime, float totalTime)
        {
            progressTime = new ProgressTime(remainingTime, totalTime);
            // Applies the fill at once so the first frame does not show the previous value.
            Update();
        }
    }
}
