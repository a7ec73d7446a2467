using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	public class EventTests
	{
		const string Dialogs = "UI/DialogLayer/";

		static void Click(string path)
		{
			Assert.True(Engine.RunUntil(() => Engine.FindActive(path) != null, 10), "not found: " + path);
			Engine.Click(path);
			Engine.Step(0.5f);
		}

		/// <summary>Closes dialogs other jobs' timers opened (e.g. an offer), so the HUD is free.</summary>
		static void CloseOpenDialogs()
		{
			foreach (Transform dialog in Engine.FindActive("UI/DialogLayer").transform)
				if (dialog.GetComponent<CanvasGroup>().interactable && dialog.Find("closeButton") != null)
					Engine.Click("UI/DialogLayer/" + dialog.name + "/closeButton");
			Engine.Step(0.5f);
		}

		static long Coins => PlayerInventoryService.GetValue(ResourcesType.Coins);

		/// <summary>Runs the job, checks it, then puts the inventory back for the other tests.</summary>
		static void KeepingInventory(System.Action job)
		{
			GameFixture.Start();
			CloseOpenDialogs();
			long coins = Coins, gold = PlayerInventoryService.GetValue(ResourcesType.Rubies), logs = PlayerInventoryService.GetValue(ResourcesType.Logs);
			try { job(); }
			finally
			{
				PlayerInventoryService.SetValue(ResourcesType.Coins, coins);
				PlayerInventoryService.SetValue(ResourcesType.Rubies, gold);
				PlayerInventoryService.SetValue(ResourcesType.Logs, logs);
			}
		}

		[Fact]
		public void ExplorationMapFromWatchtowerAndBackHome()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			const string visit = Dialogs + "WatchtowerDialog(Clone)/contentParent/WatchtowerDialogContent(Clone)/VisitButton";
			Click("UI/HudLayer/HudBottomMenu(Clone)/watchTowerButton");
			Click(visit);
			Assert.True(Engine.RunUntil(() => AppStateService.CurrentState() is ExplorationMapGameState && LoadingModel.CurrentScene == SceneType.ExplorationMap, 20));
			Assert.NotNull(Engine.FindActive("ExplorationMap"));

			// In the map the same visit button leads back to the home farm.
			Click("UI/HudLayer/HudBottomMenu(Clone)/watchTowerButton");
			Click(visit);
			Assert.True(Engine.RunUntil(() => AppStateService.CurrentState() is HomeIsoGameState && LoadingModel.CurrentScene == SceneType.MainFarm, 20));
			Assert.NotNull(Engine.FindActive("Outskirts/Doghouse"));
		}

		[Fact]
		public void DoghouseFreeTreatGivesRewardDoubledByAd() => KeepingInventory(() =>
		{
			long coins = Coins;
			Click("Outskirts/Doghouse");
			Click(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/giveTreatButton");
			// The free treat brings 50 coins; the ad doubles them.
			const string reward = Dialogs + "DogRewardDialog(Clone)/";
			Click(reward + "doubleRewardButton");
			Assert.True(Engine.RunUntil(() => Engine.FindActive(reward + "singleRewardText").GetComponent<TMPro.TMP_Text>().text == "50+50", 5));
			Click(reward + "collectButton");
			Assert.Equal(coins + 100, Coins);
			// The free treat is used up: the next one costs a treat.
			Assert.NotEqual("Free", Engine.FindActive(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/treatsText").GetComponent<TMPro.TMP_Text>().text);
			Click(Dialogs + "DoghouseMenuDialog(Clone)/closeButton");
		});

		[Fact]
		public void OrcHuntOnLockedPlotIsCollectedByTap() => KeepingInventory(() =>
		{
			Assert.True(Engine.RunUntil(() => OrcHuntService.HasActiveOrcHunt, 20));
			int plot = OrcHuntService.GetRandomActiveOrcHunt;
			long coins = Coins;
			// Ground tiles are spawned in expansion order, so plot n is the (n+1)-th tile.
			Click($"GroundTile(Clone)#{plot + 1}");
			Assert.False(OrcHuntService.IsExpansionOccupiedByOrcHunt(plot));
			Assert.True(Engine.RunUntil(() => Coins == coins + OrcHuntService.GetCollectionReward, 5));
		});

		[Fact]
		public void BalloonPopsIntoOfferAndBuyPaysAndRewards() => KeepingInventory(() =>
		{
			long coins = Coins, gold = PlayerInventoryService.GetValue(ResourcesType.Rubies);
			Assert.True(Engine.RunUntil(() => BalloonService.BalloonShouldBeSpawned(), 20));
			Click("Farm/Balloon");
			const string offer = Dialogs + "BalloonOfferDialog(Clone)/";
			Assert.Equal("5", Engine.FindActive(offer + "costsTextfield").GetComponent<TMPro.TMP_Text>().text);
			Click(offer + "buyButton");
			Assert.Equal(gold - 5, PlayerInventoryService.GetValue(ResourcesType.Rubies));
			Assert.True(Engine.RunUntil(() => Coins == coins + 100, 5));
			Assert.False(BalloonService.BalloonShouldBeSpawned());
		});
	
		static string Text(string path) => Engine.FindActive(path).GetComponent<TMPro.TMP_Text>().text;

		[Fact]
		public void PlayerLeagueShowsRankingAndTakesPushedPoints()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			Click("Outskirts/League");
			// 120 points pass the ranking threshold: the ranking tab opens with the server's rows.
			const string me = Dialogs + "LeagueDialog(Clone)/contentParent/LeagueRankingContent(Clone)/scroller/prefab(Clone)#2/";
			Assert.True(Engine.RunUntil(() => Engine.FindActive(me + "name") != null, 5));
			Assert.Equal("Farmer", Text(me + "name"));
			Assert.Equal("120", Text(me + "points"));
			Assert.Equal(120, LeagueService.GetLeagueEvent(1).Points);

			// UpdateLeagueEvent 432 pushed by the server moves the event's points.
			GameFixture.Server.PushFromState("UpdateLeagueEvent");
			Assert.True(Engine.RunUntil(() => LeagueService.GetLeagueEvent(1).Points == 150, 5));
			Click(Dialogs + "LeagueDialog(Clone)/closeButton");
		}
	}
}
