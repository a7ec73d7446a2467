/*
 * Server command 113, which places a stored building back on the farm at a position and flip. The
 * prediction takes one from storage and adds the stage's happiness with a pellet, but places no
 * building. The building appears only in HandleResponse, built from the server's data. A rollback
 * reverses the happiness alone. Errors refetch farm info, and lost requests refetch farm and
 * inventory info.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class UnStoreBuildingServerAction : AServerAction<UnstoreBuildingRequest, UnstoreBuildingResponse>
	{
		private readonly long playerId;
		private readonly FarmsType farmType;
		/// <summary>
		/// A building type id, matching the storage key, and sent as TypeId, not as a placed
		/// building's id.
		/// </summary>
		private readonly int buildingId;
		private readonly int stageId;
		private readonly bool isFlipped;
		private readonly int posX;
		private readonly int posY;
		
		private int happiness;

		private UnStoreBuildingServerAction(long playerId, FarmsType farmType, int buildingId, int stageId, bool isFlipped, int posX, int posY)
		{
			this.playerId = playerId;
			this.farmType = farmType;
			this.buildingId = buildingId;
			this.stageId = stageId;
			this.isFlipped = isFlipped;
			this.posX = posX;
			this.posY = posY;
		}
		
		public override int CommandId => 113;

		protected override void PredictClient()
		{
			// Removing one from a stage holding 1 deletes that stage, and the building entry too
			// if no stages remain.
			BuildingStorageService.RemoveBuildingFromStorage(buildingId, stageId, 1);
			
			// Happiness comes from balancing data for the type and stage, so no placed building is
			// needed to compute it.
			var stageData = BalancingDataService.GetBalancingData<buildingType>(buildingId).GetStageType(stageId);
			happiness = stageData.happiness;
			if (happiness != 0)
			{
				RewardPelletsService.DropPellet(happiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", happiness);
				// Placing adds the stage's happiness: 4 raises the farm by 4, and a rollback
				// lowers it by 4.
				FarmService.UpdateHappiness(PlayerService.MyPlayerId == playerId, FarmService.CurrentFarmType, happiness);
			}
		}

		protected override void RollbackPrediction()
		{
			// Only happiness is reversed; the storage decrement from the prediction stays in place
			// here.
			if (happiness != 0)
			{
				FarmService.UpdateHappiness(PlayerService.MyPlayerId == playerId, FarmService.CurrentFarmType, -happiness);
				RewardPelletsService.DropPellet(-happiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", -happiness);
			}
		}

		public override IMessage CreateRequestMessage()
		{
			return new UnstoreBuildingRequest
			{
				FarmId = (int) farmType,
				PlayerId = playerId,
				TypeId = buildingId,
				StageId = stageId,
				Flipped = isFlipped,
				PosX = posX,
				PosY = posY
			};
		}

		protected override void HandleResponse(UnstoreBuildingResponse message)
		{
			// The placed building is created only now, from the server's reply, so it has no
			// client-side position until the response arrives.
			var buildingData = BuildingBuilder.Build(PlayerService.MyPlayerId == playerId, (FarmsType) message.FarmId, message.Building);
			BuildingService.SetBuilding(buildingData);
		}

		protected override void HandleError(UnstoreBuildingResponse message, StatusCode statusType)
		{
			FarmInfoServerAction.Send(playerId, farmType, null, null);
		}

		public override void HandleLostRequest()
		{
			FarmInfoServerAction.Send(playerId, farmType, null, null);
			InventoryInfoServerAction.Send(playerId, null, null);
		}

		public static void Send(long playerId, FarmsType farmType, int buildingId, int stageId, bool isFlipped, int posX, int posY)
		{
			NetworkService.Request(new UnStoreBuildingServerAction(playerId, farmType, buildingId, stageId, isFlipped, posX, posY));
		}
	}
}
