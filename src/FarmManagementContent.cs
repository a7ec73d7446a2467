/*
 * Drives the farm trading dialog content. It builds per-tab lists of good VOs from balancing data
 * and the player's inventory, passes the current tab's list to the goods scroller, and wires up
 * the side widget that buys or sells the selected good. Load must run first, because it gives the
 * side widget its slider-bounds and buyability callbacks and gives the scroller its selection
 * handler. PropertiesUpdated picks the tab, the selected good and the trade mode. While the
 * content is shown, inventory change events patch amounts in the cached VOs and refresh the
 * visible cell and the side panel. Buy and sell clicks end in server actions for the selected
 * good's resource type.
 */
using PELSALIA.AoK.Generated.Balancing;
using System;
using System.Linq;
using PELSALIA.AoK;
using UnityEngine;
using Core.Localization;

namespace PELSALIA.AoK
{
    public class FarmManagementContent : ADialogContent<FarmManagementDialogProperties>
    {
        [Header("FarmManagement")]
        [SerializeField] private FarmManagementGoodsController goodsScroller;
        [SerializeField] private FarmManagementSideWidget sideWidget;

        /// <summary>
        /// Lists of VOs keyed by tab id. Each list is built on the first visit to a tab and reused
        /// afterwards, so the VOs' amounts and selection flags persist across tab switches until
        /// Hide clears them.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<FarmManagementGoodVO>> cachedData = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<FarmManagementGoodVO>>();
        /// <summary>
        /// The list currently handed to the scroller; SwitchToTab always sets it to one of the
        /// cachedData values.
        /// </summary>
        private System.Collections.Generic.List<FarmManagementGoodVO> currentData;
        /// <summary>
        /// Once SwitchToTab has run this is never Current, because Current is resolved to this
        /// field's previous value.
        /// </summary>
        private FarmManagementTabType currentTab = FarmManagementTabType.Goods;
        /// <summary>
        /// Holds the category list that GetAllResourcesVOs searches by tab id.
        /// </summary>
        private uiElementType balancingData;

        public override void Load()
        {
            balancingData = BalancingDataService.GetBalancingData<uiElementType>(1);
            // The side widget calls back into this class for slider bounds and buyability, and
            // both callbacks read the scroller's current selection.
            sideWidget.Init(GetSliderValues, ResourceHasBuyableAmount);
            sideWidget.BuyClicked += OnBuyButtonClicked;
            sideWidget.SellClicked += OnSellButtonClicked;
            goodsScroller.Init(OnResourceSelected);
        }

        public override void Show()
        {
            // The subscription lasts only between Show and Hide; Hide removes it.
            PlayerInventoryService.ResourceValueChanged += OnResourceValueChanged;
        }

        protected override void PropertiesUpdated(FarmManagementDialogProperties newProperties)
        {
            // Current means keep the tab already shown, so no rebuild happens unless Hide dropped
            // its cached list.
            if (newProperties.Tab != FarmManagementTabType.Current || !cachedData.ContainsKey((int) currentTab))
            {
                SwitchToTab(newProperties.Tab);
            }

            // A nonzero preselected resource selects its cell. Otherwise the first cell is
            // selected, and an empty list leaves the selection empty.
            if ((int) newProperties.PreselectedResourceType != 0)
            {
                goodsScroller.SelectItem(newProperties.PreselectedResourceType);
            }
            else
            {
                goodsScroller.SelectItem(0);
            }

            // None is handled like Sell. In every case the side widget falls back to the other
            // mode when the good has no price for the preferred one.
            switch (newProperties.PreselectedTradeButton)
            {
                case FarmManagementTradeType.Buy:
                    sideWidget.SelectBuyModeIfPossible(true);
                    break;
                case FarmManagementTradeType.Sell:
                    sideWidget.SelectBuyModeIfPossible(false);
                    break;
                case FarmManagementTradeType.None:
                    sideWidget.SelectBuyModeIfPossible(false);
                    break;
            }
        }

