using System.Collections.Generic;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Sent by the server when quest progress changes; the quests are merged into the held ones.
    /// </summary>
    public class QuestUpdateServerAction : AServerAction<QuestUpdateRequest, QuestUpdateResponse>
    {
        public override int CommandId => 286;

        public override IMessage CreateRequestMessage()
        {
            return new QuestUpdateRequest { PlayerId = PlayerService.MyPlayerId };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(QuestUpdateResponse message, StatusCode statusType) { }

        protected override void HandleResponse(QuestUpdateResponse message)
        {
            MergeQuests(message.Quest);
        }

        public override void HandleLostRequest() { }

        /// <summary>
        /// A known quest is rebuilt on its local data and updated with its old state; an unknown
        /// one is added.
        /// </summary>
        internal static void MergeQuests(IEnumerable<QuestParam> quests)
        {
            foreach (QuestParam questParam in quests)
            {
                QuestData quest = QuestService.GetQuest(questParam.QuestId);
                if (quest != null)
                {
                    QuestStateType oldState = quest.State;
                    QuestService.SetQuest(QuestBuilder.Build(questParam, quest), oldState);
                }
                else
                {
                    QuestService.SetQuest(QuestBuilder.Build(questParam));
                }
            }
        }
    }
}
