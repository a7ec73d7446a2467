/*
 * Drives the account tab of the settings dialog, which shows and changes the player's links to
 * Facebook, email and Google Play Games. Show subscribes to the buttons and to each service's
 * status event, then draws each button from the current status; Hide undoes all of it. Facebook
 * and Google clicks start a connect or disconnect through the service and disable the button while
 * a connect is pending. Outcomes are reported in a confirmation dialog, and status events redraw
 * the buttons through ChangeButtonDisplay and ChangeButtonState. Load must run first, since
 * drawing reads the cached SettingsDialogDefinition.
 */
using System;
using PELSALIA.AoK.Generated;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class SettingsDialogAccountContent : ADialogContent
    {
        [Header("Buttons")]
        [SerializeField] private Button facebookButton;
        [SerializeField] private Button emailButton;
        [SerializeField] private Button googleButton;

        [Header("Text Fields")]
        [SerializeField] private TMP_Text facebookSettingsText;
        [SerializeField] private TMP_Text googleSettingsText;
        [SerializeField] private TMP_Text emailSettingsText;

        [Header("Strings")]
        [SerializeField, LocalizedString] private string connectedText;
        [SerializeField, LocalizedString] private string disconnectedText;
        [SerializeField, LocalizedString] private string connectSuccessTitleText;
        [SerializeField, LocalizedString] private string connectErrorTitleText;
        [SerializeField, LocalizedString] private string facebookConnectSuccessText;
        [SerializeField, LocalizedString] private string facebookConnectErrorText;
        [SerializeField, LocalizedString] private string googleConnectSuccessText;
        [SerializeField, LocalizedString] private string googleConnectErrorText;
        [SerializeField, LocalizedString] private string emailConnectSuccessText;
        [SerializeField, LocalizedString] private string emailConnectErrorText;

        #region private data region

        /// <summary>
        /// Set in Load; ChangeButtonState reads the sprites and materials from it.
        /// </summary>
        private SettingsDialogDefinition definition;

        #endregion

        #region overwritten methods and properties region

        public override void Load()
        {
            definition = (SettingsDialogDefinition)Definition;
            // The Google button is switched on here, while the game-settings tab hides its own
            // Google Play button.
            googleButton.gameObject.SetActive(true);
        }

        public override void Show()
        {
            facebookButton.onClick.AddListener(OnFacebookButtonClicked);
            FacebookService.FacebookConnectStatusChanged += OnFacebookStatusChanged;
            EmailService.EmailConnectionStatusChanged += OnEmailStatusChanged;
            emailButton.onClick.AddListener(OnEmailButtonClicked);
            // The first draws are forced, so the label and material are set even when the sprite
            // already matches; later event-driven draws are not forced.
            ChangeButtonDisplay(facebookButton, facebookSettingsText, FacebookService.PlayerIsConnectedToFacebook(), true);
            ChangeButtonDisplay(emailButton, emailSettingsText, EmailService.PlayerIsConnectedWithEmail(), true);

            googleButton.onClick.AddListener(OnGoogleButtonClicked);
            GooglePlayGamesService.GoogleConnectStatusChanged += OnGoogleStatusChanged;
            ChangeButtonDisplay(googleButton, googleSettingsText, GooglePlayGamesService.PlayerIsConnectedToGoogle(), true);
        }

        /// <summary>
        /// Every subscription from Show is removed here. Otherwise the service events would keep
        /// calling into this content while it is hidden, and a later Show would add a second copy.
        /// </summary>
        public override void Hide()
        {
            facebookButton.onClick.RemoveListener(OnFacebookButtonClicked);
            FacebookService.FacebookConnectStatusChanged -= OnFacebookStatusChanged;
            EmailService.EmailConnectionStatusChanged -= OnEmailStatusChanged;
            emailButton.onClick.RemoveListener(OnEmailButtonClicked);
            googleButton.onClick.RemoveListener(OnGoogleButtonClicked);
            GooglePlayGamesService.GoogleConnectStatusChanged -= OnGoogleStatusChanged;
        }

        public override void Unload()
        {
            ;
        }

        #endregion

        #region public methods region



        #endregion

        #region private methods region

        /// <summary>
        /// Connected maps to connectedText with the active sprite; not connected maps to
        /// disconnectedText with the inactive sprite.
        /// </summary>
        private void ChangeButtonDisplay(Selectable button, TMP_Text text, bool isConnected, bool force = false) 
        {
            if (isConnected)
            {
                ChangeButtonState(button, null, text, null, connectedText, true, force);
            }
            else
            {
                ChangeButtonState(button, null, text, null, disconnectedText, false, force);
            }
        }

        private void OnFacebookButtonClicked()
        {
            // In both branches the button is disabled until a callback re-enables it, which blocks
            // a second click during the request.
            if (FacebookService.PlayerIsConnectedToFacebook())
            {
                facebookButton.interactable = false;
                // A successful disconnect only re-enables the button and leaves the label to
                // OnFacebookStatusChanged.
                FacebookService.DisconnectFromFacebook().Then(OnFacebookDisconnected, OnFacebookActionsRejected);
            }
            else
            {
                facebookButton.interactable = false;
                var promis = FacebookService.ConnectToFacebook();
                // A null promise from ConnectToFacebook is treated as an immediate success, so the
                // success dialog opens and the reminder flag is written at once.
                if (promis != null)
                {
                    promis.Then(OnFacebookActionsResolved, OnFacebookActionsRejected);
                }
                else
                {
                    OnFacebookActionsResolved();
                }
            }
        }

        private void OnEmailButtonClicked()
        {
            // The email dialog receives the resolve and reject handlers, so results arrive through
            // OnEmailActionsResolved or OnEmailActionsRejected; this button is not disabled first.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.SaveEmailDialogIdentifier, new SaveEmailDialogProperties(OnEmailActionsResolved, OnEmailActionsRejected)));
        }

        private void OnFacebookActionsResolved()
        {
            facebookButton.interactable = true;
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text(connectSuccessTitleText),
                BodyText = Localize.Text(facebookConnectSuccessText),
                IsConfirmButtonVisible = true,
                IsCloseButtonVisible = true,
                IsCancelButtonVisible = false,
                IsConfirmButtonClosingDialog = true
            }));
            // PlayerPrefs.Save writes the flag to disk at once instead of waiting for a normal
            // application quit.
            PlayerPrefs.SetInt("SaveAccountReminder", 1);
            PlayerPrefs.Save();
        }

        private void OnFacebookActionsRejected(Exception exception)
        {
            facebookButton.interactable = true;
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text(connectErrorTitleText),
                BodyText = Localize.Text(facebookConnectErrorText) +"\n"  + exception.Message,
                IsConfirmButtonVisible = true,
                IsCloseButtonVisible = true,
                IsCancelButtonVisible = false,
                IsConfirmButtonClosingDialog = true
            }));
        }

        private void OnEmailActionsResolved()
        {
            emailButton.interactable = true;
            // Email success follows the same steps as the Facebook path: re-enable the button,
            // confirm, and set the reminder flag.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text(connectSuccessTitleText),
                BodyText = Localize.Text(emailConnectSuccessText),
                IsConfirmButtonVisible = true,
                IsCloseButtonVisible = true,
                IsCancelButtonVisible = false,
                IsConfirmButtonClosingDialog = true
            }));
            PlayerPrefs.SetInt("SaveAccountReminder", 1);
            PlayerPrefs.Save();
        }

        private void OnEmailActionsRejected(Exception exception)
        {
            emailButton.interactable = true;

            // A null exception yields only the localized error text; otherwise the message is
            // appended on a new line.
            var exceptionText = exception == null ? Localize.Text(emailConnectErrorText) : Localize.Text(emailConnectErrorText) + "\n" + exception.Message;

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text(connectErrorTitleText),
                BodyText = exceptionText,
                IsConfirmButtonVisible = true,
                IsCloseButtonVisible = true,
                IsCancelButtonVisible = false,
                IsConfirmButtonClosingDialog = true
            }));
        }

        /// <summary>
        /// Only the interactable state is restored; no dialog is shown when a disconnect succeeds.
        /// </summary>
        private void OnFacebookDisconnected() 
        {
            facebookButton.interactable = true;
        }

        private void OnFacebookStatusChanged(bool isConnected)
        {
            ChangeButtonDisplay(facebookButton, facebookSettingsText, isConnected);
        }

        private void OnEmailStatusChanged(bool isConnected)
        {
            ChangeButtonDisplay(emailButton, emailSettingsText, isConnected);
        }

        private void OnGoogleButtonClicked()
        {
            if (GooglePlayGamesService.PlayerIsConnectedToGoogle())
            {
                // Disconnecting neither disables the button nor waits for a result, so the display
                // depends on GoogleConnectStatusChanged.
                GooglePlayGamesService.DisonnectFromGoogle();
            }
            else
            {
                googleButton.interactable = false;
                var promise = GooglePlayGamesService.ConnectToGoogle();
                if (promise != null)
                {
                    promise.Then(OnGoogleActionResolved, OnGoogleActionRejected);
                }
                else
                {
                    // As with Facebook, a null promise counts as success.
                    OnGoogleActionResolved();
                }
            }
        }

        private void OnGoogleActionResolved()
        {
            googleButton.interactable = true;
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
            {
                HeaderText = Localize.Text(connectSuccessTitleText),
                BodyText = Localize.Text(googleConnectSuccessText),
                IsConfirmButtonVisible = true,
                IsCloseButtonVisible = true,
                IsCancelButtonVisible = false,
                IsConfirmButtonClosingDialog = true
            }));
            // Besides the shared reminder flag, a Google success also sets AccountSaveOnGoogle.
            PlayerPrefs.SetInt("SaveAccountReminder", 1);
            PlayerPrefs.SetInt("AccountSaveOnGoogle", 1);
            PlayerPrefs.Save();
        }

        private void OnGoogleActionRejected(Exception exception)
        {
            googleButton.interactable = true;
            // A rejection with a null exception or an empty message re-enables the button but
            // shows no dialog.
            if (exception != null && !string.IsNullOrEmpty(exception.Message))
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
                {
                    HeaderText = Localize.Text(connectErrorTitleText),
                    BodyText = Localize.Text(googleConnectErrorText) + "\n" + exception.Message,
                    IsConfirmButtonVisible = true,
                    IsCloseButtonVisible = true,
                    IsCancelButtonVisible = false,
                    IsConfirmButtonClosingDialog = true
                }));
            }
        }

        private void OnGoogleStatusChanged(bool isConnected) 
        {
            ChangeButtonDisplay(googleButton, googleSettingsText, isConnected);
        }

        /// <summary>
        /// Uses the same early-exit rule as the game-settings tab: when not forced and the sprite
        /// already matches isOn, nothing changes. Example: a status event reporting connected while
        /// the active sprite is shown returns before the text or material are touched.
        /// </summary>
        private void ChangeButtonState(Selectable button, Image buttonIconImage, TMP_Text text, Sprite image, string textId, bool isOn, bool forceUpdate)
        {
            if (!forceUpdate)
            {
                if (isOn && button.image.sprite == definition.activeButtonSprite ||
                    !isOn && button.image.sprite == definition.inactiveButtonSprite)
                {
                    return;
                }
            }

            // Only pressedSprite is set, and assigning this new struct replaces the button's whole
            // sprite state.
            var buttonSpriteState = new SpriteState();
            if (isOn)
            {
                button.image.sprite = definition.activeButtonSprite;
                buttonSpriteState.pressedSprite = definition.activeButtonPressedSprite;
                text.text = Localize.Text(textId);
                text.fontSharedMaterial = definition.settingOnMaterial;
            }
            else
            {
                button.image.sprite = definition.inactiveButtonSprite;
                buttonSpriteState.pressedSprite = definition.inactiveButtonPressedSprite;
                text.text = Localize.Text(textId);
                text.fontSharedMaterial = definition.settingOffMaterial;
            }

            // Every caller here passes null for the icon and the sprite, so this branch does not
            // run for them.
            if (buttonIconImage != null && image != null)
            {
                buttonIconImage.sprite = image;
            }

            button.spriteState = buttonSpriteState;
        }
        #endregion
    }
}
