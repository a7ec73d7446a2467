// Part of the game server stand-in: the coops (alliances) and the coop chat.
// Coops: a plain store of the state's "coops" list (CoopParam fields, plus "members" as CoopMemberParam
// and "chat" as chat Messages). The coop commands read and change it: list, search by name, info,
// members, found, edit, join, leave, kick, change rank; founding with a name another coop has answers
// NameInUse. The player's coop id (state "player.coopId") follows found/join/leave; a player the coop's
// "invited" list names joins with the rank given there (else as member, 2). Player profiles carry the coop and its level.
// Invitations of the player: none at the start; `invite <coopId> <hostName>` (another player invites now)
// stores one and pushes PlayerInviteInfo 198; rejecting (PlayerCancelInvite) or joining that coop drops it,
// a reject pushes the emptied PlayerInviteInfo (the client's only way to learn it is gone).
// Village: each coop's "funds" (coop funds, resource 74) and "improvements" (improvement id -> level) answer
// CoopInventoryInfo and CoopImprovementInfo. A donation adds the stacks times the state's "coopFundsPerStack"
// (soft, hard). Buying an improvement takes the state's "BuyCoopImprovement" entry for its next level, a buff the
// "BuyCoopBuff" entry for the improvement (none while the coop holds it at level 0: InvalidLevel); both take their cost
// from the funds (too few: NotEnoughResources).
// Projects: StartCoopProject takes the state's "StartCoopProject" entry for the type and difficulty (the project with
// its remaining time and tasks, "required" task amounts, "coopXp") as the coop's running project; CoopInfo and
// CoopProjectInfo answer it with the time left (one that ran out or completed is then dropped), StopCoopProject drops
// it. CoopProjectTypeInfo answers the coop's completions per type, which AddCoopProjectCompletionsCheat raises.
// A collected product (CollectProductsCheat) adds to the running project's task of that item; it and
// AdjustCoopProjectTimeCheat push CoopProjectInfo; once every task holds its required amount the project is
// completed and the coop, given the entry's coopXp, is pushed as CoopInfo.
// Coop XP: kept in the coop. AddCoopXpCheat adds its XP, or for its levels raises the XP to that of as many levels
// higher (at most the last), and answers the XP and the level. A coop's level is the number of levels whose XP (the
// state's "coopLevelXp", from level 1 on) it has.
// Chat: a WebSocket at /chat on the gateway port. Each binary message is command id, message id, status
// code (4-byte big-endian each), then the protobuf payload. Answers repeat the message id with status
// 200; a post is pushed (message id 0) as NewMessageInChatRoomNotice 454 to every client in that room.
// `chat <coopId> <playerId> <text>` posts as that member (another player writing now).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.Generated.Protobuf.Chat;

namespace GameServer
{
    public partial class Server
    {
        private sealed class Coop
        {
            public CoopParam Param;
            public List<CoopMemberParam> Members = new List<CoopMemberParam>();
            public List<Message> Chat = new List<Message>();
            public List<CoopMemberParam> Invited = new List<CoopMemberParam>();
            public long Funds;
            public Dictionary<int, int> Improvements = new Dictionary<int, int>();
            public List<CoopProjectTypeParam> ProjectTypes = new List<CoopProjectTypeParam>();
            public CoopProjectParam Project;
            public DateTime ProjectEnd;
            public JsonElement ProjectEntry;
        }

        private List<Coop> coops;
        private long myCoopId;
        private readonly List<CoopInviteParam> invites = new List<CoopInviteParam>();
        private readonly List<(WebSocket socket, long[] room)> chatClients = new List<(WebSocket, long[])>();

