/*
 * Server request, command 252, that finishes a running production early in exchange for an amount
 * of an item. Send builds it with the player, farm, building, item and amount and hands it to
 * NetworkService; the parameterless constructor leaves every field at its default. The client
 * prediction finishes the production, deducts the item and plays the ready sound, while the
 * rollback only refunds the item. The response handler corrects the deduction when the server
 * reports another item or amount.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class SkipProductionServerAction : AServerAction<SkipProduceRequest, SkipProduceResponse>
	{
		private readonly long playerId;
		private readonly FarmsType farmType;
		private readonly Int32 buildingId;
		private readonly Int32 itemId;
		private readonly Int32 amount;

		public SkipProductionServerAction()
		{
		}
		
		private SkipProductionServerAction(long playerId, FarmsType farmType, Int32 buildingId, Int32 itemId, Int32 amount)
		{
			this.playerId = playerId;
			this.farmType = farmType;
			this.buildingId = buildingId;
			this.itemId = itemId;
			this.amount = amount;
		}

		public override int CommandId => 252;
		
		public override IMessage CreateRequestMessage()
		{
			return new SkipProduceRequest
			{
				Amount = amount,
				BuildingId = buildingId,
				FarmId = (int)farmType,
				ItemId = itemId,
				PlayerId = playerId,
			};
		}

		protected override void PredictClient()
		{
			// The first argument is true when playerId is the local player.
			ProductionService.FinishProduction(playerId == PlayerService.MyPlayerId, farmType, buildingId);
			
			PlayerInventoryService.DecreaseValue((ResourcesType)itemId, amount);

			AudioService.PlayInteractionSound(InteractionSoundType.ProductionIsReady);
		}

		protected override void RollbackPrediction()
		{
			PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
		}

		protected override void HandleError(SkipProduceResponse message, StatusCode statusType)
		{
			ProductionInfoServerAction.Send(playerId);
			PlayerInfoServerAction.Send(playerId);
		}

		protected override void HandleResponse(SkipProduceResponse message)
		{
			// update amount / item id if prediction is wrong
			if (message.ItemId != itemId)
			{
				// When the item differs, the whole predicted deduction is refunded and the
				// server's item and amount are deducted instead: predicted 5 of A against server 3
				// of B gives A +5 and B -3.
				PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amount);
				PlayerInventoryService.DecreaseValue((ResourcesType)message.ItemId, message.Amount);
					
				GGLog.LogWarning("Skip Production Server Action has mismatch between server and predicted item! " + (ResourcesType)message.ItemId +  " <--> " + (ResourcesType)itemId, LogMessageType.Network);
			}
			else if (message.Amount != amount)
			{
				// Predicted minus charged: predicted 10 against server 12 gives -2 and deducts 2
				// more; server 7 gives +3 and refunds 3.
				Int64 amountChange = amount - message.Amount;
				if (amountChange < 0)
				{
					PlayerInventoryService.DecreaseValue((ResourcesType)itemId, -amountChange);
				}

				if (amountChange > 0)
				{
					PlayerInventoryService.IncreaseValue((ResourcesType)itemId, amountChange);
				}

				if (amountChange != 0)
				{
					GGLog.LogWarning("Skip Production Server Action has mismatch between server and predicted value! [" + (ResourcesType)itemId +  "] " + message.Amount  + " <--> " + amount, LogMessageType.Network);
				}
			}
		}

		public override void HandleLostRequest()
		{
			ProductionInfoServerAction.Send(playerId);
			InventoryInfoServerAction.Send(playerId);
		}

		public static void Send(long playerId, FarmsType farmId, Int32 buildingId, int itemId, Int32 amount)
		{
			NetworkService.Request(new SkipProductionServerAction(playerId, farmId, buildingId, itemId, amount), false);
		}
	}
}
