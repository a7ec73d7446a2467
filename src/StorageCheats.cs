/*
 * Adds a storage console command: Register hands this class to the command handler system, and the
 * command asks the server to add buildings for the current player.
 */
using Opencoding.CommandHandlerSystem;

namespace PELSALIA.AoK
{
	public static class StorageCheats
	{
		static StorageCheats()
		{
		}

		public static void Register()
		{
			CommandHandlers.RegisterCommandHandlers(typeof(StorageCheats));
		}

		[CommandHandler(Description = "Adds the specified building to the storage")]
		[CheatCategory(CheatCategory.Storage)]
		private static void StoreBuilding(int buildingId, int buildingStage, int amount)
		{
			// Only sends the request; local storage changes only through whatever updates the
			// server response triggers.
			AddBuildingCheatServerAction.Send(PlayerService.MyPlayerId, buildingId, buildingStage, amount);
		}
	}
}
