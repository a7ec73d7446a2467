/*
 * A canvas layer that hosts views of type T and pools closed views by asset id. GetAsset returns a
 * visible view with the same identifier, otherwise a pooled view with the same asset id, otherwise
 * it loads the prefab from asset bundles, instantiates it hidden, optionally loads a definition
 * ScriptableObject, and calls Load before resolving. CloseView hides the view, then either pools
 * it or unloads and destroys it. The raycaster is enabled only while the layer is visible and
 * visibleViews is non-empty, and subclasses maintain visibleViews.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public abstract class AUILayer<T> : AUIHideable where T : AUIView
    {
        protected bool highlanderOpen;
        
        Canvas canvas;

        [SerializeField] protected int startTransformCapacity = 20;
        [SerializeField] protected bool hideOnHighlander = true;
        [SerializeField] protected bool adjustScaleBasedOnRatio = true;

        GraphicRaycaster raycaster;
        CanvasScaler canvasScaler;

        /// <summary>
        /// The pool is keyed by AssetId alone, so instances with different unique ids of the same
        /// asset share one stack.
        /// </summary>
        readonly Dictionary<string, Stack<T>> cachedViews = new Dictionary<string, Stack<T>>();
        /// <summary>
        /// This map is keyed by the full ScreenIdentifier (asset id plus unique id).
        /// </summary>
        protected readonly Dictionary<ScreenIdentifier, T> visibleViews = new Dictionary<ScreenIdentifier, T>();

        protected virtual void Awake()
        {
            canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }

            raycaster = GetComponent<GraphicRaycaster>();
            if (raycaster == null)
                raycaster = gameObject.AddComponent<GraphicRaycaster>();

            if (adjustScaleBasedOnRatio)
            {
                canvasScaler = GetComponent<CanvasScaler>();
                if (canvasScaler != null)
                {
                    // An aspect ratio wider than 16:9 matches height (1), otherwise width (0). For
                    // example, 2436x1125 gives about 2.17, which selects 1, and 1920x1080 is not
                    // greater than 1.7777778, which selects 0.
                    canvasScaler.matchWidthOrHeight = Screen.width/(float)Screen.height > 1.7777778f ? 1 : 0;
                }
            }

            if (transform.hierarchyCapacity < startTransformCapacity)
            {
                // The capacity is only ever raised, never lowered, which reserves room for child
                // transforms up front.
                transform.hierarchyCapacity = startTransformCapacity;
            }
        }

        public override void SetViewVisibility(bool state)
        {
            base.SetViewVisibility(state);
            AdjustRaycaster();
        }

        public bool IsViewVisible(ScreenIdentifier screenIdentifier)
        {
            return visibleViews.ContainsKey(screenIdentifier);
        }

        bool TryGetCachedView(string key, out T view)
        {
            Stack<T> viewStack;
            if (cachedViews.TryGetValue(key, out viewStack) && viewStack.Count > 0)
            {
                // Popping removes the view from the pool, so the caller becomes responsible for
                // closing it again.
                view = viewStack.Pop();

                return true;
            }

            view = null;

            return false;
        }

        void CacheView(T view)
        {
            Stack<T> viewStack;

            if (!cachedViews.TryGetValue(view.ScreenId.AssetId, out viewStack))
            {
                viewStack = new Stack<T>();
                cachedViews[view.ScreenId.AssetId] = viewStack;
            }

            viewStack.Push(view);
        }

        protected IPromise<T> GetAsset(ScreenIdentifier screenId, string definitionOverwrite)
        {
            T view;
            Promise<T> result = new Promise<T>();
            if (visibleViews.TryGetValue(screenId, out view) || TryGetCachedView(screenId.AssetId, out view))
            {
                // A reused view takes the requested identifier, whose unique id may differ from
                // the one it had before.
                view.ScreenId = screenId;
                // Reused views resolve synchronously and are not loaded again, because pooled
                // views were never unloaded.
                result.Resolve(view);
            }
            else
            {
                AssetBundleService.Get<GameObject>(screenId.AssetId).Then(go =>
                {
                    // If the promise has already been rejected, the loaded asset is ignored.
                    if (result.State == Statuses.Rejected) return;

                    // The load is asynchronous, so visibleViews is checked again in case a view
                    // with this identifier appeared in the meantime.
                    if (!visibleViews.TryGetValue(screenId, out view))
                    {
                        GameObject assetInstance = Instantiate(go, transform, false);
                        view = assetInstance.GetComponent<T>();
                        if (view == null)
                        {
                            // A prefab without a T component is destroyed right away and the
                            // promise is rejected.
                            Destroy(assetInstance);
                            result.Reject(new Exception(string.Format("The loaded asset '{0}' doesn't have a {1} on it.", screenId.AssetId, typeof (T).Name)));
                            return;
                        }
                        view.ScreenId = screenId;
                        // The new instance starts hidden through its CanvasGroup, so it doesn't
                        // appear before the layer shows it.
                        view.SetViewVisibility(false);
                        assetInstance.gameObject.SetActive(true);

                        // A non-empty definition override takes precedence over the view's own
                        // definition reference.
                        bool mustLoadOverwriteDefinition = String.IsNullOrEmpty(definitionOverwrite) == false;
                        
                        if (view.HasDefinition || mustLoadOverwriteDefinition)
                        {
                            // asynchronous view loading
                            LoadDefinition(view, mustLoadOverwriteDefinition ? definitionOverwrite : view.DefinitionReference, result);
                        }
                        else
                        {
                            assetInstance.gameObject.SetActive(true);
                            view.Load();
                            result.Resolve(view);
                        }
                    }
                    else
                    {
                        result.Resolve(view);
                    }
                }, ex =>
                {
                    GGLog.LogError("Can't load dialog " + screenId.AssetId + ", is it assigned to a asset bundle? [" + ex + "]", LogMessageType.Assets);
                    result.Reject(ex);
                });
            }

            return result;
        }

        static void LoadDefinition(T view, string definitionName, Promise<T> resultPromise)
        {
            AssetBundleService.Get<ScriptableObject>(definitionName).Then(asset =>
            {
                // Definition is assigned before Load so that Load can already read it.
                view.Definition = asset;
                view.Load();
                resultPromise.Resolve(view);
            }, exception =>
            {
                GGLog.LogError("Can't load dialog definition " + definitionName + " [" + exception + "]", LogMessageType.Assets);
                resultPromise.Reject(exception);
            });
        }

        protected void CloseView(T view)
        {
            HideView(view);

            switch (view.CachingBehaviour)
            {
                case CachingBehaviour.Cached:
                    // The view is hidden again before pooling, which also disables its animators
                    // while it waits in the pool.
                    view.SetViewVisibility(false);
                    CacheView(view);
                    break;
                case CachingBehaviour.Uncached:
                    // Unload runs before Destroy so the view can release its subscriptions.
                    view.Unload();
                    Destroy(view.gameObject);
                    break;
            }

            // This reflects visibleViews as it stands at this moment. Removing the view from that
            // map is left to the caller.
            AdjustRaycaster();
        }


        static void HideView(T view)
        {
            view.Hide();
        }

        protected void ShowView(T view)
        {
            view.Show();
        }

        protected void AdjustRaycaster()
        {
            // Both conditions are needed: a hidden layer, or a layer with no visible views,
            // doesn't take raycasts.
            if (IsVisible && visibleViews.Count > 0)
            {
                raycaster.enabled = true;
            }
            else
            {
                raycaster.enabled = false;
            }
        }
    }
}
