namespace PELSALIA.AoK
{
    /// <summary>
    /// Opens the water tower dialog, optionally on a given tab.
    /// </summary>
    public class WaterTowerDialogProperties : IUIProperties
    {
        public enum WaterTowerTab
        {
            Default = 0,
            Products = 1,
        }

        public WaterTowerTab PreselectedTab { get; set; }
    }
}
