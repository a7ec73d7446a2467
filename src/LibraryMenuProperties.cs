namespace PELSALIA.AoK
{
    /// <summary>
    /// No data is passed; the library dialog reads its state from the services.
    /// </summary>
    public class LibraryMenuProperties : IUIProperties
    {
    }
}
