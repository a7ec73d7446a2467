/*
 * Plain value struct holding one subscription's order id, type, end time, stage and latest update
 * event.
 */
namespace PELSALIA.AoK
{
    public struct SubscriptionData
    {
        public string OrderId;
        public int TypeId;
        public float EndTimeStamp;
        public Generated.Protobuf.SubscriptionUpdateEvent LastUpdateEvent;
        public int SubscriptionStage;
    }
}
