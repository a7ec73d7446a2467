/*
 * Displays rewards in one of three modes chosen by the properties: a free package, a gold package
 * or a purchasable offer. PropertiesUpdated clears the previous content and picks the active
 * button from the mode and lock flag. It then loads either a package balancing entry, laid out per
 * league category by SetupRewardDetails, or an offer group, laid out by SetupOfferDetails with a
 * scrolling reward list. DialogShow attaches the button and tooltip handlers, and DialogHide
 * detaches them and clears the current package and offer. Each purchase records the pressed button
 * in currentUsedButton so the later success, failure or cancel callbacks can unlock it.
 */
using System.Collections.Generic;
using System.Linq;

namespace PELSALIA.AoK
{
	using Core.Localization;
	using UnityEngine;
	using Core.Payment;
	using TMPro;
	/// <summary>
	/// Shows two modes of rewards: package mode or offer mode.
	/// Package mode is used for for winning rewards for different leagues. Data comes from PackageData.
	/// Offer mode is used for Gold Packages and shows diplayed rewards, costs and buy button for each gold package inside the rewards display
	/// </summary>
	public class LeagueOverviewRewardDialog : ADialogView<LeagueOverviewRewardDialogProperties>
	{
		/// <summary>
		/// Multiplier that turns fractional bonus values from balancing into whole percentages for
		/// display, e.g. 0.25 becomes 25.
		/// </summary>
		private const double kToPercentageValue = 100.0;

        #region inspector data variables
		[Header("Common")]
		[SerializeField] private GameObject additionalDecoObject = null;

		[Header("Offer Display")]
		[SerializeField] private GameObject offerContainer = null;
		
		/// <summary>
		/// In offer mode this widget shows only the offer's first resource reward; every later
		/// reward goes into the scroller list instead.
		/// </summary>
		[SerializeField] private RewardWidget offerBonusReward = null; // Can be used for gold, sand or both
		
		/// <summary>
		/// The bonus badge is enabled only when the offer's bonusGoldPercent is above zero, and
		/// hovering its tooltip button shows that percentage together with bonusGoldValue.
		/// </summary>
		[SerializeField] private GameObject bonusBadgeObject = null;
		[SerializeField] private InfoButton bonusBadgeTooltipButton = null;
		[SerializeField] private TMP_Text bonusBadgeTextField = null;
		
		/// <summary>
		/// The point badge is shown only while a purchase point event is running and the offer
		/// grants more than zero points.
		/// </summary>
		[SerializeField] private GameObject pointBadgeObject = null;
		[SerializeField] private TMP_Text pointAmountTextfield = null;
		
		/// <summary>
		/// Lists the offer rewards after the first one; it is initialised once in DialogLoad and
		/// refilled on every offer setup.
		/// </summary>
		[SerializeField] private PaymentOfferRewardScrollController scroller = null;

		[Header("Reward Display")]
		[SerializeField] private TMP_Text rewardDescText = null;
		/// <summary>
		/// Activated only for CollectLeague packages that define a shownStat; CleanRewardDetails
		/// hides it again on every properties update.
		/// </summary>
		[SerializeField] private BadgeDiscountWidget badgeDiscount = null;
		/// <summary>
		/// Filled in order by SetupPackages; rewards beyond the array length are dropped, and
		/// unused slots stay cleared.
		/// </summary>
		[SerializeField] private RewardWidget[] packageRewards = null;

		/// <summary>
		/// Shown only for CoopLeague packages.
		/// </summary>
		[SerializeField] private GameObject plusIcon = null;

		[Header("Buttons")]
		[SerializeField] private ButtonWidget freeButton = null;
		[SerializeField] private DiscountButtonWidget goldButton = null;
		[SerializeField] private ButtonWidget premiumButton = null;		

		[SerializeField] private ButtonWidget disabledFreeButton = null;
		[SerializeField] private DiscountButtonWidget disabledGoldButton = null;
		[SerializeField] private ButtonWidget disabledPremiumButton = null;

		[Header("TextIds")]
		[SerializeField]
		[LocalizedString]
		private string goldPackageDescTextId = null;

		[SerializeField]
		[LocalizedString]
		private string blockedByLeagueLevelTextId = null;

		[SerializeField]
		[LocalizedString]
		private string collectLeagueRewardGoldPackageTitle = null;

		[SerializeField]
		[LocalizedString]
		private string collectLeagueRewardGoldPackageDesc = null;

		#endregion

		#region provate data variables

