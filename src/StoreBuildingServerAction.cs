/*
 * Server command 112, which moves a placed building from the farm into storage. It predicts the
 * result on the client first. The prediction removes the building's stage happiness, shows it as a
 * pellet, adds one to storage under the building's type and level, and removes the building from
 * the ground. A rollback reverses only the happiness. Errors and lost requests ask the server for
 * farm info again, and lost requests for inventory info as well.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
	public class StoreBuildingServerAction : AServerAction<StoreBuildingRequest, StoreBuildingResponse>
	{
		private readonly long playerId;
		private readonly FarmsType farmType;
		private readonly int buildingId;

		/// <summary>
		/// Happiness applied by the prediction, kept so the rollback can reverse exactly that
		/// amount; stays 0 if the prediction found no building.
		/// </summary>
		private int happiness;

		private StoreBuildingServerAction(long playerId, FarmsType farmType, int buildingId, Action successCallacb, Action<StatusCode> failureCallback) : base(successCallacb, failureCallback)
		{
			this.playerId = playerId;
			this.farmType = farmType;
			this.buildingId = buildingId;
		}

		public override int CommandId => 112;

		protected override void PredictClient()
		{
			// The building's own id is sent to the server, but storage is keyed by its type
			// (XmlId) and level.
			var building = BuildingGroundModel.GetBuilding(playerId == PlayerService.MyPlayerId, farmType, buildingId);
			if (building == null)
			{
				return;
			}

			var stageData = BalancingDataService.GetBalancingData<buildingType>(building.XmlId).GetStageType(building.Level);

			happiness = stageData.happiness;
			if (happiness != 0)
			{
				// Storing removes the building's happiness: a stage with happiness 5 lowers the
				// farm by 5 and drops a negative pellet of -5.
				FarmService.UpdateHappiness(PlayerService.MyPlayerId == playerId, FarmService.CurrentFarmType, -happiness);
				RewardPelletsService.DropPellet(-happiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", -happiness, building);
			}

			// Storage is added before the building leaves the ground, and both happen without
			// waiting for the server.
			BuildingStorageService.AddBuildingToStorage(building.XmlId, building.Level, 1);
			BuildingGroundModel.RemoveBuilding(playerId == PlayerService.MyPlayerId, farmType, building);
		}

		protected override void RollbackPrediction()
		{
			// Restores only the happiness; the storage count and ground removal from the
			// prediction are not undone here.
			if (happiness != 0)
			{
				FarmService.UpdateHappiness(PlayerService.MyPlayerId == playerId, FarmService.CurrentFarmType, happiness);
				RewardPelletsService.DropPellet(happiness > 0 ? "HappinessPositiveIcn" : "HappinessNegativeIcn", happiness);
			}
		}

		public override IMessage CreateRequestMessage()
		{
			return new StoreBuildingRequest
			{
				FarmId = (int) farmType,
				PlayerId = playerId,
				BuildingId = buildingId
			};
		}

		/// <summary>
		/// Success needs no handling because the prediction already applied the full result.
		/// </summary>
		protected override void HandleResponse(StoreBuildingResponse message)
		{
		}

		protected override void HandleError(StoreBuildingResponse message, StatusCode statusType)
		{
			FarmInfoServerAction.Send(playerId, farmType, null, null);
		}

		/// <summary>
		/// A lost request also refetches the inventory, unlike HandleError, which refetches only
		/// the farm.
		/// </summary>
		public override void HandleLostRequest()
		{
			FarmInfoServerAction.Send(playerId, farmType, null, null);
			InventoryInfoServerAction.Send(playerId, null, null);
		}

		public static void Send(long playerId, FarmsType farmId, int buildingId, Action successCallacb, Action<StatusCode> failureCallback)
		{
			NetworkService.Request(new StoreBuildingServerAction(playerId, farmId, buildingId, successCallacb, failureCallback));
		}
	}
}
