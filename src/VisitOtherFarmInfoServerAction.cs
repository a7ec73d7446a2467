using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Visits another player's farm: stores that player and its outskirts, loads the farm with
    /// FarmInfoServerAction and then enters the visiting state.
    /// </summary>
    public class VisitOtherFarmInfoServerAction : AServerAction<VisitOtherFarmInfoRequest, VisitOtherFarmInfoResponse>
    {
        private readonly long playerId;
        private readonly FarmsType farmType;

        public VisitOtherFarmInfoServerAction() { }

        private VisitOtherFarmInfoServerAction(long playerId, FarmsType farmType)
        {
            this.playerId = playerId;
            this.farmType = farmType;
        }

        public override int CommandId => 62;

        public override IMessage CreateRequestMessage()
        {
            return new VisitOtherFarmInfoRequest { PlayerId = playerId, FarmId = (int) farmType };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(VisitOtherFarmInfoResponse message, StatusCode statusType) { }

        protected override void HandleResponse(VisitOtherFarmInfoResponse message)
        {
            PlayerService.SetPlayer(new PlayerData
            {
                PlayerId = message.PlayerId,
                PlayerName = message.Name,
                Xp = message.Xp,
                Level = message.Level,
                CoopId = message.CoopId,
                PlayerProfilePictureId = message.ProfilePictureId
            });

            foreach (OutskirtParam outskirt in message.Outskirt)
            {
                OutskirtsModel.SetOutskirt(false, (OutskirtsType) outskirt.TypeId, outskirt.Stage);
            }

            FarmInfoServerAction.Send(message.PlayerId, farmType, FarmStateService.GoToOtherPlayerFarmState, null);
        }

        public override void HandleLostRequest() { }

        public static void Send(long playerId, FarmsType farmType)
        {
            NetworkService.Request(new VisitOtherFarmInfoServerAction(playerId, farmType), false);
        }
    }
}
