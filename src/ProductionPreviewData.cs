/*
 * Describes a recipe before it is started, for display: its costs, products, XP and a time that
 * scales with the chosen stack size.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ProductionPreviewData
    {
        public int RecipeId;
        public int MaxStackSize;
        public int StackSize;
        /// <summary>
        /// The setter stores the per-unit time and the getter multiplies it by StackSize. Setting
        /// 30 with StackSize 3 reads back as 90.
        /// </summary>
        public int ProductionTime
        {
            get => productionTime * StackSize;
            set => productionTime = value;
        }

        private int productionTime;
        public int Xp;
        public costType[] Costs;
        public productType[] Products;
    }
}
