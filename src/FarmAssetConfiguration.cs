/*
 * A Unity ScriptableObject asset that holds editor-set colors, materials, indicator sprites and
 * name bases for farm visuals, and builds asset-name strings from them. Static helpers format
 * names from their arguments alone. Instance helpers combine arguments with serialized fields: the
 * fence name and its replacement, the scaffolding bases, the basement format string and minimum
 * size, and the background sprite format. A few helpers read balancing records through
 * BalancingDataService to choose a stage or resource. TryGetSceneConfiguration looks up the
 * per-scene loading settings by scene type.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	[Serializable]
	[CreateAssetMenu(fileName = "FarmAssetConfiguration", menuName = "Configurations/FarmAssetConfiguration")]
	public class FarmAssetConfiguration : ScriptableObject
	{
		public const string HudCheckmarkIndicatorAssetName = "QuestFinishIcn";
		public const string HudExclemationmarkIndicatorAssetName = "QuestUpdateIcn";

		[SerializeField]
		private Color buttonGreyOutColor;
		[SerializeField]
		private Color expansionGreyOutColor;
		[SerializeField]
		private Material greyScaleMaterial;
		[SerializeField]
		private Color positiveColor;
		[SerializeField]
		private Color negativeColor;
		[SerializeField]
		private Color defaultTextColor;
		[SerializeField]
		private Material positiveArialMaterial;
		[SerializeField]
		private Material negativeArialMaterial;
		[SerializeField]
		private Material defaultTextArialMaterial;
		[SerializeField]
		private Material xpOutlinedTextArialMaterial;
		[SerializeField]
		private Material deactivatedButtonTextMaterial;
		[SerializeField]
		private Material positiveButtonTextMaterial;
		[SerializeField]
		private string improvementPelletIconName;
		/// <summary>
		/// Used as a string.Format pattern whose {0} receives a color name, or
		/// backgroundSpriteDefaultReplacement when the color name is null or empty.
		/// </summary>
		[SerializeField]
		private string backgroundSpriteName;
		[SerializeField]
		private string backgroundSpriteDefaultReplacement;
		/// <summary>
		/// string.Format pattern for basement platform prefabs, filled with {0} as the x extent and
		/// {1} as the y extent.
		/// </summary>
		[SerializeField]
		private string basementAssetFormatString;
		/// <summary>
		/// A footprint gets no platform only when both extents are below this size. With a minimum
		/// of (3,3), a 2x5 building still gets a basement, but a 2x2 building does not.
		/// </summary>
		[SerializeField]
		private Vector2Int basementMinimumSize;
		[SerializeField]
		private string scaffoldingCelebrationImageBase = "ScaffoldingCelebration";
		[SerializeField]
		private string scaffoldingImageBase = "Scaffolding";
		[SerializeField]
		private Vector3 isoBuildingIndicatorOffeset;
		[SerializeField]
		private int defaultAdvisorCharacterId;
		[SerializeField]
		private Sprite checkmarkIndicator;
		[SerializeField]
		private Sprite eventIndicator;
		[SerializeField]
		private Sprite saleIndicatorAsset;
		/// <summary>
		/// A building whose name equals this value takes its preview sprite from
		/// mainFarmFenceNameReplacement plus the level, for example "wall_gate_2".
		/// </summary>
		[SerializeField]
		private string mainFarmFenceName = "wall";
		[SerializeField]
		private string mainFarmFenceNameReplacement = "wall_gate";
		[SerializeField]
		private BuildingAnimationConfiguration buildingSelectionConfiguration;
		[SerializeField]
		private BuildingAnimationConfiguration buildingProductionCollectAnimationConfiguration;

		[SerializeField]
		private FarmLoadingConfiguration[] loadingConfiguration;

		public Color ExpansionGreyOutColor => expansionGreyOutColor;

		public Color ButtonGreyOutColor => buttonGreyOutColor;

		public Material GreyScaleMaterial => greyScaleMaterial;

		public Color PositiveColor => positiveColor;

		public Color NegativeColor => negativeColor;

		public Color DefaultTextColor => defaultTextColor;

		public string ImprovementPelletIconName => improvementPelletIconName;

		public Material PositiveArialMaterial => positiveArialMaterial;

		public Material NegativeArialMaterial => negativeArialMaterial;

		public Material DefaultTextArialMaterial => defaultTextArialMaterial;

		public Material DeactivatedButtonTextMaterial => deactivatedButtonTextMaterial;

		public Material PositiveButtonTextMaterial => positiveButtonTextMaterial;

		public Material XpOutlinedTextArialMaterial => xpOutlinedTextArialMaterial;

		public Vector3 IsoBuildingIndicatorOffeset => isoBuildingIndicatorOffeset;

		public int DefaultAdvisorCharacterId => defaultAdvisorCharacterId;

		/// <summary>
		/// Reads the name from the assigned sprite, so the sprite must be set in the asset. The
		/// same holds for the sale and checkmark indicators below.
		/// </summary>
		public string EventIndicatorAssetName => eventIndicator.name;

		public string SaleIndicatorAssetName => saleIndicatorAsset.name;

		public string CheckmarkIndicatorAssetName => checkmarkIndicator.name;

		public BuildingAnimationConfiguration BuildingSelectionConfiguration => buildingSelectionConfiguration;

		public BuildingAnimationConfiguration BuildingProductionCollectAnimationConfiguration => buildingProductionCollectAnimationConfiguration;

		/// <summary>
		/// Whole-number floats print without decimals, so ("dirt", 2f, 3f) gives "dirt_2x3".
		/// Fractional sizes print in the current culture's number format.
		/// </summary>
		public static string GetDirtGroundSpriteName(string asset, float sizeX, float sizeY)
		{
			return $"{asset}_{sizeX}x{sizeY}";
		}

		/// <summary>
		/// The version goes between the asset and the size: ("blocker", 4, 4, 2) gives
		/// "blocker_2_4x4".
		/// </summary>
		public static string GetExpansionBlocker(string asset, float sizeX, float sizeY, int version)
		{
			return $"{asset}_{version}_{sizeX}x{sizeY}";
		}

		public static string GetGridSpriteName(float sizeX, float sizeY)
		{
			return $"grid_{sizeX}x{sizeY}";
		}

		/// <summary>
		/// Casts the id to ResourcesType and appends "Icn". An id with no matching enum member
		/// prints as its number.
		/// </summary>
		public static string GetResourceNameFromId(int resourceId)
		{
			return $"{(ResourcesType)resourceId}Icn";
		}

		/// <summary>
		/// Chooses the resource to show for a recipe. Buildings listed in the first category of UI
		/// element balancing entry 3 show the recipe's first cost resource. Other buildings show
		/// the first product, or the first cost when the recipe has no products. The result is None
		/// when that cost list is empty.
		/// </summary>
		public static ResourcesType GetShownResourceFromRecipeId(int buildingId, int recipeId)
		{
			ResourcesType shownResource;
			bool isAfkBuilding = false;

			uiElementType uiElement = BalancingDataService.GetBalancingData<uiElementType>(3);
			recipeType recipe = BalancingDataService.GetBalancingData<recipeType>(recipeId);

			// Assumes the UI element record has at least one category.
			categoryType cat1 = uiElement.category[0];

			foreach (buildingItemType buildingItem in cat1.buildingItem)
			{
				if (buildingItem.buildingId == buildingId)
				{
					isAfkBuilding = true;
					break;
				}
			}

			// Example: a listed building with cost [5, 9] shows resource 5. An unlisted building
			// with product [12] shows 12. An unlisted building with no products and cost [7] shows
			// 7.
			if (isAfkBuilding || recipe.product.Length == 0)
			{
				if (recipe.cost.Length > 0)
				{
					shownResource = (ResourcesType)recipe.cost[0].resourceId;
				}
				else
				{
					return ResourcesType.None;
				}
			}
			else
			{
				shownResource = (ResourcesType)recipe.product[0].resourceId;
			}

			return shownResource;
		}

		/// <summary>
		/// The fence case uses the requested level directly. Other buildings use the stage's
		/// visualLevel when it is specified, else the stage's own level. When GetStageType finds no
		/// stage, the requested level is used.
		/// </summary>
		public string GetBuildingPreviewSprite(buildingType building, int level = 1)
		{
			if (building.name == mainFarmFenceName)
			{
				return $"{mainFarmFenceNameReplacement}_{level}";
			}
			stageType stageType = building.GetStageType(level);
			return stageType != null ? GetBuildingPreviewSprite(building.name, stageType.visualLevelSpecified ? stageType.visualLevel : stageType.level) : GetBuildingPreviewSprite(building.name, level);
		}

		/// <summary>
		/// Builds "building_&lt;name&gt;_&lt;level&gt;", so ("barn", 2) gives "building_barn_2",
		/// unless the name is the main farm fence.
		/// </summary>
		private string GetBuildingPreviewSprite(string buildingName, int level)
		{
			if (buildingName == mainFarmFenceName)
			{
				return $"{mainFarmFenceNameReplacement}_{level}";
			}
			
			return $"building_{buildingName}_{level}";
		}

		/// <summary>
		/// The level is 1-based and indexes the stage array, so it must be at least 1. Levels above
		/// the stage count fall back to the last stage and log a warning. Example: with 3 stages,
		/// level 5 becomes 3 and reads stage[2].
		/// </summary>
		public string GetBuildingPreviewSprite(int buildingId, int level)
		{
			buildingType buildingType = BalancingDataService.GetBalancingData<buildingType>(buildingId);
			int maxLevel = buildingType.stage.Length;

			if (level > maxLevel)
			{
				GGLog.LogWarning("Tried getting a preview for a level that is not defined in balancing. BuildingId: " + buildingType.id + ", Level: " + level, LogMessageType.Assets);
				level = maxLevel;
			}

			stageType stage = buildingType.stage[level - 1];
			int visualLevel = stage.visualLevelSpecified ? stage.visualLevel : level;
			return GetBuildingPreviewSprite(buildingType.name, visualLevel);
		}

		/// <summary>
		/// Concatenates with no separator: ("barn", 2) gives "barn2".
		/// </summary>
		public static string GetBuildingPrefabName(string name, int level)
		{
			return name + level;
		}

		/// <summary>
		/// Both bases are followed by width x height, so (3, 3, false) with the default base gives
		/// "Scaffolding3x3".
		/// </summary>
		public string GetScaffolding(int width, int height, bool isCelebrateEdition)
		{
			return isCelebrateEdition ? $"{scaffoldingCelebrationImageBase}{width}x{height}" : $"{scaffoldingImageBase}{width}x{height}";
		}

		public static string GetRecipeOverlayName(recipeType recipe)
		{
			return GetRecipeOverlayName(recipe.visualName);
		}

		/// <summary>
		/// Drops the second underscore-separated segment. "bread_oven_wheat_big" becomes
		/// "bread_wheat_big". Names with two or fewer segments, such as "bread_oven", come back
		/// unchanged.
		/// </summary>
		private static string GetRecipeOverlayName(string recipeName)
		{
			string[] split = recipeName.Split('_');
			if (split.Length > 2)
			{
				return $"{split[0]}_{string.Join("_", split, 2, split.Length - 2)}";
			}

			return recipeName;
		}

		/// <summary>
		/// Returns null to mean that this footprint gets no basement. Example: with a minimum of
		/// (3,3), (2,2) gives null but (2,4) gives a formatted name.
		/// </summary>
		public string GetPlatformPrefabName(int xExtend, int yExtend)
		{
			if ((xExtend < basementMinimumSize.x) && (yExtend < basementMinimumSize.y))
			{
				return null;
			}

			return string.Format(basementAssetFormatString, xExtend, yExtend);
		}

		public string GetResourceBackgroundSprite(string colorName)
		{
			return string.Format(backgroundSpriteName, string.IsNullOrEmpty(colorName) ? backgroundSpriteDefaultReplacement : colorName);
		}

		public static string GetResourceInnerContainerSprite(string colorName)
		{
			return "DialogInnerContainerGfx" + colorName;
		}

		/// <summary>
		/// Linear scan in which the first entry with a matching SceneType wins. When there is no
		/// match, the out value is null and the method returns false.
		/// </summary>
		public bool TryGetSceneConfiguration(SceneType sceneType, out FarmLoadingConfiguration farmLoadingConfiguration)
		{
			for (int i = 0; i < loadingConfiguration.Length; i++)
			{
				FarmLoadingConfiguration loadingConfig = loadingConfiguration[i];
				if (loadingConfig.SceneType == sceneType)
				{
					farmLoadingConfiguration = loadingConfig;
					return true;
				}
			}

			farmLoadingConfiguration = null;
			return false;
		}
	}
}
