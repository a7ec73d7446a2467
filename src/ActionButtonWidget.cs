/*
 * Connects a button and an icon image to ActionButtonService: it follows the show and hide events,
 * loads the icon sprite by name asynchronously and forwards clicks to the service. Activate and
 * Deactivate must be called in pairs, or handlers are subscribed twice.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK {
    [Serializable]
    public class ActionButtonWidget {
        [SerializeField] private Button mainButton;
        [SerializeField] private Image iconImage;
        private string currentShowImageName;


        #region Setup & Shutdown [] eventListener
        public void Activate() {
            ActionButtonService.ShowActionButton += OnShowButton;
            ActionButtonService.HideActionButton += OnHideButton;
         
            // Reads the current icon after subscribing so the widget reflects state set before
            // activation; a null icon hides it.
            string currentIcon = ActionButtonService.GetCurrentActionIcon();
            OnShowButton(currentIcon);

            mainButton.onClick.AddListener(OnButtonClicked);
        }

        public void Deactivate() {
            ActionButtonService.ShowActionButton -= OnShowButton;
            ActionButtonService.HideActionButton -= OnHideButton;
            mainButton.onClick.RemoveListener(OnButtonClicked);
        }
        #endregion

        private void OnShowButton(string iconName) {
            if (iconImage == null) {
                return;
            }

            if (string.IsNullOrEmpty(iconName)) {
                OnHideButton();
                return;
            }
        
            // Kept so OnIconLoaded can discard a sprite whose request has been superseded.
            currentShowImageName = iconName;

            AssetBundleService.Get<Sprite>(iconName)
                .Then(OnIconLoaded, OnIconFailed);
        }

        private void OnIconFailed(Exception exception) {
            if (iconImage != null) {
                iconImage.enabled = false;
                iconImage.gameObject.SetActive(false);
            }
        }

        private void OnIconLoaded(Sprite sprite) {
            // Drops stale loads. If another icon was requested, or the button was hidden and the
            // name reset to null, the sprite name no longer matches.
            if (currentShowImageName != sprite.name) {
                return;
            }
            
            if (iconImage != null) {
                iconImage.sprite = sprite;
                iconImage.enabled = true;
                iconImage.gameObject.SetActive(true);
            }
        }

        private void OnHideButton() {
            if (iconImage != null) {
                iconImage.enabled = false;
                iconImage.gameObject.SetActive(false);
            }

            currentShowImageName = null;
        }

        private static void OnButtonClicked() {
            ActionButtonService.OnActionButtonClicked();
        }
    }
}
