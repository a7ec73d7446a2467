/*
 * Drives the contract indicator icon on the HUD. The icon can show a checkmark for fulfilled
 * contracts or a new-contract icon. The showingCheckmark flag tracks which state is showing, so
 * that each path only clears the icon it set. A missing indicatorImage turns every call into a
 * no-op.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ContractHudWidget : LockableInteractableWidget {

        [SerializeField]
        private Image indicatorImage;

        /// <summary>
        /// True only between ShowCheckmarkIndicator and the next HideIndicator;
        /// NewContractAfterDismiss checks it before disabling the image.
        /// </summary>
        private bool showingCheckmark;

        public void UpdateFullfilledContracts(Boolean value)
        {
            if (value) ShowCheckmarkIndicator(); else HideIndicator();
        }

        public void NewContractAfterDismiss(Boolean newContract) {
            if (indicatorImage != null)
            {
                // The new-contract icon is set only when the indicator is inactive or hidden, so it never
                // replaces a checkmark.
                if ((!indicatorImage.gameObject.activeInHierarchy || !indicatorImage.enabled) && newContract) {
                    SpriteService.ApplySprite("QuestUpdateIcn", ref indicatorImage);
                }
                else if (!showingCheckmark && !newContract && indicatorImage.gameObject.activeInHierarchy) {
                    indicatorImage.enabled = false;
                }
            }
        }

        private void HideIndicator()
        {
            // Nothing happens unless a checkmark is showing, so a new-contract icon is left in
            // place by this call.
            if (indicatorImage != null && showingCheckmark)
            {
                indicatorImage.enabled = false;
                showingCheckmark = false;
            }
        }

        private void ShowCheckmarkIndicator()
        {
            if (indicatorImage != null)
            {
                SpriteService.ApplySprite("QuestFinishIcn", ref indicatorImage);
                showingCheckmark = true;
            }
        }
    }
}
