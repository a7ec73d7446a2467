/*
 * Shows a player's profile in a Unity dialog: name, level and picture, coop membership, and the
 * solo and coop league medals, with buttons to visit, invite, kick, re-rank, leave a coop or
 * change one's own picture. When properties arrive, the dialog switches to a loading view and asks
 * PlayerService for the profile. The reply comes back through the PlayerProfileDataReceived event,
 * which is stored in currentProfileData and rendered by ShowProfileInfo. Nearly every handler
 * reads currentProfileData, so they depend on that reply having arrived. Server actions for
 * leaving, re-ranking or a picture change lead back to ShowProfileInfo, so the view is redrawn
 * from the same stored data.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	/// <summary>
	/// currentProfileData is null until the first PlayerProfileDataReceived event, so the Show
	/// methods and most click handlers assume that event has already fired.
	/// </summary>
	public class PlayerProfileDialog : ADialogView<PlayerProfileDialogProperties>
	{
		[Header("Containers")]
		[SerializeField]
		private GameObject infoContainer;
		[SerializeField]
		private GameObject loadingContainer;

		[Header("PlayerInfo")]
		[SerializeField]
		private PreviewImageWidget playerProfileImage;
		[SerializeField]
		private GameObject playerProfileImageObject; //consisting of profile picture & profile frame
		[SerializeField]
		private TMP_Text playerLevelTextfield;
		[SerializeField]
		private TMP_Text playerNameTextField;
		[SerializeField]
		private Button changeProfilePictureButton;
		[SerializeField]
		private Image profilePictureBackground;
		/// <summary>
		/// Local Y position used for the picture group on the viewer's own profile; other profiles
		/// put it back to 0, so the two cases can follow one another on the same instance.
		/// </summary>
		[SerializeField]
		private float profilePictureOffsetY;

		[Header("PlayerButtons")]
		[SerializeField]
		private Button kickPlayerButton;
		[SerializeField]
		private Button changeRankButton;
		[SerializeField]
		private Button openPlayerSettingsButton;
		/// <summary>
		/// Returned as the not-interactable reason by GetRankDisplayDataFor when the viewer has the
		/// right to change the rank but the target is still in probation.
		/// </summary>
		[SerializeField, LocalizedString]
		private string notInteractableMemberInProbationaryReasonKey = "floatingText_MemberInProbationary";
		/// <summary>
		/// Returned as the not-interactable reason by GetRankDisplayDataFor whenever
		/// CanPerformAction denies the rank change, whether or not the target is in probation.
		/// </summary>
		[SerializeField, LocalizedString]
		private string notInteractableNotEnoughRightsKey = "floatingText_notEnoughCoopRights";

		[SerializeField]
		private TMP_Text coopLevelTextfield;
		[SerializeField]
		private TMP_Text coopNameTextfield;
		[SerializeField]
		private GameObject coopPictureContainer;
		[SerializeField]
		private GameObject coopInfoContainer;
		[SerializeField]
		private GameObject lockContainer;
		[SerializeField]
		private Button coopLockButton;
		[SerializeField]
		private GameObject joinCoopContainer;
		[SerializeField]
		private Button joinCoopButton;
		[SerializeField]
		private TMP_Text noCoopText;
		[SerializeField, LocalizedString]
		private string joinCoopTextId;
		[SerializeField, LocalizedString]
		private string playerHasNoCoopTextId;

		[Header("CoopButtons")]
		[SerializeField]
		private Button leaveCoopButton;
		[SerializeField]
		private Button coopInfoButton;

		[Header("LeagueInfo")]
		[SerializeField]
		private PreviewImageWidget singlePlayerMedalImage;
		[SerializeField]
		private Image singlePlayerMedalToGreyOutImage;
		[SerializeField]
		private Button singlePlayerLockButton;
		[SerializeField]
		private PreviewImageWidget coopTournamentMedalImage;
		[SerializeField]
		private Image coopTournamentMedalToGreyOutImage;
		[SerializeField, Range(0, 1)]
		private float greyOutAlphaValue;
		[SerializeField]
		private Image coopMedalLockIcnImage;
		[SerializeField]
		private Image[] singlePlayerLeagueStarImages;
		[SerializeField]
		private Image[] coopTournamentLeagueStarImages;
		[SerializeField]
		private Sprite activeStarSprite;
		[SerializeField]
		private Sprite inactiveStarSprite;
		/// <summary>
		/// The medal tier index is appended to this prefix to form the asset name given to
		/// PreviewImageWidget.Setup; a locked or coop-less medal uses tier "0".
		/// </summary>
		[SerializeField]
		private string playerMedalPrefix;
		[SerializeField]
		private string coopMedalPrefix;
		
		[SerializeField]
		private InteractableWidget inviteButton;

		[Header("TEST AREA")]
		[SerializeField]
		private Button visitButton;

		/// <summary>
		/// Replaced on every PlayerProfileDataReceived; OnLeaveSuccessful and
		/// OnPlayerProfilePictureUpdated also change it in place before redrawing.
		/// </summary>
		private PlayerProfileData currentProfileData;

		/// <summary>
		/// Turns the invite button back on because an invite that was sent leaves it disabled. The
		/// profile request is answered through the PlayerProfileDataReceived event, not here. If
		/// the viewer's own coop member list is marked out of date, a member-info request for that
		/// coop goes out as well.
		/// </summary>
		protected override void PropertiesUpdated(PlayerProfileDialogProperties newProperties)
		{
			inviteButton.SetInteractable(true);
			coopInfoButton.gameObject.SetActive(false);
			SetLoadingState();
			PlayerService.RequestPlayerProfileInfo(newProperties.PlayerId);

			if (CoopService.PlayerHasCoop() && !CoopService.MemberListUpToDate)
			{
				CoopMemberInfoServerAction.Send(CoopService.MyCoopId);
			}
		}

		/// <summary>
		/// The loading and info containers are always switched together, so exactly one of them is
		/// visible after either method.
		/// </summary>
		private void SetLoadingState()
		{
			infoContainer.SetActive(false);
			loadingContainer.SetActive(true);
		}

		private void SetInfoState()
		{
			infoContainer.SetActive(true);
			loadingContainer.SetActive(false);
		}

		/// <summary>
		/// The three sections are filled before the info container is revealed, so the old content
		/// is not shown while they are updated. This is the single redraw path after data arrives,
		/// after leaving a coop, after a rank change and after the own picture changes.
		/// </summary>
		private void ShowProfileInfo()
		{
			ShowPlayerInfo();
			ShowCoopInfo();
			ShowLeagueInfo();
			SetInfoState();
		}

		/// <summary>
		/// Each listener and event subscription added here is removed in DialogHide.
		/// UnityEvent.AddListener adds duplicates, so a listener added here without its counterpart
		/// there would fire once more on each further show.
		/// </summary>
		protected override void DialogShow()
		{
			joinCoopButton.onClick.AddListener(OnJoinCoopButtonClicked);
			coopInfoButton.onClick.AddListener(OnCoopInfoButtonClicked);
			leaveCoopButton.onClick.AddListener(OnLeaveCoopButtonClicked);
			changeRankButton.onClick.AddListener(OnChangeRankClicked);
			kickPlayerButton.onClick.AddListener(OnKickClicked);
			coopLockButton.onClick.AddListener(OnCoopLockButtonClicked);
			singlePlayerLockButton.onClick.AddListener(OnSinglePlayerLockButtonClicked);
			changeProfilePictureButton.onClick.AddListener(OnChangeProfilePictureButtonClicked);
			visitButton.onClick.AddListener(OnVisitButtonClicked);
			inviteButton.AddButtonClickedListener(OnInviteButtonClicked);
			openPlayerSettingsButton.onClick.AddListener(OnPlayerSettingsButtonClicked);

			PlayerService.PlayerProfilePictureUpdated += OnPlayerProfilePictureUpdated;
			PlayerService.PlayerProfileDataReceived += OnPlayerProfileDataReceived;
		}

		protected override void DialogHide()
		{
			joinCoopButton.onClick.RemoveListener(OnJoinCoopButtonClicked);
			coopInfoButton.onClick.RemoveListener(OnCoopInfoButtonClicked);
			leaveCoopButton.onClick.RemoveListener(OnLeaveCoopButtonClicked);
			changeRankButton.onClick.RemoveListener(OnChangeRankClicked);
			kickPlayerButton.onClick.RemoveListener(OnKickClicked);
			coopLockButton.onClick.RemoveListener(OnCoopLockButtonClicked);
			singlePlayerLockButton.onClick.RemoveListener(OnSinglePlayerLockButtonClicked);
			changeProfilePictureButton.onClick.RemoveListener(OnChangeProfilePictureButtonClicked);
			visitButton.onClick.RemoveListener(OnVisitButtonClicked);
			inviteButton.RemoveButtonClickedListener(OnInviteButtonClicked);
			openPlayerSettingsButton.onClick.RemoveListener(OnPlayerSettingsButtonClicked);

			PlayerService.PlayerProfilePictureUpdated -= OnPlayerProfilePictureUpdated;
			PlayerService.PlayerProfileDataReceived -= OnPlayerProfileDataReceived;
		}

		/// <summary>
		/// Splits on whether the shown profile is the viewer's own. The own profile gets the
		/// settings and change-picture buttons, no visit or invite button, no picture background
		/// and the Y offset. Other profiles get the reverse, with the picture at Y 0.
		/// </summary>
		private void ShowPlayerInfo()
		{
			if (currentProfileData.PlayerData.PlayerId == PlayerService.MyPlayerId)
			{
				openPlayerSettingsButton.gameObject.SetActive(true);
				changeProfilePictureButton.gameObject.SetActive(true);
				visitButton.gameObject.SetActive(false);
				profilePictureBackground.enabled = false;
				inviteButton.SetActive(false);
				playerProfileImageObject.transform.localPosition = new Vector2(
					playerProfileImageObject.transform.localPosition.x, profilePictureOffsetY
				);
			}
			else
			{
				openPlayerSettingsButton.gameObject.SetActive(false);
				// A second identity check against GetPlayerData(false), separate from MyPlayerId;
				// if it returns null, the visit button stays visible.
				var myUidPlayerData = PlayerService.GetPlayerData(false);
				if (myUidPlayerData != null && myUidPlayerData.PlayerId == currentProfileData.PlayerData.PlayerId)
				{
					visitButton.gameObject.SetActive(false);
				}
				else
				{
					visitButton.gameObject.SetActive(true);
				}
				changeProfilePictureButton.gameObject.SetActive(false);
				profilePictureBackground.enabled = true;
				playerProfileImageObject.transform.localPosition = new Vector2(
					playerProfileImageObject.transform.localPosition.x, 0f
				);
			}

			// Runs after the own-or-other branch, so the invite visibility set here replaces the
			// one set above. Kick and rank buttons are only considered when the shown player is in
			// the viewer's coop (CoopId above 0 and equal to MyCoopId).
			if (currentProfileData.PlayerData.CoopId > 0 && currentProfileData.PlayerData.CoopId == CoopService.MyCoopId)
			{
				inviteButton.SetActive(false);
				var memberById = CoopService.GetMemberById(currentProfileData.PlayerData.PlayerId);
				if(memberById == null)
				{
					// The member is not in the local list yet, so the kick and rank buttons keep
					// their earlier visibility until OnMemberInfoReceived runs.
					CoopMemberInfoServerAction.Send(CoopService.MyCoopId, OnMemberInfoReceived);
				}
				else
				{
					ShowCoopMemberButtons(memberById);
				}
			}
			else
			{
				// Outside the viewer's coop, the invite button appears only if the viewer belongs
				// to a coop, and kick and rank are always hidden.
				inviteButton.SetActive(CoopService.PlayerHasCoop());
				kickPlayerButton.gameObject.SetActive(false);
				changeRankButton.gameObject.SetActive(false);
			}

			playerLevelTextfield.text = Localize.Number(currentProfileData.PlayerData.Level);
			playerNameTextField.text = currentProfileData.PlayerData.PlayerName;
			playerProfileImage.Setup(PlayerInventoryService.GetProfilePictureAssetName(currentProfileData.PlayerData.PlayerProfilePictureId));
		}

		/// <summary>
		/// Callback of the member-info request. If the member is still missing after the refresh,
		/// both management buttons are hidden instead of being left in their earlier state.
		/// </summary>
		private void OnMemberInfoReceived()
		{
			var memberData = CoopService.GetMemberById(currentProfileData.PlayerData.PlayerId);
			if (memberData == null)
			{
				kickPlayerButton.gameObject.SetActive(false);
				changeRankButton.gameObject.SetActive(false);
			}
			else
			{
				ShowCoopMemberButtons(memberData);
			}
		}

		/// <summary>
		/// The viewer's role and coop id are checked against the target member; each button's
		/// visibility is exactly what CoopService returns.
		/// </summary>
		private void ShowCoopMemberButtons(CoopMember member)
		{
			kickPlayerButton.gameObject.SetActive(CoopService.CanKickTarget(CoopService.MyCoopRole, CoopService.MyCoopId, member));
			changeRankButton.gameObject.SetActive(CoopService.CanChangeRankTarget(CoopService.MyCoopRole, CoopService.MyCoopId, member));
		}

		/// <summary>
		/// The locked "no coop" view is chosen when the player has no coop (CoopId 0 or less) or
		/// when the Cooperative feature is restricted. Because of the OR, a player who does have a
		/// coop is still shown as coop-less while that restriction holds.
		/// </summary>
		private void ShowCoopInfo()
		{
			if (currentProfileData.PlayerData.CoopId <= 0 || FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Cooperative))
			{
				coopInfoContainer.SetActive(false);
				coopPictureContainer.SetActive(false);
				lockContainer.SetActive(true);
				joinCoopContainer.SetActive(true);

				if (currentProfileData.PlayerData.PlayerId == PlayerService.MyPlayerId)
				{
					noCoopText.text = Localize.Text(joinCoopTextId);
					// On the viewer's own profile the join text is always shown, but the join
					// button only appears when the feature is not restricted.
					joinCoopButton.gameObject.SetActive(!FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Cooperative));
				}
				else
				{
					joinCoopButton.gameObject.SetActive(false);
					noCoopText.text = Localize.Text(playerHasNoCoopTextId);
				}

				return;
			}

			coopInfoContainer.SetActive(true);
			joinCoopContainer.SetActive(false);
			coopPictureContainer.SetActive(true);
			lockContainer.SetActive(false);

			coopLevelTextfield.text = Localize.Number(currentProfileData.CoopLevel);
			coopNameTextfield.text = currentProfileData.CoopName;
			// Only the viewer can leave their own coop, so the leave button is tied to the
			// own-profile check.
			leaveCoopButton.gameObject.SetActive(currentProfileData.PlayerData.PlayerId == PlayerService.MyPlayerId);
		}

		/// <summary>
		/// League ids are 1-based and grouped into medals of subLeaguesAmount sub-leagues. With
		/// subLeaguesAmount 3 and league id 5, (5-1)%3 = 1 lights stars 0 and 1, and (5-1)/3 = 1
		/// selects prefix+"1". League id 1 lights star 0 with tier 0, so an unlocked medal always
		/// has at least one lit star. A zero subLeaguesAmount makes the % and / throw
		/// DivideByZeroException.
		/// </summary>
		private void ShowLeagueInfo()
		{
			int numOfLeaguesInMedal = BalancingDataService.Constants.subLeaguesAmount;

			// A restricted solo league shows the lock button, the tier-0 medal with all stars
			// hidden, and a greyscale, faded image.
			if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.PlayerLeague))
			{
				singlePlayerLockButton.gameObject.SetActive(true);
				singlePlayerMedalImage.Setup(playerMedalPrefix + "0");

				foreach (var indicator in singlePlayerLeagueStarImages)
				{
					indicator.enabled = false;
				}
				singlePlayerMedalToGreyOutImage.material = Configurations.FarmAssetConfiguration.GreyScaleMaterial;
				Color colorToSet = singlePlayerMedalToGreyOutImage.color;
				colorToSet = new Color(colorToSet.r, colorToSet.g, colorToSet.b, greyOutAlphaValue);
				singlePlayerMedalToGreyOutImage.color = colorToSet;
			}
			else
			{
				singlePlayerLockButton.gameObject.SetActive(false);
				// The default material and full alpha are restored because the same image may have
				// been greyed out on an earlier render of this instance.
				singlePlayerMedalToGreyOutImage.material = singlePlayerMedalToGreyOutImage.defaultMaterial;
				Color colorToSet = singlePlayerMedalToGreyOutImage.color;
				colorToSet = new Color(colorToSet.r, colorToSet.g, colorToSet.b, 1f);
				singlePlayerMedalToGreyOutImage.color = colorToSet;
				// Calculate League Icon Id and subLeague owned for individual player league.
				int playerLeagueInIcon = (currentProfileData.PlayerLeagueId - 1) % numOfLeaguesInMedal;
				int medalTierPlayerLeague = (currentProfileData.PlayerLeagueId - 1) / numOfLeaguesInMedal;
				
				// Display individual League Medal tier.
				for (var i = 0; i < singlePlayerLeagueStarImages.Length; i++)
				{
					// Stars are enabled again here because the restricted branch may have disabled
					// them earlier.
					singlePlayerLeagueStarImages[i].enabled = true;
					singlePlayerLeagueStarImages[i].sprite = i <= playerLeagueInIcon ? activeStarSprite : inactiveStarSprite;
				}
				singlePlayerMedalImage.Setup(playerMedalPrefix + medalTierPlayerLeague);
			}			

			// The coop medal depends only on CoopId being above 0, not on the Cooperative feature
			// restriction used in ShowCoopInfo, and its tier and stars follow the same arithmetic
			// as the solo medal.
			if (currentProfileData.PlayerData.CoopId > 0)
			{
				coopMedalLockIcnImage.enabled = false;
				coopTournamentMedalToGreyOutImage.material = coopTournamentMedalToGreyOutImage.defaultMaterial;
				Color colorToSet = coopTournamentMedalToGreyOutImage.color;
				colorToSet = new Color(colorToSet.r, colorToSet.g, colorToSet.b, 1f);
				coopTournamentMedalToGreyOutImage.color = colorToSet;
				
				int coopLeagueInIcon = (currentProfileData.CoopLeagueId - 1) % numOfLeaguesInMedal;
				int medalTierCoopLeague = (currentProfileData.CoopLeagueId - 1) / numOfLeaguesInMedal;

				for (var i = 0; i < coopTournamentLeagueStarImages.Length; i++)
				{
					coopTournamentLeagueStarImages[i].enabled = true;
					coopTournamentLeagueStarImages[i].sprite = i <= coopLeagueInIcon ? activeStarSprite : inactiveStarSprite;
				}
				coopTournamentMedalImage.Setup(coopMedalPrefix + medalTierCoopLeague);
			}
			else
			{
				// Without a coop, the coop medal uses tier 0, hides its stars, shows the lock icon
				// and is greyed out like a restricted solo medal.
				coopTournamentMedalImage.Setup(coopMedalPrefix + "0");
				foreach (var indicator in coopTournamentLeagueStarImages)
				{
					indicator.enabled = false;
				}
				coopMedalLockIcnImage.enabled = true;

				coopTournamentMedalToGreyOutImage.material = Configurations.FarmAssetConfiguration.GreyScaleMaterial;
				Color colorToSet = coopTournamentMedalToGreyOutImage.color;
				colorToSet = new Color(colorToSet.r, colorToSet.g, colorToSet.b, greyOutAlphaValue);
				coopTournamentMedalToGreyOutImage.color = colorToSet;
			}
		}

		/// <summary>
		/// Always asks for the main farm of the shown player; the outcome is handled outside this
		/// dialog.
		/// </summary>
		private void OnVisitButtonClicked()
		{
			VisitOtherFarmInfoServerAction.Send(currentProfileData.PlayerData.PlayerId, FarmsType.MainFarm);
		}

		/// <summary>
		/// The chooser opens with the current picture preselected. A choice is only sent to the
		/// server, and this view is redrawn later through the PlayerProfilePictureUpdated event.
		/// </summary>
		private void OnChangeProfilePictureButtonClicked()
		{
			UIService.OpenDialog(new OpenDialogVO(
				ScreenIdentifierType.ChooseProfilePictureDialogIdentifier,
				new ChooseProfilePictureDialogProperties(OnProfilePictureSelected, currentProfileData.PlayerData.PlayerProfilePictureId),
				DialogPriority.Foreground
			));
		}

		/// <summary>
		/// The coop menu opens on its search tab before this dialog closes itself.
		/// </summary>
		private void OnJoinCoopButtonClicked()
		{
			var properties = new CoopMenuDialogProperties {PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Search};
			UIService.OpenDialog(new OpenDialogVO(
				ScreenIdentifierType.CoopMenuDialogIdentifier,
				properties,
				DialogPriority.Foreground
			));
			CloseDialog();
		}


		/// <summary>
		/// The confirmation names the shown coop and uses its own string-built screen identifier.
		/// Both of its buttons close it, and confirming runs OnLeaveOnconfirmed.
		/// </summary>
		private void OnLeaveCoopButtonClicked()
		{
			var properties = new ConfirmationDialogProperties
			{
				HeaderText = Localize.Text("leaveCoop_title"),
				BodyText = Localize.Text("leaveCoop_desc", currentProfileData.CoopName),
				ConfirmButtonTextId = "leave",
				IsConfirmButtonVisible = true,
				IsCancelButtonVisible = true,
				IsCancelButtonClosingDialog = true,
				IsConfirmButtonClosingDialog = true,
				ConfirmAction = OnLeaveOnconfirmed
			};
			UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("ConfirmationDialog", "LeaveAlliance"), properties, DialogPriority.Foreground));
		}

		/// <summary>
		/// The leave button is disabled while the request is pending. If CoopService already
		/// reports no coop for the viewer, the server call is skipped and the success path runs
		/// directly.
		/// </summary>
		private void OnLeaveOnconfirmed()
		{
			leaveCoopButton.enabled = false;

			if (CoopService.PlayerHasCoop())
			{
				LeaveCoopServerAction.Send(OnLeaveSuccessful, OnLeaveFailed);
			}
			else
			{
				OnLeaveSuccessful();
			}
		}

		/// <summary>
		/// CoopId is cleared in the local copy only. The redraw then shows the join view and the
		/// locked coop medal without fetching the profile again.
		/// </summary>
		private void OnLeaveSuccessful()
		{
			leaveCoopButton.enabled = true;
			currentProfileData.PlayerData.CoopId = 0;
			ShowProfileInfo();
		}

		/// <summary>
		/// The status code is not used; the button is simply made usable again.
		/// </summary>
		private void OnLeaveFailed(StatusCode statusCode)
		{
			leaveCoopButton.enabled = true;
		}

		private static void OnCoopInfoButtonClicked()
		{
		}
			
		/// <summary>
		/// Builds the three rank options (Member, Deputy, Leader), each checked against its own
		/// promote permission. If the target can no longer be found in the coop, only a warning is
		/// logged and no dialog opens.
		/// </summary>
		private void OnChangeRankClicked()
		{
			var targetToChangeRank = CoopService.GetMemberById(currentProfileData.PlayerData.PlayerId);
			if (targetToChangeRank != null)
			{
				var rankDataList = new List<RankDisplayData>();

				var memberRankData = GetRankDisplayDataFor((int)CoopRole.Member, targetToChangeRank, coopPermissionType.canPromoteMember, Localize.Text("member"), "AllianceMemberIcn");
				rankDataList.Add(memberRankData);

				var deputyRankData = GetRankDisplayDataFor((int)CoopRole.Deputy, targetToChangeRank, coopPermissionType.canPromoteDeputy, Localize.Text("deputy"), "AllianceDeputyIcn");
				rankDataList.Add(deputyRankData);

				var leaderRankData = GetRankDisplayDataFor((int)CoopRole.Leader, targetToChangeRank, coopPermissionType.canPromoteLeader, Localize.Text("cooperativeLeader"), "AllianceLeaderIcn");
				rankDataList.Add(leaderRankData);

				UIService.OpenDialog(new OpenDialogVO(
					ScreenIdentifierType.ChangeRankDialogIdentifier,
					new CoopChangeRankDialogProperties(rankDataList, targetToChangeRank, OnRankChangeSelected, OnRankChangeCanceled),
					DialogPriority.Foreground
				));
			}
			else
			{
				GGLog.LogWarning("Member data is somehow null although we're requesting the data of a coop member!", LogMessageType.Coop);
			}
		}

		/// <summary>
		/// An option is interactable only when the viewer may perform the permission and the member
		/// is out of probation. The reason is the rights key when permission is missing, the
		/// probation key when permitted but on probation, and an empty string otherwise. Probation
		/// holds while SecondsUntilCoopProjectAccess is greater than TimeUtil.RealTimeSinceStartup.
		/// </summary>
		private RankDisplayData GetRankDisplayDataFor(int roleId, CoopMember memberData, coopPermissionType permissionType, string localizedName, string icon)
		{
			bool canChangeRankToTarget = CoopService.CanPerformAction(CoopService.MyCoopRole, permissionType, CoopService.MyCoopId, memberData);
			bool isMemberInProbationaryPeriod = memberData.SecondsUntilCoopProjectAccess > TimeUtil.RealTimeSinceStartup;
			bool isMemberInThisRankAlready = memberData.Role.roleId == roleId;
			string notInteractableReason = canChangeRankToTarget
				? (isMemberInProbationaryPeriod ? notInteractableMemberInProbationaryReasonKey : string.Empty)
				: notInteractableNotEnoughRightsKey;
			var resultData = new RankDisplayData(icon, localizedName, roleId, canChangeRankToTarget && !isMemberInProbationaryPeriod, notInteractableReason, isMemberInThisRankAlready);

			return resultData;
		}

		/// <summary>
		/// After the server confirms, ShowProfileInfo redraws from the unchanged
		/// currentProfileData. Kick and rank visibility then come from CoopService member data.
		/// </summary>
		private void OnRankChangeSelected(CoopMember member, int roleId)
		{
			AssignCoopMemberRoleServerAction.Send(member.PlayerId, roleId, ShowProfileInfo);
		}

		/// <summary>
		/// A cancel only closes the rank dialog, found by its identifier; this dialog stays open.
		/// </summary>
		private static void OnRankChangeCanceled()
		{
			UIService.CloseDialog(ScreenIdentifierType.ChangeRankDialogIdentifier);
		}

		/// <summary>
		/// Confirming runs OnKickConfirmed; the confirmation text names the shown player.
		/// </summary>
		private void OnKickClicked()
		{
			var properties = new ConfirmationDialogProperties
			{
				HeaderText = Localize.Text("kickMemberCoop_title"),
				BodyText = Localize.Text("kickMember_desc", currentProfileData.PlayerData.PlayerName),
				IsCancelButtonVisible = true,
				ConfirmButtonTextId = "kick",
				ConfirmAction = OnKickConfirmed
			};
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, properties, DialogPriority.Foreground));
		}

		/// <summary>
		/// Membership is checked again at confirm time because the member may have left while the
		/// confirmation was open. This dialog closes whether or not a kick was sent.
		/// </summary>
		private void OnKickConfirmed()
		{
			if (CoopService.StillMemberOfCoop(currentProfileData.PlayerData.PlayerId))
			{
				KickCoopMemberServerAction.Send(currentProfileData.PlayerData.PlayerId);
			}
			CloseDialog();
		}

		/// <summary>
		/// Only sends the choice. The view is updated when PlayerService raises
		/// PlayerProfilePictureUpdated.
		/// </summary>
		private static void OnProfilePictureSelected(int profilePicId)
		{
			ChoosePlayerProfilePictureServerAction.Send(profilePicId);
		}

		/// <summary>
		/// The new id argument is not used; the whole PlayerData is replaced with
		/// PlayerService.MyPlayer. Nothing happens unless the viewer's own profile is shown.
		/// </summary>
		private void OnPlayerProfilePictureUpdated(int newProfilePicId)
		{
			if (currentProfileData.PlayerData.PlayerId == PlayerService.MyPlayerId)
			{
				currentProfileData.PlayerData = PlayerService.MyPlayer;
				ShowProfileInfo();
			}
		}

		private void OnPlayerProfileDataReceived(PlayerProfileData playerProfileData)
		{
			currentProfileData = playerProfileData;
			ShowProfileInfo();
		}

		/// <summary>
		/// The tooltip appears only under the feature restriction; the same lock view shown for a
		/// player without a coop does nothing when tapped.
		/// </summary>
		private void OnCoopLockButtonClicked()
		{
			if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Cooperative))
			{
				TooltipService.DropTooltip(Localize.Text("floatingText_levelCap", FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.Cooperative)),
					coopLockButton.gameObject.transform.position, FarmSpaceType.Screenspace);
			}
		}

		/// <summary>
		/// No restriction check is needed here because ShowLeagueInfo only shows this button when
		/// PlayerLeague is restricted.
		/// </summary>
		private void OnSinglePlayerLockButtonClicked()
		{
			TooltipService.DropTooltip(Localize.Text("floatingText_levelCap", FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.PlayerLeague)),
				singlePlayerLockButton.gameObject.transform.position, FarmSpaceType.Screenspace);
		}

		/// <summary>
		/// CanInvitePlayer is checked once before the confirmation opens and again inside
		/// ConfirmAction, since conditions may change while it is open. The lambda captures
		/// floatingTextToDisplay, so the second check replaces the text shown on refusal.
		/// </summary>
		private void OnInviteButtonClicked()
		{
			string floatingTextToDisplay;
			bool canInvite = CoopService.CanInvitePlayer(currentProfileData.PlayerData, out floatingTextToDisplay);
			if (canInvite)
			{
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, new ConfirmationDialogProperties
				{
					BodyText = Localize.Text("coopInviteConfirmationDialog_desc", currentProfileData.PlayerData.PlayerName),
					HeaderText = Localize.Text("confirmation"),
					IsCancelButtonVisible = true,
					IsCancelButtonClosingDialog = true,
					IsConfirmButtonVisible = true,
					IsConfirmButtonClosingDialog = true,
					ConfirmAction = () =>
					{
						canInvite = CoopService.CanInvitePlayer(currentProfileData.PlayerData, out floatingTextToDisplay);
						if (canInvite)
						{
							// The button stays disabled after a successful invite. Only
							// OnInviteFailed or the next PropertiesUpdated turns it back on.
							inviteButton.SetInteractable(false);
							CoopInvitePlayerServerAction.Send(currentProfileData.PlayerData.PlayerId, OnInviteSuccess, OnInviteFailed);
						}
						else
						{
							TooltipService.DropTooltip(floatingTextToDisplay, inviteButton.Transform.position, FarmSpaceType.Screenspace);
						}
					},
					ConfirmButtonTextId = "invite",
					CancelButtonTextId = "cancel",
					BodyTextAlignment = TextAlignmentOptions.Center,
					IsInfoButtonVisible = true,
					InfoDialogBodyTextId = "coopInvite_helpText_desc",
					InfoDialogTitleTextId = "coopInvite_helpText_title"
				}, DialogPriority.Foreground));
			}
			else
			{
				TooltipService.DropTooltip(floatingTextToDisplay, inviteButton.Transform.position, FarmSpaceType.Screenspace);
			}
		}

		/// <summary>
		/// Three status codes map to specific texts; any other code falls back to the generic error
		/// title that was set first.
		/// </summary>
		private void OnInviteFailed(StatusCode errorCode)
		{
			inviteButton.SetInteractable(true);
			string floatingtext = Localize.Text("alert_anErrorOccurred_title");
			switch (errorCode)
			{
				case StatusCode.InvalidCoopId:
					floatingtext = Localize.Text("floatingText_coopInviteJoinedAlready");
					break;
				case StatusCode.InvalidPlayerId:
					floatingtext = Localize.Text("floatingText_coopInviteOpenFromUs");
					break;
				case StatusCode.InvalidAmount:
					floatingtext = Localize.Text("floatingText_coopInviteOpen");
					break;
			}
			TooltipService.DropTooltip(floatingtext, inviteButton.Transform.position, FarmSpaceType.Screenspace);
		}

		private void OnInviteSuccess()
		{
			TooltipService.DropTooltip(Localize.Text("floatingText_coopInviteSuccessful"), inviteButton.Transform.position, FarmSpaceType.Screenspace);
		}

		/// <summary>
		/// Opens the settings dialog directly on its player settings section.
		/// </summary>
		private static void OnPlayerSettingsButtonClicked()
		{
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.SettingsDialogIdentifier, new SettingsDialog.Properties
				{
					OpenPlayerSettings = true
				}, DialogPriority.Foreground)
			);
		}
	}

	/// <summary>
	/// Carries the id of the player whose profile PropertiesUpdated requests.
	/// </summary>
	public class PlayerProfileDialogProperties : IUIProperties
	{
		public readonly long PlayerId;

		public PlayerProfileDialogProperties(long playerId)
		{
			PlayerId = playerId;
		}
	}
}
