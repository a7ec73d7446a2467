using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	// Connection loss, reconnect, maintenance and outdated client, with the fixture's in-process server.
	// Each test ends with the game back on the home farm and no connection dialog open.
	public class ConnectionTests
	{
		const string Dialogs = "UI/DialogLayer/";
		static readonly ScreenIdentifier Lost = ScreenIdentifierType.ConnectionLostDialogIdentifier;
		static readonly ScreenIdentifier Disconnected = new ScreenIdentifier("ConfirmationDialog", "Disconnected");

		static GameServer.Server Server => GameFixture.Server;

		static void WaitFor(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 20));

		static bool Shown(ScreenIdentifier dialog) => UIService.IsDialogVisible(dialog);

		// Taps the button of the visible dialog of that id.
		static void Click(ScreenIdentifier dialog, string button)
		{
			var view = UnityEngine.Object.FindObjectsOfType<ADialogView>().First(d => d.ScreenId == dialog && d.IsVisible);
			Assert.StartsWith("clicked", Engine.Click(Dialogs + view.name + "/" + button));
			Engine.Step(0.5f);
		}

		static bool BackOnFarm() => AppStateService.CurrentState() is HomeIsoGameState && !NetworkService.IsInConnectProcess &&
		                            NetworkService.Status == Core.Net.NetworkStatus.CONNECTED && !Shown(Lost);

		// Stops the server until the connection-lost dialog shows, starts it again (after whileDown) and taps retry.
		static void LoseConnectionAndRetry(Action whileDown = null)
		{
			GameFixture.Start();
			Server.Stop();
			WaitFor(() => Shown(Lost));
			whileDown?.Invoke();
			Server.Start();
			Click(Lost, "retryButton");
		}

		// Leaves a dialog that only a restart or the store would leave: closed, requests unblocked, connect again.
		static void ConnectAgainClosing(ScreenIdentifier dialog)
		{
			UIService.CloseDialog(dialog);
			NetworkService.ShouldBlockRequests = false;
			AppStateService.GoToConnectState();
			WaitFor(BackOnFarm);
		}

		[Fact]
		public void StoppedServerShowsConnectionLostAndRetryLogsInAgain()
		{
			long coins = PlayerInventoryService.GetValue(PELSALIA.AoK.Generated.Balancing.ResourcesType.Coins);
			LoseConnectionAndRetry();
			WaitFor(BackOnFarm);
			Assert.Equal(coins, PlayerInventoryService.GetValue(PELSALIA.AoK.Generated.Balancing.ResourcesType.Coins));
		}

		[Fact]
		public void DroppedConnectionReconnectsAndResendsTheQueuedRequest()
		{
			GameFixture.Start();
			int stored = BuildingStorageService.GetStorageAmount(187, 1);
			Server.Stop();
			Server.Start();
			WaitFor(() => NetworkService.Status != Core.Net.NetworkStatus.CONNECTED);
			Engine.Execute("console StoreBuilding 187 1 1");
			WaitFor(() => BuildingStorageService.GetStorageAmount(187, 1) == stored + 1 && BackOnFarm());
			BuildingStorageService.RemoveBuildingFromStorage(187, 1, 1);
		}

		[Fact]
		public void DisconnectByAnotherLoginShowsDialogAndConfirmReconnects()
		{
			GameFixture.Start();
			Server.Command("push DisconnectByLogin");
			WaitFor(() => Shown(Disconnected));
			Assert.NotEqual(Core.Net.NetworkStatus.CONNECTED, NetworkService.Status);
			Server.GatewayStatus = "unlisted"; // an unknown gateway status connects to production
			Click(Disconnected, "confirmButton");
			WaitFor(BackOnFarm);
			Server.GatewayStatus = "production";
		}

		[Fact]
		public void MaintenanceDialogRetriesUntilTheServerIsBack()
		{
			LoseConnectionAndRetry(() => Server.GatewayStatus = "prodmaintenance");
			WaitFor(() => Shown(ScreenIdentifierType.MaintenanceDialogIdentifier));
			string url = null;
			Application.LogCallback opened = (line, _, __) => url = line.StartsWith("Application.OpenURL: ") ? line.Substring(21) : url;
			Application.logMessageReceived += opened;
			Click(ScreenIdentifierType.MaintenanceDialogIdentifier, "facebookLinkButton");
			Application.logMessageReceived -= opened;
			Assert.NotEmpty(url);
			Click(ScreenIdentifierType.MaintenanceDialogIdentifier, "retryButton");
			WaitFor(() => Shown(ScreenIdentifierType.MaintenanceDialogIdentifier));
			Server.GatewayStatus = "production";
			Click(ScreenIdentifierType.MaintenanceDialogIdentifier, "retryButton");
			WaitFor(BackOnFarm);
		}

		[Fact]
		public void NewerAssetsOnLoginAskForARestart()
		{
			LoseConnectionAndRetry(() => Server.AssetVersion = 5);
			WaitFor(() => Shown(ScreenIdentifierType.ConfirmationDialogIdentifier));
			Server.AssetVersion = 0;
			ConnectAgainClosing(ScreenIdentifierType.ConfirmationDialogIdentifier);
		}

		[Fact]
		public void OutdatedClientShowsTheUpdateDialog()
		{
			LoseConnectionAndRetry(() => Server.GatewayStatus = "outdated");
			WaitFor(() => Shown(ScreenIdentifierType.UpdateDialogIdentifier));
			Assert.Matches("headerText .*text=\"Update available\"(.|\n)*generalDescriptionText .*text=\"A new version", Engine.Dump(Dialogs + "UpdateDialog(Clone)"));
			Server.GatewayStatus = "production";
			ConnectAgainClosing(ScreenIdentifierType.UpdateDialogIdentifier);
		}

		// A broken install: the game as its own program (example/, a copy of the build output without the
		// balancing bundle, own PlayerPrefs) stops in InitState behind the lock dialog; with the bundle back,
		// its retry runs the init again up to the home farm. The shared game only keeps the server running.
		[Fact]
		public void FailedInitShowsTheLockDialogAndRetryRunsItAgain()
		{
			_ = Server;
			string from = AppContext.BaseDirectory, app = Directory.CreateTempSubdirectory("aok-app-").FullName;
			void Copy(bool balancing)
			{
				foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				{
					string name = Path.GetRelativePath(from, file), to = Path.Combine(app, name);
					if (name.StartsWith("Assets/StreamingAssets/Bundles/balancing/") != balancing || !name.StartsWith("Assets/") && name.Contains('/')) continue;
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					File.Copy(file, to);
				}
			}
			Copy(false);
			var start = new ProcessStartInfo("dotnet", "Example.dll") { WorkingDirectory = app, RedirectStandardInput = true, RedirectStandardOutput = true };
			start.Environment["AOK_PERSISTENT_DATA_PATH"] = Path.Combine(app, "prefs");
			var log = new StringBuilder();
			using var game = Process.Start(start);
			game.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
			game.BeginOutputReadLine();
			bool Logged(string text, string command = null)
			{
				if (command != null && Time.frameCount % 30 == 0) game.StandardInput.WriteLine(command);
				lock (log) return log.ToString().Contains(text);
			}
			try
			{
				Assert.True(Engine.RunUntil(() => Logged("  LockControllerDialog [", "dump Lock"), 60));
				Copy(true);
				game.StandardInput.WriteLine("click Lock/LockControllerDialog/retryButton");
				Assert.True(Engine.RunUntil(() => Logged("Entered HomeIsoGameState"), 60));
				lock (log) Assert.Equal(2, Regex.Count(log.ToString(), "Entered InitState"));
			}
			finally
			{
				game.Kill();
				game.WaitForExit();
				Directory.Delete(app, true);
			}
		}
	}
}
