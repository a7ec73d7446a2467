/*
 * Requests the league ranking of the player's co-op for one event and hands the result to
 * LeagueService. Send builds the action, capturing the event id, the current co-op and player ids,
 * and an optional failure callback; CreateRequestMessage sends those three ids. HandleResponse
 * turns the ranking entries into view objects through
 * PlayerLeagueRankingServerAction.CreateLeagueRankingParamList, using co-op XP thresholds for
 * levels and one fixed picture for every entry. It then stores them with a timestamp, the league
 * id and the co-op's own rank.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class CoopLeagueRankingServerAction : AServerAction<CoopLeagueRankingRequest, CoopLeagueRankingResponse>
    {
        /// <summary>
        /// The ids are read from the services once, at construction, so the request carries the
        /// co-op and player current at the time of Send.
        /// </summary>
        private readonly long playerId;
        private readonly long coopId;
        private readonly int eventId;
        private readonly Action requestFailedCallback;

        /// <summary>
        /// The parameterless constructor leaves every field at its default: ids 0, event 0 and no
        /// callback.
        /// </summary>
        public CoopLeagueRankingServerAction() { }

        private CoopLeagueRankingServerAction(int eventId, Action requestFailedCallback = null)
        {
            this.eventId = eventId;
            coopId       = CoopService.MyCoopId;
            playerId     = PlayerService.MyPlayerId;
            // The general error dialog is turned off for this request; HandleError dispatches the
            // caller's callback.
            ShowGeneralErrorDialog = false;
            this.requestFailedCallback = requestFailedCallback;
        }

        public override int CommandId => 414;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override IMessage CreateRequestMessage()
        {
            return new CoopLeagueRankingRequest
            {
                PlayerId   = playerId,
                CoopId     = coopId,
                EventId    = eventId
            };
        }

        protected override void HandleResponse(CoopLeagueRankingResponse message)
        {
            // Without ranking entries the stored Ranking stays null and MyRank stays 0; MyRank
            // also stays 0 when the co-op is not among the entries.
            List<LeagueRankingVO> leagueRanking = null;
            var                   myRank        = 0;

            if ((message.RankingEntry != null))
            {
                // Own-entry matching uses the co-op id read when the response arrives, not the
                // coopId captured for the request.
                var myCoopId = CoopService.MyCoopId;
                var coopLevels = BalancingDataService.GetBalancingData<cooplevelType>();
                
                // Passing true marks every entry as a co-op row; each entry's level comes from the
                // co-op XP thresholds.
                leagueRanking = PlayerLeagueRankingServerAction.CreateLeagueRankingParamList(message.RankingEntry,
                                                                                             myCoopId,
                                                                                             vo => SetUpLeagueRankingLevel(coopLevels, vo),
                                                                                             GetProfilePictureAssetName,
                                                                                             ref myRank,
                                                                                             true);
            }

            var properties = new LeagueRankingContentProperties
            {
                Ranking   = leagueRanking,
                Timestamp = TimeUtil.RealTimeSinceStartup,
                LeagueId  = message.LeagueId,
                MyRank    = myRank,
                EventType = FarmEventsType.CoopPoints
            };

            LeagueService.SetNewRankingProperties(properties);
        }

        /// <summary>
        /// Level is the index of the first co-op level whose required XP exceeds the entry's XP.
        /// With thresholds 0, 100, 250 and XP 120, level is 2. XP at or above the top threshold
        /// gives the top level, the number of co-op levels.
        /// </summary>
        private static void SetUpLeagueRankingLevel(IReadOnlyList<cooplevelType> coopLevels, LeagueRankingVO vo)
        {
            vo.Level = coopLevels.Count;
            for (var i = 0; i < coopLevels.Count; i++)
            {
                if (coopLevels[i].requiredCoopXp > vo.Xp)
                {
                    vo.Level = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Every co-op entry gets this asset name, whatever picture id the message holds.
        /// </summary>
        private const string kDefaultProfilePicture = "SquirrelDecoGfx";
        private static string GetProfilePictureAssetName(int id)
        {
            return kDefaultProfilePicture;
        }

        protected override void HandleError(CoopLeagueRankingResponse message, StatusCode statusType)
        {
            // Runs the failure callback that was passed to Send.
            requestFailedCallback.Dispatch();
        }

        public static void Send(int eventId, Action requestFailedCallback = null) => NetworkService.Request(new CoopLeagueRankingServerAction(eventId, requestFailedCallback));
    }
}
