/*
 * Farm state for viewing another player's farm. Enter makes the visited farm's data current, hides
 * indicators and turns off outskirt and fence clicks, and Exit removes the visited player's data
 * and turns those clicks back on. The panel sync runs before Enter, so the HUD panel opens before
 * the farm data switches.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class OtherPlayerFarmState : FarmStateService.AFarmState
    {
        /// <summary>
        /// Only the top HUD panel for a visited farm, so every other open panel is closed on entry.
        /// </summary>
        private static PanelData[] usedPanels = new PanelData[]
        {
            new PanelData()
            {
                PanelType = PanelLayerType.Hud,
                Properties = null,
                ScreenId = new ScreenIdentifier("HudOtherPlayerFarmTopPanel", "Default")
            }
        };
        
        public override IEnumerable<PanelData> UsedPanels => usedPanels;
        public override Type[] ValidTransitionStates => null;
        public override bool IsAccessibleFromAnyState => true;
        
        public override Promise Enter(FarmStateService.AFarmState previousState)
        {
            // Done before base.Enter, so the visited farm's data is already current when the
            // registration hook runs.
            FarmService.SetCurrentFarmData(FarmService.OtherPlayerFarmData);
            FarmService.SetLoadVisitDataFlag(false);

            var promise = base.Enter(previousState);
            
            // Prepare scene
            IndicatorService.HideIndicators();
            BehaviourModel.ActivateOutskirtClicks(false);
            BehaviourModel.ActivateFenceClicks(false);
            
            promise.Resolve();
            return promise;
        }

        public override Promise Exit(FarmStateService.AFarmState nextState)
        {
            var promise = base.Exit(nextState);

            // Restore farm data of the logged user
            RemoveVisitingPlayerData();
            
            // Cleanup scene
            IndicatorService.ShowIndicators();
            // These are re-enabled unconditionally, whatever their state was before Enter.
            BehaviourModel.ActivateOutskirtClicks(true);
            BehaviourModel.ActivateFenceClicks(true);
            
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

        /// <summary>
        /// Does nothing when no visited farm data is held. The local reference keeps FarmType
        /// readable for the ground removal, which happens before the stored data is cleared.
        /// </summary>
        private static void RemoveVisitingPlayerData()
        {
            var visitingPlayerData = FarmService.OtherPlayerFarmData;

            if (visitingPlayerData == null)
            {
                return;
            }

            // Clean Future
            FarmService.RemoveBuildingGround(false, visitingPlayerData.FarmType);

            // Clean Past
            FarmService.RemoveOtherPlayerFarmData();
            OutskirtsModel.RemovePlayerOutskirtData(false);
            ProductionService.RemovePlayerProductionData(false);
            BuildingService.RemovePlayerConstructionData(false);
            PlayerService.RemovePlayerData(false);
        }
    }
}
