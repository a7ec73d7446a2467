/*
 * Wraps a slider and two resource attribute widgets for a donation input and output, plus a lock
 * overlay with a tooltip. Load builds the slider's value widget, which Show, Hide, Setup,
 * GetSelectedValue and Unload all use, so Load must run first. Show and Hide attach and detach the
 * slider and tooltip handlers as a pair. Slider changes are passed on through
 * SelectedValueChanged, while the tooltips read resource descriptions from balancing data.
 */
namespace PELSALIA.AoK {
    using System;
    using Core.Localization;
    using PELSALIA.AoK.Generated.Balancing;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class DonateInputOutputWidget {
        public event Action<SelectedValueChangedVO> SelectedValueChanged;

        [SerializeField]
        private Slider slider;

        [SerializeField]
        private AttributeWidget inputWidget;
        [SerializeField]
        private AttributeWidget outputWidget;

        [SerializeField]
        private InfoButton lockBtn;
        [SerializeField]
        private GameObject lockBackground;
        [SerializeField]
        private GameObject lockIcon;

        private ISelectValueWidget selectInputAmountWidget;
        private string lockReason;

        public void Load() {
            // Until this runs selectInputAmountWidget is null, and after Unload it is null again.
            selectInputAmountWidget = new BasicSelectValueWidget().AddSlider(slider);
        }

        public void Unload() {
            selectInputAmountWidget.Destroy();
            selectInputAmountWidget = null;
        }

        public void Show() {
            // C# events keep duplicate subscriptions, so calling Show twice without Hide would
            // fire each handler twice.
            selectInputAmountWidget.ValueChanged += OnSelectedValueChanged;

            inputWidget.TooltipButtonEnter += OnInputTooltipEnter;
            inputWidget.TooltipButtonExit += OnTooltipExit;
            outputWidget.TooltipButtonEnter += OnOutputTooltipEnter;
            outputWidget.TooltipButtonExit += OnTooltipExit;

            lockBtn.Enter += OnLockTooltipEnter;
            lockBtn.Exit += OnExitTooltip;
        }

        public void Hide() {
            selectInputAmountWidget.ValueChanged -= OnSelectedValueChanged;

            inputWidget.TooltipButtonEnter -= OnInputTooltipEnter;
            inputWidget.TooltipButtonExit -= OnTooltipExit;
            outputWidget.TooltipButtonEnter -= OnOutputTooltipEnter;
            outputWidget.TooltipButtonExit -= OnTooltipExit;

            lockBtn.Enter -= OnLockTooltipEnter;
            lockBtn.Exit -= OnExitTooltip;
        }

        public void Setup(float sliderMin, float sliderMax, float sliderSelected, string inputIcon, string outputIcon) {
            selectInputAmountWidget.Setup(sliderMin, sliderMax, sliderSelected);
            // Both value texts reset to a localized zero; callers update them later through
            // SetTexts.
            inputWidget.Setup(inputIcon, Localize.Number(0d));
            outputWidget.Setup(outputIcon, Localize.Number(0d));
        }

        public void SetLock(bool locked, string lockReasonText = null) {
            lockBackground.SetActive(locked);
            lockIcon.SetActive(locked);
            // With the default argument the stored reason is null, and that null is what the lock
            // tooltip later passes to ShowInfoBox.
            lockReason = lockReasonText;
        }

        public void SetTexts(string inputText, string outputText) {
            inputWidget.SetTextValue(inputText);
            outputWidget.SetTextValue(outputText);
        }

        public float GetSelectedValue() {
            return selectInputAmountWidget.SelectedValue;
        }

        /// <summary>
        /// Two exit handlers exist because the attribute widgets' exit event carries an id while
        /// the lock button's does not; both simply hide the info box.
        /// </summary>
        private static void OnTooltipExit(int id) {
            TooltipService.HideInfoBox();
        }

        private static void OnExitTooltip() {
            TooltipService.HideInfoBox();
        }

        private void OnInputTooltipEnter(int id) {
            // The id from the widget's event is used as the key for the resource balancing entry
            // whose localized description fills the tooltip.
            var resourceData = BalancingDataService.GetBalancingData<resourceType>(id);
            TooltipService.ShowInfoBox(Localize.Text(resourceData.descLocakey), inputWidget.GetPosition(), TooltipService.TopRightInfoBoxOffset);
        }

        private void OnOutputTooltipEnter(int id) {
            var resourceData = BalancingDataService.GetBalancingData<resourceType>(id);
            TooltipService.ShowInfoBox(Localize.Text(resourceData.descLocakey), outputWidget.GetPosition(), TooltipService.TopRightInfoBoxOffset);
        }

        private void OnLockTooltipEnter() {
            TooltipService.ShowInfoBox(lockReason, lockBtn.transform.position, TooltipService.TopRightInfoBoxOffset);
        }

        private void OnSelectedValueChanged(SelectedValueChangedVO selectedValueChangedVO) {
            SelectedValueChanged.Dispatch(selectedValueChangedVO);
        }
    }
}
