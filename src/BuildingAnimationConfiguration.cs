/*
 * Holds inspector-set data behind read-only getters, with no logic of its own. A ScriptableObject
 * asset keeps the selected and non-selected building materials, two DOTween eases, two durations
 * and a target scale. A serializable class names a scene, the assets and bundles to load and
 * unload with it, and two loading-gradient colors. The field initializers are only defaults, which
 * serialized values replace.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(fileName = "BuildingAnimationConfiguration", menuName = "Configurations/BuildingAnimationConfiguration")]
    [System.Serializable]
    public class BuildingAnimationConfiguration : ScriptableObject
    {

        [SerializeField]
        Material selectedBuildingMaterial;

        [SerializeField]
        Material nonSelectedBuildingMaterial;

        /// <summary>
        /// Start and end settings form two phases, each pairing an ease with a duration: the start
        /// phase defaults to OutSine over 0.15 and the end phase to Linear over 0.15.
        /// </summary>
        [SerializeField]
        DG.Tweening.Ease startEase = DG.Tweening.Ease.OutSine;

        [SerializeField]
        DG.Tweening.Ease endEase = DG.Tweening.Ease.Linear;

        [SerializeField]
        float startDuration = 0.15f;

        [SerializeField]
        float endDuration = 0.15f;

        /// <summary>
        /// Every axis gets the same default factor, so the default target scale is uniform.
        /// </summary>
        [SerializeField]
        Vector3 targetScale = new Vector3(0.9f, 0.9f, 0.9f);

        public DG.Tweening.Ease StartEase { get { return startEase; } }
        public DG.Tweening.Ease EndEase { get { return endEase; } }

        public float StartDuration { get { return startDuration; } }
        public float EndDuration { get { return endDuration; } }
        public Vector3 TargetScale { get { return targetScale; } }

        public Material SelectedBuildingMaterial { get { return selectedBuildingMaterial; } }
        public Material NonSelectedBuildingMaterial { get { return nonSelectedBuildingMaterial; } }
    }

    #region Farm Loading Configuration

    [System.Serializable]
    public class FarmLoadingConfiguration
    {
        [Header("Scene")]
        [SerializeField]
        SceneType sceneType;

        [SerializeField]
        string[] loadAssets;

        [SerializeField]
        [TooltipAttribute("Empty bundle break the loading (game) !")]
        [AssetbundleName]
        string[] loadBundles;

        [Header("Unload")]
        [TooltipAttribute("Empty bundle break the unloading (game) !")]
        [SerializeField]
        [AssetbundleName]
        string[] unloadBundles;

        [SerializeField]
        string[] unloadAssets;

        /// <summary>
        /// Gets the type of the scene. This will be load by the app. <see cref="SceneType"/>
        /// </summary>
        /// <value>The type of the scene.</value>
        public SceneType SceneType { get { return sceneType; } }

        public string[] UnloadAssets { get { return unloadAssets; } }
        public string[] LoadAssets { get { return loadAssets; } }
        public string[] UnloadBundles { get { return unloadBundles; } }
        public string[] LoadBundles { get { return loadBundles; } }

        /// <summary>
        /// Both colors default to black, so a gradient left unset shows no change from top to
        /// bottom.
        /// </summary>
        [Header("Loading Gradient")]
        [SerializeField]
        private Color topColor = Color.black;
        [SerializeField]
        private Color bottomColor = Color.black;

        public Color TopColor { get => this.topColor;}
        public Color BottomColor { get => this.bottomColor;}
    }

    #endregion
}
