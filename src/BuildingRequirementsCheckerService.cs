/*
 * Decides whether the local player may build, upgrade or demolish a building, or act on one. It
 * does this by checking balancing data, farm state and player level. Each check returns a
 * BuildingCheckerResult with localized help text when it fails and null when it passes. The
 * composite methods run their checks in a fixed order and return the first failure. Building
 * counts, free workers and construction state are read for the own player's current farm.
 * IsNextLevelAvailable compares a level with the number of balancing stages instead of producing a
 * message.
 */
using System.Collections;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    using Core.Localization;

    public static class BuildingRequirementsCheckerService {
        #region CheckWithoutPlayerData
        /// <summary>
        /// Checks run in this order: maximum instance count, per-instance player level, workers for
        /// the stage at buildingLevel, then that stage's standard or premium level. Null means
        /// every check passed.
        /// </summary>
        public static BuildingCheckerResult CheckBuildingRequirements(buildingType buildingType, int buildingLevel, bool checkPremium = false) {
            BuildingCheckerResult result = CheckMaximumAmount(buildingType);
            if (result != null) {
                return result;
            }

            result = CheckPlayerAndAdventureLevel(buildingType);
            if (result != null) {
                return result;
            }

            stageType stage = buildingType.GetStageType(buildingLevel);
            result = CheckForWorkers(stage.workers);
            if (result != null) {
                return result;
            }

            result = CheckPlayerAndAdventureLevel(stage, checkPremium);
            return result;
        }
        #endregion

        #region CheckWithSpecificPlayerData
        /// <summary>
        /// The next stage's level requirement is checked before workers, so a player short on both
        /// sees only the level message.
        /// </summary>
        public static BuildingCheckerResult CheckUpgradeRequirements(BuildingData building, int nextLevel, bool checkPremium = false) {
            buildingType playerBuildingType = BalancingDataModel.GetBalancingData<buildingType>(building.XmlId);

            stageType currentStage = playerBuildingType.GetStageType(building.Level);
            stageType nextStage = playerBuildingType.GetStageType(nextLevel);

            BuildingCheckerResult result = CheckPlayerAndAdventureLevel(nextStage, checkPremium);
            if (result != null) {
                return result;
            }

            // Only the change in workers between the two stages is checked. Example: current stage
            // -2 and next stage -5 give -3; with 1 free worker, 1 + (-3) = -2, which fails.
            int workerDifference = nextStage.workers - currentStage.workers;
            result = CheckForWorkers(workerDifference);
            return result;
        }

        /// <summary>
        /// Uses the reverse worker check with the current stage's workers, so it fails when a
        /// positive value exceeds the free workers, for example 4 against 2 free.
        /// </summary>
        public static BuildingCheckerResult CheckDemolishRequirements(buildingType buildingType, BuildingData building) {
            stageType currentStage = buildingType.GetStageType(building.Level);

            BuildingCheckerResult result = CheckForWorkers(currentStage.workers, true);
            return result;
        }
        #endregion

        /// <summary>
        /// Counts the next level, plus one more when a construction record exists for this
        /// building. Example: with 5 stages, level 3 plus a construction gives 5, so true; level 4
        /// plus a construction gives 6, so false.
        /// </summary>
        public static bool IsNextLevelAvailable(BuildingData data) {
            buildingType playerBuildingType = BalancingDataService.GetBalancingData<buildingType>(data.XmlId); ;
            int buildingLevelInclConstruction = data.Level + 1;
            ConstructionData constructionData = BuildingGroundModel.GetConstructionData(data.IsMyPlayer,data.FarmType,data.BuildingId);
            if(constructionData != null) {
                buildingLevelInclConstruction = buildingLevelInclConstruction + 1;
            }
            return playerBuildingType.stage.Length >= buildingLevelInclConstruction;
        }

        /// <summary>
        /// Null outskirt data counts as unavailable. Otherwise the stage count must reach
        /// OutskirtsLevel + 1: with 4 stages, level 3 gives true and level 4 gives false.
        /// </summary>
        public static bool IsNextLevelAvailable(OutskirtData outskirtData) {
            if (outskirtData == null) {
                return false;
            }
            outsideBuildingType playerOutsideBuildingType = BalancingDataService.GetBalancingData<outsideBuildingType>((int)outskirtData.OutskirtsType);
            return playerOutsideBuildingType.outsideBuildingStage.Length >= outskirtData.OutskirtsLevel + 1;
        }

        #region CheckMethods
        /// <summary>
        /// Applies only when maxAmountSpecified is set. It counts the own player's buildings of
        /// this id on the current farm and fails once the count reaches maxAmount, using the same
        /// text as title and body.
        /// </summary>
        static BuildingCheckerResult CheckMaximumAmount(buildingType buildingType) {
            if (buildingType.maxAmountSpecified && BuildingGroundModel.GetBuildingAmount(true, FarmModel.CurrentFarmData.FarmType, buildingType.id) >= buildingType.maxAmount) {
                return new BuildingCheckerResult(Localize.Text("maxLimitReached"), Localize.Text("maxLimitReached"));
            }
            return null;
        }

        /// <summary>
        /// A building that is not Idle, or that has production data, counts as busy; both cases
        /// produce the same production dialog text.
        /// </summary>
        public static BuildingCheckerResult CheckIfBuildingIsBusy(BuildingData actualBuilding) {
            if (actualBuilding.BuildingState != BuildingState.Idle) {
                return new BuildingCheckerResult(Localize.Text("quickSkipDialog_prod_title"), Localize.Text("quickSkipDialog_prod_desc1"));
            }
            ProductionData productionData = ProductionModel.GetProductionData(true, actualBuilding.FarmType, actualBuilding.BuildingId);
            if (productionData != null) {
                return new BuildingCheckerResult(Localize.Text("quickSkipDialog_prod_title"), Localize.Text("quickSkipDialog_prod_desc1"));
            }
            return null;
        }

        public static BuildingCheckerResult CheckForOtherConstructions() {
            if (BuildingGroundModel.IsConstructionRunning(true, FarmService.CurrentFarmType)) {
                return new BuildingCheckerResult(Localize.Text("quickSkipDialog_constr_title"), Localize.Text("quickSkipDialog_constr_desc1"));
            }
            return null;
        }

        /// <summary>
        /// checkPremium picks the premium or the standard requirement block of the stage, and a
        /// requirement counts only when its Specified flag is set. {amount} receives the missing
        /// levels: required 12 at level 9 gives 3.
        /// </summary>
        static BuildingCheckerResult CheckPlayerAndAdventureLevel(stageType stage, bool checkPremium) {
            if (checkPremium) {
                if (stage.premium.requPlayerLevelSpecified && stage.premium.requPlayerLevel > PlayerModel.MyPlayer.Level) {
                    Hashtable adventureLevel = new Hashtable() { { "{amount}", stage.premium.requPlayerLevel - PlayerModel.MyPlayer.Level } };
                    return new BuildingCheckerResult(Localize.Text("help_missingPlayerlevel_title"), Localize.Text("help_missingPlayerlevel_desc", adventureLevel), AdvisorShowMeType.Level);
                }
            }else {
                if (stage.standard.requPlayerLevelSpecified && stage.standard.requPlayerLevel > PlayerModel.MyPlayer.Level) {
                    Hashtable adventureLevel = new Hashtable() { { "{amount}", stage.standard.requPlayerLevel - PlayerModel.MyPlayer.Level } };
                    return new BuildingCheckerResult(Localize.Text("help_missingPlayerlevel_title"), Localize.Text("help_missingPlayerlevel_desc", adventureLevel), AdvisorShowMeType.Level);
                }
            }
            return null;
        }

        static BuildingCheckerResult CheckPlayerAndAdventureLevel(buildingType buildingType) {
            // A null or empty per-instance list means this step has no level gate.
            if (buildingType.reqLevelPerInstance != null && buildingType.reqLevelPerInstance.Length > 0) {
                int currentBuildingAmount = BuildingGroundModel.GetBuildingAmount(true, FarmModel.CurrentFarmData.FarmType, buildingType.id);
                // At or above the limit (maxAmount, or the entry count when no maximum is set) the
                // entry at limit - 1 is used, so the index stays in range. Below it, the entry at
                // the current count is used.
                int instanceLimit = buildingType.maxAmountSpecified ? buildingType.maxAmount : buildingType.reqLevelPerInstance.Length;
                // Example: three entries and no maximum, with one building built, use entry 1;
                // with three or more built, entry 2. With maxAmount 2 and two built, entry 1 is
                // used.
                int requiredLevel = currentBuildingAmount >= instanceLimit ?  buildingType.reqLevelPerInstance[instanceLimit - 1].requiredPlayerLevel  : buildingType.reqLevelPerInstance[currentBuildingAmount].requiredPlayerLevel;
                if (requiredLevel > PlayerModel.MyPlayer.Level) {
                    Hashtable adventureLevel = new Hashtable() { { "{amount}", requiredLevel - PlayerModel.MyPlayer.Level } };
                    return new BuildingCheckerResult(Localize.Text("help_missingPlayerlevel_title"), Localize.Text("help_missingPlayerlevel_desc", adventureLevel), AdvisorShowMeType.Level);
                }
            }
            return null;
        }

        /// <summary>
        /// In checkReverse mode, a positive amount larger than the free workers fails. In default
        /// mode, a negative amount whose size exceeds the free workers fails. Zero never fails.
        /// Example: 3 free and -5 gives 3 + (-5) = -2, which fails.
        /// </summary>
        static BuildingCheckerResult CheckForWorkers(int workersAmount, bool checkReverse = false) {
            if (checkReverse) {
                if (workersAmount > 0 && FarmModel.CurrentFarmData.FreeWorkers - workersAmount < 0) {
                    return new BuildingCheckerResult(Localize.Text("help_missingWorkers_title"), Localize.Text("help_missingWorkers_desc"), AdvisorShowMeType.Workers);
                }
            }
            else {
                if (workersAmount < 0 && FarmModel.CurrentFarmData.FreeWorkers + workersAmount < 0) {
                    return new BuildingCheckerResult(Localize.Text("help_missingWorkers_title"), Localize.Text("help_missingWorkers_desc"), AdvisorShowMeType.Workers);
                }
            }
            return null;
        }

        #endregion
    }
}
