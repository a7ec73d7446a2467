#define LIVE_TRACKING

namespace PELSALIA.AoK
{
	#region Includes
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;

	using PELSALIA.AoK.Generated.Balancing;
	using PELSALIA.AoK.Generated.Protobuf;
	using Google.Protobuf;
	using UnityEngine;

	#endregion

	/// <summary>
	/// Start construction with resources server action.
	/// </summary>
	public class StartConstructionWithResourcesServerAction : AServerAction<StartConstructResourceRequest, StartConstructResourceResponse>
	{
		#region Members
		private readonly long playerId;
		private readonly FarmsType farmType;
		private readonly int typeId;
		private readonly bool isFlipped;
		private readonly int posX;
		private readonly int posY;

		/// <summary>
		/// Tracking to check the roundtrip time of the request
		/// </summary>
		private float lastTrackingTime;
		/// <summary>
		/// The time of the last send.
		/// </summary>
		private float startTime;

		/// <summary>
		/// The total change in workers after confirmed + predicted stuff
		/// </summary>
		private int predictedWorkerChange;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="StartConstructionWithResourcesServerAction"/> class.
		/// </summary>
		public StartConstructionWithResourcesServerAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StartConstructionWithResourcesServerAction"/> class.
		/// </summary>
		/// <param name="playerId">Player identifier.</param>
		/// <param name="farmType">Farm type.</param>
		/// <param name="typeId">Type identifier.</param>
		/// <param name="isFlipped">If set to <c>true</c> is flipped.</param>
		/// <param name="posX">Position x.</param>
		/// <param name="posY">Position y.</param>
		private StartConstructionWithResourcesServerAction(long playerId, FarmsType farmType, int typeId, bool isFlipped, int posX, int posY)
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
			NetworkService.Request(new StartConstructionWithResourcesServerAction(playerId, farmId, typeId, isFlipped, posX, posY));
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
				// Command id 103 identifies this request to the server.
				return 103;
			}
		}

		/// <summary>
		/// Creates the request message.
		/// </summary>
		/// <returns>The request message.</returns>
		public override IMessage CreateRequestMessage()
		{
			// The send time is taken when the request is built, so the measured round trip
			// includes server time.
			this.startTime = TimeUtil.RealTimeSinceStartup;

			return new StartConstructResourceRequest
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
		/// Sets up rollback actions.
		/// </summary>
		/// <returns>The list of rollback actions.</returns>
		protected override IList<IRollbackServerAction> SetUpRollbackActions()
		{
			stageType stageDefinition = GetStageTypeForId(typeId);

			List<costType> buildCost = new List<costType>();

			// Uses the standard cost of stage 1; each entry is passed through the construction
			// buffs as in the gold request.
			for(int costCounter = 0; costCounter < stageDefinition.standard.cost.Length; costCounter++)
			{
				costType cost = stageDefinition.standard.cost[costCounter];
				buildCost.Add(BuffService.GenerateBuffedCostType(BuffContextType.Construction, BuffHierarchyType.Building, farmType, BuffTargetType.Cost, cost));
			}

			ResourceChangeVO[] buildResources = ResourceChangeVOUtils.ConvertToResources(buildCost.ToArray());

			// Cost (Resources) + Worker
			return new IRollbackServerAction[]
			{
				new CostRollbackAction(
					buildResources, 
					message =>
					{
						StartConstructResourceResponse response = message as StartConstructResourceResponse;
						return response == null ? null : response.Cost;
					}
				),
				new UseWorkerRollbackAction(
					-stageDefinition.workers,
					playerId,
					farmType,
					UseWorkerRollbackAction.ApplyPredictionMethod.ApplyOnlyWhenConsumingWorkers
				)
			};
		}

		/// <summary>
		/// Predicts the client.
		/// </summary>
		protected override void PredictClient()
		{
		}

		/// <summary>
		/// Gets the stage type for identifier.
		/// </summary>
		/// <returns>The stage type for identifier.</returns>
		/// <param name="stageTypeId">Stage type identifier.</param>
		private static stageType GetStageTypeForId(int stageTypeId)
		{
			// The id is a building type id; stage 1 of that building is returned.
			buildingType buildingDefinition = BalancingDataService.GetBalancingData<buildingType>(stageTypeId);
			stageType stageDefinition = buildingDefinition.GetStageType(1);
			return stageDefinition;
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
		protected override void HandleError(StartConstructResourceResponse message, StatusCode statusType)
		{
			// Errors are also timed, so failed requests count as round trips.
			TrackRttDelay();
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
		protected override void HandleResponse(StartConstructResourceResponse message)
		{
			// Timing runs first so that later handling does not add to the measured delay.
			TrackRttDelay();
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

		/// <summary>
		/// Tracks the response time including server time
		/// </summary>
		[Conditional("LIVE_TRACKING")]
		private void TrackRttDelay()
		{
			// The throttle window restarts even when the random roll below skips logging.
			if (Configurations.GameRuntimeConfiguration.DelayBetweenRTTInSeconds < TimeUtil.RealTimeSinceStartup - lastTrackingTime)
			{
				lastTrackingTime = TimeUtil.RealTimeSinceStartup;
				// Range with int bounds excludes 100, so a chance of 25 logs about one in four
				// eligible responses.
				if (UnityEngine.Random.Range(0, 100) < Configurations.GameRuntimeConfiguration.ChanceToTrackRTT)
				{
					float timing = TimeUtil.RealTimeSinceStartup - this.startTime;
					GGLog.Log(
						new RTTLogVO(2011, playerId.ToString(), timing,
							string.Format("RTT Delay: {0}", timing.ToString(CultureInfo.InvariantCulture))
						),
						LogMessageType.Tracking
					);
				}
			}
		}
		#endregion
	}
}
