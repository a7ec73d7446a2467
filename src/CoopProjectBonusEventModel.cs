/*
 * Owns the one static FarmEvents container for coop project bonus events, which the static
 * constructor creates once.
 */
namespace PELSALIA.AoK
{
    public static class CoopProjectBonusEventModel
    {
        public static readonly FarmEvents<CoopProjectBonusEventData> EventData;

        static CoopProjectBonusEventModel()
        {
            EventData = new FarmEvents<CoopProjectBonusEventData>("Coop Project Bonus Event");
        }
    }
}
