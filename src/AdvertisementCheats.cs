/*
 * Exposes a cheat command that opens the active ad service's test suite. Register must be called
 * once so the command system picks up the tagged static method in this class.
 */
using Opencoding.CommandHandlerSystem;

namespace PELSALIA.AoK
{
    public class AdvertisementCheats
    {
        public static void Register()
        {
            CommandHandlers.RegisterCommandHandlers(typeof(AdvertisementCheats));
        }

        [CommandHandler(Description = "Displays Ad information or the test suite (depending on the loaded framework)")]
        [CheatCategory(CheatCategory.Tests)]
        private static void AdTest()
        {
            AdvertisementService.ShowTestSuite();
        }
    }
}
