/*
 * Shows the player's local device account beside the server account from the dialog properties and
 * lets the player pick one. The device side is read from the player and inventory services. The
 * server side comes from the connectedPlayer in the properties. Each choice opens a foreground
 * confirmation dialog, and only its confirm button runs the matching callback from the properties.
 * Closing this dialog dispatches UserCanceled. Button listeners are added in DialogLoad and
 * removed in DialogUnload, so a load must come before any click.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public sealed class ChooseAccountDialog : ADialogView<ChooseAccountDialogProperies>
    {
        [Header("Device")]
        [SerializeField] private TMP_Text playerName_DeviceTextField;
        [SerializeField] private TMP_Text lastLogin_DeviceTextField;
        [SerializeField] private TMP_Text level_DeviceTextField;
        [SerializeField] private TMP_Text xp_DeviceTextField;
        [SerializeField] private Progressbar levelProgress_DeviceTextField;
        [SerializeField] private TMP_Text dollar_DeviceTextField;
        [SerializeField] private TMP_Text gold_DeviceTextField;

        [Header("Server")]
        [SerializeField] private TMP_Text playerName_ServerTextField;
        [SerializeField] private TMP_Text lastLogin_ServerTextField;
        [SerializeField] private TMP_Text level_ServerTextField;
        [SerializeField] private TMP_Text xp_ServerTextField;
        [SerializeField] private Progressbar levelProgress_ServerTextField;
        [SerializeField] private TMP_Text dollar_ServerTextField;
        [SerializeField] private TMP_Text gold_ServerTextField;

        [Header("Buttons")]
        [SerializeField] private Button chooseDeviceBtn;
        [SerializeField] private Button chooseServerBtn;
        
        [Header("Confirmation")]
        [SerializeField] [LocalizedString] private string confirmationTitle;
        [SerializeField] [LocalizedString] private string confirmationBodyDevice;
        [SerializeField] [LocalizedString] private string confirmationBodyServer;
        [SerializeField] [LocalizedString] private string confirmationButtonText;

        /// <summary>
        /// Uses method groups, so the delegates that DialogUnload removes compare equal to the ones
        /// added here.
        /// </summary>
        protected override void DialogLoad()
        {
            chooseDeviceBtn.onClick.AddListener(OnChooseDevice);
            chooseServerBtn.onClick.AddListener(OnChooseServer);
        }

        protected override void DialogUnload()
        {
            chooseDeviceBtn.onClick.RemoveListener(OnChooseDevice);
            chooseServerBtn.onClick.RemoveListener(OnChooseServer);
        }

        protected override void DialogShow()
        {
            // Does nothing with the view, just needed because it inherits from ADialogView and that class has an abstract method.
        }

        protected override void DialogHide()
        {
            // Does nothing with the view, just needed because it inherits from ADialogView and that class has an abstract method.
        }
        
        /// <summary>
        /// Fills both columns each time new properties arrive. Only the server column depends on
        /// newProperties; the device column is re-read from the services.
        /// </summary>
        protected override void PropertiesUpdated(ChooseAccountDialogProperies newProperties)
        {
            PlayerData player = PlayerService.MyPlayer;
            playerName_DeviceTextField.text = player.PlayerName;
            lastLogin_DeviceTextField.text = Localize.DateTime(PlayerService.LastLogin);
            level_DeviceTextField.text = Localize.Number(player.Level);
            xp_DeviceTextField.text = Localize.Number(player.Xp);
            // Passes the current xp together with the required xp for the next level and then for
            // the current level, in that order. For a level 4 player, that is the thresholds for
            // levels 5 and 4.
            levelProgress_DeviceTextField.SetProgress(player.Xp,
                PlayerService.GetRequiredPlayerXp(player.Level + 1),
                PlayerService.GetRequiredPlayerXp(player.Level));
            // The dollar field shows the Coins resource and the gold field shows Rubies.
            dollar_DeviceTextField.text = Localize.Number(PlayerInventoryService.GetValue(Generated.Balancing.ResourcesType.Coins));
            gold_DeviceTextField.text = Localize.Number(PlayerInventoryService.GetValue(Generated.Balancing.ResourcesType.Rubies));
            
            
            playerName_ServerTextField.text = newProperties.connectedPlayer.Name;
            lastLogin_ServerTextField.text = Localize.DateTime(newProperties.connectedPlayer.LastLoginTime);
            level_ServerTextField.text = Localize.Number(newProperties.connectedPlayer.Level);
            xp_ServerTextField.text = Localize.Number(newProperties.connectedPlayer.Xp);
            // Uses the same local level thresholds as the device bar, so both bars are measured
            // against one xp table.
            levelProgress_ServerTextField.SetProgress(newProperties.connectedPlayer.Xp,
                PlayerService.GetRequiredPlayerXp(newProperties.connectedPlayer.Level + 1),
                PlayerService.GetRequiredPlayerXp(newProperties.connectedPlayer.Level));
            // Unlike the device column, which reads the inventory service, these amounts come
            // straight from the server player record.
            dollar_ServerTextField.text = Localize.Number(newProperties.connectedPlayer.AmountFarmDollars);
            gold_ServerTextField.text = Localize.Number(newProperties.connectedPlayer.AmountGold);
        }

        /// <summary>
        /// The confirm action is DeviceAccountSelected from oldProperties, which holds the
        /// properties already applied through the base class. The choice therefore takes effect
        /// only once the player confirms.
        /// </summary>
        private void OnChooseDevice()
        {
            var properties = new ConfirmationDialogProperties
            {
                BodyText = Localize.Text(confirmationBodyDevice),
                HeaderText = Localize.Text(confirmationTitle),
                IsCloseButtonVisible = true,
                IsConfirmButtonVisible = true,
                IsConfirmButtonClosingDialog = true,
                IsCancelButtonVisible = true,
                IsCancelButtonClosingDialog = true,
                ConfirmButtonTextId = confirmationButtonText,
                ConfirmAction = oldProperties.DeviceAccountSelected
            };

            // Foreground priority lets the confirmation open over this dialog.
            UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("ConfirmationDialog", "Connect Account"), properties, DialogPriority.Foreground));
        }
        
        /// <summary>
        /// Same as OnChooseDevice, except that it uses the server body text and the
        /// ServerAccountSelected callback.
        /// </summary>
        private void OnChooseServer()
        {
            var properties = new ConfirmationDialogProperties
            {
                BodyText = Localize.Text(confirmationBodyServer),
                HeaderText = Localize.Text(confirmationTitle),
                IsCloseButtonVisible = true,
                IsConfirmButtonVisible = true,
                IsConfirmButtonClosingDialog = true,
                IsCancelButtonVisible = true,
                IsCancelButtonClosingDialog = true,
                ConfirmButtonTextId = confirmationButtonText,
                ConfirmAction = oldProperties.ServerAccountSelected
            };

            UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("ConfirmationDialog", "Connect Account"), properties, DialogPriority.Foreground));
        }

        /// <summary>
        /// Dispatches the cancel callback before the base class closes the dialog.
        /// </summary>
        protected override void OnCloseButtonClicked()
        {
            oldProperties.UserCanceled.Dispatch();
            base.OnCloseButtonClicked();
        }
    }
}
