namespace PELSALIA.AoK
{
	#region Includes
	using System;
	using System.Collections.Generic;

	using PELSALIA.AoK.Generated.Balancing;
	using PELSALIA.AoK.Generated.Protobuf;
	using Google.Protobuf;
	using System.Linq;
	#endregion

	/// <summary>
	/// Start construction with gold server action.
	/// </summary>
	public class StartConstructionWithGoldServerAction : AServerAction<StartConstructGoldRequest, StartConstructGoldResponse>
	{
		#region Members
		private readonly long playerId;
		private readonly FarmsType farmType;
		private readonly int typeId;
		private readonly bool isFlipped;
		private readonly int posX;
		private readonly int posY;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="StartConstructionWithGoldServerAction"/> class.
		/// </summary>
		public StartConstructionWithGoldServerAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StartConstructionWithGoldServerAction"/> class.
		/// </summary>
		/// <param name="playerId">Player identifier.</param>
		/// <param name="farmType">Farm type.</param>
		/// <param name="typeId">Type identifier.</param>
		/// <param name="isFlipped">If set to <c>true</c> is flipped.</param>
		/// <param name="posX">Position x.</param>
		/// <param name="posY">Position y.</param>
		private StartConstructionWithGoldServerAction(long playerId, FarmsType farmType, int typeId, bool isFlipped, int posX, int posY)
		{
			this.playerId = playerId;
			this.farmType = farmType;
			this.typeId = typeId;
			this.isFlipped = isFlipped;
			this.posX = posX;
			this.posY = posY;
		}
		#endregion

		#region API
		/// <summary>
		/// Send the specified playerId, typeId, isFlipped, posX and posY.
		/// </summary>
		/// <param name="playerId">Player identifier.</param>
		/// <param name="farmId">Farm identifier.</param>
		/// <param name="typeId">Type identifier.</param>
		/// <param name="isFlipped">If set to <c>true</c> is flipped.</param>
		/// <param name="posX">Position x.</param>
		/// <param name="posY">Position y.</param>
		public static void Send(long playerId, FarmsType farmId, int typeId, bool isFlipped, int posX, int posY)
		{
			NetworkService.Request(new StartConstructionWithGoldServerAction(playerId, farmId, typeId, isFlipped, posX, posY));
		}
		#endregion

		#region AServerAction implementation
		/// <summary>
		/// The command identifier.
		/// </summary>
		public override int CommandId
		{
			get
			{
				// Command id 102 identifies this request to the server.
				return 102;
			}
		}

		/// <summary>
		/// Sets up rollback actions.
		/// </summary>
		/// <returns>The list of rollback actions.</returns>
		protected override IList<IRollbackServerAction> SetUpRollbackActions()
		{
			buildingType buildingDefinition = BalancingDataService.GetBalancingData<buildingType>(typeId);
			// The cost is always read from stage 1, the stage a new building starts at.
			stageType stage1Definition = buildingDefinition.GetStageType(1);

			List<costType> buildCost = new List<costType>();

			// Each premium cost is passed through the construction buffs for this farm type, so
			// the amount held for rollback matches what is charged.
			for(int costCounter = 0; costCounter < stage1Definition.premium.cost.Length; costCounter++)
			{
				costType cost = stage1Definition.premium.cost[costCounter];
				buildCost.Add(BuffService.GenerateBuffedCostType(BuffContextType.Construction, BuffHierarchyType.Building, farmType, BuffTargetType.Cost, cost));
			}

			ResourceChangeVO[] resources = ResourceChangeVOUtils.ConvertToResources(buildCost.ToArray());

			// Cost (Resources) + Worker
			return new IRollbackServerAction[]
			{
				new CostRollbackAction(
					resources, 
					message =>
					{
						StartConstructGoldResponse response = message as StartConstructGoldResponse;
						// The server's confirmed cost is taken from the response; a different
						// message type yields null.
						return response == null ? null : response.Cost;
					}
				),
				new UseWorkerRollbackAction(
					-stage1Definition.workers,
					playerId,
					farmType,
					UseWorkerRollbackAction.ApplyPredictionMethod.ApplyOnlyWhenConsumingWorkers
				)
			};
		}

		/// <summary>
		/// Creates the request message.
		/// </summary>
		/// <returns>The request message.</returns>
		public override IMessage CreateRequestMessage()
		{
			return new StartConstructGoldRequest
			{
				PlayerId = playerId,
				FarmId = (int)farmType,
				TypeId = typeId,
				Flipped = isFlipped,
				PosX = posX,
				PosY = posY
			};
		}

		/// <summary>
		/// Predicts the client.
		/// </summary>
		protected override void PredictClient()
		{
		}

		/// <summary>
		/// Rollbacks the prediction.
		/// </summary>
		protected override void RollbackPrediction()
		{
		}

		/// <summary>
		/// Handles the error.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="statusType">Status type.</param>
		protected override void HandleError(StartConstructGoldResponse message, StatusCode statusType)
		{
			// An invalid position means the client's view of the farm is out of date, so the farm
			// is reloaded.
			if(statusType == StatusCode.InvalidPosition)
			{
				FarmInfoServerAction.Send(playerId, farmType);
			}
		}

		/// <summary>
		/// Handles the response.
		/// </summary>
		/// <param name="message">Message.</param>
		protected override void HandleResponse(StartConstructGoldResponse message)
		{
			buildingType buildingDefinition = BalancingDataService.GetBalancingData<buildingType>(message.Building.TypeId);
			stageType stageDefinition = buildingDefinition.GetStageType(message.Building.Stage);

			// The construction entry is added before the building is set, so the timer exists when
			// the building appears.
			BuildingService.AddConstructionData(new ConstructionData(PlayerService.MyPlayerId == playerId, (FarmsType)message.FarmId, message.BuildingId, BuildingState.Constructing)
			{
				RemainingTime = new ProgressTime(message.Building.RemainingTime, stageDefinition.constructionTime)
			});

			BuildingData buildingData = BuildingBuilder.Build(PlayerService.MyPlayerId == playerId, (FarmsType)message.FarmId, message.Building);
			BuildingService.SetBuilding(buildingData);
		}

		/// <summary>
		/// Handles the lost request.
		/// </summary>
		public override void HandleLostRequest()
		{
			// When the outcome is unknown, farm and inventory are both reloaded to pick up
			// whatever the server applied.
			FarmInfoServerAction.Send(playerId, farmType);
			InventoryInfoServerAction.Send(playerId);
		}
		#endregion
	}
}
