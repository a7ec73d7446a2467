/*
 * Base classes for dialog views. The sealed Load, Show, Hide and Unload run a fixed sequence and
 * call virtual hooks (DialogLoad, DialogShow, DialogHide, DialogUnload) for subclasses. Load
 * adjusts the footer, wires the header buttons and currency texts, then builds tabs from the
 * serialized contents array, where tab index i shows contents[i]. Show starts an optional popup
 * tween and subscribes to tab selection, and Hide and Unload remove what Show and Load added. The
 * generic variant checks the property type before passing the properties to the content widget and
 * storing them.
 */
using System;
using Core.Localization;
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public abstract class ADialogView<P> : ADialogView where P : IUIProperties
    {
        protected P oldProperties;

        public override void SetNewProperties(IUIProperties newProperties)
        {
            // The comparison is exact, so an instance of a type derived from P is rejected as
            // well.
            if (newProperties.GetType() != typeof (P))
            {
                GGLog.LogError(string.Format("The given ui property type {0} is not the expected {1}.", newProperties.GetType().Name, typeof (P).Name), LogMessageType.UserInterface);
                return;
            }

            var p = (P) newProperties;
            // PropertiesUpdated runs before oldProperties is replaced, so an override can compare
            // the new values with the previous set, which is default(P) on the first call.
            PropertiesUpdated(p);
            oldProperties = p;
        }

        protected virtual void PropertiesUpdated(P newProperties)
        {
            // By default the whole property object is forwarded to the content widget.
            contentWidget.UpdateProperties(newProperties);
        }
    }

    public abstract class ADialogView : AUIView
    {
        /// <summary>
        /// This static flag is shared by every dialog. It forces the home-indicator footer
        /// adjustment even on devices without a notch.
        /// </summary>
        public static bool EmulateVirtualHomeButton;

        [Header("Dialog"), SerializeField] DialogScreenType screenType = DialogScreenType.FullScreen;
        [SerializeField, Tooltip("Dialog Header Widget")] protected DialogFrameWidget frame;
        [SerializeField, Tooltip("Prefab names of the possible contents of the dialog")] protected DialogContentData[] contents;
        [SerializeField] protected DialogContentWidget contentWidget;

        /// <summary>
        /// This is the tab that Load preselects. It defaults to 0. A value of -1 hides the content,
        /// and any other value must be below contents.Length. Subclasses can set it in DialogLoad,
        /// which runs before UpdateTabSetup.
        /// </summary>
        protected int LoadPreselectedTab;

        public DialogScreenType ScreenType => screenType;

        public sealed override void Load()
        {
            ApplyVirtualHomeButtonAdjustment();
            // DialogLoad runs before the header and tabs are built, so subclasses can prepare
            // state that GetTabSetup or the preselected tab depend on.
            DialogLoad();
            InitHeader();
            // With an empty contents array the tab setup is skipped entirely, and the tabs are
            // left in whatever state the prefab had.
            if (contents.Length > 0)
            {
                UpdateTabSetup(LoadPreselectedTab);
            }
        }

        protected void UpdateTabSetup(int preselectedTabId)
        {
            // An override returning null hides every tab and any shown content. An override
            // returning an empty array still goes through Setup and ShowAllTabs.
            TabSetupVO[] setup = GetTabSetup();
            if (setup != null)
            {
                frame.Tabs.Setup(setup, preselectedTabId);
                frame.Tabs.ShowAllTabs();
                if (preselectedTabId > -1)
                {
                    // For example, preselectedTabId 1 displays contents[1].ContentPrefabName with
                    // the default unique id.
                    contentWidget.DisplayContent(new ScreenIdentifier(contents[preselectedTabId].ContentPrefabName));
                }
                else
                {
                    contentWidget.HideCurrentContent();
                }
            }
            else
            {
                frame.Tabs.HideAllTabs();
                contentWidget.HideCurrentContent();
            }
        }

        public sealed override void Unload()
        {
            DialogUnload();
            DisposeHeader();
            // Tabs are disposed only after the subclass hook and the header teardown have run.
            frame.Tabs.Dispose();
        }

        protected virtual void DialogLoad()
        {
        }

        protected virtual void DialogUnload()
        {
        }

        public sealed override void Show()
        {
            if (ScreenType == DialogScreenType.Popup)
            {
                // Popups scale uniformly from 0 to 1 over 0.15 seconds. DialogShow is called
                // straight after the tween starts, not when it finishes.
                DOTween.To(value => { gameObject.transform.localScale = new Vector3(value, value, value); }, 0f, 1f, 0.15f);
            }

            DialogShow();

            // This is paired with the unsubscribe in Hide. Show and Hide must alternate, or
            // OnTabSelected is added twice and fires twice per selection.
            frame.Tabs.TabSelected += OnTabSelected;
        }

        /// <summary>
        /// Special behaviour for iOS X only, full screen dialogs have to move their footer slightly up to also cover the home indicator area.
        /// </summary>
        void ApplyVirtualHomeButtonAdjustment()
        {
            if ((DeviceInfoService.DeviceHasNotch || EmulateVirtualHomeButton) && screenType == DialogScreenType.FullScreen)
            {
                // The footer is moved only when it exists and has children. Its x stays as it was,
                // and y is set to 0.
                if (frame.Footer != null && frame.Footer.transform.childCount > 0)
                {
                    frame.Footer.anchoredPosition = new Vector2(frame.Footer.anchoredPosition.x, 0f);
                }
            }
        }

        void InitHeader()
        {
            // Unity object truthiness is used, so any header element not assigned in the prefab is
            // skipped.
            if (frame.CloseButton)
            {
                frame.CloseButton.onClick.AddListener(OnCloseButtonClicked);
            }

            if (frame.AddFarmDollarButton)
            {
                frame.AddFarmDollarButton.onClick.AddListener(OnAddFarmDollarsClicked);
            }

            if (frame.AddGoldButton)
            {
                frame.AddGoldButton.onClick.AddListener(OnAddGoldClicked);
            }

            if (frame.FarmDollarText)
            {
                frame.FarmDollarText.text = Localize.Number(PlayerInventoryService.GetValue(ResourcesType.Coins), 0);
            }

            if (frame.GoldDollarText)
            {
                frame.GoldDollarText.text = Localize.Number(PlayerInventoryService.GetValue(ResourcesType.Rubies), 0);
            }

            // The subscription happens only when at least one currency text exists. DisposeHeader
            // checks the same condition, so subscribe and unsubscribe stay balanced as long as the
            // frame references don't change in between.
            if (frame.FarmDollarText || frame.GoldDollarText)
            {
                PlayerInventoryService.ResourceValueChanged += OnResourcesChanged;
            }
        }

        protected virtual TabSetupVO[] GetTabSetup()
        {
            // Each contents entry gets one tab, and UniqueId and Index both equal its array
            // position. This is what lets OnTabSelected use the tab index directly into contents.
            TabSetupVO[] setup = new TabSetupVO[contents.Length];
            for (int i = 0; i < contents.Length; i++)
            {
                setup[i] = new TabSetupVO()
                {
                    IconName = contents[i].TitleIconName,
                    UniqueId = i,
                    Index = i,
                    TitleText = Localize.Text(contents[i].TitleText)
                };
            }

            return setup;
        }


        void DisposeHeader()
        {
            if (frame.FarmDollarText || frame.GoldDollarText)
            {
                PlayerInventoryService.ResourceValueChanged -= OnResourcesChanged;
            }

            if (frame.CloseButton)
            {
                frame.CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
            }

            if (frame.AddFarmDollarButton)
            {
                frame.AddFarmDollarButton.onClick.RemoveListener(OnAddFarmDollarsClicked);
            }

            if (frame.AddGoldButton)
            {
                frame.AddGoldButton.onClick.RemoveListener(OnAddGoldClicked);
            }
        }

        protected virtual void DialogShow()
        {
        }

        public sealed override void Hide()
        {
            DialogHide();
            // The content is hidden after the subclass hook and before tab events are detached.
            contentWidget.HideCurrentContent();
            frame.Tabs.TabSelected -= OnTabSelected;
        }

        protected virtual void DialogHide()
        {
        }

        public virtual void SetNewProperties(IUIProperties newProperties)
        {
        }

        protected void CloseDialog()
        {
            // Closing goes through UIService with this view's current ScreenId, so the dialog
            // model decides what is shown next.
            UIService.CloseDialog(ScreenId);
        }

        void OnAddGoldClicked()
        {
            // The current dialog is closed before the payment dialog is opened in the foreground.
            CloseDialog();
            FarmPaymentService.OpenPaymentDialog(ShopClickSource.AddGoldButton, false, DialogPriority.Foreground, ResourcesType.None, -1);
        }

        void OnAddFarmDollarsClicked()
        {
            CloseDialog();
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.ShopDialogIdentifier,
                new ShopMenuDialogProperties
                {
                    Tab = FarmManagementTabType.DollarPackages
                },
                DialogPriority.Foreground
            ));
        }

        protected virtual void OnCloseButtonClicked()
        {
            CloseDialog();
        }

        /// <summary>
        /// Called from the BackButtonService when this dialog is on top of the stack and the back button is pressed.
        /// </summary>
        public virtual void BackButtonPressed()
        {
            if (HasBackButtonBehavior)
            {
                // The dialog closes only when the frame is missing or shows a close button, and
                // the content widget is missing or reports its own back behaviour as enabled.
                if (frame == null || frame.CloseButton != null)
                {
                    // Either we are not using the default header or we do have show a close button. Either way simply close the dialog
                    if (contentWidget == null || contentWidget.HasBackButtonBehavior)
                    {
                        OnCloseButtonClicked();
                    }
                }

                // Otherwise we have a dialog content that has its own back button behaviour
                // -> do nothing
            }
        }

        protected void SetTitleText(string text)
        {
            if (frame.HeaderText != null)
            {
                // A null or empty title hides the header text object instead of showing an empty
                // label.
                frame.HeaderText.gameObject.SetActive(!String.IsNullOrEmpty(text));
                frame.HeaderText.text = text;
            }
        }

        void OnResourcesChanged(ResourceChangeVO[] changedResources)
        {
            // Each change entry is checked on its own. Only Coins and Rubies update a label, and
            // other resource types are ignored.
            for (int i = 0; i < changedResources.Length; i++)
            {
                ResourceChangeVO result = changedResources[i];
                if (result.ResourceType == ResourcesType.Coins && frame.FarmDollarText)
                {
                    frame.FarmDollarText.text = Localize.Number(result.NewValue, 0);
                }
                else if (result.ResourceType == ResourcesType.Rubies && frame.GoldDollarText)
                {
                    frame.GoldDollarText.text = Localize.Number(result.NewValue, 0);
                }
            }
        }

        protected virtual void OnTabSelected(int tabIndex)
        {
            // An index at or beyond contents.Length logs an error and leaves the current content
            // shown.
            if (contents.Length > tabIndex)
            {
                contentWidget.DisplayContent(new ScreenIdentifier(contents[tabIndex].ContentPrefabName));
            }
            else
            {
                GGLog.LogError("Wanted to open a tab with index " + tabIndex + " but only " + contents.Length + " are available!", LogMessageType.GamePlay);
            }

        }

        /// <summary>
        /// Subclasses return false to make the back button do nothing for this dialog.
        /// </summary>
        protected virtual bool HasBackButtonBehavior => true;
    }
}
