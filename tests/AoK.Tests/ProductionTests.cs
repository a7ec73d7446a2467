/*
 * Drives the running game through its UI to check production, market trade, contracts, fuel,
 * boosts, upgrades and shop purchases, then asserts the inventory and service state that each
 * click leaves. The tests share one game session, so every test begins with Begin: it ends the
 * tutorial, closes open dialogs and tops up coins, and each test then inherits whatever stock
 * earlier tests left. Clicks go through a helper that waits for the target to become active and
 * then advances the game half a second, so the effect has settled before the asserts read the
 * services. Several tests tidy up after themselves, collecting finished products or removing
 * goods, so that later tests find the woodcutter idle or planks missing.
 */
using System.Linq;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	public class ProductionTests
	{
		/// <summary>
		/// Scene path of the building that StartLogs taps. The tests read this building's state
		/// through Production, so tapping it starts or collects whatever Production reports.
		/// </summary>
		const string Woodcutter = "BaseBuilding(Clone)/buildingTransform/woodcutter1(Clone)";
		/// <summary>
		/// Ends in a slash so child names can be appended. Trimming the slash gives the panel
		/// itself, as StartProductionFromContextMenu does.
		/// </summary>
		const string Menu = "UI/WorldAnchoredLayer/ContextMenuMainPanel(Clone)/";
		const string Market = "UI/DialogLayer/FarmManagementDialog(Clone)/contentParent/FarmManagementContent(Clone)/";
		const string Contracts = "UI/DialogLayer/ContractsDialog(Clone)/";

		/// <summary>
		/// Re-read on every access, so each use sees the current state. It is null while the
		/// building is idle, which StartLogs and the collect tests rely on.
		/// </summary>
		static ProductionData Production => ProductionService.GetProductionData(true, FarmsType.MainFarm, 4);
		static long Have(ResourcesType type) => PlayerInventoryService.GetValue(type);
		/// <summary>
		/// Dereferences without null checks, so a missing object or text component fails the test
		/// with an exception rather than returning null.
		/// </summary>
		static string Text(string path) => Engine.FindActive(path).GetComponent<TMPro.TMP_Text>().text;

		/// <summary>
		/// Fails with the path in the message if the target never becomes active within RunUntil's
		/// limit of 5. After the click it steps half a second so the click's effects apply before
		/// the caller asserts.
		/// </summary>
		static void Click(string path)
		{
			Assert.True(Engine.RunUntil(() => Engine.FindActive(path) != null, 5), "not shown: " + path);
			Engine.Click(path);
			Engine.Step(0.5f);
		}

		/// <summary>Starts the game with the tutorial over, so its advisor does not cover the farm.</summary>
		static void Begin()
		{
			GameFixture.Start();
			// Runs only while the tutorial is active, so a session already past it skips the
			// console call. The step that follows lets the tutorial's end settle before dialogs
			// are closed.
			if (TutorialService.IsTutorialOrTeachingActive) Engine.Execute("console FinishTutorial");
			Engine.Step(1);
			CloseDialogs();
			// Adds 300 rather than setting a value, so a balance of 299 becomes 599. Tests that
			// check coin changes read the balance after this call.
			if (Have(ResourcesType.Coins) < 300) PlayerInventoryService.IncreaseValue(ResourcesType.Coins, 300);   // earlier classes spend them
		}

		/// <summary>Closes the dialogs on screen (e.g. the sale offer the start opens).</summary>
		static void CloseDialogs()
		{
			// Makes five passes because closing one dialog can uncover another. Only visible,
			// interactable dialogs that have a closeButton child are clicked, so dialogs that are
			// fading or have no close button are left alone.
			for (int i = 0; i < 5; i++)
				foreach (Transform dialog in Engine.FindActive("UI/DialogLayer").transform)
					if (dialog.gameObject.activeSelf && dialog.GetComponent<CanvasGroup>().interactable && dialog.Find("closeButton") != null)
						Click("UI/DialogLayer/" + dialog.name + "/closeButton");
		}

		/// <summary>Taps the idle woodcutter and starts its recipe (logs) from the context menu.</summary>
		static void StartLogs()
		{
			Begin();
			// A finished product left by an earlier test is collected first. If that product is
			// still running, Production stays non-null and the next check returns without starting
			// anything, so the caller carries on with that running production.
			if (Production != null && Production.RemainingTime.IsComplete) Click(Woodcutter);   // collect what an earlier class left
			if (Production != null) return;
			Click(Woodcutter);
			// The regexes accept any storage counts and any level, so these checks hold whatever
			// stock and upgrades earlier tests left.
			Assert.Matches(@"^Logs \(in storage \d+/\d+\)$", Text(Menu + "ContextMenuRecipeComponent(Clone)/recipeTitle"));
			Assert.Matches(@"^Level \d+$", Text(Menu + "ContextMenuBuildingNameComponent(Clone)/levelText"));
			Click(Menu + "ContextMenuRecipeComponent(Clone)/startButton");
		}

		[Fact]
		public void StartProductionFromContextMenu()
		{
			StartLogs();
			// Checks the recipe id on the service instead of UI text, because the menu closes once
			// production starts.
			Assert.Equal(5000, Production.RecipeId);
			Assert.False(Engine.FindActive(Menu.TrimEnd('/')).GetComponent<CanvasGroup>().interactable);   // menu closed
		}

		[Fact]
		public void StartProductionWithTooFewLogsBuysThemWithGold()
		{
			Begin();
			const string Build = "UI/DialogLayer/BuildMenuDialog(Clone)/contentParent/BuildMenuDialogContent(Clone)/";
			Click("UI/HudLayer/HudBottomMenu(Clone)/buildMenuButton");
			Click(Build + "scroller/BuildingCell(Clone)#3/clickArea");   // the saw mill: 1 plank from 2 logs
			Click(Build + "buyContainer/buyDollarView/buyWithDollarButton");
			Click("UI/HighlanderLayer/PlacementPanel(Clone)/okBtn");
			// Single throws if the main farm holds zero or several buildings with XmlId 194, so
			// the test expects to place the only mill in the session.
			var mill = BuildingService.GetAllBuildings(true, FarmsType.MainFarm).Single(b => b.XmlId == 194);
			// Repeated scene objects are named BaseBuilding(Clone)#k. This tries k from 1 to 30
			// and picks the one whose building id matches the new mill; the null-conditional
			// operators skip missing objects and unset building data, and First throws if nothing
			// matches.
			string tap = "BaseBuilding(Clone)#" + Enumerable.Range(1, 30).First(k => Engine.FindActive("BaseBuilding(Clone)#" + k)?.GetComponent<IsoBuildingComponent>().BuildingData?.BuildingId == mill.BuildingId);
			// Waits on the service's construction timer rather than a fixed step, because the tap
			// below can only finish a construction that is complete.
			Engine.RunUntil(() => BuildingService.GetConstructionData(true, FarmsType.MainFarm, mill.BuildingId).RemainingTime.IsComplete, 8);
			Click(tap);   // finishes the construction
			// Removes every log, so the mill's 2-log recipe cannot be paid from stock and starting
			// it opens the insufficient funds dialog.
			PlayerInventoryService.DecreaseValue(ResourcesType.Logs, Have(ResourcesType.Logs));
			long gold = Have(ResourcesType.Rubies);
			Click(tap);
			Click(Menu + "ContextMenuRecipeComponent(Clone)/startButton");   // listed though its 2 logs are missing
			Click("UI/DialogLayer/InsufficientFundsDialog(Clone)/goldButton");
			Assert.Equal(5160, ProductionService.GetProductionData(true, FarmsType.MainFarm, mill.BuildingId).RecipeId);
			Assert.Equal(gold - 1, Have(ResourcesType.Rubies));   // 2 logs at half a gold each
			// Logs bought with gold go straight into the recipe, so the stock stays at zero.
			Assert.Equal(0, Have(ResourcesType.Logs));
		}

		[Fact]
		public void CollectFinishedProductsByTap()
		{
			StartLogs();
			// Waits for the timer. If it has not finished, the collect below leaves Production
			// non-null and the asserts fail.
			Engine.RunUntil(() => Production.RemainingTime.IsComplete, 10);
			long logs = Have(ResourcesType.Logs);
			Click(Woodcutter);
			// Collecting clears the production data and adds the recipe's 2 logs: with 7 logs
			// before the tap, 9 are expected.
			Assert.Null(Production);
			Assert.Equal(logs + 2, Have(ResourcesType.Logs));
			// The reward pellet "+2" is still on its way.
			Assert.Equal("+2", Text("Farm/RewardPellets/worldPool/prefab(Clone)/text"));
		}

		[Fact]
		public void FullStorageQuickSellsThenCollects()
		{
			StartLogs();
			// Fills the store to exactly 20 by adding the difference; with 13 in stock it adds 7.
			// With the store full, collecting overflows, so the tap opens the quick sell dialog
			// instead of adding the logs.
			PlayerInventoryService.IncreaseValue(ResourcesType.Logs, 20 - Have(ResourcesType.Logs));   // logs store 20
			long coins = Have(ResourcesType.Coins);
			Engine.RunUntil(() => Production.RemainingTime.IsComplete, 10);
			Click(Woodcutter);
			Assert.Equal("Use your Logs for contracts at the market.", Text("UI/DialogLayer/QuickSellDialog(Clone)/contractsText"));
			Click("UI/DialogLayer/QuickSellDialog(Clone)/sellButton");   // sells the 2 logs that do not fit
			Assert.Null(Production);
			Assert.Equal(20, Have(ResourcesType.Logs));
			// The 2 overflowing logs sell at 2 coins each, which gives the 4 coins.
			Assert.Equal(coins + 4, Have(ResourcesType.Coins));
		}

		[Fact]
		public void SellAndBuyGoodsAtTheMarket()
		{
			Begin();
			long logs = Have(ResourcesType.Logs), coins = Have(ResourcesType.Coins);
			Click("UI/HudLayer/HudBottomMenu(Clone)/farmManagementButton");
			Click(Market + "sellButton");   // sells every log at 2 coins
			Assert.Equal(0, Have(ResourcesType.Logs));
			// All logs sell at 2 coins each: 9 logs before the sale give coins + 18.
			Assert.Equal(coins + 2 * logs, Have(ResourcesType.Coins));
			Click(Market + "buyModeButton");
			Click(Market + "buyButton");    // buys one log for 4 coins
			Assert.Equal(1, Have(ResourcesType.Logs));
			// Buying back one log costs 4 of the gained coins: after selling 9 logs, coins end 14
			// above the start.
			Assert.Equal(coins + 2 * logs - 4, Have(ResourcesType.Coins));
			Click("UI/DialogLayer/FarmManagementDialog(Clone)/closeButton");
		}

		[Fact]
		public void FulfilContract()
		{
			Begin();
			// Adds four logs so the contract's 4-log order can be sent whatever stock earlier
			// tests left.
			PlayerInventoryService.IncreaseValue(ResourcesType.Logs, 4);
			long logs = Have(ResourcesType.Logs), coins = Have(ResourcesType.Coins);
			Click("UI/HudLayer/HudBottomMenu(Clone)/contractsButton");
			Click(Contracts + "contentParent/ContractsDialogContent(Clone)/fulfillContractHolder/sendButton");   // 4 logs for 1 coin
			// An extra second lets the delivery settle before the inventory is read.
			Engine.Step(1);
			Assert.Equal(logs - 4, Have(ResourcesType.Logs));
			Assert.Equal(coins + 1, Have(ResourcesType.Coins));
			Click(Contracts + "closeButton");
		}

		[Fact]
		public void DismissContractThenSkipTheWaitWithGold()
		{
			Begin();
			const string Side = Contracts + "contentParent/ContractsDialogContent(Clone)/";
			long gold = Have(ResourcesType.Rubies);
			Click("UI/HudLayer/HudBottomMenu(Clone)/contractsButton");
			Click(Side + "fulfillContractHolder/trashButton");
			// RewardId 0 marks the dismissed slot as waiting. Skipping with gold fills it again,
			// which the later assert reads as RewardId 1.
			Assert.Equal(0, MarketService.GetContract(1, 1).RewardId);   // waiting for a new order
			Assert.NotNull(Engine.FindActive(Side + "dismissContractHolder"));
			// Dump returns the slot's hierarchy as text, so the absence of the name sendButton
			// shows that no send action is offered.
			Assert.DoesNotContain("sendButton", Engine.Dump(Side.TrimEnd('/')));   // nothing to send on the waiting slot
			Click(Side + "dismissContractHolder/skipButton");
			Assert.Equal(1, MarketService.GetContract(1, 1).RewardId);
			Assert.Equal(gold - 1, Have(ResourcesType.Rubies));
			Click(Contracts + "closeButton");
		}

		[Fact]
		public void MissingPlanksAreBoughtWithGold()
		{
			Begin();
			// The pattern "is not { IsComplete: false }" also matches a null timestamp, so the
			// wait ends at once when no delivery is pending.
			Engine.RunUntil(() => MarketService.GetTimeStamp(FarmsType.MainFarm) is not { IsComplete: false }, 30);   // an earlier delivery first
			long gold = Have(ResourcesType.Rubies), coins = Have(ResourcesType.Coins), planks = Have(ResourcesType.Planks);
			Click("UI/HudLayer/HudBottomMenu(Clone)/contractsButton");
			Click(Contracts + "contentParent/ContractsDialogContent(Clone)/scroller/ContractCell(Clone)/slot1");   // 2 planks for 2 coins
			Click(Contracts + "contentParent/ContractsDialogContent(Clone)/fulfillContractHolder/sendButton");
			Assert.Equal("2", Engine.FindActive("UI/DialogLayer/InsufficientFundsDialog(Clone)/costContainer/goldCostText").GetComponent<TMPro.TMP_Text>().text);
			Click("UI/DialogLayer/InsufficientFundsDialog(Clone)/goldButton");   // buys the planks, then sends
			Engine.Step(1);
			Assert.Equal(gold - 2, Have(ResourcesType.Rubies));
			// The planks are bought and spent in one step, so the count ends where it began. The
			// trader test removes its 2 planks so that this test finds them missing.
			Assert.Equal(planks, Have(ResourcesType.Planks));
			Assert.Equal(coins + 2, Have(ResourcesType.Coins));
			Click(Contracts + "closeButton");
		}

		[Fact]
		public void ContractWaitIsSkippedByWatchingAnAd()
		{
			Begin();
			const string Side = Contracts + "contentParent/ContractsDialogContent(Clone)/";
			long gold = Have(ResourcesType.Rubies);
			Click("UI/HudLayer/HudBottomMenu(Clone)/contractsButton");
			Click(Side + "fulfillContractHolder/trashButton");
			Click(Side + "dismissContractHolder/adButton");   // the ad stand-in reports the video watched
			Assert.Equal(1, MarketService.GetContract(1, 1).RewardId);
			// The ad route leaves gold untouched, while the skip button in the dismiss test costs
			// 1.
			Assert.Equal(gold, Have(ResourcesType.Rubies));
			Click(Contracts + "closeButton");
		}

		[Fact]
		public void FuelTheFarmMachineWithLogs()
		{
			Begin();
			// Adds a log so fuel is available even when earlier tests emptied the stock.
			PlayerInventoryService.IncreaseValue(ResourcesType.Logs, 1);
			long logs = Have(ResourcesType.Logs);
			Click("Outskirts/FarmMachinePlayerXp");   // logs, the first fuel, come preselected
			Assert.Equal("+ 2 days", Text(Menu + "ContextMenuFuelComponent(Clone)/timeTextField"));   // a log fuels for 2 days
			Click(Menu + "ContextMenuFuelComponent(Clone)/startButton");
			Assert.Equal(logs - 1, Have(ResourcesType.Logs));
			Assert.True(BuffService.GetBuffDataByTypeId(8).RemainingTime > 0);   // the player XP buff runs
			Assert.Equal(1, BuffProvider.GetPlayerXpProductionBonusAmount(10, FarmsType.MainFarm));   // 10% more: 1 XP on 10
		}

		[Fact]
		public void BoostTheRunningProductionWithABlessing()
		{
			StartLogs();
			// Adds a blessing so the boost can be paid whatever earlier tests left.
			PlayerInventoryService.IncreaseValue(ResourcesType.Blessing, 1);
			long blessings = Have(ResourcesType.Blessing);
			Click(Woodcutter);
			// Picking the first boost cell opens the boost component, whose start button applies
			// the boost to the running production.
			Click(Menu + "ContextMenuChooseBoostComponent(Clone)/scroller/BoostCell(Clone)/clickArea");
			Click(Menu + "ContextMenuBoostComponent(Clone)/startButton");
			Assert.Equal(141, Production.BoosterId);
			Assert.Equal(blessings - 1, Have(ResourcesType.Blessing));
			Engine.RunUntil(() => Production.RemainingTime.IsComplete, 10);
			// Empties the logs first, so collecting the output cannot overflow the 20-log store
			// and open the quick sell dialog.
			PlayerInventoryService.DecreaseValue(ResourcesType.Logs, Have(ResourcesType.Logs));
			Click(Woodcutter);   // collect, so the next test starts idle
			Assert.Null(Production);
		}

		[Fact]
		public void NurseryTurnsLogsAndManaIntoEnchantedLogs()
		{
			Begin();
			// Adds stock for one run; the asserts below check that one enchanted log takes 2 logs
			// and 1 mana.
			PlayerInventoryService.IncreaseValue(ResourcesType.Logs, 2);
			PlayerInventoryService.IncreaseValue(ResourcesType.Mana, 1);
			long logs = Have(ResourcesType.Logs), mana = Have(ResourcesType.Mana), enchanted = Have(ResourcesType.EnchantedLogs);
			Click("Outskirts/Nursery");
			Click("UI/DialogLayer/NurseryDialog(Clone)/contentParent/NurseryDialogContent(Clone)/produceButton");
			Assert.Equal(enchanted + 1, Have(ResourcesType.EnchantedLogs));
			Assert.Equal(logs - 2, Have(ResourcesType.Logs));
			Assert.Equal(mana - 1, Have(ResourcesType.Mana));
			Click("UI/DialogLayer/NurseryDialog(Clone)/closeButton");
		}

		[Fact]
		public void UpgradeTheFarmMachineAfterReadingItsInfo()
		{
			Begin();
			const string Upgrade = "UI/DialogLayer/GeneralMainDialog(Clone)/contentParent/UpgradeOutskirtBuildingDialogContent(Clone)/";
			long coins = Have(ResourcesType.Coins);
			Click("Outskirts/FarmMachinePlayerXp");
			Click(Menu + "ContextMenuUpgradeOutskirtInfoComponent(Clone)/upgradeButton");
			// The info dialog opens over the upgrade content and must be closed before the upgrade
			// button underneath can be clicked.
			Click(Upgrade + "infoButton");
			Assert.True(UIService.IsDialogVisible(PELSALIA.AoK.Generated.ScreenIdentifierType.FarmMachineInfoDialogIdentifier));
			Click("UI/DialogLayer/FarmMachineInfoDialog(Clone)/closeButton");
			Click(Upgrade + "upgradeInfoHolder/upgradeButton");
			Assert.Equal(2, OutskirtsModel.GetLevel(true, OutskirtsType.FarmMachinePlayerXp));
			// The upgrade to level 2 costs 100 coins, which Begin's top-up to at least 300 always
			// covers.
			Assert.Equal(coins - 100, Have(ResourcesType.Coins));
		}

		[Fact]
		public void BuyAMarketImprovement()
		{
			Begin();
			long coins = Have(ResourcesType.Coins);
			Click("UI/HudLayer/HudBottomMenu(Clone)/contractsButton");
			// Tab #2 holds the improvements content whose buy button is clicked next.
			Click(Contracts + "tabsParent/template(Clone)#2");
			Click(Contracts + "contentParent/ContractsImprovementsContent(Clone)/buyButtonGameObject/buyButton");
			Assert.Equal(1, MarketService.GetLevelOfImprovement(2));
			Assert.DoesNotContain("requirementAttributes", Engine.Dump(Contracts + "contentParent/ContractsImprovementsContent(Clone)"));   // level 2 needs a market upgrade: no cost shown
			// The first improvement level costs 50 coins.
			Assert.Equal(coins - 50, Have(ResourcesType.Coins));
			Click(Contracts + "tabsParent/template(Clone)#1");
			Click(Contracts + "closeButton");
		}

		[Fact]
		public void BuyALibraryBook()
		{
			Begin();
			long coins = Have(ResourcesType.Coins);
			Click("UI/HudLayer/HudBottomMenu(Clone)/boosterButton");
			Click("UI/DialogLayer/LibraryDialog(Clone)/buyButtonGameObject/buyButton");
			Assert.Equal(1, LibraryService.GetLevelOfBook(1));
			Assert.DoesNotContain("requirementAttributes", Engine.Dump("UI/DialogLayer/LibraryDialog(Clone)"));   // level 2 needs an academy upgrade: no cost shown
			// The first book costs 30 coins.
			Assert.Equal(coins - 30, Have(ResourcesType.Coins));
			Click("UI/DialogLayer/LibraryDialog(Clone)/closeButton");
		}

		[Fact]
		public void BuyTheTraderOffersAndClaimTheFinalReward()
		{
			Begin();
			const string Trader = "UI/DialogLayer/TraderDialog(Clone)/";
			// Empties the logs so the 5 bought logs make the count exactly 5.
			PlayerInventoryService.DecreaseValue(ResourcesType.Logs, Have(ResourcesType.Logs));
			long gold = Have(ResourcesType.Rubies), planks = Have(ResourcesType.Planks);
			Click("UI/HudLayer/HudTopPanel(Clone)/rightSidePanel/TraderHudIcon(Clone)/button");
			Click(Trader + "scroller/TraderCell(Clone)/buyButton0");   // 5 logs for 2 gold
			Assert.Equal(gold - 2, Have(ResourcesType.Rubies));
			Assert.Equal(5, Have(ResourcesType.Logs));
			Assert.Null(Engine.FindActive(Trader + "rewardClaimButton"));   // one offer left
			Click(Trader + "scroller/TraderCell(Clone)/buyButton1");   // 2 planks for 20 coins
			// Setting gold to exactly 50 means the balance reads 55 only once the server's total
			// has been applied.
			PlayerInventoryService.SetValue(ResourcesType.Rubies, 50);
			Click(Trader + "rewardClaimButton");   // the server's total after the final reward: 55 gold
			// The claim's result arrives later from the server, so the test waits for the balance
			// and asserts that the wait succeeded.
			Assert.True(Engine.RunUntil(() => Have(ResourcesType.Rubies) == 55, 5));
			Assert.True(TraderEventService.GetFinalRewardPackage().isPurchased);
			Assert.Null(Engine.FindActive(Trader + "rewardClaimButton"));
			Assert.Equal(planks + 2, Have(ResourcesType.Planks));
			PlayerInventoryService.DecreaseValue(ResourcesType.Planks, 2);   // a later test needs them missing
			Click(Trader + "closeButton");
		}
	}
}
