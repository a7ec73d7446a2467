/*
 * Turns the server's contract parameters for one farm into ContractData objects for the client.
 * For each contract it looks up every order in the balancing data and sums the orders' reward
 * points. It builds a cost for each order that has both a resource and an amount. The trash time
 * comes from the local player's current level balancing and is shared by every contract in one
 * call.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf.Collections;

namespace PELSALIA.AoK
{
    public static class ContractUtil
    {
        public static List<ContractData> ParseContractData(int farmId, RepeatedField<ContractParam> contracts)
        {
            var playerLevelBalancingData =
                BalancingDataService.GetBalancingData<playerlevelType>(PlayerService.MyPlayer.Level);
            // One lookup per call; every contract gets the same trash time, in hours, for its
            // ProgressTime.
            int contractTrashTimeInHours = playerLevelBalancingData.contractTrashTime;
            var contractStates = new List<ContractData>();
            for (var i = 0; i < contracts.Count; i++) {
                var rewardPoints = 0;
                // The array has one slot per order id, and slots are filled by order index.
                var contractOrderTypes = new costType[contracts[i].OrderId.Count];
                if (contracts[i].OrderId != null) {
                    for (var j = 0; j < contracts[i].OrderId.Count; j++) {
                        var contractOrder =
                            BalancingDataService.GetBalancingData<contractOrderType>(contracts[i].OrderId[j]);
                        // Reward points are added even for orders that produce no cost entry. For
                        // example, two orders worth 5 and 8 points give 13.
                        rewardPoints += contractOrder.rewardPoints;
                        // An order without both a resource and an amount leaves its slot null in
                        // the cost array.
                        if (contractOrder.resourceIdSpecified && contractOrder.amountSpecified) {
                            contractOrderTypes[j] = new costType
                            {
                                amount = contractOrder.amount,
                                amountSpecified = contractOrder.amountSpecified,
                                resourceId = contractOrder.resourceId,
                                resourceIdSpecified = contractOrder.resourceIdSpecified
                            };
                        }
                    }
                }
                var contractParam = contracts[i];
                // RemainingTime from the server and the level-based trash time together make up
                // the contract's progress timer.
                var data = new ContractData(contractParam.ContractId, farmId, contractParam.VisualId, contractParam.RewardId, new ProgressTime(contractParam.RemainingTime, contractTrashTimeInHours), contractOrderTypes, rewardPoints);
                contractStates.Add(data);
            }

            return contractStates;
        }
    }
}
