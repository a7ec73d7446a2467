/*
 * Tells the server that a store transaction for a player and payment provider is finished, and
 * reports the outcome to FarmPaymentService. Send builds the action through the private
 * constructor and queues it with NetworkService. The error and response handlers both notify
 * FarmPaymentService, passing a success flag.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
  public class FinishTransactionServerAction : AServerAction<FinishTransactionRequest, FinishTransactionResponse>
  {
    private readonly ulong playerId;
    private readonly string paymentProvider;
    private readonly string transactionId;

    public FinishTransactionServerAction()
    {
    }

    private FinishTransactionServerAction(ulong playerId, string paymentProvider, string transactionId)
    {
      this.playerId = playerId;
      this.paymentProvider = paymentProvider;
      this.transactionId = transactionId;
    }

    public override int CommandId
    {
      get
      {
        return (int)ClientRequestType.FinishTransaction;
      }
    }

    public override IMessage CreateRequestMessage()
    {
      return new FinishTransactionRequest
      {
        PlayerId = playerId,
        PaymentProvider = paymentProvider,
        TransactionId = transactionId
      };
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    /// <summary>
    /// Reports false so the payment service learns that finishing failed; a lost request triggers
    /// no notification at all.
    /// </summary>
    protected override void HandleError(FinishTransactionResponse message, StatusCode statusType)
    {
      GGLog.LogWarning("FTA had error", LogMessageType.Network);
      FarmPaymentService.NotifyAboutFinishTransactionResponse(false);
    }

    protected override void HandleResponse(FinishTransactionResponse message)
    {
      // Only a count of exactly 1 fires the first-purchase tracking event, so responses for later
      // payments skip it.
      if (message.NumberOfPaymentsYet == 1)
      {
        AppsFlyerService.FirstPurchase();
      }
      FarmPaymentService.NotifyAboutFinishTransactionResponse(true);
    }

    public override void HandleLostRequest()
    {
    }

    public static void Send(ulong playerId, string paymentProvider, string transactionId)
    {
      NetworkService.Request(new FinishTransactionServerAction(playerId, paymentProvider, transactionId));
    }
  }
}
