using System.Diagnostics;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Init step of the debug console (InitializationStep.TouchConsole): registers the game's
	/// console command handlers. Development builds only (DEBUG or TOUCH_CONSOLE_PRO).
	/// </summary>
	public static class TouchConsoleService
	{
		public static IPromise Initialize()
		{
			LoadingService.SetCurrentState(InitializationStep.TouchConsole);
			RegisterCommands();
			var promise = new Promise();
			promise.Resolve();
			return promise;
		}

		[Conditional("DEBUG")]
		[Conditional(BuildScriptDefinesConstants.kScriptDefineTouchConsolePro)]
		private static void RegisterCommands()
		{
			CoopCheats.Register();
			TutorialCheats.Register();
			StorageCheats.Register();
			NotificationCheats.Register();
			AdvertisementCheats.Register();
			HapticFeedbackCheats.Register();
			DeviceInfoConsoleConfig.Register();
			GGLogConsoleConfig.Register();
			FacebookCheats.Register();
		}
	}
}
