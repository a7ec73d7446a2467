/*
 * Fills the info slots with the attributes of the clicked building for its type and level, and
 * hides the leftover slots.
 */
namespace PELSALIA.AoK {
    public class ContextMenuInfoComponent : AContextMenuComponent {
        [UnityEngine.SerializeField] private AttributeWidget[] attributes;

        private BuildingData clickedBuilding;

        public override void Init() { }

        public override void Dispose() { }

        public override void Show() {
            IContextMenuBuildingObject building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
            // Without building data, the slots keep whatever they showed last.
            if (building?.BuildingData != null) {
                clickedBuilding = building.BuildingData;
                ShowAttributes();
            }

            base.Show();
        }

        public override string ToString() { return "InfoComponent"; }

        private void ShowAttributes() {
            AttributeDisplayVO[] attributeData = BuildingAttributeHelper.GetBuildingAttributes((Generated.Balancing.BuildingsType) clickedBuilding.XmlId, clickedBuilding.Level);

            int index = 0;
            // The index stays in scope after the loop, so hiding starts right after the last
            // filled slot. With 3 attributes and 5 slots, slots 3 and 4 are hidden.
            for (;index < attributeData.Length; index++) {
                attributes[index].Setup(attributeData[index].IconAssetName, attributeData[index].DisplayedValue);
            }

            HideUnusedSlots(index);
        }

        private void HideUnusedSlots(int startIndex) {
            for (int slotIndex = startIndex; slotIndex < attributes.Length; slotIndex++) {
                attributes[slotIndex].SetActive(false);
            }
        }
    }
}
