/*
 * Lets the player pick a profile picture from all balancing entries, marking each one locked
 * unless its id is among the inventory's unlocked ids. On each property update the scroller data
 * is rebuilt and the preselected entry is highlighted. Clicks travel from the scroller's cells
 * through its OnItemClicked into this dialog's handler, which calls SelectItem again. Confirming
 * passes the selected id to the caller's callback and then closes the dialog.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class ChooseProfilePictureDialog : ADialogView<ChooseProfilePictureDialogProperties>
    {
        [SerializeField] private ChooseProfilePictureScrollerController scrollerController;
        [SerializeField] private Button confirmButton;

        /// <summary>
        /// Snapshot of unlocked ids, taken at each property update. IsPictureLocked reads it while
        /// the scroller data is built, so it must be filled before GetProfilePictureScrollerData
        /// runs.
        /// </summary>
        private int[] unlockedProfilePicIds;

        /// <summary>
        /// Registers the click handler once at load. Later selections, whether from a click or from
        /// the preselection, go through the scroller's OnItemClicked.
        /// </summary>
        protected override void DialogLoad()
        {
            scrollerController.Init(OnPictureClicked);
            confirmButton.onClick.AddListener(OnConfirmButtonClicked);
        }

        protected override void PropertiesUpdated(ChooseProfilePictureDialogProperties newProperties)
        {
            unlockedProfilePicIds = PlayerInventoryService.GetUnlockedProfilePicIds();
            ChooseProfilePictureVO selectedPictureVo;
            // If no balancing entry has the preselected id, selectedPictureVo stays null;
            // SelectItem only selects a VO that the scroller data contains.
            scrollerController.SetData(GetProfilePictureScrollerData(newProperties.PreselectedPictureId, out selectedPictureVo), -1);
            scrollerController.SelectItem(selectedPictureVo);
        }

        /// <summary>
        /// Builds one VO per profilePictureType, in balancing order. Through selectedData it
        /// reports the VO whose id equals preselectedId; with duplicate ids the last match wins.
        /// </summary>
        private ChooseProfilePictureVO[] GetProfilePictureScrollerData(int preselectedId,
            out ChooseProfilePictureVO selectedData)
        {
            var profilePictureTypes = BalancingDataService.GetBalancingData<profilePictureType>();
            var voList = new List<ChooseProfilePictureVO>(profilePictureTypes.Length);

            selectedData = null;
            foreach (var profilePictureType in profilePictureTypes)
            {
                var vo = new ChooseProfilePictureVO
                {
                    PictureId = profilePictureType.Id,
                    PictureAssetName = profilePictureType.assetName,
                    IsLocked = IsPictureLocked(profilePictureType.Id)
                };

                if (profilePictureType.Id == preselectedId)
                {
                    selectedData = vo;
                }

                voList.Add(vo);
            }

            return voList.ToArray();
        }

        /// <summary>
        /// Linear search of the unlocked ids, so an empty array makes every picture locked. For
        /// example, with unlocked {1, 4}, id 4 returns false and id 2 returns true.
        /// </summary>
        private bool IsPictureLocked(int pictureId)
        {
            foreach (var unlockedId in unlockedProfilePicIds)
            {
                if (unlockedId == pictureId)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Selecting here goes back into the scroller, whose OnItemClicked returns early because
        /// the item is already selected, so the handler does not call itself in a loop.
        /// </summary>
        private void OnPictureClicked(ChooseProfilePictureVO selectedPictureVO)
        {
            scrollerController.SelectItem(selectedPictureVO);
        }

        private void OnConfirmButtonClicked()
        {
            // When no picture has been selected, confirming closes the dialog without dispatching
            // the callback.
            var selectedCellData = scrollerController.SelectedCellData;
            if (selectedCellData != null)
            {
                oldProperties.PictureChosenCallback.Dispatch(selectedCellData.PictureId);
            }
            CloseDialog();
        }
    }

    /// <summary>
    /// Input handed to the dialog: the callback that receives the confirmed picture id, and the id
    /// to highlight when the dialog opens.
    /// </summary>
    public class ChooseProfilePictureDialogProperties : IUIProperties
    {
        public readonly int PreselectedPictureId;
        public readonly Action<int> PictureChosenCallback;

        public ChooseProfilePictureDialogProperties(Action<int> pictureChosenCallback, int preselectedPictureId)
        {
            PictureChosenCallback = pictureChosenCallback;
            PreselectedPictureId = preselectedPictureId;
        }
    }
}
