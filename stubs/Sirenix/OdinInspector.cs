// Stand-in for Odin Inspector (Sirenix.OdinInspector): editor-only attributes, with no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small = 0, Medium = 22, Large = 31, Gigantic = 62 }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        /// <summary>
        /// The size and name are dropped in this stub, while Odin keeps them on the attribute for
        /// the button it draws.
        /// </summary>
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
        public ButtonAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideInEditorModeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0) { } }

    [AttributeUsage(AttributeTargets.All)]
    public class MinMaxSliderAttribute : Attribute { public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { } }

    [AttributeUsage(AttributeTargets.All)]
    public class SystemTypeAttribute : Attribute { }
}
