/*
 * Shows a league event in a tabbed dialog with league progress, ranking, an overview, and up to
 * two teaser tabs for leagues the player cannot join or that are not running. PropertiesUpdated
 * stores the event, decides whether the player is in teaser mode, starts or stops a
 * once-per-second timer refresh, and then either refreshes content or jumps to the teaser tab.
 * Refreshing content first makes sure the player or co-op league level is known, requesting it
 * from the server when it is not; OnLeagueLevelUpdated then rebuilds every tab's state and shows
 * the chosen tab. League service events rebuild the tabs when the current event changes and close
 * the dialog when it ends.
 */
using PELSALIA.AoK.Generated.Balancing;
using System;
using System.Linq;
using Core.Localization;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace PELSALIA.AoK
{
    public class LeagueDialog : ADialogView<LeagueDialogProperties>, IUpdate
    {
        /// <summary>
        /// These are indexes into tabSetup and the frame's tabs. The Show methods load contents[0]
        /// to contents[3] by fixed position, independent of these values.
        /// </summary>
        [Header("Tab indexes")]
        [SerializeField] private int kLeagueTabIndex;
        [SerializeField] private int kRankingTabIndex = 1;
        [SerializeField] private int kOverviewTabIndex = 2;
        [SerializeField] private int kTeaserTabIndex = 3;
        [SerializeField] private int kTeaserSecondInstanceTabIndex = 4;

        [SerializeField] private GameObject timerGameObject;
        [SerializeField] private TMP_Text timerText;

        [SerializeField] [LocalizedString] private string rankingTabLockedTextId;
        [SerializeField] private string singlePlayerTeaserIcon;
        [SerializeField] private string coopTeaserIcon;
        [SerializeField] [LocalizedString] private string tabTitleTeaserSinglePlayer;
        [SerializeField] [LocalizedString] private string tabTitleTeaserCoop;
        [SerializeField] private GenericTeaserDialogProperties singlePlayerTeaser;
        [SerializeField] private GenericTeaserDialogProperties coopTeaser;
        [SerializeField] [LocalizedString] private string noEventRunningId;
        [SerializeField] [LocalizedString] private string noCoopId;

        /// <summary>
        /// Built lazily by GetTabSetup and then reused, so changes to IsHidden, IsInactive, icons
        /// and titles carry over between rebuilds.
        /// </summary>
        private TabSetupVO[] tabSetup;

        private LeagueEventData currentLeagueEvent;
        /// <summary>
        /// True while this dialog is registered for the once-per-second UpdateCall; it keeps the
        /// dialog from registering twice.
        /// </summary>
        private bool isUpdateRunning;

        /// <summary>
        /// The teaser tab titles are localized once in DialogLoad and reused on every rebuild.
        /// </summary>
        private string         tabTitleTeaserSinglePlayerString;
        private string         tabTitleTeaserCoopString;

        protected override void DialogLoad()
        {
            // The teaser characters come from the dialog definition and are written into the
            // serialized teaser properties that ShowTeaser builds from.
            var dialogDef = (LeagueDialogDefinition)Definition;
            singlePlayerTeaser.LeftCharacter = dialogDef.playerTeaserCharLeft;
            singlePlayerTeaser.RightCharacter = dialogDef.playerTeaserCharRight;
            coopTeaser.LeftCharacter = dialogDef.coopTeaserCharLeft;
            coopTeaser.RightCharacter = dialogDef.coopTeaserCharRight;
            tabTitleTeaserSinglePlayerString = Localize.Text(tabTitleTeaserSinglePlayer);
            tabTitleTeaserCoopString = Localize.Text(tabTitleTeaserCoop);
        }

        protected override void DialogShow()
        {
            // Subscriptions exist only while the dialog is shown; DialogHide removes them again.
            LeagueService.LeagueEventEnd += OnLeagueEventEnd;
            LeagueService.LeagueEventUpdated += OnLeagueEventUpdated;
        }

        protected override void DialogHide()
        {
            LeagueService.LeagueEventEnd -= OnLeagueEventEnd;
            LeagueService.LeagueEventUpdated -= OnLeagueEventUpdated;

            // Clearing the flag lets the next PropertiesUpdated register the timer again.
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            isUpdateRunning = false;
        }

        protected override void PropertiesUpdated(LeagueDialogProperties newProperties)
        {
            // oldProperties holds the latest properties; the tab logic and the Show methods read
            // TabId and LeagueEventData from it.
            oldProperties = newProperties;
            currentLeagueEvent = oldProperties.LeagueEventData;
            if (IsNotTeasing())
            {
                if (!isUpdateRunning)
                {
                    // UpdateCall runs right away, so the timer text is filled before the first
                    // tick.
                    TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
                    UpdateCall();
                    isUpdateRunning = true;
                    timerGameObject.SetActive(true);
                }

                RefreshContent(oldProperties.TabId);
            }
            else
            {
                if (isUpdateRunning)
                {
                    TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
                    isUpdateRunning = false;
                }
                timerGameObject.SetActive(false);
                // Teaser mode forces the teaser tab, whatever TabId was requested.
                oldProperties.TabId = kTeaserTabIndex;
                OnLeagueLevelUpdated();
            }
        }

        /// <summary>
        /// Not teasing requires a current event, a player level at or above its RequiredLevel and,
        /// for co-op events only, membership in a co-op. A null event always means teaser mode.
        /// </summary>
        private bool IsNotTeasing() => currentLeagueEvent != null && PlayerService.MyPlayer.Level >= currentLeagueEvent.RequiredLevel && (currentLeagueEvent.Type != FarmEventsType.CoopPoints || CoopService.PlayerHasCoop());

        /// <summary>
        /// Ranking unlocks once the event's level is known and the points reach
        /// minPointsForRanking: with a minimum of 500, 499 points stays locked and 500 unlocks it.
        /// </summary>
        private bool IsRankingUnlocked() => currentLeagueEvent?.Level != null && !(currentLeagueEvent.Points < currentLeagueEvent.Level.minPointsForRanking);

        public void UpdateCall()
        {
            // Negative remaining time is clamped to zero, so the timer never shows a negative
            // duration.
            if (currentLeagueEvent?.RemainingRunningTime != null)
            {
                timerText.text = Localize.Duration(Mathf.Max(0f, currentLeagueEvent.RemainingRunningTime.RemainingTime), FarmFormatterDurationType.LongTimeExact);
            }
        }

        private void RefreshContent(int tabId)
        {
            // TabId is stored first so that OnLeagueLevelUpdated, whether it runs now or later,
            // shows the requested tab.
            oldProperties.TabId = tabId;
            // PlayerPoints events check the player's league level; every other event type checks
            // the co-op's.
            if (currentLeagueEvent.Type == FarmEventsType.PlayerPoints)
                CheckPlayerLeagueLevel(currentLeagueEvent.Id, OnLeagueLevelUpdated);
            else
                CheckCoopLeagueLevel(currentLeagueEvent.Id, OnLeagueLevelUpdated);
        }

        private static void CheckPlayerLeagueLevel(int eventId, Action followAction)
        {
            // A level of 0, or one that is not up to date, sends PlayerLeagueInfoServerAction with
            // saveLeagueLevel set to true; on that path followAction is not invoked here.
            if (PlayerService.LeagueLevel == 0 || !PlayerService.IsLeagueLevelUpToDate)
                PlayerLeagueInfoServerAction.Send(eventId, true);
            else
                followAction.Invoke();
        }

        private static void CheckCoopLeagueLevel(int eventId, Action followAction)
        {
            // This is the same check for the co-op league level; it sends
            // CoopLeagueInfoServerAction when the level is 0 or not up to date.
            if (CoopService.LeagueLevel == 0 || !CoopService.IsLeagueLevelUpToDate)
                CoopLeagueInfoServerAction.Send(eventId, true);
            else
                followAction.Invoke();
        }

        private void OnLeagueLevelUpdated()
        {
            var isItTeaser = !IsNotTeasing();
            // isRankingUnlocked is false in teaser mode, because of the short-circuit on
            // isItTeaser.
            var isRankingUnlocked = !isItTeaser && IsRankingUnlocked();

            var leagueTabSetup = tabSetup[kLeagueTabIndex];
            leagueTabSetup.IsHidden = isItTeaser;
            frame.Tabs.UpdateTab(leagueTabSetup);

            // Ranking Tab
            var rankingTabSettup = tabSetup[kRankingTabIndex];
            rankingTabSettup.IsHidden = isItTeaser;
            // A ranking tab that is visible but still locked becomes inactive. Its text gives the
            // reward index reached at minPointsForRanking, and that text is left unchanged when
            // the event has no level.
            if (!rankingTabSettup.IsHidden && !isRankingUnlocked)
            {
                rankingTabSettup.IsInactive = true;
                if (currentLeagueEvent.Level != null)
                {
                    var rankingIndex = LeagueService.GetRewardIndexByPoints(currentLeagueEvent.Type, currentLeagueEvent.Level.minPointsForRanking);
                    rankingTabSettup.IsInactiveText = Localize.Text(rankingTabLockedTextId, rankingIndex);
                }
            }
            else
                rankingTabSettup.IsInactive = false;
            frame.Tabs.UpdateTab(rankingTabSettup);

            // Overview tab
            var overviewTabSetup = tabSetup[kOverviewTabIndex];
            // The overview tab is hidden only when the co-op, collecting and player leagues are
            // all restricted.
            overviewTabSetup.IsHidden = FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.CoopLeague) &&
                                      FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.CollectingLeague) &&
                                      FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.PlayerLeague);
            frame.Tabs.UpdateTab(overviewTabSetup);

            // Teaser tab
            var teaserTabSetup = tabSetup[kTeaserTabIndex];
            var secondTeaserTabSettup = tabSetup[kTeaserSecondInstanceTabIndex];
            // In teaser mode both teaser tabs show. With no event, the first teases the
            // single-player league and the second the co-op league; with an event, the first
            // matches the event's type and the second shows the other type.
            if (isItTeaser)
            {
                secondTeaserTabSettup.IsHidden = false;

                if (currentLeagueEvent == null)
                {
                    teaserTabSetup.IconName = singlePlayerTeaserIcon;
                    teaserTabSetup.TitleText = tabTitleTeaserSinglePlayerString;

                    secondTeaserTabSettup.IconName = coopTeaserIcon;
                    secondTeaserTabSettup.TitleText = tabTitleTeaserCoopString;
                }
                else
                {
                    teaserTabSetup.IconName = currentLeagueEvent.Type == FarmEventsType.CoopPoints ? coopTeaserIcon : singlePlayerTeaserIcon;
                    teaserTabSetup.TitleText = currentLeagueEvent.Type == FarmEventsType.CoopPoints ? tabTitleTeaserCoopString : tabTitleTeaserSinglePlayerString;

                    secondTeaserTabSettup.IconName = currentLeagueEvent.Type == FarmEventsType.CoopPoints ? singlePlayerTeaserIcon : coopTeaserIcon;
                    secondTeaserTabSettup.TitleText = currentLeagueEvent.Type == FarmEventsType.CoopPoints ? tabTitleTeaserSinglePlayerString : tabTitleTeaserCoopString;
                }
            }
            else
            {
                // Outside teaser mode only the first teaser tab is shown, teasing the league type
                // the current event is not. currentLeagueEvent cannot be null here, because
                // IsNotTeasing requires it.
                secondTeaserTabSettup.IsHidden = true;

                teaserTabSetup.IconName = currentLeagueEvent.Type == FarmEventsType.CoopPoints ? singlePlayerTeaserIcon : coopTeaserIcon;
                teaserTabSetup.TitleText = currentLeagueEvent.Type == FarmEventsType.CoopPoints ? tabTitleTeaserSinglePlayerString : tabTitleTeaserCoopString;;
            }
            frame.Tabs.UpdateTab(teaserTabSetup);
            frame.Tabs.UpdateTab(secondTeaserTabSettup);

            var showTabIndex = oldProperties.TabId;

            // A TabId of -1 asks for a default tab: ranking when it is unlocked, otherwise the
            // teaser tab in teaser mode or the league tab.
            if (showTabIndex == -1)
            {
                if (isRankingUnlocked)
                {
                    showTabIndex = kRankingTabIndex;
                }
                else
                {
                    showTabIndex = isItTeaser ? kTeaserTabIndex : kLeagueTabIndex;
                }
            }

            // The overview override applies only once: it wins over any tab index and is cleared
            // after use.
            if (oldProperties.OverrideWithOverviewTabActive)
            {
                ShowOverview();
                oldProperties.OverrideWithOverviewTabActive = false;
            }
            else if (showTabIndex == kLeagueTabIndex)
            {
                ShowLeagueContent();
            }
            else if (showTabIndex == kRankingTabIndex)
            {
                ShowRanking();
            }
            else if (showTabIndex == kOverviewTabIndex)
            {
                ShowOverview();
            }
            else if (showTabIndex == kTeaserTabIndex)
            {
                // In teaser mode the first teaser tab shows the current event's teaser with its
                // RequiredLevel. With no event, it shows the player-league teaser as not running.
                if (isItTeaser)
                {
                    if (currentLeagueEvent == null)
                    {
                        ShowTeaser(showTabIndex, FarmEventsType.PlayerPoints, false, FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.PlayerLeague));
                    }
                    else
                    {
                        ShowTeaser(showTabIndex, currentLeagueEvent.Type, true, currentLeagueEvent.RequiredLevel);
                    }
                }
                else
                {
                    // Outside teaser mode the first teaser tab shows the other league type as not
                    // running; a co-op event leads to the PlayerPoints teaser and the
                    // CollectingLeague restriction level.
                    ShowTeaser(showTabIndex, currentLeagueEvent.Type == FarmEventsType.CoopPoints ? FarmEventsType.PlayerPoints : FarmEventsType.CoopPoints, false, FeatureRestrictionService.GetRestrictionLevel(currentLeagueEvent.Type == FarmEventsType.CoopPoints ? RestrictedFeature.CollectingLeague : RestrictedFeature.CoopLeague));
                }
            }
            else if (showTabIndex == kTeaserSecondInstanceTabIndex)
            {
                // The second teaser tab shows the co-op teaser when there is no event, and
                // otherwise the type opposite to the event's.
                if (currentLeagueEvent == null)
                {
                    ShowTeaser(showTabIndex, FarmEventsType.CoopPoints, false, FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.CoopLeague));
                }
                else
                {
                    ShowTeaser(showTabIndex, currentLeagueEvent.Type == FarmEventsType.CoopPoints ? FarmEventsType.PlayerPoints : FarmEventsType.CoopPoints, false, FeatureRestrictionService.GetRestrictionLevel(currentLeagueEvent.Type == FarmEventsType.CoopPoints ? RestrictedFeature.CollectingLeague : RestrictedFeature.CoopLeague));
                }
            }
        }

        private void ShowLeagueContent()
        {
            // A co-op event whose points may be outdated sends a co-op league info request, and
            // the league content is not displayed on this call.
            if (currentLeagueEvent.Type == FarmEventsType.CoopPoints && LeagueService.CoopLeaguePointsMaybeOutdated)
            {
                CoopLeagueInfoServerAction.Send(currentLeagueEvent.Id, true);
            }
            else
            {
                frame.Tabs.SwitchToTab(kLeagueTabIndex);
                // contents[0] is the league content paired with the league tab; the ranking,
                // overview and teaser views use entries 1, 2 and 3.
                contentWidget.DisplayContent(new ScreenIdentifier(contents[0].ContentPrefabName));
                contentWidget.UpdateProperties(new LeagueDialogContentProperties(oldProperties.LeagueEventData));
            }
        }

        private void ShowRanking()
        {
            frame.Tabs.SwitchToTab(kRankingTabIndex);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[1].ContentPrefabName));
            contentWidget.UpdateProperties(new LeagueDialogContentProperties(oldProperties.LeagueEventData));
        }

        private void ShowOverview()
        {
            frame.Tabs.SwitchToTab(kOverviewTabIndex);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[2].ContentPrefabName));
            contentWidget.UpdateProperties(new LeagueDialogContentProperties(oldProperties.LeagueEventData));
        }
        
        private void ShowTeaser(int tabIndex, FarmEventsType leagueType, bool isRunning, int requiredLevel)
        {
            frame.Tabs.SwitchToTab(tabIndex);
            contentWidget.DisplayContent(new ScreenIdentifier(contents[3].ContentPrefabName));

            // isRunning is true only for the current event's teaser in teaser mode, and
            // requiredLevel is read only on that path.
            if (isRunning)
            {
                switch (leagueType)
                {
                    case FarmEventsType.CoopPoints:
                    {
                        // For a co-op event the body gives the required level when the player is
                        // below it; otherwise the player is being teased for having no co-op, so
                        // the no-co-op text is shown.
                        contentWidget.UpdateProperties(new GenericTeaserDialogProperties(coopTeaser)
                        {
                            TitleText = Localize.Text(coopTeaser.TitleText),
                            BodyText = requiredLevel > PlayerService.MyPlayer.Level 
                                ? Localize.Text(coopTeaser.BodyText, requiredLevel) 
                                : Localize.Text(noCoopId)
                        });
                        break;
                    }
                    default:
                    {
                        contentWidget.UpdateProperties(new GenericTeaserDialogProperties(singlePlayerTeaser)
                        {
                            TitleText = Localize.Text(singlePlayerTeaser.TitleText),
                            BodyText = Localize.Text(singlePlayerTeaser.BodyText, requiredLevel)
                        });
                        break;
                    }
                }
            }
            else
            {
                // When the teased league is not running, the body is the no-event text for either
                // league type.
                var properties = leagueType == FarmEventsType.CoopPoints ? coopTeaser : singlePlayerTeaser;
                contentWidget.UpdateProperties(new GenericTeaserDialogProperties(properties)
                {
                    TitleText = Localize.Text(properties.TitleText),
                    BodyText = Localize.Text(noEventRunningId)
                });
            }
        }

        private void OnLeagueEventUpdated(LeagueEventData farmEventData)
        {
            // Only updates for the event on display rebuild the tabs; with no current event, every
            // update is ignored.
            if (currentLeagueEvent != null && currentLeagueEvent.Id == farmEventData.Id)
            {
                OnLeagueLevelUpdated();
            }
        }

        private void OnLeagueEventEnd(LeagueEventData data)
        {
            // The dialog closes when the event it shows ends.
            if (currentLeagueEvent != null && data.Id == currentLeagueEvent.Id)
            {
                UIService.CloseDialog(ScreenId);
            }
        }

        protected override TabSetupVO[] GetTabSetup()
        {
            // The base setup is fetched once and cached in tabSetup.
            return tabSetup ?? (tabSetup = base.GetTabSetup());
        }

        protected override void OnTabSelected(int tabIndex)
        {
            // The league and ranking tabs go through RefreshContent so the league level is checked
            // first; every other tab rebuilds directly.
            if (tabIndex == kLeagueTabIndex || tabIndex == kRankingTabIndex)
            {
                RefreshContent(tabIndex);
            }
            else
            {
                oldProperties.TabId = tabIndex;
                OnLeagueLevelUpdated();
            }
        }
    }
}
