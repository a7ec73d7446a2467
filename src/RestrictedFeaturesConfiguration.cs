

/*
 * An asset that stores a serializable map from each restricted feature to its unlock level. The
 * getter returns the same dictionary object, so FeatureRestrictionService can overwrite entries at
 * runtime.
 */
using Sirenix.OdinInspector;

using UnityEngine;



namespace PELSALIA.AoK

{
    /// <summary>

    /// a class to get unity to serialize similar types of a class

    /// </summary>

    [System.Serializable]

    public class RestrictedFeaturesDictionary : ASerializableDictionary<RestrictedFeature, int>

    {

    }



    [System.Serializable]

    [CreateAssetMenu(menuName = "Configurations/RestrictedFeaturesConfiguration", fileName = "RestrictedFeaturesConfiguration")]

    public class RestrictedFeaturesConfiguration : ScriptableObject

    {

        /// <summary>
        /// Initialized inline so that a newly created asset starts with an empty dictionary instead
        /// of null.
        /// </summary>
        [SerializeField]

        private RestrictedFeaturesDictionary restrictedFeatures = new RestrictedFeaturesDictionary();



        public RestrictedFeaturesDictionary RestrictedFeatures => restrictedFeatures;

    }

}
