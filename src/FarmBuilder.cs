/*
 * Builds a FarmData from the happiness and worker counts in a server response, combined with
 * balancing data for the farm type. The expansion group is the first balancing entry whose farmId
 * equals the farm type's numeric value, and the farm type entry is looked up by that same value.
 * If either is missing, the problem is logged and null is returned, and the partly filled FarmData
 * is discarded.
 */
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;

namespace PELSALIA.AoK
{
    public static class FarmBuilder
    {
        public static FarmData Build(
            FarmsType farmType,
            bool isMyPlayer,
            int happiness,
            int maxWorkers,
            int usedWorkers
        )
        {
            // Free workers are derived: 10 total and 4 used give 6 free.
            FarmData farmData = new(isMyPlayer, farmType)
            {
                Name = Localize.Text("farm"),
                Happiness = happiness,
                TotalWorkers = maxWorkers,
                UsedWorkers = usedWorkers,
                FreeWorkers = maxWorkers - usedWorkers
            };

            // find expansion group data
            expansionGroupType[] expansionGroupTypes = BalancingDataService.GetBalancingData<expansionGroupType>();
            expansionGroupType usedExpansionGroup = null;

            for (int i = 0; i < expansionGroupTypes.Length; i++)
            {
                if ((int) farmType != expansionGroupTypes[i].farmId) continue;

                usedExpansionGroup = expansionGroupTypes[i];
                break;
            }

            if (usedExpansionGroup == null)
            {
                GGLog.LogError($"{nameof(FarmBuilder)}: Can not find expansion definitions for farm type: {farmData.FarmType}", LogMessageType.Balancing);
                return null;
            }
            
            // find farm type data
            PELSALIA.AoK.Generated.Balancing.farmType farmTypeData = BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.farmType>((int) farmType);

            if (farmTypeData == null)
            {
                GGLog.LogWarning($"{nameof(FarmBuilder)} - Could not find balancing entry for farm type {farmType}", LogMessageType.Balancing);
                return null;
            }
            
            // set farm data
            farmData.UsedExpansionGroupId = usedExpansionGroup.id;
            farmData.ExpansionX = farmTypeData.expansionsX;
            farmData.ExpansionY = farmTypeData.expansionsY;
            farmData.ExpansionSizeX = usedExpansionGroup.xExtent;
            farmData.ExpansionSizeY = usedExpansionGroup.yExtent;

            farmData.OriginX = farmTypeData.minX;
            farmData.OriginY = farmTypeData.minY;
            // Per axis the farm spans expansion count times expansion extent, so 6 expansions of
            // extent 8 give 48. The origin comes from the balancing minX and minY.
            farmData.SizeX = farmTypeData.expansionsX * usedExpansionGroup.xExtent;
            farmData.SizeY = farmTypeData.expansionsY * usedExpansionGroup.yExtent;

            return farmData;
        }
    }
}
