/*
 * Removes resource types that ShowMe cannot serve, which is only Coins, from a list and remembers
 * what was removed. For such resources, OpenShowMeForSpecialResource opens the shop instead.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  /// <summary>
  /// Some resources types should not work with the ShowMe, so
  /// we exclude then on this filter
  /// </summary>
  public class SpecialShowMeResourcesFilter {
    public enum FilterResult {
      NoElementWasFiltered,
      SomeElementsWereFiltered,
      AllElementsWereFiltered
    }

    /// <summary>
    /// Set up in the static constructor; lastFilteredElements uses the same indexes.
    /// </summary>
    private static readonly ResourcesType[] ignoreResources;

    /// <summary>
    /// One flag per entry of ignoreResources, set when the last Filter call removed that type.
    /// </summary>
    private readonly bool[] lastFilteredElements;

    /// <summary>
    /// Builds a new list on each read, holding the ignored types whose flags are set, in
    /// ignoreResources order.
    /// </summary>
    public List<ResourcesType> LastFilteredElements {
      get {
        var result = new List<ResourcesType>();
        for (int i = 0; i < lastFilteredElements.Length; i++) {
          bool element = lastFilteredElements[i];
          if (element)
            result.Add(ignoreResources[i]);
        }

        return result;
      }
    }

    public FilterResult LastFilterResult { get; private set; }

    private static readonly HashSet<int> ignoreResourceSet;

    static SpecialShowMeResourcesFilter() {
      ignoreResources = new[] {ResourcesType.Coins};

      ignoreResourceSet = new HashSet<int>();
      for (int i = 0; i < ignoreResources.Length; i++) {
        var item = ignoreResources[i];
        ignoreResourceSet.Add((int) item);
      }
    }

    public SpecialShowMeResourcesFilter() {
      lastFilteredElements = new bool[ignoreResources.Length];
    }

    public FilterResult Filter(IList<ResourcesType> resourcesToFilter, out IList<ResourcesType> filteredResources) {
      // Flags are cleared only when the previous call removed something; after
      // NoElementWasFiltered they are already all false.
      if (LastFilterResult != FilterResult.NoElementWasFiltered)
        Array.Clear(lastFilteredElements, 0, lastFilteredElements.Length);

      // A first scan against the hash set skips building a new list when nothing has to be
      // removed.
      bool valuesToFilter = ShouldFilterAnyValueOnList(resourcesToFilter);

      if (!valuesToFilter) {
        // Returns the caller's own list instance, not a copy.
        filteredResources = resourcesToFilter;
        FilterResult result = FilterResult.NoElementWasFiltered;
        LastFilterResult = result;
        return result;
      }

      int resourceCount = resourcesToFilter.Count;
      // At least one element is removed on this path, so count minus one is the most that can
      // remain and is never negative.
      var resources = new List<ResourcesType>(resourceCount - 1);
      for (int i = 0; i < resourcesToFilter.Count; i++) {
        var resourcesItem = resourcesToFilter[i];

        bool filterItem = false;
        for (int j = 0; j < ignoreResources.Length; j++) {
          var ignoreItem = ignoreResources[j];
          if (ignoreItem == resourcesItem) {
            filterItem = true;
            lastFilteredElements[j] = true;
            break;
          }
        }

        if (!filterItem)
          resources.Add(resourcesItem);
      }

      filteredResources = resources;
      // For example, Coins and Wood give SomeElementsWereFiltered with only Wood left, while Coins
      // alone gives AllElementsWereFiltered and an empty list.
      var filterResult = resources.Count == 0 ? FilterResult.AllElementsWereFiltered : FilterResult.SomeElementsWereFiltered;
      LastFilterResult = filterResult;
      return filterResult;
    }

    /// <summary>
    /// Closes open views, then opens the shop on the DollarPackages tab for Coins and on
    /// LoyaltyPackages for any other type.
    /// </summary>
    public static void OpenShowMeForSpecialResource(ResourcesType resourcesType) {
      CloseAllViews();

      FarmManagementTabType tabToOpen;
      switch (resourcesType) {
        case ResourcesType.Coins:
          tabToOpen = FarmManagementTabType.DollarPackages;
          break;
        default:
          tabToOpen = FarmManagementTabType.LoyaltyPackages; //premium
          break;
      }

      ShopMenuDialogProperties properties = new ShopMenuDialogProperties {
        Tab = tabToOpen
      };

      UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ShopDialogIdentifier, properties, DialogPriority.Foreground));
    }

    //--------------------------------------------------------------------------
    //    P r i v a t e   m e t h o d s
    //--------------------------------------------------------------------------

    private static void CloseAllViews() {
      UIService.CloseAllDialogs();
      ContextMenuService.CloseContextMenu();
    }

    private static bool ShouldFilterAnyValueOnList(IList<ResourcesType> resourcesToFilter) {
      for (int i = 0; i < resourcesToFilter.Count; i++) {
        var resource = resourcesToFilter[i];
        if (ignoreResourceSet.Contains((int) resource))
          return true;
      }

      return false;
    }
  }
}
