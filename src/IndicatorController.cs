/*
 * Keeps a pooled indicator component above each indicator object, driven by IndicatorService
 * events that are subscribed while the controller is enabled. Pools are keyed by IndicatorType. An
 * object's current component is found by scanning the active elements of all pools and taking the
 * first match. The add handlers reuse that component if it came from a suitable pool; otherwise
 * they return it and take a new one. If the target pool has not finished initializing, the whole
 * call is postponed until it has. A shared visibility flag decides whether taken components start
 * active, and a visibility change is applied to every active component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class IndicatorController : MonoBehaviour
    {
        [SerializeField]
        private TypeToPoolDic progressIndicatorPoolDict;

        /// <summary>
        /// Starts true, so indicators added before any visibility event are shown. It records the
        /// last HideIndicators or ShowIndicators state so that components taken later match it.
        /// </summary>
        private bool indicatorsVisible = true;

        /// <summary>
        /// Gives the generic dictionary a named [Serializable] type for the serialized field above.
        /// </summary>
        [Serializable]
        private class TypeToPoolDic : ASerializableDictionary<IndicatorType, ProgressIndicatorPool>
        {
        }

        /// <summary>
        /// Registers this IndicatorController with the SceneInfoService.
        /// </summary>
        protected void Awake()
        {
            SceneInfoService.Register(this);
        }

        /// <summary>
        /// It subscribes the OnIndicatorVisibleChange method to the IndicatorsVisibleChanged event, 
        /// the OnIconIndicatorAdded method to the IconIndicatorAdded event, the 
        /// OnProgressBarIndicatorAdded method to the ProgressBarIndicatorAdded event, and the 
        /// OnIndicatorRemove method to the IndicatorRemoved event.
        /// </summary>
        protected void OnEnable()
        {
            IndicatorService.IndicatorsVisibleChanged += OnIndicatorVisibleChange;
            IndicatorService.IconIndicatorAdded += OnIconIndicatorAdded;
            IndicatorService.ProgressBarIndicatorAdded += OnProgressBarIndicatorAdded;
            IndicatorService.IndicatorRemoved += OnIndicatorRemove;
            IndicatorService.IndicatorAllRemoved += OnHideAllIndicators;
            IndicatorService.IconIndicatorWiggled += OnIconIndicatorWiggled;
        }

        /// <summary>
        /// Responds when the indicator controller object is disabled by removing the event 
        /// handlers for  indicator visible change, icon added, progress bar added, and 
        /// indicator removed.
        /// </summary>
        protected void OnDisable()
        {
            IndicatorService.IndicatorsVisibleChanged -= OnIndicatorVisibleChange;
            IndicatorService.IconIndicatorAdded -= OnIconIndicatorAdded;
            IndicatorService.ProgressBarIndicatorAdded -= OnProgressBarIndicatorAdded;
            IndicatorService.IndicatorRemoved -= OnIndicatorRemove;
            IndicatorService.IndicatorAllRemoved -= OnHideAllIndicators;
            IndicatorService.IconIndicatorWiggled -= OnIconIndicatorWiggled;
        }

        /// <summary>
        /// Called when this object is destroyed. It removes the indicator controller from 
        /// the scene info  service and hides all indicators.
        /// </summary>
        protected void OnDestroy()
        {
            SceneInfoService.Remove<IndicatorController>();
            // Runs the same return-all pass as IndicatorAllRemoved, so the pools hold no active
            // components tied to this controller once it is gone.
            OnHideAllIndicators();
        }

        /// <summary>
        /// Returns null for a type that has no configured pool. The add handlers dereference the
        /// result directly, so every IndicatorType they request must be present in the dictionary.
        /// </summary>
        private ProgressIndicatorPool GetPool(IndicatorType indicatorType)
        {
            progressIndicatorPoolDict.TryGetValue(indicatorType, out var pool);
            return pool;
        }

        private void OnProgressBarIndicatorAdded(IIndicatorObject indicatorObject, IProgressData progressData, ProgressbarFillType progressbarFillType)
        {
            // pool and indicatorType describe where the object's current component lives. If the
            // object has none, they are null and IndicatorType.None.
            var activeIndicator = GetActiveIndicator(indicatorObject, out var pool, out var indicatorType);

            // Null progress data acts as a removal: the object's current component is returned
            // whatever its type, and nothing new is taken.
            if (progressData == null)
            {
                if (activeIndicator != null)
                {
                    pool.ReturnToPool(activeIndicator);
                }

                return;
            }

            // Only a component from the ProgressRunning pool is reused as a progress bar. For
            // example, an object showing a ProgressCompleted icon has that icon returned, and a
            // bar is taken in its place.
            if (activeIndicator != null && indicatorType != IndicatorType.ProgressRunning)
            {
                pool.ReturnToPool(activeIndicator);
                activeIndicator = null;
            }

            if (activeIndicator == null)
            {
                var targetPool = GetPool(IndicatorType.ProgressRunning);
                if (targetPool.HasBeenIntialized)
                {
                    activeIndicator = targetPool.GetElementFromPool();
                }
                else
                {
                    // The listener replays the whole call with the same arguments, so the search
                    // for the object's current component runs again at that later time.
                    targetPool.AddInitializeListener(() =>
                    {
                        OnProgressBarIndicatorAdded(indicatorObject, progressData, progressbarFillType);
                    });
                    return;
                }
            }

            // This setter also moves the component onto the object's position.
            activeIndicator.IndicatorObject = indicatorObject;

            // The type check skips fill and progress setup when the pooled component is not a
            // progress bar.
            if (activeIndicator is ProgressProgressBarIndicatorComponent progressBar)
            {
                progressBar.SetProgressbarFillType(progressbarFillType);
                progressBar.SetProgress(progressData?.RemainingTime);
            }

            // New and reused components follow the shared flag, so a bar added while indicators
            // are hidden stays inactive until ShowIndicators.
            activeIndicator.Active = indicatorsVisible;
        }

        private void OnIconIndicatorAdded(IIndicatorObject indicatorObject, IndicatorType indicatorType, string iconAssetName)
        {
            var activeIndicator = GetActiveIndicator(indicatorObject, out var pool, out var poolIndicatorType);

            // Unlike the progress bar path, reuse needs the exact requested type. For example,
            // moving an object from ProgressIdle to ProgressCompleted returns the idle icon and
            // takes one from the completed pool.
            if (activeIndicator != null && poolIndicatorType != indicatorType)
            {
                pool.ReturnToPool(activeIndicator);
                activeIndicator = null;
            }

            if (activeIndicator == null)
            {
                var targetPool = GetPool(indicatorType);
                if (targetPool.HasBeenIntialized)
                {
                    activeIndicator = targetPool.GetElementFromPool();
                }
                else
                {
                    // As with progress bars, the call is replayed once the pool has initialized,
                    // and the existing-component search is redone at that time.
                    targetPool.AddInitializeListener(() =>
                    {
                        OnIconIndicatorAdded(indicatorObject, indicatorType, iconAssetName);
                    });
                    return;
                }
            }

            activeIndicator.IndicatorObject = indicatorObject;

            if (activeIndicator is ProgressIconIndicatorComponent progressIcon)
            {
                progressIcon.SetIcon(iconAssetName);
            }

            activeIndicator.Active = indicatorsVisible;
        }

        /// <summary>
        /// Stops at the first active component assigned to the object in any pool, and returns only
        /// that one.
        /// </summary>
        private void OnIndicatorRemove(IIndicatorObject indicatorObject)
        {
            foreach (var pool in progressIndicatorPoolDict.Values)
            {
                var activeComponents = pool.ActiveElements;
                // Walking from the last index down keeps the remaining indices valid if returning
                // a component removes it from ActiveElements.
                for (int i = activeComponents.Count - 1; i >= 0; --i)
                {
                    var indicatorComponent = activeComponents[i];
                    if (indicatorComponent.IndicatorObject == indicatorObject)
                    {
                        pool.ReturnToPool(indicatorComponent);
                        // This return leaves the whole method, not just the inner loop.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns every active component of every pool, again walking each list backwards while it
        /// may shrink.
        /// </summary>
        private void OnHideAllIndicators()
        {
            foreach (var pool in progressIndicatorPoolDict.Values)
            {
                var activeComponents = pool.ActiveElements;
                for (var i = activeComponents.Count - 1; i >= 0; --i)
                {
                    var indicatorComponent = activeComponents[i];
                    pool.ReturnToPool(indicatorComponent);
                }
            }
        }

        /// <summary>
        /// loopCount is handed through to StartWiggle, where the default -1 loops without end. Only
        /// icon components can wiggle; a progress bar assigned to the same object is skipped and
        /// the search continues.
        /// </summary>
        private void OnIconIndicatorWiggled(IIndicatorObject indicatorObject, int loopCount = -1)
        {
            foreach (var pool in progressIndicatorPoolDict.Values)
            {
                var activeComponents = pool.ActiveElements;
                for (int i = activeComponents.Count - 1; i >= 0; --i)
                {
                    var indicatorComponent = activeComponents[i];
                    if (indicatorComponent is ProgressIconIndicatorComponent iconComponent && iconComponent.IndicatorObject == indicatorObject)
                    {
                        iconComponent.StartWiggle(loopCount);
                        return;
                    }
                }
            }
        }

        private void OnIndicatorVisibleChange(bool visible)
        {
            // The flag is stored first, so components taken later start in the same state as those
            // updated here.
            indicatorsVisible = visible;
            foreach (var pool in progressIndicatorPoolDict.Values)
            {
                var activeComponents = pool.ActiveElements;
                foreach (var component in activeComponents)
                {
                    component.Active = visible;
                }
            }
        }

        /// <summary>
        /// Null entries in ActiveElements are skipped. The first component found that is assigned
        /// to the object is returned, together with its pool and that pool's key.
        /// </summary>
        private AProgressIndicatorComponent GetActiveIndicator(IIndicatorObject indicatorObject, out ProgressIndicatorPool pool, out IndicatorType poolIndicatorType)
        {
            foreach (var progressIndicatorPair in progressIndicatorPoolDict)
            {
                var currentPool = progressIndicatorPair.Value;
                for (int i = currentPool.ActiveElements.Count - 1; i >= 0; --i)
                {
                    var indicator = currentPool.ActiveElements[i];
                    if (indicator != null && indicator.IndicatorObject == indicatorObject)
                    {
                        pool = currentPool;
                        poolIndicatorType = progressIndicatorPair.Key;
                        return indicator;
                    }
                }
            }

            pool = null;
            poolIndicatorType = IndicatorType.None;
            return null;
        }
    }
}
