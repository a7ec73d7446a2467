/*
 * Shows one co-op improvement with its current and next buff, the co-op funds and the cost of the
 * next level, and lets a member with spending permission buy that level. New properties set the
 * improvement and trigger a full refresh; DialogLoad must have run first because the refresh
 * writes to the confirm button image cached there. While the dialog is shown, funds, improvement
 * and co-op change events redraw the parts they affect, and DialogHide removes exactly those
 * handlers. Buying runs a resource check on the co-op inventory before the server action is sent
 * and the dialog closes.
 */
using PELSALIA.AoK.Generated;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class BuyCoopImprovementDialog : ADialogView<BuyCoopImprovementDialogProperties>
    {
        [Header("Funds Display")]
        [SerializeField]
        private TMP_Text fundsTextfield;
        [SerializeField]
        private Button addFundsButton;

        [Header("Improvement Description")]
        [SerializeField]
        private TMP_Text improvementTitleTextfield;
        [SerializeField]
        private TMP_Text improvementDescTextfield;

        [Header("Buff Areas")]
        [SerializeField]
        private AttributeWidget currentBuffAttribute;
        [SerializeField]
        private AttributeWidget nextBuffAttribute;

        [Header("Cost Area")]
        [SerializeField]
        private AttributeWidget costAttribute;
        [SerializeField]
        private GameObject requirementsCheckmark;

        [Header("Improvement Upgradeable Area")]
        [SerializeField]
        private GameObject improvementUpgradeableAreaContainer;

        [Header("Max Level Reached Area")]
        [SerializeField]
        private GameObject maxLevelReachedContainer;
        [SerializeField]
        private AttributeWidget maxLevelReachedAttribute;

        [Header("Other")]
        [SerializeField]
        private Button confirmBuyButton;
        [SerializeField]
        private Sprite disabledButtonSprite;

        /// <summary>
        /// Set from the properties and compared against incoming improvement events, so only this
        /// improvement's updates trigger a redraw.
        /// </summary>
        private int currentImprovementId = 0;
        private coopImprovementType currentImprovementData = null;
        /// <summary>
        /// Level data for the co-op's current level; its level number is what the buy step adds one
        /// to.
        /// </summary>
        private coopImprovementLevelType currentImprovementLevel = null;
        /// <summary>
        /// Null when the improvement is at max level.
        /// </summary>
        private coopImprovementLevelType nextImprovementLevel = null;
        /// <summary>
        /// Cached by UpdatePermission and read on confirm, so a role change only takes effect after
        /// MyCoopUpdated refreshes it.
        /// </summary>
        private bool hasPermission = false;
        /// <summary>
        /// Captured in DialogLoad so the button can switch back from the disabled sprite when
        /// permission returns.
        /// </summary>
        private Sprite defaultBuyButtonSprite = null;
        private Image confirmButtonImage = null;

        /// <summary>
        /// currentImprovementData is assigned before UpdateAttributes runs, because that method
        /// dereferences it without a null check.
        /// </summary>
        protected override void PropertiesUpdated(BuyCoopImprovementDialogProperties newProperties)
        {
            UpdateFunds();
            currentImprovementId = newProperties.improvementId;
            currentImprovementData = BalancingDataService.GetBalancingData<coopImprovementType>(newProperties.improvementId);
            improvementTitleTextfield.text = Localize.Text(currentImprovementData.locaKeyTitle);
            improvementDescTextfield.text = Localize.Text(currentImprovementData.locaKeyDesc);
            UpdatePermission();
            UpdateAttributes();
        }

        protected override void DialogLoad()
        {
            addFundsButton.onClick.AddListener(OnAddFundsClicked);
            confirmBuyButton.onClick.AddListener(OnConfirmClicked);
            // The casts require the button's target graphic to be an Image; any other Graphic
            // throws InvalidCastException here.
            var defaultBuyButtonImage = confirmBuyButton.targetGraphic;
            defaultBuyButtonSprite = ((Image)defaultBuyButtonImage).sprite;
            confirmButtonImage = (Image)defaultBuyButtonImage;
        }

        protected override void DialogUnload()
        {
            addFundsButton.onClick.RemoveListener(OnAddFundsClicked);
            confirmBuyButton.onClick.RemoveListener(OnConfirmClicked);
            // PropertiesUpdated needs DialogLoad to run again after this, since UpdatePermission
            // writes to confirmButtonImage.
            defaultBuyButtonSprite = null;
            confirmButtonImage = null;
        }

        protected override void DialogShow()
        {
            // Subscriptions exist only between show and hide, so a hidden dialog does no redraw
            // work.
            CoopInventoryService.AddResourceChangeListener(ResourcesType.CoopFunds, OnCoopFundsChanged);
            CoopService.ImprovementUpdated += OnCoopImprovementUpdated;
            CoopService.MyCoopUpdated += OnCoopUpdated;
        }

        protected override void DialogHide()
        {
            CoopInventoryService.RemoveResourceChangeListener(ResourcesType.CoopFunds, OnCoopFundsChanged);
            CoopService.ImprovementUpdated -= OnCoopImprovementUpdated;
            CoopService.MyCoopUpdated -= OnCoopUpdated;
        }

        private void UpdateAttributes()
        {
            // This local int shadows the field of the same name; the field, reached through this.,
            // holds the level data built from it.
            var currentImprovementLevel = CoopService.GetImprovementLevel(CoopService.MyCoopId, currentImprovementId);
            this.currentImprovementLevel = currentImprovementData.GetLevelType(currentImprovementLevel);
            // Example: if the co-op is at level 3 and CanBeUpgraded(3) is false, the next level
            // stays null, the upgradeable area is hidden and the max-level widget receives the
            // buff text.
            var isMaxLevelReached = !currentImprovementData.CanBeUpgraded(currentImprovementLevel);
            nextImprovementLevel = isMaxLevelReached ? null : currentImprovementData.GetLevelType(currentImprovementLevel + 1);
            improvementUpgradeableAreaContainer.SetActive(!isMaxLevelReached);
            maxLevelReachedContainer.SetActive(isMaxLevelReached);
            AttributeWidget currentBuffAttributeToSet = isMaxLevelReached ? maxLevelReachedAttribute : currentBuffAttribute;
            string buffValueString = null;
            // A level with a positive buffId shows its own buff; otherwise the next level's buff
            // is shown, passed with 0 instead of -1 as the second argument.
            if (this.currentImprovementLevel.buffId > 0)
            {
                buffValueString = BuffFormatUtil.GetBuffValueString(this.currentImprovementLevel.buffId, -1);
            }
            else if (nextImprovementLevel != null)
            {
                buffValueString = BuffFormatUtil.GetBuffValueString(nextImprovementLevel.buffId, 0);
            }
            currentBuffAttributeToSet.Setup(currentImprovementData.icon, buffValueString, null);

            // At max level there is no next buff or cost to show, so the next-buff and cost
            // widgets keep whatever they last displayed inside their hidden container.
            if (isMaxLevelReached || nextImprovementLevel == null)
            {
                return;
            }

            nextBuffAttribute.Setup(currentImprovementData.icon, BuffFormatUtil.GetBuffValueString(nextImprovementLevel.buffId, -1), null);
            // Only the first cost entry is displayed and used for the checkmark, while the buy
            // step checks the full cost array.
            costType requiredCost = nextImprovementLevel.cost[0];
            var resourceType = (ResourcesType)requiredCost.resourceId;
            var currentAmountToShow = CoopInventoryService.GetValue(resourceType);
            // Shows the current amount against the required one, for example 400 of 500, both as
            // localized numbers.
            var requirementText = Localize.Text("value_proportional_value", Localize.Number(currentAmountToShow), Localize.Number(requiredCost.amount));
            costAttribute.Setup(resourceType.GetSpriteName(), requirementText, null);
            SetRequirementsFormat(currentAmountToShow, requiredCost.amount);
        }

        private void UpdatePermission()
        {
            // Without permission the button stays clickable but shows the disabled sprite;
            // transition None stops hover or press sprite swaps from replacing it, and
            // OnConfirmClicked then shows a tooltip instead of buying.
            hasPermission = CoopService.HasPermission(CoopService.MyCoopRole, coopPermissionType.canSpendFunds);
            confirmButtonImage.sprite = hasPermission ? defaultBuyButtonSprite : disabledButtonSprite;
            confirmBuyButton.transition = hasPermission ? Selectable.Transition.SpriteSwap : Selectable.Transition.None;
        }

        private void SetRequirementsFormat(long inventoryValue, long requiredAmount)
        {
            // Equal amounts count as affordable: 500 held against 500 required gives the positive
            // material and shows the checkmark, while 499 gives the negative material and hides
            // it.
            var isAffordable = inventoryValue >= requiredAmount;
            FarmAssetConfiguration farmConfig = Configurations.FarmAssetConfiguration;
            var fontMaterial = isAffordable ? farmConfig.PositiveArialMaterial : farmConfig.NegativeArialMaterial;
            costAttribute.SetTextMaterial(fontMaterial);
            requirementsCheckmark.SetActive(isAffordable);
        }

        private void UpdateFunds()
        {
            fundsTextfield.text = Localize.Number(CoopInventoryService.GetValue(ResourcesType.CoopFunds));
        }

        /// <summary>
        /// Events for other co-ops or other improvements are ignored.
        /// </summary>
        private void OnCoopImprovementUpdated(long coopId, int improvementId, int newImprovementLevel)
        {
            if (coopId == CoopService.MyCoopId && improvementId == currentImprovementId)
            {
                UpdateAttributes();
            }
        }

        private static void OnAddFundsClicked()
        {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.DonateCoopFundsDialogIdentifier, DialogPriority.Foreground));
        }

        /// <summary>
        /// The passed value is not used; funds are re-read from the inventory, and attributes are
        /// redrawn because the cost line and its affordability depend on the same funds.
        /// </summary>
        private void OnCoopFundsChanged(long value)
        {
            UpdateFunds();
            UpdateAttributes();
        }

        private void OnConfirmClicked()
        {
            if (hasPermission)
            {
                // The next level is derived again from the cached level data rather than taken
                // from nextImprovementLevel.
                var upgradeLevelData = currentImprovementData.GetLevelType(currentImprovementLevel.level + 1);
                var parameters = new ResourceRequirementsParameters(upgradeLevelData.cost, CoopInventoryService.InventoryProvider);
                // The success callback sends the purchase, also closes the activate improvement
                // dialog, and then closes this dialog.
                ResourceCheckerService.CheckResourceRequirements(parameters.WithSuccessCallback(() =>
                {
                    BuyCoopImprovementServerAction.Send(PlayerService.MyPlayerId, CoopService.MyCoopId, oldProperties.improvementId, null, null);
                    UIService.CloseDialog(ScreenIdentifierType.ActivateCoopImprovementDialogIdentifier);
                    CloseDialog();
                }));
            }
            else
            {
                TooltipService.DropTooltip(Localize.Text("floatingText_onlyLeaderDeputies"), confirmBuyButton.transform.position, FarmSpaceType.Screenspace);
            }                
        }

        private void OnCoopUpdated(CoopData coopData)
        {
            // Null coop data closes the dialog; any other update only re-evaluates spending
            // permission, since the role may have changed.
            if (coopData == null)
            {
                CloseDialog();
            }
            else
            {
                UpdatePermission();
            }
        }
    }
}
