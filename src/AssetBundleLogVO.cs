/*
 * Asset bundle log record with event code 5000 that adds the asset name and version, and the
 * network error only when one is given.
 */
namespace PELSALIA.AoK
{
	public class AssetBundleLogVO : AExtLogVO
    {
        public AssetBundleLogVO(int subErrorID, string errorText, string assetName, uint assetVersion, string networkError = null) : base(5000, subErrorID, errorText)
        {
            LogData.AddField("assetName", assetName);
            LogData.AddField("assetVersion", (int) assetVersion);
            if (networkError != null)
            {
                LogData.AddField("networkHttpError", networkError);
            }
        }
    }
}
