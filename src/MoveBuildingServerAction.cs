/*
 * Sends a building move or flip to the server and applies it locally at once. Send builds the
 * action and passes it to NetworkService. PredictClient moves the building in the local ground
 * model and records the previous rotation and grid position, and RollbackPrediction restores them.
 * Both an invalid-position error and a lost request ask for fresh farm info so the local state can
 * resync.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class MoveBuildingServerAction : AServerAction<MoveBuildingRequest, MoveBuildingResponse>
    {
        private readonly FarmsType farmType;
        private readonly int buildingId;
        private readonly long playerId;
        private readonly bool isFlipped;
        private readonly int posX;
        private readonly int posY;
        /// <summary>
        /// Filled by PredictClient through out parameters. A rollback overwrites these with the
        /// predicted values it moves away from.
        /// </summary>
        private bool oldRotated;
        private IntVector2 oldGridPos;

        public MoveBuildingServerAction()
        {
        }

        /// <summary>
        /// The only constructor that sets the move data. Send uses it.
        /// </summary>
        private MoveBuildingServerAction(long playerId, FarmsType farmType, int buildingId, bool isFlipped, int posX, int posY)
        {
            this.playerId = playerId;
            this.buildingId = buildingId;
            this.farmType = farmType;
            this.isFlipped = isFlipped;
            this.posX = posX;
            this.posY = posY;
        }

        public override int CommandId => 111;

        public override IMessage CreateRequestMessage()
        {
            // The farm enum is sent as its integer value.
            return new MoveBuildingRequest
            {
                FarmId = (int) farmType,
                BuildingId = buildingId,
                PlayerId = playerId,
                Flipped = isFlipped,
                PosX = posX,
                PosY = posY
            };
        }

        protected override void PredictClient()
        {
            // Whether the farm belongs to the local player is derived by comparing playerId with
            // the local player's id.
            BuildingGroundModel.Move(playerId == PlayerService.MyPlayerId, farmType, buildingId, isFlipped, new IntVector2(posX, posY), out oldRotated, out oldGridPos);
        }

        protected override void RollbackPrediction()
        {
            BuildingGroundModel.Move(playerId == PlayerService.MyPlayerId, farmType, buildingId, oldRotated, oldGridPos, out oldRotated, out oldGridPos);
        }

        protected override void HandleError(MoveBuildingResponse message, StatusCode statusType)
        {
            // Only an invalid position triggers a resync. Other error codes are not handled here.
            if (statusType == StatusCode.InvalidPosition)
            {
                FarmInfoServerAction.Send(playerId, farmType, null, null); // request farm info in case we are not up to date
            }
        }

        /// <summary>
        /// Left empty: on success the locally predicted move simply stands.
        /// </summary>
        protected override void HandleResponse(MoveBuildingResponse message)
        {
        }

        public override void HandleLostRequest()
        {
            FarmInfoServerAction.Send(playerId, farmType, null, null); // request farm info in case we are not up to date
        }

        public static void Send(long playerId, FarmsType farmType, int buildingId, bool isFlipped, int posX, int posY)
        {
            var action = new MoveBuildingServerAction(playerId, farmType, buildingId, isFlipped, posX, posY);
            NetworkService.Request(action, false);
        }
    }
}
