/*
 * Opens the tutorial arrow panel on the Tutorial layer, passing the arrow's transform values, its
 * canvas anchor, and its move and rotation tweens. It sets no trigger and Exit leaves the panel
 * open, so the arrow stays into the following steps until that panel is closed.
 */
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowArrowAction : ATutorialAction
    {
        [SerializeField, Tooltip("The arrow transform values")]
        private SpriteTransformWidget arrow;

        [SerializeField, Tooltip("The anchor of the arrow where it is anchored in the canvas")]
        private AnchorPresets anchor;

        [SerializeField, Tooltip("The movement animation")]
        private TweenAnimation moveAnimation;

        [SerializeField, Tooltip("The rotation animation")]
        private TweenAnimation rotationAnimation;

        protected override void Enter()
        {
            UIService.OpenPanel(new OpenPanelVO(new ScreenIdentifier(PanelType.TutorialArrowPanel, "Default"), PanelLayerType.Tutorial,
                new TutorialArrowPanelProperties
                {
                    Arrow = arrow,
                    Anchor = anchor,
                    MoveAnimation = moveAnimation,
                    RotationAnimation = rotationAnimation
                }));
        }

        protected override void Exit()
        {
        }
    }
}