        private List<Coop> Coops
        {
            get
            {
                if (coops != null) return coops;
                coops = new List<Coop>();
                var player = state.GetProperty("player");
                myCoopId = player.TryGetProperty("coopId", out var id) ? id.GetInt64() : 0;
                if (state.TryGetProperty("coops", out var list))
                    foreach (var entry in list.EnumerateArray())
                    {
                        var coop = new Coop { Param = jsonParser.Parse<CoopParam>(entry.GetRawText()) };
                        if (entry.TryGetProperty("members", out var members))
                            coop.Members.AddRange(members.EnumerateArray().Select(m => jsonParser.Parse<CoopMemberParam>(m.GetRawText())));
                        if (entry.TryGetProperty("invited", out var invited))
                            coop.Invited.AddRange(invited.EnumerateArray().Select(m => jsonParser.Parse<CoopMemberParam>(m.GetRawText())));
                        if (entry.TryGetProperty("funds", out var funds)) coop.Funds = funds.GetInt64();
                        if (entry.TryGetProperty("improvements", out var levels))
                            foreach (var level in levels.EnumerateObject()) coop.Improvements[int.Parse(level.Name)] = level.Value.GetInt32();
                        if (entry.TryGetProperty("chat", out var chat))
                            coop.Chat.AddRange(chat.EnumerateArray().Select(m => jsonParser.Parse<Message>(m.GetRawText())));
                        coops.Add(coop);
                    }
                return coops;
            }
        }

        private Coop FindCoop(long id) => Coops.FirstOrDefault(c => c.Param.Id == id);

        private CoopMemberParam Me(int role)
        {
            var player = state.GetProperty("player");
            return new CoopMemberParam
            {
                PlayerId = PlayerId, Name = player.GetProperty("name").GetString(), Role = role,
                Xp = player.TryGetProperty("xp", out var xp) ? xp.GetInt64() : 0,
            };
        }

