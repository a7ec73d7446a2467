/*
 * Fills one tab of the league dialog for a single league event. It shows the title, description
 * and instructions from the definition asset, a row of point-reward slots with a progress bar, the
 * top ranking rewards, and buttons for ranking and help. Each properties update with non-null
 * event data stores the event and then runs CheckRankingButton, ShowRewards and
 * ShowDefinitionForLeagueEvent; all three read that stored event and the reward list from
 * CollectionLeagueService. The ranking button requests the league dialog on its ranking tab, and
 * the help button opens a text-only confirmation dialog.
 */
using System;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class CollectionLeagueDialogContent : ADialogContent<LeagueDialogContentProperties>
    {
        [SerializeField]
        private TMP_Text eventTitleTextfield;

        [SerializeField]
        private TMP_Text eventBodyTextfield;

        [Header("Progress")]
        [SerializeField]
        private Progressbar progressBar;

        [SerializeField]
        private TMP_Text progressBarText;

        [SerializeField]
        private TMP_Text progressInstructionsTextfield;

        [SerializeField]
        [LocalizedString]
        private string progressBarTextId;

        [SerializeField]
        [LocalizedString]
        private string pointsTextId;

        [Header("Rewards")]
        [SerializeField]
        private RewardProgressComponent[] rewardComponents;

        [SerializeField]
        private GameObject imageHighlighter;

        [SerializeField]
        private PreviewImageWidget[] highlightImages;

        [SerializeField]
        private Image[] topRewardImages;

        [Header("Move to tab buttons")]
        [SerializeField]
        private Button rankingButton;

        [SerializeField]
        private Button prizeBadgeButton;

        [Header("Character information")]
        [SerializeField]
        private Image characterImage;

        [Header("Help button")]
        [SerializeField]
        private Button helpButton;

        [SerializeField]
        [LocalizedString]
        private string helpTextTitleId;

        [SerializeField]
        [LocalizedString]
        private string helpTextBodyId;

        private LeagueEventData currentLeagueEvent;
        private string characterImageName;
        private CollectionLeagueDialogContentDefinition contentDefinition;

        private const FarmEventsType lastEventDisplayed = FarmEventsType.None;

        public override void Load()
        {
            // The cast happens once on load; ShowDefinitionForLeagueEvent reads league texts and
            // images through contentDefinition.
            contentDefinition = (CollectionLeagueDialogContentDefinition)Definition;
            rankingButton.onClick.AddListener(OnRankingButtonClicked);
        }

        public override void Show()
        {
            // Added on Show and removed on Hide, so showing the content again after hiding it does
            // not add a second help listener.
            helpButton.onClick.AddListener(OnHelpClicked);
        }

        public override void Hide()
        {
            helpButton.onClick.RemoveListener(OnHelpClicked);
        }

        public override void Unload()
        {
        }

        private void ShowDefinitionForLeagueEvent()
        {
            // With no event, or an event of type None, the texts are left untouched and only the
            // character image is hidden.
            if (currentLeagueEvent == null || currentLeagueEvent.Type == FarmEventsType.None)
            {
                characterImage.Enable(false);
                return;
            }

            CollectionLeagueDialogContentDefinition.CollectionLeagueInfo leagueInfo = contentDefinition.GetLeagueForEventType(currentLeagueEvent.Type);

            if (leagueInfo == null)
            {
                // A type with no entry in the definition asset is logged and then handled like a
                // missing event.
                GGLog.LogWarning("No definition information found for league " + currentLeagueEvent.Type, LogMessageType.League);
                characterImage.Enable(false);
                return;
            }

            string titleText = Core.Localization.Localize.Text(leagueInfo.LeagueTitleId);

            eventTitleTextfield.SetText(titleText);

            pointRewardType[] pointRewards = CollectionLeagueService.GetRewards(currentLeagueEvent.Type);
            // Finished means the points reach the threshold of the last reward in the list. For
            // example, thresholds 100, 300 and 600 with 600 points select the finished
            // description.
            bool isLastRewardReached = pointRewards != null && pointRewards.Length > 0 && currentLeagueEvent.Points >= pointRewards[pointRewards.Length - 1].requiredThreshold;

            string leagueDescriptionId = isLastRewardReached ? leagueInfo.LeagueDescriptionFinishedId : leagueInfo.LeagueDescriptionId;

            string leagueDescriptionText = Core.Localization.Localize.Text(leagueDescriptionId);

            eventBodyTextfield.SetText(leagueDescriptionText);

            string progressionInstructionText = Core.Localization.Localize.Text(leagueInfo.LeagueProgressInstructionsId);

            progressInstructionsTextfield.SetText(progressionInstructionText);

            characterImage.sprite = leagueInfo.CharacterImage;
        }

        protected override void PropertiesUpdated(LeagueDialogContentProperties newProperties)
        {
            // Null event data is ignored, so the content keeps showing the previous event.
            if (newProperties.LeagueEventData == null)
            {
                return;
            }

            currentLeagueEvent = newProperties.LeagueEventData;
            // All three calls read currentLeagueEvent, which is why it is assigned before them.
            CheckRankingButton();
            ShowRewards();
            ShowDefinitionForLeagueEvent();
        }

        /// <summary>
        /// Walks the point rewards in list order, with rewardStatus carrying the state of the
        /// previous slot. Reached rewards are Completed, the first unreached one after them is
        /// Active, and all later ones are Locked. With thresholds 100, 300 and 600 and 350 points,
        /// slots 0 and 1 are Completed and slot 2 is Active, with the bar running from 300 to 600
        /// and the highlighter on slot 2. Only as many slots are filled as both the reward list and
        /// rewardComponents allow.
        /// </summary>
        private void ShowRewards()
        {
            if (currentLeagueEvent == null)
            {
                return;
            }

            int rewardListIndex = 0;

            // Starting at Completed lets the first unreached reward become Active even when it is
            // at index 0.
            RewardProgressType rewardStatus = RewardProgressType.Completed;

            pointRewardType[] rewards = CollectionLeagueService.GetRewards(currentLeagueEvent.Type);

            bool hasActiveReward = false;

            if (rewards != null)
            {
                for (; rewardListIndex < rewards.Length && rewardListIndex < rewardComponents.Length; rewardListIndex++)
                {
                    pointRewardType reward = rewards[rewardListIndex];
                    RewardProgressComponent rewardComponent = rewardComponents[rewardListIndex];
                    rewardComponent.SetActive(true);

                    if (currentLeagueEvent.Points >= reward.requiredThreshold)
                    {
                        rewardStatus = RewardProgressType.Completed;

                        //show progress bar with full ticks
                        if (rewardListIndex == rewards.Length - 1)
                        {
                            // Reaching the last reward fills the bar and shows the plain point
                            // total instead of a points-of-target text.
                            progressBar.SetProgress(1d, 1d);
                            progressBarText.text = Core.Localization.Localize.Number(currentLeagueEvent.Points, 0) + " " + Core.Localization.Localize.Text(pointsTextId);
                        }
                    }
                    else if (currentLeagueEvent.Points < reward.requiredThreshold && rewardStatus == RewardProgressType.Completed)
                    {
                        rewardStatus = RewardProgressType.Active;

                        //Set the progress bar according the to the current collection progess, every player might have a different progress
                        if (rewardListIndex == 0)
                        {
                            // For the first reward the bar runs from zero; later rewards pass the
                            // previous threshold as the lower bound.
                            progressBar.SetProgress(currentLeagueEvent.Points, reward.requiredThreshold);
                            progressBarText.text = Core.Localization.Localize.Text(progressBarTextId, Core.Localization.Localize.Number(currentLeagueEvent.Points, 0), Core.Localization.Localize.Number(reward.requiredThreshold, 0));
                        }
                        else
                        {
                            progressBar.SetProgress(currentLeagueEvent.Points, reward.requiredThreshold, rewards[rewardListIndex - 1].requiredThreshold);
                            progressBarText.text = Core.Localization.Localize.Text(progressBarTextId, Core.Localization.Localize.Number(currentLeagueEvent.Points, 0), Core.Localization.Localize.Number(reward.requiredThreshold, 0));
                        }

                        //position current reward background
                        imageHighlighter.transform.localPosition = rewardComponent.gameObject.transform.localPosition;

                        // The highlight previews show only the first resource of the active
                        // reward.
                        string resourceName = FarmAssetConfiguration.GetResourceNameFromId(reward.resourceReward[0].resourceId);
                        foreach (PreviewImageWidget highlightImage in highlightImages)
                        {
                            highlightImage.Setup(resourceName);
                        }

                        hasActiveReward = true;
                        // hasActiveReward stays false when every reward is reached or there are no
                        // rewards, and the highlighter is then hidden at the end of the method.
                        imageHighlighter.gameObject.SetActive(true);
                    }
                    else
                    {
                        rewardStatus = RewardProgressType.Locked;
                    }

                    //setup the current preview image component
                    RewardVO rewardData = new RewardVO();

                    // Each slot describes only the first entry of resourceReward: its sprite name,
                    // its amount and the tooltip text from its resource balancing data.
                    rewardData.PicName = FarmAssetConfiguration.GetResourceNameFromId(reward.resourceReward[0].resourceId);
                    rewardData.Description = Core.Localization.Localize.Number(reward.resourceReward[0].amount, 0);
                    rewardData.TooltipText = Core.Localization.Localize.Text(BalancingDataService.GetBalancingData<resourceType>(reward.resourceReward[0].resourceId).descLocakey);

                    rewardComponent.Setup(rewardData, rewardStatus);
                }
            }

            // rewardListIndex now holds the number of slots filled, and every component after them
            // is switched off.
            HideUnusedRewardComponents(rewardListIndex);

            if (currentLeagueEvent.Level != null)
            {
                // The top reward icons come from the first ranking reward of the event's level.
                resourceRewardType[] rewardsType = currentLeagueEvent.Level.rankingReward[0].resourceReward;

                rewardListIndex = 0;
                for (; rewardListIndex < rewardsType.Length && rewardListIndex < topRewardImages.Length; rewardListIndex++)
                {
                    SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(rewardsType[rewardListIndex].resourceId), ref topRewardImages[rewardListIndex], true, null, null);
                }
            }

            // Icon slots from the current index onward are cleared and disabled, so sprites from
            // an earlier event don't remain.
            for (int i = rewardListIndex; i < topRewardImages.Length; i++)
            {
                topRewardImages[i].sprite = null;
                topRewardImages[i].enabled = false;
            }

            if (!hasActiveReward)
            {
                imageHighlighter.gameObject.SetActive(false);
            }
        }

        private void HideUnusedRewardComponents(int listIndex)
        {
            for (int i = listIndex; i < rewardComponents.Length; i++)
            {
                rewardComponents[i].SetActive(false);
            }
        }

        private void OnRankingButtonClicked()
        {
            // Requests the league dialog again for the same event, asking for the ranking tab
            // directly.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CollectionLeagueDialogIdentifier, new LeagueDialogProperties(currentLeagueEvent, CollectionLeagueDialog.kRankingTabIndex)));
        }

        private void CheckRankingButton()
        {
            if (currentLeagueEvent != null)
            {
                // This is the same rule as the dialog's ranking unlock. Without level data, or
                // below minPointsForRanking, the prize badge shows instead of the ranking button.
                if (currentLeagueEvent.Level == null || currentLeagueEvent.Points < currentLeagueEvent.Level.minPointsForRanking)
                {
                    rankingButton.gameObject.SetActive(false);
                    prizeBadgeButton.gameObject.SetActive(true);
                }
                else
                {
                    rankingButton.gameObject.SetActive(true);
                    prizeBadgeButton.gameObject.SetActive(false);
                }
            }
            else
            {
                rankingButton.gameObject.SetActive(false);
                prizeBadgeButton.gameObject.SetActive(true);
            }
        }

        private void OnHelpClicked()
        {
            // The help text is shown in a foreground dialog with no confirm button and a
            // left-aligned body.
            ConfirmationDialogProperties dialogPrefab = new ConfirmationDialogProperties
            {
                HeaderText = Core.Localization.Localize.Text(helpTextTitleId),
                BodyText = Core.Localization.Localize.Text(helpTextBodyId),
                BodyTextAlignment = TextAlignmentOptions.Left,
                IsConfirmButtonVisible = false
            };

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, dialogPrefab, DialogPriority.Foreground));
        }
    }
}
