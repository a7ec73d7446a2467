/*
 * Turns a server LeagueEventParam into a LeagueEventData. It combines balancing data for the type
 * id with the league level of the matching owner. Points are carried over from an event already
 * known under the same id.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class LeagueEventBuilder
    {
        public static LeagueEventData Build(LeagueEventParam leagueEventParam)
        {
            var balancingType = BalancingDataService.GetBalancingData<farmEventType>(leagueEventParam.TypeId);
            // The numeric type id is cast straight to the enum, and the same id is used for the
            // balancing lookup.
            var type = (PELSALIA.AoK.Generated.Balancing.FarmEventsType) leagueEventParam.TypeId;

            var buildLeagueEventData = new LeagueEventData
            {
                Id = leagueEventParam.EventId,
                Name = balancingType.name,
                Type = type,
                RequiredLevel = balancingType.requPlayerLevelSpecified ? balancingType.requPlayerLevel : 0,
                TimeUntilStart = new ProgressTime(leagueEventParam.StartTime, leagueEventParam.StartTime),

                // on a fresh new start use duration instead of time until end, otherwise duration is overwritten when parsing time until end
                RemainingRunningTime = GetCurrentDuration(leagueEventParam),
                LeagueRewardId = leagueEventParam.RewardId
            };
            
            // Player-points events use the player's league level and co-op events use the co-op's
            // level. Any other type uses the collect league level.
            var leagueLevel = type switch
            {
                FarmEventsType.PlayerPoints => PlayerService.LeagueLevel,
                FarmEventsType.CoopPoints => CoopService.LeagueLevel,
                _ => PlayerService.CollectLeagueLevel,
            };
            
            // The league level is 1-based. Level 3 reads difficultyLevel[2], and a level of 0 or
            // below leaves Level null.
            buildLeagueEventData.Level = leagueLevel > 0 ? balancingType.difficultyLevel[leagueLevel - 1] : null;

            // Copying the known points keeps a rebuild from resetting progress to 0.
            if (LeagueService.GetLeagueEvent(buildLeagueEventData.Id) is {} timedEventData)
            {
                buildLeagueEventData.Points = timedEventData.Points;
            }

            return buildLeagueEventData;
        }

        private static ProgressTime GetCurrentDuration(LeagueEventParam eventParam)
        {
            // A StartTime of 0 or below means the event has already begun. With Duration 3600 and
            // StartTime -600, the first argument is 3000 against a total of 3600. A future start
            // gives the full Duration for both arguments.
            return eventParam.StartTime <= 0 ? new ProgressTime(eventParam.Duration + eventParam.StartTime, eventParam.Duration) : new ProgressTime(eventParam.Duration, eventParam.Duration);
        }
    }
}
