/*
 * Farm state for placing a new building. Enter shows the grid and building ground, installs a
 * ghost building service from PlacementService and hides indicators, and Exit reverses each step
 * and clears the ghost service. Both methods resolve their promise before returning.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class PlacementFarmState : FarmStateService.AFarmState
    {
        /// <summary>
        /// Shares this PlacementPanel ScreenId with MovementFarmState, so the panel stays open
        /// across a switch between the two states.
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
        public override bool IsAccessibleFromAnyState => true;

        public override Promise Enter(FarmStateService.AFarmState previousState)
        {
            // Setup runs inline before the promise is resolved, unlike MovementFarmState, which
            // queues it with Then.
            var promise = base.Enter(previousState);

            // Prepare scene
            SceneInfoService.Get<GroundController>().SetGridVisibility(true);
            SceneInfoService.Get<BuildingController>().SetGroundVisibility(true);
            SceneInfoService.Get<GhostBuildingController>().GhostService = PlacementService.CreateGhostBuildingService();
            IndicatorService.HideIndicators();
            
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
        /// <summary>
        /// The register and unregister hooks are empty, but base Enter and Exit still call them.
        /// </summary>
        protected override void RegisterBehaviours()
        {
        }

        protected override void UnregisterBehaviours()
        {
        }
    }
}
