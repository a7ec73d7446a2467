using System;
using UnityEngine.U2D;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Serves sprite atlas requests from the asset bundles. Requests made before the asset bundle
    /// service is initialized are kept and served once it is.
    /// </summary>
    public partial class Bootstrapper
    {
        private void OnSpriteAtlasRequested(string tag, Action<SpriteAtlas> action)
        {
            if (AssetBundleService.IsInitzialized)
            {
                LoadSpriteAtlas(tag, action);
            }
            else
            {
                cachedSpriteAtlasRequests.Add(new SpriteAtlasRequest { Tag = tag, Action = action });
            }
        }

        private void OnAssetBundleServiceInitialized()
        {
            foreach (SpriteAtlasRequest request in cachedSpriteAtlasRequests)
            {
                LoadSpriteAtlas(request.Tag, request.Action);
            }
            cachedSpriteAtlasRequests.Clear();
        }

        private static void LoadSpriteAtlas(string tag, Action<SpriteAtlas> action)
        {
            AssetBundleService.Get<SpriteAtlas>(tag).Then(
                action,
                exception => GGLog.LogError("Sprite atlas " + tag + " could not be loaded: " + exception.Message, LogMessageType.Assets));
        }
    }
}
