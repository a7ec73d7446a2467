/*
 * Decorator keeping a UI Slider in step with the wrapped widget: setters pass through and then
 * copy the clamped range or value onto the slider, while slider drags go to the wrapped widget.
 * The wrapped widget's ValueChanged writes the clamped result back to the slider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class SliderSelectValueWidget : BasicSelectValueWidgetDecorator
    {
        Slider slider;
        
        public SliderSelectValueWidget(ISelectValueWidget targetWidget, Slider slider) : base(targetWidget)
        {
            this.slider = slider;
            // The base constructor subscribed first, so listeners of this widget hear a change
            // before the slider is updated.
            targetWidget.ValueChanged += OnValueChanged;
            slider.onValueChanged.AddListener(OnSliderValueChanged);
        }

        #region ISelectValueWidget
        public override void Setup(float minValue, float maxValue, float selectedValue)
        {
            base.Setup(minValue, maxValue, selectedValue);
            // The range is set before the value; the slider clamps the value to its current
            // range, so the selected value is kept aside and applied once the range is in place.
            float value = SelectedValue;
            slider.minValue = MinValue;
            slider.maxValue = MaxValue;
            slider.value = value;
            
            CheckEnabled();
        }

        void CheckEnabled()
        {
            // E.g. min 5 and max 5 leave nothing to drag, so the slider is disabled.
            slider.enabled = MinValue < MaxValue;
        }

        public override void SetMinValue(float minValue)
        {
            base.SetMinValue(minValue);
            slider.minValue = MinValue;
            CheckEnabled();
        }

        public override void SetMaxValue(float maxValue)
        {
            base.SetMaxValue(maxValue);
            slider.maxValue = MaxValue;
            CheckEnabled();
        }

        public override void SetSelectedValue(float selectedValue)
        {
            base.SetSelectedValue(selectedValue);
            slider.value = SelectedValue;
        }
        #endregion

        void OnValueChanged(SelectedValueChangedVO valueChangedVO)
        {
            slider.value = valueChangedVO.NewValue;
        }

        /// <summary>
        /// The drag value goes down the chain so the wrapped widget clamps and dispatches it, and
        /// OnValueChanged then writes the result back.
        /// </summary>
        void OnSliderValueChanged(float value)
        {
            // Execute from target base
            targetWidget.SetSelectedValue(value);
        }
        
        /// <summary>
        /// Destroys the slider's GameObject as well, so the decorator cannot be used after this
        /// call.
        /// </summary>
        public override void Destroy()
        {
            slider.onValueChanged.RemoveListener(OnSliderValueChanged);
            targetWidget.ValueChanged -= OnValueChanged;
            Object.Destroy(slider.gameObject);
            slider = null;
        }
    }
}
