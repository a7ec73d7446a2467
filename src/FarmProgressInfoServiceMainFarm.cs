namespace PELSALIA.AoK
{
    /// <summary>
    /// Keeps the main farm's shortest production or construction time (the info bubble time in
    /// FarmModel) current: it is recalculated whenever a production or construction changes.
    /// </summary>
    public static partial class FarmProgressInfoService
    {
        /// <summary>
        /// Static field initializers run before the static constructor, on first use of the
        /// service.
        /// </summary>
        private static readonly bool isListening = StartListening();

        /// <summary>
        /// Starts the service with the others at the start: it listens from then on, and the
        /// current shortest time is worked out now.
        /// </summary>
        public static void Initialize()
        {
            UpdateShortestMainTime();
        }

        private static bool StartListening()
        {
            ProductionService.ProductionAdded += data => UpdateShortestMainTime();
            ProductionService.ProductionUpdated += data => UpdateShortestMainTime();
            ProductionService.ProductionRemoved += (isMyPlayer, farm, buildingId) => UpdateShortestMainTime();
            ProductionService.ProductionCollected += data => UpdateShortestMainTime();
            BuildingService.ConstructionAdded += data => UpdateShortestMainTime();
            BuildingService.ConstructionRemoved += (farm, buildingId) => UpdateShortestMainTime();
            BuildingService.BuildingStateChanged += building => UpdateShortestMainTime();
            BuildingService.BuildingsOverwritten += farm => UpdateShortestMainTime();
            return true;
        }

        /// <summary>
        /// Stores the time, schedules the timer that recalculates it when it runs out, and
        /// notifies listeners.
        /// </summary>
        private static void SetMainFarmShortestTime(ProgressTime progressTime)
        {
            SetShortestTime(ref progressTime, mainTimer, UpdateShortestMainTime, MainFarmShortestProgressTimeChanged);
            FarmModel.ProgressCompleteInfoBubbleTime = progressTime;
        }
    }
}
