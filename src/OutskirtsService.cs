/*
 * Service layer over OutskirtsModel: it relays the model's outskirt and chosen-recipe events,
 * persists the chosen recipe for each outskirt type in PlayerPrefs under "ChosenFuels", and
 * answers recipe and level queries against balancing data. The static constructor loads the saved
 * choices before subscribing, and they are saved again when the application quits. Level queries
 * use the player whose farm is currently shown, while GetOutskirtThatProducesRecipe looks only at
 * the own player.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class OutskirtsService
    {
        public static event Action<OutskirtData> OutskirtAdded;
        public static event Action<OutskirtData> OutskirtUpdated;

		static OutskirtsService()
        {
            // Parsing runs before the subscriptions below, so the model events raised while
            // restoring saved choices are not relayed to ChosenRecipeChanged listeners.
            ParseChosenRecipes();

            UnityEventHook.Quitting += OnApplicationQuit;
            OutskirtsModel.ChosenRecipeChanged += OutskirtModelOnChosenRecipeChanged;
            OutskirtsModel.OutskirtAdded += OnOutskirtAdded;
            OutskirtsModel.OutskirtUpdated += OnOutskirtUpdated;
        }

        public static OutskirtsType GetOutskirtThatProducesRecipe(ICollection<int> recipeIds)
        {
            // Types are tried in the order Enum.GetValues returns them and the first match wins. A
            // type with no stored recipe reports 0, so a recipeIds set containing 0 matches the
            // first such type.
            foreach (OutskirtsType outskirtsType in (OutskirtsType[])Enum.GetValues(typeof(OutskirtsType)))
            {
                var recipe = OutskirtsModel.GetOutskirtsProductionRecipe(true, outskirtsType);
                if (recipeIds.Contains(recipe))
                {
                    return outskirtsType;
                }
            }

            return OutskirtsType.None;
        }

        public static void FocusOutskirt(OutskirtsType outskirtsType)
        {
            var outskirts = SceneInfoService.Get<List<OutskirtBuildingController>>();
            // Nothing happens when the scene list is missing or holds no controller of this type.
            if (outskirts != null)
            {
                for (var i = 0; i < outskirts.Count; i++)
                {
                    if (outskirts[i].OutskirtsType == outskirtsType)
                    {
                        CameraService.MainCamera.Focus(outskirts[i].GetFocusPosition());
                        return;
                    }
                }
            }
        }

        public static event Action<OutskirtsType, ResourcesType> ChosenRecipeChanged;

        public static void SetChosenRecipe(OutskirtsType outskirtsType, ResourcesType resource)
        {
            // Choices equal to either enum's default value are ignored, so a zero value is never
            // stored or saved.
            if (outskirtsType != default(OutskirtsType) && resource != default(ResourcesType))
            {
                OutskirtsModel.SetChosenRecipe(outskirtsType, resource);   
            }
        }

        private static void SaveChosenRecipes()
        {
            var saveString = CreateChosenRecipeString();
            // An empty string is not written, so earlier saved choices stay when ChosenRecipes is
            // empty at quit.
            if (saveString != string.Empty)
            {
                PlayerPrefs.SetString("ChosenFuels", saveString);
                PlayerPrefs.Save();
            }
        }

        private static void ParseChosenRecipes()
        {
            string savedString = PlayerPrefs.GetString("ChosenFuels");
            if (savedString != string.Empty)
            {
                // Each entry has the form type+resource; an entry without a plus sign or with
                // non-numeric parts makes this throw.
                string[] chosenRecipes = savedString.Split('#');
                foreach (var chosenRecipe in chosenRecipes)
                {
                    var recipeData = chosenRecipe.Split('+');
                    OutskirtsModel.SetChosenRecipe((OutskirtsType)Convert.ToInt32(recipeData[0]), (ResourcesType)(Convert.ToInt32(recipeData[1])));
                }
            }
        }

        private static string CreateChosenRecipeString()
        {
            string save = string.Empty;

            if (OutskirtsModel.ChosenRecipes.Count > 0)
            {
                foreach (var recipe in OutskirtsModel.ChosenRecipes)
                {
                    // Builds entries as type+resource joined by #: choices 3 to 7 and 5 to 9 give
                    // "3+7#5+9#", then "3+7#5+9" after trimming; order follows dictionary
                    // enumeration.
                    save += (int)recipe.Key + "+" + (int)recipe.Value + "#";
                }
                save = save.TrimEnd('#');
            }

            return save;
        }

        public static bool TryGetChosenChosenRecipe(OutskirtsType outskirtsType, out ResourcesType resourcesType)
        {
            return OutskirtsModel.TryGetChosenRecipe(outskirtsType, out resourcesType);
        }

        public static IList<ResourcesType> GetOutskirtsRecipes(OutskirtsType type)
        {
            var isMyPlayer = FarmModel.CurrentFarmData.IsMyPlayer;
            var level = OutskirtsModel.GetLevel(isMyPlayer, type);

            var balancingData = BalancingDataService.GetBalancingData<outsideBuildingType>((int)type);
            var stageData = balancingData.outsideBuildingStage;
            for (int i = 0; i < stageData.Length; i++)
            {
                // Returns the allowed inputs of the stage whose level matches the current level;
                // with no matching stage an error is logged and null is returned.
                if (level == stageData[i].level)
                {
                    return ParseAllowedRecipes(stageData[i].allowedInput);
                }
            }

            GGLog.LogError("The farm machine " + type + " with the level " + level + " can not found in the balancing data", LogMessageType.FarmMachines);
            return null;
        }

        private static IList<ResourcesType> ParseAllowedRecipes(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                return null;
            }

            // A comma-separated list of numeric resource ids such as "1,4,9" becomes the resource
            // types 1, 4 and 9; a non-numeric id makes Convert.ToInt32 throw.
            string[] recipeIds = inputString.Split(',');
            if (recipeIds.Length > 0)
            {
                List<ResourcesType> allowedRecipes = new List<ResourcesType>();
                for (int i = 0; i < recipeIds.Length; i++)
                {
                    string id = recipeIds[i];
                    allowedRecipes.Add((ResourcesType)(Convert.ToInt32(id)));
                }
                return allowedRecipes;
            }

            return null;
        }

        private static void OutskirtModelOnChosenRecipeChanged(OutskirtsType outskirtsType, ResourcesType resourcesType)
        {
            ChosenRecipeChanged.Dispatch(outskirtsType, resourcesType);
        }

        private static void OnApplicationQuit()
        {
            SaveChosenRecipes();
        }

        public static int GetOutskirtLevel(OutskirtsType outskirtsType)
        {
            return OutskirtsModel.GetLevel(FarmModel.CurrentFarmData.IsMyPlayer, outskirtsType);
        }

        public static bool HasMaxLevelReached(OutskirtsType type)
        {
            int level = OutskirtsModel.GetLevel(FarmService.CurrentFarm.IsMyPlayer, type);
            var balancingData = BalancingDataService.GetBalancingData<outsideBuildingType>((int)type);
            // Treats the level of the last stage in the balancing array as the maximum, so the
            // stages must be listed in ascending level order.
            return level == balancingData.outsideBuildingStage[balancingData.outsideBuildingStage.Length - 1].level;
        }
        
        private static void OnOutskirtAdded(OutskirtData outskirtData)
        {
            OutskirtAdded.Dispatch(outskirtData);
        }
        
        private static void OnOutskirtUpdated(OutskirtData outskirtData)
        {
            OutskirtUpdated.Dispatch(outskirtData);
        }
        
        public static void ApplyNurseryUpgradePatch()
        {
            var manaWellLevel = GetOutskirtLevel(OutskirtsType.ManaWell);
            var nurseryLevel = GetOutskirtLevel(OutskirtsType.Nursery);

            // Sends one Nursery upgrade request per call when ManaWell is ahead; with ManaWell 4
            // and Nursery 2 a single request is sent, not two. Both levels come from the farm
            // currently shown.
            if (manaWellLevel > nurseryLevel)
            {
                UpgradeOutskirtServerAction.Send(OutskirtsType.Nursery);
            }
        }
    }
}
