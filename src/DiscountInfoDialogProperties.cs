namespace PELSALIA.AoK
{
    /// <summary>
    /// Holds data for the dialog that shows info about a discount event.
    /// </summary>
    public class DiscountInfoDialogProperties : IUIProperties
    {
        /// <summary>
        /// Plain mutable data holder. Nothing here checks or defaults these fields.
        /// </summary>
        public System.Action ShowMeClicked;
        public ProgressTime ProgressTime;

        public string IconAssetName;
        public string HeaderText;
        public string BodyText;
        public string DiscountText;
    }
}
