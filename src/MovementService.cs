namespace PELSALIA.AoK
{
	#region Includes
	using System;

	using PELSALIA.AoK.Generated.Balancing;
	using UnityEngine;
	#endregion

	/// <summary>
	/// Movement service.
	/// </summary>
	public abstract class MovementService
	{
		#region Events
		/// <summary>
		/// Building visibility changed event.
		/// </summary>
		public static event Action<int, bool> BuildingVisibilityChanged;

		#pragma warning disable CS0067
		/// <summary>
		/// Is placeable changed event.
		/// </summary>
		public static event Action<bool> IsPlaceableChanged;

		/// <summary>
		/// Rotation changed event.
		/// </summary>
		public static event Action<bool> RotationChanged;
		#pragma warning restore CS0067
		#endregion

		#region API
		/// <summary>
		/// Returns copies of all required data.
		/// </summary>
		/// <param name="building">Building.</param>
		/// <param name="type">Type.</param>
		public static void GetMovementData(out BuildingData building, out buildingType type)
		{
			building = MovementModel.BuildingData;
			type = MovementModel.BuildingType;
		}

		/// <summary>
		/// Sets the building.
		/// </summary>
		/// <param name="buildingData">Building data.</param>
		public static void SetBuilding(BuildingData buildingData)
		{
			MovementModel.BuildingData = buildingData;
			// BuildingType is looked up from the building's XmlId; while it is set, IsActive is
			// true and every other method here does its work.
			MovementModel.BuildingType = BalancingDataService.GetBalancingData<buildingType>(buildingData.XmlId);

			// Starts the ghost at the building's current grid cell and rotation, so the
			// placeability check runs at once for the spot the building is picked up from.
			SetGhostBuildingPosition(new Vector2(buildingData.GridPosition.x,
			                                     buildingData.GridPosition.y),
			                                     buildingData.IsRotated);

			AudioService.PlayInteractionSound(InteractionSoundType.PickupBuilding);
		}

		/// <summary>
		/// Sets the ghost building position.
		/// </summary>
		/// <param name="isoPosition">Position.</param>
		/// <param name="isRotated">If set to <c>true</c> is rotated.</param>
		private static void SetGhostBuildingPosition(Vector2 isoPosition, bool isRotated)
		{
			// No building has been picked up, so there is nothing to position or check; the model
			// is left untouched.
			if(MovementModel.BuildingType == null)
			{
				return;
			}

			MovementModel.GhostBuildingPosition = isoPosition;
			MovementModel.IsGhostRotated = isRotated;

			IntVector2 position = new IntVector2(isoPosition.x, isoPosition.y);
			// Rotation swaps the footprint: a building with xExtent 3 and yExtent 1 is checked as
			// 1 by 3 when rotated.
			IntVector2 extents = isRotated
				? new IntVector2(MovementModel.BuildingType.yExtent, MovementModel.BuildingType.xExtent)
					: new IntVector2(MovementModel.BuildingType.xExtent, MovementModel.BuildingType.yExtent);
			
			// The building's own id is passed so the ground it already covers is not counted
			// against it when it is moved onto an overlapping spot.
			MovementModel.IsGhostBuildingPlaceable = BuildingGroundModel.IsPlaceableSpace(FarmModel.CurrentFarmData.IsMyPlayer, FarmModel.CurrentFarmData.FarmType, position, extents, MovementModel.BuildingData.BuildingId);
		}

		/// <summary>
		/// Rotates the ghost building.
		/// </summary>
		public static void RotateGhostBuilding()
		{
			if(MovementModel.BuildingType == null)
			{
				return;
			}

			// The flip happens before the extents are read, so the check uses the new orientation.
			MovementModel.IsGhostRotated = (!MovementModel.IsGhostRotated);

			IntVector2 position = new IntVector2(MovementModel.GhostBuildingPosition.x, MovementModel.GhostBuildingPosition.y);
			IntVector2 extents = MovementModel.IsGhostRotated
				? new IntVector2(MovementModel.BuildingType.yExtent, MovementModel.BuildingType.xExtent)
					: new IntVector2(MovementModel.BuildingType.xExtent, MovementModel.BuildingType.yExtent);

			MovementModel.IsGhostBuildingPlaceable = BuildingGroundModel.IsPlaceableSpace(FarmModel.CurrentFarmData.IsMyPlayer, FarmModel.CurrentFarmData.FarmType, position, extents, MovementModel.BuildingData.BuildingId);
		}

		/// <summary>
		/// Determines whether this instance is ghost building placeable.
		/// </summary>
		/// <returns><c>true</c> if this instance is ghost building placeable; otherwise, <c>false</c>.</returns>
		public static bool IsGhostBuildingPlaceable()
		{
			return MovementModel.IsGhostBuildingPlaceable;
		}

		/// <summary>
		/// Moves the building.
		/// </summary>
		public static void MoveBuilding()
		{
			if(MovementModel.BuildingType == null)
			{
				return;
			}

			// Only a placeable ghost for a building with a positive id is sent to the server;
			// otherwise the call does nothing.
			if(MovementModel.IsGhostBuildingPlaceable && (MovementModel.BuildingData.BuildingId > 0))
			{
				int buildingId = MovementModel.BuildingData.BuildingId;
				IntVector2 position = new IntVector2(MovementModel.GhostBuildingPosition.x, MovementModel.GhostBuildingPosition.y);
				bool isRotated = MovementModel.IsGhostRotated;

				MoveBuildingServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, buildingId, isRotated, position.x, position.y);
			}
		}

		/// <summary>
		/// Determines whether this instance is demolishable.
		/// </summary>
		/// <returns><c>true</c> if this instance is demolishable; otherwise, <c>false</c>.</returns>
		public static bool IsDemolishable()
		{
			return (MovementModel.BuildingType != null) && (MovementModel.BuildingType.isDestructible);
		}

		/// <summary>
		/// Determines whether this instance is currently demolishable.
		/// </summary>
		/// <returns><c>true</c> if this instance is currently demolishable; otherwise, <c>false</c>.</returns>
		public static bool IsCurrentlyDemolishable()
		{
			if((MovementModel.BuildingType != null) && (MovementModel.BuildingType.isDestructible))
			{
				// The state is read again from the ground model rather than from the held copy, so
				// a change since pickup is taken into account.
				BuildingData data = BuildingGroundModel.GetBuilding(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, MovementModel.BuildingData.BuildingId);

				// Only an idle building can be torn down now; when it has production data, that
				// production must also be in state None.
				if(data.BuildingState == BuildingState.Idle)
				{
					ProductionData productionData = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, data.BuildingId);
					
					if(productionData != null)
					{
						return productionData.ProductionState == ProductionState.None;
					}

					// An idle building with no production data counts as demolishable.
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Creates the ghost building service.
		/// </summary>
		/// <returns>An implementing ghost building service.</returns>
		public static IGhostBuildingService CreateGhostBuildingService()
		{
			return new MovementGhostBuildingService();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets a value indicating whether this instance is active.
		/// </summary>
		/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
		public static bool IsActive
		{
			get
			{
				return MovementModel.BuildingType != null;
			}
		}
		#endregion

		#region Callback
		/// <summary>
		/// Callback when a ghostbuilding is enabled.
		/// </summary>
		/// <param name="ghostBuilding">Ghost building.</param>
		private static bool OnEnable(GhostBuilding ghostBuilding)
		{
			// Returns false without subscribing when no building is picked up, so the ghost is not
			// shown.
			if(!IsActive)
			{
				return false;
			}

			MovementModel.IsGhostBuildingPlaceableChanged += OnGhostBuildingPlaceableChanged;
			MovementModel.RotationChanged += OnRotationChanged;

			// Stage 0 is passed for a move; the existing BuildingData carries the building's own
			// state.
			ghostBuilding.SetBuilding(MovementModel.BuildingType, 0, MovementModel.BuildingData, MovementModel.GhostBuildingPosition, MovementModel.IsGhostRotated);
			ghostBuilding.OnPlaceableChanged(MovementModel.IsGhostBuildingPlaceable);

			// Hides the real building while its ghost is shown; OnDisable shows it again.
			BuildingVisibilityChanged.Dispatch(MovementModel.BuildingData.BuildingId, false);
			return true;
		}

		/// <summary>
		/// Callback when a ghostbuilding is disabled.
		/// </summary>
		private static void OnDisable()
		{
			MovementModel.IsGhostBuildingPlaceableChanged -= OnGhostBuildingPlaceableChanged;
			MovementModel.RotationChanged -= OnRotationChanged;

			// The visibility event is sent before BuildingData is cleared, because it needs the
			// building id.
			BuildingVisibilityChanged.Dispatch(MovementModel.BuildingData.BuildingId, true);
			// Clearing BuildingType makes IsActive false, so later calls return early until
			// SetBuilding is called again.
			MovementModel.BuildingType = null;
			MovementModel.BuildingData = null;
		}

		/// <summary>
		/// Callback when a rotation changed.
		/// </summary>
		/// <param name="b">B.</param>
		private static void OnRotationChanged(bool b)
		{
			RotationChanged.Dispatch(b);
		}

		/// <summary>
		/// Callback when a ghostBuilding placeable changed.
		/// </summary>
		/// <param name="b">B.</param>
		private static void OnGhostBuildingPlaceableChanged(bool b)
		{
			IsPlaceableChanged.Dispatch(b);
		}
		#endregion

		/// <summary>
		/// Movement ghost building service.
		/// </summary>
		private class MovementGhostBuildingService : IGhostBuildingService
		{
			/// <summary>
			/// Enable the specified ghostBuilding.
			/// </summary>
			/// <returns><c>true</c>, if GhostBuilding was successfully enabled, <c>false</c> otherwise.</returns>
			/// <param name="ghostBuilding">Ghost building.</param>
			public bool Enable(GhostBuilding ghostBuilding)
			{
				return OnEnable(ghostBuilding);
			}

			/// <summary>
			/// Disable this instance.
			/// </summary>
			public void Disable()
			{
				OnDisable();
			}

			/// <summary>
			/// Position changed.
			/// </summary>
			/// <param name="position">Position.</param>
			/// <param name="isRotated">If set to <c>true</c> is rotated.</param>
			public void PositionChanged(Vector2 position, bool isRotated)
			{
				SetGhostBuildingPosition(position, isRotated);
			}

			/// <summary>
			/// Registers the placeable changed handler.
			/// </summary>
			/// <param name="handler">Handler.</param>
			public void RegisterPlaceableChangedHandler(Action<bool> handler)
			{
				IsPlaceableChanged += handler;
			}

			/// <summary>
			/// Deregisters the placeable changed handler.
			/// </summary>
			/// <param name="handler">Handler.</param>
			public void DeregisterPlaceableChangedHandler(Action<bool> handler)
			{
				IsPlaceableChanged -= handler;
			}

			/// <summary>
			/// Registers the rotation changed handler.
			/// </summary>
			/// <param name="handler">Handler.</param>
			public void RegisterRotationChangedHandler(Action<bool> handler)
			{
				RotationChanged += handler;
			}

			/// <summary>
			/// Deregisters the rotation changed handler.
			/// </summary>
			/// <param name="handler">Handler.</param>
			public void DeregisterRotationChangedHandler(Action<bool> handler)
			{
				RotationChanged -= handler;
			}
		}
	}
}
