using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Fetches another player's data for a visit of one of their farms: the player and outskirts
    /// come with this answer, then the farm and its productions are asked for, and the visit state
    /// is entered once all of it is there.
    /// </summary>
    public class VisitOtherFarmInfoServerAction : AServerAction<VisitOtherFarmInfoRequest, VisitOtherFarmInfoResponse>
    {
        private readonly long playerId;
        private readonly FarmsType farmType;

        public VisitOtherFarmInfoServerAction()
        {
        }

        private VisitOtherFarmInfoServerAction(long playerId, FarmsType farmType) : base(() => OnVisitDataReceived(playerId, farmType))
        {
            this.playerId = playerId;
            this.farmType = farmType;
        }

        public override int CommandId => 62;

        public override IMessage CreateRequestMessage()
        {
            return new VisitOtherFarmInfoRequest { PlayerId = playerId, FarmId = (int) farmType };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(VisitOtherFarmInfoResponse message, StatusCode statusType)
        {
        }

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
        }

        public override void HandleLostRequest()
        {
        }

        /// <summary>
        /// The farm (ground, buildings, constructions) and then its productions are loaded before
        /// the open dialogs close and the visit state shows the farm.
        /// </summary>
        private static void OnVisitDataReceived(long playerId, FarmsType farmType)
        {
            FarmInfoServerAction.Send(playerId, farmType, () => ProductionInfoServerAction.Send(playerId, () =>
            {
                UIService.CloseAllDialogs();
                FarmStateService.GoToOtherPlayerFarmState();
            }));
        }

        public static void Send(long playerId, FarmsType farmType)
        {
            NetworkService.Request(new VisitOtherFarmInfoServerAction(playerId, farmType), false);
        }
    }
}
