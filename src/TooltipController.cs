using DG.Tweening;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Controls the tooltips, that can be limited (such as being parented to the game world) or without any limitations (such as being parented to the UI)
    /// </summary>
    public class TooltipController : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Divisor base for text sizes on the screen canvas. It is used as is when the canvas scale
        /// factor is below 1 and divided by that factor otherwise.
        /// </summary>
        private const float SIZE_FACTOR = 2f;

        [SerializeField] private Canvas worldCanvas = default;
        [SerializeField] private Canvas screenCanvas = default;
        [SerializeField] private RectTransform screenRectTransform = default;
        [SerializeField] private TooltipPool worldPool = default;
        [SerializeField] private TooltipPool screenPool = default;
        [SerializeField] private TooltipAnimation worldAnimation = default;
        [SerializeField] private TooltipAnimation screenAnimation = default;
        [SerializeField] private Vector2 screenOffset = default;
        [SerializeField] private IngameInfoBoxWidget infoBox = default;

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Responsible for subscribing to events
        /// </summary>
        public void OnEnable()
        {
            // Every subscription here has a matching removal in OnDisable. The events are static
            // and would otherwise keep calling into a disabled or destroyed controller.
            SceneInfoService.Register(this);
            
            LoadingService.SceneLoadingCompleted += OnLevelLoaded;

            TooltipService.TooltipDroped += OnDropTooltipBegin;
            TooltipService.InfoBoxVisible += OnInfoBoxShow;
            TooltipService.InfoBoxInvisible += OnInfoBoxHide;
        }

        /// <summary>
        /// Responsible for unsubscribing to events
        /// </summary>
        public void OnDisable()
        {
            SceneInfoService.Remove<TooltipController>();
            
            LoadingService.SceneLoadingCompleted -= OnLevelLoaded;

            TooltipService.TooltipDroped -= OnDropTooltipBegin;
            TooltipService.InfoBoxVisible -= OnInfoBoxShow;
            TooltipService.InfoBoxInvisible -= OnInfoBoxHide;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Method to define which camera the tooltip is gonna refer (screen or world)
        /// </summary>
        /// <param name="scene">Scene type.</param>
        private void OnLevelLoaded(SceneType scene)
        {
            // Runs after every scene load, so both canvases point at whatever cameras
            // CameraService holds for the new scene.
            worldCanvas.worldCamera = CameraService.MainCamera.Camera;
            screenCanvas.worldCamera = CameraService.UICamera.Camera;
        }

        /// <summary>
        /// Verifies whether is a tooltip that will be displayed in the world or on the screen
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="position">Position.</param>
        /// <param name="farmSpace">Farm space.</param>
        /// <param name="heightOffset">Height offset.</param>
        private void OnDropTooltipBegin(string text, Vector3 position, FarmSpaceType farmSpace, int heightOffset)
        {
            // Equal texts hash to the same id, so showing the same text again replaces the tooltip
            // already on screen.
            int id = Animator.StringToHash(text);
            // Must run before taking a new element, because GetElementFromPool adds it to
            // ActiveElements and the new tooltip would then be completed at once.
            VerifyUniqueness(id);

            if (farmSpace == FarmSpaceType.Worldspace)
            {
                var worldPellet = worldPool.GetElementFromPool();
                // A null element means nothing is shown for this drop.
                if (worldPellet != null)
                {
                    worldPellet.RectTransform.position = position;
                    // Forces the layout update so that the anchoredPosition read by GetWorldRect
                    // below reflects the position just set.
                    worldPellet.RectTransform.ForceUpdateRectTransforms();
                    worldPellet.Setup(id, text, farmSpace);
                    // When the animation completes, the tooltip goes back to its pool through
                    // OnDropTooltipEnd.
                    worldPellet.PlayAnimation(worldAnimation, heightOffset).OnComplete(() => OnDropTooltipEnd(worldPellet));

                    // The rect is raised by the height offset plus the fly height, which is where
                    // the tooltip ends up. Active tooltips overlapping that spot are finished
                    // early so tooltips never stack.
                    var worldRect = GetWorldRect(worldPellet);
                    worldRect.y += heightOffset + worldAnimation.FlyHeight;

                    for (int i = 0; i < worldPool.ActiveElements.Count; i++)
                    {
                        var element = worldPool.ActiveElements[i];
                        if (element != worldPellet && worldRect.Overlaps(GetWorldRect(element)))
                        {
                            element.CompleteAnimation(worldAnimation.SkipAnimation);
                        }
                    }
                }
            }
            else
            {
                var screenPellet = screenPool.GetElementFromPool();
                if (screenPellet != null)
                {
                    screenPellet.RectTransform.position = position;
                    screenPellet.RectTransform.ForceUpdateRectTransforms();

                    //It is Not exactly a magic number. It is a constant (SCALE_FACTOR)
                    //that is affecting the calculation of the size itself. 
                    var scaleFactor = screenCanvas.scaleFactor;
                    // Example: a scale factor of 0.5 gives 2, a factor of 2 gives 1 and a factor
                    // of 4 gives 0.5. The text size returned by Setup is divided by this value.
                    var SCALE_FACTOR = scaleFactor < 1f ? SIZE_FACTOR : SIZE_FACTOR / scaleFactor;

                    // Setup runs inside the argument list, so the text is set and measured before
                    // the bounds check and before the animation starts. The position is converted
                    // to screen pixels so it can be compared with the canvas pixel rect.
                    VerifyOutOfBounds(screenPellet.RectTransform, screenCanvas.pixelRect, screenPellet.Setup(id, text, farmSpace) / SCALE_FACTOR, screenCanvas.worldCamera.WorldToScreenPoint(position));
                    screenPellet.PlayAnimation(screenAnimation, heightOffset).OnComplete(() => OnDropTooltipEnd(screenPellet));

                    var screenRect = GetWorldRect(screenPellet);
                    screenRect.y += heightOffset + screenAnimation.FlyHeight;

                    for (int i = 0; i < screenPool.ActiveElements.Count; i++)
                    {
                        var element = screenPool.ActiveElements[i];
                        if (element != screenPellet && screenRect.Overlaps(GetScreenRect(element)))
                        {
                            element.CompleteAnimation(worldAnimation.SkipAnimation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the world rect.
        /// </summary>
        /// <returns>The world rect.</returns>
        /// <param name="component">Tooltip component for any delivery (spawn on the screen or in the world.</param>
        private static Rect GetWorldRect(TooltipComponent component)
        {
            var rectTransform = component.RectTransform;
            var position = rectTransform.anchoredPosition;
            var localScale = rectTransform.localScale;
            var size = rectTransform.sizeDelta;

            // The origin is the anchored position and the size is sizeDelta multiplied by the
            // local scale.
            return new Rect(position.x, position.y, size.x * localScale.x, size.y * localScale.y);
        }

        /// <summary>
        /// Gets the screen rect.
        /// </summary>
        /// <returns>The screen rect.</returns>
        /// <param name="component">Component tooltip that shall be spawned in the Screen.</param>
        private Rect GetScreenRect(TooltipComponent component)
        {
            var rectTransform = component.RectTransform;
            var position = rectTransform.anchoredPosition;
            var size = rectTransform.sizeDelta;
            var scale = screenCanvas.scaleFactor;

            // The size is divided by the canvas scale factor.
            return new Rect(position.x, position.y, size.x / scale, size.y / scale);
        }

        /// <summary>
        /// Checks if where is an active element similar to the passed one, so you can replace it with the new one.
        /// </summary>
        /// <param name="id">Identifier of the tooltip.</param>
        private void VerifyUniqueness(int id)
        {
            // Walks backwards so the loop stays valid if completing an element removes it from
            // ActiveElements.
            for (int i = worldPool.ActiveElements.Count - 1; i >= 0; i--)
            {
                var element = worldPool.ActiveElements[i];
                if (id == element.Id)
                {
                    element.CompleteAnimation(worldAnimation.SkipAnimation);
                }
            }

            for (int i = screenPool.ActiveElements.Count - 1; i >= 0; i--)
            {
                var element = screenPool.ActiveElements[i];
                if (id == element.Id)
                {
                    element.CompleteAnimation(screenAnimation.SkipAnimation);
                }
            }
        }

        /// <summary>
        /// Called after the animation happens to finish.
        /// </summary>
        /// <param name="tooltip">Instance of tooltip.</param>
        private void OnDropTooltipEnd(TooltipComponent tooltip)
        {
            // Elements are routed back by the FarmSpace given to Setup, so each one returns to the
            // pool it was taken from.
            if (tooltip != null)
            {
                if (tooltip.FarmSpace == FarmSpaceType.Worldspace)
                {
                    worldPool.ReturnToPool(tooltip);
                }
                else
                {
                    screenPool.ReturnToPool(tooltip);
                }
            }
        }

        /// <summary>
        /// Verifies if the tooltip is going off limit; if so, recalculate its X and Y position based on the offset
        /// </summary>
        /// <param name="rectTransform">Rect Transform.</param>
        /// <param name="canvasRect">Pixel Rect of the Screen's Canvas.</param>
        private void VerifyOutOfBounds(RectTransform rectTransform, Rect canvasRect, Vector2 textSize, Vector2 position)
        {
            // Works on copies and writes both values back, because anchoredPosition and sizeDelta
            // are value types.
            var anchoredPosition = rectTransform.anchoredPosition;
            var sizeDelta = rectTransform.sizeDelta;

            VerifyOutOfBounds(canvasRect, textSize, position, ref anchoredPosition, ref sizeDelta);

            rectTransform.anchoredPosition = anchoredPosition;
            rectTransform.sizeDelta = sizeDelta;
        }

        private void VerifyOutOfBounds(Rect canvasRect, Vector2 textSize, Vector2 position, ref Vector2 anchoredPosition, ref Vector2 sizeDelta)
        {
            // Shrinks the usable area by screenOffset on every side. Example: a width of 1080 with
            // an offset of 20 gives x = 20 and width = 1040.
            canvasRect.x += screenOffset.x;
            canvasRect.y += screenOffset.y;
            canvasRect.width -= screenOffset.x * 2f;
            canvasRect.height -= screenOffset.y * 2f;

            // Text wider than the usable area is clamped to that width.
            if (textSize.x > canvasRect.width)
            {
                sizeDelta.x = canvasRect.width;
            }

            // textSize is used as a half extent, with position ± textSize as the edges. Example: a
            // right limit of 1060, position 1000 and size 100 give 40, so the element moves left
            // by 40.
            var rightSideDifference = position.x + textSize.x - (canvasRect.x + canvasRect.width);
            var leftSideDifference = position.x - textSize.x - canvasRect.x;
            var topSideDifference = position.y + textSize.y - (canvasRect.y + canvasRect.height);
            var bottomSideDifference = position.y - textSize.y - canvasRect.y;

            if (rightSideDifference > 0f)
            {
                anchoredPosition.x -= rightSideDifference;
            }

            // Left and bottom are checked after right and top. If both sides overflow, both shifts
            // are applied.
            if (leftSideDifference < 0f)
            {
                anchoredPosition.x -= leftSideDifference;
            }

            if (topSideDifference > 0f)
            {
                anchoredPosition.y -= topSideDifference;
            }

            if (bottomSideDifference < 0f)
            {
                anchoredPosition.y -= bottomSideDifference;
            }
        }

        private void OnInfoBoxShow(string localizedText, Vector3 position, Vector2 offset, float maxWidth)
        {
            var groupSize = infoBox.SetText(localizedText);
            // Example: text 1200 wide with maxWidth 500 gives 3 lines, a width of 500 and a height
            // of three line heights. Empty text gives 0 lines and a height of 0.
            var lineCount = Mathf.CeilToInt(groupSize.x / maxWidth);

            groupSize.x = Mathf.Min(groupSize.x, maxWidth);
            groupSize.y = (groupSize.y * lineCount) + (0f * (lineCount - 1));
            infoBox.TextTransform.sizeDelta = groupSize;

            // Padding is added on both sides of the text.
            groupSize.x += infoBox.Padding.x * 2f;
            groupSize.y += infoBox.Padding.y * 2f;
            infoBox.GroupTransform.sizeDelta = groupSize;

            infoBox.GroupTransform.position = position;
            var anchoredPosition = infoBox.GroupTransform.anchoredPosition;
            // Shifts the box by half its size plus the offset, so positive offsets move it right
            // and up.
            anchoredPosition.x += (groupSize.x * 0.5f) + offset.x;
            anchoredPosition.y += (groupSize.y * 0.5f) + offset.y;

            // Half the group size is passed as the extent, because the bounds check treats the
            // size as a half extent.
            VerifyOutOfBounds(screenRectTransform.rect, groupSize / 2f, anchoredPosition, ref anchoredPosition, ref groupSize);
            infoBox.GroupTransform.anchoredPosition = anchoredPosition;

            infoBox.Show();
        }

        private void OnInfoBoxHide(float delay)
        {
            infoBox.Hide(delay);
        }

        #endregion

        #endregion
    }
}
