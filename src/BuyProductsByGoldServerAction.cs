/*
 * Buys several resources at once, pricing each requested amount by its gold value from balancing
 * data. Send checks that the two parallel lists match, then queues the action. PredictClient
 * credits each resource and debits its cost right away, and RollbackPrediction reverses that by
 * recomputing the same per-entry cost. CreateRequestMessage sends the same pairs as item
 * parameters. A successful response changes nothing further, while an error or a lost request asks
 * for the player's inventory again.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using Google.Protobuf.Collections;


namespace PELSALIA.AoK
{
    /// <summary>
    /// Purchases a list of items by spending resources. The user decides how much of each item wants to buy,
    /// but has to have the materials available to purchase.
    /// </summary>
    public class BuyProductsByGoldServerAction : AServerAction<BuyProductsGoldRequest, BuyProductsGoldResponse>
    {
        private readonly long playerId;
        /// <summary>
        /// Parallel to missingResourcesValues: entry i of one list pairs with entry i of the other,
        /// and every loop in this class relies on that.
        /// </summary>
        private readonly List<ResourcesType> missingResources;
        private readonly List<long> missingResourcesValues;

        /// <summary>
        /// Overwritten on each loop pass, so after a multi-item prediction these hold only the last
        /// entry's cost; the rollback does not read them but recomputes each cost.
        /// </summary>
        private ResourcesType predictedCostResource;
        private double predictedCostAmount;
        
        private BuyProductsByGoldServerAction(long playerId, List<ResourcesType> missingResources, List<long> missingResourcesValues)
        {
            this.playerId = playerId;
            this.missingResources = missingResources;
            this.missingResourcesValues = missingResourcesValues;
        }

        public override int CommandId => 256;

        protected override void PredictClient()
        {
            for (int i = 0; i < missingResources.Count; i++)
            {
                ResourcesType missingResource = missingResources[i];
                long missingResourceValue = missingResourcesValues[i];

                PlayerInventoryService.IncreaseValue(missingResource, missingResourceValue);
                resourceType resourceData = BalancingDataService.GetBalancingData<resourceType>((int)missingResource);
                predictedCostResource = (ResourcesType)resourceData.goldValue.resourceId;
                // Cost is the bought amount times the resource's goldValue amount, so 3 units at a
                // gold value of 4 debit 12. By default Math.Round rounds halves to the even
                // number, so a fractional product such as 2.5 becomes 2 before the int cast.
                predictedCostAmount = missingResourceValue * resourceData.goldValue.amount;
                PlayerInventoryService.DecreaseValue(predictedCostResource, (int)Math.Round(predictedCostAmount));
            }
        }

        protected override void RollbackPrediction()
        {
            for (int i = 0; i < missingResources.Count; i++)
            {
                ResourcesType missingResource = missingResources[i];
                long missingResourceValue = missingResourcesValues[i];

                // Undoes the prediction entry by entry with the opposite operations. Because the
                // cost is recomputed from balancing data, it matches the predicted debit only
                // while that data is the same as during PredictClient.
                PlayerInventoryService.DecreaseValue(missingResource, missingResourceValue);
                resourceType resourceData = BalancingDataService.GetBalancingData<resourceType>((int)missingResource);
                predictedCostResource = (ResourcesType)resourceData.goldValue.resourceId;
                predictedCostAmount = missingResourceValue * resourceData.goldValue.amount;
                PlayerInventoryService.IncreaseValue(predictedCostResource, (int)Math.Round(predictedCostAmount));
            }
        }

        public override void HandleLostRequest()
        {
            InventoryInfoServerAction.Send(playerId);
        }

        public override IMessage CreateRequestMessage()
        {
            RepeatedField<ItemParam> itemParams = new RepeatedField<ItemParam>();
            for (int i = 0; i < missingResources.Count; i++)
            {
                ResourcesType resource = missingResources[i];
                long resourceValue = missingResourcesValues[i];
                itemParams.Add(new ItemParam()
                {
                    TypeId = (int)resource,
                    Amount = resourceValue
                });
            }
            
            return new BuyProductsGoldRequest()
            {
                PlayerId = this.playerId,
                Items = { itemParams }
            };
        }

        /// <summary>
        /// Leaves the predicted inventory as it is; no server cost is compared against the
        /// prediction here.
        /// </summary>
        protected override void HandleResponse(BuyProductsGoldResponse message)
        {
            
        }
        
        protected override void HandleError(BuyProductsGoldResponse message, StatusCode statusType)
        {
            InventoryInfoServerAction.Send(playerId);
        }

        /// <summary>
        /// Sends a request of type <see cref="BuyProductsGoldRequest"/> to the server,
        /// with a <see cref="BuyProductsGoldResponse"/> being received in the <see cref="BuyProductsByGoldServerAction"/>.
        /// </summary> 
        public static void Send(long playerId, List<ResourcesType> missingResources, List<long> missingResourcesValues)
        {
            // The loops index both lists by the same position, so lists of different lengths are
            // rejected here with a warning and no request is made.
            if (missingResourcesValues.Count != missingResources.Count)
            {
                GGLog.LogWarning($"The resources count is not the same as the resources values.", LogMessageType.GamePlay);
                return;
            }

            NetworkService.Request(new BuyProductsByGoldServerAction(playerId, missingResources, missingResourcesValues));
        }
    }
}
