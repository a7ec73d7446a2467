namespace PELSALIA.AoK
{
    using PELSALIA.AoK.Generated;
    using PELSALIA.AoK.Generated.Balancing;

    /// <summary>
    /// Dialog of the water tower. WaterTowerDialogProperties.WaterTowerTab values are the tab and
    /// content indices: Default shows the water tower's upgrade, Products the nursery's products.
    /// </summary>
    public class WaterTowerDialog : ADialogView<WaterTowerDialogProperties>
    {
        private readonly UpgradeOutskirtBuildingDialogProperties upgradeProperties = new UpgradeOutskirtBuildingDialogProperties
        {
            OutskirtType = OutskirtsType.ManaWell,
            CloseOnUpgradeScreenIdentifier = ScreenIdentifierType.WaterTowerDialogIdentifier
        };

        protected override void PropertiesUpdated(WaterTowerDialogProperties newProperties)
        {
            int tab = (int)newProperties.PreselectedTab;
            // The preselected tab is already shown at Load, so its content gets its properties either way.
            frame.Tabs.SwitchToTab(tab);
            OnTabSelected(tab);
        }

        protected override void OnTabSelected(int tabIndex)
        {
            base.OnTabSelected(tabIndex);
            if (tabIndex == (int)WaterTowerDialogProperties.WaterTowerTab.Products)
            {
                contentWidget.UpdateProperties(new NurseryDialogProperties());
            }
            else
            {
                contentWidget.UpdateProperties(upgradeProperties);
            }
        }
    }
}
