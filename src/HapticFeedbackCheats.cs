/*
 * Exposes a test cheat command that fires a chosen haptic feedback type through
 * HapticFeedbackService. Register adds this class's handlers to the command system, and the
 * command is available only after that call.
 */
using PELSALIA.AoK;
using Opencoding.CommandHandlerSystem;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class HapticFeedbackCheats
    {
        [CheatCategory(CheatCategory.Tests)]
        [CommandHandler(Description = "Tests the haptic feedback type")]
        static void HapticFeedback(HapticFeedbackType type)
        {
            HapticFeedbackService.Trigger(type);
        }

        public static void Register()
        {
            CommandHandlers.RegisterCommandHandlers(typeof(HapticFeedbackCheats));
        }
    }
}
