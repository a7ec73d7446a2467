/*
 * Shows one coop's details in a dialog tab: name, description, level, found date, language flag,
 * join requirements and a sortable member list, with join, leave, edit and back actions. Data
 * comes in through PropertiesUpdated, which picks either the coop named in the properties or the
 * player's own coop, fills the widgets and, if the cached data is over a minute old, asks the
 * server for fresh member info. Between Show and Hide it listens for updates to the player's own
 * coop and re-renders from the last properties. The member cells and their controller below render
 * each member row, its role icon, its last-login colour and the profile tap. A message cell view
 * renders chat-like rows with a timestamp.
 */
using System;
using Core.Localization;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Lifecycle order is Load (wire buttons, cache strings), then Show (re-enable layouts,
	/// subscribe), then any number of PropertiesUpdated calls, then Hide, with Unload removing
	/// exactly the listeners Load added.
	/// </summary>
	public class CoopInfoContent : ADialogContent<CoopMenuDialogProperties>
	{
		/// <summary>
		/// Age limit in seconds, compared against TimeUtil.RealTimeSinceStartup minus the coop's
		/// DataTimestamp, after which a member-info request is sent.
		/// </summary>
		private const float kSecondsToRequestCoopInfo = 60f;

		[SerializeField]
		private TMP_Text foundDateTextfield;
		[SerializeField]
		private TMP_Text coopXpText;
		[Header( "CoopInfo" )]
		[SerializeField]
		private TMP_Text coopNameTextfield;
		[SerializeField]
		private TMP_Text coopDescTextfield;
		[SerializeField]
		private Button leaveButton;
		[SerializeField]
		private Button editButton;
		[SerializeField]
		private Button joinButton;
		[SerializeField]
		private Image coopLangaugeFlagImage;

		[SerializeField]
		private TMP_Text minLevelTextfield;
		[SerializeField]
		private TMP_Text memberCountTextfield;
		[SerializeField]
		private TMP_Text joinPolicyTextfield;

		[SerializeField]
		private CoopMemberListController memberList;
		[FormerlySerializedAs( "memberListGO" )]
		[SerializeField]
		private GameObject memberListGo;

		[SerializeField]
		private Button backButton;

		[Header( "Floating texts" )]
		[SerializeField]
		[LocalizedString]
		private string leaveFirstTextId;
		[SerializeField]
		[LocalizedString]
		private string coopFullTextId;
		[SerializeField]
		[LocalizedString]
		private string missingRequirementTextId;

		[Header( "Layout Groups" )]
		[SerializeField]
		private LayoutGroup[] layoutGroups;

		[SerializeField]
		private RectTransform coopDescParent;

		[SerializeField]
		private LayoutGroup headerLayoutGroup;

		[Header( "Sorting" )]
		[SerializeField]
		private Button sortByRankBtn;
		[SerializeField]
		private Button sortByNameBtn;
		[SerializeField]
		private Button sortByXpBtn;
		[SerializeField]
		private Button sortByFundsBtn;

		[SerializeField]
		private Image sortByRankImage;
		[SerializeField]
		private Image sortByNameImage;
		[SerializeField]
		private Image sortByXpImage;
		[SerializeField]
		private Image sortByFundsImage;
		[SerializeField]
		private Sprite normalBtnSprite;
		[SerializeField]
		private Sprite pressedBtnSprite;

		[SerializeField]
		private GameObject[] coopVillageRelatedGameObjects;

		[Header( "LastLoginObjects" )]
		[SerializeField]
		private GameObject[] lastLoginObjects;

		/// <summary>
		/// True once the layout groups have been switched off after the first render following
		/// Show, so later re-renders keep the frozen positions.
		/// </summary>
		private bool layoutDeactivated;
		/// <summary>
		/// Coop currently displayed; set by PropertiesUpdated and read by every button and sort
		/// handler, and cleared in Hide.
		/// </summary>
		private CoopData coop;

		/// <summary>
		/// Name of the flag sprite most recently requested; used to reject a load result that
		/// belongs to an earlier request.
		/// </summary>
		private string requestedFlagAssetName;
		private ScreenIdentifier coopMenuScreenId;

		/// <summary>
		/// World position of the join button, captured once per Show while the layout is still
		/// live, and used as the anchor for join error tooltips.
		/// </summary>
		private Vector3 tooltipPositionJoin;

		// Localized strings
		private string localizedCoopFullString;
		private string localizedMissingReqString;
		private string localizedLeaveFirstString;

		public override void Load()
		{
			coopMenuScreenId = ScreenIdentifierType.CoopMenuDialogIdentifier;

			memberList.Init();

			if( leaveButton != null )
			{
				leaveButton.onClick.AddListener( OnLeaveClicked );
			}

			if( editButton != null )
			{
				editButton.onClick.AddListener( OnEditClicked );
			}

			if( joinButton != null )
			{
				joinButton.onClick.AddListener( OnJoinClicked );
			}

			if( backButton != null )
			{
				backButton.onClick.AddListener( OnBackClicked );
			}

			// Strings are resolved once here, so the join tooltips keep the language that was
			// active at Load.
			localizedLeaveFirstString = Localize.Text( leaveFirstTextId );
			localizedCoopFullString = Localize.Text( coopFullTextId );
			localizedMissingReqString = Localize.Text( missingRequirementTextId );

			if( sortByRankBtn != null )
			{
				sortByRankBtn.onClick.AddListener( OnSortByRank );
			}

			if( sortByNameBtn != null )
			{
				sortByNameBtn.onClick.AddListener( OnSortByName );
			}

			if( sortByXpBtn != null )
			{
				sortByXpBtn.onClick.AddListener( OnSortByXp );
			}

			if( sortByFundsBtn != null )
			{
				sortByFundsBtn.onClick.AddListener( OnSortByFunds );
			}

			// The coop-village objects are hidden only when this check runs, so a later change in
			// restriction level has no effect until the next Load.
			if( FeatureRestrictionService.GetRestrictionLevel( RestrictedFeature.CoopVillage ) == 9999 )
			{
				foreach( var obj in coopVillageRelatedGameObjects )
				{
					obj.SetActive( false );
				}
			}
		}

		public override void Show()
		{
			// Layout groups are switched back on so the first render after Show lays out again
			// before DeactivateLayout freezes it.
			ActivateLayout();

			CoopService.MyCoopUpdated += OnCoopUpdate;
		}

		public override void Hide()
		{
			// Clearing coop here makes OnCoopUpdate accept any non-null update while hidden, since
			// its id filter only applies while a coop is set.
			CoopService.MyCoopUpdated -= OnCoopUpdate;
			coop = null;
			memberList.Activate( false );
		}

		public override void Unload()
		{
			if( leaveButton != null )
			{
				leaveButton.onClick.RemoveListener( OnLeaveClicked );
			}

			if( editButton != null )
			{
				editButton.onClick.RemoveListener( OnEditClicked );
			}

			if( joinButton != null )
			{
				joinButton.onClick.RemoveListener( OnJoinClicked );
			}

			if( backButton != null )
			{
				backButton.onClick.RemoveListener( OnBackClicked );
			}

			if( sortByRankBtn != null )
			{
				sortByRankBtn.onClick.RemoveListener( OnSortByRank );
			}

			if( sortByNameBtn != null )
			{
				sortByNameBtn.onClick.RemoveListener( OnSortByName );
			}

			if( sortByXpBtn != null )
			{
				sortByXpBtn.onClick.RemoveListener( OnSortByXp );
			}

			if( sortByFundsBtn != null )
			{
				sortByFundsBtn.onClick.RemoveListener( OnSortByFunds );
			}
		}

		protected override void PropertiesUpdated( CoopMenuDialogProperties newProperties )
		{
			// A positive DetailViewCoopId selects that coop from the cache, otherwise the player's
			// own coop is shown; either lookup must return a non-null coop, because Id is read
			// straight away.
			coop = newProperties.DetailViewCoopId > 0 ? CoopService.GetCoop( newProperties.DetailViewCoopId ) : CoopService.MyCoop;
			long currentCoopId = coop.Id;
			bool isMyCoop = currentCoopId == CoopService.MyCoopId;

			foundDateTextfield.text = Localize.DateTime( coop.FoundTimestamp, FarmFormatterDateTimeType.ShortDate );
			coopNameTextfield.text = coop.Name;
			coopDescTextfield.text = coop.Description;
			coopXpText.text = Localize.Number( coop.Level, 0 );

			// Leave only for the player's own coop, join only for others; edit depends on the
			// player's role permission rather than on which coop is shown.
			leaveButton.gameObject.SetActive( isMyCoop );

			editButton.gameObject.SetActive(
				CoopService.CanPerformAction(
					CoopService.MyCoopRole,
					PELSALIA.AoK.Generated.Balancing.coopPermissionType.canEditCoopStats,
					currentCoopId,
					null /* No target member */ ) );

			// Back appears for any nonzero id, meaning the dialog was opened as a detail view from
			// elsewhere.
			backButton.gameObject.SetActive( newProperties.DetailViewCoopId != 0 );

			joinButton.gameObject.SetActive( !isMyCoop );

			// The flag stays hidden until the asynchronous load returns; the asset name is the
			// language code plus "FlagIcn", so code "en" requests "enFlagIcn".
			coopLangaugeFlagImage.enabled = false;
			requestedFlagAssetName = coop.LanguageCode + "FlagIcn";
			AssetBundleService.Get<Sprite>( requestedFlagAssetName ).Then( OnFlagLoaded, OnFlagFailed );

			if( isMyCoop )
			{
				minLevelTextfield.fontSharedMaterial = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial;
				memberCountTextfield.fontSharedMaterial = Configurations.FarmAssetConfiguration.DefaultTextArialMaterial;
			}
			else
			{
				// For another coop the numbers are coloured by whether the player could join: 29
				// of 30 members is positive, 30 of 30 negative; required level 10 is positive for
				// a level 10 player and negative for level 9.
				memberCountTextfield.fontSharedMaterial = coop.MemberCount < coop.MemberLimit ?
				                                          Configurations.FarmAssetConfiguration.PositiveArialMaterial :
				                                          Configurations.FarmAssetConfiguration.NegativeArialMaterial;

				minLevelTextfield.fontSharedMaterial = coop.RequiredLevel <= PlayerService.MyPlayer.Level ?
				                                       Configurations.FarmAssetConfiguration.PositiveArialMaterial :
				                                       Configurations.FarmAssetConfiguration.NegativeArialMaterial;
			}

			minLevelTextfield.text = Localize.Number( coop.RequiredLevel, 0 );
			memberCountTextfield.text = Localize.Text( "value_proportional_value", coop.MemberCount, coop.MemberLimit );
			joinPolicyTextfield.text = CoopHelper.GetJoinPolicyString( coop.JoinPolicy );

			// Sorting by rank is the default whenever members exist; it also sets the pressed sort
			// button and fills and shows the list.
			if( coop.Members.Count > 0 )
			{
				OnSortByRank();
			}
			else
			{
				memberList.Activate( false );
				memberListGo.SetActive( false );
			}

			// Runs only on the first render after Show: the layout groups are turned off, the join
			// button position is read, and the description parent is marked for rebuild.
			if( !layoutDeactivated )
			{
				DeactivateLayout();
				// Needed to position the tooltip for join button.
				tooltipPositionJoin = joinButton.transform.position;
				LayoutRebuilder.MarkLayoutForRebuild( coopDescParent );
			}

			SetLastLoginHeaderVisibility( currentCoopId == CoopService.MyCoopId );

			// Example: data stamped at 100 seconds and now at 161 gives 61, over the limit, so a
			// request goes out; the callback re-reads the coop from the cache and re-renders it
			// through OnCoopUpdate.
			if( ( TimeUtil.RealTimeSinceStartup - coop.DataTimestamp ) > kSecondsToRequestCoopInfo )
			{

				CoopMemberInfoServerAction.Send( currentCoopId, () =>
				{
					// Update
					var coop = CoopService.GetCoop( currentCoopId );
					OnCoopUpdate( coop );
				} );
			}
		}

		/// <summary>
		/// Shows or hides the last-login header columns, which are used only for the player's own
		/// coop, then rebuilds the header once.
		/// </summary>
		private void SetLastLoginHeaderVisibility( bool visible )
		{
			foreach( var obj in lastLoginObjects )
			{
				obj.SetActive( visible );
			}

			headerLayoutGroup.enabled = true;
			LayoutRebuilder.ForceRebuildLayoutImmediate( (RectTransform) headerLayoutGroup.gameObject.transform );
			// For some reason Percent Size Fitter does not apply correctly if this is not being called.
			headerLayoutGroup.enabled = false;
		}

		private void OnFlagFailed( Exception exception )
		{
			coopLangaugeFlagImage.enabled = false;
			coopLangaugeFlagImage.sprite = null;
		}

		private void OnFlagLoaded( Sprite sprite )
		{
			// The loaded sprite is used only if its name still matches the pending request; a
			// result from an earlier coop, arriving after the request changed, is dropped and the
			// image hidden.
			if( sprite.name == requestedFlagAssetName )
			{
				coopLangaugeFlagImage.sprite = sprite;
				coopLangaugeFlagImage.enabled = true;
				requestedFlagAssetName = null;
			}
			else
			{
				coopLangaugeFlagImage.enabled = false;
				coopLangaugeFlagImage.sprite = null;
			}
		}

		private void OnBackClicked()
		{
			// Reopens the coop menu on the Search tab with no detail id, which also makes
			// PropertiesUpdated fall back to the player's own coop.
			var backProperties = new CoopMenuDialogProperties
			{
				// Do not send the detail view id, because it needs to reset the tabs.
				PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Search
			};

			UIService.OpenDialog( new OpenDialogVO( coopMenuScreenId, backProperties ) );
		}

		private void OnJoinClicked()
		{
			// Checks run in order: already in a coop, then coop full (MemberCount at or above
			// MemberLimit), then level too low; each shows one tooltip at the stored join position
			// and stops.
			if( CoopService.PlayerHasCoop() )
			{
				// Error only shows for a few seconds cause the button gets removed when you leave your current coop.
				TooltipService.DropTooltip( localizedLeaveFirstString, tooltipPositionJoin, FarmSpaceType.Screenspace );

				return;
			}

			if( coop.MemberCount >= coop.MemberLimit )
			{
				TooltipService.DropTooltip( localizedCoopFullString, tooltipPositionJoin, FarmSpaceType.Screenspace );

				return;
			}

			if( coop.RequiredLevel > PlayerService.MyPlayer.Level )
			{
				TooltipService.DropTooltip( localizedMissingReqString, tooltipPositionJoin, FarmSpaceType.Screenspace );

				return;
			}

			// Disabling the Button component blocks repeat sends until the success or failure
			// callback turns it back on.
			joinButton.enabled = false;

			JoinCoopServerAction.Send( coop.Id, OnJoinSuccessful, OnJoinFailed );
		}

		private void OnJoinSuccessful()
		{
			joinButton.enabled = true;

			var joinProperties = new CoopMenuDialogProperties();

			// Default properties reopen the coop menu, now showing the coop the player just
			// joined.
			UIService.OpenDialog( new OpenDialogVO( coopMenuScreenId, joinProperties ) );
		}

		private void OnJoinFailed( StatusCode statusCode )
		{
			joinButton.enabled = true;
		}

		private void OnEditClicked()
		{
			var editProperties = new CoopMenuDialogProperties
			{
				PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Edit
			};

			UIService.OpenDialog( new OpenDialogVO( coopMenuScreenId, editProperties ) );
		}

		private void OnLeaveClicked()
		{
			// Leaving goes through a foreground confirmation dialog; only its confirm action
			// triggers the server call.
			var confirmProperties = new ConfirmationDialogProperties
			{
				HeaderText = Localize.Text( "leaveCoop_title" ),
				BodyText = Localize.Text( "leaveCoop_desc", coop.Name ),
				ConfirmButtonTextId = "leave",
				IsConfirmButtonVisible = true,
				IsCancelButtonVisible = true,
				IsCancelButtonClosingDialog = true,
				IsConfirmButtonClosingDialog = true,
				ConfirmAction = OnLeaveOnconfirmed
			};

			UIService.OpenDialog( new OpenDialogVO( new ScreenIdentifier( "ConfirmationDialog", "LeaveAlliance" ), confirmProperties, DialogPriority.Foreground ) );
		}

		private void OnLeaveOnconfirmed()
		{
			leaveButton.enabled = false;

			// If the player already has no coop, the success path runs directly, so the menu still
			// returns to the Search tab.
			if( CoopService.PlayerHasCoop() )
			{
				LeaveCoopServerAction.Send( OnLeaveSuccessful, OnLeaveFailed );
			}
			else
			{
				OnLeaveSuccessful();
			}
		}

		private void OnLeaveSuccessful()
		{
			leaveButton.enabled = true;

			var leaveProperties = new CoopMenuDialogProperties
			{
				// Do not send the detail view id, because it needs to reset the tabs.
				PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Search
			};

			UIService.OpenDialog( new OpenDialogVO( coopMenuScreenId, leaveProperties ) );
		}

		private void OnLeaveFailed( StatusCode statusCode )
		{
			leaveButton.enabled = true;
		}

		/// <summary>
		/// Deactivates all layout groups attached to this element.
		/// Called during the first dialog activation when all rect transforms were build.
		/// </summary>
		private void DeactivateLayout()
		{
			layoutDeactivated = true;

			for( var i = 0; i < layoutGroups.Length; ++i )
			{
				layoutGroups[ i ].enabled = false;
			}
		}

		/// <summary>
		/// Activates all layout groups attached to this element.
		/// Called when the dialog receives new properties to display and the layout positions were already built.
		/// </summary>
		private void ActivateLayout()
		{
			layoutDeactivated = false;

			for( var i = 0; i < layoutGroups.Length; ++i )
			{
				layoutGroups[ i ].enabled = true;
			}
		}

		/// <summary>
		/// Ignores null data and, while a coop is shown, updates for any other coop id; otherwise
		/// re-renders with the properties last applied.
		/// </summary>
		private void OnCoopUpdate( CoopData coopData )
		{
			if( coopData == null || ( coop != null && coop.Id != coopData.Id ) )
			{
				return;
			}

			PropertiesUpdated( oldProperties );
		}

		/// <summary>
		/// Orders by ascending roleId; within equal roles by higher XP first, then ordinal name.
		/// Example: same role, X with 500 XP and Y with 300 XP gives 300 minus 500, which is
		/// negative, so -1 and X comes first.
		/// </summary>
		private static int CompareByRank( CoopMember memberX, CoopMember memberY )
		{
			if( memberX.Role == memberY.Role )
			{
				if( memberX.XP == memberY.XP )
				{
					return string.CompareOrdinal( memberX.Name, memberY.Name );
				}

				var differenceInXp = memberY.XP - memberX.XP;

				if( differenceInXp < 0 )
				{
					return -1;
				}

				return differenceInXp > 0 ? 1 : 0;

			}

			// Different roles sort by roleId, so roleId 0 comes before 1 and then 2.
			return memberX.Role.roleId - memberY.Role.roleId;
		}

		/// <summary>
		/// Descending XP with ordinal name as tie-breaker; the subtraction is only used for its
		/// sign.
		/// </summary>
		private static int CompareByXp( CoopMember memberX, CoopMember memberY )
		{
			var differenceInXp = memberY.XP - memberX.XP;

			if( differenceInXp < 0 )
			{
				return -1;
			}

			return differenceInXp > 0 ? 1 : string.CompareOrdinal( memberX.Name, memberY.Name );
		}

		/// <summary>
		/// Same pattern as XP: larger DonatedAmount first, equal amounts ordered by ordinal name.
		/// </summary>
		private static int CompareByFunds( CoopMember memberX, CoopMember memberY )
		{
			var difference = memberY.DonatedAmount - memberX.DonatedAmount;

			if( difference < 0 )
			{
				return -1;
			}

			return difference > 0 ? 1 : string.CompareOrdinal( memberX.Name, memberY.Name );
		}

		/// <summary>
		/// Case-insensitive and without a tie-breaker, so members with names equal apart from case
		/// may swap places between sorts, as List.Sort is not stable.
		/// </summary>
		private static int CompareByName( CoopMember memberX, CoopMember memberY )
		{
			return string.Compare( memberX.Name, memberY.Name, StringComparison.OrdinalIgnoreCase );
		}

		/// <summary>
		/// Pushes the sorted member list to the scroller and scrolls back to the first row, so
		/// every sort starts at the top.
		/// </summary>
		private void RefreshData()
		{
			memberList.SetData( coop.Members );
			memberListGo.Enable( true );
			memberList.Activate( true );
			memberList.JumpToIndex( 0 );
		}

		/// <summary>
		/// Each sort handler sorts the shared member list in place, marks its own button as pressed
		/// and the other three as normal, renumbers and refreshes.
		/// </summary>
		private void OnSortByXp()
		{
			coop.Members.Sort( CompareByXp );

			sortByRankImage.sprite = normalBtnSprite;
			sortByXpImage.sprite = pressedBtnSprite;
			sortByNameImage.sprite = normalBtnSprite;
			sortByFundsImage.sprite = normalBtnSprite;

			// ListIndex has to be renumbered before RefreshData, because cells read it to
			// alternate their background.
			RefreshListIndex();

			RefreshData();
		}

		private void OnSortByName()
		{
			coop.Members.Sort( CompareByName );

			sortByRankImage.sprite = normalBtnSprite;
			sortByXpImage.sprite = normalBtnSprite;
			sortByNameImage.sprite = pressedBtnSprite;
			sortByFundsImage.sprite = normalBtnSprite;

			RefreshListIndex();
			RefreshData();
		}

		private void OnSortByRank()
		{
			coop.Members.Sort( CompareByRank );

			sortByRankImage.sprite = pressedBtnSprite;
			sortByXpImage.sprite = normalBtnSprite;
			sortByNameImage.sprite = normalBtnSprite;
			sortByFundsImage.sprite = normalBtnSprite;

			RefreshListIndex();

			RefreshData();
		}

		private void OnSortByFunds()
		{
			coop.Members.Sort( CompareByFunds );

			sortByRankImage.sprite = normalBtnSprite;
			sortByXpImage.sprite = normalBtnSprite;
			sortByNameImage.sprite = normalBtnSprite;
			sortByFundsImage.sprite = pressedBtnSprite;

			RefreshListIndex();

			RefreshData();
		}

		/// <summary>
		/// Writes each member's position after sorting, giving rows 0, 1, 2 and so on; cell views
		/// darken odd positions.
		/// </summary>
		private void RefreshListIndex()
		{
			for( var i = 0; i < coop.Members.Count; i++ )
			{
				coop.Members[ i ].ListIndex = i;
			}
		}
	}

	/// <summary>
	/// One row of the member list; it shows name, XP, donations, role icon and, for members of the
	/// player's own coop, a last-login colour.
	/// </summary>
	public sealed class CoopMemberCellView : AEnhancedScrollerCellView<CoopMember>
	{
		/// <summary>
		/// The login thresholds below mix units: one is in seconds, the others are in whole hours
		/// derived from seconds.
		/// </summary>
		private const int kSecondsInOneHour = 3600;
		private const int kLast20MinutesInSeconds = 1200;
		private const int kLast24Hours = 24;
		private const int kLast48Hours = 48;
		private const int kLastWeek = 168;

		[SerializeField]
		private Button playerProfileButton;

		[SerializeField]
		private Image roleImage;
		[SerializeField]
		private PreviewImageWidget profilePicture;
		[SerializeField]
		private TMP_Text nameTextfield;
		[SerializeField]
		private TMP_Text xpTextfield;
		[SerializeField]
		private Image lastLoginImage;
		[SerializeField]
		private Image darkenBackgroundImage;
		[SerializeField]
		private GameObject[] lastLoginObjects;
		[SerializeField]
		private TMP_Text donatedAmountTextfield;

		[Header( "Roles" )]
		[SerializeField]
		private Sprite roleSpriteLeader;
		[SerializeField]
		private Sprite roleSpriteDeputy;
		[SerializeField]
		private Sprite roleSpriteMember;
		[SerializeField]
		private string roleSpriteCandidateReference;

		[Header( "LastLoginColors" )]
		[SerializeField]
		private Color onlineColor;
		[SerializeField]
		private Color onlineTodayColor;
		[SerializeField]
		private Color offline48HoursColor;
		[SerializeField]
		private Color offline7DaysColor;
		[SerializeField]
		private Color offlineOver7DaysColor;

		[SerializeField]
		private GameObject[] coopVillageRelatedGameObjects;

		/// <summary>
		/// Set by the list controller for each cell; invoked with the member the cell currently
		/// shows.
		/// </summary>
		public Action<CoopMember> PlayerProfileClicked;

		private CoopMember dataMember;

		// All those static's are to cache the sprites. Avoids reloading.
		private static Sprite roleSpriteLeaderCache;
		private static Sprite roleSpriteDeputyCache;
		private static Sprite roleSpriteMemberCache;
		private static Sprite roleSpriteCandidateCache;

		private void Start()
		{
			if( FeatureRestrictionService.GetRestrictionLevel( RestrictedFeature.CoopVillage ) == 9999 )
			{
				foreach( var obj in coopVillageRelatedGameObjects )
				{
					obj.SetActive( false );
				}
			}
		}

		/// <summary>
		/// Cells are recycled, so every field is reassigned here; the last-login colour is set only
		/// for own-coop members, and for others its objects are hidden.
		/// </summary>
		protected override void ApplyDataEntry( CoopMember dataEntry, int index )
		{
			profilePicture.Setup( PlayerInventoryService.GetProfilePictureAssetName( dataEntry.PlayerProfilePictureId ) );

			dataMember = dataEntry;

			ApplyRoleImage( dataEntry.Role );

			nameTextfield.text = dataEntry.Name;
			xpTextfield.text = Localize.Number( dataEntry.XP, 0 );

			// Odd ListIndex values get the darker background, giving alternating rows after each
			// sort.
			darkenBackgroundImage.enabled = dataEntry.ListIndex % 2 == 1;
			donatedAmountTextfield.text = Localize.Number( dataEntry.DonatedAmount, 0 );

			if( dataEntry.IsInMyCoop )
			{
				ApplyLastLoginImage( dataEntry.TimeSinceLastLoginInSeconds );
			}

			SetLastLoginVisibility( dataEntry.IsInMyCoop );

			// Removing before adding keeps a recycled cell from collecting several copies of the
			// same listener.
			playerProfileButton.onClick.RemoveListener( OnPlayerProfileBtnTapped );
			playerProfileButton.onClick.AddListener( OnPlayerProfileBtnTapped );
		}

		private void OnPlayerProfileBtnTapped()
		{
			PlayerProfileClicked.Dispatch( dataMember );
		}

		private void SetLastLoginVisibility( bool visible )
		{
			foreach( var obj in lastLoginObjects )
			{
				obj.SetActive( visible );
			}
		}

		/// <summary>
		/// The image is hidden until a sprite is available; with an empty cache the sprite loads
		/// asynchronously, and the callback stores it and calls this method again with the same
		/// role, which then takes the cached branch.
		/// </summary>
		private void ApplyRoleImage( PELSALIA.AoK.Generated.Balancing.coopRoleType role )
		{
			roleImage.enabled = false;

			// roleId 0, 1 and 2 use the serialized sprites' names; any other id uses the candidate
			// reference string. Until a load completes, each call with an empty cache starts its
			// own request.
			switch( role.roleId )
			{
				case 0:
				{
					if( roleSpriteLeaderCache == null )
					{
						var assetName = roleSpriteLeader.name;
						AssetBundleService.Get<Sprite>( assetName ).Then( sprite =>
						{
							roleSpriteLeaderCache = sprite;
							ApplyRoleImage( role );
						} );
					}
					else
					{
						roleImage.sprite = roleSpriteLeaderCache;
						roleImage.enabled = true;
					}
				}
				break;
				case 1:
				{
					if( roleSpriteDeputyCache == null )
					{
						var assetName = roleSpriteDeputy.name;
						AssetBundleService.Get<Sprite>( assetName ).Then( sprite =>
						{
							roleSpriteDeputyCache = sprite;
							ApplyRoleImage( role );
						} );
					}
					else
					{
						roleImage.sprite = roleSpriteDeputyCache;
						roleImage.enabled = true;
					}
				}
				break;
				case 2:
				{
					if( roleSpriteMemberCache == null )
					{
						var assetName = roleSpriteMember.name;
						AssetBundleService.Get<Sprite>( assetName ).Then( sprite =>
						{
							roleSpriteMemberCache = sprite;
							ApplyRoleImage( role );
						} );
					}
					else
					{
						roleImage.sprite = roleSpriteMemberCache;
						roleImage.enabled = true;
					}
				}
				break;

				default:
				{
					if( roleSpriteCandidateCache == null )
					{
						var assetName = roleSpriteCandidateReference;
						AssetBundleService.Get<Sprite>( assetName ).Then( sprite =>
						{
							roleSpriteCandidateCache = sprite;
							ApplyRoleImage( role );
						} );
					}
					else
					{
						roleImage.sprite = roleSpriteCandidateCache;
						roleImage.enabled = true;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Example: 1200 seconds is online; 1201 gives 0 hours and counts as today; 89999 seconds
		/// gives 24 hours, still today; 90000 gives 25, the 48-hour colour; 172800 gives 48, also
		/// the 48-hour colour; 168 hours is the last week.
		/// </summary>
		private void ApplyLastLoginImage( int timeSinceLastLogin )
		{
			// Integer division drops partial hours, so each hour band covers up to 3599 seconds
			// more than its name suggests.
			var hoursPassed = timeSinceLastLogin / kSecondsInOneHour;

			if( timeSinceLastLogin <= kLast20MinutesInSeconds )
			{
				lastLoginImage.color = onlineColor;

				return;
			}

			if( hoursPassed <= kLast24Hours )
			{
				lastLoginImage.color = onlineTodayColor;

				return;
			}

			if( hoursPassed <= kLast48Hours )
			{
				lastLoginImage.color = offline48HoursColor;

				return;
			}

			if( hoursPassed <= kLastWeek )
			{
				lastLoginImage.color = offline7DaysColor;
				return;
			}

			lastLoginImage.color = offlineOver7DaysColor;
		}
	}

	/// <summary>
	/// Scroller controller for the member list; it hands each cell a shared static handler that
	/// opens the tapped member's profile.
	/// </summary>
	[Serializable]
	public class CoopMemberListController : AEnhancedScrollerController<CoopMemberCellView, CoopMember>
	{
		long IdToKick;

		CoopMember memberToChangeRank;

		public void Init()
		{
			base.Init();
		}

		protected override void SetAdditionalDataToView( CoopMemberCellView cellView )
		{
			// The handler is assigned rather than added, so a reused cell never holds more than
			// one.
			cellView.PlayerProfileClicked = OnPlayerProfileTapped;
		}

		private static void OnPlayerProfileTapped( CoopMember member )
		{
			UIService.OpenDialog( new OpenDialogVO( ScreenIdentifierType.PlayerProfileDialogIdentifier,
			                                        new PlayerProfileDialogProperties( member.PlayerId ),
			                                        DialogPriority.Foreground ) );
		}
	}

	/// <summary>
	/// One row of a message list, showing the message text and its date and time.
	/// </summary>
	[Serializable]
	public class CoopMessageCellView : AEnhancedScrollerCellView<CoopMessageCellVO>
	{
		[SerializeField]
		private TMP_Text messageTextfield;
		[SerializeField]
		private TMP_Text timestampTextfield;

		[SerializeField]
		private Image backgroundImage;

		protected override void ApplyDataEntry( CoopMessageCellVO dataEntry, int index )
		{
			// Messages are shown with a ">" prefix.
			messageTextfield.text = string.Format( ">{0}", dataEntry.MessageText );
			// CreationTimestamp is added as seconds to the current local time, so -3600 shows the
			// moment one hour before now; date and time are formatted separately and joined by a
			// space.
			timestampTextfield.text = $"{Localize.DateTime( DateTime.Now.AddSeconds( dataEntry.CreationTimestamp ), FarmFormatterDateTimeType.ShortDate )} {Localize.DateTime( DateTime.Now.AddSeconds( dataEntry.CreationTimestamp ), FarmFormatterDateTimeType.ShortTime )}";

			// Even ListIndex values show the background, the reverse of the member rows' parity.
			backgroundImage.Enable( dataEntry.ListIndex % 2 == 0 );
		}
	}
}
