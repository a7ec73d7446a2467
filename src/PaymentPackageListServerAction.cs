/*
 * Requests the payment package list for a player and payment provider and forwards the server's
 * error code and package JSON to FarmPaymentService. The service hears back on both an error and a
 * response, though not on a lost request. The action retries on reconnect and suppresses the
 * general error dialog.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
  public class PaymentPackageListServerAction : AServerAction<PaymentPackageListRequest, PaymentPackageListResponse>
  {
    private readonly ulong playerId;
    private readonly string paymentProvider;

    public PaymentPackageListServerAction()
    {
    }

    private PaymentPackageListServerAction(ulong playerId, string paymentProvider)
    {
      this.playerId = playerId;
      this.paymentProvider = paymentProvider;
      RetryOnReconnect = true;
      ShowGeneralErrorDialog = false;
    }

    public override int CommandId
    {
      get
      {
        return (int)ClientRequestType.GetPaymentPackageList;
      }
    }

    public override IMessage CreateRequestMessage()
    {
      return new PaymentPackageListRequest
      {
        PlayerId = playerId,
        PaymentProvider = paymentProvider
      };
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    protected override void HandleError(PaymentPackageListResponse message, StatusCode statusType)
    {
      GGLog.LogWarning("PPL had error", LogMessageType.Network);
      // On error the package list is passed as null, alongside whatever ErrorCode the message
      // carries.
      FarmPaymentService.NotifyAboutPaymentPackageListResponse(message.ErrorCode, null);
    }

    protected override void HandleResponse(PaymentPackageListResponse message)
    {
      FarmPaymentService.NotifyAboutPaymentPackageListResponse(message.ErrorCode, message.PackageListJson);
    }

    public override void HandleLostRequest()
    {
    }

    public static void Send(ulong playerId, string paymentProvider)
    {
      NetworkService.Request(new PaymentPackageListServerAction(playerId, paymentProvider));
    }
  }
}
