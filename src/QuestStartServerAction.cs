/*
 * Takes the quests in the answer and merges them into the held quests through
 * QuestUpdateServerAction.MergeQuests. The request names only the own player, whose id is read
 * when the message is built. No constructor or Send helper is defined here, and the other hooks do
 * nothing.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Sent by the server when quests start; they are merged into the held quests.
    /// </summary>
    public class QuestStartServerAction : AServerAction<QuestStartRequest, QuestStartResponse>
    {
        public override int CommandId => 285;

        public override IMessage CreateRequestMessage()
        {
            return new QuestStartRequest { PlayerId = PlayerService.MyPlayerId };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(QuestStartResponse message, StatusCode statusType) { }

        protected override void HandleResponse(QuestStartResponse message)
        {
            QuestUpdateServerAction.MergeQuests(message.Quest);
        }

        public override void HandleLostRequest() { }
    }
}
