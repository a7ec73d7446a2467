/*
 * Finishes a quest on the server while applying its rewards on the client at once. Send queues the
 * action with NetworkService. PredictClient grants the quest's balancing rewards and XP and drops
 * reward pellets, keeping what it granted in two fields so RollbackPrediction can remove that same
 * amount. A response rebuilds each returned quest over its stored copy and reinitializes
 * QuestService. An error or a lost request asks the server for fresh player and quest data, plus
 * inventory on a lost request.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class QuestFinishServerAction : AServerAction<QuestFinishRequest,QuestFinishResponse>
	{
		private const string questDialogType = "QuestDialog";
		private readonly long playerId;
		private readonly int  questId;

		private int predictedPlayerXpChange;
		private ResourceChangeVO[] predictedRewards;

		public QuestFinishServerAction(){ }

		private QuestFinishServerAction(long playerId, int questId) 
		{
			this.playerId 	= playerId;
			this.questId 	= questId;

			// Turns off the general error dialog for this action; HandleError resyncs state from
			// the server instead.
			ShowGeneralErrorDialog = false;
		}

		public override int CommandId
		{
			get { return 287; }
		}

		public override IMessage CreateRequestMessage()
		{
			return new QuestFinishRequest
			{
				PlayerId = playerId,
				QuestId = questId
			};
		}

		protected override void PredictClient()
		{
			var questData = BalancingDataService.GetBalancingData<questType>(questId);
			//Prepare rewards to show pellets and bumps
			predictedRewards = new ResourceChangeVO[questData.reward.Length];
			for (int i = 0; i < predictedRewards.Length; i++) {
				var reward = questData.reward[i];
				// Each reward's resource id is cast directly to ResourcesType, which also supplies
				// the pellet sprite name.
				var resType = (ResourcesType)reward.resourceId;
				predictedRewards[i] = new ResourceChangeVO(resType, reward.amount);
				RewardPelletsService.DropPellet(resType.GetSpriteName(), reward.amount, questDialogType);
			}
			
			//Add resources from quest
			PlayerInventoryService.IncreaseValueRange(predictedRewards);

			//Raise Xp
			predictedPlayerXpChange = questData.xp.amount;
			RewardPelletsService.DropPellet("XpIcn", predictedPlayerXpChange, questDialogType);
			PlayerService.AddMyPlayerXp(predictedPlayerXpChange, questDialogType);

			//Sound
			AudioService.PlayInteractionSound(InteractionSoundType.QuestCompleted);
		}

		/// <summary>
		/// Reverses only what PredictClient stored: the same reward array is subtracted and the XP
		/// delta negated. Pellets and sound that already played are not reversed.
		/// </summary>
		protected override void RollbackPrediction() {
			PlayerInventoryService.DecreaseValueRange(predictedRewards);
			PlayerService.AddMyPlayerXp(-predictedPlayerXpChange);
		}

		protected override void HandleError(QuestFinishResponse message, StatusCode statusType)	{
			//Sync xp and inventory
			QuestInfoServerAction.Send(playerId, null, null);
			PlayerInfoServerAction.Send(playerId, null, null);
		}

		/// <summary>
		/// Each returned quest is rebuilt over the stored QuestData with the same id.
		/// QuestCompleted is called before Initalize replaces the quest set.
		/// </summary>
		protected override void HandleResponse(QuestFinishResponse message)	{
			QuestData[] quest = new QuestData[message.Quest.Count];
			for(int i = 0; i<quest.Length; i++) {
				QuestData questData = QuestService.GetQuest(message.Quest[i].QuestId);
				quest[i] = QuestBuilder.Build(message.Quest[i], questData);
			}
			QuestService.QuestCompleted();
			QuestService.Initalize(quest);
		}

		public override void HandleLostRequest()
		{
			PlayerInfoServerAction.Send(playerId, null, null);
			InventoryInfoServerAction.Send(playerId, null, null);
			QuestInfoServerAction.Send(playerId, null, null);
		}
		
		
		//-- PUBLIC STATIC -- //
		public static void Send(long playerId, int questId) {
			NetworkService.Request(new QuestFinishServerAction(playerId, questId), false);
		}
	}
}