		/// <summary>
		/// Set only in offer mode when the offer group exists; it decides deco versus offer
		/// container visibility and whether hiding sends the shop_quit funnel step.
		/// </summary>
		private PaymentOffer currentDisplayedPaymentOffer = null;

		/// <summary>
		/// Set in free and gold package mode; the buy flow reads its cost for the resource check
		/// and its id for the purchase.
		/// </summary>
		private Generated.Balancing.packageType currentDisplayedPackageType = null;

		/// <summary>
		/// The button of the last purchase attempt, which UnblockButton unlocks once a purchase
		/// callback or cancel arrives.
		/// </summary>
		private ButtonWidget currentUsedButton = null;
		
		/// <summary>
		/// Characteristic id whose tracked count BuyOffer raised, kept so OfferPurchaseFailed can
		/// undo the increment; both outcomes reset it to 0.
		/// </summary>
		private int lastBroughtAttemptCharacteristicId = 0;

		#endregion

		#region Implementation of ADialogView

		protected override void DialogLoad()
		{
			scroller.Init();
		}

		protected override void DialogShow()
		{
			// Handlers are added on every show and removed in DialogHide, so the two must stay
			// paired or reopening the dialog would register them twice.
			this.bonusBadgeTooltipButton.Enter += this.OnOfferBonusBadgeTooltipEnter;
			this.bonusBadgeTooltipButton.Exit += this.OnOfferBonusBadgeTooltipExit;
			
			this.freeButton.AddButtonListener(TryBuyFreePackage);
			this.goldButton.AddButtonListener(TryBuyGoldPackage);
			this.premiumButton.AddButtonListener(BuyOffer);
			
			this.disabledFreeButton.AddButtonListener(OnDisabledFreeButton);
			this.disabledGoldButton.AddButtonListener(OnDisabledGoldButton);
			this.disabledPremiumButton.AddButtonListener(OnDisabledPremiumButton);
		}

		protected override void DialogHide()
		{
			// Only offer mode reports leaving the shop, matching the loaded funnel step sent in
			// SetupOfferDetails.
			if (currentDisplayedPaymentOffer != null)
			{
				Tracking.SendShopFunnel(ShopStep.shop_quit, string.Empty);
			}

			this.freeButton.RemoveButtonListener(TryBuyFreePackage);
			// Buttons are unlocked on hide so a dialog closed during a pending purchase does not
			// reopen with a locked button.
			this.freeButton.SetLocked(false);
			
			this.goldButton.RemoveButtonListener(TryBuyGoldPackage);
			this.goldButton.SetLocked(false);
			
			this.premiumButton.RemoveButtonListener(BuyOffer);
			this.premiumButton.SetLocked(false);

			this.disabledFreeButton.RemoveButtonListener(OnDisabledFreeButton);
			this.disabledGoldButton.RemoveButtonListener(OnDisabledGoldButton);
			this.disabledPremiumButton.RemoveButtonListener(OnDisabledPremiumButton);
			
			this.bonusBadgeTooltipButton.Enter -= this.OnOfferBonusBadgeTooltipEnter;
			this.bonusBadgeTooltipButton.Exit -= this.OnOfferBonusBadgeTooltipExit;

			// Clearing the offer makes the bonus tooltip enter handler return early after the
			// dialog is hidden.
			currentDisplayedPaymentOffer = null;
			currentDisplayedPackageType = null;
		}

