/*
 * Exercises the social and settings screens of the running game: ranking, profiles, friends,
 * account sign-in and e-mail linking, game settings, action-button reminders and the rate dialog.
 * Each test begins with Start, which waits for the HUD and closes the offer the launch shows; the
 * test then clicks through scene paths while WaitFor polls the services until server answers
 * arrive. Several scenarios are steered through environment variables that pick the signed-in user
 * and the friend list, and each test clears its variables again so later tests see none. Many
 * dialogs queue behind open ones, so tests close the dialog in front before asserting on the next
 * one.
 */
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
			// The wait's result is ignored; the assert on Click's reply, which must start with
			// "clicked", fails instead with the engine's message when the target is missing.
			Engine.RunUntil(() => Engine.FindActive(path) != null, 10);
			Assert.StartsWith("clicked", Engine.Click(path));
			Engine.Step(0.5f);
		}

		/// <summary>
		/// Returns null when the object or its TextMeshProUGUI is missing, so WaitFor conditions
		/// can poll text that has not appeared yet.
		/// </summary>
		static string Text(string path) => Engine.FindActive(path)?.GetComponent<TextMeshProUGUI>()?.text;

		/// <summary>
		/// The line parameter is filled with the calling position, so a failed wait reports where
		/// in the test it happened.
		/// </summary>
		static void WaitFor(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) =>
			Assert.True(Engine.RunUntil(condition, 10), "waited in vain at line " + line);

		/// <summary>Opens the account tab of the settings and signs out of Facebook when signed in.</summary>
		static void SignOutOfFacebook()
		{
			Click("UI/HudLayer/HudBottomMenu(Clone)/settingsButton");
			// Tab #2 is the account tab. Its Facebook button toggles the sign-in, so it is clicked
			// only while signed in.
			Click(Settings + "tabsParent/template(Clone)#2");
			if (FacebookService.PlayerIsConnectedToFacebook())
				Click(Settings + "contentParent/SettingsAccountContent(Clone)/Facebook");
		}

		static void Start()
		{
			GameFixture.Start();
			WaitFor(() => Engine.FindActive("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton") != null);
			// The offer may not appear, so the wait's result is ignored and CloseAllDialogs runs
			// either way.
			Engine.RunUntil(() => Engine.FindActive(Dialogs + "PaymentDialog(Clone)") != null, 5);
			UIService.CloseAllDialogs(); // the offer the start shows
			Engine.Step(0.5f);
		}

		[Fact]
		public void RankingListFromTheServerAndARowOpensThatPlayersProfile()
		{
			Start();
			Click("UI/HudLayer/HudBottomMenu(Clone)/rankingButton");
			string rows = Ranking + "contentParent/RankingListDialogContent(Clone)/";
			// The ranking comes from the server, so the test waits until the own player's name
			// fills row 3 before checking the first row and the own rank.
			WaitFor(() => Text(rows + "Rows/Row3/Name") == PlayerService.MyPlayer.PlayerName);
			Assert.Equal("Bertha", Text(rows + "Rows/Row1/Name"));
			Assert.Equal("3", Text(rows + "MyRank/Rank"));

			Click(rows + "Rows/Row1"); // the profile waits in the queue until the list closes
			Click(Ranking + "closeButton");
			WaitFor(() => Text(Profile + "playerNameTextField") == "Bertha");
			Assert.Equal("6", Text(Profile + "playerLevelTextfield"));
			Click(Profile + "closeButton");
		}

		[Fact]
		public void OwnProfileChangesItsPicture()
		{
			Start();
			string open = "UI/HudLayer/HudTopPanel(Clone)/playerProfileButton", cell = Dialogs + "ChooseProfilePictureDialog(Clone)/scroller/ProfilePictureCell(Clone)/";
			// Reads the sprite name on each call, so it reflects the image after every change.
			Func<string> shown = () => Engine.FindActive(Profile + "playerProfileImage/image").GetComponent<UnityEngine.UI.Image>().sprite.name;
			Click(open);
			WaitFor(() => Text(Profile + "playerNameTextField") == PlayerService.MyPlayer.PlayerName);
			// Sets picture 2 and then picture 1, so the profile ends on picture 1 again.
			foreach (int picture in new[] { 2, 1 })
			{
				Click(Profile + "changeProfilePictureButton");
				Click(cell + "Picture" + picture);
				Click(Dialogs + "ChooseProfilePictureDialog(Clone)/confirmButton");
				// Waits for the player data to report the new id before the shown sprite is
				// compared.
				WaitFor(() => PlayerService.MyPlayer.PlayerProfilePictureId == picture);
				Assert.Equal("ProfilePicture" + picture, shown());
				Click(Profile + "closeButton");
				Click(open); // opened again: the server's profile keeps the picture
				// The appearance of infoContainer marks the reopened profile as loaded before its
				// picture is read.
				WaitFor(() => Engine.FindActive(Profile + "infoContainer") != null);
				Assert.Equal("ProfilePicture" + picture, shown());
			}
			Click(Profile + "closeButton");
		}

		[Fact]
		public void SettingsAreSavedToPlayerPrefsOnClose()
		{
			Start();
			string general = Settings + "contentParent/SettingsGeneralContent(Clone)/";
			// Each pass toggles the music once: the first pass turns it off and expects 0, the
			// second turns it back on and expects 1. The stored value is read only after the
			// dialog has closed.
			foreach (int expected in new[] { 0, 1 })
			{
				Click("UI/HudLayer/HudBottomMenu(Clone)/settingsButton");
				Click(general + "Music");
				Assert.Equal(expected == 1 ? "settings_musicOn" : "settings_musicOff", Text(general + "musicSettingsText"));
				Click(Settings + "closeButton");
				// A default of -1 makes a missing key fail the assert instead of matching 0.
				Assert.Equal(expected, PlayerPrefs.GetInt("SettingsMusic", -1));
			}
		}

		[Fact]
		public void FacebookFriendsAndFriendPointsThroughTheSignIn()
		{
			Start();
			// Sets the friends the sign-in reports for this test; the variable is cleared at the
			// end so other tests see none.
			Environment.SetEnvironmentVariable("AOK_FACEBOOK_FRIENDS", "Bertha,Conrad");
			string d = Dialogs + "FriendMenuDialog(Clone)/", list = d + "contentParent/FriendListContent(Clone)/";
			Click("UI/HudLayer/HudBottomMenu(Clone)/friendsButton");
			if (!FacebookService.PlayerIsConnectedToFacebook())
				Click(list + "Invite"); // signs in with Facebook first, then invites
			WaitFor(FacebookService.PlayerIsConnectedToFacebook);
			Click(d + "closeButton");
			// The friend list is read from tab #1 of the reopened menu, after the sign-in has
			// completed.
			Click("UI/HudLayer/HudBottomMenu(Clone)/friendsButton");
			Click(d + "tabsParent/template(Clone)#1");
			WaitFor(() => Text(list + "scroller/FriendCell(Clone)#2/playerNameTextField") == "Conrad");

			Click(d + "tabsParent/template(Clone)#2");
			string points = d + "contentParent/FriendPointsContent(Clone)/";
			// 9 of 10 points are waiting. Collecting moves all 9 into the loyalty points and
			// resets the counter to 0/10.
			WaitFor(() => Text(points + "pointsToCollectTextfield") == "9/10");
			long before = PlayerInventoryService.GetValue(PELSALIA.AoK.Generated.Balancing.ResourcesType.LoyaltyPoints);
			Click(points + "SendAndCollect");
			WaitFor(() => PlayerInventoryService.GetValue(PELSALIA.AoK.Generated.Balancing.ResourcesType.LoyaltyPoints) == before + 9);
			Assert.Equal("0/10", Text(points + "pointsToCollectTextfield"));
			Click(d + "closeButton");
			Environment.SetEnvironmentVariable("AOK_FACEBOOK_FRIENDS", null);
		}

		[Fact]
		public void AccountLinksFacebookAndEmailFromTheProfile()
		{
			Start();
			string account = Settings + "contentParent/SettingsAccountContent(Clone)/", mail = Dialogs + "SaveEmailDialog(Clone)/";
			Click("UI/HudLayer/HudTopPanel(Clone)/playerProfileButton");
			Click(Profile + "openPlayerSettingsButton");
			if (FacebookService.PlayerIsConnectedToFacebook())
				Click(account + "Facebook"); // signs out
			// This Facebook user already has another game account: the player keeps the device's.
			Environment.SetEnvironmentVariable("AOK_SIGNIN_USER", "Bertha");
			Click(account + "Facebook");
			WaitFor(() => Text(Dialogs + "ChooseAccountDialog(Clone)/playerName_ServerTextField") == "Bertha");
			// Choosing the device account keeps the local player, which the check on MyPlayerId 1
			// confirms once the confirmation is accepted.
			Click(Dialogs + "ChooseAccountDialog(Clone)/chooseDeviceBtn");
			Click(Dialogs + "ConfirmationDialog(Clone)/confirmButton");
			WaitFor(FacebookService.PlayerIsConnectedToFacebook);
			Assert.Equal(1, PlayerService.MyPlayerId);
			Environment.SetEnvironmentVariable("AOK_SIGNIN_USER", null);

			Click(account + "Email"); // the e-mail dialog waits in the queue until settings and profile close
			Click(Settings + "closeButton");
			Click(Profile + "closeButton");
			Click(Dialogs + "ConfirmationDialog(Clone)/confirmButton"); // the "connected" note queued before it
			WaitFor(() => UIService.IsDialogVisible(PELSALIA.AoK.Generated.ScreenIdentifierType.SaveEmailDialogIdentifier));
			// type replies with text starting with "typed" when the field accepts the input. The
			// first address has no at sign, so confirming shows error_emailInvalid and the dialog
			// stays open.
			Assert.StartsWith("typed", Engine.Execute("type " + mail + "emailInputField farmer-at-home"));
			Engine.Execute("type " + mail + "passwordInputField secret1");
			Click(mail + "confirmButton");
			Assert.Equal("error_emailInvalid", Text(mail + "emailErrorText"));
			// Only the e-mail field is retyped; the password typed before is kept.
			Engine.Execute("type " + mail + "emailInputField farmer@example.org");
			Click(mail + "confirmButton");
			WaitFor(EmailService.PlayerIsConnectedWithEmail);
			Engine.Step(1);
			UIService.CloseAllDialogs(); // the queued "connected" confirmations
		}

		[Fact]
		public void GameSettingsGoldConfirmationInvitesAndFeedback()
		{
			Start();
			string game = Settings + "contentParent/SettingsGameContent(Clone)/", gold = Dialogs + "GoldConfirmationSettingDialog(Clone)/";
			string feedback = Dialogs + "FeedbackDialog(Clone)/";
			// Read before any change, so both passes compare against the limit the game started
			// with.
			int goldLimit = BalancingDataService.GoldConfirmationValue;
			Action openGameSettings = () => { Click("UI/HudLayer/HudBottomMenu(Clone)/settingsButton"); Click(Settings + "tabsParent/template(Clone)#4"); };
			openGameSettings();
			// The first click must turn invites off and the second turns them back on, so the
			// setting ends as accepted.
			foreach (bool accepts in new[] { false, true })
			{
				Click(game + "AcceptInvites");
				WaitFor(() => PlayerService.MyPlayer.AcceptsCoopInvites == accepts);
			}
			// Off stores int.MaxValue as the limit and on stores the starting limit; this order
			// leaves the setting on at the end.
			foreach (string choice in new[] { "offButtonArea", "onButtonArea" })
			{
				Click(game + "GoldConfirmation"); // waits in the queue until the settings close
				Click(Settings + "closeButton");
				Click(gold + choice);
				Click(gold + "confirmButton");
				Assert.Equal(choice == "onButtonArea" ? goldLimit : int.MaxValue, BalancingDataService.GoldConfirmationValue);
				// The gold dialog needed the settings closed, so they are reopened on the game tab
				// for the next pass and for the feedback steps below.
				openGameSettings();
			}
			Click(game + "Feedback");
			Click(Settings + "closeButton");
			Assert.False(Engine.FindActive(feedback + "sendButton").GetComponent<UnityEngine.UI.Button>().interactable); // nothing typed yet
			Engine.Execute("type " + feedback + "inputText More flowers please");
			Click(feedback + "sendButton");
			Assert.Equal(0f, Engine.FindActive(feedback.TrimEnd('/')).GetComponent<CanvasGroup>().alpha); // sent and closed
		}

		[Fact]
		public void InvitingFacebookFriendsCompletesTheInviteQuest()
		{
			Start();
			QuestInfoServerAction.Send(PlayerService.MyPlayerId); // quest 46 in progress again
			WaitFor(() => QuestService.GetQuest(46)?.State.ToString() == "Progress");
			string d = Dialogs + "FriendMenuDialog(Clone)/", invite = d + "contentParent/FriendListContent(Clone)/Invite";
			Click("UI/HudLayer/HudBottomMenu(Clone)/friendsButton");
			Click(d + "tabsParent/template(Clone)#1");
			Click(invite); // signs in first when needed; no friends to ask: the request is cancelled
			WaitFor(FacebookService.PlayerIsConnectedToFacebook);
			Engine.Step(1);
			// With no friends to invite, the quest must stay in progress. Only after the friend
			// list is set does the second invite complete it.
			Assert.Equal("Progress", QuestService.GetQuest(46).State.ToString());
			Environment.SetEnvironmentVariable("AOK_FACEBOOK_FRIENDS", "Bertha,Conrad");
			Click(invite);
			WaitFor(() => QuestService.GetQuest(46).State.ToString() == "Complete");
			Click(d + "closeButton");
			Environment.SetEnvironmentVariable("AOK_FACEBOOK_FRIENDS", null);
		}

		[Fact]
		public void GiftOfTwoInvitingFriendsIsCollectedFromTheActionButton()
		{
			Start();
			string reward = Dialogs + "FriendRewardDialog(Clone)/";
			SignOutOfFacebook();
			// Edda was invited by two friends: signing in with her brings their gift.
			Environment.SetEnvironmentVariable("AOK_SIGNIN_USER", "Edda");
			Click(Settings + "contentParent/SettingsAccountContent(Clone)/Facebook");
			WaitFor(FacebookService.PlayerIsConnectedToFacebook);
			Environment.SetEnvironmentVariable("AOK_SIGNIN_USER", null);
			long rubies = PlayerInventoryService.GetValue(PELSALIA.AoK.Generated.Balancing.ResourcesType.Rubies);
			// Taps the HUD action button until it opens the friend reward dialog, which shows the
			// gift brought by the sign-in.
			GameFixture.TapActionButtonUntil(PELSALIA.AoK.Generated.ScreenIdentifierType.FriendRewardDialogIdentifier);
			Assert.Equal("10", Text(reward + "goldAmountTextfield"));
			Click(reward + "confirmButton");
			Assert.Equal(rubies + 10, PlayerInventoryService.GetValue(PELSALIA.AoK.Generated.Balancing.ResourcesType.Rubies));
			// Confirming consumes the pending gift, so none is left to show again.
			Assert.Null(FacebookService.GetPendingGift());
		}

		[Fact]
		public void SaveAccountReminderSignsInWithFacebook()
		{
			Start();
			SignOutOfFacebook();
			Click(Settings + "closeButton");
			PlayerPrefs.DeleteKey("SaveAccountReminder"); // as on a device that never saved the account,
			ActionButtonService.Initialize();             // at its next start
			GameFixture.TapActionButtonUntil(PELSALIA.AoK.Generated.ScreenIdentifierType.SaveAccountDialogIdentifier);
			Click(Dialogs + "SaveAccountDialog(Clone)/facebookButton");
			WaitFor(FacebookService.PlayerIsConnectedToFacebook);
			WaitFor(() => Text(Dialogs + "ConfirmationDialog(Clone)/textFieldShort") == "settings_facebookConnectSuccess");
			// The reminder key reads 1 once the account has been saved through the reminder.
			Assert.Equal(1, PlayerPrefs.GetInt("SaveAccountReminder", 0));
			UIService.CloseAllDialogs();
		}

		[Fact]
		public void UnreadBlogOpensTheSettingsBlogTab()
		{
			Start();
			GameFixture.TapActionButtonUntil(PELSALIA.AoK.Generated.ScreenIdentifierType.SettingsDialogIdentifier);
			WaitFor(() => Text(Settings + "contentParent/SettingsBlogContent(Clone)/blogTextfield") == "Farm news\nThe harvest festival starts soon."); // no tags
			// Showing the blog marks it as read.
			Assert.False(IngameBlogService.IsBlogUnread());
			Click(Settings + "closeButton");
		}

		[Fact]
		public void RateButtonReplacesTheEndedCollectionLeagueAndStoresTheRating()
		{
			Start();
			const string hud = "UI/HudLayer/HudTopPanel(Clone)/", rate = Dialogs + "RateMeDialog(Clone)/";
			var league = CollectionLeagueService.GetRunningLeagueForPlayer();
			// The remaining time is kept so it can be restored at the end.
			float left = league.RemainingRunningTime.RemainingTime;
			Assert.Null(Engine.FindActive(hud + "rateButton")); // not while the league runs
			league.RemainingRunningTime.UpdateRemainingTime(1); // the league's hour is over in a second
			CollectionLeagueModel.UpdateCurrentCompetitions();
			// The league button disappears once the ended league has been processed, and the rate
			// button then takes its place.
			WaitFor(() => Engine.FindActive(hud + "collectionLeagueButton") == null);
			Click(hud + "rateButton");
			Click(rate + "Star5");
			Click(rate + "confirmButton"); // five stars open the store link
			// The chosen star count is stored under RateMe.
			Assert.Equal(5, PlayerPrefs.GetInt("RateMe"));
			Assert.False(UIService.IsDialogVisible(PELSALIA.AoK.Generated.ScreenIdentifierType.RateMeDialogIdentifier));
			Assert.Null(Engine.FindActive(hud + "rateButton"));
			league.RemainingRunningTime.UpdateRemainingTime(left); // the league runs on for the later tests
			CollectionLeagueModel.UpdateCurrentCompetitions();
			Assert.NotNull(Engine.FindActive(hud + "collectionLeagueButton"));
		}
	}
}
