/*
 * Carries the league event into LeagueDialogContent; a null event makes PropertiesUpdated change
 * nothing.
 */
namespace PELSALIA.AoK
{
    public class LeagueDialogContentProperties : IUIProperties
    {
        public readonly LeagueEventData LeagueEventData;
        
        public LeagueDialogContentProperties(LeagueEventData leagueEventData)
        {
            this.LeagueEventData = leagueEventData;
        }
    }
}
