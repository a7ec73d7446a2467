/*
 * Shows a pending coop invitation and lets the player accept or reject it. PropertiesUpdated
 * requests the inviting coop's data and shows a loading area. The reply callback reads the coop
 * from CoopService, fills in the name, description, level and invitation text, and warns when the
 * player already belongs to a coop. Accepting or rejecting sends the matching server action and
 * closes the dialog right away, so a failed join is reported in a separate confirmation dialog.
 */
namespace PELSALIA.AoK
{
    using Core.Localization;
    using PELSALIA.AoK.Generated;
    using PELSALIA.AoK.Generated.Balancing;
    using PELSALIA.AoK.Generated.Protobuf;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class PendingCoopInvitationDialog : ADialogView<PendingCoopInvitationDialogProperties>
    {
        [SerializeField]
        private TMP_Text coopNameTextfield = default;

        [SerializeField]
        private TMP_Text coopDescriptionTextfield = default;

        [SerializeField]
        private TMP_Text invitationTextTextfield = default;

        [SerializeField]
        private TMP_Text alreadyInCoopTextfield = default;

        [SerializeField]
        private GameObject alreadyInCoopContainer = default;

        [SerializeField]
        private GameObject decoContainer = default;

        [SerializeField]
        private TMP_Text coopLevelTextfield = default;

        [SerializeField]
        private Button rejectButton = default;

        [SerializeField]
        private Button acceptButton = default;

        [SerializeField]
        private GameObject dataArea = default;

        [SerializeField]
        private GameObject loadingArea = default;

        /// <summary>
        /// Set only when the coop info reply arrives; the accept handler reads its Id.
        /// </summary>
        private CoopData invitingCoopData;

        protected override void DialogLoad()
        {
            this.acceptButton.onClick.AddListener(this.OnAcceptButtonClicked);
            this.rejectButton.onClick.AddListener(this.OnRejectButtonClicked);
        }

        protected override void DialogUnload()
        {
            this.acceptButton.onClick.RemoveListener(this.OnAcceptButtonClicked);
            this.rejectButton.onClick.RemoveListener(this.OnRejectButtonClicked);
        }

        protected override void PropertiesUpdated(PendingCoopInvitationDialogProperties newProperties)
        {
            var coopInvitationVO = newProperties.CoopInvitationData;
            CoopInfoServerAction.Send(coopInvitationVO.InvitingCoopId, this.OnCoopInfoReceived);
            this.dataArea.SetActive(false);
            this.loadingArea.SetActive(true);
        }

        private void OnCoopInfoReceived()
        {
            // The coop id comes from oldProperties, because this callback receives no arguments.
            this.invitingCoopData = CoopService.GetCoop(this.oldProperties.CoopInvitationData.InvitingCoopId);

            this.coopNameTextfield.text = this.invitingCoopData.Name;
            this.coopDescriptionTextfield.text = this.invitingCoopData.Description;
            this.invitationTextTextfield.text = Localize.Text("coopInvitationDialog_desc1", this.oldProperties.CoopInvitationData.InvitingPlayerName, this.invitingCoopData.Name);
            this.coopLevelTextfield.text = Localize.Number(this.invitingCoopData.Level);

            var playerCoopData = CoopService.MyCoop;
            // The already-in-coop notice and the decoration are never shown together; which one
            // appears depends on whether the player has a coop.
            this.alreadyInCoopContainer.SetActive(playerCoopData != null);
            this.decoContainer.SetActive(playerCoopData == null);
            if (playerCoopData != null)
            {
                this.alreadyInCoopTextfield.text = Localize.Text("coopInvitationDialog_desc2", playerCoopData.Name);
            }

            this.dataArea.SetActive(true);
            this.loadingArea.SetActive(false);
        }

        private void OnRejectButtonClicked()
        {
            PlayerCancelInviteServerAction.Send();
            this.CloseDialog();
        }

        private void OnAcceptButtonClicked()
        {
            // If the invitation is no longer pending, no request is sent and the expired alert is
            // shown directly through the InvalidData path.
            if (CoopService.GetPendingCoopInvitation() != null)
            {
                // No success callback is passed; only failures are handled here.
                JoinCoopServerAction.Send(this.invitingCoopData.Id, null, OnAcceptInviteFailed);
            }
            else
            {
                OnAcceptInviteFailed(StatusCode.InvalidData);
            }

            // Closes immediately, before any server reply.
            this.CloseDialog();
        }

        /// <summary>
        /// Static because it touches no dialog state and can run after this dialog has closed.
        /// </summary>
        private static void OnAcceptInviteFailed(StatusCode errorCode)
        {
            // Any other code falls back to an ERROR text with the status name; InvalidData shows
            // the expired text and LimitReached the full-coop text.
            var content = "ERROR: " + errorCode;
            if (errorCode == StatusCode.InvalidData)
            {
                content = Localize.Text("coopInvite_alert_expired");
            }
            else if (errorCode == StatusCode.LimitReached)
            {
                content = Localize.Text("coopInvite_alert_fullCoop");
            }

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties()
            {
                HeaderText = Localize.Text("coopInvite_alert_title"),
                BodyText = content,
                IsConfirmButtonVisible = true,
                IsConfirmButtonClosingDialog = true,
                IsCancelButtonVisible = false,
                IsCloseButtonVisible = true,
                ConfirmButtonTextId = "confirm"
            }));
        }
    }
}
