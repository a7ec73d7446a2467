/*
 * Server request, command 250, that starts a recipe in a building with the preview's stack size.
 * The client prediction deducts each cost times the stack size and keeps those changes in
 * prediction. The rollback adds them back, and the response handler compares them with the
 * server's costs. Errors and lost requests resend inventory, player, farm and production info
 * requests.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class StartProductionServerAction : AServerAction<StartProduceRequest, StartProduceResponse>
	{
		private readonly long playerId;
		private readonly FarmsType farmType;
		private readonly int buildingId;
		private readonly ProductionPreviewData previewData;
		
		/// <summary>
		/// Filled by PredictClient, then read by the rollback and the response handler.
		/// </summary>
		private ResourceChangeVO[] prediction; 

		public StartProductionServerAction()
		{
		}
		
		private StartProductionServerAction(long playerId, FarmsType farmType, int buildingId, ProductionPreviewData previewData)
		{
			this.playerId = playerId;
			this.farmType = farmType;
			this.buildingId = buildingId;
			this.previewData = previewData;
		}

		public override int CommandId => 250;

		public override IMessage CreateRequestMessage()
		{
			return new StartProduceRequest
			{
				PlayerId = playerId,
				FarmId = (int)farmType,
				BuildingId = buildingId,
				RecipeId  = previewData.RecipeId,
				Amount = previewData.StackSize
			};
		}

		protected override void PredictClient()
		{
			// One slot per cost; costs that are null or have amount 0 leave their slot null.
			prediction = new ResourceChangeVO[previewData.Costs.Length];
			for (int i = 0; i < previewData.Costs.Length; i++)
			{
				costType cost = previewData.Costs[i];
				if (cost == null || cost.amount == 0)
				{
					continue;
				}

				// E.g. a cost of 4 with StackSize 3 predicts a deduction of 12.
				prediction[i] = new ResourceChangeVO((ResourcesType)cost.resourceId, cost.amount * previewData.StackSize);
			}
			
			PlayerInventoryService.DecreaseValueRange(prediction);
		}

		protected override void RollbackPrediction()
		{
			PlayerInventoryService.IncreaseValueRange(prediction);
		}

		protected override void HandleError(StartProduceResponse message, StatusCode statusType)
		{
			InventoryInfoServerAction.Send(playerId);
			PlayerInfoServerAction.Send(playerId);
			FarmInfoServerAction.Send(playerId, farmType);
			ProductionInfoServerAction.Send(playerId);
		}
		
		protected override void HandleResponse(StartProduceResponse message)
		{
			// add server response
			ProductionService.AddProductionData(playerId == PlayerService.MyPlayerId, ProductionBuilder.Build(playerId == PlayerService.MyPlayerId, message.Production));

			//check for predictions and correct it
			for (int i = 0; i < message.Cost.Count; i++)
			{
				// Each server cost is matched to the first predicted entry with the same resource
				// type.
				bool found = false;
				for (int j = 0; j < prediction.Length; j++)
				{
					if (message.Cost[i].TypeId != (int)prediction[j].ResourceType)
					{
						continue;
					}
					
					found = true;
						
					// Charged minus predicted: server 15 against predicted 12 gives 3 and deducts
					// 3 more; server 10 gives -2 and refunds 2.
					Int64 amountChange = message.Cost[i].Amount - prediction[j].Amount;
					if (amountChange > 0)
					{
						PlayerInventoryService.DecreaseValue(prediction[j].ResourceType, amountChange);
					}

					if (amountChange < 0)
					{
						PlayerInventoryService.IncreaseValue(prediction[j].ResourceType, -amountChange);
					}

					if (amountChange != 0)
					{
						GGLog.LogWarning("Start Production Server Action has mismatch between server and predicted value! [" + prediction[j].ResourceType + "] " + message.Cost[i].Amount  + " <--> " + prediction[j].Amount, LogMessageType.Network);
					}
					break;
				}
				
				if (found)
				{
					continue;
				}

				// A server cost with no predicted entry of its type was never deducted, so its
				// full amount is taken now.
				PlayerInventoryService.DecreaseValue((ResourcesType)message.Cost[i].TypeId, message.Cost[i].Amount);
				GGLog.LogWarning("Start Production Server Action has mismatch between server and predicted resource! [" + (ResourcesType)message.Cost[i].TypeId +  "] " + message.Cost[i].Amount  + " <--> 0", LogMessageType.Network);
			}
		}
		
		public override void HandleLostRequest()
		{
			ProductionInfoServerAction.Send(playerId);
			PlayerInfoServerAction.Send(playerId);
			FarmInfoServerAction.Send(playerId, farmType);
			InventoryInfoServerAction.Send(playerId);
		}

		public static void Send(long playerId, FarmsType farmId, int buildingId, ProductionPreviewData previewData)
		{
			NetworkService.Request(new StartProductionServerAction(playerId, farmId, buildingId,previewData), false);
		}
	}
}
