namespace PELSALIA.AoK
{
	using UnityEngine;
	using System;

	using PELSALIA.AoK.Generated.Balancing;

	/// <summary>
	/// Placement model.
	/// </summary>
	public static class PlacementModel
	{
		#region Events		
		/// <summary>
		/// Is ghost building placeable.
		/// </summary>
		public static event Action<bool> IsGhostBuildingPlaceableChanged;

		/// <summary>
		/// Rotation changed event.
		/// </summary>
		public static event Action<bool> RotationChanged;
		#endregion

		#region Fields
		/// <summary>
		/// While BuildingType is null, placement is inactive and the service methods return early.
		/// </summary>
		public static buildingType BuildingType;
		public static int StageId;
		/// <summary>
		/// Chooses the order sent by PlaceBuilding: Rubies, Coins or None.
		/// </summary>
		public static ResourcesType BuildResource;
		public static Vector2 GhostBuildingPosition;
		private static bool isGhostBuildingRotated;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is ghost building rotated.
		/// </summary>
		/// <value><c>true</c> if this instance is ghost building rotated; otherwise, <c>false</c>.</value>
		public static bool IsGhostBuildingRotated
		{
			get
			{
				return isGhostBuildingRotated;
			}
			set
			{
				// The event is raised only when the value actually changes; setting the same value
				// is silent.
				if(isGhostBuildingRotated != value)
				{
					isGhostBuildingRotated = value;
					RotationChanged.Dispatch(value);
				}
			}
		}

		/// <summary>
		/// Starts true, so the first false assignment raises the changed event.
		/// </summary>
		private static bool isGhostBuildingPlaceable = true;

		/// <summary>
		/// Gets or sets a value indicating whether this instance is ghost building placeable.
		/// </summary>
		/// <value><c>true</c> if this instance is ghost building placeable; otherwise, <c>false</c>.</value>
		public static bool IsGhostBuildingPlaceable
		{
			set
			{
				if(isGhostBuildingPlaceable != value)
				{
					isGhostBuildingPlaceable = value;
					IsGhostBuildingPlaceableChanged.Dispatch(value);
				}
			}
			get
			{
				return isGhostBuildingPlaceable;
			}
		}
		#endregion
	}
}
