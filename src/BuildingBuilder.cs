/*
 * Turns a server BuildingParam into a BuildingData by merging it with the balancing entry for its
 * type. Position, stage, rotation and state come from the param. Size, names, recipes and shop
 * data come from the balancing type and from the stage entry that the param's Stage selects.
 * ParseRecipes turns comma-separated recipe id strings into enum arrays, and ConvertState maps the
 * server state onto the client BuildingState.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class BuildingBuilder
    {
        /// <summary>
        /// Returns null and logs a warning when no balancing entry exists for TypeId.
        /// </summary>
        public static BuildingData Build(bool isMyPlayer, FarmsType farmType, BuildingParam buildingParam)
        {
            buildingType buildingType = BalancingDataService.GetBalancingData<buildingType>(buildingParam.TypeId);
            if (buildingType == null)
            {
                GGLog.LogWarning("BuildingBuilder - No balancing entry found for id: " + buildingParam.TypeId, LogMessageType.Balancing);
                return null;
            }
            stageType stageType = buildingType.GetStageType(buildingParam.Stage);

            // VisualLevel takes the stage's visualLevel when the balancing marks it as specified,
            // and the stage's level otherwise. CanProduce is true exactly when the stage lists any
            // recipe ids.
            var result = new BuildingData(isMyPlayer, farmType)
                         {
                             BuildingId = buildingParam.Id,
                             BuildingState = ConvertState(buildingParam.State),
                             GridPosition = new IntVector2(buildingParam.PosX, buildingParam.PosY),
                             IsRotated = buildingParam.Flipped,
                             Level = buildingParam.Stage,
                             YExtent = (int)buildingType.yExtent,
                             XExtent = (int)buildingType.xExtent,
                             Name = buildingType.name,
                             XmlId = (int)buildingType.id,
                             LocaKey = buildingType.locaKey,
                             VisualLevel = stageType.visualLevelSpecified ? (int)stageType.visualLevel : (int)stageType.level,
                             CanProduce = !string.IsNullOrEmpty(stageType.recipeIDs),
                             AvailableRecipes = ParseRecipes(stageType.recipeIDs),
                             BoostRecipes = ParseRecipes(stageType.boostRecipeIDs),
                             Happiness = (int)stageType.happiness,
                             ShopCategory = buildingType.shopCategory,
                             IsPremium = buildingType.isPremium,
                             IdleIcon = buildingType.idleIcon
                         };
            return result;
        }

        /// <summary>
        /// Null or empty input yields null rather than an empty array. Each comma-separated piece
        /// goes through Convert.ToInt32, so "3,5" gives recipes 3 and 5. Surrounding spaces are
        /// tolerated, but an empty or non-numeric piece, as in "3,,5", throws FormatException.
        /// </summary>
        public static RecipesType[] ParseRecipes(string recipeString)
        {
            if (string.IsNullOrEmpty(recipeString))
            {
                return null;
            }

            string[] recipesAsStrings = recipeString.Split(',');
            if (recipesAsStrings.Length > 0)
            {
                List<RecipesType> recipes = new List<RecipesType>();
                foreach (string recipe in recipesAsStrings)
                {
                    recipes.Add((RecipesType) Convert.ToInt32(recipe));
                }
				return recipes.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Any server state not listed maps to Idle.
        /// </summary>
        private static BuildingState ConvertState(BuildingStateType serverState)
        {
            switch (serverState)
            {
                case BuildingStateType.Idle:
                    return BuildingState.Idle;
                case BuildingStateType.Constructing:
                    return BuildingState.Constructing;
                case BuildingStateType.Upgrading:
                    return BuildingState.Upgrading;
                case BuildingStateType.Demolishing:
                    return BuildingState.Demolishing;
            }
            return BuildingState.Idle;
        }
    }
}
