// Part of the game server stand-in: event packages. Sending the dog (BuyDogPackage 313) pushes the
// GrantReward 340 the state's "GrantReward" list holds for that packageId with sourceId PACKAGE;
// taking the doubled reward (ConsumeDogPackageBonus 314) pushes the ones with sourceId BONUS, buying
// a balloon offer (ConsumeBalloon 331) those with sourceId BALLOON and the balloon's id as packageId.
// The rewards come from the state; the real server's draw is a game rule. A popped balloon (PopBalloon
// 332) is the state's, or the one BalloonId names (console: balloon ID). Consuming pending items
// (ConsumePendingInventory 312) answers the totals of the state's entries for those transfer ids.
// League seasons: the start times of the state's league events (EventInfo) count from the server's
// start, and EventInfo answers them counted from now, as the real server does; a season that starts
// later (e.g. the coop league after the player league) is running once its time has come.
// The doghouse (OutskirtsInfo's outskirt 5) holds its treat points as its amount; collecting free treats
// (ExchangeFreeTreatPoints 359) spends them, answering the doghouse so and the premium treats (235)
// InventoryInfo lists plus those collected; OutskirtsInfo then answers the doghouse with the points spent.
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The balloon content id a pop hands out; 0: the state's PopBalloon answer as it is.</summary>
        public int BalloonId { get; set; }

        private readonly DateTime eventClockStart = DateTime.UtcNow;

        /// <summary>Seconds the league seasons run ahead of the server's clock (a test lets a season pass).</summary>
        public int SeasonsAhead { get; set; }

        private const int DoghouseOutskirt = 5, PremiumTreats = 235;
        private bool treatPointsSpent;

        private IMessage EventAnswer(IMessage request)
        {
            switch (request)
            {
                case ExchangeFreeTreatPointsRequest r:
                    treatPointsSpent = true;
                    var treats = jsonParser.Parse<InventoryInfoResponse>(state.GetProperty("InventoryInfo").GetRawText()).Resource.FirstOrDefault(i => i.TypeId == PremiumTreats);
                    return new ExchangeFreeTreatPointsResponse { DogOutSkirt = Outskirts().Outskirt.First(o => o.TypeId == DoghouseOutskirt),
                        Product = new ItemParam { TypeId = PremiumTreats, Amount = (treats?.Amount ?? 0) + r.Amount } };
                case OutskirtsInfoRequest _ when treatPointsSpent:
                    return Outskirts();
                case EventInfoRequest _ when state.TryGetProperty("EventInfo", out var events):
                    var info = jsonParser.Parse<EventInfoResponse>(events.GetRawText());
                    int now = (int)(DateTime.UtcNow - eventClockStart).TotalSeconds + SeasonsAhead;
                    foreach (var league in info.LeagueEvent.Concat(info.CoopLeagueEvent).Concat(info.CollectEvent)) league.StartTime -= now;
                    return info;
                case PopBalloonRequest _ when BalloonId != 0:
                    var pop = jsonParser.Parse<PopBalloonResponse>(state.GetProperty("PopBalloon").GetRawText());
                    pop.Info.BalloonContentId = BalloonId;
                    return pop;
                case BuyDogPackageRequest r:
                    PushGrant(r.PackageId, "PACKAGE");
                    return null;
                case ConsumeDogPackageBonusRequest _:
                    PushGrant(null, "BONUS");
                    return null;
                case ConsumeBalloonRequest r:
                    PushGrant(r.BalloonContentId, "BALLOON");
                    return null;
                case ConsumePendingInventoryRequest r when state.TryGetProperty("ConsumePendingInventory", out var consumed):
                    // The totals the state's entries give for the consumed transfers.
                    var totals = new ConsumePendingInventoryResponse();
                    foreach (var entry in consumed.EnumerateArray())
                        if (r.TransferId.Contains(entry.GetProperty("transferId").GetInt64())) totals.MergeFrom(jsonParser.Parse<ConsumePendingInventoryResponse>(entry.GetRawText()));
                    return totals;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Pushes the state's section named after a command (e.g. "UpdateLeagueEvent") as that
        /// command's response, as the real server does when league points change; of a list, the
        /// entry at that index (e.g. a PlayerLeagueInfo with another league). Console: pushstate NAME [INDEX].
        /// </summary>
        public void PushFromState(string command, int entry = 0)
        {
            var code = Enum.Parse<CommandCode>(command, true);
            if (!state.TryGetProperty(code.ToString(), out var section) || !messageTypes.TryGetValue(code + "Response", out var type)) return;
            if (section.ValueKind == JsonValueKind.Array) section = section[entry];
            var push = new Response { StatusCode = StatusCode.Ok, Data = jsonParser.Parse(section.GetRawText(), type).ToByteString() };
            PushResponse((int)code, push);
        }

        /// <summary>The state's OutskirtsInfo, the doghouse's treat points spent once free treats were collected.</summary>
        private OutskirtsInfoResponse Outskirts()
        {
            var info = jsonParser.Parse<OutskirtsInfoResponse>(state.GetProperty("OutskirtsInfo").GetRawText());
            foreach (var outskirt in info.Outskirt.Where(o => o.TypeId == DoghouseOutskirt && treatPointsSpent)) outskirt.Amount = 0;
            return info;
        }

        private void PushGrant(int? packageId, string source)
        {
            if (!state.TryGetProperty("GrantReward", out var grants)) return;
            foreach (var grant in grants.EnumerateArray())
            {
                if (packageId != null && grant.GetProperty("packageId").GetInt32() != packageId || grant.GetProperty("sourceId").GetString() != source) continue;
                PushAfterAnswer(CommandCode.GrantReward, jsonParser.Parse<GrantRewardResponse>(grant.GetRawText()));
            }
        }

        /// <summary>Pushes the message as that command's response shortly after the answer to the request at hand.</summary>
        private void PushAfterAnswer(CommandCode code, IMessage message)
        {
            var push = new Response { StatusCode = StatusCode.Ok, Data = message.ToByteString() };
            _ = Task.Delay(100).ContinueWith(_ => PushResponse((int)code, push));
        }
    }
}
