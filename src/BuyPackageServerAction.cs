/*
 * Buys a number of one balancing-defined package from the server and predicts the cost locally
 * first. The constructor resolves the package definition once. PredictClient deducts each cost
 * entry times the count and, for package id 34, changes the dog treat counter. RollbackPrediction
 * undoes what was predicted, guided by the shared costTaken flag. On success the bought packages
 * are added to the local package store; on error a purchase-info request for the same package id
 * is sent.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class BuyPackageServerAction : AServerAction<BuyPackageRequest, BuyPackageResponse>
    {
        private readonly packageType packageType;
        private readonly int amount;
        private readonly int eventId;
        /// <summary>
        /// Set by PredictClient and read by RollbackPrediction, so a refund happens only if a
        /// deduction did.
        /// </summary>
        private bool costTaken;

        /// <summary>
        /// Passed as the event id by the Send overload that takes none.
        /// </summary>
        private const int kNoEventId = 0;

        private BuyPackageServerAction(int packageId, int amount, int eventId, Action successCallback, Action<StatusCode> failCallback) : base(successCallback, failCallback)
        {
            this.amount = amount;
            this.eventId = eventId;
            this.packageType = BalancingDataService.GetBalancingData<packageType>(packageId);
        }
        
        public override int CommandId => 310;

        protected override void PredictClient()
        {
            // For package 34 the cost is deducted only once the Doghouse action limit is reached;
            // every other package always pays. Example: a cost entry of 10 gold with amount 3
            // deducts 30.
            costTaken = packageType.Id != 34 || PlayerService.IsActionLimitReached(LimitedActionType.Doghouse);
            if (costTaken)
            {
                for (var i = 0; i < packageType.cost.Length; i++)
                {
                    var cost = packageType.cost[i];
                    PlayerInventoryService.DecreaseValue((ResourcesType)cost.resourceId, cost.amount * amount);
                }
            }

            // Runs whether or not the cost was taken, and the rollback reverses it the same way.
            if (packageType.id == 34)
            {
                DogService.ChangeDogTreatCounter(amount);
            }
        }

        protected override void RollbackPrediction()
        {
            // Refunds the cost only when PredictClient took it.
            if (costTaken)
            for (var i = 0; i < packageType.cost.Length; i++)
            {
                var cost = packageType.cost[i];
                PlayerInventoryService.IncreaseValue((ResourcesType) cost.resourceId, cost.amount * amount);
            }

            if (packageType.id == 34)
            {
                DogService.ChangeDogTreatCounter(-amount);
            }
        }

        public override void HandleLostRequest()
        {

        }

        public override IMessage CreateRequestMessage()
        {
            return new BuyPackageRequest
            {
                PlayerId = PlayerService.MyPlayerId,
                PackageId = packageType.id,
                Amount = amount,
                EventId = eventId
            };
        }

        protected override void HandleResponse(BuyPackageResponse message)
        {
            PackageService.AddPackage(packageType, amount);
        }

        protected override void HandleError(BuyPackageResponse message, StatusCode statusType)
        {
            PackagePurchaseInfoServerAction.Send(new List<int>
            {
                packageType.Id
            });
        }

        public static void Send(int packageId, int amount, int eventId, Action successCallback = null, Action<StatusCode> failCallback = null)
        {
            NetworkService.Request(new BuyPackageServerAction(packageId, amount, eventId, successCallback, failCallback), false);
        }

        public static void Send(int packageId, int amount, Action successCallback = null, Action<StatusCode> failCallback = null)
        {
            Send(packageId, amount, kNoEventId, successCallback, failCallback);
        }
    }
}
