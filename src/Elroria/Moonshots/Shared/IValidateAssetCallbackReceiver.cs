namespace ElroRia.Moonshots.Shared
{
    /// <summary>
    /// An asset that checks itself when the asset pipeline validates it.
    /// </summary>
    public interface IValidateAssetCallbackReceiver
    {
        bool IsAssetValid(out string errorEncountered);
    }
}
