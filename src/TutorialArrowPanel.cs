/*
 * Shows a tutorial arrow, a SkeletonGraphic instance created on Load from the
 * TutorialPanelDefinition prefab. Each properties update re-anchors the panel while keeping the
 * arrow where it was, then rotates, moves and scales it, tweening when a duration is set. With
 * AutoClose, it listens to UIService open and close events and closes itself when any other screen
 * opens or closes. Those subscriptions are removed before each update and on Hide.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Used to show an Arrow in the game. The Arrow could either point to a element or provide a direction
    /// </summary>
    public class TutorialArrowPanel : APanelView<TutorialArrowPanelProperties>
    {
        [SerializeField]
        private RectTransform arrowParent;
        
        /// <summary>
        /// Created in Load and destroyed in Unload; Show, Hide and the update methods expect it to
        /// exist.
        /// </summary>
        private SkeletonGraphic arrowInstance;

        public override void Load()
        {
            // Definition must be a TutorialPanelDefinition, or this cast throws
            // InvalidCastException.
            var definition = (TutorialPanelDefinition)this.Definition;
            this.arrowInstance = GameObject.Instantiate(definition.ArrowPrefab, this.arrowParent);
        }

        public override void Show()
        {
            this.arrowInstance.gameObject.SetActive(true);
        }

        public override void Hide()
        {
            this.arrowInstance.gameObject.SetActive(false);
            // Undoes the subscriptions made in PropertiesUpdated when AutoClose is set.
            if (oldProperties.AutoClose)
            {
                UIService.DialogOpened  -= OnScreenOpened;
                UIService.PanelOpened   -= OnScreenOpened;
                UIService.DialogClosed  -= OnScreenClosed;
                UIService.PanelClosed   -= OnScreenClosed;
            }
        }

        public override void Unload()
        {
            if (arrowInstance != null)
            {
                GameObject.Destroy(arrowInstance.gameObject);
                arrowInstance = null;
            }
        }

        protected override void PropertiesUpdated(TutorialArrowPanelProperties newProperties)
        {
            // Unsubscribing first keeps handlers from stacking up across repeated updates;
            // removing a delegate that was never added does nothing.
            if (oldProperties != null && oldProperties.AutoClose)
            {
                UIService.DialogOpened  -= OnScreenOpened;
                UIService.PanelOpened   -= OnScreenOpened;
                UIService.DialogClosed  -= OnScreenClosed;
                UIService.PanelClosed   -= OnScreenClosed;
            }
            var parentTransform = (RectTransform)this.transform;
            var arrowTransform  = (RectTransform)this.arrowInstance.transform;
            // SetAnchor moves the panel, so the arrow's world position is saved and restored to
            // keep it visually in place before moving.
            var anchoredPosition = arrowTransform.position;
            var arrow            = newProperties.Arrow;
            
            parentTransform.SetAnchor(newProperties.Anchor, 0, 0);
            arrowTransform.position = anchoredPosition;
            RotateArrow(arrow.Rotation, newProperties.RotationAnimation);
            MoveArrow(arrow.Position, newProperties.MoveAnimation);
            arrowTransform.localScale = arrow.Scale;

            
            if (newProperties.AutoClose)
            {
                UIService.DialogOpened  += OnScreenOpened;
                UIService.PanelOpened   += OnScreenOpened;
                UIService.DialogClosed  += OnScreenClosed;
                UIService.PanelClosed   += OnScreenClosed;
            }
        }

        /// <summary>
        /// A running tween is completed first, jumping to its end, before the new one starts. With
        /// Duration above zero the SkeletonGraphic is disabled until the tween finishes; for
        /// example 0.1 with Ease.Linear reaches the target in 0.1 seconds. Otherwise
        /// anchoredPosition is set at once.
        /// </summary>
        private void MoveArrow(Vector3 position, TweenAnimation tween)
        {
            var arrowTransform = (RectTransform)this.arrowInstance.transform;
            if (tween.IsPlaying)
                tween.Tween.Complete();
            
            if (tween.Duration > 0)
            {
                this.arrowInstance.enabled = false;
                // The Vector3 converts implicitly to Vector2 for DOAnchorPos, so z is dropped.
                tween.Tween = arrowTransform.DOAnchorPos(position, tween.Duration).SetEase(tween.Ease)
                    .OnComplete(() => this.arrowInstance.enabled = true);
            }
            else
                arrowTransform.anchoredPosition = position;
        }

        /// <summary>
        /// Same pattern as MoveArrow, tweening world rotation to the quaternion's Euler angles.
        /// </summary>
        private void RotateArrow(Quaternion rotation, TweenAnimation tween)
        {
            var arrowTransform = (RectTransform)this.arrowInstance.transform;
            if (tween.IsPlaying)
                tween.Tween.Complete();
            
            if (tween.Duration > 0)
            {
                this.arrowInstance.enabled = false;
                tween.Tween = arrowTransform.DORotate(rotation.eulerAngles, tween.Duration).SetEase(tween.Ease)
                    .OnComplete(() => this.arrowInstance.enabled = true);
            }
            else
                arrowTransform.rotation = rotation;
        }

        
        /// <summary>
        /// Screens sharing this panel's AssetId are ignored, so only other screens trigger the
        /// close.
        /// </summary>
        private void OnScreenOpened(ScreenIdentifier screenIdentifier)
        {
            if (screenIdentifier.AssetId == ScreenId.AssetId)
                return;
            ClosePanel();
        }

        private void OnScreenClosed(ScreenIdentifier screenIdentifier)
        {         
            if (screenIdentifier.AssetId == ScreenId.AssetId)
                return;
            ClosePanel();
        }
    } 
}
