/*
 * Connects PedestrianService events to pooled PedestrianComponents: added pedestrians are drawn
 * from the pool matching their Type and initialised, updated ones are re-initialised, and removed
 * ones go back to their pool. It also tracks the animations setting and re-initialises every
 * active component when it changes, switching them between a static pose and a running tween.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class PedestrianController : MonoBehaviour
    {
        /// <summary>
        /// Pools keyed by PedestrianType; a pedestrian whose type has no pool is ignored by every
        /// handler.
        /// </summary>
        [SerializeField] private PedestrianPoolDictionary pools;

        private bool shouldAnimationPlay;

        /// <summary>
        /// Reads the animations setting once; later changes arrive through OnSettingsChanged.
        /// </summary>
        public void Start()
        {
            shouldAnimationPlay = SettingsService.GetSetting(GameSettings.SettingsAnimations);
        }

        /// <summary>
        /// Subscribes to the static service events while enabled; OnDisable removes the same
        /// handlers so a disabled or destroyed controller receives no callbacks.
        /// </summary>
        public void OnEnable()
        {
            PedestrianService.PedestrianAdded += OnPedestrianAdded;
            PedestrianService.PedestrianUpdated += OnPedestrianUpdated;
            PedestrianService.PedestrianRemoved += OnPedestrianRemoved;
            SettingsService.SettingChanged += OnSettingsChanged;
        }

        public void OnDisable()
        {
            PedestrianService.PedestrianAdded -= OnPedestrianAdded;
            PedestrianService.PedestrianUpdated -= OnPedestrianUpdated;
            PedestrianService.PedestrianRemoved -= OnPedestrianRemoved;
            SettingsService.SettingChanged -= OnSettingsChanged;
        }

        private void OnPedestrianAdded(Pedestrian pedestrian)
        {
            // A pedestrian without a parent is not spawned. The component is reparented before
            // Init because Init places it by local position and scale.
            if (pools.TryGetValue(pedestrian.Type, out PedestrianPool pool) && pedestrian.Parent != null)
            {
                PedestrianComponent component = pool.GetElementFromPool();
                component.transform.SetParent(pedestrian.Parent);
                component.Init(pedestrian, shouldAnimationPlay);
            }
        }

        private void OnPedestrianUpdated(Pedestrian pedestrian)
        {
            if (pools.TryGetValue(pedestrian.Type, out PedestrianPool pool))
            {
                for (int i = 0; i < pool.ActiveElements.Count; i++)
                {
                    PedestrianComponent component = pool.ActiveElements[i];
                    // Matches by reference and stops at the first match.
                    if (component.Pedestrian == pedestrian)
                    {
                        component.Init(pedestrian, shouldAnimationPlay);
                        break;
                    }
                }
            }
        }

        private void OnPedestrianRemoved(Pedestrian pedestrian)
        {
            if (pools.TryGetValue(pedestrian.Type, out PedestrianPool pool))
            {
                for (int i = 0; i < pool.ActiveElements.Count; i++)
                {
                    PedestrianComponent component = pool.ActiveElements[i];
                    if (component.Pedestrian == pedestrian)
                    {
                        // Taken back under the controller before returning to the pool, so it is
                        // not left inside the pedestrian's parent.
                        component.transform.SetParent(transform);
                        pool.ReturnToPool(component);
                        break;
                    }
                }
            }
        }

        private void OnSettingsChanged(GameSettings setting, bool value)
        {
            if (setting == GameSettings.SettingsAnimations)
            {
                shouldAnimationPlay = value;
                foreach (PedestrianPool pool in pools.Values)
                {
                    UpdateAnimationSettings(pool.ActiveElements);
                }
            }
        }

        /// <summary>
        /// Re-running Init kills each running tween and either restarts the path from its first
        /// waypoint or parks the pedestrian statically.
        /// </summary>
        private void UpdateAnimationSettings(IList<PedestrianComponent> elements)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                PedestrianComponent element = elements[i];
                element.Init(element.Pedestrian, shouldAnimationPlay);
            }
        }
    }
}
