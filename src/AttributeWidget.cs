using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Icon with a value text, e.g. a resource and its amount. With a tooltip text set, pressing
    /// the info button shows it; the press is also reported through the tooltip events.
    /// </summary>
    public class AttributeWidget : MonoBehaviour
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text valueText;
        [SerializeField] InfoButton tooltipButton;
        [SerializeField, Tooltip("Passed with the tooltip button events")] int id;

        public event Action<int> TooltipButtonEnter;
        public event Action<int> TooltipButtonExit;

        string tooltipText;
        Material defaultTextMaterial;

        void Awake()
        {
            defaultTextMaterial = valueText.fontSharedMaterial;
            if (tooltipButton != null)
            {
                tooltipButton.Enter += OnTooltipButtonEnter;
                tooltipButton.Exit += OnTooltipButtonExit;
            }
        }

        void OnDestroy()
        {
            if (tooltipButton != null)
            {
                tooltipButton.Enter -= OnTooltipButtonEnter;
                tooltipButton.Exit -= OnTooltipButtonExit;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the icon name or the value text is empty. A null
        /// material sets the default text material back.
        /// </summary>
        public bool Setup(string iconName, string value, Material textMaterial = null, string tooltip = null)
        {
            if (string.IsNullOrEmpty(iconName) || string.IsNullOrEmpty(value))
            {
                return false;
            }

            SetIcon(iconName);
            SetTextValue(value);
            SetTextMaterial(textMaterial);
            SetTooltipText(tooltip);
            return true;
        }

        public void SetIcon(string iconName)
        {
            SpriteService.ApplySprite(iconName, ref icon);
        }

        public void SetTextValue(string value)
        {
            valueText.text = value;
        }

        public void SetTextMaterial(Material textMaterial)
        {
            if (defaultTextMaterial == null)
            {
                defaultTextMaterial = valueText.fontSharedMaterial;
            }

            valueText.fontSharedMaterial = textMaterial != null ? textMaterial : defaultTextMaterial;
        }

        public void SetTextColor(Color color)
        {
            valueText.color = color;
        }

        /// <summary>
        /// Null or empty turns the widget's own tooltip off.
        /// </summary>
        public void SetTooltipText(string text)
        {
            tooltipText = text;
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public Vector3 GetPosition()
        {
            return icon != null ? icon.transform.position : transform.position;
        }

        void OnTooltipButtonEnter()
        {
            if (!string.IsNullOrEmpty(tooltipText))
            {
                TooltipService.ShowInfoBox(tooltipText, GetPosition(), TooltipService.TopRightInfoBoxOffset);
            }

            TooltipButtonEnter.Dispatch(id);
        }

        void OnTooltipButtonExit()
        {
            if (!string.IsNullOrEmpty(tooltipText))
            {
                TooltipService.HideInfoBox();
            }

            TooltipButtonExit.Dispatch(id);
        }
    }
}
