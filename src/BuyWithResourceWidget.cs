/*
 * Serializable price button for a buy dialog: it shows a resource icon and a localized amount and
 * passes clicks on as the ButtonClicked event. Calling Init twice without Dispose adds the
 * listener twice, and each click would then raise ButtonClicked twice.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Buy button showing a price: resource icon and amount. Init and Dispose add and remove the
    /// button listener that raises ButtonClicked.
    /// </summary>
    [Serializable]
    public class BuyWithResourceWidget
    {
        [SerializeField] Button button;
        [SerializeField] Image resourceIcon;
        [SerializeField] TMP_Text amountText;

        public event Action ButtonClicked;

        public void Init()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        public void Dispose()
        {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        /// <summary>
        /// Overload for callers holding a numeric resource id, such as a protobuf TypeId; the id is
        /// cast directly to ResourcesType.
        /// </summary>
        public void Setup(int resourceId, long amount)
        {
            Setup((ResourcesType) resourceId, amount);
        }

        public void Setup(ResourcesType resource, long amount)
        {
            SpriteService.ApplySprite(resource.GetSpriteName(), ref resourceIcon);
            // Localize.Number formats the amount by the active locale, not by a plain ToString.
            amountText.text = Localize.Number(amount);
        }

        public void SetInteractive(bool interactive)
        {
            // A non-interactable button stays visible and ignores clicks; ChangeButtonVisibility
            // hides the whole GameObject instead.
            button.interactable = interactive;
        }

        public void ChangeButtonVisibility(bool visible)
        {
            button.gameObject.SetActive(visible);
        }

        void OnButtonClicked()
        {
            ButtonClicked.Dispatch();
        }
    }
}
