namespace PELSALIA.AoK
{
    /// <summary>
    /// Carries the building to upgrade into UpgradeDialog.PropertiesUpdated.
    /// </summary>
    public class UpgradeDialogProperties : Core.Dialog.IUIProperties
    {
        public readonly BuildingData Building;

        public UpgradeDialogProperties(BuildingData building)
        {
            Building = building;
        }
    }
}
