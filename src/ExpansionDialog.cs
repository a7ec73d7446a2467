    /*
     * Shows the next expansion for the current farm with its size, its standard and gold prices
     * and any extra resource requirements, and sends the purchase to the server. PropertiesUpdated
     * does all the layout. It picks the expansion from how many the farm already has and buffs its
     * costs. It shows base prices with the reduced ones beside them, locks the dollar purchase
     * below the required player level, and runs a discount badge with a per-second countdown. Buff
     * changes and discount start or end events rerun PropertiesUpdated with the stored properties.
     * The buy buttons check level and resources before sending and closing.
     */
    namespace PELSALIA.AoK
    {
        using System.Collections.Generic;
        using PELSALIA.AoK.Generated;
        using PELSALIA.AoK.Generated.Balancing;
        using PELSALIA.AoK.Generated.Protobuf;
        using TMPro;
        using UnityEngine;
        using UnityEngine.UI;

        /// <summary>
        /// Registered with TimeService as an IUpdate only while a discount is shown, so that
        /// UpdateCall refreshes the badge countdown each second.
        /// </summary>
        public class ExpansionDialog : ADialogView<ExpansionDialogProperties>, IUpdate
        {
            //--------------------------------------------------------------------------------
            // assignables
            //--------------------------------------------------------------------------------
            #region Serialization

            [SerializeField] private TMP_Text sizeTextField;
            /// <summary>
            /// The dollar widget pays the standard costs and the gold widget pays the premium
            /// costs; both are initialized in DialogLoad and disposed in DialogUnload.
            /// </summary>
            [SerializeField] private BuyWithResourceWidget buyDollarWidget;
            [SerializeField] private BuyWithResourceWidget buyGoldWidget;

            [Header("Requirements Area")]
            [SerializeField] private GameObject requirementsGameObject = null;
            /// <summary>
            /// The four requirement arrays are read with the same index, so the icon, checkmark and
            /// amount arrays need at least as many entries as requirementsCellGameObjects.
            /// </summary>
            [SerializeField]
            private GameObject[] requirementsCellGameObjects;
            [SerializeField]
            private Image[] requirementsCellIconImages;
            [SerializeField]
            private GameObject[] requirementsCellCheckmarkGameObjects;
            [SerializeField]
            private TMP_Text[] requirementsCellAmountTextfields;
            /// <summary>
            /// Shown instead of the requirements area when the expansion has a single standard
            /// cost.
            /// </summary>
            [SerializeField] private GameObject decoGameObject;

            /// <summary>
            /// Shown with the required level when the player is below the standard level
            /// requirement.
            /// </summary>
            [Header("Lock Level Area")]
            [SerializeField] private GameObject lockGameObject = null;
            [SerializeField] private TMP_Text lockText = null;

            [Header("Expansion Discount")]
            [SerializeField] private GameObject discountBadgeContainer = null;
            [SerializeField] private TMP_Text discountBadgeValueDisplay = null;
            [SerializeField] private TMP_Text discountBadgeTimeDisplay = null;
            [SerializeField] private InfoButton discountInfoButton = null;
            /// <summary>
            /// The crossouts cover the base prices and the reduced displays show the buffed prices;
            /// both appear only when a buff changes a price.
            /// </summary>
            [SerializeField] private GameObject goldCrossOut = null;
            [SerializeField] private GameObject dollarCrossOut = null;
            [SerializeField] private TMP_Text reducedGoldValueDisplay = null;
            [SerializeField] private TMP_Text reducedDollarValueDisplay = null;

            #endregion




            //--------------------------------------------------------------------------------
            // fields
            //--------------------------------------------------------------------------------
            #region Fields

            private expansionType currentExpansion;
            /// <summary>
            /// Buffed copies of the expansion's standard and premium costs, in source order,
            /// rebuilt by UpdateCostList on every properties update; index 0 is the price, and
            /// further standard entries are the extra requirements.
            /// </summary>
            private readonly List<costType> currentStandardCosts = new List<costType>();
            private readonly List<costType> currentPremiumCosts = new List<costType>();
            /// <summary>
            /// Used only to place and size the missing-level advisor dialog.
            /// </summary>
            private AdvisorDefinition advisorDefinition;
            /// <summary>
            /// End time of the current sale event on the TimeUtil.RealTimeSinceStartup clock; it
            /// keeps its last value when the event is cleared.
            /// </summary>
            private float cachedEndTimestamp;

            #endregion // Fields



            //--------------------------------------------------------------------------------
            // main methods
            //--------------------------------------------------------------------------------
            #region Dialog Runtime Methods

            protected override void DialogLoad()
            {
                this.buyDollarWidget.Init();
                this.buyGoldWidget.Init();
                // The cast throws if the dialog's definition is of another type.
                this.advisorDefinition = (AdvisorDefinition)this.Definition;
            }

            protected override void DialogUnload()
            {
                this.buyDollarWidget.Dispose();
                this.buyGoldWidget.Dispose();
            }

            protected override void DialogShow()
            {
                // Every subscription made here is removed in DialogHide.
                this.buyDollarWidget.ButtonClicked += this.OnBuyDollarWidget;
                this.buyGoldWidget.ButtonClicked += this.OnBuyGoldWidget;
                BuffService.BuffChanged += this.OnBuffsChanged;
                ExpansionService.DiscountEventStarted += this.OnExpansionDiscountStarted;
                ExpansionService.DiscountEventEnded += this.OnExpansionDiscountEnded;

                if (this.discountInfoButton != null)
                {
                    this.discountInfoButton.Enter += this.OnDiscountEnter;
                    this.discountInfoButton.Exit += OnDiscountExit;
                }
            }

            protected override void DialogHide()
            {
                this.buyDollarWidget.ButtonClicked -= this.OnBuyDollarWidget;
                this.buyGoldWidget.ButtonClicked -= this.OnBuyGoldWidget;
                // Stops the countdown that UpdateDiscountEventBadge may have registered.
                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
                BuffService.BuffChanged -= this.OnBuffsChanged;
                ExpansionService.DiscountEventStarted -= this.OnExpansionDiscountStarted;
                ExpansionService.DiscountEventEnded -= this.OnExpansionDiscountEnded;

                if (this.discountInfoButton != null)
                {
                    this.discountInfoButton.Enter -= this.OnDiscountEnter;
                    this.discountInfoButton.Exit -= OnDiscountExit;
                }
            }

            protected override void PropertiesUpdated(ExpansionDialogProperties newProperties)
            {
                // The number of expansions already made is used as the index, so a farm with 3
                // expansions shows the entry at index 3; the count must stay below the number of
                // entries.
                var expansionGroup = BalancingDataService.GetBalancingData<expansionGroupType>(FarmService.CurrentFarm.UsedExpansionGroupId);
                var expansionCount = ExpansionService.GetExpansionCount(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType);
                this.currentExpansion = expansionGroup.expansion[expansionCount];

                // Unbuffed prices from the balancing data, shown on the widgets as the base
                // prices.
                var buyStandardCosts = this.currentExpansion.standard.cost[0];
                var buyPremiumCosts = this.currentExpansion.premium.cost[0];

                // Must run after currentExpansion is set, because it buffs that expansion's costs;
                // index 0 of each list is then the buffed price.
                this.UpdateCostList();
                var refreshStandardCosts = this.currentStandardCosts[0];
                var refreshPremiumCosts = this.currentPremiumCosts[0];

                // For example, extents 10 and 12 give "10x12".
                this.sizeTextField.text = expansionGroup.xExtent + "x" + expansionGroup.yExtent;

                this.buyDollarWidget.Setup(buyStandardCosts.resourceId, buyStandardCosts.amount);
                this.buyGoldWidget.Setup(buyPremiumCosts.resourceId, buyPremiumCosts.amount);

                // A reduced price is shown only when buffs change the amount. A base of 1000
                // buffed to 800 shows 800 beside the crossed-out 1000; equal amounts leave the
                // text empty and hide the crossout.
                this.reducedDollarValueDisplay.text = refreshStandardCosts.amount != buyStandardCosts.amount ? Core.Localization.Localize.Number(refreshStandardCosts.amount, LocalizeConstants.NumberOptions.NoDecimals) : string.Empty;
                this.reducedGoldValueDisplay.text = refreshPremiumCosts.amount != buyPremiumCosts.amount ? Core.Localization.Localize.Number(refreshPremiumCosts.amount, LocalizeConstants.NumberOptions.NoDecimals) : string.Empty;

                this.dollarCrossOut.Enable(refreshStandardCosts.amount != buyStandardCosts.amount);
                this.goldCrossOut.Enable(refreshPremiumCosts.amount != buyPremiumCosts.amount);

                // More than one standard cost means the entries after the price are extra resource
                // requirements.
                var isSpecialExpansion = this.currentStandardCosts.Count > 1;
                this.requirementsGameObject.Enable(isSpecialExpansion);
                this.decoGameObject.Enable(!isSpecialExpansion);

                if (isSpecialExpansion)
                {
                    this.SetupRequirements(this.currentStandardCosts.ToArray());
                }

                // Only the standard level requirement locks the view; the premium requirement is
                // checked when the gold button is clicked.
                var unlocked = true;
                if (this.currentExpansion.standard.requPlayerLevelSpecified && PlayerService.MyPlayer.Level < this.currentExpansion.standard.requPlayerLevel)
                {
                    unlocked = false;
                    this.LockExpansion(this.currentExpansion.standard.requPlayerLevel);
                }

                // Undoes a lock set by an earlier update once the level requirement is met.
                if (unlocked)
                {
                    this.lockGameObject.Enable(false);
                    this.buyDollarWidget.SetInteractive(true);
                }

                // Without a sale event the discount is 0, which hides the badge.
                double shownDiscount;
                if (newProperties.ExpansionSaleEvent != null)
                {
                    this.cachedEndTimestamp = newProperties.ExpansionSaleEvent.EndTimestamp;
                    shownDiscount = newProperties.ExpansionSaleEvent.shownDiscount;
                }
                else
                {
                    shownDiscount = 0.0;
                }

                // Stored so that the buy actions can read ExpansionId and the buff and discount
                // handlers can rerun this method with the same object.
                this.oldProperties = newProperties;
                this.UpdateDiscountEventBadge(shownDiscount);
            }
            #endregion

            /// <summary>
            /// Shows the badge for any discount above zero. Removing the update call before adding
            /// it keeps a repeated refresh from registering twice, and it stops the countdown when
            /// the discount drops to zero. The immediate UpdateCall fills the time text before the
            /// first tick.
            /// </summary>
            private void UpdateDiscountEventBadge(double shownDiscount)
            {
                var discountIsActive = shownDiscount > 0;
                this.discountBadgeContainer.Enable(discountIsActive);

                TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);

                if (discountIsActive)
                {
                    this.discountBadgeValueDisplay.text = Core.Localization.Localize.Percentage(shownDiscount, LocalizeConstants.NumberOptions.NoDecimals);
                    TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
                    this.UpdateCall();
                }
            }

            /// <summary>
            /// Passes each cost through BuffService in the expansion context of the current farm
            /// type. The lists keep the source order, so entry i is the buffed form of cost[i].
            /// With no current expansion, both lists keep their old contents.
            /// </summary>
            private void UpdateCostList()
            {
                if (this.currentExpansion != null)
                {
                    this.currentPremiumCosts.Clear();
                    this.currentStandardCosts.Clear();

                    for (var i = 0; i < this.currentExpansion.standard.cost.Length; i++)
                    {
                        var currentCost = this.currentExpansion.standard.cost[i];
                        var refreshStandardCosts = BuffService.GenerateBuffedCostType(BuffContextType.Expansion, BuffHierarchyType.Farm, FarmService.CurrentFarmType, BuffTargetType.Cost, currentCost);
                        this.currentStandardCosts.Add(refreshStandardCosts);
                    }

                    for (var i = 0; i < this.currentExpansion.premium.cost.Length; i++)
                    {
                        var currentCost = this.currentExpansion.premium.cost[i];
                        var refreshPremiumCosts = BuffService.GenerateBuffedCostType(BuffContextType.Expansion, BuffHierarchyType.Farm, FarmService.CurrentFarmType, BuffTargetType.Cost, currentCost);
                        this.currentPremiumCosts.Add(refreshPremiumCosts);
                    }
                }
            }

            /// <summary>
            /// Shows the lock with the level text and disables only the dollar widget.
            /// </summary>
            private void LockExpansion(int reqLevel)
            {
                this.lockGameObject.SetActive(true);
                this.buyDollarWidget.SetInteractive(false);
                this.lockText.text = Core.Localization.Localize.Text("floatingText_levelCap", reqLevel);
            }

            /// <summary>
            /// The level is checked again at click time. If it is short, the advisor shows how many
            /// levels are missing: required 12 at level 9 gives 3. Otherwise the buffed standard
            /// costs, extra requirements included, go to the resource check, which runs ExpandFarm
            /// on success.
            /// </summary>
            private void OnBuyDollarWidget()
            {
                if (this.currentExpansion.standard.requPlayerLevelSpecified && PlayerModel.MyPlayer.Level < this.currentExpansion.standard.requPlayerLevel)
                {
                    this.ShowMissingLevelDialog(this.currentExpansion.standard.requPlayerLevel - PlayerModel.MyPlayer.Level);
                    return;
                }

                CheckCosts(this.currentStandardCosts.ToArray(), this.ExpandFarm);
            }

            private void ExpandFarm()
            {
                // The flag is false here and true in ExpandFarmWithGold; the dialog closes right
                // after sending, without waiting for a reply.
                ExpandFarmServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, this.oldProperties.ExpansionId, false, this.currentStandardCosts.ToArray());
                this.CloseDialog();
            }

            private void OnBuyGoldWidget()
            {
                // Same flow as the dollar purchase, but with the premium level requirement and the
                // buffed premium costs.
                if (this.currentExpansion.premium.requPlayerLevelSpecified && PlayerModel.MyPlayer.Level < this.currentExpansion.premium.requPlayerLevel)
                {
                    this.ShowMissingLevelDialog(this.currentExpansion.premium.requPlayerLevel - PlayerModel.MyPlayer.Level);
                    return;
                }

                CheckCosts(this.currentPremiumCosts.ToArray(), this.ExpandFarmWithGold);
            }

            private void ExpandFarmWithGold()
            {
                ExpandFarmServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, this.oldProperties.ExpansionId, true, this.currentPremiumCosts.ToArray());
                this.CloseDialog();
            }

            /// <summary>
            /// Hands the costs and the player's inventory provider to ResourceCheckerService, with
            /// callback registered as the success callback.
            /// </summary>
            private static void CheckCosts(IList<costType> costs, System.Action callback)
            {
                var parameters = new ResourceRequirementsParameters(costs, PlayerInventoryService.InventoryProvider)
                    .WithSuccessCallback(callback);
                ResourceCheckerService.CheckResourceRequirements(parameters);
            }

            /// <summary>
            /// Opens a foreground advisor dialog laid out by the build-menu advisor setup, with
            /// missingLevels put into the {amount} placeholder of the description.
            /// </summary>
            private void ShowMissingLevelDialog(int missingLevels)
            {
                var table = new System.Collections.Hashtable()
                {
                    { "{amount}", missingLevels }
                };

                var advisor = new AdvisorTechingVO
                {
                    AdvisorPicName = this.advisorDefinition.BuildMenuAdvisorDialogSetup.CharacterName,
                    ContentText = Core.Localization.Localize.Text("help_missingPlayerlevel_desc", table),
                    HeaderText = Core.Localization.Localize.Text("help_missingPlayerlevel_title")
                };

                var advisorProperties = new AdvisorProperties
                {
                    Anchor = this.advisorDefinition.BuildMenuAdvisorDialogSetup.Anchor,
                    AnchoredPosition = this.advisorDefinition.BuildMenuAdvisorDialogSetup.AnchoredPosition,
                    Size = this.advisorDefinition.BuildMenuAdvisorDialogSetup.Size,
                    PointerDirection = this.advisorDefinition.BuildMenuAdvisorDialogSetup.PointerDirection,
                    InputDelay = this.advisorDefinition.BuildMenuAdvisorDialogSetup.InputDelay,
                    Advisor = advisor,
                    ShowMeType = AdvisorShowMeType.Level
                };

                var openDialogVO = new OpenDialogVO(ScreenIdentifierType.AdvisorDialogIdentifier, advisorProperties, DialogPriority.Foreground);
                UIService.OpenDialog(openDialogVO);
            }

            /// <summary>
            /// Fills one cell per extra requirement and skips costs[0], the price. With 4 costs,
            /// neededCellsToShow is 2, so cells 0 to 2 show costs 1 to 3 and any later cells are
            /// hidden. Costs beyond the number of cells are not shown.
            /// </summary>
            private void SetupRequirements(IReadOnlyList<costType> costs)
            {
                var uiArrayCount = this.requirementsCellGameObjects.Length;
                var neededCellsToShow = costs.Count - 2;
                for (var i = 0; i < uiArrayCount; i++)
                {
                    if (i > neededCellsToShow)
                    {
                        this.requirementsCellGameObjects[i].SetActive(false);
                        continue;
                    }

                    // Offset by one because costs[0] is the price, not a requirement.
                    var cost = costs[i + 1];
                    this.requirementsCellGameObjects[i].Enable(true);

                    // Sprite
                    SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(cost.resourceId), ref this.requirementsCellIconImages[i]);

                    // Text
                    var currentValue = PlayerInventoryService.GetValue((ResourcesType)cost.resourceId);

                    // do not show your current amount of military and workers because masses of units don't matter there
                    if (cost.resourceId == (int)ResourcesType.Military || cost.resourceId == (int)ResourcesType.Worker)
                    {
                        this.requirementsCellAmountTextfields[i].text = Core.Localization.Localize.Number(cost.amount, LocalizeConstants.NumberOptions.NoDecimals);
                    }
                    else
                    {
                        // Other resources pass both the current and the required amount to the
                        // value_proportional_value text.
                        this.requirementsCellAmountTextfields[i].text = Core.Localization.Localize.Text("value_proportional_value", Core.Localization.Localize.Number(currentValue, LocalizeConstants.NumberOptions.NoDecimals), Core.Localization.Localize.Number(cost.amount, LocalizeConstants.NumberOptions.NoDecimals));
                    }

                    // Checked for every resource, including military and workers whose current
                    // amount is not displayed; the text material and the checkmark both follow
                    // this result.
                    var ownsEnough = currentValue >= cost.amount;
                    this.requirementsCellAmountTextfields[i].fontSharedMaterial = ownsEnough ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
                    this.requirementsCellCheckmarkGameObjects[i].Enable(ownsEnough);
                }
            }

            /// <summary>
            /// Remaining time is the end timestamp minus real time since startup, clamped at zero:
            /// an end of 120.0 at time 100.5 shows 19.5 seconds, and an end already past shows 0.
            /// </summary>
            public void UpdateCall()
            {
                var durationBeforeEnd = this.cachedEndTimestamp - TimeUtil.RealTimeSinceStartup;
                this.discountBadgeTimeDisplay.text = Core.Localization.Localize.Duration(Mathf.Max(0, (float)durationBeforeEnd));
            }

            /// <summary>
            /// The buff id is ignored; any buff change reruns the whole layout so that prices and
            /// reductions are recomputed.
            /// </summary>
            private void OnBuffsChanged(int buffID)
            {
                this.PropertiesUpdated(this.oldProperties);
            }

            /// <summary>
            /// Both discount handlers change the stored properties and rerun the layout, which
            /// shows or hides the badge and its countdown.
            /// </summary>
            private void OnExpansionDiscountEnded()
            {
                this.oldProperties.ExpansionSaleEvent = null;
                this.PropertiesUpdated(this.oldProperties);
            }

            private void OnExpansionDiscountStarted(ExpansionDiscountEventData eventData)
            {
                this.oldProperties.ExpansionSaleEvent = eventData;
                this.PropertiesUpdated(this.oldProperties);
            }

            private void OnDiscountEnter()
            {
                // Shows the localized discount text in an info box at the badge's position, using
                // the top-right offset.
                TooltipService.ShowInfoBox(Core.Localization.Localize.Text("discount"), this.discountBadgeContainer.transform.position, TooltipService.TopRightInfoBoxOffset, 500f);
            }

            private static void OnDiscountExit()
            {
                TooltipService.HideInfoBox(1f);
            }
        }
    }
