/*
 * Stands between the main context menu panel and one lazily loaded view. On each clicked-building
 * change it runs the subclass's CheckDisplay and asks the panel to place or remove the view. Init
 * stores the panel and parent transform and subscribes, so it must run before any event fires.
 * Show and Hide record the wanted state in isShown. The prefab is fetched from the asset bundle on
 * the first Show, and when loading ends the new view follows whatever isShown is at that moment.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
  public abstract class AContextMenuComponentProxy
  {
    bool isShown;
    bool isAlreadyLoading;
    AContextMenuComponent contextMenuComponent;
    ContextMenuMainPanel contextMenuPanel;
    RectTransform parentPanel;

    public abstract ContextMenuPosition ContextMenuPosition { get; }
    protected abstract string PrefabName { get; }

    public abstract bool CheckDisplay();

    public void Init(ContextMenuMainPanel panel, RectTransform parent)
    {
      contextMenuPanel = panel;
      parentPanel = parent;
      AddListeners();
    }

    public void Dispose()
    {
      if (contextMenuComponent != null)
      {
        contextMenuComponent.Dispose();
      }
      RemoveListeners();
    }

    protected virtual void AddListeners()
    {
      ContextMenuService.ClickedBuildingChanged += OnClickedBuildingChanged;
    }

    protected virtual void RemoveListeners()
    {
      ContextMenuService.ClickedBuildingChanged -= OnClickedBuildingChanged;
    }

    void OnClickedBuildingChanged(IContextMenuObject building)
    {
      if (CheckDisplay())
      {
        RequestDisplay();
      }
      else
      {
        HideDisplay();
      }
    }

    void LoadComponent()
    {
      isAlreadyLoading = true;
      AssetBundleService.Get<GameObject>(PrefabName).Then(SuccessCallback, FailCallback);
    }

    void FailCallback(Exception exception)
    {
      isAlreadyLoading = false;
      GGLog.LogError("Could not load prefab: " + PrefabName, LogMessageType.Assets);
    }

    void SuccessCallback(GameObject gameObject)
    {
      isAlreadyLoading = false;
      contextMenuComponent = UnityEngine.Object.Instantiate(gameObject, parentPanel, false).GetComponent<AContextMenuComponent>();
      int childIndex = contextMenuComponent.transform.GetSiblingIndex();
      // Sibling index orders the children of the parent transform, which sets draw order in Unity
      // UI; the new view is forced to index 2.
      if (childIndex != 2)//inset on selection grid
      {
        contextMenuComponent.transform.SetSiblingIndex(2);
      }
      contextMenuComponent.Init();
      if (isShown)
      {
        contextMenuComponent.Show();
      }
      else
      {
        contextMenuComponent.Hide();
      }
    }

    /// <summary>
    /// Asks only when not shown yet, so repeated building events do not re-request a visible view.
    /// </summary>
    protected void RequestDisplay()
    {
      if (!isShown)
      {
        contextMenuPanel.RequestDisplay(this.ContextMenuPosition, this);
      }
    }

    protected void HideDisplay()
    {
      if (isShown)
      {
        contextMenuPanel.HideDisplay(this);
      }
    }

    public void Show()
    {
      if (!isShown)
      {
        isShown = true;
        if (contextMenuComponent != null)
        {
          contextMenuComponent.Show();
        }
        else if (!isAlreadyLoading)
        {
          // Skipped while a load is pending. After a failed load isShown stays true, so another
          // load starts only after a Hide and then a Show.
          LoadComponent();
        }
      }
    }

    public void Hide()
    {
      if (isShown)
      {
        isShown = false;
        if (contextMenuComponent != null)
        {
          contextMenuComponent.Hide();
        }
      }
    }
  }
}
