namespace PELSALIA.AoK
{
    /// <summary>
    /// Request to open a panel on the layer of PanelType through UIService.OpenPanel.
    /// </summary>
    public class OpenPanelVO
    {
        public readonly ScreenIdentifier ScreenId;
        public readonly PanelLayerType PanelType;
        public readonly IUIProperties Properties;
        public readonly string DefinitionOverwrite;

        public OpenPanelVO(ScreenIdentifier identifier, PanelLayerType panelType, IUIProperties data = null, string definitionOverwrite = null)
        {
            ScreenId = identifier;
            PanelType = panelType;
            Properties = data;
            DefinitionOverwrite = definitionOverwrite;
        }
    }
}
