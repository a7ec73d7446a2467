using System;
using System.Linq;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	public class FarmTests
	{
		const string Dialogs = "UI/DialogLayer/";
		const string Menu = Dialogs + "BuildMenuDialog(Clone)/contentParent/BuildMenuDialogContent(Clone)/";
		const string DollarButton = Menu + "buyContainer/buyDollarView/buyWithDollarButton";
		const string Context = "UI/WorldAnchoredLayer/ContextMenuMainPanel(Clone)/";
		const string Place = "UI/HighlanderLayer/PlacementPanel(Clone)/";
		const string Celebration = "Farm/Particles/CelebrationPool/BuildingCelebrationParticle(Clone)";

		static GameObject Wait(string path, float seconds = 5)
		{
			Engine.RunUntil(() => Engine.FindActive(path) != null, seconds);
			return Engine.FindActive(path);
		}

		static void Click(string path)
		{
			Assert.NotNull(Wait(path));
			Engine.Click(path);
			Engine.Step(0.5f);
		}

		/// <summary>Starts the game with the tutorial over, so its advisor does not cover the farm.</summary>
		static void Begin()
		{
			GameFixture.Start();
			if (TutorialService.IsTutorialOrTeachingActive) Engine.Execute("console FinishTutorial");
			// Offers and advisors that open on their own are closed as a player would.
			for (int i = 0; i < 10; i++)
			{
				Engine.Step(0.5f);
				var open = Engine.FindActive("UI/DialogLayer").GetComponentsInChildren<CanvasGroup>()
					.FirstOrDefault(g => g.transform.parent?.name == "DialogLayer" && g.interactable && g.transform.Find("closeButton") != null);
				if (open == null) return;
				Engine.Click(Dialogs + open.name + "/closeButton");
			}
		}

		static long Coins => PlayerInventoryService.GetValue(ResourcesType.Coins);
		static long Gold => PlayerInventoryService.GetValue(ResourcesType.Rubies);
		static BuildingData[] Buildings => BuildingService.GetAllBuildings(true, FarmsType.MainFarm);
		static BuildingData Building(int id) => BuildingService.GetBuilding(true, FarmsType.MainFarm, id);

		/// <summary>The tap path of a building: the k-th "BaseBuilding(Clone)" root that shows it.</summary>
		static string Tap(int id)
		{
			string path = null;
			Engine.RunUntil(() =>
			{
				for (int k = 1; Engine.FindActive("BaseBuilding(Clone)#" + k) is GameObject go; k++)
					if (go.GetComponent<IsoBuildingComponent>().BuildingData?.BuildingId == id) return (path = "BaseBuilding(Clone)#" + k) != null;
				return false;
			}, 5);
			return path;
		}

		/// <summary>Buys the k-th building of a build menu tab (1 buildings, 2 decorations) and places it; returns its id.</summary>
		static int Build(int cell, bool gold, int tab = 1)
		{
			var before = Buildings.Select(b => b.BuildingId).ToArray();
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			if (tab > 1) Click(Dialogs + "BuildMenuDialog(Clone)/tabsParent/template(Clone)#" + tab);
			Click(Menu + "scroller/BuildingCell(Clone)#" + cell + "/clickArea");
			Click(gold ? Menu + "buyContainer/buyGoldView/buyWithGoldButton" : DollarButton);
			Click(Place + "okBtn");
			Engine.RunUntil(() => Buildings.Length > before.Length, 5);
			return Buildings.Select(b => b.BuildingId).Except(before).Single();
		}

		/// <summary>Waits out the construction or upgrade of a building, then taps it to finish.</summary>
		static void Finish(int id)
		{
			Engine.RunUntil(() => BuildingService.GetConstructionData(true, FarmsType.MainFarm, id)?.RemainingTime.IsComplete != false, 8);
			Click(Tap(id));
			Engine.RunUntil(() => Building(id).BuildingState == BuildingState.Idle, 5);
			Assert.Equal(BuildingState.Idle, Building(id).BuildingState);
		}

		[Fact]
		public void PlaceBuildingWithDollarsAndGoldElseInsufficientFunds()
		{
			Begin();
			long coins = Coins, gold = Gold;
			// The farm (4th) costs 100,000 dollars: the missing amount is offered for gold instead.
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			Click(Menu + "scroller/BuildingCell(Clone)#4/clickArea");
			Click(DollarButton);
			Assert.NotNull(Wait(Dialogs + "InsufficientFundsDialog(Clone)/missingResourcesWidgets[0]"));
			Assert.Equal(coins, Coins);
			Click(Dialogs + "InsufficientFundsDialog(Clone)/closeButton");
			// A second storage (5th) is over its limit: the limit panel shows in place of the buy and storage buttons.
			Click(Menu + "scroller/BuildingCell(Clone)#5/clickArea");
			Assert.NotNull(Engine.FindActive(Menu + "maxLimitReachedContainer"));
			Assert.Null(Engine.FindActive(Menu + "buyContainer"));
			Click(Dialogs + "BuildMenuDialog(Clone)/closeButton");

			int dwelling = Build(1, false);
			Assert.Equal(BuildingState.Constructing, Building(dwelling).BuildingState);
			Assert.Equal(16, Building(dwelling).XmlId);
			Assert.Equal(coins - 50, Coins);
			Finish(dwelling);

			int woodcutter = Build(2, true);
			Assert.Equal(192, Building(woodcutter).XmlId);
			Assert.Equal(gold - 5, Gold);
			Finish(woodcutter);
			// The ghost let go of each placed model (GhostBuilding.OnDisable while its parent is deactivated).
			Assert.Empty(UnityEngine.Object.FindObjectOfType<GhostBuilding>(true).GetComponentsInChildren<BuildingComponent>(true));
		}

		[Fact]
		public void FinishedConstructionTapGivesWorkersAndHappiness()
		{
			Begin();
			var farm = FarmService.CurrentFarm;
			int workers = farm.FreeWorkers, happiness = farm.Happiness;
			int id = Build(1, false);
			Assert.NotNull(Wait(Tap(id) + "/buildingTransform/Scaffolding2x2(Clone)"));
			Finish(id);
			Assert.NotNull(Engine.FindActive(Celebration));
			Assert.NotNull(Wait(Tap(id) + "/buildingTransform/dwelling1(Clone)"));
			Assert.Equal(workers + 2, farm.FreeWorkers);
			Assert.Equal(happiness - 1, farm.Happiness);

			// The farm's wall (building 5 of the player state) is drawn as the fence around it: a tap on
			// the fence opens its menu to upgrade it; once the timer is done a tap finishes it.
			// It runs once round the unlocked land, gate included: no segment is drawn twice.
			var fence = UnityEngine.Object.FindObjectsOfType<FenceComponent>();
			Assert.Equal(fence.Length, fence.Select(s => (s.Type, s.Direction, s.position)).Distinct().Count());
			Assert.Contains(fence, s => s.Type == FenceType.Gate);
			Click("FenceSegment(Clone)");
			Click(Context + "ContextMenuUpgradeInfoComponent(Clone)/upgradeButton");
			Click(Dialogs + "UpgradeDialog(Clone)/buyWithDollarsButton");
			Assert.Equal(BuildingState.Upgrading, Building(5).BuildingState);
			Engine.RunUntil(() => BuildingService.GetConstructionData(true, FarmsType.MainFarm, 5).RemainingTime.IsComplete, 8);
			Click("FenceSegment(Clone)");
			Assert.NotNull(Engine.FindActive(Celebration));
			Assert.Equal(BuildingState.Idle, Building(5).BuildingState);
			Assert.EndsWith("_2", Engine.FindActive("FenceSegment(Clone)/fenceRenderer").GetComponent<SpriteRenderer>().sprite.name);
		}

		[Fact]
		public void SkipConstructionWithGold()
		{
			Begin();
			int id = Build(1, false);
			long gold = Gold;
			Click(Tap(id));
			Click(Context + "ContextMenuProgressComponent(Clone)/skipButton");
			Engine.RunUntil(() => BuildingService.GetConstructionData(true, FarmsType.MainFarm, id).RemainingTime.IsComplete, 2);
			Assert.True(BuildingService.GetConstructionData(true, FarmsType.MainFarm, id).RemainingTime.IsComplete);
			Assert.Equal(gold - 1, Gold);
			Finish(id);
		}

		[Fact]
		public void BuilderBusyQuickSkipThenPlace()
		{
			Begin();
			int first = Build(1, false);
			long gold = Gold;
			// A second building while the first is under construction: the builder is busy.
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			Click(Menu + "scroller/BuildingCell(Clone)#1/clickArea");
			Click(DollarButton);
			Assert.NotEqual("", Text(Dialogs + "QuickSkipDialog(Clone)/infoTextBottom"));
			Click(Dialogs + "QuickSkipDialog(Clone)/button");
			Engine.RunUntil(() => Building(first).BuildingState == BuildingState.Idle, 3);
			Assert.Equal(gold - 1, Gold);
			var before = Buildings.Select(b => b.BuildingId).ToArray();
			Click(Place + "okBtn");
			Engine.RunUntil(() => Buildings.Length > before.Length, 3);
			Finish(Buildings.Select(b => b.BuildingId).Except(before).Single());
		}

		[Fact]
		public void UpgradeBuildingWithDollars()
		{
			Begin();
			// Dwelling 3 of the player state, stage 1 -> 2 for 100 dollars.
			long coins = Coins;
			Click(Tap(3));
			Click(Context + "ContextMenuUpgradeInfoComponent(Clone)/upgradeButton");
			// Stage 2 needs no higher player level: no level hint.
			Assert.DoesNotContain("unlockLevelText", Engine.Dump(Dialogs + "UpgradeDialog(Clone)"));
			Click(Dialogs + "UpgradeDialog(Clone)/buyWithDollarsButton");
			Assert.Equal(BuildingState.Upgrading, Building(3).BuildingState);
			Assert.Equal(coins - 100, Coins);
			Finish(3);
			Assert.Equal(2, Building(3).Level);
		}
	
		[Fact]
		public void MoveModeRotatesBuilding()
		{
			Begin();
			bool rotated = Building(2).IsRotated;
			Engine.Hold(Tap(2), 1.5f);
			Click(Place + "rotateBtn");
			Click(Place + "okBtn");
			Assert.Equal(!rotated, Building(2).IsRotated);
		}

		/// <summary>Drags the ghost of the building in move mode by some tiles along x (half a tile more: the grab point sits on a tile corner).</summary>
		static void DragGhost(float tiles)
		{
			Engine.Step(1);
			var cam = Camera.main;
			var from = cam.WorldToScreenPoint(IsoTools.IsoWorld.Instance.IsoToScreen(Vector3.zero));
			var to = cam.WorldToScreenPoint(IsoTools.IsoWorld.Instance.IsoToScreen(new Vector3(tiles + 0.5f, 0, 0)));
			Engine.Execute(FormattableString.Invariant($"drag Farm/GhostBuilding/ghostBuilding {to.x - from.x} {to.y - from.y}"));
		}

		[Fact]
		public void MoveBuildingByDragNotOntoAnother()
		{
			Begin();
			var at = Building(2).GridPosition;
			Engine.Hold(Tap(2), 1.5f);
			// Onto the keep beside it: not placeable, OK is off.
			DragGhost(-3);
			Assert.False(Wait(Place + "okBtn").GetComponent<UnityEngine.UI.Button>().interactable);
			DragGhost(2);
			Click(Place + "okBtn");
			Assert.Equal(at.x - 1, Building(2).GridPosition.x);
			// And back.
			Engine.Hold(Tap(2), 1.5f);
			DragGhost(1);
			Click(Place + "okBtn");
			Assert.Equal(at.x, Building(2).GridPosition.x);
		}

		[Fact]
		public void DemolishBuilding()
		{
			Begin();
			int id = Build(1, false, 2);
			Finish(id);
			Engine.Hold(Tap(id), 1.5f);
			Click(Place + "demolishBtn");
			Assert.Equal("+10", Text(Dialogs + "DemolishDialog(Clone)/refunds/attributeWidgets[0]/valueText"));   // the garden's refund
			long coins = Coins;
			Click(Dialogs + "DemolishDialog(Clone)/okBtn");
			Engine.RunUntil(() => Building(id) == null, 3);
			Assert.Null(Building(id));
			Engine.Step(1);   // the server's answer keeps the refund
			Assert.InRange(Coins - coins, 10, 11);
			Assert.Null(Tap(id));
		}

		[Fact]
		public void StoreBuildingAndPlaceItFromStorage()
		{
			Begin();
			// The empty storage tab offers nothing to place.
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			Click(Dialogs + "BuildMenuDialog(Clone)/tabsParent/template(Clone)#3");
			Assert.DoesNotContain("confirmButton", Engine.Dump(Dialogs + "BuildMenuDialog(Clone)/contentParent/DecoStorageDialogContent(Clone)"));
			Click(Dialogs + "BuildMenuDialog(Clone)/closeButton");
			int id = Build(1, false, 2);
			Finish(id);
			int stored = BuildingStorageService.GetStorageAmount(2);
			Engine.Hold(Tap(id), 1.5f);
			Click(Place + "storageBtn");
			Assert.Null(Building(id));
			Assert.Equal(stored + 1, BuildingStorageService.GetStorageAmount(2));

			var before = Buildings.Select(b => b.BuildingId).ToArray();
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			Click(Menu + "scroller/BuildingCell(Clone)#3/clickArea"); // the saw mill shows its price
			Click(Dialogs + "BuildMenuDialog(Clone)/tabsParent/template(Clone)#2");
			Click(Menu + "scroller/BuildingCell(Clone)#1/clickArea"); // the stored garden: placed from storage, not bought
			Assert.NotNull(Engine.FindActive(Menu + "buyContainer/storageButton"));
			Assert.Null(Engine.FindActive(DollarButton));
			Click(Dialogs + "BuildMenuDialog(Clone)/tabsParent/template(Clone)#3");
			Click(Dialogs + "BuildMenuDialog(Clone)/contentParent/DecoStorageDialogContent(Clone)/buildingInfoView/confirmButton");
			Click(Place + "okBtn");
			Engine.RunUntil(() => Buildings.Length > before.Length, 3);
			var garden = Building(Buildings.Select(b => b.BuildingId).Except(before).Single());
			Assert.Equal(2, garden.XmlId);
			Assert.Equal(BuildingState.Idle, garden.BuildingState);
			Assert.Equal(stored, BuildingStorageService.GetStorageAmount(2));
			// The storage, empty again, shows nothing of the placed garden.
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			Click(Dialogs + "BuildMenuDialog(Clone)/tabsParent/template(Clone)#3");
			Assert.DoesNotContain("infoBtn", Engine.Dump(Dialogs + "BuildMenuDialog(Clone)/contentParent/DecoStorageDialogContent(Clone)"));
		}
	
		[Fact]
		public void ExpandFarmOnALockedPlotWithDollars()
		{
			Begin();
			// The sixth ground tile (plot 5) borders the unlocked plot of the player state.
			string tile = "GroundTile(Clone)#6";
			Assert.True(Wait(tile).GetComponent<GroundComponent>().IsLocked);
			long coins = Coins;
			int plots = ExpansionService.GetExpansionCount(true, FarmsType.MainFarm);
			Click(tile);
			// The dollar price shown, reduced while an expansion discount runs.
			string cost = Dialogs + "ExpansionDialog(Clone)/" + (Wait(Dialogs + "ExpansionDialog(Clone)/discountBadgeContainer", 1) != null ? "reducedDollarValueDisplay" : "dollarCostText");
			long price = long.Parse(Engine.FindActive(cost).GetComponent<TMPro.TMP_Text>().text);
			Click(Dialogs + "ExpansionDialog(Clone)/buyWithDollarsButton");
			Engine.RunUntil(() => !Engine.FindActive(tile).GetComponent<GroundComponent>().IsLocked, 3);
			Assert.False(Engine.FindActive(tile).GetComponent<GroundComponent>().IsLocked);
			Assert.Equal(plots + 1, ExpansionService.GetExpansionCount(true, FarmsType.MainFarm));
			// A coin or so may fly in meanwhile (an orc hunt's reward).
			Assert.InRange(coins - Coins, price - 5, price);
		}

		static string Text(string path) => Wait(path)?.GetComponent<TMPro.TMP_Text>().text;

		[Fact]
		public void InfoDialogsAndXpTooltip()
		{
			Begin();
			const string Top = "UI/HudLayer/HudTopPanel(Clone)/";
			Click(Tap(3));
			Click(Context + "ContextMenuUpgradeInfoComponent(Clone)/infoButton");
			Assert.Equal("Dwelling", Text(Dialogs + "BuildingInfoDialog(Clone)/recipeTitle"));
			Click(Dialogs + "BuildingInfoDialog(Clone)/closeButton");
			Click(Context + "FreespaceClickArea");
			Click(Top + "happinessInteractableButton");
			Assert.Equal(FarmService.CurrentFarm.Happiness.ToString(), Text(Dialogs + "HappinessDialog(Clone)/happinessValueText"));
			Click(Dialogs + "HappinessDialog(Clone)/closeButton");
			Click(Top + "workersInteractableButton");
			Assert.Equal(FarmService.CurrentFarm.FreeWorkers.ToString(), Text(Dialogs + "WorkersDialog(Clone)/freeWorkersText"));
			Click(Dialogs + "WorkersDialog(Clone)/closeButton");
			Engine.Click(Top + "xpInteractableButton");
			Assert.EndsWith("XP to the next level", Text("Farm/Tooltips/screenPool/prefab(Clone)/text"));
		}

		[Fact]
		public void PlotNotYetAvailableShowsTooltip()
		{
			Begin();
			// Locked plots without the expansion sign do not border the farm's land (an orc on one is collected instead).
			for (int k = 1; Engine.FindActive("GroundTile(Clone)#" + k) is GameObject tile; k++)
				if (tile.GetComponent<GroundComponent>().IsLocked && !tile.transform.Find("gridRenderer").GetComponent<SpriteRenderer>().sprite)
					Engine.Click("GroundTile(Clone)#" + k);
			Assert.Equal("This area cannot be unlocked yet.", Text("Farm/Tooltips/worldPool/prefab(Clone)/text"));
			Assert.Null(Engine.FindActive(Dialogs + "ExpansionDialog(Clone)"));
		}

		[Fact]
		public void VisitAnotherFarmFromAProfileAndReturn()
		{
			Begin();
			const string Profile = Dialogs + "PlayerProfileDialog(Clone)/";
			// The own profile offers no visit.
			Click("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton");
			Engine.RunUntil(() => Text(Profile + "playerNameTextField") == "Farmer", 5);
			Assert.Null(Engine.FindActive(Profile + "visitButton"));
			Click(Profile + "closeButton");

			string rows = Dialogs + "RankingListDialog(Clone)/contentParent/RankingListDialogContent(Clone)/Rows/";
			Click("UI/HudLayer/HudBottomMenu(Clone)/rankingButton");
			Engine.RunUntil(() => Text(rows + "Row1/Name") == "Bertha", 5);
			// The profile waits in the dialog queue until the ranking closes.
			Click(rows + "Row1");
			Click(Dialogs + "RankingListDialog(Clone)/closeButton");
			Click(Profile + "visitButton");
			Engine.RunUntil(() => !FarmService.CurrentFarm.IsMyPlayer, 5);
			Assert.Equal("Bertha", Text("UI/HudLayer/HudOtherPlayerFarmTopPanel(Clone)/playerNameText"));
			Assert.Equal(12, FarmService.CurrentFarm.Happiness);
			Assert.False(Wait("BaseBuilding(Clone)#1").GetComponent<IsoBuildingComponent>().BuildingData.IsMyPlayer);

			Click("UI/HudLayer/HudOtherPlayerFarmTopPanel(Clone)/returnToFarmButton");
			Engine.RunUntil(() => FarmService.CurrentFarm.IsMyPlayer, 5);
			Assert.Equal("Farmer", Text("UI/HudLayer/HudTopPanel(Clone)/playerNameText"));
			Assert.NotNull(Tap(4));
		}
	}
}
