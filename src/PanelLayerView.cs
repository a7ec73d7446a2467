/*
 * Opens and closes panels on one UI layer. Panels still loading are tracked in loading, and shown
 * panels in visibleViews. OpenPanel adds the screen id to loading, waits for GetAsset, and shows
 * the view only if the id is still in loading. ClosePanel and Clear remove ids from loading, so a
 * view that arrives after its close is closed again at once. The layer registers with UIService in
 * Awake and unregisters in OnDestroy. Visibility of the whole layer combines the highlander flag
 * and the full screen dialog flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// One layer of panels, registered in the UIService under its PanelLayerType. Any number of
    /// panels can be open on it at once.
    /// </summary>
    public class PanelLayerView : AUILayer<APanelView>
    {
        [SerializeField] PanelLayerType layerType;
        [SerializeField, Tooltip("Hide this layer while a full screen dialog is shown")] bool hideOnFullScreenDialog;

        bool fullScreenDialogOpen;
        readonly HashSet<ScreenIdentifier> loading = new HashSet<ScreenIdentifier>();

        protected override void Awake()
        {
            base.Awake();
            UIService.Register(this, layerType);
            UIService.PanelPropertiesUpdated.AddListener(layerType, OnPropertiesUpdated);
        }

        void OnDestroy()
        {
            UIService.PanelPropertiesUpdated.RemoveListener(layerType, OnPropertiesUpdated);
            UIService.Unregister(this, layerType);
        }

        /// <summary>
        /// Resolves with the panel's id once it is shown; a panel that is already shown resolves at
        /// once and keeps its state.
        /// </summary>
        public IPromise<ScreenIdentifier> OpenPanel(PanelData data)
        {
            var result = new Promise<ScreenIdentifier>();
            // A second open of an id that is still loading resolves at once, before the panel is
            // shown, because HashSet.Add returns false for the duplicate.
            if (visibleViews.ContainsKey(data.ScreenId) || !loading.Add(data.ScreenId))
            {
                result.Resolve(data.ScreenId);
                return result;
            }

            GetAsset(data.ScreenId, data.DefinitionOverwrite).Then(view =>
            {
                // Closed while loading: the instance is put away again without being shown.
                if (!loading.Remove(data.ScreenId))
                {
                    CloseView(view);
                    result.Reject(new Exception("Panel " + data.ScreenId + " was closed while loading."));
                    return;
                }

                visibleViews[data.ScreenId] = view;
                if (data.Properties != null)
                {
                    // Properties are set before SetViewVisibility and ShowView; when they are
                    // null, the view's current properties stay as they are.
                    view.SetNewProperties(data.Properties);
                }

                view.SetViewVisibility(true);
                ShowView(view);
                AdjustRaycaster();
                result.Resolve(data.ScreenId);
            }, e =>
            {
                // A failed load frees the id, so a later OpenPanel can try again.
                loading.Remove(data.ScreenId);
                result.Reject(e);
            });

            return result;
        }

        public void ClosePanel(ScreenIdentifier screenId)
        {
            // Removing the id from loading cancels an open that is still in progress; its load
            // callback then closes the view.
            loading.Remove(screenId);
            APanelView view;
            if (visibleViews.TryGetValue(screenId, out view))
            {
                visibleViews.Remove(screenId);
                CloseView(view);
            }
        }

        public void Clear()
        {
            loading.Clear();
            // Copied first because visibleViews is cleared before the views are closed.
            var views = new List<APanelView>(visibleViews.Values);
            visibleViews.Clear();
            for (int i = 0; i < views.Count; i++)
            {
                CloseView(views[i]);
            }
        }

        public void HideForHighlander(bool state)
        {
            highlanderOpen = state;
            UpdateVisibility();
        }

        public void FullScreenDialogOpen(bool state)
        {
            fullScreenDialogOpen = state;
            UpdateVisibility();
        }

        void UpdateVisibility()
        {
            // The layer hides when either enabled reason is active. For example, with
            // hideOnFullScreenDialog set and a dialog open, it hides even when no highlander is
            // shown.
            SetViewVisibility(!(hideOnHighlander && highlanderOpen) && !(hideOnFullScreenDialog && fullScreenDialogOpen));
        }

        void OnPropertiesUpdated(PanelData data)
        {
            APanelView view;
            // Updates for panels that are not shown are ignored, including panels still loading;
            // those panels get only the properties passed to OpenPanel.
            if (data.Properties != null && visibleViews.TryGetValue(data.ScreenId, out view))
            {
                view.SetNewProperties(data.Properties);
            }
        }
    }
}
