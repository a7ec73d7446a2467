/*
 * Sends a player id, a receipt id and the shop it came from to the server as a subscription
 * mapping request. The only constructor is private, so instances come from Send, which queues the
 * action with NetworkService. The response is ignored and an error is only logged as a warning.
 * Nothing in this class reacts to the result beyond that.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
  public class MapPlayerSubscriptionServerAction : AServerAction<MapPlayerSubscriptionRequest, MapPlayerSubscriptionResponse>
  {
    private readonly long          playerId;
    private readonly string        receiptId;
    private readonly PELSALIA.AoK.Generated.Protobuf.Shop currentShop;

    private MapPlayerSubscriptionServerAction(long playerId, string receiptId, PELSALIA.AoK.Generated.Protobuf.Shop currentShop)
    {
      this.playerId   = playerId;
      this.receiptId  = receiptId;
      this.currentShop = currentShop;
    }

    public override int CommandId
    {
      get { return (int)ClientRequestType.MapPlayerSubscription;}
    }

    public override IMessage CreateRequestMessage()
    {
      return new MapPlayerSubscriptionRequest
        {
          PlayerId  = playerId,
          ReceiptId = receiptId,
          Shop      = currentShop,
        };
    }

    protected override void PredictClient() { }

    protected override void RollbackPrediction() { }

    protected override void HandleError(MapPlayerSubscriptionResponse message, StatusCode statusType)
    {
      GGLog.LogWarning("MapPlayerSubscriptionServerAction had error", LogMessageType.Network);
    }

    protected override void HandleResponse(MapPlayerSubscriptionResponse message)
    {
    }

    public override void HandleLostRequest() { }

    public static void Send(long playerId, string receiptId, PELSALIA.AoK.Generated.Protobuf.Shop currentShop)
    {
      NetworkService.Request(new MapPlayerSubscriptionServerAction(playerId, receiptId, currentShop));
    }
  }
}