		protected override void PropertiesUpdated(LeagueOverviewRewardDialogProperties newProperties)
		{
			// State is reset first so that a mode switch or a failed balancing lookup leaves
			// nothing from the previous properties on screen.
			currentDisplayedPaymentOffer = null;
			currentDisplayedPackageType = null;
			CleanRewardDetails();

			// Buttons are configured before the lookup, so the mode's button appears even if no
			// balancing entry is found.
			SetupButtons(newProperties.Mode, newProperties.BlockedByLeagueLevel);
		
			switch (newProperties.Mode)
			{
				case LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.FreePackage:
				case LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.GoldPackage:
					// try create right content
					var current = BalancingDataService.GetBalancingData<Generated.Balancing.packageType>(newProperties.Id);
					// With no matching package the content stays cleared and the dialog stays
					// open.
					if (current != null)
					{
						currentDisplayedPackageType = current;
						SetupRewardDetails(newProperties);
					}
					break;


				case LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.Offer:
					// try create right content
					var offerType = BalancingDataService.GetBalancingData<Generated.Balancing.purchaseOfferGroupType>(newProperties.Id);
					if (offerType != null)
					{
						// Only the first purchase offer of the group is displayed and bought.
						var concreteOffer = offerType.purchaseOffer[0];
						var gamePaymentPackage = FarmPaymentService.GetPaymentPackage(concreteOffer.shopPackageIdPart, offerType.offerType);
						// The resulting PaymentOffer feeds the header, bonus badge, price text and
						// the purchase in BuyOffer.
						this.currentDisplayedPaymentOffer = PaymentOffer.Create((uint)newProperties.Id, 0, offerType, concreteOffer, gamePaymentPackage);
						
						SetupOfferDetails();
					}
					break;
				default:
					// An unrecognised mode is logged and the dialog closes instead of showing
					// empty content.
					GGLog.LogWarning("LeagueOverviewRewardDialog - Unknown mode in properties detected: " + newProperties.Mode, LogMessageType.League);
					CloseDialog();
					break;
			}

			// toggle deco object, rewarded packages have no decoration
			additionalDecoObject.Enable(currentDisplayedPaymentOffer == null);
			offerContainer.Enable(currentDisplayedPaymentOffer != null);
		}

		/// <summary>
		/// Resets every element that SetupRewardDetails may set, because each league category case
		/// writes only some of them.
		/// </summary>
		private void CleanRewardDetails()
		{
			foreach (var reward in packageRewards)
			{
				reward.Clear();
			}

			plusIcon.Enable(false);

			badgeDiscount.SetActive(false);
			rewardDescText.text = string.Empty;

			goldButton.SetDiscountText(string.Empty);
			disabledGoldButton.SetDiscountText(string.Empty);
		}

		private void SetupRewardDetails(LeagueOverviewRewardDialogProperties properties)
		{
			var current = currentDisplayedPackageType;
			var packageMode = properties.Mode;
			this.frame.HeaderText.text = Localize.Text(current.locaKey);

			var rewards = RewardVOFactory.ConvertToRewardVO(current.resourceReward, current.pictureReward); // create visual rewards for ui views

			// False for free packages, so they get no percentage text or gold price; true only in
			// gold mode with non-empty cost and reward arrays.
			var hasGoldCostAndRewards = HasGoldPackageCostsAndRewards(packageMode, current);

			switch (properties.LeagueCategoryType)
			{
				// With no category the header is still set but no rewards or texts are filled.
				case LeagueCategoryType.None:
					break;
				case LeagueCategoryType.PlayerLeague:
				{
					this.SetupPackages(rewards);
					if (hasGoldCostAndRewards)
					{
						// Extra reward relative to cost: a reward of 1200 for a cost of 1000 gives
						// (1200 / 1000 − 1) × 100 = 20, shown without decimals.
						var percentage = ((float) current.resourceReward[0].amount / (float) current.cost[0].amount - 1f) * 100f;
						this.rewardDescText.text = Localize.Text(goldPackageDescTextId, Localize.Number(percentage, 0));

						var goldCost = Localize.Number(currentDisplayedPackageType.cost[0].amount, 0);
						goldButton.SetText(goldCost);
						disabledGoldButton.SetText(goldCost);
					}
					break;
				}
				case LeagueCategoryType.CoopLeague:
				{
					this.SetupPackages(rewards);
					// The percentage text written here is replaced by the package title text below
					// when the package has gold cost and rewards.
					this.rewardDescText.text = Localize.Text(goldPackageDescTextId, Localize.Number(((float) current.resourceReward[0].amount / (float) current.cost[0].amount - 1f) * 100f, 0));
					
					this.plusIcon.Enable(true);
					
					if (hasGoldCostAndRewards)
					{
						rewardDescText.text = Localize.Text(properties.PackageRewardTitleTextId);

						var goldCost = Localize.Number(currentDisplayedPackageType.cost[0].amount, 0);
						goldButton.SetText(goldCost);
						disabledGoldButton.SetText(goldCost);
					}
					break;
				}
				case LeagueCategoryType.CollectLeague:
				{
					this.SetupPackages(rewards);
					
					// Falls back to the fixed collect league title when the package has no
					// localisation key of its own.
					if (string.IsNullOrEmpty(current.locaKey))
					{
						frame.HeaderText.text = Localize.Text(collectLeagueRewardGoldPackageTitle);
					}
					
					rewardDescText.text = Localize.Text(collectLeagueRewardGoldPackageDesc);
					
					// show discount and coast and prices
					if (current.shownStat != null && current.shownStat.Length > 0)
					{
						// The discount is always shown as negative: a bonusValue of 0.2 gives −20.
						badgeDiscount.SetText(Localize.Text("value_percentage",
							Localize.Number(-Mathf.Abs((float) current.shownStat[0].bonusValue * 100), 0)));
						badgeDiscount.SetActive(true);
						
						if (hasGoldCostAndRewards) 
						{
							var formattedPackageCost = Localize.Number(currentDisplayedPackageType.cost[0].amount, 0);
							// Reconstructs the undiscounted price shown as the discount text: a
							// cost of 850 with bonusValue 0.2 gives 850 / 0.8 = 1062.5, rounded to
							// 1063.
							var formattedPackagePrice = Localize.Number(RoundToInt(currentDisplayedPackageType.cost[0].amount / (1 - current.shownStat[0].bonusValue)), 0);
							
							goldButton.SetText(formattedPackageCost);
							disabledGoldButton.SetText(formattedPackageCost);
							
							goldButton.SetDiscountText(formattedPackagePrice);
							disabledGoldButton.SetDiscountText(formattedPackagePrice);
						}
					}
					break;
				}
			}
		}

