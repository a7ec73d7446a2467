/*
 * Holds designer-set ad settings as a Unity asset: the mediation publisher id, an override that
 * picks which ad service gets built, and an editor placement id plus per-platform app ids for the
 * Unity Ads path. AdvertisementService reads these through the read-only properties when it
 * creates its service.
 */
namespace PELSALIA.AoK
{
    using System;
    using PELSALIA.AoK.Generated;
    using UnityEngine;
    using Serialization = UnityEngine.Serialization;

    [Serializable]
    [CreateAssetMenu(fileName = "AdvertisementConfiguration", menuName = "Configurations/AdvertisementConfiguration")]
    public class AdvertisementConfiguration : ScriptableObject
    {
        [SerializeField]
        [Header("Runtime Mediation SDK")]
        private string publisherId;

        /// <summary>
        /// NoForcing and FairbidMediation both lead to the Fyber mediation service, UnityAds leads
        /// to the Unity Ads service, and NoAds or any unmatched value leads to an empty service.
        /// </summary>
        [SerializeField]
        [Header("Force runtime ads")]
        private AdvertisementService.MediationAdsToForce forceAdService;

        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the old field name into this
        /// field when existing assets are read.
        /// </summary>
        [SerializeField]
        [Header("In Editor Rewarded Video")]
        [Serialization.FormerlySerializedAs("rewardedVideoPlacementId")]
        private string inEditorUnityVideoAdPlacementId;

        [SerializeField]
        private string unityAndroidAppId;

        [SerializeField]
        [Serialization.FormerlySerializedAs("unityOSAppId")]
        private string unityiOSAppId;

        public string PublisherId { get { return publisherId; } }

        public string InEditorUnityVideoAdPlacementId { get { return inEditorUnityVideoAdPlacementId; } }

        /// <summary>
        /// Returns the iOS app id when running on iOS and the Android app id otherwise.
        /// </summary>
        public string UnityAppId { get { return Application.platform == RuntimePlatform.IPhonePlayer ? unityiOSAppId : unityAndroidAppId; } }

        public AdvertisementService.MediationAdsToForce ForceAdService { get { return forceAdService; } }
    }
}
