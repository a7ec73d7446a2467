/*
 * Subtracts a predicted resource cost from the player's inventory before the server answers, adds
 * it back if the request fails, and corrects it against the real cost in the reply.
 * ApplyPrediction and RollbackPrediction use the same prediction list in opposite directions.
 * OnHandleServerResponse reads the real costs from the reply with the injected extractor and
 * adjusts each resource type by the gap between real and predicted amounts.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class CostRollbackAction : IRollbackServerAction
    {
        /// <summary>
        /// Per-resource amounts that were subtracted up front; the same list is added back on
        /// rollback and compared with the reply, so it must match what ApplyPrediction took.
        /// </summary>
        private readonly IList<ResourceChangeVO> predictedCosts;
        /// <summary>
        /// Reads the real cost list out of a reply message; if it returns null, no correction takes
        /// place.
        /// </summary>
        private readonly Func<IMessage, IList<ItemParam>> obtainCostFromResponse;

        public CostRollbackAction(IList<ResourceChangeVO> predictedCosts, Func<IMessage, IList<ItemParam>> functionToObtainCostFromResponse)
        {
            this.predictedCosts = predictedCosts;
            obtainCostFromResponse = functionToObtainCostFromResponse;
        }
        
        public void ApplyPrediction()
        {
            PlayerInventoryService.DecreaseValueRange(predictedCosts);
        }

        public void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValueRange(predictedCosts);
        }

        public void OnHandleServerResponse(IMessage message)
        {
            IList<ItemParam> realCosts = obtainCostFromResponse(message);

            if (realCosts == null)
            {
                return;
            }
            
            // For each real cost, a linear search finds the first predicted entry of the same
            // resource type; after a match the break stops the search, so a second predicted entry
            // of that type is never compared.
            for (var i = 0; i < realCosts.Count; i++)
            {
                bool costFoundInPrediction = false;
                
                ItemParam realCost = realCosts[i];
                
                for (var j = 0; j < predictedCosts.Count; j++)
                {
                    ResourceChangeVO predictedCost = predictedCosts[j];

                    if (realCost.TypeId == (int)predictedCost.ResourceType)
                    {
                        costFoundInPrediction = true;

                        // Example: predicted 100, server charged 120, difference 20, so 20 more is
                        // subtracted; equal amounts give 0 and nothing is adjusted or logged.
                        long costDifference = realCost.Amount - predictedCost.Amount;

                        if (costDifference > 0)
                        {
                            PlayerInventoryService.DecreaseValue(predictedCost.ResourceType, costDifference);
                        }

                        if (costDifference < 0)
                        {
                            PlayerInventoryService.IncreaseValue(predictedCost.ResourceType, costDifference);
                        }

                        if (costDifference != 0)
                        {
                            LogDifference(message, predictedCost, realCost);
                        }

                        break;
                    }
                }

                // A real cost with no predicted entry was never subtracted, so its full amount is
                // taken now and logged against a prediction of 0; predicted entries missing from
                // the reply stay as applied.
                if (!costFoundInPrediction)
                {
                    PlayerInventoryService.DecreaseValue((ResourcesType)realCost.TypeId, realCost.Amount);
                    LogNotFound(message, realCost);
                }
            }
        }

        private static void LogNotFound(IMessage message, ItemParam itemParam)
        {
            GGLog.LogWarning(
                $"{message.Descriptor.Name} has mismatch prediction! [{(ResourcesType)itemParam.TypeId}] {itemParam.Amount} <--> 0",
                LogMessageType.Network
            );
        }

        /// <summary>
        /// The warning shows the real amount on the left and the predicted amount on the right.
        /// </summary>
        private static void LogDifference(IMessage message, ResourceChangeVO predictedCost, ItemParam itemParam)
        {
            GGLog.LogWarning(
                $"{message.Descriptor.Name} has mismatch prediction! [{predictedCost.ResourceType}] {itemParam.Amount} <--> {predictedCost.Amount}",
                LogMessageType.Network
            );
        }
    }
}
