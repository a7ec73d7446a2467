/*
 * ScriptableObject asset, created from the Configurations/AudioCollection menu, that holds a
 * serialized array of audio clips exposed read-only through AudioFiles.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewAudioCollection", menuName = "Configurations/AudioCollection")]
    public sealed class AudioCollection : ScriptableObject
    {
        [SerializeField] 
        AudioClip[] audioFiles;
        
        public AudioClip[] AudioFiles => audioFiles;
    }
}
