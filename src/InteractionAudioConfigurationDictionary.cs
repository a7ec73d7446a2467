/*
 * Serializable map from interaction sound type to its audio clip.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class InteractionAudioConfigurationDictionary : ASerializableDictionary<InteractionSoundType, AudioClip> { }
}
