/*
 * Holds the timing, identity, reward and points state of one league event. Active and ended states
 * are derived from the start countdown and the running time. Whether the player has seen the event
 * is kept in PlayerPrefs, with one entry per event type.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class LeagueEventData : IFarmEventData, IFarmEventTime
    {
        private const string kLeagueEventDataPreferenceKey = "LEAGUE_READ_";

        private ProgressTime timeUntilStart;
        private string cachedPlayerPreferencesKey;

        public int Id { get; set; }
        public string Name { get; set; }
        public FarmEventsType Type { get; set; }
        public int RequiredLevel { get; set; }
        public ProgressTime RemainingRunningTime { get; set; }
        public int LeagueRewardId { get; set; }
        public long Points { get; set; }
        public difficultyLevelType Level { get; set; }

        /// <summary>
        /// Before the start both flags are false. While running only IsActive is true, and after
        /// the end only HasEnded is true.
        /// </summary>
        public bool IsActive => TimeUntilStart.IsComplete && !RemainingRunningTime.IsComplete;

        public bool HasEnded => TimeUntilStart.IsComplete && RemainingRunningTime.IsComplete;

        public ProgressTime TimeUntilStart
        {
            get => timeUntilStart;
            set
            {
                timeUntilStart = value;
                // HasBeenStarted is fixed when this setter runs and is not updated as time passes.
                // An event that was pending when built and is running now has IsActive true and
                // HasBeenStarted false, and LeagueModel detects exactly that to request fresh
                // events.
                HasBeenStarted = timeUntilStart.IsComplete;
            }
        }

        public bool HasBeenStarted { get; private set; }

        public override string ToString()
        {
            return $"Id={Id}, Name={Name}, Type={Type}, TimeUntilStart={TimeUntilStart.RemainingTime}, " +
                   $"RemainingTime={RemainingRunningTime.RemainingTime}, LeagueRewardId={LeagueRewardId}, Points={Points}";
        }

        /// <summary>
        /// The key is built from Type on first read and cached, so changing Type afterwards keeps
        /// the old key.
        /// </summary>
        public string PreferenceKey => cachedPlayerPreferencesKey ?? (cachedPlayerPreferencesKey = kLeagueEventDataPreferenceKey + Type);

        /// <summary>
        /// The entry holds the highest seen id for this type. A missing key reads as 0, so any
        /// event with a positive id starts out unseen.
        /// </summary>
        public bool HasPlayerSeenThisEvent => PlayerPrefs.GetInt(PreferenceKey) >= Id;
    }
}
