using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Scales its object with the main camera's zoom, so a screen image keeps the size of the world
    /// object it covers: at the reference orthographic size it has its original scale, at half
    /// the size twice that.
    /// </summary>
    public class ImageScaler : MonoBehaviour
    {
        [SerializeField] float referenceOrthographicSize = 5f;

        Vector3 originalScale;

        void Awake()
        {
            originalScale = transform.localScale;
        }

        void OnDisable()
        {
            transform.localScale = originalScale;
        }

        void LateUpdate()
        {
            if (CameraService.MainCamera == null)
            {
                return;
            }

            float size = CameraService.MainCamera.Camera.orthographicSize;
            if (size > 0f)
            {
                transform.localScale = originalScale * (referenceOrthographicSize / size);
            }
        }
    }
}
