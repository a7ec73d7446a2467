/*
 * Selects the balancing packages that belong to an offer group and orders them. It also derives
 * each package's collect status from its purchase count and the player's level.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public static class GoldGrowthUtils
  {
    /// <summary>
    /// Returns a new list sorted by required player level, lowest first. List.Sort is not stable,
    /// so packages with equal levels may come back in any order.
    /// </summary>
    public static List<packageType> GetPackagesForGroupType(purchaseOfferGroupType groupType)
    {
      var allPackages = BalancingDataService.GetBalancingData<packageType>();

      var usablePackages = FilterPackagesForOffer(allPackages, groupType.name);

      usablePackages.Sort((left, right) => left.requPlayerLevel.CompareTo(right.requPlayerLevel));

      return usablePackages;
    }

    private static List<packageType> FilterPackagesForOffer(IEnumerable<packageType> allPackages, string groupTypeName)
    {
      var filteredList = new List<packageType>();
      foreach (var package in allPackages)
      {
        var type = package.type;
        // A package belongs to the group when its non-empty type is an ordinal prefix of the group
        // name; for example, type "abc" matches group "abc2". Null or empty types never match.
        if (!string.IsNullOrEmpty(type) && groupTypeName.StartsWith(type, StringComparison.Ordinal))
        {
          filteredList.Add(package);
        }
      }

      return filteredList;
    }

    public static GoldGrowthCollectPackageVO.CollectedStatus GetStatusForPackage(packageType packageType)
    {
      if (PackageService.GetPurchasedAmount(packageType.id) > 0)
      {
        return GoldGrowthCollectPackageVO.CollectedStatus.Collected;
      }

      // A purchased package is Collected regardless of level. Otherwise a requirement of 12 at
      // player level 10 gives UnavailableToCollect, while 10 at level 10 gives ReadyToCollect.
      return packageType.requPlayerLevel > PlayerModel.MyPlayer.Level ? GoldGrowthCollectPackageVO.CollectedStatus.UnavailableToCollect : GoldGrowthCollectPackageVO.CollectedStatus.ReadyToCollect;
    }
  }
}
