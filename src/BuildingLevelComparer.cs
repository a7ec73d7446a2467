/*
 * Orders buildings by level, ascending or descending per sortOrder, breaks level ties by the
 * premium flag, and returns 0 when both level and premium status match.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class BuildingLevelComparer : IComparer<BuildingData>
    {
        private readonly SortOrderType sortOrder;
        private readonly bool premiumFirst;

        public BuildingLevelComparer(SortOrderType sortOrder, bool premiumFirst)
        {
            this.sortOrder = sortOrder;
            this.premiumFirst = premiumFirst;
        }

        /// <summary>
        /// Example of a tie: a premium a against a plain b gives -1, so a sorts first, when
        /// ascending with premiumFirst. Descending with premiumFirst gives 1, so a sorts last,
        /// because the descending branch inverts the premium order too.
        /// </summary>
        public int Compare(BuildingData a, BuildingData b)
        {
            if (a.Level > b.Level)
            {
                return sortOrder == SortOrderType.Ascending ? 1 : -1;
            }

            if (a.Level < b.Level)
            {
                return sortOrder == SortOrderType.Ascending ? -1 : 1;
            }

            if (a.IsPremium && !b.IsPremium)
            {
                return sortOrder == SortOrderType.Ascending ? premiumFirst ? -1 : 1 : premiumFirst ? 1 : -1;
            }
            if (!a.IsPremium && b.IsPremium)
            {
                return sortOrder == SortOrderType.Ascending ? premiumFirst ? 1 : -1 : premiumFirst ? -1 : 1;
            }

            return 0;
        }
    }
}
