using System.Linq;
using Google.Play.Billing;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AoK.Tests
{
	public class ShopTests
	{
		internal const string Dialogs = "UI/DialogLayer/";
		internal const string Sale = Dialogs + "PaymentDialog(Clone)/contentParent/PaymentDialogRegularContent(Clone)/";

		/// <summary>Active and not in a hidden (closed, cached) view.</summary>
		internal static bool Shown(string path) =>
			Engine.FindActive(path) is GameObject go && go.GetComponentsInParent<CanvasGroup>().All(g => g.alpha > 0);

		static GameObject Wait(string path, float seconds = 5) =>
			Engine.RunUntil(() => Shown(path), seconds) ? Engine.FindActive(path) : null;

		internal static void Click(string path)
		{
			Assert.NotNull(Wait(path));
			Engine.Click(path);
			Engine.Step(0.5f);
		}

		static bool Gone(string path) => Engine.RunUntil(() => !Shown(path), 5);

		internal static string Text(string path) => Wait(path).GetComponent<TMP_Text>().text;

		internal static void CloseDialogs()
		{
			foreach (var name in new[] { "PaymentMoreDialog(Clone)", "PaymentDialog(Clone)", "ShopDialog(Clone)" })
				if (Shown(Dialogs + name)) Click(Dialogs + name + "/closeButton");
		}

		const string Shop = Dialogs + "ShopDialog(Clone)/";
		const string Packages = Shop + "contentParent/FarmPackagesContent(Clone)/";

		static long Value(ResourcesType type) => PlayerInventoryService.GetValue(type);

		[Fact]
		public void ShopBuysCoinsWithGoldAndRefusesWhatGoldCannotPay()
		{
			GameFixture.Start();
			long gold = Value(ResourcesType.Rubies), coins = Value(ResourcesType.Coins);
			Click("UI/HudLayer/HudBottomMenu(Clone)/shopMenuButton");
			Click(Packages + "buyButton"); // CoinPackage1: 5 gold -> 100 coins (310, 311)
			Assert.Equal(gold - 5, Value(ResourcesType.Rubies));
			Assert.Equal(coins + 100, Value(ResourcesType.Coins));

			// CoinPackage2 costs 500 gold: the check opens the insufficient funds dialog instead.
			Click(Packages + "scroller/prefab(Clone)#2/clickArea");
			Click(Packages + "buyButton");
			Assert.NotNull(Wait(Dialogs + "InsufficientFundsDialog(Clone)"));
			Assert.DoesNotContain("goldCostText", Engine.Dump(Dialogs + "InsufficientFundsDialog(Clone)")); // gold itself is missing: no gold price
			Assert.Equal(gold - 5, Value(ResourcesType.Rubies));
			Click(Dialogs + "InsufficientFundsDialog(Clone)/closeButton");
			CloseDialogs();
		}

		[Fact]
		public void MysteryChestOpensWithTheGrantedRewardAndRepeats()
		{
			GameFixture.Start();
			long gold = Value(ResourcesType.Rubies), coins = Value(ResourcesType.Coins);
			Click("UI/HudLayer/HudBottomMenu(Clone)/shopMenuButton");
			Click(Shop + "tabsParent/template(Clone)#2");
			Click(Packages + "buyButton"); // 10 gold; the server pushes GrantReward 340: 300 coins
			var chest = Dialogs + "MysteryChestRewardDialog(Clone)/";
			Assert.Equal("300", Text(chest + "valueText"));
			Assert.Equal(gold - 10, Value(ResourcesType.Rubies));
			Assert.True(Engine.RunUntil(() => Value(ResourcesType.Coins) == coins + 300, 5));

			Click(chest + "repeatButton");
			Assert.True(Engine.RunUntil(() => Value(ResourcesType.Coins) == coins + 600, 5));
			Assert.Equal(gold - 20, Value(ResourcesType.Rubies));
			Click(chest + "collectButton");
			Assert.True(Gone(chest));
			Click(Packages + "showAllButton");   // the possible rewards, listed once the shop closes
			CloseDialogs();
			Assert.Equal("Coins", Text(Dialogs + "ScrollListDialog(Clone)/scroller/prefab(Clone)/LeftItemHolder/LeftText"));
			Click(Dialogs + "ScrollListDialog(Clone)/closeButton");
			Click("UI/HudLayer/HudBottomMenu(Clone)/shopMenuButton");   // the coins tab: no keys amount left from the chests tab
			Assert.DoesNotContain("KeysIcn", Engine.Dump(Dialogs + "ShopDialog(Clone)"));
			CloseDialogs();
		}

		[Fact]
		public void BuyGoldUnpaidCancelsAndApprovedShowsPayout()
		{
			GameFixture.Start();
			long gold = Value(ResourcesType.Rubies);
			Click("UI/HudLayer/HudTopPanel(Clone)/buyGoldButton");
			Assert.Equal("$0.99", Text(Sale + "BuyButtonValueTextField"));
			Assert.DoesNotContain("saleTime", Engine.Dump("UI/HudLayer/HudTopPanel(Clone)"));   // the HUD's sale button hides behind the full-screen dialog

			// The store stand-in answers unpaid: the cancel path enables the button again.
			Click(Sale + "BuyButton");
			Engine.Step(1);
			Assert.True(Wait(Sale + "BuyButton").GetComponent<Button>().interactable);
			Assert.False(Shown(Dialogs + "PaymentMoreDialog(Clone)"));
			Assert.Equal(gold, Value(ResourcesType.Rubies));

			// Paid: receipt verified (301), open transaction finished, payout dialog of the offer.
			BillingClient.ApproveNextPurchase();
			Click(Sale + "BuyButton");
			var payout = Dialogs + "PaymentMoreDialog(Clone)/";
			Assert.NotNull(Wait(payout + "confirmButton"));
			Assert.Equal("200", Text(payout + "valueText"));
			Assert.True(Gone(Dialogs + "PaymentDialog(Clone)"));
			Click(payout + "confirmButton");
			Assert.True(Gone(Dialogs + "PaymentMoreDialog(Clone)"));
			CloseDialogs();
			Click("UI/HudLayer/HudTopPanel(Clone)/saleButtonGameObject/saleButton");   // back on the HUD, it opens the sale again
			Assert.Equal("$0.99", Text(Sale + "BuyButtonValueTextField"));
			CloseDialogs();
		}

		[Fact]
		public void SubscriptionUnpaidStaysOffAndApprovedIsPushedActive()
		{
			GameFixture.Start();
			CloseDialogs();
			const string Pay = Dialogs + "PaymentDialog(Clone)", Info = Pay + "/contentParent/PaymentDialogSubscriptionInfoContent(Clone)/";
			void OpenInfo()   // pages: sale, gold packages, the subscription; its details
			{
				Click("UI/HudLayer/HudTopPanel(Clone)/buyGoldButton");
				Click(Pay + "/rightArrow");
				Click(Pay + "/rightArrow");
				Click(Pay + "/contentParent/PaymentDialogSubscriptionContent(Clone)/showMeButton");
			}
			OpenInfo();
			Click(Info + "freeTrialButton");   // the store stand-in answers unpaid
			Engine.Step(1);
			Assert.True(Wait(Info + "freeTrialButton").GetComponent<Button>().interactable);
			Assert.True(SubscriptionsService.CanBuySubscription());

			// Paid: MapPlayerSubscription (307), the server pushes SubscriptionChangeInfo 71 with the order.
			BillingClient.ApproveNextPurchase();
			Click(Info + "freeTrialButton");
			Assert.True(Engine.RunUntil(() => !SubscriptionsService.CanBuySubscription(), 5));
			Assert.StartsWith("GPA.", SubscriptionsService.GetFirstActiveSubscription().OrderId);
			Assert.True(Gone(Pay));
			Assert.NotNull(Wait(Dialogs + "ConfirmationDialog(Clone)"));
			UIService.CloseAllDialogs();
			Engine.Step(0.5f);
			OpenInfo();   // active: neither trial nor buy button
			Assert.False(Shown(Info + "freeTrialButton") || Shown(Info + "buySubscriptionButton"));
			CloseDialogs();
		}

		[Fact]
		public void GrowthOfferCollectsThePackagesOfTheReachedLevel()
		{
			GameFixture.Start();
			CloseDialogs();
			long gold = Value(ResourcesType.Rubies);
			const string Hud = "UI/HudLayer/HudTopPanel(Clone)/";
			for (int i = 0; i < 10 && ActionButtonService.GetCurrentActionIcon() != "RubiesIcn"; i++)
			{
				Engine.Click(Hud + "mainButton");   // the action button's elements before the growth offer's
				Engine.Step(0.5f);
				UIService.CloseAllDialogs();
				Engine.Step(0.5f);
			}
			Assert.Equal("RubiesIcn", Engine.FindActive(Hud + "iconImage").GetComponent<Image>().sprite.name);
			Click(Hud + "mainButton");   // opens the growth offer the player owns
			const string Cells = Dialogs + "PaymentDialog(Clone)/contentParent/PaymentDialogGrowthContent(Clone)/scroller/prefab(Clone)#";
			Click(Cells + "2/collectUnavailableObject");   // level 5 not reached: a hint, nothing sent
			Assert.Equal(gold, Value(ResourcesType.Rubies));
			Click(Cells + "1/collectAvailableButton");   // level 1: 310, then the instant grant (311) of 20 gold
			Assert.True(Engine.RunUntil(() => Value(ResourcesType.Rubies) == gold + 20, 5));
			Assert.True(Gone(Cells + "1/collectAvailableButton"));
			CloseDialogs();
		}
	}
}