		private void SetupPackages(IList<RewardVO> rewards)
		{
			// Only the first min(rewards, slots) entries are set up.
			var maxAmount = rewards.Count;
			var registeredAmount = packageRewards.Length;

			for (var i = 0; i < maxAmount; i++)
			{
				if (i < registeredAmount)
				{
					packageRewards[i].Setup(rewards[i]);
				}
			}
		}

		/// <summary>
		/// Rounds to int using MidpointRounding.AwayFromZero.
		/// </summary>
		/// <param name="value">The value that is to be rounded.</param>
		/// <returns>The rounded value cast to int.</returns>
		private static int RoundToInt(double value)
		{
			// AwayFromZero turns 2.5 into 3, whereas Math.Round's default banker's rounding would
			// give 2.
			return (int)System.Math.Round(value, System.MidpointRounding.AwayFromZero);
		}

		private static bool HasGoldPackageCostsAndRewards(LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode packageMode, Generated.Balancing.packageType current)
		{
			// Returns false in free package and offer modes regardless of the package data.
			return packageMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.GoldPackage 
			       && current.cost != null && current.cost.Length > 0 && current.resourceReward != null && current.resourceReward.Length > 0;
		}

		private void SetupOfferDetails()
		{
			this.frame.HeaderText.text = Localize.Text(currentDisplayedPaymentOffer.GroupType.locaKeyTitle);

			var bonusGoldPercent = currentDisplayedPaymentOffer.OfferType.bonusGoldPercent;
			// Badge text is the bonus as a whole percentage, e.g. 0.15 shows as 15.
			if (bonusGoldPercent > 0.0)
			{
				this.bonusBadgeTextField.SetText(Localize.Text("value_percentage_add", Localize.Number(bonusGoldPercent * kToPercentageValue, 0)));
				this.bonusBadgeObject.Enable(true);
			}
			else
			{
				this.bonusBadgeObject.Enable(false);
			}

			ShowPurchasePointBadge(currentDisplayedPaymentOffer);

			var rewardLenght = this.currentDisplayedPaymentOffer.OfferType.resourceReward.Length;
			// The first reward's amount is treated as the raw gold amount that the subscription
			// buff is calculated from.
			var rawGoldReward = rewardLenght > 0 ? this.currentDisplayedPaymentOffer.OfferType.resourceReward[0].amount : 0;
			var rewards = new List<PaymentOfferRewardVO>(currentDisplayedPaymentOffer.OfferType.resourceReward.Length);
			for (var i = 0; i < rewardLenght; i++)
			{
				var reward = currentDisplayedPaymentOffer.OfferType.resourceReward[i];
				var resource = BalancingDataService.GetBalancingData<Generated.Balancing.resourceType>(reward.resourceId);
				
				// The first reward goes into offerBonusReward and not the list, so list indices
				// trail reward indices by one until a buff entry is inserted.
				if (i == 0)
				{
					this.offerBonusReward.Setup(FarmAssetConfiguration.GetResourceNameFromId(resource.id), null, Localize.Number(reward.amount, 0));
					continue;
				}

				var rewardVO = new PaymentOfferRewardVO
				{
					iconName = FarmAssetConfiguration.GetResourceNameFromId(resource.id),
					description = resource.id == 2
						? Localize.Text("purchaseOffer_bonusGold")
						: Localize.Text(resource.locaKey),
					value = reward.amount
				};

				rewards.Add(rewardVO);
				// add buff reward if positive - insert after rewardVO 0 or before rewardVO 1 if reward is already gold
				if (i == 1)
				{
					// The buff is checked only at i == 1, so offers with fewer than two rewards
					// never get a buff entry.
					var rewardBonusGoldBuffValue = SubscriptionBuffUtils.GetRewardBonusGoldBuffValue(rawGoldReward);
					if (rewardBonusGoldBuffValue > 0)
					{
						var buffLeagueReward = SubscriptionBuffUtils.CreateRewardVOForBonusGoldBuff(rewardBonusGoldBuffValue);
						var isGoldType = resource.id == 2;

						// When the second reward has resource id 2, the buff is appended right
						// after it at list index 1; otherwise it is inserted at index 0 ahead of
						// it.
						if (isGoldType)
						{
							// add being reward at the end of the list
							rewards.Add(buffLeagueReward);
						}
						else
						{
							rewards.Insert(i - 1, buffLeagueReward);
						}
					}
				}
			}

			// The store price string is run through ConvertPriceString before being shown on both
			// premium buttons.
			var price = currentDisplayedPaymentOffer.GamePaymentPackage.ShopData.PriceAsString;
			this.premiumButton.SetText(LocalizationService.ConvertPriceString(price));
			this.disabledPremiumButton.SetText(LocalizationService.ConvertPriceString(price));
			
			this.offerContainer.Enable(true);
			this.scroller.SetData(rewards, 0); // Resets to first element.

			// Shop tracking is sent each time an offer is laid out, pairing with the shop_quit
			// step sent on hide.
			Tracking.SendShopLoaded();
			Tracking.SendShopFunnel(ShopStep.loaded_game_package, string.Format("#{0}", currentDisplayedPaymentOffer.OfferType.nameId));
		}

