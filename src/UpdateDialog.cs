/*
 * Dialog sending the player to the store. Loading wires the store button to
 * AccountService.OpenStoreLink, shows the general description and hides the iOS extras container;
 * unloading removes that listener again.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
  public class UpdateDialog : ADialogView<UpdateDialogProperties>
  {
    [Header("General")]
    [SerializeField]
    private Button storeButton;

    [SerializeField]
    private GameObject generalDescriptionText;

    [Header("IOS Extras")]
    [SerializeField]
    private GameObject extraInfoIOSContainer;

    [SerializeField]
    private Button infoButton;

    protected override void DialogLoad()
    {
      storeButton.onClick.AddListener(OnStoreButtonClicked);
      generalDescriptionText.SetActive(true);
      extraInfoIOSContainer.SetActive(false);
    }

    protected override void DialogUnload()
    {
      // Removing the same method group that was added keeps repeated load and unload cycles from
      // stacking listeners.
      storeButton.onClick.RemoveListener(OnStoreButtonClicked);
    }

    private static void OnStoreButtonClicked()
    {
      AccountService.OpenStoreLink();
    }

    /// <summary>
    /// Opens a foreground confirmation dialog with left-aligned localized manual-update header and
    /// body and an okay button.
    /// </summary>
    private void OnInfoButtonClicked()
    {
      UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier,
        new ConfirmationDialogProperties
        {
          BodyText = Localize.Text("iosManualUpdateDialog_desc"),
          HeaderText = Localize.Text("iosManualUpdateDialog_title"),
          BodyTextAlignment = TextAlignmentOptions.Left,
          ConfirmButtonTextId = Localize.Text("okay")
        }, DialogPriority.Foreground));
    }
  }
}
