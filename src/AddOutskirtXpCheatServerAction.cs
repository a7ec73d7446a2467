/*
 * Sends a cheat request that grants outskirt XP to a player and, when the server replies, writes
 * the returned stage and XP into the outskirts model and drops a reward pellet for the gained
 * amount. Send builds the action through the private constructor and passes it to the network
 * service, which uses CreateRequestMessage to build the outgoing message and HandleResponse to
 * apply the reply. The prediction, rollback, error and lost-request hooks are empty, so the client
 * changes nothing until the reply arrives.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class AddOutskirtXpCheatServerAction : AServerAction<AddOutskirtXpCheatRequest, AddOutskirtXpCheatResponse>
    {
        public override int CommandId => (int)CompositionCommands.AddOutskirtXpCheatRequest;

        private readonly long playerId;
        private readonly int outskirtType;
        private readonly int xp;

        private AddOutskirtXpCheatServerAction(long playerId, int xp, int outskirtType)
        {
            this.playerId = playerId;
            this.xp = xp;
            this.outskirtType = outskirtType;
        }

        public override IMessage CreateRequestMessage() =>
            new AddOutskirtXpCheatRequest
            {
                PlayerId = playerId,
                OutskirtType = outskirtType,
                Xp = xp,
            };

        protected override void PredictClient() { }
        protected override void RollbackPrediction() { }
        protected override void HandleError(AddOutskirtXpCheatResponse message, StatusCode statusType) { }

        protected override void HandleResponse(AddOutskirtXpCheatResponse message)
        {
            // The boolean tells the model whether the target is the local player, so the same
            // action can update another player's outskirt.
            var outskirt = OutskirtsModel.GetOutskirt(PlayerService.MyPlayerId == playerId, (OutskirtsType)outskirtType);
            // The gain must be read before SetOutskirtsXp overwrites the stored value; for
            // example, stored 40 and replied 65 gives a pellet of 25.
            var xpAdded = message.Xp - outskirt.OutskirtsXp;
            OutskirtsModel.SetOutskirt(PlayerService.MyPlayerId == playerId, (OutskirtsType)outskirtType, message.Stage);
            OutskirtsModel.SetOutskirtsXp(PlayerService.MyPlayerId == playerId, (OutskirtsType)outskirtType, message.Xp);
            var startPosition = CameraService.MainCamera.CameraPosition;
            startPosition.z = 100;
            // Market gets its own icon; every other outskirt type uses the fishing XP icon.
            var spriteName = outskirtType == (int)OutskirtsType.Market ? "MarketXpIcn" : "XPFishingIcn";
            RewardPelletsService.DropPellet(spriteName, xpAdded, startPosition);
        }

        public override void HandleLostRequest() { }

        public static void Send(long playerId, int xp, int outskirtType)
        {
            NetworkService.Request(new AddOutskirtXpCheatServerAction(playerId, xp, outskirtType));
        }
    }
}
