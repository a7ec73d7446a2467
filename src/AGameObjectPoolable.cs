using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Component of a pooled game object: active while handed out, inactive while in the pool.
    /// </summary>
    public abstract class AGameObjectPoolable : MonoBehaviour
    {
        public virtual void OnGetFromPool()
        {
            gameObject.SetActive(true);
        }

        public virtual void OnReturnToPool()
        {
            gameObject.SetActive(false);
        }
    }
}
