// Part of the game server stand-in: store receipts. A receipt sent for verification (the store's
// purchase JSON with "orderId" and "productId") becomes an open transaction until the client
// finishes it; one that is not such JSON answers responseCode 1. Open transactions are listed as
// {"transactionId": orderId, "packageName": productId}. It credits nothing: that is the real
// server's game rule.
// Packages: consuming a package (ConsumePackage 311) pushes the GrantReward 340 the state's
// "GrantReward" list holds for that packageId with sourceId PACKAGE (e.g. a mystery chest's
// rewards), if any, after the answer.
// Subscriptions: mapping a store subscription to the player (MapPlayerSubscription 307) pushes the
// state's "SubscriptionChangeInfo" (71) after the answer, each entry with the mapped receipt's id
// as its orderId.
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        private readonly List<(string id, string json)> openTransactions = new List<(string, string)>();
        private int finishedTransactions;

        private IMessage PaymentAnswer(IMessage request)
        {
            lock (openTransactions)
            {
                switch (request)
                {
                    case VerifyPaymentReceiptRequest r:
                        string orderId, productId;
                        try
                        {
                            using var receipt = JsonDocument.Parse(r.Receipt);
                            orderId = receipt.RootElement.GetProperty("orderId").GetString();
                            productId = receipt.RootElement.GetProperty("productId").GetString();
                        }
                        catch (System.Exception e) when (e is JsonException || e is KeyNotFoundException || e is System.InvalidOperationException)
                        {
                            return new VerifyPaymentReceiptResponse { ResponseCode = 1, PhpResponse = "invalid receipt" };
                        }
                        if (openTransactions.All(t => t.id != orderId))
                            openTransactions.Add((orderId, JsonSerializer.Serialize(new { transactionId = orderId, packageName = productId })));
                        return new VerifyPaymentReceiptResponse();
                    case OpenTransactionListRequest _:
                        var list = new OpenTransactionListResponse();
                        list.Transactions.AddRange(openTransactions.Select(t => t.json));
                        return list;
                    case FinishTransactionRequest r:
                        if (openTransactions.RemoveAll(t => t.id == r.TransactionId) > 0) finishedTransactions++;
                        return new FinishTransactionResponse { NumberOfPaymentsYet = finishedTransactions };
                    case MapPlayerSubscriptionRequest r:
                        if (state.TryGetProperty("SubscriptionChangeInfo", out var change))
                        {
                            var changed = jsonParser.Parse<SubscriptionChangeInfoResponse>(change.GetRawText());
                            foreach (var subscription in changed.ChangedSubscription) subscription.OrderId = r.ReceiptId;
                            PushAfterAnswer(CommandCode.SubscriptionChangeInfo, changed);
                        }
                        return null;
                    case ConsumePackageRequest r:
                        PushGrant(r.PackageId, "PACKAGE");
                        return null;
                    default:
                        return null;
                }
            }
        }

        private void PushResponse(int commandId, Response response)
        {
            NetworkStream[] all;
            lock (clients) all = clients.ToArray();
            foreach (var stream in all) Send(stream, commandId, response);
            Log($"pushed {(CommandCode)commandId} to {all.Length} client(s)");
        }
    }
}