        public override void Hide()
        {
            PlayerInventoryService.ResourceValueChanged -= OnResourceValueChanged;
            // Amounts in cached VOs are only kept current while subscribed, so the cache is
            // dropped on Hide. The next properties update rebuilds it from the inventory.
            cachedData.Clear();
        }

        public override void Unload()
        {
            sideWidget.Dispose();
        }

        /// <summary>
        /// Supplies bounds for the side widget's slider, using the selected cell and the widget's
        /// current mode. Buying allows 1 up to the buyable amount capped at 2350 and starts at the
        /// low end. Selling allows 1 up to everything sellable and starts at the top, e.g. 40
        /// sellable gives 1..40 starting at 40. With nothing to trade, both bounds are 0.
        /// </summary>
        private void GetSliderValues(out long min, out long max, out long start)
        {
            var resourceType = goodsScroller.SelectedCellData.ResourceType;
            if (sideWidget.IsCurrentlyInBuyMode)
            {
                var buyableAmount = ResourceCheckerService.GetBuyableResourceAmount(resourceType, false);
                min = buyableAmount == 0 ? 0 : 1;
                max = Math.Min(2350L, buyableAmount);
                start = min;
            }
            else
            {
                var amountSellable = ResourceCheckerService.GetSellableResourceAmount(resourceType);
                min = amountSellable == 0 ? 0 : 1;
                max = amountSellable;
                start = max;
            }
        }

        /// <summary>
        /// The side widget uses this to decide whether the buy button is interactable.
        /// </summary>
        private static bool ResourceHasBuyableAmount(ResourcesType resource)
        {
            return ResourceCheckerService.GetBuyableResourceAmount(resource, false) > 0;
        }

        /// <summary>
        /// Current resolves to the tab already shown. A reused cached list keeps its VOs, so every
        /// IsSelected flag is cleared before the scroller gets the list. Reset drops the scroller's
        /// previous selection so that the next SelectItem call fires the selection handler.
        /// </summary>
        private void SwitchToTab(FarmManagementTabType newTab)
        {
            if (newTab == FarmManagementTabType.Current)
            {
                newTab = currentTab;
            }

            currentTab = newTab;

            if (!cachedData.TryGetValue((int) newTab, out var data))
            {
                data = GetAllResourcesVOs(newTab);
                cachedData[(int) newTab] = data;
            }

            for (int i = 0; i < data.Count; i++)
            {
                data[i].IsSelected = false;
            }

            currentData = data;
            goodsScroller.Reset();
            goodsScroller.SetData(currentData, -1);
        }

        /// <summary>
        /// Finds the balancing category whose id equals the tab value and makes one VO per resource
        /// item in it. An unknown id logs a warning and falls back to the first category.
        /// </summary>
        private System.Collections.Generic.List<FarmManagementGoodVO> GetAllResourcesVOs(FarmManagementTabType newTab)
        {
            System.Collections.Generic.List<FarmManagementGoodVO> data = new System.Collections.Generic.List<FarmManagementGoodVO>();
            int newTabIndex = (int) newTab;

            categoryType category = null;
            foreach (var c in balancingData.category)
            {
                if (c.id == newTabIndex)
                {
                    category = c;
                    break;
                }
            }

            if (category == null)
            {
                GGLog.LogWarning("Can't find FarmManagementTab with id " + newTabIndex,
                    LogMessageType.UserInterface);
                category = balancingData.category[0];
            }

            foreach (var resource in category.resourceItem)
            {
                data.Add(GetResourcesVO(resource));
            }

            return data;
        }

        /// <summary>
        /// Snapshots the current inventory amount. A good counts as buyable or sellable only when
        /// its balancing price amount is above zero.
        /// </summary>
        private static FarmManagementGoodVO GetResourcesVO(resourceItemType resource)
        {
            var resourcesType = (ResourcesType) resource.resourceId;
            var amount = PlayerInventoryService.GetValue(resourcesType);
            var resourceData = BalancingDataService.GetBalancingData<resourceType>((int) resourcesType);

            var vo = new FarmManagementGoodVO()
            {
                Amount = amount,
                ResourceType = resourcesType,
                IsBuyable = resourceData.buyValue.amount > 0,
                IsSellable = resourceData.sellValue.amount > 0,
                PremiumType = resourceData.premiumType,
                Description1 = resource.locaKeyDesc1,
                Description2 = resource.locaKeyDesc2
            };

            return vo;
        }

