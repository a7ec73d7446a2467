/*
 * Select button that swaps its image between the default and selected sprites.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK {
[Serializable]
public class SelectButtonWidget : ASelectItemWidget {
    #region Inspector
    [SerializeField] protected Image itemSprite;
    [SerializeField] Sprite defaultSprite;
    [SerializeField] Sprite selectedSprite;
    #endregion

    /// <summary>
    /// Disabling interaction keeps a selected button from being clicked again until it is
    /// unselected.
    /// </summary>
    protected override void SetSelectedView() {
        itemSprite.sprite = selectedSprite;
        ((Selectable)clickArea).interactable = false;
    }

    protected override void SetUnselectedView() {
        itemSprite.sprite = defaultSprite;
        ((Selectable) clickArea).interactable = true;
    }
}
}
