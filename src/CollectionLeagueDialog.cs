/*
 * Shows a three-tab league dialog (league, ranking, overview) for one league event and keeps a
 * countdown of its remaining time. Each properties update or tab click stores the wanted tab in
 * oldProperties.TabId and then goes through CheckCollectLeagueLevel, which proceeds only once the
 * player's collection league level is known and current. OnLeagueLevelUpdated then refreshes the
 * tab states and shows the chosen content. A once-per-second TimeService callback drives
 * UpdateCall from the first properties update until DialogHide, and the dialog closes itself when
 * the event it displays ends.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace PELSALIA.AoK
{
    public class CollectionLeagueDialog : ADialogView<LeagueDialogProperties>, IUpdate
    {
        [Header("Event timer")]
        [SerializeField]
        private GameObject timerGameObject;

        [SerializeField]
        private TMP_Text timerText;

        [SerializeField]
        [LocalizedString]
        private string rankingTabLockedTextId;

        /// <summary>
        /// Each index selects both the entry in tabSetup and the contents slot used by the matching
        /// Show method. The ranking index is public and used by CollectionLeagueDialogContent to
        /// open this dialog on that tab.
        /// </summary>
        private const int kLeagueTabIndex = 0;
        public const int kRankingTabIndex = 1;
        private const int kOverviewTabIndex = 2;
        private TabSetupVO[] tabSetup;
        /// <summary>
        /// The value is stored as an object once, so every per-second call to Localize.Duration
        /// passes the same instance.
        /// </summary>
        private readonly object formatterDurationTypeAsObject = FarmFormatterDurationType.LongTimeExact;
        private LeagueEventData currentLeagueEvent;
        /// <summary>
        /// Keeps repeated property updates from registering the per-second call twice; DialogHide
        /// resets it.
        /// </summary>
        private bool isUpdateRunning;

        protected override void DialogShow()
        {
            CollectionLeagueService.LeagueEventEnd += OnLeagueEventEnd;
        }

        protected override void DialogHide()
        {
            CollectionLeagueService.LeagueEventEnd -= OnLeagueEventEnd;
            // Stopping the ticks and clearing the flag lets the next PropertiesUpdated register
            // the ticks again.
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            isUpdateRunning = false;
        }

        private void OnLeagueEventEnd(LeagueEventData eventData)
        {
            // Only the end of the displayed event closes the dialog, not the end of another
            // league.
            if (eventData.Id == currentLeagueEvent.Id)
            {
                UIService.CloseDialog(ScreenId);
            }
        }

        private void OnLeagueLevelUpdated()
        {
            bool isRankingUnlocked = IsRankingUnlocked();

            UpdateTabs(isRankingUnlocked);

            // -1 means no tab was requested. Ranking is then chosen when unlocked, otherwise the
            // league tab; for example, 350 points with a minimum of 300 opens ranking.
            int tabId = oldProperties.TabId;
            if (tabId == -1)
            {
                tabId = isRankingUnlocked ? kRankingTabIndex : kLeagueTabIndex;
            }

            //Immediately switch to corresponding Tab
            if (tabId == kLeagueTabIndex)
            {
                ShowLeagueContent();
            }
            else if (tabId == kRankingTabIndex)
            {
                ShowRanking();
            }
            else if (tabId == kOverviewTabIndex)
            {
                ShowOverview();
            }
        }

        /// <summary>
        /// The ranking tab always stays visible but turns inactive while locked. Its text names the
        /// reward index at the ranking threshold: with thresholds 100, 300 and 600 and a
        /// minPointsForRanking of 300, the index is 2, because 600 is the first threshold above
        /// 300.
        /// </summary>
        private void UpdateTabs(bool isRankingUnlocked)
        {
            TabSetupVO tabData = tabSetup[kLeagueTabIndex];
            tabData.IsHidden = false;
            frame.Tabs.UpdateTab(tabData);

            tabData = tabSetup[kRankingTabIndex];
            tabData.IsHidden = false;

            if (!isRankingUnlocked)
            {
                tabData.IsInactive = true;

                if (currentLeagueEvent.Level != null)
                {
                    int rewardIndex = CollectionLeagueService.GetRewardIndexByPoints(currentLeagueEvent.Type, currentLeagueEvent.Level.minPointsForRanking);
                    tabData.IsInactiveText = Core.Localization.Localize.Text(rankingTabLockedTextId, rewardIndex);
                }
            }
            else
            {
                tabData.IsInactive = false;
            }

            frame.Tabs.UpdateTab(tabData);

            tabData = tabSetup[kOverviewTabIndex];
            frame.Tabs.UpdateTab(tabData);
        }

        private bool IsRankingUnlocked()
        {
            // Unlocked only when level data exists and the points reach minPointsForRanking. A
            // null event counts as locked.
            return currentLeagueEvent?.Level != null && currentLeagueEvent.Points >= currentLeagueEvent.Level.minPointsForRanking;
        }

        protected override void PropertiesUpdated(LeagueDialogProperties newProperties)
        {
            oldProperties = newProperties;

            currentLeagueEvent = oldProperties.LeagueEventData;

            if (!isUpdateRunning)
            {
                TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
                // Runs once at once so the timer text is filled before the first one-second tick.
                UpdateCall();
                isUpdateRunning = true;

                timerGameObject.SetActive(true);
            }

            RefreshContent(oldProperties.TabId);
        }

        protected override TabSetupVO[] GetTabSetup()
        {
            // The setup is built once and kept, so UpdateTabs edits the same TabSetupVO instances
            // on every call.
            return tabSetup ?? (tabSetup = base.GetTabSetup());
        }

        protected override void OnTabSelected(int tabIndex)
        {
            RefreshContent(tabIndex);
        }

        private void RefreshContent(int tabId)
        {
            // Stored first because OnLeagueLevelUpdated reads the target tab from
            // oldProperties.TabId.
            oldProperties.TabId = tabId;
            CheckCollectLeagueLevel(OnLeagueLevelUpdated);
        }

        private static void CheckCollectLeagueLevel(System.Action followAction)
        {
            // A level of 0, or a level that is not up to date, means the tab state can't be
            // decided yet, so followAction is not invoked on this call.
            if (PlayerService.CollectLeagueLevel == 0 || !PlayerService.IsCollectionLeagueLevelUpToDate)
            {
                return; // wait until level is updated before calling the follow up action
            }

            followAction.Invoke();
        }

        /// <summary>
        /// Timer-Tick from TimeService.
        /// </summary>
        public void UpdateCall()
        {
            if (currentLeagueEvent?.RemainingRunningTime != null)
            {
                // Clamped at zero so an event past its end shows a zero duration, not a negative
                // one.
                float displayTime = Mathf.Max(0f, currentLeagueEvent.RemainingRunningTime.RemainingTime);
                timerText.text = Core.Localization.Localize.Duration(displayTime, formatterDurationTypeAsObject);
            }
        }

        /// <summary>
        /// The three Show methods differ only in tab index and contents slot. Each highlights its
        /// tab, swaps in that slot's prefab and passes the current event to it.
        /// </summary>
        private void ShowLeagueContent()
        {
            //Highlight corresponding correct tab
            frame.Tabs.SwitchToTab(kLeagueTabIndex);

            //Display the correct Content GameObject
            contentWidget.DisplayContent(new ScreenIdentifier(contents[0].ContentPrefabName));

            //Update Content and tabs of it
            contentWidget.UpdateProperties(new LeagueDialogContentProperties(oldProperties.LeagueEventData));
        }

        private void ShowRanking()
        {
            //Highlight corresponding correct tab
            frame.Tabs.SwitchToTab(kRankingTabIndex);

            //Display the correct Content GameObject
            contentWidget.DisplayContent(new ScreenIdentifier(contents[1].ContentPrefabName));

            //Update Content and tabs of it
            contentWidget.UpdateProperties(new LeagueDialogContentProperties(oldProperties.LeagueEventData));
        }

        private void ShowOverview()
        {
            //Highlight corresponding correct tab
            frame.Tabs.SwitchToTab(kOverviewTabIndex);

            //Display the correct Content GameObject
            contentWidget.DisplayContent(new ScreenIdentifier(contents[2].ContentPrefabName));

            //Update Content and tabs of it
            contentWidget.UpdateProperties(new LeagueDialogContentProperties(oldProperties.LeagueEventData));
        }
    }
}
