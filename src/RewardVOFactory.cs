/*
 * Builds RewardVO lists for reward displays from a pending inventory item, from package contents,
 * or from resource and picture reward arrays of the balancing data. Each entry pairs an icon or
 * asset name with a description built by Localize.Number, resolving building, package, pool and
 * picture data through BalancingDataService and asset names through the farm asset configuration.
 * ConvertToRewardVO also narrows an IRewardVO list to concrete RewardVO, reusing instances that
 * already are one.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public static class RewardVOFactory
  {
    /// <summary>
    /// Capacity is the sum of the non-null collection counts; the final size can differ when a
    /// package without an icon expands into its contents. Output order is always buildings,
    /// resources, packages, then profile pictures.
    /// </summary>
    public static IList<IRewardVO> AddRewardsFromItem(PendingInventoryItem item)
    {
      var capacity = 0;
      if (item.Resources != null)
      {
        capacity += item.Resources.Count;
      }

      if (item.Packages != null)
      {
        capacity += item.Packages.Count;
      }

      if (item.Buildings != null)
      {
        capacity += item.Buildings.Count;
      }

      if (item.ProfilePictures != null)
      {
        capacity += item.ProfilePictures.Count;
      }

      var rewards = new List<IRewardVO>(capacity);

      if (item.Buildings != null)
      {
        foreach (var building in item.Buildings)
        {
          // Building keys resolve to balancing data for the preview sprite; the dictionary value
          // becomes the description.
          var buildingData = BalancingDataService.GetBalancingData<buildingType>(building.Key);
          var buildingPreviewSprite = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingData);
          var buildingReward = new RewardVO
          {
            PicName = buildingPreviewSprite,
            Description = Localize.Number(building.Value, 0)
          };
          rewards.Add(buildingReward);
        }
      }

      if (item.Resources != null)
      {
        foreach (var resource in item.Resources)
        {
          var resourceReward = new RewardVO
          {
            PicName = FarmAssetConfiguration.GetResourceNameFromId(resource.Key),
            Description = Localize.Number(resource.Value, 0)
          };
          rewards.Add(resourceReward);
        }
      }

      if (item.Packages != null)
      {
        foreach (var package in item.Packages)
        {
          var packageData = BalancingDataService.GetBalancingData<packageType>(package.Key);
          // A package with an icon shows as a single entry carrying its count; one without an icon
          // is replaced by entries for its contents, and its count is not used.
          if (string.IsNullOrEmpty(packageData.packageIcon))
          {
            AddPackageRewards(packageData, rewards);
          }
          else
          {
            var packageReward = new RewardVO
            {
              PicName = packageData.packageIcon,
              Description = Localize.Number(package.Value, 0)
            };
            rewards.Add(packageReward);
          }
        }
      }

      if (item.ProfilePictures != null)
      {
        foreach (var picture in item.ProfilePictures)
        {
          // Profile pictures carry no number, so the description is empty and the default text
          // material is set.
          var pictureReward = new RewardVO
          {
            Description = string.Empty,
            PicName = PlayerInventoryService.GetProfilePictureAssetName(picture),
            Material = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial
          };
          rewards.Add(pictureReward);
        }
      }

      return rewards;
    }

    /// <summary>
    /// Appends resource, then building, then random-pool entries. For random pools only picture
    /// rewards are read: every picture in every pool content becomes one entry labelled with the
    /// pool reward's amount. Example: amount 2 and a pool with contents holding 1 and 3 pictures
    /// give 4 entries, each described as 2.
    /// </summary>
    private static void AddPackageRewards(packageType package, ICollection<IRewardVO> rewards)
    {
      if (package.resourceReward != null)
      {
        for (var i = 0; i < package.resourceReward.Length; i++)
        {
          var resource = package.resourceReward[i];
          var resourceReward = new RewardVO
            { PicName = FarmAssetConfiguration.GetResourceNameFromId(resource.resourceId), Description = Localize.Number(resource.amount, 0) };
          rewards.Add(resourceReward);
        }
      }

      if (package.buildingReward != null)
      {
        for (var i = 0; i < package.buildingReward.Length; i++)
        {
          var building = package.buildingReward[i];
          var buildingData = BalancingDataService.GetBalancingData<buildingType>(building.buildingId);
          var buildingPreviewSprite = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingData);
          var buildingReward = new RewardVO
            { PicName = buildingPreviewSprite, Description = Localize.Number(building.amount, 0) };
          rewards.Add(buildingReward);
        }
      }

      if (package.randomPoolReward != null)
      {
        for (var i = 0; i < package.randomPoolReward.Length; i++)
        {
          var randomReward = package.randomPoolReward[i];
          var randomPoolData = BalancingDataService.GetBalancingData<randomPoolType>(randomReward.randomPoolId);
          for (var j = 0; j < randomPoolData.poolContent.Length; j++)
          {
            var poolContent = randomPoolData.poolContent[j];
            for (var k = 0; k < poolContent.pictureReward.Length; k++)
            {
              var profilePictureReward = poolContent.pictureReward[k];
              var profilePictureData =
                BalancingDataService.GetBalancingData<profilePictureType>(profilePictureReward.pictureId);

              var pictureReward = new RewardVO()
              {
                PicName = profilePictureData.assetName,
                Description = Localize.Number(randomReward.amount, 0)
              };
              rewards.Add(pictureReward);
            }
          }
        }
      }
    }

    /// <summary>
    /// RewardVO items are added as the same references; any other IRewardVO becomes a new RewardVO
    /// with only Description and PicName carried over. A null list throws.
    /// </summary>
    public static IList<RewardVO> ConvertToRewardVO(IList<IRewardVO> inputList)
    {
      var count = inputList.Count;
      var list = new List<RewardVO>(count);

      for (var i = 0; i < count; i++)
      {
        var iRewardVo = inputList[i];
        if (iRewardVo is RewardVO rewardVO)
        {
          list.Add(rewardVO);
        }
        else
        {
          var newRewardVO = new RewardVO
          {
            Description = iRewardVo.Description,
            PicName = iRewardVo.PicName,
          };
          list.Add(newRewardVO);
        }
      }

      return list;
    }

    /// <summary>
    /// Either list may be null. Resources come first, each with a tooltip from its resource
    /// description key and the default material; pictures follow with empty descriptions. Example:
    /// 2 resources and 1 picture give 3 entries with the picture last.
    /// </summary>
    public static IList<RewardVO> ConvertToRewardVO(IList<resourceRewardType> resourcesInputList,
      IList<pictureRewardType> profilePictureInputList)
    {
      var capacity = 0;
      if (resourcesInputList != null)
      {
        capacity += resourcesInputList.Count;
      }

      if (profilePictureInputList != null)
      {
        capacity += profilePictureInputList.Count;
      }
      
      var list = new List<RewardVO>(capacity);

      if (resourcesInputList != null)
      {
        var count = resourcesInputList.Count;
        for (var i = 0; i < count; i++)
        {
          var iRewardVo = resourcesInputList[i];
          var resourceData = BalancingDataService.GetBalancingData<resourceType>(iRewardVo.resourceId);
          var newRewardVO = new RewardVO
          {
            Description = Localize.Number(iRewardVo.amount, 0),
            PicName = FarmAssetConfiguration.GetResourceNameFromId(iRewardVo.resourceId),
            TooltipText = Localize.Text(resourceData.descLocakey),
            Material = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial
          };
          list.Add(newRewardVO);
        }
      }

      if (profilePictureInputList != null)
      {
        var countPrifilePictures = profilePictureInputList.Count;
        for (var i = 0; i < countPrifilePictures; i++)
        {
          var iRewardType = profilePictureInputList[i];
          var newRewardVO = new RewardVO
          {
            Description = string.Empty,
            PicName = PlayerInventoryService.GetProfilePictureAssetName(iRewardType.pictureId),
            Material = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial
          };
          list.Add(newRewardVO);
        }
      }

      return list;
    }
  }
}
