/*
 * Shows a configurable confirm/cancel dialog whose texts, buttons and callbacks come from
 * ConfirmationDialogProperties. Each properties update rebuilds the header, body and footer in
 * that order. The click handlers later read the same data back through oldProperties to dispatch
 * the configured action and decide whether to close. Listeners are attached when the dialog is
 * shown and detached when it is hidden. The info button opens a second, button-less instance of
 * this dialog with its own title and body.
 */
using PELSALIA.AoK;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PELSALIA.AoK
{
    public class ConfirmationDialog : ADialogView<ConfirmationDialogProperties>
    {
        [SerializeField]
        private Image closeContainer;
        [SerializeField]
        private TMP_Text textField;
        [SerializeField]
        private TMP_Text textFieldShort;
        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button infoButton;
        [SerializeField]
        private LocalizedTextMeshProUGUI confirmButtonText;
        [SerializeField]
        private LocalizedTextMeshProUGUI cancelButtonText;

        /// <summary>
        /// Paired with DialogHide. Without the removal, a dialog shown again would register each
        /// handler twice and fire its action twice per click.
        /// </summary>
        protected override void DialogShow()
        {
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            cancelButton.onClick.AddListener(OnCancelButtonClick);
            infoButton.onClick.AddListener(OnInfoButtonClick);
        }

        protected override void DialogHide()
        {
            confirmButton.onClick.RemoveListener(OnConfirmButtonClick);
            cancelButton.onClick.RemoveListener(OnCancelButtonClick);
            infoButton.onClick.RemoveListener(OnInfoButtonClick);
        }

        protected override void PropertiesUpdated(ConfirmationDialogProperties newProperties)
        {
            SetHeader(newProperties);
            SetBody(newProperties);
            SetFooter(newProperties);
        }

        private void SetHeader(ConfirmationDialogProperties newProperties)
        {
            SetTitleText(newProperties.HeaderText);
            // The frame's close button and the closeContainer image follow the same flag, so the
            // close area appears or disappears as a whole.
            frame.CloseButton.gameObject.SetActive(newProperties.IsCloseButtonVisible);
            closeContainer.enabled = newProperties.IsCloseButtonVisible;
        }

        private void SetBody(ConfirmationDialogProperties newProperties)
        {
            // With any footer button visible, the body goes into textFieldShort; otherwise it goes
            // into textField. The unused field is emptied and hidden, and the used one is also
            // hidden when BodyText is null or empty.
            if (newProperties.IsConfirmButtonVisible || newProperties.IsCancelButtonVisible)
            {
                textField.text = string.Empty;
                textField.gameObject.SetActive(false);
                textFieldShort.text = newProperties.BodyText;
                textFieldShort.alignment = newProperties.BodyTextAlignment;
                textFieldShort.gameObject.SetActive(!string.IsNullOrEmpty(newProperties.BodyText));
            }
            else
            {
                textFieldShort.text = string.Empty;
                textFieldShort.gameObject.SetActive(false);
                textField.text = newProperties.BodyText;
                textField.alignment = newProperties.BodyTextAlignment;
                textField.gameObject.SetActive(!string.IsNullOrEmpty(newProperties.BodyText));
            }
        }

        private void SetFooter(ConfirmationDialogProperties newProperties)
        {
            // When both buttons are visible, confirm sits at x = 350 and cancel at x = -350; a
            // single button sits at x = 0.
            var hasTwoButtons = newProperties.IsConfirmButtonVisible && newProperties.IsCancelButtonVisible;
            var confirmButtonTransform = confirmButton.transform;
            var confirmButtonTransformLocalPosition = confirmButtonTransform.localPosition;
            confirmButtonTransformLocalPosition.x = hasTwoButtons ? 350f : 0f;
            confirmButtonTransform.localPosition = confirmButtonTransformLocalPosition;

            confirmButton.gameObject.SetActive(newProperties.IsConfirmButtonVisible);
            // Only the first text id is replaced, then UpdateText refreshes the shown label.
            confirmButtonText.TextIds[0] = newProperties.ConfirmButtonTextId;
            confirmButtonText.UpdateText();

            // The vector read from the confirm button is reused here, so the cancel button also
            // takes the confirm button's y and z.
            confirmButtonTransformLocalPosition.x = hasTwoButtons ? -350f : 0f;
            cancelButton.transform.localPosition = confirmButtonTransformLocalPosition;
            cancelButton.gameObject.SetActive(newProperties.IsCancelButtonVisible);
            cancelButtonText.TextIds[0] = newProperties.CancelButtonTextId;
            cancelButtonText.UpdateText();

            infoButton.gameObject.SetActive(newProperties.IsInfoButtonVisible);
        }

        /// <summary>
        /// The action is dispatched first; IsConfirmButtonClosingDialog set to false keeps the
        /// dialog open afterwards.
        /// </summary>
        private void OnConfirmButtonClick()
        {
            oldProperties.ConfirmAction.Dispatch();
            if (oldProperties.IsConfirmButtonClosingDialog)
            {
                CloseDialog();
            }
        }
        private void OnCancelButtonClick()
        {
            oldProperties.CancelAction.Dispatch();
            if (oldProperties.IsCancelButtonClosingDialog)
            {
                CloseDialog();
            }
        }

        /// <summary>
        /// The close action is dispatched before the base class handles the close.
        /// </summary>
        protected override void OnCloseButtonClicked()
        {
            oldProperties.CloseAction.Dispatch();
            base.OnCloseButtonClicked();
        }

        private void OnInfoButtonClick()
        {
            // Both footer buttons are hidden here, so SetBody of the new dialog puts the
            // left-aligned text into the long textField, and only the close button remains.
            UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier(nameof(ConfirmationDialog), "ConfirmInfoDialog"),
                new ConfirmationDialogProperties
                {
                    HeaderText = Localize.Text(oldProperties.InfoDialogTitleTextId),
                    BodyText = Localize.Text(oldProperties.InfoDialogBodyTextId),
                    IsConfirmButtonVisible = false,
                    IsCancelButtonVisible = false,
                    IsCloseButtonVisible = true,
                    BodyTextAlignment = TextAlignmentOptions.Left
                }, DialogPriority.Foreground));
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The result is true when the close button shows, or
        /// when the cancel button shows and closes the dialog; for example, close hidden and cancel
        /// visible but not closing gives false.
        /// </summary>
        protected override bool HasBackButtonBehavior =>
            oldProperties.IsCloseButtonVisible ||
            oldProperties.IsCancelButtonVisible && oldProperties.IsCancelButtonClosingDialog;
    }
}
