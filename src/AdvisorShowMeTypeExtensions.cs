/*
 * Maps each show-me type to a help screen. Level, Workers, Loyalty, Tournament and PawPrints first
 * close all open dialogs and then open their target. CoopFunds opens the donation dialog in the
 * foreground over whatever is open. The helpers build dialog properties from current game state:
 * the farm type, co-op membership and the running tournament event.
 */
namespace PELSALIA.AoK
{
    using PELSALIA.AoK.Generated;
    using PELSALIA.AoK.Generated.Balancing;

    // Used for shorthands
    public static class AdvisorShowMeTypeExtensions
    {
        public static void DoShowMe(this AdvisorShowMeType showMeType)
        {
            switch (showMeType)
            {
                // None does nothing, and a value not listed here also falls through with no
                // action.
                case AdvisorShowMeType.None:
                    break;
                case AdvisorShowMeType.Level:
                    UIService.CloseAllDialogs();
                    LevelHelp();
                    break;
                case AdvisorShowMeType.Workers:
                    UIService.CloseAllDialogs();
                    WorkersHelp();
                    break;
                case AdvisorShowMeType.Loyalty:
                    UIService.CloseAllDialogs();
                    LoyaltyHelp();
                    break;
                case AdvisorShowMeType.Tournament:
                    UIService.CloseAllDialogs();
                    TournamentHelp();
                    break;
                case AdvisorShowMeType.PawPrints:
                    UIService.CloseAllDialogs();
                    PawPrintHelp();
                    break;
                // No dialogs are closed here, so the donation dialog stacks on top of the current
                // screen.
                case AdvisorShowMeType.CoopFunds:
                    CoopFundsHelp();
                    break;
            }
        }

        private static void CoopFundsHelp()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DonateCoopFundsDialogIdentifier, DialogPriority.Foreground));
        }

        private static void PawPrintHelp()
        {
            // Opens the doghouse directly on its premium tab.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DoghouseMenuDialogIdentifier, new DoghouseDialogProperties()
            {
                Tab = DoghouseDialogTab.PremiumTab
            }));
        }

        private static void LevelHelp()
        {
            QuestDialogProperties properties = new QuestDialogProperties();
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.QuestDialogIdentifier, properties));
        }

        private static void WorkersHelp()
        {
            // The id stays -1 on any farm other than the main farm. A warning is logged and the
            // build menu still opens with that id.
            int buildingId = -1;
            switch (FarmService.CurrentFarmType)
            {
                case FarmsType.MainFarm:
                    buildingId = 16;
                    break;

                default:
                    GGLog.LogWarning("We're on an unknown farm and don't know which house to show! Current FarmType: " + FarmService.CurrentFarmType, LogMessageType.Building);
                    break;
            }

            BuildMenuProperties properties = new BuildMenuProperties()
            {
                PreselectedBuildingId = buildingId
            };
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, properties));
        }

        private static void LoyaltyHelp()
        {
            // Players already in a co-op get tab None. Players without one open on the Search tab.
            CoopMenuDialogProperties properties = new CoopMenuDialogProperties()
            {
                PreselectedTab = (CoopMenuDialogProperties.CoopMenuTab)(CoopService.PlayerHasCoop() ? CoopMenuDialogProperties.CoopMenuTab.None : CoopMenuDialogProperties.CoopMenuTab.Search)
            };
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, properties));
        }

        private static void TournamentHelp()
        {
            FarmEventsType currentEventType = LeagueService.GetCurrentFarmEventsType();
            // With no running farm event, the league dialog gets null. Otherwise it gets the
            // current event of that type.
            if (currentEventType == FarmEventsType.None)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier, new LeagueDialogProperties(null)));
            }
            else
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier, new LeagueDialogProperties(LeagueService.GetCurrentLeagueEvent(currentEventType))));
            }
        }
    }
}
