/*
 * Adds two console commands that turn all GGLog output on or off; Register must be called so the
 * command system finds the attributed static methods of this class.
 */
using Opencoding.CommandHandlerSystem;

namespace PELSALIA.AoK
{
    public static class GGLogConsoleConfig
    {
        public static void Register()
        {
            CommandHandlers.RegisterCommandHandlers(typeof(GGLogConsoleConfig));
        }

        [CommandHandlerAttribute(Description = "Enables all logs.")]
        static void LogEnableAll()
        {
            GGLog.EnableAllLogs();
        }

        [CommandHandlerAttribute(Description = "Disables all logs.")]
        static void LogDisableAll()
        {
            GGLog.DisableAllLogs();
        }
    }
}
