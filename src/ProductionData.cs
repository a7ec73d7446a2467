/*
 * Holds one running production of a building: recipe, stack amount, booster and a ProgressTime
 * from which the production state is derived.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ProductionData : BasicData, IProgressData
    {
        public ProductionData(bool isMyPlayer, FarmsType farmType, int id) : base(isMyPlayer, farmType)
        {
            BuildingId = id;
        }

        public string RecipeVisualName;
        public int RecipeId;
        public int Amount;

        /// <summary>
        /// Values of 0 or below mean no booster, because callers only look up a booster recipe when
        /// the value is above 0.
        /// </summary>
        public int BoosterId;


        /// <summary>
        /// Derives the state from RemainingTime: null gives None, a complete timer gives Done, past
        /// half time gives Half, and anything else gives Started.
        /// </summary>
        public ProductionState ProductionState
        {
            get
            {
                if (RemainingTime == null)
                {
                    return ProductionState.None;
                }
                else if (RemainingTime.IsComplete)
                {
                    return ProductionState.Done;
                }

                return RemainingTime.IsHalfTime ? ProductionState.Half : ProductionState.Started;
            }
        }

        public int BuildingId { get; }

        public ProgressTime RemainingTime { get; set; }
    }
}
