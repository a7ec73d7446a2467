/*
 * Drives the game-settings tab of the settings dialog. Load caches the shared
 * SettingsDialogDefinition and fills the static labels. Show wires the button handlers and draws
 * the co-op invite toggle from SettingsService, and Hide removes the same handlers. The invite
 * toggle is the only setting changed here: a click flips it in SettingsService, redraws it through
 * ChangeAcceptCoopInvitesDisplay and ChangeButtonState, and reports it to the server. Load must
 * run before Show, because ChangeButtonState reads sprites and materials from the cached
 * definition.
 */
using System;
using PELSALIA.AoK.Generated;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class GameSettingsDialogContent : ADialogContent
    {
        [SerializeField] private Button acceptInvitesButton;

        [SerializeField] private Button supportButton;
        [SerializeField] private Button feedbackButton;
        [SerializeField] private Button googlePlayGamesButton;
        [SerializeField] private Button goldConfirmationButton;
        [SerializeField] private Button subscriptionButton;

        [SerializeField] private TMP_Text acceptInvitesTextfield;

        [SerializeField] private TMP_Text supportSettingsText;
        [SerializeField] private TMP_Text feedbackSettingsText;
        [SerializeField] private TMP_Text goldConfirmationSettingsText;
        [SerializeField] private TMP_Text googlePlaySettingsText;
        [SerializeField] private TMP_Text subscriptionSettingsText;

        /// <summary>
        /// Each of these holds a localization key that Localize.Text resolves when it is shown;
        /// supportURL differs at run time, because SetSupportUrl overwrites it with a full address
        /// before every open.
        /// </summary>
        [SerializeField, LocalizedString] private string acceptInvitesOnText;
        [SerializeField, LocalizedString] private string acceptInvitesOffText;
        [SerializeField, LocalizedString] private string goldConfirmationText;
        [SerializeField, LocalizedString] private string feedbackText;
        [SerializeField, LocalizedString] private string supportText;
        [SerializeField, LocalizedString] private string supportURL;
        [SerializeField, LocalizedString] private string googlePlayGamesText;
        [SerializeField, LocalizedString] private string subscriptionText;

        [SerializeField] private int subscriptionCharacteristicId;

        #region private data region

        /// <summary>
        /// Set in Load and null until then, so ChangeButtonState cannot run earlier.
        /// </summary>
        private SettingsDialogDefinition definition;

        #endregion

        #region overwritten methods and properties region

        public override void Load()
        {
            definition = (SettingsDialogDefinition)Definition;

            goldConfirmationSettingsText.text = Localize.Text(goldConfirmationText);
            supportSettingsText.text = Localize.Text(supportText);
            feedbackSettingsText.text = Localize.Text(feedbackText);

            // Both buttons start hidden, so the handlers that Show attaches to them fire only if
            // something reactivates these objects.
            subscriptionButton.gameObject.SetActive(false);
            googlePlayGamesButton.gameObject.SetActive(false);
        }

        public override void Show()
        {
            // UnityEvent.AddListener does not skip duplicates, so each Show must be paired with
            // the Hide below, or a second Show would run every handler twice per click.
            goldConfirmationButton.onClick.AddListener(OnGoldConfirmationClicked);
            supportButton.onClick.AddListener(OnSupportButtonClicked);
            feedbackButton.onClick.AddListener(OnFeedbackButtonClicked);
            acceptInvitesButton.onClick.AddListener(OnAcceptInvitesButtonClicked);
            subscriptionButton.onClick.AddListener(OnSubscriptionButtonClicked);
            googlePlayGamesButton.onClick.AddListener(OnGoogleButtonClicked);

            // The redraw is forced because the sprite shortcut in ChangeButtonState would
            // otherwise skip setting the label and material when the button already shows the
            // matching sprite.
            ChangeAcceptCoopInvitesDisplay(SettingsService.GetSetting(GameSettings.SettingsCoopInvites), true);
        }

        public override void Hide()
        {
            goldConfirmationButton.onClick.RemoveListener(OnGoldConfirmationClicked);
            supportButton.onClick.RemoveListener(OnSupportButtonClicked);
            feedbackButton.onClick.RemoveListener(OnFeedbackButtonClicked);
            acceptInvitesButton.onClick.RemoveListener(OnAcceptInvitesButtonClicked);
            subscriptionButton.onClick.RemoveListener(OnSubscriptionButtonClicked);
            googlePlayGamesButton.onClick.RemoveListener(OnGoogleButtonClicked);
        }

        public override void Unload()
        {
            ;
        }

        #endregion

        #region public Methods

        #endregion

        #region private methods region

        private void OnGoogleButtonClicked()
        {
            // Reachable only if the hidden Google Play button is shown again; it opens the
            // achievements screen.
            GooglePlayGamesService.ShowAchievementUI();
        }

        /// <summary>
        /// Maps the flag to the on or off text key and sprite. Clicks pass force as false, so a
        /// redraw is skipped when the sprite already matches.
        /// </summary>
        private void ChangeAcceptCoopInvitesDisplay(bool inviteSetting, bool force = false)
        {
            if (inviteSetting)
            {
                ChangeButtonState(acceptInvitesButton, null, acceptInvitesTextfield, null, acceptInvitesOnText, true, force);
            }
            else
            {
                ChangeButtonState(acceptInvitesButton, null, acceptInvitesTextfield, null, acceptInvitesOffText, false, force);
            }
        }

        private void OnSupportButtonClicked()
        {
            SetSupportUrl();
            Application.OpenURL(supportURL);
        }

        /// <summary>
        /// Builds the address from the localized base URL plus query values for language, network,
        /// game, player ID, app version, instance and player name. PlayerService.MyPlayer must be
        /// set, because its PlayerName is read.
        /// </summary>
        private void SetSupportUrl()
        {
            supportURL = String.Format("{0}/?lang={1}&n={2}&g={3}&pid={4}&data={5}&i={6}&uname={7}",
                Localize.Url("settingsMenu_CustomerSupport_url"),
                LocaleService.GetLanguageCode(),
                EnvironmentModel.NetworkId,
                EnvironmentModel.GameId,
                PlayerService.MyPlayerId,
                Application.version,
                EnvironmentModel.InstanceId,
                PlayerService.MyPlayer.PlayerName);
        }

        private static void OnFeedbackButtonClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FeedbackDialogIdentifier));
        }

        /// <summary>
        /// Without forceUpdate, the method returns early when the button already shows the target
        /// sprite. Because &amp;&amp; binds tighter than ||, the test reads (isOn and active
        /// sprite) or (not isOn and inactive sprite). Example: isOn true with activeButtonSprite
        /// already set returns at once and leaves the text and material untouched.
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

            // Only pressedSprite is set on this new SpriteState. Assigning it replaces the
            // button's whole sprite state, so the other transition sprites become null.
            var custstate = new SpriteState();
            if (isOn)
            {
                button.image.sprite = definition.activeButtonSprite;
                custstate.pressedSprite = definition.activeButtonPressedSprite;
                text.text = Localize.Text(textId);
                text.fontSharedMaterial = definition.settingOnMaterial;
                // Both callers in this class pass null for the icon and the sprite, so this branch
                // does not run for them.
                if (buttonIconImage != null && image != null)
                {
                    buttonIconImage.sprite = image;
                }
            }
            else
            {
                button.image.sprite = definition.inactiveButtonSprite;
                custstate.pressedSprite = definition.inactiveButtonPressedSprite;
                text.text = Localize.Text(textId);
                text.fontSharedMaterial = definition.settingOffMaterial;
                if (buttonIconImage != null && image != null)
                {
                    buttonIconImage.sprite = image;
                }
            }

            button.spriteState = custstate;
        }

        private static void OnGoldConfirmationClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.GoldConfirmationSettingDialogIdentifier));
        }

        private void OnAcceptInvitesButtonClicked()
        {
            // The toggle reads the value, inverts it, stores it, then redraws without forcing. The
            // new value differs from the drawn one, so the sprite check lets the redraw through:
            // for example, true becomes false and the inactive sprite and off text are applied.
            var curSetting = SettingsService.GetSetting(GameSettings.SettingsCoopInvites);
            var newSetting = !curSetting;
            SettingsService.SetSetting(GameSettings.SettingsCoopInvites, newSetting);
            ChangeAcceptCoopInvitesDisplay(newSetting);

            var afUID = AppsFlyer.getAppsFlyerId() ?? string.Empty; // Convert to non nullable 

            PlayerChangeSettingsServerAction.Send(curSetting, afUID);
        }

        private static void OnSubscriptionButtonClicked()
        {
            ;
        }

        #endregion
    }
}
