/*
 * Displays the amount of one resource, chosen in the inspector through shownResource, and keeps it
 * current while the panel is shown. Show reads the present value from PlayerInventoryService and
 * subscribes to its ResourceValueChanged event, and Hide removes that subscription.
 */
namespace PELSALIA.AoK
{
    using UnityEngine;
    using UnityEngine.UI;

    using Core.Localization;

    using PELSALIA.AoK.Generated.Balancing;

    public class HudResourcePanel : APanelView
    {
        [SerializeField] protected Text resourceText;
        [SerializeField] protected ResourcesType shownResource;

        #region IBaseNotEditorView

        public override void Load()
        {
        }

        public override void Show()
        {
            PlayerInventoryService.ResourceValueChanged += OnResourceUpdated;
            UpdateText(PlayerInventoryService.GetValue(shownResource));
        }

        public override void Hide()
        {
            PlayerInventoryService.ResourceValueChanged -= OnResourceUpdated;
        }

        public override void Unload()
        {
        }

        #endregion

        private void OnResourceUpdated(ResourceChangeVO[] changes)
        {
            for (int i = 0; i < changes.Length; i++)
            {
                ResourceChangeVO change = changes[i];

                // A batch can hold several resource types, and only entries for shownResource
                // update the text. If the same type appears more than once, the last entry wins.
                if (change.ResourceType == shownResource)
                {
                    UpdateText(change.NewValue);
                }
            }
        }

        private void UpdateText(long resourceValue)
        {
            resourceText.text = Localize.Number(resourceValue);
        }
    }
}
