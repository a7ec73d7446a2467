using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Shows one component per value object, created from the prefab under the container as
    /// needed and kept for reuse; components not needed are returned (hidden).
    /// </summary>
    public abstract class ASelfManagingUIContainer<C, V> : MonoBehaviour where C : AGameObjectPoolable
    {
        [SerializeField] C prefab;
        [SerializeField, Tooltip("Parent of the components; this object if empty")] Transform container;

        readonly List<C> components = new List<C>();
        int usedCount;

        protected abstract void SetupComponent(C component, V vo);

        public void Setup(IList<V> vos)
        {
            int count = vos != null ? vos.Count : 0;
            for (int i = 0; i < count; i++)
            {
                if (i == components.Count)
                {
                    C created = Instantiate(prefab, container != null ? container : transform, false);
                    created.OnReturnToPool();
                    components.Add(created);
                }

                if (i >= usedCount)
                {
                    components[i].OnGetFromPool();
                }

                SetupComponent(components[i], vos[i]);
            }

            for (int i = count; i < usedCount; i++)
            {
                components[i].OnReturnToPool();
            }

            usedCount = count;
        }
    }
}
