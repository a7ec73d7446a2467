/*
 * Collects a new player name, checking each typed character against a single-character balancing
 * pattern and the whole text against a full pattern before sending it to the server. A server
 * success closes the dialog. Status codes are mapped to localized error messages, and an error
 * greys out the confirm button until the user finishes editing again. Listeners added in
 * DialogLoad are removed in DialogUnload.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    using StatusCode = PELSALIA.AoK.Generated.Protobuf.StatusCode;

    public class PlayerNameDialog : ADialogView<PlayerNameDialogProperties>
    {
        [SerializeField] private Button confirmButton;
        /// <summary>
        /// Visual grey-out, kept in step with the button's own interactable flag by
        /// SetConfirmButtonActive.
        /// </summary>
        [SerializeField] private InteractableWidget greyOutConfirmButton = null;
        [SerializeField] private TMP_Text errorDescription = null;
        [SerializeField] private TMP_InputField inputField = null;
        [SerializeField] private GameObject placeHolderTxt = null;

        [SerializeField, LocalizedString]
        private string invalidCharactersTextID;

        [SerializeField, LocalizedString] 
        private string atLeastOneLetterTextID;

        [SerializeField, LocalizedString]
        private string nameAlreadyExistsTextID;

        [SerializeField, LocalizedString] 
        private string badWordTextID;

        protected override void DialogLoad()
        {
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            inputField.onEndEdit.AddListener(OnEndEdit);
            inputField.onValidateInput += OnValidateInput;
            // Built-in validation is switched off so that OnValidateInput alone decides which
            // characters are accepted.
            inputField.characterValidation = TMP_InputField.CharacterValidation.None;
        }

        /// <summary>
        /// Checks only the newly typed character; returning '\0' makes the input field drop it
        /// instead of inserting it.
        /// </summary>
        private static char OnValidateInput(string text, int charindex, char addedchar)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(addedchar.ToString(), BalancingDataService.Constants.regExPlayerNameSignleSign) ? addedchar : '\0';
        }

        protected override void DialogUnload()
        {
            confirmButton.onClick.RemoveListener(OnConfirmButtonClick);
            inputField.onEndEdit.RemoveListener(OnEndEdit);
            inputField.onValidateInput -= OnValidateInput;
        }

        /// <summary>
        /// Clears the previous text and error message each time the dialog opens.
        /// </summary>
        protected override void DialogShow()
        {
            errorDescription.text = string.Empty;
            inputField.text = string.Empty;
        }

        private void OnConfirmButtonClick()
        {
            ChangePlayerName();
        }

        /// <summary>
        /// Re-enables confirm whenever editing ends, undoing the grey-out that an error set.
        /// </summary>
        private void OnEndEdit(string value)
        {
            SetConfirmButtonActive(active: true);
        }

        /// <summary>
        /// Empty text shows the at-least-one-letter message, and text not matching the full pattern
        /// shows the invalid-characters message. In both cases the method returns before any
        /// request is sent.
        /// </summary>
        private void ChangePlayerName()
        {
            //local check (no network-spam and less server-load) for empty strings
            if (string.IsNullOrEmpty(inputField.text))
            {
                SetError(atLeastOneLetterTextID);
                return;
            }

            //local check (no network-spam and less server-load) for valid letters
            if (!System.Text.RegularExpressions.Regex.IsMatch(inputField.text, BalancingDataService.Constants.regExPlayerNameFull))
            {
                SetError(invalidCharactersTextID);
                return;
            }

            //send server-request
            ChoosePlayerNameServerAction.Send(PlayerService.MyPlayerId, inputField.text,
                OnSuccess, OnError);
        }

        private void OnSuccess()
        {
            CloseDialog();
        }

        /// <summary>
        /// Both bad-word codes share one message, and InvalidAmount reuses the at-least-one-letter
        /// message. Unlisted codes clear the message but still disable confirm.
        /// </summary>
        private void OnError(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.InvalidQuestId:
                    CloseDialog();
                    break;
                case StatusCode.NameInvalid:
                    SetError(invalidCharactersTextID);
                    break;
                case StatusCode.NameInUse:
                    SetError(nameAlreadyExistsTextID);
                    break;
                case StatusCode.BadWord:
                    SetError(badWordTextID);
                    break;
                case StatusCode.BadWordInSecondField:
                    SetError(badWordTextID);
                    break;
                case StatusCode.InvalidAmount: 
                    SetError(atLeastOneLetterTextID);
                    break;
                default:
                    errorDescription.text = string.Empty;
                    SetConfirmButtonActive(false);
                    break;
            }
        }

        /// <summary>
        /// An empty key clears the message and re-enables confirm instead of showing an error.
        /// </summary>
        private void SetError(string errorCode)
        {
            if (!string.IsNullOrEmpty(errorCode))
            {
                errorDescription.text = Core.Localization.Localize.Text(id: errorCode);
                SetConfirmButtonActive(false);
            }
            else
            {
                errorDescription.text = string.Empty;
                SetConfirmButtonActive(true);
            }
        }

        private void SetConfirmButtonActive(bool active)
        {
            greyOutConfirmButton.SetInteractable(interactable: active);
            confirmButton.interactable = active;
        }

        /// <summary>
        /// Hides the placeholder object; OnDeselect shows it again.
        /// </summary>
        public void OnSelect()
        {
            placeHolderTxt.SetActive(false);
        }

        public void OnDeselect()
        {
            placeHolderTxt.SetActive(true);
        }
    }

    /// <summary>
    /// Carries no data; the dialog reads the player id from PlayerService when sending.
    /// </summary>
    public class PlayerNameDialogProperties : IUIProperties
    {
    }

}
