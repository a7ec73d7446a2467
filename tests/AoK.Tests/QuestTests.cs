using System;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	public class QuestTests : IDisposable
	{
		const string Quests = "UI/DialogLayer/QuestDialog(Clone)/contentParent/QuestDialogContent(Clone)/";
		const string Task = Quests + "pendingDisplay/taskContainer/container/task(Clone)/";
		const string Name = "UI/DialogLayer/PlayerNameDialog(Clone)/";
		const string Donate = "UI/DialogLayer/DonateDialog(Clone)/";
		const string Profile = "UI/DialogLayer/PlayerProfileDialog(Clone)/";

		static long Have(ResourcesType type) => PlayerInventoryService.GetValue(type);
		static string Text(string path) => Engine.FindActive(path).GetComponent<TMP_Text>().text;

		internal static void Click(string path)
		{
			Assert.True(Engine.RunUntil(() => Engine.FindActive(path) != null, 5), "not shown: " + path);
			Engine.Click(path);
			Engine.Step(0.5f);
		}

		/// <summary>The tap path of woodcutter 4 of the player state.</summary>
		internal static string Woodcutter()
		{
			int k = 1;
			while (Engine.FindActive("BaseBuilding(Clone)#" + k).GetComponent<IsoBuildingComponent>().BuildingData.BuildingId != 4) k++;
			return "BaseBuilding(Clone)#" + k;
		}

		/// <summary>Closes the dialogs and reloads player, quests and inventory from the server
		/// (PlayerState.json: quest 1 building 1/2, 2 complete, 3 donate logs, 4 choose a name).</summary>
		public void Dispose() => Reload();

		static void Reload()
		{
			PlayerInfoServerAction.Send(PlayerService.MyPlayerId);
			QuestInfoServerAction.Send(PlayerService.MyPlayerId);
			InventoryInfoServerAction.Send(PlayerService.MyPlayerId);
			Engine.Step(2);
			UIService.CloseAllDialogs();   // also a sale offer shown after the start
			Engine.Step(0.5f);
		}

		/// <summary>Opens the quest menu on the server's quests and taps the given entry.</summary>
		static void OpenQuests(string entry = null)
		{
			GameFixture.Start();
			Reload();
			Click("UI/HudLayer/HudBottomMenu(Clone)/questMenuButton");
			if (entry != null) Click(Quests + entry);
		}

		/// <summary>Opens the quest menu and taps the list's quests until the one whose advisor says this shows.</summary>
		static void OpenQuest(string says)
		{
			OpenQuests();
			for (int k = 1; Engine.FindActive(Quests + "pendingDisplay/advisorWidget/textfield")?.GetComponent<TMP_Text>().text != says; k++)
				Click(Quests + "scroller/QuestCell(Clone)#" + k + "/widgets[0]/button");
		}

		[Fact]
		public void CollectFinishedQuestReward()
		{
			OpenQuests();   // the complete quest 2 is selected on opening
			long coins = Have(ResourcesType.Coins), xp = PlayerService.MyPlayer.Xp;
			Click(Quests + "completeDisplay/collectButton");
			Assert.Equal(coins + 30, Have(ResourcesType.Coins));
			Assert.Equal(xp + 20, PlayerService.MyPlayer.Xp);
			Assert.NotNull(QuestService.GetQuest(1));   // the other quests stay
			Reload();   // and the server keeps them, without quest 2
			Assert.Null(QuestService.GetQuest(2));
		}

		[Fact]
		public void SkipQuestTaskWithGold()
		{
			OpenQuest("Build 2 dwellings.");   // quest 1: 1 of 2 dwellings
			long rubies = Have(ResourcesType.Rubies);
			Assert.Equal("1/2", Text(Task + "progressText"));
			Assert.Equal("A home for the workers 1/1", Text(Quests + "pendingDisplay/advisorWidget/headerText"));
			Assert.Equal("Have 2 Dwelling", Text(Task + "descriptionText"));
			Click(Task + "button");   // 5 rubies for the whole task, 3 for the open half
			Assert.Equal(rubies - 3, Have(ResourcesType.Rubies));
			Assert.Equal("Complete", QuestService.GetQuest(1).State.ToString());   // its one task done
		}

		[Fact]
		public void ShowMeOnTaskAndAdvisorOpensTheirDialogs()
		{
			OpenQuests("highlightedQuestItemButton");   // quest 4: choose a name
			Click(Task + "showMeButton");
			Assert.False(UIService.IsDialogVisible(ScreenIdentifierType.QuestDialogIdentifier));
			Assert.True(UIService.IsDialogVisible(ScreenIdentifierType.PlayerNameDialogIdentifier));
			Reload();

			// Woodcutter 4 needs level 2 for stage 2: the advisor says so once the upgrade dialog closes.
			if (ProductionService.GetProductionData(true, FarmsType.MainFarm, 4) is ProductionData logs)
			{
				Engine.RunUntil(() => logs.RemainingTime.IsComplete, 10);
				Click(Woodcutter());   // collects e.g. the tutorial's logs first
			}
			Click(Woodcutter());
			Click("UI/WorldAnchoredLayer/ContextMenuMainPanel(Clone)/ContextMenuUpgradeInfoComponent(Clone)/upgradeButton");
			Click("UI/DialogLayer/UpgradeDialog(Clone)/buyWithDollarsButton");
			Click("UI/DialogLayer/UpgradeDialog(Clone)/closeButton");
			Click("UI/DialogLayer/AdvisorDialog(Clone)/showMeArea/showMeButton");
			Assert.True(UIService.IsDialogVisible(ScreenIdentifierType.QuestDialogIdentifier));   // level help
		}

		[Fact]
		public void DonateResourcesForQuest()
		{
			OpenQuest("Donate 2 logs.");   // quest 3
			Click(Task + "showMeButton");
			long logs = Have(ResourcesType.Logs);
			Engine.Execute("type " + Donate + "selectionSlider 1");
			Click(Donate + "donateButton");
			Engine.Execute("type " + Donate + "selectionSlider 5");   // more than the task still wants: held at 1
			Click(Donate + "donateButton");
			Assert.Equal(logs - 2, Have(ResourcesType.Logs));
			Assert.False(UIService.IsDialogVisible(ScreenIdentifierType.DonateDialogIdentifier));   // target reached
			Assert.True(Engine.RunUntil(() => QuestService.GetQuest(3).State.ToString() == "Complete", 3));   // the server's QuestUpdate
		}

		[Fact]
		public void ChoosePlayerNameForQuest()
		{
			OpenQuests("highlightedQuestItemButton");
			Click(Task + "showMeButton");
			Click(Name + "confirmButton");   // no name yet
			Assert.Equal("playerName_atLeastOneLetter", Text(Name + "errorDescription"));
			Engine.Execute("type " + Name + "inputField Hilda");
			Click(Name + "confirmButton");
			Assert.Equal("Hilda", PlayerService.MyPlayer.PlayerName);
			Assert.False(UIService.IsDialogVisible(ScreenIdentifierType.PlayerNameDialogIdentifier));
			Click("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton");   // the own profile, from the server
			Assert.True(Engine.RunUntil(() => Engine.FindActive(Profile + "infoContainer") != null, 5));
			Assert.Equal("Hilda", Text(Profile + "playerNameTextField"));
		}

		[Fact]
		public void BattleIntroOnFirstSessionThenHomeFarm()
		{
			GameFixture.Start();
			var tests = Configurations.AbTestConfiguration.AbTests;
			tests[0].TestGroupFactor = 1;   // puts player 1 in the intro group (ABTestConfiguration: every 2nd id)
			PlayerPrefs.SetInt("BattleIntroFinished", 0);
			try
			{
				AppStateService.GoToFetchDataState();   // the data fetch after login decides
				Click("BattleIntro/Canvas/ContinueButton");
				Assert.True(Engine.RunUntil(() => AppStateService.CurrentState() is HomeIsoGameState, 30));
				Assert.Equal(1, PlayerPrefs.GetInt("BattleIntroFinished", 0));
			}
			finally { tests[0].TestGroupFactor = 2; }
		}
	}
}
