/*
 * Runs the build menu dialog. Load wires the building scroller, the two cost widgets and the info
 * and storage buttons, and reads balancing entry 2. Each properties update picks a tab, then
 * builds or reuses a cached list of BuildingVOs for that tab and hands it to the scroller together
 * with a preselection. The scroller reports the chosen building through OnBuildingSelected, which
 * switches the buy, requirement, limit and storage panels and fills in the attributes and the
 * preview. A buy runs a requirements check, then a resource check, then a check for other
 * constructions before placement state is entered, and Hide clears the per-tab cache so the next
 * update rebuilds the lists.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class BuildMenuDialogContent : ADialogContent<BuildMenuProperties>
    {
        [Header("Build Menu"), SerializeField]
        private BuildMenuBuildingsController buildingsScroller;

        [Header("Info Panel"), SerializeField]
        private Button infoBtn;
        [SerializeField]
        private Button storageButton;
        [SerializeField]
        private AttributeWidget[] buildingAttributes;
        [SerializeField]
        private PreviewImageWidget preview;
        [SerializeField]
        private GameObject buildingInfoView;
        [SerializeField]
        private TMP_Text buildingName;
        [SerializeField]
        private TMP_Text sizeValue;
        [SerializeField]
        private GameObject attributeView;
        [SerializeField]
        private Image coloredInfoBackground;
        [SerializeField]
        private GameObject shineOnInfoPanel;

        [Header("View properties"), SerializeField]
        private RequirementsWidget[] requirementsWidget;
        [SerializeField]
        private GameObject requirementsObject;
        [SerializeField]
        private GameObject maxLimitReachedContainer;
        [SerializeField]
        private GameObject buyContainer;

        [Header("Gold and dollar"), SerializeField]
        private BuyWithResourceWidget goldCost;
        [SerializeField]
        private BuyWithResourceWidget dollarCost;
        [SerializeField]
        private GameObject buyDollarView;
        [SerializeField]
        private GameObject buyDollarViewDeco;
        [SerializeField]
        private GameObject buyGoldView;
        [SerializeField]
        private GameObject buyGoldViewDeco;

        /// <summary>
        /// Loaded in Load. While it still equals its default value, PropertiesUpdated returns at
        /// once and shows nothing, so updates that arrive before Load are dropped.
        /// </summary>
        private uiElementType balancingData;

        private AdvisorDefinition advisorDefinition;

        #region Build Menu Properties

        /// <summary>
        /// Tab whose list is currently shown. An update whose Tab is Current keeps this value, and
        /// any real change of tab hides the info panel until a building is selected again.
        /// </summary>
        private BuildMenuCategoryType currentTabId = BuildMenuCategoryType.Buildings;
        #endregion

        /// <summary>
        /// Per-tab building lists made by GenerateBuildingData. ShowBuildings fills it lazily and
        /// Hide empties it, so stored counts, built amounts and buffs are read afresh after the
        /// dialog was hidden. The 4 is only an initial capacity and sets no limit on the number of
        /// tabs.
        /// </summary>
        private readonly Dictionary<BuildMenuCategoryType, List<BuildingVO>> cachedBuildingData =
            new Dictionary<BuildMenuCategoryType, List<BuildingVO>>(4);

        #region AUnityDialog Methods

        public override void Load()
        {
            // Every selection made in the scroller calls OnBuildingSelected, which is the only
            // place that shows the info panel again.
            buildingsScroller.Init(this.OnBuildingSelected);
            goldCost.Init();
            goldCost.ButtonClicked += OnBuyWithGoldClicked;
            dollarCost.Init();
            dollarCost.ButtonClicked += OnBuyWithDollarClicked;
            infoBtn.onClick.AddListener(this.OnInfoButtonClicked);
            storageButton.onClick.AddListener(OnStorageButtonClicked);
            // Read once here. PropertiesUpdated and GenerateBuildingData later depend on its
            // category list.
            balancingData = BalancingDataService.GetBalancingData<uiElementType>(2);
            buildingInfoView.SetActive(false);
            // This is an explicit cast, so a Definition of any other type throws here. HandleBuy
            // takes the advisor dialog layout from this object when a requirement check fails.
            this.advisorDefinition = (AdvisorDefinition)this.Definition;
        }

        public override void Show()
        {
            buildingsScroller.Activate(true);
        }

        protected override void PropertiesUpdated(BuildMenuProperties newProperties)
        {
            if (balancingData == default(uiElementType))
            {
                return;
            }

            // Current means "keep the tab that is already shown". The incoming properties object
            // is changed in place so that it holds the real tab.
            if (newProperties.Tab == BuildMenuCategoryType.Current)
            {
                newProperties.Tab = this.currentTabId;
            }

            // Hiding the panel on a tab change keeps the previous tab's building details from
            // staying visible next to the new list.
            if (this.currentTabId != newProperties.Tab)
            {
                buildingInfoView.SetActive(false);
            }

            this.currentTabId = newProperties.Tab;

            this.ShowBuildings(newProperties.PreselectedBuildingId);
        }

        /// <summary>
        /// Emptying the cache here forces the lists to be regenerated from current game state on
        /// the next properties update.
        /// </summary>
        public override void Hide()
        {
            buildingsScroller.Activate(false);
            cachedBuildingData.Clear();
            buildingsScroller.ClearData();
        }

        public override void Unload()
        {
            goldCost.ButtonClicked -= OnBuyWithGoldClicked;
            dollarCost.ButtonClicked -= OnBuyWithDollarClicked;
            infoBtn.onClick.RemoveListener(this.OnInfoButtonClicked);
            storageButton.onClick.RemoveListener(OnStorageButtonClicked);
        }

        #endregion

        /// <summary>
        /// Does nothing while no building is selected in the scroller.
        /// </summary>
        private void OnInfoButtonClicked()
        {
            if (buildingsScroller.SelectedBuilding != null)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildingInfoDialogIdentifier,
                    new BuildingInfoProperties { BuildingId = buildingsScroller.SelectedBuilding.Id }));
            }
        }

        /// <summary>
        /// Both buy views are hidden first. Only OnBuildingSelected shows them again, and only for
        /// a building that has no stored copies and has not reached its limit.
        /// </summary>
        private void ShowBuildings(int preselectedBuildingId)
        {
            buyGoldView.SetActive(false);
            buyDollarView.SetActive(false);
            if (!this.cachedBuildingData.TryGetValue(this.currentTabId, out List<BuildingVO> buildingVOs))
            {
                buildingVOs = this.GenerateBuildingData();
                this.cachedBuildingData.Add(this.currentTabId, buildingVOs);
            }
            buildingsScroller.Reset();

            // -1 means there is no preselection. It also stays -1 when the id is not in this tab's
            // list. For example, ids [5, 8, 12] with a preselected 8 give index 1.
            int selectedIndex = -1;
            if (preselectedBuildingId != -1)
            {
                for (int i = 0; i < buildingVOs.Count; i++)
                {
                    if (buildingVOs[i].Id == preselectedBuildingId)
                    {
                        selectedIndex = i;
                        break;
                    }
                }
            }

            buildingsScroller.SetData(buildingVOs, selectedIndex);

            // A preselected id is passed to SelectItem even if it was not found in the list.
            // Without a preselection the first building is selected, and an empty list selects
            // nothing.
            if (preselectedBuildingId != -1)
            {
                buildingsScroller.SelectItem(preselectedBuildingId);
            }
            else if (buildingVOs.Count > 0)
            {
                buildingsScroller.SelectItem(buildingVOs[0].Id);
            }
        }

        #region Load building data

        /// <summary>
        /// Looks up the balancing category whose Id equals the numeric value of the current tab,
        /// and the first match wins. The result keeps the category's order, minus the buildings
        /// that are filtered out.
        /// </summary>
        private List<BuildingVO> GenerateBuildingData()
        {
            buildingItemType[] buildingItems = null;
            for (int i = 0; i < this.balancingData.category.Length; i++)
            {
                if (this.balancingData.category[i].Id == (int)this.currentTabId)
                {
                    buildingItems = this.balancingData.category[i].buildingItem;
                    break;
                }
            }

            // When no category matches, an empty list is returned and cached like any other
            // result.
            if (buildingItems == null)
            {
                return new List<BuildingVO>();
            }

            List<BuildingVO> buildingVOs = new List<BuildingVO>(buildingItems.Length);

            var currentFarmType = FarmService.CurrentFarm.FarmType;
            for (int i = 0; i < buildingItems.Length; i++)
            {
                buildingItemType buildingItem = buildingItems[i];

                buildingType building =
                        BalancingDataService.GetBalancingData<buildingType>(buildingItem.buildingId);

                // A building with a farm id appears only on the farm of that type. A building
                // without one appears only on the main farm, so other farms list only buildings
                // tied to them.
                if (building.farmIdSpecified)
                {
                    if (building.farmId != (int)currentFarmType)
                        continue;
                }
                else if (currentFarmType != FarmsType.MainFarm)
                {
                    continue;
                }

                BuildingVO buildingVO = CreateBuildingVO(building);

                buildingVOs.Add(buildingVO);
            }

            return buildingVOs;
        }

        /// <summary>
        /// Starts from the first stage. If copies are in storage, the highest stored stage is used
        /// instead, so the level, costs and values shown are those of that stage.
        /// </summary>
        private static BuildingVO CreateBuildingVO(buildingType building)
        {
            var stageType = building.stage[0];
            // The amount BuildingService reports for this building on the current farm. It is used
            // as an index into the per-instance levels and, in OnBuildingSelected, compared with
            // the cap.
            var maxAmount = BuildingService.GetBuildingAmout(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, building.Id);
            var buildingStorageAmount = BuildingStorageService.GetStorageAmount(building.Id);
            if (buildingStorageAmount > 0)
            {
                var stage = BuildingStorageService.GetHighestStage(building.id);
                stageType = building.GetStageType(stage);
            }
            int requiredPlayerLevel;
            // Per-instance levels are indexed by the amount already built. With 2 built and
            // maxAmount 5 the entry at [2] applies, and with 5 or more built the entry at
            // [maxAmount-1] applies. Without that table the stage's own required level is used.
            if (building.reqLevelPerInstance != null && building.reqLevelPerInstance.Length > 0)
            {
                requiredPlayerLevel = maxAmount >= building.maxAmount ? building.reqLevelPerInstance[building.maxAmount - 1].requiredPlayerLevel : building.reqLevelPerInstance[maxAmount].requiredPlayerLevel;
            }
            else
            {
                requiredPlayerLevel = stageType.requPlayerLevel;
            }

            // Construction buffs for this building's group on the current farm scale the stage's
            // xp and build time before they are shown.
            GameBuff xpMultiplier = BuffService.GetGameBuff(BuffContextType.Construction, BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType, building, BuffTargetType.Xp);
            GameBuff constructionTimeMultiplier = BuffService.GetGameBuff(BuffContextType.Construction, BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType, building, BuffTargetType.Time);

            BuildingVO buildingVO = new BuildingVO
            {
                Id = building.Id,
                Level = stageType.level,
                Name = building.name,
                LocaKey = building.locaKey,
                StandardCosts = GetBuffedBuildingCosts(stageType, false),
                PremiumCosts = GetBuffedBuildingCosts(stageType, true),
                RequiredPlayerLevel = requiredPlayerLevel,
                ConstructionTime = constructionTimeMultiplier.ApplyTo(stageType.constructionTime),
                Xp = xpMultiplier.ApplyTo(stageType.xp.amount),
                Workers = stageType.workers,
                Happiness = stageType.happiness,
                StorageCapacity = stageType.storageCapacity,
                IsSelected = false,
                IsBackgroundColorDefined = !string.IsNullOrEmpty(building.backgroundColor),
                BackgroundColorName = building.backgroundColor,
                BadgeName = building.badgeName,
                IsPremium = building.isPremium,
            };
            // MinAmount first takes the stored count. For a capped building it becomes built plus
            // stored, so 2 built, 1 stored and maxAmount 5 give MinAmount 3 and MaxAmount 5.
            if (buildingStorageAmount > 0)
            {
                buildingVO.MinAmount = buildingStorageAmount;
            }
            // MaxAmount is set only when a cap is specified and is not 999. OnBuildingSelected
            // checks the limit only when MaxAmount is above zero.
            if (building.maxAmountSpecified && building.maxAmount != 999)
            {
                buildingVO.MinAmount = maxAmount + buildingStorageAmount;
                buildingVO.MaxAmount = building.maxAmount;
            }

            return buildingVO;
        }

        /// <summary>
        /// Builds new cost entries: each amount goes through the Cost buff of its resource, and
        /// amount and resource are marked as specified. The stage's own cost arrays are left
        /// unchanged.
        /// </summary>
        private static costType[] GetBuffedBuildingCosts(stageType buildingStage, bool premiumCosts)
        {
            var costs = premiumCosts
                ? buildingStage.premium.cost
                : buildingStage.standard.cost;

            List<costType> materialCosts = new List<costType>(costs.Length);
            for (int i = 0; i < costs.Length; i++)
            {
                var cost = costs[i];
                GameBuff buildingBuff = BuffService.GetGameBuff(BuffContextType.Construction, BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType, BuffTargetType.Cost, cost.resourceId);
                materialCosts.Add(new costType
                {
                    amount = buildingBuff.ApplyTo(cost.amount),
                    amountSpecified = true,
                    resourceId = cost.resourceId,
                    resourceIdSpecified = true,
                    type = cost.type
                });
            }

            return materialCosts.ToArray();
        }

        #endregion Load building data

        /// <summary>
        /// Exactly one of three states is set up here. Stored copies take priority and show the
        /// storage button. A reached limit shows only the limit notice. Otherwise the buy views and
        /// requirements are shown.
        /// </summary>
        private void OnBuildingSelected(BuildingVO buildingVO)
        {
            var buildingStorageAmount = BuildingStorageService.GetStorageAmount(buildingVO.Id);
            if (buildingStorageAmount > 0)
            {
                buyContainer.SetActive(true);
                requirementsObject.SetActive(false);
                maxLimitReachedContainer.SetActive(false);
                buyDollarView.SetActive(false);
                buyGoldView.SetActive(false);
                storageButton.gameObject.SetActive(true);
            }
            else if (buildingVO.MaxAmount > 0 && BuildingService.GetBuildingAmout(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, buildingVO.Id) >= buildingVO.MaxAmount)
            {
                buyContainer.SetActive(false);
                requirementsObject.SetActive(false);
                maxLimitReachedContainer.SetActive(true);
            }
            else
            {
                buyContainer.SetActive(true);
                requirementsObject.SetActive(true);
                maxLimitReachedContainer.SetActive(false);

                // Only the first entry of each cost array is displayed. -1 marks that there is
                // nothing to display. Standard costs feed the dollar widget and premium costs feed
                // the gold widget.
                int stdResourceAmount = buildingVO.StandardCosts.Length > 0 && buildingVO.StandardCosts[0].amountSpecified
                    ? buildingVO.StandardCosts[0].amount
                    : -1;
                int premResourceAmount = buildingVO.PremiumCosts.Length > 0 && buildingVO.PremiumCosts[0].amountSpecified
                    ? buildingVO.PremiumCosts[0].amount
                    : -1;

                // A missing cost swaps the buy view for its deco object. For example, empty
                // premium costs show the gold deco instead of the gold button.
                if (stdResourceAmount > -1)
                {
                    buyDollarView.SetActive(true);
                    buyDollarViewDeco.SetActive(false);
                    dollarCost.Setup(buildingVO.StandardCosts[0].resourceId, stdResourceAmount);
                }
                else
                {
                    buyDollarView.SetActive(false);
                    buyDollarViewDeco.SetActive(true);
                }

                if (premResourceAmount > -1)
                {
                    buyGoldView.SetActive(true);
                    buyGoldViewDeco.SetActive(false);
                    goldCost.Setup(buildingVO.PremiumCosts[0].resourceId, premResourceAmount);
                }
                else
                {
                    buyGoldView.SetActive(false);
                    buyGoldViewDeco.SetActive(true);
                }

                storageButton.gameObject.SetActive(false);

                this.SetupRequirementsWidget(buildingVO);
            }

            // Attributes, the preview and the panel visibility are set in every one of the three
            // states.
            this.SetupBuildingAttributes(buildingVO);
            //Setup Preview
            this.ShowPreviewBuilding(buildingVO);

            buildingInfoView.SetActive(true);
        }

        private void ShowPreviewBuilding(BuildingVO buildingVO)
        {
            buildingType building = BalancingDataService.GetBalancingData<buildingType>(buildingVO.Id);

            //Setup Preview
            preview.Setup(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingVO.Id, buildingVO.Level));
            buildingName.text = buildingVO.LocaKey.Localize();
            // Joins the two extents with an x, so extents 2 and 3 show as "2x3".
            sizeValue.text = new StringBuilder().Append(building.xExtent).Append("x").Append(building.yExtent).ToString();
            shineOnInfoPanel.SetActive(buildingVO.IsPremium);
            coloredInfoBackground.Enable(buildingVO.IsBackgroundColorDefined);
            // The sprite is loaded asynchronously. Until the Then callback runs, the image keeps
            // the sprite it already had.
            if (buildingVO.IsBackgroundColorDefined)
            {
                var key = FarmAssetConfiguration.GetResourceInnerContainerSprite(buildingVO.BackgroundColorName);
                AssetBundleService.Get<Sprite>(key).Then((sprite) =>
                {
                    coloredInfoBackground.sprite = sprite;
                });
            }
        }

        /// <summary>
        /// Uses fixed slots: 0 is workers, 1 is player level, and 2 is always hidden, so the widget
        /// array needs at least three entries.
        /// </summary>
        private void SetupRequirementsWidget(BuildingVO buildingVO)
        {
            bool hasRequirements = false;

            // Workers
            if (buildingVO.Workers < 0)
            {
                // A negative Workers value is a demand. For example, -3 is met when at least 3
                // workers are free, and the text shows free workers against needed workers.
                bool requirementsMet = Mathf.Abs(buildingVO.Workers) <= FarmService.CurrentFarm.FreeWorkers;
                this.SetupRequirementWidget(
                    0,
                    requirementsMet,
                    "WorkersIcn",
                    "value_proportional_value".Localize(FarmService.CurrentFarm.FreeWorkers,
                        Mathf.Abs(buildingVO.Workers)));
                hasRequirements = true;
            }
            else
            {
                this.requirementsWidget[0].SetActive(false);
            }

            // Required Player Level
            if (buildingVO.RequiredPlayerLevel > 0)
            {
                // Met when the player's level is at least the required level.
                bool requirementsMet = PlayerService.MyPlayer.Level >= buildingVO.RequiredPlayerLevel;
                this.SetupRequirementWidget(1, requirementsMet, "XpIcn",
                    "stageX".Localize(buildingVO.RequiredPlayerLevel));
                hasRequirements = true;
            }
            else
            {
                this.requirementsWidget[1].SetActive(false);
            }

            // Next building
            this.requirementsWidget[2].SetActive(false);

            // The whole requirements block is hidden when neither the worker nor the level
            // requirement applies.
            requirementsObject.SetActive(hasRequirements);
        }

        /// <summary>
        /// The met flag picks the positive or negative colour for the text and is also passed on to
        /// the widget.
        /// </summary>
        private void SetupRequirementWidget(int index, bool requirementsMet, string icon, string display)
        {
            Color color = requirementsMet
                ? Configurations.FarmAssetConfiguration.PositiveColor
                : Configurations.FarmAssetConfiguration.NegativeColor;

            var attributeDisplayVO = new AttributeDisplayVO
            {
                IconAssetName = icon,
                DisplayedValue = display,
                TextColor = color
            };

            this.requirementsWidget[index].Setup(attributeDisplayVO, requirementsMet);
        }

        private void SetupBuildingAttributes(BuildingVO buildingVO)
        {
            // The attributes depend on the building id read as BuildingsType, the selected level,
            // and whether copies of exactly that level are in storage.
            var attributeDisplayVOs = BuildingAttributeHelper.GetConstructionAttributes((BuildingsType)buildingVO.Id, buildingVO.Level, BuildingStorageService.GetStorageAmount(buildingVO.Id, buildingVO.Level) > 0);
            if (attributeDisplayVOs.Length > 0)
            {
                attributeView.SetActive(true);
                // add new attributes
                int attributeCount = 0;
                // Each attribute fills the widget at the same index, so the serialized array must
                // be at least as long as the list returned above.
                for (; attributeCount < attributeDisplayVOs.Length; attributeCount++)
                {
                    this.buildingAttributes[attributeCount].Setup(attributeDisplayVOs[attributeCount].IconAssetName, attributeDisplayVOs[attributeCount].DisplayedValue);
                }

                // hide all widgets that are not used
                HideUnusedSlots(attributeCount, this.buildingAttributes);
            }
            else
            {
                attributeView.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the widgets from startIndex to the end. A startIndex at or past Count hides none.
        /// </summary>
        private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array)
        {
            for (int i = startIndex; i < array.Count; i++)
            {
                array[i].SetActive(false);
            }
        }

        /// <summary>
        /// A gold purchase pays the premium costs and places the building with Rubies.
        /// </summary>
        private void OnBuyWithGoldClicked()
        {
            this.HandleBuy(true);
        }

        /// <summary>
        /// A dollar purchase pays the standard costs and places the building with Coins.
        /// </summary>
        private void OnBuyWithDollarClicked()
        {
            this.HandleBuy(false);
        }

        /// <summary>
        /// Starts placement of a stored copy at the selected level with no payment resource, then
        /// closes the menu.
        /// </summary>
        private void OnStorageButtonClicked()
        {
            BuildingVO selectedBuilding = buildingsScroller.SelectedBuilding;
            if (selectedBuilding == null)
            {
                GGLog.LogError("Deco storage with none selected building.", LogMessageType.UserInterface);
                return;
            }

            PlacementService.SetBuildingType(
                BalancingDataService.GetBalancingData<buildingType>(selectedBuilding.Id), selectedBuilding.Level,
                ResourcesType.None);

            FarmStateService.GoToPlacementState();

            UIService.CloseDialog(ScreenIdentifierType.BuildMenuDialogIdentifier);
        }

        /// <summary>
        /// The steps run in order: requirements, then resources, then PlaceBuilding. Any failed
        /// step stops the chain.
        /// </summary>
        private void HandleBuy(bool withGold)
        {
            BuildingVO selectedBuilding = buildingsScroller.SelectedBuilding;
            if (selectedBuilding == null)
            {
                GGLog.LogError("Got Gold buy with none selected building.", LogMessageType.UserInterface);
                return;
            }

            buildingType buildingType = BalancingDataService.GetBalancingData<buildingType>(selectedBuilding.Id);

            var buildingRequirementsChecker = BuildingRequirementsCheckerService.CheckBuildingRequirements(buildingType, selectedBuilding.Level, withGold);
            // A non-null result means a requirement failed. The advisor dialog shows the result's
            // help title and text, using the layout from the dialog definition.
            if (buildingRequirementsChecker != null)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.AdvisorDialogIdentifier,
                    new AdvisorProperties
                    {
                        Anchor = advisorDefinition.BuildMenuAdvisorDialogSetup.Anchor,
                        AnchoredPosition = advisorDefinition.BuildMenuAdvisorDialogSetup.AnchoredPosition,
                        Size = advisorDefinition.BuildMenuAdvisorDialogSetup.Size,
                        PointerDirection = advisorDefinition.BuildMenuAdvisorDialogSetup.PointerDirection,
                        InputDelay = advisorDefinition.BuildMenuAdvisorDialogSetup.InputDelay,

                        Advisor = new AdvisorTechingVO
                        {
                            AdvisorPicName = advisorDefinition.BuildMenuAdvisorDialogSetup.CharacterName,
                            ContentText = buildingRequirementsChecker.HelpText,
                            HeaderText = buildingRequirementsChecker.HelpTitle
                        },
                        ShowMeType = buildingRequirementsChecker.ShowMeType
                    }));
                return;
            }

            // The costs checked here are recomputed from balancing data at the selected level with
            // the Farm buff hierarchy. They are not taken from the VO.
            stageType stageType = buildingType.GetStageType(selectedBuilding.Level);

            List<costType> costs = new List<costType>();

            costType[] tempCosts = withGold ? stageType.premium.cost : stageType.standard.cost;

            foreach (costType cost in tempCosts)
            {
                costs.Add(BuffService.GenerateBuffedCostType(BuffContextType.Construction, BuffHierarchyType.Farm, FarmService.CurrentFarmType, BuffTargetType.Cost, cost));
            }

            // The success callback reads the scroller's selection at the moment it runs, not the
            // selectedBuilding captured above.
            ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(costs, PlayerInventoryService.InventoryProvider)
                .WithSuccessCallback(() => PlaceBuilding(withGold, buildingsScroller.SelectedBuilding)));
        }

        /// <summary>
        /// withGold picks the payment resource for placement: Rubies for gold, Coins otherwise.
        /// </summary>
        private static void ExecutePlacing(bool withGold, BuildingVO selectedBuilding)
        {
            PlacementService.SetBuildingType(
                BalancingDataService.GetBalancingData<buildingType>(selectedBuilding.Id), selectedBuilding.Level,
                withGold ? ResourcesType.Rubies : ResourcesType.Coins);

            FarmStateService.GoToPlacementState();
        }

        /// <summary>
        /// When another construction is running, the menu closes and a quick-skip dialog opens, and
        /// placement follows only through its success action. Otherwise the menu closes and
        /// placement starts at once.
        /// </summary>
        private static void PlaceBuilding(bool withGold, BuildingVO selectedBuilding)
        {
            if (BuildingRequirementsCheckerService.CheckForOtherConstructions() != null)
            {
                var constructionData = BuildingService.GetCurrentConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType);
                UIService.CloseDialog(ScreenIdentifierType.BuildMenuDialogIdentifier);
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.QuickSkipDialogIdentifier,
                    new QuickSkipProperties
                    {
                        Construction = constructionData,
                        SuccessSkipAction = () => ExecutePlacing(withGold, selectedBuilding),
                    }));
            }
            else
            {
                UIService.CloseDialog(ScreenIdentifierType.BuildMenuDialogIdentifier);
                ExecutePlacing(withGold, selectedBuilding);
            }
        }
    }
}
