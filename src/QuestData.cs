/*
 * Holds one quest's id, state, tasks, type and timing, with episode and event flags derived from
 * its type.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class QuestData
    {
        public int Id;
        public QuestStateType State;
        public List<IQuestTask> Tasks;
        public questType Type;
        public bool IsTimedQuest;
        public float EndTimestamp;

        public bool IsEpisodeQuest => Type.episodeSpecified;
        /// <summary>
        /// Both the specified flag and a positive id are needed here, while RelatedEventTypeId
        /// returns the raw id either way.
        /// </summary>
        public bool IsEventQuest => Type.eventIdSpecified && Type.eventId > 0;
        public int RelatedEventTypeId => Type.eventId;

        public void CopyFrom(QuestData other)
        {
            Id = other.Id;
            State = other.State;
            // Tasks is assigned by reference, so both objects then share one task list.
            Tasks = other.Tasks;
            Type = other.Type;
            EndTimestamp = other.EndTimestamp;
            IsTimedQuest = other.IsTimedQuest;
        }
    }
}
