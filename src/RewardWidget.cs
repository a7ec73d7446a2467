/*
 * Fills a reward row with an icon loaded by asset name, an optional name and a value text, and
 * Clear empties and hides it. Every UI field is optional and skipped when unassigned, and the icon
 * stays hidden until its sprite arrives.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class RewardWidget
    {
        [SerializeField] protected GameObject container;
        [SerializeField] protected Image iconImage;
        [SerializeField] protected TMP_Text nameText;
        [SerializeField] protected TMP_Text valueText;

        private string requestedAssetName;

        public void Setup(IRewardVO reward)
        {
            // No name is passed, so the name text is hidden and the reward description goes into
            // the value text.
            Setup(reward.PicName, null, reward.Description);
        }

        public virtual void Setup(string iconName, string name, string value)
        {
            if (iconImage != null)
            {
                iconImage.enabled = false;
                // Remembered so OnIconLoaded can drop a sprite from an earlier Setup that finishes
                // late.
                this.requestedAssetName = iconName;
                AssetBundleService.Get<Sprite>(iconName).Then(OnIconLoaded, OnIconLoadFailed);
            }

            if (nameText != null)
            {
                var show = !string.IsNullOrEmpty(name);
                nameText.gameObject.Enable(show);
                nameText.text = name;
            }

            if (valueText != null)
            {
                valueText.text = value;
            }
            
            if (container != null)
                container.SetActive(true);
        }

        private void OnIconLoadFailed(Exception exception)
        {
            // A failed load leaves the row without an icon; the texts and container set by Setup
            // stay shown.
            GGLog.LogWarning($"Could not load icon asset, icon will not be shown. Error {exception.Message}", LogMessageType.Assets);
            iconImage.enabled = false;
            iconImage.sprite = null;
        }

        private void OnIconLoaded(Sprite sprite)
        {
            if (sprite.name == requestedAssetName)
            {
                iconImage.sprite = sprite;
                iconImage.enabled = true;
            }
        }

        /// <summary>
        /// Also turns the container off, the inverse of the last step of Setup.
        /// </summary>
        public void Clear()
        {
            if (iconImage != null)
            {
                iconImage.enabled = false;
                iconImage.sprite = null;
            }
            
            if (nameText != null)
            {
                nameText.gameObject.Enable(false);
                nameText.text = string.Empty;
            }
            
            if (valueText != null)
            {
                valueText.text = string.Empty;
            }
            
            if (container != null)
                container.SetActive(false);
        }
    }
}
