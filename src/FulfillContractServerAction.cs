/*
 * Fulfils a contract with optimistic prediction. PredictClient deducts the contract costs right
 * away and computes the rewards from the reward balancing and the buffs. It grants player XP,
 * market XP and resources, and drops pellets. HandleResponse then reconciles these predictions
 * with the server's figures. RollbackPrediction undoes the prediction using the stored fields.
 * Errors and lost requests trigger resync requests for player, contract and inventory data, and
 * both dispatch the failure callback.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class FulfillContractServerAction : AServerAction<FulfillContractRequest, FulfillContractResponse>
    {
        /// <summary>
        /// The predicted fields are written in PredictClient and read by HandleResponse and
        /// RollbackPrediction, so PredictClient must run first.
        /// </summary>
        private int predictedXp;
        private int predictedMp;
        /// <summary>
        /// Maps resource id to predicted amount. HandleResponse removes matched entries, so what
        /// remains are predictions the server did not confirm.
        /// </summary>
        private Dictionary<int, int> predictedResourceEarnings;
        private ResourceChangeVO[] predictedCosts;
        private readonly long playerId;
        private readonly int contractId;
        private readonly int farmId;

        private FulfillContractServerAction(int contractId, int farmId, Action<int> successCallback, Action<StatusCode> failCallback)
            : base(() => successCallback.Invoke(farmId), failCallback)
        {
            this.playerId = PlayerService.MyPlayerId;
            this.contractId = contractId;
            this.farmId = farmId;
        }

        public override int CommandId => 275;

        public override IMessage CreateRequestMessage()
        {
            return new FulfillContractRequest
            {
                PlayerId = playerId,
                ContractId = contractId,
                FarmId = farmId
            };
        }

        protected override void HandleResponse(FulfillContractResponse message)
        {

            MarketService.ReplaceContracts(message.FarmId, ContractUtil.ParseContractData(message.FarmId, message.Contract));

            // Each server earning is checked against the prediction. If 10 was predicted and the
            // server gives 8, 2 is removed; if 8 was predicted and the server gives 10, 2 is added
            // with a pellet.
            foreach (var earning in message.Earnings)
            {
                if (predictedResourceEarnings.TryGetValue(earning.TypeId, out var expectedValue))
                {
                    if(expectedValue != earning.Amount){
                        GGLog.LogWarning("Predicted resource earning from contract doesnt not match server, resourceId = "+earning.TypeId+", predicted: "+expectedValue+", server: "+earning.Amount, LogMessageType.Contracts);
                        if(expectedValue > earning.Amount){
                            PlayerInventoryService.DecreaseValue((ResourcesType)earning.TypeId, expectedValue - earning.Amount);
                        }else{
                            RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(earning.TypeId), earning.Amount - expectedValue);
                            PlayerInventoryService.IncreaseValue((ResourcesType)earning.TypeId, earning.Amount - expectedValue);
                        }      
                    }
                    predictedResourceEarnings.Remove(earning.TypeId);
                }
                else
                {
                    GGLog.LogWarning("Resource missing in prediction, resourceId = "+earning.TypeId+", server: "+earning.Amount, LogMessageType.Contracts);
                    // A resource the server granted but the client did not predict is credited in
                    // full.
                    RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(earning.TypeId), earning.Amount);
                    PlayerInventoryService.IncreaseValue((ResourcesType)earning.TypeId, earning.Amount);
                }
            }

            // Leftover entries were granted locally but not by the server, so they are taken back.
            if (predictedResourceEarnings.Count > 0)
            {
                foreach (var pair in predictedResourceEarnings)
                {
                    GGLog.LogWarning("Predicted resource earning was not confirmed by server, resourceId = "+pair.Key+", predicted: "+pair.Value, LogMessageType.Contracts);
                    PlayerInventoryService.DecreaseValue((ResourcesType)pair.Key, pair.Value);
                }
            }

            // MarketXp already includes the predicted market XP, so this compares the prediction
            // with the server's value.
            long mp = MarketService.MarketXp;
            if (mp != message.Market.Xp)
            {
                GGLog.LogWarning("Predicted market xp was a mismatch with server, predicted: "+mp+", server: "+message.Market.Xp, LogMessageType.Contracts);
                // Pellets drop only when the server gives more; a smaller server value is applied
                // silently by the set below.
                if(mp < message.Market.Xp){
                   RewardPelletsService.DropPellet("MarketXpIcn", message.Market.Xp - mp);
                }
                OutskirtsModel.SetOutskirtsXp(PlayerService.MyPlayerId == playerId, OutskirtsType.Market, message.Market.Xp);
            }

            // The market stage always comes from the server, whatever the XP prediction was.
            OutskirtsModel.SetOutskirt(PlayerService.MyPlayerId == playerId, OutskirtsType.Market, message.Market.Stage);
        }

        protected override void PredictClient()
        {
            var farmType = (FarmsType) farmId;
            // Player and market XP buffs are looked up once per contract; resource buffs are
            // looked up per reward.
            var predictedXpBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 0, 0, 0, BuffTargetType.Xp, 0);
            var predictedMpBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 0, 0, 0, BuffTargetType.MarketXp, 0);
            
            var contract = MarketService.GetContract(farmId, contractId);
            var contractRewardType = BalancingDataService.GetBalancingData<contractRewardType>(contract.RewardId);

            predictedCosts = new ResourceChangeVO[contract.ContractCosts.Length];
            for (int i = 0; i < contract.ContractCosts.Length; i++)
            {
                var type = contract.ContractCosts[i];
                predictedCosts[i] = new ResourceChangeVO( (ResourcesType)type.resourceId, type.amount);
            }
            // Costs are deducted before any rewards are granted.
            PlayerInventoryService.DecreaseValueRange(predictedCosts);
            
            predictedMp = 0;
            predictedXp = 0;

            predictedResourceEarnings = new Dictionary<int, int>();

            int xpBuffedSum = 0;
            Dictionary<int, int> resourceBuffedSum = new Dictionary<int,int>();
            
            int mpBuffedSum = 0;
            
            foreach (var reward in contractRewardType.reward)
            {
                // Each reward scales the contract's reward points and rounds up. A factor of 0.35
                // with 20 points gives 7.
                int baseAmount = Mathf.CeilToInt((float)reward.factor * contract.RewardPoints);

                // A positive id is a resource, -1 is player XP and -2 is market XP; rewards with
                // any other id are ignored.
                if (reward.resourceId > 0) //Basic resources
                {
                    var predictedResBuff = BuffService.GetGameBuff(BuffContextType.Contract, BuffHierarchyType.Farm, farmType, 
                        0, 0, 0, BuffTargetType.Revenue, reward.resourceId);
                    var predictedResourceReward = predictedResBuff.ApplyTo(baseAmount);
                    
                    if (predictedResourceEarnings.ContainsKey(reward.resourceId)){
                        predictedResourceEarnings[reward.resourceId] += predictedResourceReward;
                        // The buffed share is tracked separately, so pellets can show the base
                        // amount and the bonus apart.
                        resourceBuffedSum[reward.resourceId] += predictedResourceReward - baseAmount;
                    }
                    else{
                        predictedResourceEarnings[reward.resourceId] = predictedResourceReward;
                        resourceBuffedSum[reward.resourceId] = (predictedResourceReward - baseAmount);
                    }
                }
                else if (reward.resourceId == -1)
                {
                    var predictedReward = predictedXpBuff.ApplyTo(baseAmount);
                    predictedXp += predictedReward;
                    xpBuffedSum += (predictedReward - baseAmount);
                }
                else if (reward.resourceId == -2)
                {
                    var predictedReward = predictedMpBuff.ApplyTo(baseAmount);
                    predictedMp += predictedReward;
                    mpBuffedSum +=(predictedReward - baseAmount);
                }
            }
            
            // Two pellets per reward: the base part and the buffed part, with the latter flagged
            // by the last argument.
            RewardPelletsService.DropPellet("XpIcn", predictedXp - xpBuffedSum);
            RewardPelletsService.DropPellet("XpIcn", xpBuffedSum, (string)null, true);
            PlayerService.AddMyPlayerXp(predictedXp, null);
            
            RewardPelletsService.DropPellet("MarketXpIcn", predictedMp - mpBuffedSum);
            RewardPelletsService.DropPellet("MarketXpIcn", mpBuffedSum, (string)null, true);
            // Market XP is set to its current value plus the prediction; HandleResponse relies on
            // this when it compares with the server.
            OutskirtsModel.SetOutskirtsXp(PlayerService.MyPlayerId == playerId, OutskirtsType.Market, MarketService.MarketXp + predictedMp);

            foreach (KeyValuePair<int, int> keyValuePair in predictedResourceEarnings)
            {   
                // Every key in predictedResourceEarnings was also added to resourceBuffedSum, so
                // this lookup always finds an entry.
                var buffedResPel = resourceBuffedSum[keyValuePair.Key];
                RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(keyValuePair.Key), keyValuePair.Value - buffedResPel);
                RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(keyValuePair.Key), buffedResPel, (string)null, true);
                PlayerInventoryService.IncreaseValue((ResourcesType)keyValuePair.Key, keyValuePair.Value);
            }

            System.GC.Collect();
        }

        protected override void RollbackPrediction()
        {
            // Each step reverses one step of PredictClient, using the stored amounts rather than
            // recomputing them.
            PlayerInventoryService.IncreaseValueRange(predictedCosts);
            PlayerService.AddMyPlayerXp(-predictedXp, null);
            OutskirtsModel.SetOutskirtsXp(PlayerService.MyPlayerId == playerId, OutskirtsType.Market, MarketService.MarketXp - predictedMp);

            foreach (KeyValuePair<int, int> keyValuePair in predictedResourceEarnings)
            {
                PlayerInventoryService.DecreaseValue((ResourcesType)keyValuePair.Key, keyValuePair.Value);
            }
        }

        protected override void HandleError(FulfillContractResponse message, StatusCode statusType)
        {
            GGLog.LogWarning("Could not fulfil a contract: "+statusType, LogMessageType.Contracts);
            PlayerInfoServerAction.Send(playerId);
            ContractsInfoServerAction.Send(playerId, farmId, null, null);
            // The failure callback is dispatched here with the status the server returned.
            FailureCallback.Dispatch(statusType);
        }

        public override void HandleLostRequest()
        {
            ContractsInfoServerAction.Send(playerId, farmId, null, null);
            InventoryInfoServerAction.Send(playerId);
            PlayerInfoServerAction.Send(playerId);
            // The outcome is unknown, so all three kinds of state are fetched again and callers
            // receive InvalidAction as a failure.
            FailureCallback.Dispatch(StatusCode.InvalidAction);
        }

        public static void Send(int contractId, int farmId, Action<int> successCallback, Action<StatusCode> failCallback = null)
        {
            NetworkService.Request(new FulfillContractServerAction(contractId, farmId, successCallback, failCallback));
        }

    }
}
