/*
 * Shows an expansion discount dialog. PropertiesUpdated copies the header, discount value, body
 * text and optional icon into the UI. When a ProgressTime is supplied, it registers with
 * TimeService for once-per-second updates, and UpdateCall refreshes the remaining time until the
 * time is complete, then closes the dialog. The show-me button is wired on show and unwired on
 * hide; a click dispatches the properties' ShowMeClicked event and closes the dialog. Hiding also
 * drops the timer registration and the ProgressTime.
 */
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK {
    /// <summary>
    /// Displays information about an expansion discount.
    /// </summary>
    public class ExpansionDiscountInfoDialog : ADialogView<DiscountInfoDialogProperties>, IUpdate {

        [SerializeField, Header("Dialog Specific")] private TMP_Text discountValueDisplay;
        [SerializeField] private TMP_Text discountTimeDisplay;
        [SerializeField] private TMP_Text discountDescriptionDisplay;
        [SerializeField] private Button showMeButton;
        [SerializeField] private TMP_Text headerText;
        [SerializeField] private Image discountImage;

        /// <summary>
        /// Countdown taken from the current properties; null when no timer is shown and cleared
        /// again on hide.
        /// </summary>
        private ProgressTime progressTime;

        protected override void DialogShow() {
            base.DialogShow();
            if (showMeButton != null) {
                showMeButton.onClick.AddListener(this.OnShowMeClicked);
            }
        }

        protected override void DialogHide() {
            if (showMeButton != null) {
                showMeButton.onClick.RemoveListener(this.OnShowMeClicked);
            }

            // Unregistering here stops UpdateCall from running after progressTime has been set to
            // null on the next line.
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            progressTime = null;
            base.DialogHide();
        }

        protected override void PropertiesUpdated(DiscountInfoDialogProperties newProperties) {
            progressTime = newProperties.ProgressTime;
            headerText.text = newProperties.HeaderText;
            discountValueDisplay.text = newProperties.DiscountText;
            discountDescriptionDisplay.text = newProperties.BodyText;

            if (!string.IsNullOrEmpty(newProperties.IconAssetName)) {
                SpriteService.ApplySprite(newProperties.IconAssetName, ref discountImage, true);
            } else {
                // Without an icon name the image is hidden rather than left showing whatever
                // sprite it already had.
                discountImage.enabled = false;
            }
            
            // Removing before adding keeps a single once-per-second registration when properties
            // are updated more than once. Without a ProgressTime no timer stays registered and the
            // time text is left untouched.
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            if (progressTime != null) {
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
            }
        }
        
        /// <summary>
        /// Runs once per second only while registered, and registration happens only with a
        /// non-null progressTime.
        /// </summary>
        public void UpdateCall() {
            // On completion the dialog closes instead of showing a zero duration; the return skips
            // the text update.
            if (progressTime.IsComplete) {
                CloseDialog();
            
                return;
            }
            
            discountTimeDisplay.text = Localize.Duration((double)progressTime.RemainingTime);
        }

        private void OnShowMeClicked() {
            // The click is reported to whoever supplied the properties before the dialog closes.
            oldProperties.ShowMeClicked.Dispatch();
            CloseDialog();
        }
    }
}
