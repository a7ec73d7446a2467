/*
 * Static front for the context menu state held in ContextMenuModel: opening and closing the menu,
 * the clicked object, chosen recipes per mapping id, the chosen boost and the choose-recipe flag.
 * Setters write the model and then raise events, which the component proxies subscribe to. The
 * static constructor loads chosen recipes from PlayerPrefs and relays model events. Chosen recipes
 * are written back whenever a production is added and when the application quits.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
  public static class ContextMenuService
  {
    const string SpecialBuildingRecipeNamePart = "royal_";

    /// <summary>
    /// When false, CloseContextMenu returns at once: there is no state change and no
    /// ContextMenuClosed event.
    /// </summary>
    public static bool IsContextMenuClosable;

    static ContextMenuService()
    {
      IsContextMenuClosable = true;
      ParseChosenRecipes();
      ContextMenuModel.ChosenRecipeChanged += OnChosenRecipeChanged;
      ContextMenuModel.ChosenBoostChanged += OnChosenBoostChanged;
      UnityEventHook.Quitting += OnApplicationQuit;
      ProductionModel.ProductionAdded += OnProductionAdded;
    }

    public static event Action<ChosenRecipeChangedVO> ChosenRecipeChanged;
    public static event Action<RecipesType> ChosenBoostChanged;
    public static event Action<bool> ChooseRecipeFlagChanged;
    public static event Action ContextMenuClosed;
    public static event Action<IContextMenuObject> ClickedBuildingChanged;

    public static void OpenContextMenu(IContextMenuObject contextMenuObject)
    {
      if (contextMenuObject == null)
      {
        return;
      }
      SetClickedBuilding(contextMenuObject);
      FarmStateService.GoToContextMenuState();
    }

    public static void OpenContextMenu(IContextMenuRecipeObject contextMenuObject, RecipesType recipe)
    {
      // The recipe is stored before the object is clicked, so listeners of ClickedBuildingChanged
      // already see it; None or a locked recipe is not stored.
      SetChosenRecipe(contextMenuObject.RecipeMappingId, recipe);
      OpenContextMenu(contextMenuObject);
    }

    public static void CloseContextMenu()
    {
      if (!IsContextMenuClosable)
      {
        return;
      }
      FarmStateService.GoToDefaultState();
      ContextMenuClosed.Dispatch();
    }

    public static void RefreshContextMenu()
    {
      // Re-sends the unchanged clicked object so every subscriber re-evaluates, e.g. each proxy
      // runs CheckDisplay again.
      ClickedBuildingChanged.Dispatch(ContextMenuModel.ClickedBuilding);
    }

    static void SetClickedBuilding(IContextMenuObject building)
    {
      ContextMenuModel.ClickedBuilding = building;
      ClickedBuildingChanged.Dispatch(building);
    }

    public static IContextMenuObject GetClickedBuilding()
    {
      return ContextMenuModel.ClickedBuilding;
    }

    public static RecipesType GetChosenRecipe(int recipeMappingId)
    {
      RecipesType chosenRecipe = ContextMenuModel.GetChosenRecipe(recipeMappingId);
      // A stored recipe missing from the clicked object's AvailableRecipes is swapped for a
      // similar one, or None if nothing matches.
      if (chosenRecipe == RecipesType.None || CheckRecipeAvailability(chosenRecipe))
      {
        return chosenRecipe;
      }
      return GetSimilarRecipe(chosenRecipe);
    }

    static RecipesType GetSimilarRecipe(RecipesType recipe)
    {
      var building = GetClickedBuilding() as IContextMenuRecipeObject;
      if (building == null)
      {
        return RecipesType.None;
      }
      var availableRecipes = building.AvailableRecipes;
      var chosenRecipeData = BalancingDataModel.GetBalancingData<recipeType>((int)recipe);
      if (chosenRecipeData != null)
      {
        // E.g. royal_flour_xy loses its last three characters to become royal_flour, then loses
        // the prefix to become flour; the first available recipe whose prefix-free name starts
        // with flour is returned.
        var chosenRecipeName = chosenRecipeData.name.Substring(0, chosenRecipeData.name.Length - 3).Replace(SpecialBuildingRecipeNamePart, string.Empty); //recipe name without farms identifier e.g. _ci
        for (int i = 0; i < availableRecipes.Length; i++)
        {
          var recipeTypeData = BalancingDataModel.GetBalancingData<recipeType>((int)availableRecipes[i]);
          var recipeTypeName = recipeTypeData.name.Replace(SpecialBuildingRecipeNamePart, string.Empty);
          if (recipeTypeName.StartsWith(chosenRecipeName))
          {
            return (RecipesType)recipeTypeData.Id;
          }
        }
      }
      return RecipesType.None;
    }

    static bool CheckRecipeAvailability(RecipesType recipe)
    {
      // False when the clicked object offers no recipes.
      var building = GetClickedBuilding() as IContextMenuRecipeObject;
      if (building != null)
      {
        var availableRecipes = building.AvailableRecipes;
        for (int i = 0; i < availableRecipes.Length; i++)
        {
          if (availableRecipes[i] == recipe)
          {
            return true;
          }
        }
      }
      return false;
    }

    public static RecipesType ChosenBoost
    {
      get
      {
        return ContextMenuModel.ChosenBoost;
      }
      set
      {
        ContextMenuModel.ChosenBoost = value;
      }
    }

    public static void SetChosenRecipe(int recipeMappingId, RecipesType recipe)
    {
      if (recipe != RecipesType.None && !RecipeCheckerService.IsLocked(BalancingDataModel.GetBalancingData<recipeType>((int)recipe)))
      {
        ContextMenuModel.SetChosenRecipe(recipeMappingId, recipe);
      }
    }

    static void OnChosenBoostChanged(RecipesType recipesType)
    {
      ChosenBoostChanged.Dispatch(recipesType);
    }

    static void OnChosenRecipeChanged(ChosenRecipeChangedVO eventVO)
    {
      ChosenRecipeChanged.Dispatch(eventVO);
    }

    static void OnProductionAdded(ProductionData production)
    {
      SaveChosenRecipes();
    }

    static void OnApplicationQuit()
    {
      SaveChosenRecipes();
    }

    static void SaveChosenRecipes()
    {
      string recipesString = CreateChosenRecipeString();
      // With no chosen recipes the string is empty and nothing is written, so the stored value
      // stays as it was.
      if (recipesString != string.Empty)
      {
        PlayerPrefs.SetString("ChosenRecipes", recipesString);
        PlayerPrefs.Save();
      }
    }

    static void ParseChosenRecipes()
    {
      string savedRecipes = PlayerPrefs.GetString("ChosenRecipes");

      if (savedRecipes != string.Empty)
      {
        // The format is mappingId+recipe pairs joined by #, e.g. 3+12#5+7 for mapping 3 to recipe
        // 12 and mapping 5 to recipe 7.
        var splittedSavedRecipes = savedRecipes.Split('#');
        foreach (var savedRecipe in splittedSavedRecipes)
        {
          var savedRecipeData = savedRecipe.Split('+');
          // Values go straight to the model, bypassing the None and lock checks in
          // SetChosenRecipe.
          ContextMenuModel.SetChosenRecipe(Convert.ToInt32(savedRecipeData[0]), (RecipesType)Convert.ToInt32(savedRecipeData[1]));
        }
      }
    }

    static string CreateChosenRecipeString()
    {
      var saveString = string.Empty;

      if (ContextMenuModel.ChosenRecipes.Count > 0)
      {
        foreach (var item in ContextMenuModel.ChosenRecipes)
        {
          // Each pair gets a trailing #, and TrimEnd removes the last one so that splitting on #
          // yields no empty entry.
          saveString += item.Key + "+" + (int)item.Value + "#";
        }
        saveString = saveString.TrimEnd('#');
      }

      return saveString;
    }

    public static bool GetChooseRecipeFlag()
    {
      return ContextMenuModel.ChooseRecipeFlag;
    }

    public static void SetChooseRecipeFlag(bool chooseRecipeActive)
    {
      // Unchanged values raise no event, so listeners only see real transitions.
      if (chooseRecipeActive == ContextMenuModel.ChooseRecipeFlag)
      {
        return;
      }
      ContextMenuModel.ChooseRecipeFlag = chooseRecipeActive;
      ChooseRecipeFlagChanged.Dispatch(chooseRecipeActive);
    }
  }
}
