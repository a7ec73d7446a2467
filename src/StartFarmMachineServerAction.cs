/*
 * Sends the start farm machine command to the server with the player, machine type, fuel resource
 * and amount. Callers go through Send, which creates the action and hands it to NetworkService.
 * The fuel cost is registered as a rollback action that reads the actual cost from the response. A
 * successful response merges the returned buff into BuffService while keeping existing buffs.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class StartFarmMachineServerAction :
        AServerAction<StartFarmMachineRequest, StartFarmMachineResponse>
    {
        private readonly long playerId;
        private readonly OutskirtsType farmMachineType;
        private readonly ResourcesType resourcesType;
        private readonly int resourceAmount;
        private ResourceChangeVO[] prediction;


        /// <summary>
        /// Private, so Send is the only way to create and dispatch the action.
        /// </summary>
        private StartFarmMachineServerAction(long playerId, OutskirtsType farmMachineType,
            ResourcesType resourcesType, int resourceAmount, Action successCallback,
            Action<StatusCode> failureCallback) :
            base(successCallback, failureCallback)
        {
            this.playerId = playerId;
            this.farmMachineType = farmMachineType;
            this.resourcesType = resourcesType;
            this.resourceAmount = resourceAmount;
        }


        public override int CommandId => 358;


        protected override void PredictClient()
        {
        }


        protected override void RollbackPrediction()
        {
        }


        protected override IList<IRollbackServerAction> SetUpRollbackActions()
        {
            // The expected cost is the requested fuel amount. The lambda returns the response's
            // Cost, or null when the message is not a StartFarmMachineResponse.
            return new IRollbackServerAction[]
            {
                new CostRollbackAction(new[] { new ResourceChangeVO(this.resourcesType, this.resourceAmount) },
                    (message) =>
                    {
                        StartFarmMachineResponse areaProgressPackageResponse =
                            message as StartFarmMachineResponse;

                        return areaProgressPackageResponse == null ? null : areaProgressPackageResponse.Cost;
                    })
            };
        }


        public override void HandleLostRequest()
        {
        }


        public override IMessage CreateRequestMessage()
        {
            // Enum values are sent as their integer ids.
            return new StartFarmMachineRequest
            {
                FarmMachineId = (int)this.farmMachineType,
                FuelId = (int)this.resourcesType,
                Amount = this.resourceAmount,
                PlayerId = this.playerId
            };
        }


        protected override void HandleResponse(StartFarmMachineResponse message)
        {
            BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
        }


        protected override void HandleError(StartFarmMachineResponse message, StatusCode statusType)
        {
        }


        public static void Send(long playerId, OutskirtsType farmMachineType, ResourcesType resourcesType,
            int resourceAmount, Action successCallback, Action<StatusCode> failureCallback)
        {
            NetworkService.Request(new StartFarmMachineServerAction(playerId,
                farmMachineType, resourcesType, resourceAmount, successCallback, failureCallback),
                false);
        }
    }
}
