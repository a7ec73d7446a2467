/*
 * Three behaviour-tree action tasks for intro sequences: a panel that slides into place and then
 * reveals a tap-to-continue panel, a spotlight placed over a world point, and a stop for the
 * looping sound effect. Only the slide action finishes later, in its tween callback; the other two
 * end at once.
 */
using DG.Tweening;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Category("AoK")]
    public class TweenPanelAction : ActionTask<RectTransform>
    {
        public BBParameter<float> SlideAnimationDuration;
        public BBParameter<bool> FromRightSide;
        public BBParameter<GameObject> TapToContinuePanel;
        protected override void OnExecute()
        {
            var originalPosition = agent.anchoredPosition;
            var width = agent.rect.width;
            // The start is one panel width to the right or left of the authored position: a width
            // of 800 at x 0 starts at 800 or -800, then tweens back to 0.
            var startPosition = FromRightSide.value ? originalPosition + new Vector2(width, 0) : originalPosition - new Vector2(width, 0);

            // Start behind screen
            agent.anchoredPosition = startPosition;
            agent.gameObject.SetActive(true);

            // The action keeps running until the tween finishes, because ending happens in the
            // completion callback.
            agent.DOAnchorPos(originalPosition, SlideAnimationDuration.value)
                .OnComplete(ShowTapToContinuePanel);
        }

        private void ShowTapToContinuePanel()
        {
            TapToContinuePanel.value.SetActive(true);
            EndAction(success: true);
        }
    }

    [Category("AoK")]
    public class ShowIntroSpotlightAction : ActionTask
    {
        public BBParameter<GameObject> SpotlightPanel;
        public BBParameter<RectTransform> Spotlight;
        public BBParameter<Vector3> SpotlightTarget;
        public BBParameter<Canvas> Canvas;
        public BBParameter<Camera> IntroCamera;
        protected override void OnExecute()
        {
            var monster = SpotlightTarget.value;
            Spotlight.value.anchoredPosition = Canvas.value.WorldToCanvas(monster, IntroCamera.value);
            SpotlightPanel.value.SetActive(true);
            EndAction(true);
        }
    }

    [Category("AoK")]
    public class StopSoundLoopAction : ActionTask
    {
        public bool Fade;
        protected override void OnExecute()
        {
            AudioService.StopLoopSfx(Fade);
            EndAction(true);
        }
    }
}
