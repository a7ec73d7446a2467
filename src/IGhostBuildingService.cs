using UnityEngine;

namespace PELSALIA.AoK
{
	public interface IGhostBuildingService
	{
		/// <summary>
		/// Returns false when the ghost cannot be enabled; skip position updates in that case.
		/// </summary>
		bool Enable(GhostBuilding ghostBuilding);
		
		void Disable();
		
		void PositionChanged(Vector2 position, bool isRotated);
		
		// Register for placeability change
		void RegisterPlaceableChangedHandler(System.Action<bool> handler);
		
		// Deregister from placeability change
		void DeregisterPlaceableChangedHandler(System.Action<bool> handler);
		
		// Register for rotation change
		void RegisterRotationChangedHandler(System.Action<bool> handler);
		
		// Deregister from rotation change
		void DeregisterRotationChangedHandler(System.Action<bool> handler);
	}
}
