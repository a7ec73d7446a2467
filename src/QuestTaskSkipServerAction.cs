/*
 * Asks the server to skip one quest task, charging rubies locally first. The constructor fixes the
 * quest id, the task index and the cost, so PredictClient and RollbackPrediction move the same
 * amount of rubies. A successful answer merges the returned quest. A lost request reloads quests
 * and inventory from the server rather than assuming an outcome.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Skips an open quest task for rubies (gold). They are taken at once and given back if the
    /// server refuses; the answer carries the updated quest.
    /// </summary>
    public class QuestTaskSkipServerAction : AServerAction<SkipQuestTaskRequest, SkipQuestTaskResponse>
    {
        private readonly long playerId;
        private readonly int questId;
        private readonly int taskIndex;
        private readonly int cost;

        public QuestTaskSkipServerAction() { }

        private QuestTaskSkipServerAction(long playerId, IQuestTask task)
        {
            this.playerId = playerId;
            questId = task.QuestId;
            taskIndex = task.Index;
            // The cost is read once, when the action is created, so a later change in skip cost
            // cannot make the refund differ from the charge.
            cost = QuestService.GetCurrentTaskSkipCosts(task);
        }

        public override int CommandId => 288;

        public override IMessage CreateRequestMessage()
        {
            return new SkipQuestTaskRequest { PlayerId = playerId, QuestId = questId, TaskIndex = taskIndex };
        }

        protected override void PredictClient()
        {
            PlayerInventoryService.DecreaseValue(ResourcesType.Rubies, cost);
        }

        protected override void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValue(ResourcesType.Rubies, cost);
        }

        protected override void HandleError(SkipQuestTaskResponse message, StatusCode statusType) { }

        protected override void HandleResponse(SkipQuestTaskResponse message)
        {
            // An answer without a quest changes no quests, and this method refunds nothing.
            if (message.Quest != null)
            {
                QuestUpdateServerAction.MergeQuests(new[] { message.Quest });
            }
        }

        public override void HandleLostRequest()
        {
            // Both are reloaded because the server may or may not have spent the rubies and
            // skipped the task.
            QuestInfoServerAction.Send(playerId, null, null);
            InventoryInfoServerAction.Send(playerId, null, null);
        }

        public static void Send(long playerId, IQuestTask task)
        {
            NetworkService.Request(new QuestTaskSkipServerAction(playerId, task), false);
        }
    }
}
