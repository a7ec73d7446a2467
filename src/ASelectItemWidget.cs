/*
 * Base for selectable list items: a Unity Button reports clicks as ItemClicked with the index
 * given to Setup, and SetSelection routes to the selected or unselected view that each subclass
 * draws.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK {
[Serializable]
public abstract class ASelectItemWidget {
    #region Inspector
    [SerializeField] protected Button clickArea;
    #endregion

    public Action<int> ItemClicked;

    protected int Index;

    public GameObject GameObject => clickArea.gameObject;

    /// <summary>
    /// Removing before adding keeps a single listener when Setup is called again on a reused item;
    /// the stored Index is what clicks report.
    /// </summary>
    public virtual void Setup(int index) {
        clickArea.onClick.RemoveListener(OnItemClicked);
        clickArea.onClick.AddListener(OnItemClicked);
        Index = index;
    }

    public virtual void Destroy() => clickArea.onClick.RemoveListener(OnItemClicked);
    
    public void SetSelection(bool isSelected) {
        if (isSelected == true) {
            SetSelectedView();
        }
        else {
            SetUnselectedView();
        }
    }

    protected abstract void SetSelectedView();
    protected abstract void SetUnselectedView();

    private void OnItemClicked() => ItemClicked?.Dispatch(Index);
    
    public void SetActive(bool isActive) {
        clickArea.gameObject.SetActive(isActive);
    }
}
}
