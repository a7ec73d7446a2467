/*
 * Serialized asset holding the AppsFlyer key, the app ids and the player levels that trigger level
 * events; AppsFlyerService reads it through Configurations when it starts the SDK and on every
 * level change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    [CreateAssetMenu(fileName = "AppsFlyerConfiguration", menuName = "Configurations/AppsFlyerConfiguration")]
    [System.Serializable]
    public class AppsFlyerConfiguration : ScriptableObject
    {
        [SerializeField] protected string devKey;
        [SerializeField] protected string appsFlyerIOSAppId;
        [SerializeField] protected string appsFlyerAndroidAppId;
        [SerializeField] protected int levelForTracking;
        /// <summary>
        /// A level listed here fires its own numbered event once, even if the list holds it several
        /// times.
        /// </summary>
        [SerializeField] protected List<int> levelsForTracking;

        #region Properties

        public string DevKey => devKey;

        public string AppsFlyerIOSAppId => appsFlyerIOSAppId;

        public string AppsFlyerAndroidAppId => appsFlyerAndroidAppId;

        public int LevelForTracking => levelForTracking;

        public List<int> LevelsForTracking => levelsForTracking;

        #endregion
    }
}
