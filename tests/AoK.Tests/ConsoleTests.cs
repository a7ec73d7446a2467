/*
 * Exercises the game's debug console end to end. Each command goes through Engine.Execute as a
 * "console ..." line, the console lines it adds are kept in LastLine, and its effect is then
 * checked on game services, HUD objects or the Application and Screen values. Effects that arrive
 * later are polled with WaitFor, which fails the test when Engine.RunUntil gives up. All tests
 * share one running game, so tests that change lasting state put it back before they end: they
 * leave the coop they joined, remove the buildings they stored, and restore the frame rate and
 * screen size.
 */
using System;
using System.Linq;
using Opencoding.Console;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	// Debug-console commands, typed as `console <command> <args>` lines after the start.
	public class ConsoleTests
	{
		/// <summary>
		/// Shared by all tests and overwritten by every Console call, so an assertion on it must
		/// come right after the command it checks.
		/// </summary>
		static string LastLine;

		// Runs the command; LastLine: what the console showed for it.
		static void Console(string line)
		{
			GameFixture.Start();
			// Counting the lines first lets LastLine hold only what this command added: with 40
			// lines before and 42 after, it is the last two joined by a newline.
			int before = DebugConsole.Lines.Count;
			Engine.Execute("console " + line);
			LastLine = string.Join("\n", DebugConsole.Lines.Skip(before));
			// Half a second of game time lets the command's immediate effects land before the
			// caller checks them; anything slower is polled with WaitFor.
			Engine.Step(0.5f);
		}

		/// <summary>
		/// The result of RunUntil is asserted, so a condition still false at the limit of 10 fails
		/// the test instead of being skipped silently.
		/// </summary>
		static void WaitFor(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 10));

		[Fact]
		public void CoopCheatsChangeTheCoopAndLeaveIt()
		{
			GameFixture.Start();
			JoinCoopServerAction.Send(2, null, null); // Mill Valley: no XP yet, level 1
			WaitFor(() => CoopService.MyCoop?.Id == 2);

			Console("AddCoopXp 60");
			WaitFor(() => CoopService.MyCoop.Xp == 60 && CoopService.MyCoop.Level == 1);
			Console("AddCoopLevel 1"); // up to the 100 XP of level 2
			WaitFor(() => CoopService.MyCoop.Xp == 100 && CoopService.MyCoop.Level == 2);
			// Adds to the 100 set by the level cheat: 100 + 60 = 160, and the level stays 2.
			Console("AddCoopXp 60");
			WaitFor(() => CoopService.MyCoop.Xp == 160 && CoopService.MyCoop.Level == 2);
			UIService.CloseAllDialogs();
			Engine.Click("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton"); // the own profile shows the coop's level
			WaitFor(() => Engine.FindActive("UI/DialogLayer/PlayerProfileDialog(Clone)/coopInfoContainer/coopLevelTextfield")?.GetComponent<TMPro.TMP_Text>().text == "2");
			UIService.CloseAllDialogs();
			// Read before the cheat so the wait below can compare against it.
			float unlock = CoopService.GetSecondsUntilCoopProjectsUnlock();
			Console("UpdateCoopMemberJoinTime 60");
			// Moving the join time back 60 s must cut the wait by about that much; 59 leaves a
			// second of slack, and Math.Max clamps at 0. Example: 300 s must drop to 241 s or
			// less, while 30 s must reach 0.
			WaitFor(() => CoopService.GetSecondsUntilCoopProjectsUnlock() <= Math.Max(0, unlock - 59));

			Console("AddCoopXp lots");
			// A non-numeric argument is rejected with a parse message, and the coop's XP is not
			// checked again.
			Assert.Contains("'lots' is not a valid Int32", LastLine);
			Console("LeaveCoop");
			WaitFor(() => PlayerService.MyPlayer.CoopId == 0);
		}

		[Fact]
		public void LeaderKicksAllMembersAndDonatesCoopFunds()
		{
			GameFixture.Start();
			JoinCoopServerAction.Send(3, null, null); // the state invites the player to Oak Hollow as its leader
			WaitFor(() => CoopService.MyCoop?.Id == 3);
			CoopMemberInfoServerAction.Send(3, null); // as the coop menu loads the members and the player's rank
			// Role 0 is the leader; KickAllMembers is issued only once the role has loaded.
			WaitFor(() => CoopService.MyCoopRole?.roleId == 0);
			Console("KickAllMembers");
			// Both the loaded member list and the coop's count must fall to 1, so only the player
			// remains.
			WaitFor(() => CoopService.MyCoop.Members?.Count == 1 && CoopService.MyCoop.MemberCount == 1);
			long funds = CoopInventoryService.GetValue(ResourcesType.CoopFunds);
			Console("DonateCoopFunds 2"); // twice the maximum: 10 dollar and 10 gold stacks, 1 fund each
			// 2 × (10 dollar stacks + 10 gold stacks) × 1 fund each = 40 funds more than before.
			WaitFor(() => CoopInventoryService.GetValue(ResourcesType.CoopFunds) == funds + 40);
			Console("LeaveCoop");
			WaitFor(() => PlayerService.MyPlayer.CoopId == 0);
		}

		[Fact]
		public void StoreBuildingAddsItToTheStorage()
		{
			// Read first, so the check compares against the current amount and not an absolute
			// number.
			int before = BuildingStorageService.GetStorageAmount(187, 1);
			Console("StoreBuilding 187 1 2");
			WaitFor(() => BuildingStorageService.GetStorageAmount(187, 1) == before + 2);
			// With too few arguments the console prints a usage line that starts with the
			// command's name.
			Console("StoreBuilding 187");
			Assert.Contains("'StoreBuilding' takes", LastLine);
			// Takes the two stored buildings out again, so the storage is back to its earlier
			// amount for other tests.
			BuildingStorageService.RemoveBuildingFromStorage(187, 1, 2);
		}

		[Fact]
		public void FinishTutorialEndsTheTutorial()
		{
			Console("FinishTutorial");
			// Checked without WaitFor: the flag must already be false after the command and its
			// half-second step.
			Assert.False(TutorialService.IsTutorialOrTeachingActive);
		}

		[Fact]
		public void DebugPanelsToggleTheConsoleAndTheFrameRate()
		{
			GameFixture.Start();
			// Two clicks on the same button show the console and then hide it again.
			QuestTests.Click("UI/HudLayer/ConsolePanel(Clone)/consoleButton");
			Assert.True(DebugConsole.IsVisible);
			QuestTests.Click("UI/HudLayer/ConsolePanel(Clone)/consoleButton");
			Assert.False(DebugConsole.IsVisible);
			QuestTests.Click("UI/HudLayer/ProfilePanel(Clone)/toggleButton");
			// The profile toggle switches the target frame rate to 30; a second click restores 60.
			Assert.Equal(30, Application.targetFrameRate);
			Engine.Step(0.5f);
			// The display needs a step to refresh; its text ends with the target rate in brackets.
			Assert.EndsWith("(30)", Engine.FindActive("UI/HudLayer/ProfilePanel(Clone)/fpsDisplay").GetComponent<TMPro.TMP_Text>().text);
			QuestTests.Click("UI/HudLayer/ProfilePanel(Clone)/toggleButton");
			Assert.Equal(60, Application.targetFrameRate);
		}

		[Fact]
		public void NotificationCheatsScheduleALocalNotification()
		{
			Console("ScheduleNotification \"Cows are hungry\" Farm");
			// The quoted text reaches the command as one argument; the message reads "id in delay:
			// category: text".
			Assert.Contains("Local notification 1 in 10 s: Farm: Cows are hungry", LastLine);
			Console("ScheduleDefinedNotification Html");
			// A predefined notification is also reported as notification 1.
			Assert.Contains("Local notification 1 in 10 s: Test: HTML codes", LastLine);
			Console("ScheduleDefinedNotification Morse");
			Assert.Contains("'Morse' is not a valid PredefinedNotification", LastLine);
		}

		[Fact]
		public void DeviceLogAdAndHapticCommandsRun()
		{
			Console("DeviceInfoTracking");
			// 1920 is Screen's starting width, which SetResolution has not yet changed.
			Assert.Contains("screenResolutionX: 1920.", LastLine);
			Console("DeviceSetupSetTargetFps 0");
			// A target of 0 comes out as 1.
			Assert.Equal(1, Application.targetFrameRate);
			// Restores 60 and, below, 1920x1080 so later tests see the usual frame rate and
			// screen.
			Console("DeviceSetupSetTargetFps 60");
			Console("DeviceSetupSetScreenSize 1280 720");
			Assert.Equal(1280, Screen.width);
			Console("DeviceSetupSetScreenSize 1920 1080");
			Console("AdTest");
			Assert.Contains("Heyzap mediation test suite", LastLine);
			// Logging is switched back on right after being switched off, so the rest of the run
			// logs as before.
			Console("LogDisableAll");
			Console("LogEnableAll");
			Console("HapticFeedback Success");
			// A valid haptic type must produce no line containing "Error".
			Assert.DoesNotContain("Error", LastLine);
			Console("HapticFeedback Buzz");
			Assert.Contains("'Buzz' is not a valid HapticFeedbackType", LastLine);
		}
	}
}
