/*
 * Carries the id of the co-op improvement that BuyCoopImprovementDialog should display and buy.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class BuyCoopImprovementDialogProperties : IUIProperties
    {
        public readonly int improvementId;

        public BuyCoopImprovementDialogProperties(int improvementId)
        {
            this.improvementId = improvementId;
        }
    }
}
