/*
 * Skips a contract by paying rubies, or with zero rubies as a limited ad-based skip. The payment,
 * and the ad-limit usage when the amount is zero, are applied in PredictClient and reversed in
 * RollbackPrediction. The response's contract list replaces the local one. A lost request fetches
 * player info and contract info again so both the balance and the list resync. Errors are only
 * logged.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class SkipDismissContractServerAction : AServerAction<SkipContractRequest, SkipContractResponse>
    {
        private readonly int contractId;
        private readonly long playerId;
        private readonly int farmId;
        /// <summary>
        /// The ruby price sent to the server; zero marks a skip paid by an ad.
        /// </summary>
        private readonly int goldAmount;

        private SkipDismissContractServerAction(long playerId, int farmId, int contractId, int goldAmount, Action successCallback, Action<StatusCode> failureCallback)
            : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.contractId = contractId;
            this.goldAmount = goldAmount;
            this.farmId = farmId;
        }

        public override int CommandId => 277;

        protected override void PredictClient()
        {
            // The deduction happens even when goldAmount is zero, in which case it changes
            // nothing.
            PlayerInventoryService.DecreaseValue(ResourcesType.Rubies, goldAmount);
            
            // Only a free skip uses up one ContractSkipAd action; paid skips leave that limit
            // alone.
            if (goldAmount == 0)
            {
                PlayerService.AddUsageOnActionLimit(LimitedActionType.ContractSkipAd);
            }
        }

        protected override void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValue(ResourcesType.Rubies, goldAmount);
            
            if (goldAmount == 0)
            {
                // Mirrors PredictClient, so the ad usage is returned only for free skips.
                PlayerService.ReduceUsageOnActionLimit(LimitedActionType.ContractSkipAd);
            }
        }

        public override IMessage CreateRequestMessage()
        {
            return new SkipContractRequest
            {
                PlayerId = playerId,
                FarmId = farmId,
                ContractId = contractId,
                ItemId = 2,
                Amount = goldAmount
            };
        }

        protected override void HandleResponse(SkipContractResponse message) {
            // The response's contract list for the farm replaces the local one, as with dismissal.
            MarketService.ReplaceContracts(message.FarmId, ContractUtil.ParseContractData(message.FarmId, message.Contract));
        }

        protected override void HandleError(SkipContractResponse message, StatusCode statusType)
        {
            GGLog.LogWarning("Could not skip the contract: "+statusType, LogMessageType.Contracts);
        }

        /// <summary>
        /// Both the ruby balance and the contract list may be stale, so both are requested again.
        /// </summary>
        public override void HandleLostRequest()
        {
            PlayerInfoServerAction.Send(playerId);
            ContractsInfoServerAction.Send(playerId, farmId, null, null);
        }

        public static void Send(long playerId, int farmId, int contractId, int goldAmount, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new SkipDismissContractServerAction(playerId, farmId, contractId, goldAmount, successCallback, failureCallback));
        }
    }
}
