/*
 * Shows the updated terms dialog with links to the localized terms and privacy URLs and a confirm
 * button that accepts the terms and closes the dialog. Listeners are added on show and removed on
 * hide.
 */
using System;
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class TermsAndConditionUpdateDialog : ADialogView
    {
        [Header("Buttons")]
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button termsButton;
        [SerializeField] private Button privacyButton;
      
        [Header("URLs")]
        [SerializeField] [LocalizedString] private string termnsURL;
        [SerializeField] [LocalizedString] private string privacyURL;

        protected override void DialogShow()
        {
            // Re-enabled on every show because Confirm disables it.
            confirmButton.enabled = true;

            termsButton.onClick.AddListener(OpenTerms);
            privacyButton.onClick.AddListener(OpenPrivacy);
            confirmButton.onClick.AddListener(Confirm);
        }

        protected override void DialogHide()
        {
            termsButton.onClick.RemoveListener(OpenTerms);
            privacyButton.onClick.RemoveListener(OpenPrivacy);
            confirmButton.onClick.RemoveListener(Confirm);
        }

        private void OpenTerms()
        {
            // The URL field holds a localization id that is resolved to the actual URL before
            // opening.
            Application.OpenURL(Localize.Url(termnsURL));
        }

        private void OpenPrivacy()
        {
            Application.OpenURL(Localize.Url(privacyURL));
        }

        /// <summary>
        /// Disables the button first so repeat clicks before the dialog closes are ignored, then
        /// records acceptance.
        /// </summary>
        private void Confirm()
        {
            confirmButton.enabled = false;
            AccountService.AcceptTermsAndConditions();
            CloseDialog();
        }

    }
}
