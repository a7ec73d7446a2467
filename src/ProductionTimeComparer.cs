/*
 * Orders productions by the InitialTimeStamp of their RemainingTime. Ascending puts the earlier
 * stamp first, and ProductionModel uses this order to sort both of its lists.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class ProductionTimeComparer : IComparer<ProductionData>
    {
        private readonly SortOrderType sortOrder;

        public ProductionTimeComparer(SortOrderType sortOrder)
        {
            this.sortOrder = sortOrder;
        }

        private const int kLeftGoesFirst = -1;
        private const int kRightGoesFirst = 1;
        private const int kBothAreEqual = 0;

        public int Compare(ProductionData left, ProductionData right)
        {
            if ((left == null) || (right == null))
            {
                // Null entries sort after non-null ones. Both non-null entries need a
                // RemainingTime, since it is dereferenced below.
                return (left != null) ? kLeftGoesFirst : ((right != null) ? kRightGoesFirst : kBothAreEqual);
            }

            if (left.RemainingTime.InitialTimeStamp > right.RemainingTime.InitialTimeStamp)
            {
                return (sortOrder == SortOrderType.Ascending) ? kRightGoesFirst : kLeftGoesFirst;
            }

            if (left.RemainingTime.InitialTimeStamp < right.RemainingTime.InitialTimeStamp)
            {
                return (sortOrder == SortOrderType.Ascending) ? kLeftGoesFirst : kRightGoesFirst;
            }

            return kBothAreEqual;
        }
    }
}
