/*
 * Each method wraps the widget in a new decorator and returns it, so calls chain, e.g.
 * widget.AddSlider(s).AddTextField(t), and callers must keep the returned object.
 */
using TMPro;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public static class ISelectWidgetExtension
    {
        public static ISelectValueWidget AddSlider(this ISelectValueWidget widget, Slider slider)
            => new SliderSelectValueWidget(widget, slider);

        public static ISelectValueWidget AddTextField(this ISelectValueWidget widget, TMP_Text textField)
            => new TextSelectValueWidget(widget, textField);
    }
}
