namespace PELSALIA.AoK
{
	public static class CameraModel
	{
		public static UICamera UICamera;
		public static MainCamera MainCamera;

		/// <summary>
		/// The amount of zoom on the main camera.
		/// </summary>
		public static float ZoomLevel = 15;

		/// <summary>
		/// Flag to know if initial zoom in has been displayed.
		/// </summary>
		public static bool HasInitialZoomInBeenDisplayed;
	}
}