		private void SetupButtons(LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode newPropertiesMode, bool locked)
		{
			// For a known mode one of the six buttons is active: the mode selects the pair and the
			// lock flag picks the disabled variant.
			this.disabledFreeButton.SetActive((newPropertiesMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.FreePackage) && locked);
			this.disabledGoldButton.SetActive((newPropertiesMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.GoldPackage) && locked);
			this.disabledPremiumButton.SetActive((newPropertiesMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.Offer) && locked);

			this.freeButton.SetActive((newPropertiesMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.FreePackage) && !locked);
			this.goldButton.SetActive((newPropertiesMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.GoldPackage) && !locked);
			this.premiumButton.SetActive((newPropertiesMode == LeagueOverviewRewardDialogProperties.LeagueOverviewRewardDialogMode.Offer) && !locked);
		}
		#endregion

		private void ShowPurchasePointBadge(PaymentOffer displayedOffer)
		{
			// query Event service
			var purchaseEvent = PurchasePointEventService.GetCurrentPurchasePointEvent(Generated.Balancing.FarmEventsType.PurchasePoints);
			// The badge is hidden when no purchase point event is running or when the offer grants
			// no points.
			if (purchaseEvent == null)
			{
				// hide badge if no event is active
				pointBadgeObject.SetActive(false);
				return;
			}

			if (displayedOffer.OfferType.purchasePoints <= 0)
			{
				pointBadgeObject.SetActive(false);
				return;
			}

			pointBadgeObject.SetActive(true);

			// set actual points
			pointAmountTextfield.text = Localize.Text("value_nominal_add",
				Localize.Number(displayedOffer.OfferType.purchasePoints, 0));
		}

		#region Tooltip
		private void OnOfferBonusBadgeTooltipExit()
		{
			// Returns when no properties have been applied yet.
			if (this.oldProperties == null)
			{
				return;
			}
			
			TooltipService.HideInfoBox();
		}

		private void OnOfferBonusBadgeTooltipEnter()
		{
			if (this.currentDisplayedPaymentOffer == null)
			{
				return;
			}

			// Tooltip shows the percentage bonus, e.g. 0.1 as 10, alongside the flat
			// bonusGoldValue.
			var bonus = this.currentDisplayedPaymentOffer.OfferType.bonusGoldPercent * kToPercentageValue;
			var sand = this.currentDisplayedPaymentOffer.OfferType.bonusGoldValue;

			var s = Localize.Text("purchaseOffer_bonusPercentage",
				Localize.Number(bonus, 0),
				Localize.Number(sand, 0));

			TooltipService.ShowInfoBox(
				s,
				this.bonusBadgeTooltipButton.transform.position,
				TooltipService.TopRightInfoBoxOffset);
		}
		#endregion

