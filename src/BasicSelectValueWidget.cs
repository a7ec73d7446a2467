/*
 * Holds a float range and a selected value kept inside it, with no UI of its own; decorators wrap
 * it to mirror the value on sliders or text. Setup only stores clamped values, while
 * SetSelectedValue raises ValueChanged, as do the min and max setters when they push the selection
 * inside the new bound.
 */
using System;

namespace PELSALIA.AoK {
public class BasicSelectValueWidget : ISelectValueWidget {
    #region ISelectValueWidget
    public float MinValue { get; private set; }
    public float MaxValue { get; private set; }
    public float SelectedValue { get; private set; }
    public Action<SelectedValueChangedVO> ValueChanged { get; set; }
    
    /// <summary>
    /// A max below min is raised to min, so Setup(10, 4, 7) stores a range of 10 to 10 and selects
    /// 10.
    /// </summary>
    public void Setup(float minValue, float maxValue, float selectedValue) {
        MinValue = minValue;
        if (maxValue < minValue) {
            maxValue = minValue;
        }
        MaxValue = maxValue;

        if (selectedValue < minValue) {
            SelectedValue = minValue;
        } else if (selectedValue > maxValue) {
            SelectedValue = maxValue;
        } else {
            SelectedValue = selectedValue;
        }
    }

    /// <summary>
    /// Only the lower bound moves; e.g. raising min from 0 to 3 with 1 selected moves the selection
    /// to 3 and dispatches it.
    /// </summary>
    public void SetMinValue(float minValue) {
        MinValue = minValue;
        if (SelectedValue < minValue) {
            SetSelectedValue(minValue);
        }
    }

    public void SetMaxValue(float maxValue) {
        MaxValue = maxValue;
        if(SelectedValue > maxValue) {
            SetSelectedValue(maxValue);
        }
    }

    public void SetSelectedValue(float selectedValue) {
        var newVO = new SelectedValueChangedVO();
        if (selectedValue < MinValue) {
            SelectedValue = MinValue;
        } else if (selectedValue > MaxValue) {
            SelectedValue = MaxValue;
        } else {
            SelectedValue = selectedValue;
        }

        newVO.NewValue = SelectedValue;
        ValueChanged.Dispatch(newVO);
    }

    public void Destroy() { }
    #endregion
}
}
