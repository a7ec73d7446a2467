// Stand-in for the game's servers: the client gateway (HTTP status text), the game server socket
// and its protocol. A plain stand-in, not a rebuilt server: it has no game rules. Info commands
// answer from the player state in PlayerState.json, every other command answers Ok with a response
// of the matching type whose fields that also exist on the request are copied from it. It pushes
// nothing unasked. No chat server: the game talks to chat only while the player is in a coop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The text the gateway answers: production, approval, outdated, prodmaintenance, approvalmaintenance.</summary>
        public string GatewayStatus { get; set; } = "production";

        /// <summary>The asset version a login answers with (a client with an older one must restart).</summary>
        public int AssetVersion { get; set; }

        private static readonly Dictionary<string, MessageDescriptor> messageTypes = typeof(Request).Assembly.GetTypes()
            .Where(t => t.Name.EndsWith("Reflection"))
            .Select(t => t.GetProperty("Descriptor")?.GetValue(null) as FileDescriptor)
            .Where(f => f != null && f.Package == "")
            .SelectMany(f => f.MessageTypes)
            .ToDictionary(m => m.Name);

        // Commands whose request or response type is not named after the command (the client's
        // server actions send these types under these ids).
        private static readonly Dictionary<CommandCode, (string request, string response)> renamed = new Dictionary<CommandCode, (string, string)>
        {
            { CommandCode.SubscriptionChangeInfo, ("SubscriptionInfo", "SubscriptionChangeInfo") },
            { CommandCode.ExpandFarmResource, ("ExpandFarmResource", "ExpandFarmGold") },
            { CommandCode.StartUpgradeGold, ("StartUpgradeGold", "StartUpgradeResource") },
            { CommandCode.NextOffersCheat, ("ResetOfferCharacteristicsCheat", "ResetOfferCharacteristicsCheat") },
        };

        private static readonly JsonParser jsonParser = new JsonParser(JsonParser.Settings.Default.WithIgnoreUnknownFields(true));

        private readonly JsonElement state;
        private int lastId = 1000;
        private readonly List<NetworkStream> clients = new List<NetworkStream>();
        private TcpListener listener;
        private HttpListener gateway;

        public Server(string statePath = null)
        {
            statePath ??= Path.Combine(AppContext.BaseDirectory, "PlayerState.json");
            state = JsonDocument.Parse(File.ReadAllText(statePath)).RootElement.Clone();
            PlayerId = state.GetProperty("player").GetProperty("playerId").GetInt64();
        }

        /// <summary>The id a login answers: the state's, or the one the console sets (playerid ID; an even id is in the battle intro's test group).</summary>
        public long PlayerId { get; set; }

        /// <summary>Opens the game socket on 127.0.0.1:gamePort and the gateway on 127.0.0.1:gatewayPort.</summary>
        public void Start(int gamePort = 444, int gatewayPort = 8080)
        {
            listener = new TcpListener(IPAddress.Loopback, gamePort);
            listener.Start();
            _ = AcceptLoop(listener);
            gateway = new HttpListener();
            gateway.Prefixes.Add($"http://127.0.0.1:{gatewayPort}/");
            gateway.Start();
            _ = GatewayLoop(gateway);
            Log($"game server on 127.0.0.1:{gamePort}, gateway on 127.0.0.1:{gatewayPort}");
        }

        public void Stop()
        {
            listener?.Stop();
            if (gateway != null && gateway.IsListening) gateway.Close();
            lock (clients)
            {
                foreach (var stream in clients) stream.Close();
                clients.Clear();
            }
        }

        /// <summary>Sends a Response with this status and sequence number 0 to every connected client.</summary>
        public void Push(StatusCode status, int commandId = 0)
        {
            var response = new Response { StatusCode = status };
            NetworkStream[] all;
            lock (clients) all = clients.ToArray();
            foreach (var stream in all) Send(stream, commandId, response);
            Log($"pushed {status} as command {commandId} to {all.Length} client(s)");
        }

        /// <summary>Runs one console line; returns false on quit.</summary>
        public bool Command(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "pushstate" when parts.Length > 1:
                    PushFromState(parts[1], parts.Length > 2 && int.TryParse(parts[2], out int entry) ? entry : 0);
                    break;
                case "invite" when parts.Length > 2 && long.TryParse(parts[1], out long coopId):
                    Invite(coopId, parts[2]);
                    break;
                case "chat" when parts.Length > 3 && long.TryParse(parts[1], out long room) && long.TryParse(parts[2], out long member):
                    PostChat(room, member, string.Join(" ", parts.Skip(3)));
                    break;
                case "gateway" when parts.Length > 1:
                    GatewayStatus = parts[1];
                    Log("gateway status " + GatewayStatus);
                    break;
                case "playerid" when parts.Length > 1 && long.TryParse(parts[1], out long id):
                    PlayerId = id;
                    Log("player id " + PlayerId);
                    break;
                case "balloon" when parts.Length > 1 && int.TryParse(parts[1], out int balloon):
                    BalloonId = balloon;
                    Log("balloon " + BalloonId);
                    break;
                case "assetversion" when parts.Length > 1 && int.TryParse(parts[1], out int version):
                    AssetVersion = version;
                    Log("asset version " + AssetVersion);
                    break;
                case "push" when parts.Length > 1 && Enum.TryParse(parts[1], true, out StatusCode status):
                    int command = 0;
                    if (parts.Length > 2 && !int.TryParse(parts[2], out command) && Enum.TryParse(parts[2], true, out CommandCode code)) command = (int)code;
                    Push(status, command);
                    break;
                default:
                    Log("commands: gateway <status> | assetversion <n> | balloon <id> | playerid <id> | push <StatusCode> [command] | pushstate <command> [index] | invite <coopId> <hostName> | chat <coopId> <playerId> <text> | quit");
                    break;
            }
            return true;
        }

        private async Task AcceptLoop(TcpListener tcp)
        {
            while (true)
            {
                TcpClient client;
                try { client = await tcp.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            var stream = client.GetStream();
            lock (clients) clients.Add(stream);
            Log("client connected");
            var head = new byte[4];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(head, 0, 4);
                    var frame = new byte[ReadInt(head, 0)];
                    await stream.ReadExactlyAsync(frame, 0, frame.Length);
                    int commandId = ReadInt(frame, 0);
                    var request = Request.Parser.ParseFrom(frame, 4, frame.Length - 4);
                    var data = Answer(commandId, request.Data, out var status);
                    Send(stream, commandId, new Response { SequenceNumber = request.SequenceNumber, StatusCode = status, Data = data });
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException)
            {
            }
            finally
            {
                lock (clients) clients.Remove(stream);
                client.Close();
                Log("client disconnected");
            }
        }

        private ByteString Answer(int commandId, ByteString data, out StatusCode status)
        {
            status = StatusCode.Ok;
            var code = (CommandCode)commandId;
            string name = Enum.IsDefined(code) ? code.ToString() : commandId.ToString();
            var (requestName, responseName) = renamed.TryGetValue(code, out var names) ? names : (name, name);
            messageTypes.TryGetValue(requestName + "Request", out var requestType);
            messageTypes.TryGetValue(responseName + "Response", out var responseType);
            Log($"<- {commandId} {name}");
            if (responseType == null) return ByteString.Empty;
            var request = requestType?.Parser.ParseFrom(data);
            var response = CoopAnswer(code, request, ref status) ?? PaymentAnswer(request) ?? TraderAnswer(request) ?? EventAnswer(request) ?? MarketAnswer(request) ?? QuestAnswer(request) ?? BuildingAnswer(request) ?? FromState(code, responseType, request) ?? responseType.Parser.ParseFrom(ByteString.Empty);
            // The request fills the answer's empty fields, but not the doghouse a free-treat collect answers (its spent points stay 0).
            if (request != null && !(response is ExchangeFreeTreatPointsResponse)) CopyMatchingFields(request, response);
            AnswerAsMe(request, response);
            KeepBuilding(response);
            return response.ToByteString();
        }

        /// <summary>
        /// The state's part for this command: login and register get the player id and token,
        /// PlayerInfo the "player" section (another player's: its PlayerProfileInfo entry), other commands the section named after them (for a
        /// list, the entry whose fields match the request's, see Matches). Null when the state has none.
        /// </summary>
        private IMessage FromState(CommandCode code, MessageDescriptor responseType, IMessage request)
        {
            string json;
            if (code == CommandCode.Login || code == CommandCode.Register)
                json = JsonSerializer.Serialize(new { playerId = PlayerId, authToken = state.GetProperty("authToken").GetString(), assetVersion = AssetVersion });
            else if (code == CommandCode.PlayerInfo)
            {
                // Another account (after an account switch): its entry in the PlayerProfileInfo list.
                var other = request is PlayerInfoRequest info && info.PlayerId != 0 && info.PlayerId != PlayerId && state.TryGetProperty("PlayerProfileInfo", out var profiles)
                    ? profiles.EnumerateArray().FirstOrDefault(e => Matches(e, request)) : default;
                json = other.ValueKind == JsonValueKind.Object ? other.GetRawText() : state.GetProperty("player").GetRawText();
            }
            else if (state.TryGetProperty(code.ToString(), out var section))
            {
                if (section.ValueKind == JsonValueKind.Array)
                {
                    section = section.EnumerateArray().FirstOrDefault(e => Matches(e, request));
                    if (section.ValueKind != JsonValueKind.Object) return null;
                }
                json = section.GetRawText();
            }
            else return null;
            // A state answer that creates something (a building) takes a fresh id where it says "$newId".
            if (json.Contains("\"$newId\"")) json = json.Replace("\"$newId\"", System.Threading.Interlocked.Increment(ref lastId).ToString());
            var message = jsonParser.Parse(json, responseType);
            // Facebook friends: only those the client asked about (by Facebook id).
            if (request is FacebookFriendInfoRequest asked && message is FacebookFriendInfoResponse friends)
            {
                var known = friends.Friend.Where(f => asked.FriendId.Contains(f.FacebookId)).ToList();
                friends.Friend.Clear();
                friends.Friend.Add(known);
            }
            return message;
        }

        /// <summary>
        /// True when each field of the entry that the request also has holds the request's value (farmId for
        /// FarmInfo, playerId for PlayerProfileInfo, accessToken for FacebookConnectInfo, ...).
        /// </summary>
        private static bool Matches(JsonElement entry, IMessage request)
        {
            if (entry.ValueKind != JsonValueKind.Object) return false;
            foreach (var property in entry.EnumerateObject())
            {
                var field = request?.Descriptor.FindFieldByName(property.Name);
                if (field == null || field.IsRepeated || field.FieldType == FieldType.Message) continue;
                if (!string.Equals(property.Value.ToString(), field.Accessor.GetValue(request)?.ToString(), StringComparison.OrdinalIgnoreCase)) return false;
            }
            return true;
        }

        // Response fields filled from a request field of another name: the account a connect links is the one asked for.
        private static readonly Dictionary<string, string> sameAs = new Dictionary<string, string> { { "connectedPlayerId", "playerIdToConnect" } };

        /// <summary>Fills each response field still at its default from the request field of the same name and type.</summary>
        private static void CopyMatchingFields(IMessage from, IMessage to)
        {
            foreach (var field in to.Descriptor.Fields.InDeclarationOrder())
            {
                var source = from.Descriptor.FindFieldByName(field.Name) ??
                             (sameAs.TryGetValue(field.Name, out var other) ? from.Descriptor.FindFieldByName(other) : null);
                // A sub-message the state already gives (e.g. the production a start answers with)
                // takes the request's same-named fields too.
                if (source == null && field.FieldType == FieldType.Message && !field.IsRepeated && field.Accessor.GetValue(to) is IMessage part)
                {
                    CopyMatchingFields(from, part);
                    continue;
                }
                bool integers = IsInteger(source?.FieldType) && IsInteger(field.FieldType) && !field.IsRepeated;
                if (source == null || source.FieldType != field.FieldType && !integers || source.IsRepeated != field.IsRepeated ||
                    source.FieldType == FieldType.Message && source.MessageType != field.MessageType ||
                    source.FieldType == FieldType.Enum && source.EnumType != field.EnumType)
                {
                    continue;
                }
                if (field.IsRepeated)
                {
                    var target = (IList)field.Accessor.GetValue(to);
                    if (target.Count == 0)
                        foreach (var item in (IList)source.Accessor.GetValue(from)) target.Add(item);
                }
                else if (IsDefault(field.Accessor.GetValue(to)))
                {
                    var value = source.Accessor.GetValue(from);
                    field.Accessor.SetValue(to, integers ? Convert.ChangeType(value, field.Accessor.GetValue(to).GetType()) : value);
                }
            }
        }

        private static bool IsInteger(FieldType? type) =>
            type == FieldType.Int32 || type == FieldType.Int64 || type == FieldType.UInt32 || type == FieldType.UInt64;

        private static bool IsDefault(object value) => value switch
        {
            null => true,
            string s => s.Length == 0,
            ByteString b => b.IsEmpty,
            IMessage _ => false,
            _ => value.Equals(Activator.CreateInstance(value.GetType())),
        };

        private static void Send(NetworkStream stream, int commandId, Response response)
        {
            var payload = response.ToByteArray();
            var frame = new byte[8 + payload.Length];
            WriteInt(frame, 0, 4 + payload.Length);
            WriteInt(frame, 4, commandId);
            payload.CopyTo(frame, 8);
            lock (stream)
            {
                try { stream.Write(frame, 0, frame.Length); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            }
        }

        private async Task GatewayLoop(HttpListener http)
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = await http.GetContextAsync(); }
                catch (Exception) { return; }
                if (context.Request.Url.AbsolutePath == "/chat" && context.Request.IsWebSocketRequest) { _ = ServeChat(context); continue; }
                string path = context.Request.Url.AbsolutePath;
                bool isGateway = path.StartsWith("/clientgateway");
                string text = isGateway ? GatewayStatus : path == "/blog" && state.TryGetProperty("blog", out var blog) ? blog.GetString()
                    : path.StartsWith("/highscore/") ? Highscore(path.Substring(11), context.Request.QueryString, context.Response) : null;
                var body = Encoding.UTF8.GetBytes(text ?? "not found");
                context.Response.StatusCode = text != null ? 200 : 404;
                context.Response.ContentType = isGateway ? "text/plain" : "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                Log($"http {context.Request.Url.PathAndQuery} -> {context.Response.StatusCode}");
            }
        }

        /// <summary>
        /// The highscore service from the state's "highscore" lists (one per type, e.g. "player/experience"):
        /// "type?position=P&amp;pageSize=N" gives the entries from position P on (total count in the highscoreSize
        /// header), "type/positionByName/NAME" the entry of that name. Null (404) when there is none.
        /// </summary>
        private string Highscore(string path, System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response)
        {
            int byName = path.IndexOf("/positionByName/", StringComparison.Ordinal);
            string type = byName < 0 ? path : path.Substring(0, byName);
            if (!state.TryGetProperty("highscore", out var lists) || !lists.TryGetProperty(type, out var list)) return null;
            var entries = list.EnumerateArray().Select(e => type.StartsWith("player/") ? AsMe(e) : e).ToList();
            if (byName >= 0)
            {
                string name = Uri.UnescapeDataString(path.Substring(byName + 16));
                var hit = entries.FirstOrDefault(e => e.GetProperty("name").GetString() == name);
                return hit.ValueKind == JsonValueKind.Object ? hit.GetRawText() : null;
            }
            int.TryParse(query["position"], out int position);
            if (!int.TryParse(query["pageSize"], out int pageSize)) pageSize = entries.Count;
            response.AddHeader("highscoreSize", entries.Count.ToString());
            return "[" + string.Join(",", entries.Where(e => e.GetProperty("position").GetInt32() >= position).Take(pageSize).Select(e => e.GetRawText())) + "]";
        }

        private static int ReadInt(byte[] bytes, int offset) =>
            bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];

        private static void WriteInt(byte[] bytes, int offset, int value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        private static void Log(string text) => Console.WriteLine("[server] " + text);

        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? args[0] : null);
            server.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!server.Command(line)) break;
            }
            // Standard input closed (started in the background): keep serving.
            if (line == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            server.Stop();
        }
    }
}
