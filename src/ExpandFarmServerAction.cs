/*
 * Sends a farm expansion request and predicts its result on the client. The cost is deducted and
 * the expansion unlocked before the server answers. The rollback refunds from balancing data
 * rather than from the stored costs. Errors and lost requests trigger inventory and farm info
 * refreshes so local state can match the server again. Instances are built through Send; the
 * public parameterless constructor leaves every field at its default.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class ExpandFarmServerAction : AServerAction<ExpandFarmGoldRequest, ExpandFarmGoldResponse>
	{
		private readonly long playerId;
		private readonly FarmsType farmType;
		private readonly int expansionId;
		private readonly bool isPremium;
		private readonly costType[] costs;

		public ExpandFarmServerAction()
		{
		}

		private ExpandFarmServerAction(long playerId, FarmsType farmType, int expansionId, bool isPremium, costType[] costs)
		{
			this.playerId = playerId;
			this.farmType = farmType;
			this.expansionId = expansionId;
			this.isPremium = isPremium;
			this.costs = costs;
		}

		/// <summary>
		/// Premium (gold) and standard (resource) expansions use different command ids and request
		/// message types, so both follow isPremium.
		/// </summary>
		public override int CommandId => isPremium ? 100 : 101;

		public override IMessage CreateRequestMessage()
		{
			return isPremium ? new ExpandFarmGoldRequest { PlayerId = playerId, FarmId = (int) farmType, ExpansionId = expansionId } : new ExpandFarmResourceRequest { PlayerId = playerId, FarmId = (int) farmType, ExpansionId = expansionId } as IMessage;
		}

		protected override void PredictClient()
		{
			// Each listed cost is subtracted, so a cost with amount 50 changes that resource by
			// -50.
			for (int i = 0; i < costs.Length; i++)
			{
				costType cost = costs[i];
				PlayerInventoryModel.ChangeValue((ResourcesType) cost.resourceId, -cost.amount);
			}

			if (isPremium)
			{
				AudioService.PlayInteractionSound(InteractionSoundType.SpendGold);
			}

			// The first argument is true only when the request's player is the local player.
			BuildingGroundModel.UnlockExpansion(playerId == PlayerService.MyPlayerId, farmType, expansionId);
		}

		protected override void RollbackPrediction()
		{
			// The refund comes from the expansion group's balancing data, not from the costs
			// passed to Send.
			expansionGroupType expansionGroup = BalancingDataService.GetBalancingData<expansionGroupType>(FarmService.GetExpansionGroupdId(PlayerService.MyPlayerId == playerId, farmType));
			// The expansion entry is the last unlocked one: with 3 unlocked expansions this reads
			// expansion[2].
			int index = BuildingGroundModel.UnlockedExpansionsCount(PlayerService.MyPlayerId == playerId, farmType) - 1;
			expansionType expansion = expansionGroup.expansion[index];

			if (isPremium)
			{
				// A premium refund returns only the first premium cost entry.
				PlayerInventoryModel.ChangeValue((ResourcesType) expansion.premium.cost[0].resourceId, expansion.premium.cost[0].amount);
			}
			else
			{
				for (int i = 0; i < expansion.standard.cost.Length; i++)
				{
					costType cost = expansion.standard.cost[i];
					PlayerInventoryModel.ChangeValue((ResourcesType) cost.resourceId, cost.amount);
				}
			}

			BuildingGroundModel.LockExpansion(playerId == PlayerService.MyPlayerId, farmType, expansionId);
		}

		protected override void HandleError(ExpandFarmGoldResponse message, StatusCode statusType)
		{
			// A resource shortage refreshes only the inventory; any other error refreshes the
			// farm's info.
			if (statusType == StatusCode.NotEnoughResources)
			{
				InventoryInfoServerAction.Send(playerId);
			}
			else
			{
				FarmInfoServerAction.Send(playerId, farmType);
			}
		}

		/// <summary>
		/// Nothing more happens on success, because PredictClient already applied the change.
		/// </summary>
		protected override void HandleResponse(ExpandFarmGoldResponse message)
		{
		}

		public override void HandleLostRequest()
		{
			// The outcome is unknown, so both the inventory and the farm's info are requested
			// again.
			InventoryInfoServerAction.Send(playerId);
			FarmInfoServerAction.Send(playerId, farmType);
		}

		public static void Send(long playerId, FarmsType farmId, int expansionId, bool isPremium, costType[] costs)
		{
			NetworkService.Request(new ExpandFarmServerAction(playerId, farmId, expansionId, isPremium, costs));
		}
	}
}
