using DG.Tweening;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The client equivalent to <see cref="Generated.Protobuf.TutorialAppearance"/>
    /// </summary>
    public class TutorialArrowPanelProperties : IUIProperties
    {
        public   bool               AutoClose;
        public   SpriteTransformWidget Arrow;
        public   AnchorPresets      Anchor;
        /// <summary>
        /// The Arrow is moved to the position of the Arrow widget
        /// </summary>
        public   TweenAnimation MoveAnimation;
        /// <summary>
        /// The Arrow is rotated to the rotation of the Arrow widget
        /// </summary>
        public   TweenAnimation RotationAnimation;

        /// <summary>
        /// The default arrow is centred, closes itself and animates moves and rotations over 0.1
        /// seconds with linear easing.
        /// </summary>
        public static TutorialArrowPanelProperties CreateDefault()
        {
            var defaultTutorialProperties = new TutorialArrowPanelProperties
            {
                Arrow           = new SpriteTransformWidget(),
                Anchor          = AnchorPresets.MiddleCenter,
                MoveAnimation   = new TweenAnimation(),
                AutoClose       = true
            };
            defaultTutorialProperties.MoveAnimation.SetVariables(.1f, Ease.Linear);
            // RotationAnimation is set after the object initializer because it is not in the
            // initializer.
            defaultTutorialProperties.RotationAnimation = new TweenAnimation();
            defaultTutorialProperties.RotationAnimation.SetVariables(.1f, Ease.Linear);
            
            return defaultTutorialProperties;
        }
    }
}
