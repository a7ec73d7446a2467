using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Access to the player's quests held by QuestModel, the selected quest, and the quest actions
    /// (finish, show me, skip costs). Model changes are passed on through its own events.
    /// </summary>
    public static class QuestService
    {
        public static event Action<QuestData> QuestAdded;
        public static event Action<QuestData> QuestUpdated;
        public static event Action QuestIntialized;
        /// <summary>
        /// The selected quest (null: none) and whether it was selected automatically.
        /// </summary>
        public static event Action<QuestData, bool> QuestSelected;
        /// <summary>
        /// Task indicator states changed outside a quest update.
        /// </summary>
        public static event Action UpdateIndicatorStateUpdated;
        public static event Action QuestCompletedEvent;

        static QuestService()
        {
            QuestModel.QuestAdded += quest => QuestAdded.Dispatch(quest);
            QuestModel.QuestUpdated += (quest, oldState) => QuestUpdated.Dispatch(quest);
            QuestModel.QuestIntialized += () => QuestIntialized.Dispatch();
        }

        public static void Initalize(IEnumerable<QuestData> quests)
        {
            QuestModel.Initalize(quests);
        }

        public static void SetQuest(QuestData quest)
        {
            QuestModel.SetQuest(quest);
        }

        public static void SetQuest(QuestData quest, QuestStateType oldState)
        {
            QuestModel.SetQuest(quest, oldState);
        }

        /// <summary>
        /// Null when the quest is not held.
        /// </summary>
        public static QuestData GetQuest(int questId)
        {
            return QuestModel.TryGetQuest(questId, out QuestData quest) ? quest : null;
        }

        public static IEnumerable<QuestData> GetAllMainQuests()
        {
            QuestModel.TryGetMainQuests(out List<QuestData> quests);
            return quests;
        }

        /// <summary>
        /// The quests of one event; an empty list when there are none.
        /// </summary>
        public static List<QuestData> GetAllQuests(int eventId)
        {
            return QuestModel.TryGetQuests(eventId, out List<QuestData> quests) ? quests : new List<QuestData>();
        }

        /// <summary>
        /// Main and event quests in a new list.
        /// </summary>
        public static List<QuestData> GetAllQuests()
        {
            QuestModel.TryGeAllQuests(out List<QuestData> quests);
            return quests;
        }

        /// <summary>
        /// Selecting a quest shows its task updates, so their Active indicators go Inactive.
        /// </summary>
        public static void SetSelectedQuest(QuestData quest, bool wasAutoSelected)
        {
            QuestModel.SelectedQuest = quest;

            bool indicatorsChanged = false;
            if (quest?.Tasks != null)
            {
                foreach (IQuestTask task in quest.Tasks)
                {
                    if (task.UpdateIndicatorState == QuestUpdateIndicatorState.Active)
                    {
                        task.UpdateIndicatorState = QuestUpdateIndicatorState.Inactive;
                        indicatorsChanged = true;
                    }
                }
            }

            QuestSelected.Dispatch(quest, wasAutoSelected);
            if (indicatorsChanged)
            {
                UpdateIndicatorStateUpdated.Dispatch();
            }
        }

        public static void FinishQuest(int questId)
        {
            QuestFinishServerAction.Send(PlayerService.MyPlayerId, questId);
        }

        public static void QuestCompleted()
        {
            QuestCompletedEvent.Dispatch();
        }

        /// <summary>
        /// The task's skip cost scaled to the part still open, at least 1 while anything is open.
        /// </summary>
        public static int GetCurrentTaskSkipCosts(IQuestTask task)
        {
            if (task.TargetAmount <= 0)
            {
                return task.SkipCost;
            }

            int open = Math.Max(0, task.TargetAmount - task.CurrentAmount);
            if (open == 0)
            {
                return 0;
            }

            return Math.Max(1, (int) Math.Ceiling((double) task.SkipCost * open / task.TargetAmount));
        }

        /// <summary>
        /// Runs the show-me guidance of the task's kind.
        /// </summary>
        public static void ShowMe(IQuestTask task)
        {
            switch (task)
            {
                case BuyImprovementTask t: t.ShowMe(); break;
                case ChoosePlayerNameTask t: t.ShowMe(); break;
                case CollectOrcHuntTask t: t.ShowMe(); break;
                case CollectResourceTask t: t.ShowMe(); break;
                case DonateResourceTask t: t.ShowMe(); break;
                case EarnResourceTask t: t.ShowMe(); break;
                case FulfillContractsTask t: t.ShowMe(); break;
                case HaveBuildingTask t: t.ShowMe(); break;
                case HaveExpansionTask t: t.ShowMe(); break;
                case HaveHappinessTask t: t.ShowMe(); break;
                case InviteFriendTask t: t.ShowMe(); break;
                case JoinCoopTask t: t.ShowMe(); break;
                case MakePaymentTask t: t.ShowMe(); break;
                case SellResourceTask t: t.ShowMe(); break;
                case SpendResourceTask t: t.ShowMe(); break;
                case StartProductionTask t: t.ShowMe(); break;
                case UseHumusTask t: t.ShowMe(); break;
                case UseOutskirtTask t: t.ShowMe(); break;
            }
        }
    }
}
