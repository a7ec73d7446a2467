/*
 * Unity entry component that publishes its serialized configuration assets to static holders, then
 * starts the app state machine. Start copies each asset into GameConfiguration and the
 * Configurations class and hooks the sprite atlas and asset bundle events before calling
 * AppStateService.GoToInit. OnDestroy removes both hooks again.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.U2D;

namespace PELSALIA.AoK
{
  public partial class Bootstrapper : MonoBehaviour
  {
    //--------------------------------------------------------------------------
    //    S e r i a l i z e d   F i e l d s
    //--------------------------------------------------------------------------

    public static GameConfiguration GameConfiguration;

    [SerializeField]
    private AssetBundleRuntimeConfiguration assetBundleConfiguration;

    [SerializeField]
    private DeviceConfiguration deviceConfiguration;

    [SerializeField]
    private GameConfiguration gameConfig;

    [SerializeField]
    private TextAsset[] miniLoca;

    [SerializeField]
    private AppsFlyerConfiguration appsFlyer;

    /// <summary>
    /// Holds sprite atlas requests as tag and callback pairs, in the shape Unity's
    /// SpriteAtlasManager.atlasRequested delivers them.
    /// </summary>
    private readonly List<SpriteAtlasRequest> cachedSpriteAtlasRequests = new List<SpriteAtlasRequest>();

    private struct SpriteAtlasRequest
    {
      public string Tag;
      public System.Action<SpriteAtlas> Action;
    }

    public void Start()
    {
      GameConfiguration = gameConfig;

      Configurations.AsssetBundle = assetBundleConfiguration;
      Configurations.Device = deviceConfiguration;
      Configurations.Game = gameConfig;
      Configurations.AppsFlyerConfiguration = appsFlyer;
      Configurations.MiniLoca = miniLoca;

      // Both handlers are attached before GoToInit, so events raised once initialization starts
      // reach them.
      SpriteAtlasManager.atlasRequested += OnSpriteAtlasRequested;
      AssetBundleService.Initzialized += OnAssetBundleServiceInitialized;

      AppStateService.GoToInit();
    }

    public void OnDestroy()
    {
      // These are static events, so they must be detached here; otherwise the destroyed component
      // would still be referenced and invoked.
      SpriteAtlasManager.atlasRequested -= OnSpriteAtlasRequested;
      AssetBundleService.Initzialized -= OnAssetBundleServiceInitialized;
    }
  }
}
