/*
 * Asks the server for a player's open transactions with one payment provider and passes them to
 * FarmPaymentService as a list of strings. The action is marked to retry on reconnect. An error
 * response is only logged, so FarmPaymentService is notified only when a response arrives.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
  public class OpenTransactionListServerAction : AServerAction<OpenTransactionListRequest, OpenTransactionListResponse>
  {
    private readonly ulong playerId;
    private readonly string paymentProvider;

    public OpenTransactionListServerAction()
    {
    }

    private OpenTransactionListServerAction(ulong playerId, string paymentProvider)
    {
      this.playerId = playerId;
      this.paymentProvider = paymentProvider;
      RetryOnReconnect = true;
    }

    public override int CommandId
    {
      get
      {
        return (int)ClientRequestType.OpenTransactionList;
      }
    }

    public override IMessage CreateRequestMessage()
    {
      return new OpenTransactionListRequest
      {
        PlayerId        = playerId,
        PaymentProvider = paymentProvider
      };
    }

    protected override void PredictClient()
    {
    }

    protected override void RollbackPrediction()
    {
    }

    protected override void HandleError(OpenTransactionListResponse message, StatusCode statusType)
    {
      GGLog.LogWarning("OTL had error", LogMessageType.Network);
    }

    protected override void HandleResponse(OpenTransactionListResponse message)
    {
      // A non-zero ResponseCode is logged but not treated as failure; the list is still delivered.
      if (message.ResponseCode != 0)
      {
        GGLog.LogWarning("OpenTransactionListServerAction received ResponseCode != OK, responseCode: " + message.ResponseCode, LogMessageType.Payment);
      }

      // A null Transactions collection gives a count of 0, so the service still receives an empty,
      // non-null list.
      var max = (message.Transactions?.Count ?? 0);
      var list = new List<string>(max);
      for (int i = 0; i < max; i++)
      {
        // Copying into a new List gives FarmPaymentService its own list rather than the message's
        // collection.
        var transaction = message.Transactions?[i];
        list.Add(transaction);
      }
      
      FarmPaymentService.NotifyAboutOpenTransactionListResponse(list);
    }

    public override void HandleLostRequest()
    {
    }

    public static void Send(ulong playerId, string paymentProvider)
    {
      NetworkService.Request(new OpenTransactionListServerAction(playerId, paymentProvider));
    }
  }
}
