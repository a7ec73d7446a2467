/*
 * Input for LeaguePromoteDialog: the sign of PromotionType picks promotion or demotion, zero
 * closes it.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class LeaguePromoteDialogProperties : IUIProperties {
        public int PromotionType;
        public eventType EventType;
        public int LeagueLevel;
        public int LeagueType;
    }
}
