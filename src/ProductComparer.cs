/*
 * Orders product cells for a product chooser: unlocked cells come before locked ones, then cells
 * are ordered by their Order value in the direction given to the constructor. Null cells sort
 * after non-null ones.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class ProductComparer : IComparer<ChooseProductCellData>
    {
        private readonly SortOrderType sortOrder;

        public ProductComparer(SortOrderType sortOrder)
        {
            this.sortOrder = sortOrder;
        }

        private const int kLeftGoesFirst = -1;
        private const int kRightGoesFirst = 1;
        private const int kBothAreEqual = 0;

        public int Compare(ChooseProductCellData left, ChooseProductCellData right)
        {
            if ((left == null) || (right == null))
            {
                // A non-null side goes first. Two nulls compare equal.
                return (left != null) ? kLeftGoesFirst : ((right != null) ? kRightGoesFirst : kBothAreEqual);
            }

            int comparisonResult;
            // Lock state decides first. Order is compared only when both cells are locked or both
            // are unlocked.
            comparisonResult = CompareLocked(left, right);
            if (comparisonResult != kBothAreEqual)
            {
                return comparisonResult;
            }

            comparisonResult = CompareOrder(left, right);
            return comparisonResult;
        }

        /// <summary>
        /// In Ascending order the lower Order comes first, so 2 sorts before 5. Descending reverses
        /// this.
        /// </summary>
        private int CompareOrder(ChooseProductCellData left, ChooseProductCellData right)
        {
            if (left.Order > right.Order)
            {
                return (sortOrder == SortOrderType.Ascending) ? kRightGoesFirst : kLeftGoesFirst;
            }
            if (left.Order < right.Order)
            {
                return (sortOrder == SortOrderType.Ascending) ? kLeftGoesFirst : kRightGoesFirst;
            }

            return kBothAreEqual;
        }

        private static int CompareLocked(ChooseProductCellData left, ChooseProductCellData right)
        {
            // Any LockStatus other than Unlocked counts as locked, so different lock reasons are
            // not ranked against each other.
            var leftLocked = left.LockStatus != ChooseProductCellData.LockReason.Unlocked;
            var rightLocked = right.LockStatus != ChooseProductCellData.LockReason.Unlocked;

            if (leftLocked && rightLocked)
            {
                return kBothAreEqual;
            }

            if (leftLocked)
            {
                return kRightGoesFirst;
            }
            if (rightLocked)
            {
                return kLeftGoesFirst;
            }

            return kBothAreEqual;
        }
    }
}
