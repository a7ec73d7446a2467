/*
 * Sends the current player id and a list of offer characteristic ids to the server. It hands the
 * returned offers to OfferTrackerService.SetAllOffersTracked. The player id is read in Send when
 * the action is created, and the optional callbacks go to the base class.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace PELSALIA.AoK
{
  public class PaymentEntryInfoServerAction : AServerAction<PaymentEntryInfoRequest, PaymentEntryInfoResponse>
  {
    /// <summary>
    /// Kept as the caller's list and read only when CreateRequestMessage runs.
    /// </summary>
    private readonly IList<int> offerCharacteristicIds;
    private readonly long myPlayerId;

    private PaymentEntryInfoServerAction(IList<int> offerCharacteristicIds,
                                         long myPlayerId,
                                         System.Action successCallback,
                                         System.Action<StatusCode> failedCallback)
      : base(successCallback, failedCallback)
    {
      this.offerCharacteristicIds = offerCharacteristicIds;
      this.myPlayerId = myPlayerId;
    }

    public override int CommandId
    {
      get { return (int)ClientRequestType.GetPaymentEntryInfo; }
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    public override void HandleLostRequest()
    {
    }

    public override IMessage CreateRequestMessage()
    {
      // The cast to IEnumerable<int> makes the collection initializer call the repeated field's
      // Add overload that takes a sequence, so every id is appended in list order.
      var message = new PaymentEntryInfoRequest
        {
          PlayerId              = myPlayerId,
          OfferCharacteristicId = { (IEnumerable<int>)offerCharacteristicIds }
        };
      return message;
    }

    protected override void HandleResponse(PaymentEntryInfoResponse message)
    {
      OfferTrackerService.SetAllOffersTracked(message.Offers);
    }

    protected override void HandleError(PaymentEntryInfoResponse message, StatusCode statusType)
    {
    }

    public static void Send(IList<int> offerCharacteristicIds, System.Action successCallback = null, System.Action<StatusCode> failedCallback = null)
    {
      NetworkService.Request(new PaymentEntryInfoServerAction(offerCharacteristicIds, PlayerService.MyPlayerId, successCallback, failedCallback));
    }
  }
}
