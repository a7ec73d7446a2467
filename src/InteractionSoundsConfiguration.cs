/*
 * Asset holding the map from sound type to clip; AudioService loads it from a bundle and hands it
 * to the AudioController.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{

    [System.Serializable]
    [CreateAssetMenu(fileName = "InteractionSoundsConfiguration", menuName = "Configurations/InteractionSoundsConfiguration")]
    public sealed class InteractionSoundsConfiguration : ScriptableObject
    {
        [SerializeField]
        private InteractionAudioConfigurationDictionary interactionAudioConfiguration = new InteractionAudioConfigurationDictionary();

        /// <summary>
        /// Exposes the serialized map itself, so edits made through it change the asset's data.
        /// </summary>
        public InteractionAudioConfigurationDictionary InteractionAudioConfiguration => interactionAudioConfiguration;    
    }
}
