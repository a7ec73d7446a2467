using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Static entry point: callers describe the state and the controller picks the marker, so
    /// nothing shows while no controller is subscribed.
    /// </summary>
    public static class IndicatorService
    {
        private const ProgressbarFillType defaultProgressbarFillType = ProgressbarFillType.Grow;

        public static event Action<bool> IndicatorsVisibleChanged;
        public static event Action<IIndicatorObject, IndicatorType, string> IconIndicatorAdded;
        public static event Action<IIndicatorObject, int> IconIndicatorWiggled;
        public static event Action<IIndicatorObject, IProgressData, ProgressbarFillType> ProgressBarIndicatorAdded;
        public static event Action<IIndicatorObject> IndicatorRemoved;
        public static event Action IndicatorAllRemoved;

        /// <summary>
        /// Shows an icon indicator on an indicator object with a specified asset name.
        /// </summary>
        /// <param name="indicatorObject">
        /// Used to specify the indicator object.
        /// </param>
        /// <param name="iconAssetName">
        /// Used to determine the icon asset that should be shown.
        /// </param>
        public static void ShowIndicatorWithIcon(IIndicatorObject indicatorObject, string iconAssetName)
        {
            // Plain icons use the ProgressCompleted pool.
            IconIndicatorAdded.Dispatch(indicatorObject, IndicatorType.ProgressCompleted, iconAssetName);
        }

        /// <summary>
        /// This method is used to show a progress bar indicator on the specified indicator object with the given 
        /// progress data and fill type.
        /// </summary>
        /// <param name="indicatorObject">
        /// Used to identify the object on which the indicator will be added.
        /// </param>
        /// <param name="progressData">
        /// Used to specify the progress of the task.
        /// </param>
        /// <param name="fillType">
        /// Used to determine how the progress indicator should fill its area.
        /// </param>
        public static void ShowIndicatorWithProgressbar(IIndicatorObject indicatorObject, IProgressData progressData, ProgressbarFillType fillType)
        {
            ProgressBarIndicatorAdded.Dispatch(indicatorObject, progressData, fillType);
        }

        /// <summary>
        /// This method shows an indicator based on the production of an object.
        /// </summary>
        /// <param name="indicatorObject">
        /// Used to identify the object for which production indicator is to be visible.
        /// </param>
        /// <param name="production">
        /// Used to determine whether the building or structure is currently producing anything.
        /// </param>
        /// <param name="buildingData">
        /// Used to determine the icon name.
        /// </param>
        public static void ShowIndicatorForProduction(IIndicatorObject indicatorObject, ProductionData production, BuildingData buildingData)
        {
            if (production == null)
            {
                // No production means the building is idle and shows its idle icon.
                IconIndicatorAdded.Dispatch(indicatorObject, IndicatorType.ProgressIdle, buildingData.IdleIcon);
                return;
            }

            if (production.RemainingTime.IsComplete)
            {
                // A finished production shows the icon of the first product of its recipe.
                IconIndicatorAdded.Dispatch(indicatorObject, IndicatorType.ProgressCompleted, GetProductionIndicatorIcon(production));
                return;
            }

            // Running production shows no marker; any existing one is removed.
            IndicatorRemoved.Dispatch(indicatorObject);
        }

        /// <summary>
        /// This method adds an event indicator to a specific GameObject.
        /// </summary>
        /// <param name="indicatorObject">
        /// Used to specify the event.
        /// </param>
        public static void ShowIndicatorForEvent(IIndicatorObject indicatorObject)
        {
            IconIndicatorAdded.Dispatch(indicatorObject, IndicatorType.Event, Configurations.FarmAssetConfiguration.EventIndicatorAssetName);
        }

        public static void ShowIndicatorForSale(IIndicatorObject indicatorObject)
        {
            // Sales share the Event pool and differ only in the icon.
            IconIndicatorAdded.Dispatch(indicatorObject, IndicatorType.Event, Configurations.FarmAssetConfiguration.SaleIndicatorAssetName);
        }

        /// <summary>
        /// This method shows an indicator to indicate the construction process is finished or in progress.
        /// </summary>
        /// <param name="indicatorObject">
        /// Used to specify the object to which the construction indicator is being added.
        /// </param>
        /// <param name="construction">
        /// Used to determine if the construction is completed, and to show either a checkmark indicator or 
        /// a progress bar indicator.
        /// </param>
        public static void ShowIndicatorForConstruction(IIndicatorObject indicatorObject, ConstructionData construction)
        {
            // A finished construction shows a checkmark; a running one shows a bar that grows by
            // default.
            if (construction.RemainingTime.IsComplete)
            {
                IconIndicatorAdded.Dispatch(indicatorObject, IndicatorType.ProgressCompleted, Configurations.FarmAssetConfiguration.CheckmarkIndicatorAssetName);
            }
            else
            {
                ProgressBarIndicatorAdded.Dispatch(indicatorObject, construction, defaultProgressbarFillType);
            }
        }

        /// <summary>
        /// The default of -1 wiggles until the marker is returned to its pool.
        /// </summary>
        public static void WiggleIndicator(IIndicatorObject indicatorObject, int loopCount = -1)
        {
            IconIndicatorWiggled.Dispatch(indicatorObject, loopCount);
        }

        /// <summary>
        /// This method removes an indicator from a GameObject.
        /// </summary>
        /// <param name="indicatorObject">
        /// This is the object that contains an indicator to first remove.
        /// </param>
        public static void DeactivateIndicator(IIndicatorObject indicatorObject)
        {
            // Null is ignored so it can never match a pooled marker with no object.
            if (indicatorObject == null)
            {
                return;
            }

            IndicatorRemoved.Dispatch(indicatorObject);
        }

        /// <summary>
        /// This method removes all indicators from all objects in the scene.
        /// </summary>
        public static void DeactivateAllIndicator()
        {
            IndicatorAllRemoved.Dispatch();
        }

        /// <summary>
        /// This method hides indicators.
        /// </summary>
        public static void HideIndicators()
        {
            // Hiding keeps markers assigned; they reappear with ShowIndicators.
            IndicatorsVisibleChanged.Dispatch(false);
        }

        /// <summary>
        /// This method makes indicators visible.
        /// </summary>
        public static void ShowIndicators()
        {
            IndicatorsVisibleChanged.Dispatch(true);
        }

        private static string GetProductionIndicatorIcon(ProductionData production)
        {
            // Only the first product of the recipe sets the icon.
            var recipeData = BalancingDataService.GetBalancingData<Generated.Balancing.recipeType>(production.RecipeId);
            return FarmAssetConfiguration.GetResourceNameFromId(recipeData.product[0].resourceId);
        }
    }
}
