/*
 * Build menu dialog whose category tabs come from the BuildMenu UI balancing entry. A properties
 * update or a tab click resolves a category id. That id switches the tab and the content panel,
 * toggles the storage counter and the currency bar, and fills the extra resource slots that the
 * BuildingMenuDefinition lists for that category. While the dialog is shown it listens for
 * inventory changes and refreshes the numbers in those slots.
 */
using System;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Localize = Core.Localization.Localize;
using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class BuildMenuDialog : ADialogView<BuildMenuProperties>
    {
        [SerializeField]
        private TMP_Text storageAmountText;

        [SerializeField]
        private GameObject additionalResourcesContainer;

        [SerializeField]
        private GameObject[] additionalResourcesAreas;

        [SerializeField]
        private TMP_Text[] additionalResourcesTexts;

        [SerializeField]
        private Image[] additionalResourcesImages;

        /// <summary>
        /// Holds the resource shown in each additional area slot, parallel to
        /// additionalResourcesAreas; None marks a hidden slot so change events skip it.
        /// </summary>
        private ResourcesType[] activeResources;

        private uiElementType balancingData;
            
        private TabSetupVO[] tabSetup;

        protected override void DialogLoad()
        {
            // Cached for GetTabForBuilding, which searches its categories for a preselected
            // building.
            balancingData = BalancingDataService.GetBalancingData<uiElementType>((int)UiDefinitionsType.BuildMenu);
            
            // Hidden until the Storage category is shown; SwitchContentByTabId toggles it after
            // that.
            storageAmountText.gameObject.SetActive(false);
            
            // Sized to the number of area slots here, so SetupAdditionalResources and
            // OnResourceValueChanged rely on DialogLoad having run first.
            activeResources = new ResourcesType[additionalResourcesAreas.Length];
        }

        protected override void DialogShow()
        {
            // Paired with the unsubscribe in DialogHide, so slot values update only while the
            // dialog is visible.
            PlayerInventoryService.ResourceValueChanged += OnResourceValueChanged;
        }

        protected override void DialogHide()
        {
            PlayerInventoryService.ResourceValueChanged -= OnResourceValueChanged;
        }

        protected override void PropertiesUpdated(BuildMenuProperties newProperties)
        {
            int targetTab;
            
            // A preselected building with ChooseAutomatically looks up the category that holds it
            // and writes that back into the properties. Current keeps the frame's active tab. Any
            // other value is used as the tab id directly.
            if (newProperties.PreselectedBuildingId != -1 &&
                newProperties.Tab == BuildMenuCategoryType.ChooseAutomatically)
            {
                // GetTabForBuilding returns -1 when no category lists the building, and that value
                // is then used as the tab id.
                targetTab = GetTabForBuilding(newProperties.PreselectedBuildingId);
                newProperties.Tab = (BuildMenuCategoryType)targetTab;
            }
            else if (newProperties.Tab == BuildMenuCategoryType.Current)
            {
                targetTab = frame.Tabs.CurrentTab;
            }
            else
            {
                targetTab = (int)newProperties.Tab;
            }

            UpdateTabVisibility();
            
            // When SwitchToTab reports false, the content widget is told to show its current
            // content instead.
            if (!frame.Tabs.SwitchToTab(targetTab))
            {
                contentWidget.ShowCurrentContent();
            }

            // Runs after the tab switch so the panel, storage counter and resource slots match the
            // resolved tab.
            SwitchContentByTabId(targetTab);

            base.PropertiesUpdated(newProperties);
        }

        /// <summary>
        /// Scans categories in balancing order, and the first category whose items contain the
        /// building supplies its Id.
        /// </summary>
        private int GetTabForBuilding(int buildingId)
        {
            for (var j = 0; j < balancingData.category.Length; j++)
            {
                var items = balancingData.category[j].buildingItem;

                for (var k = 0; k < items.Length; k++)
                {
                    if (items[k].buildingId == buildingId)
                    {
                        return balancingData.category[j].Id;
                    }
                }
            }

            return -1;
        }

        protected override TabSetupVO[] GetTabSetup()
        {
            // Built once and cached. Index is the category's position, UniqueId is its id, and the
            // title is localized when the cache is built.
            if (tabSetup == null)
            {
                var element = BalancingDataService.GetBalancingData<uiElementType>((int)UiDefinitionsType.BuildMenu);

                var elements = element.category;
                
                tabSetup = new TabSetupVO[elements.Length];
                
                for(var i = 0; i < elements.Length; i++)
                {
                    var categoryData = elements[i];
                    
                    tabSetup[i] = new TabSetupVO
                    {
                        IconName = categoryData.icon,
                        UniqueId = categoryData.id,
                        Index = i,
                        TitleText = Localize.Text(categoryData.locaKey)
                    };
                }
            }

            UpdateTabVisibility();

            return tabSetup;
        }

        private static void UpdateTabVisibility()
        {

        }

        protected override void OnTabSelected(int tabId)
        {
            SwitchContentByTabId(tabId);
            
            // Passes the clicked tab into the content widget's properties so its content follows
            // the tab.
            contentWidget.UpdateProperties(new BuildMenuProperties
            {
                Tab = (BuildMenuCategoryType)tabId,
            });
        }

        private void SwitchContentByTabId(int tabId)
        {
            var categoryType = (BuildMenuCategoryType)tabId;
            
            // Storage uses the second content entry and shows the storage counter, while every
            // other category uses the first. The currency bar appears only for the Buildings
            // category.
            var fullPanelIndex = categoryType == BuildMenuCategoryType.Storage ? 1 : 0;
            var fullPanelVisible = categoryType == BuildMenuCategoryType.Storage;
            var currenciesVisible = categoryType == BuildMenuCategoryType.Buildings;
            
            contentWidget.DisplayContent(new ScreenIdentifier(contents[fullPanelIndex].ContentPrefabName));

            if (fullPanelVisible)
            {
                // Fills the two-value text with the current storage amount and the temporary
                // storage limit from the balancing constants.
                storageAmountText.text = Localize.Text("value_proportional_value", 
                    BuildingStorageService.GetStorageAmount(), 
                    BalancingDataService.Constants.temporaryStorageLimit);
            }
            
            storageAmountText.gameObject.SetActive(fullPanelVisible);
            
            frame.SetCurrenciesVisibility(currenciesVisible);

            var definition = (BuildingMenuDefinition)Definition;
            // A null result means the definition has no entry for this category, so the whole
            // container is hidden.
            var additionalResources = definition.GetAdditionalResources(categoryType);

            if (additionalResources != null)
            {
                SetupAdditionalResources(additionalResources);
                additionalResourcesContainer.SetActive(true);
            }
            else
            {
                additionalResourcesContainer.SetActive(false);
            }
        }

        private void SetupAdditionalResources(params ResourcesType[] resources)
        {
            // Slots are filled in order up to the number of given resources. For example, with 3
            // areas and 2 resources, slots 0 and 1 show values and slot 2 is hidden and set to
            // None. Resources beyond the number of areas are not shown.
            for (var i=0; i< additionalResourcesAreas.Length; i++)
            {
                if (resources.Length > i)
                {
                    additionalResourcesAreas[i].SetActive(true);
                    // The starting value is read from the inventory; after that
                    // OnResourceValueChanged keeps it current.
                    additionalResourcesTexts[i].text = Localize.Number(PlayerInventoryService.GetValue(resources[i]));

                    SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(
                        (int) resources[i]), ref additionalResourcesImages[i]);

                    activeResources[i] = resources[i];
                }
                else
                {
                    additionalResourcesAreas[i].SetActive(false);
                    activeResources[i] = ResourcesType.None;
                }
            }
        }

        private void OnResourceValueChanged(ResourceChangeVO[] resourceChangeVos)
        {
            // Every slot whose resource matches the change gets the new value, so a resource
            // listed twice updates in both slots.
            for (var i = 0; i < resourceChangeVos.Length; i++)
            {
                for (var j = 0; j < activeResources.Length; j++)
                {
                    if (activeResources[j] == resourceChangeVos[i].ResourceType)
                    {
                        // Update text
                        additionalResourcesTexts[j].text = Localize.Number(resourceChangeVos[i].NewValue);
                    }
                }
            }
        }
    }
}
