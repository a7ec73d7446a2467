/*
 * Shows the advisor speech bubble panel. PropertiesUpdated places and scales it and hands the
 * advisor data to the widget. Show attaches the click handler that pages through the text and Hide
 * detaches it, so the two are meant to be called in pairs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class AdvisorPanel : APanelView<AdvisorPanelProperties>
    {
        [SerializeField]
        private AdvisiorTeachingWidget advisorWidget = default(AdvisiorTeachingWidget);

        [SerializeField]
        private Button textHitArea = null;
        [SerializeField]
        private Image speechArrowImage = null;

        public override void Load()
        {
        }

        public override void Show()
        {
            textHitArea.onClick.AddListener(OnTextClicked);
        }

        public override void Hide()
        {
            textHitArea.onClick.RemoveListener(OnTextClicked);
        }

        public override void Unload()
        {
        }

        protected override void PropertiesUpdated(AdvisorPanelProperties newProperties)
        {
            var rectTransform = (RectTransform) transform;
            rectTransform.SetAnchor(newProperties.Anchor);

            // Because we use the anchor we must set the pos after
            rectTransform.anchoredPosition = newProperties.AnchoredPosition;
            // Size is applied as the scale, not as the rect size, so (1,1,1) keeps the prefab's
            // own dimensions.
            rectTransform.localScale = newProperties.Size;
            advisorWidget.Setup(newProperties.Advisor);
            // The speech arrow appears only when the advisor has a picture name; a null or empty
            // name hides it.
            speechArrowImage.gameObject.SetActive(!string.IsNullOrEmpty(newProperties.Advisor.AdvisorPicName));

            // only reset Paging for new Advisor instances
            advisorWidget.ResetPaging();
        }

        /// <summary>
        /// A click on the last page does nothing, and this handler never closes the panel or
        /// advances the tutorial.
        /// </summary>
        private void OnTextClicked()
        {
            if (advisorWidget.HasContentAnotherPage())
            {
                advisorWidget.ShowNextTextPage();
            }
        }
    }
}
