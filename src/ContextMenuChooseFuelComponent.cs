/*
 * Shows the fuels that the clicked farm machine accepts as a selectable list and stores the
 * player's choice. Show subscribes to building-change events and builds the list, and Hide
 * unsubscribes. Each rebuild reads the machine's allowed fuels, turns each into a cell, and hands
 * the cells to the scroller. It then reselects the fuel saved for that machine, or saves the first
 * fuel if none was chosen yet. Clicks go back through OnItemClicked, which writes the chosen fuel
 * to OutskirtsService and updates the choose-fuel flag in FarmMachineService.
 */
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using Component = UnityEngine.Component;

namespace PELSALIA.AoK
{
    public class ContextMenuChooseFuelComponent : AContextMenuComponent
    {
        [SerializeField]
        private ChooseProductScrollerController scrollController;

        public override void Init()
        {
            // The scroller reports every cell click, including a cleared selection, to
            // OnItemClicked.
            scrollController.Init(OnItemClicked);
        }

        public override void Dispose()
        {
        }

        public override void Show()
        {
            // Hide removes this handler, so it stays attached only while the menu is visible and
            // the list follows whichever building is clicked.
            ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;

            RefreshList();
            base.Show();
        }

        public override void Hide()
        {
            ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;
            base.Hide();
        }

        private void RefreshList()
        {
            // If the clicked building is not a farm machine, the list keeps whatever it showed
            // before.
            IFarmMachineContextMenuObject farmMachine = ContextMenuService.GetClickedBuilding() as IFarmMachineContextMenuObject;

            if (farmMachine != null)
            {
                IList<ResourcesType> fuels = farmMachine.AllowedFuels;
                List<ChooseProductCellData> products = new List<ChooseProductCellData>();

                for (int index = 0; index < fuels.Count; index++)
                {
                    ResourcesType fuelType = fuels[index];
                    resourceType fuelResource = BalancingDataService.GetBalancingData<resourceType>((int)fuelType);

                    // Each fuel becomes one unlocked cell whose ID is the fuel's enum value and
                    // whose position is its index in AllowedFuels. PreselectLastSelectedFuel later
                    // matches cells against the saved recipe by that ID.
                    products.Add(new ChooseProductCellData(FarmAssetConfiguration.GetResourceNameFromId((int)fuelType), Localize.Text(fuelResource.locaKey), (int)fuelType, 0, index, ChooseProductCellData.LockReason.Unlocked, string.Empty));
                }

                // The old selection is cleared before the new data is set, so no selection carries
                // over from the previous machine's list.
                scrollController.DeSelectCurrentData();
                scrollController.SetData(products);

                PreselectLastSelectedFuel(farmMachine.OutskirtsType, products);
            }
        }

        /// <summary>
        /// Finds the cell whose ID equals the fuel saved for this outskirts type and selects it. If
        /// that fuel is not in the list, nothing is selected. If no fuel was saved, the first cell
        /// is selected and its fuel is saved as the choice. In both cases the choose-fuel flag ends
        /// up true.
        /// </summary>
        private void PreselectLastSelectedFuel(OutskirtsType outskirtsType, IList<ChooseProductCellData> products)
        {
            ResourcesType recipeType;

            if (OutskirtsService.TryGetChosenChosenRecipe(outskirtsType, out recipeType))
            {
                int lastSelectedFuelType = (int)recipeType;

                for (int index = 0; index < products.Count; index++)
                {
                    ChooseProductCellData productCellData = products[index];

                    if (productCellData.ID == lastSelectedFuelType)
                    {
                        scrollController.SelectData(productCellData);
                        break;
                    }
                }
            }
            else
            {
                scrollController.SelectData(products[0]);
                OutskirtsService.SetChosenRecipe(outskirtsType, (ResourcesType)products[0].ID);
            }
            FarmMachineService.SetChooseFuelFlag(true);
        }

        public override string ToString()
        {
            return "ChooseFuel";
        }

        private void OnClickedBuildingChanged(IContextMenuObject building)
        {
            RefreshList();
        }

        /// <summary>
        /// A null item means the selection was cleared, so the flag is reset. Otherwise the clicked
        /// cell's ID is cast back to a fuel and saved for the clicked machine.
        /// </summary>
        private static void OnItemClicked(ChooseProductCellData clickedItem)
        {
            IFarmMachineContextMenuObject farmMachine = ContextMenuService.GetClickedBuilding() as IFarmMachineContextMenuObject;

            if (farmMachine == null)
            {
                return;
            }

            AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);

            if (clickedItem == null)
            {
                FarmMachineService.SetChooseFuelFlag(false);
            }
            else
            {
                OutskirtsService.SetChosenRecipe(farmMachine.OutskirtsType, (ResourcesType)clickedItem.ID);
                FarmMachineService.SetChooseFuelFlag(true);
            }
        }
    }
}
