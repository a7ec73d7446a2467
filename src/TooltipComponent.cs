/*
 * Defines tooltip timing settings and a pooled tooltip that shows a text, floats it upward and
 * fades it in and out as one DOTween sequence. Setup runs first: it records the id and farm space,
 * makes the text transparent and sizes it to fit. PlayAnimation then builds the sequence from a
 * TooltipAnimation, and CompleteAnimation can jump the running sequence forward.
 */
using PELSALIA.AoK;
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Inspector values for one tooltip animation; each delay is a start time in seconds within the
    /// sequence.
    /// </summary>
    [System.Serializable]
    public struct TooltipAnimation
    {
        [Header("Move")]
        [SerializeField]
        [Tooltip("The minimum value of the text for fade out")]
        private float fadeMin;

        [SerializeField]
        [Tooltip("The maximum value of the text for fade in")]
        private float fadeMax;

        [SerializeField]
        [Tooltip("The duration of the visible text alpha fade")]
        private float fadeInDuration;

        [SerializeField]
        [Tooltip("The duration of the invisible text alpha fade")]
        private float fadeOutDuration;

        [SerializeField]
        [Tooltip("Time when the visible alpha fade starts")]
        private float fadeInDelay;

        [SerializeField]
        [Tooltip("Time when the invisible alpha fade starts")]
        private float fadeOutDelay;

        [SerializeField]
        [Tooltip("The time when the fly starts")]
        private float flyDelay;

        [SerializeField]
        [Tooltip("The duration of the fly")]
        private float flyDuration;

        [SerializeField]
        [Tooltip("The height of the flight")]
        private float flyHeight;

        [SerializeField]
        [Tooltip("Jump to the time of the animation")]
        private float skipAnimation;

        public float FadeMin => fadeMin;

        public float FadeMax => fadeMax;

        public float FadeInDuration => fadeInDuration;

        public float FadeOutDuration => fadeOutDuration;

        public float FadeInDelay => fadeInDelay;

        public float FadeOutDelay => fadeOutDelay;

        public float FlyDelay => flyDelay;

        public float FlyDuration => flyDuration;

        public float FlyHeight => flyHeight;

        public float SkipAnimation => skipAnimation;
    }

    public class TooltipComponent : AGameObjectPoolable
    {
        [SerializeField]
        [Tooltip("The text to show the tooltip")]
        private TMP_Text text;

        private RectTransform rectTransform;
        private Tween tween;

        public FarmSpaceType FarmSpace { get; private set; }

        public int Id { get; private set; }

        public Vector2 Setup(int id, string localizedText, FarmSpaceType farmSpace)
        {
            Id = id;
            FarmSpace = farmSpace;

            // Alpha 0 keeps the text invisible until the fade-in of PlayAnimation.
            if (text != null)
            {
                var color = text.color;
                color.a = 0f;
                text.color = color;
                text.text = localizedText;

                var size = text.GetPreferredValues(localizedText);

                // The text rect is sized to its preferred size, and that size is returned for
                // layout; without a text component the result is Vector2.zero.
                text.rectTransform.sizeDelta = size;
                return size;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// Each part is inserted at an absolute time, so the fade-in, flight and fade-out run on
        /// their own clocks and may overlap. For example, a fade-in at 0 for 0.2, a flight at 0 for
        /// 1 and a fade-out at 0.8 for 0.2 give a one-second sequence.
        /// </summary>
        public Tween PlayAnimation(TooltipAnimation tooltipAnimation, int heightOffset)
        {
            var move = DOTween.Sequence();

            move.Insert(tooltipAnimation.FadeInDelay, text.DOFade(tooltipAnimation.FadeMax, tooltipAnimation.FadeInDuration));

            // The target is fixed when the sequence is built: anchored y 100, flyHeight 50 and
            // heightOffset 20 move the tooltip to 170.
            move.Insert(tooltipAnimation.FlyDelay, RectTransform.DOAnchorPosY(RectTransform.anchoredPosition.y + tooltipAnimation.FlyHeight + heightOffset, tooltipAnimation.FlyDuration));

            move.Insert(tooltipAnimation.FadeOutDelay, text.DOFade(tooltipAnimation.FadeMin, tooltipAnimation.FadeOutDuration));

            return tween = move;
        }

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null) rectTransform = (RectTransform)transform;
                return rectTransform;
            }
        }

        /// <summary>
        /// Only moves forward: a sequence that is not playing, or is already past time, is left
        /// alone. Otherwise it jumps to time, applying every tween up to that point, and keeps
        /// playing.
        /// </summary>
        public void CompleteAnimation(float time)
        {
            if (IsPlaying && tween.fullPosition < time)
            {
                tween.Goto(time, true);
            }
        }

        private bool IsPlaying => tween != null && tween.IsPlaying();
    }
}