        /// <summary>The answer of a coop command from the coop store; null for other commands.</summary>
        private IMessage CoopAnswer(CommandCode code, IMessage request, ref StatusCode status)
        {
            switch (request)
            {
                case PlayerInfoRequest own when code == CommandCode.PlayerInfo && (own.PlayerId == 0 || own.PlayerId == PlayerId):
                    _ = Coops;
                    var info = jsonParser.Parse<PlayerInfoResponse>(state.GetProperty("player").GetRawText());
                    info.CoopId = myCoopId;
                    return info;
                case JoinableCoopListRequest r:
                    var list = new JoinableCoopListResponse();
                    list.Coops.AddRange(Coops.Where(c => c.Param.JoinPolicy == r.JoinPolicy && c.Param.Language == r.Language).Select(c => c.Param));
                    return list;
                case SearchCoopRequest r:
                    return new SearchCoopResponse { Coop = Coops.FirstOrDefault(c => string.Equals(c.Param.Name, r.Name.Trim(), StringComparison.OrdinalIgnoreCase))?.Param };
                case PlayerProfileInfoRequest r:
                    var profile = FromState(code, PlayerProfileInfoResponse.Descriptor, request) as PlayerProfileInfoResponse ?? new PlayerProfileInfoResponse { PlayerId = r.PlayerId };
                    var home = Coops.FirstOrDefault(c => c.Members.Any(m => m.PlayerId == r.PlayerId));
                    var seat = home?.Members.First(m => m.PlayerId == r.PlayerId);
                    if (profile.Name.Length == 0 && seat != null) { profile.Name = seat.Name; profile.Xp = seat.Xp; }
                    profile.CoopId = home?.Param.Id ?? 0;
                    profile.CoopName = home?.Param.Name ?? "";
                    profile.CoopLevel = home == null ? 0 : CoopLevel(home.Param.Xp);
                    return profile;
                case CoopMemberInfoRequest r:
                    return WithMembers(new CoopMemberInfoResponse(), FindCoop(r.CoopId));
                case CreateCoopRequest r:
                    if (Coops.Any(c => string.Equals(c.Param.Name, r.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                    {
                        status = StatusCode.NameInUse;
                        return new CreateCoopResponse();
                    }
                    var created = new Coop
                    {
                        Param = new CoopParam
                        {
                            Id = Coops.Select(c => c.Param.Id).DefaultIfEmpty(0).Max() + 1, Name = r.Name.Trim(), Description = r.Description,
                            JoinPolicy = r.JoinPolicy, Language = r.Language, MinLevel = r.MinLevel, MemberCount = 1,
                            MemberLimit = Coops.Select(c => c.Param.MemberLimit).DefaultIfEmpty(30).Max(),
                        },
                    };
                    created.Members.Add(Me(0));
                    Coops.Add(created);
                    myCoopId = created.Param.Id;
                    return new CreateCoopResponse { Coop = created.Param };
                case UpdateCoopRequest r:
                    var edited = FindCoop(r.CoopId);
                    if (edited == null) { status = StatusCode.InvalidCoopId; return new UpdateCoopResponse(); }
                    edited.Param.Description = r.Description;
                    edited.Param.InternalNotice = r.InternalNotice;
                    edited.Param.JoinPolicy = r.JoinPolicy;
                    edited.Param.Language = r.Language;
                    edited.Param.MinLevel = r.MinLevel;
                    return new UpdateCoopResponse { Coop = edited.Param };
                case JoinCoopRequest r:
                    var joined = FindCoop(r.CoopId);
                    if (joined == null) { status = StatusCode.InvalidCoopId; return new JoinCoopResponse(); }
                    // A join takes the player out of the coop it was in.
                    foreach (var other in Coops.Where(c => c != joined && c.Members.RemoveAll(m => m.PlayerId == r.PlayerId) > 0))
                        other.Param.MemberCount = other.Members.Count;
                    if (joined.Members.All(m => m.PlayerId != r.PlayerId))
                        joined.Members.Add(Me(joined.Invited.FirstOrDefault(m => m.PlayerId == r.PlayerId)?.Role ?? 2));
                    joined.Param.MemberCount = joined.Members.Count;
                    myCoopId = joined.Param.Id;
                    invites.RemoveAll(i => i.CoopId == joined.Param.Id);
                    return new JoinCoopResponse { Coop = joined.Param };
                case LeaveCoopRequest r:
                    var left = FindCoop(r.CoopId);
                    left?.Members.RemoveAll(m => m.PlayerId == r.PlayerId);
                    if (left != null) left.Param.MemberCount = left.Members.Count;
                    if (myCoopId == r.CoopId) myCoopId = 0;
                    return new LeaveCoopResponse { CoopId = r.CoopId };
                case KickCoopMemberRequest r:
                    var kicking = FindCoop(r.CoopId);
                    kicking?.Members.RemoveAll(m => m.PlayerId == r.PlayerIdToKick);
                    if (kicking != null) kicking.Param.MemberCount = kicking.Members.Count;
                    return WithMembers(new KickCoopMemberResponse(), kicking);
                case AssignCoopMemberRoleRequest r:
                    var ranking = FindCoop(r.CoopId);
                    var member = ranking?.Members.FirstOrDefault(m => m.PlayerId == r.PlayerIdToAssign);
                    if (member != null) member.Role = r.RoleId;
                    return WithMembers(new AssignCoopMemberRoleResponse(), ranking);
                case CoopInventoryInfoRequest r:
                    var inventory = new CoopInventoryInfoResponse();
                    inventory.Resource.Add(new ItemParam { TypeId = CoopFunds, Amount = FindCoop(r.CoopId)?.Funds ?? 0 });
                    return inventory;
                case CoopImprovementInfoRequest r:
                    var improvements = new CoopImprovementInfoResponse();
                    improvements.Improvement.AddRange((FindCoop(r.CoopId)?.Improvements ?? new Dictionary<int, int>()).Select(i => new ImprovementParam { ImprovementId = i.Key, Level = i.Value }));
                    return improvements;
                case DonateToCoopRequest r:
                    var perStack = state.GetProperty("coopFundsPerStack");
                    long granted = r.SoftCurrencyStack * perStack.GetProperty("soft").GetInt64() + r.HardCurrencyStack * perStack.GetProperty("hard").GetInt64();
                    if (FindCoop(r.CoopId) is Coop donated) donated.Funds += granted;
                    return new DonateToCoopResponse { FundsGranted = granted };
                case BuyCoopImprovementRequest r:
                    var improved = FindCoop(r.CoopId);
                    int next = (improved?.Improvements.GetValueOrDefault(r.ImprovementId) ?? 0) + 1;
                    var bought = state.GetProperty("BuyCoopImprovement").EnumerateArray()
                        .Where(e => Matches(e, request)).Select(e => jsonParser.Parse<BuyCoopImprovementResponse>(e.GetRawText()))
                        .FirstOrDefault(e => e.Improvement?.Level == next);
                    if (improved == null || bought == null || !Pay(improved, bought.Cost, ref status)) return new BuyCoopImprovementResponse();
                    improved.Improvements[r.ImprovementId] = next;
                    bought.CoopId = r.CoopId;
                    return bought;
                case BuyCoopBuffRequest r:
                    var buff = FromState(code, BuyCoopBuffResponse.Descriptor, request) as BuyCoopBuffResponse;
                    var buffing = FindCoop(r.CoopId);
                    // Level 0 of an improvement has no buff to sell.
                    if (buffing != null && buffing.Improvements.GetValueOrDefault(r.ImprovementId) == 0) { status = StatusCode.InvalidLevel; return new BuyCoopBuffResponse(); }
                    if (buffing == null || buff == null || !Pay(buffing, buff.Cost, ref status)) return new BuyCoopBuffResponse();
                    return buff;
                case CoopInfoRequest r:
                    return new CoopInfoResponse { Coop = FindCoop(r.CoopId)?.Param, Project = RunningProject(FindCoop(r.CoopId)) };
                case CoopProjectTypeInfoRequest r:
                    var types = new CoopProjectTypeInfoResponse();
                    types.Type.AddRange(FindCoop(r.CoopId)?.ProjectTypes ?? new List<CoopProjectTypeParam>());
                    return types;
                case CoopProjectInfoRequest r:
                    return new CoopProjectInfoResponse { Project = RunningProject(FindCoop(r.CoopId)) };
                case StartCoopProjectRequest r:
                    var starting = FindCoop(r.CoopId);
                    var entry = state.GetProperty("StartCoopProject").EnumerateArray().FirstOrDefault(e => Matches(e, request));
                    if (starting == null || entry.ValueKind != JsonValueKind.Object) { status = StatusCode.InvalidData; return new StartCoopProjectResponse(); }
                    var started = jsonParser.Parse<StartCoopProjectResponse>(entry.GetRawText().Replace("\"$newId\"", Interlocked.Increment(ref lastId).ToString()));
                    started.Project.TypeId = r.TypeId;
                    started.Project.Difficulty = r.Difficulty;
                    starting.Project = started.Project;
                    starting.ProjectEnd = DateTime.UtcNow.AddSeconds(started.Project.RemainingTime);
                    starting.ProjectEntry = entry;
                    return started;
                case StopCoopProjectRequest r:
                    if (FindCoop(r.CoopId) is Coop stopping && stopping.Project?.ProjectId == r.ProjectId) stopping.Project = null;
                    return new StopCoopProjectResponse();
                case AddCoopProjectCompletionsCheatRequest r:
                    var completing = FindCoop(r.CoopId);
                    var type = completing?.ProjectTypes.FirstOrDefault(t => t.TypeId == r.TypeId);
                    if (completing != null && type == null) completing.ProjectTypes.Add(type = new CoopProjectTypeParam { TypeId = r.TypeId, MaxDifficulty = 1 });
                    if (type != null) { type.MaxDifficulty = Math.Max(type.MaxDifficulty, r.Difficulty); type.Completions += r.Amount; }
                    return null;
                case AdjustCoopProjectTimeCheatRequest r:
                    if (FindCoop(r.CoopId) is Coop adjusting && adjusting.Project?.ProjectId == r.ProjectId)
                    {
                        adjusting.ProjectEnd = DateTime.UtcNow.AddSeconds(r.SecondsLeft);
                        PushProject(adjusting);
                    }
                    return null;
                case CollectProductsCheatRequest r:
                    var task = FindCoop(myCoopId)?.Project?.Task.FirstOrDefault(t => t.ItemId == r.ItemId);
                    if (task != null)
                    {
                        task.Amount += (int)r.Amount;
                        PushProject(FindCoop(myCoopId));
                    }
                    return null;
                case AddCoopXpCheatRequest r:
                    var cheated = FindCoop(r.CoopId)?.Param ?? new CoopParam();
                    var levelXp = CoopLevelXp;
                    if (r.Level > 0) cheated.Xp = Math.Max(cheated.Xp, levelXp[Math.Min(CoopLevel(cheated.Xp) + r.Level, levelXp.Length) - 1]);
                    cheated.Xp += r.Xp;
                    return new AddCoopXpCheatResponse { Xp = cheated.Xp, Level = CoopLevel(cheated.Xp) };
                case PlayerInviteInfoRequest _:
                    return InviteInfo();
                case PlayerCancelInviteRequest _:
                    invites.Clear();
                    PushResponse((int)CommandCode.PlayerInviteInfo, new Response { StatusCode = StatusCode.Ok, Data = InviteInfo().ToByteString() });
                    return new PlayerCancelInviteResponse();
                default:
                    return null;
            }
        }

        private const int CoopFunds = 74;

        private long[] CoopLevelXp => state.GetProperty("coopLevelXp").EnumerateArray().Select(x => x.GetInt64()).ToArray();

        private int CoopLevel(long xp) => CoopLevelXp.Count(x => x <= xp);

        /// <summary>Takes the coop funds of the cost from the coop; false (NotEnoughResources) when it has too few.</summary>
        private static bool Pay(Coop coop, IEnumerable<ItemParam> cost, ref StatusCode status)
        {
            long amount = cost.Where(c => c.TypeId == CoopFunds).Sum(c => c.Amount);
            if (coop.Funds < amount) { status = StatusCode.NotEnoughResources; return false; }
            coop.Funds -= amount;
            return true;
        }

        /// <summary>The coop's running project with its remaining time; one that has run out is dropped after this answer.</summary>
        private static CoopProjectParam RunningProject(Coop coop)
        {
            var project = coop?.Project;
            if (project == null) return null;
            project.RemainingTime = Math.Max(0, (int)Math.Ceiling((coop.ProjectEnd - DateTime.UtcNow).TotalSeconds));
            if (project.RemainingTime == 0 || project.Completed) coop.Project = null;
            return project;
        }

        /// <summary>
        /// Pushes the running project (CoopProjectInfo) after a change. When every task holds the amount the state's
        /// "required" list names, the project is completed: the coop gets the entry's "coopXp" and CoopInfo is pushed too.
        /// </summary>
        private void PushProject(Coop coop)
        {
            var project = coop.Project;
            project.Completed = coop.ProjectEntry.GetProperty("required").EnumerateArray()
                .All(n => project.Task.Any(t => t.ItemId == n.GetProperty("itemId").GetInt32() && t.Amount >= n.GetProperty("amount").GetInt32()));
            var info = new CoopProjectInfoResponse { Project = RunningProject(coop) };
            PushResponse((int)CommandCode.CoopProjectInfo, new Response { StatusCode = StatusCode.Ok, Data = info.ToByteString() });
            if (!project.Completed) return;
            coop.Param.Xp += coop.ProjectEntry.GetProperty("coopXp").GetInt64();
            PushResponse((int)CommandCode.CoopInfo, new Response { StatusCode = StatusCode.Ok, Data = new CoopInfoResponse { Coop = coop.Param }.ToByteString() });
        }

        private PlayerInviteInfoResponse InviteInfo()
        {
            var info = new PlayerInviteInfoResponse();
            info.ActiveInvite.AddRange(invites);
            return info;
        }

        /// <summary>Another player (hostName) invites the player to a coop: stored and pushed as PlayerInviteInfo. Console: invite COOPID HOSTNAME.</summary>
        public void Invite(long coopId, string hostName)
        {
            invites.Add(new CoopInviteParam { CoopId = coopId, HostName = hostName, PlayerId = PlayerId });
            PushResponse((int)CommandCode.PlayerInviteInfo, new Response { StatusCode = StatusCode.Ok, Data = InviteInfo().ToByteString() });
        }

        /// <summary>Fills the response's "coop" and "member" fields from the coop.</summary>
        private IMessage WithMembers(IMessage response, Coop coop)
        {
            if (coop == null) return response;
            var fields = response.Descriptor;
            fields.FindFieldByName("coop").Accessor.SetValue(response, coop.Param);
            var members = (System.Collections.IList)fields.FindFieldByName("member").Accessor.GetValue(response);
            // The player comes first: the client only knows its own rank from the entries after its own.
            foreach (var m in coop.Members.OrderBy(m => m.PlayerId == PlayerId ? 0 : 1)) members.Add(m);
            return response;
        }

        // ------------------------------------------------------------------ chat

        private async Task ServeChat(HttpListenerContext context)
        {
            WebSocket socket;
            try { socket = (await context.AcceptWebSocketAsync(null)).WebSocket; }
            catch (Exception) { return; }
            var room = new long[] { -1 };
            lock (chatClients) chatClients.Add((socket, room));
            Log("chat client connected");
            long playerId = 0;
            var buffer = new byte[8192];
            var frame = new System.IO.MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    frame.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    var bytes = frame.ToArray();
                    frame.SetLength(0);
                    if (bytes.Length < 12) continue;
                    int command = BinaryPrimitives.ReadInt32BigEndian(bytes);
                    int messageId = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(4));
                    var payload = ByteString.CopyFrom(bytes, 12, bytes.Length - 12);
                    Log($"chat <- {command}");
                    IMessage answer;
                    Message posted = null;
                    long postRoom = 0;
                    switch (command)
                    {
                        case 451:
                            playerId = LoginChatServerRequest.Parser.ParseFrom(payload).PlayerId;
                            answer = new LoginChatServerResponse();
                            break;
                        case 452:
                            room[0] = GetChatRoomRequest.Parser.ParseFrom(payload).ChatRoomId;
                            var chatRoom = new ChatRoom();
                            lock (chatClients) chatRoom.ChatRoomMessages.AddRange(FindCoop(room[0])?.Chat ?? new List<Message>());
                            answer = new GetChatRoomResponse { ChatRoom = chatRoom };
                            break;
                        case 453:
                            var post = PostInChatRoomRequest.Parser.ParseFrom(payload);
                            var me = Me(0);
                            posted = new Message
                            {
                                PlayerId = playerId, PlayerName = playerId == PlayerId ? me.Name : "", OriginalMessage = post.ChatMessage,
                                CreationTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Xp = playerId == PlayerId ? me.Xp : 0,
                            };
                            postRoom = post.ChatRoomId;
                            lock (chatClients) FindCoop(postRoom)?.Chat.Add(posted);
                            answer = new PostInChatRoomResponse();
                            break;
                        default:
                            continue;
                    }
                    await SendChat(socket, command, messageId, answer);
                    if (posted != null) await PushChat(postRoom, posted);
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
            finally
            {
                lock (chatClients) chatClients.RemoveAll(c => c.socket == socket);
                socket.Dispose();
                Log("chat client disconnected");
            }
        }

        private async Task PushChat(long room, Message posted)
        {
            (WebSocket socket, long[] room)[] all;
            lock (chatClients) all = chatClients.Where(c => c.room[0] == room).ToArray();
            foreach (var client in all) await SendChat(client.socket, 454, 0, new NewMessageInChatRoomNotice { Message = posted });
        }

        /// <summary>A member of the coop posts in its chat room: stored and pushed. Console: chat COOPID PLAYERID TEXT.</summary>
        public void PostChat(long coopId, long playerId, string text)
        {
            var member = FindCoop(coopId)?.Members.FirstOrDefault(m => m.PlayerId == playerId);
            var posted = new Message
            {
                PlayerId = playerId, PlayerName = member?.Name ?? "", OriginalMessage = text,
                CreationTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Xp = member?.Xp ?? 0,
            };
            lock (chatClients) FindCoop(coopId)?.Chat.Add(posted);
            PushChat(coopId, posted).Wait();
            Log($"chat -> 454 in room {coopId}");
        }

        private static async Task SendChat(WebSocket socket, int command, int messageId, IMessage message)
        {
            var body = message.ToByteArray();
            var frame = new byte[12 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, command);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), messageId);
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(8), 200);
            body.CopyTo(frame, 12);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }
    }
}
