namespace PELSALIA.AoK
{
	#region Includes
	using UnityEngine;
	using System;

	using PELSALIA.AoK.Generated.Balancing;
	using Sirenix.OdinInspector;
	#endregion

	/// <summary>
	/// Placement service.
	/// </summary>
	public static class PlacementService
	{
		#region Events
		/// <summary>
		/// Is placeable changed event.
		/// </summary>
		public static event Action<bool> IsPlaceableChanged;

		/// <summary>
		/// Rotation changed event.
		/// </summary>
		public static event Action<bool> RotationChanged;
		#endregion

		static PlacementService()
		{
			// Runs once before first use of this class and sets the start position to (-1, -1).
			SetStartPlacementPosition(new IntVector2(-1, -1));
		}

		#region API
		/// <summary>
		/// Gets the active type of the building.
		/// </summary>
		/// <returns>The active building type.</returns>
		public static buildingType GetActiveBuildingType()
		{
			return PlacementModel.BuildingType;
		}

		/// <summary>
		/// Sets the type of the building.
		/// </summary>
		/// <param name="buildingType">Building type.</param>
		public static void SetBuildingType(buildingType buildingType, int stageId, ResourcesType buildResource)
		{
			// The type is set first because SetGhostBuildingPosition returns early while it is
			// null.
			PlacementModel.BuildingType = buildingType;
			PlacementModel.BuildResource = buildResource;
			PlacementModel.StageId = stageId;
			IntVector2 result;
			bool isRotated;

			// Looks for a free spot for the unrotated footprint; the call also says whether the
			// spot found is rotated.
			if(BuildingGroundModel.GetPlaceableSpace(FarmModel.CurrentFarmData.IsMyPlayer, FarmModel.CurrentFarmData.FarmType, new IntVector2(buildingType.xExtent, buildingType.yExtent), out result, out isRotated))
			{
				SetGhostBuildingPosition(new Vector2(result.x, result.y), isRotated);
            }
            else
			{
				//just do something - hopefully nothing is on the building ground if it comes to this:
				SetGhostBuildingPosition(new Vector2(FarmModel.CurrentFarmData.SizeX - buildingType.xExtent + FarmModel.CurrentFarmData.OriginX, FarmModel.CurrentFarmData.SizeY - buildingType.yExtent + FarmModel.CurrentFarmData.OriginX), false);
			}
		}

		/// <summary>
		/// Sets the ghost building position.
		/// </summary>
		/// <param name="isoPosition">Position.</param>
		/// <param name="isRotated">If set to <c>true</c> is rotated.</param>
		private static void SetGhostBuildingPosition(Vector2 isoPosition, bool isRotated)
		{
			if(PlacementModel.BuildingType == null)
			{
				return;
			}

			// Position and rotation are stored even when the spot is not placeable, so the ghost
			// follows the pointer.
			PlacementModel.GhostBuildingPosition = isoPosition;
			PlacementModel.IsGhostBuildingRotated = isRotated;

			IntVector2 position = new IntVector2(isoPosition.x, isoPosition.y);
			IntVector2 extents = isRotated
				? new IntVector2(PlacementModel.BuildingType.yExtent, PlacementModel.BuildingType.xExtent)
					: new IntVector2(PlacementModel.BuildingType.xExtent, PlacementModel.BuildingType.yExtent);
			
			// No building id is given, because a new building covers no ground yet.
			PlacementModel.IsGhostBuildingPlaceable = BuildingGroundModel.IsPlaceableSpace(FarmModel.CurrentFarmData.IsMyPlayer, FarmModel.CurrentFarmData.FarmType, position, extents);
		}

		/// <summary>
		/// Rotates the ghost building.
		/// </summary>
		public static void RotateGhostBuilding()
		{
			if(PlacementModel.BuildingType == null)
			{
				return;
			}

			// Toggles around the stored position; the placeability check below uses the new
			// footprint.
			PlacementModel.IsGhostBuildingRotated = (!PlacementModel.IsGhostBuildingRotated);

			IntVector2 position = new IntVector2(PlacementModel.GhostBuildingPosition.x, PlacementModel.GhostBuildingPosition.y);
			IntVector2 extents = PlacementModel.IsGhostBuildingRotated
				? new IntVector2(PlacementModel.BuildingType.yExtent, PlacementModel.BuildingType.xExtent)
					: new IntVector2(PlacementModel.BuildingType.xExtent, PlacementModel.BuildingType.yExtent);

			PlacementModel.IsGhostBuildingPlaceable = BuildingGroundModel.IsPlaceableSpace(FarmModel.CurrentFarmData.IsMyPlayer, FarmModel.CurrentFarmData.FarmType, position, extents);
		}

