// Part of the game server stand-in: the player's buildings, each with its type and stage, kept for the
// demolish refund: at first those of the state's own FarmInfo (its entry without a playerId), then each
// building a construct or unstore answers; finishing an upgrade (FinishUpgrade) raises its stage.
// Demolishing one (Demolish 110) answers the state's "Demolish" entry for its type and stage: the refund
// the game's building data gives that stage.
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        private Dictionary<int, BuildingParam> buildings;

        private Dictionary<int, BuildingParam> Buildings => buildings ??= state.GetProperty("FarmInfo").EnumerateArray()
            .Where(f => !f.TryGetProperty("playerId", out _)).SelectMany(f => f.GetProperty("buildings").EnumerateArray())
            .Select(b => jsonParser.Parse<BuildingParam>(b.GetRawText())).ToDictionary(b => b.Id);

        private IMessage BuildingAnswer(IMessage request)
        {
            lock (Buildings)
            {
                switch (request)
                {
                    case FinishUpgradeRequest r when Buildings.TryGetValue(r.BuildingId, out var upgraded):
                        upgraded.Stage++;
                        return null;
                    case DemolishRequest r:
                        var demolished = Buildings.GetValueOrDefault(r.BuildingId);
                        return (demolished != null ? FromState(CommandCode.Demolish, DemolishResponse.Descriptor, demolished) : null) ?? new DemolishResponse();
                    default:
                        return null;
                }
            }
        }

        /// <summary>Keeps the building a construct or unstore answers.</summary>
        private void KeepBuilding(IMessage response)
        {
            if (response.Descriptor.FindFieldByName("building")?.Accessor.GetValue(response) is BuildingParam building && building.Id != 0)
                lock (Buildings) Buildings[building.Id] = building;
        }
    }
}
