using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Keeps a world space canvas the same size on screen while Camera zooms: its scale grows with
    /// the camera's orthographic size from the scale it has at the reference size.
    /// </summary>
    public class WorldSpaceCanvasScaler : MonoBehaviour
    {
        [SerializeField] float referenceOrthographicSize = 5f;

        Vector3 originalScale;

        public Camera Camera { get; set; }

        void Awake()
        {
            originalScale = transform.localScale;
        }

        void LateUpdate()
        {
            if (Camera != null && referenceOrthographicSize > 0f)
            {
                transform.localScale = originalScale * (Camera.orthographicSize / referenceOrthographicSize);
            }
        }
    }
}
