/*
 * Runs the orc hunt "show me" flow for its quest task, but only when ShowMeOrcHunt reports it can;
 * null is ignored.
 */
namespace PELSALIA.AoK
{
    public static class CollectOrcHuntExtension
    {
        public static void ShowMe(this CollectOrcHuntTask task)
        {
            if (task == null)
            {
                return;
            }
            ShowMeOrcHunt orcHunt = new ShowMeOrcHunt();
            if (orcHunt.CanShowMe())
                orcHunt.RunShowMe();
        }
    }
}
