namespace PELSALIA.AoK
{
	/// <summary>
	/// Higher values draw on top. Basement 5 sits below ground 10 and grid 15, so foundations are
	/// covered by terrain detail.
	/// </summary>
	public static class FarmSortOrderConstants
	{
		public const int kWorldBackground = 0; // background image
		public const int kWorldGround = 10; // terrain
		public const int kWorldGrid = 15; // terrain gizmos
		public const int kWorldBasement = 5; // all isometric building ground fragments
		public const int kWorldBuilding = 30; // all buildings
		/// <summary>
		/// Expansions, citizens and hunt objects share the building order so they sort among
		/// buildings by position.
		/// </summary>
		public const int kWorldExpansion = kWorldBuilding;
		public const int kWorldCitizen = kWorldBuilding;
		public const int kWorldOrcHunt = kWorldBuilding;
		public const int kWorldOutskirt = 12; // big outskirts
		public const int kWorldOutskirtBasement = 11; // basements of big outskirts
		public const int kWorldTargetAreaIndicator = 33; // target area indicator (for buildings) sorted above building ground
		public const int kWorldProductionIndicator = 40; // buildings production
		public const int kWorldGhostBuilding = 50; // palcement ghosts
		public const int kWorldBalloon = 100; // building ready balloon
		public const int kWorldCelebration = 100; // building levelup celebration
		public const int kBuildingGroundIndicator = 50; // ground indicator placement
		/// <summary>
		/// Offsets inside one building: graphic 10 sits below recipe 20 and fence 30.
		/// </summary>
		public const int kBuildingGraphic = 10; // building graphic object
		public const int kBuildingRecipe = 20; // building recipe objects
		public const int kBuildingFence = 30; // fences
		/// <summary>
		/// Distance from the camera, not a sort order value.
		/// </summary>
		public const float kIsoGroundPosition = 3000f; // isometric ground on top of everything
		/// <summary>
		/// Added to the layer of L-shaped buildings so their second part sorts one step above.
		/// </summary>
		public const int kLShapeOffset = 1; // layer shift for lshape buildings
	}
}
