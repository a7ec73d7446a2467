/*
 * Gives the choose-player-name quest task a "show me" action that opens the player name dialog; a
 * null task does nothing.
 */
namespace PELSALIA.AoK
{
    public static class ChoosePlayerNameExtensions
    {
        public static void ShowMe(this ChoosePlayerNameTask task)
        {
            if (task == null)
            {
                return;
            }

            UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.PlayerNameDialogIdentifier, new PlayerNameDialogProperties()));
        }
    }
}
