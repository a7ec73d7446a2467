/*
 * Cheat request sent under command 502. Nothing is predicted, rolled back or handled on error.
 * Only a successful reply changes local state, by writing the server's xp and level into the own
 * player model.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Cheat: sets the player's level, or adds xp when no level is given.
    /// </summary>
    public class AddXpCheatServerAction : AServerAction<AddXpCheatRequest, AddXpCheatResponse>
    {
        private readonly long playerId;
        private readonly int level;
        private readonly long xp;

        /// <summary>
        /// This constructor leaves playerId, level and xp at zero; only the private constructor
        /// that Send uses fills them.
        /// </summary>
        public AddXpCheatServerAction() { }

        private AddXpCheatServerAction(long playerId, int level, long xp)
        {
            this.playerId = playerId;
            this.level = level;
            this.xp = xp;
        }

        public override int CommandId => 502;

        /// <summary>
        /// A level of 0 counts as not given. For example, level 0 with xp 500 sends Xp = 500, while
        /// level 12 with xp 500 sends only Level = 12 and the xp is dropped.
        /// </summary>
        public override IMessage CreateRequestMessage()
        {
            // Only one of level or xp is set; level wins when both are given.
            return level != 0
                ? new AddXpCheatRequest { PlayerId = playerId, Level = level }
                : new AddXpCheatRequest { PlayerId = playerId, Xp = xp };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(AddXpCheatResponse message, StatusCode statusType) { }

        protected override void HandleResponse(AddXpCheatResponse message)
        {
            // The reply's xp and level are passed on as the server sent them; the client does not
            // work them out from the request.
            PlayerModel.UpdateMyPlayerXpAndLevel(message.Xp, message.Level);
        }

        public override void HandleLostRequest() { }

        public static void Send(long playerId, int level, long xp)
        {
            NetworkService.Request(new AddXpCheatServerAction(playerId, level, xp), false);
        }
    }
}
