// Starts the game-server stand-in in-process and the game through example/'s scene setup, once per
// test run, and runs the engine until the home farm is entered. All tests share this one game, on a
// new device (own PlayerPrefs): the player starts in the tutorial, which TutorialTests plays first.
using System;
using System.IO;
using PELSALIA.AoK;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AoK.Tests
{
	public static class GameFixture
	{
		static readonly Lazy<GameServer.Server> server = new Lazy<GameServer.Server>(Boot);

		/// <summary>The running server stand-in; the first use starts server and game.</summary>
		public static GameServer.Server Server => server.Value;

		/// <summary>Starts the game; a tutorial still running (e.g. when TutorialTests did not run) is
		/// skipped with the console command and the dialogs it left are closed.</summary>
		public static void Start()
		{
			_ = server.Value;
			if (TutorialModel.IsTutorialFinished) return;
			Engine.Execute("console FinishTutorial");
			UIService.CloseAllDialogs();
			Engine.Step(0.5f);
		}

		/// <summary>Taps the HUD's action button until it opens this dialog; what the elements before it open is closed.</summary>
		public static void TapActionButtonUntil(ScreenIdentifier dialog)
		{
			for (int i = 0; i < 10 && !UIService.IsDialogVisible(dialog); i++)
			{
				UIService.CloseAllDialogs();
				Engine.Step(0.5f);
				Engine.Click("UI/HudLayer/HudTopPanel(Clone)/mainButton");
				Engine.Step(0.5f);
			}
			Assert.True(UIService.IsDialogVisible(dialog), dialog + " did not open");
		}

		/// <summary>Starts the game as a new player sees it, with the tutorial where it stands.</summary>
		public static void StartAsNewPlayer() => _ = server.Value;

		static GameServer.Server Boot()
		{
			Environment.SetEnvironmentVariable("AOK_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("aok-prefs-").FullName);
			var s = new GameServer.Server();
			s.Start();
			PELSALIA.AoK.Example.Scenes.Start();
			if (!Engine.RunUntil(() => AppStateService.CurrentState() is HomeIsoGameState, 60))
				throw new InvalidOperationException("The game did not reach the home farm: " + AppStateService.CurrentState());
			// The start's last step: the offers, then the sale offer check (before a test ends the tutorial).
			Engine.RunUntil(() => FarmPaymentModel.HasAnyCharacteristicsLoaded, 20);
			return s;
		}
	}
}