        /// <summary>
        /// Amounts are written into the cached VOs even for tabs not currently shown, so a later
        /// tab switch shows current values without rebuilding the list.
        /// </summary>
        private void OnResourceValueChanged(ResourceChangeVO[] changedResources)
        {
            foreach (var changedResource in changedResources)
            {
                if (TryToFindCreatedVOForResource(changedResource.ResourceType, out var tab, out var vo))
                {
                    vo.Amount = changedResource.NewValue;

                    if (tab == this.currentTab)
                    {
                        if (vo.IsSameDataSet(goodsScroller.SelectedCellData))
                        {
                            // Update side widget for cell change
                            sideWidget.SetSelectedGoods(vo);
                            // Re-applying the current mode reruns the slider reset, so the bounds
                            // follow the new amount.
                            sideWidget.SelectBuyModeIfPossible(sideWidget.IsCurrentlyInBuyMode);
                        }

                        // Update the UI for the cell as the amount has changed
                        goodsScroller.UpdateEntry(vo);
                    }
                }
            }
        }

        /// <summary>
        /// Runs a linear search over every cached list and returns the first VO with that resource
        /// type. If a resource appears in several tabs, only the first one found is reported. When
        /// nothing matches, it returns Current with a null VO.
        /// </summary>
        private bool TryToFindCreatedVOForResource(ResourcesType type, out FarmManagementTabType tab,
            out FarmManagementGoodVO vo)
        {
            foreach (var pair in cachedData)
            {
                var voList = pair.Value;
                for (int i = 0; i < voList.Count; i++)
                {
                    if (voList[i].ResourceType == type)
                    {
                        tab = (FarmManagementTabType) pair.Key;
                        vo = voList[i];
                        return true;
                    }
                }
            }

            tab = FarmManagementTabType.Current;
            vo = null;
            return false;
        }

        /// <summary>
        /// The scroller calls this after marking a new cell selected. The mode is re-applied so the
        /// slider and icons match the new good.
        /// </summary>
        private void OnResourceSelected(FarmManagementGoodVO data)
        {
            sideWidget.SetSelectedGoods(data);
            sideWidget.SelectBuyModeIfPossible(sideWidget.IsCurrentlyInBuyMode);
            TooltipService.HideInfoBox(1f);
        }

        /// <summary>
        /// The total cost is the unit buy price times the slider amount, e.g. a price of 5 and 12
        /// units gives 60 of the price resource. The server action is sent only from the success
        /// callback of the requirement check.
        /// </summary>
        private void OnBuyButtonClicked(int amount)
        {
            var resourceData = BalancingDataService.GetBalancingData<resourceType>((int) goodsScroller.SelectedCellData.ResourceType);
            var cost = new costType()
            {
                resourceIdSpecified = true,
                amountSpecified = true,
                resourceId = resourceData.buyValue.resourceId,
                amount = resourceData.buyValue.amount * amount
            };
            var parameters = new ResourceRequirementsParameters(cost, PlayerInventoryService.InventoryProvider)
            .WithSuccessCallback(() => { BuyProducts(amount); });

            ResourceCheckerService.CheckResourceRequirements(parameters);
        }

        private void BuyProducts(int amount)
        {
            BuyProductsServerAction.Send(PlayerService.MyPlayerId, (int)goodsScroller.SelectedCellData.ResourceType, amount);
        }

        /// <summary>
        /// Selling sends the server action directly, without a requirement check.
        /// </summary>
        private void OnSellButtonClicked(int amount)
        {
            SellProductsServerAction.Send(PlayerService.MyPlayerId, (int)goodsScroller.SelectedCellData.ResourceType, amount, "FarmManagementDialog");
        }
    }
}
