using UnityEngine;

namespace PELSALIA.AoK
{
    public static class CanvasExtensions
    {
        /// <summary>
        /// Takes the specified world object and translates it from world space to local canvas space.
        /// <see cref="http://answers.unity.com/answers/1001185/view.html"/>
        /// </summary>
        public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 world_position, Camera camera = null)
        {
            // With no camera given, the main camera is used; if there is none, the result is zero.
            if (camera == null)
            {
                camera = Camera.main;
            }

            if (camera != null)
            {
                Vector3 viewportPosition = camera.WorldToViewportPoint(world_position);
                RectTransform canvasRect = canvas.GetComponent<RectTransform>();
                Vector2 size  = canvasRect.sizeDelta;

                // The viewport point is mapped to the canvas centre, e.g. viewport (0.75, 0.5) on
                // 800x600 gives (200, 0).
                return new Vector2(
                    (viewportPosition.x * size.x) - size.x * 0.5f,
                    (viewportPosition.y * size.y) - size.y * 0.5f);
            }
            
            return Vector2.zero;
        }
    }
}
