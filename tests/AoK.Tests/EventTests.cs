using System.Collections.Generic;
using System.Linq;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace AoK.Tests
{
	/// <summary>Runs a class's tests in the order they are declared (the HUD's one action button shows one element at a time).</summary>
	public class DeclarationOrderer : ITestCaseOrderer
	{
		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
			testCases.OrderBy(c => ((IReflectionMethodInfo)c.TestMethod.Method).MethodInfo.MetadataToken);
	}

	[TestCaseOrderer("AoK.Tests.DeclarationOrderer", "AoK.Tests")]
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

		/// <summary>Taps the HUD action button, which must show this icon (elements come in ActionButtonDefinition's order).</summary>
		static void ActionButton(string icon)
		{
			Assert.True(Engine.RunUntil(() => ActionButtonService.GetCurrentActionIcon() == icon, 5), "action button shows " + ActionButtonService.GetCurrentActionIcon());
			Click("UI/HudLayer/HudTopPanel(Clone)/mainButton");
		}

		/// <summary>The camera is at the object's height (the bounds of the zoomed-out view hold x in place).</summary>
		static bool CameraOn(string path) => Mathf.Abs(CameraService.MainCamera.CameraPosition.y - Engine.FindActive(path).transform.position.y) < 0.1f;

		[Fact]
		public void DogActionButtonFocusesTheDoghouse()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			Assert.False(CameraOn("Outskirts/Doghouse"));
			ActionButton("DogActionIcn");
			Assert.True(Engine.RunUntil(() => CameraOn("Outskirts/Doghouse"), 5));
		}

		[Fact]
		public void WaterTowerActionButtonFocusesItAndTapOpensItsDialog()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			ActionButton("WaterTowerActionIcn");
			Assert.True(Engine.RunUntil(() => CameraOn("Outskirts/WaterTower"), 5));
			Click("Outskirts/WaterTower");
			// The first opening already shows the water tower's upgrade.
			Assert.Equal("Stage 1", Engine.FindActive(Dialogs + "WaterTowerDialog(Clone)/contentParent/UpgradeOutskirtBuildingDialogContent(Clone)/maxLevelReachedHolder/levelText").GetComponent<TMPro.TMP_Text>().text);
			Assert.DoesNotContain("upgradeButton", Engine.Dump(Dialogs + "WaterTowerDialog(Clone)/contentParent/UpgradeOutskirtBuildingDialogContent(Clone)"));   // at its last stage: nothing to upgrade
			Click(Dialogs + "WaterTowerDialog(Clone)/closeButton");
		}

		[Fact]
		public void ExplorationMapFromWatchtowerAndBackHome() => KeepingInventory(() =>
		{
			const string visit = Dialogs + "WatchtowerDialog(Clone)/contentParent/WatchtowerDialogContent(Clone)/VisitButton";
			// The map's main farm indicator follows the farm's timers from the first visit on: logs
			// started now are ready while the player is on the map, and a tap on it leads home.
			const string woodcutter = "BaseBuilding(Clone)/buildingTransform/woodcutter1(Clone)";
			Engine.RunUntil(() => ProductionService.GetProductionData(true, FarmsType.MainFarm, 4)?.RemainingTime.IsComplete != false, 10);
			if (ProductionService.GetProductionData(true, FarmsType.MainFarm, 4) != null)
			{
				PlayerInventoryService.SetValue(ResourcesType.Logs, 0);   // room for the logs an earlier class left
				Click(woodcutter);
			}
			Click(woodcutter);
			Click("UI/WorldAnchoredLayer/ContextMenuMainPanel(Clone)/ContextMenuRecipeComponent(Clone)/startButton");
			Click("UI/HudLayer/HudBottomMenu(Clone)/watchTowerButton");
			Click(visit);
			Click("ExplorationMap/Indicators/IconPool/IconIndicator(Clone)");
			Assert.True(Engine.RunUntil(() => AppStateService.CurrentState() is HomeIsoGameState && LoadingModel.CurrentScene == SceneType.MainFarm, 20));

			// In the map the same visit button leads back to the home farm.
			Click("UI/HudLayer/HudBottomMenu(Clone)/watchTowerButton");
			Click(visit);
			Assert.True(Engine.RunUntil(() => AppStateService.CurrentState() is ExplorationMapGameState && LoadingModel.CurrentScene == SceneType.ExplorationMap, 20));
			Click("UI/HudLayer/HudBottomMenu(Clone)/watchTowerButton");
			Click(visit);
			Assert.True(Engine.RunUntil(() => AppStateService.CurrentState() is HomeIsoGameState && LoadingModel.CurrentScene == SceneType.MainFarm, 20));
			Assert.NotNull(Engine.FindActive("Outskirts/Doghouse"));
		});

		[Fact]
		public void DoghouseFreeTreatGivesRewardDoubledByAd() => KeepingInventory(() =>
		{
			long coins = Coins;
			Click("Outskirts/Doghouse");
			// The doghouse's 10 treat points (OutskirtsInfo) are collected as a premium treat: the server's total is 2.
			Click(Dialogs + "DoghouseMenuDialog(Clone)/collectTreatsButton");
			Assert.True(Engine.RunUntil(() => PlayerInventoryService.GetValue(ResourcesType.TicketsPremium) == 2 && DogService.GetDogTreatCounter() == 0, 5));
			Click(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/giveTreatButton");
			// The free treat brings 50 coins; the ad doubles them.
			const string reward = Dialogs + "DogRewardDialog(Clone)/";
			Click(reward + "doubleRewardButton");
			Assert.True(Engine.RunUntil(() => Engine.FindActive(reward + "singleRewardText").GetComponent<TMPro.TMP_Text>().text == "50+50", 5));
			// With no treat left, collecting and sending pays once and leaves the send button usable.
			PlayerInventoryService.SetValue(ResourcesType.Tickets, 0);
			Click(reward + "collectAndSendButton");
			Assert.True(Engine.FindActive(reward + "collectAndSendButton").GetComponent<UnityEngine.UI.Button>().interactable);
			CloseOpenDialogs();
			Click(reward + "collectButton");
			Assert.Equal(coins + 100, Coins);
			// The free treat is used up: the next one costs a treat.
			Assert.NotEqual("Free", Engine.FindActive(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/treatsText").GetComponent<TMPro.TMP_Text>().text);
			// Buying treats opens the treat shop on its package: 5 treats for 5 gold.
			long treats = PlayerInventoryService.GetValue(ResourcesType.Tickets);
			Click(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/buyTreatsButton");
			Click(Dialogs + "ShopDialog(Clone)/contentParent/FarmPackagesContent(Clone)/buyButton");
			Assert.True(Engine.RunUntil(() => PlayerInventoryService.GetValue(ResourcesType.Tickets) == treats + 5, 5));
			Click(Dialogs + "ShopDialog(Clone)/closeButton");
			// The possible rewards: the dog package lists two, the premium dog package one, with nothing left of the two.
			Click(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/showMoreRewardsButton");
			Click(Dialogs + "ScrollListDialog(Clone)/closeButton");
			Click(Dialogs + "DoghouseMenuDialog(Clone)/tabsParent/template(Clone)#2");
			Click(Dialogs + "DoghouseMenuDialog(Clone)/contentParent/DoghouseDialogContent(Clone)/showMoreRewardsButton");
			Assert.DoesNotContain("RightText", Engine.Dump(Dialogs + "ScrollListDialog(Clone)/scroller"));
			Click(Dialogs + "ScrollListDialog(Clone)/closeButton");
			Click(Dialogs + "DoghouseMenuDialog(Clone)/closeButton");
		});

		[Fact]
		public void OrcHuntOnLockedPlotIsCollectedByTap() => KeepingInventory(() =>
		{
			Assert.True(Engine.RunUntil(() => OrcHuntService.HasActiveOrcHunt, 20));
			int plot = OrcHuntService.GetRandomActiveOrcHunt;
			long coins = Coins;
			// Ground tiles are spawned in expansion order, so plot n is the (n+1)-th tile. Checked at
			// once: the next spawn (every 5 s) may take the freed plot again.
			Engine.Click($"GroundTile(Clone)#{plot + 1}");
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
			Assert.Equal("5", Engine.FindActive(offer + "paidButtonArea/costsTextfield").GetComponent<TMPro.TMP_Text>().text);
			Click(offer + "paidButtonArea/buyButton");
			Assert.Equal(gold - 5, PlayerInventoryService.GetValue(ResourcesType.Rubies));
			Assert.True(Engine.RunUntil(() => Coins == coins + 100, 5));
			Assert.False(BalloonService.BalloonShouldBeSpawned());
		});

		[Fact]
		public void AdBalloonPlaysTheVideoThenGivesItsReward() => KeepingInventory(() =>
		{
			GameFixture.Server.Command("balloon 2"); // the server's next balloon: the ad one
			try
			{
				long coins = Coins;
				Assert.True(Engine.RunUntil(() => BalloonService.Phase == BalloonPhase.Idle && BalloonService.BalloonShouldBeSpawned(), 20));
				Click("Farm/Balloon");
				const string offer = Dialogs + "BalloonOfferDialog(Clone)/";
				Assert.DoesNotMatch("not found|costsTextfield|savingsTextfield", Engine.Dump(Dialogs + "BalloonOfferDialog(Clone)"));   // the pay balloon's cost and savings
				// Claiming shows only after the video has played through.
				Assert.Null(Engine.FindActive(offer + "freeButtonArea/claimButton"));
				Click(offer + "videoButton");
				Click(offer + "freeButtonArea/claimButton");
				Assert.True(Engine.RunUntil(() => Coins == coins + 50, 5));
			}
			finally { GameFixture.Server.Command("balloon 0"); }
		});
	
		static string Text(string path) => Engine.FindActive(path).GetComponent<TMPro.TMP_Text>().text;

		[Fact]
		public void PlayerLeagueShowsRankingAndTakesPushedPoints()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			Click("Outskirts/League");
			// 120 points pass the ranking threshold: the ranking tab opens with the server's rows after the header of ranks 1 to 3.
			const string rows = Dialogs + "LeagueDialog(Clone)/contentParent/LeagueRankingContent(Clone)/scroller/prefab(Clone)#";
			Assert.True(Engine.RunUntil(() => Engine.FindActive(rows + "3/rankEntryGO/name") != null, 5));
			Assert.Null(Engine.FindActive(rows + "1/rankEntryGO"));
			Assert.Equal("6", Text(rows + "2/rankEntryGO/level")); // Bertha's 5200 XP
			Assert.Equal("Farmer", Text(rows + "3/rankEntryGO/name"));
			Assert.Equal("120", Text(rows + "3/rankEntryGO/points"));
			Assert.Equal("7", Text(rows + "5/rankEntryGO/level")); // Dora's 6000 XP: the top level
			Assert.Equal(120, LeagueService.GetLeagueEvent(1).Points);

			// The league tab shows the points past the last reward and the top ranking reward;
			// UpdateLeagueEvent 432 pushed by the server moves the points.
			const string tab = Dialogs + "LeagueDialog(Clone)/contentParent/LeagueDialogContent(Clone)/";
			Click(Dialogs + "LeagueDialog(Clone)/tabsParent/template(Clone)#1");
			Assert.Equal("120 points", Text(tab + "progressBarText"));
			Assert.Equal("Collect points to win rewards! Reach 1 rewards to enter the ranking.", Text(tab + "eventBodyTextfield"));
			Assert.Equal("RubiesIcn", Engine.FindActive(tab + "topRewardImages[0]").GetComponent<UnityEngine.UI.Image>().sprite.name);
			GameFixture.Server.PushFromState("UpdateLeagueEvent");
			Assert.True(Engine.RunUntil(() => LeagueService.GetLeagueEvent(1).Points == 150 && Text(tab + "progressBarText") == "150 points", 5));
			Click(Dialogs + "LeagueDialog(Clone)/closeButton");
		}

		[Fact]
		public void CollectionLeagueOpensFromHudWithItsRewardRows()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			Click("UI/HudLayer/HudTopPanel(Clone)/collectionLeagueButton");
			const string dialog = Dialogs + "CollectionLeagueDialog(Clone)/";
			Assert.Matches(@"^\d\d:\d\d$", Text(dialog + "timerText"));
			// The league info for the running league brings 40 points: 20 reached, 60 next, 100 locked.
			const string row = dialog + "contentParent/CollectionLeagueDialogContent(Clone)/rewardComponents";
			Assert.Equal("50", Text(row + "[0]/attributeWidget/valueText"));
			Assert.Equal("completedSprite", Engine.FindActive(row + "[0]/progressImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
			Assert.Null(Engine.FindActive(row + "[1]/progressImage"));
			Assert.Equal("lockedSprite", Engine.FindActive(row + "[2]/progressImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
			Click(dialog + "closeButton");
		}

		[Fact]
		public void PendingRewardsAreClaimedFromTheActionButton() => KeepingInventory(() =>
		{
			PlayerInventoryService.SetValue(ResourcesType.Rubies, 50);
			PlayerInventoryService.SetValue(ResourcesType.Coins, 500);
			// Compensation 501 opens the league reward dialog; the server's total is 60 gold.
			ActionButton("RewardActionIcn");
			Assert.Equal("compensationDialog_title", Text(Dialogs + "LeagueRewardDialog(Clone)/titleTextfield"));
			Click(Dialogs + "LeagueRewardDialog(Clone)/collectButton");
			Assert.True(Engine.RunUntil(() => PlayerInventoryService.GetValue(ResourcesType.Rubies) == 60, 5));
			Assert.Null(PendingInventoryService.GetPendingItem(501));
			// Birthday gift 502 opens the claim dialog; the server's total is 600 coins.
			ActionButton("GiftActionIcn");
			Click(Dialogs + "ClaimRewardDialog(Clone)/collectButton");
			Assert.True(Engine.RunUntil(() => Coins == 600, 5));
			// The player league's points reward 504 opens the league reward dialog; the server's total is 70 gold.
			ActionButton("RewardActionIcn");
			Assert.Equal("Congratulations!", Text(Dialogs + "LeagueRewardDialog(Clone)/titleTextfield"));
			Click(Dialogs + "LeagueRewardDialog(Clone)/collectButton");
			Assert.True(Engine.RunUntil(() => PlayerInventoryService.GetValue(ResourcesType.Rubies) == 70, 5));
			// The player league's ranking reward 505 fetches the ranking (second place, not the first reward's rank 3)
			// and opens the league reward dialog with league 1's balancing; the server's total is 80 gold.
			ActionButton("RewardActionIcn");
			const string body = Dialogs + "LeagueRewardDialog(Clone)/textfield";
			Assert.True(Engine.RunUntil(() => Engine.FindActive(body) != null && Text(body).Contains("player league"), 5));
			Click(Dialogs + "LeagueRewardDialog(Clone)/collectButton");
			Assert.True(Engine.RunUntil(() => PlayerInventoryService.GetValue(ResourcesType.Rubies) == 80, 5));
			// The purchase point event's reward 506 opens the claim dialog its config names; the server's total is 85 gold.
			ActionButton("GiftActionIcn");
			Assert.Equal("Bonus reward", Text(Dialogs + "ClaimRewardDialog(Clone)/titleTextfield"));
			Click(Dialogs + "ClaimRewardDialog(Clone)/collectButton");
			Assert.True(Engine.RunUntil(() => PlayerInventoryService.GetValue(ResourcesType.Rubies) == 85, 5));
		});

		[Fact]
		public void PurchasePointEventShowsPointsAndLeadsToTheShop()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			Click("UI/HudLayer/HudTopPanel(Clone)/rightSidePanel/PurchasePointHudIcon(Clone)/button");
			// PurchasePointInfo 437 brings 40 points: threshold 20 is reached, 100 not yet.
			Assert.Equal(40, PurchasePointEventService.GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints).Points);
			const string dialog = Dialogs + "PurchasePointEventDialog(Clone)/";
			Assert.Equal("purchasePointEvent_bonusAvailable", Text(dialog + "eventDescriptionTextfield"));
			Click(dialog + "showMeButton");
			Assert.True(UIService.IsDialogVisible(PELSALIA.AoK.Generated.ScreenIdentifierType.PaymentDialogIdentifier));
			Click(Dialogs + "PaymentDialog(Clone)/closeButton");
		}

		[Fact]
		public void DiscountEventsShowTheirInfoFromTheActionButton()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			const string info = Dialogs + "ExpansionDiscountInfoDialog(Clone)/";
			ActionButton("ExpansionSaleIcn");
			Assert.Equal("25%", Text(info + "discountValueDisplay"));
			Click(info + "closeButton");
			ActionButton("PrimeSaleIcn");
			Assert.Equal("30%", Text(info + "discountValueDisplay"));
			Click(info + "closeButton");
		}


		[Fact]
		public void LeagueOverviewFreeRewardIsTakenAndAHigherLeaguesIsLocked() => KeepingInventory(() =>
		{
			long coins = Coins;
			Click("Outskirts/League");
			Click(Dialogs + "LeagueDialog(Clone)/tabsParent/template(Clone)#3");
			// League level 1 (the player's) holds a free package of 100 coins, level 2 a gold package.
			const string cell = Dialogs + "LeagueDialog(Clone)/contentParent/LeagueOverviewContent(Clone)/scroller/prefab(Clone)#";
			const string reward = Dialogs + "LeagueOverviewRewardDialog(Clone)/";
			Click(cell + "1/button");
			Click(reward + "button");
			Assert.True(Engine.RunUntil(() => Coins == coins + 100, 5));
			Click(cell + "2/button");
			string tooltip = null;
			System.Action<string, Vector3, FarmSpaceType, int> dropped = (text, _, __, ___) => tooltip = text;
			TooltipService.TooltipDroped += dropped;
			Click(reward + "button");
			TooltipService.TooltipDroped -= dropped;
			Assert.Matches(@"^Reach .+ \d to unlock this reward\.$", tooltip);
			Click(reward + "closeButton");
			Click(Dialogs + "LeagueDialog(Clone)/closeButton");
		});

		[Fact]
		public void LeagueLevelChangesShowPromotionThenDemotion()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			// The league the server pushes (PlayerLeagueInfo 411, PlayerState.json entries 2: league 2, 3: league 1)
			// is compared with the one last seen; another one brings the action button.
			System.Action<int, int> push = (entry, level) => { GameFixture.Server.PushFromState("PlayerLeagueInfo", entry); Assert.True(Engine.RunUntil(() => PlayerService.LeagueLevel == level, 5)); };
			push(3, 1);
			const string dialog = Dialogs + "LeaguePromotionDialog(Clone)/";
			push(2, 2);
			ActionButton("LeaguePromoteActionIcn");
			Assert.Equal("You moved up to Wood league 2!", Text(dialog + "bodyTextfield"));
			// Its rewards button opens the overview on the player league's rewards, where league 2 has the same name.
			Click(dialog + "showMeLeagueRewardsObject/showMeLeagueRewardsButton");
			Assert.Equal("category_playerLeague", Text(Dialogs + "LeagueDialog(Clone)/contentParent/LeagueOverviewContent(Clone)/leagueTitle"));
			Assert.Equal("Wood league", Text(Dialogs + "LeagueDialog(Clone)/contentParent/LeagueOverviewContent(Clone)/scroller/prefab(Clone)#2/leagueNameTextfield"));
			Click(Dialogs + "LeagueDialog(Clone)/closeButton");
			push(3, 1);
			ActionButton("LeagueDemoteActionIcn");
			Assert.Matches(@"^You moved down to .+ 1\.$", Text(dialog + "bodyTextfield"));
			Assert.Null(Engine.FindActive(dialog + "showMeLeagueRewardsObject"));
			Click(dialog + "closeButton");
		}

		[Fact]
		public void CoopLeagueOfTheNextSeasonShowsCoopRankingAndTakesPushedPoints()
		{
			GameFixture.Start();
			CloseOpenDialogs();
			// The coop league season follows the player league's hour (PlayerState.json). The hour passes on the
			// server; the client asks for the events as its league timer does when a season starts.
			GameFixture.Server.SeasonsAhead = 3600;
			FarmEventInfoServerAction.Send(PlayerService.MyPlayerId);
			Assert.True(Engine.RunUntil(() => LeagueService.GetCurrentFarmEventsType() == FarmEventsType.CoopPoints, 5));
			try
			{
				// Without a coop the coop league is only teased.
				Click("Outskirts/League");
				Assert.Equal("Coop league", Text(Dialogs + "LeagueDialog(Clone)/contentParent/LeagueTeaserContent(Clone)/titleTextField"));
				Assert.Equal("Join a coop to take part in the coop league.", Text(Dialogs + "LeagueDialog(Clone)/contentParent/LeagueTeaserContent(Clone)/bodyTextField"));
				Click(Dialogs + "LeagueDialog(Clone)/closeButton");
				JoinCoopServerAction.Send(1, null, null);
				Assert.True(Engine.RunUntil(() => PlayerService.MyPlayer.CoopId == 1, 5));
				Click("Outskirts/League");
				// The ranking's first row is the header of the rewarded ranks 1 to 3.
				const string rows = Dialogs + "LeagueDialog(Clone)/contentParent/LeagueRankingContent(Clone)/scroller/prefab(Clone)#", mine = rows + "3/rankEntryGO/";
				Assert.True(Engine.RunUntil(() => Engine.FindActive(mine + "name") != null, 5));
				Assert.Equal("2", Text(rows + "2/rankEntryGO/level")); // Mill Valley's 500 coop XP
				Assert.Equal("Green Acres", Text(mine + "name"));
				Assert.Equal("80", Text(mine + "points"));
				// UpdateCoopLeagueEvent 433 pushed by the server moves the coop event's points.
				GameFixture.Server.PushFromState("UpdateCoopLeagueEvent");
				Assert.True(Engine.RunUntil(() => LeagueService.GetLeagueEvent(6).Points == 95, 5));
				Click(Dialogs + "LeagueDialog(Clone)/closeButton");
			}
			finally
			{
				if (PlayerService.MyPlayer.CoopId != 0) LeaveCoopServerAction.Send();
				GameFixture.Server.SeasonsAhead = 0;
				FarmEventInfoServerAction.Send(PlayerService.MyPlayerId);
				Engine.RunUntil(() => PlayerService.MyPlayer.CoopId == 0 && LeagueService.GetCurrentFarmEventsType() == FarmEventsType.PlayerPoints, 5);
			}
		}
	}
}
