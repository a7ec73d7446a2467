/*
 * Donates coins and rubies, counted in stacks, to the player's coop. The action carries only the
 * stack counts. SetUpRollbackActions turns those counts into a predicted resource cost and a
 * predicted grant of coop funds. Each prediction is paired with a selector that reads the server's
 * actual value from the reply. HandleResponse and the other hooks are empty.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Convert = System.Convert;

namespace PELSALIA.AoK {
    public class DonateToCoopServerAction : AServerAction<DonateToCoopRequest, DonateToCoopResponse> {
        private readonly long playerId;
        private readonly long coopId;
        private readonly int softCurrencyStack;
        private readonly int hardCurrencyStack;

        public DonateToCoopServerAction(Action successCallback, Action<StatusCode> failureCallback, long playerId, long coopId, int softCurrencyStack, int hardCurrencyStack) : base(successCallback, failureCallback) {
            this.playerId = playerId;
            this.coopId = coopId;
            this.softCurrencyStack = softCurrencyStack;
            this.hardCurrencyStack = hardCurrencyStack;
        }

        public override int CommandId {
            get { return 163; }
        }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new DonateToCoopRequest {
                PlayerId = this.playerId,
                CoopId = this.coopId,
                SoftCurrencyStack = this.softCurrencyStack,
                HardCurrencyStack = this.hardCurrencyStack
            };
        }

        /// <summary>
        /// Example: 2 soft stacks cost 2 × coopFundsDollarPerStack coins and add 2 ×
        /// GetDollarToFund() funds, converted to a long. Hard stacks work the same way with rubies
        /// and the gold constants. A count of zero or less adds neither cost nor funds.
        /// </summary>
        protected override IList<IRollbackServerAction> SetUpRollbackActions() {
            var cost = new List<ResourceChangeVO>();
            var grant = new List<ResourceChangeVO>(1);

            long fundsGranted = 0;

            if(this.softCurrencyStack > 0) {
                cost.Add(new ResourceChangeVO(ResourcesType.Coins, this.softCurrencyStack * BalancingDataService.Constants.coopFundsDollarPerStack));
                fundsGranted += Convert.ToInt64(this.softCurrencyStack * BuffProvider.GetDollarToFund());
            }
            if(this.hardCurrencyStack > 0) {
                cost.Add(new ResourceChangeVO(ResourcesType.Rubies, this.hardCurrencyStack * BalancingDataService.Constants.coopFundsGoldPerStack));
                fundsGranted += Convert.ToInt64(this.hardCurrencyStack * BuffProvider.GetGoldToFund());
            }

            // The funds grant is always added, even when both counts are zero and the grant is 0.
            grant.Add(new ResourceChangeVO(ResourcesType.CoopFunds, fundsGranted));

            // Both selectors cast the reply directly, so they expect a DonateToCoopResponse. The
            // server's FundsGranted is wrapped as a single item parameter.
            return new IRollbackServerAction[] {
                new CostRollbackAction(cost, msg => ((DonateToCoopResponse)msg).Cost),
                new GrantCoopResourcesRollbackAction(grant, msg => new[] { new ItemParam { Amount = ((DonateToCoopResponse)msg).FundsGranted, TypeId = 74 } })
            };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(DonateToCoopResponse message, StatusCode statusType) { }

        protected override void HandleResponse(DonateToCoopResponse message) { }

        public override void HandleLostRequest() { }

        /// <summary>
        /// Stack counts are sent as given, and both callbacks are optional.
        /// </summary>
        public static void Send(long playerId, long coopId, int softCurrencyStack, int hardCurrencyStack, Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new DonateToCoopServerAction(successCallback, failureCallback, playerId, coopId, softCurrencyStack, hardCurrencyStack));
        }
    }
}
