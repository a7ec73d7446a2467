/*
 * Holds the serialized settings for loading asset bundles and turns them into download and
 * streaming-asset paths. A download root is chosen at build or run time through one of the
 * SetUsedDownloadRootPath overloads, which append the platform name. GetBundlePath and
 * GetBundleVersionConfigPath then build on that root, so they give meaningful paths only after a
 * root has been set or serialized. Streaming-asset paths ignore the root and use
 * Application.streamingAssetsPath instead. The remaining members expose folder names, limits and
 * flags to the loading code.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu( fileName = "AssetBundleRuntimeConfig", menuName = "Configurations/AssetBundle - Runtime" )]
    [System.Serializable]
    public sealed class AssetBundleRuntimeConfiguration : ScriptableObject
    {
        /// <summary>
        /// Name of the manifest asset inside the platform's manifest bundle.
        /// </summary>
        public const string AssetBundleManifestName = "AssetBundleManifest";

        /// <summary>
        /// Holds the fully built root, including the platform suffix. It is written only by the
        /// SetUsedDownloadRootPath overloads and read through DownloadRoot.
        /// </summary>
        [SerializeField,HideInInspector]         string currentDownloadRoot;
        [SerializeField, Tooltip( "Add all your download locations here, during build process you can set which one you want to use in your build. You can also modify it after loaded the config at runtime." )]
        string[] downloadRootPaths;

        [SerializeField, HideInInspector] bool onlyUseStreamingAssets = false;

        [SerializeField, Tooltip( "Enter the version of the asset bundle build. This field will be set as a part of the asset bundle builder!" )]
        string currentVersion = "0.1";

        [SerializeField, Tooltip( "Relative folder where all asset bundles are located" )]
        string bundleFolder = "Bundles";

        [SerializeField, Tooltip( "Relative folder where all version information are stored" )]
        string versionFolder = "VersionInfo";

        [SerializeField, Tooltip( "Name of asset and bundle for the asset mapping configuration" )]
        string assetMappingBundleName = "AssetMapping";

        [SerializeField, Tooltip( "Relative folder to the location of asset bundles and version info in the streaming asset folder" )]
        string streamingAssetSubFolder = "Bundles";

        [SerializeField]
        int maxAllowedDownloads = 4;

        [SerializeField, Tooltip( "If you want to use an specific extension for you version file, please enter here." )]
        string versionExtension = ".json";

        [SerializeField, Tooltip( "Will be used for delay simulation" )]
        Vector2 delayRange = new Vector2( .5f, 3 );

        [SerializeField, Tooltip( "Id get compared to saved value in player prefs to determine if we should wipe the cache on startup. By increasing this value you would force a wipe with the next app version." )]
        int wipeAssetBundleProcessId = 1;


        /// <summary>
        /// Throws IndexOutOfRangeException for an index outside downloadRootPaths. For example,
        /// entry "root", appendix "_dev" and platform name "Android" give "root_dev/Android". The
        /// appendix goes before the slash, so it extends the root's last segment rather than adding
        /// a folder.
        /// </summary>
        [PublicAPI]
        public void SetUsedDownloadRootPath( int index, string appendix = "" ) => currentDownloadRoot = downloadRootPaths[index] + appendix + "/" + PlatformUtility.GetPlatformName();

        public void SetVersion( string version ) => currentVersion = version;

        [PublicAPI]
        public void SetUsedDownloadRootPath( string path ) => currentDownloadRoot = path + "/" + PlatformUtility.GetPlatformName();

        [PublicAPI]
        public static string GetManifestName() => PlatformUtility.GetPlatformName();

        /// <summary>
        /// The version is used as a folder, and the bundle name appears twice, once as a folder and
        /// once as the file. With the default folder, root "R", bundle "ui" and version 7 give
        /// "R/Bundles/ui/7/ui".
        /// </summary>
        [PublicAPI]
        public string GetBundlePath( string assetBundleName, uint version ) => string.Format( "{0}/{1}/{2}/{3}/{2}", currentDownloadRoot, bundleFolder, assetBundleName, version );

        /// <summary>
        /// With the defaults and root "R" this yields "R/VersionInfo/0.1.json". SetVersion changes
        /// only the file-name part.
        /// </summary>
        [PublicAPI]
        public string GetBundleVersionConfigPath() => string.Format( "{0}/{1}/{2}{3}", currentDownloadRoot, versionFolder, currentVersion, versionExtension );

        public string GetStreamingBundleVersionConfigPath() => string.Format( "{0}/{1}/{2}{3}", Application.streamingAssetsPath, streamingAssetSubFolder, currentVersion, versionExtension );


        /// <summary>
        /// Unlike GetBundlePath, this path has no version folder, so only one copy per bundle name
        /// fits under the streaming folder.
        /// </summary>
        public string GetStreamingBundlePath( string assetBundleName ) => string.Format( "{0}/{1}/{2}", Application.streamingAssetsPath, streamingAssetSubFolder, assetBundleName );

        public UnityEngine.Vector2 Delay => delayRange;

        public string AssetMappingBundleName
        {
            // Lowercased on read while the setter keeps the raw value, so callers always see lower
            // case whatever was assigned.
            get => assetMappingBundleName.ToLower();
            set => assetMappingBundleName = value;
        }

        [PublicAPI]
        public string BundleFolder => bundleFolder;

        [PublicAPI]
        public string VersionFolder => versionFolder;

        [PublicAPI]
        public string StreamingAssetSubFolder => streamingAssetSubFolder;

        [PublicAPI]
        public string VersionExtension => versionExtension;


        public string CurrentVersion => currentVersion;

        [PublicAPI]
        public bool OnlyUseStreamingAssets { get => onlyUseStreamingAssets; set => onlyUseStreamingAssets = value; }


        public int MaxAllowedDownloads => maxAllowedDownloads;

        public string DownloadRoot => currentDownloadRoot;

        public int WipeAssetBundleProcessId => wipeAssetBundleProcessId;
    }
}
