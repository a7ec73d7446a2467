using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Compares quests views based on quest priority and quest state
    /// </summary>
    public class QuestStateComparer : IComparer<QuestViewDataVO>
    {
        private readonly SortOrderType sortOrder;

        public QuestStateComparer(SortOrderType sortOrder)
        {
            this.sortOrder = sortOrder;
        }

        /// <summary>
        /// Ascending order puts Complete quests first, then higher priority, then higher xp;
        /// Descending reverses each step. Example: ascending with priorities 3 and 1 returns -1, so
        /// the 3 sorts first. Any null argument gives 0.
        /// </summary>
        public int Compare(QuestViewDataVO a, QuestViewDataVO b)
        {
            //Sorts only completed quests
            if (b != null && a != null && a.State == QuestStateType.Complete && b.State != QuestStateType.Complete)
            {
                return sortOrder == SortOrderType.Descending ? 1 : -1;
            }
            if (b != null && a != null && a.State != QuestStateType.Complete && b.State == QuestStateType.Complete)
            {
                return sortOrder == SortOrderType.Descending ? -1 : 1;
            }
            //Sorts quests based on priority
            if (b != null && a != null && a.QuestData.Type.priority > b.QuestData.Type.priority)
            {
                return sortOrder == SortOrderType.Descending ? 1 : -1;
            }
            if (b != null && a != null && a.QuestData.Type.priority < b.QuestData.Type.priority)
            {
                return sortOrder == SortOrderType.Descending ? -1 : 1;
            }
            //Sorts quests based on xp rewards
            if (b != null && a != null && a.QuestData.Type.xp.amount > b.QuestData.Type.xp.amount)
            {
                return sortOrder == SortOrderType.Descending ? 1 : -1;
            }

            if (a != null && b != null && a.QuestData.Type.xp.amount < b.QuestData.Type.xp.amount)
            {
                return sortOrder == SortOrderType.Descending ? -1 : 1;
            }

            return 0;
        }
    }
}
