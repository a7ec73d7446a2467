/*
 * Adds resources to the co-op inventory before the server confirms a grant, removes them if the
 * request fails, and corrects the amounts from the reply. ApplyPrediction and RollbackPrediction
 * use the same prediction list in opposite directions. OnHandleServerResponse reads the real
 * granted amounts with the injected extractor and, for each resource type, adjusts by the gap
 * between what the server granted and what was predicted.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class GrantCoopResourcesRollbackAction : IRollbackServerAction
    {
        /// <summary>
        /// Amounts added up front; removed on rollback and compared with the reply, so this list
        /// must match what ApplyPrediction added.
        /// </summary>
        private readonly IList<ResourceChangeVO> predictedGrantedResources;
        /// <summary>
        /// Reads the granted resources from a reply message; a null result means no correction is
        /// made.
        /// </summary>
        private readonly Func<IMessage, IList<ItemParam>> obtainGrantedResourcesFromResponse;

        public GrantCoopResourcesRollbackAction(IList<ResourceChangeVO> predictedGrantedResources, Func<IMessage, IList<ItemParam>> obtainGrantedResourcesFromResponse)
        {
            this.predictedGrantedResources = predictedGrantedResources;
            this.obtainGrantedResourcesFromResponse = obtainGrantedResourcesFromResponse;
        }
        
        public void ApplyPrediction()
        {
            CoopInventoryService.IncreaseValueRange(predictedGrantedResources);
        }

        public void RollbackPrediction()
        {
            CoopInventoryService.DecreaseValueRange(predictedGrantedResources);
        }

        public void OnHandleServerResponse(IMessage message)
        {
            IList<ItemParam> realGrantedResources = obtainGrantedResourcesFromResponse(message);

            if (realGrantedResources == null)
            {
                return;
            }
            
            // Each real grant is matched to the first predicted entry of the same resource type by
            // a linear search; the break means later predicted entries of that type are never
            // compared.
            for (var i = 0; i < realGrantedResources.Count; i++)
            {
                bool costFoundInPrediction = false;
                
                ItemParam realCost = realGrantedResources[i];
                
                for (var j = 0; j < predictedGrantedResources.Count; j++)
                {
                    ResourceChangeVO predictedCost = predictedGrantedResources[j];

                    if (realCost.TypeId == (int)predictedCost.ResourceType)
                    {
                        costFoundInPrediction = true;

                        // Example: predicted 50 wood, server granted 80, difference 30, so 30 more
                        // is added; equal amounts give 0 and nothing changes or is logged.
                        long costDifference = realCost.Amount - predictedCost.Amount;

                        if (costDifference > 0)
                        {
                            CoopInventoryService.IncreaseValue(predictedCost.ResourceType, costDifference);
                        }

                        if (costDifference < 0)
                        {
                            CoopInventoryService.DecreaseValue(predictedCost.ResourceType, costDifference);
                        }

                        if (costDifference != 0)
                        {
                            LogDifference(message, predictedCost, realCost);
                        }

                        break;
                    }
                }

                // A granted resource that wasn't predicted was never added, so its full amount is
                // added now and logged against a prediction of 0; predicted entries absent from
                // the reply stay as applied.
                if (!costFoundInPrediction)
                {
                    CoopInventoryService.IncreaseValue((ResourcesType)realCost.TypeId, realCost.Amount);
                    LogNotFound(message, realCost);
                }
            }
        }

        /// <summary>
        /// Warning names the reply's message type, the resource and the granted amount against
        /// zero.
        /// </summary>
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
