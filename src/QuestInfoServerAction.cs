/*
 * Fetches all quests of a player from the server and reloads QuestService with them. Send creates
 * the action with optional callbacks, and the constructor marks it to retry on reconnect. The
 * response handler rebuilds each quest over the stored copy with the same id, then passes the
 * whole array to Initalize.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class QuestInfoServerAction : AServerAction<QuestInfoRequest, QuestInfoResponse>
	{
		private readonly long playerId;

		public QuestInfoServerAction() { }

		private QuestInfoServerAction(long playerId, Action successCallback, Action<StatusCode> failireCallback) 
		: base(successCallback, failireCallback) 
		{
			this.playerId = playerId;

			// RetryOnReconnect is set only in this constructor; the public parameterless one
			// leaves it at its default.
			RetryOnReconnect = true;
		}

		public override int CommandId
		{
			get { return 54; }
		}

		public override IMessage CreateRequestMessage()
		{
			return new QuestInfoRequest
			{
				PlayerId = playerId,
			};
		}

		protected override void PredictClient()
		{}
		
		protected override void RollbackPrediction()
		{}

		protected override void HandleError(QuestInfoResponse message, StatusCode statusType)
		{}

		protected override void HandleResponse(QuestInfoResponse message)
		{
			QuestData[] quest = new QuestData[message.Quest.Count];
			for (int i = 0; i < message.Quest.Count; i++) {
				QuestData questData = QuestService.GetQuest(message.Quest[i].QuestId); 
				quest[i] = QuestBuilder.Build(message.Quest[i], questData);
			}

			QuestService.Initalize(quest);
		}

		public override void HandleLostRequest()
		{}

		//PUBLIC STATIC
		public static void Send(long playerId, Action successCallback = null, Action<StatusCode> failireCallback = null) {
			NetworkService.Request(new QuestInfoServerAction (playerId, successCallback, failireCallback));
		}
	}
}
