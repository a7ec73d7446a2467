using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Pool of instances of one prefab, created as children of the pool. Returned elements are
    /// reused before new ones are instantiated.
    /// </summary>
    public abstract class AGenericPool<T> : MonoBehaviour where T : AGameObjectPoolable
    {
        [SerializeField] protected T prefab;
        [SerializeField, Tooltip("Elements created up front")] protected int initialSize;

        readonly Stack<T> pooledElements = new Stack<T>();

        protected virtual void Awake()
        {
            if (prefab != null)
            {
                FillPool();
            }
        }

        protected void FillPool()
        {
            for (int i = pooledElements.Count; i < initialSize; i++)
            {
                T element = Instantiate(prefab, transform, false);
                element.OnReturnToPool();
                pooledElements.Push(element);
            }
        }

        /// <summary>
        /// Returns null, with an error logged, while the pool has no prefab.
        /// </summary>
        public virtual T GetElementFromPool()
        {
            T element;
            if (pooledElements.Count > 0)
            {
                element = pooledElements.Pop();
            }
            else if (prefab != null)
            {
                element = Instantiate(prefab, transform, false);
            }
            else
            {
                GGLog.LogError("Pool " + name + " has no prefab.", LogMessageType.Assets);
                return null;
            }

            element.OnGetFromPool();
            return element;
        }

        public virtual void ReturnToPool(T element)
        {
            element.OnReturnToPool();
            pooledElements.Push(element);
        }
    }
}
