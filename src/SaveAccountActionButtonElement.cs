/*
 * An action button that opens the save-account dialog in the foreground and is removed after a
 * click. On click it also writes 1 under the "SaveAccountReminder" key and flushes PlayerPrefs at
 * once.
 */
namespace PELSALIA.AoK
{
    public class SaveAccountActionButtonElement : AActionButtonElement
    {
        public override ActionButtonType ActionType { get { return ActionButtonType.SaveAccount; } }
        public override PELSALIA.AoK.Generated.Balancing.FarmsType FarmsType { get { return PELSALIA.AoK.Generated.Balancing.FarmsType.None; } }
        public override bool RemoveOnClick { get { return true; } }
         
        public override void OnClick()
        {
            UIService.OpenDialog(new OpenDialogVO(PELSALIA.AoK.Generated.ScreenIdentifierType.SaveAccountDialogIdentifier, new SaveAccountDialogProperties(), DialogPriority.Foreground));
            // reset the reminder.
            UnityEngine.PlayerPrefs.SetInt("SaveAccountReminder", 1);
            // Save writes PlayerPrefs to disk now instead of waiting for the application to quit.
            UnityEngine.PlayerPrefs.Save();
        }
    }
}
