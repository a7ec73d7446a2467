/*
 * Shows a value as a horizontal fill with optional text. SetProgress stores the value, with a new
 * range if one is given, and then calls UpdateView. UpdateView pins fillRect's left anchor to 0,
 * moves its right anchor to the normalized value, and formats progressText according to
 * progressType. Changing minValue, maxValue or inverseValue redraws nothing until the next
 * SetProgress.
 */
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Horizontal bar whose fill shows value between minValue and maxValue; the optional text shows
    /// the value as progressType says.
    /// </summary>
    public class Progressbar : MonoBehaviour
    {
        public RectTransform fillRect;
        public TMP_Text progressText;
        public ProgressType progressType = ProgressType.None;
        public double minValue;
        public double maxValue = 1;
        [Tooltip("Fill the part from the value to the maximum instead")]
        public bool inverseValue;

        /// <summary>
        /// Private and not serialized, so it starts at 0 and changes only through SetProgress.
        /// </summary>
        double value;

        /// <summary>
        /// Keeps the range set before.
        /// </summary>
        public void SetProgress(double current)
        {
            value = current;
            UpdateView();
        }

        public void SetProgress(double current, double max, double min = 0)
        {
            minValue = min;
            maxValue = max;
            SetProgress(current);
        }

        /// <summary>
        /// Clamped to 0..1; an empty range counts as full.
        /// </summary>
        float NormalizedValue
        {
            get
            {
                double range = maxValue - minValue;
                // Min 10, max 30 and value 25 give 0.75. A value of 40 clamps to 1. When max
                // equals min the result is 1, with no division. With inverseValue set, 0.75
                // becomes 0.25.
                float normalized = range > 0 ? Mathf.Clamp01((float) ((value - minValue) / range)) : 1f;
                return inverseValue ? 1f - normalized : normalized;
            }
        }

        void UpdateView()
        {
            if (fillRect != null)
            {
                // Only the x anchors change; the y anchors keep their values, so the fill's height
                // is unaffected.
                fillRect.anchorMin = new Vector2(0f, fillRect.anchorMin.y);
                fillRect.anchorMax = new Vector2(NormalizedValue, fillRect.anchorMax.y);
            }

            if (progressText == null)
            {
                return;
            }

            switch (progressType)
            {
                case ProgressType.Number:
                case ProgressType.Task:
                    // Shows value against maxValue, each passed to Localize.Number with 0;
                    // minValue is not shown.
                    progressText.text = Localize.Text("value_proportional_value", Localize.Number(value, 0), Localize.Number(maxValue, 0));
                    break;
                case ProgressType.Duration:
                    progressText.text = Localize.Duration((float) value);
                    break;
                case ProgressType.Percentage:
                    // Uses the normalized value, so the text follows the range and inverseValue:
                    // 25 in a range of 10 to 30 passes 0.75.
                    progressText.text = Localize.Percentage(NormalizedValue);
                    break;
                default:
                    // None, and any type not listed above, clears the text.
                    progressText.text = string.Empty;
                    break;
            }
        }
    }
}
