namespace PELSALIA.AoK
{
    /// <summary>
    /// A dialog whose tabs and contents are given by the caller: one entry per tab.
    /// </summary>
    public class GeneralMainDialogProperties : IUIProperties
    {
        public class TabContentProperties
        {
            public string ContentPrefabName;
            public IUIProperties Properties;
            public string TabIconName;
            public string TabTitleText;
        }

        public TabContentProperties[] TabsContentPropertieses;
    }
}
