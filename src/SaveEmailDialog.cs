/*
 * Collects an email and a password to link the player's account, checks both locally before
 * calling EmailService, and opens localized terms, privacy and forgot-password pages. Button
 * listeners are attached on load and removed on unload, and each showing clears the inputs and
 * hides the error texts. On a valid submit the connect request is sent with the success and
 * failure callbacks from SaveEmailDialogProperties. The dialog then closes at once, so the result
 * reaches the caller only through those callbacks.
 */
namespace PELSALIA.AoK
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class SaveEmailDialog : ADialogView<SaveEmailDialogProperties>
    {
        [SerializeField] private TMP_InputField emailInputField;
        [SerializeField] private TMP_InputField passwordInputField;
        [SerializeField] private Button confirmButton;
        [SerializeField] private TMP_Text emailErrorText;
        [SerializeField] private TMP_Text passwordErrorText;
        [SerializeField] private Button forgotPasswordButton;
        [SerializeField] private Button termsAndConditionsButton;
        [SerializeField] private Button privacyPolicyButton;

        /// <summary>
        /// The privacy and terms URLs are marked LocalizedString and the forgot-password URL is
        /// not, though all three go through Localize.Url before opening.
        /// </summary>
        [LocalizedString] [SerializeField] private string privacyPolicyURL;
        [LocalizedString] [SerializeField] private string termsAndConditionsURL;
        [SerializeField] private string forgotPasswordURL;

        protected override void PropertiesUpdated(SaveEmailDialogProperties newProperties)
        {
        }

        protected override void DialogLoad()
        {
            confirmButton.onClick.AddListener(this.OnConfirmButtonClicked);
            forgotPasswordButton.onClick.AddListener(this.OnForgotPasswordClicked);
            privacyPolicyButton.onClick.AddListener(this.OnPrivacyPolicyButtonClicked);
            termsAndConditionsButton.onClick.AddListener(this.OnTermsAndConditionsButtonClicked);
        }

        protected override void DialogUnload()
        {
            confirmButton.onClick.RemoveListener(this.OnConfirmButtonClicked);
            forgotPasswordButton.onClick.RemoveListener(this.OnForgotPasswordClicked);
            privacyPolicyButton.onClick.RemoveListener(this.OnPrivacyPolicyButtonClicked);
            termsAndConditionsButton.onClick.RemoveListener(this.OnTermsAndConditionsButtonClicked);
        }

        protected override void DialogShow()
        {
            // Clears any input left from an earlier showing.
            this.emailInputField.text = string.Empty;
            this.passwordInputField.text = string.Empty;
            this.emailErrorText.gameObject.Enable(false);
            this.passwordErrorText.gameObject.Enable(false);
        }

        protected override void DialogHide()
        {
        }

        /// <summary>
        /// Runs every check before deciding, so all errors show at once; verify stays true only
        /// when each check passes.
        /// </summary>
        private void OnConfirmButtonClicked()
        {
            var verify = true;
            if (string.IsNullOrEmpty(this.emailInputField.text) || !EmailService.EmailRegex.IsMatch(this.emailInputField.text))
            {
                this.emailErrorText.gameObject.Enable(true);
                this.emailErrorText.text = Core.Localization.Localize.Text("error_emailInvalid");
                verify = false;
            }
            else
            {
                this.emailErrorText.gameObject.Enable(false);
            }

            if (string.IsNullOrEmpty(this.passwordInputField.text) || !EmailService.PasswordRegex.IsMatch(this.passwordInputField.text))
            {
                this.passwordErrorText.gameObject.Enable(true);
                this.passwordErrorText.text = Core.Localization.Localize.Text("error_passwordFormatInvalid");
                verify = false;
            }
            else
            {
                this.passwordErrorText.gameObject.Enable(false);
            }

            // Runs after the format check, so a password that fails both checks shows the length
            // message, which overwrites the format message.
            if (this.passwordInputField.text.Length > EmailService.PasswordMaxLength || this.passwordInputField.text.Length < EmailService.PasswordMinLength)
            {
                this.passwordErrorText.gameObject.Enable(true);
                this.passwordErrorText.text = Core.Localization.Localize.Text("error_passwordLengthInvalid");
                verify = false;
            }

            if (verify)
            {
                // Then registers the callbacks from the stored properties; the dialog closes
                // without waiting for the request.
                EmailService.ConnectWithEmail(this.emailInputField.text, this.passwordInputField.text, PlayerService.MyPlayerId).Then(this.oldProperties.OnEmailConnectSuccessful, this.oldProperties.OnEmailConnectFailed);
                this.CloseDialog();
            }
        }

        private void OnTermsAndConditionsButtonClicked()
        {
            Application.OpenURL(Core.Localization.Localize.Url(this.termsAndConditionsURL));
        }

        private void OnPrivacyPolicyButtonClicked()
        {
            Application.OpenURL(Core.Localization.Localize.Url(this.privacyPolicyURL));
        }

        private void OnForgotPasswordClicked()
        {
            Application.OpenURL(Core.Localization.Localize.Url(this.forgotPasswordURL));
        }
    }

    /// <summary>
    /// Callbacks supplied by the opener: one for a successful link, and one that receives the
    /// exception when linking fails.
    /// </summary>
    public class SaveEmailDialogProperties : IUIProperties
    {
        public readonly System.Action OnEmailConnectSuccessful;
        public readonly System.Action<System.Exception> OnEmailConnectFailed;

        public SaveEmailDialogProperties(System.Action onEmailConnectSuccessful, System.Action<System.Exception> onEmailConnectFailed)
        {
            this.OnEmailConnectSuccessful = onEmailConnectSuccessful;
            this.OnEmailConnectFailed = onEmailConnectFailed;
        }
    }
}
