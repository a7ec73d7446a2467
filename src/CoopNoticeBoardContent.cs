/*
 * Drives the coop notice board panel: it shows the coop's level, founding date and internal
 * notice, lets roles with the edit-stats permission rewrite the notice, and lists recent coop
 * messages. Load and Unload wire the buttons and the input field. Show and Hide subscribe to the
 * coop service events, so coop and message updates are handled only while the panel is shown.
 * PropertiesUpdated waits for a fresh member list if needed, then fills in the info. Message data
 * arrives later and is turned into scroller rows by the message factory.
 */
namespace PELSALIA.AoK
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Core.Localization;
    using PELSALIA.AoK.Generated.Balancing;
    using PELSALIA.AoK.Generated.Protobuf;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class CoopNoticeBoardContent : ADialogContent<CoopMenuDialogProperties>
    {
        [SerializeField]
        private TMP_Text foundDateTextfield = default;

        [SerializeField]
        private TMP_Text coopXpText = default;

        [Header("CoopInfo")]
        [SerializeField]
        private TMP_Text coopNoticeTextfield = default;

        [SerializeField]
        private TMP_Text errorMessageTextfield = default;

        [SerializeField]
        private TMP_InputField coopNoticeInputField = default;

        [SerializeField]
        private Button editButton = default;

        [SerializeField]
        private Button saveButton = default;

        [Header("Input Settings")]
        [SerializeField]
        [LocalizedString]
        private string invalidCharactersTextID = default;

        [SerializeField]
        [LocalizedString]
        private string badWordNameTextID = default;

        [Header("Containers")]
        [SerializeField]
        private GameObject loadingContainer = default;

        [SerializeField]
        private GameObject activeContainer = default;

        [SerializeField]
        private GameObject fadeOutImage = default;

        [Header("Message Scroller")]
        [SerializeField]
        private CoopMessageScrollerController scrollerController = default;

        /// <summary>
        /// Holds the last message array received, so DisplayMessages can rebuild rows from it; it
        /// stays null until the first reply arrives.
        /// </summary>
        private CoopMessageData[] currentMessages;

        public override void Load()
        {
            this.editButton.onClick.AddListener(this.OnEditButtonClicked);
            this.saveButton.onClick.AddListener(this.OnSaveButtonClicked);

            this.coopNoticeInputField.onEndEdit.AddListener(this.OnNoticeEditEnd);
            // Filters each typed character before it is inserted; the character limit below caps
            // the notice length using a balancing constant.
            this.coopNoticeInputField.onValidateInput += OnValidateNotice;
            this.coopNoticeInputField.characterLimit = BalancingDataService.Constants.coopNewsCharAmount;

            this.scrollerController.Init();
        }

        public override void Show()
        {
            CoopService.MyCoopUpdated += this.OnMyCoopUpdated;
            CoopService.CoopMessageDataReceived += this.OnCoopMessageDataReceived;
        }

        public override void Hide()
        {
            CoopService.MyCoopUpdated -= this.OnMyCoopUpdated;
            CoopService.CoopMessageDataReceived -= this.OnCoopMessageDataReceived;
        }

        public override void Unload()
        {
            this.editButton.onClick.RemoveListener(this.OnEditButtonClicked);
            this.saveButton.onClick.RemoveListener(this.OnSaveButtonClicked);

            this.coopNoticeInputField.onEndEdit.RemoveListener(this.OnNoticeEditEnd);
            this.coopNoticeInputField.onValidateInput -= OnValidateNotice;
        }

        /// <summary>
        /// When the member list is stale, the loading view stays up until OnMemberListUpdated runs
        /// as the reply callback; otherwise info mode is shown at once. Either way a message
        /// request is sent, and its result comes back through CoopMessageDataReceived.
        /// </summary>
        protected override void PropertiesUpdated(CoopMenuDialogProperties newProperties)
        {
            if (!CoopService.MemberListUpToDate)
            {
                this.loadingContainer.SetActive(true);
                this.activeContainer.SetActive(false);
                CoopMemberInfoServerAction.Send(CoopService.MyCoopId, this.OnMemberListUpdated);
            }
            else
            {
                this.SwitchToInfoMode();
                this.UpdateCoopInfo();

                this.loadingContainer.SetActive(false);
                this.activeContainer.SetActive(true);
            }

            CoopMessageInfoServerAction.Send(PlayerService.MyPlayerId, CoopService.MyCoopId);
        }

        private void UpdateCoopInfo()
        {
            // Without a coop nothing is overwritten, so the fields keep their previous text.
            if (CoopService.PlayerHasCoop())
            {
                this.coopXpText.text = Localize.Number(CoopService.MyCoop.Level);
                this.foundDateTextfield.text = Localize.DateTime(CoopService.MyCoop.FoundTimestamp, FarmFormatterDateTimeType.ShortDate);
                this.coopNoticeTextfield.text = CoopService.MyCoop.InternalNotice;
                CoopMessageInfoServerAction.Send(PlayerService.MyPlayerId, CoopService.MyCoopId);
            }
        }

        private void SwitchToInfoMode()
        {
            // The edit button appears only for roles with the canEditCoopStats permission.
            this.editButton.gameObject.SetActive(CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canEditCoopStats));
            this.errorMessageTextfield.text = string.Empty;

            this.fadeOutImage.gameObject.SetActive(false);
            this.coopNoticeTextfield.gameObject.SetActive(true);
            this.saveButton.gameObject.SetActive(false);
            this.coopNoticeInputField.gameObject.SetActive(false);
        }

        private void SwitchToEditMode()
        {
            // Re-checks the permission when the button is clicked; a role without it is kept in
            // info mode.
            if (!CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canEditCoopStats))
            {
                this.SwitchToInfoMode();
                return;
            }

            this.fadeOutImage.gameObject.SetActive(true);
            this.editButton.gameObject.SetActive(false);
            this.coopNoticeTextfield.gameObject.SetActive(false);
            this.saveButton.gameObject.SetActive(true);
            this.coopNoticeInputField.gameObject.SetActive(true);

            // Seeds the input with the notice currently displayed, so editing starts from the
            // existing text.
            this.coopNoticeInputField.text = this.coopNoticeTextfield.text;
        }

        private void OnMemberListUpdated()
        {
            this.loadingContainer.SetActive(false);
            this.activeContainer.SetActive(true);
            this.SwitchToInfoMode();
            this.UpdateCoopInfo();
        }

        private void OnEditButtonClicked()
        {
            this.SwitchToEditMode();
        }

        private void OnSaveButtonClicked()
        {
            // The edit request resends the coop's current description, join policy, language and
            // required level unchanged and replaces only the notice with the input text.
            var coopInfo = CoopService.MyCoop;
            EditCoopServerAction.Send(
                coopInfo.Description,
                coopInfo.JoinPolicy,
                coopInfo.LanguageCode,
                coopInfo.RequiredLevel,
                this.coopNoticeInputField.text,
                OnSendSuccessful,
                OnSendError);
        }

        private void OnMyCoopUpdated(CoopData coopData)
        {
            this.UpdateCoopInfo();
        }

        private void OnSendSuccessful()
        {
            // On success the input is cleared and the view returns to info mode. In this code the
            // displayed notice is refreshed only through UpdateCoopInfo.
            this.coopNoticeInputField.text = string.Empty;
            this.SwitchToInfoMode();
        }

        private void OnSendError(StatusCode statusCode)
        {
            // A bad-word rejection shows its text and disables save; any other status clears the
            // error and re-enables save.
            switch (statusCode)
            {
                case StatusCode.BadWord:
                    this.SetError(this.badWordNameTextID);
                    break;
                default:
                    this.SetError(null);
                    break;
            }
        }

        /// <summary>
        /// Tests the single added character against the coop description pattern and returns the
        /// null character on a mismatch, which the input field treats as rejecting the character.
        /// </summary>
        private static char OnValidateNotice(string text, int charIndex, char addedChar)
        {
            return Regex.IsMatch(addedChar.ToString(), BalancingDataService.Constants.regExCoopDescription) ? addedChar : '\0';
        }

        private void OnNoticeEditEnd(string input)
        {
            // Trims the whole text and checks it against the same pattern once editing ends,
            // because the per-character checks do not cover the finished text.
            this.coopNoticeInputField.text = this.coopNoticeInputField.text.Trim();
            if (!Regex.IsMatch(this.coopNoticeInputField.text, BalancingDataService.Constants.regExCoopDescription))
            {
                this.SetError(this.invalidCharactersTextID);
                return;
            }

            this.SetError(null);
        }

        /// <summary>
        /// A non-empty id shows its localized text and locks the save button; null or empty clears
        /// the text and unlocks the button.
        /// </summary>
        private void SetError(string errorCode)
        {
            if (!string.IsNullOrEmpty(errorCode))
            {
                this.errorMessageTextfield.text = Localize.Text(errorCode);
                this.errorMessageTextfield.enabled = true;
                this.saveButton.interactable = false;
            }
            else
            {
                this.errorMessageTextfield.text = string.Empty;
                this.errorMessageTextfield.enabled = true;
                this.saveButton.interactable = true;
            }
        }

        private void OnCoopMessageDataReceived(CoopMessageData[] coopMessageDatas)
        {
            this.currentMessages = coopMessageDatas;
            this.DisplayMessages();
        }

        private void DisplayMessages()
        {
            if (currentMessages != null)
            {
                // Each row's ListIndex is the message's position in the received array; for
                // example, the third message gets index 2.
                var vosToShow = new List<CoopMessageCellVO>(this.currentMessages.Length);
                for (int i = 0; i < this.currentMessages.Length; i++)
                {
                    var messageData = this.currentMessages[i];
                    vosToShow.Add(new CoopMessageCellVO(CoopMessageFactory.CreateCoopMessageText(messageData), messageData.CreationTimeStamp, i));
                }

                // Sets the new rows, then refreshes the cells currently on screen.
                this.scrollerController.SetData(vosToShow);
                this.scrollerController.RefreshActiveCellViews();
            }
        }
    }
}
