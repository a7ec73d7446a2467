// Part of the game server stand-in: the player's quests, name and profile picture as the client
// changes them. QuestInfo 54 answers the kept quests (at first the state's QuestInfo); collecting a
// quest (QuestFinish 287) drops it and answers the quests left; skipping a task (SkipQuestTask 288)
// keeps and answers the quest of the state's SkipQuestTask entry for that quest and task (the task
// complete). A donation (DonateResource 257) adds to the task for its item of the kept quest that the
// state's "DonateResource" entry for the item names, completes the quest once the task holds the entry's
// "required" amount, and pushes the quest as QuestUpdate 286. A chosen name (ChoosePlayerName 3) and
// picture (ChoosePlayerProfilePicture 40) are kept and answered in the player's own PlayerInfo 50 and
// PlayerProfileInfo 61 (with the player's id) and in the player's own entry of the player highscores.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace GameServer
{
    public partial class Server
    {
        private List<QuestParam> quests;
        private string chosenName;
        private int chosenPicture;

        private List<QuestParam> Quests => quests ??= new List<QuestParam>(
            (FromState(CommandCode.QuestInfo, QuestInfoResponse.Descriptor, null) as QuestInfoResponse ?? new QuestInfoResponse()).Quest);

        private IMessage QuestAnswer(IMessage request)
        {
            lock (Quests)
            {
                switch (request)
                {
                    case QuestInfoRequest _:
                        return new QuestInfoResponse { Quest = { Quests } };
                    case QuestFinishRequest r:
                        Quests.RemoveAll(q => q.QuestId == r.QuestId);
                        return new QuestFinishResponse { Quest = { Quests } };
                    case SkipQuestTaskRequest r when FromState(CommandCode.SkipQuestTask, SkipQuestTaskResponse.Descriptor, r) is SkipQuestTaskResponse skip:
                        int i = Quests.FindIndex(q => q.QuestId == r.QuestId);
                        if (i >= 0) Quests[i] = skip.Quest;
                        return skip;
                    case DonateResourceRequest r when state.TryGetProperty("DonateResource", out var donations):
                        foreach (var entry in donations.EnumerateArray().Where(e => Matches(e, r)))
                        {
                            var quest = Quests.Find(q => q.QuestId == entry.GetProperty("questId").GetInt32());
                            var task = quest?.Task.FirstOrDefault(t => t.ItemId == r.ItemId);
                            if (task == null) continue;
                            task.Amount += r.Amount;
                            if (task.Amount >= entry.GetProperty("required").GetInt32()) quest.State = QuestStateType.Complete;
                            PushAfterAnswer(CommandCode.QuestUpdate, new QuestUpdateResponse { Quest = { quest } });
                            break;
                        }
                        return null;
                    case ChoosePlayerNameRequest r:
                        chosenName = r.Name;
                        return null;
                    case ChoosePlayerProfilePictureRequest r:
                        chosenPicture = r.ProfilePictureId;
                        return null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>The player's own PlayerInfo and PlayerProfileInfo answers: the player's id, the kept name and picture.</summary>
        private void AnswerAsMe(IMessage request, IMessage response)
        {
            if (request is PlayerInfoRequest own && (own.PlayerId == 0 || own.PlayerId == PlayerId) && response is PlayerInfoResponse info)
            {
                info.PlayerId = PlayerId;
                info.Name = chosenName ?? info.Name;
                info.ProfilePictureId = chosenPicture != 0 ? chosenPicture : info.ProfilePictureId;
            }
            else if (request is PlayerProfileInfoRequest asked && asked.PlayerId == PlayerId && response is PlayerProfileInfoResponse profile)
            {
                var player = state.GetProperty("player");
                profile.Name = chosenName ?? player.GetProperty("name").GetString();
                profile.ProfilePictureId = chosenPicture != 0 ? chosenPicture : player.GetProperty("profilePictureId").GetInt32();
            }
        }

        /// <summary>A player highscore entry; the player's own with the kept name and picture.</summary>
        private JsonElement AsMe(JsonElement entry)
        {
            if (entry.GetProperty("id").GetInt64() != PlayerId) return entry;
            var me = JsonNode.Parse(entry.GetRawText());
            if (chosenName != null) me["name"] = chosenName;
            if (chosenPicture != 0) me["profilePictureId"] = chosenPicture;
            return JsonDocument.Parse(me.ToJsonString()).RootElement;
        }
    }
}
