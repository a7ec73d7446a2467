namespace PELSALIA.AoK
{
    /// <summary>
    /// Marker for the data a dialog, dialog content or panel is opened or updated with.
    /// </summary>
    public interface IUIProperties
    {
    }
}
