/*
 * Controls the league building's notification indicator. OnEnable subscribes to league-event,
 * all-events, player-level and co-op-joined notifications, and OnDisable removes the same
 * handlers. Every handler recomputes the indicator from the full league event list. Start does
 * this once and asks LeagueService to refresh competitions. A tap goes to
 * LeagueService.LeagueEventTapped, which marks the active event seen and opens the league dialog.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class LeagueController : OutskirtBuildingController
    {
        protected override void Start()
        {
            base.Start();

            UpdateIndicators(LeagueService.GetAllLeagueEvents());
            LeagueService.UpdateCompetition();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            LeagueService.LeagueEventUpdated += OnLeagueEventStateChanged;
            LeagueService.AllLeagueEventsUpdated += OnAllLeagueEventsUpdated;
            PlayerService.MyPlayerLevelChanged += OnPlayerLevelChanged;
            CoopService.CoopJoined += OnCoopJoined;
            // This registers the instance with SceneInfoService. OnDisable removes it by type.
            SceneInfoService.Register(this);
        }

        protected override void OnDisable()
        {
            LeagueService.LeagueEventUpdated -= OnLeagueEventStateChanged;
            LeagueService.AllLeagueEventsUpdated -= OnAllLeagueEventsUpdated;
            PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
            CoopService.CoopJoined -= OnCoopJoined;
            SceneInfoService.Remove<LeagueController>();
            // The base call comes last here and first in OnEnable, so the base setup stays in
            // place while the handlers are attached.
            base.OnDisable();
        }

        private void UpdateIndicators(System.Collections.Generic.IReadOnlyList<LeagueEventData> data)
        {
            // The indicator shows only when at least one event is unrestricted, active and unseen.
            // A null or empty list, or no such event, turns it off.
            bool shouldShowIndicator = false;
            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    LeagueEventData leagueEvent = data[i];

                    // Restricted or inactive events never light the indicator, even if they are
                    // unseen.
                    if (LeagueService.IsRestricted(leagueEvent) || !leagueEvent.IsActive)
                    {
                        continue;
                    }

                    if (!leagueEvent.HasPlayerSeenThisEvent)
                    {
                        // An unseen co-op event only counts when the player is in a co-op. When
                        // the player has no co-op, such an event is skipped and later unseen
                        // events are still checked.
                        if (leagueEvent.Type == FarmEventsType.CoopPoints && !CoopService.PlayerHasCoop())
                        {
                            continue;
                        }

                        // One qualifying event is enough, so the loop stops at the first one.
                        shouldShowIndicator = true;
                        break;
                    }
                }
            }

            if (shouldShowIndicator)
            {
                IndicatorService.ShowIndicatorForEvent(this);
            }
            else
            {
                IndicatorService.DeactivateIndicator(this);
            }
        }

        private void OnAllLeagueEventsUpdated()
        {
            UpdateIndicators(LeagueService.GetAllLeagueEvents());
        }

        private void OnLeagueEventStateChanged(LeagueEventData leagueEvent)
        {
            UpdateIndicators(LeagueService.GetAllLeagueEvents());
        }

        protected override void TapBehaviour()
        {
            LeagueService.LeagueEventTapped();
        }

        private void OnPlayerLevelChanged(int playerLevel)
        {
            UpdateIndicators(LeagueService.GetAllLeagueEvents());
        }

        private void OnCoopJoined(CoopData coopData)
        {
            UpdateIndicators(LeagueService.GetAllLeagueEvents());
        }


        /// <summary>
        /// This building loads nothing per level.
        /// </summary>
        protected override void LoadBuilding(int level)
        {
        }

        protected override void CheckIndicator()
        {
            UpdateIndicators(LeagueService.GetAllLeagueEvents());
        }
    }
}
