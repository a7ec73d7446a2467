/*
 * Serializable helper for an info box that sets its text, reports the text's preferred size and
 * fades the box in and out with DOTween on its canvas group. Show and Hide share one tween field,
 * so each call stops a running fade before starting its own. The transform and game object lookups
 * are cached on first use.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    [System.Serializable]
    public class IngameInfoBoxWidget
    {
        [SerializeField]
        private TMP_Text descriptionText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Tween tween;

        [SerializeField]
        private float fadeDuration;

        [SerializeField]
        private Vector2 PaddingPreset;

        private RectTransform groupTransform;
        private RectTransform textTransform;
        private GameObject textGameObject;

        /// <summary>
        /// Returns the size the text wants so the caller can size the box, or Vector2.zero when
        /// there is no text component.
        /// </summary>
        public Vector2 SetText(string localizedText)
        {
            if(descriptionText != null)
            {
                descriptionText.text = localizedText;
                var size = descriptionText.GetPreferredValues(localizedText);
                return size;
            }

            return Vector2.zero;
        }

        private bool IsPlaying => tween != null && tween.IsPlaying();

        public RectTransform GroupTransform
        {
            get
            {
                if (groupTransform == null) groupTransform = canvasGroup.transform as RectTransform;
                return groupTransform;
            }
        }

        public RectTransform TextTransform
        {
            get
            {
                if (textTransform == null) textTransform = descriptionText.rectTransform;
                return textTransform;
            }
        }

        private GameObject TextGameObject
        {
            get
            {
                if (textGameObject == null) textGameObject = descriptionText.gameObject;
                return textGameObject;
            }
        }

        /// <summary>
        /// Fades the box in from its current alpha; a running fade is stopped.
        /// </summary>
        public void Show()
        {
            // Killing a tween does not complete it, so a pending Hide's OnComplete cannot
            // deactivate the text after it is shown again.
            if (IsPlaying) tween.Kill();
            TextGameObject.SetActive(true);
            tween = canvasGroup.DOFade(1f, fadeDuration);
        }

        /// <summary>
        /// Fades the box out after delay seconds and then hides the text.
        /// </summary>
        public void Hide(float delay)
        {
            if (IsPlaying) tween.Kill();
            // With delay 0.5 and fadeDuration 0.3, the box is fully transparent after 0.8 seconds,
            // and the text is deactivated at that moment.
            tween = canvasGroup.DOFade(0f, fadeDuration).SetDelay(delay).OnComplete(() => TextGameObject.SetActive(false));
        }

        public Vector2 Padding => PaddingPreset;
    }
}
