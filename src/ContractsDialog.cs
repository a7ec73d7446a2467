/*
 * Contracts dialog for the market. It shows the market level and an XP bar, a tooltip with the XP
 * still needed, and tabs built from balancing categories. The tabs switch between two content
 * prefabs. DialogLoad caches the balancing data and the tooltip position. DialogShow subscribes to
 * feature-restriction and league-end events, and DialogHide unsubscribes from the same ones. The
 * improvement tab is greyed out with a localized reason while its feature is restricted.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class ContractsDialog : ADialogView<ContractDialogProperties>
    {
        [SerializeField]
        private Progressbar marketXpProgressbar;
        
        /// <summary>
        /// Offset passed to the tooltip service when the XP tooltip is dropped.
        /// </summary>
        [SerializeField]
        private int xpTooltipOffset = 50;

        [SerializeField]
        private TMP_Text marketLevelText;

        [SerializeField]
        private Button marketXpHitArea;

        [LocalizedString]
        [SerializeField]
        private string improvementsBlockedTextId;

        /// <summary>
        /// Taken once in DialogLoad, so the tooltip appears where the hit area was at load time.
        /// </summary>
        private Vector3 xpTooltipPos;
        private int xpTabbedCount;
        private outsideBuildingType balancingMarket;
        private TabSetupVO[] tabSetup;
        /// <summary>
        /// Stays -1 until GetTabSetup finds the improvement category; UpdateImprovementRestriction
        /// does nothing while it is -1.
        /// </summary>
        private int improvementTabIndex = -1;
        private uiElementType balancingData;

        protected override void DialogLoad()
        {
            this.balancingData =
                BalancingDataService.GetBalancingData<uiElementType>((int)UiDefinitionsType.MarketMenu);
            this.xpTooltipPos = this.marketXpHitArea.transform.position;
            this.balancingMarket = BalancingDataService.GetBalancingData<outsideBuildingType>((int)OutskirtsType.Market);

        }

        protected override void DialogShow()
        {
            contentWidget.ShowCurrentContent();
            marketXpHitArea.onClick.AddListener(OnMarketXpClicked);
            // UpdateImprovementRestriction runs before UpdateTabVisibility here because it calls
            // GetTabSetup, which builds tabSetup; UpdateTabVisibility indexes tabSetup directly.
            UpdateMarketXpAndLevel();
            UpdateImprovementRestriction();
            // Each subscription here must be matched in DialogHide; otherwise handlers stay
            // attached after the dialog is hidden.
            FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
            LeagueService.LeagueEventEnd += OnCompetitionEnd;
            this.UpdateTabVisibility();
        }

        protected override void DialogHide()
        {
            marketXpHitArea.onClick.RemoveListener(OnMarketXpClicked);
            FeatureRestrictionService.FeatureRestrictionChanged -= OnFeatureRestrictionChanged;
            LeagueService.LeagueEventEnd -= OnCompetitionEnd;
        }

        protected override void PropertiesUpdated(ContractDialogProperties newProperties)
        {

            int tabId = (int)newProperties.PreselectionTab;
            // Content is switched only when the frame accepts the tab; base properties are applied
            // either way.
            if (this.frame.Tabs.SwitchToTab(tabId))
            {
                this.OnTabSelected(tabId);
            }
            
            base.PropertiesUpdated(newProperties);
        }

        private void OnMarketXpClicked()
        {
            // The current level is used as the index of the next stage. With level 2,
            // stage[2].requiredXp 500 and XP 320, the tooltip shows 180; once the level reaches
            // the stage count it shows the max-level text.
            int nextLevelIndex = MarketService.MarketLevel;
            string tooltipText = nextLevelIndex >= this.balancingMarket.outsideBuildingStage.Length
                ? Localize.Text("maxLevelReached")
                : Localize.Text("floatingText_xplevelup",
                    Localize.Number(this.balancingMarket.outsideBuildingStage[nextLevelIndex].requiredXp - MarketService.MarketXp));

            TooltipService.DropTooltip(tooltipText, this.xpTooltipPos, FarmSpaceType.Screenspace, this.xpTooltipOffset);
        }

        private void UpdateMarketXpAndLevel() {
            int level = MarketService.MarketLevel;
            long xp = MarketService.MarketXp;
            this.marketLevelText.text = Localize.Number(level);

            // The bar runs from the previous stage's required XP to the next stage's, so it shows
            // progress within the current level.
            if (level < this.balancingMarket.outsideBuildingStage.Length)
            {
                this.marketXpProgressbar.SetProgress(xp,
                    this.balancingMarket.outsideBuildingStage[level].requiredXp,
                    this.balancingMarket.outsideBuildingStage[level - 1].requiredXp);
            }
            else
            {
                // At max level, passing XP as current, maximum and minimum shows a full bar.
                this.marketXpProgressbar.SetProgress(xp, xp, xp);
            }
        }

        protected override TabSetupVO[] GetTabSetup()
        {
            // Tabs are built once and reused; later calls only refresh their visibility.
            if (this.tabSetup == null)
            {
                var balancingCategories = this.balancingData.category;
                this.tabSetup = new TabSetupVO[balancingCategories.Length];

                for (int tabIndex = 0; tabIndex < balancingCategories.Length; tabIndex++)
                {
                    var tabBalancingData = balancingCategories[tabIndex];
                    if (tabBalancingData.Id == (int)MarketMenuCategoryType.MarketImprovement)
                    {
                        this.improvementTabIndex = tabIndex;
                    }

                    this.tabSetup[tabIndex] = new TabSetupVO
                    {
                        IconName = tabBalancingData.icon,
                        UniqueId = tabBalancingData.id,
                        Index = tabIndex,
                        TitleText = Localize.Text(tabBalancingData.locaKey)
                    };
                }
            }

            // Runs on every call, so each caller also pushes the visible state of all tabs to the
            // frame.
            this.UpdateTabVisibility();

            return this.tabSetup;
        }

        private void UpdateTabVisibility()
        {
            // Every tab is made visible and sent to the frame again; no category is hidden here.
            for (int index = 0; index < this.balancingData.category.Length; index++)
            {
                this.tabSetup[index].IsHidden = false;
                this.frame.Tabs.UpdateTab(this.tabSetup[index]);
            }
        }

        protected override void OnTabSelected(int tabId) {
            // The tab id is the category id, because GetTabSetup sets UniqueId from the category's
            // id.
            MarketMenuCategoryType categoryType = (MarketMenuCategoryType)tabId;
            SwitchContentByTabId(categoryType);

            // The content widget only receives the tab; PreselectionImprovement is left at its
            // default.
            var contractDialogProperties = new ContractDialogProperties { PreselectionTab = categoryType };
            contentWidget.UpdateProperties(contractDialogProperties);
        }

        private void SwitchContentByTabId(MarketMenuCategoryType categoryType) {
            switch (categoryType){
                // The improvement category shows contents[1] and every other category shows
                // contents[0], so the contents list needs at least two entries.
                case MarketMenuCategoryType.MarketImprovement:
                    contentWidget.DisplayContent(new ScreenIdentifier(this.contents[1].ContentPrefabName, "Default"));
                    break;
                default:
                    contentWidget.DisplayContent(new ScreenIdentifier(this.contents[0].ContentPrefabName, "Default"));
                    break;
            }   
        }

        private void OnFeatureRestrictionChanged(RestrictedFeature restrictedFeature, bool b)
        {
            this.UpdateImprovementRestriction();
        }

        /// <summary>
        /// The dialog closes itself when a league event ends.
        /// </summary>
        private void OnCompetitionEnd(LeagueEventData data)
        {
            UIService.CloseDialog(this.ScreenId);
        }

        private void UpdateImprovementRestriction()
        {
            TabSetupVO[] setup = this.GetTabSetup();
            if (this.improvementTabIndex == -1)
            {
                return;
            }

            TabSetupVO improvementTab = setup[this.improvementTabIndex];
            // While restricted, the tab stays visible but inactive, and its text includes the
            // level at which the restriction lifts.
            if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.ContractImprovements))
            {
                improvementTab.IsInactive = true;
                improvementTab.IsInactiveText = Localize.Text(this.improvementsBlockedTextId, FeatureRestrictionService.GetRestrictionLevel(RestrictedFeature.ContractImprovements));
            }
            else
            {
                improvementTab.IsInactive = false;
                improvementTab.IsInactiveText = null;
            }
            // The changed tab must be pushed to the frame, because the setup objects are not
            // watched.
            this.frame.Tabs.UpdateTab(improvementTab);
        }
    }
}
