/*
 * Serializable map from building type to its interaction sound.
 */
using PELSALIA.AoK.Generated.Balancing;
using System;

namespace PELSALIA.AoK
{
    [Serializable]
    public class InteractionBuildingNameToAudioDictionary : ASerializableDictionary<BuildingsType, InteractionSoundType> { }
}
