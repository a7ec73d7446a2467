/*
 * Shows one coop improvement's current buff, what activating it costs against the coop's funds,
 * and whether its timed buff is running, and lets a member with spending permission activate it.
 * PropertiesUpdated stores the improvement id and runs the refresh chain: UpdateCurrentBuffData
 * loads balancing and buff state into fields, then UpdateFunds, UpdateAttributes and
 * UpdateActivateButtonState read those fields, so that order must hold. Listeners for funds,
 * improvement, buff and coop changes are attached in DialogShow and removed in DialogHide. A
 * once-per-second TimeService call drives the remaining-time bar only while a timed buff has time
 * left.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	public class ActivateCoopImprovementDialog : ADialogView<ActivateCoopImprovementDialogProperties>, IUpdate
	{
		[SerializeField] private Button activateImprovementButton;
		[SerializeField] private Button upgradeImprovementButton;

		[Header("Improvement Description")]
		[SerializeField] private TMP_Text improvementTitleTextfield;
		[SerializeField] private TMP_Text improvementDescTextfield;

		[Header("Funds Display")]
		[SerializeField] private TMP_Text fundsTextfield;
		[SerializeField] private Button addFundsButton;

		[Header("Buff Areas")]
		[SerializeField] private AttributeWidget currentBuffAttribute;

		[Header("Cost Area")]
		[SerializeField] private AttributeWidget costAttribute;
		[SerializeField] private GameObject activateCheckmark;

		[SerializeField] private GameObject activateGreyOut;
		[SerializeField] private TMP_Text isBuffActiveTextfield;

		[SerializeField] private Progressbar remainingTimeProgressbar;

		[SerializeField] private Sprite disabledButtonSprite;

		[Header("Localized Texts")]
		[SerializeField, LocalizedString] private string activeTextId;
		[SerializeField, LocalizedString] private string inActiveTextId;

		/// <summary>
		/// Balancing id of the improvement shown. It comes from the properties and is used to
		/// ignore ImprovementUpdated events for other improvements.
		/// </summary>
		private int currentImprovementId;
		private coopImprovementType currentImprovementType;
		private coopImprovementLevelType currentImprovementLevelType;
		/// <summary>
		/// First entry of the improvement's buffDuration list. It supplies the cost resource, the
		/// cost amount and the full duration the progress bar is measured against.
		/// </summary>
		private buffDurationType currentBuffDurationType;
		/// <summary>
		/// Live buff for the current level's buffId, or null when BuffService has none. Its
		/// remaining time is read on every tick.
		/// </summary>
		private BuffData currentTimedBuffData;

		/// <summary>
		/// Cached by UpdateAttributes and read by UpdateActivateButtonState and the click handler,
		/// so UpdateAttributes must run before either.
		/// </summary>
		private bool isBuffActive;
		/// <summary>
		/// Cached by UpdateActivateButtonState from the player's coop role. It decides whether a
		/// click buys the buff or shows a tooltip.
		/// </summary>
		private bool hasPermission;

		/// <summary>
		/// Target graphic of the activate button and its sprite as loaded. DialogLoad captures them
		/// so the button can switch to disabledButtonSprite and back.
		/// </summary>
		private Image activateButtonImage;
		private Sprite defaultActivateButtonSprite;

		#region ADialogView implementation
		/// <summary>
		/// Buff data must load before the attributes are built, and the attributes set isBuffActive
		/// before the button state reads it.
		/// </summary>
		protected override void PropertiesUpdated(ActivateCoopImprovementDialogProperties newProperties)
		{
			currentImprovementId = newProperties.improvementId;

			UpdateCurrentBuffData();
			UpdateFunds();
			UpdateAttributes();
			UpdateActivateButtonState();

			// The call is removed first so a repeated properties update never registers the tick
			// twice. It is added back only when the new buff still has time left.
			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);

			if (currentTimedBuffData != null && currentTimedBuffData.RemainingTime > 0)
			{
				TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
				// Fills the bar right away instead of waiting one second for the first tick.
				UpdateRemainingTime();
			}

			improvementTitleTextfield.text = Localize.Text(currentImprovementType.locaKeyTitle);
			improvementDescTextfield.text = Localize.Text(currentImprovementType.locaKeyDesc);
		}

		protected override void DialogLoad()
		{
			addFundsButton.onClick.AddListener(OnAddFundsClicked);
			activateImprovementButton.onClick.AddListener(OnActivateButtonClicked);
			upgradeImprovementButton.onClick.AddListener(OnUpgradeButtonClicked);

			Graphic targetGrapic = activateImprovementButton.targetGraphic;
			// The activate button's target graphic must be an Image. Its sprite at load time
			// serves as the enabled look.
			defaultActivateButtonSprite = ((Image)targetGrapic).sprite;
			activateButtonImage = (Image)targetGrapic;
		}

		protected override void DialogUnload()
		{
			addFundsButton.onClick.RemoveListener(OnAddFundsClicked);
			activateImprovementButton.onClick.RemoveListener(OnActivateButtonClicked);
			upgradeImprovementButton.onClick.RemoveListener(OnUpgradeButtonClicked);

			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);

			defaultActivateButtonSprite = null;
			activateButtonImage = null;
		}

		/// <summary>
		/// Each subscription made here is undone in DialogHide, which also stops the per-second
		/// tick.
		/// </summary>
		protected override void DialogShow()
		{
			CoopInventoryService.AddResourceChangeListener(ResourcesType.CoopFunds, OnCoopFundsChanged);
			CoopService.ImprovementUpdated += OnCoopImprovementUpdated;
			BuffService.BuffChanged += OnBuffChanged;
			CoopService.MyCoopUpdated += OnCoopUpdated;
		}

		protected override void DialogHide()
		{
			CoopInventoryService.RemoveResourceChangeListener(ResourcesType.CoopFunds, OnCoopFundsChanged);
			CoopService.ImprovementUpdated -= OnCoopImprovementUpdated;
			BuffService.BuffChanged -= OnBuffChanged;
			CoopService.MyCoopUpdated -= OnCoopUpdated;
			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
		}
		#endregion

		#region IUpdate implementation
		/// <summary>
		/// TimeService invokes this once per second while it is registered. It only advances the
		/// progress bar.
		/// </summary>
		public void UpdateCall()
		{
			UpdateRemainingTime();
		}
		#endregion

		#region Update UI
		/// <summary>
		/// Resolves improvement type, then the coop's current level, then the level type and its
		/// buffId, then the live buff. Only the first buffDuration entry is ever used.
		/// </summary>
		private void UpdateCurrentBuffData()
		{
			currentImprovementType = BalancingDataService.GetBalancingData<coopImprovementType>(currentImprovementId);
			int currentImprovementLevel = CoopService.GetImprovementLevel(CoopService.MyCoopId, currentImprovementId);
			currentImprovementLevelType = currentImprovementType.GetLevelType(currentImprovementLevel);
			currentBuffDurationType = currentImprovementType.buffDuration[0];
			currentTimedBuffData = BuffService.GetBuffDataByTypeId(currentImprovementLevelType.buffId);
		}

		private void UpdateAttributes()
		{
			// Activation is affordable when the coop holds at least the cost. With 500 of the
			// resource against a cost of 300, the checkmark and the positive material show. With
			// 200 against 300, the negative material shows.
			bool isDonationPossible = CoopInventoryService.GetValue((ResourcesType)currentBuffDurationType.resourceId) >= currentBuffDurationType.amount;
			// A buff counts as active only if it exists, is time-limited and has time left. A buff
			// that is still present but expired reads as inactive.
			isBuffActive = currentTimedBuffData != null && currentTimedBuffData.IsTimeLimitedBuff && currentTimedBuffData.RemainingTime > 0;

			//Current buff attribute
			string currentBuffValue;
			// A buffId above zero means the current level grants a buff.
			if (currentImprovementLevelType.buffId > 0)
			{
				currentBuffValue = BuffFormatUtil.GetBuffValueString(currentImprovementLevelType.buffId);
			}
			else
			{
				//We have no current Buff, so take the next condition
				coopImprovementLevelType nextCondition = currentImprovementType.GetLevelType(currentImprovementLevelType.level + 1);
				// With no buff at this level, the next level's buff is shown with a value of 0.
				// For example, level 0 displays level 1's buff formatted at 0.
				currentBuffValue = BuffFormatUtil.GetBuffValueString(nextCondition.buffId, specificValue: 0);
			}
			currentBuffAttribute.Setup(currentImprovementType.icon, currentBuffValue);

			//Cost attribute
			costAttribute.Setup(((ResourcesType)currentBuffDurationType.resourceId).GetSpriteName(), Localize.Text("value_proportional_value", Localize.Number(CoopInventoryService.GetValue((ResourcesType)currentBuffDurationType.resourceId)), Localize.Number(currentBuffDurationType.amount)));
			activateCheckmark.SetActive(isDonationPossible);
			costAttribute.SetTextMaterial(isDonationPossible ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial);

			//Button greyout and progress bar
			activateGreyOut.SetActive(isBuffActive);
			// The greyout and the progress bar show only while the buff runs.
			remainingTimeProgressbar.gameObject.SetActive(isBuffActive);

			//IsBuffActive
			isBuffActiveTextfield.text = isBuffActive ? Localize.Text(activeTextId) : Localize.Text(inActiveTextId);
			isBuffActiveTextfield.fontSharedMaterial = isBuffActive ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
		}

		private void UpdateRemainingTime()
		{
			// Once the buff has ended, the bar keeps its last value.
			if (currentTimedBuffData != null && currentTimedBuffData.RemainingTime > 0)
			{
				// The bar measures against the full duration from balancing, not a value stored on
				// the buff.
				remainingTimeProgressbar.SetProgress(currentTimedBuffData.RemainingTime, currentBuffDurationType.duration);
			}
		}

		private void UpdateActivateButtonState()
		{
			// Read again on every refresh, so role changes arriving through MyCoopUpdated take
			// effect.
			hasPermission = CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canSpendFunds);

			// The enabled look needs permission and no running buff. Otherwise the disabled sprite
			// is set and sprite-swap transitions are turned off, so hover and press states cannot
			// replace it.
			activateButtonImage.sprite = hasPermission && !isBuffActive ? defaultActivateButtonSprite : disabledButtonSprite;
			activateImprovementButton.transition = hasPermission && !isBuffActive ? Selectable.Transition.SpriteSwap : Selectable.Transition.None;
		}

		private void UpdateFunds()
		{
			fundsTextfield.text = Localize.Number(CoopInventoryService.GetValue(ResourcesType.CoopFunds));
		}
		#endregion

		#region UI events
		private void OnActivateButtonClicked()
		{
			// The button stays clickable in every state, and these branches choose between buying
			// and a tooltip.
			if (hasPermission && !isBuffActive)
			{
				if (currentBuffDurationType != null)
				{
					// The buy request is sent only from the success callback, after the coop
					// inventory is checked for the cost resource and amount.
					ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(currentBuffDurationType.resourceId, currentBuffDurationType.amount, CoopInventoryService.InventoryProvider).WithSuccessCallback(() =>
					{
						BuyCoopBuffServerAction.Send(CoopService.MyCoopId, PlayerService.MyPlayerId, currentImprovementId);
					}));
				}
			}
			else if (isBuffActive)
			{
				// The active-buff check comes before the permission check, so a member without
				// permission sees this message while a buff runs.
				TooltipService.DropTooltip(Localize.Text("floatingText_bonusAlreadyActive"), activateImprovementButton.transform.position);
			}
			else
			{
				// Reached only when permission is missing and no buff is running.
				TooltipService.DropTooltip(Localize.Text("floatingText_onlyLeaderDeputies"), activateImprovementButton.transform.position);
			}
		}

		private void OnUpgradeButtonClicked()
		{
			// Opens the upgrade dialog in the foreground for the improvement id held in
			// oldProperties.
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuyCoopImprovementDialogIdentifier, new BuyCoopImprovementDialogProperties(oldProperties.improvementId), DialogPriority.Foreground));
		}

		private static void OnAddFundsClicked()
		{
			UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DonateCoopFundsDialogIdentifier, DialogPriority.Foreground));
		}
		#endregion

		#region Event observers
		/// <summary>
		/// Funds change both the funds label and the affordability shown in the cost area, so both
		/// refresh.
		/// </summary>
		private void OnCoopFundsChanged(long l)
		{
			UpdateFunds();
			UpdateAttributes();
			UpdateActivateButtonState();
		}

		private void OnCoopImprovementUpdated(long coopId, int improvementId, int newImprovementLevel)
		{
			// Updates for other coops or other improvements are ignored.
			if (coopId == CoopService.MyCoopId && improvementId == currentImprovementId)
			{
				UpdateCurrentBuffData();
				UpdateAttributes();
				UpdateActivateButtonState();
			}
		}

		/// <summary>
		/// Any buff change reloads the state and restarts the tick the same way PropertiesUpdated
		/// does, so a newly started buff begins counting and an ended one stops.
		/// </summary>
		private void OnBuffChanged(int i)
		{
			UpdateCurrentBuffData();
			UpdateAttributes();
			UpdateActivateButtonState();
			TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);

			if (currentTimedBuffData != null && currentTimedBuffData.RemainingTime > 0)
			{
				TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
				UpdateRemainingTime();
			}
		}

		private void OnCoopUpdated(CoopData coopData)
		{
			// A null coop closes the dialog. Otherwise only the permission-dependent button state
			// is refreshed.
			if (coopData == null)
			{
				CloseDialog();
			}
			else
			{
				UpdateActivateButtonState();
			}
		}
		#endregion
	}

	/// <summary>
	/// Carries the improvement id the dialog shows, which PropertiesUpdated reads.
	/// </summary>
	public class ActivateCoopImprovementDialogProperties : IUIProperties
	{
		public readonly int improvementId;

		public ActivateCoopImprovementDialogProperties(int improvementId)
		{
			this.improvementId = improvementId;
		}
	}
}
