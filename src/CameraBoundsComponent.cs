using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Camera bounds component.
    /// Makes sure the camera stays in range.
    /// It uses two rectangles to select the bounds of the farm.
    /// If the camera is zoomed in, closer to the farm,
    /// the inner rectangle will provide the source for the test rectangle.
    /// While lerping between the two rectangles, providing a smooth transition.
    /// </summary>
    public sealed class CameraBoundsComponent : MonoBehaviour
    {
        [SerializeField]
        private float lerpRangeMin = 15;

        [SerializeField]
        private float lerpRangeMax = 25;

        [SerializeField]
        private Rect normalRect;

        [SerializeField]
        private Rect zoomedRect;

        private float aspectRatio;

        private Vector2 testRectSize;
        private Rect sourceRect;
        private Vector2 testRectMin;
        private Vector2 testRectMax;

        private Vector3 validPosition;
        private IntVector2 collisions;
        private bool validPositionDirty;

        /// <summary>
        /// Gets a valid position for the camera.
        /// </summary>
        public Vector2 ValidPosition
        {
            get { return this.validPosition; }
        }

        /// <summary>
        /// Returns collision result. If the value is zero there is no collision.
        /// </summary>
        public IntVector2 Collisions
        {
            get { return this.collisions; }
        }

        /// <summary>
        /// Initialize the specified camera component.
        /// </summary>
        /// <param name="cam">Camera component.</param>
        public void Init(Camera cam)
        {
            // Must be called before OnOrthoSizeAdjusted, because the aspect ratio sets the width
            // of the test rect.
            this.aspectRatio = (float)cam.pixelWidth / cam.pixelHeight;
        }

        /// <summary>
        /// Clamps the position.
        /// </summary>
        /// <returns><c>true</c>, if position was clamped, <c>false</c> otherwise.</returns>
        /// <param name="cam">Camera component.</param>
        /// <param name="targetPosition">Target position.</param>
        public bool ClampPosition(Camera cam, Vector3 targetPosition)
        {
            // Skipped when the target is unchanged and the bounds have not moved since the last
            // clamp.
            if (this.validPosition == targetPosition && !this.validPositionDirty)
            {
                return true;
            }

            this.validPosition = targetPosition;
            bool positionIsValid = true;
            this.collisions.x = 0;
            this.collisions.y = 0;

            // Collision flags are reset to zero above and set here for each bound that is hit.
            if (this.validPosition.x < this.testRectMin.x)
            {
                this.validPosition.x = this.testRectMin.x;
                this.collisions.x = -1;
                positionIsValid = false;
            }
            else if (this.validPosition.x > this.testRectMax.x)
            {
                // Max edges clamp 0.1 inside the limit while min edges clamp exactly on it.
                this.validPosition.x = this.testRectMax.x - 0.1f;
                this.collisions.x = 1;
                positionIsValid = false;
            }

            if (this.validPosition.y < this.testRectMin.y)
            {
                this.validPosition.y = this.testRectMin.y;
                this.collisions.y = -1;
                positionIsValid = false;
            }
            else if (this.validPosition.y > this.testRectMax.y)
            {
                this.validPosition.y = this.testRectMax.y - 0.1f;
                this.collisions.y = 1;
                positionIsValid = false;
            }

            this.validPositionDirty = false;
            return positionIsValid;
        }

        /// <summary>
        /// Raises adjusted orthographic size event.
        /// </summary>
        /// <param name="ortoSize">Orthographic size.</param>
        public void OnOrthoSizeAdjusted(float ortoSize)
        {
            // Shrinks the source rect by the visible half-extents to get the range of valid
            // centers. Example: a 100x60 rect, ortho size 10 and aspect 1.5 give half-extents of
            // 35x20 around the center. A rect smaller than the view gives min above max.
            this.CalculateSourceRect(ortoSize);

            this.testRectSize = new Vector2(ortoSize * this.aspectRatio, ortoSize);
            this.testRectSize = (this.sourceRect.size - this.testRectSize * 2) * 0.5f;

            Vector2 center = this.sourceRect.center;
            this.testRectMin = center - this.testRectSize;
            this.testRectMax = center + this.testRectSize;

            // Forces the next ClampPosition to run even if the target has not moved.
            this.validPositionDirty = true;
        }

        private void CalculateSourceRect(float ortoSize)
        {
            // Set source rect to zoom in rect if source rect is smaller then that
            if (ortoSize < this.lerpRangeMin)
            {
                this.sourceRect = this.zoomedRect;
            }
            // Set source rect to normal rect if source rect is bigger then that
            else if (ortoSize > this.lerpRangeMax)
            {
                this.sourceRect = this.normalRect;
            }
            // Source rect is in between the two rects, do the lerp between them
            else
            {
                // Lerp factor from 0 at lerpRangeMin to 1 at lerpRangeMax. Example: with 15 and
                // 25, an ortho size of 20 gives t 0.5. Equal range ends would divide by zero.
                float rectSizeRange = this.lerpRangeMax - this.lerpRangeMin;

                ortoSize -= this.lerpRangeMin;

                float t = ortoSize / rectSizeRange;
                this.sourceRect = new Rect
                {
                    min = Vector2.Lerp(this.zoomedRect.min, this.normalRect.min, t),
                    max = Vector2.Lerp(this.zoomedRect.max, this.normalRect.max, t)
                };
            }
        }
    }
}
