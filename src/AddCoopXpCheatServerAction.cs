/*
 * Sends a cheat request that raises the player's coop either to a level or by an amount of XP.
 * When the response arrives, the XP and level returned by the server are copied into the cached
 * coop data. Nothing is predicted on the client, so the local coop only changes on that response.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class AddCoopXpCheatServerAction : AServerAction<AddCoopXpCheatRequest, AddCoopXpCheatResponse>
    {
        private readonly long coopId;
        private readonly int level;
        private readonly long xp;

        private AddCoopXpCheatServerAction(int level, long xp)
        {
            coopId = CoopService.MyCoopId;
            this.level = level;
            this.xp = xp;
        }

        public override int CommandId => 504;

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
            // Only one field is filled: a non-zero level wins and xp is dropped, so Send(5, 1000)
            // asks for level 5, while Send(0, 1000) asks for 1000 XP.
            return level != 0 ? new AddCoopXpCheatRequest { CoopId = coopId, Level = level } : new AddCoopXpCheatRequest { CoopId = coopId, Xp = xp };
        }

        protected override void HandleResponse(AddCoopXpCheatResponse message)
        {
            var currentCoopData = CoopService.GetCoop(coopId);
            currentCoopData.Xp = message.Xp;
            currentCoopData.Level = message.Level;
            
            CoopService.SetCoop(currentCoopData);
        }

        protected override void HandleError(AddCoopXpCheatResponse message, StatusCode statusType)
        {
            
        }
        
        public static void Send(int level, long xp)
        {
            NetworkService.Request(new AddCoopXpCheatServerAction(level, xp), false);
        }
    }
}
