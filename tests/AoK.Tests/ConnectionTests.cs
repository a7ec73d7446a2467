using System;
using PELSALIA.AoK;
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

		static bool Shown(string dialog) => Engine.FindActive(Dialogs + dialog) != null;

		static void Click(string path)
		{
			Assert.StartsWith("clicked", Engine.Click(path));
			Engine.Step(0.5f);
		}

		static bool BackOnFarm() => AppStateService.CurrentState() is HomeIsoGameState && !NetworkService.IsInConnectProcess &&
		                            NetworkService.Status == Core.Net.NetworkStatus.CONNECTED && Engine.FindActive(Lost) == null;

		[Fact]
		public void StoppedServerShowsConnectionLostAndRetryLogsInAgain()
		{
			GameFixture.Start();
			GameFixture.Server.Stop();
			WaitFor(() => Shown("ConnectionLostDialog(Clone)"));
			GameFixture.Server.Start();
			NetworkService.ConnectProcessSucceeded += () => System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"succeeded lost={Engine.FindActive(Lost) != null} {Environment.StackTrace}\n");
			NetworkService.ConnectProcessFailed += () => System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"failed lost={Engine.FindActive(Lost) != null} {Environment.StackTrace}\n");
			UIService.DialogClosed += id => System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"closed {id}\n");
			UIService.DialogOpened += id => System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"opened {id}\n");
			Click(Lost + "/retryButton");
			Engine.RunUntil(BackOnFarm, 20);
			System.IO.File.AppendAllText("/tmp/j1617/diag.txt", $"J1617 state={AppStateService.CurrentState()} connectProcess={NetworkService.IsInConnectProcess} status={NetworkService.Status} lost={Engine.FindActive(Lost) != null} scene={LoadingModel.CurrentScene}\n");
			WaitFor(BackOnFarm);
		}
	}
}
