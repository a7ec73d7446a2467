/*
 * Maintenance dialog with two buttons. One opens a localized external page; the other returns the
 * app to its connect state and closes the dialog. Listeners are added in DialogLoad and removed in
 * DialogUnload, so they are not doubled across loads.
 */
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PELSALIA.AoK
{
    public class MaintenanceDialog : ADialogView<MaintenanceDialogProperties>
    {
        [SerializeField] private Button facebookLinkButton;
        [SerializeField] private Button retryButton;

        [SerializeField, LocalizedString] private string facebookURL;

        protected override void DialogLoad()
        {
           facebookLinkButton.onClick.AddListener(OnFacebookLinkClicked);
           retryButton.onClick.AddListener(OnRetryClicked);
        }

        protected override void DialogUnload()
        {
            facebookLinkButton.onClick.RemoveListener(OnFacebookLinkClicked);
            retryButton.onClick.RemoveListener(OnRetryClicked);
        }
        
        private void OnFacebookLinkClicked()
        {
           // facebookURL holds a localization key, and Localize.Url resolves it to the address to
           // open.
           Application.OpenURL(Localize.Url(facebookURL));
        }

        private void OnRetryClicked()
        {
            AppStateService.GoToConnectState();
            CloseDialog();
        }
    }

    public class MaintenanceDialogProperties : IUIProperties
    {
       
    }
}
