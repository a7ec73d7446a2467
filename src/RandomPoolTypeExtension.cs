using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Display lists of what a random pool can give.
    /// </summary>
    public static class RandomPoolTypeExtension
    {
        /// <summary>
        /// One entry per resource reward of every pool content, in pool order: the resource's
        /// sprite name, its localized name and the amount.
        /// </summary>
        public static void GetContentResourceLists(this randomPoolType pool, out List<string> iconNames, out List<string> labelTexts, out List<string> amountTexts)
        {
            iconNames = new List<string>();
            labelTexts = new List<string>();
            amountTexts = new List<string>();

            if (pool?.poolContent == null)
            {
                return;
            }

            foreach (poolContentType content in pool.poolContent)
            {
                if (content.resourceReward == null)
                {
                    continue;
                }

                foreach (resourceRewardType reward in content.resourceReward)
                {
                    iconNames.Add(FarmAssetConfiguration.GetResourceNameFromId(reward.resourceId));
                    labelTexts.Add(((ResourcesType) reward.resourceId).LocalizedName());
                    amountTexts.Add(Localize.Number(reward.amount));
                }
            }
        }
    }
}
