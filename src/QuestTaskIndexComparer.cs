/*
 * Orders quest tasks by Index, ascending or descending as chosen at construction; equal indexes
 * compare as 0.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class QuestTaskIndexComparer : IComparer<IQuestTask>
    {
        private readonly SortOrderType sortOrder;

        public QuestTaskIndexComparer(SortOrderType sortOrder)
        {
            this.sortOrder = sortOrder;
        }

        public int Compare(IQuestTask a, IQuestTask b)
        {
            if (a.Index > b.Index)
            {
                // Any order other than Ascending counts as descending; e.g. Index 5 against 2
                // gives 1 ascending and -1 descending.
                return sortOrder == SortOrderType.Ascending ? 1 : -1;
            }

            if (a.Index < b.Index)
            {
                return sortOrder == SortOrderType.Ascending ? -1 : 1;
            }

            return 0;
        }
    }
}
