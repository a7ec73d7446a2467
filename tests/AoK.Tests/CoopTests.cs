/*
 * Drives the coop features through the game's own UI. Helpers click and type into objects found by
 * hierarchy path and read their TextMeshPro texts, while server actions are sent directly and
 * events are injected with GameFixture.Server.Command. Start clears the tutorial, the advisor and
 * open dialogs so the coop menu can open; Join and OpenCoopMenu build on it, and most tests end
 * with LeaveAndClose or EndProjectAndLeave. Membership and running projects outlive a test in the
 * shared game, so that cleanup lets the next test begin outside any coop with no dialog open.
 */
using System;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	// PlayerState.json: coops 1 "Green Acres" (Alice, Bob; one chat message) and 2 "Mill Valley" (Carol).
	public class CoopTests
	{
		/// <summary>
		/// Path prefixes of the coop menu dialog; each tab's content is instantiated under
		/// contentParent.
		/// </summary>
		const string Menu = "UI/DialogLayer/CoopMenuDialog(Clone)/";
		const string Content = Menu + "contentParent/";

		static void Click(string path)
		{
			// Asserting the "clicked" reply makes a missing or inactive path fail at once, instead
			// of a later wait timing out; the half-second step lets the UI react before the next
			// action.
			Assert.StartsWith("clicked", Engine.Click(path));
			Engine.Step(0.5f);
		}

		/// <summary>
		/// Engine.Execute answers "typed" for text inputs and "slid" for sliders, so both are
		/// accepted: Type(donate + "dollarSlider", "2") expects "slid".
		/// </summary>
		static void Type(string path, string text) => Assert.Matches("^(typed|slid) ", Engine.Execute($"type {path} {text}"));

		/// <summary>
		/// Gives null when the object is inactive or has no TextMeshProUGUI, so a WaitFor comparing
		/// it simply stays false until the text appears.
		/// </summary>
		static string Text(string path) => Engine.FindActive(path)?.GetComponent<TextMeshProUGUI>()?.text;

		static void WaitFor(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 10));

		/// <summary>
		/// 0 means the player is in no coop; LeaveAndClose waits for it.
		/// </summary>
		static long CoopId => PlayerService.MyPlayer.CoopId;

		// The coop menu waits behind other dialogs: end the tutorial, close its advisor and any offer shown.
		static void Start()
		{
			GameFixture.Start();
			if (TutorialService.IsTutorialOrTeachingActive) Engine.Execute("console FinishTutorial");
			const string advisor = "UI/DialogLayer/AdvisorDialog(Clone)";
			// At most 10 clicks, so an advisor that keeps coming back cannot loop forever; "==
			// true" treats a missing advisor (null) as not visible.
			for (int i = 0; i < 10 && Engine.FindActive(advisor)?.GetComponent<AdvisorDialog>().IsVisible == true; i++)
			{
				Engine.Click(advisor + "/button");
				Engine.Step(1);
			}
			// Two more seconds let queued dialogs appear before they are closed.
			Engine.Step(2);
			CloseDialogs();
		}

		static void CloseDialogs()
		{
			// Each visible dialog is closed through its own closeButton; Click asserts, so a
			// visible dialog without that button fails the test.
			foreach (var dialog in UnityEngine.Object.FindObjectsOfType<ADialogView>())
				if (dialog.IsVisible) Click("UI/DialogLayer/" + dialog.name + "/closeButton");
		}

		static void OpenCoopMenu()
		{
			Start();
			Click("UI/HudLayer/HudBottomMenu(Clone)/coopButton");
			Engine.Step(1);
		}

		static void Join(long coopId)
		{
			Start();
			// Joins through the server action directly, bypassing the menu, then waits for the
			// player's coop id to change.
			JoinCoopServerAction.Send(coopId, null, null);
			WaitFor(() => CoopId == coopId);
		}

		static void LeaveAndClose()
		{
			// Sends the leave only when in a coop, but always waits and closes dialogs, so it also
			// cleans up after a test that already left.
			if (CoopId != 0) LeaveCoopServerAction.Send();
			WaitFor(() => CoopId == 0);
			Engine.Step(1);
			CloseDialogs();
		}

		[Fact]
		public void SearchFindsACoopByNameAndJoinsIt()
		{
			OpenCoopMenu();
			string search = Content + "SearchCoopContent(Clone)/";
			// "#2" selects the second instance of the row prefab; waiting on it means the result
			// list has loaded.
			WaitFor(() => Text(search + "searchResultListGO/scroller/prefab(Clone)#2/nameTextfield") == "Mill Valley");
			Click(search + "languageFilterButton");
			Click(Menu + "closeButton"); // the language list opens once the menu is closed
			// The language list is checked and confirmed before the menu is reopened.
			Assert.Equal("English", Text("UI/DialogLayer/SelectionDialog(Clone)/option0/textfield"));
			Click("UI/DialogLayer/SelectionDialog(Clone)/confirmationButton");
			Click("UI/HudLayer/HudBottomMenu(Clone)/coopButton");
			string tooltip = null;
			// Captures the text of any tooltip dropped during the search click; it is unsubscribed
			// right after so later clicks cannot overwrite it.
			Action<string, Vector3, FarmSpaceType, int> dropped = (text, _, __, ___) => tooltip = text;
			TooltipService.TooltipDroped += dropped;
			Type(search + "searchInputField", "nobody");
			Click(search + "searchButton");
			TooltipService.TooltipDroped -= dropped;
			Assert.Equal("coopSearch_notFound", tooltip);

			// The lowercase query still finds "Green Acres".
			Type(search + "searchInputField", "green acres");
			Click(search + "searchButton");
			WaitFor(() => Text(Content + "CoopInfoContent(Clone)/coopNameTextfield") == "Green Acres");
			Click(Content + "CoopInfoContent(Clone)/joinButton");
			WaitFor(() => CoopId == 1 && ChatService.ChatConnectionStatus == ChatStatus.Connected);
			// Three members: the two in the saved state plus the player.
			Assert.Equal(3, CoopService.MyCoop.MemberCount);
			LeaveAndClose();
		}

		[Fact]
		public void FoundingChecksTheNameThenFoundsAndEditsTheCoop()
		{
			OpenCoopMenu();
			// Without a coop, tab #1 holds the founding form; once in a coop, the same tab shows
			// CoopInfoContent.
			Click(Menu + "tabsParent/template(Clone)#1");
			string found = Content + "CoopFoundContent(Clone)/";
			Click(found + "foundButton");
			// An empty name is refused locally, so the message is there right after the click
			// without waiting.
			Assert.Equal("coopError_atLeastOneLetter", Text(found + "errorMessageTextfield"));
			Type(found + "coopNameInput", "Green Acres");
			Click(found + "foundButton");
			// A duplicate name is refused by the server, so the message is awaited, and the player
			// stays in no coop.
			WaitFor(() => Text(found + "errorMessageTextfield") == "coopError_nameAlreadyExists");
			Assert.Equal(0, CoopId);

			long coins = PlayerInventoryService.GetValue(ResourcesType.Coins);
			Type(found + "coopNameInput", "Sunny Fields");
			Click(found + "foundButton");
			WaitFor(() => CoopId > 0 && Text(Content + "CoopInfoContent(Clone)/coopNameTextfield") == "Sunny Fields");
			// Founding costs exactly 100 coins.
			Assert.Equal(coins - 100, PlayerInventoryService.GetValue(ResourcesType.Coins));

			Click(Content + "CoopInfoContent(Clone)/editButton");
			Type(Content + "CoopEditContent(Clone)/coopDescInput", "Sunflowers");
			Click(Content + "CoopEditContent(Clone)/saveButton");
			WaitFor(() => Text(Content + "CoopInfoContent(Clone)/coopDescTextfield") == "Sunflowers");
			Assert.Equal("Sunflowers", CoopService.MyCoop.Description);
			LeaveAndClose();
		}

		[Fact]
		public void LeavingAfterConfirmingReturnsToTheSearch()
		{
			Join(2);
			OpenCoopMenu();
			// In a coop, tab #1 opens the coop's info.
			Click(Menu + "tabsParent/template(Clone)#1");
			WaitFor(() => Text(Content + "CoopInfoContent(Clone)/coopNameTextfield") == "Mill Valley");
			Click(Content + "CoopInfoContent(Clone)/leaveButton");
			Click("UI/DialogLayer/ConfirmationDialog(Clone)/confirmButton");
			WaitFor(() => CoopId == 0 && CoopService.MyCoop == null);
			// After leaving, the tabs rebuild and tab #2 becomes the search tab.
			WaitFor(() => Text(Menu + "tabsParent/template(Clone)#2/titleText") == "coopTab_search");
			LeaveAndClose();
		}

		[Fact]
		public void LeaderPromotesAMemberAndKicksACandidate()
		{
			Join(3); // the state invites the player to Oak Hollow as its leader
			OpenCoopMenu();
			Click(Menu + "tabsParent/template(Clone)#1");
			string members = Content + "CoopInfoContent(Clone)/scroller/prefab(Clone)#";
			string profile = "UI/DialogLayer/PlayerProfileDialog(Clone)/";
			// Member rows are numbered by instance; the second and third rows are the ones
			// promoted and kicked below.
			WaitFor(() => Text(members + "2/nameTextfield") == "Dora");
			Click(members + "2/playerProfileButton");
			WaitFor(() => Text(profile + "playerNameTextField") == "Dora");
			Click(profile + "changeRankButton");
			// The second rank button sets role 1 on member 10.
			Click("UI/DialogLayer/ChangeRankDialog(Clone)/rankButtons[1]");
			WaitFor(() => CoopService.GetMemberById(10).Role.roleId == 1);
			Click(profile + "closeButton");

			Click(members + "3/playerProfileButton");
			WaitFor(() => Text(profile + "playerNameTextField") == "Finn");
			Assert.NotNull(Engine.FindActive(profile + "changeRankButton")); // a candidate may be promoted
			Click(profile + "kickPlayerButton");
			Click("UI/DialogLayer/ConfirmationDialog(Clone)/confirmButton");
			// Member 11 is gone and the count drops from 3 to 2.
			WaitFor(() => CoopService.GetMemberById(11) == null);
			Assert.Equal(2, CoopService.MyCoop.MemberCount);
			LeaveAndClose();
		}

		[Fact]
		public void HelpIsSentAndTheMembersPointsCollected()
		{
			Join(1);
			OpenCoopMenu();
			// Tab #3 is the help tab, which shows 25 collectable points for this coop.
			Click(Menu + "tabsParent/template(Clone)#3");
			string help = Content + "CoopHelpContent(Clone)/";
			WaitFor(() => Text(help + "totalPointsTextfield") == "25");
			long points = PlayerInventoryService.GetValue(ResourcesType.LoyaltyPoints);
			Assert.NotEmpty(TooltipOf(help + "sendButton"));
			Click(help + "collectButton");
			WaitFor(() => Text(help + "totalPointsTextfield") == "0");
			Assert.DoesNotContain("Alice", Engine.Dump(Content + "CoopHelpContent(Clone)")); // the collected helpers' rows go with their list
			Assert.NotEmpty(TooltipOf(help + "collectButton"));   // nothing left to collect
			Engine.Step(4);   // an overlapped tooltip is cut short and goes too, not frozen on screen
			Assert.DoesNotContain("prefab(Clone)", Engine.Dump("Farm/Tooltips/screenPool"));
			Engine.Step(1);
			// 26 more than the count read before collecting: the 25 collected plus 1.
			Assert.Equal(points + 1 + 25, PlayerInventoryService.GetValue(ResourcesType.LoyaltyPoints));
			LeaveAndClose();
		}

		[Fact]
		public void OnlyTheLeaderEditsTheNoticeBoard()
		{
			string board = Content + "CoopNoticeBoardContent(Clone)/";
			for (long coop = 1; coop <= 3; coop += 2) // a member of Green Acres, then the leader of Oak Hollow
			{
				Join(coop);
				OpenCoopMenu();
				Click(Menu + "tabsParent/template(Clone)#6");
				WaitFor(() => Engine.FindActive(board + "coopXpText") != null);
				// The edit button exists only for the leader, so it is expected only in coop 3.
				Assert.Equal(coop == 3, Engine.FindActive(board + "editButton") != null);
				// Only coop 1 is left here; the loop ends in coop 3 with its board open, where the
				// editing below happens.
				if (coop == 1) LeaveAndClose();
			}
			Click(board + "editButton");
			Type(board + "coopNoticeInputField", "Harvest at noon");
			Click(board + "saveButton");
			WaitFor(() => Text(board + "coopNoticeTextfield") == "Harvest at noon");
			Assert.Equal("Harvest at noon", CoopService.MyCoop.InternalNotice);
			LeaveAndClose();
		}

		[Fact]
		public void TheVillageGetsFundsAnImprovementAndItsBuff()
		{
			Join(3);
			OpenCoopMenu();
			Click(Menu + "tabsParent/template(Clone)#7");
			string village = Content + "CoopVillageContent(Clone)/", donate = "UI/DialogLayer/DonateCoopFundsDialog(Clone)/";
			string activate = "UI/DialogLayer/ActivateCoopImprovementDialog(Clone)/", advisor = "UI/DialogLayer/AdvisorDialog(Clone)/";
			string buy = "UI/DialogLayer/BuyCoopImprovementDialog(Clone)/";
			Click(village + "donateButton");
			// Two dollar stacks give 2 funds, one per stack before the bank's buff.
			Type(donate + "dollarSlider", "2");
			Click(donate + "donateButton");
			WaitFor(() => Text(village + "fundsDisplay") == "2");
			Click(village + "fountain");
			Click(activate + "activateImprovementButton"); // level 0 has no buff: refused, nothing taken
			WaitFor(() => Text("UI/DialogLayer/ConfirmationDialog(Clone)/textFieldShort")?.EndsWith("InvalidLevel") == true);
			Click("UI/DialogLayer/ConfirmationDialog(Clone)/confirmButton");
			Assert.Equal("2", Text(village + "fundsDisplay"));
			Click(activate + "upgradeImprovementButton");
			Click(buy + "improvementUpgradeableAreaContainer/confirmBuyButton");
			// The upgrade uses both funds, so the display falls from 2 to 0.
			WaitFor(() => Text(village + "fountain/level") == "1" && Text(village + "fundsDisplay") == "0");
			Click(village + "fountain"); // buying closed the activate dialog
			Click(activate + "upgradeImprovementButton"); // level 1 is the fountain's last: nothing more to buy
			Assert.NotNull(Engine.FindActive(buy + "maxLevelReachedContainer"));
			Assert.Null(Engine.FindActive(buy + "improvementUpgradeableAreaContainer"));
			Click(buy + "closeButton");
			// With 0 funds the 1-fund activation is refused and the advisor explains why.
			Click(activate + "activateImprovementButton"); // the buff costs 1 fund
			WaitFor(() => Text(advisor + "advisorWidget/headerText") == "help_notEnoughCoopFunds_title");
			Click(advisor + "button");
			Click(activate + "addFundsButton");
			// Four stacks give 4 funds; the activation below spends 1, leaving 3.
			Type(donate + "dollarSlider", "4");
			Click(donate + "donateButton");
			Click(activate + "activateImprovementButton");
			WaitFor(() => Engine.FindActive(activate + "remainingTimeProgressbar") != null);
			Assert.Equal("3", Text(village + "fundsDisplay"));
			Click(activate + "closeButton");
			Click(Menu + "tabsParent/template(Clone)#5");
			// The fountain's buff raises the project XP from 100 to 110.
			Assert.Equal("110", Text(Projects + "projectXp")); // the buff: 10% more project XP
			Click(Menu + "tabsParent/template(Clone)#7");
			Click(village + "bank"); // costs 3 funds
			Click(activate + "upgradeImprovementButton");
			Click(buy + "improvementUpgradeableAreaContainer/confirmBuyButton");
			WaitFor(() => Text(village + "bank/level") == "1" && Text(village + "fundsDisplay") == "0");
			Click(village + "donateButton");
			Type(donate + "dollarSlider", "1");
			Assert.Equal("2", Text(donate + "dollarFunds/valueText")); // the bank's buff: 1.5 funds a stack, rounded
			Click(donate + "closeButton");
			LeaveAndClose();
		}

		/// <summary>
		/// Returns the text of the last tooltip dropped during the click and its half-second step,
		/// or null when the click dropped none.
		/// </summary>
		static string TooltipOf(string path)
		{
			string tooltip = null;
			Action<string, Vector3, FarmSpaceType, int> dropped = (text, _, __, ___) => tooltip = text;
			TooltipService.TooltipDroped += dropped;
			Click(path);
			TooltipService.TooltipDroped -= dropped;
			return tooltip;
		}

		[Fact]
		public void AnInvitationIsRejectedThenAcceptedAndTheLeaderInvitesAPlayer()
		{
			Join(1);
			string dialog = "UI/DialogLayer/PendingCoopInvitationDialog(Clone)/", icon = "UI/HudLayer/HudTopPanel(Clone)/iconImage";
			// The first pass rejects the invitation and the second accepts it; each pass sends a
			// fresh invitation to coop 3.
			for (int accept = 0; accept < 2; accept++)
			{
				GameFixture.Server.Command("invite 3 Dora");
				// The HUD icon changing to the invitation sprite shows the invitation has arrived.
				WaitFor(() => Engine.FindActive(icon)?.GetComponent<UnityEngine.UI.Image>().sprite?.name == "CoopInvitationActionIcn");
				Click("UI/HudLayer/HudTopPanel(Clone)/mainButton");
				WaitFor(() => Text(dialog + "dataArea/coopNameTextfield") == "Oak Hollow");
				// The warning appears because the player is still in Green Acres.
				Assert.Equal("You are already in Green Acres. Joining another coop makes you leave it.", Text(dialog + "dataArea/alreadyInCoopContainer/alreadyInCoopTextfield"));
				Click(dialog + (accept == 0 ? "dataArea/rejectButton" : "dataArea/acceptButton"));
				WaitFor(() => CoopService.GetPendingCoopInvitation() == null);
			}
			// Only the accepted invitation moves the player into coop 3.
			WaitFor(() => CoopId == 3);

			string ranking = "UI/DialogLayer/RankingListDialog(Clone)/", profile = "UI/DialogLayer/PlayerProfileDialog(Clone)/";
			// Opens a player's profile from the ranking list; the row number and the expected name
			// must match the list.
			Action<string, string> openProfile = (row, name) =>
			{
				Click("UI/HudLayer/HudBottomMenu(Clone)/rankingButton");
				WaitFor(() => Text(ranking + "contentParent/RankingListDialogContent(Clone)/Rows/Row" + row + "/Name") == name);
				Click(ranking + "contentParent/RankingListDialogContent(Clone)/Rows/Row" + row);
				Click(ranking + "closeButton"); // the profile waits in the queue until the list closes
				WaitFor(() => Text(profile + "playerNameTextField") == name);
			};
			// The join took the player out of Green Acres.
			Click("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton");
			WaitFor(() => Text(profile + "coopInfoContainer/coopNameTextfield") == "Oak Hollow");
			Assert.Null(Engine.FindActive(profile + "joinCoopContainer"));
			Click(profile + "closeButton");
			openProfile("2", "Conrad"); // in no coop: nothing of the own coop to leave
			Assert.Null(Engine.FindActive(profile + "coopInfoContainer"));
			Assert.Equal("This player is not in a coop.", Text(profile + "joinCoopContainer/noCoopText"));
			// The invite button here only drops a tooltip saying inviting is disabled.
			Assert.Equal("floatingText_coopInviteDisabled", TooltipOf(profile + "inviteButton"));
			Click(profile + "closeButton");
			openProfile("1", "Bertha");
			Click(profile + "inviteButton");
			// Confirming the invitation drops the success tooltip.
			Assert.Equal("floatingText_coopInviteSuccessful", TooltipOf("UI/DialogLayer/ConfirmationDialog(Clone)/confirmButton"));
			LeaveAndClose();
		}

		[Fact]
		public void ChatShowsTheRoomAndPostsAMessage()
		{
			Join(1);
			WaitFor(() => ChatService.ChatConnectionStatus == ChatStatus.Connected);
			string badge = "UI/HudLayer/HudBottomMenu(Clone)/chatIndicator";
			GameFixture.Server.Command("chat 1 8 Hi all"); // Bob writes: the HUD coop button shows the chat badge
			WaitFor(() => Engine.FindActive(badge) != null);
			OpenCoopMenu();
			string chat = Content + "CoopChatContent(Clone)/";
			// The new message is row #2 under the welcome message in row #1, so its arrival means
			// the room has loaded.
			WaitFor(() => Text(chat + "scroller/prefab(Clone)#2/chatText") == "Hi all");
			Assert.Equal("Welcome to Green Acres!", Text(chat + "scroller/prefab(Clone)#1/chatText"));
			Assert.Null(Engine.FindActive(badge));
			// Sending with an empty input posts nothing: no row #3 appears.
			Click(chat + "sendButton");
			Assert.Null(Engine.FindActive(chat + "scroller/prefab(Clone)#3"));

			Type(chat + "messageInput", "Hello coop");
			Click(chat + "sendButton");
			// The player's own message uses the own-row fields and shows the name "Farmer".
			WaitFor(() => Text(chat + "scroller/prefab(Clone)#3/ownChatText") == "Hello coop");
			Assert.Equal("Farmer", Text(chat + "scroller/prefab(Clone)#3/ownPlayerName"));
			LeaveAndClose();
		}

		/// <summary>
		/// Also used by the village test above; a C# constant may be used before its declaration.
		/// </summary>
		const string Projects = Content + "CoopProjectsContent(Clone)/";

		// Leads Oak Hollow; with start, its Bakery project (type 1, 30 s: 5 flour, 3 bread) runs.
		static void LeadOakHollow(bool start)
		{
			Join(3);
			// Loads the member list and the player's role; the wait confirms role 0, the leader.
			CoopMemberInfoServerAction.Send(3, null);
			WaitFor(() => CoopService.MyCoopRole?.roleId == 0);
			if (start) StartCoopProjectServerAction.Send(1, 1);
			// Waits in both cases, so without start it also confirms that no project is running.
			WaitFor(() => CoopProjectsService.HasRunningProject == start);
		}

		static void EndProjectAndLeave()
		{
			// Stops the running project only when one runs, then leaves through the common
			// cleanup.
			if (CoopProjectsService.HasRunningProject) StopCoopProjectServerAction.Send(CoopProjectsService.RunningProjectDataId);
			WaitFor(() => !CoopProjectsService.HasRunningProject);
			LeaveAndClose();
		}

		// The start and cancel confirmations wait in the dialog queue until the coop menu is closed.
		static void ConfirmAfterClosingTheMenu()
		{
			Click(Menu + "closeButton");
			Click("UI/DialogLayer/ConfirmationDialog(Clone)/confirmButton");
		}

		[Fact]
		public void TheLeaderStartsAProjectAfterConfirming()
		{
			LeadOakHollow(false);
			Click("UI/HudLayer/HudBottomMenu(Clone)/coopProjectButtonButton");
			WaitFor(() => Text(Projects + "projectName") == "coopProject_Bakery");
			Assert.Equal("coopProject_comingSoon", TooltipOf(Projects + "starsButtons[2]")); // two difficulties so far
			Assert.Matches(@"^\d+ XP to the next coop level$", TooltipOf(Projects + "coopXpHitArea"));
			Assert.Null(Engine.FindActive(Projects + "runningAreaContainer")); // nothing to cancel
			Click(Projects + "notRunningAreaContainer/startButton");
			ConfirmAfterClosingTheMenu();
			WaitFor(() => CoopProjectsService.RunningProjectTypeId == 1 && CoopProjectsService.RunningDifficulty == 1);
			// The second task icon of the HUD shows bread, one of the project's two demands.
			Assert.Equal("BreadIcn", Engine.FindActive("UI/HudLayer/HudBottomMenu(Clone)/taskImages[1]").GetComponent<UnityEngine.UI.Image>().sprite.name);
			EndProjectAndLeave();
		}

		[Fact]
		public void AMemberMayNotStartAProject()
		{
			Join(1);
			CoopMemberInfoServerAction.Send(1, null);
			// Role 2 is a plain member, who lacks the permission to start.
			WaitFor(() => CoopService.MyCoopRole?.roleId == 2);
			Click("UI/HudLayer/HudBottomMenu(Clone)/coopProjectButtonButton");
			WaitFor(() => Text(Projects + "projectName") == "coopProject_Bakery");
			Assert.Equal("coopProject_noPermission", TooltipOf(Projects + "notRunningAreaContainer/startButton"));
			Assert.False(CoopProjectsService.HasRunningProject);
			LeaveAndClose();
		}

		[Fact]
		public void TheLeaderCancelsTheRunningProject()
		{
			LeadOakHollow(true);
			Click("UI/HudLayer/HudBottomMenu(Clone)/coopProjectButtonButton");
			WaitFor(() => Engine.FindActive(Projects + "runningAreaContainer") != null);
			Assert.Null(Engine.FindActive(Projects + "notRunningAreaContainer")); // no second start
			Click(Projects + "runningAreaContainer/cancelButton");
			ConfirmAfterClosingTheMenu();
			WaitFor(() => !CoopProjectsService.HasRunningProject);
			LeaveAndClose();
		}

		[Fact]
		public void CompletingTheRunningProjectLevelsUpTheCoop()
		{
			LeadOakHollow(true);
			Engine.Execute("console CompleteRunningProject"); // collects the 5 flour and 3 bread it needs
			WaitFor(() => !CoopProjectsService.HasRunningProject && CoopService.MyCoop.Level == 2);
			// The completion is counted once, and the coop rises to level 2.
			Assert.Equal(1, CoopProjectsService.GetProject(1).Completions);
			// Keeps tapping the action button until the level-up dialog is the one shown.
			GameFixture.TapActionButtonUntil(PELSALIA.AoK.Generated.ScreenIdentifierType.LevelUpDialogIdentifier);
			Assert.Equal("2", Text("UI/DialogLayer/LevelUpDialog(Clone)/levelText"));
			UIService.CloseAllDialogs();
			LeaveAndClose();
		}

		[Fact]
		public void SetRemainingProjectTimeEndsTheProjectSooner()
		{
			LeadOakHollow(true);
			Engine.Execute("console SetRemainingProjectTime 2");
			// The end is now 2 s away; the check allows 1 s of slack.
			WaitFor(() => CoopProjectsService.EndTimestamp - TimeUtil.RealTimeSinceStartup < 3);
			// Read once the cheat has taken effect and before the project ends, so running out
			// adds no completion.
			int completions = CoopProjectsService.GetProject(1).Completions;
			WaitFor(() => !CoopProjectsService.HasRunningProject);
			Assert.Equal(completions, CoopProjectsService.GetProject(1).Completions); // ran out, not completed
			LeaveAndClose();
		}

		[Fact]
		public void AddProjectCompletionsUnlocksTheNextDifficulty()
		{
			LeadOakHollow(false);
			Engine.Execute("console AddProjectCompletions 1 2 1");
			// One added completion lifts the possible difficulty to 2.
			WaitFor(() => CoopProjectsService.GetProject(1).PossibleDifficulty == 2);
			Assert.Equal(1, CoopProjectsService.GetProject(1).Completions);
			LeaveAndClose();
		}
	}
}
