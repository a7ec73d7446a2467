/*
 * Shows one dialog content view at a time inside contentParent, keyed by ScreenIdentifier.
 * DisplayContent reuses the current view or one cached in dialogContents. Otherwise it loads the
 * prefab through AssetBundleService, optionally loads a ScriptableObject definition, then
 * instantiates, caches and shows the view. currentId records the latest request, and every
 * asynchronous callback compares against it, so results for a screen that is no longer requested
 * are dropped. Properties given to UpdateProperties go to the visible view, or are held and
 * applied once a pending view has loaded.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Typed base for dialog views: converts the untyped properties to P and passes them to
    /// PropertiesUpdated.
    /// </summary>
    public abstract class ADialogContent<P> : ADialogContent
        where P : IUIProperties
    {
        protected P oldProperties;

        public override void SetNewProperties(IUIProperties newProperties)
        {
            // Casting through object lets the conversion to the generic P compile; properties of
            // another runtime type throw InvalidCastException here.
            P newProps = (P)(object)newProperties;
            // PropertiesUpdated runs before oldProperties is replaced, so an override can still
            // compare the previous properties with the new ones.
            PropertiesUpdated(newProps);
            oldProperties = newProps;
        }

        protected abstract void PropertiesUpdated([NotNull]P newProperties);
    }

    public abstract class ADialogContent: AUIView
    {

        public virtual void SetNewProperties(IUIProperties newProperties)
        {
        }

        public virtual bool HasBackButtonBehavior => true;
    }

    [Serializable]
    public class DialogContentWidget
    {
        [SerializeField, Tooltip("The placeholder in which the dialog content is going to be displayed")]
        private RectTransform contentParent;

        private ADialogContent currentDisplayedContent;
        private IUIProperties Properties;
        private ScreenIdentifier currentId;

        /// <summary>
        /// Every view spawned so far, searched by GetCachedContent; 3 is only the initial capacity.
        /// </summary>
        private readonly List<ADialogContent> dialogContents = new List<ADialogContent>(capacity: 3);

        public void DisplayContent(ScreenIdentifier screenId)
        {
            // A repeated request just re-shows the current view; while that screen is still
            // loading, currentDisplayedContent is null and this does nothing.
            if (currentId == screenId)
            {
                ShowCurrentContent();
                return;
            }
            // Recorded before any loading, so callbacks from earlier requests see a different id
            // and bail out.
            currentId = screenId;

            if (currentDisplayedContent != null &&
            currentDisplayedContent.ScreenId == screenId)
            {
                ShowCurrentContent();
                return;
            }

            ADialogContent cachedContent = this.GetCachedContent(screenId);
            if (cachedContent != null)
            {
                HideCurrentContent();
                currentDisplayedContent = cachedContent;
                ShowCurrentContent();
                return;
            }

            HideCurrentContent();
            currentDisplayedContent = null;
            // Cleared so properties meant for the previous screen are not applied to the new one;
            // UpdateProperties calls during the load fill it again.
            Properties = null;

            AssetBundleService.Get<GameObject>(screenId.AssetId)
                .Then(asset =>
                {
                    // Drop the result if another screen was requested meanwhile.
                    if(currentId != screenId)
                    {
                        return;
                    }
                    // A later request for the same screen may already have spawned it:
                    // DisplayContent(A), DisplayContent(B), DisplayContent(A) starts two loads of
                    // A, and the second to finish returns here instead of spawning a duplicate.
                    cachedContent = this.GetCachedContent(screenId);
                    if (cachedContent != null)
                    {
                        return;
                    }

                    var component = asset.GetComponent<ADialogContent>();
                    if (component != null)
                    {
                        // A view with a definition needs that asset loaded before it is
                        // instantiated.
                        if (component.HasDefinition)
                        {
                            LoadDefinition(screenId, component);
                        }
                        else
                        {
                            LoadContent(screenId, component);
                        }

                    }
                    else
                    {
                        GGLog.LogError(
                            "The loaded prefab doesn't have a component, that derives from ADialogContent: " +
                            asset.name, LogMessageType.Assets);
                    }
                },
                ex =>
                {
                    if (currentId == screenId)
                    {
                        // Resetting the id lets a later request for the same screen pass the
                        // equality check at the start of DisplayContent and retry the load,
                        // instead of re-showing nothing.
                        currentId = default(ScreenIdentifier);
                    }
                    GGLog.LogError(
                        "Could not load the prefab with the following name: " + screenId.AssetId, LogMessageType.Assets);
                });
        }


        private void LoadContent(ScreenIdentifier screenId, ADialogContent newContent, ScriptableObject definition = null)
        {
            // Checked again because the definition load adds another asynchronous step, during
            // which the request may have changed.
            if (screenId != currentId)
            {
                return;
            }

            // Instantiating the component clones its whole prefab under contentParent;
            // worldPositionStays false keeps the prefab's local layout.
            var spawnedContent = GameObject.Instantiate(newContent, contentParent, false);
            spawnedContent.ScreenId = screenId;
            if (definition != null)
            {
                spawnedContent.Definition = definition;
            }

            currentDisplayedContent = spawnedContent;

            spawnedContent.Load();

            dialogContents.Add(spawnedContent);

            if (screenId == spawnedContent.ScreenId)
            {
                spawnedContent.Show();
                spawnedContent.SetViewVisibility(true);
            }
            else
            {
                spawnedContent.Hide();
                spawnedContent.SetViewVisibility(false);
            }
            
            // Apply properties that arrived through UpdateProperties while the view was loading.
            if (Properties != null)
            {
                spawnedContent.SetNewProperties(Properties);
            }
        }

        private void LoadDefinition(ScreenIdentifier screenId, ADialogContent newContent)
        {
            AssetBundleService.Get<ScriptableObject>(newContent.DefinitionReference)
                .Then(asset =>
                {
                    LoadContent(screenId, newContent, asset);
                },
                exception =>
                {
                    if (currentId == screenId)
                    {
                        currentId = default(ScreenIdentifier);
                    }
                    GGLog.LogError("Can't load dialog definition " + newContent.DefinitionReference + " [" + exception + "]", LogMessageType.Assets);
                });
        }

        public void HideCurrentContent()
        {
            // The IsVisible guard keeps repeated calls from hiding an already hidden view again.
            if(currentDisplayedContent != null && currentDisplayedContent.IsVisible)
            {
                currentDisplayedContent.Hide();
                currentDisplayedContent.SetViewVisibility(false);
            }
        }

        public void ShowCurrentContent()
        {
            if (currentDisplayedContent != null && !currentDisplayedContent.IsVisible)
            {
                currentDisplayedContent.Show();
                currentDisplayedContent.SetViewVisibility(true);
            }
        }
        
        public bool HasBackButtonBehavior => currentDisplayedContent == null || currentDisplayedContent.HasBackButtonBehavior;

        private ADialogContent GetCachedContent([NotNull] ScreenIdentifier screenId)
        {
            // Linear scan returning the first view whose ScreenId matches, or null when none has
            // been spawned for it.
            foreach (var dialogContent in dialogContents)
            {
                if (dialogContent.ScreenId == screenId)
                {
                    return dialogContent;
                }
            }

            return null;
        }
        
        public void UpdateProperties([NotNull] IUIProperties properties)
        {
            // Stored even when no view exists, so LoadContent can apply it after spawning; a null
            // value is stored but never forwarded.
            this.Properties = properties;
            if (currentDisplayedContent != null && properties != null)
            {
                currentDisplayedContent.SetNewProperties(properties);
            }
        }
    }
}
