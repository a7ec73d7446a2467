using System;
using PELSALIA.AoK;
using TMPro;
using UnityEngine;
using Xunit;

namespace AoK.Tests
{
	public class SocialTests
	{
		const string Dialogs = "UI/DialogLayer/";
		const string Ranking = Dialogs + "RankingListDialog(Clone)/";
		const string Profile = Dialogs + "PlayerProfileDialog(Clone)/";
		const string Settings = Dialogs + "SettingsDialog(Clone)/";

		static void Click(string path)
		{
			Assert.StartsWith("clicked", Engine.Click(path));
			Engine.Step(0.5f);
		}

		static string Text(string path) => Engine.FindActive(path)?.GetComponent<TextMeshProUGUI>()?.text;

		static void WaitFor(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 10));

		static void Start()
		{
			GameFixture.Start();
			WaitFor(() => Engine.FindActive("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton") != null);
		}

		[Fact]
		public void RankingListFromTheServerAndARowOpensThatPlayersProfile()
		{
			Start();
			Click("UI/HudLayer/HudBottomMenu(Clone)/rankingButton");
			string rows = Ranking + "contentParent/RankingListDialogContent(Clone)/";
			WaitFor(() => Text(rows + "Rows/Row3/Name") == "Farmer");
			Assert.Equal("Bertha", Text(rows + "Rows/Row1/Name"));
			Assert.Equal("3", Text(rows + "MyRank/Rank"));

			Click(rows + "Rows/Row1");
			WaitFor(() => Text(Profile + "playerNameTextField") == "Bertha");
			Assert.Equal("6", Text(Profile + "playerLevelTextfield"));
			Click(Profile + "closeButton");
			Click(Ranking + "closeButton");
		}

		[Fact]
		public void OwnProfileChangesItsPicture()
		{
			Start();
			Click("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton");
			WaitFor(() => Text(Profile + "playerNameTextField") == "Farmer");
			string cell = Dialogs + "ChooseProfilePictureDialog(Clone)/scroller/ProfilePictureCell(Clone)/";
			foreach (int picture in new[] { 2, 1 })
			{
				Click(Profile + "changeProfilePictureButton");
				Click(cell + "Picture" + picture);
				Click(Dialogs + "ChooseProfilePictureDialog(Clone)/confirmButton");
				WaitFor(() => PlayerService.MyPlayer.PlayerProfilePictureId == picture);
				Assert.Equal("ProfilePicture" + picture, Engine.FindActive(Profile + "playerProfileImage/image").GetComponent<UnityEngine.UI.Image>().sprite.name);
			}
			Click(Profile + "closeButton");
		}

		[Fact]
		public void SettingsAreSavedToPlayerPrefsOnClose()
		{
			Start();
			string general = Settings + "contentParent/SettingsGeneralContent(Clone)/";
			foreach (int expected in new[] { 0, 1 })
			{
				Click("UI/HudLayer/HudBottomMenu(Clone)/settingsButton");
				Click(general + "Music");
				Assert.Equal(expected == 1 ? "settings_musicOn" : "settings_musicOff", Text(general + "musicSettingsText"));
				Click(Settings + "closeButton");
				Assert.Equal(expected, PlayerPrefs.GetInt("SettingsMusic", -1));
			}
			// The next start reads them back.
			PlayerPrefs.SetInt("SettingsAnimations", 0);
			SettingsService.Initialize();
			Assert.False(SettingsService.GetSetting(GameSettings.SettingsAnimations));
			PlayerPrefs.SetInt("SettingsAnimations", 1);
			SettingsService.Initialize();
		}
	}
}
