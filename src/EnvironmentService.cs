/*
 * Fills the static EnvironmentModel with instance, zone, network and game ids plus the game
 * version, and reports the environment step to the loading sequence. Initialize returns a promise
 * that is already resolved, so callers can chain on it like on any other init step.
 * GetCompleteVersionString reads back the version that Initialize stored.
 */
namespace PELSALIA.AoK
{
	

	public static class EnvironmentService
	{
		//--------------------------------------------------------------------------------
		// fields
		//--------------------------------------------------------------------------------
		#region Fields

		private static bool isInitialized;

		#endregion




		//--------------------------------------------------------------------------------
		// main methods
		//--------------------------------------------------------------------------------
		#region Initialization

		/// <summary>
		/// Initialize all environment ids and version.
		/// </summary>
		public static IPromise Initialize()
		{
			var result = new Promise();
			// Repeat calls skip the loading-state change and the model writes, and get a promise
			// resolved on the spot.
			if (isInitialized)
			{
				result.Resolve();
				return result;
			}

			LoadingService.SetCurrentState(InitializationStep.Environment);

			EnvironmentModel.InstanceId = GetInstanceId();
			EnvironmentModel.ZoneId = GetZoneId();
			EnvironmentModel.NetworkId = 72;
			EnvironmentModel.GameId = Configurations.Game.GameId;
			EnvironmentModel.GameVersion = Configurations.Game.Version;

			result.Resolve();
			// The flag is set only after every model field has been written.
			isInitialized = true;
			return result;
		}

		#endregion




		//--------------------------------------------------------------------------------
		// details
		//--------------------------------------------------------------------------------
		#region Helpers
		
		private static int GetZoneId()
		{
			return 775;
		}

		private static int GetInstanceId()
		{
			// Normal instance
			return 1;
		}

		/// <summary>
		/// Formats as Major.Minor.Build with an optional -Addition suffix, so GameVersion must have
		/// been set by Initialize first.
		/// </summary>
		public static string GetCompleteVersionString()
		{
			return EnvironmentModel.GameVersion.CompleteVersion;
		}

		#endregion // Helpers
	}
}
