/*
 * Requests the current contract list for one farm and replaces the local contracts with what the
 * server returns. It predicts nothing, so there is nothing to roll back. Errors only log a
 * warning, and a lost request is ignored because the action retries on reconnect. Other contract
 * actions send this request to resync after failures.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class ContractsInfoServerAction : AServerAction<ContractInfoRequest, ContractInfoResponse>
    {
        private readonly long playerId;
        private readonly int farmId;


        private ContractsInfoServerAction(long playerId, int farmId, Action successCallback, Action<StatusCode> failureCallback)
            : base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.farmId = farmId;
            // Retrying on reconnect means a dropped connection does not leave the contract list
            // stale, which is why HandleLostRequest can stay empty.
            RetryOnReconnect = true;
        }
        
        public override int CommandId => 56;

        protected override void PredictClient()
        {
            
        }

        protected override void RollbackPrediction()
        {
           
        }

        public override IMessage CreateRequestMessage()
        {
            return new ContractInfoRequest
            {
                PlayerId = playerId,
                FarmId = farmId
            };
        }

        protected override void HandleResponse(ContractInfoResponse message) {
            // The farm id is taken from the response rather than the request, and the whole
            // contract list for that farm is replaced.
            MarketService.ReplaceContracts(message.FarmId, ContractUtil.ParseContractData(message.FarmId, message.Contract));
        }

        protected override void HandleError(ContractInfoResponse message, StatusCode statusType)
        {
            GGLog.LogWarning("Could not get the contracts info: "+statusType, LogMessageType.Contracts);
        }
        /// <summary>
        /// The farm defaults to the main farm, and both callbacks are optional.
        /// </summary>
        public static void Send(long playerId, int farmId = (int)Generated.Balancing.FarmsType.MainFarm, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new ContractsInfoServerAction(playerId, farmId, successCallback, failureCallback));
        }

        public override void HandleLostRequest()
        {
        }
    }
}
