/*
 * Registers the command handlers declared on this type with the command handler system.
 */
using Opencoding.CommandHandlerSystem;

namespace PELSALIA.AoK {
	public class FacebookCheats {
		public static void Register() {
			CommandHandlers.RegisterCommandHandlers(typeof(FacebookCheats));
		}
	}
}
