/*
 * Fills the league event dialog's content panel from the LeagueEventData passed in through its
 * properties. It sets the title and body text by event type, builds a reward track whose progress
 * bar and highlighter mark the first reward not yet reached, shows the level's top ranking reward
 * icons, and shows either a ranking button or a prize badge. Load and Unload add and remove the
 * button listeners as a pair. Show and Hide do the same for the LeagueService.LeagueEventUpdated
 * subscription, so event updates redraw the panel only while it is shown. PropertiesUpdated must
 * have stored an event before the show-me handler runs, because that handler reads
 * currentLeagueEvent without a null check.
 */
using DG.Tweening;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class LeagueDialogContent : ADialogContent<LeagueDialogContentProperties>
    {
        [SerializeField] private TMPro.TMP_Text eventTitleTextfield;
        /// <summary>
        /// Title and body ids are chosen by event type: the single-player pair for PlayerPoints,
        /// and the coop pair for every other type.
        /// </summary>
        [SerializeField, LocalizedString] private string singlePlayerCompTitleTextId;
        [SerializeField, LocalizedString] private string coopCompTitleTextId;
        [SerializeField] private TMPro.TMP_Text eventBodyTextfield;
        [SerializeField, LocalizedString] private string singlePlayerCompBodyTextId;
        [SerializeField, LocalizedString] private string coopCompBodyTextId;
        [SerializeField] private Button showMeButton;
        [SerializeField] private Button rankingButton;
        /// <summary>
        /// Shows progress toward the active reward. Once every drawn reward is reached and the last
        /// one is drawn, it is set full and labelled with the plain points count.
        /// </summary>
        [SerializeField] private Progressbar progressBar;
        [SerializeField] private TMPro.TMP_Text progressBarText;
        /// <summary>
        /// progressBarTextId is formatted with the current points and the active reward's
        /// threshold; pointsTextId is appended after the points number when the last reward is
        /// reached.
        /// </summary>
        [SerializeField, LocalizedString] private string progressBarTextId;
        [SerializeField, LocalizedString] private string pointsTextId;
        /// <summary>
        /// Filled from the first ranking reward of the event's level; slots beyond its resource
        /// count get a null sprite and are disabled.
        /// </summary>
        [SerializeField] private Image[] topRewardImages;
        /// <summary>
        /// Used one per point reward, in reward order; surplus components are hidden, and rewards
        /// beyond the component count are not drawn.
        /// </summary>
        [SerializeField] private RewardProgressComponent[] rewardComponents;
        /// <summary>
        /// Placed on the component of the active reward, and hidden when no reward became Active
        /// during a refresh.
        /// </summary>
        [SerializeField] private GameObject imageHighlighter;
        /// <summary>
        /// Every widget is set up with the same asset, the first resource of the active reward.
        /// </summary>
        [SerializeField] private PreviewImageWidget[] highlightImages;
        [SerializeField] private Button prizeBadgeButton;
        [SerializeField, LocalizedString] private string prizeBadgeFloatingTextId;
        [SerializeField] private Image showMeImage;
        [SerializeField] private Sprite marketSprite;
        [SerializeField] private Sprite projectsSprite;
        /// <summary>
        /// Its sprite is taken from the LeagueDialogContentDefinition in Load.
        /// </summary>
        [SerializeField] private Image characterImages;

        [Header("Blocker")]
        [SerializeField] private CoopProjectsBlockController blockController;

        /// <summary>
        /// Holds the last non-null event received through PropertiesUpdated and is null until then;
        /// the refresh methods and the show-me and ranking handlers read it.
        /// </summary>
        private LeagueEventData currentLeagueEvent;
        
        public override void Load()
        {
            // Definition is cast without a check, so the assigned definition must be a
            // LeagueDialogContentDefinition or the cast throws InvalidCastException.
            LeagueDialogContentDefinition definition = (LeagueDialogContentDefinition) Definition;
            
            characterImages.sprite = definition.characterSprite;
            characterImages.enabled = true;
            
            showMeButton.onClick.AddListener(OnShowMeButtonClicked);
            rankingButton.onClick.AddListener(OnRankingButtonClicked);
            prizeBadgeButton.onClick.AddListener(OnPrizeBadgeClicked);
        }

        public override void Show()
        {
            // Subscribed only while shown and removed in Hide; each Show needs a matching Hide, or
            // a second copy of the delegate is added to the event.
            LeagueService.LeagueEventUpdated += OnLeagueEventUpdated;
        }

        public override void Hide()
        {
            LeagueService.LeagueEventUpdated -= OnLeagueEventUpdated;
            // Stops the blocker on every hide, whether or not PropertiesUpdated started it.
            blockController.Stop();
        }

        public override void Unload()
        {
            showMeButton.onClick.RemoveListener(OnShowMeButtonClicked);
            rankingButton.onClick.RemoveListener(OnRankingButtonClicked);
            prizeBadgeButton.onClick.RemoveListener(OnPrizeBadgeClicked);
        }
        
        protected override void PropertiesUpdated(LeagueDialogContentProperties newProperties)
        {
            // Properties without event data leave the stored event and all widgets unchanged.
            if (newProperties.LeagueEventData != null)
            {
                currentLeagueEvent = newProperties.LeagueEventData;
                
                // The blocker starts only for coop events when CoopService reports that the player
                // cannot take part in projects. IsInitialized keeps later property updates from
                // starting it again.
                if (currentLeagueEvent.Type == FarmEventsType.CoopPoints && 
                    !blockController.IsInitialized && 
                    !CoopService.IsPlayerAbleToParticipateOnProjects())
                {
                    blockController.Init();
                    blockController.Update();
                }
                
                // CheckRankingButton and the body texts read currentLeagueEvent.Level without a
                // null check, so the event must carry a level here.
                CheckRankingButton();
                ShowRewards();
                
                if (currentLeagueEvent.Type == FarmEventsType.PlayerPoints)
                {
                    // The body is formatted with the index LeagueService returns for the level's
                    // minimum ranking points under this event type.
                    eventBodyTextfield.text = Localize.Text(singlePlayerCompBodyTextId,
                            LeagueService.GetRewardIndexByPoints(currentLeagueEvent.Type,
                                currentLeagueEvent.Level.minPointsForRanking));
                    eventTitleTextfield.text = Localize.Text(singlePlayerCompTitleTextId);
                }
                else
                {
                    // Every type other than PlayerPoints gets the coop texts, not only CoopPoints.
                    eventBodyTextfield.text = Localize.Text(coopCompBodyTextId,
                        LeagueService.GetRewardIndexByPoints(currentLeagueEvent.Type,
                            currentLeagueEvent.Level.minPointsForRanking));
                    eventTitleTextfield.text = Localize.Text(coopCompTitleTextId);
                }
                
                ShowMeImage();
            }
        }

        /// <summary>
        /// Picks the show-me icon: the market sprite for PlayerPoints and the projects sprite for
        /// CoopPoints. Any other type logs a warning and keeps the previous sprite.
        /// </summary>
        private void ShowMeImage()
        {
            if (currentLeagueEvent.Type == FarmEventsType.PlayerPoints)
            {
                showMeImage.sprite = marketSprite;
            }
            else if (currentLeagueEvent.Type == FarmEventsType.CoopPoints)
            {
                showMeImage.sprite = projectsSprite;
            }
            else
            {
                GGLog.LogWarning("Unknown coop type! Can't show correct sprite. Type: " + currentLeagueEvent.Type, LogMessageType.FarmEvents);
            }
        }
        
        private void OnPrizeBadgeClicked()
        {
            // The tooltip is anchored at the prize badge's position, in screen space.
            TooltipService.DropTooltip(Localize.Text(prizeBadgeFloatingTextId), prizeBadgeButton.transform.position,
                FarmSpaceType.Screenspace);
        }

        private void OnShowMeButtonClicked()
        {
            // The league dialog closes first, then the target dialog opens in the foreground:
            // contracts on the main market tab for PlayerPoints, or the coop menu on the projects
            // tab for CoopPoints. Any other type only closes the dialog and logs a warning.
            UIService.CloseDialog(ScreenIdentifierType.LeagueDialogIdentifier);
            
            if (currentLeagueEvent.Type == FarmEventsType.PlayerPoints)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ContractsDialogIdentifier,
                    new ContractDialogProperties{PreselectionTab = MarketMenuCategoryType.MainMarket},DialogPriority.Foreground));
            }    
            else if (currentLeagueEvent.Type == FarmEventsType.CoopPoints)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier,
                    new CoopMenuDialogProperties {PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Projects},DialogPriority.Foreground));    
            }
            else
            {
                GGLog.LogWarning("Unknown coop type! Can't use show me for competition. Type: " + currentLeagueEvent.Type, LogMessageType.FarmEvents);
            }
        }

        private void OnRankingButtonClicked()
        {
            // Reopens the league dialog with tab id 1 instead of the default -1 from
            // LeagueDialogProperties.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier, 
                new LeagueDialogProperties(currentLeagueEvent, 1)));
        }

        /// <summary>
        /// Walks the point rewards in order, using foundActiveReward as a state. Rewards whose
        /// threshold the points meet are Completed. The first reward above the points becomes
        /// Active and drives the progress bar and highlighter. Later ones become Locked. The method
        /// then refreshes the top reward images. It does nothing while no event is stored.
        /// </summary>
        private void ShowRewards()
        {
            if (currentLeagueEvent != null)
            {
                int componentIndex = 0;
                // Starts at Completed so that the first unreached reward qualifies as Active.
                RewardProgressType foundActiveReward = RewardProgressType.Completed;
                pointRewardType[] rewards = LeagueService.GetRewards(currentLeagueEvent.Type);
                bool foundActiveGoal = false; // Based on value 'foundActiveReward', but will be false if player has reached all target points.
                
                // With a null rewards array nothing is drawn on the track, and every reward
                // component is hidden below.
                if (rewards != null)
                {
                    foreach (pointRewardType reward in rewards)
                    {
                        pointRewardType pointReward = reward;

                        // Check if reward component is available
                        if (componentIndex >= rewardComponents.Length)
                        {
                            break;
                        }

                        RewardProgressComponent component = rewardComponents[componentIndex];

                        // Components are enabled on each pass because an earlier refresh with
                        // fewer rewards may have hidden them.
                        component.SetActive(true);

                        // Check if current league event type points are bigger than required league points
                        if (currentLeagueEvent.Points >= pointReward.requiredThreshold)
                        {
                            foundActiveReward = RewardProgressType.Completed;

                            // Only the last reward in the array fills the bar. With thresholds
                            // 100, 250 and 500 and 600 points, the bar is set full and the label
                            // reads 600 followed by the points text.
                            if (componentIndex == rewards.Length - 1)
                            {
                                // Set max value on the last quest
                                progressBar.SetProgress(1, 1, 0);
                                progressBarText.text = Localize.Number(currentLeagueEvent.Points) 
                                                        + " " + Localize.Text(pointsTextId);
                            }
                        }
                        // Check if current league event type points are smaller than required league points
                        // Check if foundActiveReward is NOT Active (just in case)
                        else if (currentLeagueEvent.Points < pointReward.requiredThreshold &&
                                 foundActiveReward == RewardProgressType.Completed)
                        {
                            foundActiveReward = RewardProgressType.Active;

                            // The first reward measures from 0, and later ones use the previous
                            // threshold as the third argument. With thresholds 100, 250 and 500
                            // and 300 points, the third reward is Active with SetProgress(300,
                            // 500, 250).
                            if (componentIndex == 0)
                            {
                                // When we are in the first quest set slider to active player points progress
                                progressBar.SetProgress(currentLeagueEvent.Points, pointReward.requiredThreshold, 0);

                                progressBarText.text = Localize.Text(progressBarTextId,
                                    Localize.Number(currentLeagueEvent.Points),
                                    Localize.Number(pointReward.requiredThreshold));
                            }
                            else
                            {
                                progressBar.SetProgress(currentLeagueEvent.Points, pointReward.requiredThreshold,
                                    rewards[componentIndex-1].requiredThreshold);
                                progressBarText.text = Localize.Text(progressBarTextId,
                                    Localize.Number(currentLeagueEvent.Points),
                                    Localize.Number(pointReward.requiredThreshold));
                            }

                            imageHighlighter.transform.localPosition = component.gameObject.transform.localPosition;
                            
                            string resourceAssetName =
                                FarmAssetConfiguration.GetResourceNameFromId(pointReward.resourceReward[0].resourceId);
                            
                            foreach (var image in highlightImages)
                            {
                                image.Setup(resourceAssetName);
                            }

                            foundActiveGoal = true;
                            imageHighlighter.gameObject.SetActive(true);
                        }
                        else
                        {
                            // Reached once a reward is Active: because foundActiveReward is no
                            // longer Completed, later unreached rewards are Locked.
                            foundActiveReward = RewardProgressType.Locked;
                        }

                        // Each reward is drawn from its first resource only (icon, amount text and
                        // description tooltip); an empty resourceReward array throws
                        // IndexOutOfRangeException.
                        string assetName = FarmAssetConfiguration.GetResourceNameFromId(pointReward.resourceReward[0].resourceId);
                        RewardVO rewardVO = new RewardVO
                        {
                            PicName = assetName,
                            Description = Localize.Number(pointReward.resourceReward[0].amount),
                            TooltipText = Localize.Text(BalancingDataService
                                .GetBalancingData<resourceType>(pointReward.resourceReward[0].resourceId).descLocakey)
                        };

                        component.Setup(rewardVO, foundActiveReward);

                        componentIndex++;
                    }
                }

                // Check for unused reward components and hide them
                HideUnusedRewardComponents(componentIndex);

                // Finally show the top reward (first in array) as the image
                int index = componentIndex;

                // With a level, index restarts at 0 and counts the filled top images. Without one,
                // it keeps the reward component count, so the clearing loop starts from there.
                if (currentLeagueEvent.Level != null)
                {
                    // Only the first ranking reward is shown, and it must exist. The loop stops
                    // when either its resources or the image slots run out: 2 resources and 3
                    // images fill slots 0 and 1, and slot 2 is cleared below.
                    resourceRewardType[] rewardsOfLevel = currentLeagueEvent.Level.rankingReward[0].resourceReward;
                    index = 0;

                    while (index < rewardsOfLevel.Length && index < topRewardImages.Length)
                    {
                        string assetName =
                            FarmAssetConfiguration.GetResourceNameFromId(rewardsOfLevel[index].resourceId);
                        SpriteService.ApplySprite(assetName, ref topRewardImages[index]);

                        index++;
                    }
                }

                // Hide unused images
                for (int i = index; i < topRewardImages.Length; i++)
                {
                    topRewardImages[i].sprite = null;
                    topRewardImages[i].enabled = false;
                }

                // With no Active reward (all reached, or none drawn), the highlighter is hidden
                // after the loop rather than per reward.
                if (!foundActiveGoal)
                {
                    imageHighlighter.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Disables every component from listIndex to the end; a listIndex at or past the length
        /// does nothing.
        /// </summary>
        private void HideUnusedRewardComponents(int listIndex)
        {
            for (int i = listIndex; i < rewardComponents.Length; i++)
            {
                rewardComponents[i].SetActive(false);
            }
        }

        /// <summary>
        /// Refreshes when no event is stored yet or the update has the same Id, and ignores updates
        /// for other events. It redraws from currentLeagueEvent, not from the competition argument.
        /// </summary>
        private void OnLeagueEventUpdated(LeagueEventData competition)
        {
            if (currentLeagueEvent == null || competition.Id == currentLeagueEvent.Id)
            {
                ShowRewards();
                CheckRankingButton();
            }
        }

        /// <summary>
        /// Below the level's minimum ranking points only the prize badge shows; at or above it only
        /// the ranking button shows. With a minimum of 50, 49 points shows the badge and 50 shows
        /// the ranking button. With no event stored, the badge shows.
        /// </summary>
        private void CheckRankingButton()
        {
            if (currentLeagueEvent != null)
            {
                if (currentLeagueEvent.Points < currentLeagueEvent.Level.minPointsForRanking)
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
    }
}
