/*
 * Drives the HUD button for the player's coop project. Initialize subscribes to coop project and
 * coop events and draws the button once; Unload removes the same handlers. UpdateCoopProjectButton
 * decides whether the button is visible, and OnMyRunningCoopProjectStatusChanged decides what it
 * shows: a generic sprite with no running project, the single taskImage with one resource still
 * needed, or one taskImages entry per required resource. A click opens the coop menu on its
 * Projects tab.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Clickable button that displays the project type the player curently participates on.
    /// </summary>
    [Serializable]
    public sealed class HudCoopProjectButton : LockableInteractableWidget
    {
        /// <summary>
        /// The object that UpdateCoopProjectButton shows or hides, separate from the widget's own
        /// lockable state.
        /// </summary>
        [SerializeField]
        private RectTransform coopProjectButton;

        [SerializeField]
        private Sprite coopProjectSprite;
        [SerializeField]
        private Image taskImage;
        /// <summary>
        /// Indexed in the same order as the running difficulty's required resources and used only
        /// in the multi-resource layout.
        /// </summary>
        [SerializeField]
        private Image[] taskImages;

        public override void Initialize(bool isActive = true)
        {
            base.Initialize(isActive);
            AddButtonClickedListener(OnClicked);

            CoopProjectsService.RunningProjectStatusChanged += OnMyRunningCoopProjectStatusChanged;
            CoopProjectsModel.CoopProjectsProgressUpdated += OnCoopProjectsProgressUpdated;
            CoopService.MyCoopUpdated += OnMyCoopUpdated;
            CoopService.CoopProjectUnlocked += OnCoopProjectUnlocked;

            // Draws the current project and visibility at once, so the button is correct before
            // any event arrives.
            OnCoopProjectsProgressUpdated();
            UpdateCoopProjectButton();
        }

        public void Unload()
        {
            RemoveButtonClickedListener(OnClicked);
            CoopProjectsService.RunningProjectStatusChanged -= OnMyRunningCoopProjectStatusChanged;
            CoopProjectsModel.CoopProjectsProgressUpdated -= OnCoopProjectsProgressUpdated;
            CoopService.MyCoopUpdated -= OnMyCoopUpdated;
            CoopService.CoopProjectUnlocked -= OnCoopProjectUnlocked;
        }

        private void OnCoopProjectUnlocked()
        {
            UpdateCoopProjectButton();
        }

        private void OnMyCoopUpdated(CoopData obj)
        {
            UpdateCoopProjectButton();
        }

        private void UpdateCoopProjectButton()
        {
            // Visible only when the player has a coop and is allowed to take part in projects.
            coopProjectButton.gameObject.SetActive(CoopService.PlayerHasCoop() && CoopService.IsPlayerAbleToParticipateOnProjects());
        }

        private void OnCoopProjectsProgressUpdated()
        {
            // Looks up the running project in the model and draws it as if a status change had
            // arrived.
            OnMyRunningCoopProjectStatusChanged(CoopProjectsModel.GetProject(CoopProjectsModel.RunningProjectTypeId));
        }

        private static void OnClicked()
        {
            CoopMenuDialogProperties properties = new CoopMenuDialogProperties
            {
                PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Projects
            };

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, properties));
        }

        private void OnMyRunningCoopProjectStatusChanged(CoopProjectData projectData)
        {
            var isThereAnyRunningProject = CoopProjectsService.HasRunningProject;
            // Every multi-resource image is hidden first, so entries left from an earlier, longer
            // resource list do not stay visible.
            DisableTaskImages();

            if (!isThereAnyRunningProject)
            {
                taskImage.Enable();
                taskImage.sprite = coopProjectSprite;
            }
            else
            {
                var currentProjectBalancingInfo =
                    BalancingDataService.GetBalancingData<coopProjectType>(projectData.ProjectTypeId);

                // RunningDifficulty is 1-based, so difficulty 1 reads index 0 of the difficulty
                // list.
                var difficultyLevelInfo =
                    currentProjectBalancingInfo.difficultyLevel[CoopProjectsService.RunningDifficulty - 1];

                var completedTask = GetCompletedTask(difficultyLevelInfo.requiredRes);

                // A single image is used when there is only one resource or when any task is
                // already complete; otherwise each resource gets its own image.
                var showOnlyUncompletedTask = difficultyLevelInfo.requiredRes.Length == 1 || completedTask != null;

                taskImage.Enable(showOnlyUncompletedTask);

                if (showOnlyUncompletedTask)
                {
                    // E.g. with resources A and B: if A is complete, B is shown; if B is complete,
                    // or there is only one resource, A is shown.
                    var uncompletedTaskTypeId = (completedTask == difficultyLevelInfo.requiredRes[0] &&
                                                difficultyLevelInfo.requiredRes.Length > 1)
                        ? difficultyLevelInfo.requiredRes[1].resourceId
                        : difficultyLevelInfo.requiredRes[0].resourceId;

                    SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(uncompletedTaskTypeId), ref taskImage);
                }
                else
                {
                    for (int i = 0; i < difficultyLevelInfo.requiredRes.Length; ++i)
                    {
                        Image resource = taskImages[i];
                        resource.Enable();
                        SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(difficultyLevelInfo.requiredRes[i].resourceId), ref resource);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first required resource whose progress exactly equals its amount, or null if
        /// none does.
        /// </summary>
        private static requiredResType GetCompletedTask(IList<requiredResType> difficultyLevelRequiredRes)
        {
            for (var i = 0; i < difficultyLevelRequiredRes.Count; i++)
            {
                var requiredResource = difficultyLevelRequiredRes[i];
                var progressAmount = CoopProjectsService.GetTaskProgress(difficultyLevelRequiredRes[i].resourceId);
                if (progressAmount == requiredResource.amount)
                {
                    return requiredResource;
                }
            }

            return null;
        }

        private void DisableTaskImages()
        {
            for (int i = 0; i < taskImages.Length; i++)
            {
                taskImages[i].Enable(false);
            }
        }
    }
}
