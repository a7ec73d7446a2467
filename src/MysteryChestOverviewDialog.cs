/*
 * Builds the odds list for a mystery chest package and hands it to the scroller. For each random
 * pool of the package, it sums the content weights. It then adds one entry per picture reward,
 * showing that content's share of the pool as a localized percentage. Entries follow pool order,
 * then content order, then picture order.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class MysteryChestOverviewDialog : ADialogView<MysteryChestOverviewProperties>
    {
        [SerializeField] private MysteryChestOverviewScrollerController scrollerController;

        protected override void DialogLoad()
        {
            scrollerController.Init();
        }

        protected override void PropertiesUpdated(MysteryChestOverviewProperties newProperties)
        {
            base.PropertiesUpdated(newProperties);
            
            var randomPoolRewards = newProperties.Package.randomPoolReward;
            var result = new List<MysteryChestOverviewVO>();
            // totalWeight is reset for each pool, so each pool's percentages are computed
            // against the weights of that pool only. Example: pools with weights [1,1]
            // and then [2] give 50%, 50% for the first pool and then 2/2 = 100% for the second.
            float totalWeight = 0;

            for (var i = 0; i < randomPoolRewards.Length; i++)
            {
                var randomPoolReward = randomPoolRewards[i];
                totalWeight = 0;
                var randomPool = BalancingDataService.GetBalancingData<randomPoolType>(randomPoolReward.randomPoolId);

                for (var j = 0; j < randomPool.poolContent.Length; j++)
                {
                    var poolContent = randomPool.poolContent[j];
                    // This first pass over the pool is needed because the percentages below divide
                    // by the full pool total.
                    totalWeight += poolContent.weight;
                }

                for (var j = 0; j < randomPool.poolContent.Length; j++)
                {
                    var poolContent = randomPool.poolContent[j];

                    // Every picture in one content entry gets that entry's whole share. For
                    // example, weights 3 and 1 give 3/4 = 75% to each picture of the first entry
                    // and 25% to each picture of the second.
                    for (var k = 0; k < poolContent.pictureReward.Length; k++)
                    {
                        var pictureReward = poolContent.pictureReward[k];
                        var data = BalancingDataService.GetBalancingData<profilePictureType>(pictureReward.pictureId);

                        var vo = new MysteryChestOverviewVO
                        {
                            PictureId = data.Id,
                            PictureAssetName = data.assetName,
                            AmountText = Localize.Percentage(poolContent.weight / totalWeight)
                        };
                        result.Add(vo);
                    }
                }
            }

            scrollerController.SetData(result);
        }
    }

    public class MysteryChestOverviewProperties : IUIProperties
    {
        public packageType Package { get; set; }
    }
}
