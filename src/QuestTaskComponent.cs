using System;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Displays data about a quest which is used in the Quest-Window Dialog
    /// </summary>
    public class QuestTaskComponent : AGameObjectPoolable
    {
        #region Private Fields

        [Header("Sprites")]
        [SerializeField]
        [Tooltip("Sprite that is used when the task is in progress.")]
        protected Sprite inProgressSprite;

        [SerializeField]
        [Tooltip("Sprite that is used when the task is complete.")]
        protected Sprite completeSprite;

        [Header("Components")]
        [SerializeField]
        protected Image containerImage;

        [SerializeField]
        protected PreviewImageWidget resourcePreview;

        [SerializeField]
        protected TMP_Text progressText;

        [SerializeField]
        protected TMP_Text descriptionText;

        [SerializeField]
        protected Image completeFlag;
        [SerializeField]
        protected Button showMeButton;
        [SerializeField]
        protected BuyWithResourceWidget skipCost;

        private IQuestTask Task;

        #endregion

        #region Unity API

        public void Awake()
        {
            skipCost.Init();
        }

        #endregion

        #region Public Methods

        public override void OnGetFromPool()
        {
            base.OnGetFromPool();
            // Handlers are bound on taking from the pool and removed on return, so a reused
            // component never fires twice or for an old task.
            skipCost.ButtonClicked += OnSkipButtonClicked;
            showMeButton.onClick.AddListener(OnShowMeButtonClicked);
        }

        public override void OnReturnToPool()
        {
            base.OnReturnToPool();
            // Clearing the task makes late button clicks do nothing.
            this.Task = null;
            skipCost.ButtonClicked -= OnSkipButtonClicked;
            showMeButton.onClick.RemoveListener(OnShowMeButtonClicked);
        }

        /// <summary>
        /// Sets the Task component to show the data.
        /// </summary>
        /// <param name="task">The information to display in this task component.</param>
        public void Setup(IQuestTask task)
        {
            this.Task = task;

            // Counts as done once the current amount reaches the target, also when it goes beyond
            // it.
            bool taskCompleted = task.CurrentAmount >= task.TargetAmount;
            resourcePreview.Setup(task.ResourceSpriteName);

            if (this.containerImage != null)
            {
                containerImage.sprite = taskCompleted ? completeSprite : inProgressSprite;
            }

            if (this.progressText != null)
            {
                this.progressText.text = string.Concat(
                    Localize.Number(task.CurrentAmount, DecimalPrecision.WholeNumbers), "/",
                    Localize.Number(task.TargetAmount, DecimalPrecision.WholeNumbers));
            }

            if (this.descriptionText != null)
            {
                this.descriptionText.text = task.DescriptionText;
            }

            if (this.completeFlag != null)
            {
                this.completeFlag.gameObject.SetActive(taskCompleted);
            }

            if (this.showMeButton != null)
            {
                this.showMeButton.gameObject.SetActive(!taskCompleted && task.HasShowMe);
            }

            // Skip is shown only for unfinished tasks with a positive SkipCost; the shown price
            // comes from the service, not from SkipCost.
            if (task.SkipCost > 0 && !taskCompleted)
            {
                this.skipCost.Setup(ResourcesType.Rubies, QuestService.GetCurrentTaskSkipCosts(task));
                this.skipCost.ChangeButtonVisibility(true);
            }
            else
            {
                this.skipCost.ChangeButtonVisibility(false);
            }
        }

        #endregion

        #region Event Handlers

        private void OnShowMeButtonClicked()
        {
            if (this.Task != null)
            {
                // The quest dialog is closed before ShowMe so the target is not covered.
                UIService.CloseDialog(ScreenIdentifierType.QuestDialogIdentifier);
                QuestService.ShowMe(this.Task);
            }
        }
        private void OnSkipButtonClicked()
        {
            if (Task != null)
            {
                // The skip request is sent only if the resource check succeeds.
                CheckSkipCosts(() =>
                {
                    QuestTaskSkipServerAction.Send(PlayerService.MyPlayerId, Task);
                }
                );
            }
        }

        private void CheckSkipCosts(Action successCallback)
        {
            // Cost is read again at click time, so it may differ from the price shown at Setup.
            var skipCost = new costType()
            {
                amountSpecified = true,
                resourceIdSpecified = true,
                amount = QuestService.GetCurrentTaskSkipCosts(Task),
                resourceId = (int) ResourcesType.Rubies
            };
            ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(
                new[] {skipCost}, PlayerInventoryService.InventoryProvider).WithSuccessCallback(
                successCallback));
        }

        #endregion
    }
}
