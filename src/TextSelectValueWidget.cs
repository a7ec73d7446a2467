/*
 * Decorator that shows the selected value as localized number text and refreshes it whenever the
 * wrapped widget raises ValueChanged.
 */
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class TextSelectValueWidget : BasicSelectValueWidgetDecorator
    {
        private readonly TMP_Text textField;
        
        public TextSelectValueWidget(ISelectValueWidget targetWidget, TMP_Text text) : base(targetWidget)
        {
            textField = text;
            targetWidget.ValueChanged += OnValueChanged;
        }

        #region ISelectValueWidget
        /// <inheritdoc />
        public override void Setup(float minValue, float maxValue, float selectedValue)
        {
            base.Setup(minValue, maxValue, selectedValue);
            // Setup on the basic widget raises no ValueChanged, so the text is written here.
            textField.text = Localize.Number(SelectedValue);
        }

        /// <inheritdoc />
        public override void Destroy()
        {
            // Removes the text field's GameObject, so the decorator is unusable after this call.
            GameObject.Destroy(textField.gameObject);
            targetWidget.ValueChanged -= OnValueChanged;
        }
        #endregion

        private void OnValueChanged(SelectedValueChangedVO changeVO)
        {
            textField.text = Localize.Number(targetWidget.SelectedValue);
        }
    }
}
