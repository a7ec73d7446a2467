/*
 * Loads the coop help point records and the collect cooldown for the current player and stores
 * them in CoopService. HandleResponse combines project points and per-member points into one
 * CoopPointsRecord array, which CollectCoopHelpPointsServerAction later reads and clears. An
 * error, or a response with no points, stores null instead.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopHelpInfoServerAction : AServerAction<CoopPointsInfoRequest, CoopPointsInfoResponse>
    {
        private readonly long playerId;
        private readonly long coopId;

        public CoopHelpInfoServerAction() : base() { }

        private CoopHelpInfoServerAction(System.Action successCallback, System.Action<StatusCode> failCallback) : base(successCallback, failCallback)
        {
            // RetryOnReconnect is set only on this path; the parameterless constructor leaves it
            // at its default.
            RetryOnReconnect = true;
            // Without a player, both ids stay 0 and the request goes out with zero ids.
            if (PlayerService.MyPlayer != null) // Might be null if our player is still starting!
            {
                playerId = PlayerService.MyPlayerId;
                coopId = PlayerService.MyPlayer.CoopId;
            }
        }

        public override int CommandId => (int)COOP_POINTS_INFO;

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new CoopPointsInfoRequest
            {
                PlayerId = playerId,
                CoopId = coopId,
            };
        }

        protected override void HandleResponse(CoopPointsInfoResponse message)
        {
            CoopService.SetCollectCooldown(message.CooldownTime);
            int projectCount = message.ProjectPoints > 0 ? 1 : 0;
            int pointsCount = message.Points?.Count ?? 0;
            // Stores null rather than an empty array when there are neither project points nor
            // member points.
            if (projectCount + pointsCount == 0)
            {
                CoopService.SetPointRecords(null);
            }
            else
            {
                // The project record, if present, goes at index 0 and member records follow. For
                // example, 50 project points and 2 members give a 3-slot array with the members in
                // slots 1 and 2.
                CoopPointsRecord[] pointsRecords = new CoopPointsRecord[pointsCount + projectCount];

                if (projectCount != 0)
                {
                    pointsRecords[0] = CoopFactory.BuildPointsRecord(message.ProjectPoints, CoopPointsRecord.CustomPointsType.Projects);
                    pointsRecords[0].ListIndex = 0;
                }

                for (int i = 0; i < pointsCount; i++)
                {
                    int index = i + projectCount;
                    pointsRecords[index] = CoopFactory.BuildPointsRecord(message.Points?[i]);
                    // ListIndex counts the position within message.Points, so in that example the
                    // member records carry 0 and 1 while sitting in slots 1 and 2.
                    pointsRecords[index].ListIndex = i;
                }

                CoopService.SetPointRecords(pointsRecords);
            }
        }

        protected override void HandleError(CoopPointsInfoResponse message, StatusCode statusType)
        {
            CoopService.SetPointRecords(null);
        }

        public static void Send(System.Action successCallback = null, System.Action<StatusCode> failCallback = null)
        {
            NetworkService.Request(new CoopHelpInfoServerAction(successCallback, failCallback));
        }
    }
}
