using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Screen Identifier used to reference specific instances
    /// of screens that are visible at a given moment.
    /// Usually these identifiers get automatically generated and easily passed throughout the system.
    /// A list per screen type can be found here <see cref="ScreenIdentifierType"/>
    /// </summary>
    public struct ScreenIdentifier : IEquatable<ScreenIdentifier>
    {
        /// <summary>
        /// UniqueId stored when the caller passes null or empty, so ("Shop", null) and ("Shop") are
        /// equal.
        /// </summary>
        const string DefaultUniqueId = "Default";

        /// <summary>
        /// Initializes a new normalized screen identifier instance.
        /// </summary>
        /// <param name="assetId">Asset id. For native names like 'Login' this can be defined at will, otherwise it will be an asset name.</param>
        /// <param name="uniqueId">Unique identifier, use this if another instance of the same screen asset is needed otherwise it can be left default.</param>
        public ScreenIdentifier(string assetId, string uniqueId = DefaultUniqueId)
        {
            AssetId = assetId;
            // A default-constructed struct skips this constructor, so both parts can be null.
            UniqueId = string.IsNullOrEmpty(uniqueId) ? DefaultUniqueId : uniqueId;
        }

        public string AssetId { get; }
        string UniqueId { get; }

        /// <summary>
        /// For example, ("Login") gives "Login_Default".
        /// </summary>
        public override string ToString() => AssetId + "_" + UniqueId;

        #region Equality

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(ScreenIdentifier other) => other.AssetId == AssetId && other.UniqueId == UniqueId;

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="a"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="b">An object to compare with this object.</param>
        public static bool operator ==(ScreenIdentifier a, ScreenIdentifier b) => a.Equals(b);

        /// <summary>
        /// Indicates whether the current object is not equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is not equal to the <paramref name="a"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="b">An object to compare with this object.</param>
        public static bool operator !=(ScreenIdentifier a, ScreenIdentifier b) => !(a == b);

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <returns>
        /// true if <paramref name="obj"/> and this instance are the same type and represent the same value; otherwise, false.
        /// </returns>
        /// <param name="obj">Another object to compare to. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // Boxed values of another type are never equal, even with matching strings.
            return obj is ScreenIdentifier && Equals((ScreenIdentifier)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // Null or empty parts are skipped so GetHashCode is never called on null; a
            // default-constructed instance hashes to 21.
            var hash = 21;
            if (!string.IsNullOrEmpty(AssetId))
                hash = (hash*33) + AssetId.GetHashCode();
            if (!string.IsNullOrEmpty(UniqueId))
                hash = (hash*33) + UniqueId.GetHashCode();
            return hash;
        }
        #endregion
    }

    public static class UIService
    {
        static DialogLayerView dialogLayer;
        static readonly Dictionary<PanelLayerType, PanelLayerView> panelLayers = new Dictionary<PanelLayerType, PanelLayerView>();
        public static readonly GenericEventDictionary<PanelLayerType, PanelData> PanelPropertiesUpdated = new GenericEventDictionary<PanelLayerType, PanelData>();

        /// <summary>
        /// Runs once per app domain; these subscriptions are never removed, so model changes keep
        /// reaching the service whether or not a layer is registered.
        /// </summary>
        static UIService()
        {
            PanelModel.PropertiesUpdated += OnPanelPropertiesUpdated;
            DialogModel.PropertiesUpdated += OnDialogPropertiesUpdated;
            DialogModel.VisualStackChanged += OnVisualDialogStackChanged;
        }

        /// <summary>
        /// When a panel is visible on the UI, this event gets fired.
        /// Note that a panel can still be "open" while it is already closing.
        /// </summary>
        public static event Action<ScreenIdentifier> PanelVisible;

        /// <summary>
        /// When a panel is considered 'open' this event gets dispatched.
        /// </summary>
        public static event Action<ScreenIdentifier> PanelOpened;

        /// <summary>
        /// When a panel closes this event gets fired.
        /// </summary>
        public static event Action<ScreenIdentifier> PanelClosed;

        /// <summary>
        /// Fired when a dialog was opened
        /// </summary>
        public static event Action<ScreenIdentifier> DialogOpened;

        /// <summary>
        /// Fired when a dialog was closed
        /// </summary>
        public static event Action<ScreenIdentifier> DialogClosed;

        /// <summary>
        /// Fired when a dialog has arrived on screen
        /// </summary>
        public static event Action<ScreenIdentifier> DialogVisible;

        /// <summary>
        /// When a open/close cycle of dialogs has finished this event gets fired.
        /// </summary>
        public static event Action AllDialogClosed;

        /// <summary>
        /// When a panel/dialog gets updated this event gets fired. This is dispatched before the underlying contents are updated.
        /// </summary>
        public static event Action<DialogData> DialogPropertiesUpdated;

        /// <summary>
        /// When a full screen dialog opens or closes this event gets fired.
        /// </summary>
        public static event Action<bool> FullScreenVisibleChanged;

        /// <summary>
        /// Opens a dialog automatically managed by the UiService.
        /// </summary>
        public static void OpenDialog(OpenDialogVO dialogVo)
        {
            // Only these four fields are copied from the value object into the model entry.
            var dialogData = new DialogData
            {
                ScreenId = dialogVo.ScreenId, Prio = dialogVo.Prio,
                Properties = dialogVo.Properties, DefinitionOverwrite = dialogVo.DefinitionOverwrite
            };
            DialogModel.Open(dialogData);
            // Dispatched right after the model accepts the dialog, before it is on screen;
            // DialogVisible follows later from the layer.
            DialogOpened.Dispatch(dialogData.ScreenId);
        }

        /// <summary>
        /// Closes a dialog
        /// </summary>
        public static void CloseDialog(ScreenIdentifier idToClose)
        {
            DialogModel.Close(idToClose);
            // Dispatched after the model close, whether or not the id was open.
            DialogClosed.Dispatch(idToClose);
        }

        public static void CloseAllDialogs()
        {
            // No DialogClosed events are dispatched for the closed dialogs.
            DialogModel.CloseAll();
        }

        /// <summary>
        /// Dialog layers can register themselves into the service by this call.
        /// </summary>
        public static void Register(DialogLayerView layer)
        {
            if (dialogLayer != null)
            {
                GGLog.LogWarning("Overwriting a already registered dialog layer.", LogMessageType.UserInterface);
            }

            // Only one dialog layer is kept; a later registration replaces the earlier one in the
            // field.
            dialogLayer = layer;
            layer.IsShowingFullScreen += OnFullScreenShown;
            layer.DialogShown += OnDialogShow;
        }

        /// <summary>
        /// Unregisters a dialog layer.
        /// </summary>
        public static void Unregister(DialogLayerView layer)
        {
            // Only the registered instance can unregister, so a stale layer cannot detach its
            // replacement.
            if (dialogLayer == layer)
            {
                dialogLayer = null;
                layer.IsShowingFullScreen -= OnFullScreenShown;
                layer.DialogShown -= OnDialogShow;
            }
            else
            {
                GGLog.LogWarning("Tried to remove non registered dialog layer.", LogMessageType.UserInterface);
            }
        }

        public static bool FullScreenDialogVisible => DialogModel.FullScreenDialogVisible;

        public static ScreenIdentifier FullScreenScreenIdentifier => DialogModel.FullScreenScreenIdentifier;

        /// <summary>
        /// Returns a list of all currently open panels.
        /// </summary>
        public static IEnumerable<PanelData> GetOpenPanels()
        {
            return PanelModel.GetOpenPanels();
        }

        public static void OpenPanel(OpenPanelVO panelVo)
        {
            PanelLayerView layer;
            // The layer for the panel type must be registered before opening, otherwise this
            // throws and nothing is added to the model.
            if (!panelLayers.TryGetValue(panelVo.PanelType, out layer))
            {
                throw new ArgumentException(string.Format("A layer with the type '{0}' doesn't exist.", panelVo.PanelType));
            }

            var data = new PanelData
            {
                ScreenId = panelVo.ScreenId, PanelType = panelVo.PanelType,
                Properties = panelVo.Properties, DefinitionOverwrite = panelVo.DefinitionOverwrite
            };
            // The model entry and PanelOpened come before the asset is loaded, so listeners may
            // see an open panel that is not yet visible.
            PanelModel.Add(data);
            PanelOpened.Dispatch(panelVo.ScreenId);
            layer.OpenPanel(data).Then(screenId =>
            {
                PanelVisible.Dispatch(screenId);
            }, e => {
                // A failed load takes the panel back out of the model; no PanelClosed is
                // dispatched for it.
                PanelModel.Remove(panelVo.ScreenId);
            });
        }

        /// <summary>
        /// Closes a specific panel.
        /// </summary>
        public static void ClosePanel(ScreenIdentifier idToClose)
        {
            PanelData data;
            // Unknown ids are ignored without events.
            if (!PanelModel.TryGet(idToClose, out data)) return;
            // The panel's layer must still be registered, otherwise the indexer throws
            // KeyNotFoundException.
            panelLayers[data.PanelType].ClosePanel(idToClose);
            PanelModel.Remove(idToClose);
            PanelClosed.Dispatch(idToClose);
        }

        public static void CloseAllPanels()
        {
            // Clears model and views without dispatching PanelClosed.
            PanelModel.Clear();
            foreach (var layer in panelLayers.Values)
            {
                layer.Clear();
            }
        }

        public static void CloseAllPanels(PanelLayerType panelType)
        {
            // The model entries of this type are removed one by one, then the layer drops its
            // views; no PanelClosed events.
            List<PanelData> openPanels = PanelModel.GetPanelsOfType(panelType);
            for (int i = 0; i < openPanels.Count; i++)
            {
                PanelModel.Remove(openPanels[i].ScreenId);
            }

            // Throws KeyNotFoundException when no layer of this type is registered.
            panelLayers[panelType].Clear();
        }

        #region Register/unregister

        /// <summary>
        /// Panels can register themselves into the service by this call.
        /// </summary>
        public static void Register(PanelLayerView panelLayer, PanelLayerType type)
        {
            // The first layer registered for a type wins; later ones are logged and ignored.
            if (panelLayers.ContainsKey(type) == false)
            {
                panelLayers[type] = panelLayer;
            }
            else
            {
                GGLog.LogWarning("Tried to register a already registered panel layer" + type, LogMessageType.UserInterface);
            }
        }

        /// <summary>
        /// Unregister a panel from the service.
        /// </summary>
        public static void Unregister(PanelLayerView panelLayer, PanelLayerType type)
        {
            // Removes only when the same instance is registered under this type.
            if (panelLayers.ContainsKey(type) && panelLayers[type] == panelLayer)
            {
                panelLayers.Remove(type);
            }
            else
            {
                GGLog.LogWarning("Tried unregister a not registered panel layer " + type, LogMessageType.UserInterface);
            }
        }

        #endregion

        /// <summary>
        /// Whenever a Hightlander is active you have to call this function.
        /// All panels and dialogs will get this state to adjust their behaviour.
        /// </summary>
        public static void HighlanderLayerIsActive(bool state)
        {
            foreach (PanelLayerView layer in panelLayers.Values)
            {
                layer.HideForHighlander(state);
            }

            // Requires a registered dialog layer.
            dialogLayer.HideForHighlander(state);
        }

        public static bool IsDialogVisible(ScreenIdentifier screenIdentifier)
        {
            // Both dialog queries require a registered dialog layer.
            return dialogLayer.IsViewVisible(screenIdentifier);
        }

        public static bool IsAnyDialogVisbile()
        {
            return dialogLayer.IsAnyDialogShown;
        }

        /// <summary>
        /// Returns true if the given panel is currently visible on any PanelLayer
        /// </summary>
        public static bool IsPanelVisible(ScreenIdentifier screenIdentifier)
        {
            // True as soon as any layer reports the id; layers are checked in dictionary order.
            foreach (PanelLayerView layerView in panelLayers.Values)
            {
                if (layerView.IsViewVisible(screenIdentifier)) return true;
            }

            return false;
        }

        #region Reactings

        static void OnPanelPropertiesUpdated(PanelData data)
        {
            PanelPropertiesUpdated.Fire(data.PanelType, data);
        }

        static void OnDialogPropertiesUpdated(DialogData data)
        {
            DialogPropertiesUpdated.Dispatch(data);
        }

        static void OnVisualDialogStackChanged(DialogData[] stack)
        {
            // The layer updates first so the IsAnyDialogShown check below reflects the new stack.
            if (dialogLayer == null) return;
            dialogLayer.ShowVisibleStack(stack);
            if (!dialogLayer.IsAnyDialogShown)
            {
                AllDialogClosed.Dispatch();
            }
        }


        static void OnFullScreenShown(bool state, ScreenIdentifier fullScreenIdentifier)
        {
            // Panel layers are told on every call, even when the state is unchanged.
            foreach (PanelLayerView layerView in panelLayers.Values)
            {
                layerView.FullScreenDialogOpen(state);
            }

            // The model and FullScreenVisibleChanged change only on a real transition, so repeated
            // reports of the same state fire nothing; the identifier is only replaced on a
            // transition.
            if (state != DialogModel.FullScreenDialogVisible)
            {
                DialogModel.FullScreenDialogVisible = state;
                DialogModel.FullScreenScreenIdentifier = fullScreenIdentifier;
                FullScreenVisibleChanged.Dispatch(state);
            }
        }

        /// <summary>
        /// Called whenever a Dialog arrives the screen for the first time
        /// </summary>
        static void OnDialogShow(ScreenIdentifier id)
        {
            DialogVisible.Dispatch(id);
        }
                
        #endregion
    }
}
