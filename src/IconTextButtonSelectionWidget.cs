/*
 * A select button with an icon loaded by asset name and a text label, which can be marked
 * non-interactable with a reason key for callers to read.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK {
[Serializable]
public class IconTextButtonSelectionWidget : SelectButtonWidget {
    #region Inspector
    [SerializeField] private Sprite disabledSprite;
    [SerializeField] private Image iconImage;
    [SerializeField] private TMP_Text textfield;
    #endregion

    /// <summary>
    /// Name of the latest icon requested; a sprite arriving for an older request is ignored because
    /// its name no longer matches.
    /// </summary>
    private string requestedIcon;
    public bool IsInteractable { get; private set; }
    public string NonInteractableReasonKey { get; private set; }

    public void Setup(int index, string iconAssetName, string text) {
        base.Setup(index);
        if (iconImage != null) {
            if (string.IsNullOrEmpty(iconAssetName)) {
                this.requestedIcon = null;
                iconImage.enabled = false;
            }
            else {
                this.requestedIcon = iconAssetName;
                AssetBundleService.Get<Sprite>(iconAssetName).Then(OnIconLoaded, OnIconFailed);
            }
        }

        if (textfield != null) {
            textfield.text = text;
        }

        // Setup resets the flag; IsInteractable does not change the button itself, and a later
        // SetSelection replaces the disabled sprite through the base views.
        IsInteractable = true;
    }

    private void OnIconFailed(Exception exception) => iconImage.enabled = false;
    private void OnIconLoaded(Sprite sprite) {
        if (sprite.name == requestedIcon) {
            iconImage.sprite = sprite;
            iconImage.enabled = true;
        }
    }

    public void SetNonInteractableImage(string locKeyNonInteractableReason) {
        itemSprite.sprite = disabledSprite;
        NonInteractableReasonKey = locKeyNonInteractableReason;
        IsInteractable = false;
    }
}
}
