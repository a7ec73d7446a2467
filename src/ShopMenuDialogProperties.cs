/*
 * Carries the tab that ShopMenuDialog.PropertiesUpdated switches to.
 */
namespace PELSALIA.AoK {
public class ShopMenuDialogProperties : IUIProperties
{
    public FarmManagementTabType Tab;
}
}
