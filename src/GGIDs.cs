/*
 * Gives the asset bundle error codes of ExtLogErrorCodes the names used here. Being const, each
 * value is copied into calling code at compile time, so a changed ExtLogErrorCodes value takes
 * effect only when those callers are rebuilt.
 */
namespace PELSALIA.AoK
{
    /// <summary>
    /// Sub-error ids of the asset bundle log messages, taken from ExtLogErrorCodes.
    /// </summary>
    public static class GGIDs
    {
        public const int ASSETBUNDLE_VERSION_CONFIG_DOWNLOAD_FAILED = ExtLogErrorCodes.AssetBundle_DownloadFailed;
        public const int ASSETBUNDLE_MANIFEST_VERSION_CONFIG_ENTRY_NOT_FOUND = ExtLogErrorCodes.AssetBundle_NoVersionFound;
        public const int ASSETBUNDLE_MANIFEST_IS_NULL = ExtLogErrorCodes.AssetBundle_ManifestMissing;
        public const int ASSETBUNDLE_LOADER_CIRCULAR_DEPENDENCY = ExtLogErrorCodes.AssetBundle_CircularDependency;
        public const int ASSETBUNDLE_LOAD_FROM_STREAMING_FAILED = ExtLogErrorCodes.AssetBundle_SteamingBundleLoadFailed;
        public const int ASSETBUNDLE_DOWNLOAD_FAILED = ExtLogErrorCodes.AssetBundle_DownloadBundleLoadFailed;
        public const int ASSETBUNDLE_INVALID = ExtLogErrorCodes.AssetBundle_AssetLoadingFailed;
    }
}
