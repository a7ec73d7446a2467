/*
 * Farm state for moving an existing building. Enter shows the grid and building ground, installs a
 * ghost building service from MovementService and hides indicators, and Exit undoes each of these.
 * It shares its PlacementPanel entry with PlacementFarmState.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class MovementFarmState : FarmStateService.AFarmState
    {
        /// <summary>
        /// Uses the same ScreenId as PlacementFarmState, so switching between the two keeps the
        /// panel open instead of closing and reopening it.
        /// </summary>
        private static readonly PanelData[] usedPanels = new PanelData[]
        {
            new PanelData()
            {
                PanelType = PanelLayerType.Highlander,
                ScreenId = new ScreenIdentifier("PlacementPanel", "Default"),
                Properties = null
            }
        };
        
        public override IEnumerable<PanelData> UsedPanels => usedPanels;
        public override Type[] ValidTransitionStates => null;
        /// <summary>
        /// Returning true lets any current state advance here without its own list being checked.
        /// </summary>
        public override bool IsAccessibleFromAnyState => true;

        public override Promise Enter(FarmStateService.AFarmState previousState)
        {
            // Unlike PlacementFarmState, scene setup is attached with Then and the promise is
            // resolved afterwards, so the setup runs on resolution rather than inline.
            var promise = base.Enter(previousState);

            // Prepare scene
            promise.Then(() =>
            {
                SceneInfoService.Get<GroundController>().SetGridVisibility(true);
                SceneInfoService.Get<BuildingController>().SetGroundVisibility(true);
                SceneInfoService.Get<GhostBuildingController>().GhostService = MovementService.CreateGhostBuildingService();
                IndicatorService.HideIndicators();
            });
            
            promise.Resolve();
            return promise;
        }

        public override Promise Exit(FarmStateService.AFarmState nextState)
        {
            var promise = base.Exit(nextState);

            // Cleanup scene
            SceneInfoService.Get<GroundController>().SetGridVisibility(false);
            SceneInfoService.Get<BuildingController>().SetGroundVisibility(false);
            SceneInfoService.Get<GhostBuildingController>().GhostService = null;
            IndicatorService.ShowIndicators();
            
            promise.Resolve();
            return promise;
        }

        public override bool HasLongTapBehavior => false;
        protected override void RegisterBehaviours()
        {
        }

        protected override void UnregisterBehaviours()
        {
        }
    }
}
