/*
 * Carries the building to upgrade into UpgradeDialog, which reads it in PropertiesUpdated.
 */
namespace PELSALIA.AoK
{
    public class UpgradeDialogProperties : IUIProperties
    {
        public readonly BuildingData Building;

        public UpgradeDialogProperties(BuildingData building)
        {
            Building = building;
        }
    }
}
