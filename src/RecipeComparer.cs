/*
 * Orders recipes by their sortOrder field, ascending or descending as chosen when the comparer is
 * built. If either recipe is null, or both values are equal, it returns 0, so null compares equal
 * to everything.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class RecipeComparer : IComparer<recipeType>
    {
        private readonly SortOrderType sortOrder;

        public RecipeComparer(SortOrderType sortOrder)
        {
            this.sortOrder = sortOrder;
        }

        public int Compare(recipeType a, recipeType b)
        {
            if (b != null && a != null && a.sortOrder > b.sortOrder)
            {
                return this.sortOrder == SortOrderType.Ascending ? 1 : -1;
            }

            if (b != null && a != null && a.sortOrder < b.sortOrder)
            {
                return this.sortOrder == SortOrderType.Ascending ? -1 : 1;
            }

            return 0;
        }
    }
}
