// Part of the game server stand-in: the trader event. Buying a package that is one of TraderInfo's
// offers (BuyPackage 310) counts as a purchase of that offer, and TraderInfo 438 answers each
// offer's boughtAmount from those counts. The purchase that leaves every offer at its maxPurchases
// adds TraderInfo's "fulfilled" pending item (the final reward) and pushes PendingInventoryInfo 60,
// which answers the state's pending items (with that one) less those consumed (ConsumePendingInventory 312).
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        private readonly Dictionary<int, int> boughtOffers = new Dictionary<int, int>();
        private readonly HashSet<long> consumedTransfers = new HashSet<long>();
        private bool traderFulfilled;

        private IMessage TraderAnswer(IMessage request)
        {
            lock (boughtOffers)
            {
                switch (request)
                {
                    case BuyPackageRequest r when Trader() is TraderInfoResponse trader && trader.Trade.Any(t => t.OfferId == r.PackageId):
                        boughtOffers[r.PackageId] = boughtOffers.GetValueOrDefault(r.PackageId) + r.Amount;
                        if (traderFulfilled || Trader().Trade.Any(t => t.BoughtAmount < t.MaxPurchases)) return null;
                        traderFulfilled = true;
                        PushAfterAnswer(CommandCode.PendingInventoryInfo, Pending());
                        return null;
                    case TraderInfoRequest _:
                        return Trader();
                    case PendingInventoryInfoRequest _:
                        return Pending();
                    case ConsumePendingInventoryRequest r:
                        consumedTransfers.UnionWith(r.TransferId);
                        return null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>The state's TraderInfo with each offer's boughtAmount; null when the state has none.</summary>
        private TraderInfoResponse Trader()
        {
            if (!state.TryGetProperty("TraderInfo", out var section)) return null;
            var info = jsonParser.Parse<TraderInfoResponse>(section.GetRawText());
            foreach (var trade in info.Trade) trade.BoughtAmount = boughtOffers.GetValueOrDefault(trade.OfferId);
            return info;
        }

        private PendingInventoryInfoResponse Pending()
        {
            var info = state.TryGetProperty("PendingInventoryInfo", out var section) ? jsonParser.Parse<PendingInventoryInfoResponse>(section.GetRawText()) : new PendingInventoryInfoResponse();
            if (traderFulfilled && state.GetProperty("TraderInfo").TryGetProperty("fulfilled", out var fulfilled))
                info.Pending.Add(jsonParser.Parse<PendingInventoryParam>(fulfilled.GetRawText()));
            var open = info.Pending.Where(p => !consumedTransfers.Contains(p.TransferId)).ToList();
            info.Pending.Clear();
            info.Pending.Add(open);
            return info;
        }
    }
}
