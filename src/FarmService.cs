/*
 * Fronts FarmModel for farm data and raises its three events again under its own names.
 * FarmInfoServerAction requests one farm from the server and feeds the answer back in. On a
 * response, the farm data is built and stored, the building ground grid is recreated from it, and
 * then the unlocked expansions and buildings are written onto that grid. Switching the current
 * farm first unloads the building asset bundles of the farm being left. ClearAllFarmData resets
 * own and visited data in several models before notifying listeners through ClearAllData.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class FarmService
    {
        static FarmService()
        {
            // Register to local event callbacks for updated farm data
            FarmModel.HappinessUpdated += farmData => HappinessUpdated.Dispatch(farmData);
            FarmModel.WorkersUpdated += farmData => WorkersUpdatedUpdated.Dispatch(farmData);
            FarmModel.CurrentFarmSwitched += farmData => CurrentFarmSwitched.Dispatch(farmData);
        }
        
        public static event Action<FarmData> WorkersUpdatedUpdated;
        public static event Action<FarmData> HappinessUpdated;
        public static event Action ClearAllData;
        public static event Action<FarmData> CurrentFarmSwitched;

        public static void SetFarmImprovement(bool isMyPlayer, FarmsType farmType, int improvementId, int level)
        {
            FarmModel.SetFarmImprovement(isMyPlayer, farmType, improvementId, level);
        }

        public static void SetFarmData(FarmData farmData)
        {
            FarmModel.SetFarmData(farmData);
        }

        public static void RemoveOtherPlayerFarmData()
        {
            FarmModel.RemoveOtherPlayerFarmData();
        }

        public static FarmData GetFarmData(FarmsType farmType)
        {
            return FarmModel.GetOwnFarmData(farmType);
        }

        public static bool GetLoadVisitDataFlag()
        {
            return FarmModel.LoadVisitData;
        }

        public static void SetLoadVisitDataFlag(bool loadVisitData)
        {
            FarmModel.LoadVisitData = loadVisitData;
        }

        /// <summary>
        /// Needs a current farm. Buildings are read before the switch, so the bundles unloaded
        /// belong to the farm being left. Unused assets are only unloaded when the new farm has the
        /// same type as the current one, as when moving between the own and a visited main farm.
        /// </summary>
        public static void SetCurrentFarmData(FarmData farmData)
        {
            BuildingData[] buildings = BuildingGroundModel.GetAllBuildings(CurrentFarm.IsMyPlayer, CurrentFarmType);
            foreach (BuildingData building in buildings)
            {
                AssetBundleService.UnloadBundleOfAsset(FarmAssetConfiguration.GetBuildingPrefabName(building.Name, building.VisualLevel));
            }
            
            if (CurrentFarmType == farmData.FarmType)
            {
                UnityEngine.Resources.UnloadUnusedAssets();
            }
            
            FarmModel.SetCurrentFarmData(farmData);
        }

        public static FarmData CurrentFarm => FarmModel.CurrentFarmData;
        public static FarmData OtherPlayerFarmData => FarmModel.OtherPlayerFarmData;

        /// <summary>
        /// Needs a current farm, since CurrentFarmData is read directly.
        /// </summary>
        public static FarmsType CurrentFarmType => FarmModel.CurrentFarmData.FarmType;

        /// <summary>
        /// Grid dimensions come from the own farm of that type even when isMyPlayer is false. If
        /// there is no own entry of that type, no grid is created.
        /// </summary>
        public static void ClearBuildingGround(bool isMyPlayer, FarmsType farmType)
        {
            FarmData farmData = FarmModel.GetOwnFarmData(farmType);

            if (farmData != null)
            {
                BuildingGroundSetupParams setupParams = new BuildingGroundSetupParams
                {
                    ExpansionsSizeX = farmData.ExpansionSizeX,
                    ExpansionsSizeY = farmData.ExpansionSizeY,
                    ExpansionsX = farmData.ExpansionX,
                    ExpansionsY = farmData.ExpansionY,
                    OriginX = farmData.OriginX,
                    OriginY = farmData.OriginY,
                    SizeX = farmData.SizeX,
                    SizeY = farmData.SizeY
                };

                BuildingGroundModel.CreateFarmGrid(isMyPlayer, farmType, setupParams);
            }
        }

        public static void RemoveBuildingGround(bool isMyPlayer, FarmsType farmType)
        {
            BuildingGroundModel.RemoveFarmGrid(isMyPlayer, farmType);
        }

        public static void AddWorkers(bool isMyPlayer, FarmsType farmType, int amount)
        {
            FarmModel.AddWorkers(isMyPlayer, farmType, amount);
        }

        public static void UseWorkers(bool isMyPlayer, FarmsType farmType, int amount)
        {
            FarmModel.UseWorkers(isMyPlayer, farmType, amount);
        }

        public static void UpdateHappiness(bool isMyPlayer, FarmsType farmType, int amount)
        {
            FarmModel.UpdateHappiness(isMyPlayer, farmType, amount);
        }

        public static int GetExpansionGroupdId(bool isMyPlayer, FarmsType farmType)
        {
            return FarmModel.GetExpansionGroupId(isMyPlayer, farmType);
        }

        /// <summary>
        /// Calculates the factor change based on current happiness in %
        /// </summary>
        /// <returns>happiness factor (rounded) in %</returns>
        public static double GetHappinessFactorAddition(int happiness)
        {
            // Positive happiness uses 1 / (0.017h + 1), and zero or less uses 6 + 10.5 / (0.014h -
            // 2.1). Both give 1 at h = 0, and the second denominator is never above -2.1. For h =
            // 100 the factor is 1 / 2.7 = 0.370 and the method returns -0.630. For h = -50 it is 6
            // + 10.5 / -2.8 = 2.25 and returns 1.25. Results stay between -1 for very high and 5
            // for very low happiness.
            double rawFactor = happiness > 0
                ? 1 / (happiness * 0.017 + 1)
                : 6 + 10.5 / (happiness * 0.014 - 2.1);

            // limit to 3 digit rounding because e.g. 0.2799999999999998 would throw at the first crossing unit
            double rounded = System.Math.Round(rawFactor, 3);
            // Subtracting 1 turns the factor into an addition, so neutral happiness returns 0.
            return rounded - 1;
        }
        
        /// <summary>
        /// Clears all farm data, on logout / vito crash
        /// </summary>
        public static void ClearAllFarmData()
        {
            // Own player first (true), then the visited player (false), for each of the three
            // models.
            OutskirtsModel.RemovePlayerOutskirtData(true);
            ProductionModel.RemovePlayerProductionData(true);
            BuildingGroundModel.RemovePlayerConstructionData(true);

            OutskirtsModel.RemovePlayerOutskirtData(false);
            ProductionModel.RemovePlayerProductionData(false);
            BuildingGroundModel.RemovePlayerConstructionData(false);

            PlayerInventoryModel.SetGlobalStorageCapacityFromOutskirts(0L);
            BuffModel.Clear();

            // Resets the applied discount event id, since BuffModel.Clear above dropped its buffs;
            // the event can then be applied again.
            ExpansionService.ClearCachedData();
            
            // clear event action
            ClearAllData.Dispatch();
        }
    }

    /// <summary>
    /// Requests a single farm of a given player through Send. The response rebuilds that farm's
    /// data, grid, expansions and buildings.
    /// </summary>
    public class FarmInfoServerAction : AServerAction<FarmInfoRequest, FarmInfoResponse>
    {
        private readonly long playerId;
        private readonly FarmsType farmType;

        public FarmInfoServerAction()
        {
        }

        private FarmInfoServerAction(long playerId, FarmsType farmType, Action successCallacb,
            Action<StatusCode> failureCallback) : base(successCallacb, failureCallback)
        {
            this.playerId = playerId;
            this.farmType = farmType;

            RetryOnReconnect = true;
        }

        public override int CommandId => 51;

        public override Google.Protobuf.IMessage CreateRequestMessage()
        {
            return new FarmInfoRequest
            {
                FarmId = (int) farmType,
                PlayerId = playerId
            };
        }

        /// <summary>
        /// Nothing is predicted on the client, so there is also nothing to roll back.
        /// </summary>
        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }


        /// <summary>
        /// Both callbacks are optional and are passed to the base class.
        /// </summary>
        public static void Send(long playerId, FarmsType farmType, Action successCallacb = null,
            Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new FarmInfoServerAction(playerId, farmType, successCallacb, failureCallback));
        }

        protected override void HandleError(FarmInfoResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// Order matters. For the own player, SetFarmData stores the farm before
        /// ClearBuildingGround reads that entry for the grid size, and the grid must exist before
        /// expansions and buildings are written onto it. Ownership is decided by comparing the
        /// response's player id with the local player's.
        /// </summary>
        protected override void HandleResponse(FarmInfoResponse message)
        {
            FarmData serverFarmData = FarmBuilder.Build(
                      (FarmsType) message.FarmId,
                      message.PlayerId == PlayerService.MyPlayerId,
                      message.Happiness,
                      message.MaxWorkers,
                      message.UsedWorkers
            );

            // set data
            FarmService.SetFarmData(serverFarmData);
            // re-initialize ground building
            FarmService.ClearBuildingGround(playerId == PlayerService.MyPlayerId, serverFarmData.FarmType);

            // update expansions
            ExpansionService.SetNewUnlockedExpansions(message.PlayerId == PlayerService.MyPlayerId, (FarmsType) message.FarmId,
                message.ExpansionIds);

            // update buildings
            BuildingData[] buildings = new BuildingData[message.Buildings.Count];
            for (int i = 0; i < buildings.Length; i++)
            {
                buildings[i] = BuildingBuilder.Build(message.PlayerId == PlayerService.MyPlayerId,
                    serverFarmData.FarmType, message.Buildings[i]);

                // Buildings still constructing or upgrading also get construction data with the
                // server's remaining time. A remaining time of zero or less, such as 0, marks the
                // state as ran out, so the progress bar shows complete.
                if (buildings[i].BuildingState == BuildingState.Constructing ||
                    buildings[i].BuildingState == BuildingState.Upgrading)
                {
                    BuildingService.AddConstructionData(buildings[i], message.Buildings[i].RemainingTime);
                    // Check if progress bar should be displayed fully completed
                    buildings[i].StateRanOut = message.Buildings[i].RemainingTime <= 0;
                }
            }

            BuildingService.SetNewBuildings(message.PlayerId == PlayerService.MyPlayerId, serverFarmData.FarmType,
                buildings);
        }

        public override void HandleLostRequest()
        {
        }
    }
}
