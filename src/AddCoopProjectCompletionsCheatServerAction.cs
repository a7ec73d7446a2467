/*
 * Sends a cheat request that adds completions of one coop project type, at a given difficulty and
 * amount, to the player's own coop. Send builds the action and hands it to NetworkService; on a
 * response, HandleResponse ignores the response body and instead requests fresh project type info.
 * There is no client prediction, so rollback does nothing, and lost requests and errors are
 * ignored.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class AddCoopProjectCompletionsCheatServerAction : AServerAction<AddCoopProjectCompletionsCheatRequest, AddCoopProjectCompletionsCheatResponse>
    {
        private readonly long coopId;
        private readonly int typeId;
        private readonly int difficulty;
        private readonly int amount;
        
        private AddCoopProjectCompletionsCheatServerAction(int typeId, int difficulty, int amount)
        {
            // The coop id is read once here, so the request targets the coop the player is in when
            // Send is called.
            coopId = CoopService.MyCoopId;
            this.typeId = typeId;
            this.difficulty = difficulty;
            this.amount = amount;
        }

        public override int CommandId => 512;

        protected override void PredictClient()
        {
            // nothing to do here
        }

        protected override void RollbackPrediction()
        {
            // nothing to do here
        }

        public override void HandleLostRequest()
        {
        }

        public override Google.Protobuf.IMessage CreateRequestMessage()
        {
            return new AddCoopProjectCompletionsCheatRequest
            {
                CoopId = coopId,
                TypeId = typeId,
                Difficulty = difficulty,
                Amount = amount
            };
        }

        protected override void HandleResponse(AddCoopProjectCompletionsCheatResponse message)
        {
            CoopProjectTypeInfoServerAction.Send(null);
        }

        protected override void HandleError(AddCoopProjectCompletionsCheatResponse message, StatusCode statusType)
        {
        }
        
        public static void Send(int typeId, int difficulty, int amount)
        {
            NetworkService.Request(new AddCoopProjectCompletionsCheatServerAction(typeId, difficulty, amount), false);
        }
    }
}
