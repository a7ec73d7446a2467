/*
 * Requests the farm event list for one player and hands each event group in the reply, converted
 * by a builder, to the matching service. Send is the only way to create the action, since the
 * constructor is private; it queues the request with NetworkService, and the base class calls
 * CreateRequestMessage and later HandleResponse. HandleResponse runs seven handlers in a fixed
 * order, each reading one or two repeated fields of the response. The prediction, rollback, error
 * and lost-request hooks are empty, so a failed request leaves every service's data as it was.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System.Collections.Generic;
using System;

namespace PELSALIA.AoK
{
    public class FarmEventInfoServerAction : AServerAction<EventInfoRequest, EventInfoResponse>
    {
        private readonly long playerId;
        
        private FarmEventInfoServerAction(long playerId, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback){
            this.playerId = playerId;
            // Every instance is built here, so every farm event info request has RetryOnReconnect
            // enabled.
            this.RetryOnReconnect = true;
        }

        public override int CommandId => 55;

        public override IMessage CreateRequestMessage() {
            return new EventInfoRequest() {
                PlayerId = this.playerId
            };
        }

        protected override void PredictClient() {
        }

        protected override void RollbackPrediction() {
        }

        protected override void HandleError(EventInfoResponse message, StatusCode statusType) {
        }
        /// <summary>
        /// Each handler writes to a different service and reads only the response, so no handler
        /// depends on another's output; an exception in one would stop the handlers after it.
        /// </summary>
        protected override void HandleResponse(EventInfoResponse message) {
            HandleCollectionEvent(message);
            HandleLeagueEvent(message);
            HandleExpansionDiscountEvent(message);
            HandlePurchasePointEvent(message);
            HandleTraderEvent(message);
            HandleProjectBuffEvent(message);
            HandlePremiumDiscountEvent(message);
        }

        /// <summary>
        /// Builds one TraderEventData per TraderEvent entry in response order. When the field is
        /// null or empty the array stays null, so TraderEventService.Initialize receives null
        /// rather than an empty array; it is called in every case.
        /// </summary>
        private static void HandleTraderEvent(EventInfoResponse message)
        {
            TraderEventData[] traderEventData = null;
            if (message.TraderEvent != null && message.TraderEvent.Count > 0)
            {
                traderEventData = new TraderEventData[message.TraderEvent.Count];
                for (int i = 0; i < traderEventData.Length; i++)
                {
                    EventParam eventParam = message.TraderEvent[i];
                    traderEventData[i] = TraderEventBuilder.Build(eventParam);
                }
            }
            TraderEventService.Initialize(traderEventData);
        }
        
        /// <summary>
        /// Collection events are built with the same LeagueEventBuilder as regular leagues; the
        /// list is sized to the entry count up front.
        /// </summary>
        private static void HandleCollectionEvent(EventInfoResponse message) {
            var collectEvent = message.CollectEvent;
            List<LeagueEventData> localData = new List<LeagueEventData>(collectEvent.Count);
            for(int i = 0; i < collectEvent.Count; ++i) {
                LeagueEventParam param = collectEvent[i];
                LeagueEventData data = LeagueEventBuilder.Build(param);
                localData.Add(data);
            }
            CollectionLeagueService.Initialize(localData);
            // The running collection league's level and points come with the league info for its event.
            if (CollectionLeagueService.GetRunningLeagueForPlayer() is {} collectionLeague) PlayerLeagueInfoServerAction.Send(collectionLeague.Id);
        }

        /// <summary>
        /// Solo and co-op league events go into one list, solo entries first, so LeagueService gets
        /// both kinds in a single Initialize call. Example: 2 league and 1 co-op entries give a
        /// list of 3 with the co-op event at index 2.
        /// </summary>
        private static void HandleLeagueEvent(EventInfoResponse message) {
            var leagueEvent = message.LeagueEvent;
            var coopLeagueEvent = message.CoopLeagueEvent;
            List<LeagueEventData> localData = new List<LeagueEventData>(leagueEvent.Count + coopLeagueEvent.Count);
            for(int i = 0; i < leagueEvent.Count; ++i) {
                LeagueEventParam param = leagueEvent[i];
                LeagueEventData data = LeagueEventBuilder.Build(param);
                localData.Add(data);
            }
            
            for(int i = 0; i < coopLeagueEvent.Count; ++i) {
                LeagueEventParam param = coopLeagueEvent[i];
                LeagueEventData data = LeagueEventBuilder.Build(param);
                localData.Add(data);
            }
            LeagueService.Initialize(localData);
        }

        /// <summary>
        /// Same rule as the trader handler: a null or empty OutskirtDiscountEvent gives a null
        /// array, and OutskirtDiscountService.Initialize is always called.
        /// </summary>
        private static void HandlePremiumDiscountEvent(EventInfoResponse message) {
            OutskirtDiscountEventData[] outskirtDiscountData = null;
            if (message.OutskirtDiscountEvent != null && message.OutskirtDiscountEvent.Count > 0) {
                outskirtDiscountData = new OutskirtDiscountEventData[message.OutskirtDiscountEvent.Count];
                for (int index = 0; index < outskirtDiscountData.Length; index++) {
                    EventParam param = message.OutskirtDiscountEvent[index];
                    outskirtDiscountData[index] = OutskirtDiscountEventBuilder.Build(param);
                }
            }

            OutskirtDiscountService.Initialize(outskirtDiscountData);
        }
        
        /// <summary>
        /// Unlike the trader and outskirt handlers, a null field skips the service call, so
        /// ExpansionService keeps its earlier discount data; an empty list instead passes a
        /// zero-length array.
        /// </summary>
        private static void HandleExpansionDiscountEvent(EventInfoResponse message)
        {
            if (message.ExpansionDiscountEvent != null)
            {
                ExpansionDiscountEventData[] discountEventData = new ExpansionDiscountEventData[message.ExpansionDiscountEvent.Count];
                for (int index = 0; index < message.ExpansionDiscountEvent.Count; index++)
                {
                    EventParam param = message.ExpansionDiscountEvent[index];
                    discountEventData[index] = ExpansionDiscountEventBuilder.Build(param);
                }
                ExpansionService.SetDiscountEventData(discountEventData);
            }
        }
        
        /// <summary>
        /// A null field leaves the purchase point service untouched.
        /// PurchasePointEventBuilder.Build returns null when it finds no matching difficulty level,
        /// so the array can hold null entries.
        /// </summary>
        private static void HandlePurchasePointEvent(EventInfoResponse message) {
            if (message.PurchasePointsEvent != null) {
                PurchasePointEventData[] purchasePointData = new PurchasePointEventData[message.PurchasePointsEvent.Count];
                for (int index = 0; index < message.PurchasePointsEvent.Count; index++) {
                    EventParam param = message.PurchasePointsEvent[index];
                    purchasePointData[index] = PurchasePointEventBuilder.Build(param);
                }

                PurchasePointEventService.Initialize(purchasePointData);
            }
        }

        /// <summary>
        /// Same null rule as the purchase point handler: without CoopProjectBuff the service keeps
        /// its earlier data.
        /// </summary>
        private static void HandleProjectBuffEvent(EventInfoResponse message) {
            if(message.CoopProjectBuff != null) {
                CoopProjectBonusEventData[] coopProjectBonusData = new CoopProjectBonusEventData[message.CoopProjectBuff.Count];
                for(int index = 0; index < message.CoopProjectBuff.Count; index++) {
                    EventParam param = message.CoopProjectBuff[index];
                    coopProjectBonusData[index] = CoopProjectBonusEventBuilder.Build(param);
                }

                CoopProjectBonusEventService.Initialize(coopProjectBonusData);
            }
        }

        public override void HandleLostRequest() {
        }

        /// <summary>
        /// Also called by PurchasePointEventModel when a purchase point event becomes active; both
        /// callbacks default to null.
        /// </summary>
        public static void Send(long playerId, Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new FarmEventInfoServerAction(playerId, successCallback, failureCallback));
        }
    }
}
