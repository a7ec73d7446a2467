/*
 * Asks the server to dismiss one contract on a farm. It makes no client prediction. The response
 * carries the farm's new contract list, which replaces the local one. If the request is lost, a
 * fresh contract info request is sent so the client does not keep showing a contract that may
 * already be gone on the server. Errors are only logged.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class DismissContractServerAction : AServerAction<DismissContractRequest, DismissContractResponse>
    {
        private readonly int contractId;
        private readonly long playerId;
        private readonly int farmId;
        
        private DismissContractServerAction(long playerId, int farmId, int contractId, Action successCallback, Action<StatusCode> failureCallback)
            : base(successCallback, failureCallback)
        {
            this.contractId = contractId;
            this.playerId = playerId;
            this.farmId = farmId;
        }

        /// <summary>
        /// Command number this action is sent under.
        /// </summary>
        public override int CommandId => 276;

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new DismissContractRequest
            {
                ContractId = contractId,
                PlayerId = playerId,
                FarmId = farmId
            };
        }

        protected override void HandleResponse(DismissContractResponse message) {
            // The response holds the full contract list after dismissal, and it goes through the
            // same parsing as the contract info response.
            MarketService.ReplaceContracts(message.FarmId, ContractUtil.ParseContractData(message.FarmId, message.Contract));
        }

        protected override void HandleError(DismissContractResponse message, StatusCode statusType)
        {
            GGLog.LogWarning("Could not dismiss the contract: "+statusType, LogMessageType.Contracts);
        }

        /// <summary>
        /// Whether the dismissal took effect is unknown, so the contract list is fetched again
        /// instead of being guessed.
        /// </summary>
        public override void HandleLostRequest()
        {
            ContractsInfoServerAction.Send(playerId, farmId, null, null);
        }

        public static void Send(long playerId, int farmId, int contractId, Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new DismissContractServerAction(playerId, farmId, contractId, successCallback, failureCallback));
        }
    }
}
