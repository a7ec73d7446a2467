using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The layer that shows the DialogModel's visual stack. Index 0 of a stack is the top dialog;
    /// dialogs are shown from the top down to and including the first full-screen one, the rest
    /// stay open but hidden.
    /// </summary>
    public class DialogLayerView : AUILayer<ADialogView>
    {
        /// <summary>
        /// Reports whether a full-screen dialog is shown, with the id of the top one.
        /// </summary>
        public event Action<bool, ScreenIdentifier> IsShowingFullScreen;

        /// <summary>
        /// Fired once when a dialog arrives on screen.
        /// </summary>
        public event Action<ScreenIdentifier> DialogShown;

        DialogData[] currentStack = new DialogData[0];
        readonly HashSet<ScreenIdentifier> loading = new HashSet<ScreenIdentifier>();

        public bool IsAnyDialogShown => visibleViews.Count > 0;

        protected override void Awake()
        {
            base.Awake();
            UIService.Register(this);
            UIService.DialogPropertiesUpdated += OnDialogPropertiesUpdated;
        }

        void OnDestroy()
        {
            UIService.DialogPropertiesUpdated -= OnDialogPropertiesUpdated;
            UIService.Unregister(this);
        }

        void Update()
        {
            // The top dialog gets the back button.
            if (currentStack.Length > 0 && BackButtonService.IsBackButtonPressed())
            {
                ADialogView top;
                if (visibleViews.TryGetValue(currentStack[0].ScreenId, out top))
                {
                    top.BackButtonPressed();
                }
            }
        }

        public void HideForHighlander(bool state)
        {
            highlanderOpen = state;
            if (hideOnHighlander)
            {
                SetViewVisibility(!state);
            }
        }

        public void ShowVisibleStack(DialogData[] stack)
        {
            currentStack = stack ?? new DialogData[0];

            // Dialogs that left the stack are closed first.
            var closed = new List<ScreenIdentifier>();
            foreach (var pair in visibleViews)
            {
                if (IndexInStack(pair.Key) < 0)
                {
                    closed.Add(pair.Key);
                }
            }

            for (int i = 0; i < closed.Count; i++)
            {
                ADialogView view = visibleViews[closed[i]];
                visibleViews.Remove(closed[i]);
                CloseView(view);
            }

            for (int i = 0; i < currentStack.Length; i++)
            {
                DialogData data = currentStack[i];
                if (!visibleViews.ContainsKey(data.ScreenId) && loading.Add(data.ScreenId))
                {
                    LoadDialog(data);
                }
            }

            UpdateStackVisibility();
        }

        void LoadDialog(DialogData data)
        {
            GetAsset(data.ScreenId, data.DefinitionOverwrite).Then(view =>
            {
                loading.Remove(data.ScreenId);
                int index = IndexInStack(data.ScreenId);
                // Closed while loading: the instance is put away again without being shown.
                if (index < 0)
                {
                    CloseView(view);
                    return;
                }

                visibleViews[data.ScreenId] = view;
                view.SetViewVisibility(true);
                ShowView(view);
                // Properties come after Show (PaymentDialog builds its offer pages in DialogShow
                // and pages them in PropertiesUpdated). The stack entry holds the latest
                // properties, also when they changed during the load.
                IUIProperties properties = currentStack[index].Properties;
                if (properties != null)
                {
                    view.SetNewProperties(properties);
                }

                UpdateStackVisibility();
                DialogShown.Dispatch(data.ScreenId);
            }, e =>
            {
                loading.Remove(data.ScreenId);
                // A dialog that can't be loaded leaves the model, so the stack doesn't block.
                DialogModel.Close(data.ScreenId);
            });
        }

        void UpdateStackVisibility()
        {
            bool coveredByFullScreen = false;
            bool fullScreenShown = false;
            ScreenIdentifier fullScreenId = default(ScreenIdentifier);

            for (int i = 0; i < currentStack.Length; i++)
            {
                ADialogView view;
                if (!visibleViews.TryGetValue(currentStack[i].ScreenId, out view))
                {
                    continue;
                }

                view.SetViewVisibility(!coveredByFullScreen);
                if (!coveredByFullScreen && view.ScreenType == DialogScreenType.FullScreen)
                {
                    coveredByFullScreen = true;
                    fullScreenShown = true;
                    fullScreenId = view.ScreenId;
                }
            }

            // The top dialog is drawn last.
            for (int i = currentStack.Length - 1; i >= 0; i--)
            {
                ADialogView view;
                if (visibleViews.TryGetValue(currentStack[i].ScreenId, out view))
                {
                    view.transform.SetAsLastSibling();
                }
            }

            AdjustRaycaster();
            IsShowingFullScreen.Dispatch(fullScreenShown, fullScreenId);
        }

        void OnDialogPropertiesUpdated(DialogData data)
        {
            ADialogView view;
            if (data.Properties != null && visibleViews.TryGetValue(data.ScreenId, out view))
            {
                view.SetNewProperties(data.Properties);
            }
        }

        int IndexInStack(ScreenIdentifier screenId)
        {
            for (int i = 0; i < currentStack.Length; i++)
            {
                if (currentStack[i].ScreenId == screenId)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
