/*
 * End-to-end tests that boot the game through GameFixture, then check the home farm scene and the
 * offers shown at login. Each test starts fresh and waits for frame-driven loading with
 * Engine.RunUntil. It then reads UI text by its scene hierarchy path.
 */
using System.Linq;
using PELSALIA.AoK;
using TMPro;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	public class StartTests
	{
		/// <summary>
		/// Reads the text of a named child of the top HUD panel, which sits under an instantiated
		/// "(Clone)" object.
		/// </summary>
		static string HudText(string name) =>
			Engine.FindActive("UI/HudLayer/HudTopPanel(Clone)/" + name).GetComponent<TextMeshProUGUI>().text;

		[Fact]
		public void StartReachesHomeFarmWithThePlayersBuildingsAndHud()
		{
			GameFixture.Start();
			Assert.IsType<HomeIsoGameState>(AppStateService.CurrentState());

			// PlayerState.json: buildings 1..5 of types 187, 189, 16, 192, 188 (the wall).
			Engine.RunUntil(() => Object.FindObjectsOfType<IsoBuildingComponent>().Length >= 5, 10);
			// The ids are sorted before comparing because FindObjectsOfType returns objects in no
			// guaranteed order.
			var buildings = Object.FindObjectsOfType<IsoBuildingComponent>().Select(b => b.BuildingData).ToArray();
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, buildings.Select(b => b.BuildingId).OrderBy(x => x));
			Assert.Equal(new[] { 16, 187, 188, 189, 192 }, buildings.Select(b => b.XmlId).OrderBy(x => x));

			Assert.Equal("Farmer", HudText("playerNameText"));
			Assert.Equal("1", HudText("levelText"));
			Assert.Equal("50", HudText("goldText"));
			Assert.Equal("500", HudText("dollarText"));

			// The happiness buff counts from the farm's first info on: happiness 5 lowers production cost.
			Engine.Click("UI/HudLayer/HudTopPanel(Clone)/happinessInteractableButton");
			// Advances half a second so the dialog can open before its text is read.
			Engine.Step(0.5f);
			Assert.Equal("-7.8%", Engine.FindActive("UI/DialogLayer/HappinessDialog(Clone)/productionCostValueText").GetComponent<TextMeshProUGUI>().text);
			// Closes the happiness dialog so it does not stay open after the test.
			UIService.CloseAllDialogs();
		}

		[Fact]
		public void SaleOfferOpensAtLoginOnceTheTutorialIsDone()
		{
			GameFixture.Start();
			ShopTests.CloseDialogs();
			// A new login runs the start's fetch again: ShiftLevelInfo, OfferCharacteristicsList, ShowSaleOffer.
			GameFixture.Server.Command("push DisconnectByLogin");
			ShopTests.Click(ShopTests.Dialogs + "ConfirmationDialog(Clone)/confirmButton");
			// RunUntil's result is asserted, so a timeout fails here instead of at the text read
			// below.
			Assert.True(Engine.RunUntil(() => ShopTests.Shown(ShopTests.Sale + "TitleTextField"), 20));
			Assert.Equal("purchaseOffer_StarterSale_title", ShopTests.Text(ShopTests.Sale + "TitleTextField"));
			ShopTests.CloseDialogs();
		}
	}
}
