/*
 * Lists the buildings held in the player's storage in a scrollable build menu, shows details of
 * the selected one and starts placing it on confirm. When properties arrive, ShowBuildings turns
 * the storage into one BuildingVO per stored building type and stage, sorted with the highest
 * happiness first, and hands them to the scroller. The scroller reports selections back through
 * OnBuildingSelected, which fills the info panel with attributes, preview, name, size and
 * background. Load and Unload pair the info button listener, and Show and Hide pair the confirm
 * listener.
 */
using UnityEngine;
using PELSALIA.AoK.Generated;
using TMPro;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class DecoStorageDialogContent : ADialogContent<BuildMenuProperties>
    {
        /// <summary>
        /// Holds one delegate instance, so every Sort call passes the same object rather than
        /// creating one from the method group.
        /// </summary>
        private static Comparison<BuildingVO> CompareDecoHappinessDelegate = CompareDecoHappiness;

        [Header("Build Menu")]
        [SerializeField]
        private BuildMenuBuildingsController buildingsScroller;

        [Header("Info Panel")]
        [SerializeField]
        private AttributeWidget[] buildingAttributes;

        [SerializeField]
        private PreviewImageWidget preview;
        [SerializeField]
        private GameObject buildingInfoView;
        [SerializeField]
        private TMP_Text buildingName;
        [SerializeField]
        private GameObject attributeView;
        [SerializeField]
        private Image coloredInfoBackground;
        [SerializeField]
        private GameObject shineOnInfoPanel;
        [SerializeField]
        private Button infoBtn;
        [SerializeField]
        private TMP_Text sizeValue;
        [SerializeField]
        private GameObject emptyStoragePanel;

        [SerializeField]
        private Button confirmButton;

        public override void Load()
        {
            // Registers OnBuildingSelected as the scroller's selection callback.
            buildingsScroller.Init(OnBuildingSelected);

            infoBtn.onClick.AddListener(OnInfoButtonClicked);
            
            // Stays hidden until ShowBuildings finds stored buildings or a selection fills the
            // panel.
            buildingInfoView.SetActive(false);
        }

        public override void Show()
        {
            // Added here and removed in Hide, so as long as Show and Hide alternate the button
            // keeps exactly one listener.
            confirmButton.onClick.AddListener(OnConfirmButtonClicked);

            buildingsScroller.Activate(true);
        }

        protected override void PropertiesUpdated(BuildMenuProperties newProperties)
        {
            ShowBuildings(newProperties.PreselectedBuildingId);
        }

        public override void Hide()
        {
            confirmButton.onClick.RemoveListener(OnConfirmButtonClicked);
            buildingsScroller.Activate(false);
        }

        public override void Unload()
        {
            infoBtn.onClick.RemoveListener(OnInfoButtonClicked);
        }

        private void OnInfoButtonClicked()
        {
            // Without a selection the button does nothing.
            if (buildingsScroller.SelectedBuilding != null)
            {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildingInfoDialogIdentifier, new BuildingInfoProperties
                {
                    BuildingId = buildingsScroller.SelectedBuilding.Id
                }, DialogPriority.Foreground));
            }
        }

        private void OnConfirmButtonClicked()
        {
            var selectedBuilding = buildingsScroller.SelectedBuilding;
            // Logs and returns instead of starting placement with no building.
            if (selectedBuilding == null)
            {
                GGLog.LogError("Deco storage with none selected building.", LogMessageType.UserInterface);
                return;
            }

            // Placement needs the balancing record for the type plus the stage level taken from
            // the selection; ResourcesType.None passes no resource.
            var balancingBuilding = BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.buildingType>(selectedBuilding.Id);
            PlacementService.SetBuildingType(balancingBuilding, selectedBuilding.Level, PELSALIA.AoK.Generated.Balancing.ResourcesType.None);
            // The building type is set before switching to the placement state, and the build menu
            // dialog is closed last.
            FarmStateService.GoToPlacementState();
            UIService.CloseDialog(ScreenIdentifierType.BuildMenuDialogIdentifier);
        }

        /// <summary>
        /// With an empty storage it shows the empty panel, disables scrolling and returns before
        /// touching the list. Otherwise it resets the scroller and looks up the list index of
        /// preselectedBuildingId. An index of -1 means no preselection, and it is also the result
        /// when the id is not in the list. It passes that index with the data, then selects the
        /// preselected id or, without one, the first entry, which has the highest happiness.
        /// </summary>
        private void ShowBuildings(int preselectedBuildingId)
        {
            var buildings = GenerateBuildingData();
            var selectIndex = -1;
            var noBuildings = buildings.Count <= 0;
            buildingInfoView.SetActive(!noBuildings);
            emptyStoragePanel.SetActive(noBuildings);
            buildingsScroller.EnableScroller(!noBuildings);
            if (noBuildings)
            {
                return;
            }

            buildingsScroller.Reset();

            // Only the first entry with a matching id is picked, so when one type is stored at
            // several stages, the stage that sorted first wins.
            if (preselectedBuildingId != -1)
            {
                for (var i = 0; i < buildings.Count; i++)
                {
                    if (buildings[i].Id == preselectedBuildingId)
                    {
                        selectIndex = i;
                        break;
                    }
                }
            }

            buildingsScroller.SetData(buildings, selectIndex);
            buildingsScroller.SelectItem(preselectedBuildingId != -1 ? preselectedBuildingId : buildings[0].Id);
        }

        /// <summary>
        /// The storage maps a building id to its stored stages, each stage level mapped to the
        /// value that becomes MinAmount. One BuildingVO is built per stage, so a type stored at two
        /// levels gives two entries. The initial capacity covers one per type, and the list grows
        /// past it when needed. Costs, requirements, workers, happiness and capacity come from the
        /// stage; name, colour, badge and premium flag come from the type.
        /// </summary>
        private static List<BuildingVO> GenerateBuildingData()
        {
            var storage = BuildingStorageService.GetStorage();

            var buildings = new List<BuildingVO>(storage.Count);

            // generate a BuildingVO for each building type and its stages
            foreach (var pair in storage)
            {
                var buildingId = pair.Key;
                var buildingVariants = pair.Value;

                var buildingType = BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.buildingType>(buildingId);
                foreach (var stagedBuildings in buildingVariants)
                {
                    var stageLevel = stagedBuildings.Key;

                    // get the stage by its level
                    var currentStage = buildingType.GetStageType(stageLevel);

                    // Construction buffs for this type on the current farm scale the stage's
                    // construction time and XP below, so the list carries buffed values.
                    var xpBuff = BuffService.GetGameBuff(BuffContextType.Construction, BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType, buildingType, BuffTargetType.Xp, 0, true);
                    var timeBuff = BuffService.GetGameBuff(BuffContextType.Construction, BuffHierarchyType.BuildingGroup, FarmService.CurrentFarmType, buildingType, BuffTargetType.Time, 0, true);

                    // create vo
                    var buildingVO = new BuildingVO
                    {
                        // identification
                        Id = buildingType.Id,
                        Level = currentStage.level,

                        // building infos
                        Name = buildingType.name,
                        LocaKey = buildingType.locaKey,
                        StandardCosts = currentStage.standard.cost,
                        PremiumCosts = currentStage.premium.cost,
                        RequiredPlayerLevel = currentStage.requPlayerLevel,
                        ConstructionTime = timeBuff.ApplyTo(currentStage.constructionTime),
                        Xp = xpBuff.ApplyTo(currentStage.xp.amount),
                        Workers = currentStage.workers,
                        Happiness = currentStage.happiness,
                        StorageCapacity = currentStage.storageCapacity,
                        IsSelected = false,
                        MinAmount = stagedBuildings.Value,
                        IsBackgroundColorDefined = !string.IsNullOrEmpty(buildingType.backgroundColor),
                        BackgroundColorName = buildingType.backgroundColor,
                        BadgeName = buildingType.badgeName,
                        IsPremium = buildingType.isPremium
                    };

                    // An unspecified maximum and a maximum of 999 both give MaxAmount 0; any other
                    // value is copied, so maxAmount 5 gives 5.
                    if (buildingType.maxAmountSpecified && buildingType.maxAmount != 999)
                    {
                        buildingVO.MaxAmount = buildingType.maxAmount;
                    }
                    else
                    {
                        buildingVO.MaxAmount = 0;
                    }

                    // add to list
                    buildings.Add(buildingVO);
                }
            }

            // order by deco happiness
            buildings.Sort(CompareDecoHappinessDelegate);

            return buildings;
        }

        /// <summary>
        /// Returns a negative value when x has more happiness, so the sort runs from highest to
        /// lowest. For example, x = 2 and y = 5 returns 3, which places x after y.
        /// </summary>
        private static int CompareDecoHappiness(BuildingVO x, BuildingVO y)
        {
            return y.Happiness - x.Happiness;
        }

        /// <summary>
        /// Called by the scroller on selection; fills the attributes and preview before the info
        /// view is shown.
        /// </summary>
        private void OnBuildingSelected(BuildingVO buildingVO)
        {
            SetupBuildingAttributes(buildingVO);
            ShowPreviewBuilding(buildingVO);
            buildingInfoView.SetActive(true);
        }

        private void ShowPreviewBuilding(BuildingVO buildingVO)
        {
            var buildingType = BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.buildingType>(buildingVO.Id);
            preview.Setup(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingVO.Id, buildingVO.Level));
            buildingName.text = Core.Localization.Localize.Text(buildingVO.LocaKey);
            // Footprint comes from the type, so xExtent 2 and yExtent 3 give "2x3".
            sizeValue.text = $"{buildingType.xExtent}x{buildingType.yExtent}";
            shineOnInfoPanel.SetActive(buildingVO.IsPremium);
            // The background image is enabled only for types with a colour name. Its sprite loads
            // asynchronously and is assigned only when the load completes, so the previous sprite
            // stays visible until then.
            coloredInfoBackground.Enable(buildingVO.IsBackgroundColorDefined);
            if (buildingVO.IsBackgroundColorDefined)
            {
                var path = FarmAssetConfiguration.GetResourceInnerContainerSprite(buildingVO.BackgroundColorName);
                AssetBundleService.Get<Sprite>(path).Then(sprite => coloredInfoBackground.sprite = sprite, null);
            }
        }

        private void SetupBuildingAttributes(BuildingVO buildingVO)
        {
            // Builds attribute rows for the type and stage; the last argument is true when at
            // least one such building at that level is in storage. The id is cast straight to the
            // BuildingsType enum, so building ids and enum values must match.
            var buildingAttributeDisplayVos = BuildingAttributeHelper.GetConstructionAttributes((PELSALIA.AoK.Generated.Balancing.BuildingsType)buildingVO.Id, buildingVO.Level, BuildingStorageService.GetStorageAmount(buildingVO.Id, buildingVO.Level) > 0);
            if (buildingAttributeDisplayVos.Length > 0)
            {
                attributeView.SetActive(true);
                int i;
                // Each returned attribute fills the widget at the same index, so
                // buildingAttributes needs at least as many slots as there are attributes.
                for (i = 0; i < buildingAttributeDisplayVos.Length; i++)
                {
                    buildingAttributes[i].Setup(buildingAttributeDisplayVos[i].IconAssetName, buildingAttributeDisplayVos[i].DisplayedValue, null, null);
                }

                // Here i equals the attribute count, so every later slot is hidden; 3 attributes
                // and 5 widgets hide slots 3 and 4.
                HideUnusedSlots(i, buildingAttributes);
            }
            else
            {
                // With no attributes, the whole attribute view is hidden instead.
                attributeView.SetActive(false);
            }
        }

        private static void HideUnusedSlots(int startIndex, IReadOnlyList<AttributeWidget> array)
        {
            for (var i = startIndex; i < array.Count; i++)
            {
                array[i].SetActive(false);
            }
        }
    }
}
