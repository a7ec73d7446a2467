/*
 * Asks the server to mark one quest as complete for the local player, then merges the quest the
 * server sends back into QuestService. Send builds the action and hands it to NetworkService,
 * which drives CreateRequestMessage and later HandleResponse. No client prediction is made, so the
 * empty rollback, error and lost-request handlers leave local state as it is until a response
 * arrives.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class CompleteQuestStateServerAction : AServerAction<CompleteQuestStateRequest, CompleteQuestStateResponse>
	{
		private readonly int questId;

		private CompleteQuestStateServerAction(int questId, Action successCallback, Action<StatusCode> failureCallback) 
		: base(successCallback, failureCallback) 
		{
			this.questId = questId;
		}

		public override int CommandId
		{
			get { return 289; }
		}

		protected override void PredictClient()
		{}

		protected override void RollbackPrediction()
		{}
		
		public override IMessage CreateRequestMessage()
		{
			return new CompleteQuestStateRequest {
				PlayerId = PlayerService.MyPlayerId,
				QuestId = questId
			};
		}

		protected override void HandleResponse(CompleteQuestStateResponse message)
		{
			// When the quest is already stored, its state is read before the rebuild and passed to
			// SetQuest with the rebuilt quest. An unknown quest is built from the server data
			// alone.
			QuestData quest = QuestService.GetQuest(message.Quest.QuestId);
			if(quest != null) { 
				QuestStateType state = quest.State;
				QuestService.SetQuest(QuestBuilder.Build(message.Quest, quest), state);
			}
			else { 
				QuestService.SetQuest(QuestBuilder.Build(message.Quest));
			}
		}

		protected override void HandleError(CompleteQuestStateResponse message, StatusCode statusType)
		{}

		public override void HandleLostRequest()
		{}
		
		//Public static functions
		public static void Send(int questId, Action successCallback = null, Action<StatusCode> failureCallback = null) {
			NetworkService.Request(new CompleteQuestStateServerAction(questId, successCallback, failureCallback));
		}
    }
}
