// Part of the game server stand-in: goods and contracts. Selling and buying goods answer the
// earnings and costs the state's "prices" list for that item (per piece, {"sell": {typeId, amount},
// "buy": {...}}) times the request's amount. Fulfilling a contract answers the earnings the state's
// ContractInfo entry lists for it; fulfil, dismiss and skip answer the farm's contracts as
// ContractInfo lists them and the market as OutskirtsInfo lists it. A dismissed contract is
// answered in its entry's "dismissed" form (waiting, no reward) until a skip; nothing else changes.
using System.Linq;
using System.Text.Json;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        private const int MarketOutskirt = 2;
        private readonly System.Collections.Generic.HashSet<int> dismissedContracts = new System.Collections.Generic.HashSet<int>();

        private IMessage MarketAnswer(IMessage request)
        {
            switch (request)
            {
                case SellProductsRequest r:
                    var sold = new SellProductsResponse();
                    if (Price(r.ItemId, "sell", r.Amount) is ItemParam earning) sold.Earnings.Add(earning);
                    return sold;
                case BuyProductsRequest r:
                    var bought = new BuyProductsResponse();
                    if (Price(r.ItemId, "buy", r.Amount) is ItemParam cost) bought.Cost.Add(cost);
                    return bought;
                case FulfillContractRequest r:
                    var fulfilled = new FulfillContractResponse { FarmId = r.FarmId, Market = Market() };
                    var contracts = Contracts(r.FarmId);
                    fulfilled.Contract.AddRange(contracts.Select(c => jsonParser.Parse<ContractParam>(c.GetRawText())));
                    foreach (var c in contracts.Where(c => c.GetProperty("contractId").GetInt32() == r.ContractId && c.TryGetProperty("earnings", out _)))
                        fulfilled.Earnings.AddRange(c.GetProperty("earnings").EnumerateArray().Select(e => jsonParser.Parse<ItemParam>(e.GetRawText())));
                    return fulfilled;
                case DismissContractRequest r:
                    lock (dismissedContracts) dismissedContracts.Add(r.ContractId);
                    var dismissed = new DismissContractResponse { FarmId = r.FarmId };
                    dismissed.Contract.AddRange(Contracts(r.FarmId).Select(c => jsonParser.Parse<ContractParam>(c.GetRawText())));
                    return dismissed;
                case SkipContractRequest r:
                    lock (dismissedContracts) dismissedContracts.Remove(r.ContractId);
                    var skipped = new SkipContractResponse { FarmId = r.FarmId };
                    skipped.Contract.AddRange(Contracts(r.FarmId).Select(c => jsonParser.Parse<ContractParam>(c.GetRawText())));
                    return skipped;
                default:
                    return null;
            }
        }

        private ItemParam Price(int itemId, string kind, long amount)
        {
            if (!state.TryGetProperty("prices", out var prices) || !prices.TryGetProperty(itemId.ToString(), out var item) || !item.TryGetProperty(kind, out var price)) return null;
            return new ItemParam { TypeId = price.GetProperty("typeId").GetInt32(), Amount = price.GetProperty("amount").GetInt64() * amount };
        }

        private JsonElement[] Contracts(int farmId)
        {
            if (!state.TryGetProperty("ContractInfo", out var farms)) return new JsonElement[0];
            var farm = farms.EnumerateArray().FirstOrDefault(f => f.GetProperty("farmId").GetInt32() == farmId);
            if (farm.ValueKind != JsonValueKind.Object || !farm.TryGetProperty("contract", out var list)) return new JsonElement[0];
            lock (dismissedContracts)
                return list.EnumerateArray().Select(c => dismissedContracts.Contains(c.GetProperty("contractId").GetInt32()) && c.TryGetProperty("dismissed", out var d) ? d : c).ToArray();
        }

        private OutskirtParam Market()
        {
            if (state.TryGetProperty("OutskirtsInfo", out var info) && info.TryGetProperty("outskirt", out var list))
                foreach (var o in list.EnumerateArray())
                    if (o.GetProperty("typeId").GetInt32() == MarketOutskirt) return jsonParser.Parse<OutskirtParam>(o.GetRawText());
            return new OutskirtParam { TypeId = MarketOutskirt };
        }
    }
}
