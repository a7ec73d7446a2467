/*
 * Keeps the quest list in static storage, split into main quests and per-event lists keyed by
 * event id, and announces changes through three events. Initalize replaces everything and raises
 * QuestIntialized. The SetQuest overloads add or update quests and raise QuestAdded or
 * QuestUpdated, and ChangeState changes a stored quest's state. Stored QuestData objects are the
 * ones callers get back, so changes made through them change the model.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class QuestModel
    {
        public static event System.Action<QuestData> QuestAdded;
        public static event System.Action<QuestData, QuestStateType> QuestUpdated;
        public static event System.Action QuestIntialized;

        static readonly List<QuestData> mainQuests = new List<QuestData>(4);
        /// <summary>
        /// Only quests whose IsEventQuest is true are stored here, one list per event id.
        /// </summary>
        static readonly Dictionary<int, List<QuestData>> eventQuests = new Dictionary<int, List<QuestData>>(1);

        /// <summary>
        /// Only SetQuest reads this, to decide whether an incoming update clears active update
        /// indicators.
        /// </summary>
        public static QuestData SelectedQuest { private get; set; }

        /// <summary>
        /// Searches only the given event's list; gives false and null when that event has no list
        /// or no quest with this id.
        /// </summary>
        static bool TryGetQuest(int questId, int eventId, out QuestData data)
        {
            List<QuestData> subList;
            if (eventQuests.TryGetValue(eventId, out subList))
            {
                int count = subList.Count;
                for (int i = 0; i < count; i++)
                {
                    QuestData q = subList[i];
                    if (q.Id == questId)
                    {
                        data = q;
                        return true;
                    }
                }
            }

            data = null;
            return false;
        }

        /// <summary>
        /// Main quests are checked before event lists, and the first match in that order is
        /// returned.
        /// </summary>
        public static bool TryGetQuest(int questId, out QuestData data)
        {
            int count = mainQuests.Count;
            for (int i = 0; i < count; i++)
            {
                QuestData q = mainQuests[i];
                if (q.Id == questId)
                {
                    data = q;
                    return true;
                }
            }

            foreach (List<QuestData> eventData in eventQuests.Values)
            {
                count = eventData.Count;
                for (int i = 0; i < count; i++)
                {
                    QuestData q = eventData[i];
                    if (q.Id == questId)
                    {
                        data = q;
                        return true;
                    }
                }
            }

            data = null;
            return false;
        }

        public static bool TryGetQuests(int eventId, out List<QuestData> datas)
        {
            if (eventQuests.TryGetValue(eventId, out datas))
            {
                // An event whose list is empty reports false, though datas still receives that
                // list.
                return datas.Count > 0;
            }
            return false;
        }

        public static void TryGetMainQuests(out List<QuestData> datas)
        {
            // Hands out the live list, not a copy, so changing it changes the model.
            datas = mainQuests;
        }

        public static void TryGeAllQuests(out List<QuestData> datas)
        {
            // Builds a new list on each call, so callers may change it without touching the stored
            // lists.
            datas = new List<QuestData>(mainQuests);

            foreach (List<QuestData> eventData in eventQuests.Values)
            {
                datas.AddRange(eventData);
            }
        }

        public static void Initalize(IEnumerable<QuestData> data)
        {
            mainQuests.Clear();
            eventQuests.Clear();

            foreach (QuestData questData in data)
            {
                if (questData != null)
                {
                    AddQuest(questData);
                }
            }

            QuestIntialized.Dispatch();
        }

        static void AddQuest(QuestData questData)
        {
            if (questData.IsEventQuest)
            {
                List<QuestData> subList;
                // The first quest of an event creates that event's list.
                if (!TryGetQuests(questData.Type.eventId, out subList))
                {
                    subList = new List<QuestData>(1);
                    eventQuests.Add(questData.Type.eventId, subList);
                }

                subList.Add(questData);
            }
            else
            {
                mainQuests.Add(questData);
            }
        }

        public static void SetQuest(QuestData newData, QuestStateType oldState)
        {
            // When the selected quest arrives in a state other than Progress, its active update
            // indicators are switched off before the data is stored.
            if (newData == SelectedQuest && newData.State != QuestStateType.Progress)
            {
                for (int i = 0; i < newData.Tasks.Count; i++)
                {
                    IQuestTask task = newData.Tasks[i];
                    if (task.UpdateIndicatorState == QuestUpdateIndicatorState.Active)
                    {
                        task.UpdateIndicatorState = QuestUpdateIndicatorState.Inactive;
                    }
                }
            }
            QuestData quest;
            if(newData.Type.eventId > 0)
            {
                if (TryGetQuest(newData.Id,newData.Type.eventId, out quest))
                {
                    quest.CopyFrom(newData);
                }
            }
            else if (TryGetQuest(newData.Id,out quest))
            {
                quest.CopyFrom(newData);
            }
            // A null quest means no stored match, so the data is added and announced as new;
            // otherwise the stored object already holds the new values and QuestUpdated carries
            // the old state.
            if (quest == null)
            {
                AddQuest(newData);
                QuestAdded.Dispatch(newData);
            }
            else
            {
                QuestUpdated.Dispatch(newData, oldState);
            }
        }

        public static void SetQuest(QuestData newData)
        {
            // Adds without looking for a stored quest with the same id.
            AddQuest(newData);
            QuestAdded.Dispatch(newData);
        }

        public static void ChangeState(int questId, QuestStateType newState)
        {
            if (TryGetQuest(questId, out QuestData data))
            {
                // Nothing is raised when the state is unchanged.
                if (data.State != newState)
                {
                    QuestStateType oldState = data.State;
                    data.State = newState;
                    QuestUpdated.Dispatch(data, oldState);
                }
            }
        }
    }
}
