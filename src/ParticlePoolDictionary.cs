/*
 * Inspector-serialisable map from each particle type to the pool that supplies it.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ParticlePoolDictionary : ASerializableDictionary<ParticleType, ParticlePool>
    {
    }
}
