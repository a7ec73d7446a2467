using System;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	// Connection loss, reconnect, maintenance and outdated client, with the fixture's in-process server.
	// Each test ends with the game back on the home farm and no dialog open.
	public class ConnectionTests
	{
		const string Dialogs = "UI/DialogLayer/";
		const string Lost = Dialogs + "ConnectionLostDialog(Clone)";

		static void WaitFor(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 20));

		static bool Shown(ScreenIdentifier dialog) => UIService.IsDialogVisible(dialog);

		static void Click(string path)
		{
			Assert.StartsWith("clicked", Engine.Click(path));
			Engine.Step(0.5f);
		}

		static bool BackOnFarm() => AppStateService.CurrentState() is HomeIsoGameState && !NetworkService.IsInConnectProcess &&
		                            NetworkService.Status == Core.Net.NetworkStatus.CONNECTED && !Shown(ScreenIdentifierType.ConnectionLostDialogIdentifier);

		[Fact]
		public void StoppedServerShowsConnectionLostAndRetryLogsInAgain()
		{
			GameFixture.Start();
			GameFixture.Server.Stop();
			WaitFor(() => Shown(ScreenIdentifierType.ConnectionLostDialogIdentifier));
			GameFixture.Server.Start();
			AppStateService.AddListenerToEnterState((a, b) => System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"enter {b} from {a} {(b is ConnectState ? Environment.StackTrace : "")}\n"));
			Click(Lost + "/retryButton");
			Engine.RunUntil(BackOnFarm, 20);
			System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"J1617 state={AppStateService.CurrentState()} connectProcess={NetworkService.IsInConnectProcess} status={NetworkService.Status} lost={Shown(ScreenIdentifierType.ConnectionLostDialogIdentifier)} scene={LoadingModel.CurrentScene}\n");
			WaitFor(BackOnFarm);
		}
	}
}