		#region Button Events & Packet Bricks

		private void UnblockButton()
		{
			// Called only from purchase callbacks, which run after one of the buy handlers has set
			// currentUsedButton.
			currentUsedButton.SetLocked(false);
		}

		private void BuyPackage()
		{
			// Buys a single package; success unlocks and closes the dialog, while failure only
			// unlocks the button.
			PackageService.BuyPackage(currentDisplayedPackageType.id, 1, BroughtPackage, CouldNotBuyPackage);
		}

		private void CouldNotBuyPackage(Generated.Protobuf.StatusCode obj)
		{
			UnblockButton();
		}

		private void BroughtPackage()
		{
			UnblockButton();
			CloseDialog();
		}

		private void BuyOffer()
		{
			// The premium button is recorded but not locked here, unlike the free and gold buy
			// flows.
			currentUsedButton = premiumButton;

			// The tracked count is raised before the purchase result is known; OfferPurchaseFailed
			// lowers it again with the stored id.
			lastBroughtAttemptCharacteristicId = (int) currentDisplayedPaymentOffer.CharacteristicId;
			OfferTrackerService.IncreaseOfferTrackedByCount(lastBroughtAttemptCharacteristicId, 1);

			FarmPaymentService.BuyPackage(
					this.currentDisplayedPaymentOffer, string.Empty)
					.Then(OfferPurchaseSuccess, OfferPurchaseFailed);

			// The dialog closes at once, before the purchase promise resolves; the callbacks still
			// unlock premiumButton and adjust tracking afterwards.
			CloseDialog();
		}

		private void OfferPurchaseSuccess()
		{
			lastBroughtAttemptCharacteristicId = 0;
			UnblockButton();
		}

		private void OfferPurchaseFailed(System.Exception ex)
		{
			OfferTrackerService.IncreaseOfferTrackedByCount(lastBroughtAttemptCharacteristicId, -1);
			lastBroughtAttemptCharacteristicId = 0;
			UnblockButton();
		}

		private void TryBuyFreePackage()
		{
			// Locks the button, then checks the package cost against the inventory; success runs
			// BuyPackage and cancel unlocks again.
			currentUsedButton = freeButton;

			currentUsedButton.SetLocked(true);

			var param = new ResourceRequirementsParameters(currentDisplayedPackageType.cost, PlayerInventoryService.InventoryProvider)
				.WithSuccessCallback(BuyPackage)
				.WithCancelCallback(UnblockButton);
			ResourceCheckerService.CheckResourceRequirements(param);
		}

		private void TryBuyGoldPackage()
		{
			// Same flow as the free package, differing only in which button is locked and
			// recorded.
			currentUsedButton = goldButton;

			currentUsedButton.SetLocked(true);

			var param = new ResourceRequirementsParameters(currentDisplayedPackageType.cost, PlayerInventoryService.InventoryProvider)
				.WithSuccessCallback(BuyPackage)
				.WithCancelCallback(UnblockButton);
			ResourceCheckerService.CheckResourceRequirements(param);
		}


		private void OnDisabledPremiumButton()
		{
			// The tooltip text combines the required league name and sub level taken from the
			// currently applied properties.
			TooltipService.DropTooltip(Localize.Text(blockedByLeagueLevelTextId,
							Localize.Text(oldProperties.RequiredLeagueTextId),
							oldProperties.RequiredLeagueSubLevel),
							this.disabledPremiumButton.ButtonTransform.position,
							FarmSpaceType.Screenspace, 
							100);
		}

		private void OnDisabledGoldButton()
		{
			TooltipService.DropTooltip(Localize.Text(blockedByLeagueLevelTextId,
							Localize.Text(oldProperties.RequiredLeagueTextId),
							oldProperties.RequiredLeagueSubLevel),
							this.disabledGoldButton.ButtonTransform.position,
							FarmSpaceType.Screenspace, 
							100);
		}

		private void OnDisabledFreeButton()
		{
			TooltipService.DropTooltip(Localize.Text(blockedByLeagueLevelTextId,
							Localize.Text(oldProperties.RequiredLeagueTextId),
							oldProperties.RequiredLeagueSubLevel),
							this.disabledFreeButton.ButtonTransform.position,
							FarmSpaceType.Screenspace, 
							100);
		}
		
		#endregion
	}
}
