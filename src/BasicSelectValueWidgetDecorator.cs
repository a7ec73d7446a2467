/*
 * Base for decorators around an ISelectValueWidget: range and selection reads come from the
 * wrapped widget, the setters forward to it, and its ValueChanged is re-raised on this object's
 * own ValueChanged. Decorators can wrap one another, so a call travels down the chain to the
 * innermost widget and the change event travels back up.
 */
using System;

namespace PELSALIA.AoK
{
    public abstract class BasicSelectValueWidgetDecorator : ISelectValueWidget
    {
        protected readonly ISelectValueWidget targetWidget;

        public abstract void Destroy();

        protected BasicSelectValueWidgetDecorator(ISelectValueWidget targetWidget)
        {
            this.targetWidget = targetWidget;
            // Subscribing in the constructor means listeners on the decorator also hear changes
            // made directly on the wrapped widget.
            this.targetWidget.ValueChanged += OnValueChanged;
        }

        #region ISelectValueWidget
        public Action<SelectedValueChangedVO> ValueChanged { get; set; }
        public float MinValue => targetWidget.MinValue;
        public float MaxValue => targetWidget.MaxValue;
        public float SelectedValue => targetWidget.SelectedValue;
        
        public virtual void Setup(float minValue, float maxValue, float selectedValue)
        {
            targetWidget.Setup(minValue, maxValue, selectedValue);
        }

        public virtual void SetMinValue(float minValue)
        {
            targetWidget.SetMinValue(minValue);
        }

        public virtual void SetMaxValue(float maxValue)
        {
            targetWidget.SetMaxValue(maxValue);
        }

        public virtual void SetSelectedValue(float selectedValue)
        {
            targetWidget.SetSelectedValue(selectedValue);
        }
        
        #endregion
        
        private void OnValueChanged(SelectedValueChangedVO valueChangedVO)
        {
            ValueChanged?.Invoke(valueChangedVO);
        }
    }
}
