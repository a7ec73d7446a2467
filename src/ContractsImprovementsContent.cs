/*
 * Dialog tab that lists market improvements and shows the selected one in a side panel.
 * PropertiesUpdated builds a cached list of cell data from balancing data, rebuilding it when it
 * is more than 10 seconds old, and picks which item to select. Clicks fill the side widget's
 * shared dataLink, and buying checks costs before sending a server action. While shown, the tab
 * listens to MarketImprovementsUpdated to refresh levels. Load must run before PropertiesUpdated,
 * since it sets the definition that supplies the cell backgrounds.
 */
using System.Collections.Generic;
using Core;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using JetBrains.Annotations;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ContractsImprovementsContent : ADialogContent<ContractDialogProperties>
    {
        [SerializeField] private ImprovementsCellController improvementsListController = null;

        [Header("Info Area")]
        [SerializeField] private ImprovementSideWidget improvementSideWidget = null;

        private List<ImprovementCellVO> cachedData;
        private float cachedDataTimestamp;
        /// <summary>
        /// Shared data object returned by the side widget's Init; its fields are filled in and then
        /// UpdateView draws them.
        /// </summary>
        private ImprovementSideWidget.DataLinkVO dataLink;
        /// <summary>
        /// The improvement and level shown in the panel are remembered so OnBuyClicked can find the
        /// next level's cost.
        /// </summary>
        private marketImprovementType currentDisplayedImprovement;
        private int currentDisplayedImprovementLevel;
        private ContractsImprovementDefinition contractsImprovementDefinition;
        public override void Load()
        {
            improvementsListController.Init(OnItemClicked);
            dataLink = improvementSideWidget.Init(OnBuyClicked);
            // The assigned Definition must be a ContractsImprovementDefinition, or this cast
            // throws.
            contractsImprovementDefinition = (ContractsImprovementDefinition)Definition;
        }

        public override void Show()
        {
            // The subscription added in Show is removed in Hide, so updates only reach this tab
            // while it is visible.
            MarketService.MarketImprovementsUpdated += OnContractsImprovementsUpdated;
            improvementsListController.Activate(true);
        }

        public override void Hide()
        {
            MarketService.MarketImprovementsUpdated -= OnContractsImprovementsUpdated;
            improvementsListController.Activate(false);
        }

        public override void Unload()
        {
            improvementSideWidget.Dispose();
            cachedData = null;
        }

        private void OnItemClicked(int improvementId, int level)
        {
            UpdateSidePanel(improvementId, level);
        }

        /// <summary>
        /// improvementLevel counts purchased levels, so level[improvementLevel - 1] is the current
        /// entry and level[improvementLevel] the next. Example: at level 2 of 5, the panel shows
        /// level[1] as the current buff and level[2] as the next. An unknown id leaves the panel
        /// unchanged.
        /// </summary>
        private void UpdateSidePanel(int improvementId, int improvementLevel)
        {
            marketImprovementType improvementType = BalancingDataService.GetBalancingData<marketImprovementType>(improvementId);

            if (improvementType == null)
            {
                return;
            }

            currentDisplayedImprovement = improvementType;
            currentDisplayedImprovementLevel = improvementLevel;

            dataLink.TitleText = Localize.Text(improvementType.locaKeyTitle) + " " + Localize.Text("value_proportional_value", improvementLevel, improvementType.level.Length);
            dataLink.DescText = Localize.Text(improvementType.locaKeyDesc);
            dataLink.IconName = improvementType.icon;
            dataLink.CurrentLevel = improvementLevel;
            dataLink.MaxLevel = improvementType.level.Length;

            // At max level only the current buff is filled in, and no next-level data is set.
            if (improvementLevel == improvementType.level.Length) // max level reached
            {
                marketImprovementLevelType levelType = improvementType.level[improvementLevel - 1];
                dataLink.CurrentBuffValueText = GetBuffValueText(levelType);
            }
            else
            {
                // Level 0 has no current entry, so the current buff is shown as an addition of 0.
                if (improvementLevel == 0)
                {
                    dataLink.CurrentBuffValueText = Localize.Text("value_nominal_add", 0);
                }
                else
                {
                    marketImprovementLevelType currentLevelType = improvementType.level[improvementLevel - 1];
                    dataLink.CurrentBuffValueText = GetBuffValueText(currentLevelType);
                }
                
                marketImprovementLevelType levelType = improvementType.level[improvementLevel];

                dataLink.RequiredBuildingLevel = levelType.unlockRequirement.stageLevel;
                dataLink.CurrentBuildingLevel = MarketService.MarketLevel;

                // The next buff and its costs are filled in only when the market level meets the
                // stage requirement; the required and current building levels are set either way.
                if (levelType.unlockRequirement.stageLevel <= MarketService.MarketLevel)
                {
                    dataLink.NextBuffValueText = GetBuffValueText(levelType);
                    dataLink.NextLevelCosts = levelType.cost;
                }
            }

            improvementSideWidget.UpdateView();
        }

        /// <summary>
        /// Uses the first field that is specified, in this order: a flat onTop value, then
        /// factorAddition shown as a percentage, then slotBonus. If none is specified, it returns
        /// an empty string.
        /// </summary>
        private static string GetBuffValueText(marketImprovementLevelType improvementLevelType)
        {
            if (improvementLevelType.onTopSpecified)
            {
                return Localize.Text("value_nominal_add", improvementLevelType.onTop);
            }
            
            if (improvementLevelType.factorAdditionSpecified)
            {
                return Localize.Text("value_nominal_add", Localize.Percentage(improvementLevelType.factorAddition));
            }
            
            return improvementLevelType.slotBonusSpecified
                ? Localize.Text("value_nominal_add", improvementLevelType.slotBonus) 
                : string.Empty;
        }

        /// <summary>
        /// When an upgrade is needed it opens the contracts dialog. Otherwise it checks the next
        /// level's cost against the player's inventory and buys only if the check succeeds.
        /// </summary>
        [UsedImplicitly]
        private void OnBuyClicked(bool upgradeNeeded)
        {
          if(upgradeNeeded)
          {
              MarketService.OpenContractsDialog();
          }
          else
          {
              marketImprovementLevelType levelType = currentDisplayedImprovement.level[currentDisplayedImprovementLevel];
              ResourceCheckerService.CheckResourceRequirements(
                  new ResourceRequirementsParameters(levelType.cost, PlayerInventoryService.InventoryProvider)
                      .WithSuccessCallback(ProceedWithBuying));
          }
        }

        /// <summary>
        /// The buy button stays disabled until the server answers, and either callback turns it
        /// back on.
        /// </summary>
        private void ProceedWithBuying()
        {
            improvementSideWidget.BuyButtonEnalbed = false;
            BuyMarketImprovementServerAction.Send(
                currentDisplayedImprovement.id, 
                BuySuccessCallback, 
                BuyFailedCallback);
        }

        private void BuyFailedCallback(StatusCode statusCode)
        {
            improvementSideWidget.BuyButtonEnalbed = true;
        }

        private void BuySuccessCallback()
        {
            improvementSideWidget.BuyButtonEnalbed = true;
        }

        /// <summary>
        /// Refreshes each cached level from MarketService and marks only the changed entries for
        /// redraw; if the selected improvement changed, the side panel is redrawn too. Visible
        /// cells are refreshed even when no cache exists.
        /// </summary>
        private void OnContractsImprovementsUpdated()
        {
            if (cachedData != null)
            {
                for (int i = 0; i < cachedData.Count; i++)
                {
                    ImprovementCellVO improvementCellVO = cachedData[i];
                    int cachedLevel = improvementCellVO.CurrentLevel;
                    improvementCellVO.CurrentLevel = MarketService.GetLevelOfImprovement(improvementCellVO.ImprovementId);

                    if (improvementCellVO.CurrentLevel != cachedLevel)
                    {
                        improvementCellVO.WasUpdated = true;
                        if (improvementCellVO.IsSelected)
                        {
                            UpdateSidePanel(improvementCellVO.ImprovementId, improvementCellVO.CurrentLevel);
                        }
                    }
                }
            }

            improvementsListController.RefreshActiveCellViews();
        }

        protected override void PropertiesUpdated(ContractDialogProperties newProperties)
        {
            // The cache is rebuilt when it is missing or older than 10 seconds of real time.
            // Example: built at 100 seconds, it is reused at 105 and rebuilt at 111.
            if (cachedData == null || cachedDataTimestamp + 10f < TimeUtil.RealTimeSinceStartup)
            {
                var improvementTypes = BalancingDataService.GetBalancingData<marketImprovementType>();
                cachedData = new List<ImprovementCellVO>(improvementTypes.Length);
                cachedDataTimestamp = TimeUtil.RealTimeSinceStartup;

                for (int i = 0; i < improvementTypes.Length; i++)
                {
                    var improvementType = improvementTypes[i];

                    // Improvements with no icon are skipped, so positions in cachedData need not
                    // match positions in the balancing array.
                    if (string.IsNullOrEmpty(improvementType.icon))
                    {
                        continue;
                    }

                    var vo = new ImprovementCellVO
                    {
                        ImprovementId = improvementType.id,
                        CurrentLevel = MarketService.GetLevelOfImprovement(improvementType.id),
                        MaxLevel = improvementType.level.Length,
                        IsSelected = false,
                        IconName = improvementType.icon,
                        EffectIconName = "PlusResearchIcn",
                        NormalBackgroundSprite = contractsImprovementDefinition.ImprovementNormalBackground,
                        CompletedBackgroundSprite = contractsImprovementDefinition.ImprovementCompletedBackground,
                    };
                    cachedData.Add(vo);
                }

                // After a rebuild the list is reset and loaded with no unlock indicator (-1).
                improvementsListController.Reset();
                improvementsListController.SetData(cachedData, -1);
            }

            // The current selection is kept only when it is the first cached item; in every other
            // case the list is reloaded and an item is preselected.
            if (improvementsListController.SelectedImprovement != null && improvementsListController.SelectedImprovement.ImprovementId == cachedData[0].ImprovementId)
            {
                UpdateSidePanel(improvementsListController.SelectedImprovement.ImprovementId, improvementsListController.SelectedImprovement.CurrentLevel);
            }
            else
            {
                int unlockableIndex = -1;

                // unlockableIndex is the position in cachedData of the preselected improvement id,
                // or -1 if there is none or it is not found.
                if (newProperties.PreselectionImprovement != MarketImprovementsType.None)
                {
                    for (int i = 0; i < cachedData.Count; i++)
                    {
                        var vo = cachedData[i];
                        if (vo.ImprovementId == (int) newProperties.PreselectionImprovement)
                        {
                            unlockableIndex = i;
                            break;
                        }
                    }
                }

                //Set new data
                improvementsListController.SetData(cachedData, unlockableIndex);

                if (newProperties.PreselectionImprovement != MarketImprovementsType.None)
                {
                    // SelectItem is given an improvement id rather than a list index, as the call
                    // below with cachedData[0].ImprovementId also shows.
                    improvementsListController.SelectItem((int) newProperties.PreselectionImprovement);
                }
                else if (cachedData.Count > 0)
                {
                    improvementsListController.SelectItem(cachedData[0].ImprovementId);
                }
            }
        }
    }
}
