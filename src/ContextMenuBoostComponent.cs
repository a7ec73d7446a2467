/*
 * Shows and starts a boost for the building currently clicked in the context menu. RefreshInfo
 * reads the clicked building and asks ProductionService for a preview of the chosen boost. It then
 * fills the title and the input and output widgets from that preview. It runs on Init and on Show,
 * and again whenever the clicked building, the chosen recipe or the chosen boost changes. A
 * stack-size change from the select-value widget rescales the shown costs and XP without fetching
 * a new preview, while Start runs a resource check scaled by the stack size and, on success, sends
 * the boost request and closes the menu.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK {
    public class ContextMenuBoostComponent : AContextMenuComponent {
        [SerializeField] private Button startButton;

        [SerializeField] private TMP_Text recipeTitle;

        [SerializeField] private AttributeWidget[] recipeInput;
        [SerializeField] private AttributeWidget[] recipeOutput;

        /// <summary>
        /// Set by RefreshInfo and left unchanged when the clicked object has no building data, so
        /// the start handler and both id properties read the last building that had data.
        /// </summary>
        private BuildingData buildingData;
        /// <summary>
        /// Replaced on every successful RefreshInfo; OnSelectedValueChanged writes its StackSize in
        /// place.
        /// </summary>
        private ProductionPreviewData previewData;

        private ISelectValueWidget selectValueWidget;

        public override void Init() {
            selectValueWidget = new BasicSelectValueWidget();

            RefreshInfo();
        }

        public override void Dispose() { }

        /// <summary>
        /// Each subscription here has a matching removal in Hide. The refresh runs before base.Show
        /// so the widgets hold current data when they appear.
        /// </summary>
        public override void Show() {
            startButton.onClick.AddListener(OnStartClicked);
            ContextMenuService.ChosenRecipeChanged += OnChosenRecipeChanged;
            ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;
            ContextMenuService.ChosenBoostChanged += OnChosenBoostChanged;
            selectValueWidget.ValueChanged += OnSelectedValueChanged;

            RefreshInfo();

            base.Show();
        }

        public override void Hide() {
            startButton.onClick.RemoveListener(OnStartClicked);
            ContextMenuService.ChosenRecipeChanged -= OnChosenRecipeChanged;
            ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;
            ContextMenuService.ChosenBoostChanged -= OnChosenBoostChanged;
            selectValueWidget.ValueChanged -= OnSelectedValueChanged;

            base.Hide();
        }

        public override string ToString() { return "BoostComponent"; }

        private void OnClickedBuildingChanged(IContextMenuObject building) { RefreshInfo(); }

        private void OnChosenBoostChanged(RecipesType boost) { RefreshInfo(); }

        private void RefreshInfo() {
            IContextMenuBuildingObject buildingObject = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
            if (buildingObject?.BuildingData != null) {
                buildingData = buildingObject.BuildingData;

                // SetPreviewData must run first, because the title and the input and output rows
                // both read previewData.
                SetPreviewData();
                SetRecipeTitle();
                ShowRecipeInputOutput();
            }
        }

        private int ChoosenBoostId {
            get {
                RecipesType chosenBoost = ContextMenuService.ChosenBoost;
                // A chosen boost of None falls back to the building's first boost recipe, so
                // BoostRecipes needs at least one entry in that case.
                return chosenBoost != RecipesType.None ? (int) chosenBoost : (int) buildingData.BoostRecipes[0];
            }
        }

        private int ChoosenRecipeId {
            get {
                ProductionData productionData =
                    ProductionService.GetProductionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
                // A missing production record or a recipe id of 0 or less falls back to the
                // building's first available recipe.
                int recipeId = productionData?.RecipeId ?? 0;

                return recipeId > 0 ? recipeId : (int) buildingData.AvailableRecipes[0];
            }
        }

        private void SetRecipeTitle() {
            // The title names the resource of the preview recipe's first cost entry, not of its
            // product.
            recipeType recipeData = BalancingDataService.GetBalancingData<recipeType>(previewData.RecipeId);
            resourceType resourceType = BalancingDataService.GetBalancingData<resourceType>(recipeData.cost[0].resourceId);
            recipeTitle.text = Localize.Text(resourceType.locaKey);
        }

        private void SetPreviewData() { previewData = ProductionService.GetProductionPreview(buildingData, ChoosenBoostId); }

        private void ShowRecipeInputOutput() {
            recipeType recipeData = BalancingDataService.GetBalancingData<recipeType>(ChoosenRecipeId);
            recipeType boostData = BalancingDataService.GetBalancingData<recipeType>(ChoosenBoostId);
            // A boost that skips production gets an extra zero-duration row at the end of the
            // output. The extra slot added on the next line only sizes the dictionary.
            bool requiredTimeSet = boostData != null && boostData.skipProduction;
            var totalCosts = new Dictionary<int, long>(previewData.Costs.Length + (requiredTimeSet ? 1 : 0));

            // Cost entries are summed per resource and scaled by the stack size, and null entries
            // are skipped. For example, costs of 5 and 3 of one resource plus 2 of another, at
            // StackSize 2, give 16 and 4.
            for (int i = 0; i < previewData.Costs.Length; i++) {
                costType productionCostData = previewData.Costs[i];
                if (productionCostData == null) {
                    continue;
                }

                long amount = productionCostData.amount * previewData.StackSize;
                int resourceId = productionCostData.resourceId;
                if (!totalCosts.TryGetValue(resourceId, out long value)) {
                    totalCosts.Add(resourceId, amount);
                }
                else {
                    totalCosts[resourceId] = value + amount;
                }
            }

            int index = 0;
            // Dictionary order decides which input slot each resource gets. Once every slot is
            // used, a warning is logged and the remaining resources are not shown.
            foreach (KeyValuePair<int, long> totalCost in totalCosts) {
                if (index >= recipeInput.Length) {
                    GGLog.LogWarning("Not enough space to display recipe input!", LogMessageType.GamePlay);
                    break;
                }

                string textString = string.Empty;
                var resourceType = (ResourcesType) totalCost.Key;
                long amount = totalCost.Value;
                // Coins and Rubies show only the needed amount. Other resources show inventory
                // against need, such as 12/16, and an amount of 0 leaves the text empty.
                if (resourceType == ResourcesType.Coins || resourceType == ResourcesType.Rubies) {
                    textString = Localize.Number(amount);
                }
                else if (amount > 0) {
                    textString = Localize.Number(PlayerInventoryService.GetValue(resourceType)) + "/" + Localize.Number(amount);
                }

                AttributeWidget attributeWidget = recipeInput[index];
                // The slot is filled and the index advanced only when Setup reports success, so a
                // rejected resource leaves its slot for the next one.
                if (attributeWidget.Setup(resourceType.GetSpriteName(), textString)) {
                    var resource = BalancingDataService.GetBalancingData<resourceType>((int) resourceType);

                    attributeWidget.SetTooltipText(Localize.Text(resource.descLocakey));
                    attributeWidget.SetActive(true);
                    // The text uses the positive material when the inventory covers the summed
                    // amount, and the negative one otherwise.
                    Material attentionMaterial = PlayerInventoryService.GetValue(resourceType) >= amount
                        ? Configurations.FarmAssetConfiguration.PositiveArialMaterial
                        : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
                    attributeWidget.SetTextMaterial(attentionMaterial);

                    index++;
                }
            }

            HideUnusedSlots(index, recipeInput);

            index = 0;
            // Output rows are packed in this order: the boost bonus on the recipe's first product,
            // then XP scaled by stack size, then production time, then the zero duration for
            // production-skipping boosts.
            if (recipeData != null && boostData != null && boostData.buffFactorAdditionSpecified) {
                AttributeWidget bonusWidget = recipeOutput[index++];
                var resource = BalancingDataService.GetBalancingData<resourceType>(recipeData.product[0].resourceId);
                bonusWidget.SetTooltipText(Localize.Text(resource.descLocakey));
                bonusWidget.Setup(((ResourcesType) recipeData.product[0].resourceId).GetSpriteName(), Localize.Text("value_nominal_add", Localize.Percentage(boostData.buffFactorAddition)));
                bonusWidget.SetActive(true);
            }

            if (previewData.Xp > 0) {
                AttributeWidget xpWidget = recipeOutput[index++];
                xpWidget.SetTooltipText(Localize.Text(BalancingDataService.Constants.xpDescLocakey));
                xpWidget.Setup("XpIcn", Localize.Number(previewData.Xp * previewData.StackSize));
                xpWidget.SetActive(true);
            }

            if (previewData.ProductionTime > 0) {
                AttributeWidget timeWidget = recipeOutput[index++];
                timeWidget.Setup("TimeIcn", Localize.Duration(previewData.ProductionTime));
                timeWidget.SetActive(true);
            }

            if (requiredTimeSet) {
                AttributeWidget timeWidget = recipeOutput[index++];
                timeWidget.Setup("TimeIcn", Localize.Duration(0));
                timeWidget.SetActive(true);
            }

            HideUnusedSlots(index, recipeOutput);
        }

        /// <summary>
        /// Deactivates every slot from startIndex to the end; a startIndex at or past the count
        /// does nothing.
        /// </summary>
        private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array) {
            for (int i = startIndex; i < array.Count; i++) {
                array[i].SetActive(false);
            }
        }

        private void OnSelectedValueChanged(SelectedValueChangedVO changeVO) {
            // Only the rows are redrawn, not RefreshInfo, so the new stack size stays on the
            // current preview instead of that preview being replaced by a fresh one.
            previewData.StackSize = System.Convert.ToInt32(changeVO.NewValue);
            ShowRecipeInputOutput();
        }

        /// <summary>
        /// Start button clicked
        /// </summary>
        private void OnStartClicked() {
            // Nothing starts unless a preview exists and the building is idle. The costs are
            // checked multiplied by the stack size, and StartBoost runs only as the check's
            // success callback.
            if (previewData != null && buildingData.BuildingState == BuildingState.Idle) {
                ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(previewData.Costs, PlayerInventoryService.InventoryProvider)
                                                                     .WithSuccessCallback(StartBoost)
                                                                     .WithUniqueId(buildingData.BuildingId.ToString())
                                                                     .WithMultiplier(previewData.StackSize));
            }
        }

        /// <summary>
        /// The boost id is read again when this callback runs, so the request carries the boost
        /// chosen at that moment. The menu closes right after the request is sent.
        /// </summary>
        private void StartBoost() {
            // audio
            AudioService.PlayInteractionSound(InteractionSoundType.UseBlessing);

            // network
            BoostProduceServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, ChoosenBoostId, buildingData.BuildingId);

            // close menu
            ContextMenuService.CloseContextMenu();
        }

        private void OnChosenRecipeChanged(ChosenRecipeChangedVO eventVO) {
            RefreshInfo();
        }
    }
}
