/*
 * Dialog that compares a building's current and next stage and starts the upgrade, paid with coins
 * or with rubies. PropertiesUpdated takes the building, resolves both stages, builds the buffed
 * cost lists and caches any running production and construction, then fills every view. The two
 * buy widgets feed TryUpgrade, which shows an advisor hint when a requirement fails. It offers
 * quick skips when production or another construction is busy, and otherwise checks resources and
 * sends the upgrade request. While the dialog is shown, UpdateCall closes it once the cached
 * production or construction finishes.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class UpgradeDialog : ADialogView<UpgradeDialogProperties>, IUpdate
    {
        /// <summary>
        /// Says which running jobs the quick-skip flow must clear before upgrading; when both are
        /// busy, construction is cleared before production.
        /// </summary>
        private enum QuickSkipOrder
        {
            SkipConstructionOnly,
            SkipProductionOnly,
            SkipConstructionThenProduction
        }

        /// <summary>
        /// Busy when the checker returns a non-null result for this building. IsConstructionBusy
        /// asks about other constructions and needs no building, so it can be static.
        /// </summary>
        private bool IsProductionBusy { get { return BuildingRequirementsCheckerService.CheckIfBuildingIsBusy(buildingToUpgrade) != null; } }
        private static bool IsConstructionBusy { get { return BuildingRequirementsCheckerService.CheckForOtherConstructions() != null; } }

        [SerializeField] private PreviewImageWidget startPreview;
        [SerializeField] private TMPro.TMP_Text startBuildingLevel;
        [SerializeField] private PreviewImageWidget resultPreview;
        [SerializeField] private TMPro.TMP_Text resultBuildingLevel;
        [SerializeField] private AttributeWidget[] resultBuildingAttributes;
        [SerializeField] private TMPro.TMP_Text constructionTimeText;
        [SerializeField] private BuyWithResourceWidget buyWithDollarsWidget;
        [SerializeField] private BuyWithResourceWidget buyWithGoldWidget;
        [SerializeField] private TMPro.TMP_Text unlockLevelText;
        [SerializeField] private GameObject unlockLevelContainer;
        [SerializeField] private GameObject buyDollarView;
        [SerializeField] private GameObject buyGoldView;
        [SerializeField] private GameObject requirementContainer;
        [SerializeField] private RequirementsWidget[] requirements;
        [SerializeField] private Button infoButton;

        private BuildingData buildingToUpgrade;
        private stageType startStage;
        private stageType resultStage;
        /// <summary>
        /// Both are cached once in PropertiesUpdated and then polled by UpdateCall.
        /// </summary>
        private ProductionData runningProductionData;
        private ConstructionData runningConstructionData;

        private AdvisorDefinition advisorDefinition;

        /// <summary>
        /// Buffed copies of the next stage's costs, refilled in place by UpdateCostList and read by
        /// ShowCosts and ShowRequirements.
        /// </summary>
        private readonly List<costType> currentStandardCosts = new List<costType>();
        private readonly List<costType> currentPremiumCosts = new List<costType>();

        /// <summary>
        /// Runs every frame while the dialog is shown and closes it as soon as the production or
        /// construction cached at setup has completed.
        /// </summary>
        public void UpdateCall()
        {
            if (runningProductionData != null && runningProductionData.RemainingTime.IsComplete)
            {
                CloseDialog();
            }

            if (runningConstructionData != null && runningConstructionData.RemainingTime.IsComplete)
            {
                CloseDialog();
            }
        }

        /// <summary>
        /// Definition must be an AdvisorDefinition; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        protected override void DialogLoad()
        {
            buyWithGoldWidget.Init();
            buyWithDollarsWidget.Init();

            buyWithDollarsWidget.ButtonClicked += OnDollarsButtonClicked;
            buyWithGoldWidget.ButtonClicked += OnGoldButtonClicked;
            infoButton.onClick.AddListener(OnInfoButtonClicked);

            advisorDefinition = (AdvisorDefinition)Definition;
        }

        /// <summary>
        /// Undoes every subscription and Init made in DialogLoad.
        /// </summary>
        protected override void DialogUnload()
        {
            buyWithGoldWidget.Dispose();
            buyWithDollarsWidget.Dispose();

            buyWithDollarsWidget.ButtonClicked -= OnDollarsButtonClicked;
            buyWithGoldWidget.ButtonClicked -= OnGoldButtonClicked;
            infoButton.onClick.RemoveListener(OnInfoButtonClicked);
        }

        /// <summary>
        /// The update registration exists only between show and hide, so UpdateCall never runs
        /// while the dialog is hidden.
        /// </summary>
        protected override void DialogShow()
        {
            TimeService.AddUpdateCall(this, UpdateIntervall.EveryUpdate);
        }

        protected override void DialogHide()
        {
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryUpdate);
        }

        /// <summary>
        /// Order matters here. The stages must be set before UpdateCostList reads resultStage, and
        /// the cost lists must be filled before ShowCosts and ShowRequirements use them. Running
        /// data is looked up with isMyPlayer true, so only the own farm's jobs are cached.
        /// </summary>
        protected override void PropertiesUpdated(UpgradeDialogProperties newProperties)
        {
            buildingToUpgrade = newProperties.Building;
            // Both levels depend on the construction state. For a level 3 building that is being
            // upgraded and has construction data, CurrentLevel is 4 and LevelToUpgrade is 5.
            // Otherwise they are 3 and 4.
            startStage = BalancingDataService.GetBalancingData<buildingType>(buildingToUpgrade.XmlId).GetStageType(CurrentLevel);
            resultStage = BalancingDataService.GetBalancingData<buildingType>(buildingToUpgrade.XmlId).GetStageType(LevelToUpgrade);

            UpdateCostList();

            runningProductionData = ProductionService.GetProductionData(true, FarmService.CurrentFarmType, buildingToUpgrade.BuildingId);
            runningConstructionData = BuildingService.GetConstructionData(true, FarmService.CurrentFarmType, buildingToUpgrade.BuildingId);

            ShowCosts();
            ShowStartBuilding();
            ShowResultBuilding();
            ShowResultBuildingAttributes();
            ShowConstructionTime();
            ShowRequirements();
        }

        /// <summary>
        /// Every stage cost goes through BuffService with the Construction and Building context, so
        /// the shown amounts include active buffs. Without a next stage the lists are left as they
        /// are.
        /// </summary>
        private void UpdateCostList()
        {
            if (resultStage == null)
            {
                return;
            }

            currentPremiumCosts.Clear();
            currentStandardCosts.Clear();

            for (int i = 0; i < resultStage.standard.cost.Length; i++)
            {
                var cost = resultStage.standard.cost[i];
                currentStandardCosts.Add(BuffService.GenerateBuffedCostType(BuffContextType.Construction, BuffHierarchyType.Building, FarmService.CurrentFarmType, BuffTargetType.Cost, cost));
            }

            for (int i = 0; i < resultStage.premium.cost.Length; i++)
            {
                var cost = resultStage.premium.cost[i];
                currentPremiumCosts.Add(BuffService.GenerateBuffedCostType(BuffContextType.Construction, BuffHierarchyType.Building, FarmService.CurrentFarmType, BuffTargetType.Cost, cost));
            }
        }

        /// <summary>
        /// Only the first entry of each list is checked. For example, with standard costs [Coins
        /// 500, Wood 20], the dollar button shows 500 Coins and Wood is left to ShowRequirements. A
        /// premium list that does not start with Rubies hides the gold button.
        /// </summary>
        private void ShowCosts()
        {
            if (currentStandardCosts != null && currentStandardCosts.Count > 0 && currentStandardCosts[0].resourceId == (int)ResourcesType.Coins)
            {
                buyWithDollarsWidget.Setup((ResourcesType)currentStandardCosts[0].resourceId, currentStandardCosts[0].amount);
                buyDollarView.SetActive(true);
            }
            else
            {
                buyDollarView.SetActive(false);
            }

            if (currentPremiumCosts != null && currentPremiumCosts.Count > 0 && currentPremiumCosts[0].resourceId == (int)ResourcesType.Rubies)
            {
                buyWithGoldWidget.Setup((ResourcesType)currentPremiumCosts[0].resourceId, currentPremiumCosts[0].amount);
                buyGoldView.SetActive(true);
            }
            else
            {
                buyGoldView.SetActive(false);
            }
        }

        private void ShowRequirements()
        {
            // The level hint appears only when a level above zero is required and the player is
            // below it. For example, it shows at required level 12 with player level 10, and hides
            // at player level 12.
            if (resultStage.requPlayerLevelSpecified)
            {
                unlockLevelText.text = Localize.Text("floatingText_levelCap", resultStage.requPlayerLevel);
                unlockLevelContainer.SetActive(resultStage.requPlayerLevel > 0 && PlayerService.MyPlayer.Level < resultStage.requPlayerLevel);
            }

            // Without requirement widgets, the remaining steps and the container's state are
            // skipped.
            if (requirements == null || requirements.Length <= 0)
            {
                return;
            }

            // All widgets are hidden first and then filled from slot 0 upward, so no entry from
            // earlier properties stays visible.
            for (int i = 0; i < requirements.Length; i++)
            {
                requirements[i].SetActive(false);
            }

            bool anyRequirementUsed = false;
            int firstFreeRequirementSlot = 0;
            var nextRequirement = requirements[firstFreeRequirementSlot];

            // A worker entry is added only when the next stage's workers value is negative. The
            // absolute difference between the two stages is the number of workers needed. For
            // example, start -2 and result -5 need 3; with 4 free workers that is enough and the
            // positive material is used.
            if (resultStage.workers < 0)
            {
                var attributes = new List<AttributeDisplayVO>(1);
                var hasEnough = Mathf.Abs(startStage.workers - resultStage.workers) <= FarmService.CurrentFarm.FreeWorkers;
                var material = hasEnough ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;

                attributes.Add(new AttributeDisplayVO
                {
                    IconAssetName = "WorkersIcn",
                    DisplayedValue = Localize.Text("value_proportional_value", Localize.Number(FarmService.CurrentFarm.FreeWorkers, 0), Localize.Number(Mathf.Abs(startStage.workers - resultStage.workers), 0)),
                    TextMaterial = material
                });

                nextRequirement.Setup(attributes.ToArray(), hasEnough);
                nextRequirement.SetActive(true);

                anyRequirementUsed = true;
                firstFreeRequirementSlot++;
            }

            // Each standard cost other than coins and rubies fills the next free slot in order.
            // Once every slot is used, the remaining costs are skipped.
            for (int i = 0; i < currentStandardCosts.Count; i++)
            {
                costType cost = currentStandardCosts[i];
                if (cost.resourceId == (int)ResourcesType.Rubies || cost.resourceId == (int)ResourcesType.Coins || firstFreeRequirementSlot > requirements.Length - 1)
                {
                    // dollar and gold resources go onto the buy button, not onto requirement widgets.
                    continue;
                }

                var requirementWidget = requirements[firstFreeRequirementSlot];

                long resourceValue = PlayerInventoryService.GetValue((ResourcesType)cost.resourceId);
                // The held amount is compared with the buffed cost. For example, holding 30 of a
                // resource against a cost of 50 gives the negative material and a widget marked as
                // not enough.
                bool hasEnough = resourceValue >= cost.amount;

                Material resourceMaterial = hasEnough ? Configurations.FarmAssetConfiguration.PositiveArialMaterial : Configurations.FarmAssetConfiguration.NegativeArialMaterial;
                List<AttributeDisplayVO> attributes = new List<AttributeDisplayVO> { new AttributeDisplayVO
                {
                    IconAssetName = FarmAssetConfiguration.GetResourceNameFromId(cost.resourceId),
                    DisplayedValue = Localize.Text("value_proportional_value", Localize.Number(resourceValue, 0), Localize.Number(cost.amount, 0)),
                    TextMaterial = resourceMaterial
                }};

                requirementWidget.Setup(attributes.ToArray(), hasEnough);
                requirementWidget.SetActive(true);

                anyRequirementUsed = true;
                firstFreeRequirementSlot++;
            }

            // The container is shown only if at least one widget was filled.
            requirementContainer.SetActive(anyRequirementUsed);
        }

        private void ShowStartBuilding()
        {
            startPreview.Setup(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingToUpgrade.XmlId, CurrentLevel));
            startBuildingLevel.text = Localize.Text("stageX", CurrentLevel);
        }

        private void ShowResultBuilding()
        {
            resultPreview.Setup(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingToUpgrade.XmlId, LevelToUpgrade));
            resultBuildingLevel.text = Localize.Text("stageX", LevelToUpgrade);
        }

        /// <summary>
        /// Attributes come from CurrentLevel. An entry with empty text shows only its icon, with a
        /// blank value. resultBuildingAttributes needs at least as many widgets as there are
        /// attributes, or indexing throws. Slots from i onward are hidden.
        /// </summary>
        private void ShowResultBuildingAttributes()
        {
            AttributeDisplayVO[] attributesToShow = BuildingAttributeHelper.GetUpgradeBuildingAttributes((BuildingsType)buildingToUpgrade.XmlId, CurrentLevel);

            int i = 0;
            for (; i < attributesToShow.Length; i++)
            {
                if (string.IsNullOrEmpty(attributesToShow[i].DisplayedValue))
                {
                    resultBuildingAttributes[i].SetActive(true);
                    resultBuildingAttributes[i].SetIcon(attributesToShow[i].IconAssetName);
                    resultBuildingAttributes[i].SetTextValue(string.Empty);
                }
                else
                {
                    resultBuildingAttributes[i].Setup(attributesToShow[i].IconAssetName, attributesToShow[i].DisplayedValue);
                }
            }

            HideUnusedSlots(i, resultBuildingAttributes);
        }

        /// <summary>
        /// The BuildingGroup time buff is applied to the next stage's construction time, and the
        /// result is clamped to at least zero. The buff is returned to its pool right after use, so
        /// it must not be kept.
        /// </summary>
        private void ShowConstructionTime()
        {
            buildingType buildingData = BalancingDataService.GetBalancingData<buildingType>(buildingToUpgrade.XmlId);
            var stageData = buildingData.GetStageType(LevelToUpgrade);

            GameBuff gameBuff = BuffService.GetGameBuff(BuffContextType.Construction, BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType, buildingData, BuffTargetType.Time);
            constructionTimeText.text = Localize.Duration(Mathf.Max(0, gameBuff.ApplyTo(stageData.constructionTime)));
            gameBuff.ReturnToPool();
        }

        /// <summary>
        /// Counts an upgrade in progress as already reached. For example, a level 3 building that
        /// is upgrading and has construction data reports 4.
        /// </summary>
        private int CurrentLevel
        {
            get
            {
                int currentLevel = buildingToUpgrade.Level;
                if (buildingToUpgrade.BuildingState == BuildingState.Upgrading && BuildingService.GetConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, buildingToUpgrade.BuildingId) != null)
                {
                    currentLevel++;
                }

                return currentLevel;
            }
        }

        /// <summary>
        /// Always one above CurrentLevel, computed the same way: 4 for a level 3 building that is
        /// idle, 5 while it is upgrading.
        /// </summary>
        private int LevelToUpgrade
        {
            get
            {
                int nextLevel = buildingToUpgrade.Level + 1;
                if (buildingToUpgrade.BuildingState == BuildingState.Upgrading && BuildingService.GetConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, buildingToUpgrade.BuildingId) != null)
                {
                    nextLevel++;
                }

                return nextLevel;
            }
        }

        /// <summary>
        /// Hides every widget from startIndex to the end; nothing happens when startIndex equals
        /// the count.
        /// </summary>
        private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array)
        {
            for (int i = startIndex; i < array.Count; i++)
            {
                array[i].SetActive(false);
            }
        }

        private void OnGoldButtonClicked()
        {
            TryUpgrade(isPremiumUpgrade: true);
        }

        private void OnDollarsButtonClicked()
        {
            TryUpgrade(isPremiumUpgrade: false);
        }

        /// <summary>
        /// Highlights the raw Level and LevelToUpgrade. For a level 3 building that is upgrading,
        /// these are stages 3 and 5.
        /// </summary>
        private void OnInfoButtonClicked()
        {
            if (buildingToUpgrade != null)
            {
                UIService.OpenDialog(
                new OpenDialogVO(ScreenIdentifierType.BuildingInfoDialogIdentifier,
                    new BuildingInfoProperties
                    {
                        BuildingId = buildingToUpgrade.XmlId,
                        HighlightStages = new List<int> { buildingToUpgrade.Level, LevelToUpgrade }
                    }));
            }
        }

        /// <summary>
        /// Checked in order: a failed requirement opens an advisor hint, busy production or
        /// construction opens quick skip, and otherwise the upgrade proceeds.
        /// </summary>
        private void TryUpgrade(bool isPremiumUpgrade)
        {
            var requirementsCheckResult = BuildingRequirementsCheckerService.CheckUpgradeRequirements(buildingToUpgrade, LevelToUpgrade, isPremiumUpgrade);
            if (requirementsCheckResult != null)
            {
                // Layout comes from the definition's build-menu advisor setup, and the texts and
                // ShowMeType come from the failed check.
                UIService.OpenDialog(
                new OpenDialogVO(ScreenIdentifierType.AdvisorDialogIdentifier, new AdvisorProperties
                {
                    Anchor = advisorDefinition.BuildMenuAdvisorDialogSetup.Anchor,
                    AnchoredPosition = advisorDefinition.BuildMenuAdvisorDialogSetup.AnchoredPosition,
                    Size = advisorDefinition.BuildMenuAdvisorDialogSetup.Size,
                    PointerDirection = advisorDefinition.BuildMenuAdvisorDialogSetup.PointerDirection,
                    InputDelay = advisorDefinition.BuildMenuAdvisorDialogSetup.InputDelay,
                    Advisor = new AdvisorTechingVO
                    {
                        AdvisorPicName = advisorDefinition.BuildMenuAdvisorDialogSetup.CharacterName,
                        ContentText = requirementsCheckResult.HelpText,
                        HeaderText = requirementsCheckResult.HelpTitle
                    },
                    ShowMeType = requirementsCheckResult.ShowMeType
                }));
            }
            else if (IsProductionBusy || IsConstructionBusy)
            {
                OpenQuickSkipDialog(isPremiumUpgrade);
            }
            else
            {
                UpgradeBuilding(isPremiumUpgrade);
            }
        }

        /// <summary>
        /// Reads both busy flags once to choose an order. Reaching here means at least one was
        /// busy, so the last branch is production only.
        /// </summary>
        private void OpenQuickSkipDialog(bool isPremiumUpgrade)
        {
            bool isProductionBusy = IsProductionBusy;
            bool isConstructionBusy = IsConstructionBusy;

            QuickSkipOrder quickSkipOrder;
            if (isConstructionBusy && isProductionBusy)
            {
                quickSkipOrder = QuickSkipOrder.SkipConstructionThenProduction;
            }
            else if (isConstructionBusy)
            {
                quickSkipOrder = QuickSkipOrder.SkipConstructionOnly;
            }
            else
            {
                quickSkipOrder = QuickSkipOrder.SkipProductionOnly;
            }

            QuickSkipInOder(quickSkipOrder, isPremiumUpgrade);
        }

        /// <summary>
        /// A null result means nothing is left to skip, so the upgrade starts directly.
        /// </summary>
        private void QuickSkipInOder(QuickSkipOrder quickSkipOrder, bool isPremiumUpgrade)
        {
            QuickSkipProperties quickSkipProperties = BuildQuickSkipProperties(quickSkipOrder, isPremiumUpgrade);
            if (quickSkipProperties != null)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.QuickSkipDialogIdentifier, quickSkipProperties));
            }
            else
            {
                UpgradeBuilding(isPremiumUpgrade);
            }
        }

        /// <summary>
        /// Each case checks the busy state again because the success callback calls it again after
        /// a skip has changed that state. Construction-then-production falls back to production
        /// only once construction is no longer busy. Its success action chains into the production
        /// skip, which upgrades directly if production has ended by then.
        /// </summary>
        private QuickSkipProperties BuildQuickSkipProperties(QuickSkipOrder quickSkipOrder, bool isPremiumUpgrade)
        {
            switch (quickSkipOrder)
            {
                case QuickSkipOrder.SkipConstructionOnly:
                    if (!IsConstructionBusy)
                    {
                        return null;
                    }

                    return new QuickSkipProperties
                    {
                        Construction = BuildingService.GetCurrentConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType),
                        SuccessSkipAction = () =>
                        {
                            UpgradeBuilding(isPremiumUpgrade);
                        }
                    };

                case QuickSkipOrder.SkipProductionOnly:
                    if (!IsProductionBusy)
                    {
                        return null;
                    }

                    return new QuickSkipProperties
                    {
                        Production = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, buildingToUpgrade.BuildingId),
                        SuccessSkipAction = () =>
                        {
                            UpgradeBuilding(isPremiumUpgrade);
                        }
                    };

                case QuickSkipOrder.SkipConstructionThenProduction:
                    if (!IsConstructionBusy)
                    {
                        return BuildQuickSkipProperties(QuickSkipOrder.SkipProductionOnly, isPremiumUpgrade);
                    }

                    return new QuickSkipProperties
                    {
                        Construction = BuildingService.GetCurrentConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType),
                        SuccessSkipAction = () =>
                        {
                            QuickSkipInOder(QuickSkipOrder.SkipProductionOnly, isPremiumUpgrade);
                        }
                    };

                default:
                    // Reached only for values outside the enum's defined members.
                    throw new ArgumentOutOfRangeException(nameof(quickSkipOrder), quickSkipOrder, null);
            }
        }

        /// <summary>
        /// Takes the premium or standard cost list of the next stage and buffs it with the Farm
        /// context. The resource checker then runs ExecuteUpgrade on success, or closes the dialog
        /// on cancel.
        /// </summary>
        private void UpgradeBuilding(bool isPremiumUpgrade)
        {
            var buildingData = BalancingDataModel.GetBalancingData<buildingType>(buildingToUpgrade.XmlId);
            var stage = buildingData.GetStageType(LevelToUpgrade);

            var costs = new List<costType>();
            foreach (costType resource in isPremiumUpgrade ? stage.premium.cost : stage.standard.cost)
            {
                costs.Add(BuffService.GenerateBuffedCostType(BuffContextType.Construction, BuffHierarchyType.Farm, FarmService.CurrentFarmType, BuffTargetType.Cost, resource));
            }

            ResourceCheckerService.CheckResourceRequirements(
                new ResourceRequirementsParameters(costs, PlayerInventoryService.InventoryProvider)
                    .WithSuccessCallback(() => ExecuteUpgrade(isPremiumUpgrade))
                    .WithCancelCallback(CloseDialog)
                    .WithUniqueId("PremiumUpgrade"));
        }

        /// <summary>
        /// Sends the request for the local player and the current farm, then closes the dialog
        /// without waiting for the answer.
        /// </summary>
        private void ExecuteUpgrade(bool isPremiumUpgrade)
        {
            StartUpgradeServerAction.Send(PlayerService.MyPlayerId, FarmService.CurrentFarmType, buildingToUpgrade.BuildingId, isPremiumUpgrade);
            CloseDialog();
        }
    }
}
