/*
 * Lets the player link the account to Facebook or Google Play Games and reports the outcome in a
 * separate confirmation dialog. Each button starts the connection and closes this dialog at once.
 * The promise callbacks then open a foreground confirmation dialog with success or error text. A
 * successful link sets the SaveAccountReminder preference, and a Google link also records
 * AccountSaveOnGoogle. The Google button works as a toggle: when already connected, it disconnects
 * and clears that flag instead.
 */
using UnityEngine.UI;
using Core.Localization;
using System;
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class SaveAccountDialog : ADialogView<SaveAccountDialogProperties>
    {
        [SerializeField]
        private Button facebookButton;
        [SerializeField]
        private Button googleButton;
        [SerializeField, LocalizedString]
        private string connectedTitleText;
        [SerializeField, LocalizedString]
        private string facebookConnectedText;
        [SerializeField, LocalizedString]
        private string facebookConnectedErrorText;
        [SerializeField, LocalizedString]
        private string googleConnectedText;
        [SerializeField, LocalizedString]
        private string googleConnectedErrorText;

        /// <summary>
        /// The Google button is made visible on every load, whatever its state in the prefab.
        /// </summary>
        protected override void DialogLoad()
        {
            facebookButton.onClick.AddListener(OnFacebookButtonClicked);
            googleButton.gameObject.SetActive(true);
            googleButton.onClick.AddListener(OnGoogleButtonClicked);
        }

        protected override void DialogUnload()
        {
            facebookButton.onClick.RemoveListener(OnFacebookButtonClicked);
            googleButton.onClick.RemoveListener(OnGoogleButtonClicked);
        }

        /// <summary>
        /// CloseDialog runs right after the connect call, before the promise settles, so success or
        /// failure is shown only through the separate confirmation dialog.
        /// </summary>
        private void OnFacebookButtonClicked()
        {
            IPromise fbPromise = FacebookService.ConnectToFacebook();
            if (fbPromise != null)
            {
                fbPromise.Then(OnFacebookConnectSuccess, OnFacebookConnectFailed);
            }
            else
            {
                // A null promise is handled as an immediate success, showing the connected message
                // and setting the reminder flag without waiting.
                OnFacebookConnectSuccess();
            }

            CloseDialog();
        }

        private void OnFacebookConnectSuccess()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier,
                new ConfirmationDialogProperties
                {
                    HeaderText = Localize.Text(connectedTitleText),
                    BodyText = Localize.Text(facebookConnectedText),
                    IsConfirmButtonVisible = true,
                    IsCloseButtonVisible = true,
                    IsCancelButtonVisible = false,
                    IsConfirmButtonClosingDialog = true
                }, DialogPriority.Foreground));

            // PlayerPrefs.Save writes the flag to disk at once instead of waiting for the
            // application to quit.
            PlayerPrefs.SetInt("SaveAccountReminder", 1);
            PlayerPrefs.Save();
        }

        private void OnFacebookConnectFailed(Exception ex)
        {
            // Unlike the Google failure path, this appends the exception message on its own line
            // below the localized error text.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier,
                new ConfirmationDialogProperties
                {
                    HeaderText = Localize.Text(connectedTitleText),
                    BodyText = Localize.Text(facebookConnectedErrorText) + "\n" + ex.Message,
                    IsConfirmButtonVisible = true,
                    IsCloseButtonVisible = true,
                    IsCancelButtonVisible = false,
                    IsConfirmButtonClosingDialog = true
                }, DialogPriority.Foreground));
        }

        private void OnGoogleButtonClicked()
        {
            if (GooglePlayGamesService.PlayerIsConnectedToGoogle())
            {
                // Disconnecting opens no result dialog, unlike the connect path.
                GooglePlayGamesService.DisonnectFromGoogle();
                PlayerPrefs.SetInt("AccountSaveOnGoogle", 0);
            }
            else
            {
                // Disabling the button keeps further taps from starting a second connect attempt
                // while this one is pending.
                googleButton.interactable = false;
                IPromise gPromise = GooglePlayGamesService.ConnectToGoogle();
                if (gPromise != null)
                {
                    gPromise.Then(OnGoogleConnectSuccess, OnGoogleConnectFailed);
                }
                else
                {
                    // As with Facebook, a null promise counts as an immediate success.
                    OnGoogleConnectSuccess();
                }
            }

            CloseDialog();
        }

        private void OnGoogleConnectSuccess()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier,
                new ConfirmationDialogProperties
                {
                    HeaderText = Localize.Text(connectedTitleText),
                    BodyText = Localize.Text(googleConnectedText),
                    IsConfirmButtonVisible = true,
                    IsCloseButtonVisible = true,
                    IsCancelButtonVisible = false,
                    IsConfirmButtonClosingDialog = true
                }, DialogPriority.Foreground));

            // Both flags are written before a single Save, so they reach disk together.
            PlayerPrefs.SetInt("SaveAccountReminder", 1);
            PlayerPrefs.SetInt("AccountSaveOnGoogle", 1);
            PlayerPrefs.Save();
        }

        private void OnGoogleConnectFailed(Exception ex)
        {
            // The exception is accepted but not shown; only the localized Google error text
            // appears.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier,
                new ConfirmationDialogProperties
                {
                    HeaderText = Localize.Text(connectedTitleText),
                    BodyText = Localize.Text(googleConnectedErrorText),
                    IsConfirmButtonVisible = true,
                    IsCloseButtonVisible = true,
                    IsCancelButtonVisible = false,
                    IsConfirmButtonClosingDialog = true
                }, DialogPriority.Foreground));
        }
    }

    /// <summary>
    /// Carries no data, since the dialog needs no input to open.
    /// </summary>
    public class SaveAccountDialogProperties : IUIProperties { }
}
