/*
 * Requests the player league ranking for an event and stores it in LeagueService as view objects
 * with levels, positions and the player's own rank. CreateLeagueRankingParamList is shared with
 * the co-op ranking action. It maps the entries in message order, numbers positions from 1 and
 * finds the caller's id, while the caller supplies the level rule and the picture lookup.
 * HandleResponse passes in the player XP thresholds and the inventory's profile pictures.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using Google.Protobuf.Collections;

namespace PELSALIA.AoK
{
    public class PlayerLeagueRankingServerAction : AServerAction<PlayerLeagueRankingRequest, PlayerLeagueRankingResponse>
    {
        private readonly long playerId;
        private readonly int eventId;
        public PlayerLeagueRankingServerAction() { }

        /// <summary>
        /// The player id is captured at construction, the general error dialog is turned off, and
        /// HandleError does nothing.
        /// </summary>
        private PlayerLeagueRankingServerAction(int eventId)
        {
            this.eventId = eventId;
            playerId     = PlayerService.MyPlayerId;
            ShowGeneralErrorDialog = false;
        }

        public override int CommandId => 412;

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override IMessage CreateRequestMessage()
        {
            return new PlayerLeagueRankingRequest
            {
                PlayerId   = playerId,
                EventId    = eventId
            };
        }

        protected override void HandleResponse(PlayerLeagueRankingResponse message)
        {
            // With no entries, Ranking stays null and MyRank stays 0.
            List<LeagueRankingVO> leagueRanking = null;
            var                   myRank        = 0;
            var                   entry         = message.RankingEntry;
            if (entry != null)
            {
                var playerLevels = BalancingDataService.GetBalancingData<playerlevelType>();
                leagueRanking = CreateLeagueRankingParamList(entry,
                                                             PlayerService.MyPlayerId,
                                                             vo => SetPlayerLevel(playerLevels, vo),
                                                             PlayerInventoryService.GetProfilePictureAssetName,
                                                             ref myRank,
                                                             false);
            }

            var properties = new LeagueRankingContentProperties
            {
                Ranking   = leagueRanking,
                Timestamp = TimeUtil.RealTimeSinceStartup,
                LeagueId  = message.LeagueId,
                MyRank    = myRank,
                EventType = FarmEventsType.PlayerPoints
            };

            LeagueService.SetNewRankingProperties(properties);
        }

        /// <summary>
        /// myId is compared with each entry's Id: a player id here, a co-op id from the co-op
        /// action. myRank keeps the caller's value when no entry matches, and takes the last
        /// matching position when several do.
        /// </summary>
        public static List<LeagueRankingVO> CreateLeagueRankingParamList(RepeatedField<LeagueRankingParam> messageRankingEntry, long myId, Action<LeagueRankingVO> setPlayerLevelAction, Func<int, string> getProfilePictureFromEntryId, ref int myRank,
            bool isCoopRanking)
        {
            var count         = messageRankingEntry.Count;
            // The list is created with room for every entry, and its length always equals the
            // entry count.
            var leagueRanking = new List<LeagueRankingVO>(count);
            for (var i = 0; i < count; i++)
            {
                var par = messageRankingEntry[i];
                // Position is 1-based and follows the order the server sent: the third entry gets
                // Position 3, and if it is the caller, myRank becomes 3.
                var vo = new LeagueRankingVO
                {
                    Position  = i + 1,
                    Name      = par.Name,
                    Id        = par.Id,
                    Points    = par.Points,
                    Xp        = par.Xp,
                    IsItMe     = par.Id == myId,
                    IsHeadline = false,
                    ProfilePictureAssetName = getProfilePictureFromEntryId.Invoke(par.ProfilePictureId),
                    IsCoopRanking = isCoopRanking,
                };
                if (vo.IsItMe)
                {
                    myRank = vo.Position;
                }

                // The level action runs after the other fields are set, because the level rules
                // read vo.Xp.
                setPlayerLevelAction.Invoke(vo);
                leagueRanking.Add(vo);
            }

            return leagueRanking;
        }

        /// <summary>
        /// Level is the index of the first player level whose required XP exceeds the entry's XP.
        /// With thresholds 0, 50, 200 and XP 60, level is 2. XP at or above the top threshold
        /// gives the top level, the number of player levels.
        /// </summary>
        private static void SetPlayerLevel(IReadOnlyList<playerlevelType> playerLevels, LeagueRankingVO vo)
        {
            // An empty level table leaves Level at 0.
            vo.Level = playerLevels.Count;
            for (var i = 0; i < playerLevels.Count; i++)
            {
                if (playerLevels[i].requiredXp > vo.Xp)
                {
                    vo.Level = i;
                    break;
                }
            }
        }

        protected override void HandleError(PlayerLeagueRankingResponse message, StatusCode statusType) { }

        public static void Send(int eventId) => NetworkService.Request(new PlayerLeagueRankingServerAction(eventId));
    }
}
