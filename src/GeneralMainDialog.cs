using Core.Localization;

namespace PELSALIA.AoK
{
    /// <summary>
    /// A dialog whose tabs come from its properties: one tab per entry, each showing the entry's
    /// content prefab with the entry's own properties. The first tab opens first.
    /// </summary>
    public class GeneralMainDialog : ADialogView<GeneralMainDialogProperties>
    {
        private GeneralMainDialogProperties.TabContentProperties[] tabs;

        protected override void PropertiesUpdated(GeneralMainDialogProperties newProperties)
        {
            tabs = newProperties.TabsContentPropertieses;
            var setup = new TabSetupVO[tabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                setup[i] = new TabSetupVO
                {
                    IconName = tabs[i].TabIconName,
                    UniqueId = i,
                    Index = i,
                    TitleText = Localize.Text(tabs[i].TabTitleText)
                };
            }

            frame.Tabs.Setup(setup, 0);
            frame.Tabs.ShowAllTabs();
            OnTabSelected(0);
        }

        protected override void OnTabSelected(int tabId)
        {
            contentWidget.DisplayContent(new ScreenIdentifier(tabs[tabId].ContentPrefabName, "Default"));
            contentWidget.UpdateProperties(tabs[tabId].Properties);
        }
    }
}
