namespace QuabetoStudios.Moonshots.Shared
{
    public enum PrepareAssetResult
    {
        NoAdjustmentsNecessary,
        AssetAdjusted
    }

    /// <summary>
    /// An asset that adjusts itself before the asset pipeline packs it.
    /// </summary>
    public interface IPrepareAssetCallbackReceiver
    {
        PrepareAssetResult OnPrepareAsset();
    }
}
