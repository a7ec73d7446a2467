/*
 * Asynchronous pool of ParticleComponent instances, kept per particle type by the controller.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ParticlePool : AAsyncGenericPool<ParticleComponent>
    {
    }
}