		/// <summary>
		/// Determines whether this instance is ghost building placeable.
		/// </summary>
		/// <returns><c>true</c> if this instance is ghost building placeable; otherwise, <c>false</c>.</returns>
		public static bool IsGhostBuildingPlaceable()
		{
			return PlacementModel.IsGhostBuildingPlaceable;
		}

		/// <summary>
		/// Sets the start placement position.
		/// </summary>
		/// <param name="startPosition">Start position.</param>
		public static void SetStartPlacementPosition(IntVector2 startPosition)
		{
			BuildingGroundModel.StartPlacePosition = startPosition;
		}
		
		/// <summary>
		/// Places the building.
		/// </summary>
		public static void PlaceBuilding()
		{
			if(PlacementModel.BuildingType == null)
			{
				return;
			}

			// Nothing is sent while the ghost is not placeable.
			if(PlacementModel.IsGhostBuildingPlaceable)
			{
				if (PlacementModel.BuildResource == ResourcesType.Rubies)
				{
					// Positions are truncated to whole cells by the int casts.
					StartConstructionWithGoldServerAction.Send(PlayerModel.MyPlayerId, FarmService.CurrentFarmType, PlacementModel.BuildingType.Id, PlacementModel.IsGhostBuildingRotated, (int)PlacementModel.GhostBuildingPosition.x, (int)PlacementModel.GhostBuildingPosition.y);
					AudioService.PlayInteractionSound(InteractionSoundType.SpendGold);
				}
				else if (PlacementModel.BuildResource == ResourcesType.Coins)
				{
					StartConstructionWithResourcesServerAction.Send(PlayerModel.MyPlayerId, FarmService.CurrentFarmType, PlacementModel.BuildingType.Id, PlacementModel.IsGhostBuildingRotated, (int)PlacementModel.GhostBuildingPosition.x, (int)PlacementModel.GhostBuildingPosition.y);
				}
				else if (PlacementModel.BuildResource == ResourcesType.None)
				{
					// Unstoring is the only order that carries StageId, so a stored building keeps
					// its stage.
					UnStoreBuildingServerAction.Send(PlayerModel.MyPlayerId, FarmService.CurrentFarmType, PlacementModel.BuildingType.Id, PlacementModel.StageId, PlacementModel.IsGhostBuildingRotated, (int)PlacementModel.GhostBuildingPosition.x, (int)PlacementModel.GhostBuildingPosition.y);
                }
			}
		}

		/// <summary>
		/// Creates the ghost building service.
		/// </summary>
		/// <returns>An implementing ghost building service.</returns>
		public static IGhostBuildingService CreateGhostBuildingService()
		{
			return new PlacementGhostBuildingService();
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
			    
				return PlacementModel.BuildingType != null;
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
			if(!IsActive)
			{
				return false;
			}

			PlacementModel.IsGhostBuildingPlaceableChanged += OnGhostBuildingPlaceableChanged;
			PlacementModel.RotationChanged += OnRotationChanged;

			// A new building has no BuildingData, so null is passed along with the chosen stage.
			ghostBuilding.SetBuilding(PlacementModel.BuildingType, PlacementModel.StageId, null, PlacementModel.GhostBuildingPosition, PlacementModel.IsGhostBuildingRotated);
			ghostBuilding.OnPlaceableChanged(PlacementModel.IsGhostBuildingPlaceable);

			return true;
		}

		/// <summary>
		/// Callback when a ghostbuilding is disabled.
		/// </summary>
		private static void OnDisable()
		{
			PlacementModel.IsGhostBuildingPlaceableChanged -= OnGhostBuildingPlaceableChanged;
			PlacementModel.RotationChanged -= OnRotationChanged;

			// Clearing BuildingType ends placement; IsActive is false until SetBuildingType is
			// called again.
			PlacementModel.BuildingType = null;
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
		/// Placement ghost building service.
		/// </summary>
		private class PlacementGhostBuildingService : IGhostBuildingService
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
