using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Shows a list of attributes in its attribute widgets, one each; unused widgets are hidden
    /// and attributes beyond the widget count are left out.
    /// </summary>
    public class AttributesWrapperWidget : MonoBehaviour
    {
        [SerializeField] protected AttributeWidget[] attributeWidgets;

        public void Setup(AttributeDisplayVO[] attributes)
        {
            for (int i = 0; i < attributeWidgets.Length; i++)
            {
                AttributeWidget widget = attributeWidgets[i];
                bool used = attributes != null && i < attributes.Length && widget.Setup(attributes[i].IconAssetName, attributes[i].DisplayedValue, attributes[i].TextMaterial);
                if (used)
                {
                    widget.SetTextColor(attributes[i].TextColor);
                }

                widget.SetActive(used);
            }
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
