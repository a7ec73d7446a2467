/*
 * Top HUD bar shown while viewing another player's farm. It displays that player's name and
 * profile picture and offers two buttons: one returns to the main farm, the other opens the
 * player's profile dialog. Load and Unload add and remove the two click listeners as a pair. Show
 * fetches the visited player's data again each time the panel appears.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class HudOtherPlayerFarmTopPanel : APanelView
    {
        [SerializeField] Button returnToFarmButton;
        [SerializeField] TMP_Text playerNameText;
        [SerializeField] Button playerProfileButton;
        [SerializeField] PreviewImageWidget playerProfileImage;

        PlayerData visitedPlayerData;

        #region APanelView

        public override void Load()
        {
            returnToFarmButton.onClick.AddListener(OnReturnToFarmButtonClicked);
            playerProfileButton.onClick.AddListener(OnProfileButtonClicked);
        }

        public override void Show()
        {
            visitedPlayerData = PlayerService.GetPlayerData(false);

            // With no data, the name and picture keep their previous content. The stored field
            // stays null, so the profile button does nothing until a later Show finds data.
            if (visitedPlayerData == null)
            {
                GGLog.LogWarning("Can't display player info, because there's no visiting player data!", LogMessageType.Player);
                return;
            }

            ShowPlayerInfo();
        }

        public override void Hide()
        {
        }

        public override void Unload()
        {
            returnToFarmButton.onClick.RemoveListener(OnReturnToFarmButtonClicked);
            playerProfileButton.onClick.RemoveListener(OnProfileButtonClicked);
        }
        #endregion

        #region Private methods

        private void ShowPlayerInfo()
        {
            playerNameText.text = visitedPlayerData.PlayerName;

            playerProfileImage.Setup(PlayerInventoryService.GetProfilePictureAssetName(visitedPlayerData.PlayerProfilePictureId));
        }

        /// <summary>
        /// Static because it uses only services and no panel state. It hides all particles, makes
        /// the main farm current, and only then sends the farm state machine to its default state.
        /// </summary>
        private static void OnReturnToFarmButtonClicked()
        {
            ParticleService.HideAllParticles();
            FarmService.SetCurrentFarmData(FarmService.GetFarmData(FarmsType.MainFarm));
            FarmStateService.GoToDefaultState();
        }


        private void OnProfileButtonClicked()
        {
            // This null check covers clicks that come after a Show which found no visiting player
            // data.
            if (visitedPlayerData != null)
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.PlayerProfileDialogIdentifier, new PlayerProfileDialogProperties(visitedPlayerData.PlayerId), DialogPriority.Foreground));
        }
        #endregion
    }
}
