/*
 * Opening data for the league dialog: the event, a tab id that defaults to -1, and an overview-tab
 * flag that stays false unless set.
 */
namespace PELSALIA.AoK
{
    public class LeagueDialogProperties : IUIProperties
    {
        public readonly LeagueEventData LeagueEventData;
        public int TabId;
        public bool OverrideWithOverviewTabActive;

        public LeagueDialogProperties(LeagueEventData leagueEventData, int tabId = -1)
        {
            this.LeagueEventData = leagueEventData;
            this.TabId = tabId;
        }
    }
}
