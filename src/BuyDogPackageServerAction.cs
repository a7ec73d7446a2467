/*
 * Sends a dog package purchase to the server and mirrors its cost on the client before the reply
 * arrives. PredictClient decides whether the free doghouse use applies and records that in
 * usingFreeTreat. RollbackPrediction, HandleResponse and HandleError all read that flag
 * afterwards, so prediction has to run before any of them. Only package ids 34 and 50 change
 * client state; any other id is sent to the server with no local change.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;

namespace PELSALIA.AoK
{
    using Protobuf = PELSALIA.AoK.Generated.Protobuf;
    using Balancing = PELSALIA.AoK.Generated.Balancing;

    public class BuyDogPackageServerAction : AServerAction<BuyDogPackageRequest, BuyDogPackageResponse>
    {
        private const int kCommandId = 313;

        private readonly long playerId;

        private readonly int packageId;

        /// <summary>
        /// Set only in PredictClient and read by every later step, so its value always reflects the
        /// limit check made at prediction time, not at reply time.
        /// </summary>
        private bool usingFreeTreat;

        private BuyDogPackageServerAction(int packageId, Action successCallback, Action<Protobuf.StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            playerId = PlayerService.MyPlayerId;
            this.packageId = packageId;
        }

        public override int CommandId => kCommandId;

        protected override void PredictClient()
        {
            // Package 34 is free while the Doghouse limit is not reached; otherwise it costs one
            // Tickets. Both paths add one to the dog treat counter.
            if (packageId == 34)
            {
                usingFreeTreat = !PlayerService.IsActionLimitReached(Protobuf.LimitedActionType.Doghouse);
                if (!usingFreeTreat)
                {
                    PlayerInventoryService.DecreaseValue(Balancing.ResourcesType.Tickets, 1);
                }

                DogService.ChangeDogTreatCounter(1);
            }
            else if (packageId == 50)
            {
                // Package 50 has no free path and always costs one TicketsPremium.
                PlayerInventoryService.DecreaseValue(Balancing.ResourcesType.TicketsPremium, 1);
            }
        }

        protected override void RollbackPrediction()
        {
            // Undoes PredictClient step by step: a ticket is refunded only when one was taken, and
            // the treat counter goes back down by one.
            if (packageId == 34)
            {
                if (!usingFreeTreat)
                {
                    PlayerInventoryService.IncreaseValue(Balancing.ResourcesType.Tickets, 1);
                }

                DogService.ChangeDogTreatCounter(-1);
            }
            else if (packageId == 50)
            {
                PlayerInventoryService.IncreaseValue(Balancing.ResourcesType.TicketsPremium, 1);
            }
        }

        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new BuyDogPackageRequest()
            {
                PlayerId = playerId,
                PackageId = packageId,
            };
        }

        protected override void HandleResponse(BuyDogPackageResponse message)
        {
            // The free use is counted against the Doghouse limit only once the server has accepted
            // the purchase, so a failed request never uses it up.
            if (usingFreeTreat)
            {
                PlayerService.AddUsageOnActionLimit(Protobuf.LimitedActionType.Doghouse);
            }

            DogService.DogUsageSuccessful();
        }

        protected override void HandleError(BuyDogPackageResponse message, Protobuf.StatusCode statusType)
        {
            // These two codes mean the local limit data no longer matched the server's, so a fresh
            // limited-action info request is sent to bring it back in line.
            if (usingFreeTreat && (statusType == Protobuf.StatusCode.LimitReached || statusType == Protobuf.StatusCode.NotEnoughResources))
            {
                LimitedActionInfoServerAction.Send();
            }
        }

        /// <summary>
        /// Hides the base Send; the player id is read in the constructor, at the time of the call.
        /// </summary>
        public new static void Send(int packageId, Action successCallback = null, Action<Protobuf.StatusCode> failureCallback = null)
        {
            NetworkService.Request(new BuyDogPackageServerAction(packageId, successCallback, failureCallback));
        }
    }
}
